/*
 * Keeps a popup that closes from its close button and can be dragged. On every mouse press, the
 * tunnelling preview event calls WindowHelper.SetMainWindowsActived first. A left press then pins
 * the popup open and hands the drag to Windows by sending a caption click to the window under the
 * cursor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Sytazo.Windows.Native;

namespace EasiCamera.UI
{
    /// <summary>
    /// 主要实现点击按钮关闭弹窗以及可以移动弹窗
    /// </summary>
    public partial class ColorPopup : PopupEx
    {
        public ColorPopup()
        {
            this.InitializeComponent();
            this.PreviewMouseDown += ColorPopup_PreviewMouseDown;
        }

        private void ColorPopup_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            WindowHelper.SetMainWindowsActived();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pinning StaysOpen stops the popup from closing when the press or drag lands outside
            // it. Nothing here resets it, so it stays pinned after the drag.
            if (!StaysOpen)
            {
                StaysOpen = true;
            }

            DragPopup();
        }
        /// <summary>
        /// 拖拽popup
        /// </summary>
        private void DragPopup()
        {
            //popup不移动在主窗口上发送移动信息，而是在popup上直接发送
            //1.获取鼠标坐标
            Win32.Point point;
            Win32.GetCursorPos(out point);
            //2.获取坐标点下的hwnd
            IntPtr hwnd = Win32.WindowFromPoint(point);
            //3.判断是否为主窗口的hwnd
            WindowInteropHelper popupHelper = new WindowInteropHelper(Application.Current.MainWindow);
            if (hwnd == popupHelper.Handle)//是，则不处理
            {
                return;
            }
            Win32.ReleaseCapture();
            // WM_NCLBUTTONDOWN with HTCAPTION makes the system run its own window-move loop.
            // Capture is released first so the system can take the mouse.
            Win32.SendMessage(hwnd, (int)Win32.WM.NCLBUTTONDOWN, new IntPtr((int)Win32.HT.CAPTION) , IntPtr.Zero);
        }
    }
}
