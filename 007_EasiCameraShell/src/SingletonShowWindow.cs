/*
 * Brings an already running copy forward: among processes named like this one, the first with a
 * different id gets its main window set to the foreground and maximized, and the search stops.
 * With no other copy, nothing happens.
 */
using System.Diagnostics.CodeAnalysis;
using Sytazo.IO;
using EasiCamera.Helpers;
using System.Diagnostics;

namespace EasiCamera.Shell
{
    public static class SingletonShowWindow
    {
        public static void ShowInstanceWindow()
        {
            
            Process currentProcess = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (process.Id != currentProcess.Id)
                {
                    Win32.SetForegroundWindow(process.MainWindowHandle);
                    Win32.ShowWindow(process.MainWindowHandle,Win32.WindowShowStyle.ShowMaximized);
                    break;
                }
            }
        }
    }
}
