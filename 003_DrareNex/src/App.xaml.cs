using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Windows;

namespace DrareNex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        static System.Threading.Mutex _mutex;
        private bool _isOnlyInstance;

        public App()
        {
            // The mutex is named after this executable's module name. A second copy sees it
            // already owned and shuts down at once.
            _mutex = new System.Threading.Mutex(true,
                System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName,
                out _isOnlyInstance);

            if (!_isOnlyInstance)
            {
                // A user start tells the running copy, whose pipe server then turns an auto start
                // into a user start and shows its window.
                if (new StartArgs(Environment.GetCommandLineArgs().Skip(1).ToList()).StartType == StartType.UserStart)
                    NotifyRunningInstance(new FileInfo(GetType().Assembly.Location).Name);
                Shutdown();
            }
        }

        /// <summary>
        /// Sends one line to the pipe that MainWindow serves under this executable's file name.
        /// </summary>
        private static void NotifyRunningInstance(string pipeName)
        {
            try
            {
                using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(1000);
                    using (var writer = new StreamWriter(client))
                        writer.WriteLine(StartType.UserStart);
                }
            }
            catch (Exception e)
            {
                Logger.LogOut(@"通知已运行的升级程序时遇到问题。", e);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (!_isOnlyInstance)
                return;
            var window = new MainWindow(e.Args);
            window.Show();
        }

        public static void Reset()
        {
            _mutex?.Dispose();
        }
    }
}
