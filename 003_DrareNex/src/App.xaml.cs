using System.Windows;

namespace DrareNex
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        static System.Threading.Mutex _mutex;

        public App()
        {
            // The mutex is named after this executable's module name. A second copy sees it
            // already owned and shuts down at once.
            _mutex = new System.Threading.Mutex(true,
                System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName,
                out bool isOnlyInstance);

            if (!isOnlyInstance)
                Shutdown();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var window = new MainWindow(e.Args);
            window.Show();
        }

        public static void Reset()
        {
            _mutex?.Dispose();
        }
    }
}
