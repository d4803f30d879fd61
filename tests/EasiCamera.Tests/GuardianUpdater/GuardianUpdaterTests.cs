/*
 * Loads the updater assembly by name and invokes its private static Main by reflection. Each test
 * then checks the local-machine Run key and the log file Main leaves in the temp folder. Whether
 * ActualExePath is set in the install key decides what happens. When it is set, the Run entry
 * becomes the quoted guardian path in the same folder. When it is not, no entry is written and the
 * log says why.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace EasiCamera.Tests.GuardianUpdater
{
    /// <summary>
    /// 008 run through its own <c>Program.Main</c>; Mono keeps the registry in files.
    /// </summary>
    [Collection("Registry")]
    public class GuardianUpdaterTests
    {
        private static readonly string Wow = Environment.Is64BitOperatingSystem ? @"Wow6432Node\" : "";
        private static readonly string InstallKey = $@"SOFTWARE\{Wow}Velsatec\EasiCamera";
        private static readonly string RunKey = $@"SOFTWARE\{Wow}Microsoft\Windows\CurrentVersion\Run";

        /// <summary>
        /// The log is found as the single GuardianUpdater*.txt file that wasn't there before the
        /// call, so no new file, or two, makes Single throw.
        /// </summary>
        private static string RunMain()
        {
            var before = Directory.GetFiles(Path.GetTempPath(), "GuardianUpdater*.txt");
            var program = Assembly.Load("GuardianUpdater").GetType("GuardianUpdater.Program");
            // Main takes no parameters, so Invoke gets null for the arguments.
            program.GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            var log = Directory.GetFiles(Path.GetTempPath(), "GuardianUpdater*.txt").Except(before).Single();
            var text = File.ReadAllText(log);
            File.Delete(log);
            return text;
        }

        [Fact]
        public void Main_WritesBootEntryBesideActualExePath()
        {
            // The folder is created but no executable is put in it. Only the folder part of
            // ActualExePath is used.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            using (var key = Registry.LocalMachine.CreateSubKey(InstallKey))
            {
                key.SetValue("ActualExePath", Path.Combine(folder, "EasiCamera.exe"));
            }

            var log = RunMain();

            using (var run = Registry.LocalMachine.OpenSubKey(RunKey))
            {
                // A path such as /tmp/x/EasiCamera.exe becomes the value
                // "/tmp/x/EasiCameraGuardian.exe", including the quotes.
                Assert.Equal("\"" + Path.Combine(folder, "EasiCameraGuardian.exe") + "\"", run.GetValue("EasiCameraGuardian"));
            }
            // The assertion text must match Main's log line character for character.
            Assert.Contains("Finish excuting guardian updater.", log);
        }

        [Fact]
        public void Main_WithoutActualExePath_WritesNoEntryAndLogsWhy()
        {
            // Both values are removed first, so an entry left by another test can't satisfy the
            // null check.
            using (var key = Registry.LocalMachine.CreateSubKey(InstallKey))
            {
                key.DeleteValue("ActualExePath", false);
            }
            using (var run = Registry.LocalMachine.CreateSubKey(RunKey))
            {
                run.DeleteValue("EasiCameraGuardian", false);
            }

            var log = RunMain();

            using (var run = Registry.LocalMachine.OpenSubKey(RunKey))
            {
                Assert.Null(run.GetValue("EasiCameraGuardian"));
            }
            Assert.Contains("Can not find actual exe path from registry.", log);
        }
    }
}
