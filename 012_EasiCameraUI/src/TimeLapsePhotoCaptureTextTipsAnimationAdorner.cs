/*
 * Shows a countdown over the slide view for timed photo capture and takes the picture when it
 * ends. The constructor builds a hint line, a large number and an Exit toolbar, then attaches a
 * keyframe storyboard that starts, along with a stopwatch, once the number becomes visible.
 * Completion runs the capture command and then ExitTimeLapsePhotoCapture, which the Exit button, a
 * camera switch and an app type change also call. Exit stops the countdown, removes the slide
 * view's adorners and restores the main window mode, toolbar and slide operation. The storyboard
 * and stopwatch are static, so the most recent instance's countdown is the one that gets stopped
 * and timed.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Paint;
using Sytazo.Paint.Framework;
using System.Diagnostics.CodeAnalysis;
using EasiCamera.Business;
using Sytazo.Paint.Inks;
using Sytazo.Linq;
using EasiCamera.Util;

namespace EasiCamera.UI
{
    /// <summary>
    /// 定时拍照界面倒计时
    /// </summary>
    sealed class TimeLapsePhotoCaptureTextTipsAnimationAdorner : TipsAnimationAdorner
    {
        /// <summary>
        /// Static so the static exit and completion handlers can reach it; each constructor
        /// replaces it with a new storyboard.
        /// </summary>
        private static Storyboard _storyBoard;

        /// <summary>
        /// Measures time from the countdown start to an Exit press for the exit report; restarted
        /// whenever the countdown begins.
        /// </summary>
        private static Stopwatch _stopwatch;

        /// <summary>
        /// The toolbar comes from a static method because it is passed to the base constructor,
        /// which runs before any instance code.
        /// </summary>
        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        public TimeLapsePhotoCaptureTextTipsAnimationAdorner(FrameworkElement adornedElement, int countDownNum) : base(adornedElement, CreateToolBarPanel())
        {
            _stopwatch = new Stopwatch();
            TextBlock tipsTextBlock = new TextBlock()
            {
                Foreground = Brushes.White,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                FontSize = 30,
                Margin = new Thickness(0, 48, 0, 0),
                Text = Sytazo.Windows.Localization.Lang.Get("Lang.TimeLapsePhotoCapture.CountDownNotice1")
            };

            // Shows the starting number at once; the animation then replaces Text as each second
            // passes.
            TextBlock countdownTextBlock = new TextBlock()
            {
                Foreground = Brushes.White,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                FontSize = 144,
                Margin = new Thickness(0, 94, 0, 0),
                Text = $"{countDownNum}"
            };

            Grid.Children.Add(tipsTextBlock);
            Grid.Children.Add(countdownTextBlock);
            // A camera switch or an app type change ends the countdown without capturing.
            EC.AppConfig.AppTypeChanged += AppConfig_AppTypeChanged;
            EC.CameraApi.CameraSwitched += CameraApi_CameraSwitched;
            // Detaches from the global events, so a later camera switch or app type change no
            // longer reaches this adorner, and halts the shared countdown.
            Unloaded += (sender, args) =>
            {
                _storyBoard?.Stop();
                EC.AppConfig.AppTypeChanged -= AppConfig_AppTypeChanged;
                EC.CameraApi.CameraSwitched -= CameraApi_CameraSwitched;
            };

            AttachCountDownAnimation(countdownTextBlock, countDownNum);
        }

        private void CameraApi_CameraSwitched(object sender, ValueChangeEventArgs<CameraInfo> e)
        {
            ExitTimeLapsePhotoCapture();
        }

        private void AppConfig_AppTypeChanged(object sender, AppTypeChangedArgument e)
        {
            ExitTimeLapsePhotoCapture();
        }

        private static StackPanel CreateToolBarPanel()
        {
            // 放大倍数
            double ratio = (Application.Current.MainWindow.ActualWidth >= 3000 ? 1.5 : 1);
            // On a main window at least 3000 pixels wide, ratio is 1.5, so the Exit button grows
            // from 144x60 with font 20 to 216x90 with font 30.
            StackPanel bottomBarPanel = new StackPanel()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 6),
                Orientation = Orientation.Horizontal
            };

            var button = new Button()
            {
                Width = 144 * ratio,
                Height = 60 * ratio,
                Content = Sytazo.Windows.Localization.Lang.Get("Lang.TimeLapsePhotoCapture.Exit"),
                Style = Application.Current.FindResource("Style.SimpleDisplayToolbarButton") as Style,
                FontSize = 20 * ratio,
            };

            // Captured by both handlers below; it is set once and never reset, so this button can
            // trigger the exit at most once.
            bool exitHandled = false;
            button.Click += new RoutedEventHandler((sender, args) =>
            {
                if (exitHandled)
                    return;
                exitHandled = true;
                _stopwatch.Stop();
                // Elapsed time is truncated to whole seconds before conversion, so 2.9 s is
                // reported as 2.
                EC.EventReporter.ReportEvent("TimeLapsePhotoCapture_Exit", DiagnosticsLog.ConvertCountDownTimeSpan((int)_stopwatch.Elapsed.TotalSeconds));
                ExitTimeLapsePhotoCapture();
            });
            // Stylus input is handled separately from Click, so pen taps exit at once. A pen tap
            // that also raises Click runs the exit and the report only once.
            button.StylusDown += new StylusDownEventHandler((sender, args) =>
            {
                if (exitHandled)
                    return;
                exitHandled = true;
                _stopwatch.Stop();
                EC.EventReporter.ReportEvent("TimeLapsePhotoCapture_Exit", DiagnosticsLog.ConvertCountDownTimeSpan((int)_stopwatch.Elapsed.TotalSeconds));
                ExitTimeLapsePhotoCapture();
            });

            bottomBarPanel.AddToolButton(button);
            return bottomBarPanel;
        }

        /// <summary>
        /// 附加倒计时动画
        /// </summary>
        /// <param name="countdownTextBlock"></param>
        /// <param name="countDownNum">倒计时时长</param>
        /// <param name="isLastFrameToEmpty">是否倒计时最后一帧空白(仅做效果使用)</param>
        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        private static void AttachCountDownAnimation(TextBlock countdownTextBlock, int countDownNum, bool isLastFrameToEmpty = false)
        {
            // Keyframes for countDownNum 3: "3" at 0 s, "2" at 1 s, "1" at 2 s, and a final "1"
            // (or empty) at 3 s, which is also the storyboard duration, so each number stays for
            // one second.
            StringAnimationUsingKeyFrames animation = new StringAnimationUsingKeyFrames();
            animation.KeyFrames.Add(new DiscreteStringKeyFrame($"{countDownNum}", KeyTime.FromTimeSpan(TimeSpan.Zero)));
            for (int index = 1; index < countDownNum; index++)
            {
                animation.KeyFrames.Add(new DiscreteStringKeyFrame($"{countDownNum - index}", KeyTime.FromTimeSpan(TimeSpan.FromSeconds(index))));
            }
            animation.KeyFrames.Add(new DiscreteStringKeyFrame(isLastFrameToEmpty ? string.Empty : "1", KeyTime.FromTimeSpan(TimeSpan.FromSeconds(countDownNum))));

            _storyBoard = new Storyboard
            {
                Duration = new Duration(TimeSpan.FromSeconds(countDownNum))
            };
            // Completion comes only at the end of the full duration and triggers the capture.
            _storyBoard.Completed += StoryBoard_Completed;
            _storyBoard.Children.Add(animation);
            Storyboard.SetTarget(animation, countdownTextBlock);
            Storyboard.SetTargetProperty(animation, new PropertyPath("Text"));
            // Each time the number becomes visible, the countdown begins again from the top and
            // the stopwatch restarts with it; hiding the number stops nothing.
            countdownTextBlock.IsVisibleChanged += (sender, args) =>
            {
                if ((bool) args.NewValue)
                {
                    _stopwatch.Restart();
                    _storyBoard.Begin();
                }
            };
        }

        private static void StoryBoard_Completed(object sender, System.EventArgs e)
        {
            // Captures first, then leaves the countdown view the same way Exit does.
            ECCommands.ExecuteCommand(ECCommands.CaptureImage);
            ExitTimeLapsePhotoCapture();
        }

        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        static void ExitTimeLapsePhotoCapture()
        {
            // Stopping first keeps a running countdown from completing, and so capturing, after an
            // exit.
            _storyBoard?.Stop();
            RemoveTipsAdorner();

            // Makes every ink on the current slide visible again, then returns to the main window
            // module and shows the display toolbar.
            EC.BoardApi.CurrentSlide.Elements.OfType<Ink>().ForEach(x => x.Visibility = Visibility.Visible);
            EC.BoardApi.CurrentFunctionModule = FunctionModule.MainWindow;
            (Application.Current.MainWindow as IUiService).DisplayToolBar.Show();
            // Re-applies the slide operation type currently recorded, then pops the mode cached
            // for that type.
            SlideOperationManager.SwitchSlideOperation(SlideOperationManager.RetrieveCurrentSlideOperationType());
            SlideOperationManager.PopCacheOldModeForCurrentOperationType();
        }

        /// <summary>
        /// 移除定时拍照界面dorner
        /// </summary>
        private static void RemoveTipsAdorner()
        {
            // Acts on every adorner of the slide view box, not only on this countdown.
            SlideViewbox slideViewbox = EC.BoardApi.Board.FindVisualDescendant<SlideViewbox>();
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(slideViewbox);
            var adorners = layer?.GetAdorners(slideViewbox);
            if(adorners == null || !adorners.Any())
                return;

            foreach (var adorner in adorners)
            {
                if (adorner is AnimationAdornerBase animationAdornerBase)
                {
                    // Animated adorners receive the layer and are left to their disappear
                    // animation; any other adorner is removed at once.
                    animationAdornerBase.AdornerLayer = layer;
                    animationAdornerBase.StartDisappearAnimation();
                }
                else
                {
                    layer?.Remove(adorner);
                }
            }
        }
    }
}
