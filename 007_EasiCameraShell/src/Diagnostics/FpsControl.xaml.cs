/*
 * Displays a frame-rate readout, an idle-callback rate and the name of the focused element, and
 * slides aside when the pointer nears the top-right of the control. Frames are counted from
 * CompositionTarget.Rendering while the control is loaded. Each frame also queues one
 * ApplicationIdle callback if none is pending, so the idle rate counts how often the dispatcher
 * reaches idle between frames. When EC.App.Ready fires, focus and mouse hooks go on the main
 * window. They then follow the active window through ApplicationWindowMonitor, with a base offset
 * chosen per window type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace EasiCamera.Shell.Diagnostics
{
    internal partial class FpsControl
    {
        private DateTime _renderLastTime;
        private int _renderCount;

        /// <summary>
        /// Cached delegate for OnIdle, so each queued idle callback reuses the same instance.
        /// </summary>
        private readonly Action _idleCounter;
        /// <summary>
        /// True while no idle callback is queued; OnIdle sets it back once the queued callback
        /// runs.
        /// </summary>
        private bool _isIdle = true;
        private DateTime _idleLastTime;
        private int _idleCount;

        private readonly Storyboard _moveStoryboard;
        private double _lastOffset;

        private static readonly Dictionary<Type, string> FocusTargetDictionary = new Dictionary<Type, string>
        {
            {typeof (MainWindow), "主窗口"},
        };

        private static readonly Dictionary<string, string> FocusNameDictionary = new Dictionary<string, string>
        {
            {"MenuButton", "菜单按钮"},
            {"MinimizeButton", "最小化按钮"},
            {"PictureViewButton", "看图按钮"},
            {"MoveButton", "移动按钮"},
            {"AnnotateButton", "批注按钮"},
            {"ColorButton", "调色按钮"},
            {"EraserButton", "橡皮按钮"},
            {"SettingButton", "调整按钮"},
            {"LockButton", "锁定按钮"},
        };

        /// <summary>
        /// Keyed by window type: Item1 and Item2 are the base X and Y translation, and Item3 is the
        /// horizontal slide used when the pointer is in the top-right strip.
        /// </summary>
        private static readonly Dictionary<Type, Tuple<double, double, double>> WindowOffsetDictionary = new Dictionary<Type, Tuple<double, double, double>>
        {
            {typeof (MainWindow), new Tuple<double, double, double>(2, -2, -80)},
        };

        private Tuple<double, double, double> _currentBasicOffset;

        internal FpsControl()
        {
            InitializeComponent();
            _moveStoryboard = (Storyboard)FindResource("MoveStoryboard");
            _idleCounter = OnIdle;

            Loaded += (sender, args) =>
            {
                // Rendering is a static event, so the handler is removed on unload to stop
                // counting while the control is off the visual tree.
                CompositionTarget.Rendering += OnRendering;
                SetFocusText();
            };
            Unloaded += (sender, args) =>
            {
                CompositionTarget.Rendering -= OnRendering;
            };

            EC.App.Ready += (sender, args) =>
            {
                Window window = Application.Current.MainWindow;
                if (window != null)
                {
                    window.GotFocus += OnFocusChanged;
                    window.MouseMove += OnMouseMove;
                    FitWindow(window);

                    ApplicationWindowMonitor.CurrentWindowChanged += delegate (object o, ValueChangeEventArgs<Window> e)
                    {
                        if (e.OldValue != null)
                        {
                            e.OldValue.GotFocus -= OnFocusChanged;
                            e.OldValue.MouseMove -= OnMouseMove;
                        }
                        if (e.NewValue != null)
                        {
                            e.NewValue.GotFocus += OnFocusChanged;
                            e.NewValue.MouseMove += OnMouseMove;
                        }
                        FitWindow(e.NewValue);
                    };
                }
            };
        }

        private void OnRendering(object sender, EventArgs e)
        {
            _renderCount++;

            if (_isIdle)
            {
                _isIdle = false;
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, _idleCounter);
            }

            // Rates are recomputed every 30 frames; 30 frames over 0.5 s shows 60.
            if (_renderCount < 30)
                return;

            TimeSpan interval = DateTime.Now - _renderLastTime;
            _renderLastTime = DateTime.Now;

            RenderText.Text = (_renderCount / interval.TotalSeconds).ToString("N0");
            _renderCount = 0;

            // The idle rate uses its own timestamp but is reset at the same moment, so both
            // figures cover the same span.
            interval = DateTime.Now - _idleLastTime;
            _idleLastTime = DateTime.Now;
            IdleText.Text = (_idleCount / interval.TotalSeconds).ToString("N0");
            _idleCount = 0;
        }

        private void OnIdle()
        {
            _isIdle = true;
            _idleCount++;
        }

        private void OnFocusChanged(object sender, RoutedEventArgs e)
        {
            SetFocusText();
        }

        private void SetFocusText()
        {
            var focusedInputElement = Keyboard.FocusedElement;
            if (focusedInputElement == null)
            {
                FocusText.Text = "null";
                return;
            }

            Type type = focusedInputElement.GetType();
            string s;
            if (FocusTargetDictionary.TryGetValue(type, out s))
            {
                FocusText.Text = s;
                return;
            }
            // A focused element that is neither a mapped type nor a FrameworkElement keeps the
            // previous text.
            if (!(focusedInputElement is FrameworkElement focusedElement))
            {
                return;
            }
            s = focusedElement.Name;
            // An unnamed element falls back to its type name before the name table lookup.
            s = string.IsNullOrEmpty(s) ? type.Name : s;
            FocusText.Text = FocusNameDictionary.TryGetValue(s, out var s1) ? s1 : s;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_currentBasicOffset == null)
                return;
            Point p = e.GetPosition(this);

            // Inside the strip within 200 px of the right edge and above y = 22, the control
            // slides by Item3, which is -80 for MainWindow; elsewhere it returns to 0.
            double offset = p.X >= ActualWidth - 200 && p.Y < 22 ? _currentBasicOffset.Item3 : 0;

            // Only a change of more than 1 restarts the animation, so ordinary pointer movement
            // does not retrigger it.
            if (Math.Abs(offset - _lastOffset) > 1)
            {
                _moveStoryboard.Begin();
                this.OffsetTransform.X = offset;
                _lastOffset = offset;
            }
        }

        private void FitWindow(Window owner)
        {
            Type type = owner.GetType();
            if (WindowOffsetDictionary.TryGetValue(type, out var tuple))
            {
                _currentBasicOffset = tuple;
                BasicTransform.X = tuple.Item1;
                BasicTransform.Y = tuple.Item2;
            }
            else
            {
                // Unknown window types get no base translation.
                BasicTransform.X = 0;
                BasicTransform.Y = 0;
            }
        }
    }
}
