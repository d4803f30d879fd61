/*
 * Checks SoftwareDetector against a throwaway registry key and temp folder. The constructor points
 * RegistryHelper's base key at a fresh subkey under HKCU. The test writes the path value and
 * creates or deletes files, and Dispose restores the old base key and deletes the subkey.
 */
using System;
using System.IO;
using EasiCamera.Helpers;
using EasiCamera.Util;
using Microsoft.Win32;
using Xunit;

namespace EasiCamera.Tests.UI
{
    /// <summary>
    /// The main menu starts a companion program only when the registry names its folder and that
    /// folder is there; the exe is taken from the folder, or from its Main subfolder.
    /// </summary>
    [Collection("Communication")]
    public class MainMenuTests : IDisposable
    {
        private readonly string _testKey = @"SOFTWARE\EasiCameraTests\" + Guid.NewGuid().ToString("N");
        private readonly RegistryKey _oldBase = RegistryHelper.GetInstance().BaseRegistryKey;
        private readonly DirectoryInfo _folder =
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

        public MainMenuTests()
        {
            RegistryHelper.GetInstance().BaseRegistryKey = Registry.CurrentUser.CreateSubKey(_testKey);
        }

        [Fact]
        public void CompanionProgram_IsStartedFromItsInstalledFolder()
        {
            // The fresh key has no path value, so nothing counts as installed and VkePath is
            // empty.
            Assert.False(SoftwareDetector.IsEasiVkeInstalled());
            Assert.Equal(string.Empty, SoftwareDetector.VkePath);

            RegistryHelper.GetInstance().SubKey = @"SOFTWARE\Velsatec\EasiVke";
            RegistryHelper.GetInstance().Write("path", _folder.FullName);
            Assert.True(SoftwareDetector.IsEasiVkeInstalled());
            Assert.False(SoftwareDetector.IsEasiActionInstalled());
            // With no exe in the folder itself, the path points into its Main subfolder.
            Assert.Equal(Path.Combine(_folder.FullName, "Main", "EasiVke.exe"), SoftwareDetector.VkePath);

            File.WriteAllText(Path.Combine(_folder.FullName, "EasiVke.exe"), string.Empty);
            Assert.Equal(Path.Combine(_folder.FullName, "EasiVke.exe"), SoftwareDetector.VkePath);

            _folder.Delete(true);
            // Deleting the folder makes the check fail, even though the registry still names it.
            Assert.False(SoftwareDetector.IsEasiVkeInstalled());
        }

        public void Dispose()
        {
            RegistryHelper.GetInstance().BaseRegistryKey.Dispose();
            RegistryHelper.GetInstance().BaseRegistryKey = _oldBase;
            // Passing false keeps the delete from throwing when the key is already gone.
            Registry.CurrentUser.DeleteSubKeyTree(_testKey, false);
        }
    }
}
