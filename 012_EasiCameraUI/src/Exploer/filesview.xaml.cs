/*
 * Lists the children of the folder held in CurrentDirectoryInfo in FilesListView, through an
 * observable collection whose default collection view does the sorting, filtering and grouping.
 * Setting CurrentDirectoryInfo restores a saved scroll offset and reloads through RefreshView: the
 * folder is read on a pool thread, items are added in batches on the dispatcher, then thumbnails
 * are loaded one by one. After the reload the FileSystemWatcher is pointed at the folder and
 * CurrrentDirectoryChanged is raised. Watcher events then add, remove or replace single items
 * without a full reload. One cancellation token source, shared between loads, lets a new load or
 * Unloaded stop the running one. Mouse, touch and key input select items and open folders, and
 * raise SingleClicked, DoubleClicked and SelectedFilesChanged.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Sytazo.EasiUI.Controls.Explorer;
using Sytazo.EasiUI.Helper;
using Sytazo.Linq;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Threading;

namespace EasiCamera.UI.Exploer
{
    /// <summary>
    /// FilesView.xaml 的交互逻辑
    /// </summary>
    public partial class FilesView
    {
        /// <summary>
        /// Number of items RefreshView adds before it yields to the dispatcher; for example 120
        /// items give (120 + 49) / 50 = 3 batches of 50, 50 and 20.
        /// </summary>
        private const int CacheLength = 50;
        /// <summary>
        /// Set once a RefreshView has added all its items; Loaded reloads only when this is set, so
        /// the first load comes from the CurrentDirectoryInfo change.
        /// </summary>
        private bool _isFilesInitial;

        /// <summary>
        /// Every change of this property runs the full reload path in
        /// OnCurrentDirectoryInfoChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentDirectoryInfoProperty = DependencyProperty.Register(
          "CurrentDirectoryInfo", typeof(DirectoryInfo), typeof(FilesView), new PropertyMetadata(null, OnCurrentDirectoryInfoChanged));

        public static readonly DependencyProperty IsMultiSelectModeProperty = DependencyProperty.Register(
           "IsMultiSelectMode", typeof(bool), typeof(FilesView), new PropertyMetadata(false));

        /// <summary>
        /// A change drops all saved scroll offsets and looks up the scroll viewer again, through
        /// OnCurretnViewStateChanged.
        /// </summary>
        public static readonly DependencyProperty CurrentViewStateProperty = DependencyProperty.Register(
          "CurrentViewState", typeof(ViewState), typeof(FilesView), new PropertyMetadata(ViewState.ListView, OnCurretnViewStateChanged));

        /// <summary>
        /// A semicolon-separated pattern list such as "*.jpg;*.png". A change only re-parses it and
        /// refreshes the view filter, so no files are read again; the "*.*" set in InitialValue
        /// turns filtering off.
        /// </summary>
        public static readonly DependencyProperty FileTypeFilterProperty = DependencyProperty.Register(
               "FileTypeFilter", typeof(string), typeof(FilesView), new PropertyMetadata(null, OnFileTypeFilterChanged));

        public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register(
          "HintText", typeof(string), typeof(FilesView), new PropertyMetadata(null));

        public static readonly DependencyProperty HintImageProperty = DependencyProperty.Register(
          "HintImage", typeof(ImageSource), typeof(FilesView), new PropertyMetadata(null));

        public static readonly DependencyProperty HasCheckBoxProperty = DependencyProperty.Register(
          "HasCheckBox", typeof(bool), typeof(FilesView), new PropertyMetadata(false));

        /// <summary>
        /// Paths of the selected items whose Type equals ExplorerSelectType, rebuilt on every
        /// selection change.
        /// </summary>
        public string[] FileNames { get; private set; }
        /// <summary>
        /// The item type that counts toward FileNames; the constructor sets it to File.
        /// </summary>
        public FileType ExplorerSelectType { get; set; }

        public DirectoryInfo CurrentDirectoryInfo
        {
            get => (DirectoryInfo)GetValue(CurrentDirectoryInfoProperty);
            set => SetValue(CurrentDirectoryInfoProperty, value);
        }



        public bool IsMultiSelectMode
        {
            get => (bool)GetValue(IsMultiSelectModeProperty);
            set => SetValue(IsMultiSelectModeProperty, value);
        }

        public ViewState CurrentViewState
        {
            get => (ViewState)GetValue(CurrentViewStateProperty);
            set => SetValue(CurrentViewStateProperty, value);
        }

        private string _loadFileTypeFilter;
        /// <summary>
        /// Unlike FileTypeFilter, which only hides items in the view, this limits what is read from
        /// disk and which created files CreateFile accepts. The parsed form is rebuilt only when
        /// the value changes, so assigning the same string again does nothing.
        /// </summary>
        public string LoadFileTypeFilter
        {
            get => _loadFileTypeFilter;
            set
            {
                if (_loadFileTypeFilter != value)
                {
                    _loadFileTypeFilter = value;
                    _loadFilterExtension = GetFilterExtension(value);
                }
            }
        }

        public string FileTypeFilter
        {
            get => (string)GetValue(FileTypeFilterProperty);
            set => SetValue(FileTypeFilterProperty, value);
        }

        public string HintText
        {
            get => (string)GetValue(HintTextProperty);
            set => SetValue(HintTextProperty, value);
        }

        public ImageSource HintImage
        {
            get => (ImageSource)GetValue(HintImageProperty);
            set => SetValue(HintImageProperty, value);
        }

        public bool HasCheckBox
        {
            get => (bool)GetValue(HasCheckBoxProperty);
            set => SetValue(HasCheckBoxProperty, value);
        }

        /// <summary>
        /// Width bounds, in device-independent units, that Thumb_OnDragDelta enforces on a column
        /// while its header gripper is dragged.
        /// </summary>
        private const double MinHeaderWidth = 41;
        private const double MaxHeaderWidth = 400;

        /// <summary>
        /// The value that means no filtering. FilterPredicate compares FileTypeFilter with it as an
        /// exact string, so "*.*;" does not count as it.
        /// </summary>
        private const string DefaultFilter = "*.*";

        /// <summary>
        /// One instance shared by every FilesView. OnFileTypeFilterChanged writes the current
        /// filter into it, and OnCurrentDirectoryInfoChanged adds it as the group description when
        /// Source mode is brought back.
        /// </summary>
        public static FileGroupDescription FileGroupDescription { get; } = new FileGroupDescription();

        /// <summary>
        /// Extensions parsed from FileTypeFilter, lower case with the leading "*" removed, such as
        /// ".jpg"; read by FilterPredicate.
        /// </summary>
        private System.Collections.Generic.IEnumerable<string> _fileterExtension;

        /// <summary>
        /// Extensions parsed from LoadFileTypeFilter and passed to FolderUtil.GetDirectoryChildren.
        /// CreateFile accepts every file while this is null.
        /// </summary>
        private System.Collections.Generic.IEnumerable<string> _loadFilterExtension;

        /// <summary>
        /// A single watcher reused for every folder: UpdateListenDirectoryChange moves its Path,
        /// and Loaded and Unloaded attach and detach its handlers.
        /// </summary>
        private System.IO.FileSystemWatcher _directoryWatcher;

        /// <summary>
        /// Sort order used twice: in the collection view, and by reflection in SortItems to order
        /// the loaded list before it is inserted. It starts as Type, then Name, both ascending.
        /// </summary>
        private System.Collections.Generic.List<System.ComponentModel.SortDescription> _sortDescriptionList;

        /// <summary>
        /// Group descriptions copied into the collection view by SetViewGroupDescription.
        /// </summary>
        private System.Collections.Generic.List<System.ComponentModel.GroupDescription> _groupDescriptions;

        /// <summary>
        /// Set when Source mode was swapped for Time on entering a folder outside
        /// DefaultFolderPath. The next folder inside DefaultFolderPath, or a null folder, then
        /// brings back Source mode and its grouping.
        /// </summary>
        private bool _needChangeFileSortFilter;

        // 默认文档的文件地址
        public static string DefaultFolderPath;

        /// <summary>
        /// Assigning through this property always starts a reload, even for an unchanged value, and
        /// does not wait for it. OnCurrentDirectoryInfoChanged writes the backing field instead,
        /// because it reloads on its own.
        /// </summary>
        public FileSortFilter CurrentSortFilter
        {
            get => _currentSortFilter;
            set
            {
                _currentSortFilter = value;
                RefreshView();
            }
        }

        private FileSortFilter _currentSortFilter;

        // 响应当前路径变化事件
        public EventHandler CurrrentDirectoryChanged;

        /// <summary>
        /// True while a RefreshView is running; CheckCancel cancels only while it is set.
        /// </summary>
        private bool _isUpdatingFiles = false;

        // 用于取消未完成的任务
        private System.Threading.CancellationTokenSource _lastTokenSource;

        /// <summary>
        /// Width and height of one item including its margins. They are measured lazily from the
        /// first realised ListViewItem and used to compute scroll offsets outside the list view
        /// state.
        /// </summary>
        private System.Windows.Size _itemSize = new System.Windows.Size(0, 0);

        /// <summary>
        /// Created on first access through FileItemCollection, which also binds it and applies
        /// sorting and grouping.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<FileItem> _fileItemCollection;

        /// <summary>
        /// Header and direction of the last column sort; a second click on the same header flips
        /// the direction.
        /// </summary>
        private System.Windows.Controls.GridViewColumnHeader _lastHeader;

        private System.ComponentModel.ListSortDirection _lastDescription;

        /// <summary>
        /// Vertical scroll offsets keyed by folder full path, restored by UpdateOffset when that
        /// folder is shown again.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, double> _dictionaryOffset;

        /// <summary>
        /// Found by walking the visual tree; it stays null until the list's template has been
        /// applied.
        /// </summary>
        private System.Windows.Controls.ScrollViewer _scrollViewer;

        /// <summary>
        /// Sets the window for a second touch to count as a double tap; its Tick after 500 ms
        /// forgets the first touch.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _doubleTouchTimer =
            new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Position and source of the first touch of a possible double tap; ResetDoubleTouchTimer
        /// sets them back to (0, 0) and null.
        /// </summary>
        private System.Windows.Point _fistPoint;

        private object _fistItem;


        public FilesView()
        {
            this.InitializeComponent();
            // InitializeComponent has to come first, because setting FileTypeFilter in
            // InitialValue fires OnFileTypeFilterChanged, which reads FilesListView.
            InitialValue();

            // Looked up here and again on Loaded, when the list's template is surely applied; until
            // it is found, no offset is restored.
            UpdateScrollViewer();
            ExplorerSelectType = FileType.File;

            this.Loaded += FilesView_Loaded;
            this.Unloaded += FilesView_Unloaded;

            // Selection changes feed FileNames and SelectedFilesChanged. The drag handler below is
            // registered with handledEventsToo set to true, so it still runs after a column
            // header's thumb has marked the event handled.
            FilesListView.SelectionChanged += FilesListViewSelectionChanged;
            // 监听拖动的事件，如果要用直接使用Grid的GridView.ColumnHeaderContainerStyle会报错
            this.FilesListView.AddHandler(Thumb.DragDeltaEvent,
                new DragDeltaEventHandler(Thumb_OnDragDelta), true);
        }

        private void FilesView_Loaded(object sender, RoutedEventArgs e)
        {
            // 设计器
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // KeyDown is attached on Loaded and detached on Unloaded, matching the watcher
            // handlers, so an unloaded view reacts to neither keys nor disk changes.
            FilesListView.KeyDown += FilesListView_KeyDown;
            UpdateScrollViewer();
            UpdateOffset();
            SubscribeDirctoryWatcher();

            // While unloaded the watcher handlers were detached, so the folder is read again once
            // a first load has finished. Before that, the CurrentDirectoryInfo change does the
            // first load itself.
            if (_isFilesInitial)
            {
                RefreshView();
            }

        }

        private void FilesView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            UnSubscribeDirctoryWatcher();
            // Stops a running load so that it adds no more items after the view is gone.
            CheckCancel();

            if (CurrentDirectoryInfo != null)
            {
                // Keeps the scroll position so that returning to this folder later restores it;
                // RecordOffset may clear all offsets instead.
                RecordOffset(CurrentDirectoryInfo.FullName);
            }
            FilesListView.KeyDown -= FilesListView_KeyDown;
        }

        private void InitialValue()
        {
            this.FileTypeFilter = DefaultFilter;
            this._groupDescriptions = new System.Collections.Generic.List<System.ComponentModel.GroupDescription>();
            // Items are ordered by Type first, then by Name, both ascending, until
            // ResetSortDescriptionList or a header click changes this.
            this._sortDescriptionList = new System.Collections.Generic.List<System.ComponentModel.SortDescription>
                {
                    new System.ComponentModel.SortDescription(nameof(FileItem.Type),System.ComponentModel.ListSortDirection.Ascending),
                    new System.ComponentModel.SortDescription(nameof(FileItem.Name), System.ComponentModel.ListSortDirection.Ascending),
                };
            this._dictionaryOffset = new System.Collections.Generic.Dictionary<string, double>();
            this._fistPoint = new System.Windows.Point();
            this._fistItem = null;

            this._doubleTouchTimer.Interval = TimeSpan.FromMilliseconds(500);
            this._doubleTouchTimer.Tick += DoubleTouchTimer_OnTick;

            this._directoryWatcher = new System.IO.FileSystemWatcher();
            // Only Created, Deleted and Renamed are subscribed. Write or access time changes raise
            // Changed, which nothing here handles. Raising events stays off until
            // UpdateListenDirectoryChange sets a path.
            this._directoryWatcher.NotifyFilter = NotifyFilters.FileName
                                                  | NotifyFilters.DirectoryName | NotifyFilters.LastWrite |
                                                  NotifyFilters.LastAccess;
        }

        /// <summary>
        /// Must stay paired with UnSubscribeDirctoryWatcher. A delegate added twice with += is
        /// called twice.
        /// </summary>
        private void SubscribeDirctoryWatcher()
        {
            _directoryWatcher.Created += Watcher_Created;
            _directoryWatcher.Deleted += Watcher_Deleted;
            _directoryWatcher.Renamed += Watcher_Renamed;
        }

        private void UnSubscribeDirctoryWatcher()
        {
            _directoryWatcher.Created -= Watcher_Created;
            _directoryWatcher.Deleted -= Watcher_Deleted;
            _directoryWatcher.Renamed -= Watcher_Renamed;
        }

        private async void FilesListView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // F5 reloads the current folder.
            if (e.Key == System.Windows.Input.Key.F5)
            {
                e.Handled = true;
                await RefreshView();
                return;
            }
            // Arrow keys stop here. "Up" is two letters long and would otherwise reach
            // TryScrollToKey and be searched as the text "Up".
            if ((e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down )|| (e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right))
            {
                e.Handled = true;
                return;
            }
            // Any other key may select the first item whose name starts with that character.
            var scrollResult = TryScrollToKey(e.Key);
            if (scrollResult)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Opens a selected folder, then raises DoubleClicked for any selected item, as a double
        /// click would; it returns false only when nothing is selected. Unlike DoDoubleClick, it
        /// changes folder before raising the event and saves no scroll offset.
        /// </summary>
        public bool TryProcessEnterKey()
        {
            var item = (FileItem)FilesListView.SelectedItem;
            if (item == null)
            {
                return false;
            }

            if (item.Type == FileType.Directory)
            {
                try
                {
                    // If the DirectoryInfo constructor throws on a bad path, the folder stays
                    // unchanged, but DoubleClicked is still raised.
                    CurrentDirectoryInfo = new DirectoryInfo(item.Path);
                }
                catch
                {
                }
            }
            OnDoubleClicked(item.Path, item.Type);
            return true;
        }

        public bool TryScrollToKey(System.Windows.Input.Key key)
        {
            // Maps the key name to search text: a letter such as "A" stays as is, "D5" becomes "5"
            // and "NumPad5" becomes "5". Other two-letter names that do not start with "D", such
            // as "F1", are kept whole; names of any other length return false.
            string value = key.ToString();
            switch (key.ToString().Length)
            {
                case 1:
                    break;
                case 2:
                    if (value.StartsWith("D"))
                    {
                        value = value.Substring(1);
                    }
                    break;
                case 7:
                    if (value.StartsWith("NumPad"))
                    {
                        value = value.Substring(6);
                    }
                    break;
                default:
                    return false;
            }
            // Only Control on its own blocks the search, so that shortcuts such as Ctrl+A are left
            // alone; Ctrl+Shift+A still searches because the modifiers are compared exactly.
            if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                return false;
            }
            ScrollToItem(value);
            return true;
        }

        /// <summary>
        /// Walks ItemsSource, which is the bound collection in insertion order and not the view's
        /// sort order, and selects the first item whose shown name starts with the text, ignoring
        /// case.
        /// </summary>
        private void ScrollToItem(string value)
        {
            foreach (FileItem item in FilesListView.ItemsSource)
            {
                if (item.Name.Name.StartsWith(value, StringComparison.CurrentCultureIgnoreCase))
                {
                    FilesListView.SelectedItem = item;

                    // In the list state a single ScrollIntoView call is enough.
                    if (CurrentViewState == ViewState.ListView)
                    {
                        FilesListView.ScrollIntoView(FilesListView.SelectedItem);
                        return;
                    }
                    // The other states lay items out in rows, so the offset is the row of the
                    // selection times the item height. For example, a 500-wide viewer with
                    // 120-wide items holds 4 per row, and SelectedIndex 9 gives 9 / 4 = 2 rows, or
                    // 2 × item height.
                    if (_itemSize.Width < 1)
                    {
                        InitiaItemSize();
                    }
                    int lineCount = (int)(_scrollViewer.ActualWidth / _itemSize.Width);
                    double verticalOffset = FilesListView.SelectedIndex / lineCount * _itemSize.Height;
                    _scrollViewer.ScrollToVerticalOffset(verticalOffset);
                    return;
                }
            }
        }

        public void SetGroupStyle()
        {
            // Adds the group style resource only once; while one is present, further calls do
            // nothing.
            if (FilesListView.GroupStyle.Count > 0)
            {
                return;
            }
            var groupStyle = (GroupStyle)FindResource("IconListViewGroupStyle");
            FilesListView.GroupStyle.Add(groupStyle);
        }

        public void ClearGroupStyle()
        {
            if (FilesListView.GroupStyle.Count == 0)
            {
                return;
            }
            FilesListView.GroupStyle.Clear();
        }

        private void InitiaItemSize()
        {
            // Only the first ListViewItem in the visual tree is measured; if none is realised yet,
            // the size stays zero.
            var item = FilesListView.VisualDescendant<System.Windows.Controls.ListViewItem>();
            if (item != null)
            {
                _itemSize.Width = item.ActualWidth + item.Margin.Left + item.Margin.Right;
                _itemSize.Height = item.ActualHeight + item.Margin.Top + item.Margin.Bottom;
            }
        }

        private void DoubleTouchTimer_OnTick(object sender, EventArgs e)
        {
            // A second touch after the 500 ms window starts a new possible double tap instead of
            // completing one.
            ResetDoubleTouchTimer();
        }

        private void ResetDoubleTouchTimer()
        {
            _doubleTouchTimer.Stop();
            _fistPoint = new System.Windows.Point( 0, 0);
            _fistItem = null;
        }

        private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            // The drag comes from the gripper inside a GridViewColumnHeader template; thumbs
            // elsewhere have no header as their templated parent and are ignored.
            var thumb = (Thumb)e.OriginalSource;
            var clickHeader = thumb.TemplatedParent as System.Windows.Controls.GridViewColumnHeader;
            if (clickHeader == null)
            {
                return;
            }
            var currentColumn = clickHeader.Column;
            // Clamps the column after each drag step; for example, dragging down to 30 snaps Width
            // to 41 and dragging past 400 snaps it to 400.
            if (currentColumn.ActualWidth < MinHeaderWidth)
            {
                currentColumn.Width = MinHeaderWidth;
            }
            if (currentColumn.ActualWidth > MaxHeaderWidth)
            {
                currentColumn.Width = MaxHeaderWidth;
            }
        }

        private void ViewItem_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only left-button double clicks act. The event is marked handled so that containers
            // do not react to it too.
            if (e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                return;
            }
            // e.Source is passed on and cast to ListViewItem by DoDoubleClick.
            DoDoubleClick(e.Source);
            e.Handled = true;
        }

        private void ViewItem_OnMouseSingleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var fileItem = ((System.Windows.Controls.ListViewItem)sender).Content as FileItem;
            if (fileItem == null)
            {
                return;
            }
            // Raises SingleClicked for the clicked item without changing folder.
            OnSingleClicked(fileItem.Path, fileItem.Type);
        }

        private void DoDoubleClick(object clickItem)
        {
            var fileItem = ((System.Windows.Controls.ListViewItem)clickItem).Content as FileItem;
            if (fileItem == null)
            {
                return;
            }
            // DoubleClicked is raised for every item. Only items that are not plain files then
            // lead to a change of folder.
            OnDoubleClicked(fileItem.Path, fileItem.Type);

            if (fileItem.Type == FileType.File)
            {
                return;
            }

            // RecordOffset is given the target path, which only decides whether all offsets are
            // cleared. The offset itself is stored under the folder being left, since
            // CurrentDirectoryInfo has not changed yet.
            RecordOffset(fileItem.Path);
            try
            {
                // A path the DirectoryInfo constructor rejects leaves the current folder as it is.
                CurrentDirectoryInfo = new DirectoryInfo(fileItem.Path);
            }
            catch
            {
            }
        }

        private async static void OnCurrentDirectoryInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilesView control = (FilesView)d;

            // Leaving DefaultFolderPath while in Source mode switches to Time and drops the
            // grouping. Fields are written directly so that no extra reload starts before the one
            // below.
            if (e.NewValue is DirectoryInfo newDirectoryInfo && !newDirectoryInfo.FullName.StartsWith(DefaultFolderPath))
            {
                if (control.CurrentSortFilter == FileSortFilter.Source)
                {
                    control._needChangeFileSortFilter = true;
                    control._currentSortFilter = FileSortFilter.Time;
                    control.ResetGroupDescription(null);
                    control.ClearGroupStyle();
                }
            }
            else if (control._needChangeFileSortFilter)
            {
                // Entering DefaultFolderPath again, or a null folder, brings back Source mode with
                // FileGroupDescription and its group style.
                control._needChangeFileSortFilter = false;
                control._currentSortFilter = FileSortFilter.Source;
                control.ResetGroupDescription(new System.Collections.Generic.List<System.ComponentModel.GroupDescription> { FileGroupDescription });
                control.SetGroupStyle();
            }

            // The saved offset is applied before the reload, and RefreshView applies it again once
            // the items exist.
            control.UpdateOffset();
            await control.RefreshView();
            // Because of the await, the watcher is moved only after the load has finished or
            // stopped, and only then are listeners told about the new folder.
            control.UpdateListenDirectoryChange();
            control.CurrrentDirectoryChanged?.Invoke(control, EventArgs.Empty);
        }

        private System.Collections.ObjectModel.ObservableCollection<FileItem> FileItemCollection
        {
            get
            {
                // The first access binds the new collection as ItemsSource and applies the stored
                // sort, filter and group settings to its default view.
                if (_fileItemCollection == null)
                {
                    _fileItemCollection = new System.Collections.ObjectModel.ObservableCollection<FileItem>();
                    this.FilesListView.ItemsSource = _fileItemCollection;
                    SetViewSortDescription();
                    SetViewGroupDescription();
                }
                return _fileItemCollection;
            }
        }

        public void ResetSortDescriptionList(
            System.Collections.Generic.IEnumerable<System.ComponentModel.SortDescription> sortDescriptionList)
        {
            // A null list leaves the current sort unchanged; any other list replaces it completely
            // and is pushed into the view.
            if (sortDescriptionList == null)
            {
                return;
            }
            this._sortDescriptionList.Clear();
            sortDescriptionList.ForEach(x =>
            {
                this._sortDescriptionList.Add(x);
            });
            SetViewSortDescription();
        }

        public void ResetGroupDescription(System.Collections.Generic.IEnumerable<System.ComponentModel.GroupDescription> groupDescriptions)
        {
            // Null clears all grouping. A non-null list is added after the current descriptions
            // rather than replacing them.
            if (groupDescriptions == null)
                this._groupDescriptions?.Clear();
            else
            {
                groupDescriptions.ForEach(x =>
                {
                    this._groupDescriptions?.Add(x);
                });
            }

            SetViewGroupDescription();
        }

        private void SetViewSortDescription()
        {
            // Dispatcher.Invoke runs the block on the application's UI thread and waits for it.
            // Both view setters assign Filter and Culture, so either one alone fully sets up
            // filtering.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var viewCollection = System.Windows.Data.CollectionViewSource.GetDefaultView(this.FileItemCollection);
                System.Console.WriteLine(viewCollection.GetType());
                viewCollection.Filter = FilterPredicate;
                viewCollection.Culture = System.Globalization.CultureInfo.CurrentCulture;
                viewCollection.SortDescriptions.Clear();
                this._sortDescriptionList?.ForEach(x =>
                {
                    viewCollection.SortDescriptions.Add(x);
                });
            });
        }

        private void SetViewGroupDescription()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                var viewCollection = System.Windows.Data.CollectionViewSource.GetDefaultView(this.FileItemCollection);
                System.Console.WriteLine(viewCollection.GetType());
                viewCollection.Filter = FilterPredicate;
                viewCollection.Culture = System.Globalization.CultureInfo.CurrentCulture;
                viewCollection.GroupDescriptions.Clear();
                this._groupDescriptions?.ForEach(x =>
                {
                    viewCollection.GroupDescriptions.Add(x);
                });
            });
        }

        /// <summary>
        /// Reloads the current folder. It cancels any earlier load, clears the list, reads the
        /// folder on a pool thread, optionally flattens and sorts the result, adds items in batches
        /// of CacheLength, restores the scroll offset, and then loads thumbnails unless the folder
        /// is a cloud path.
        /// </summary>
        public async System.Threading.Tasks.Task RefreshView()
        {
            DirectoryInfo info;
            try
            {
                // A fresh DirectoryInfo is made from the path. A null CurrentDirectoryInfo throws
                // here and simply ends the reload.
                info = new DirectoryInfo(CurrentDirectoryInfo.FullName);
            }
            catch
            {
                return;
            }
            var children = FileItemCollection;
            var dispatcher = this.Dispatcher;

            // The earlier load is cancelled before the list is cleared. Its token checks then stop
            // it from adding items into the emptied collection.
            CheckCancel();
            children.Clear();

            var cts = new System.Threading.CancellationTokenSource();
            System.Threading.CancellationToken token = cts.Token;
            // The source is stored so that CheckCancel, from the next reload or from Unloaded, can
            // stop this load.
            _lastTokenSource = cts;

            _isUpdatingFiles = true;
            try
            {
                // If the token is cancelled before the pool task starts, awaiting it throws
                // TaskCanceledException, which is caught below.
                var fileItems = await System.Threading.Tasks.Task.Run(() =>
                {
                    return FolderUtil.GetDirectoryChildren(info, _loadFilterExtension, token);
                }, token);

                // 按单文件模式 只显示单个文件
                if (CurrentSortFilter == FileSortFilter.Source)
                {
                    // Source mode flattens one level: files are kept and each subfolder is
                    // replaced by its direct children. This second read runs on the UI thread
                    // after the await and does not take the token.
                    var files = new System.Collections.Generic.List<FileItem>();
                    fileItems.ForEach(f =>
                    {
                        if (f.Type == FileType.File)
                        {
                            files.Add(f);
                        }
                        else if (f.Type == FileType.Directory)
                        {
                            files.AddRange(FolderUtil.GetDirectoryChildren(new DirectoryInfo(f.FullName), _loadFilterExtension));
                        }
                    });
                    fileItems = files;
                }

                // Sorting the list first makes items appear in about their final order while the
                // batches are added.
                if (_sortDescriptionList.Count > 0)
                {
                    fileItems = SortItems(fileItems);
                }

                // Ceiling division: 101 items give (101 + 49) / 50 = 3 batches; 0 items give 0
                // batches, so nothing is added.
                int cacheCount = (fileItems.Count + CacheLength - 1) / CacheLength;
                for (int i = 0; i < cacheCount; i++)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    int itemsIndex = i * CacheLength;
                    int itemsCount = itemsIndex + CacheLength;
                    itemsCount = itemsCount < fileItems.Count ? itemsCount : fileItems.Count;

                    for (; itemsIndex < itemsCount; itemsIndex++)
                    {
                        // Small and large icons are set before each item is added, so every row
                        // appears with an icon; better thumbnails replace the large icon later.
                        fileItems[itemsIndex].SmallIcon =
                            ThumbnailIconUtil.GetSmallIcon(fileItems[itemsIndex].FullName);
                        fileItems[itemsIndex].Thumbnail =
                            ThumbnailIconUtil.GetLargeIcon(fileItems[itemsIndex].FullName);

                        if (token.IsCancellationRequested)
                        {
                            return;
                        }
                        children.Add(fileItems[itemsIndex]);
                    }

                    // An empty action awaited at Background priority lets input and rendering run
                    // between batches, which keeps the UI responsive during large loads.
                    await this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                        new Action(delegate { }));
                }
               
                this._isFilesInitial = true;
                // The items now exist, so the saved offset for this folder can take effect.
                UpdateOffset();
                
                // 网络路径中取所有文件就跳过加载缩略图
                if (FolderUtil.IsCloudPath(CurrentDirectoryInfo.FullName))
                {
                    return;
                }
               
                // Thumbnails are made one at a time in list order; a cancelled token stops the
                // loop between items.
                foreach (var item in fileItems)
                {
                    if (token.IsCancellationRequested)
                    {
                        break;
                    }
                    await UpdateItemThumbnail(item, token, dispatcher);
                }
            }
            catch (TaskCanceledException)
            {
                return;
            }
            catch (IOException)
            {
                return;
            }
            finally
            {
                // The source is disposed here, and cleared with the flag only while it is still the
                // latest load's, so an older load's end leaves a newer load cancellable.
                cts.Dispose();
                if (_lastTokenSource == cts)
                {
                    _lastTokenSource = null;
                    _isUpdatingFiles = token.IsCancellationRequested;
                }
            }
        }

        private async System.Threading.Tasks.Task UpdateItemThumbnail(FileItem item, System.Threading.CancellationToken token, System.Windows.Threading.Dispatcher disptcher)
        {
            // The thumbnail is made on a pool thread and handed to
            // ThumbnailIconUtil.ReplaceDispatcher with the UI dispatcher before it is returned.
            var thumbnail = await System.Threading.Tasks.Task.Run(() =>
            {
                if (token.IsCancellationRequested)
                {
                    return null;
                }
                var thumb = ThumbnailIconUtil.GetThumbnail(item.FullName);
                if (thumb == null)
                {
                    return null;
                }
                ThumbnailIconUtil.ReplaceDispatcher(thumb, disptcher);
                return thumb;
            }, token);

            // With no thumbnail, or after cancellation, the item keeps the large icon set during
            // loading.
            if (thumbnail == null)
            {
                return;
            }
            if (token.IsCancellationRequested)
            {
                return;
            }
            // The assignment runs after the await, on the UI thread that called RefreshView.
            item.Thumbnail = thumbnail;
        }

        /// <summary>
        /// Applies _sortDescriptionList to a plain list by reflection. With the default order this
        /// is OrderBy(Type) and then ThenBy(Name), each value read through PropertyInfo.GetValue.
        /// </summary>
        private System.Collections.Generic.List<FileItem> SortItems(System.Collections.Generic.List<FileItem> fileItems)
        {
            if (_sortDescriptionList.Count <= 0)
            {
                return fileItems;
            }
            var properties = _sortDescriptionList.Select(
                sortDescription => typeof(FileItem).GetProperty(sortDescription.PropertyName)).ToList();

            IOrderedEnumerable<FileItem> orderedEnumerable;
            if (_sortDescriptionList[0].Direction == System.ComponentModel.ListSortDirection.Ascending)
            {
                orderedEnumerable = fileItems.OrderBy(x => properties[0].GetValue(x));
            }
            else
            {
                orderedEnumerable = fileItems.OrderByDescending(x => properties[0].GetValue(x));
            }

            foreach (var property in properties.Skip(1))
            {
                // The property's position in the list picks the matching direction from
                // _sortDescriptionList.
                int index = properties.IndexOf(property);
                if (_sortDescriptionList[index].Direction == System.ComponentModel.ListSortDirection.Ascending)
                {
                    orderedEnumerable = orderedEnumerable.ThenBy(x => property.GetValue(x));
                }
                else
                {
                    orderedEnumerable = orderedEnumerable.ThenByDescending(x => property.GetValue(x));
                }
            }
            return orderedEnumerable.ToList();
        }

        private void CheckCancel()
        {
            // Without a running load there is nothing to cancel, and the last source may already
            // be disposed.
            if (!_isUpdatingFiles)
            {
                return;
            }
            _lastTokenSource?.Cancel();
        }

        /// <summary>
        /// Brings the list in line with the disk without clearing it. Paths found on disk but
        /// missing from the list go through CreateFile, and listed paths missing on disk go through
        /// DeleteFile. Paths are compared by FullName, and any failure is ignored.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateCurrentFileItems()
        {
            var currentFileItems = FileItemCollection;
            if (CurrentDirectoryInfo == null)
            {
                return;
            }
            try
            {
                var info = new DirectoryInfo(CurrentDirectoryInfo.FullName);
                var fileItems = await System.Threading.Tasks.Task.Run(() => FolderUtil.GetDirectoryChildren(info, _loadFilterExtension));
                if (fileItems == null)
                {
                    return;
                }
                foreach (var item in fileItems)
                {
                    if (!currentFileItems.Any(t => t.FullName == item.FullName))
                    {
                        CreateFile(item.FullName);
                    }
                }

                // Removals are only posted to the dispatcher, so the collection does not change
                // while this loop walks it.
                foreach (var fileItem in currentFileItems)
                {
                    if (!fileItems.Any(t => t.FullName == fileItem.FullName))
                    {
                        DeleteFile(fileItem.FullName);
                    }
                }
            }
            catch
            {
            }
        }

        private void UpdateListenDirectoryChange()
        {
            // Events are turned off first, so a missing folder, a cloud path or a failing path
            // leaves no watcher on the previous folder.
            _directoryWatcher.EnableRaisingEvents = false;
            if (!CurrentDirectoryInfo.Exists)
            {
                return;
            }
            try
            {
                if (FolderUtil.IsCloudPath(CurrentDirectoryInfo.FullName))
                {
                    return;
                }
                _directoryWatcher.Path = CurrentDirectoryInfo.FullName;
                _directoryWatcher.EnableRaisingEvents = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Watcher events come on a pool thread, so a rename or delete searches the bound
        /// collection on the dispatcher.
        /// </summary>
        private void Watcher_Renamed(object sender, RenamedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => RenameFile(e.OldFullPath, e.FullPath, e.Name)), null);
        }

        /// <summary>
        /// The lookup runs on the watcher thread and the removal is posted to the dispatcher.
        /// </summary>
        private void Watcher_Deleted(object sender, FileSystemEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => DeleteFile(e.FullPath)), null);
        }

        private void Watcher_Created(object sender, FileSystemEventArgs e)
        {
            // CreateFile runs on the watcher thread: its disk checks happen there, and the item is
            // added through the dispatcher.
            CreateFile(e.FullPath);
        }

        /// <summary>
        /// Replaces the renamed item with a new item that keeps its icons and details, rather than
        /// changing it in place. The change is posted to the dispatcher.
        /// </summary>
        private void RenameFile(string oldFullName, string newFullName, string newName)
        {
            var files = FileItemCollection;
            if (files == null)
            {
                return;
            }

            foreach (var fileItem in files)
            {
                // Paths are compared exactly, including case, so a rename reported with another
                // casing finds no item.
                if (!object.Equals(fileItem.FullName, oldFullName))
                {
                    continue;
                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var newItem = new FileItem()
                        {
                            Name = new FileNameString(newName),
                            Path = newFullName,
                            FullName = newFullName,
                            Type = fileItem.Type,
                            DataTime = fileItem.DataTime,
                            Size = fileItem.Size,
                            SmallIcon = fileItem.SmallIcon,
                            Thumbnail = fileItem.Thumbnail
                        };
                        // A shortcut keeps its old Path, and its shown name loses the extension:
                        // "Photos.lnk" becomes "Photos". A name whose only dot is its first
                        // character, such as ".lnk", is kept whole because lastIndex must be above
                        // 0.
                        if (fileItem.Type == FileType.Shortcut)
                        {
                            newItem.Path = fileItem.Path;
                            int lastIndex = newName.LastIndexOf('.');
                            if (lastIndex > 0)
                            {
                                newItem.Name = new FileNameString(newName.Substring(0, lastIndex));
                            }
                        }
                        // The new item is added at the end of the collection; the view's sort
                        // descriptions decide where it is shown.
                        files.Remove(fileItem);
                        files.Add(newItem);
                    })
                    , null);
                // Only the first item with the old path is replaced.
                break;
            }
        }

        private void DeleteFile(string fullName)
        {
            var files = FileItemCollection;
            // Only the first item with this exact path is removed; a path that is not listed does
            // nothing.
            var deleteItem = files?.FirstOrDefault(fileItem => object.Equals(fileItem.FullName, fullName));
            if (deleteItem == null)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    files.Remove(deleteItem);
                })
                , null);
        }

        /// <summary>
        /// Adds one item for a path reported by the watcher or by UpdateCurrentFileItems. Hidden
        /// entries are skipped. A shortcut is added only when its target is an existing folder, and
        /// a file only when its extension passes _loadFilterExtension. The item itself is added on
        /// the dispatcher.
        /// </summary>
        public void CreateFile(string fullName, FileStatus fileStatus = FileStatus.Idle)
        {
            var files = FileItemCollection;
            if (files == null)
            {
                return;
            }

            var fileType = FolderUtil.GetFileType(fullName);
            if (fileType == FileType.Directory)
            {
                DirectoryInfo directory;
                try
                {
                    // If the DirectoryInfo constructor throws on the path, or the hidden check
                    // fails, the entry is skipped.
                    directory = new DirectoryInfo(fullName);
                    if (FolderUtil.IsFileHidden(directory))
                    {
                        return;
                    }
                }
                catch
                {
                    return;
                }
                CreateFolderItem(fileStatus, directory, files);
            }
            else
            {
                var info = new FileInfo(fullName);
                if (FolderUtil.IsFileHidden(info))
                {
                    return;
                }
                if (fileType == FileType.Shortcut)
                {
                    CreateShortcutItem(fullName, info, files);
                }
                else if (fileType == FileType.File)
                {
                    // The extension is lowered and compared ignoring case, so "IMG.JPG" matches a
                    // ".jpg" entry; a null list accepts every file.
                    if (_loadFilterExtension == null || _loadFilterExtension.Any(extension => extension.Equals(info.Extension.ToLowerInvariant(), StringComparison.CurrentCultureIgnoreCase)))
                    {
                        CreateFileItem(fileStatus, info, files);
                    }
                }
            }
        }

        private void CreateFolderItem(FileStatus fileStatus, DirectoryInfo directory,
            System.Collections.ObjectModel.ObservableCollection<FileItem> files)
        {
            // Existence is checked now and again when the posted action runs, because the folder
            // can vanish in between.
            if (!directory.Exists)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!directory.Exists)
                    {
                        return;
                    }
                    var newItem = FolderUtil.CreateDirectoryItem(directory);
                    newItem.FileStatus = fileStatus;
                    SetItemIcon(newItem);
                    files.Add(newItem);
                    UpdatThumbnail(directory.FullName, newItem);
                })
                , null);
        }

        private void CreateShortcutItem(string fullName, FileInfo file,
            System.Collections.ObjectModel.ObservableCollection<FileItem> files)
        {
            if (!File.Exists(fullName))
            {
                return;
            }

            // Shortcuts whose target is empty or is not an existing folder are not listed. The
            // FileStatus argument is not applied to shortcut items.
            var newPath = FolderUtil.ParseShortcut(fullName);
            if (string.IsNullOrEmpty(newPath) || !(Directory.Exists(newPath)))
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!File.Exists(fullName))
                    {
                        return;
                    }
                    var newItem = FolderUtil.CreateShortcutItem(file, newPath);
                    SetItemIcon(newItem);
                    files.Add(newItem);
                    UpdatThumbnail(fullName, newItem);
                })
                , null);
        }

        private void CreateFileItem(FileStatus fileStatus, FileInfo file, System.Collections.ObjectModel.ObservableCollection<FileItem> files)
        {
            // Checked before posting and again inside the action, as for folders.
            if (!File.Exists(file.FullName))
            {
                return;
            }

            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!file.Exists)
                    {
                        return;
                    }
                    var newItem = FolderUtil.CreateFileItem(file);
                    newItem.FileStatus = fileStatus;
                    SetItemIcon(newItem);
                    files.Add(newItem);
                    UpdatThumbnail(file.FullName, newItem);
                })
                , null);
        }

        private static void SetItemIcon(FileItem newItem)
        {
            // Icons are read from Path; UpdatThumbnail may later replace Thumbnail with a real
            // thumbnail.
            newItem.SmallIcon = ThumbnailIconUtil.GetSmallIcon(newItem.Path);
            newItem.Thumbnail = ThumbnailIconUtil.GetLargeIcon(newItem.Path);
        }

        private void UpdatThumbnail(string fullName, FileItem newItem)
        {
            // Posted at Background priority, so it runs after the item has been added and after
            // pending input. The entry is checked again, since it may have been deleted by then.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                if (!File.Exists(fullName) && !Directory.Exists(fullName))
                {
                    return;
                }
                var thumbnail = ThumbnailIconUtil.GetThumbnail(fullName);
                if (thumbnail != null)
                {
                    newItem.Thumbnail = thumbnail;
                }
            }));
        }

        private static void OnCurretnViewStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilesView control = (FilesView)d;
            control.RefreshViewState();
            // Saved offsets belong to the old layout, and a new layout may bring a new scroll
            // viewer, so both are dropped or found again.
            control.ClearOffsetRecord();
            control.UpdateScrollViewer();
        }

        private void RefreshViewState()
        {
        }

        private static void OnFileTypeFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (FilesView)d;
            control._fileterExtension = GetFilterExtension((string)e.NewValue);
            // The filter string goes into the shared group description, which affects every
            // FilesView instance.
            FileGroupDescription.CurrentFileTypeFilter = (string)e.NewValue;
            // Refresh runs FilterPredicate again over the loaded items. Before the first load
            // ItemsSource is null, GetDefaultView returns null, and nothing happens.
            System.Windows.Data.CollectionViewSource.GetDefaultView(control.FilesListView.ItemsSource)?.Refresh();
        }

        private bool FilterPredicate(object obj)
        {
            // "*.*" shows everything; folders and shortcuts always pass any other filter.
            if (FileTypeFilter.Equals(DefaultFilter))
            {
                return true;
            }

            var fileItem = (FileItem)obj;

            if (fileItem.Type == FileType.Directory || fileItem.Type == FileType.Shortcut)
            {
                return true;
            }

            // The extension is lowered to match the parsed list: with the filter "*.jpg; *.PNG"
            // the list is [".jpg", ".png"], and "a.Png" gives ".png", which passes.
            string type = Path.GetExtension(fileItem.Path)?.ToLower();
            return _fileterExtension.Any(extension => extension.Equals(type));
        }

        private static System.Collections.Generic.IEnumerable<string> GetFilterExtension(string filter)
        {
            // "*.jpg;*.png;" loses its trailing ";", splits into "*.jpg" and "*.png", and becomes
            // [".jpg", ".png"]; the default "*.*" becomes [".*"].
            return filter.TrimEnd(';').Split(';').Select(s => s.Trim().TrimStart('*').ToLowerInvariant()).ToArray();
        }

        private void DisplayListView_OnHeaderClick(object sender, System.Windows.RoutedEventArgs e)
        {
            var clickHeader = e.OriginalSource as System.Windows.Controls.GridViewColumnHeader;
            if (clickHeader == null)
            {
                return;
            }

            // A first click on a header sorts descending; each further click on the same header
            // flips the direction.
            System.ComponentModel.ListSortDirection direction = System.ComponentModel.ListSortDirection.Descending;
            if (object.Equals(clickHeader, _lastHeader))
            {
                direction = (_lastDescription == System.ComponentModel.ListSortDirection.Descending)
                    ? System.ComponentModel.ListSortDirection.Ascending
                    : System.ComponentModel.ListSortDirection.Descending;
            }

            SetHearderTemplate(clickHeader, direction);
            SetSortOrder(clickHeader, direction);
        }

        private void SetSortOrder(System.Windows.Controls.GridViewColumnHeader clickHeader,
            System.ComponentModel.ListSortDirection direction)
        {
            if (clickHeader.Column?.Header == null)
            {
                return;
            }
            var sortPropertyName = GetSortPropertyName(clickHeader);

            var viewCollection = System.Windows.Data.CollectionViewSource.GetDefaultView(this.FilesListView.ItemsSource);
            if (viewCollection == null)
            {
                return;
            }
            // The view's descriptions are replaced with Type and then the clicked column, in the
            // same direction. _sortDescriptionList is left unchanged, so it still decides
            // insertion order on the next reload.
            viewCollection.SortDescriptions.Clear();
            //排序的不只这一种，根据文件属性排序
            viewCollection.SortDescriptions.Add(new System.ComponentModel.SortDescription("Type", direction));
            viewCollection.SortDescriptions.Add(new System.ComponentModel.SortDescription(sortPropertyName, direction));

            viewCollection.Refresh();
            _lastHeader = clickHeader;
            _lastDescription = direction;
        }

        private static string GetSortPropertyName(System.Windows.Controls.GridViewColumnHeader clickHeader)
        {
            // The column is matched by its localised header text; any header other than size or
            // date sorts by Name.
            string columnTitle = clickHeader.Column.Header as string;
            string sortPropertyName;
            if (columnTitle == Lang.Get("Lang.EasiExplorer.Size"))
            {
                sortPropertyName = nameof(FileItem.Size);
            }
            else if (columnTitle == Lang.Get("Lang.EasiExplorer.DateTime"))
            {
                sortPropertyName = nameof(FileItem.DataTime);
            }
            else
            {
                sortPropertyName = nameof(FileItem.Name);
            }
            return sortPropertyName;
        }

        private void SetHearderTemplate(System.Windows.Controls.GridViewColumnHeader clickHeader, System.ComponentModel.ListSortDirection direction)
        {
            // The previous header goes back to the plain template first. When the same header is
            // clicked again, its template is then overwritten with the new arrow.
            ClearLastHeaderTemplate();
            switch (direction)
            {
                case System.ComponentModel.ListSortDirection.Ascending:
                    clickHeader.ContentTemplate = AscendHeaderDataTemplate;
                    break;
                case System.ComponentModel.ListSortDirection.Descending:
                    clickHeader.ContentTemplate = DescendHeaderDataTemplate;
                    break;
            }
        }

        private void ClearLastHeaderTemplate()
        {
            if (_lastHeader != null)
            {
                _lastHeader.ContentTemplate = NormalHeaderDataTemplate;
            }
        }

        private System.Windows.DataTemplate AscendHeaderDataTemplate => GetHeaderTemplate("AscendSortHeaderTemplate");

        private System.Windows.DataTemplate DescendHeaderDataTemplate => GetHeaderTemplate("DescendSortHeaderTemplate");

        private System.Windows.DataTemplate NormalHeaderDataTemplate => GetHeaderTemplate("NormalSortHeaderTemplate");

        private System.Windows.DataTemplate GetHeaderTemplate(string resName)
        {
            if (string.IsNullOrEmpty(resName))
            {
                return null;
            }
            // Only this control's own Resources are searched, not inherited ones; a missing key
            // gives null.
            if (!this.Resources.Contains(resName))
            {
                return null;
            }
            return this.Resources[resName] as System.Windows.DataTemplate;
        }

        private void FilesListViewSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selected items of types other than ExplorerSelectType are left out. For example,
            // with File selected, a chosen folder adds nothing.
            FileNames = FilesListView.SelectedItems.OfType<FileItem>()
                .Where(d => d.Type == ExplorerSelectType)
                .Select(d => d.Path).ToArray();
            // The event is raised on every selection change, with an empty array when nothing
            // matches.
            if (FileNames.Length >= 0)
            {
                OnSelectedFilesChanged(FileNames);
            }
        }

        public event EventHandler<SelectedFilesChangedEventArgs> SelectedFilesChanged;

        protected virtual void OnSelectedFilesChanged(string[] fileNames)
        {
            SelectedFilesChanged?.Invoke(this, new SelectedFilesChangedEventArgs(fileNames));
        }

        public event EventHandler<ClickedEventArgs> DoubleClicked;

        protected virtual void OnDoubleClicked(string fileName, FileType fileType)
        {
            DoubleClicked?.Invoke(this, new ClickedEventArgs(fileName, fileType));
        }

        public event EventHandler<ClickedEventArgs> SingleClicked;

        protected virtual void OnSingleClicked(string fileName, FileType fileType)
        {
            SingleClicked?.Invoke(this, new ClickedEventArgs(fileName, fileType));
        }

        private void UpdateOffset()
        {
            if (CurrentDirectoryInfo == null)
            {
                return;
            }
            // A folder with no saved offset starts at the top. Nothing happens until the scroll
            // viewer has been found.
            _scrollViewer?.ScrollToVerticalOffset(_dictionaryOffset.ContainsKey(CurrentDirectoryInfo.FullName)
                ? _dictionaryOffset[CurrentDirectoryInfo.FullName]
                : 0);
        }

        private void RecordOffset(string path)
        {
            DirectoryInfo directory;
            try
            {
                directory = new DirectoryInfo(path);
            }
            catch
            {
                return;
            }

            // If the given path is a root, the desktop or the documents folder, all saved offsets
            // are cleared instead of one being stored.
            if (DirectoryIndexerUtil.IsRootDirectory(directory)
                || DirectoryIndexerUtil.IsDesktop(directory)
                || DirectoryIndexerUtil.IsDocument(directory))
            {
                ClearOffsetRecord();
                return;
            }

            // The offset is stored under the folder currently shown, not under the path passed in.
            _dictionaryOffset[CurrentDirectoryInfo.FullName] = _scrollViewer.VerticalOffset;
        }

        private void ClearOffsetRecord()
        {
            _dictionaryOffset.Clear();
        }

        private void UpdateScrollViewer()
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Returns null if the list's template has not been applied yet; UpdateOffset then does
            // nothing.
            _scrollViewer = FilesListView.VisualDescendant<System.Windows.Controls.ScrollViewer>();
        }

        private void ViewItem_OnTouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // The position is taken relative to this control, so the two taps are compared in the
            // same coordinates.
            System.Windows.Point eventPoint = e.GetTouchPoint(this).Position;
            var vector = new System.Windows.Vector(eventPoint.X - _fistPoint.X, eventPoint.Y - _fistPoint.Y);

            // A second touch on the same item, within 12 units of the first and before the timer
            // clears it, counts as a double tap. For example, taps at (100, 100) and (105, 108)
            // are about 9.4 apart.
            if (vector.Length < 12 &&
                e.Source == _fistItem)
            {
                e.Handled = true;
                ResetDoubleTouchTimer();
                DoDoubleClick(sender);
                return;
            }

            // Any other touch becomes the new first touch and restarts the 500 ms window.
            _fistPoint = eventPoint;
            _fistItem = e.Source;
            _doubleTouchTimer.Start();
        }

        private void RenameTextBox_OnIsVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only acts when the rename box becomes visible.
            if (!((bool)e.NewValue))
            {
                return;
            }

            if (sender is System.Windows.Controls.TextBox textBox)
            {
                // 回车时会聚焦，避免处于聚焦中按回车会响应2次
                FilesListView.KeyDown -= FilesListView_KeyDown;
                // 防止重复订阅
                textBox.LostFocus -= RenameTextBox_LostFocus;
                textBox.LostFocus += RenameTextBox_LostFocus;

                // Focus and select-all are deferred through DispatcherTask.Start instead of being
                // done inline.
                DispatcherTask.Start(150.0, () =>
                {
                    textBox.Focus();
                    textBox.SelectAll();
                });
            }
        }

        private void RenameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox textBox)
            {
                // The list's KeyDown handler is removed, then added back, so that exactly one copy
                // is attached however often the box loses focus.
                FilesListView.KeyDown -= FilesListView_KeyDown;
                FilesListView.KeyDown += FilesListView_KeyDown;
                var fileItem = textBox.DataContext as FileItem;
                if (fileItem == null)
                {
                    return;
                }
                // The item leaves rename mode even when the typed name is rejected.
                fileItem.FileStatus = FileStatus.Idle;
                //文件名不能包含特殊字符
                const string excludePattern = @"[\\/\:\*\?\""\<\>\|]+";
                // 文件名为空即没有修改文件名直接失去焦点时 直接返回
                if (string.IsNullOrWhiteSpace(textBox.Text) || Regex.IsMatch(textBox.Text, excludePattern))
                {
                    return;
                }
                // The new path is built inside the folder being shown and compared ignoring case,
                // so a change of case alone counts as no change.
                var directory = Path.Combine(CurrentDirectoryInfo.FullName, textBox.Text);
                if (directory.Equals(fileItem.FullName, StringComparison.OrdinalIgnoreCase))
                {
                    // 文件名没有修改时 直接返回
                    return;
                }
                // A shortcut is edited without ".lnk"; typing its current name unchanged matches
                // when ".lnk" is added back.
                if (fileItem.FullName.EndsWith(".lnk") && fileItem.FullName.Equals(directory + ".lnk", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                // A shortcut's name is shown and typed without ".lnk", so the renamed file keeps it.
                if (fileItem.FullName.EndsWith(".lnk"))
                {
                    directory += ".lnk";
                }
                try
                {
                    // Errors from the move are swallowed. The list itself is updated only through
                    // the watcher's Renamed event and RenameFile.
                    Directory.Move(fileItem.FullName, directory);
                }
                catch
                {
                }
            }
        }

        private void FilesListView_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Selection is cleared only for a click that lands on the ScrollViewer itself, as
            // opposed to an item, and only while ListBoxSelector is not enabled on the list.
            if (!(e.OriginalSource is System.Windows.Controls.ScrollViewer) || ListBoxSelector.GetEnabled(FilesListView))
            {
                return;
            }
            this.FilesListView.SelectedIndex = -1;
        }
    }
}
