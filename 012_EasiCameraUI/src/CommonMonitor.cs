/*
 * Keeps the slide list scrolled to its newest slide and turns every captured image into a new
 * picture slide while switched on. SwitchOn subscribes to the image capture event and to changes
 * of the board's slide collection, and SwitchOff removes both handlers. Each handler queues its
 * work on the application dispatcher, so the list box and board are touched on the UI thread.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Sytazo.Paint.Framework;
using EasiCamera.Business;
using EasiCamera.Util;
using static EasiCamera.EC;
using EasiCamera.Control;

namespace EasiCamera.UI
{
    internal class CommonMonitor : SlideMonitor
    {
        public CommonMonitor(ListBox slideListBox)
            : base(slideListBox)
        {
        }

        public override void SwitchOn()
        {
            ImageApi.ImageCaptured += ImageApi_ImageCaptured;
            // SwitchOff removes this handler again, so each SwitchOn adds exactly one subscription.
            BoardApi.Slides.CollectionChanged += Slides_CollectionChanged;
        }

        private void Slides_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The scroll is queued rather than run inside the collection change, so it runs after
            // the handler has returned.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // If the list box has no ScrollViewer in its visual tree yet, the null check skips
                // the scroll.
                SlidelistBox.FindVisualDescendant<ScrollViewer>()?.ScrollToEnd();
            });
        }

        public override void SwitchOff()
        {
            ImageApi.ImageCaptured -= ImageApi_ImageCaptured;
            BoardApi.Slides.CollectionChanged -= Slides_CollectionChanged;
        }

        private void ImageApi_ImageCaptured(object sender, string e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // A capture made while the sidebar is in Sweep status first brings the sidebar
                // back to Normal, selects its picture items and shows it, and only then inserts
                // the slide.
                if (BoardApi.CurrentSidebarStatus == SidebarStatus.Sweep)
                {
                    BoardApi.CurrentSidebarStatus = SidebarStatus.Normal;
                    UiService.SideBarManager.SelectPictureItems();
                    UiService.SideBarManager.ShowSideBar();
                }
                SlideHelper.InsertPictureSlide(new ImageModel(e, ImageOriginalSource.Capture), true);
            });
        }
    }
}
