/*
 * Implements a file-browser control. A side bar holds two lists, system folders and disk drives,
 * for picking a root. A breadcrumb indexer shows the path of CurrentDirectoryInfo. A FilesView
 * shows the folder's contents and reports selections and clicks back to this control. Navigation
 * here goes through the CurrentDirectoryInfo dependency property, whose change callback rebuilds
 * the breadcrumb, and most paths that select in one side-bar list clear the other. Back pops a
 * history stack, which is turned on only when a drive is opened from the file view, and otherwise
 * moves to the parent folder; USB plug events add or remove drive entries, and user actions reach
 * the host as bubbling routed events.
 */
namespace EasiCamera.UI.Exploer
{
    // ReSharper disable All
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Threading;
    using BindingModes = System.Windows.Data.BindingMode;
    using Sytazo.Diagnostics.Annotations;
    using Sytazo.EasiUI.Controls.Explorer;
    using Sytazo.Windows.UsbDevice;
    using Sytazo.Windows.Localization;
    using EasiCamera.UI;


    public partial class IwbEasiExplorer : UserControl
    {
        /// <summary>
        /// Index in RootSystemListBox that SetDefaultDirectory selects; which entry that is depends
        /// on the order returned by RootDirectoryUtil.GetRootSystemItems.
        /// </summary>
        private const int DefaultRootIndex = 1;
        // 是否已经初始化
        private bool _isInitial;
        // 是否使用返回链表
        private bool _useBackDirectoryStack;
        // 是否正在更新磁盘
        private bool _isLoadingDisksFlag;
        // USB设备是否需要被选中
        private bool _isUsbSelectedFlag;
        /// <summary>
        /// Paths last reported by FilesView's selection or by a file double-click; read through
        /// FileNames, which turns null into an empty array.
        /// </summary>
        private string[] _fileNames;
        // 返回文件目录栈
        private readonly Stack<BackDirectoryRecord> _backDirectoryStack = new Stack<BackDirectoryRecord>();
        /// <summary>
        /// Desktop folder used as the fallback location when the drive of the current directory
        /// cannot be found (see OnCurrentDisplayFolderChanged).
        /// </summary>
        public static readonly DirectoryInfo DefaultDirectoryInfo =
            new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

        /// <summary>
        /// Defaults to null, so the property has no directory until one is assigned; assigning a
        /// different instance runs OnCurrentDisplayFolderChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentDirectoryInfoProperty = DependencyProperty.Register(
            "CurrentDirectoryInfo", typeof (DirectoryInfo), typeof (IwbEasiExplorer),
            new PropertyMetadata(null, OnCurrentDisplayFolderChanged));

        /// <summary>
        ///     可返回命令
        /// </summary>
        public static readonly ICommand BackDirectory = new RoutedCommand();

        // 支持的类型
        public string LoadFileTypeFilter
        {
            // Both filter properties store nothing here; they pass straight through to FilesView,
            // which holds the value.
            get
            {
                return FilesView.LoadFileTypeFilter;
            }

            set
            {
                FilesView.LoadFileTypeFilter = value;
            }
        }

        // 文件类型过滤器
        public string FileTypeFilter
        {
            get
            {
                return FilesView.FileTypeFilter;
            }

            set
            {
                FilesView.FileTypeFilter = value;
            }
        }
        /// <summary>
        /// Keys sent in OperationRecord.Type by the handlers below; Icon and List are the values
        /// sent with DmFileExplorerFileView.
        /// </summary>
        public const string DmFileExplorerSwitchRootDirectory = "Dm_FileExplorer_SwitchRootDirectory";
        public const string DmFileExplorerFileView = "Dm_FileExplorer_FileView";
        public const string DmFileExplorerIndexer = "Dm_FileExplorer_Indexer";
        public const string DmFileExplorerIndexerEllipsis = "Dm_FileExplorer_IndexerEllipsis";
        public const string DmFileExplorerBack = "Dm_FileExplorer_Back";
        public const string Icon = "Icon";
        public const string List = "List";

        public string[] FileNames
        {
            get
            {
                // Null is replaced lazily with an empty array so callers can enumerate without a
                // check; the setter may still store null, which the next read turns into an empty
                // array again.
                if (_fileNames == null)
                {
                    _fileNames = new string[0];
                }
                return _fileNames;
            }
            private set
            {
                _fileNames = value;
            }
        }

        public string FileName
        {
            get
            {
                // First selected path, or null when nothing is selected.
                return FileNames.FirstOrDefault();
            }
        }

        public bool IsMultiSelectMode
        {
            get
            {
                return FilesView.IsMultiSelectMode;
            }

            set
            {
                FilesView.IsMultiSelectMode = value;
            }
        }

        /// <summary>
        ///     当前视图状态
        /// </summary>
        public ViewState CurrentViewState
        {
            get
            {
                return FilesView.CurrentViewState;
            }

            set
            {
                // The toggle buttons are refreshed only through this setter; changing FilesView's
                // state directly skips SetViewButtonState.
                FilesView.CurrentViewState = value;
                SetViewButtonState(value);
            }
        }

        public string HintText
        {
            get
            {
                return FilesView.HintText;
            }

            set
            {
                FilesView.HintText = value;
            }
        }

        public ImageSource HintImage
        {
            get
            {
                return FilesView.HintImage;
            }

            set
            {
                FilesView.HintImage = value;
            }
        }

        /// <summary>
        ///     当前目录信息
        /// </summary>
        public DirectoryInfo CurrentDirectoryInfo
        {
            get
            {
                return (DirectoryInfo) GetValue(CurrentDirectoryInfoProperty);
            }

            private set
            {
                SetValue(CurrentDirectoryInfoProperty, value);
            }
        }

        /// <summary>
        ///     当前目录改变，更新Indexer信息
        /// </summary>
        private static void OnCurrentDisplayFolderChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var easiExplorer = (IwbEasiExplorer)d;
            try
            {
                // GetIndexerParts splits the new path into the breadcrumb parts shown in
                // IndexerItemsBox.
                easiExplorer.IndexerItemsBox.ItemsSource =
                    DirectoryIndexerUtil.GetIndexerParts(easiExplorer.CurrentDirectoryInfo);
            }
            catch (DriveNotFoundException)
            {
                // DriveNotFoundException derives from IOException, so it must be caught first;
                // resetting to the desktop re-enters this callback with that path.
                easiExplorer.CurrentDirectoryInfo = DefaultDirectoryInfo;
            }
            catch (IOException)
            {
                // Other IO errors keep the previous breadcrumb.
                return;
            }
        }

        /// <summary>
        ///     单击选中事件
        /// </summary>
        public event EventHandler<SelectedRoutedEventArgs> SingleSelected
        {
            add
            {
                AddHandler(SingleSelectedEvent, value);
            }

            remove
            {
                RemoveHandler(SingleSelectedEvent, value);
            }
        }

        /// <summary>
        /// A bubbling routed event lets any ancestor handle a pick without holding a reference to
        /// this control.
        /// </summary>
        public static readonly RoutedEvent SingleSelectedEvent =
            EventManager.RegisterRoutedEvent("SingleSelected", RoutingStrategy.Bubble,
                typeof (EventHandler<SelectedRoutedEventArgs>), typeof (IwbEasiExplorer));

        /// <summary>
        ///     引发单击事件
        /// </summary>
        protected virtual void OnSingleSelected(string path)
        {
            // The args carry only the path; handlers see this control as the source.
            var selectedItemArgs = new SelectedRoutedEventArgs(SingleSelectedEvent, this);
            selectedItemArgs.FileName = path;
            RaiseEvent(selectedItemArgs);
        }

        /// <summary>
        ///     双击选中事件
        /// </summary>
        public event EventHandler<SelectedRoutedEventArgs> DoubleSelected
        {
            add
            {
                AddHandler(DoubleSelectedEvent, value);
            }

            remove
            {
                RemoveHandler(DoubleSelectedEvent, value);
            }
        }

        public static readonly RoutedEvent DoubleSelectedEvent =
            EventManager.RegisterRoutedEvent("DoubleSelected", RoutingStrategy.Bubble,
                typeof (EventHandler<SelectedRoutedEventArgs>), typeof (IwbEasiExplorer));

        /// <summary>
        ///     引发双击事件
        /// </summary>
        protected virtual void OnDoubleSelected(string path)
        {
            var selectedItemArgs = new SelectedRoutedEventArgs(DoubleSelectedEvent, this);
            selectedItemArgs.FileName = path;
            RaiseEvent(selectedItemArgs);
        }
        /// <summary>
        ///     操作记录事件
        /// </summary>
        public event EventHandler<OperationRecordedRoutedEventArgs> OperationRecorded
        {
            add
            {
                AddHandler(OperationRecordedEvent, value);
            }

            remove
            {
                RemoveHandler(OperationRecordedEvent, value);
            }
        }
        public static readonly RoutedEvent OperationRecordedEvent =
            EventManager.RegisterRoutedEvent("OperationRecorded", RoutingStrategy.Bubble,
                typeof(EventHandler<OperationRecordedRoutedEventArgs>), typeof(IwbEasiExplorer));

        /// <summary>
        ///     引发操作记录事件
        /// </summary>
        protected virtual void OnOperationRecorded(OperationRecord record)
        {
            // Each user action below reports one record through this method so the host can log
            // it.
            var operationRecordEventArgs = new OperationRecordedRoutedEventArgs(OperationRecordedEvent, this);
            operationRecordEventArgs.OperationRecord = record;
            RaiseEvent(operationRecordEventArgs);
        }

        private void FilesView_OnSelectedFilesChanged(object sender, SelectedFilesChangedEventArgs e)
        {
            // Keeps FileNames in step with FilesView's selection; this is the only place a
            // multi-item array is stored.
            FileNames = e.FileNames;
        }

        /// <summary>
        ///     单击事件
        /// </summary>
        private void FilesView_OnSingleClicked(object sender, ClickedEventArgs e)
        {
            // Folders and drives are ignored, so SingleSelected fires only for files, and
            // FileNames is not changed here.
            if (e.FileType == FileType.File)
            {
                OnSingleSelected(e.FileName);
            }
        }

        /// <summary>
        ///     双击事件
        /// </summary>
        private void FilesView_OnDoubleClicked(object sender, ClickedEventArgs e)
        {
            if (e.FileType == FileType.File)
            {
                // FileNames is narrowed to the double-clicked file before the event, so a handler
                // reading FileName gets this path even if several files were selected.
                FileNames = new[]
                {
                    e.FileName
                };
                OnDoubleSelected(e.FileName);
                return;
            }

            if (e.FileType == FileType.Directory)
            {
                // This handler does not change CurrentDirectoryInfo; while history is active it
                // only stores the location being left so Back can return to it.
                if (_useBackDirectoryStack)
                {
                    _backDirectoryStack.Push(new BackDirectoryRecord(RootSystemListBox.SelectedIndex,
                        RootDiskListBox.SelectedIndex, CurrentDirectoryInfo.FullName));
                }
                return;
            }

            if (e.FileType == FileType.Drive)
            {
                // Opening a drive from the file view starts history mode: the current path and
                // both side-bar indices are pushed so Back can restore them, then the side bar
                // moves to that drive.
                _useBackDirectoryStack = true;
                _backDirectoryStack.Push(new BackDirectoryRecord(RootSystemListBox.SelectedIndex,
                    RootDiskListBox.SelectedIndex, CurrentDirectoryInfo.FullName));
                UpdateRootTree(e.FileName);
            }
        }

        /// <summary>
        ///     ListViewItem选中
        /// </summary>
        private void UpdateRootTree(string fileName)
        {
            // Selects the drive entry holding fileName. Root.Name keeps the trailing separator,
            // e.g. D:\Photos gives D:\, which must equal DriveItem.Path exactly to match; any
            // exception, such as a bad path, leaves the selection unchanged.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            try
            {
                // 更新ListBox选择信息
                string directory = new DirectoryInfo(fileName).Root.Name;
                var observableCollection = (ObservableCollection<DriveItem>)RootDiskListBox.ItemsSource;
                if (observableCollection == null)
                {
                    return;
                }
                foreach (DriveItem item in observableCollection)
                {
                    if (item.Path.Equals(directory))
                    {
                        RootDiskListBox.SelectedItem = item;
                        // The system list is cleared so only the drive shows as selected.
                        RootSystemListBox.SelectedIndex = -1;
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        #region 构造与初始化目录

        public IwbEasiExplorer()
        {
            // Only system folders are loaded here; the drive list is filled on the first Loaded,
            // so RootDiskListBox.ItemsSource is null until then, which the drive handlers check
            // for.
            InitializeComponent();
            UpdateRootSystem();
            Loaded += DisEasiExplorer_Loaded;
            Unloaded += IwbEasiExplorer_Unloaded;
        }

        private void UpdateRootSystem()
        {
            RootSystemListBox.ItemsSource = RootDirectoryUtil.GetRootSystemItems(true);
        }
        
        private void IwbEasiExplorer_Unloaded(object sender, RoutedEventArgs e)
        {
            // Closes the breadcrumb overflow list so it is not left open when the control is shown
            // again.
            SetEllipsisIndexerVisiblility(false);
        }

        private async void DisEasiExplorer_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips disk access and USB hooks inside the designer.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // History is cleared on every load, so Back never reaches locations from an earlier
            // visit.
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }

            // Loaded can fire each time the control enters a visual tree; _isInitial limits drive
            // loading and the USB hook to the first time. A USB request made earlier through
            // SetUsbSelected is served here, after the drives exist.
            if (!_isInitial)
            {
                _isInitial = true;
                // 初始加载
                await UpdateRootDisks();
                ListenRemovableDrive();
                if (_isUsbSelectedFlag)
                {
                    TrySelectUsb();
                }
            }
            // Reads CurrentDirectoryInfo.FullName, so a directory must be set before the control
            // loads; if that folder has vanished, RefreshView reloads drives and falls back to the
            // default entry.
            if (!Directory.Exists(CurrentDirectoryInfo.FullName))
            {
                await RefreshView();
            }
        }

        private async Task<bool> UpdateRootDisks()
        {
            // Replaces the whole collection rather than updating it; RefreshView saves the
            // selected index before this and restores it after. The result is always true.
            RootDiskListBox.ItemsSource = await RootDirectoryUtil.GetRootDiskItems(true);
            return true;
        }

        private void ResetBackDirectoryQueue()
        {
            // Turns history off as well as emptying it, so Back moves to the parent folder until a
            // drive is opened again.
            _useBackDirectoryStack = false;
            _backDirectoryStack.Clear();
        }

        #endregion 构造与初始化目录

        #region Usb

        private void ListenRemovableDrive()
        {
            // The device hook needs the hosting window; without one, or if the hook fails, nothing
            // is subscribed, and because this runs only on the first load it is not retried.
            Window window = Window.GetWindow(this);
            if (window == null || !DeviceServiceManager.UsbDeviceUpdated.AddDeviceChangedHook(window))
            {
                return;
            }
            // Removing before adding keeps a single subscription of this handler.
            DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated -= UsbDeviceUpdated_DeviceUpdated;
            DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated += UsbDeviceUpdated_DeviceUpdated;
        }

        private async void UsbDeviceUpdated_DeviceUpdated(object sender, DeviceUpdatedEventArgs e)
        {
            // Only a completed removal counts as unplugging; every other update type is handled as
            // a plug-in.
            if (e.UsbDeviceUpdatedType == DeviceUpdatedType.DeviceRemoveComplete)
            {
                await RefreshDirectorySource_OnPlugOut();
            }
            else
            {
                await RefreshDirectorySource_OnPlugIn();
            }
        }

        /// <summary>
        ///     有设备插入
        /// </summary>
        private async Task RefreshDirectorySource_OnPlugIn()
        {
            try
            {
                {
                    // Set so SetUsbSelected waits until the new drive entry has been added.
                    _isLoadingDisksFlag = true;
                    DriveInfo[] drives = await RootDirectoryUtil.GetReadyDrives();
                    var source = (ObservableCollection<DriveItem>)RootDiskListBox.ItemsSource;
                    if (source == null)
                    {
                        return;
                    }
                    // Adds only ready drives whose Name matches no entry's Path; e.g. ready C:\,
                    // D:\, E:\ with entries C:\ and D:\ adds just E:\. ToList fixes the set before
                    // source is changed.
                    foreach (
                        DriveInfo driveInfo in drives.Where(driveInfo => source.All(d => d.Path != driveInfo.Name)).ToList())
                    {
                        // break stops at the first drive that is missing or not ready, so drives
                        // after it in the array are not added on this event.
                        if (!Directory.Exists(driveInfo.Name) || !driveInfo.IsReady)
                        {
                            break;
                        }
                        source.Add(RootDirectoryUtil.CreateDriveFileItem(driveInfo, true));
                    }
                    _isLoadingDisksFlag = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        ///     有设备拔出
        /// </summary>
        private async Task RefreshDirectorySource_OnPlugOut()
        {
            try
            {
                {
                    DriveInfo[] drives = await RootDirectoryUtil.GetReadyDrives();

                    var source = (ObservableCollection<DriveItem>) RootDiskListBox.ItemsSource;
                    if (source == null)
                    {
                        return;
                    }

                    // If the drive holding the current directory is gone, the side bar returns to
                    // the default entry before the stale drive entry is removed.
                    if (drives.All(x => x.Name != CurrentDirectoryInfo.Root.Name))
                    {
                        SetDefaultDirectory();
                    }

                    // Removes each entry whose Path is no longer a ready drive, except entries
                    // named with the localized Document and Desktop labels. ToList comes first
                    // because removing from an ObservableCollection while enumerating it throws.
                    source.Where(
                        x =>
                            x.Name != Lang.Get("Lang.EasiExplorer.Document") &&
                            x.Name != Lang.Get("Lang.EasiExplorer.Desktop") && drives.All(y => y.Name != x.Path))
                        .ToList()
                        .ForEach(d => source.Remove(d));
                }
            }
            catch
            {
            }
        }

        #endregion Usb

        #region 外部方法

        /// <summary>
        ///     设置默认路径
        /// </summary>
        public void SetDefaultDirectory()
        {
            // Only the side-bar selection changes here; this method does not assign
            // CurrentDirectoryInfo itself.
            RootDiskListBox.SelectedIndex = -1;
            RootSystemListBox.SelectedIndex = DefaultRootIndex;
        }

        /// <summary>
        ///     当初始化路径不为默认时，包括加载历史路径
        /// </summary>
        public void SetInitialDirectory(string path)
        {
            // A null, empty or nonexistent path falls back to the default entry.
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                SetDefaultDirectory();
                return;
            }
            // A restored path may lie deep inside a drive, so neither side-bar entry is selected;
            // a path DirectoryInfo rejects is ignored.
            RootSystemListBox.SelectedIndex = -1;
            RootDiskListBox.SelectedIndex = -1;
            try
            {
                CurrentDirectoryInfo = new DirectoryInfo(path);
            }
            catch
            {
            }
        }

        /// <summary>
        ///     Usb在首次加载中默认选中
        /// </summary>
        public async Task SetUsbSelected()
        {
            // Before the first load the request is only remembered; Loaded performs it once the
            // drives are listed.
            if (!_isInitial)
            {
                _isUsbSelectedFlag = true;
                return;
            }
            // After loading, waits in 500 ms steps while a refresh or plug-in update runs, so a
            // newly added USB entry can be found.
            while (_isLoadingDisksFlag)
            {
                await Task.Delay(500);
            }
            TrySelectUsb();
        }

        private bool TrySelectUsb()
        {
            var source = (ObservableCollection<DriveItem>)RootDiskListBox.ItemsSource;
            if (source == null)
            {
                return false;
            }
            // Searches from the end, so the last USB entry wins; e.g. entries C:\, D:\, USB1, USB2
            // select USB2. It then clears the system list and opens that drive.
            foreach (DriveItem item in source.Reverse())
            {
                if (item.Type == FileType.Usb)
                {
                    RootSystemListBox.SelectedIndex = -1;
                    RootDiskListBox.SelectedItem = item;
                    try
                    {
                        CurrentDirectoryInfo = new DirectoryInfo(item.Path);
                    }
                    catch
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        #endregion 外部方法

        #region 文件列表Indexer方法

        /// <summary>
        ///     单击路径按钮
        /// </summary>
        private void CurrentFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Jumping through the breadcrumb ends history mode.
            if (_useBackDirectoryStack)
            {
                // 清除记录
                ResetBackDirectoryQueue();
            }
            // The clicked part comes from the DataContext of the element that was hit; clicking
            // the part for the current folder navigates nowhere but is still recorded.
            var indexerPart = ((FrameworkElement)e.OriginalSource).DataContext as IndexerItem;
            if (indexerPart != null && indexerPart.Path != CurrentDirectoryInfo.FullName)
            {
                try
                {
                    CurrentDirectoryInfo = new DirectoryInfo(indexerPart.Path);
                }
                catch
                {
                    return;
                }
            }
            //记录itemsView
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerIndexer});
        }

        /// <summary>
        ///     选中ItemsBox前的路径
        /// </summary>
        private void IndexerListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The overflow list closes on any selection change, including one that only clears the
            // selection.
            IndexerListBox.Visibility = Visibility.Collapsed;
            if (_useBackDirectoryStack)
            {
                // 清除记录
                ResetBackDirectoryQueue();
            }

            // Selection cleared without a new item: nothing to open and nothing is recorded.
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            var indexerPart = (IndexerItem)e.AddedItems[0];
            if (indexerPart != null && indexerPart.Path != CurrentDirectoryInfo.FullName)
            {
                try
                {
                    CurrentDirectoryInfo = new DirectoryInfo(indexerPart.Path);
                }
                catch
                {
                    return;
                }
            }
            //记录itemsView
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerIndexer });
        }

        /// <summary>
        ///     页面尺寸改变导致Indexer溢出显示省略号
        /// </summary>
        private void EllipsisButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens the list of breadcrumb parts cut off for lack of width.
            SetEllipsisIndexerVisiblility(true);
            //记录itemsView
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerIndexerEllipsis});
        }

        private void IndexerBox_OnEllipsisChanged(object sender, EnoughSpaceChangedEventArgs e)
        {
            // NewValue decides whether the ellipsis shows. The overflow list gets the first
            // CuttedCount parts from the start of the path; e.g. parts C:\, Users, Me, Pictures
            // with two cut give C:\ and Users. With a count of zero the previous list is kept.
            EllipsisPanel.Visibility = e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            if (e.CuttedCount > 0)
            {
                IndexerListBox.ItemsSource =
                    IndexerItemsBox.Items.SourceCollection.OfType<IndexerItem>().Take(e.CuttedCount).ToList();
            }
        }

        #endregion 文件列表方法

        #region 磁盘列表Indexer

        private async void EasiExplorer_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Any key closes the breadcrumb overflow list.
            if (IndexerListBox.Visibility == Visibility.Visible)
            {
                IndexerListBox.Visibility = Visibility.Collapsed;
            }
            // F5 reloads drives and the current folder; other keys go to FilesView, which may
            // scroll to a matching entry and so mark the key handled.
            if (e.Key == Key.F5)
            {
                // 刷新文件列表
                e.Handled = true;
                await RefreshView();
                return;
            }
            if (FilesView.TryScrollToKey(e.Key))
            {
                e.Handled = true;
            }
        }

        private void EasiExplorer_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // 隐藏Indexer
            if (IndexerListBox.Visibility != Visibility.Visible || VisualTreeHelper.HitTest(IndexerListBox, e.GetPosition(IndexerListBox)) != null)
            {
                return;
            }
            // Reached only when the overflow list is open and the hit test relative to it found
            // nothing, that is, the press landed outside it.
            SetEllipsisIndexerVisiblility(false);
        }

        /// <summary>
        ///     设置FilesIndexer的显示隐藏
        /// </summary>
        public void SetEllipsisIndexerVisiblility(bool isVisible)
        {
            IndexerListBox.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion 目录列表按钮方法

        #region 返回按钮方法

        private void BackCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The top record is popped before navigating; if DirectoryInfo rejects its path, the
            // record is gone and no operation is recorded.
            if (_useBackDirectoryStack)
            {
                BackDirectoryRecord record = _backDirectoryStack.Pop();
                try
                {
                    CurrentDirectoryInfo = new DirectoryInfo(record.Path);
                }
                catch
                {
                    return;
                }
                // Side-bar indices are restored after the directory so the selection matches where
                // the record was taken.
                RootSystemListBox.SelectedIndex = record.SystemIndex;
                RootDiskListBox.SelectedIndex = record.DiskIndex;
                // Emptying the stack ends history mode, so further Back steps move to the parent
                // folder.
                if (_backDirectoryStack.Count == 0)
                {
                    ResetBackDirectoryQueue();
                }
            }
            else
            {
                try
                {
                    // Moves one level up and leaves the side-bar selection as it is.
                    CurrentDirectoryInfo = CurrentDirectoryInfo.Parent;
                }
                catch
                {
                }
            }
            // Focus returns to the file list so keyboard navigation continues there.
            FilesView.Focus();
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerBack});
        }

        private void BackCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Without history, Back is disabled at a drive root, on the Desktop and on Documents,
            // so the parent fallback never climbs above these roots.
            if (CurrentDirectoryInfo == null)
            {
                e.CanExecute = false;
            }
            else
            {
                // History wins: e.g. just after opening drive D:\ from the file view, the stack
                // holds one record and Back is enabled even though D:\ is a root.
                e.CanExecute = (_useBackDirectoryStack && _backDirectoryStack.Count > 0) ||
                               (!CurrentDirectoryInfo.IsRootDirectory() && !CurrentDirectoryInfo.IsDesktop() &&
                               !CurrentDirectoryInfo.IsDocument());
            }
        }

        private void SetViewButtonState(ViewState state)
        {
            // Only the button for the other mode is visible and focused, so each acts as a toggle;
            // ListView shows the tile button.
            if (state == ViewState.ListView)
            {
                ListViewButton.Visibility = Visibility.Collapsed;
                TileViewButton.Visibility = Visibility.Visible;
                TileViewButton.Focus();
            }
            else
            {
                TileViewButton.Visibility = Visibility.Collapsed;
                ListViewButton.Visibility = Visibility.Visible;
                ListViewButton.Focus();
            }
        }

        private void ListViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Goes through the property so the buttons swap as well.
            CurrentViewState = ViewState.ListView;
            //记录itemsView
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerFileView, Value = List });
        }

        private void TileViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            CurrentViewState = ViewState.Icon;
            //记录itemsView
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerFileView, Value = Icon});
        }

        #endregion 返回按钮方法

        #region ListBox选中打开

        /// <summary>
        /// True only while RootListBoxItem_OnClick runs, so selection changes it causes are not
        /// handled twice.
        /// </summary>
        private bool _isClicked;

        private void EventSetter_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selections made during a mouse click, which RootListBoxItem_OnClick already
            // handles and records.
            if (_isClicked)
            {
                return;
            }

            if (e.AddedItems.Count < 1)
            {
                return;
            }

            var item = (DriveItem)e.AddedItems[0];
            SwitchRootDirectory(item);
            //记录itemsView
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerSwitchRootDirectory});
        }

        private void RootListBoxItem_OnClick(object sender, MouseButtonEventArgs e)
        {
            // The flag wraps the synchronous selection changes made by SwitchRootDirectory, so
            // EventSetter_OnSelectionChanged ignores them and the switch is recorded once.
            _isClicked = true;
            var item = (ListBoxItem)sender;
            SwitchRootDirectory(item);
            item.Focus();
            _isClicked = false;
            //记录itemsView
            OnOperationRecorded(new OperationRecord { Type = DmFileExplorerSwitchRootDirectory});
        }

        private void SwitchRootDirectory(ListBoxItem item)
        {
            // A side-bar click ends history mode; the DriveItem overload on its own does not touch
            // history.
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }
            var file = item.Content as DriveItem;
            if (file == null)
            {
                return;
            }
            SwitchRootDirectory(file);
        }

        /// <summary>
        ///     侧边栏切换目录
        /// </summary>
        private void SwitchRootDirectory([NotNull] DriveItem clickItem)
        {
            // 目录没有变
            if (clickItem.Path == CurrentDirectoryInfo?.FullName)
            {
                return;
            }
            // 文件夹点击（桌面、文档）
            if (RootSystemListBox.Items.Contains(clickItem))
            {
                // The item's own list takes the selection and the other list is cleared, so only
                // one side-bar entry is highlighted.
                RootSystemListBox.SelectedItem = clickItem;
                RootDiskListBox.SelectedIndex = -1;
            }
            // 磁盘点击 记录点击目录
            else
            {
                RootDiskListBox.SelectedItem = clickItem;
                RootSystemListBox.SelectedIndex = -1;
            }
            // 切换当前目录
            try
            {
                // A path DirectoryInfo rejects is ignored; the selection has already moved.
                CurrentDirectoryInfo = new DirectoryInfo(clickItem.Path);
            }
            catch
            {
            }
        }

        #endregion ListBox选中打开

        #region 手动刷新

        /// <summary>
        ///     手动刷新界面 包括磁盘与文件项
        /// </summary>
        private async Task RefreshView()
        {
            // Set for the whole refresh so SetUsbSelected waits. The drive index is saved because
            // UpdateRootDisks replaces the list.
            _isLoadingDisksFlag = true;
            int index = RootDiskListBox.SelectedIndex;
            // 获取当前磁盘
            await UpdateRootDisks();
            string currentDirectory = CurrentDirectoryInfo.FullName;
            if (Directory.Exists(currentDirectory))
            {
                RootDiskListBox.SelectedIndex = index;
                try
                {
                    // A new DirectoryInfo for the same path counts as a new value, so the change
                    // callback rebuilds the breadcrumb.
                    CurrentDirectoryInfo = new DirectoryInfo(currentDirectory);
                }
                catch
                {
                    return;
                }

                // Focus is deferred to Background priority so the container for the restored index
                // exists before Focus is called.
                if (index > -1)
                {
                    await Dispatcher.BeginInvoke(
                        DispatcherPriority.Background,
                        (Action) (() => ((ListBoxItem) RootDiskListBox.ItemContainerGenerator.ContainerFromIndex(RootDiskListBox.SelectedIndex)).Focus()));
                }
            }
            else
            {
                // The folder is gone, e.g. its drive was removed, so the side bar falls back to
                // the default entry.
                SetDefaultDirectory();
            }
            _isLoadingDisksFlag = false;
        }

        #endregion 手动刷新

        #region Key按键操作ListBox

        private void RootListBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Down from the system list jumps to the first drive and Up from the drive list jumps
            // to the last system entry, so the arrow keys move across both lists as one.
            if (e.Key == Key.Down && ((ListBox) e.Source).Name == "RootSystemListBox")
            {
                e.Handled = true;
                RootSystemListBox.SelectedIndex = -1;
                RootDiskListBox.SelectedIndex = 0;
                ((ListBoxItem) RootDiskListBox.ItemContainerGenerator.ContainerFromIndex(RootDiskListBox.SelectedIndex)).Focus();
            }
            else if (e.Key == Key.Up && ((ListBox) e.Source).Name == "RootDiskListBox")
            {
                e.Handled = true;
                RootDiskListBox.SelectedIndex = -1;
                RootSystemListBox.SelectedIndex = RootSystemListBox.Items.Count - 1;
                ((ListBoxItem) RootSystemListBox.ItemContainerGenerator.ContainerFromIndex(RootSystemListBox.SelectedIndex)).Focus();
            }
        }

        #endregion Key按键操作ListBox
    }
}
