/*
 * Shows the prepare-search notice: two localized lines at sizes 48 and 36, with 40 units between
 * them. They are centred in a stack panel placed on the image-enhance mask grid that
 * MaskCommondPanel builds for the adorned element. It derives straight from AnimationAdornerBase,
 * so unlike the tips adorners it has no toolbar and no tips grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    internal class PrepareSearchAnimationAdorner : AnimationAdornerBase
    {
        public PrepareSearchAnimationAdorner(FrameworkElement adornedElement):base(adornedElement)
        {
            TotalTime = 1.5;
            TextBlock firstTextBlock = new TextBlock
            {
                Foreground = Brushes.White,
                FontSize = 48,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text=Lang.Get("Lang.ImageEnhance.PrepareSearchNotice1")??""
            };
            
            TextBlock secondTextBlock = new TextBlock
            {
                Foreground = Brushes.White,
                FontSize = 36,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 40, 0, 0),
                Text = Lang.Get("Lang.ImageEnhance.PrepareSearchNotice2") ?? ""
            };

            StackPanel panel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Orientation = Orientation.Vertical
            };
            panel.Children.Add(firstTextBlock);
            panel.Children.Add(secondTextBlock);
            
            Grid maskGrid = MaskCommondPanel.CreateImageEnhancePanel(adornedElement);
            maskGrid.Children.Add(panel);

            // The mask grid, holding the text panel, becomes the adorner's visual.
            VisualCollection.Add(maskGrid);
        }
    }
}
