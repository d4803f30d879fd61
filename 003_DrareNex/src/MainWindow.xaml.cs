/*
 * Runs one update pass behind a small window. The constructor reads the start arguments, applies
 * their language and creates a named pipe server under this executable's file name. On load, a
 * background thread runs EasiUpdater, and its three events are marshalled to the UI thread with
 * Dispatcher.Invoke. There they share _infoWindow, _prompted and _startArgs.StartType with the
 * pipe handler. Because Invoke is synchronous, the updater thread waits until each handler,
 * including any modal dialog, has returned.
 */
using System;
using System.Threading;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using MessageBox = System.Windows.MessageBox;
using Application = System.Windows.Application;

namespace DrareNex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        UpdateInfoWindow _infoWindow;
        readonly StartArgs _startArgs;
        readonly NamedPipeServer _namedPipeServer;
        bool _prompted;

        public MainWindow(IList<string> args)
        {
            InitializeComponent();
            _startArgs = new StartArgs(args);
            // The pipe name is the bare file name of the executable, which is the same name
            // App.NotifyRunningInstance connects to from a second copy.
            _namedPipeServer = new NamedPipeServer(new FileInfo(GetType().Assembly.Location).Name);
            Loaded += MainWindow_Loaded;
            MouseLeftButtonDown += (s, e) => DragMove();
            Langer.ApplyLanguage(_startArgs.LanguageType.ToString());
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (_namedPipeServer != null)
            {
                // A pipe message switches an auto-started run to user-start. It also shows the
                // progress window, but only if the update prompt has not been shown.
                _namedPipeServer.MessageReceived += (s, args) =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // An auto start runs with no visible window; a message from a second,
                        // user-started copy reveals progress. After the update prompt has
                        // appeared, only the start type changes.
                        if (_startArgs.StartType == StartType.AutoStart && !_prompted)
                        {
                            if (_infoWindow == null)
                                _infoWindow = new UpdateInfoWindow { WindowType = UpdateWindowType.BeingUpdate };
                            _infoWindow.Show();
                        }
                        _startArgs.StartType = StartType.UserStart;
                    }));
                };
                _namedPipeServer.Run();
            }

            // A user start shows the progress window at once, replacing any window that already
            // exists so that only one is open.
            if (_startArgs.StartType == StartType.UserStart)
            {
                _infoWindow?.Close();
                _infoWindow = null;
                _infoWindow = new UpdateInfoWindow { WindowType = UpdateWindowType.BeingUpdate };
                _infoWindow.Show();
            }

            // The update runs off the UI thread so the windows stay responsive; IsBackground stops
            // this thread from keeping the process alive on its own.
            new Thread(() =>
            {
                var updater = new EasiUpdater();
                updater.Updating += Updater_Updating;
                updater.UpdateRequest += Updater_UpdateRequest;
                updater.UpdateFinished += Updater_UpdateFinished;
                updater.Update(_startArgs);
            })
            { IsBackground = true }.Start();
        }

        private void Updater_Updating(object sender, UpdateEventArgs e)
        {
            Action action = () =>
            {
                // The window is created lazily on the first progress report. For an auto start it
                // stays hidden until a pipe message arrives.
                if (_infoWindow == null)
                {
                    _infoWindow = new UpdateInfoWindow();
                    if (_startArgs.StartType == StartType.UserStart)
                        _infoWindow.Show();
                }
                _infoWindow.WindowType = UpdateWindowType.BeingUpdate;
                _infoWindow.Progress = e.Progress;
            };
            Application.Current.Dispatcher.Invoke(action);
        }

        private void Updater_UpdateRequest(object sender, UpdateEventArgs e)
        {
            Action action = () =>
            {
                // Setting _prompted stops later pipe messages from reopening the progress window
                // behind the prompt. Declining the prompt ends the process with exit code 1 before
                // the updater thread resumes.
                _infoWindow?.Close();
                _infoWindow = null;
                _prompted = true;
                var prompt = new UpdatePrompt();
                prompt.ShowDialog();
                if (!prompt.IsNeedUpdate)
                    Environment.Exit(1);
            };
            Application.Current.Dispatcher.Invoke(action);
        }

        private void Updater_UpdateFinished(object sender, UpdateEventArgs e)
        {
            Action action = () =>
            {
                _infoWindow?.Close();
                _infoWindow = null;
                _infoWindow = new UpdateInfoWindow { WindowType = e.Type };
                // The PartialComplete flag from the start arguments overrides the event's result
                // type.
                if (_startArgs.PartialComplete)
                    _infoWindow.WindowType = UpdateWindowType.PartialComplete;
                // Only a user start shows the result, modally, so this handler waits here until
                // the user closes it. The process then exits with code 1 on every path.
                if (_startArgs.StartType == StartType.UserStart)
                    _infoWindow.ShowDialog();
                if (e.IsDeltaUpdate)
                {
                    Logger.LogOut("准备重启应用程序。", null);
                    TryToStartExe(e.AppName);
                }
                Logger.LogOut("升级失败，准备退出升级程序。", null);
                Environment.Exit(1);
            };
            Application.Current.Dispatcher.Invoke(action);
        }

        private static void TryToStartExe(string appName)
        {
            try
            {
                // The executable path is read from the registry by value name and application
                // name; an empty or nonexistent path is only logged. Any exception is logged and
                // swallowed, so exit still follows.
                var exePath = UpdaterHelper.GetValueFromRegistry("ExePath", appName, "Velsatec");
                Logger.LogOut($"程序路径：{exePath}", null);
                if (!string.IsNullOrEmpty(exePath) && File.Exists(exePath))
                {
                    new Process { StartInfo = { FileName = "explorer.exe", Arguments = "\"" + exePath + "\"" } }.Start();
                    Logger.LogOut("成功重启应用程序。", null);
                }
            }
            catch (Exception ex)
            {
                Logger.LogOut($"重启应用程序时遇到问题：{ex.Message}", null);
            }
        }
    }
}
