using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.Diagnostics.Annotations;
using Sytazo.EasiUI.Controls.Explorer;
using Sytazo.Linq;
using Sytazo.Windows;
using Sytazo.Windows.Threading;
using EasiCamera.Util;

namespace EasiCamera.UI.Exploer
{
    public partial class EasiCameraExplorer
    {
        /// <summary>
        /// Resolved once, when the type is first used.
        /// </summary>
        public static readonly DirectoryInfo         DefaultDirectoryInfo = new DirectoryInfo(EC.Path.ParentPhotoesFolder);
        public static readonly ICommand              BackDirectory              = new RoutedCommand();
        public static readonly RoutedEvent           SingleSelectedEvent        = EventManager.RegisterRoutedEvent(nameof(SingleSelected), RoutingStrategy.Bubble, typeof(EventHandler<SelectedRoutedEventArgs>), typeof(EasiCameraExplorer));
        public static readonly RoutedEvent           DoubleSelectedEvent        = EventManager.RegisterRoutedEvent(nameof(DoubleSelected), RoutingStrategy.Bubble, typeof(EventHandler<SelectedRoutedEventArgs>), typeof(EasiCameraExplorer));
        public static readonly RoutedEvent           OperationRecordedEvent     = EventManager.RegisterRoutedEvent(nameof(OperationRecorded), RoutingStrategy.Bubble, typeof(EventHandler<OperationRecordedRoutedEventArgs>), typeof(EasiCameraExplorer));
        public const           string                DmFileExplorerSwitchRootDirectory = "Dm_FileExplorer_SwitchRootDirectory";
        public const           string                DmFileExplorerFileView = "Dm_FileExplorer_FileView";
        public const           string                DmFileExplorerIndexer = "Dm_FileExplorer_Indexer";
        public const           string                DmFileExplorerIndexerEllipsis = "Dm_FileExplorer_IndexerEllipsis";
        public const           string                DmFileExplorerBack = "Dm_FileExplorer_Back";
        public const           string                Icon = "Icon";
        public const           string                List = "List";

        private bool           _loadOnce;
        private bool           _isInitial;
        private bool           _useBackDirectoryStack;
        private bool _isLoadingDisksFlag;
        private bool _isUsbSelectedFlag;
        private string[]       _fileNames;
        private bool           _isClicked;
        private bool           _isFinishEidtDirectoryNanme;
        private ScrollViewer   _scrollViewer;
        private string         _directoryEidtingName;
        public Action<NotifyCollectionChangedEventArgs> UseDriveChanged;
        private readonly Stack<BackDirectoryRecord> _backDirectoryStack = new Stack<BackDirectoryRecord>();

        public FileType ExplorerSelectType
        {
            get { return FilesView.ExplorerSelectType; }
            set { FilesView.ExplorerSelectType = value; }
        }

        public System.Collections.ObjectModel.ObservableCollection<Sytazo.EasiUI.Controls.Explorer.DriveItem> SystemDriveItems { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Sytazo.EasiUI.Controls.Explorer.DriveItem> FolderItems { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<Sytazo.EasiUI.Controls.Explorer.DriveItem> UsbDriveItems { get; set; }

        /// <summary>
        /// Reads and writes the first ListView in the visual tree. Before the template is applied,
        /// reads return Extended and writes are dropped. The drag selector is turned off in
        /// Multiple mode.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get
            {
                var listView = VisualHelper.FindVisualDescendant<ListView>(this);
                if (listView != null)
                {
                    return listView.SelectionMode;
                }

                return SelectionMode.Extended;
            }
            set
            {
                var listView = VisualHelper.FindVisualDescendant<ListView>(this);
                if (listView != null)
                {
                    listView.SelectionMode = value;
                    ListBoxSelector.SetEnabled(listView, value != SelectionMode.Multiple);
                }
            }
        }

        public string LoadFileTypeFilter
        {
            get { return FilesView.LoadFileTypeFilter; }
            set { FilesView.LoadFileTypeFilter = value; }
        }

        public string FileTypeFilter
        {
            get { return FilesView.FileTypeFilter; }
            set { FilesView.FileTypeFilter = value; }
        }

        /// <summary>
        /// Never null: it is empty when nothing is selected or after an operation is recorded.
        /// </summary>
        public string[] FileNames
        {
            get
            {
                if (_fileNames == null)
                {
                    _fileNames = new string[0];
                }

                return _fileNames;
            }
            private set { _fileNames = value; }
        }

        /// <summary>
        /// 选择的文件名
        /// </summary>
        public string FileName
        {
            get { return FileNames.FirstOrDefault(); }
        }

        public bool IsMultiSelectMode
        {
            get { return FilesView.IsMultiSelectMode; }
            set { FilesView.IsMultiSelectMode = value; }
        }

        public ViewState CurrentViewState
        {
            get { return FilesView.CurrentViewState; }
            set { FilesView.CurrentViewState = value; }
        }

        public string HintText
        {
            get { return FilesView.HintText; }
            set { FilesView.HintText = value; }
        }

        public ImageSource HintImage
        {
            get { return FilesView.HintImage; }
            set { FilesView.HintImage = value; }
        }

        /// <summary>
        /// 属性：当前显示的文件夹
        /// </summary>
        public static readonly DependencyProperty CurrentDirectoryInfoProperty = DependencyProperty.Register(
            "CurrentDirectoryInfo",
            typeof (DirectoryInfo),
            typeof (EasiCameraExplorer),
            new PropertyMetadata(null, OnCurrentDisplayFolderChanged));

        public DirectoryInfo CurrentDirectoryInfo
        {
            get { return (DirectoryInfo) GetValue(CurrentDirectoryInfoProperty); }
            set { SetValue(CurrentDirectoryInfoProperty, value); }
        }

        private static void OnCurrentDisplayFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var explorer = (EasiCameraExplorer) d;
            try
            {
                // Setting the property again below re-enters this handler with the default folder.
                explorer.IndexerItemsBox.ItemsSource = DirectoryIndexerUtil.GetIndexerParts(explorer.CurrentDirectoryInfo);
            }
            catch (DriveNotFoundException)
            {
                explorer.CurrentDirectoryInfo = DefaultDirectoryInfo;
            }
            catch (IOException e1)
            {
                // Other IO errors leave the indexer showing the previous folder.
                Sytazo.IO.Log.Warn(e1);
            }
        }

        public event EventHandler<SelectedRoutedEventArgs> SingleSelected
        {
            add { AddHandler(SingleSelectedEvent, value); }
            remove { RemoveHandler(SingleSelectedEvent, value); }
        }

        protected virtual void OnSingleSelected(string path)
        {
            var args = new SelectedRoutedEventArgs(SingleSelectedEvent, this);
            args.FileName = path;
            RaiseEvent(args);
        }

        public event EventHandler<SelectedRoutedEventArgs> DoubleSelected
        {
            add { AddHandler(DoubleSelectedEvent, value); }
            remove { RemoveHandler(DoubleSelectedEvent, value); }
        }

        protected virtual void OnDoubleSelected(string path)
        {
            var args = new SelectedRoutedEventArgs(DoubleSelectedEvent, this);
            args.FileName = path;
            RaiseEvent(args);
        }

        public event EventHandler<OperationRecordedRoutedEventArgs> OperationRecorded
        {
            add { AddHandler(OperationRecordedEvent, value); }
            remove { RemoveHandler(OperationRecordedEvent, value); }
        }

        protected virtual void OnOperationRecorded(OperationRecord record)
        {
            var args = new OperationRecordedRoutedEventArgs(OperationRecordedEvent, this) { OperationRecord = record };
            RaiseEvent(args);
        }

        public void FilesView_OnSelectedFilesChanged(object sender, SelectedFilesChangedEventArgs e)
        {
            if (SelectionMode == SelectionMode.Multiple)
            {
                var listView = VisualHelper.FindVisualDescendant<ListView>(this);
                // In Multiple mode, if any of these checks is true the previous selection stays.
                if (MultipleModeExtension.IsNoneTargetFileType(listView, ExplorerSelectType)
                    || MultipleModeExtension.SelectNotTargetType(listView, ExplorerSelectType)
                    || MultipleModeExtension.SelectTargetType(listView, ExplorerSelectType))
                {
                    return;
                }
            }

            FileNames = e.FileNames;
        }

        private void FilesView_OnSingleClicked(object sender, ClickedEventArgs e)
        {
            if (e.FileType == ExplorerSelectType)
            {
                OnSingleSelected(e.FileName);
            }
        }

        private void FilesView_OnDoubleClicked(object sender, ClickedEventArgs e)
        {
            // A file is selected and reported. A folder only adds a Back entry when history is
            // already running. Any other type (such as a drive) starts history and selects its
            // root in the disk list.
            if (e.FileType == FileType.File)
            {
                FileNames = new[] { e.FileName };
                OnDoubleSelected(e.FileName);
                return;
            }

            if (e.FileType == FileType.Directory)
            {
                if (_useBackDirectoryStack)
                {
                    _backDirectoryStack.Push(new BackDirectoryRecord(RootSystemListBox.SelectedIndex, RootDiskListBox.SelectedIndex, CurrentDirectoryInfo.FullName));
                }
                return;
            }

            _useBackDirectoryStack = true;
            _backDirectoryStack.Push(new BackDirectoryRecord(RootSystemListBox.SelectedIndex, RootDiskListBox.SelectedIndex, CurrentDirectoryInfo.FullName));
            UpdateRootTree(e.FileName);
        }

        private void UpdateRootTree(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // For example, "D:\Photos\Day1" gives "D:\". The comparison below is exact and
            // case-sensitive.
            var rootName = new DirectoryInfo(fileName).Root.Name;
            var diskItems = (ObservableCollection<DriveItem>)RootDiskListBox.ItemsSource;
            if (diskItems == null)
            {
                return;
            }

            foreach (var item in diskItems)
            {
                if (item.Path.Equals(rootName))
                {
                    RootDiskListBox.SelectedItem = item;
                    // Only one of the two root lists holds a selection at any time.
                    RootSystemListBox.SelectedIndex = -1;
                    return;
                }
            }
        }

        public EasiCameraExplorer()
        {
            InitializeComponent();

            // In the designer only the XAML is built. No drives, sorting or services are touched.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Groups are sorted by descending hint, then by type, then newest first.
            IEnumerable<SortDescription> sortDescriptions = new List<SortDescription>
            {
                new SortDescription("GroupSortHint", ListSortDirection.Descending),
                new SortDescription("Type", ListSortDirection.Ascending),
                new SortDescription("DataTime", ListSortDirection.Descending)
            };
            // Created before the CollectionChanged subscription below, which forwards changes to
            // UseDriveChanged.
            UsbDriveItems = new System.Collections.ObjectModel.ObservableCollection<Sytazo.EasiUI.Controls.Explorer.DriveItem>();
            FilesView.ResetSortDescriptionList(sortDescriptions);
            ExplorerSelectType = FileType.File;

            FilesView.HasCheckBox = true;

            OperationRecorded += EasiCameraExplorer_OperationRecorded;
            Loaded += EasiCameraExplorer_Loaded;
            UsbDriveItems.CollectionChanged += UsbDriveItems_CollectionChanged;
            FilesView.MouseUp += FilesView_MouseUp;

            FilesView.DefaultFolderPath = DefaultDirectoryInfo.FullName;
            FtpUploadGrid.DataContext = Sytazo.Composition.Container.Current.Get<EasiCamera.Model_.FtpUploadViewModel>();
        }

        private void FilesView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is ScrollViewer)
            {
                ExitDirectoryNameEdit();
            }
        }

        /// <summary>
        /// Loaded fires every time the explorer is shown. _loadOnce guards filling the roots, and
        /// _isInitial guards the DataContext and the device hooks.
        /// </summary>
        private async void EasiCameraExplorer_Loaded(object sender, RoutedEventArgs e)
        {
            ClearSelectedFiles();

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // 仅第一次加载界面
            if (!_loadOnce)
            {
                _loadOnce = true;
                UpdateRootSystem();
                // The fixed disks are filled before the removable drives are synced.
                await UpdateRootDisks();
            }
            
            IndexerListBox.Visibility = Visibility.Collapsed;
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }

            await UpdateRemovableDrives();

            if (!_isInitial)
            {
                _isInitial = true;
                DataContext = this;

			    ListenRemovableDrive();
                // Honours a SetUsbSelected call that came before the first load.
                if (_isUsbSelectedFlag)
                {
                    TrySelectUsb();
                }
            }

            // Deferred: falls back to the default folder when none is set, and refreshes when the
            // shown folder has been deleted.
            DispatcherTask.Start(200, async () =>
            {
                if (CurrentDirectoryInfo == null)
                {
                    SetDefaultDirectory();
                }
                if (CurrentDirectoryInfo != null && !Directory.Exists(CurrentDirectoryInfo.FullName))
                {
                    await RefreshView();
                }
            });
        }

        private void ClearSelectedFiles()
        {
            var listView = VisualHelper.FindVisualDescendant<ListView>(this);
            if (listView == null)
            {
                return;
            }
            // In Single mode the selection is kept.
            if (listView.SelectionMode != SelectionMode.Single)
            {
                listView.SelectedItems.Clear();
            }
        }

        private void EasiCameraExplorer_OperationRecorded(object sender, OperationRecordedRoutedEventArgs e)
        {
            // Clears the cached names, so FileNames reads as empty until the next selection.
            _fileNames = null;
        }

        private void UpdateRootSystem()
        {
            if (FolderItems == null)
            {
                FolderItems = new System.Collections.ObjectModel.ObservableCollection<Sytazo.EasiUI.Controls.Explorer.DriveItem>();
            }

            FolderItems.Clear();
            // RootSystemItems is keyed per explorer instance. An instance with no entry gets an
            // empty list.
            if (RootDirectoryUtil.RootSystemItems != null && RootDirectoryUtil.RootSystemItems.ContainsKey(this))
            {
                RootDirectoryUtil.RootSystemItems[this].ForEach(x =>
                {
                    FolderItems.Add(x);
                });
            }
        }

        /// <summary>
        /// Syncs UsbDriveItems with the present removable drives. Returns false only when there are
        /// none, after emptying the list.
        /// </summary>
        private async Task<bool> UpdateRemovableDrives()
        {
            var removableDrives = await UsbExtension.GetRemovableDrives();
            var usbDirvies = removableDrives as System.IO.DriveInfo[] ?? removableDrives.ToArray();
            if (usbDirvies.Length == 0)
            {
                while (UsbDriveItems.Count > 0)
                {
                    // Removing items one by one raises a Remove change per drive rather than a
                    // single Reset.
                    UsbDriveItems.RemoveAt(0);
                }
                return false;
            }
            // 删除列表中不存在的移动设备
            var removeDiskItems = UsbDriveItems.Where(x => !usbDirvies.Any(y => y.Name.Equals(x.Path))).ToList();
            if (removeDiskItems.Any())
            {
                removeDiskItems.ForEach(x =>
                {
                    UsbDriveItems.Remove(x);
                });
            }

            // 把新移动设备插入到文件资源管理器界面
            usbDirvies.ForEach(x =>
            {
                // Drives whose root cannot be reached yet are skipped.
                if (Directory.Exists(x.Name) && !UsbDriveItems.Any(y => y.Path.Equals(x.Name)))
                {
                    UsbDriveItems.Add(RootDirectoryUtil.CreateDriveFileItem(x));
                }
            });

            return true;

        }

        private async Task<bool> UpdateRootDisks()
        {
            if (SystemDriveItems == null)
            {
                SystemDriveItems = new System.Collections.ObjectModel.ObservableCollection<Sytazo.EasiUI.Controls.Explorer.DriveItem>();
            }

            // System drives are read only once. Later calls keep the existing list.
            if (SystemDriveItems.Count > 0)
            {
                return true;
            }
            (await RootDirectoryUtil.GetUnremovableDiskItems()).ForEach(x =>
            {
                SystemDriveItems.Add(x);
            });
            return true;
        }

        private void UsbDriveItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (UseDriveChanged != null)
            {
                UseDriveChanged(e);
            }
        }

        private void ResetBackDirectoryQueue()
        {
            _useBackDirectoryStack = false;
            _backDirectoryStack.Clear();
        }

        /// <summary>
        /// 监听新设备插入事件
        /// </summary>
        private void ListenRemovableDrive()
        {
            var window = Window.GetWindow(this);
            // Without a window, or if the hook cannot be added, no device events are subscribed.
            if (window == null || !Sytazo.Windows.UsbDevice.DeviceServiceManager.UsbDeviceUpdated.AddDeviceChangedHook(window))
            {
                return;
            }

            // Unsubscribing first keeps a single handler per event when this runs again.
            UsbExtension.UsbPlugIn -= UsbPlugIn;
            UsbExtension.UsbPlugIn += UsbPlugIn;

            UsbExtension.UsbPlugOut -= UsbPlugOut;
            UsbExtension.UsbPlugOut += UsbPlugOut;

            Sytazo.Windows.UsbDevice.DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated -= UsbDeviceUpdated_DeviceUpdated;
            Sytazo.Windows.UsbDevice.DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated += UsbDeviceUpdated_DeviceUpdated;
        }

        /// <summary>
        /// 刷新文件资源管理器根目录
        /// </summary>
        private async void UsbDeviceUpdated_DeviceUpdated(object sender, Sytazo.Windows.UsbDevice.DeviceUpdatedEventArgs e)
        {

            // Only a finished removal counts as unplugging. Every other update type is handled as
            // a plug-in.
            if (e.UsbDeviceUpdatedType == Sytazo.Windows.UsbDevice.DeviceUpdatedType.DeviceRemoveComplete)
            {
                await RefreshDirectorySource_OnPlugOut();
            }
            else
            {
                await RefreshDirectorySource_OnPlugIn();
            }
        }

        private async Task RefreshDirectorySource_OnPlugIn()
        {
            // While this flag is set, SetUsbSelected waits before selecting a USB drive.
            _isLoadingDisksFlag = true;
            var allDisksItems = await RootDirectoryUtil.GetUnremovableDiskItems();
            if (!(RootSystemListBox.ItemsSource is ObservableCollection<DriveItem> source))
            {
                return;
            }

            // Adds only disks not already listed. It stops at the first unreachable one, so later
            // disks wait for the next device event.
            foreach (var driveInfo in allDisksItems.Where(driveInfo => source.All(d => d.Path != driveInfo.Path)).ToList())
            {
                if (!Directory.Exists(driveInfo.Path))
                {
                    break;
                }
                source.Add(driveInfo);
            }
            _isLoadingDisksFlag = false;
        }

        private async Task RefreshDirectorySource_OnPlugOut()
        {
            var drives = await RootDirectoryUtil.GetRootDiskItems(false);
            if (!(RootSystemListBox.ItemsSource is ObservableCollection<DriveItem> source))
            {
                return;
            }

            // 是否当前目录已被删除
            if (drives.All(x=>x.Path != CurrentDirectoryInfo.Root.Name))
            {
                SetDefaultDirectory();
            }

            // Document and Desktop are matched by their localized names and are never removed.
            // Every other entry without a matching drive is dropped.
            source.Where(x => x.Path != Sytazo.Windows.Localization.Lang.Get("Lang.EasiExplorer.Document") &&
                              x.Path != Sytazo.Windows.Localization.Lang.Get("Lang.EasiExplorer.Desktop") &&
                              drives.All(y => y.Path != x.Path)).ToList().ForEach(d => source.Remove(d));
        }

        private void UsbPlugOut(System.IO.DriveInfo driveInfo)
        {
            if (driveInfo == null)
            {
                return;
            }

            var oldDrive = UsbDriveItems.FirstOrDefault(x => x.Path.Equals(driveInfo.Name));
            if (oldDrive != null)
            {
                // The list change runs on the application dispatcher, which waits until it is
                // done.
                Application.Current.Dispatcher.Invoke(() =>
               {
                   if (UsbDriveItems.Any(x => x.Path.Equals(oldDrive.Path) && UsbDriveItems.Count > 0))
                   {
                       try
                       {
                           UsbDriveItems.Remove(oldDrive);
                           // An empty path always leads to the default folder.
                           SetInitialDirectory(string.Empty);
                       }
                       catch (ArgumentOutOfRangeException)
                       {
                           Sytazo.IO.Log.Warn(oldDrive.Name + " not in UsbDriveItem");
                       }
                   }
               });
            }
        }

        private void UsbPlugIn(System.IO.DriveInfo driveInfo)
        {
            if (driveInfo == null)
            {
                return;
            }
            if (UsbDriveItems.FirstOrDefault(x => x.Path.Equals(driveInfo.Name)) == null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    UsbDriveItems.Add(RootDirectoryUtil.CreateDriveFileItem(driveInfo));
                    SetInitialDirectory(string.Empty);
                });
            }
        }

        public void SetDefaultDirectory()
        {
            if (RootDiskListBox.Items.Count == 0)
            {
                return;
            }
            // 默认选择到文档目录
            var defaultIndex = RootDirectoryUtil.RootSystemItems[this].Count();
            RootDiskListBox.SelectedIndex = RootDiskListBox.Items.Count <= defaultIndex
                ? defaultIndex - 1
                : RootDiskListBox.Items.Count - 1;
            RootSystemListBox.SelectedIndex = -1;
            CurrentDirectoryInfo = new DirectoryInfo(FolderItems[RootDiskListBox.SelectedIndex].Path);
        }

        public void SetInitialDirectory(string path)
        {
            // An empty or missing path falls back to the default folder.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                SetDefaultDirectory();
                return;
            }

            // Both root selections are cleared because the path may lie anywhere.
            RootSystemListBox.SelectedIndex = -1;
            RootDiskListBox.SelectedIndex = -1;

            CurrentDirectoryInfo = new DirectoryInfo(path);
        }

        public async Task SetUsbSelected()
        {
            // Before the first load the request is only remembered; Loaded carries it out.
            if (!_isInitial)
            {
                _isUsbSelectedFlag = true;
                return;
            }
            // Polls every 500 ms until a drive refresh in progress ends.
            while (_isLoadingDisksFlag)
            {
                await Task.Delay(500);
            }
            TrySelectUsb();
        }

        private void TrySelectUsb()
        {
            if (!(RootDiskListBox.ItemsSource is ObservableCollection<DriveItem> diskItems))
            {
                return;
            }

            // With no break, each USB item is selected in turn, so the one nearest the top of the
            // list ends up selected. Each pass also reloads the indexer.
            foreach (var item in diskItems.Reverse()) //先取排在后面，也就是先插的
            {
                if (item.Type == FileType.Usb)
                {
                    RootSystemListBox.SelectedIndex = -1;
                    RootDiskListBox.SelectedItem = item;
                    CurrentDirectoryInfo = new DirectoryInfo(item.Path);
                }
            }
        }

        private void CurrentFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }

            // Using the path indexer leaves Back history mode, which was reset above.
            var item = ((FrameworkElement)e.OriginalSource).DataContext as IndexerItem;
            // 是否分级索引选择的文件夹和当前文件夹一致 一致则不动
            if (item != null && item.Path != CurrentDirectoryInfo.FullName)
            {
                CurrentDirectoryInfo = new DirectoryInfo(item.Path);
            }

            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerIndexer });
        }

        /// <summary> 显示多余层级时的选择动作 </summary>
        private void IndexerListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IndexerListBox.Visibility = Visibility.Collapsed;
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }

            if (e.AddedItems.Count < 1)
            {
                return;
            }

            var item = (IndexerItem)e.AddedItems[0];
            // 是否分级索引选择的文件夹和当前文件夹一致 一致则不动
            if (item != null && item.Path != CurrentDirectoryInfo.FullName)
            {
                CurrentDirectoryInfo = new DirectoryInfo(item.Path);
            }
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerIndexer });
        }

        private void EllipsisButton_OnClick(object sender, RoutedEventArgs e)
        {
            IndexerListBox.Visibility = IndexerListBox.Visibility == Visibility.Collapsed
                ? Visibility.Visible
                : Visibility.Collapsed;
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerIndexerEllipsis });
        }

        private void IndexerBox_OnEllipsisChanged(object sender, EnoughSpaceChangedEventArgs e)
        {
            EllipsisPanel.Visibility = e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            // The first CuttedCount path parts, hidden for lack of space, fill the drop-down. With
            // 0 the drop-down keeps its previous items.
            if (e.CuttedCount > 0)
            {
                IndexerListBox.ItemsSource =
                    IndexerItemsBox.Items.SourceCollection.OfType<IndexerItem>().Take(e.CuttedCount).ToList();
            }
        }

        public async void EasiExplorer_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Any key closes the path drop-down.
            if (IndexerListBox.Visibility == Visibility.Visible)
            {
                IndexerListBox.Visibility = Visibility.Collapsed;
            }
            // F5 reloads the drives and the folder. Other keys may scroll the file list to a
            // matching name.
            if (e.Key == Key.F5)
            {
                e.Handled = true;
                await RefreshView();
                return;
            }
            if (FilesView.TryScrollToKey(e.Key))
            {
                e.Handled = true;
            }
        }

        public void EasiExplorerFinishEdit_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                e.Handled = true;
                ExitDirectoryNameEdit();
            }
        }

        public void StartDirectoryNameEidt(string currentFolderName)
        {
            var listView = VisualHelper.FindVisualDescendant<ListView>(this);
            var fileItems = (ObservableCollection<FileItem>)listView.ItemsSource;
            // Only one item edits at a time. The target is selected, and if it is not found the
            // selection is cleared.
            foreach (var item in fileItems)
            {
                item.FileStatus = FileStatus.NotEditing;
            }
            var target = fileItems.FirstOrDefault(x => x.FullName.Equals(currentFolderName));
            if (target != null)
            {
                target.FileStatus = FileStatus.Editing;
            }
            listView.SelectedItem = target;

            // The ScrollViewer is looked up on first use and kept.
            if (_scrollViewer == null)
            {
                _scrollViewer = VisualHelper.FindVisualDescendant<ScrollViewer>(listView);
            }
            _scrollViewer.ScrollToTop();
            _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is TextBox textBox)
            {
                _directoryEidtingName = textBox.Text;
            }
        }

        private void ExitDirectoryNameEdit()
        {
            // Set first so that when the text box hides, TextBox_IsVisibleChanged treats it as a
            // deliberate end.
            _isFinishEidtDirectoryNanme = true;
            var fileItems = (ObservableCollection<FileItem>)VisualHelper.FindVisualDescendant<ListView>(this).ItemsSource;
            var target = fileItems?.FirstOrDefault(x => x.FileStatus == FileStatus.Editing);
            if (target != null)
            {
                target.FileStatus = FileStatus.NotEditing;
            }
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        private void TextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var textBox = sender as TextBox;
            if ((bool)e.NewValue) 
            {
                // While renaming, the explorer-wide key handler is detached so typing neither
                // refreshes nor scrolls. Text typed before an automatic cancel is restored.
                KeyDown -= EasiExplorer_OnKeyDown;
                if (!string.IsNullOrWhiteSpace(_directoryEidtingName) && textBox != null)
                {
                    textBox.Text = _directoryEidtingName;
                }
            }
            else
            {
                // After a deliberate end the normal key handler returns and the typed name is
                // discarded. Otherwise the text is kept for the next edit.
                if (_isFinishEidtDirectoryNanme)
                {
                    KeyDown -= EasiExplorerFinishEdit_OnKeyDown;
                    KeyDown += EasiExplorer_OnKeyDown;
                    _directoryEidtingName = string.Empty;
                }
                // 编辑状态被自动取消，并没有主动结束编辑
                else if (!(bool)e.NewValue && textBox != null)
                {
                    _directoryEidtingName = textBox.Text;
                }
            }
        }

        private void EasiExplorer_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IndexerListBox.Visibility == Visibility.Visible && 
                VisualTreeHelper.HitTest(IndexerListBox, e.GetPosition(IndexerListBox)) == null)
            {
                IndexerListBox.Visibility = Visibility.Collapsed;
            }
        }

        private void BackCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With history, Back restores the folder and both root selections, and history ends
            // once it is empty. Without history it goes to the parent folder, which CanExecute
            // blocks at roots.
            if (_useBackDirectoryStack)
            {
                var record = _backDirectoryStack.Pop();
                CurrentDirectoryInfo = new DirectoryInfo(record.Path);
                RootSystemListBox.SelectedIndex = record.SystemIndex;
                RootDiskListBox.SelectedIndex = record.DiskIndex;

                if (_backDirectoryStack.Count == 0)
                {
                    ResetBackDirectoryQueue();
                }
            }
            else
            {
                CurrentDirectoryInfo = CurrentDirectoryInfo.Parent;
            }

            FilesView.Focus();

            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerBack });
        }

        private void BackCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CurrentDirectoryInfo == null)
            {
                e.CanExecute = false;
                return;
            }

            // Without history, Back is disabled at a drive root, on the Desktop and on Documents.
            e.CanExecute = (_useBackDirectoryStack && _backDirectoryStack.Count > 0) ||
                           (!DirectoryIndexerUtil.IsRootDirectory(CurrentDirectoryInfo) && !DirectoryIndexerUtil.IsDesktop(CurrentDirectoryInfo) && !DirectoryIndexerUtil.IsDocument(CurrentDirectoryInfo));
        }

        private void ListViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            CurrentViewState = ViewState.ListView;
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerFileView, Value = List });
        }

        private void TileViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            CurrentViewState = ViewState.Icon;
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerFileView, Value = Icon });
        }

        private void EventSetter_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A mouse click switches in RootListBoxItem_OnClick. _isClicked stops a second switch
            // here from the SelectionChanged that the click raises. Keyboard changes do switch
            // here.
            if (_isClicked || e.AddedItems.Count < 1)
            {
                return;
            }

            DriveItem clickedItem = (DriveItem)e.AddedItems[0];
            SwitchRootDirectory(clickedItem);

            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerSwitchRootDirectory });
        }

        private void RootListBoxItem_OnClick(object sender, MouseButtonEventArgs e)
        {
            // Wrapped around the switch because setting SelectedItem raises SelectionChanged
            // synchronously.
            _isClicked = true;

            var listBoxItem = (ListBoxItem)sender;
            SwitchRootDirectory(listBoxItem);
            listBoxItem.Focus();

            _isClicked = false;

            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerSwitchRootDirectory });
        }

        private void SwitchRootDirectory(ListBoxItem item)
        {
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }

            var clickedItem = item.Content as DriveItem;
            if (clickedItem == null)
            {
                return;
            }

            SwitchRootDirectory(clickedItem);
        }

        private void SwitchRootDirectory([NotNull] DriveItem clickItem)
        {
            // Choosing the folder already shown does nothing.
            if (clickItem.Path == CurrentDirectoryInfo?.FullName)
            {
                return;
            }
            // The item's own list gets the selection and the other list is cleared.
            if (RootSystemListBox.Items.Contains(clickItem))
            {
                RootSystemListBox.SelectedItem = clickItem;
                RootDiskListBox.SelectedIndex = -1;
            }
            else
            {
                RootDiskListBox.SelectedItem = clickItem;
                RootSystemListBox.SelectedIndex = -1;
            }

            CurrentDirectoryInfo = new DirectoryInfo(clickItem.Path);
        }

        private async Task RefreshView()
        {
            Sytazo.IO.Log.Info("开始加载文件信息");
            // Makes SetUsbSelected wait until the refresh ends.
            _isLoadingDisksFlag = true;
            // The disk index is read before the drive sync, which can change the list, and then
            // reapplied.
            var index = RootDiskListBox.SelectedIndex;
            await UpdateRemovableDrives();
            var id = CurrentDirectoryInfo.FullName;
            if (Directory.Exists(id))
            {
                RootDiskListBox.SelectedIndex = index;
                // A new DirectoryInfo for the same path counts as a change, which reloads the
                // view.
                CurrentDirectoryInfo = new DirectoryInfo(id);
                if (index > -1)
                {
                    // Queued at Background priority so the item container exists before it takes
                    // focus.
                    await Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => ((ListBoxItem)RootDiskListBox.ItemContainerGenerator.ContainerFromIndex(RootDiskListBox.SelectedIndex)).Focus()));
                }
            }
            else
            {
                SetDefaultDirectory();
            }
            _isLoadingDisksFlag = false;
            Sytazo.IO.Log.Info("结束加载文件信息");
        }

        private void RootListBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Down anywhere in the system list jumps to the first disk, and Up anywhere in the
            // disk list jumps to the last system item.
            if (e.Key == Key.Down && ((ListBox) e.Source).Name == RootSystemListBox.Name)
            {
                e.Handled = true;
                RootSystemListBox.SelectedIndex = -1;
                RootDiskListBox.SelectedIndex = 0;
                ((ListBoxItem) RootDiskListBox.ItemContainerGenerator.ContainerFromIndex(RootDiskListBox.SelectedIndex)).Focus();
            }
            else if (e.Key == Key.Up && ((ListBox)e.Source).Name == RootDiskListBox.Name)
            {
                e.Handled = true;
                RootDiskListBox.SelectedIndex = -1;
                RootSystemListBox.SelectedIndex = RootSystemListBox.Items.Count - 1;
                ((ListBoxItem) RootSystemListBox.ItemContainerGenerator.ContainerFromIndex(RootSystemListBox.SelectedIndex)).Focus();
            }
        }

        private void UploadButton_OnClick(object sender, RoutedEventArgs e)
        {
            EC.FtpService.StartUpload();
        }

        private void RetryButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button button)
            {
                var item = button.VisualAncestor<ListBoxItem>();
                if (item != null)
                {
                    var itemDataContext = item.DataContext;
                    if (itemDataContext is FtpUploadInfo info)
                    {
                        // The retry matches a wireless camera by IP. With no match, nothing is
                        // queued.
                        var camera = EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(w => w.Ip == info.Ip);
                        if (camera != null)
                        {
                            EC.FtpService.AddFtpTask(camera.Ip, camera.CameraMac);
                        }
                    }
                }
            }
        }
    }
}
