/*
 * A content dialog that lets the user pick image and video files in an embedded explorer and
 * either turn them into slides or delete them. The TypeFilter and SortFilter dependency properties
 * push a file pattern and a grouping onto EasiExplorer when they change. The constructor registers
 * two root folders, then wires list selection and directory changes to RefreshSelectAllCheckBox,
 * so the select-all box follows the current list. Routed commands drive insert, delete and close.
 * Insert hides the dialog first, then copies, optimizes and inserts each picture on a background
 * task and reports usage events.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sytazo.EasiUI.Controls.Explorer;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using Sytazo.Windows.Threading;
using EasiCamera.Business;
using EasiCamera.UI.Controls;
using EasiCamera.Util;

namespace EasiCamera.UI.Exploer
{
	/// <summary>
	/// 导入图片对话框
	/// </summary>
    public partial class ImportExplorer : ContentDialog
    {
        public FileTypeFilter TypeFilter
        {
            get { return (FileTypeFilter)GetValue(TypeFilterProperty); }
            set { SetValue(TypeFilterProperty, value); }
        }

        /// <summary>
        /// Changing TypeFilter rewrites EasiExplorer.FileTypeFilter with a semicolon-separated
        /// pattern list. The callback runs only on a change, so the default All never applies
        /// MediaFilter by itself, and a value outside the three cases leaves the pattern as it was.
        /// </summary>
        public static readonly DependencyProperty TypeFilterProperty =
            DependencyProperty.Register("TypeFilter", typeof(FileTypeFilter), typeof(ImportExplorer),
                                        new PropertyMetadata(FileTypeFilter.All, (s, e) =>
                                        {
                                            switch ((FileTypeFilter)e.NewValue)
                                            {
                                                case FileTypeFilter.Image:
                                                    ((ImportExplorer)s).EasiExplorer.FileTypeFilter = "*.png;*.jpeg;*.jpg;";
                                                    break;
                                                case FileTypeFilter.Video:
                                                    ((ImportExplorer)s).EasiExplorer.FileTypeFilter = "*.rm;*.rmvb;*.wmv;*.avi;*.mp4;*.3gp;*.mkv;*.flv";
                                                    break;
                                                case FileTypeFilter.All:
                                                    ((ImportExplorer)s).EasiExplorer.FileTypeFilter = FileFilterExtension.MediaFilter;
                                                    break;
                                            }
                                        }));
        public FileSortFilter SortFilter
        {
            get { return (FileSortFilter)GetValue(SortFilterProperty); }
            set { SetValue(SortFilterProperty, value); }
        }
        /// <summary>
        /// Time clears grouping and group style, while Source groups the files view by
        /// FilesView.FileGroupDescription and sets the group style. As with TypeFilter, the default
        /// Time never reaches this callback.
        /// </summary>
        public static readonly DependencyProperty SortFilterProperty =
            DependencyProperty.Register("SortFilter", typeof(FileSortFilter), typeof(ImportExplorer),
                            new PropertyMetadata(FileSortFilter.Time, (s, e) =>
                            {
                                switch ((FileSortFilter)e.NewValue)
                                {
                                    case FileSortFilter.Time:
                                        ((ImportExplorer)s).EasiExplorer.FilesView.ResetGroupDescription(null);
                                        ((ImportExplorer)s).EasiExplorer.FilesView.CurrentSortFilter = FileSortFilter.Time;
                                        ((ImportExplorer)s).EasiExplorer.FilesView.ClearGroupStyle();
                                        break;
                                    case FileSortFilter.Source:
                                        ((ImportExplorer)s).EasiExplorer.FilesView.ResetGroupDescription(new FileGroupDescription[] { FilesView.FileGroupDescription });
                                        ((ImportExplorer)s).EasiExplorer.FilesView.CurrentSortFilter = FileSortFilter.Source;
                                        ((ImportExplorer)s).EasiExplorer.FilesView.SetGroupStyle();
                                        break;
                                }

                            }));

        /// <summary>
        /// Static command objects, each a single instance shared by every dialog; the handlers
        /// below decide availability per instance.
        /// </summary>
        public static readonly ICommand InsertFiles = new RoutedCommand();

        public static readonly ICommand DeleteFiles = new RoutedCommand();

        public static readonly ICommand CloseExplorer = new RoutedCommand();

        //文件目录
        public string[] FileNames
        {
            // Selection and file names live in EasiExplorer; this dialog only forwards FileNames
            // and IsMultiSelectMode.
            get { return EasiExplorer.FileNames; }
        }
        //是否多选模式
        public bool IsMultiSelectMode
        {
            get { return EasiExplorer.IsMultiSelectMode; }
            set { EasiExplorer.IsMultiSelectMode = value; }
        }

        public ImportExplorer()
        {
            InitializeComponent();
            var item = InitSystemRoot();
            // Registers this dialog's roots under its own EasiExplorer. Dictionary.Add throws on a
            // repeated key, and this runs before the design-mode return, so it also happens in the
            // designer.
            RootDirectoryUtil.RootSystemItems.Add(this.EasiExplorer, item);
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                SelectImageCount.Text = Lang.Get("Lang.EasiExplorer.OneImageHasSelected");
                return;
            }
            EasiExplorerInitialize();
            // Handlers are wired after initialization, then one refresh sets the box's starting
            // state.
            EasiExplorer.FilesView.FilesListView.SelectionChanged += FilesListViewOnSelectionChanged;
            EasiExplorer.FilesView.CurrrentDirectoryChanged += CurrrentDirectoryChanged;
            RefreshSelectAllCheckBox();
        }

        #region 全选设置

        private void CurrrentDirectoryChanged(object sender, EventArgs e)
        {
            RefreshSelectAllCheckBox();
        }

        private void FilesListViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RefreshSelectAllCheckBox();
        }
        
        /// <summary>
        /// The box is checked only when something is selected and the selected count equals the
        /// number of file entries; folders are not counted. Example: with 3 files and 2 folders and
        /// 3 items selected, it is checked. An empty folder with nothing selected leaves it
        /// unchecked.
        /// </summary>
        private void RefreshSelectAllCheckBox()
        {
            var listView = EasiExplorer.FilesView.FilesListView;
            var fileCount = 0;
            foreach (var item in listView.Items)
            {
                var fileItem = item as FileItem;
                if (fileItem != null && fileItem.Type == FileType.File)
                {
                    fileCount++;
                }
            }
            SelectAllCheckBox.IsChecked = listView.SelectedItems.Count != 0 &&
                                            listView.SelectedItems.Count == fileCount;
        }
        #endregion

        private void EasiExplorerInitialize()
        {
            //把options框禁用掉，使用自身的选中多选
            DispatcherTask.Start(300, () =>
            {
                // This runs later through DispatcherTask.Start rather than inline. If no ListView
                // is found at that point, the list keeps its default selection mode. Multiple mode
                // makes each click toggle an item without modifier keys.
                var listView = this.FindVisualDescendant<ListView>();
                if (listView != null)
                {
                    listView.SelectionMode = SelectionMode.Multiple;
                    ListBoxSelector.SetEnabled(listView, false);
                }
            });
            EasiExplorer.UseDriveChanged = UseDriveChanged;
            EasiExplorer.LoadFileTypeFilter = FileFilterExtension.MediaFilter;
            // Subscribes to a shared app-config event; the handler checks IsVisible, so a hidden
            // dialog ignores it.
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;
            EasiExplorer.DoubleSelected += EasiExplorer_DoubleSelected;
        }

        void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            // The dialog closes itself when the app has no app type (every app type of this
            // version is a photo one).
            if (IsVisible && EC.AppConfig.CurrentAppType == null)
            {
                Hide();
            }
        }
        
        /// <summary>
        /// Mirrors a collection change into FolderItems: old drives are removed and new ones are
        /// added. A Replace supplies both lists, and a Reset, where both are null, changes nothing.
        /// </summary>
        private void UseDriveChanged(NotifyCollectionChangedEventArgs args)
		{
			if (args.OldItems != null)
			{
				foreach (DriveItem item in args.OldItems)
				{
					EasiExplorer.FolderItems.Remove(item);
				}
			}
			if (args.NewItems != null)
			{
				foreach (DriveItem item in args.NewItems)
				{
					EasiExplorer.FolderItems.Add(item);
				}
			}
		}

        private async void DeleteFiles_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
			var dialog = new DeleteConfirmContentDialog {Owner = Window.GetWindow(this)};
			await dialog.ShowAsync();
			// Nothing is deleted unless the confirm dialog reports a true Result.
			if (!dialog.Result)
			{
				return;
			}

			// removeCount counts files whose deletion failed, not files removed. Non-file items
			// are skipped and are not counted.
			int removeCount = 0;
	        var selectedFiles = EasiExplorer.FilesView.FilesListView.SelectedItems;

	        foreach (var item in selectedFiles)
	        {
		        var file = item as FileItem;
                if (file != null && file.Type == FileType.File && !FileHelper.TryDeleteLocalFile(file.FullName))
		        {
			        removeCount++;
		        }
	        }

			//没有任何文件删除失败
			string message;
	        // Example: with 3 selected, 1 failure gives the partial message, 3 failures give the
	        // failed message, and 0 gives the success message.
	        if (removeCount == 0)
	        {
				message = Lang.Get("Lang.FileExplorer.DeleteSucceed");
	        }
			//没有任何文件删除成功
			else if (removeCount == selectedFiles.Count)
			{
				message = Lang.Get("Lang.FileExplorer.DeleteFailed");
			}
			else
			{
				message = Lang.Get("Lang.FileExplorer.PartDeleteFailed");
			}

            EC.Notification.ShowInfoSmartly(message);
        }

        private void DeleteFiles_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var listView = this.FindVisualDescendant<ListView>();
            if (listView == null)
            {
                e.CanExecute = false;
                return;
            }
            // Enabled only with at least one selection and every selected entry a file; a single
            // selected folder disables deletion.
            e.CanExecute = listView.SelectedItems.Count > 0 && listView.SelectedItems.Cast<FileItem>().All(x => x.Type == FileType.File);
        }

        private async void CloseExplorer_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Hide();
        }

        private async void InsertImages_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            await InsertImages();
        }

        private void InsertImages_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var listView = this.FindVisualDescendant<ListView>();
            if (listView == null)
            {
                e.CanExecute = false;
                return;
            }
            // Same rule as delete. In addition, the selected-file count is written into
            // SelectImageCount as " (n)", e.g. " (4)", and this text refreshes each time WPF
            // requeries the command.
            e.CanExecute = listView.SelectedItems.Count > 0 &&
                listView.SelectedItems.Cast<FileItem>().All(x => x.Type == FileType.File);
            if (SelectImageCount != null)
            {
                SelectImageCount.Text = string.Format(" ({0})", listView.SelectedItems.Cast<FileItem>().Count(x => x.Type == FileType.File));
            }
        }

        private async void EasiExplorer_DoubleSelected(object sender, SelectedRoutedEventArgs args)
        {
            await InsertImages();
        }

        /// <summary>
        /// Reports eventId with a label for where folderName lives. Checks run in order, the first
        /// match wins, and all comparisons ignore case. Drive checks compare path roots: C:\Photos
        /// has root C:\, which matches a system drive item with that Path, so "C:\" is reported
        /// before the historic-photos comparison is reached.
        /// </summary>
        private void MyouPostDriverInfo(string eventId, string folderName)
        {
            if (folderName.Equals(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                StringComparison.InvariantCultureIgnoreCase))
            {
                EC.EventReporter.ReportEvent(eventId, "Desktop");
            }
            else if (EasiExplorer.UsbDriveItems.Any(f => f.Path.Equals(Path.GetPathRoot(folderName),
                StringComparison.InvariantCultureIgnoreCase)))
            {
                EC.EventReporter.ReportEvent(eventId, "RemovableDriver");
            }
            else if (EasiExplorer.SystemDriveItems.Any(d => d.Path.Equals(Path.GetPathRoot(folderName),
                StringComparison.InvariantCultureIgnoreCase)))
            {
                EC.EventReporter.ReportEvent(eventId, Path.GetPathRoot(folderName));
            }
            else if (folderName.Equals(EC.Path.ParentPhotoesFolder, StringComparison.InvariantCultureIgnoreCase))
            {
                EC.EventReporter.ReportEvent(eventId, "历史图片");
            }
            else
            {
                EC.EventReporter.ReportEvent(eventId, "UnknowDriver");
            }
        }

        private List<DriveItem> InitSystemRoot()
        {
            // Two fixed roots for this dialog: the historic photos folder and the desktop.
            return new List<DriveItem>(2)
                {
                    new DriveItem
                    {
                        Name = Lang.Get("Lang.EasiExplorer.HistoricPhotos"),
                        Path = EC.Path.ParentPhotoesFolder,
                        Type = FileType.Document,
                        SelecedBrush = RootDirectoryUtil.DocumentBrush,
                        Geometry = RootDirectoryUtil.GetItemGeometry("Geometry.Explorer.HistoricPhotos")
                    },
                    new DriveItem
                    {
                        Name = Lang.Get("Lang.EasiExplorer.Desktop"),
                        Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                        Type = FileType.DeskTop,
                        SelecedBrush = RootDirectoryUtil.DesktopBrush,
                        Geometry = RootDirectoryUtil.GetItemGeometry("Geometry.EasiExplorer.Desktop")
                    }
                };
        }
        
        /// <summary>
        /// 插入图片
        /// </summary>
        public async Task InsertImages()
        {
            // The dialog is hidden and awaited before any file work starts.
            await HideAsync();
            // All file work and event reporting run on a pool thread through Task.Run.
            await Task.Run(() =>
                {
                    FileNames.ForEach(x =>
                    {
                        var extersion = FileUtil.GetFileLowerExtension(x);
                        if (extersion != null && FileUtil.ImageType.Contains(extersion))
                        {
                            // Images already under the current photo save folder are used in
                            // place; any other image is copied first and the copy's path is used.
                            // An optimized version is written under the temp folder, and both
                            // paths go into the slide.
                            string path = x.Contains(EC.Path.CurrentPhotoSaveFolder)
                                ? x
                                : EC.ImageApi.CopyImage(x);
                            var optmizationpath = ImageOptimization.Optimization(
                                path, EC.Path.TempFolder);
                            SlideHelper.InsertPictureSlide(
                                new ImageModel(path, optmizationpath, ImageOriginalSource.Import), false);
                        }
                        // Videos are inserted from their original path without copying or
                        // optimizing.
                        if (extersion != null && FileUtil.VideoType.Contains(extersion.ToLowerInvariant()))
                        {
                            SlideHelper.InsertVideoSlide(x);
                        }
                    });

                    // After insertion, each file gets one source event and one size event (empty
                    // text when no size message is produced), followed by a single count event.
                    FileNames.ForEach(p =>
                                    MyouPostDriverInfo("ImageImport_SourceDriver",
                                                      Path.GetDirectoryName(p)));
                    FileNames.ForEach(p =>
                    {
                        var fileInfo = new FileInfo(p);
                        EC.EventReporter.ReportEvent("ImageImport_ImageSize",
                                                     DiagnosticsLog.ConvertImageSizeToMyouMessage(fileInfo.Length) ??
                                                     "");
                    });
                    EC.EventReporter.ReportEvent("ImageImport_Count",
                                                 FileNames.Length.ToString());
                });
        }

        /// <summary>
        /// The checked state adds every list item, folders included; the checkbox click handler
        /// below adds files only.
        /// </summary>
        private void SelectAllButton_OnChecked(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.EasiExplorer.FilesView.FilesListView.Items)
            {
                this.EasiExplorer.FilesView.FilesListView.SelectedItems.Add(item);
            }
        }

        private void SelectAllButton_OnUnchecked(object sender, RoutedEventArgs e)
        {
            this.EasiExplorer.FilesView.FilesListView.SelectedItems.Clear();
        }

        private void SelectAllCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            if (SelectAllCheckBox.IsChecked == true)
            {
                foreach (var item in this.EasiExplorer.FilesView.FilesListView.Items)
                {
                    var fileItem = item as FileItem;
                    if (fileItem != null && fileItem.Type == FileType.File)
                    {
                        this.EasiExplorer.FilesView.FilesListView.SelectedItems.Add(item);
                    }
                }
                // With no files in the list nothing gets selected, so the box is reset to
                // unchecked.
                if (this.EasiExplorer.FilesView.FilesListView.SelectedItems.Count == 0)
                {
                    SelectAllCheckBox.IsChecked = false;
                }

            }
            else
            {
                // Unchecking clears the whole selection, including any folders.
                this.EasiExplorer.FilesView.FilesListView.SelectedItems.Clear();
            }
        }
	}
}
