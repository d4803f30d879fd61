/*
 * Detects installed and running client generations by reading the machine-wide registry and
 * looking for running processes. Each Is…Installed method opens the Wow6432Node key first and
 * falls back to the plain key, then requires a version value and an existing install directory.
 * Each Is…Valid method pairs that with a check for a process named "EasiNote", so the generations
 * differ only in their registry key and version test. The server checks look at processes alone.
 * No state is kept, so every call reads the registry and the process list again.
 */
using Sytazo.EasiCloud.Client;
using Sytazo.IO;
using EasiCamera.Util;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Drawing.Imaging;
using Path = System.IO.Path;
using Sytazo.Composition;

namespace EasiCamera.Business.Helpers
{
    public static class SoftwareUtil
    {
        public static bool IsEasinote3Installed()
        {
            var result = false;

            try
            {
                var key = Registry.LocalMachine;
                // The Wow6432Node path is where 32-bit installs land on 64-bit Windows; the plain
                // path covers the other cases.
                var easiNoteKey = key.OpenSubKey(@"SOFTWARE\Wow6432Node\Velsatec\EasiNote") ??
                               key.OpenSubKey(@"SOFTWARE\Velsatec\EasiNote");

                if (easiNoteKey == null) return false;

                // A missing "version" or "path" value makes GetValue return null, so ToString
                // throws; the catch logs the error and the method returns false.
                var version = easiNoteKey.GetValue("version").ToString();
                // StartsWith("3") is a plain prefix test: "3.2.1" passes, and so would "30.0".
                result = Directory.Exists(easiNoteKey.GetValue("path").ToString()) &&
                         !string.IsNullOrEmpty(version) &&
                         version.StartsWith("3");
            }
            catch (Exception ex)
            {
                Log.Warn("error getting EasiNote3 regkey: " + ex);
            }

            return result;
        }

        public static bool IsEasinote5Installed()
        {
            var result = false;

            try
            {
                var key = Registry.LocalMachine;
                var easiNoteKey = key.OpenSubKey(@"SOFTWARE\Wow6432Node\Velsatec\EasiNote5") ??
                               key.OpenSubKey(@"SOFTWARE\Velsatec\EasiNote5");

                if (easiNoteKey == null) return false;

                var version = easiNoteKey.GetValue("version").ToString();
                // Same rule with the "5" prefix: "5.0.15" passes and "3.1" fails.
                result = Directory.Exists(easiNoteKey.GetValue("path").ToString()) &&
                         !string.IsNullOrEmpty(version) &&
                         version.StartsWith("5");
            }
            catch (Exception ex)
            {
                Log.Warn("error getting EasiNote5 regkey: " + ex);
            }

            return result;
        }

        public static bool IsEasinote3CInstalled()
        {
            var result = false;

            try
            {
                var key = Registry.LocalMachine;
                var easiNoteKey = key.OpenSubKey(@"SOFTWARE\Wow6432Node\Velsatec\EasiNote3C") ??
                               key.OpenSubKey(@"SOFTWARE\Velsatec\EasiNote3C");

                if (easiNoteKey == null) return false;

                var version = easiNoteKey.GetValue("version").ToString();
                // Unlike the other two generations, any non-empty version is accepted here.
                result = Directory.Exists(easiNoteKey.GetValue("path").ToString()) &&
                         !string.IsNullOrEmpty(version);
            }
            catch (Exception ex)
            {
                Log.Warn("error getting EasiNote3C regkey: " + ex);
            }

            return result;
        }

        public static bool IsEasinote3Valid()
        {
            // && stops at the first false; here the process check runs before the registry read,
            // while the other two read the registry first.
            return ProcessHelper.GetInstance().IsProcessesExist("EasiNote") && IsEasinote3Installed();
        }

        public static bool IsEasinote5Valid()
        {
            return IsEasinote5Installed() && ProcessHelper.GetInstance().IsProcessesExist("EasiNote");
        }

        public static bool IsEasinote3CValid()
        {
            return IsEasinote3CInstalled() && ProcessHelper.GetInstance().IsProcessesExist("EasiNote");
        }

        public static bool IsEasinoteServerValid()
        {
            return ProcessHelper.GetInstance().IsProcessesExist("swenserver");
        }

        public static bool IsEasinoteServer3Valid()
        {
            // The two server checks look for different process names, and CommandHelper accepts
            // either one.
            return ProcessHelper.GetInstance().IsProcessesExist("EasiNoteServer");
        }
    }
}
