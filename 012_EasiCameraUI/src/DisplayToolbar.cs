/*
 * Connects the display toolbar's buttons to board modes, popups, and the image-enhancement and
 * comparison workflows. The constructor subscribes to capture, app-type and function-module
 * events, and closes the current popup on any press in the main grid. Mode and toolbar buttons get
 * their click, stylus-up and hold handlers as they load; the _isLongPress and _isStylus flags pass
 * state between these handlers so one physical press acts only once. Clicking the enhance item
 * subscribes to the view model's events. Entering enhancement stashes the slide mode, each status
 * change rebuilds adorners and slide pictures, and exiting restores the mode and detaches the
 * handlers. Comparison status changes swap the sidebar items for the comparison bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.Linq;
using Sytazo.Paint;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Images;
using Sytazo.Paint.Inks;
using Sytazo.Windows.Localization;
using EasiCamera.Business;
using EasiCamera.Control;
using EasiCamera.Helpers;
using EasiCamera.Util;
using ImageHelper = EasiCamera.Helpers.ImageHelper;
using Path = System.Windows.Shapes.Path;

namespace EasiCamera.UI
{
    /// <summary>
    ///     Interaction logic for DisplayToolbar.xaml
    /// </summary>
    public partial class DisplayToolbar : IDisplayToolBar
    {
        /// <summary>
        /// Resolved once in the constructor. Its enhance events are attached only when the enhance
        /// item is clicked and are detached again in ViewModel_ExitedImageEnhance.
        /// </summary>
        private readonly ImageDiscernViewModel _viewModel;
        /// <summary>
        /// Counts consecutive undo clicks. On the third, SetUndoButtonClickCount shows the hold tip
        /// and resets the count to 0; a click on any other toolbar button also resets it to 0.
        /// </summary>
        private int _undoClickButtonCount;

        /// <summary>
        /// Stamped in ViewModel_EnteredImageEnhance so that the exit handler can report how many
        /// seconds the session lasted.
        /// </summary>
        private DateTime _enterTime;

        /// <summary>
        /// The enhance result view currently on the slide, or null; it is removed when the status
        /// leaves FinishEnhance or enhancement exits.
        /// </summary>
        private Sytazo.Paint.Framework.Element _element;

        /// <summary>
        /// Set by the hold handlers so that the stylus-up or click handler for the same press skips
        /// its short-press action. That handler then clears the flag.
        /// </summary>
        private bool _isLongPress;
        /// <summary>
        /// Set after a stylus-up handler has already run. The next annotate or eraser Click sees
        /// it, clears it and returns, so that a stylus tap is not acted on a second time as a
        /// click.
        /// </summary>
        private bool _isStylus;

        public DisplayToolbar()
        {
            InitializeComponent();
            Loaded += DisplayToolbar_Loaded;

            // The toolbar starts with the board in roam mode.
            Modes.SwitchMode(Modes.RoamMode);
            EC.ImageApi.ImageCaptured += ImageApi_ImageCaptured;
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;
            EC.BoardApi.FunctionModuleChanged += BoardApiOnFunctionModuleChanged;
            // Popup点击方法还是需要添加的，popup会截获点击消息事件，在消息到来时冒泡时，主窗体并捕获不到消息事件，无法关闭弹出窗体
            if (Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.MainGrid.MouseDown += (sender, e) =>
                {
                    PopupHelper.CloseCurrentPopup();
                };
                // The Preview handlers run while the event tunnels down, before child elements can
                // handle it, so touch and mouse presses still close the popup.
                mainWindow.MainGrid.PreviewTouchDown += (sender, e) =>
                {
                    PopupHelper.CloseCurrentPopup();
                };
                mainWindow.MainGrid.PreviewMouseDown += (sender, e) =>
                {
                    PopupHelper.CloseCurrentPopup();
                };
            }

            _viewModel = Container.Current.Get<ImageDiscernViewModel>();
        }

        private void BoardApiOnFunctionModuleChanged(object sender, FunctionModuleChangedEventArgs e)
        {
            if (e.NewFunctionModule == FunctionModule.CompositionCorrection)
            {
                // The composition toolbar is appended as the last child of the camera panel while
                // that module is active.
                CameraStackPanel.Children.Add(new CompositionToolBar());
            }
            else
            {
                // Leaving composition correction removes the last child. This relies on nothing
                // having been appended after the composition toolbar in the meantime.
                if (e.OldFunctionModule == FunctionModule.CompositionCorrection)
                {
                    var count = CameraStackPanel.Children.Count;
                    CameraStackPanel.Children.RemoveAt(count - 1);
                }
            }
        }

        public void Show()
        {
            // Both storyboards are looked up as resources on every call and retargeted to this
            // control. If a resource is not a Storyboard, the null-conditional calls do nothing.
            var showToolbar = FindResource(@"ShowToolbarStoryboard") as Storyboard;
            showToolbar?.SetValue(Storyboard.TargetProperty, this);
            showToolbar?.Begin();
        }

        public void Hide()
        {
            var hideToolbar = FindResource(@"HideToolbarStoryboard") as Storyboard;
            hideToolbar?.SetValue(Storyboard.TargetProperty, this);
            hideToolbar?.Begin();
        }

        private void ImageApi_ImageCaptured(object sender, string e)
        {
            // Photos captured while enhancement is running do not increase the photo count badge.
            if (!EC.ImageEnhanceService.IsEnhanceRunning)
            {
                PhotoCountAdornerHelper.PlusCount();
            }
        }

        private void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            // A change of app type closes any popup, clears the photo count and leaves enhancement
            // mode.
            PopupHelper.CloseCurrentPopup();
            var imageEnhanceViewModel = Container.Current.Get<ImageDiscernViewModel>();
            PhotoCountAdornerHelper.ClearCount();
            imageEnhanceViewModel.ExitImageEnhance();
        }

        private void DisplayToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            // The toolbar binds to the toolbar item view model, resets the function module to
            // MainWindow and hides the comparison bar's slide-hide button.
            var viewModel = Container.Current.Get<DisplayToolBarItemViewModel>();
            EC.BoardApi.CurrentFunctionModule = FunctionModule.MainWindow;
            DataContext = viewModel;
            ContrastViewSideBar.ButtonSlideBarHide.Visibility = Visibility.Collapsed;
        }

        private void AnnotateButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A stylus-up handler has already handled this press, so only the flag is cleared.
            if (_isStylus)
            {
                _isStylus = false;
                return;
            }

            // A tap while already in a pen mode toggles the color popup. A tap from any other mode
            // switches to pen mode and checks the button instead.
            if (PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode))
            {
                if (!(sender is FrameworkElement button)) return;
                PopupHelper.ShowOrHidePopup<ColorPopup>(button);
                EC.EventReporter.ReportEvent("tb_2ClickColorPopup");
            }
            else
            {
                PopupHelper.CloseCurrentPopup();
                Modes.SwitchMode(Modes.PenMode);
                if (sender is RadioButton button)
                {
                    button.IsChecked = true;
                }
                EC.EventReporter.ReportEvent("tb_penMode");
            }
        }

        private void EraserButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (_isStylus)
            {
                _isStylus = false;
                return;
            }

            // The eraser compares the mode exactly with PointEraserMode. The annotate button
            // instead accepts any mode that PenModeProvider counts as a pen mode.
            if (EC.BoardApi.CurrentMode == Modes.PointEraserMode)
            {
                if (!(sender is FrameworkElement button)) return;
                PopupHelper.ShowOrHidePopup<EraserSelectContentPopup>(button);
                EC.EventReporter.ReportEvent("tb_2ClickEraserPopup");
            }
            else
            {
                PopupHelper.CloseCurrentPopup();
                Modes.SwitchMode(Modes.PointEraserMode);
                if (sender is RadioButton button)
                {
                    button.IsChecked = true;
                }
                EC.EventReporter.ReportEvent("tb_eraserMode");
            }
        }

        private void ViewModel_ExitedImageEnhance(object sender, System.EventArgs e)
        {
            // Inks on the current slide are made visible again when enhancement ends.
            EC.BoardApi.CurrentSlide.Elements.OfType<Ink>().ForEach(x => x.Visibility = Visibility.Visible);

            RightContainer.IsEnabled = true;
            // For example, entering at 10:00:00 and exiting at 10:00:42.5 passes 42.5 seconds to
            // the converter.
            EC.EventReporter.ReportEvent("ie_TotalTime",
                DiagnosticsLog.ConvertImageEnhanceServiceTimeToString((DateTime.Now - _enterTime).TotalSeconds));

            // Puts the status back to ExitSearch before the handlers are detached; a status change
            // raised here still reaches ImageEnhanceService_ImageDiscernStatusSwitched and clears
            // the adorners.
            _viewModel.SetImageEnhanceStatus(ImageDiscernStatus.ExitSearch);
            // This restores the slide operation type and then pops the mode that
            // ViewModel_EnteredImageEnhance stashed. The stash and the pop must stay paired.
            SlideOperationManager.SwitchSlideOperation(SlideOperationManager.RetrieveCurrentSlideOperationType());
            SlideOperationManager.PopCacheOldModeForCurrentOperationType();
            // The handlers are detached so that the next click on the enhance item starts again
            // from exactly one subscription of each.
            _viewModel.EnteredImageEnhance -= ViewModel_EnteredImageEnhance;
            _viewModel.ExitedImageEnhance -= ViewModel_ExitedImageEnhance;
            _viewModel.ImageDiscernStatusSwitched -= ImageEnhanceService_ImageDiscernStatusSwitched;
            AdornerHelper.RemoveTipsAdorner();
            RemoveEnhanceRectAdorner();
            // The result view is removed only if it is still on the slide, and the reference is
            // cleared so that later status changes do not try to remove it again.
            if (_element != null && EC.BoardApi.CurrentSlide.Contains(_element))
            {
                EC.BoardApi.CurrentSlide.Remove(_element);
                _element = null;
            }

            // Every Picture on the slide is removed, including the still image that
            // ShowEnhancingImage added.
            var pictures = EC.BoardApi.CurrentSlide.Elements.OfType<Picture>();
            EC.BoardApi.CurrentSlide.Remove(pictures);

            Log.Info("Exit image enhance, then to show camera visual element.");
            // The live camera brush is shown again only on a TransformSlide, and only when at
            // least one camera is listed.
            if (EC.BoardApi.CurrentSlide is TransformSlide slide && EC.CameraApi.DeviceViewModel.Cameras.Count > 0)
            {
                slide.Elements.FirstOrDefault(c => c is CameraVisualBrush).Visibility = Visibility.Visible;
            }

            PictureOperateController.CurrentController.SizeUniform();
        }

        private void ViewModel_EnteredImageEnhance(object sender, System.EventArgs e)
        {
            _enterTime = DateTime.Now;
            // The current mode is stashed before switching to the ImageEnhance operation, so that
            // the exit handler can pop it back.
            SlideOperationManager.StashOldModeForCurrentOperationType();
            SlideOperationManager.SwitchSlideOperation(SlideOperationType.ImageEnhance);
            // The right container stays disabled for the whole enhancement session and is
            // re-enabled only on exit.
            RightContainer.IsEnabled = false;
        }

        private void ImageEnhanceService_ImageDiscernStatusSwitched(
            object sender, ValueChangeEventArgs<ImageDiscernStatus> e)
        {
            // Both adorners are replaced on every status change, so at most one rect adorner and
            // one tips adorner match the current status.
            RemoveEnhanceRectAdorner();
            AddEnhanceRectAdorner(e);
            AdornerHelper.RemoveTipsAdorner();
            AddTipsAdorner(e);

            // Each status starts from the live view: pictures are removed and the camera brush is
            // shown. The branches below then change this view for Enhance and FinishEnhance.
            EC.BoardApi.CurrentSlide.Remove(EC.BoardApi.CurrentSlide.Elements.OfType<Picture>());
            var cameraVisualBrush = EC.BoardApi.CurrentSlide.Elements.OfType<CameraVisualBrush>().FirstOrDefault();
            if (cameraVisualBrush != null)
            {
                cameraVisualBrush.Visibility = Visibility.Visible;
            }

            if (e.NewValue.Equals(ImageDiscernStatus.Enhance))
            {
                ShowEnhancingImage();
            }
            else if (e.NewValue.Equals(ImageDiscernStatus.FinishEnhance))
            {
                Log.Info("Begin to show image result view.");
                // A new result view is created for each FinishEnhance status, so the Contains check is
                // always false for this fresh instance.
                _element = new EnhanceImageResultView();
                if (!EC.BoardApi.CurrentSlide.Contains(_element))
                {
                    EC.BoardApi.CurrentSlide.Add(_element);
                }

                // Only the first result marked IsChoosed is saved and inserted.
                var image = _viewModel.TempImageEnhanceResults.FirstOrDefault(s => s.IsChoosed);
                if (image != null)
                {
                    EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Normal;
                    EC.UiService.SideBarManager.ShowSideBar();
                    // The file gets a fresh GUID in "N" format, which is 32 hex digits without
                    // hyphens, so each save gets its own name in the photo folder.
                    var fileName = System.IO.Path.Combine(EC.Path.CurrentPhotoSaveFolder, $@"{Guid.NewGuid():N}.jpg");
                    // The chosen result is reloaded from its path, saved as JPEG with
                    // ImageHelper.ImageRotateFlipType applied, and then inserted as a new picture
                    // slide tagged as an enhance source.
                    ImageHelper.SaveBitmapSourceAsJpg(ImageHelper.BitmapImageFromFile(image.FilePath),
                        ImageHelper.ImageRotateFlipType, fileName);
                    SlideHelper.InsertPictureSlide(new ImageModel(fileName, ImageOriginalSource.Enhance), true);
                }
                else
                {
                    Log.Info("Can not find enhance result image in [ImageDiscernViewModel].");
                }
            }
            else if (e.NewValue != ImageDiscernStatus.FinishEnhance &&
                     _element != null && EC.BoardApi.CurrentSlide.Contains(_element))
            {
                // Any status other than FinishEnhance takes the result view off the slide.
                EC.BoardApi.CurrentSlide.Remove(_element);
                _element = null;
            }

            // For Enhance, the brush was made visible above and then collapsed by
            // ShowEnhancingImage, so this is skipped; the still picture was already adapted there.
            // Other statuses adapt the live brush.
            if (cameraVisualBrush != null && cameraVisualBrush.Visibility == Visibility.Visible)
            {
                AdaptElementToSlideWhileEnhance(cameraVisualBrush);
            }

            PostEnhanceStatueMessageToMyou(e.NewValue);
        }

        /// <summary>
        /// Replaces the live camera view with a still Picture of the image being enhanced, rotated
        /// to match the slide's RotateAngle. The picture is added only on a TransformSlide, and the
        /// next status change or the exit handler removes it.
        /// </summary>
        private void ShowEnhancingImage()
        {
            var cameraVisualBrush =
                EC.BoardApi.CurrentSlide.Elements.FirstOrDefault(x => x is CameraVisualBrush);
            if (cameraVisualBrush != null)
            {
                cameraVisualBrush.Visibility = Visibility.Collapsed;
            }

            if (EC.BoardApi.CurrentSlide is TransformSlide transformSlide)
            {
                var picture = new Picture(_viewModel.ToEhanceImagePath)
                {
                    Rotation = transformSlide.RotateAngle
                };
                EC.BoardApi.CurrentSlide.Add(picture);
                AdaptElementToSlideWhileEnhance(picture);
            }
        }

        /// <summary>
        /// This does nothing when the current slide is not a TransformSlide.
        /// </summary>
        private void AdaptElementToSlideWhileEnhance(Sytazo.Paint.Framework.Element element)
        {
            (EC.BoardApi.CurrentSlide as TransformSlide)?.MakeElementAdaptToSlide(element);
        }

        /// <summary>
        /// Only Search, Enhance, SecondError and FinishEnhance report an event; every other status
        /// is ignored.
        /// </summary>
        private static void PostEnhanceStatueMessageToMyou(ImageDiscernStatus imageDiscernStatus)
        {
            switch (imageDiscernStatus)
            {
                case ImageDiscernStatus.Search:
                    EC.EventReporter.ReportEvent("ie_indentifyBorder");
                    break;
                case ImageDiscernStatus.Enhance:
                    EC.EventReporter.ReportEvent("ie_canEnhance");
                    break;
                case ImageDiscernStatus.SecondError:
                    EC.EventReporter.ReportEvent("ie_progressMoreThan10S");
                    break;
                case ImageDiscernStatus.FinishEnhance:
                    EC.EventReporter.ReportEvent("ie_sucessEnhance");
                    break;
            }
        }

        private void AddTipsAdorner(ValueChangeEventArgs<ImageDiscernStatus> e)
        {
            // The tips adorner is attached to the first SlideViewbox under the board, which is a
            // different owner from the rect adorner's.
            var slideViewbox = EC.BoardApi.Board.FindVisualDescendant<SlideViewbox>();
            var adornerLayer = AdornerLayer.GetAdornerLayer(slideViewbox);
            var tipsAdorner = GetTipsAdorner(e.NewValue, slideViewbox);
            if (tipsAdorner != null) adornerLayer.Add(tipsAdorner);
        }

        private void AddEnhanceRectAdorner(
            ValueChangeEventArgs<ImageDiscernStatus> e)
        {
            // The rect adorner is sized to the owner's actual width and height at the moment the
            // status changes.
            var adornerOwner = GetAdornerOwner();
            var adornerLayer = AdornerLayer.GetAdornerLayer(adornerOwner);
            var enhanceRectAdorner = GetEnhanceRectAdorner(e.NewValue, adornerOwner, adornerOwner.ActualWidth,
                adornerOwner.ActualHeight);
            if (enhanceRectAdorner == null) return;
            // The view model is set as the DataContext so that the adorner's bindings can read the
            // enhance state.
            enhanceRectAdorner.DataContext = _viewModel;
            adornerLayer.Add(enhanceRectAdorner);
        }

        /// <summary>
        /// Returns the first Rectangle inside the camera slide. Add and remove both call this, so
        /// the removal searches the same owner the add used.
        /// </summary>
        private static FrameworkElement GetAdornerOwner()
        {
            return EC.BoardApi.Board.GetCameraSlide().FindVisualDescendant<Rectangle>();
        }

        private static void RemoveEnhanceRectAdorner()
        {
            var owner = GetAdornerOwner();
            var adornerLayer = AdornerLayer.GetAdornerLayer(owner);
            var adorners = adornerLayer?.GetAdorners(owner);
            // Nothing happens if the owner has no adorner layer or no adorners.
            if (adorners == null || adorners.Length == 0) return;
            foreach (var adorner in adorners)
            {
                // Animated adorners are given their layer and told to start their disappear
                // animation instead of being removed here. Any other adorner is removed
                // immediately.
                if (adorner is AnimationAdornerBase animationAdorner)
                {
                    animationAdorner.AdornerLayer = adornerLayer;
                    animationAdorner.StartDisappearAnimation();
                }
                else
                {
                    adornerLayer.Remove(adorner);
                }
            }
        }

        /// <summary>
        /// One tips adorner for each status; ExitSearch, and any status not listed, show no tips.
        /// </summary>
        private Adorner GetTipsAdorner(ImageDiscernStatus status, FrameworkElement element)
        {
            switch (status)
            {
                case ImageDiscernStatus.ExitSearch:
                    return null;
                case ImageDiscernStatus.PrepareSearch:
                    return new PrepareSearchAnimationAdorner(element);
                case ImageDiscernStatus.Search:
                    return new SearchAnimationAdorner(element);
                case ImageDiscernStatus.Enhance:
                    // The Enhance tip receives a localized notice, or an empty string if the
                    // lookup returns null.
                    return new EnhanceAnimationAdorner(element, Lang.Get(@"Lang.ImageEnhance.EnhanceNotice1") ?? "");
                case ImageDiscernStatus.FinishEnhance:
                    return new FinishEnhanceAnimationAdorner(element);
                case ImageDiscernStatus.FirstError:
                    return new FirstErrorAnimationAdorner(element);
                case ImageDiscernStatus.SecondError:
                    return new SecondErrorAnimationAdorner(element);
                case ImageDiscernStatus.Rescan:
                    return new RescanAnimationAdorner(element);
                default:
                    return null;
            }
        }

        private Adorner GetEnhanceRectAdorner(ImageDiscernStatus status, FrameworkElement element, double width,
            double height)
        {
            // Only Search and Enhance show the rect adorner; every other status gets null and adds
            // nothing.
            return status == ImageDiscernStatus.Search || status == ImageDiscernStatus.Enhance
                ? new EnhanceRectAnimationAdorner(element, width, height)
                : null;
        }


        /// <summary>
        /// Runs when the hold event set up in ModeRadioButton_OnLoaded fires. The popup work and
        /// the mode switch go through Dispatcher.Invoke, so they run on the UI dispatcher whatever
        /// thread the callback comes from.
        /// </summary>
        public void AnnotateButtonHold(object sender, StylusDownEventArgs e)
        {
            // The current popup is closed only when not already in a pen mode. In pen mode,
            // ShowOrHidePopup below toggles the color popup instead.
            if (!PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode))
            {
                Application.Current.Dispatcher.Invoke(() => { PopupHelper.CloseCurrentPopup(); });
            }
            var button = sender as RadioButton;
            if (button == null) { return; }
            Application.Current.Dispatcher.Invoke(() =>
            {
                button.IsChecked = true;
                PopupHelper.ShowOrHidePopup<ColorPopup>(button);
            });
            // This tells AnnotateButton_OnStylusUp for the same press to skip the short-press
            // action.
            _isLongPress = true;
            Application.Current.Dispatcher.Invoke(() =>
            {
                Modes.SwitchMode(Modes.PenMode);
            });
            EC.EventReporter.ReportEvent("tb_holdColorPopup");
        }

        private void AnnotateButton_OnStylusUp(object sender, StylusEventArgs e)
        {
            // A short stylus tap performs the same action as AnnotateButton_OnClick. For example,
            // in roam mode the tap switches to pen mode here and sets _isStylus; the following
            // Click then returns early instead of seeing pen mode and opening the color popup.
            if (!_isLongPress)
            {
                if (PenModeProvider.IsPenMode(EC.BoardApi.CurrentMode))
                {
                    if (!(sender is FrameworkElement button)) return;
                    PopupHelper.ShowOrHidePopup<ColorPopup>(button);
                    EC.EventReporter.ReportEvent("tb_2ClickColorPopup");
                }
                else
                {
                    PopupHelper.CloseCurrentPopup();
                    Modes.SwitchMode(Modes.PenMode);
                    if (sender is RadioButton button)
                    {
                        button.IsChecked = true;
                    }
                    EC.EventReporter.ReportEvent("tb_penMode");
                }
            }
            _isLongPress = false;
            // This is set even after a long press, so the click that follows a hold is also
            // skipped.
            _isStylus = true;
        }

        private void EraserButton_OnStylusUp(object sender, StylusEventArgs e)
        {
            // This mirrors AnnotateButton_OnStylusUp for the eraser and compares against
            // PointEraserMode.
            if (!_isLongPress)
            {
                if (EC.BoardApi.CurrentMode == Modes.PointEraserMode)
                {
                    if (!(sender is FrameworkElement button)) return;
                    PopupHelper.ShowOrHidePopup<EraserSelectContentPopup>(button);
                    EC.EventReporter.ReportEvent("tb_2ClickEraserPopup");
                }
                else
                {
                    PopupHelper.CloseCurrentPopup();
                    Modes.SwitchMode(Modes.PointEraserMode);
                    if (sender is RadioButton button)
                    {
                        button.IsChecked = true;
                    }
                    EC.EventReporter.ReportEvent("tb_eraserMode");
                }
            }
            _isLongPress = false;
            _isStylus = true;
        }

        private void EraserButtonHold(object sender, StylusDownEventArgs e)
        {
            if (EC.BoardApi.CurrentMode != Modes.PointEraserMode)
            {
                Application.Current.Dispatcher.Invoke(() => { PopupHelper.CloseCurrentPopup(); });
            }

            var button = sender as RadioButton;
            if (button == null) { return; }
            // Unlike the annotate hold, the mode is switched inside the same Invoke before the
            // popup is toggled.
            Application.Current.Dispatcher.Invoke(() =>
           {
               button.IsChecked = true;
               Modes.SwitchMode(Modes.PointEraserMode);
               PopupHelper.ShowOrHidePopup<EraserSelectContentPopup>(button);
           });
            _isLongPress = true;
            EC.EventReporter.ReportEvent("tb_holdEraserPopup");
        }

        /// <summary>
        /// A hold on undo clears all ink on the current slide and shows a tip under the button's
        /// first Grid, offset 8 pixels upward. It then sets _isLongPress so that Button_Click does
        /// not also undo.
        /// </summary>
        public void UndoButtonHold(object sender, StylusDownEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                EC.EventReporter.ReportEvent("tb_holdUndo");
                ECCommands.ClearAllInk.Execute(EC.BoardApi.CurrentSlide);
                var element = (sender as Button)?.FindVisualDescendant<Grid>();
                if (element == null) { return; }
                PopupHelper.ShowOrHideContentPopup(element, typeof(TriangleToolTips), new object[] { Lang.Get(@"Lang.Info.HoldUndoButtonTips") }, true, 0, -8);
            });
            _isLongPress = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A short press performs one undo. The flag is cleared either way, so the next press
            // starts fresh.
            if (!_isLongPress)
            {
                ECCommands.ExecuteCommand(ECCommands.Undo);
            }
            _isLongPress = false;
        }

        private void ModeButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The clicked mode item is marked checked in its view model.
            if ((e.OriginalSource as RadioButton)?.DataContext is DisplayModeToolBarItem item)
            {
                item.IsChecked = true;
            }

            // Annotate and eraser buttons manage their own popups in their click and hold
            // handlers; every other mode button closes the current popup.
            if (!(((e.OriginalSource as RadioButton)?.DataContext is AnnotateDisplayModeToolBarItem) ||
                ((e.OriginalSource as RadioButton)?.DataContext is EraserDisplayModeToolBarItem)))
            {
                PopupHelper.CloseCurrentPopup();
            }

            SetUndoButtonClickCount(e.OriginalSource);
        }

        /// <summary>
        /// For example, undo, undo, undo reports the event, shows the hold tip and returns the
        /// count to 0. Undo, undo followed by another button resets the count to 0, so no tip is
        /// shown.
        /// </summary>
        public void SetUndoButtonClickCount(object source)
        {
            var button = source as FrameworkElement;
            if (button?.DataContext is UndoDisplayToolBarItem)
            {
                _undoClickButtonCount++;
                if (_undoClickButtonCount == 3)
                {
                    EC.EventReporter.ReportEvent("tb_MutipleClickUndo");
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupHelper.ShowOrHideContentPopup(button, typeof(TriangleToolTips),
                            new object[] { Lang.Get(@"Lang.Info.HoldUndoButtonToClearAllInk") }, true, 0, -8);
                    });
                    _undoClickButtonCount = 0;
                }
            }
            else
            {
                ResetUndoButtonClickCount(source);
            }
        }

        public void ResetUndoButtonClickCount(object source)
        {
            var element = source as FrameworkElement;
            // The is-test binds tighter than == here. A null source or a non-undo DataContext
            // gives false == false, so the count is reset.
            if (element?.DataContext is UndoDisplayToolBarItem == false) _undoClickButtonCount = 0;
        }

        private void UniversalUiItem_OnClick(object sender, RoutedEventArgs e)
        {
            var item = (e.OriginalSource as Button)?.DataContext as DisplayToolBarItem;
            // Menu, setting and picture-setting items keep the current popup open. Every other
            // item closes it before its own OnClick runs.
            CloseCurrentPopup(item);
            if (item is ImageEnhanceDisplayToolBarItem)
            {
                // Detaching before attaching keeps exactly one subscription of each handler,
                // however often the enhance item is clicked.
                _viewModel.EnteredImageEnhance -= ViewModel_EnteredImageEnhance;
                _viewModel.ExitedImageEnhance -= ViewModel_ExitedImageEnhance;
                _viewModel.ImageDiscernStatusSwitched -= ImageEnhanceService_ImageDiscernStatusSwitched;

                _viewModel.EnteredImageEnhance += ViewModel_EnteredImageEnhance;
                _viewModel.ExitedImageEnhance += ViewModel_ExitedImageEnhance;
                _viewModel.ImageDiscernStatusSwitched += ImageEnhanceService_ImageDiscernStatusSwitched;
            }
            else if (item is ContrastViewDisplayToolBarItem)
            {
                // Removed again in ContrastViewService_ViewStatusChanged when the status becomes
                // None or Exited; clicking again before then adds a second handler.
                EC.ContrastViewService.ViewStatusChanged += ContrastViewService_ViewStatusChanged;
            }
            else if (item is RichScanDisplayToolBarItem || item is CompositionCorrectionDisplayToolBarItem)
            {
                var slidePanel = Application.Current.MainWindow.FindVisualDescendant<SlidePanel>();
                var saveImagePanel = slidePanel.FindName(@"SaveImagePanel") as SlideBottomPanel;
                var insertToEnPanel = slidePanel.FindName(@"InsertToEnPanel") as SlideBottomPanel;
                // Rich scan and composition correction restore the sidebar to Normal when the
                // save-image or insert panel is visible. They then disable the contrast, save and
                // insert items.
                if (saveImagePanel.Visibility == Visibility.Visible ||
                    insertToEnPanel.Visibility == Visibility.Visible)
                {
                    EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Normal;
                    EC.UiService.SideBarManager.ShowSideBar();
                }
                RefreshItemState(false);
            }
            // The item's own click action runs last, after the popup and subscription handling
            // above.
            item?.OnClick(sender, e);
        }

        /// <summary>
        /// With no argument, the items are enabled when there are more than three slides; for
        /// example, 4 slides gives true and 3 gives false. The toolbar is found as the first
        /// DisplayToolbar under the main window, and only the contrast, save-image and insert items
        /// are changed.
        /// </summary>
        public static void RefreshItemState(bool? state = null)
        {
            bool result;
            result = state ?? EC.BoardApi.SlideCount > 3;
            foreach (var child in Application.Current.MainWindow.FindVisualDescendant<DisplayToolbar>().SidebarUiItem
                .Items)
            {
                if (child is ContrastViewDisplayToolBarItem item)
                    item.IsEnabled = result;
                else if (child is SaveImageDisplayToolBarItem saveImageDisplayToolBarItem)
                    saveImageDisplayToolBarItem.IsEnabled = result;
                else if (child is InsertToEnDisplayToolBarItem insertToEnDisplayToolBarItem)
                    insertToEnDisplayToolBarItem.IsEnabled = result;
            }
        }

        /// <summary>
        /// While a comparison session is active, the sidebar items are hidden and the comparison
        /// bar is bound to the session; once it is None or Exited, the handler detaches itself.
        /// </summary>
        private void ContrastViewService_ViewStatusChanged(
            object sender, ValueChangeEventArgs<ContrastViewStatus> e)
        {
            if (e.NewValue == ContrastViewStatus.None || e.NewValue == ContrastViewStatus.Exited)
            {
                // Clearing the DataContext unbinds the comparison bar from the ended session.
                ContrastViewSideBar.DataContext = null;
                EC.ContrastViewService.ViewStatusChanged -= ContrastViewService_ViewStatusChanged;
                SidebarUiItem.Visibility = Visibility.Visible;
            }
            else
            {
                SidebarUiItem.Visibility = Visibility.Collapsed;
                ContrastViewSideBar.DataContext = EC.ContrastViewService.CurrentSession;
            }
        }

        private void CloseCurrentPopup(DisplayToolBarItem item)
        {
            // Returns early for menu, setting and picture-setting items, leaving the current popup
            // open for them.
            if (!((item as MenuDisplayToolBarItem) is null) ||
                !((item as SettingDisplayToolBarItem) is null) ||
                !((item as PictureSettingDisplayToolBarItem) is null))
            {
                return;
            }

            PopupHelper.CloseCurrentPopup();
        }

        private void ModeRadioButton_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is RadioButton button)) return;
            if (!(button.DataContext is DisplayModeToolBarItem item)) return;
            // Only annotate and eraser buttons get a hold event with a HoldTime of 0.4, plus the
            // click and stylus-up handlers that work with it through _isLongPress and _isStylus.
            if ((item is AnnotateDisplayModeToolBarItem) || (item is EraserDisplayModeToolBarItem))
            {
                var holdEvent = new HoldEvent
                {
                    HoldTime = 0.4,
                    IsHoldEvent = true
                };

                if (item is AnnotateDisplayModeToolBarItem)
                {
                    holdEvent.HoldDown = AnnotateButtonHold;
                    button.Click += AnnotateButton_OnClick;
                    button.StylusUp += AnnotateButton_OnStylusUp;
                }
                else
                {
                    holdEvent.HoldDown = EraserButtonHold;
                    button.Click += EraserButton_OnClick;
                    button.StylusUp += EraserButton_OnStylusUp;
                }
                ButtonHelper.SetHoldEvent(button, holdEvent);

                // The button is checked if its mode is already the board's current mode when it
                // loads.
                if (item.Mode == EC.BoardApi.CurrentMode)
                {
                    item.IsChecked = true;
                }
            }
            if (!(button is null))
            {
                // When the board is in NoMode, the move item is set false and then true, so the
                // value changes even if it was already checked.
                if (item is MoveDisplayModeToolBarItem moveModeItem && EC.BoardApi.CurrentMode.Equals(Modes.NoMode))
                {
                    item.IsChecked = false;
                    item.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Adds extra visuals or handlers to each toolbar button as it loads, depending on its item
        /// type. The first matching type wins and returns, so an item gets only one of these
        /// treatments.
        /// </summary>
        private void FrameworkElement_OnLoaded(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            var item = button?.DataContext;
            if (item is MenuDisplayToolBarItem)
            {
                var grid = button.FindVisualDescendant<Grid>();
                // A red ellipse is placed in a transparent border at index 0 of the menu button's
                // Grid. ZIndex 1 draws it above siblings left at the default of 0.
                var border = new Border
                {
                    Child = new Ellipse { Style = FindResource(@"Style.RedEllipse") as Style },
                    Background = Brushes.Transparent
                };
                grid.Children.Insert(0, border);
                Panel.SetZIndex(border, 1);
                return;
            }

            if (item is LightDisplayToolBarItem)
            {
                var path = button.FindVisualDescendant<Path>();
                if (path != null)
                {
                    // The light icon's fill follows IsLedOn on the camera API through
                    // LightPoweronConverter.
                    var binding = new Binding(@"IsLedOn")
                    {
                        Source = EC.CameraApi,
                        Converter = new LightPoweronConverter()
                    };
                    BindingOperations.SetBinding(path, Shape.FillProperty, binding);
                }

                return;
            }

            // Items that report HasPhotoCountAdorner get the photo count badge, which
            // ImageApi_ImageCaptured increments.
            if ((item as DisplayToolBarItem).HasPhotoCountAdorner())
            {
                PhotoCountAdornerHelper.AddPhotoCountAdorner(button);
                return;
            }

            if (item is ShowSidebarDisplayToolBarItem || item is HiddeSidebarDisplayToolBarItem)
            {
                button.Style = FindResource(@"Style.DisplayToolbarButton") as Style;
                var border = SidebarUiItem.FindVisualDescendant<Border>();
                var rec = SidebarUiItem.FindVisualDescendant<Rectangle>();
                // A Normal sidebar shows the toolbar background and the divider rectangle. Any
                // other status makes the background transparent and hides the rectangle without
                // collapsing its layout space.
                if (EC.BoardApi.CurrentSidebarStatus == SidebarStatus.Normal)
                {
                    border.Background = FindResource(@"ToolBar.NormalBackgroundBrush") as SolidColorBrush;
                    rec.Visibility = Visibility.Visible;
                }
                else
                {
                    border.Background = Brushes.Transparent;
                    rec.Visibility = Visibility.Hidden;
                }
                return;
            }
            if (item is UndoDisplayToolBarItem)
            {
                var holdEvent = new HoldEvent
                {
                    HoldTime = 0.4,
                    IsHoldEvent = true
                };
                // The undo button gets the same 0.4 hold as the mode buttons. UndoButtonHold sets
                // _isLongPress so that Button_Click skips the undo.
                holdEvent.HoldDown += UndoButtonHold;
                button.Click += Button_Click;
                ButtonHelper.SetHoldEvent(button, holdEvent);
                return;
            }

            if (item is ScreenProjectionDisplayToolBarItem)
            {
                var path = button.FindVisualDescendant<Path>();
                if (path != null)
                {
                    // The projection icon's geometry and its label both follow CanProject one way,
                    // each through its own converter.
                    var binding = new Binding(@"CanProject")
                    {
                        Source = EC.WirelessCameraService,
                        Converter = new Converters.ProjectedToPathConverter(),
                        Mode = BindingMode.OneWay
                    };
                    BindingOperations.SetBinding(
                        path, Path.DataProperty, binding);
                }

                var textBlock = button.FindVisualDescendant<TextBlock>();
                if (textBlock != null)
                {
                    var binding = new Binding(@"CanProject")
                    {
                        Source = EC.WirelessCameraService,
                        Converter = new Converters.ProjectedToTextConverter(),
                        Mode = BindingMode.OneWay
                    };
                    BindingOperations.SetBinding(
                        textBlock, TextBlock.TextProperty, binding);
                }

                return;
            }
        }
    }
}
