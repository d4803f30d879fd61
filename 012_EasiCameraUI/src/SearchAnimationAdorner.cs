/*
 * Shows the search text at the bottom of the tips grid and lets AdornerHelper.SetSearchStoryBoard
 * animate the tips image. The base begins that storyboard on Loaded when it has children.
 */
using System.Windows;
using System.Windows.Controls;
using Sytazo.Windows.Localization;

namespace EasiCamera.UI
{
    internal class SearchAnimationAdorner : TextImageAnimationAdorner
    {
        public SearchAnimationAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            TipsTextBlock.Text = Lang.Get("Lang.ImageEnhance.SearchNotice1")??"";
            TipsTextBlock.VerticalAlignment = VerticalAlignment.Bottom;
            TipsTextBlock.Margin = new Thickness(0,0,0,51);

            AdornerHelper.SetSearchStoryBoard(Storyboard, TipsImage);
        }
    }
}
