// Stand-in for the maker's media player control (Sytazo.Windows.Media, DirectShow playback): only the members EasiCamera calls; it decodes nothing and shows no video.
using System;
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
    /// Plays the media at a URI. With no decoder here, nothing opens: the events are never raised,
    /// the duration stays zero and the position is only what was set.
    /// </summary>
    public class MediaUriElement : FrameworkElement
    {
        public Uri Source { get; set; }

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
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        public void Close()
        {
            MediaState = MediaState.Close;
        }
    }
}
