/*
 * Shows a two-line prompt centred on a mask panel built for the adorned element, without using the
 * shared tips grid. The first line is made of three localized runs, the middle one at size 48
 * between two runs at size 36, separated by four spaces each. The second line is a size-36 notice
 * placed 40 units below. The mask grid is the only visual this adorner adds.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace EasiCamera.UI
{
    class PrepareSearchCompositionAnimationAdorner : AnimationAdornerBase
    {
        public PrepareSearchCompositionAnimationAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            // Only sets the base class duration; no storyboard is built here.
            TotalTime = 1.5;

            List<Inline> inlines = new List<Inline>()
            {
                new Run(Sytazo.Windows.Localization.Lang.Get("Lang.ScanComposition.Please")){FontSize = 36},
                new Run("    "),
                new Run(Sytazo.Windows.Localization.Lang.Get("Lang.ScanComposition.Composition")){FontSize = 48},
                new Run("    "),
                new Run(Sytazo.Windows.Localization.Lang.Get("Lang.ScanComposition.Notice")){FontSize = 36}
            };

            TextBlock firstTextBlock = new TextBlock()
            {
                Foreground = Brushes.White,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            };
            // The runs carry their own font sizes, so this text block sets none.
            firstTextBlock.Inlines.AddRange(inlines);

            TextBlock secondTextBlock = new TextBlock()
            {
                Foreground = Brushes.White,
                FontSize = 36,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                Margin = new System.Windows.Thickness(0, 40, 0, 0),
                Text = Sytazo.Windows.Localization.Lang.Get("Lang.ImageEnhance.PrepareSearchNotice2") ?? ""
            };

            StackPanel tipsPanel = new StackPanel()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Orientation = Orientation.Vertical
            };

            tipsPanel.Children.Add(firstTextBlock);
            tipsPanel.Children.Add(secondTextBlock);

            // The prompt panel becomes the mask grid's child and so draws above the mask.
            Grid maskGrid = MaskCommondPanel.CreateMaskPanel(adornedElement,0.4,0.9);

            maskGrid.Children.Add(tipsPanel);
            VisualCollection.Add(maskGrid);
        }
    }
}
