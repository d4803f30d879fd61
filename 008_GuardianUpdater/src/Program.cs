/*
 * Registers a guardian executable to start at logon. It reads an install path from a local-machine
 * registry key, builds the guardian's path in that path's folder, and writes it as a quoted value
 * under the machine-wide Run key. Progress and errors collect in a shared StringBuilder, which
 * Main's finally block writes to a new temp file. Main must set _guardianExePath before
 * UpdateGuardianRegistNodeValue reads it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace GuardianUpdater
{
    class Program
    {
        /// <summary>
        /// Serves as both the executable's base name and the Run value name, so a repeat run
        /// overwrites the entry instead of adding another.
        /// </summary>
        private static readonly string _applicationName = "EasiCameraGuardian";

        private static string _guardianExePath;

        private static StringBuilder _logString = new StringBuilder();

        static void Main()
        {
            try
            {
                _logString.Append("Begin to excute guardian updater.\r\n");
                string actualExePath = GetActualExePath();
                if (string.IsNullOrWhiteSpace(actualExePath))
                {
                    _logString.Append("Can not find actual exe path from registry.\r\n");
                    return;
                }
                string parentFolder = Path.GetDirectoryName(actualExePath);
                if (!Directory.Exists(parentFolder))
                {
                    _logString.Append("Can not find parent folder of actual exe path.\r\n");
                    return;
                }
                // For an actual path C:\App\Main.exe, the result is C:\App joined with this name
                // plus ".exe".
                _guardianExePath = Path.Combine(parentFolder, _applicationName + ".exe");

                UpdateGuardianRegistNodeValue();

                _logString.Append("Finish excuting guardian updater.\r\n");
            }
            catch (Exception)
            {
            }
            finally
            {
                // The "N" GUID format gives 32 hex digits without hyphens, so each run gets its
                // own log file, written even after an early return or a swallowed exception.
                using (StreamWriter writer = File.CreateText(Path.Combine(Path.GetTempPath(), $"GuardianUpdater{Guid.NewGuid():N}.txt")))
                {
                    writer.Write(_logString.ToString());
                    writer.Flush();
                }
            }
        }

        static string GetActualExePath()
        {
            string keyPath = @"SOFTWARE\Velsatec\EasiCamera";
            if (Environment.Is64BitOperatingSystem)
            {
                keyPath = @"SOFTWARE\Wow6432Node\Velsatec\EasiCamera";
            }
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath);
                if (key != null)
                {
                    // Any exception here, including one from a missing value, is caught below and
                    // leads to an empty string, which Main treats as not found.
                    return key.GetValue("ActualExePath").ToString();
                }
            }
            catch (Exception ex)
            {
                _logString.Append("Got an error when retrieve actual exe path. error message:" + ex.Message + ", error info:" + ex.StackTrace + "\r\n");
            }
            return string.Empty;
        }

        static void UpdateGuardianRegistNodeValue()
        {
            try
            {
                string keyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
                if (Environment.Is64BitOperatingSystem)
                {
                    keyPath = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run";
                }
                RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath);
                // Quoting keeps a path with spaces as one command; CreateSubKey opens the key if
                // it already exists.
                key?.SetValue(_applicationName, "\"" + _guardianExePath + "\"");
            }
            catch (Exception ex)
            {
                _logString.Append("Update guardian boot config error. error message:" + ex.Message + ", error info:" + ex.StackTrace + "\r\n");
            }
        }
    }
}
