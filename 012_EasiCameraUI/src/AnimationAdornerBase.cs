/*
 * Adorner base that fades the children of its Grid visuals when it loads, and can fade them out
 * and then remove itself. Subclasses opt in through HasAppearAnimation, HasDisappearAnimation and
 * a TotalTime above 0.01. On Loaded, SetTextBlockAnimation builds two storyboards. The appear one
 * starts at once, and the disappear one is kept until StartDisappearAnimation is called. Removal
 * goes through the AdornerLayer field inherited from EasiCameraAdorner, so it only happens when
 * that field has been set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace EasiCamera.UI
{
    public class AnimationAdornerBase : EasiCameraAdorner
    {
        public AnimationAdornerBase(FrameworkElement adornedElement) : base(adornedElement)
        {
            HasAppearAnimation = false;
            HasDisappearAnimation = false;
            Loaded += AdornerBase_Loaded;
        }

        /// <summary>
        /// Built on load; stays null until then, in which case StartDisappearAnimation removes the
        /// adorner immediately.
        /// </summary>
        private Storyboard _disappearStoryboard;

        /// <summary>
        /// Both flags default to false here, so a subclass must set them after this constructor
        /// runs but before the adorner loads.
        /// </summary>
        protected bool HasAppearAnimation;
        protected bool HasDisappearAnimation;
        /// <summary>
        /// Gate for all animation: at 0.01 or below no child is animated, even when the flags are
        /// set.
        /// </summary>
        protected double TotalTime;
        public Action RemoveSelf;

        private void AdornerBase_Loaded(object sender, RoutedEventArgs e)
        {
            SetTextBlockAnimation(this);
        }

        /// <summary>
        /// Only Grid children of the visual collection are animated; other visual types are
        /// skipped. Each child gets a 0.5 second opacity animation: 0 to 1 for appearing, and 1 to
        /// 0.5 for disappearing.
        /// </summary>
        public void SetTextBlockAnimation(AnimationAdornerBase animationAdornerBase)
        {
            var storyboard = new Storyboard();
            _disappearStoryboard = new Storyboard();

            foreach (Visual visual in animationAdornerBase.VisualCollection)
            {
                var children = (visual as Grid)?.Children;
                if (children != null &&
                    animationAdornerBase.TotalTime > 0.01)
                {
                    foreach (UIElement child in children)
                    {
                        if (HasAppearAnimation)
                        {
                            var doubleAnimation = new DoubleAnimation
                            {
                                Duration = TimeSpan.FromSeconds(0.5),
                                From = 0,
                                To = 1
                            };
                            Storyboard.SetTarget(doubleAnimation, child);
                            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Opacity"));
                            storyboard.Children.Add(doubleAnimation);
                        }
                        if (HasDisappearAnimation)
                        {
                            var doubleAnimation = new DoubleAnimation
                            {
                                Duration = TimeSpan.FromSeconds(0.5),
                                From = 1,
                                To = 0.5
                            };
                            Storyboard.SetTarget(doubleAnimation, child);
                            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("Opacity"));
                            _disappearStoryboard.Children.Add(doubleAnimation);
                            // The handler removes the adorner from its layer once the fade
                            // finishes.
                            _disappearStoryboard.Completed += DisappearStoryboard_Completed;
                        }
                    }
                }
            }

            // Begins even when empty, which has no visible effect.
            storyboard.Begin();
        }

        private void DisappearStoryboard_Completed(object sender, EventArgs e)
        {
            AdornerLayer?.Remove(this);
        }

        public void StartDisappearAnimation()
        {
            // With a prepared fade, restarting the storyboard replays it from the start and
            // removal waits for Completed; otherwise the adorner is removed right away.
            if (HasDisappearAnimation &&
                _disappearStoryboard != null &&
                _disappearStoryboard.Children.Count > 0)
            {
                _disappearStoryboard.Stop();
                _disappearStoryboard.Begin();
                return;
            }

            AdornerLayer?.Remove(this);

        }
    }
}
