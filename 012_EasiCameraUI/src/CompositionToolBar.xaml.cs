/*
 * Handles the two stylus buttons on the toolbar shown over a corrected composition: one starts a
 * new scan and the other leaves correction mode. Both end the temporary undo branch, remove
 * correction results and ink from slide 2, hide the side bar, restore the function module and go
 * back to the slide or wireless camera that was recorded when the toolbar was created.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Framework;

namespace EasiCamera.UI
{
    /// <summary>
    /// CompositionToolBar.xaml 的交互逻辑
    /// </summary>
    public partial class CompositionToolBar
    {
        /// <summary>
        /// Slide to go back to when the last source was not a wireless camera.
        /// </summary>
        private int _lastSlideIndex;

        /// <summary>
        /// Chooses which branch RedirectSlide takes.
        /// </summary>
        private bool _isLastWirelessCamera;

        private string _lastWirelessCameraIp;

        /// <inheritdoc />
        public CompositionToolBar()
        {
            InitializeComponent();

            // These three values are read once, when the toolbar is built, and RedirectSlide uses
            // this copy rather than reading ScanCompositionControl again.
            _lastSlideIndex = ScanCompositionControl.LastSlideIndex;

            _isLastWirelessCamera = ScanCompositionControl.IsLastWirelessCamera;

            _lastWirelessCameraIp = ScanCompositionControl.LastWirelessCameraIp;
        }

        private void RecorrectButton_OnStylusUp(object sender, RoutedEventArgs e)
        {
            EC.UndoRedo.EndTempBranch();

            // The main grid is fetched before the cleanup so the new scan control can be added to
            // it at the end.
            var mainGrid = EC.UiService.TheMainGrid;

            EC.UiService.DisplayToolBar.Hide();

            DeleteElements();

            EC.UiService.SideBarManager.HideSideBar();

            RedirectSlide();

            EC.BoardApi.RestoreFunctionModule();

            // A fresh scan control is placed on the main grid, so a new correction starts from
            // scratch.
            var scanCompositionControl = new ScanCompositionControl();

            mainGrid.Children.Add(scanCompositionControl);
        }

        private void ExitButton_OnStylusUp(object sender, RoutedEventArgs e)
        {
            EC.UndoRedo.EndTempBranch();

            EC.BoardApi.RestoreFunctionModule();

            DeleteElements();

            RedirectSlide();

            EC.UiService.SideBarManager.HideSideBar();

            EC.BoardApi.RaiseTryToSetSelectedItemVisible();
        }

        private void DeleteElements()
        {
            // Only correction result elements and ink are removed, and only from this slide.
            EC.BoardApi.Slides[2].RemoveAll(
                element => element is CorrectionResultElement || element is Sytazo.Paint.Inks.Ink);
        }

        private void RedirectSlide()
        {
            if (_isLastWirelessCamera)
            {
                var wirelessCameraInfo =
                    EC.CameraApi.DeviceViewModel.WirelessCameras.FirstOrDefault(w => w.Ip == _lastWirelessCameraIp);
                EC.CameraApi.DeviceViewModel.SwitchToCameraOrMainCamera(wirelessCameraInfo);
            }
            else
            {
                EC.BoardApi.GoToSlide(_lastSlideIndex);
            }
        }
    }
}
