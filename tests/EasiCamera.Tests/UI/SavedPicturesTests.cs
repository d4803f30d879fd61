/*
 * Checks the numbering helpers used when saving copies and creating folders, and the extension
 * lookup used on import. Each test fills its own folder with names, then asks a helper for the
 * highest number already used after a given name.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using EasiCamera.Util;
using Xunit;

namespace EasiCamera.Tests.UI
{
    /// <summary>
    /// Saving pictures from the sidebar names the copies and the new folder after what the target
    /// folder already holds, so nothing there is overwritten; importing tells pictures from videos
    /// by extension.
    /// </summary>
    public class SavedPicturesTests
    {
        /// <summary>
        /// Matches a bracketed run of digits that may be empty, so both "(2)" and "()" match.
        /// </summary>
        private const string Numbering = @"\((\d*)\)";

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts in an empty, uniquely
        /// named folder.
        /// </summary>
        private readonly DirectoryInfo _folder =
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));

        [Fact]
        public async Task SavedPicture_TakesTheNextNumberOfItsName()
        {
            Assert.Equal(0, FileHelper.FindMaxFileDescription(_folder, "Picture"));
            // Only Picture2 and Picture7 carry a number right after the prefix. Picture.jpg,
            // Picturex9.jpg and Other9.jpg leave the maximum at 7, and both extensions count.
            foreach (var name in new[] { "Picture2.png", "Picture7.jpg", "Picture.jpg", "Picturex9.jpg", "Other9.jpg" })
            {
                File.WriteAllText(Path.Combine(_folder.FullName, name), name);
            }

            // The maximum of 7 plus 1 gives Picture8.jpg.
            var next = Path.Combine(_folder.FullName, "Picture" + (FileHelper.FindMaxFileDescription(_folder, "Picture") + 1) + ".jpg");
            await FileHelper.CopyFileAsync(Path.Combine(_folder.FullName, "Picture2.png"), next);

            Assert.EndsWith("Picture8.jpg", next);
            Assert.Equal("Picture2.png", File.ReadAllText(next));
        }

        [Fact]
        public void NewFolder_IsNumberedOnlyOnceItsNameIsTaken()
        {
            // -1 means no folder of that name exists, and 0 means only the bare name is taken.
            // Neither "()" nor "Other(5)" raises the result above 2.
            Assert.Equal(-1, FileHelper.FindMaxDirctoryDescription(_folder, "2024-01-02New", Numbering));

            _folder.CreateSubdirectory("2024-01-02New");
            Assert.Equal(0, FileHelper.FindMaxDirctoryDescription(_folder, "2024-01-02New", Numbering));

            _folder.CreateSubdirectory("2024-01-02New(2)");
            _folder.CreateSubdirectory("2024-01-02New()");
            _folder.CreateSubdirectory("Other(5)");
            Assert.Equal(2, FileHelper.FindMaxDirctoryDescription(_folder, "2024-01-02New", Numbering));
        }

        [Fact]
        public void ImportedFile_IsAPictureOrVideoByItsExtensionInAnyCase()
        {
            // Upper-case extensions still match the lower-case type lists, and a name without an
            // extension gives null.
            Assert.Contains(FileUtil.GetFileLowerExtension(@"C:\photos\Class.JPG"), FileUtil.ImageType);
            Assert.Contains(FileUtil.GetFileLowerExtension("lesson.Mp4"), FileUtil.VideoType);
            Assert.Null(FileUtil.GetFileLowerExtension("README"));
        }
    }
}
