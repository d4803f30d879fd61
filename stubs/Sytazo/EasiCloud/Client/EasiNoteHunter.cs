// Stand-in for the maker's Sytazo.EasiCloud.Client.EasiNoteHunter, which finds the installed EasiNote:
// here its version is read from the registry entry EasiNote 5 writes (HKLM SOFTWARE\[Wow6432Node\]
// Velsatec\EasiNote5, value "version"); none gives 0.0.
using System;
using Microsoft.Win32;

namespace Sytazo.EasiCloud.Client
{
    public class EasiNoteHunter
    {
        public Version CurrentVersion { get; private set; } = new Version();

        public static EasiNoteHunter SnapShot()
        {
            var hunter = new EasiNoteHunter();
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Velsatec\EasiNote5")
                ?? Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Velsatec\EasiNote5"))
            {
                if (Version.TryParse(key?.GetValue("version")?.ToString(), out var version))
                {
                    hunter.CurrentVersion = version;
                }
            }

            return hunter;
        }
    }
}
