/*
 * Presentation-mode sidebar item that switches the sidebar to Export. It builds its own
 * icon-and-text content from application resources. It enables itself once there is more than one
 * slide.
 */
using Sytazo.Paint.Framework;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace EasiCamera.UI {
    public class MoreDisplayToolBarItem : SidebarToolBarItem {

        public MoreDisplayToolBarItem() : base(false, ItemType.IconText) {

            SidebarStatus = SidebarStatus.Hidden | SidebarStatus.Normal;
            SortHint = 231;

            FunctionModule = FunctionModule.Presentation;

            // FindResource throws if a key is missing. A resource of the wrong type becomes null
            // through the as cast.
            var icon = new Path {
                Data = System.Windows.Application.Current.FindResource(IconKey) as Geometry,
                Fill = System.Windows.Application.Current.FindResource("TextMediumBrush") as SolidColorBrush,
                Stretch = Stretch.Uniform,
                Margin = new Thickness(0,0,5,0)
            };

            var stackPanel = new StackPanel {
                HorizontalAlignment = HorizontalAlignment.Center,
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(15, 0, 15, 0)
            };
            // Text is copied once here, so later changes to Text do not update the label.
            var textBlock = new TextBlock {
                Text = Text,
                Foreground = System.Windows.Application.Current.FindResource("TextMediumBrush") as SolidColorBrush,
                FontSize = 16
            };

            stackPanel.Children.Add(icon);
            stackPanel.Children.Add(textBlock);
            this.Content = stackPanel;

            // The item stays disabled until the first slide change.
            IsEnabled = false;
            EC.BoardApi.Slides.CollectionChanged += Slides_CollectionChanged;
        }

        /// <summary>
        /// Unlike the other slide handlers, this one ignores the function module: 1 slide disables
        /// the item and 2 enable it.
        /// </summary>
        private void Slides_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            IsEnabled = EC.BoardApi.SlideCount > 1;
        }

        protected override void OnNormalClick(object sender, RoutedEventArgs e) {
            base.OnNormalClick(sender, e);
            EC.BoardApi.CurrentSidebarStatus = SidebarStatus.Export; 
        }
    }
}
