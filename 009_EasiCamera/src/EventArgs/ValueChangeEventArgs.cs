using System;
using System.Windows;

namespace EasiCamera
{
    /// <summary>
    /// 值改变通知
    /// </summary>
    /// <typeparam name="T">参数值类型</typeparam>
    public class ValueChangeEventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// 值改变通知
        /// </summary>
        public ValueChangeEventArgs(T oldValue, T newValue)
        {
            // The values are stored as given; for reference types both may point to the same
            // object.
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// 值改变前
        /// </summary>
        public T OldValue { get; private set; }

        /// <summary>
        /// 值改变后
        /// </summary>
        public T NewValue { get; private set; }
    }

    /// <summary>
    /// 值改变路由事件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ValueChangedRoutedEventArgs<T> : RoutedEventArgs
    {
        /// <summary>
        /// 值改变路由事件
        /// </summary>
        /// <param name="routedEvent">路由事件类型</param>
        /// <param name="oldValue">值改变前</param>
        /// <param name="newValue">值改变后</param>
        public ValueChangedRoutedEventArgs(RoutedEvent routedEvent, T oldValue, T newValue) : base(routedEvent)
        {
            // Same pair as ValueChangeEventArgs, but raised as a WPF routed event with the given
            // RoutedEvent identity.
            OldValue = oldValue;
            NewValue = newValue;
        }
        
        /// <summary>
        /// 值改变前
        /// </summary>
        public T OldValue { get; private set; }

        /// <summary>
        /// 值改变后
        /// </summary>
        public T NewValue { get; private set; }
    }
}
