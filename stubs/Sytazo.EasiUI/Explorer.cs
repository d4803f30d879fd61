// Stand-in for the maker's EasiUI file explorer parts (Sytazo.EasiUI.Controls.Explorer): only the members EasiCamera calls.
// Files and drives are read from the file system; pictures get thumbnails; no shell icons, shortcuts or USB notices here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Sytazo.EasiUI.Controls.Explorer
{
    public enum FileType
    {
        File,
        Directory,
        Drive,
        Usb,
        Disk,
        CloudDisk,
        Document,
        DeskTop,
        Shortcut
    }

    public enum FileStatus
    {
        Idle,
        Editing,
        NotEditing
    }

    public enum ViewState
    {
        Icon,
        ListView
    }

    /// <summary>
    /// A root entry of the explorer's side list: a drive or a known folder.
    /// </summary>
    public class DriveItem
    {
        public string Path { get; set; }

        public string Name { get; set; }

        public FileType Type { get; set; }

        public Brush SelecedBrush { get; set; }

        public Geometry Geometry { get; set; }
    }

    /// <summary>
    /// A file name as the list shows it; sorted by its name.
    /// </summary>
    public class FileNameString : IComparable
    {
        public FileNameString(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;

        public int CompareTo(object obj) => string.Compare(Name, (obj as FileNameString)?.Name, StringComparison.CurrentCulture);
    }

    /// <summary>
    /// A file, folder or shortcut in the file list.
    /// </summary>
    public class FileItem : NotificationObject
    {
        private ImageSource _smallIcon;
        private ImageSource _thumbnail;
        private FileStatus _fileStatus;

        public FileType Type { get; set; }

        public string Path { get; set; }

        public string FullName { get; set; }

        public FileNameString Name { get; set; }

        public DateTime DataTime { get; set; }

        public long Size { get; set; }

        public int GroupSortHint { get; set; }

        public ImageSource SmallIcon
        {
            get => _smallIcon;
            set => SetValue(ref _smallIcon, value);
        }

        public ImageSource Thumbnail
        {
            get => _thumbnail;
            set => SetValue(ref _thumbnail, value);
        }

        public FileStatus FileStatus
        {
            get => _fileStatus;
            set => SetValue(ref _fileStatus, value);
        }
    }

    /// <summary>
    /// One part of a path in the explorer's breadcrumb.
    /// </summary>
    public class IndexerItem
    {
        public string Name { get; set; }

        public string Path { get; set; }
    }

    public class EnoughSpaceChangedEventArgs : EventArgs
    {
        public EnoughSpaceChangedEventArgs(bool newValue, int cuttedCount)
        {
            NewValue = newValue;
            CuttedCount = cuttedCount;
        }

        public bool NewValue { get; }

        public int CuttedCount { get; }
    }

    /// <summary>
    /// The breadcrumb panel, which would hide the first parts when they do not fit; this stand-in
    /// lays them out in a row and never hides any.
    /// </summary>
    public class AutoTrimmingPanel : StackPanel
    {
        public AutoTrimmingPanel()
        {
            Orientation = Orientation.Horizontal;
        }

        public event EventHandler<EnoughSpaceChangedEventArgs> EnoughSpaceChanged;
    }

    public class SelectedRoutedEventArgs : RoutedEventArgs
    {
        public SelectedRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public string FileName { get; set; }
    }

    /// <summary>
    /// A user action in the explorer, for usage reports.
    /// </summary>
    public class OperationRecord
    {
        public string Type { get; set; }

        public string Value { get; set; }
    }

    public class OperationRecordedRoutedEventArgs : RoutedEventArgs
    {
        public OperationRecordedRoutedEventArgs(RoutedEvent routedEvent, object source) : base(routedEvent, source)
        {
        }

        public OperationRecord OperationRecord { get; set; }
    }

    public class SelectedFilesChangedEventArgs : EventArgs
    {
        public SelectedFilesChangedEventArgs(string[] fileNames)
        {
            FileNames = fileNames;
        }

        public string[] FileNames { get; }
    }

    public class ClickedEventArgs : EventArgs
    {
        public ClickedEventArgs(string fileName, FileType fileType)
        {
            FileName = fileName;
            FileType = fileType;
        }

        public string FileName { get; }

        public FileType FileType { get; }
    }

    /// <summary>
    /// Where the explorer was before it opened a folder, for its Back command.
    /// </summary>
    public class BackDirectoryRecord
    {
        public BackDirectoryRecord(int systemIndex, int diskIndex, string path)
        {
            SystemIndex = systemIndex;
            DiskIndex = diskIndex;
            Path = path;
        }

        public int SystemIndex { get; }

        public int DiskIndex { get; }

        public string Path { get; }
    }

    public static class FileFilterExtension
    {
        internal const string ImageFilter = "*.png;*.jpeg;*.jpg;*.bmp";

        public const string AvFilter = "*.mp4;*.avi;*.wmv;*.mov;*.mkv";

        public const string MediaFilter = ImageFilter + ";" + AvFilter;
    }

    public static class DirectoryIndexerUtil
    {
        /// <summary>
        /// The directory and its parents, root first.
        /// </summary>
        public static IEnumerable<IndexerItem> GetIndexerParts(this DirectoryInfo directory)
        {
            var parts = new List<IndexerItem>();
            for (var info = directory; info != null; info = info.Parent)
            {
                parts.Insert(0, new IndexerItem { Name = info.Name, Path = info.FullName });
            }
            return parts;
        }

        public static bool IsRootDirectory(this DirectoryInfo directory) => directory?.Parent == null;

        public static bool IsDesktop(this DirectoryInfo directory) =>
            IsFolder(directory, Environment.SpecialFolder.Desktop);

        public static bool IsDocument(this DirectoryInfo directory) =>
            IsFolder(directory, Environment.SpecialFolder.MyDocuments);

        private static bool IsFolder(DirectoryInfo directory, Environment.SpecialFolder folder) =>
            directory != null && string.Equals(directory.FullName.TrimEnd('\\', '/'),
                Environment.GetFolderPath(folder).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
    }

    public static class UsbExtension
    {
        /// <summary>
        /// Raised when a USB drive is plugged in; no drive notices come here.
        /// </summary>
        public static event Action<DriveInfo> UsbPlugIn;

        public static event Action<DriveInfo> UsbPlugOut;

        public static Task<IEnumerable<DriveInfo>> GetRemovableDrives() => GetDrives(true);

        public static Task<IEnumerable<DriveInfo>> GetUnremovableDrives() => GetDrives(false);

        private static Task<IEnumerable<DriveInfo>> GetDrives(bool removable)
        {
            return Task.Run(() => DriveInfo.GetDrives()
                .Where(d => d.IsReady && (d.DriveType == DriveType.Removable) == removable)
                .ToList().AsEnumerable());
        }
    }

    public static class FolderUtil
    {
        /// <summary>
        /// The folders and the files of the directory, the files only with one of the extensions
        /// (as ".jpg"; all when null); hidden ones are left out.
        /// </summary>
        public static List<FileItem> GetDirectoryChildren(DirectoryInfo directory, IEnumerable<string> extensions,
            CancellationToken token = default)
        {
            var items = new List<FileItem>();
            foreach (var info in directory.EnumerateFileSystemInfos())
            {
                token.ThrowIfCancellationRequested();
                if (IsFileHidden(info))
                {
                    continue;
                }
                if (info is DirectoryInfo folder)
                {
                    items.Add(CreateDirectoryItem(folder));
                }
                else if (extensions == null || extensions.Any(e => e.Equals(info.Extension, StringComparison.OrdinalIgnoreCase)))
                {
                    items.Add(CreateFileItem((FileInfo) info));
                }
            }
            return items;
        }

        public static bool IsCloudPath(string path) => false;

        public static FileType GetFileType(string path)
        {
            if (Directory.Exists(path))
            {
                return FileType.Directory;
            }
            return path.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase) ? FileType.Shortcut : FileType.File;
        }

        public static bool IsFileHidden(FileSystemInfo info) => (info.Attributes & FileAttributes.Hidden) != 0;

        public static FileItem CreateDirectoryItem(DirectoryInfo directory) =>
            CreateItem(directory, FileType.Directory, directory.FullName, 0);

        public static FileItem CreateFileItem(FileInfo file) => CreateItem(file, FileType.File, file.FullName, file.Length);

        public static FileItem CreateShortcutItem(FileInfo file, string targetPath) =>
            CreateItem(file, FileType.Shortcut, targetPath, 0);

        /// <summary>
        /// The target of a shortcut file; shortcuts are not read here, so none.
        /// </summary>
        public static string ParseShortcut(string path) => null;

        private static FileItem CreateItem(FileSystemInfo info, FileType type, string path, long size)
        {
            return new FileItem
            {
                Type = type,
                Path = path,
                FullName = info.FullName,
                Name = new FileNameString(info.Name),
                DataTime = info.LastWriteTime,
                Size = size
            };
        }
    }

    /// <summary>
    /// Whether a list box selects by dragging a rectangle; this stand-in only keeps the flag.
    /// </summary>
    public static class ListBoxSelector
    {
        public static readonly DependencyProperty EnabledProperty = DependencyProperty.RegisterAttached(
            "Enabled", typeof(bool), typeof(ListBoxSelector), new PropertyMetadata(false));

        public static bool GetEnabled(DependencyObject element) => (bool) element.GetValue(EnabledProperty);

        public static void SetEnabled(DependencyObject element, bool value) => element.SetValue(EnabledProperty, value);
    }

    /// <summary>
    /// Shell icons and thumbnails; the shell is not here, so there are no icons, and only pictures
    /// have thumbnails.
    /// </summary>
    public static class ThumbnailIconUtil
    {
        public static ImageSource GetSmallIcon(string path) => null;

        public static ImageSource GetLargeIcon(string path) => null;

        /// <summary>
        /// A small picture of a picture file, frozen so that any thread can hand it on; null for
        /// other files and for a picture that can't be read.
        /// </summary>
        public static ImageSource GetThumbnail(string path)
        {
            if (!FileFilterExtension.ImageFilter.Split(';').Contains("*" + System.IO.Path.GetExtension(path).ToLowerInvariant()))
            {
                return null;
            }
            try
            {
                using (var stream = File.OpenRead(path))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.DecodePixelWidth = 128;
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException || e is FormatException)
            {
                return null;
            }
        }

        public static void ReplaceDispatcher(ImageSource image, Dispatcher dispatcher)
        {
        }
    }
}
