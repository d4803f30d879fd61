/*
 * Lifecycle events with matching flags: IsUiLoaded and IsReady report the states that UiLoaded and
 * Ready signal.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace EasiCamera
{
    public interface IAppLifeCycle
    {
        event EventHandler Activated;

        event EventHandler Deactivated;

        event ExitEventHandler Exit;

        /// <summary>
        /// CancelEventArgs lets a handler set Cancel to ask that closing be stopped.
        /// </summary>
        event EventHandler<CancelEventArgs> OnClosing;

        event EventHandler UiLoaded;

        event EventHandler Ready;

        bool IsReady { get; }

        bool IsUiLoaded { get; }

        bool IsEn5Instance { get; set; }
    }
}
