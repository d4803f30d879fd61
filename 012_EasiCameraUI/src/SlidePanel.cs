/*
 * Hosts the sidebar's slide list and camera list and switches how the slide list behaves according
 * to the board's sidebar status. The constructor builds four slide modes once over the same slide
 * list box, and BoardApi_SidebarStatusChanged hands one of them to SlideModeManager while showing
 * the matching action panel. Showing and hiding run a margin and opacity storyboard built from
 * resources on first use, and its Completed handler collapses the panel only when the status is
 * Hidden. Hiding also reports and resets the image-click counter that the slide modes raise. The
 * ISideBarManageService members forward to the same show and hide paths.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Sytazo.Composition;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Features.Elements;
using EasiCamera.Control.Elements_;
using EasiCamera.UI.Exploer;
using Sytazo.Windows;

namespace EasiCamera.UI
{
    /// <summary>
    /// SlidePanel.xaml 的交互逻辑
    /// </summary>
    public partial class SlidePanel : ISideBarManageService
    {
        /// <summary>
        /// The four mode objects are created once in the constructor and reused on every status
        /// change; SlideModeManager gets one at a time.
        /// </summary>
        private readonly NormalSlideMode _normalSlideMode;

        private readonly InsertToEnMultipleSlideMode _insertToEnMultipleSlideMode;

        private readonly SaveImageMultipleSlideMode _saveImageMulitpleMode;

        private readonly ContrastViewSlideMode _contrastViewSlideMode;

        /// <summary>
        /// Both explorer windows are created on first use, owned by the main window, and reused on
        /// later clicks.
        /// </summary>
        private OutportExplorer _outportExplorer;

        private ImportExplorer _importExplorer;

        /// <summary>
        /// These animation fields are filled by InitSlidePanelAnimation on the first play, and the
        /// storyboard holds both animations.
        /// </summary>
        private ThicknessAnimation _appearThicknessAnimation;

        private DoubleAnimation _doubleAnimation;

        private Storyboard _storyboard;

        private readonly ImageDiscernViewModel _imageEnhanceViewModel;

        /// <summary>
        /// Raised on each show and reset on hide; a non-zero value at hide time means the panel was
        /// shown since the last report.
        /// </summary>
        private int _sessionId;

        /// <summary>
        /// Guards ShowSlidePanel and HiddenSlidePanel so that a repeated call in the same state
        /// does nothing.
        /// </summary>
        private bool _isSlidePanelVisibility;

        public SlidePanel()
        {
            InitializeComponent();

            EC.BoardApi.SidebarStatusChanged += BoardApi_SidebarStatusChanged;

            ListBox slideListBox = SlideManagerView.SlideListBox;
            ListBox cameraListBox = CameraManagerView.CameraListBox;

            _normalSlideMode = new NormalSlideMode(slideListBox);
            _insertToEnMultipleSlideMode = new InsertToEnMultipleSlideMode(slideListBox);
            _saveImageMulitpleMode = new SaveImageMultipleSlideMode(slideListBox);
            // The contrast-view mode is the only one that also receives the camera list box.
            _contrastViewSlideMode = new ContrastViewSlideMode(slideListBox, cameraListBox);
            SaveImagePanel.ActionButton.Click += ActionButton_Click1;
            SaveImagePanel.ActionButtonLang = "Lang.Sidebar.ImageSave";
            InsertToEnPanel.ActionButton.Click += ActionButton_Click;
            InsertToEnPanel.ActionButtonLang = "Lang.Sidebar.InsertToEn";
            // Starts in normal mode before any status change arrives.
            SlideModeManager.SwitchMonitor(_normalSlideMode);
            EC.BoardApi.SelectedSlideCountChanged += BoardApi_SelectedSlideCountChanged;

            // While image enhancement is active the whole panel is disabled, and it is enabled
            // again when enhancement exits.
            _imageEnhanceViewModel = Container.Current.Get<ImageDiscernViewModel>();
            _imageEnhanceViewModel.EnteredImageEnhance += (sender, args) =>
            {
                IsEnabled = false;
            };

            _imageEnhanceViewModel.ExitedImageEnhance += (sender, args) =>
            {
                IsEnabled = true;
            };
        }

        private void BoardApi_SelectedSlideCountChanged(object sender, EventArgs e)
        {
            // The QR save button is enabled when at least one image in the image view model is
            // selected; entering Export first forces it off.
            ButtonSaveByQrCode.IsEnabled = EC.ImageApi.ImagesViewModel.Images.Any(x => x.IsSelected);
        }

        private async void ActionButton_Click1(object sender, RoutedEventArgs e)
        {
            if (_outportExplorer == null)
            {
                _outportExplorer = new OutportExplorer { Owner = Application.Current.MainWindow };
            }
            EC.EventReporter.ReportEvent("Slidebar_ConfirmSave");
            await _outportExplorer.ShowAsync();
        }

        private void ActionButton_Click(object sender, RoutedEventArgs e)
        {
            ECCommands.ExecuteCommand(ECCommands.InsertIntoEasiNote);
            // If this assignment raises SidebarStatusChanged, the default branch below collapses
            // the action panels and restores normal mode.
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Normal;
        }

        private void BoardApi_SidebarStatusChanged(object sender, ValueChangeEventArgs<SidebarStatus> e)
        {
            // Import and QR save visibility are reset on every status change, so only Export
            // differs from the default.
            GridImport.Visibility = Visibility.Visible;
            ButtonSaveByQrCode.Visibility = Visibility.Collapsed;
            // InsertToEn and Export also show the panel. ContrastView only switches mode and shows
            // its own panel, without running ShowSlidePanel.
            switch (e.NewValue)
            {
                case SidebarStatus.InsertToEn:
                    SlideModeManager.SwitchMonitor(_insertToEnMultipleSlideMode);
                    InsertToEnPanel.Visibility = Visibility.Visible;
                    EC.EventReporter.ReportEvent("Slidebar_InsertToEn");
                    ShowSlidePanel();
                    break;
                case SidebarStatus.Export:
                    GridImport.Visibility = Visibility.Hidden;
                    ButtonSaveByQrCode.Visibility = Visibility.Visible;
                    // Stays disabled until BoardApi_SelectedSlideCountChanged finds a selected
                    // image.
                    ButtonSaveByQrCode.IsEnabled = false;
                    SlideModeManager.SwitchMonitor(_saveImageMulitpleMode);
                    SaveImagePanel.Visibility = Visibility.Visible;
                    EC.EventReporter.ReportEvent("Slidebar_Save");
                    ShowSlidePanel();
                    break;
                case SidebarStatus.ContrastView:
                    ContrastViewPanel.Visibility = Visibility.Visible;
                    SlideModeManager.SwitchMonitor(_contrastViewSlideMode);
                    break;
                // The Hidden status also falls through here, restoring normal mode before the panel
                // is hidden below.
                default:
                    InsertToEnPanel.Visibility = Visibility.Collapsed;
                    SaveImagePanel.Visibility = Visibility.Collapsed;
                    ContrastViewPanel.Visibility = Visibility.Collapsed;
                    SlideModeManager.SwitchMonitor(_normalSlideMode);
                    break;
            }
            // Hiding runs after the default branch has switched modes, so normal mode is already
            // active while the panel animates away.
            if (e.NewValue == SidebarStatus.Hidden)
                HiddenSlidePanel();
        }

        private async void ButtonImportPicture_Click(object sender, RoutedEventArgs e)
        {
            if (_importExplorer == null)
            {
                _importExplorer = new ImportExplorer { Owner = Application.Current.MainWindow };
            }
            EC.EventReporter.ReportEvent("Slidebar_Import");
            await _importExplorer.ShowAsync();
        }

        private void ShowSlidePanel()
        {
            if (_isSlidePanelVisibility)
            {
                return;
            }
            // The counter goes up before the panel becomes visible, and HiddenSlidePanel uses it
            // to decide whether to report the image count.
            _sessionId++;
            _isSlidePanelVisibility = true;

            Visibility = Visibility.Visible;
            var fromThickness = new Thickness(0, 0, 0, 0);
            var toThickness = new Thickness(0, Application.Current.MainWindow.ActualHeight * 0.15, 0, 0);
            // The arguments land in parameters named the other way round. The panel's top margin
            // therefore animates from 15% of the main window height down to 0 while opacity goes
            // from 0.15 to 1; e.g. an 800 px high window starts the panel 120 px down.
            PlaySlidePanelAnimation(fromThickness, toThickness, 1, 0.15);
            EC.EventReporter.ReportEvent("Slidebar_Show");
        }

        private void HiddenSlidePanel()
        {
            if (!_isSlidePanelVisibility)
            {
                return;
            }
            _isSlidePanelVisibility = false;
            if (_sessionId != 0)
            {
                // DiagnosticsLog converts the count before it is reported, and the count is then
                // zeroed so the next show session starts from 0.
                EC.EventReporter.ReportEvent("Slidebar_ShowPicture", DiagnosticsLog.ConvertImageOperatedCount(DataStatisticsCenter.CountOfImageOperated));
                DataStatisticsCenter.CountOfImageOperated = 0;
            }
            _sessionId = 0;
            var fromThickness = new Thickness(0, Application.Current.MainWindow.ActualHeight * 0.15, 0, 0);
            var toThickness = new Thickness(0, 0, 0, 0);
            // The reverse motion: the margin goes from 0 to 15% of the window height and opacity
            // from 0.85 to 0.
            PlaySlidePanelAnimation(fromThickness, toThickness, 0, 0.85);
            EC.EventReporter.ReportEvent("Slidebar_Hide");
            // Set after the storyboard starts, so Storyboard_Completed sees Hidden and collapses
            // the panel once the animation ends. If this raises SidebarStatusChanged, the flag
            // cleared above makes the nested HiddenSlidePanel return at once.
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Hidden;
        }

        private void PlaySlidePanelAnimation(Thickness toThickness, Thickness fromThickness, double to, double from)
        {
            // Initialisation is tried again on each call while either resource is missing. If they
            // stay missing, nothing animates and Visibility stays as the caller set it.
            if (_appearThicknessAnimation == null || _doubleAnimation == null)
            {
                InitSlidePanelAnimation();
            }
            if (_doubleAnimation != null && _appearThicknessAnimation != null)
            {
                _doubleAnimation.From = from;
                _doubleAnimation.To = to;
                // The opacity duration copies the margin animation's duration before that is set
                // to 0.25 s, so on the first play it takes the resource's own duration and
                // afterwards 0.25 s.
                _doubleAnimation.Duration = _appearThicknessAnimation.Duration;

                _appearThicknessAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.25));
                _appearThicknessAnimation.To = toThickness;
                _appearThicknessAnimation.From = fromThickness;
                _storyboard.Begin();
            }
        }

        private void InitSlidePanelAnimation()
        {
            _appearThicknessAnimation = FindResource("SlidePanelAppearAnimation") as ThicknessAnimation;
            _doubleAnimation = FindResource("SildePanelAppearDoubleAnimation") as DoubleAnimation;
            _storyboard = new Storyboard();
            // The storyboard is created even when a resource is missing, but it then gets no
            // children and no Completed handler.
            if (_appearThicknessAnimation == null || _doubleAnimation == null)
            {
                return;
            }
            _storyboard.Completed += Storyboard_Completed;
            Storyboard.SetTarget(_appearThicknessAnimation, this);
            // Both animations target this panel: the thickness animation its Margin, the double
            // animation its Opacity.
            Storyboard.SetTargetProperty(_appearThicknessAnimation, new PropertyPath(MarginProperty));
            _storyboard.Children.Add(_appearThicknessAnimation);
            Storyboard.SetTarget(_doubleAnimation, this);
            Storyboard.SetTargetProperty(_doubleAnimation, new PropertyPath(OpacityProperty));
            _storyboard.Children.Add(_doubleAnimation);
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // A show animation also completes here, but the panel stays visible because the status
            // is not Hidden.
            if (EC.BoardApi.CurrentSidebarStatus == SidebarStatus.Hidden)
            {
                Visibility = Visibility.Collapsed;
            }
        }

        public void ShowSideBar()
        {
            ShowSlidePanel();
        }

        public void HideSideBar()
        {
            HiddenSlidePanel();
        }

        /// <summary>
        /// Reports the rendered width, which is 0 before the first layout pass.
        /// </summary>
        public double SideBarWidth => ActualWidth;

        public void SelectPictureItems()
        {
            PicturesItem.IsSelected = true;
        }

        private void ButtonSaveByQrCode_Click(object sender, RoutedEventArgs e)
        {
            EC.EventReporter.ReportEvent("QrCodeShareButton_Click");
            var window = new QrCodeShareDialog(false)
            {
                Owner = Application.Current.MainWindow
            };
            window.ShowAsync();
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // In window-capture mode, tab changes leave both lists untouched.
            if (EC.BoardApi.CurrentFunctionModule == FunctionModule.WindowCapture)
            {
                return;
            }

            if (e.AddedItems.Contains(CamerasItem))
            {
                if (EC.BoardApi.CurrentSlideIndex == 0)
                {
                    // On board slide 0, the camera list selects the main preview camera by its
                    // position in AllCameras.
                    CameraManagerView.CameraListBox.SelectedIndex = EC.CameraApi.DeviceViewModel.AllCameras.IndexOf(EC.CameraApi.DeviceViewModel.MainPreViewElement.Camera);
                }
                else
                {
                    // On other slides, the wireless camera shown on the slide is matched by IP;
                    // when the slide has none, camera is null and the comparison is made against a
                    // null IP.
                    WirelessCameraElement camera = EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault()?.Camera;
                    CameraManagerView.CameraListBox.SelectedIndex = EC.CameraApi.DeviceViewModel.AllCameras
                        .FirstIndexOf(c =>
                        {
                            WirelessCameraInfo wirlessCamera = c as WirelessCameraInfo;
                            return wirlessCamera != null && wirlessCamera.Ip == camera?.Ip;
                        });
                }

                CameraManagerView.RefreshLastIndex();
            }
            else if (e.AddedItems.Contains(PicturesItem))
            {
                // In Export, the slide list's current multi-selection is left as it is.
                if (EC.BoardApi.CurrentSidebarStatus == SidebarStatus.Export)
                {
                    return;
                }
                var list = EC.BoardApi.CurrentSlide.Elements.OfType<MultimediaElement>().ToList();
                if (list.Any())
                {
                    // Selects the item whose media element equals the first multimedia element on
                    // the current slide; the loop does not stop at a match, so the last match
                    // wins.
                    foreach (object o in SlideManagerView.SlideListBox.Items)
                    {
                        SlideItem item = o as SlideItem;
                        if (item != null)
                        {
                            MultimediaElement multimediaElement = item.SearchMediaElement();
                            if (multimediaElement != null && multimediaElement.Equals(list.First()))
                            {
                                SlideManagerView.SlideListBox.SelectedIndex = SlideManagerView.SlideListBox.Items.IndexOf(o);
                            }
                        }
                    }
                }
                else
                {
                    // A slide with no multimedia element clears the slide selection.
                    SlideManagerView.SlideListBox.SelectedIndex = -1;
                }
            }
        }
    }
}
