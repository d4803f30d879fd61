/*
 * Implements a file-browser control. Two left-hand lists of system places and disks choose a root,
 * a breadcrumb bar and its overflow dropdown show the path, and an inner files view lists the
 * folder contents and reports selections. Folder changes go through CurrentDirectoryInfo, whose
 * change callback rebuilds the breadcrumb. Double-clicking a drive inside the files view turns on
 * a back stack of list selections and paths, which Back pops until it is empty; without that
 * stack, Back goes to the parent folder. USB hot-plug notifications add or remove disk entries,
 * and user actions raise OperationRecorded with one of the type strings below.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
using Sytazo.Windows.Localization;
using Sytazo.Windows.UsbDevice;
using Path = System.IO.Path;

namespace EasiCamera.UI.Exploer
{
    /// <summary>
    /// EasiExplorer.xaml 的交互逻辑
    /// </summary>
    public partial class EasiExplorer
    {
        #region 控件行为字符串

        /// <summary>
        /// 文件列表切换视图
        /// </summary>
        public const string ExplorerFileView = "Explorer_FileView";

        /// <summary>
        /// 左边磁盘列表目录切换
        /// </summary>
        public const string ExplorerSwitchRootDirectory = "Explorer_SwitchRootDirectory";

        /// <summary>
        /// 回退按钮
        /// </summary>
        public const string ExplorerBack = "Explorer_Back";

        /// <summary>
        /// 头部导航栏省略号
        /// </summary>
        public const string ExplorerIndexerEllipsis = "Explorer_IndexerEllipsis";

        /// <summary>
        /// 头部导航栏单个文件夹
        /// </summary>
        public const string ExplorerIndexer = "Explorer_Indexer";

        /// <summary>
        /// 图标视图
        /// </summary>
        public const string Icon = "Icon";

        /// <summary>
        /// 列表视图样式
        /// </summary>
        public const string List = "List";

        #endregion
        /// <summary>
        /// Position in RootSystemListBox that SetDefaultDirectory selects, at the same time
        /// clearing the disk list selection.
        /// </summary>
        private const int DefaultRootIndex = 1;
        /// <summary>
        /// Desktop folder, used as the fallback when the change callback finds that the new
        /// folder's drive no longer exists.
        /// </summary>
        public static readonly DirectoryInfo DefaultDirectoryInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));

        /// <summary>
        /// Backing store for CurrentDirectoryInfo; it stays null until something assigns a folder,
        /// and OnCurrentDisplayFolderChanged runs whenever the stored value changes.
        /// </summary>
        public static readonly DependencyProperty CurrentDirectoryInfoProperty = DependencyProperty.Register(
            "CurrentDirectoryInfo", 
            typeof(DirectoryInfo), 
            typeof(EasiExplorer),
            new PropertyMetadata(null, OnCurrentDisplayFolderChanged));

        public static readonly ICommand BackDirectory = new RoutedCommand();
        /// <summary>
        /// Bubbling routed events whose handlers get the clicked path in
        /// SelectedRoutedEventArgs.FileName; the handlers below raise them for files only, never
        /// for folders or drives.
        /// </summary>
        public static readonly RoutedEvent SingleSelectedEvent = EventManager.RegisterRoutedEvent(
            "SingleSelected", RoutingStrategy.Bubble, typeof (EventHandler<SelectedRoutedEventArgs>),
            typeof (EasiExplorer));
        public static readonly RoutedEvent DoubleSelectedEvent = EventManager.RegisterRoutedEvent(
            "DoubleSelected", RoutingStrategy.Bubble, typeof(EventHandler<SelectedRoutedEventArgs>),
            typeof(EasiExplorer));
        /// <summary>
        /// Raised after user actions with an OperationRecord whose Type is one of the constants
        /// above; view switches also set Value to Icon or List.
        /// </summary>
        public static readonly RoutedEvent OperationRecordedEvent = EventManager.RegisterRoutedEvent(
            "OperationRecorded", RoutingStrategy.Bubble, typeof(EventHandler<OperationRecordedRoutedEventArgs>),
            typeof(EasiExplorer));

        /// <summary>
        /// Set on the first Loaded, so the hot-plug hook and the disk list load run once even if
        /// the control is loaded again.
        /// </summary>
        private bool _isInitial;
        /// <summary>
        /// True once the user has entered a drive from inside the files view. While it is true,
        /// folder double-clicks push onto _backDirectoryStack, and Back pops that stack instead of
        /// going to the parent.
        /// </summary>
        private bool _useBackDirectoryStack;

        /// <summary>
        /// Each record keeps the system-list index, the disk-list index and the full path at the
        /// moment of leaving, so Back can restore both list selections as well as the folder.
        /// </summary>
        private readonly Stack<BackDirectoryRecord> _backDirectoryStack = new Stack<BackDirectoryRecord>();
        /// <summary>
        /// Latest selection reported by the files view; it is null until first set, which the
        /// FileNames getter hides.
        /// </summary>
        private string[] _fileNames;

        /// <summary>
        /// Both filters are stored on the files view; this control keeps no copy of its own.
        /// </summary>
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
        public string[] FileNames
        {
            get
            {
                // Never returns null: an unset selection reads as an empty array, and FileName
                // then gives null.
                if (_fileNames == null)
                {
                    _fileNames = new string[0];
                }
                return _fileNames;
            }
            private set { _fileNames = value; }
        }
        /// <summary>
        /// Path of the first selected file, or null with no selection; after a file double-click it
        /// is that file.
        /// </summary>
        public string FileName
        {
            get { return FileNames.FirstOrDefault(); }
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

        public ViewState CurrentViewState
        {
            get { return FilesView.CurrentViewState; }
            set
            {
                // Keeps the toggle buttons in step with the view, so setting this from code also
                // moves focus to the visible toggle button.
                FilesView.CurrentViewState = value;
                SetViewButtonState(value);
            }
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
        /// The setter is private, so outside callers navigate through SetInitialDirectory or
        /// SetDefaultDirectory.
        /// </summary>
        public DirectoryInfo CurrentDirectoryInfo
        {
            get { return (DirectoryInfo)GetValue(CurrentDirectoryInfoProperty); }
            private set { SetValue(CurrentDirectoryInfoProperty, value); }
        }

        /// <summary>
        /// Rebuilds the breadcrumb from the new folder. If the folder's drive is gone
        /// (DriveNotFoundException), it falls back to the desktop, which runs this callback once
        /// more for the new value. Other IO errors leave the previous breadcrumb in place.
        /// </summary>
        private static void OnCurrentDisplayFolderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = (EasiExplorer) d;
            try
            {
                sender.IndexerItemsBox.ItemsSource = sender.CurrentDirectoryInfo.GetIndexerParts();
            }
            catch (DriveNotFoundException)
            {
                sender.CurrentDirectoryInfo = DefaultDirectoryInfo;
            }
            catch (IOException)
            {
            }
        }

        public event EventHandler<SelectedRoutedEventArgs> SingleSelected
        {
            add { AddHandler(SingleSelectedEvent, value); }
            remove { RemoveHandler(SingleSelectedEvent, value); }
        }

        protected virtual void OnSingleSelected(string path)
        {
            var arg = new SelectedRoutedEventArgs(EasiExplorer.SingleSelectedEvent, this);
            arg.FileName = path;
            RaiseEvent(arg);
        }

        public event EventHandler<SelectedRoutedEventArgs> DoubleSelected
        {
            add { AddHandler(DoubleSelectedEvent, value); }
            remove { RemoveHandler(DoubleSelectedEvent, value); }
        }

        protected virtual void OnDoubleSelected(string path)
        {
            var arg = new SelectedRoutedEventArgs(EasiExplorer.DoubleSelectedEvent, this);
            arg.FileName = path;
            RaiseEvent(arg);
        }

        public event EventHandler<OperationRecordedRoutedEventArgs> OperationRecorded
        {
            add { AddHandler(OperationRecordedEvent, value); }
            remove { RemoveHandler(OperationRecordedEvent, value); }
        }

        protected virtual void OnOperationRecorded(OperationRecord record)
        {
            var arg = new OperationRecordedRoutedEventArgs(EasiExplorer.OperationRecordedEvent, this);
            arg.OperationRecord = record;
            RaiseEvent(arg);
        }
        #region 构造函数

        /// <summary>
        /// Fills the system-places list at once; hot-plug listening waits for Loaded, because
        /// Window.GetWindow can only find a window after the control is placed in one.
        /// </summary>
        public EasiExplorer()
        {
            InitializeComponent();
            UpdateRootSystem();
            Loaded += EasiExplorer_Loaded;
            Unloaded += EasiExplorer_Unloaded;
        }

        private void UpdateRootSystem()
        {
            RootSystemListBox.ItemsSource = RootDirectoryUtil.GetRootSystemItems(false);
        }

        #endregion

        #region View的事件

        /// <summary>
        /// Mirrors the files view selection, so FileNames always holds the list it last reported.
        /// </summary>
        private void FilesView_OnSelectedFilesChanged(object sender, SelectedFilesChangedEventArgs e)
        {
            FileNames = e.FileNames;
        }

        /// <summary>
        /// Folder and drive single clicks are ignored here; only files bubble out as
        /// SingleSelected.
        /// </summary>
        private void FilesView_OnSingleClicked(object sender, ClickedEventArgs e)
        {
            if (e.FileType == FileType.File)
            {
                OnSingleSelected(e.FileName);
            }
        }

        /// <summary>
        /// A file double-click makes that file the only selection before raising DoubleSelected, so
        /// handlers reading FileName see it. A folder double-click only pushes the folder being
        /// left when the stack is active; this handler does not change CurrentDirectoryInfo itself.
        /// </summary>
        private void FilesView_OnDoubleClicked(object sender, ClickedEventArgs e)
        {
            if (e.FileType == FileType.File)
            {
                FileNames = new string[] {e.FileName};
                OnDoubleSelected(e.FileName);
            }
            else if (e.FileType == FileType.Directory)
            {
                if (_useBackDirectoryStack)
                {
                    _backDirectoryStack.Push(
                        new BackDirectoryRecord(
                            RootSystemListBox.SelectedIndex,
                            RootDiskListBox.SelectedIndex,
                            CurrentDirectoryInfo.FullName));
                }
            }
            else if (e.FileType == FileType.Drive)
            {
                // Entering a drive from the files view starts the back stack. The current place is
                // pushed first, then the left disk list is moved to match the drive.
                _useBackDirectoryStack = true;
                _backDirectoryStack.Push(
                    new BackDirectoryRecord(
                        RootSystemListBox.SelectedIndex,
                        RootDiskListBox.SelectedIndex,
                        CurrentDirectoryInfo.FullName));
                UpdateRootTree(e.FileName);
            }
        }

        /// <summary>
        /// Selects the disk-list entry whose Path equals the root of fileName and clears the system
        /// list. For example, "E:\\Photos" has root "E:\\". If there is no match, or any exception
        /// occurs, the selections are left alone.
        /// </summary>
        private void UpdateRootTree(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return;
            try
            {
                var dirRoot = new DirectoryInfo(fileName).Root.Name;
                var source = (ObservableCollection<DriveItem>) RootDiskListBox.ItemsSource;
                if (source == null) return;
                foreach (var driveItem in source)
                {
                    if (driveItem.Path.Equals(dirRoot))
                    {
                        RootDiskListBox.SelectedItem = driveItem;
                        RootSystemListBox.SelectedIndex = -1;
                        return;
                    }
                }
            }
            catch
            {
            }
        }

        #endregion

        #region 已挂载加载磁盘和事件

        /// <summary>
        /// Closes the breadcrumb dropdown so it is not still open when the control is shown again.
        /// </summary>
        private void EasiExplorer_Unloaded(object sender, RoutedEventArgs e)
        {
            SetEllipsisIndexerVisiblility(false);
        }

        /// <summary>
        /// Every load focuses the files view and drops back history; only the first load hooks
        /// hot-plug events and fills the disk list. If the shown folder vanished while the control
        /// was away, RefreshView reloads the disks and falls back to the default place.
        /// </summary>
        private async void EasiExplorer_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;
            FilesView.Focus();
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }
            
            if (!_isInitial)
            {
                _isInitial = true;
                ListenRemovableDrive();
                await UpdateRootDisks();
            }

            // 如果是最小化的时候打开打开控件，此时文件不存在，需要刷新。
            if (!Directory.Exists(CurrentDirectoryInfo.FullName))
            {
                await RefreshView();
            }
        }

        /// <summary>
        /// Replaces the disk list's items wholesale, which loses its selection; RefreshView saves
        /// the index beforehand for that reason. The result is true in every case.
        /// </summary>
        private async Task<bool> UpdateRootDisks()
        {
            RootDiskListBox.ItemsSource = await RootDirectoryUtil.GetRootDiskItems(false);
            return true;
        }

        /// <summary>
        /// Turns the back stack off and empties it; after this, Back goes to the parent folder.
        /// </summary>
        private void ResetBackDirectoryQueue()
        {
            _useBackDirectoryStack = false;
            _backDirectoryStack.Clear();
        }

        /// <summary>
        /// 监听磁盘插拔事件
        /// </summary>
        private void ListenRemovableDrive()
        {
            // Window.GetWindow returns null when the control is not in a window, and then no hook
            // is added.
            var window = Window.GetWindow(this);
            if (window != null)
            {
                if (DeviceServiceManager.UsbDeviceUpdated.AddDeviceChangedHook(window))
                {
                    // Removing the handler before adding it keeps a single subscription even if
                    // the hook call succeeds more than once.
                    DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated -= UsbDeviceUpdated_DeviceUpdated;
                    DeviceServiceManager.UsbDeviceUpdated.DeviceUpdated += UsbDeviceUpdated_DeviceUpdated;
                }
            }
        }

        /// <summary>
        /// Any update other than a completed removal is treated as an arrival and rescans for new
        /// drives.
        /// </summary>
        private async void UsbDeviceUpdated_DeviceUpdated(object sender, DeviceUpdatedEventArgs e)
        {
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
        /// Adds an entry for each ready drive whose Name matches no existing Path, keeping the
        /// existing entries and their order. A drive whose root directory does not exist stops the
        /// loop, and all failures are swallowed.
        /// </summary>
        private async Task RefreshDirectorySource_OnPlugIn()
        {
            try
            {
                var drives = await RootDirectoryUtil.GetReadyDrives();
                var source = (ObservableCollection<DriveItem>) RootDiskListBox.ItemsSource;
                if (source == null) return;
                var driveInfos = drives.Where(driveInfo => source.All(d => d.Path != driveInfo.Name)).ToList();
                foreach (var dirveInfo in driveInfos)
                {
                    if (!Directory.Exists(dirveInfo.Name)) break;
                    source.Add(RootDirectoryUtil.CreateDriveFileItem(dirveInfo));
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// After a removal, the view jumps to the default place if the current folder's root is no
        /// longer a ready drive. Then each entry whose Path is not a ready drive is removed, except
        /// entries named with the localized Document or Desktop label. ToList copies the matches
        /// first, so the removals do not disturb the enumeration.
        /// </summary>
        private async Task RefreshDirectorySource_OnPlugOut()
        {
            try
            {
                var drives = await RootDirectoryUtil.GetReadyDrives();
                var source = (ObservableCollection<DriveItem>) RootDiskListBox.ItemsSource;
                if (source == null) return;
                if (drives.All(x => x.Name != CurrentDirectoryInfo.Root.Name))
                {
                    SetDefaultDirectory();
                }
                source.Where(
                    x =>
                        x.Name != Lang.Get("Lang.EasiExplorer.Document") &&
                        x.Name != Lang.Get("Lang.EasiExplorer.Desktop") &&
                        drives.All(y => y.Name != x.Path))
                    .ToList()
                    .ForEach(d => source.Remove(d));
            }
            catch
            {
            }
        }
        #endregion

        #region 选择目录

        /// <summary>
        /// Only changes list selections: it clears the disk list and selects DefaultRootIndex in
        /// the system list, without assigning CurrentDirectoryInfo directly.
        /// </summary>
        public void SetDefaultDirectory()
        {
            RootDiskListBox.SelectedIndex = -1;
            RootSystemListBox.SelectedIndex = DefaultRootIndex;
        }

        /// <summary>
        /// A null, empty or missing path falls back to the default place. Otherwise both left lists
        /// are cleared so that no entry looks selected for an arbitrary folder, and a path that
        /// DirectoryInfo rejects is ignored.
        /// </summary>
        public void SetInitialDirectory(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                SetDefaultDirectory();
                return;
            }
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

        #endregion

        /// <summary>
        /// 当前文件下按钮
        /// </summary>
        private void CurrentFolderButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Clicking a breadcrumb segment is a manual navigation, so back history is dropped.
            // The operation is recorded even when the segment is the current folder and nothing
            // changes.
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }
            var item = ((FrameworkElement)e.OriginalSource).DataContext as IndexerItem;
            if (item != null && item.Path != CurrentDirectoryInfo.FullName)
            {
                try
                {
                    CurrentDirectoryInfo = new DirectoryInfo(item.Path);
                }
                catch
                {
                }
            }
            OnOperationRecorded(new OperationRecord(){Type = ExplorerIndexer });
        }

        /// <summary>
        /// Picking an item in the overflow dropdown closes it and navigates like a breadcrumb
        /// click. The empty check skips changes that only remove items; a path that cannot be
        /// opened returns without recording.
        /// </summary>
        private void IndexerListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IndexerListBox.Visibility = Visibility.Collapsed;
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }
            if (e.AddedItems.Count < 1) return;
            var item = (IndexerItem)e.AddedItems[0];
            if (item != null && item.Path != CurrentDirectoryInfo.FullName)
            {
                try
                {
                    CurrentDirectoryInfo = new DirectoryInfo(item.Path);
                }
                catch
                {
                    return;
                }
            }
            OnOperationRecorded(new OperationRecord(){Type = ExplorerIndexer});
        }

        /// <summary>
        /// 当前文件下省略按钮
        /// </summary>
        private void EllipsisButton_OnClick(object sender, RoutedEventArgs e)
        {
            SetEllipsisIndexerVisiblility(true);
            OnOperationRecorded(new OperationRecord(){Type = ExplorerIndexerEllipsis});
        }

        /// <summary>
        /// 更新左侧省略的项
        /// </summary>
        private void IndexerBox_OnEllipsisChanged(object sender, EnoughSpaceChangedEventArgs e)
        {
            // The ellipsis shows while NewValue is true. The dropdown lists the first CuttedCount
            // breadcrumb parts: with the parts C:\\, Users, Pictures and Trips and a CuttedCount
            // of 2, it lists C:\\ and Users. A count of zero keeps the previous dropdown list.
            EllipsisPanel.Visibility = e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            if (e.CuttedCount > 0)
            {
                IndexerListBox.ItemsSource =
                    IndexerItemsBox.Items.SourceCollection.OfType<IndexerItem>()
                        .Take(e.CuttedCount)
                        .ToList();
            }
        }

        /// <summary>
        /// Any key first closes the dropdown. F5 refreshes and stops further handling. Enter and
        /// scroll keys are each offered to the files view and are marked handled only if it used
        /// them.
        /// </summary>
        private async void EasiExplorer_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (IndexerListBox.Visibility == Visibility.Visible)
            {
                IndexerListBox.Visibility = Visibility.Collapsed;
            }
            if (e.Key == Key.F5)
            {
                e.Handled = true;
                await RefreshView();
                return;
            }
            if (e.Key == Key.Enter && FilesView.TryProcessEnterKey())
            {
                e.Handled = true;
            }
            if (FilesView.TryScrollToKey(e.Key))
            {
                e.Handled = true;
            }
           
        }

        private void EasiExplorer_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // HitTest returns null when the press lands outside the dropdown, so a click elsewhere
            // closes it, while presses on its items still reach IndexerListBox_OnSelectionChanged.
            if (IndexerListBox.Visibility == Visibility.Visible && VisualTreeHelper.HitTest(IndexerListBox, e.GetPosition(IndexerListBox)) == null)
            {
                SetEllipsisIndexerVisiblility(false);
            }
        }

        public void SetEllipsisIndexerVisiblility(bool isVisible)
        {
            IndexerListBox.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 回退按钮
        /// </summary>
        private void BackCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            //用户使用过拔插功能、已经定位到用户插入盘的时候使用栈（缓存上一个列表的状态）
            if (_useBackDirectoryStack)
            {
                // The record is popped before navigating, so a path that can no longer be opened
                // is discarded and the next Back tries the record below it. List indices are
                // restored only after the folder is set. Once the last record is used the stack is
                // switched off, so later Backs go to parents.
                BackDirectoryRecord last = _backDirectoryStack.Pop();
                try
                {
                    CurrentDirectoryInfo = new DirectoryInfo(last.Path);
                }
                catch
                {
                    return;
                }
                RootSystemListBox.SelectedIndex = last.SystemIndex;
                RootDiskListBox.SelectedIndex = last.DiskIndex;
                if (_backDirectoryStack.Count == 0)
                {
                    ResetBackDirectoryQueue();
                }
            }
            else
            {
                // Without history, Back goes to the parent. CanExecute allows this only when
                // IsRootDirectory, IsDesktop and IsDocument all return false for the current
                // folder.
                CurrentDirectoryInfo = CurrentDirectoryInfo.Parent;
            }
            FilesView.FilesListView.Focus();
            OnOperationRecorded(new OperationRecord() { Type = ExplorerBack });
        }

        /// <summary>
        /// Disabled while no folder is set. Otherwise Back is enabled while history remains, or
        /// when the folder passes the same three checks that guard the parent step.
        /// </summary>
        private void BackCommand_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CurrentDirectoryInfo == null)
            {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = (_useBackDirectoryStack && _backDirectoryStack.Count > 0) ||
                           (!CurrentDirectoryInfo.IsRootDirectory() &&
                           !CurrentDirectoryInfo.IsDesktop() &&
                           !CurrentDirectoryInfo.IsDocument());
        }

        #region 切换视图
        //图标视图和列表视图切换
        private void SetViewButtonState(ViewState state)
        {
            // Shows only the button for the other view, so the visible button always switches away
            // from the current one, and focus moves to it.
            if (state == ViewState.ListView)
            {
                ListViewButton.Visibility = System.Windows.Visibility.Collapsed;
                TileViewButton.Visibility = System.Windows.Visibility.Visible;
                TileViewButton.Focus();
            }
            else
            {
                TileViewButton.Visibility = System.Windows.Visibility.Collapsed;
                ListViewButton.Visibility = System.Windows.Visibility.Visible;
                ListViewButton.Focus();
            }
        }

        private void ListViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            CurrentViewState = ViewState.ListView;
            OnOperationRecorded(new OperationRecord{ Type = ExplorerFileView, Value = List});
        }


        private void TileViewButton_OnClick(object sender, RoutedEventArgs e)
        {
            CurrentViewState = ViewState.Icon;
            OnOperationRecorded(new OperationRecord { Type = ExplorerFileView, Value = Icon});
        }

        #endregion

        #region 切换硬盘目录

        /// <summary>
        /// True while RootListBoxItem_OnClick runs, so the SelectionChanged raised by its own
        /// selection change is ignored and the switch and its record happen only once.
        /// </summary>
        private bool _isClicked;
        /// <summary>
        /// A selection change not made by a click switches to the first added entry; changes that
        /// only remove items are skipped.
        /// </summary>
        private void EventSetter_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isClicked)
                return;

            if (e.AddedItems.Count < 1) return;
            var item = (DriveItem) e.AddedItems[0];
            SwitchRootDirectory(item);
            OnOperationRecorded(new OperationRecord { Type = ExplorerSwitchRootDirectory});

        }

        private void RootListBoxItem_OnClick(object sender, MouseButtonEventArgs e)
        {
            _isClicked = true;
            SwitchRootDirectory((ListBoxItem)sender);
            _isClicked = false;
            OnOperationRecorded(new OperationRecord { Type = ExplorerSwitchRootDirectory });
        }

        /// <summary>
        /// Any click on a left entry drops back history before switching; an item whose Content is
        /// not a DriveItem is ignored.
        /// </summary>
        private void SwitchRootDirectory(ListBoxItem item)
        {
            if (_useBackDirectoryStack)
            {
                ResetBackDirectoryQueue();
            }
            var clickItem = item.Content as DriveItem;

            if (clickItem == null) return;

            SwitchRootDirectory(clickItem);
        }

        private void SwitchRootDirectory([NotNull] DriveItem clickItem)
        {
            // Reselecting the shown folder does nothing. Otherwise the entry is selected in the
            // list that owns it and the other list is cleared, so only one list keeps a selection.
            // A path that DirectoryInfo rejects leaves the folder unchanged.
            if (clickItem.Path == CurrentDirectoryInfo?.FullName)
                return;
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

            try
            {
                CurrentDirectoryInfo = new DirectoryInfo(clickItem.Path);
            }
            catch
            {
            }
        }

        #endregion

        #region FilesView事件

        /// <summary>
        /// 刷新列表
        /// </summary>
        private async Task RefreshView()
        {
            // The disk index is read before UpdateRootDisks swaps the item source and loses the
            // selection. If the folder still exists, the index is put back and the same path is
            // assigned as a fresh DirectoryInfo. DirectoryInfo compares by reference, so the
            // property change fires and the breadcrumb is rebuilt. A vanished folder falls back to
            // the default place.
            int currentDiskSelectedIndex = RootDiskListBox.SelectedIndex;
            await UpdateRootDisks();
            string currentDirectoryFullName = CurrentDirectoryInfo.FullName;
            bool currnetDirectoryFullNameExist = Directory.Exists(currentDirectoryFullName);
            if (currnetDirectoryFullNameExist)
            {
                RootDiskListBox.SelectedIndex = currentDiskSelectedIndex;
                try
                {
                    CurrentDirectoryInfo = new DirectoryInfo(currentDirectoryFullName);
                }
                catch
                {
                    return;
                }
                // Focus is queued at Background priority, after pending layout work, so the item
                // container for the restored index has been generated by then.
                if (currentDiskSelectedIndex > -1)
                {
                    //用户选择了根目录下面的盘符，刷新之后焦点要保留。
                    await Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        ((ListBoxItem)RootDiskListBox.ItemContainerGenerator.ContainerFromIndex(RootDiskListBox.SelectedIndex)).Focus();
                    }));
                }
            }
            else
            {
                SetDefaultDirectory();
            }
        }
      
        #endregion

        /// <summary>
        /// Lets the arrow keys cross between the two left lists as if they were one. Any Down in
        /// the system list selects and focuses the first disk; any Up in the disk list selects and
        /// focuses the last system entry, which is index 3 when there are four entries. Other keys
        /// keep the list's normal handling.
        /// </summary>
        private void RootListBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down && ((ListBox)e.Source).Name == "RootSystemListBox")
            {
                e.Handled = true;
                RootSystemListBox.SelectedIndex = -1;
                RootDiskListBox.SelectedIndex = 0;
                ((ListBoxItem)RootDiskListBox.ItemContainerGenerator.ContainerFromIndex(RootDiskListBox.SelectedIndex)).Focus();
            }
            else if (e.Key == Key.Up && ((ListBox)e.Source).Name == "RootDiskListBox")
            {
                e.Handled = true;
                RootDiskListBox.SelectedIndex = -1;
                RootSystemListBox.SelectedIndex = RootSystemListBox.Items.Count - 1;
                ((ListBoxItem)RootSystemListBox.ItemContainerGenerator.ContainerFromIndex(RootSystemListBox.SelectedIndex)).Focus();
            }
        }
    }
}
