// Stand-in for the maker's media player control (Sytazo.Windows.Media, DirectShow playback): only the members EasiCamera calls; it decodes nothing and shows no video, but raises its events as a player with nothing to decode would.
using System;
using System.IO;
using System.Windows;
using Sytazo.Windows.Media.MediaPlayers;

namespace Sytazo.Windows.Media.MediaPlayers
{
    public enum MediaState
    {
        Manual,
        Close
    }

    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}

namespace Sytazo.Windows.Media.Controls
{
    /// <summary>
    /// Plays the media at a URI. With no decoder here, a source is opened, after it is set, by reading
    /// its file: MediaOpened when it can be read, MediaFailed when it can't (or is no file). Play has
    /// nothing to play, so an opened media ends at once (MediaEnded) unless paused or stopped first.
    /// The duration stays zero and the position is only what was set.
    /// </summary>
    public class MediaUriElement : FrameworkElement
    {
        private Uri _source;
        private bool _isOpen;
        private bool _isPlaying;

        public Uri Source
        {
            get => _source;
            set
            {
                _source = value;
                _isOpen = false;
                if (value != null)
                {
                    // Opened after the caller has hooked the events, as a player opens in the background.
                    Dispatcher.BeginInvoke(new Action(() => Open(value)));
                }
            }
        }

        public double Volume { get; set; }

        public MediaState UnloadedBehavior { get; set; }

        public MediaState MediaState { get; private set; }

        public TimeSpan MediaPosition { get; set; }

        public TimeSpan MediaDuration { get; private set; }

        public event RoutedEventHandler MediaOpened;

        public event RoutedEventHandler MediaEnded;

        public event RoutedEventHandler StartRendered;

        public event EventHandler<MediaFailedEventArgs> MediaFailed;

        public void Play()
        {
            _isPlaying = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_isOpen && _isPlaying)
                {
                    _isPlaying = false;
                    MediaEnded?.Invoke(this, new RoutedEventArgs());
                }
            }));
        }

        public void Pause()
        {
            _isPlaying = false;
        }

        public void Stop()
        {
            _isPlaying = false;
        }

        public void Close()
        {
            _isPlaying = false;
            MediaState = MediaState.Close;
        }

        private void Open(Uri source)
        {
            // A source replaced meanwhile is not opened.
            if (source != _source)
            {
                return;
            }
            try
            {
                if (!source.IsFile)
                {
                    throw new NotSupportedException("No decoder for " + source);
                }
                File.OpenRead(source.LocalPath).Dispose();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException)
            {
                MediaFailed?.Invoke(this, new MediaFailedEventArgs(e));
                return;
            }
            _isOpen = true;
            MediaOpened?.Invoke(this, new RoutedEventArgs());
        }
    }
}
