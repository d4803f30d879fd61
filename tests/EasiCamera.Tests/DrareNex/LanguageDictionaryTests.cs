/*
 * Checks, from the source tree, that every literal key the update window passes to GetLan exists
 * in each language XAML dictionary. It also checks that any value starting with the pack prefix
 * names a file under the source folder. The solution root is found by walking up from the test
 * assembly's folder until EasiCamera.sln appears.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace EasiCamera.Tests.DrareNex
{
    public class LanguageDictionaryTests
    {
        [Fact]
        public void EveryKeyTheUpdateWindowReads_IsInEachLanguageDictionary_AndItsImagesAreInTheProject()
        {
            var root = Path.GetDirectoryName(typeof(LanguageDictionaryTests).Assembly.Location);
            while (!File.Exists(Path.Combine(root, "EasiCamera.sln")))
            {
                root = Path.GetDirectoryName(root);
            }
            var src = Path.Combine(root, "003_DrareNex", "src");
            // Langer.GetLan reads the key from the language dictionary that Langer.ApplyLanguage merged.
            var keys = Regex.Matches(File.ReadAllText(Path.Combine(src, "updateinfowindow.xaml.cs")), "GetLan\\(\"(\\w+)\"\\)")
                .Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            const string pack = "pack://application:,,,/";

            foreach (var file in Directory.GetFiles(Path.Combine(src, "Resource", "Language"), "*.xaml"))
            {
                var texts = XDocument.Load(file).Root.Elements()
                    .ToDictionary(x => (string)x.Attribute(XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml")), x => x.Value);

                // Comparing against an empty array makes a failure list exactly which keys are
                // missing.
                Assert.Equal(new string[0], keys.Where(x => !texts.ContainsKey(x)).ToArray());
                Assert.All(keys.Select(x => texts[x]).Where(x => x.StartsWith(pack)),
                    x => Assert.True(File.Exists(Path.Combine(src, x.Substring(pack.Length))), x));
            }
        }
    }
}
