/*
 * Base for toolbar items that stand for a selectable mode. It adds a bindable checked flag and a
 * Mode that starts as a NoMode instance, which subclasses replace through the protected setter.
 */
using System.Windows;
using Sytazo.Paint.Framework;

namespace EasiCamera
{
    public abstract class DisplayModeToolBarItem : DisplayToolBarItem
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(DisplayModeToolBarItem),
                new PropertyMetadata(false));

        public bool IsChecked
        {
            get => (bool) GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public Mode Mode { get; protected set; } = new NoMode();

        /// <summary>
        /// Passes false to the base, so InitDisplayToolBarUiItems never appends a divider after a
        /// mode item.
        /// </summary>
        protected DisplayModeToolBarItem() : base(false)
        { }
    }
}
