/*
 * Shows the in-progress tip: the given text with a circle element, whose Percent property is
 * driven by a 0.8-second animation from AdornerHelper.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace EasiCamera.UI
{
    /// <summary>
    ///  处理中动效
    /// </summary>
    internal class EnhanceAnimationAdorner : TextImageAnimationAdorner
    {
        public EnhanceAnimationAdorner(FrameworkElement adornedElement,string text) : base(adornedElement)
        {
            TotalTime = 0.8;
            TipsTextBlock.Text =text;

            DoubleAnimation animation = AdornerHelper.GetDoubleAnimation(TotalTime);
            CirCleAnimationElement element = AdornerHelper.GetCirCleAnimationElement();
            Grid.Children.Add(element);

            Storyboard.Children.Add(animation);
            // HoldEnd keeps Percent at its final value after the animation ends. The base class
            // begins this storyboard on Loaded because it now has a child.
            Storyboard.FillBehavior = FillBehavior.HoldEnd;
            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Percent"));
        }
    }
}
