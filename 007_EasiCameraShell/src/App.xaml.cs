/*
 * Runs the application's startup and shutdown around a per-session single-instance mutex. The
 * constructor starts a launch timer, parses the command line and moves the working directory to
 * the executable's folder. OnStartup then builds the composition container and attaches logging.
 * It may relaunch the process after a GPU preference check, notifies running copies, and then
 * either hands off to an existing instance or kills stray copies. After that it attaches the
 * remaining extensions, loads the core modules and raises Ready. Extensions put services into EC
 * and read each other's from there, so the order in which they attach matters. OnExit releases
 * devices and configuration, removes the Myou extension and frees the mutex.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Win32;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using EasiCamera.Annotations;
using EasiCamera.Business;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;
using EasiCamera.Communication;
using EasiCamera.Helpers;
using EasiCamera.UI;
using EasiCamera.Util;
using Sytazo;
using Sytazo.Composition;
using Container = Sytazo.Composition.Container;
using Sytazo.Paint;
using Sytazo.Windows;
using Sytazo.Windows.Notifications;
using Sytazo.Windows.Threading;
using EasiCamera.Shell;
using Sytazo.IO;


namespace EasiCamera.Shell
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application, IAppLifeCycle, IExtensibleObject<App>, INotifyPropertyChanged
    {
        /// <summary>
        /// Kept so OnExit can remove exactly this instance from Extensions; it stays null if its
        /// creation failed inside TryExcecute.
        /// </summary>
        private MyouExtension _myouExtension;
        /// <summary>
        /// Held for the process lifetime once newly created; set to null when another instance
        /// already holds it, so OnExit never releases a mutex this process does not own.
        /// </summary>
        private Mutex _instanceMutex;

        /// <summary>
        /// Started in the constructor and stopped in NotifyStartupCompleted, so the reported launch
        /// time runs from App construction to the end of OnStartup.
        /// </summary>
        internal readonly Stopwatch Stopwatcher = new Stopwatch();
        private long _lastTimeEllapsed = 0;
        #region OnStartup

        /// <summary>
        /// Arguments are parsed here, before OnStartup, because SpreadWindowMessages reads the
        /// -from value from ArgumentEngine during startup.
        /// </summary>
        public App()
        {
            Stopwatcher.Start();
            InitializeComponent();
            this.Extensions = new ExtensionCollection<App>(this);
            ParseArgs();
            string exePath = Assembly.GetExecutingAssembly().Location;
            if (!string.IsNullOrEmpty(exePath))
            {
                // Later relative paths resolve against the executable's folder rather than the
                // launch directory; with no assembly location the directory is left unchanged.
                Directory.SetCurrentDirectory(Path.GetDirectoryName(exePath));
            }

        }
        /// <summary>
        /// The container must exist before extensions read from it, and logging must exist before
        /// failures are logged. The relaunch and instance checks come before any extension loads,
        /// and Ready is raised only after the core modules load.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            InitContainer();
            TryExcecute(() =>
            {
                // Added first because later extensions read EC.Info, which it sets;
                // IsLogInitialized turns true only if this attach succeeds, and until then
                // TryExcecute swallows errors unlogged.
                this.Extensions.Add(new LogExtension());
                this.IsLogInitialized = true;
            });
            Log.Info("Load Log extension.");
            
            try
            {
                
                string app = Assembly.GetExecutingAssembly().Location;
                // When the check returns false, the app relaunches itself and this process exits;
                // this happens before the mutex is taken, so the new process can claim it. If the
                // check throws, the error is logged and startup continues here.
                if (!UserGpuPreferencesHelper.CheckRegistryForGpuPreferences(app))
                {
                    Log.Info($"Restart {app} {Stopwatcher.ElapsedMilliseconds}");
                    
                    Stopwatcher.Stop();
                    // Each argument is quoted and the results are joined with spaces, so the
                    // arguments a and b c become "a" "b c" and an argument containing a space
                    // stays whole.
                    Process.Start(app, string.Join(" ", e.Args.Select(a => $"\"{a}\"")));
                    
                    Environment.Exit(0);
                    return ;
                }
            }
            catch (Exception exception)
            {
                Log.Error("CheckRegistryForGpuPreferences Failed", exception);
            }

            SpreadWindowMessages();
            // The name carries the session id, e.g. EasiCamera_1 for session 1, so createdNew is
            // false only when another process in this session already holds it.
            _instanceMutex = new Mutex(true, $@"EasiCamera_{Process.GetCurrentProcess().SessionId}",
                out bool createdNew);
            if (!createdNew)
            {
                Log.Info("close current instance");
                SingletonShowWindow.ShowInstanceWindow();
                _instanceMutex = null;
                Current.Shutdown(0);
                Stopwatcher.Stop();
                return;
            }

            // Reached only by the mutex owner; every other process named EasiCamera is killed, and
            // a failed kill is logged without stopping the loop.
            CleanAbnormalProcess();
            LoadExtensions();
            FileExtractHelper.ExtractFolderFromSupportFiles(@"Trapezoid", (FileExtractHelper.GetAppDataEasiCameraDirectory()));
            ThemeUtil.AdjustToLanguage();
            LoadCoreModules();

            // The flags are set before Ready fires, so handlers see a finished startup;
            // AutoUpdateExtension schedules its check from this event.
            IsUiLoaded = true;
            IsReady = true;
            Ready?.Invoke(this, EventArgs.Empty);
            PopupHacks.DisableSystemMenuPopupAlignment();
            NotifyStartupCompleted();
            Log.Info("Start up finished.");
            Log.Info($"Is display driver online?{EnvironmentHelper.IsDisplayDriverOnline()}");
        }

        private void CleanAbnormalProcess()
        {
            foreach (var process in Process.GetProcesses().Where(p =>
                         p.ProcessName == nameof(EasiCamera) && p.Id != Process.GetCurrentProcess().Id))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception e)
                {
                    Log.Error($"强杀进程失败", e);
                }
            }
        }

        /// <summary>
        /// Reports a start event, stops the launch timer and reports the elapsed time under an
        /// event name chosen by the app type's description; a description matching none of the four
        /// cases reports only the start event. EC.EventReporter and EC.AppConfig come from
        /// MyouExtension and ECApiExtension.
        /// </summary>
        private void NotifyStartupCompleted()
        {
            EC.EventReporter.ReportEvent("EasiCamera_SoftStart");
            long elapsedMilliseconds = 0;
            if (Stopwatcher != null)
            {
                Stopwatcher.Stop();
                elapsedMilliseconds = Stopwatcher.ElapsedMilliseconds;
            }

            switch (InstanceTypes.GetDescription(EC.AppConfig.CurrentAppType.Type))
            {
                case "en3C":
                    EC.EventReporter.ReportEvent("App_launch_EN3C",
                        elapsedMilliseconds.ConvertLaunchTimeToString());
                    break;
                case "en3":
                    EC.EventReporter.ReportEvent("App_launch_EN3",
                        elapsedMilliseconds.ConvertLaunchTimeToString());
                    break;
                case "en5":
                    EC.EventReporter.ReportEvent("App_launch_EN5",
                        elapsedMilliseconds.ConvertLaunchTimeToString());
                    break;
                case "default":
                    EC.EventReporter.ReportEvent("App_launch_Desktop",
                        elapsedMilliseconds.ConvertLaunchTimeToString());
                    break;
            }
        }

        /// <summary>
        /// Posts message 32770, with the instance type from -from as wParam, to the main window of
        /// every process named EasiCamera, this one included. It runs before the single-instance
        /// check, so a running copy gets the value even when this process then quits as a
        /// duplicate.
        /// </summary>
        private void SpreadWindowMessages()
        {
            var processList = Process.GetProcessesByName(nameof(EasiCamera));
            if (processList.Any())
            {
                InstanceType type = InstanceTypes.GetInstanceType(ArgumentEngine.Get("-from"));
                foreach (var process in processList)
                {
                    Win32.PostMessage(process.MainWindowHandle, 32770, (int)type, IntPtr.Zero);
                }
            }
        }

        /// <summary>
        /// GetCommandLineArgs puts the executable path first, so that entry is skipped.
        /// </summary>
        private void ParseArgs()
        {
            string[] args = Environment.GetCommandLineArgs();
            if (args.Any())
            {
                ArgumentEngine.Parse(args.Skip(1).ToArray());
            }
        }

        private void InitContainer()
        {
            Container.Current = new MefContainerAdapter();
            // ECApiExtension reads this registration back to fill EC.App, so this must run before
            // it attaches.
            Container.Current.Set<IAppLifeCycle>(() => this);
            Container.Current.Set<IEnglishCompositionProvider>(() => new EnglishCompositionProvider());
            Container.Current.Set<EventAggregator>(() => new EventAggregator());
        }

        /// <summary>
        /// Order matters: ECApiExtension supplies EC.App, which AutoUpdateExtension uses, and
        /// MyouExtension supplies EC.MyouService, which the exception handlers use. Only
        /// ECApiExtension stops startup on failure; the others are logged and skipped.
        /// </summary>
        private void LoadExtensions()
        {
            TryExcecute(() => { this.Extensions.Add(new CultureExtension()); });
            ShutDownWhenFail(() => { this.Extensions.Add(new ECApiExtension()); });
            TryExcecute((() =>
            {
                _myouExtension = new MyouExtension();
                this.Extensions.Add(_myouExtension);
            }));
            TryExcecute(() => { this.Extensions.Add(new ExceptionExtension()); });
            Log.Info("Load ExceptionExtension.");

            TryExcecute(() => { this.Extensions.Add(new BugExtension()); });
            Log.Info("Load BugExtension.");

            TryExcecute(() => { this.Extensions.Add(new CommunicationExtension()); });
            Log.Info("Load CommunicationExtension.");
            TryExcecute(() => { this.Extensions.Add(new AutoUpdateExtension()); });
            Log.Info("Load AutoUpdateExtension.");
            TryExcecute(() => { this.Extensions.Add(new ImageEnhanceExtension()); });
            Log.Info("Load ImageEnhanceExtension.");
        }

        /// <summary>
        /// All modules share one ShutDownWhenFail block, so an exception in one skips every module
        /// after it and shuts the app down.
        /// </summary>
        private void LoadCoreModules()
        {
            ShutDownWhenFail((() =>
            {
                new PaintModule().Initialize();
                new DefaultPenModeModule().Initialize();
                new SmartBoardModule().Initialize();
                new FlatFrogBoardModule().Initialize();
                new Generation6OrCompatibleDeviceBoardModule().Initialize();
                new BusineseModule().Initialize();
                Log.Info("Load Businese Module");
                new UIModule().Initialize();
                Log.Info("Load UIModule");
            }));
        }
        #endregion

        #region OnExit

        /// <summary>
        /// Clears account info and releases the camera's HID component, waits 500 ms, then flushes
        /// configuration; each step is skipped when its service was never created.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            EC.Account?.ClearAccountInfo();
            EC.CameraApi?.CurrentCameraController.HidComponent?.Release();
            Thread.Sleep(500);
            EC.AppConfig?.ConfigData?.Flush();

            // res is null when Extensions is null; removing the Myou extension runs its Detach.
            bool? res = Extensions?.Contains(_myouExtension);
            if (res.HasValue && _myouExtension != null && res.Value)
            {
                this.Extensions.Remove(_myouExtension);
            }

            _instanceMutex?.ReleaseMutex();
            // On OS major version 10 or higher the process exits here, so base.OnExit runs only on
            // older versions.
            if (Environment.OSVersion.Version.Major >= 10)
            {
                System.Environment.Exit(0);
            }
            base.OnExit(e);
        }
        #endregion

        #region Log
        /// <summary>
        /// Runs one startup step and swallows any exception, logging it only once logging is up, so
        /// startup moves on to the next step.
        /// </summary>
        private void TryExcecute(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                if (IsLogInitialized)
                {
                    Log.Error($"Initialize Failed", e);
                }
            }
        }

        /// <summary>
        /// Like TryExcecute, but a failure also calls Shutdown, for steps the app cannot run
        /// without.
        /// </summary>
        private void ShutDownWhenFail(Action action)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                if (IsLogInitialized)
                {
                    Log.Error($"Initialize Failed", e);
                }
                this.Shutdown();
            }
        }

        /// <summary>
        /// Calls are compiled away in builds without DEBUG; e.g. with a previous total of 1200 ms
        /// and 1500 ms now, the segment is 300 ms and the total 1500 ms.
        /// </summary>
        [Conditional("DEBUG")]
        internal void LogToConsole(string msg)
        {
            var ellapsed = Stopwatcher.ElapsedMilliseconds;
            Stopwatcher.Stop();
            var sb = new StringBuilder();
            sb.Append(msg)
                .Append("耗时：").Append(ellapsed - _lastTimeEllapsed)
                .Append(" |||| 总体时长：").Append(ellapsed);
            Stopwatcher.Start();
            _lastTimeEllapsed = ellapsed;
        }
        #endregion 
        public IExtensionCollection<App> Extensions { get; private set; }
        private bool IsLogInitialized { get; set; }
        public event EventHandler<CancelEventArgs> OnClosing;
        public event EventHandler UiLoaded;
        public event EventHandler Ready;

        public bool IsReady { get; private set; }
        public bool IsUiLoaded { get; private set; }
        public bool IsEn5Instance { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
