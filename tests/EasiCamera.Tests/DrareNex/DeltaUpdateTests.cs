/*
 * Exercises the updater's delta-update steps by reflection on throwaway folders: an install
 * folder, a package folder and the per-user update folder in application data. The install key in
 * the local-machine registry points at the test's copy of the executable. The constructor builds
 * the folders and the key, puts a new AppInfo into the updater's private field and records every
 * UpdateFinished event. Dispose removes the key's two values and both folders. Tests in the
 * Registry collection run one after another, not in parallel with others that touch the same keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DrareNex;
using Microsoft.Win32;
using Xunit;

namespace EasiCamera.Tests.DrareNex
{
    /// <summary>
    /// The folder, file and registry steps of EasiUpdater's delta update, on folders made here. The
    /// application is the one UpdateConfig.xml names (EasiCamera); its key points at the test's folder.
    /// </summary>
    [Collection("Registry")]
    public class DeltaUpdateTests : IDisposable
    {
        /// <summary>
        /// Wow6432Node is inserted only on a 64-bit OS. The key path is built by hand, so it has to
        /// agree with the key the updater reads ExePath and Version from.
        /// </summary>
        private static readonly string InstallKey = $@"SOFTWARE\{(Environment.Is64BitOperatingSystem ? @"Wow6432Node\" : "")}Velsatec\EasiCamera";
        /// <summary>
        /// A new GUID folder for each test instance, so separate runs don't share install or
        /// package files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string _install;
        private readonly string _package;
        /// <summary>
        /// Unlike the other folders, this is a fixed per-user path outside _root, so tests share it
        /// and each Dispose deletes it.
        /// </summary>
        private readonly string _appData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasiUpdate", "EasiCamera");
        private readonly EasiUpdater _updater = new EasiUpdater();
        private readonly List<UpdateEventArgs> _finished = new List<UpdateEventArgs>();

        public DeltaUpdateTests()
        {
            // The executable's content is its version string, so later assertions can tell which
            // copy is in place by reading the text.
            _install = Directory.CreateDirectory(Path.Combine(_root, "EasiCamera")).FullName;
            _package = Directory.CreateDirectory(Path.Combine(_root, "2.0.0")).FullName;
            File.WriteAllText(Path.Combine(_install, "EasiCamera.exe"), "1.0.0");
            // The package holds four files, but the copy test expects only two of them to reach
            // the application-data folder.
            foreach (var file in new[] { "EasiCamera.exe", "Update_Cam2.exe", "UpdateConfig.xml", "Readme.txt" })
                File.WriteAllText(Path.Combine(_package, file), "2.0.0");
            using (var key = Registry.LocalMachine.CreateSubKey(InstallKey))
            {
                key.SetValue("ExePath", Path.Combine(_install, "EasiCamera.exe"));
                key.SetValue("Version", "1.0.0");
            }
            // The private _appInfo field is filled by reflection before any step is run through
            // Run.
            typeof(EasiUpdater).GetField("_appInfo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_updater, new AppInfo());
            _updater.UpdateFinished += (s, e) => _finished.Add(e);
        }

        /// <summary>
        /// Only the two values are deleted, not the key. Passing false makes a missing value no
        /// error.
        /// </summary>
        public void Dispose()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(InstallKey))
            {
                key.DeleteValue("ExePath", false);
                key.DeleteValue("Version", false);
            }
            foreach (var folder in new[] { _root, _appData })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }

        private void Run(string method, params object[] args)
        {
            // A wrong method name makes GetMethod return null, so Invoke throws
            // NullReferenceException. Exceptions from inside the method come back wrapped in
            // TargetInvocationException.
            typeof(EasiUpdater).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_updater, args);
        }

        [Fact]
        public void CopyUpdateFiles_EmptiesTheAppDataFolderAndCopiesOnlyTheUpdaterFiles()
        {
            // A stale file is planted so the assertion also proves the folder is emptied before
            // copying.
            Directory.CreateDirectory(_appData);
            File.WriteAllText(Path.Combine(_appData, "Stale.txt"), "old");

            Run("CopyUpdateFiles", _package);

            // Ordinal order puts UpdateConfig.xml before Update_Cam2.exe, because 'C' (0x43) sorts
            // before '_' (0x5F).
            Assert.Equal(new[] { "UpdateConfig.xml", "Update_Cam2.exe" }, Directory.GetFiles(_appData).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
        }

        [Fact]
        public void DoDeltaUpdate_SwapsInTheNewFolder_WritesTheVersion_AndReportsADeltaCompletion()
        {
            Directory.CreateDirectory(_appData);
            var progress = new List<double>();
            // Progress values are collected so the last one reported can be checked. It is 0.9,
            // not 1.
            _updater.Updating += (s, e) => progress.Add(e.Progress);

            Run("DoDeltaUpdate", _package, "2.0.0");

            Assert.Equal("2.0.0", File.ReadAllText(Path.Combine(_install, "EasiCamera.exe")));
            // After a success, neither the package folder nor a folder named after the install
            // plus "_Backup" is left.
            Assert.False(Directory.Exists(_package));
            Assert.False(Directory.Exists(_install + "_Backup"));
            Assert.Equal("2.0.0", UpdaterHelper.GetValueFromRegistry("Version", "EasiCamera", "Velsatec"));
            Assert.Equal(0.9, progress.Last());
            var finished = Assert.Single(_finished);
            Assert.Equal(UpdateWindowType.UpdateComplete, finished.Type);
            Assert.True(finished.IsDeltaUpdate);
            Assert.Equal("EasiCamera", finished.AppName);
        }

        [Fact]
        public void DoDeltaUpdate_WithoutThePackage_FailsAndRestoresTheOldVersion()
        {
            Directory.CreateDirectory(_appData);
            // With the package gone, the update has nothing to move in and has to fail.
            Directory.Delete(_package, true);

            Run("DoDeltaUpdate", _package, "2.0.0");

            // The old executable and the old registry version are both back after the failure.
            Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(_install, "EasiCamera.exe")));
            Assert.Equal("1.0.0", UpdaterHelper.GetValueFromRegistry("Version", "EasiCamera", "Velsatec"));
            Assert.Equal(UpdateWindowType.UpdateFailed, Assert.Single(_finished).Type);
        }

        [Fact]
        public void DoDeltaUpdate_WithoutTheAppDataFolder_FailsBeforeTouchingTheInstall()
        {
            // No application-data folder is created here, and every Dispose deletes it, so the
            // step fails before the install is touched.
            Run("DoDeltaUpdate", _package, "2.0.0");

            Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(_install, "EasiCamera.exe")));
            Assert.Equal(UpdateWindowType.UpdateFailed, Assert.Single(_finished).Type);
        }
    }
}
