/*
 * Shows board slides as SlideItems in SlideListBox and keeps its ObservableCollection in step with
 * BoardApi's insert and delete events. On first load it rebuilds the collection from
 * BoardApi.Slides, skipping the first three slides and any slide holding a
 * WirelessCameraVisualBrush, binds it, and subscribes to board events. Inserted slides are
 * appended with only the brush filter, and deleted slides are removed by matching their Slide. It
 * also scrolls the selected item into view on request and plays an emphasis animation once for
 * each flagged slide.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Sytazo.Linq;
using Sytazo.Paint.Framework;
using EasiCamera.Business;
using EasiCamera.Control.Elements_;
using static EasiCamera.EC;

namespace EasiCamera.UI
{
    /// <summary>
    /// SlideManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class SlideManagerView : UserControl
    {
        /// <summary>
        /// Stays null in design mode, because the constructor returns before creating it.
        /// </summary>
        public ObservableCollection<SlideItem> SlideItmes { get; }

        public SlideManagerView()
        {
            InitializeComponent();
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                return;
            }
            SlideItmes = new ObservableCollection<SlideItem>();
            Loaded += SlideManagerView_Loaded;
        }

        private void SlideManagerView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooking the handler makes the rebuild and subscriptions run once per instance,
            // even if Loaded fires again after the view is re-added to the visual tree.
            Loaded -= SlideManagerView_Loaded;
            SlideItmes.Clear();
            BoardApi.Slides.ForEach(x =>
            {
                // Example: with five board slides, only those at indexes 3 and 4 can become items.
                if (BoardApi.Slides.IndexOf(x) < 3)
                {
                    return;
                }

                if (x.Elements.Any(element => element is WirelessCameraVisualBrush))
                {
                    return;
                }

                SlideItmes.Add(SlideHelper.CreateSlideItem(x));
            });
            SlideListBox.ItemsSource = SlideItmes;

            // Each handler is removed before it is added, so it is attached at most once.
            BoardApi.SlidesInserted -= BoardApi_SlidesInserted;
            BoardApi.SlidesInserted += BoardApi_SlidesInserted;

            BoardApi.SlidesDeleted -= BoardApi_SlidesDeleted;
            BoardApi.SlidesDeleted += BoardApi_SlidesDeleted;

            BoardApi.TryToSetSelectedItemVisible -= BoardApi_TryToSetSelectedItemVisible;
            BoardApi.TryToSetSelectedItemVisible += BoardApi_TryToSetSelectedItemVisible;
        }

        private void BoardApi_SlidesDeleted(object sender, SlidesEventArgs e)
        {
            e.Slides.ForEach(x =>
            {
                // A deleted slide that never got an item gives null. Remove(null) then finds
                // nothing and leaves the collection unchanged.
                var slideItem = SlideItmes.FirstOrDefault(s => s.Slide.Equals(x));
                SlideItmes.Remove(slideItem);
            });
        }

        private void BoardApi_TryToSetSelectedItemVisible(object sender, EventArgs e)
        {
            // Nothing is done while a contrast view session is active.
            if (EC.ContrastViewService.CurrentSession != null)
            {
                return;
            }

            // A Sweep sidebar is returned to Normal and shown before scrolling, so the list is
            // visible.
            if (BoardApi.CurrentSidebarStatus == SidebarStatus.Sweep)
            {
                BoardApi.CurrentSidebarStatus = SidebarStatus.Normal;
                UiService.SideBarManager.ShowSideBar();
            }

            if (SlideListBox.SelectedItem != null)
            {
                SlideListBox.ScrollIntoView(SlideListBox.SelectedItem);
            }
        }

        private void BoardApi_SlidesInserted(object sender, SlidesEventArgs e)
        {
            // New items go to the end of the collection, not to the slide's board position, and
            // the index filter used on load is not applied.
            e.Slides.ForEach(x =>
            {
                if (x.Elements.Any(element => element is WirelessCameraVisualBrush))
                {
                    return;
                }

                SlideItmes.Add(SlideHelper.CreateSlideItem(x));
            });
        }

        /// <summary>
        /// Runs for each item template's root grid. It plays the emphasis animation only for slides
        /// flagged with HasAnimation, then clears the flag so a recreated container does not replay
        /// it.
        /// </summary>
        private void RootGrid_OnLoaded(object sender, RoutedEventArgs e)
        {
            var rootGrid = sender as Grid;
            if (rootGrid != null)
            {
                var item = rootGrid.DataContext as SlideItem;
                if (item != null && SlideItem.GetHasAnimation(item.Slide))
                {
                    var border = rootGrid.FindName("FrontSlideBorder") as Border;
                    var whiteBorder = rootGrid.FindName("WhiteSlideBorder") as Border;
                    // This shared field is overwritten by each item that animates, so it holds the
                    // storyboard of the latest one.
                    _slideEmphasizeEffectStoryboard = rootGrid.FindResource("SlideEnphasizeEffectStoryBoard") as Storyboard;
                    if (border == null || _slideEmphasizeEffectStoryboard == null)
                    {
                        return;
                    }
                    border.Visibility = Visibility.Visible;
                    // Once the storyboard ends, the front border's visibility follows the white
                    // border's visibility through a binding.
                    _slideEmphasizeEffectStoryboard.Completed += (xx, yy) =>
                    {
                        var binding = new Binding
                        {
                            Path = new PropertyPath("Visibility"),
                            Source = whiteBorder
                        };
                        border.SetBinding(VisibilityProperty, binding);
                    };
                    _slideEmphasizeEffectStoryboard.Begin();
                    SlideItem.SetHasAnimation(item.Slide, false);
                }
            }
        }

        private Storyboard _slideEmphasizeEffectStoryboard;
    }
}
