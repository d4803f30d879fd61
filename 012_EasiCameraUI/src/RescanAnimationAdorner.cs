/*
 * Shows a five-second countdown over the image-enhance mask with a localized rescan notice, then
 * starts image enhance again. The countdown is a key-frame animation on the number's Text. Its
 * storyboard begins each time the number becomes visible and stops when the adorner unloads. On
 * completion, it restarts ImageEnhanceService with its current image types.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Windows.Localization;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    internal class RescanAnimationAdorner : AnimationAdornerBase
    {
        public RescanAnimationAdorner(FrameworkElement adornedElement) : base(adornedElement)
        {
            TotalTime = 5;
            // The initial Text shows 5 until the storyboard begins. TotalTime is later cast to int
            // to give the number of seconds counted.
            TextBlock countDownTextBlock = new TextBlock
            {
                Foreground = Brushes.White,
                FontSize = 128,
                HorizontalAlignment = HorizontalAlignment.Center,
                Text = $"{TotalTime}"
            };
            
            TextBlock tipsTextBlock = new TextBlock
            {
                Foreground = Brushes.White,
                FontSize = 48,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 39, 0, 0),
                Text = Lang.Get("Lang.ImageEnhance.RescanNotice1") ?? ""
            };

            StackPanel panel = new StackPanel
            {
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Orientation = Orientation.Vertical
            };
            panel.Children.Add(countDownTextBlock);
            panel.Children.Add(tipsTextBlock);

            Grid maskGrid = MaskCommondPanel.CreateImageEnhancePanel(adornedElement);
            maskGrid.Children.Add(panel);
            VisualCollection.Add(maskGrid);

            //添加倒计时动画
            AttachCountDownAnimation(countDownTextBlock, (int) TotalTime);
        }

        private void AttachCountDownAnimation(TextBlock countdownTextBlock, int countDownNum, bool isLastFrameToEmpty = false)
        {
            var animationUsingKeyFrames = new StringAnimationUsingKeyFrames();

            // With countDownNum 5, the frames are 5 at 0 s, 4 at 1 s, 3 at 2 s, 2 at 3 s and 1 at
            // 4 s, then the last frame at 5 s.
            animationUsingKeyFrames.KeyFrames.Add(new DiscreteStringKeyFrame($"{countDownNum}",
                KeyTime.FromTimeSpan(TimeSpan.Zero)));
            for (int i = 1; i < countDownNum; i++)
            {
                animationUsingKeyFrames.KeyFrames.Add(new DiscreteStringKeyFrame($"{(countDownNum - i)}",
                    KeyTime.FromTimeSpan(TimeSpan.FromSeconds(i))));
            }
            // The last frame keeps 1 by default, or clears the text when isLastFrameToEmpty is
            // true. Its time equals the storyboard duration, so it appears as the storyboard
            // completes.
            animationUsingKeyFrames.KeyFrames.Add(new DiscreteStringKeyFrame(isLastFrameToEmpty? string.Empty:"1",
                KeyTime.FromTimeSpan(TimeSpan.FromSeconds(countDownNum))));

            Storyboard storyBoard = new Storyboard() { Duration = new Duration(TimeSpan.FromSeconds(countDownNum)) };
            // Stopping on Unloaded keeps a removed adorner from reaching Completed and starting
            // enhance.
            Unloaded += (sender, args) => { storyBoard.Stop(); };
            storyBoard.Completed += StoryBoard_Completed;
            storyBoard.Children.Add(animationUsingKeyFrames);
            Storyboard.SetTarget(animationUsingKeyFrames, countdownTextBlock);
            Storyboard.SetTargetProperty(animationUsingKeyFrames, new PropertyPath(TextBlock.TextProperty));
            countdownTextBlock.IsVisibleChanged += (sender, args) =>
            {
                // Visibility is the trigger, so hiding the number and showing it again restarts
                // the countdown from 5.
                if ((bool) args.NewValue)
                {
                    storyBoard.Begin();
                }
            };
        }

        private void StoryBoard_Completed(object sender, EventArgs e)
        {
            EC.ImageEnhanceService.Start(EC.ImageEnhanceService.CurrentEnhanceImageTypes);
        }
    }
}
