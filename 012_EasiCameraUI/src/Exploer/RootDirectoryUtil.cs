/*
 * Builds the DriveItem entries shown as roots in the explorer: the Documents and Desktop folders,
 * ready drives and non-removable drives. Each entry carries a name, path, item type, brush and
 * geometry. Drive entries come from CreateDriveFileItem, which picks the look from the drive type
 * and falls back to a localized name when the volume label is empty or unreadable. Geometries are
 * looked up in application resources, with isFd choosing keys ending in Fd. RootSystemItems holds
 * the extra roots each explorer dialog registers for itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Sytazo.EasiUI.Controls.Explorer;
using Sytazo.IO;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI.Exploer
{
	public static class RootDirectoryUtil
	{
		/// <summary>
		/// One brush per kind of root: removable drives, other drives (network and disk share this
		/// one), documents and desktop.
		/// </summary>
		public static readonly SolidColorBrush UsbBrush = new SolidColorBrush(Color.FromRgb(101, 173, 87));
		public static readonly SolidColorBrush DiskBrush = new SolidColorBrush(Color.FromRgb(92, 129, 204));
		public static readonly SolidColorBrush DocumentBrush = new SolidColorBrush(Color.FromRgb(225, 153, 101));
		public static readonly SolidColorBrush DesktopBrush = new SolidColorBrush(Color.FromRgb(45, 138, 225));
		/// <summary>
		/// Keyed by explorer instance; dialogs add entries and nothing here removes them.
		/// </summary>
		public static readonly Dictionary<EasiCameraExplorer, IEnumerable<DriveItem>> RootSystemItems = new Dictionary<EasiCameraExplorer, IEnumerable<DriveItem>> ();

		public static ObservableCollection<DriveItem> GetRootSystemItems(bool isFd = false)
		{
			// Always a fresh collection with Documents first, then Desktop.
			return new ObservableCollection<DriveItem>
			{
				CreateDocumentItem(isFd),
				CreateDeskTopItem(isFd),
			};
		}

	    /// <summary>
	    /// 获得所有不可移动存储设备
	    /// </summary>
	    /// <returns></returns>
	    public static async Task<ObservableCollection<DriveItem>> GetUnremovableDiskItems()
	    {
	        var items = new ObservableCollection<DriveItem>();
	            // A drive that throws IOException while being turned into an item is logged and
	            // left out, so the result can be shorter than the drive list.
	            foreach (var drive in await UsbExtension.GetUnremovableDrives())
	            {
                    try
                    {
                        items.Add(CreateDriveFileItem(drive));
                    }
                    catch (IOException exception)
                    {
                        Log.Warn(exception);
                    }
	            }
	        return items;
	    }

        /// <summary>
        /// 获得所有需要的磁盘
        /// </summary>
        /// <param name="isFd">是否FD</param>
        /// <returns></returns>
		public static async Task<ObservableCollection<DriveItem>> GetRootDiskItems(bool isFd)
		{
			var items = new ObservableCollection<DriveItem>();
		    // Same per-drive skipping as above, over ready drives only.
		    foreach (var drive in await GetReadyDrives())
		    {
		        try
		        {
		            items.Add(CreateDriveFileItem(drive, isFd));
		        }
		        catch (IOException exception)
		        {
                    Log.Warn(exception);
                }
            }
			return items;
		}

		/// <summary>
        /// 获得所有可用的驱动器
        /// </summary>
        /// <returns></returns>
		public static async Task<DriveInfo[]> GetReadyDrives()
		{
			// The drive query and the IsReady checks run inside Task.Factory.StartNew, so awaiting
			// this does not hold the caller's thread while drives are checked.
			return await Task<DriveInfo[]>.Factory.StartNew(() =>
			{
				return DriveInfo.GetDrives().Where(d => d.IsReady).ToArray();
			});
		}

	    public static DriveItem CreateDriveFileItem(DriveInfo drive)
	    {
	        return CreateDriveFileItem(drive, false);
	    }

        public static DriveItem CreateDriveFileItem(DriveInfo drive, bool isFd)
        {
            string key;
            FileType type;
            SolidColorBrush brush;
            // Removable drives map to Usb and network drives to CloudDisk; every other drive type
            // maps to Disk. The key also selects the geometry resource, e.g.
            // Geometry.EasiExplorer.Usb.
            switch (drive.DriveType)
            {
                case DriveType.Removable:
                    key = "Usb";
                    brush = UsbBrush;
                    type = FileType.Usb;
                    break;
                case DriveType.Network:
                    key = "CloudDisk";
                    brush = DiskBrush;
                    type = FileType.CloudDisk;
                    break;
                default:
                    key = "Disk";
                    brush = DiskBrush;
                    type = FileType.Disk;
                    break;
            }
            string name;
            try
            {
                // Reading VolumeLabel can throw; any exception is logged and treated as an empty
                // label.
                name = drive.VolumeLabel;
            }
            catch (System.Exception ex)
            {
                Log.Warn("Error occurs in CreateDriveFileItem", ex);
                name = string.Empty;
            }
            if (string.IsNullOrEmpty(name))
            {
                switch (drive.DriveType)
                {
                    case DriveType.Removable:
                        name = Lang.Get("Lang.EasiExplorer.Usb");
                        break;
                    case DriveType.Network:
                        name = Lang.Get("Lang.EasiExplorer.CloudDisk");
                        break;
                    default:
                        name = Lang.Get("Lang.EasiExplorer.Disk");
                        break;
                }
            }
            // Example: label Data on drive D:\ gives "Data (D:)". An empty label on removable
            // drive E:\ gives the localized Usb text followed by " (E:)".
            return new DriveItem
            {
                Path = drive.Name,
                Name = name + " (" + drive.Name.Substring(0, 2) + ")",
                Type = type,
                SelecedBrush = brush,
                Geometry = GetItemGeometry("Geometry.EasiExplorer." + key)
            };
        }

        /// <summary>
		/// 获取选中的资源
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static Geometry GetItemGeometry(string key)
		{
			// FindResource throws when the key is missing, and a resource of another type yields
			// null.
			return Application.Current.FindResource(key) as Geometry;

		}

		private static DriveItem CreateDocumentItem(bool isFd = false)
		{
			return new DriveItem 
			{
                Name = Lang.Get("Lang.EasiExplorer.Document"), 
				Path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
				Type = FileType.Document,
				SelecedBrush = DocumentBrush,
				Geometry = GetItemGeometry("Geometry.EasiExplorer.Document", isFd)
			};
		}

		private static DriveItem CreateDeskTopItem(bool isFd = false)
		{
			return new DriveItem
			{
                Name = Lang.Get("Lang.EasiExplorer.Desktop"),
				Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
				Type = FileType.DeskTop,
				SelecedBrush = DesktopBrush,
				Geometry = GetItemGeometry("Geometry.EasiExplorer.Desktop", isFd)
			};
		}

		public static Geometry GetItemGeometry(string key, bool isFd = false)
		{
			// When isFd is true, Fd is appended to the key, e.g. Geometry.EasiExplorer.Desktop
			// becomes Geometry.EasiExplorer.DesktopFd. A call with only a key binds to the
			// one-argument overload above.
			return Application.Current.FindResource(isFd ? key + "Fd" : key) as Geometry;

		}
	}
}
