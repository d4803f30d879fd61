/*
 * Hosts the diagnostic controls in an adorner over the active window's content and moves them as
 * the active window changes. Start attaches the default children to the main window. After that,
 * on each CurrentWindowChanged whose new window is at least the main window's minimum size, Detach
 * pulls the children out of the old adorner and Attach re-hosts them in a new one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace EasiCamera.Shell.Diagnostics
{
    internal class DebugUIManager
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently created instance.
        /// </summary>
        internal static DebugUIManager Current { get; private set; }

        internal List<UIElement> Children = new List<UIElement>
        {
            new ExceptionNotificationControl(),
            new FpsControl(),
        };

        private AdornerLayer _layer;
        private PanelAdorner _adorner;

        internal DebugUIManager()
        {
            Current = this;
        }

        private void Attach(Window window, IEnumerable<UIElement> children)
        {
            _layer = AdornerLayer.GetAdornerLayer((Visual)window.Content);
            _adorner = new PanelAdorner((UIElement)window.Content);

            foreach (UIElement child in children)
                _adorner.Children.Add(child);

            // If the content has no adorner layer, the adorner is built but never shown.
            _layer?.Add(_adorner);
        }

        /// <summary>
        /// Children are removed from the old panel before being returned, because a UIElement can
        /// have only one visual parent and Attach adds them to a new panel.
        /// </summary>
        private UIElement[] Detach()
        {
            UIElement[] result = _adorner == null
                                    ? new UIElement[0]
                                    : _adorner.Children.OfType<UIElement>().ToArray();

            if (_adorner != null && _layer != null)
            {
                _layer.Remove(_adorner);
                foreach (UIElement child in result)
                    _adorner.Children.Remove(child);
            }
            _adorner = null;
            _layer = null;
            return result;
        }

        internal void Start()
        {
            ApplicationWindowMonitor.CurrentWindowChanged += delegate (object o, ValueChangeEventArgs<Window> e)
            {
                if (e.NewValue.ActualWidth >= Application.Current.MainWindow.MinWidth &&
                    e.NewValue.ActualHeight >= Application.Current.MainWindow.MinHeight)
                    Attach(e.NewValue, Detach());
            };
            Attach(Application.Current.MainWindow, Children);
        }
    }
}
