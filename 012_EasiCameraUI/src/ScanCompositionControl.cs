/*
 * Builds its own Correct and Exit buttons and, once loaded, hides the display toolbar and lays a
 * preparation tip over the board. CorrectAsync captures a photo, has it read by OCR and then
 * corrected through the container's IEnglishCompositionProvider. Only a non-null result leaves the
 * scanner and moves the board to the result slide. No text, no result or an exception keeps the
 * scanner open with a tip. Exit is the one path that removes the control from the main grid and
 * shows the toolbar again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Composition;
using Sytazo.IO;
using Sytazo.Paint;
using Sytazo.Windows.Localization;
using EasiCamera.Control.Elements_;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    /// The English composition scanner laid over the main grid. Correct photographs the
    /// composition lying in the scan window, has it read and corrected in the cloud and shows the
    /// result on the third slide, where the composition toolbar takes over; Exit leaves it. The
    /// view it started from is kept, so the toolbar can go back to it.
    /// </summary>
    public class ScanCompositionControl : Grid
    {
        /// <summary>
        /// Zero-based index of the third slide.
        /// </summary>
        private const int ResultSlideIndex = 2;

        private readonly Button _correctButton;

        public ScanCompositionControl()
        {
            // These are static and set on every construction, so they describe the view as it was
            // when the latest scanner opened, and they outlive its removal. The IP is null when
            // the slide holds no WirelessCameraVisualBrush.
            LastSlideIndex = EC.BoardApi.CurrentSlideIndex;
            IsLastWirelessCamera = EC.CameraApi.DeviceViewModel.IsCurrentWirelessCamera;
            LastWirelessCameraIp = EC.BoardApi.CurrentSlide.Elements.OfType<WirelessCameraVisualBrush>().FirstOrDefault()?.Ip;
            _correctButton = new Button { Content = Lang.Get("Lang.DisplayToolBar.CompositionCorrection"), Margin = new Thickness(8) };
            _correctButton.Click += async (sender, e) => await CorrectAsync();
            var exitButton = new Button { Content = Lang.Get("Lang.DisplayToolBar.Exit"), Margin = new Thickness(8) };
            exitButton.Click += (sender, e) => Exit();
            Children.Add(new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Children = { _correctButton, exitButton }
            });
            Loaded += (sender, e) =>
            {
                EC.UiService.DisplayToolBar.Hide();
                ShowTips(new PrepareSearchCompositionAnimationAdorner(SlideViewbox));
            };
        }

        public static int LastSlideIndex { get; private set; }

        public static bool IsLastWirelessCamera { get; private set; }

        public static string LastWirelessCameraIp { get; private set; }

        private static SlideViewbox SlideViewbox => VisualHelper.FindVisualDescendant<SlideViewbox>(EC.BoardApi.Board);

        private async Task CorrectAsync()
        {
            // Blocks a second click while a correction runs, and the finally re-enables it on
            // every path, the early return included.
            _correctButton.IsEnabled = false;
            ShowTips(new SearchCompositionAnimationAdorner(SlideViewbox));
            try
            {
                var photo = await EC.ImageApi.CaptureImage();
                var provider = Container.Current.Get<IEnglishCompositionProvider>();
                var ocr = await provider.GetOcrText(Convert.ToBase64String(File.ReadAllBytes(photo)));
                // A null OCR reply or blank text skips the correction call and leaves result null.
                var text = ocr?.TextInfo?.Context;
                var result = string.IsNullOrWhiteSpace(text)
                    ? null
                    : (await provider.GetCorrectEnglishCompositionByTextResult(text))?.Content?.Result;
                if (result == null)
                {
                    ShowTips(new NoEnglishErrorTipsAnimationAdorner(SlideViewbox, Lang.Get("Lang.CompositionResult.NoEnglish")));
                    return;
                }

                Exit();
                EC.BoardApi.StoreFunctionModule(FunctionModule.CompositionCorrection);
                EC.BoardApi.GoToSlide(ResultSlideIndex);
                // ocr cannot be null here, because a non-blank text was read from it.
                EC.BoardApi.Slides[ResultSlideIndex].Add(new CorrectionResultElement(result, text, ocr.TextInfo.Title));
                EC.UndoRedo.BeginTempBranch(ResultSlideIndex);
            }
            catch (Exception ex)
            {
                // A failure in the capture, the file read or either cloud call lands here, and the
                // scanner stays open for another try.
                Log.Warn("Composition correction failed.", ex);
                ShowTips(new NoEnglishErrorTipsAnimationAdorner(SlideViewbox, Lang.Get("Lang.CompositionResult.Failed")));
            }
            finally
            {
                _correctButton.IsEnabled = true;
            }
        }

        private static void ShowTips(System.Windows.Documents.Adorner adorner)
        {
            // Removes the old tip first, so only one tip adorner shows at a time.
            AdornerHelper.RemoveTipsAdorner();
            AdornerHelper.AddTipAdorner(adorner);
        }

        private void Exit()
        {
            AdornerHelper.RemoveTipsAdorner();
            EC.UiService.TheMainGrid.Children.Remove(this);
            EC.UiService.DisplayToolBar.Show();
        }
    }
}
