/*
 * Hosts a video from a local file or an absolute URI inside a board element. It wraps a
 * MediaUriElement and mirrors the player's state in MediaState, Duration, Position and Progress.
 * Setting MediaState drives the rest: it restarts or stops the progress timer, zeroes Position
 * unless the video is playing or paused, toggles the play button and raises MediaStateChanged.
 * Each change to Position recomputes the whole-second Progress. Stop and Close clear the player's
 * Source, and Play resolves it again through ParseSourceAsync, so a stopped video can be replayed.
 * For local files, a thumbnail is built on a worker thread and delivered through GetThumbnail.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Sytazo.IO;
using Sytazo.Paint.Features.Elements;
using Sytazo.Paint.Framework;
using Sytazo.Paint.Framework.Controls;
using Sytazo.Windows.Localization;
using Sytazo.Windows.Media.Controls;
using Sytazo.Windows.Media.MediaPlayers;
using Sytazo.Windows.Threading;
using Path = System.IO.Path;
using EasiCamera.Util;
using Sytazo.MediaUtility;

namespace EasiCamera.Control
{
    /// <summary>
    /// Video.xaml 的交互逻辑
    /// </summary>
    public partial class Video : MultimediaElement
    {
        private PlayState _mediaState = PlayState.Unknown;
        private TimeSpan _duration;
        private TimeSpan _position;
        private TimeSpan _progress;
        /// <summary>
        /// Holds the state captured by OnProgressStartChange, so that OnProgressChangeFinished
        /// resumes only if the video was playing.
        /// </summary>
        private PlayState _oldPlayState;
        private double _volume;
        /// <summary>
        /// While the state is Play, this timer copies the player's position into Position on each
        /// tick.
        /// </summary>
        private readonly DispatcherTimer _setProgressTimer;

        /// <summary>
        /// 当获取到视频缩略图时触发
        /// </summary>
        public EventHandler<string> GetThumbnail;

        public MediaUriElement MediaPlayer { get; private set; }

        /// <summary>
        /// 播放按钮
        /// </summary>
        public InteractiveButton PlayInteractiveButton => PlayButton;

        public string Thumbnail { get; private set;}

        /// <summary>
        /// Media状态已更改事件
        /// </summary>
        public EventHandler<PlayState> MediaStateChanged;

        public Video(string filePath)
        {
            InitializeComponent();

            // 初始化进度计时器
            _setProgressTimer = new DispatcherTimer { Interval = Duration.Ticks > 0 && Duration.Ticks < TimeSpan.TicksPerSecond ? TimeSpan.FromMilliseconds(100) : TimeSpan.FromSeconds(1) };
            _setProgressTimer.Tick += (s, e) => { UpdateCurrentPositionTime(); };

            // Initialize must run before Volume is set, because the Volume setter writes to
            // MediaPlayer.
            Initialize(filePath);
            UpdateCurrentPositionTime();

            // 初始化音量
            Volume = 0.5;

            // 切换页面时，隐藏播放按钮
            EC.BoardApi.CurrentSlideChanged += (sender, args) =>
            {
                // When the new current slide is at index 1 the button is hidden. On any other
                // slide it reappears unless the video is playing.
                if (EC.BoardApi.Slides.IndexOf(args.NewValue) == 1)
                {
                    PlayButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    if (MediaState != PlayState.Play)
                    {
                        PlayButton.Visibility = Visibility.Visible;
                    }
                }
            };
            // 确保在应用程序退出的时候，播放器停止释放对文件的占用
            Unloaded += (sender, args) => { Stop(); };
        }

        /// <summary>
        /// Outside Play and Pause the reported position is zero, so a stopped video shows its
        /// start.
        /// </summary>
        private void UpdateCurrentPositionTime()
        {
            TimeSpan mediaPosition = TimeSpan.Zero;
            if (MediaState == PlayState.Pause || MediaState == PlayState.Play)
            {
                mediaPosition = MediaPlayer.MediaPosition;
            }
            Position = mediaPosition;
        }

        private void Initialize(string filePath)
        {
            // 设置视频的本地或者网络位置
            Source = new Uri(filePath);
            // 检查视频路径是否可用
            CheckSource();

            // The player's initial volume is copied into Volume, and the constructor then
            // overrides it with 0.5.
            MediaPlayer = new MediaUriElement();
            Volume = MediaPlayer.Volume;
            MediaPlayer.UnloadedBehavior = Sytazo.Windows.Media.MediaPlayers.MediaState.Manual;
            MediaPlayer.Source = Source;
            LayoutGrid.Children.Add(MediaPlayer);
            MediaPlayer.MediaOpened += MediaPlayerOnMediaOpened;
            MediaPlayer.MediaEnded += MediaPlayerOnMediaEnded;
            MediaPlayer.MediaFailed += MediaPlayerOnMediaFailed;
            MediaPlayer.StartRendered += MediaPlayerOnStartRendered;

            InitializeVideoThumbnail();
        }

        private void InitializeVideoThumbnail()
        {
            // Thumbnails are made only for file URIs.
            if (!Source.IsFile) return;

            var filePath = Source.OriginalString;

            // The extraction runs on a worker thread. Results and errors are marshalled back to
            // the dispatcher because they touch UI elements.
            Task.Run(() =>
            {
                try
                {
                    OpenState openState = default(OpenState);

                    //缩略图存放在临时目录中
                    var tempPath = System.IO.Path.GetTempPath();
                    //生成随机名称用于视频缩略图存储
                    var outputPath = System.IO.Path.Combine(tempPath, Guid.NewGuid().ToString() + ".jpg");

                    MediaUtil.GetVideoInfoByProcess(filePath, ref openState, 2, outputPath, false);

                    Dispatcher.InvokeAsync(() =>
                    {
                        // The thumbnail is accepted only when extraction reported success and the
                        // output file exists. Otherwise Thumbnail stays unset and GetThumbnail is
                        // not raised.
                        if (openState == OpenState.Success && File.Exists(outputPath))
                        {
                            Thumbnail = outputPath;
                            var img = new BitmapImage(new Uri(Thumbnail));
                            ThumbnailImage.Source = img;
                            ThumbnailImage.Stretch = Stretch.Fill;
                            GetThumbnail?.Invoke(this, Thumbnail);
                        }
                    });
                }
                catch (System.Exception ex)
                {
                    Dispatcher.InvokeAsync(() =>
                    {
                        Log.Error(ex);
                    });
                }
            });
        }

        public PlayState MediaState
        {
            get { return _mediaState; }
            // Runs only on a real change. The order is: progress timer first, then the play
            // button, then property-changed, then MediaStateChanged subscribers.
            set
            {
                if (_mediaState != value)
                {
                    _mediaState = value;
                    UpdateProgress();
                    OnMediaStateChanged();

                    OnPropertyChanged();
                    MediaStateChanged?.Invoke(this, value);
                }
            }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged();
                }
            }
        }

        public double Volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                // No range check is made here. The value is passed straight to the player.
                MediaPlayer.Volume = _volume;
                OnPropertyChanged();
            }
        }

        public TimeSpan Position
        {
            get { return _position; }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    PreprocessProgress();
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Rounds Position to the nearest second, but never up to the last whole second. With
        /// Duration 10 s, 3.7 s gives 4 s, while 9.7 s gives 9 s because 10 is not below 10.
        /// </summary>
        private void PreprocessProgress()
        {
            var currentSeconds = (int)Position.TotalSeconds;
            if (Position.Milliseconds > 500 && currentSeconds + 1 < Duration.TotalSeconds)
            {
                Progress = TimeSpan.FromSeconds(currentSeconds + 1);
            }
            else
            {
                Progress = TimeSpan.FromSeconds(currentSeconds);
            }
        }

        public TimeSpan Progress
        {
            get { return _progress; }
            private set
            {
                if (_progress != value)
                {
                    _progress = value;

                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 更新播放器进度条
        /// 当Media为播放状态时，start计数器开始工作，否则暂停计数器
        /// </summary>
        private void UpdateProgress()
        {
            // The timer is always stopped first, so only the Play state leaves it running.
            _setProgressTimer.Stop();
            if (MediaState == PlayState.Play)
            {
                _setProgressTimer.Start();
                // DispatcherTask also schedules a copy of the player's position into Position, so
                // the bar catches up without waiting for the first tick.
                DispatcherTask.Start(30, () =>
                {
                    Position = MediaPlayer.MediaPosition;
                });
            }
            //如果媒体状态为暂停媒体位置不改变
            if (MediaState != PlayState.Play && MediaState != PlayState.Pause)
            {
                Position = TimeSpan.Zero;
            }
        }

        private void MediaPlayerOnStartRendered(object sender, RoutedEventArgs e)
        {
            // A render that arrives while Unknown or stopped leaves the player hidden.
            if (MediaState == PlayState.Unknown || MediaState == PlayState.Stop)
            {
                return;
            }

            MediaPlayer.Visibility = Visibility.Visible;
        }

        private void MediaPlayerOnMediaFailed(object sender, MediaFailedEventArgs e)
        {
            // On failure, the local file is deleted, the user is told, playback stops and the
            // slide holding this element is removed from the board.
            Log.Error("尝试加载视频文件 " + Source.AbsolutePath + " 失败", e.Exception);
            FileHelper.TryDeleteLocalFile(Source.LocalPath);
            EC.Notification.ShowInfoSmartly(Lang.Get("Lang.FileExplorer.ImportVideoFailed", Path.GetFileName(Source.LocalPath)));
            Stop();
            _setProgressTimer.Stop();
            EC.BoardApi.DeleteSlide(Slide.GetSlide(this));
        }

        private void MediaPlayerOnMediaEnded(object sender, RoutedEventArgs e)
        {
            _setProgressTimer.Stop();
            // Stop sets the state to Stop, which zeroes Position and shows the play button again.
            Stop();
        }

        private void MediaPlayerOnMediaOpened(object sender, RoutedEventArgs e)
        {
            Duration = MediaPlayer.MediaDuration;
            // Play may set the state before the media opens, so the timer is started here if it is
            // not already running.
            if (MediaState == PlayState.Play && !_setProgressTimer.IsEnabled)
            {
                _setProgressTimer.Start();
            }
        }

        public async void Play()
        {
            // Stop and Close clear Source, so the source is resolved again before the player can
            // restart.
            if (MediaPlayer.Source == null || MediaPlayer.MediaState == Sytazo.Windows.Media.MediaPlayers.MediaState.Close)
            {
                MediaPlayer.Source = await ParseSourceAsync(Source);
            }

            // Stop hides the player, so it must be shown again when starting from Stop or Unknown.
            if (MediaState == PlayState.Stop || MediaState == PlayState.Unknown)
            {
                MediaPlayer.Visibility = Visibility.Visible;
            }

            // The state is set before the player starts so the progress timer is running when
            // playback begins.
            MediaState = PlayState.Play;
            MediaPlayer.Play();
        }

        /// <summary>
        /// 播放到指定位置
        /// </summary>
        /// <param name="time"></param>
        public void PlayTo(TimeSpan time)
        {
            // A time below zero or past Duration is ignored.
            if (time > Duration || time < TimeSpan.Zero)
            {
                return;
            }

            if (MediaState != PlayState.Play)
            {
                Play();
            }
            //从这里改变播放进度
            Position = time;
            MediaPlayer.MediaPosition = time;
        }

        public void Pause()
        {
            MediaPlayer.Pause();
            MediaState = PlayState.Pause;
        }

        ///<summary>
        ///停止播放
        ///</summary>
        public void Stop()
        {
            // Clearing Source here is what makes the next Play resolve the source again.
            MediaPlayer.Stop();
            MediaPlayer.Source = null;
            MediaState = PlayState.Stop;
            MediaPlayer.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 停止并关闭播放器
        /// 释放对媒体文件占用
        /// </summary>
        public void Close()
        {
            MediaPlayer.Close();
            MediaState = PlayState.Close;
            MediaPlayer.Source = null;
            MediaPlayer.Visibility = Visibility.Hidden;
        }

        public void UpdateMediaPoisition()
        {
            // From Unknown or Stop, the player is played and paused directly before seeking. This
            // element's MediaState is not changed by that.
            if (MediaState == PlayState.Unknown || MediaState == PlayState.Stop)
            {
                MediaPlayer.Play();
                MediaPlayer.Pause();
            }

            MediaPlayer.MediaPosition = Position;
        }

        /// <summary>
        /// Must be called before OnProgressChangeFinished, which reads the state saved here.
        /// </summary>
        public void OnProgressStartChange()
        {
            _oldPlayState = MediaState;
            if (_oldPlayState == PlayState.Play)
            {
                Pause();
            }
        }

        public void OnProgressChangeFinished()
        {
            // Seeks to the Position set while dragging, then resumes only if the video was playing
            // when the drag began.
            UpdateMediaPoisition();
            if (_oldPlayState == PlayState.Play)
            {
                Play();
            }
        }

        private void CheckSource()
        {
            // A null source or a relative URI throws. An absolute URI that is not a file passes
            // without any existence check.
            if (Source == null)
            {
                throw new NullReferenceException(GetType().Name + " source is null.");
            }

            if (!Source.IsAbsoluteUri)
            {
                throw new FileNotFoundException(GetType().Name + " source file is relative source, not support now");
            }
            // Local files are checked by their local path, whether written as file URIs or plain
            // paths.
            if (Source.IsFile && !File.Exists(Source.LocalPath))
            {
                throw new FileNotFoundException(GetType().Name + " source file is not exists.");
            }
        }

        /// <summary>
        /// 媒体播放器状态该表事件
        /// </summary>
        private void OnMediaStateChanged()
        {
            // On the slide at index 1, the button is left as the slide-change handler set it.
            if (EC.BoardApi.Slides.IndexOf(EC.BoardApi.CurrentSlide) == 1)
            {
                return;
            }
            PlayButton.Visibility = MediaState != PlayState.Play ? Visibility.Visible : Visibility.Hidden;
        }

        private void PlayButton_OnClick(object sender, RoutedEventArgs e)
        {
            Play();
        }
    }
}
