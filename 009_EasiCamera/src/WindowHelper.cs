/*
 * Activates the main window and closes open modal dialogs. CloseModalWindows acts only while
 * ComponentDispatcher reports the thread modal, then closes each application window that
 * IsModalWindow reports as shown as a dialog, read by reflection from the private WPF field
 * _showingAsDialog.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Sytazo.IO;

namespace EasiCamera
{
    public static class WindowHelper
    {
        public static void SetMainWindowsActived()
        {
            var mainWin = Application.Current.MainWindow;

            if (!mainWin.IsActive)
            {
                mainWin.Activate();
            }
        }

        /// <summary>
        /// 关闭当前APP的所有模态对话框
        /// </summary>
        public static void CloseModalWindows()
        {
            if (ComponentDispatcher.IsThreadModal)
            {
                foreach (Window win in Application.Current.Windows)
                {
                    try
                    {
                        // An exception while checking or closing one window is logged and the loop
                        // moves on to the rest.
                        if (IsModalWindow(win))
                            win.Close();
                    }
                    catch (Exception exception)
                    {
                        Log.Warn($"[CloseModalWindows]Get an exception", exception);
                    }
                }
            }
        }

        private static bool IsModalWindow(Window window)
        {
            bool result = false;
            // When the non-public field cannot be found, an error is logged and the window counts
            // as not modal.
            FieldInfo info = typeof(Window).GetField("_showingAsDialog", BindingFlags.Instance | BindingFlags.NonPublic);
            if (info == null)
            {
                Log.Error("[IsModalWindow]Can not get the field 'showingAsDialog'");
            }
            else
            {
                // The field value's text is parsed, so "True" gives true and anything unparsable
                // leaves result false.
                bool.TryParse(info.GetValue(window).ToString(), out result);
            }
            return result;
        }
    }
}
