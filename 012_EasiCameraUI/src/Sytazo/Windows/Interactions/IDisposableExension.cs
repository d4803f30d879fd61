namespace Sytazo.Windows.Interactions {
    using System;
    using System.Windows;

    /// <summary>
    /// How a drag preview window goes away when it is disposed.
    /// </summary>
    public enum AnimationType {
        None,
        All,
        OnlyOpacity
    }

    /// <summary>
    /// A drag preview that is disposed with an animation; OnDisposed gives its last bounds.
    /// </summary>
    public interface IDisposableExension : IDisposable {
        bool IsDisposing { get; set; }

        event Action<Rect> OnDisposed;
    }
}
