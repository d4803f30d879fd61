/*
 * Event-argument types that carry an old and a new value, one for routed events and one for plain
 * events. ApplicationWindowMonitor uses the plain form to report window changes.
 */
using System;
using System.Windows;

namespace EasiCamera.Shell.Diagnostics
{
    public class ValueChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        public ValueChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue) : base(routedEvent)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }

    public class ValueChangeEventArgs<T> : EventArgs
    {
        public ValueChangeEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }

        public T NewValue { get; private set; }
    }
}
