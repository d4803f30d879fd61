/*
 * Code-behind for a play/pause, progress and volume overlay bound to one Video. SetVideo must run
 * before any handler, because every handler dereferences _video. Play-state changes drive a
 * two-second one-shot timer that hides the overlay during playback. Mouse drags go through the
 * slider's DragStarted/DragCompleted handlers. Touch is handled separately by stylus down/move/up
 * handlers that map the touch X to a position or volume. Every drag or touch stops the hide timer,
 * and its release restarts the timer only while the video is playing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using EasiCamera.Control;

namespace EasiCamera.UI
{
    /// <summary>
    /// 媒体播放编辑控件
    /// </summary>
    public partial class MediaEditor
    {
        /// <summary>
        /// 视频
        /// </summary>
        private Video _video;

        /// <summary>
        /// 进度调节条是否按下
        /// </summary>
        private bool _isProgressSliderPress;

        /// <summary>
        /// 音量调节条是否按下
        /// </summary>
        private bool _isVolumeSliderPress;

        /// <summary>
        /// 定时器，用于定时隐藏媒体编辑控件
        /// </summary>
        private DispatcherTimer _hideMediaEditorTimer;

        public MediaEditor()
        {
            InitializeComponent();
            // The overlay hides two seconds after the timer starts; the tick stops the timer, so
            // each Start yields at most one hide.
            _hideMediaEditorTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            _hideMediaEditorTimer.Tick += (sender, args) =>
            {
                Visibility = Visibility.Hidden;
                _hideMediaEditorTimer.Stop();
            };

            // Registered with handledEventsToo = true so the handler still runs after the Slider
            // marks the mouse-down as handled.
            PlayProgressSlider.AddHandler(PreviewMouseLeftButtonDownEvent,
                new MouseButtonEventHandler(OnProgressSliderPreviewLeftButtonDown), true);
        }

        /// <summary>
        /// 进度条鼠标按下
        /// </summary>
        private void OnProgressSliderPreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Runs on every left press on the progress bar, including a click on the track without
            // a drag.
            _video.UpdateMediaPoisition();
        }

        public Video Video => _video;

        /// <summary>
        /// 外部menu给控件设置video
        /// </summary>
        /// <param name="video"></param>
        public void SetVideo(Video video)
        {
            _video = video;
            // The subscription is added on each call and never removed here.
            _video.MediaStateChanged += MediaStateChanged;

            // XAML bindings in this control resolve against the video, so they change together
            // with SetVideo.
            DataContext = _video;
        }

        /// <summary>
        /// 视频播放状态改变
        /// </summary>
        private void MediaStateChanged(object sender, PlayState e)
        {
            if (e == PlayState.Play)
            {
                // 播放中，定时隐藏播放控件
                _hideMediaEditorTimer.Start();
            }
            else
            {
                _hideMediaEditorTimer.Stop();
                // When paused or stopped, the overlay reappears only if the current slide still
                // holds a Video element, so it stays hidden once the video has left the slide.
                if(EC.BoardApi.CurrentSlide.Elements.OfType<Control.Video>().Any())
                    Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 播放暂停按钮被点击，更新视频状态
        /// </summary>
        private void PlayOrPauseButton_OnClick(object sender, RoutedEventArgs e)
        {
            PlayOrPause();
        }

        /// <summary>
        /// 播放/暂停视频
        /// </summary>
        private void PlayOrPause()
        {
            // Only the Play state pauses; every other state, including paused or stopped, starts
            // playback.
            if (_video.MediaState == PlayState.Play)
            {
                _video.Pause();
            }
            else
            {
                _video.Play();
            }
        }

        /// <summary>
        /// 进度条鼠标按住拉动事件
        /// </summary>
        private void ProgressSlider_OnDragStarted(object sender, DragStartedEventArgs e)
        {
            // Stopping the timer keeps the overlay visible while the thumb is held.
            _video.OnProgressStartChange();
            // 拉动进度条
            _hideMediaEditorTimer.Stop();
        }

        /// <summary>
        /// 进度条鼠标拉动结束松开事件
        /// </summary>
        private void ProgressSlider_OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The timer restarts only if playback is running, so a paused video keeps the controls
            // on screen.
            _video.OnProgressChangeFinished();
            // 进度条拉动结束
            if (_video.MediaState == PlayState.Play)
            {
                _hideMediaEditorTimer.Start();
            }
        }

        /// <summary>
        /// 设为原始的Style，使PressThumb控件失效，仅仅用于触摸设备。解决点击进度条的位置进度条不会改变问题。重写触摸事件，使之正常运行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayProgressSlider_OnPreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            // The flag gates StylusMove so that moving a pen across the slider without first
            // pressing on it changes nothing.
            _isProgressSliderPress = true;
            // 拉动进度条
            _hideMediaEditorTimer.Stop();
        }

        private void PlayProgressSlider_OnStylusMove(object sender, StylusEventArgs e)
        {
            if (_isProgressSliderPress)
            {
                // The touch X is shifted left by 9 before scaling. Example: touch X 109 on a
                // 200-wide slider gives 100, and 100/200 of a 60 s video seeks to 30 s.
                double mouseX = e.GetPosition(PlayProgressSlider).X - 9;
                // Touches outside 0..ActualWidth after the shift are ignored rather than clamped.
                if (mouseX >= 0 && mouseX <= PlayProgressSlider.ActualWidth)
                {
                    // 使视频跳转至点击位置，该值为触摸的x坐标
                    _video.Position = TimeSpan.FromSeconds(mouseX / PlayProgressSlider.ActualWidth * _video.Duration.TotalSeconds);
                    _video.UpdateMediaPoisition();
                }
            }
        }

        private void PlayProgressSlider_OnStylusUp(object sender, StylusEventArgs e)
        {
            _isProgressSliderPress = false;
            // 进度条拉动结束
            if (_video.MediaState == PlayState.Play)
            {
                _hideMediaEditorTimer.Start();
            }
        }

        /// <summary>
        /// 设为原始的Style，使PressThumb控件失效，仅仅用于触摸设备。解决点击音量条的位置调节条不会改变问题。重写触摸事件，使之正常运行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VolumeSlider_OnStylusDown(object sender, StylusDownEventArgs e)
        {
            _isVolumeSliderPress = true;
            //拉动调节音量
            _hideMediaEditorTimer.Stop();
        }

        /// <summary>
        /// Touch handling mirrors the progress slider, but writes volume instead of position.
        /// </summary>
        private void VolumeSlider_OnStylusMove(object sender, StylusEventArgs e)
        {
            if (_isVolumeSliderPress)
            {
                // Same shift of 9 as the progress slider. Example: X 59 on a 100-wide slider gives
                // 50, volume 0.5.
                double mouseX = e.GetPosition(VolumeSlider).X - 9;
                if (mouseX >= 0 && mouseX <= VolumeSlider.ActualWidth)
                {
                    //使视频音量调节至当前点击位置，该值为触摸的x坐标
                    _video.Volume = mouseX / VolumeSlider.ActualWidth * 1;
                }
            }
        }

        private void VolumeSlider_OnStylusUp(object sender, StylusEventArgs e)
        {
            _isVolumeSliderPress = false;
            //音量调节条进度条拉动结束
            if (_video.MediaState == PlayState.Play)
            {
                _hideMediaEditorTimer.Start();
            }
        }

    }
}
