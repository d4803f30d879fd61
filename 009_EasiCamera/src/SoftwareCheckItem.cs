/*
 * Environment check that judges whether the installed software is consistent. Check reads the
 * version and ExePath from the registry, then runs an ordered chain of tests. The first failing
 * test logs why and marks the result Exceptional, and any exception does the same.
 * GetResultStatusNoticeText maps the status to one of two localized texts. The constructor sets
 * the name, starting notice, icon and event id.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using EasiCamera.Util;
using Sytazo.IO;
using Sytazo.Windows;
using Sytazo.Windows.Localization;

namespace EasiCamera
{
    /// <summary>
    /// 软件版本异常
    /// </summary>
    public class SoftwareCheckItem : CheckItem
    {
        public SoftwareCheckItem()
        {
            Name = Lang.Get("Lang.EnvironmentCheck.SoftwareVersion.Name");
            CurrentNoticeText = Lang.Get("Lang.EnvironmentCheck.SoftwareVersion.NotStartNotice");
            Icon = Application.Current.FindResource("Gemotry.EnvironmentCheck.Version") as Geometry;
            InnerMyouEventId = "EnviromentCheck_SoftwareVersion";
        }

        protected override CheckingResultStatus Check()
        {
            // Starts as WorkingWell; only a failing branch or an exception changes it.
            CheckingResultStatus status = CheckingResultStatus.WorkingWell;
            try
            {
                RegistryHelper reg = RegistryHelper.GetInstance();
                reg.SubKey = "SOFTWARE\\Velsatec\\EasiCamera";
                string currVersion = reg.Read("version");
                string exePath = reg.Read("ExePath");
                // Used by the path test: if the entry assembly's location differs from the
                // registry's ExePath in anything but case, or is null, the check fails.
                string currentExcutePath = Assembly.GetEntryAssembly().Location;
                // Snapshot of guardian processes, used only by the last test to compare their
                // directory with this app's.
                var guardianProcesses = System.Diagnostics.Process.GetProcessesByName("EasiCameraGuardian");
                // First test: the registry version is trimmed and compared case-insensitively. A
                // null value makes Equals return false, which counts as a mismatch.
                if (!EC.Info.Version.Equals(currVersion?.Trim(), StringComparison.InvariantCultureIgnoreCase))
                {
                    Log.Info("[EnviromentCheck]Software item checking, and version in registry is wrong, current excute app version is " + EC.Info.Version);
                    status = CheckingResultStatus.Exceptional;
                }
                else if (currentExcutePath == null || !currentExcutePath.Equals(exePath, StringComparison.InvariantCultureIgnoreCase))
                {
                    Log.Info("[EnviromentCheck]Software item checking, and exePath in registry is wrong, current excute path is " + currentExcutePath + ", exePath in registry is " + exePath);
                    status = CheckingResultStatus.Exceptional;
                }
                else if (Version.Parse(EC.Info.Version).CompareTo(EC.AutoUpdateService.NewVersion) < 0)
                {
                    // Reached when this app's version is older than NewVersion; for example, 1.2.0
                    // against 1.3.0 compares negative. Version.Parse throws on a malformed
                    // version, and the catch turns that into Exceptional.
                    Log.Info($"[EnviromentCheck]Software item checking, and current version is older version, new version is {EC.AutoUpdateService.NewVersion}");
                    status = CheckingResultStatus.Exceptional;
                }
                else if(!ProcessHelper.GetInstance().IsProcessesExist("EasiCameraGuardian"))
                {
                    Log.Info($"[EnviromentCheck]Software item checking, and guardian process is not exist.");
                    status = CheckingResultStatus.Exceptional;
                }
                else if (!guardianProcesses.Any(x =>
                    System.IO.Path.GetDirectoryName(currentExcutePath).Equals(System.IO.Path.GetDirectoryName(x.MainModule.FileName), StringComparison.InvariantCultureIgnoreCase)))
                {
                    // Reading MainModule of another process can throw, for example without access
                    // or across bitness, and the catch reports that as Exceptional too.
                    Log.Info($"[EnviromentCheck]Software item checking, and excute path of guardian process is not equal to path of current app.");
                    status = CheckingResultStatus.Exceptional;
                }
            }
            catch (Exception e)
            {
                status = CheckingResultStatus.Exceptional;
                Log.Warn("Error occurs in Software item.", e);
            }
            // Logged once, whichever branch decided the result.
            Log.Info($"[EnviromentCheck]Software item check result is {status}");
            return status;
        }

        protected override string GetResultStatusNoticeText(CheckingResultStatus status)
        {
            return status == CheckingResultStatus.WorkingWell
                ? Lang.Get("Lang.EnvironmentCheck.SoftwareVersion.WorkingWell")
                : Lang.Get("Lang.EnvironmentCheck.SoftwareVersion.Exceptional");
        }
    }
}
