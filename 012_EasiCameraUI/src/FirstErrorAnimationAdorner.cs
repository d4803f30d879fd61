/*
 * Shows the first-level error tip: the localized error text near the top and a wrapping second
 * notice below it. Both sit in the tips grid above the toolbar with the exit button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    /// <summary>
    /// 一级错误动效
    /// </summary>
    internal class FirstErrorAnimationAdorner : ImageEnhanceTextTipsAnimationAdorner
    {
        public FirstErrorAnimationAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            TotalTime = 1.5;
            TipsTextBlock.Text = Lang.Get("Lang.ImageEnhance.FirstErrorNotice1")??"";
            // The first text sits 63 units down and the second block 169 units down, both measured
            // from the top of the tips grid.
            TipsTextBlock.Margin = new Thickness(0,63,0,0);
            TipsTextBlock.HorizontalAlignment = HorizontalAlignment.Center;
            TipsTextBlock.VerticalAlignment = VerticalAlignment.Stretch;

            TextBlock textBlock = new TextBlock
            {
                Foreground = Brushes.White,
                FontSize = 36,
                Margin = new Thickness(0, 169, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                Text =Lang.Get("Lang.ImageEnhance.PrepareSearchNotice2")??"",
                TextWrapping = TextWrapping.Wrap
            };
            

            Grid.Children.Add(textBlock);
        }
    }
}
