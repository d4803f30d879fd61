using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EasiCamera.Shell.Localizations;
using EasiCamera.Shell.Localizations.Yaml;
using EasiCamera.Tests.Communication;
using Sytazo.Windows.Localization;
using Xunit;

namespace EasiCamera.Tests.Shell
{
    /// <summary>
    /// The language job as CultureExtension starts it: CultureUtils.InitCulture reads the YAML files
    /// of the Localizations folder into Lang.
    /// </summary>
    // With the link tests, which use MissingWpf too: Mono aborts when two threads resolve its types at once.
    [Collection("Communication")]
    public class LanguageTests
    {
        private static readonly string Bin = Path.GetDirectoryName(typeof(LanguageTests).Assembly.Location);

        [Fact]
        public void InitCulture_ReadsTheYamlIntoDottedKeys_AndAMissingKeyGivesItsLastPart()
        {
            // Lang publishes the texts in the WPF application's resources; Mono has no WPF, and no application is running.
            MissingWpf.Declare();
            CultureUtils.InitCulture();
            // The test host's base folder is not the program's, so the copied Localizations folder is added as well.
            Lang.Sources.Add(new YamlLanguageSource(Path.Combine(Bin, "Localizations")));

            Assert.Equal("是", Lang.Get("Lang.Windows.Yes"));
            Assert.Equal("简体中文", Lang.Get("Lang.Language.DisplayName"));
            Assert.Equal("Missing", Lang.Get("Lang.NoSuchPart.Missing"));
        }

        [Fact]
        public void EveryLangKeyTheCodeNames_IsInTheLanguageFile()
        {
            var root = Bin;
            while (!File.Exists(Path.Combine(root, "EasiCamera.sln")))
            {
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            }
            var texts = new YamlLanguageReader(new[] { Path.Combine(root, "007_EasiCameraShell", "src", "Localizations", "zh-CHS.yml") })
                .Read(new CultureInfo("zh-CHS"));
            var skip = new[] { "stubs", "tests", "bin", "obj" };
            var files = Directory.GetFiles(root, "*.*", SearchOption.AllDirectories)
                .Where(x => x.EndsWith(".cs") || x.EndsWith(".xaml"))
                .Where(x => !x.Substring(root.Length).Split(Path.DirectorySeparatorChar).Any(skip.Contains));
            var pattern = new Regex("\"(Lang\\.[A-Za-z0-9_.]*[A-Za-z0-9_])\"|\\{DynamicResource (Lang\\.[A-Za-z0-9_.]+)\\}");
            // Keys built from names: "Lang.Update." + each progress UpdateDialogViewModel shows, and
            // "Lang.FtpUpload." + each failed result FtpUploadViewModel shows.
            var missing = files
                .SelectMany(file => pattern.Matches(File.ReadAllText(file)).Cast<Match>()
                    .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value)
                    .Select(key => key + " (" + Path.GetFileName(file) + ")"))
                .Concat(Enum.GetValues(typeof(CheckingProgress)).Cast<CheckingProgress>().Select(x => "Lang.Update." + x + " (UpdateDialogViewModel.cs)"))
                .Concat(Enum.GetValues(typeof(FtpResult)).Cast<FtpResult>().Where(x => x != FtpResult.Success).Select(x => "Lang.FtpUpload." + x + " (FtpUploadViewModel.cs)"))
                .Where(x => !texts.ContainsKey(x.Split(' ')[0]) && !x.StartsWith("Lang.EasiExplorer.No "))
                .Distinct().ToList();

            Assert.True(missing.Count == 0, "Missing: " + string.Join(", ", missing));
        }
    }
}
