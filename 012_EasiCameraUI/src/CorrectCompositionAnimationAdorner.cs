/*
 * Shows tip text together with a circle control whose Angle property is animated by the inherited
 * storyboard. The inherited Loaded handler starts it, since the storyboard now has a child.
 */
using System.Windows;
using System.Windows.Media.Animation;
using EasiCamera.UI.Controls_;

namespace EasiCamera.UI
{
    class CorrectCompositionAnimationAdorner : TextAndImageAnimationAdorner
    {
        public CorrectCompositionAnimationAdorner(FrameworkElement adornedElement, string text) : base(adornedElement)
        {
            // 实际动画时长为 totalTime * repeatCount = 0.8 * Forever = 无限长
            TotalTime = 0.8;

            TipsTextBlock.Text = text;

            DoubleAnimation angleAnimation = AdornerHelper.GetAngleAnimation(TotalTime);

            CircleAnimationControl circleAnimationControl = AdornerHelper.GetCirCleAnimationControl();
            Grid.Children.Add(circleAnimationControl);

            Storyboard.Children.Add(angleAnimation);
            Storyboard.FillBehavior = FillBehavior.HoldEnd;
            // HoldEnd with Forever makes the 0.8-second angle cycle repeat without end.
            Storyboard.RepeatBehavior = RepeatBehavior.Forever;
            Storyboard.SetTarget(angleAnimation, circleAnimationControl);
            // The animation targets the circle control's Angle property by name.
            Storyboard.SetTargetProperty(angleAnimation, new PropertyPath("Angle"));
        }
    }
}
