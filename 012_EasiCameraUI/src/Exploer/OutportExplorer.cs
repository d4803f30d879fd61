/*
 * A WPF export dialog that copies the pictures selected in EC.ImageApi.ImagesViewModel into the
 * folder open in the embedded EasiExplorer. The export command builds a map from image index to a
 * new numbered file name, then copies the files on a background task. For a slide holding ink, it
 * also renders that slide to a second file. Two flags link the export to the main window's Closing
 * handler, so closing the app during an export either stops the copy or waits for it to finish.
 * The command's CanExecute handlers, folder creation and usage reporting all read the explorer's
 * current directory and its ListView.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Sytazo.EasiUI.Controls;
using Sytazo.EasiUI.Controls.Explorer;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Paint;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Notifications;
using Sytazo.Windows.Threading;
using EasiCamera.Util;
using MessageBox = System.Windows.MessageBox;

namespace EasiCamera.UI.Exploer
{
    public partial class OutportExplorer
    {
        /// <summary>
        /// False while an export is running. Set true on Loaded and again when an export ends, and
        /// MainWindow_Closing cancels a close only while it is false.
        /// </summary>
        private bool _finishExport;
        /// <summary>
        /// Set when the user chooses to close after saving. The export continuation then closes the
        /// main window once the copy has ended.
        /// </summary>
        private bool _closedAfterFinishExport;
        public string[] FileNames => EasiExplorer.FileNames;
        /// <summary>
        /// The filter type last applied by SetEasiExplorerFilter, so that a repeated call with the
        /// same type does nothing.
        /// </summary>
        private string _localFilter;

        #region 自定义的命令

        //撷取图片到指定路径
        public static readonly ICommand OutportImages = new RoutedCommand();

        #endregion

        #region 属性设置

        // 设置是否为多选模式
        public bool IsMultiSelectMode
        {
            get { return EasiExplorer.IsMultiSelectMode; }
            set { EasiExplorer.IsMultiSelectMode = value; }
        }

        #endregion

        #region 初始化
        /// <summary>
        /// Initializes a new instance of the <see cref="OutportExplorer"/> class.
        /// </summary>
        public OutportExplorer()
        {
            // In design mode the method stops here, so no explorer roots or application events are
            // touched.
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // EasiExplorer 初始化
            var systemRoot = InitSystemRoot();
            // Registers the desktop-only root list under this explorer instance before the
            // explorer is configured.
            RootDirectoryUtil.RootSystemItems.Add(EasiExplorer, systemRoot);
            EasiExplorerInitialize();
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;

            Loaded += OutportExplorer_Loaded;
            // Subscribes to the main window's Closing so that a running export can intercept
            // application shutdown.
            Application.Current.MainWindow.Closing += MainWindow_Closing;
        }

        private void OutportExplorer_Loaded(object sender, RoutedEventArgs e)
        {
            // Closing the main window is allowed from here until an export starts.
            _finishExport = true;
            // Hands the explorer the callback that mirrors drive additions and removals into its
            // folder list.
            EasiExplorer.UseDriveChanged = UseDriveChanged;
            // WaitForSave 显示等待
            WaitForSave.Text = Lang.Get("Lang.EasiExplorer.WaitForSaveImage", EC.ImageApi.ImagesViewModel.Images.Count(x => x.IsSelected));
        }

        /// <summary>
        /// 黑板应用类型变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            // Losing the app type hides the dialog (every app type of this version saves
            // pictures). No save running at that moment is stopped.
            if (IsVisible && EC.AppConfig.CurrentAppType == null)
            {
                Hide();
            }
        }

        /// <summary>
        /// 保存文稿，应用关闭拦截
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // The close is cancelled first and decided only after the user answers, because the
            // handler awaits the dialog.
            if (_finishExport == false)
            {
                e.Cancel = true;
                var messageDialog = EC.Notification.ShowAsync(new MessageDialog(new Sytazo.EasiUI.Controls.IconNotificationContent(
                        string.Empty,
                        Lang.Get("Lang.EasiExplorer.CloseNotice1") ?? "",
                        Lang.Get("Lang.EasiExplorer.CloseNotice2") ?? "",
                        string.Empty,
                        binding: null),
                        Lang.Get("Lang.NotiCaption") ?? "")
                {
                    // Positive closes at once; Negative is the default and waits for the export.
                    Commands = new IMessageCommand[]
                    {
                        new MessageCommand(MessageResult.Positive)
                        {
                            IsDefault = false,
                            Label = Lang.Get("Lang.EasiExplorer.CloseNow") ?? ""
                        },
                        new MessageCommand(MessageResult.Negative)
                        {
                            IsDefault = true,
                            Label = Lang.Get("Lang.EasiExplorer.CloseAfterSaved") ?? ""
                        }
                    },
                    OwnerWindow = Application.Current.MainWindow
                });

                var messageCommand = await messageDialog;
                if (messageCommand.Result == MessageResult.Negative)
                {
                    // Only records the choice. The export task's continuation performs the close.
                    _closedAfterFinishExport = true;
                }
                else if (messageCommand.Result == MessageResult.Positive)
                {
                    // Setting the flag first lets the Close call below pass back through this
                    // handler without being cancelled again.
                    _finishExport = true;
                    Application.Current.Dispatcher.Invoke(() => { Application.Current.MainWindow.Close(); });
                }
            }
        }

        protected virtual void OnFilesInserted(string[] fileNames)
        {
            // The copies run on a thread-pool task that is not awaited, so this method returns
            // before any file has been copied.
            Task.Run(() =>
            {
                fileNames.ForEach(x => EC.ImageApi.CopyImage(x));
            });
        }

        private void EasiExplorerInitialize()
        {
            IsMultiSelectMode = false;
            // The ListView is looked up after a 300 ms delay through DispatcherTask and set to
            // single selection with ListBoxSelector turned off. If no ListView is found, nothing
            // changes.
            DispatcherTask.Start(300, () =>
            {
                var listBox = this.FindVisualDescendant<ListView>();
                if (listBox != null)
                {
                    listBox.SelectionMode = SelectionMode.Single;
                    ListBoxSelector.SetEnabled(listBox, false);
                }
            });
            // Directories are the selectable item type. The listing shows png, jpeg and jpg files,
            // while the load filter is the media filter.
            EasiExplorer.ExplorerSelectType = FileType.Directory;
            SetEasiExplorerFilter("Image");
            EasiExplorer.LoadFileTypeFilter = FileFilterExtension.MediaFilter;
            Console.WriteLine(Microsoft.WindowsAPICodePack.Controls.PaneVisibilityState.DoNotCare);
        }

        /// <summary>
        /// Applies a drive collection change to FolderItems: removed drives are removed first, then
        /// added drives are appended. Each item is cast to DriveItem.
        /// </summary>
        private void UseDriveChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {

            if (args.OldItems != null)
            {
                foreach (var item in args.OldItems)
                {
                    EasiExplorer.FolderItems.Remove((DriveItem)item);
                }
            }

            if (args.NewItems != null)
            {
                foreach (var item in args.NewItems)
                {
                    EasiExplorer.FolderItems.Add((DriveItem)item);
                }
            }

        }

        #endregion

        #region 完成自定义命令的逻辑

        /// <summary>
        /// 完成自定义命令的逻辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OutputImages_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The button is disabled for the whole export and re-enabled in the finally block, or
            // at once if no name map could be built.
            InsertImageButton.IsEnabled = false;
            // Collects the list positions of the selected images. These positions are the keys
            // used for file names, the IsSaved flag and the slide lookup.
            var imageIndexs = EC.ImageApi.ImagesViewModel.Images.Where(x => x.IsSelected).Select(y => EC.ImageApi.ImagesViewModel.Images.IndexOf(y)).ToList();
            // 获取保存图片的路径的字典集合
            var saveImageDictionary = GetSaveImageDictionary(imageIndexs);
            // Null means the target folder could not be read and GetSaveImageDictionary has
            // already reported the error.
            if (saveImageDictionary == null)
            {
                InsertImageButton.IsEnabled = true;
                return;
            }
            // The folder path, its root and whether that root is a USB drive are read here on the
            // UI thread and captured for the background work.
            var currentDirectoryPath = EasiExplorer.CurrentDirectoryInfo.FullName;
            var currentCount = 0;
            var rootPath = EasiExplorer.CurrentDirectoryInfo.Root.Name;
            var removableDrive = EasiExplorer.UsbDriveItems.Any(x => x.Path == rootPath);
            // Task.Run unwraps the async lambda, so the ContinueWith below runs only after every
            // copy and the finally block have finished.
            await Task.Run(async () =>
            {
                try
                {
                    _finishExport = false;
                    foreach (var index in saveImageDictionary.Keys)
                    {
                        var model = EC.ImageApi.ImagesViewModel.Images[index];
                        var oldPath = model.OriginalImagePath;
                        // When the target is not on a USB drive, each image waits 50 ms before it
                        // is copied.
                        if (!removableDrive)
                        {
                            Thread.Sleep(50);
                        }
                        // The folder is checked again before each file. If it has vanished, for
                        // example because a drive was pulled, the loop stops and the
                        // DirectoryNotFound branch reports the error.
                        if (!Directory.Exists(currentDirectoryPath))
                        {
                            throw new DirectoryNotFoundException();
                        }
                        await FileHelper.CopyFileAsync(oldPath, saveImageDictionary[index]);
                        // Pictures whose source is VelsatecLink are only copied. For the others,
                        // the slide three positions after the image index is examined.
                        if (model.OriginalSource != ImageOriginalSource.VelsatecLink)
                        {
                            var slide = EC.BoardApi.Slides[index + 3];
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                // A slide holding any Ink element is rendered at 1920 by 1080 on
                                // the UI thread. The output file is named after the copied file
                                // with the localized ink tag inserted before the extension, so
                                // a.png becomes a plus the tag plus .png.
                                if (slide.Elements.Any(x => x is Ink))
                                {
                                    var newFileName = Path.GetFileNameWithoutExtension(saveImageDictionary[index]) +
                                                      Lang.Get("Lang.Export.InkTag") + Path.GetExtension(saveImageDictionary[index]);
                                    var filePath = Path.Combine(currentDirectoryPath, newFileName);
                                    slide.TakeSlideNew(filePath, new Size(1920, 1080));
                                }
                            });
                        }
                        // IsSaved is set only after the copy and the optional ink render for that
                        // image have completed.
                        EC.ImageApi.ImagesViewModel.Images[index].IsSaved = true;
                        currentCount++;
                    }
                    // An exception jumps straight to a catch block, so the success notice appears
                    // only when the loop has run to its end.
                    if (currentCount == saveImageDictionary.Count)
                    {
                        Application.Current.Dispatcher.BeginInvoke(() =>
                        {
                            EC.Notification.ShowInfoSmartly(Lang.Get("Lang.Info.OutportSuccess"));
                        });
                    }
                }
                catch (DirectoryNotFoundException ex)
                {
                    ProcessDirectoryNotFound(currentDirectoryPath, ex);
                }
                catch (UnauthorizedAccessException ex)
                {
                    EC.EventReporter.ReportEvent("ImageOutput_FailCount", "权限异常");
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        EC.Notification.ShowErrorSmartly(Lang.Get("Lang.Error.OutportNotEnoughAccessError"));
                    });
                    Log.Warn(ex);
                }
                catch (Exception ex)
                {
                    // An exception whose message is exactly this localized text is handled like a
                    // missing folder. Any other exception is reported as an unknown error.
                    var devicePath = "指定的网络资源或设备不再可用";
                    if (ex.Message.Equals(devicePath))
                    {
                        ProcessDirectoryNotFound(currentDirectoryPath, ex);
                    }
                    else
                    {
                        EC.EventReporter.ReportEvent("ImageOutput_FailCount", "其他异常");
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            EC.Notification.ShowErrorSmartly(Lang.Get("Lang.Error.OutportUnkonwError"));
                        });
                        Log.Warn(ex);
                    }
                }
                finally
                {
                    // Runs on success and on every handled error, so closing is allowed again and
                    // the button comes back.
                    _finishExport = true;
                    await Application.Current.Dispatcher.InvokeAsync(() => InsertImageButton.IsEnabled = true);
                }
            }).ContinueWith(exportTask =>
            {
                // The continuation runs off the UI thread, whatever the outcome. It hides the
                // dialog and the sidebar through the dispatcher, then reports the number of
                // still-selected images and the class of the target drive.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (IsVisible) Hide();
                    EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Hidden;
                });
                EC.EventReporter.ReportEvent("ImageOutput_Count", EC.ImageApi.ImagesViewModel.Images.Count(x => x.IsSelected).ToString());
                MyouPostDriverInfo("ImageOutput_TargetDriver", currentDirectoryPath);

                // Completes the close the user deferred in MainWindow_Closing. _finishExport is
                // already true, so the Closing handler lets it through.
                if (_closedAfterFinishExport)
                {
                    Application.Current.Dispatcher.Invoke(() => { Application.Current.MainWindow.Close(); });
                }
            });
        }
        #endregion

        #region 获取保存图片的地址以及导出图片重名处理
        /// <summary>
        /// 获取保存图片存储地址的字典
        /// </summary>
        /// <param name="selectedSlideIndexs"></param>
        private Dictionary<int, string> GetSaveImageDictionary(IEnumerable<int> selectedSlideIndexs)
        {
            // Maps each image index to a path in the current folder. Each name is the localized
            // file description followed by the largest number FileHelper finds for that
            // description, plus the image's running position, plus the source extension. If that
            // number is 5 and three images are selected, the names end in 6, 7 and 8.
            var saveImageDictionary = new Dictionary<int, string>();
            var fileDesciption = Lang.Get("Lang.EasiExplorer.FileDescription");
            var currentCount = 0;
            var currentDirectoryPath = EasiExplorer.CurrentDirectoryInfo.FullName;

            // 获取要导出的文件夹中最大的文件标识数        
            try
            {
                var maxDescription = FileHelper.FindMaxFileDescription(EasiExplorer.CurrentDirectoryInfo, fileDesciption);

                foreach (var index in selectedSlideIndexs)
                {
                    currentCount++;
                    var oldPath = EC.ImageApi.ImagesViewModel.Images[index].OriginalImagePath;
                    var newPath = Path.Combine(currentDirectoryPath,
                                               fileDesciption + (maxDescription + currentCount) + Path.GetExtension(oldPath));
                    // Add throws if an index repeats, because keys must be unique.
                    saveImageDictionary.Add(index, newPath);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                EC.EventReporter.ReportEvent("ImageOutput_FailCount", "权限异常");
                Application.Current.Dispatcher.Invoke(() =>
                {
                    EC.Notification.ShowErrorSmartly(Lang.Get("Lang.Error.OutportNotEnoughAccessError"));
                });
                Log.Warn(ex);
                // Returning null tells the caller to re-enable the button and skip the export.
                return null;
            }

            return saveImageDictionary;
        }

        /// <summary>
        /// 保存目录不存在处理
        /// </summary>
        /// <param name="currentDirectoryPath"></param>
        /// <param name="ex"></param>
        private void ProcessDirectoryNotFound(string currentDirectoryPath, Exception ex)
        {
            // Shared by the DirectoryNotFound branch and by the matching device message. It
            // reports the event, shows the missing path in an error notice and logs the exception.
            EC.EventReporter.ReportEvent("ImageOutput_FailCount", "保存目录不存在");
            Application.Current.Dispatcher.Invoke(() =>
            {
                EC.Notification.ShowErrorSmartly(Lang.Get("Lang.Error.OutportNotExistPathError", currentDirectoryPath));
            });
            Log.Warn(ex);
        }

        #endregion

        #region 绑定结果的相关设置
        /// <summary>
        /// 绑定结果是否可执行的判断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OutportImages_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // If no ListView exists yet, both export and folder navigation stay disabled.
            var listBox = this.FindVisualDescendant<ListView>();
            if (listBox == null)
            {
                e.CanExecute = false;
                return;
            }
            var selectedItem = listBox.SelectedItem as FileItem;
            // Export is possible when nothing is selected or the selection is not a directory. The
            // same result picks which of the two buttons is visible, so it and
            // OpenFolder_OnCanExecute swap the buttons in opposite ways.
            e.CanExecute = listBox.SelectedItem == null || selectedItem.Type != FileType.Directory;
            if (e.CanExecute)
            {
                InsertImageButton.Visibility = Visibility.Visible;
                if (OpenFolderButton != null)
                {
                    OpenFolderButton.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                InsertImageButton.Visibility = Visibility.Collapsed;
                if (OpenFolderButton != null)
                {
                    OpenFolderButton.Visibility = Visibility.Visible;
                }
            }
        }
        #endregion

        #region EasiExplorer左侧主目录设置
        /// <summary>
        /// 设置EasiExplorer左侧主目录设置
        /// </summary>
        private void SetEasiExplorerFilter(string type)
        {
            // The type string chooses both the hint resource keys and the filter. For "Image" the
            // keys are Lang.EasiExplorer.NoImage and Image.EasiExplorer.Image. A type outside the
            // three cases changes the hints but leaves the current filter as it is.
            if (_localFilter == type) return;
            _localFilter = type;
            EasiExplorer.HintText = Lang.Get("Lang.EasiExplorer.No" + type);
            EasiExplorer.HintImage = Application.Current.FindResource("Image.EasiExplorer." + type) as ImageSource;
            switch (type)
            {
                case "Media":
                    EasiExplorer.FileTypeFilter = FileFilterExtension.MediaFilter;
                    break;
                case "Image":
                    EasiExplorer.FileTypeFilter = "*.png;*.jpeg;*.jpg;";
                    break;
                case "Av":
                    EasiExplorer.FileTypeFilter = FileFilterExtension.AvFilter;
                    break;
            }
        }

        /// <summary>
        /// The explorer's system root holds a single entry: the user's desktop folder with its
        /// brush and icon geometry.
        /// </summary>
        private List<DriveItem> InitSystemRoot()
        {
            return new List<DriveItem>()
            {
                new DriveItem()
                {
                    Name = Lang.Get("Lang.EasiExplorer.Desktop"),
                    Path = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    Type = FileType.DeskTop,
                    SelecedBrush = RootDirectoryUtil.DesktopBrush,
                    Geometry = RootDirectoryUtil.GetItemGeometry("Geometry.EasiExplorer.Desktop")
                }
            };
        }
        #endregion

        #region 新建文件夹设置
        /// <summary>
        /// 新建文件夹设置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CreateNewFolder_OnClick(object sender, RoutedEventArgs e)
        {
            // Reads the ListView's items as an ObservableCollection of FileItem and returns when
            // there is none. Any exception from CreateNewFolder is logged here instead of being
            // raised.
            var listBox = this.FindVisualDescendant<ListView>();
            var fileItemCollection = (ObservableCollection<FileItem>)listBox.ItemsSource;
            if (fileItemCollection == null) return;
            try
            {
                CreateNewFolder(fileItemCollection, listBox);
            }
            catch (Exception ex)
            {
                Log.Warn(ex);
            }
        }

        public void CreateNewFolder(ObservableCollection<FileItem> fileItemCollection, ListView fileListView)
        {
            // The folder name is today's date in yyyy-MM-dd form followed by the localized folder
            // text.
            var newFolderName = Lang.Get("Lang.EasiCamera.FolderTips");
            var currentFolderName = DateTime.Now.ToString("yyyy-MM-dd");

            #region 完善新建文件夹创建
            try
            {
                // FileHelper is given the base name and a pattern that matches a parenthesized
                // number. When the returned value is 0 or more, that value plus one is appended in
                // parentheses, so a result of 2 gives "(3)". A negative result keeps the bare base
                // name.
                var maxIndex = FileHelper.FindMaxDirctoryDescription(EasiExplorer.CurrentDirectoryInfo, currentFolderName + newFolderName, @"\((\d*)\)");
                var newDirectoryName = System.IO.Path.Combine(EasiExplorer.CurrentDirectoryInfo.FullName, currentFolderName + newFolderName);
                if (maxIndex >= 0)
                {
                    newDirectoryName = newDirectoryName + "(" + (++maxIndex) + ")";
                }
                // If the chosen name already exists, nothing is created, reported or edited.
                if (!Directory.Exists(newDirectoryName))
                {
                    Directory.CreateDirectory(newDirectoryName);

                    //统计文件夹创建个数
                    MyouPostDriverInfo("ImageOutput_NewDirectoryDriver", newDirectoryName);

                    // After a 150 ms delay, the explorer starts inline renaming of the new folder.
                    DispatcherTask.Start(150, () =>
                    {
                        EasiExplorer.StartDirectoryNameEidt(newDirectoryName);
                    });
                }
            }
            catch (UnauthorizedAccessException)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    EC.Notification.ShowErrorSmartly(Lang.Get("Lang.Error.CreateNewDirectoryNotEnoughAccessError"));
                });
            }
            #endregion
        }

        /// <summary>
        /// 根据文件路径前缀统计创建文件夹的个数
        /// </summary>
        /// <param name="eventId">统计ID</param>
        /// <param name="folderName">文件夹的路径</param>
        private void MyouPostDriverInfo(string eventId, string folderName)
        {
            // Sorts a path into one of four report values. The exact desktop path, compared
            // ignoring case, gives "Desktop". A root matching a USB drive gives "RemovableDriver".
            // A root matching a system drive gives the root itself, such as D:\. Anything else
            // gives "UnknowDriver". A subfolder of the desktop is sorted by its root, not as
            // Desktop.
            if (folderName.Equals(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), StringComparison.InvariantCultureIgnoreCase))
            {
                EC.EventReporter.ReportEvent(eventId, "Desktop");
            }
            else if (EasiExplorer.UsbDriveItems.Any(f => f.Path.Equals(Path.GetPathRoot(folderName), StringComparison.InvariantCultureIgnoreCase)))
            {
                EC.EventReporter.ReportEvent(eventId, "RemovableDriver");
            }
            else if (EasiExplorer.SystemDriveItems.Any(d => d.Path.Equals(Path.GetPathRoot(folderName), StringComparison.InvariantCultureIgnoreCase)))
            {
                EC.EventReporter.ReportEvent(eventId, Path.GetPathRoot(folderName));
            }
            else
            {
                EC.EventReporter.ReportEvent(eventId, "UnknowDriver");
            }
        }
        #endregion

        #region 打开指定文件夹设置
        private void OpenFolder_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var listBox = this.FindVisualDescendant<ListView>();
            var selectedItem = listBox.SelectedItem as FileItem;
            if (selectedItem != null)
            {
                // Navigates the explorer into the selected folder by replacing its current
                // directory.
                EasiExplorer.CurrentDirectoryInfo = new DirectoryInfo(selectedItem.Path);
            }
        }

        private void OpenFolder_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var listBox = this.FindVisualDescendant<ListView>();
            if (listBox == null)
            {
                e.CanExecute = false;
                return;
            }
            var selectedItem = listBox.SelectedItem as FileItem;
            // With no FileItem selected, CanExecute keeps its default of false, so the export
            // button is shown.
            if (selectedItem != null)
            {
                e.CanExecute = listBox.SelectedItem != null && selectedItem.Type == FileType.Directory;
            }

            // Mirrors OutportImages_OnCanExecute: a selected directory shows the open-folder
            // button, and any other state shows the export button.
            if (e.CanExecute)
            {
                InsertImageButton.Visibility = Visibility.Collapsed;
                if (OpenFolderButton != null)
                {
                    OpenFolderButton.Visibility = Visibility.Visible;
                }
            }
            else
            {
                InsertImageButton.Visibility = Visibility.Visible;
                if (OpenFolderButton != null)
                {
                    OpenFolderButton.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
    }
}
