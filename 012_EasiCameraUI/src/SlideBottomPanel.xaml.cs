/*
 * Bottom panel for the sidebar's multi-select states. It holds a select-all toggle icon, an action
 * button labelled with the number of selected images, and a cancel button. The icon and button are
 * refreshed whenever BoardApi reports a selected-count change, which MultipleModeMonitor raises,
 * and whenever the panel becomes visible. Clicking the icon raises select-all or cancel-select-all
 * on BoardApi, and the active monitor turns that into list box selection changes. Cancel reports
 * an event for the current status and returns the sidebar to Normal.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Sytazo.Windows.Localization;
using static EasiCamera.EC;

namespace EasiCamera.UI
{
    /// <summary>
    /// SlideBottomPanel.xaml的交互逻辑
    /// </summary>
    public partial class SlideBottomPanel : UserControl
    {
        /// <summary>
        /// Lang.Get uses this as the label key together with the count suffix. This file never
        /// assigns it.
        /// </summary>
        public string ActionButtonLang;

        public SlideBottomPanel()
        {
            InitializeComponent();
            BoardApi.SelectedSlideCountChanged += BoardApi_SelectedSlideCountChanged;
            IsVisibleChanged += SlideBottomPanel_IsVisibleChanged;
        }

        private void SlideBottomPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The state is refreshed only when the panel turns visible, not when it is hidden.
            if ((bool) e.NewValue)
            {
                ResetActionButtonStatus();
            }
        }

        private void BoardApi_SelectedSlideCountChanged(object sender, EventArgs e)
        {
            ResetActionButtonStatus();
        }


        private void ResetActionButtonStatus()
        {
            // All() is true for an empty list, so the Count check keeps the unselected icon when
            // there are no images.
            if (ImageApi.ImagesViewModel.Images.All(x => x.IsSelected) && ImageApi.ImagesViewModel.Images.Count != 0)
            {
                SelectedImage.Source = FindResource("Image.Sidebar.Selected") as DrawingImage;
            }
            else
            {
                SelectedImage.Source = FindResource("Image.Sidebar.Unselected") as DrawingImage;
            }

            var count = ImageApi.ImagesViewModel.Images.Count(x => x.IsSelected);
            // Example: three selected images pass " (3)" to Lang.Get and enable the button. Zero
            // selected disables it.
            ActionButton.Content = Lang.Get(ActionButtonLang, $" ({count})");
            ActionButton.IsEnabled = count > 0;
        }

        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This is the inverse of the icon test. An empty list or a partial selection raises
            // select-all. Example: 5 of 5 selected raises cancel instead.
            if (!ImageApi.ImagesViewModel.Images.All(x => x.IsSelected) || ImageApi.ImagesViewModel.Images.Count == 0)
            {
                BoardApi.RaiseSelectAllSlide();
            }
            else
            {
                BoardApi.RaiseCancelSelectAllSlide();
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // The cancel event is reported only for the InsertToEn and Export statuses. The
            // sidebar returns to Normal in every case.
            if (BoardApi.CurrentSidebarStatus == SidebarStatus.InsertToEn)
            {
                EventReporter.ReportEvent("Slidebar_CancelInsert");
            }
            else if (BoardApi.CurrentSidebarStatus == SidebarStatus.Export)
            {
                EventReporter.ReportEvent("Slidebar_CancelSave");
            }

            BoardApi.CurrentSidebarStatus = SidebarStatus.Normal;
            UiService.SideBarManager.ShowSideBar();
        }
    }
}
