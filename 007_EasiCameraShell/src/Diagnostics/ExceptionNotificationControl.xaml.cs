/*
 * Shows a toast that summarises exceptions reported through OnFirstChanceException, grouped by
 * type and message, with a detail list the user can toggle by clicking. Its XAML is loaded only
 * when EC.App.Ready fires; until then exceptions are just recorded. At that point the toast shows
 * either the elapsed milliseconds from the application's Stopwatcher, with a remark from a
 * threshold table, or the number of exceptions recorded so far. Three flags drive its lifecycle:
 * _isInitialized after loading, _isLoaded while shown, and _isClosing while the unload animation
 * runs. When that animation completes, the list is cleared and the flags are reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sytazo.Diagnostics.Annotations;
using Sytazo.Linq;

namespace EasiCamera.Shell.Diagnostics
{
    internal partial class ExceptionNotificationControl
    {
        private bool _isInitialized;
        private bool _isLoaded;
        private bool _isClosing;

        /// <summary>
        /// The newest distinct exception sits at index 0, and each entry keeps its own repeat
        /// count.
        /// </summary>
        private readonly ObservableCollection<ExceptionViewModel> _exceptions =
            new ObservableCollection<ExceptionViewModel>();

        /// <summary>
        /// Total of all repeat counts, not the number of entries: two entries with counts 3 and 1
        /// give 4.
        /// </summary>
        private int Count => _exceptions.Aggregate(0, (i, model) => i + model.Count);

        public ExceptionNotificationControl()
        {
            EC.App.Ready += App_Ready;
        }

        internal void OnFirstChanceException(Exception ex, bool isFatal = false)
        {
            Type exType = ex.GetType();
            string exMessage = ex.Message;

            // Exceptions match only when both the runtime type and the message are equal. A match
            // just bumps its count, so the list holds one entry per distinct pair.
            ExceptionViewModel model = _exceptions.FirstOrDefault(x => x.Exception.GetType() == exType && x.Exception.Message == exMessage);
            if (model == null)
            {
                _exceptions.Insert(0, new ExceptionViewModel(ex));
            }
            else
            {
                model.Count++;
            }

            // Builds the toast text from the totals. It is deferred into a lambda because the
            // named elements exist only after InitializeComponent.
            Action action = () =>
            {
                int n = Count;

                TitleTextBox.Text = "EasiNote 发生了" + (n > 1 ? " " + n + " 次" : "") + (isFatal ? "致命" : string.Empty) + "异常";

                if (isFatal)
                {
                    TipIcon.Fill = Brushes.Red;
                }

                // First() is the newest entry, because new entries are inserted at index 0.
                ContentTextBox.Text = _exceptions.First().TypeName + (n > 1 ? " 等。" : "")
                                      + Environment.NewLine + "点击此处查看。如需查看内部异常，请向下滚动。";
            };

            // Initialized but not showing, whether never shown or already closed: refresh the text
            // and run Show.
            if (_isInitialized && !_isLoaded)
            {
                action();
                Show();
                return;
            }

            // Closing: refresh the text and replay the load animation over the unload one, without
            // calling Show, so the flags are left as they are.
            if (_isLoaded && _isClosing)
            {
                action();
                ((Storyboard)FindResource("LoadStoryboard")).Begin();
                return;
            }

            // Already visible: only refresh the text. Before initialization none of these branches
            // run, so the exception is only recorded.
            if (_isLoaded)
            {
                action();
            }
        }

        private void App_Ready(object sender, EventArgs e)
        {
            // 懒加载

            InitializeComponent();

            ExceptionListBox.ItemsSource = _exceptions;

            _isInitialized = true;

            string title = null;
            string text = null;

            // Exceptions recorded before loading decide which summary is shown.
            int i = Count;

            if (i == 0)
            {
                long timing = ((App)Application.Current).Stopwatcher.ElapsedMilliseconds;
                title = "本次启动热耗时 " + timing + " 毫秒";
                // Walks the table in enumeration order and takes the first key above the elapsed
                // time. The keys are listed in ascending order and end with long.MaxValue, so any
                // timing finds a remark; for 850 ms the entry keyed 900 is chosen.
                foreach (KeyValuePair<long, string> pair in StartupTimeTipDictionary)
                {
                    if (timing < pair.Key)
                    {
                        text = pair.Value;
                        break;
                    }
                }
            }
            else
            {
                switch (i)
                {
                    case 1:
                        title = "启动期间只发生了 1 次异常";
                        text = "你击败了全国 90% 的开发者，请继续保持！";
                        break;
                    case 2:
                    case 3:
                        title = "启动期间发生了 " + i + " 次异常";
                        // The digit is followed by a literal 0, so 2 gives 80 and 3 gives 70.
                        text = "你击败了全国 " + (10 - i) + "0% 的开发者，请继续保持！";
                        break;
                    case 4:
                    case 5:
                        title = "启动期间发生了 " + i + " 次异常";
                        // 4 gives 57 and 5 gives 38.
                        text = "你只击败了全国 " + ((7 - i) * 19).ToString("####") + "% 的开发者，建议优化！";
                        break;
                    case 6:
                    case 7:
                    case 8:
                    case 9:
                    case 10:
                        title = "启动期间居然发生了 " + i + " 次异常";
                        // The "####" format rounds to a whole number: 6 gives 19.8, shown as 20,
                        // and 10 gives 6.6, shown as 7.
                        text = "你在全国开发者中排名 " + ((12 - i) * 3.3).ToString("####") + "%，请立即优化！";
                        break;
                    default:
                        title = "启动期间居然发生了 " + i + " 次异常";
                        // Integer division: 11 gives 4. Above 50 the quotient is 0, which "####"
                        // renders as an empty string.
                        text = "你在全国开发者中处于垫底的 " + (50 / i).ToString("####") + "%，再不优化就废了！";
                        break;
                }

                // Last() is the oldest distinct exception, since new entries go to the front.
                text += Environment.NewLine + _exceptions.Last().TypeName + " 等。";
            }

            TitleTextBox.Text = title;
            ContentTextBox.Text = text;

            Show();
        }

        [DebuggerStepThrough]
        private void Show()
        {
            _isLoaded = true;
            // With _isClosing cleared, later exceptions take the refresh-only branch while the
            // toast is visible.
            _isClosing = false;
            ((Storyboard)FindResource("LoadStoryboard")).Begin();
        }

        private void Hide()
        {
            _isLoaded = false;
            _isClosing = false;
            // Resets the icon colour that a fatal exception turned red.
            TipIcon.Fill = Brushes.Green;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            _isClosing = true;
            ((Storyboard)FindResource("UnloadStoryboard")).Begin();
        }

        private void UnloadStoryboard_Completed(object sender, EventArgs e)
        {
            // Clearing here, after the animation, means the next exception starts a fresh count
            // and shows the toast again through the initialized-but-not-loaded branch.
            _exceptions.Clear();
            DetailPanel.Visibility = Visibility.Collapsed;
            Hide();
        }

        private void OnMouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void ToastPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ToastPanel.CaptureMouse();
            PerformPressing();
        }

        private void ToastPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Capture state is read before release, so a click counts only if the press began on
            // the panel.
            bool wasCaptured = ToastPanel.IsMouseCaptured;
            PerformReleasing();
            ToastPanel.ReleaseMouseCapture();

            if (wasCaptured)
            {
                // Hit test against a rectangle from the panel's origin, using the panel's width
                // and the whole control's height; releasing outside it cancels the click.
                if (new Rect(new Size(ToastPanel.ActualWidth, ActualHeight)).Contains(e.GetPosition(ToastPanel)))
                {
                    PerformClick();
                }
            }
        }

        private void ToastPanel_StylusDown(object sender, StylusDownEventArgs e)
        {
            ToastPanel.CaptureStylus();
            PerformPressing();
        }

        private void ToastPanel_StylusUp(object sender, StylusEventArgs e)
        {
            bool wasCaptured = ToastPanel.IsStylusCaptured;
            PerformReleasing();
            ToastPanel.ReleaseStylusCapture();

            if (wasCaptured)
            {
                // Same rule as the mouse path, applied to stylus input.
                if (new Rect(new Size(ToastPanel.ActualWidth, ActualHeight)).Contains(e.GetPosition(ToastPanel)))
                {
                    PerformClick();
                }
            }
        }

        private void PerformPressing()
        {
            ((Storyboard)FindResource("PressStoryboard")).Begin();
        }

        private void PerformReleasing()
        {
            ((Storyboard)FindResource("ReleaseStoryboard")).Begin();
        }

        private void PerformClick()
        {
            // Toggles the detail list and clears its selection.
            DetailPanel.Visibility = DetailPanel.Visibility == Visibility.Visible
                                        ? Visibility.Collapsed
                                        : Visibility.Visible;
            ExceptionListBox.SelectedIndex = -1;
        }

        private static readonly Dictionary<long, string> StartupTimeTipDictionary = new Dictionary<long, string>
        {
            {100, "神级电脑，膜拜！"},
            {500, "就这个成绩，粉丝们爱不释手！"},
            {800, "优化水平，赞一个！"},
            {900, "坚持这个启动速度，还有希望！"},
            {1000, "临界点快到了，一定保持啊，再慢就没人喜欢了！"},
            {1100, "糟糕，越过了启动临界点，趁现在还有救，优化吧！"},
            {1200, "已经开始变慢了，注意优化！看看能从输出窗口能发现些什么。"},
            {1300, "已经开始变慢了，注意优化！别急，还有戏……"},
            {1400, "有点慢……不过，随你喜欢……"},
            {1500, "建议着手调查初始化过程中的主要耗时点，并进行针对性优化！"},
            {2000, "此时间已经影响到了用户体验，请立即优化初始化过程！"},
            {2500, "此时间已经严重影响到了用户体验，赶紧优化，别犹豫！"},
            {3000, "我知道这不是你本意，看看是否发生了过多的第一次机会异常！"},
            {4000, "请点击这里看看，调查一下各模块启动时间。决不容许这么慢！"},
            {5000, "请立即点开这里看看，务必调查各模块启动时间。决不容许再慢下去！"},
            {6000, "坐下，身体放宽，按F5之后喝杯茶再回来吧！"},
            {7000, "默哀三分钟……"},
            {8000, "为你电脑的性能担忧，为你的代码担忧！"},
            {9000, "收尸时间已到，请上交给国家……"},
            {10000, "神级电脑，膜拜！"},
            {15000, "冷启动吗？还是要注意下啊！"},
            {long.MaxValue, "你玩儿我呢，别以为打个断点就想骗启动速度！"},
        };
    }
}
