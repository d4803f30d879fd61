/*
 * Seeds a preference entry for a program path whose folder is never created, then runs the GPU
 * preference check twice on an existing empty program file. The first check returns false, writes
 * GpuPreference=1; for the program and drops the seeded entry; the second returns true. The
 * finally block removes the written value and the temporary folder.
 */
using System.IO;
using EasiCamera.Shell;
using Microsoft.Win32;
using Xunit;

namespace EasiCamera.Tests.Shell
{
    /// <summary>
    /// The start-up GPU preference check: the first run writes the low-power preference and asks
    /// for a restart; entries of EasiCamera programs that are gone are removed.
    /// </summary>
    public class GpuPreferenceTests
    {
        private const string Key = @"Software\Microsoft\DirectX\UserGpuPreferences";

        [Fact]
        public void FirstCheckWritesAndAsksForRestart_NextCheckPasses_StaleEntriesGo()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var exe = Path.Combine(folder, "EasiCamera.exe");
            File.WriteAllText(exe, "");
            // The Gone folder is never created, so this path stays absent from disk.
            var stale = Path.Combine(folder, "Gone", "EasiCamera.exe");
            RegistryScripts.Write64(RegistryHive.CurrentUser, Key, stale, "GpuPreference=2;");
            try
            {
                Assert.False(UserGpuPreferencesHelper.CheckRegistryForGpuPreferences(exe));
                Assert.Equal("GpuPreference=1;", RegistryScripts.Read64(RegistryHive.CurrentUser, Key, exe));
                Assert.Null(RegistryScripts.Read64(RegistryHive.CurrentUser, Key, stale));
                // The value written by the first check is already present, so no restart is asked
                // for.
                Assert.True(UserGpuPreferencesHelper.CheckRegistryForGpuPreferences(exe));
            }
            finally
            {
                RegistryScripts.Delete(RegistryHive.CurrentUser, Key, exe);
                Directory.Delete(folder, true);
            }
        }
    }
}
