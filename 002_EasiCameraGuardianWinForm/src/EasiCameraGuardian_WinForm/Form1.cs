/*
 * Runs as a hidden, single-instance background form that watches a fixed set of USB HID camera
 * devices and launches or closes the camera application when their buttons or covers are used. On
 * load it hooks Windows device-change messages, which WndProc forwards to UsbDeviceManager; each
 * device arrival restarts a 600 ms timer that re-registers every HID service through
 * _checkDeviceTask. Key and cover events from the services call StartEasiCamera or StopEasiCamera,
 * and _canExcute with a 500 ms timer drops repeated presses. The communication manager is stopped
 * whenever a camera process is launched or found running, and ProcessOnExited starts it again when
 * the watched process exits.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Sytazo.IO;
using Sytazo.Threading.Reentrancy;
using Sytazo.Windows.Threading;
using Sytazo.Windows.UsbDevice;
using EasiCamera.Communication.Remoting;
using ReservedValues = EasiCamera.Helpers.CommonCommandSet;

namespace EasiCameraGuardian_WinForm
{
    /// <summary>
    /// Hidden host window: it exists to own a window handle for device-change messages and to run
    /// the HID services, not to show any UI.
    /// </summary>
    public class Form1 : Form, IGuardian
    {
        /// <summary>
        /// Passes made by RegisterHidDeviceAndCheck since the last reset; it is set back to 0 on
        /// load and on each device-arrival tick, so every such trigger gets a fresh retry budget.
        /// </summary>
        private int _registerHidRepeatCount;
        /// <summary>
        /// Named mutex owned by this process while it runs; a second guardian finds it already
        /// created and exits in the constructor.
        /// </summary>
        private Mutex _instanceMutex;
        /// <summary>
        /// Wraps RegisterHidDeviceAndCheck so that load, the update timer and the delayed recheck
        /// all start registration through one task object instead of calling it directly.
        /// </summary>
        private readonly FirstLastReentrancyTask<object, object> _checkDeviceTask;
        // System.Timers rather than WPF's DispatcherTimer, which never ticks in a Windows Forms loop under Mono.
        private readonly System.Timers.Timer _updateTimer = new System.Timers.Timer();
        /// <summary>
        /// One-shot 500 ms timer that re-enables StartEasiCamera after each call; see
        /// ExcuteTimer_Tick.
        /// </summary>
        private readonly System.Timers.Timer _excuteTimer = new System.Timers.Timer();
        /// <summary>
        /// Upper bound on registration passes; because the test is count &lt; max, a reset to 0
        /// allows passes with counts 1 to 9, so nine passes per trigger.
        /// </summary>
        private int _maxRepeatCount = 10;
        /// <summary>
        /// One service per supported device model; each is built from two numeric identifiers, and
        /// all of them share the first value.
        /// </summary>
        private readonly VelsatecCamService _sc03Api = new VelsatecCamService(8183, 3862);
        private readonly VelsatecCamService _sc07Api = new VelsatecCamService(8183, 3864);
        private readonly VelsatecCamService _sc07dApi = new VelsatecCamService(8183, 3950);
        private readonly VelsatecCamService _sc07EApi = new VelsatecCamService(8183, 3926);
        private readonly VelsatecCamService _sc07FApi = new VelsatecCamService(8183, 3929);
        private readonly VelsatecCamService _sc13Api = new VelsatecCamService(8183, 3951);
        private readonly VelsatecCamService _sc13Api1 = new VelsatecCamService(8183, 3969);
        private readonly VelsatecCamService _sc07F1Api = new VelsatecCamService(8183, 3939);
        private readonly VelsatecCamService _sc03CApi = new VelsatecCamService(8183, 3845);
        private readonly VelsatecCamService _sc06Api = new VelsatecCamService(8183, 3921);
        private readonly VelsatecCamService _sc06Api1 = new VelsatecCamService(8183, 3981);
        private readonly VelsatecCamService _sc08Api = new VelsatecCamService(8183, 3918);
        private readonly VelsatecCamService _sc088862Api = new VelsatecCamService(8183, 3940);
        /// <summary>
        /// Gate for StartEasiCamera: cleared at the end of every call and set again by
        /// _excuteTimer, so presses within 500 ms of a previous call are ignored.
        /// </summary>
        private bool _canExcute = true;
        private Communication.CommunicationManager _communicationManager = new Communication.CommunicationManager();
        /// <summary>
        /// Id of the last process closed by StopEasiCamera; StartEasiCamera treats a running
        /// process with this id as one that is shutting down and replaces it instead of leaving it.
        /// </summary>
        private int _lastStopCameraPid;
        /// <summary>
        /// Pid of the EasiCamera whose exit restarts communication.
        /// </summary>
        private int _watchedCameraPid;
        private IContainer components;

        /// <summary>
        /// Order matters here: logging is configured before anything can log, the check task is
        /// built before Load can invoke it, and the instance check runs before timers and handlers
        /// are attached.
        /// </summary>
        public Form1()
        {
            InitLog();
            InitializeComponent();
            _checkDeviceTask = new FirstLastReentrancyTask<object, object>( o =>
            {
                RegisterHidDeviceAndCheck();
                return Task.FromResult<object>(null);
            });
            // Turns off the system dialogs for critical errors and general-protection faults so a
            // background process with no visible window is not left waiting on a message box; the
            // call returns the previous mode, which is not kept.
            SetErrorMode(ErrorModes.SEM_FAILCRITICALERRORS | ErrorModes.SEM_NOGPFAULTERRORBOX);
            // initiallyOwned true with createdNew false means another process already holds the
            // name, so this instance quits with exit code 1 before doing any device work.
            _instanceMutex = new Mutex(true, "EasiCameraGuardian", out var createdNew);
            if (!createdNew)
            {
                _instanceMutex = null;
                Environment.Exit(1);
            }

            // Both timers are started only on demand and stop themselves in their tick handlers,
            // so each acts as a restartable one-shot delay.
            _updateTimer.Interval = 600;
            // Elapsed carries ElapsedEventArgs, which the EventArgs parameter of the handlers
            // accepts; these handlers run on a thread-pool thread, not the UI thread.
            _updateTimer.Elapsed += UpdateTimer_Tick;
            _excuteTimer.Interval = 500;
            _excuteTimer.Elapsed += ExcuteTimer_Tick;

            // Makes the executable's folder the current directory, so relative paths used later
            // resolve beside the program regardless of where it was launched from.
            var dir = Assembly.GetExecutingAssembly().Location;
            if (!string.IsNullOrEmpty(dir))
            {
                Directory.SetCurrentDirectory(Path.GetDirectoryName(dir));
            }

            Load += Form1_Load;
            Shown += Form1_Shown;
        }

        /// <summary>
        /// Sends logs to a Log folder under the roaming application-data directory, with each file
        /// capped at 5 * 1024 * 1024 = 5,242,880 bytes.
        /// </summary>
        private static void InitLog()
        {
            var config = new LoggerConfiguration(
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Velsatec",
                    "ECGuardian", "Log"));
            config.DefaultMaximumFileSize = 5 * 1024 * 1024;
            // Message and fatal entries share one multi-line block: a separator line, the
            // timestamp with milliseconds, the level in upper case, a fixed class line, and the
            // level text with the message and, when present, the exception text appended after a
            // space.
            config.MessageLogValuesFormatter = new DelegateLogValuesFormatter(o =>
                $"***************************************************************\r\n\r\n" +
                $"记录时间：  {o.DateTime:yyyy-MM-dd HH:mm:ss,fff}\r\n" +
                $"日志级别：  {DefaultLogLevelConverter.LogLevelToText(o.LogLevel).ToUpper()}\r\n" +
                $"出错类  ：  LastMessageLog property:[(null)] - \r\n" +
                $"错误描述：  {DefaultLogLevelConverter.LogLevelToText(o.LogLevel)} {o.LogMessage}{(o.Exception != null ? " " + o.Exception?.ToString() : string.Empty)}\r\n\r\n");
            config.FatalLogValuesFormatter = new DelegateLogValuesFormatter(o =>
                $"***************************************************************\r\n\r\n" +
                $"记录时间：  {o.DateTime:yyyy-MM-dd HH:mm:ss,fff}\r\n" +
                $"日志级别：  {DefaultLogLevelConverter.LogLevelToText(o.LogLevel).ToUpper()}\r\n" +
                $"出错类  ：  LastMessageLog property:[(null)] - \r\n" +
                $"错误描述：  {DefaultLogLevelConverter.LogLevelToText(o.LogLevel)} {o.LogMessage}{(o.Exception != null ? " " + o.Exception?.ToString() : string.Empty)}\r\n\r\n");
            // Info entries use a single line: bracketed timestamp, level text, message and
            // optional exception text, without the separator block.
            config.InfoLogValuesFormatter = new DelegateLogValuesFormatter(o =>
                $@"[{o.DateTime:yyyy-MM-dd HH:mm:ss,fff}]{DefaultLogLevelConverter.LogLevelToText(o.LogLevel)} {o.LogMessage}{(o.Exception != null ? " " + o.Exception?.ToString() : string.Empty)}");
            Log.Configure(config);
        }
        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined, so release
        /// builds write nothing to the desktop.
        /// </summary>
        [Conditional("DEBUG")]
        private static void LogD(string text)
        {
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop),"EasiCameraLogs");
            // One file per process run, named from the process start time in 12-hour hh.mm.ss
            // form, so all lines from a run land in the same file.
            var filePath = Path.Combine(dir, Process.GetCurrentProcess().StartTime.ToString("hh.mm.ss") + ".log");
            var text2 = "[" + DateTime.Now.ToString("hh:mm:ss") + "] " + text;
            text2 += Environment.NewLine;
            // Retries until the append succeeds: an IOException, for example while the file is
            // held by another writer, is swallowed and the loop tries again, while any other
            // exception leaves the method.
            while (true)
            {
                try
                {
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    File.AppendAllText(filePath, text2);
                    break;
                }
                catch (IOException)
                {
                }
            }            
        }

        /// <summary>
        /// Hides the form as soon as it is first shown, so the application keeps its message loop
        /// and handle but shows no window.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e)
        {
            this.Visible = false;
            this.Hide();
        }

        /// <summary>
        /// Handle already exists at Load, which the device-change hook needs; the first
        /// registration pass runs before the key handlers are attached.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            RegisterDeviceChangeEvent();
            _registerHidRepeatCount = 0;
            _checkDeviceTask.InvokeAsync(null);
            RegisterVelsatec03ButtonEvent();  
            try
            {
                // If the camera application is already running at startup, communication is not
                // started now; instead the process is watched and ProcessOnExited starts
                // communication when it ends.
                var process = Process.GetProcessesByName("EasiCamera").FirstOrDefault();
                if (process == null)
                {
                    StartCommunication();
                }
                else
                {
                    // EnableRaisingEvents must be true for Exited to fire; if the process ends
                    // before this, the exception path only logs and communication stays off.
                    process.EnableRaisingEvents = true;
                    process.Exited += ProcessOnExited;
                    _watchedCameraPid = process.Id;
                }
            }
            catch (Exception exception)
            {
                Log.Error("监听已有EasiCamera进程失败",exception);
            }
        }

        /// <summary>
        /// Starts the communication manager and routes its projection key to StartEasiCamera, so
        /// that key goes through the same 500 ms gate as the hardware keys; it adds a handler on
        /// every call.
        /// </summary>
        private void StartCommunication()
        {
            _communicationManager.InitializeCommunication();
            _communicationManager.ProjectionKeyPressed += (o, args) =>
            {
                StartEasiCamera();
            };
        }

        /// <summary>
        /// Runs on a thread-pool thread 500 ms after the last StartEasiCamera call; it reopens the
        /// gate and stops the timer so it fires once.
        /// </summary>
        private void ExcuteTimer_Tick(object sender, EventArgs e)
        {
            _canExcute = true;
            _excuteTimer.Stop();
        }

        /// <summary>
        /// HID handles are released while the form is closing, before the base class finishes
        /// closing the window.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            ReleaseHidDevices();
            base.OnClosing(e);
        }

        /// <summary>
        /// Releases all thirteen services; called on close and not otherwise.
        /// </summary>
        private void ReleaseHidDevices() {
            _sc03Api.ReleaseHidDevice();
            _sc03CApi.ReleaseHidDevice();
            _sc06Api.ReleaseHidDevice();
            _sc06Api1.ReleaseHidDevice();
            _sc07Api.ReleaseHidDevice();
            _sc07dApi.ReleaseHidDevice();
            _sc07EApi.ReleaseHidDevice();
            _sc13Api.ReleaseHidDevice();
            _sc13Api1.ReleaseHidDevice();
            _sc07FApi.ReleaseHidDevice();
            _sc07F1Api.ReleaseHidDevice();
            _sc08Api.ReleaseHidDevice();
            _sc088862Api.ReleaseHidDevice();
        }


        /// <summary>
        /// Most services map key 3 to StartEasiCamera; the two _sc13 services instead start the
        /// camera when the cover opens and stop it when it closes.
        /// </summary>
        private void RegisterVelsatec03ButtonEvent()
        {
            _sc03Api.Key3Pressed += CameraApi_Key3Pressed;
            _sc03CApi.Key3Pressed += CameraApi_Key3Pressed;
            _sc06Api.Key3Pressed += CameraApi_Key3Pressed;
            _sc06Api1.Key3Pressed += CameraApi_Key3Pressed;
            _sc07Api.Key3Pressed += CameraApi_Key3Pressed;
            _sc07dApi.Key3Pressed += CameraApi_Key3Pressed;
            _sc07EApi.Key3Pressed += CameraApi_Key3Pressed;
            _sc13Api.CameraCoverOpened += (sender, arges) =>
            {
                StartEasiCamera();
            };
            _sc13Api.CameraCoverClosed += (sender, args) =>
            {
                StopEasiCamera();
            };
            _sc13Api1.CameraCoverOpened += (sender, arges) =>
            {
                StartEasiCamera();
            };
            _sc13Api1.CameraCoverClosed += (sender, args) =>
            {
                StopEasiCamera();
            };
            _sc07FApi.Key3Pressed += CameraApi_Key3Pressed;
            _sc07F1Api.Key3Pressed += CameraApi_Key3Pressed;
            _sc08Api.Key3Pressed += CameraApi_Key3Pressed;
            _sc088862Api.Key3Pressed += CameraApi_Key3Pressed;
        }

        private void CameraApi_Key3Pressed(object sender, EventArgs e)
        {
            StartEasiCamera();
        }

        /// <summary>
        /// One registration pass: release and re-register every service, log the result, then after
        /// 600 ms check again and ask for another pass for each device that is present but has
        /// never connected. Example: after a reset, passes 1 to 9 run; on pass 10 the count test
        /// fails and nothing is done, so a device that never connects stops the retries after nine
        /// passes.
        /// </summary>
        private void RegisterHidDeviceAndCheck()
        {
            _registerHidRepeatCount++;
            if (_registerHidRepeatCount < _maxRepeatCount)
            {
                Log.Info("try to register hid");

                // Each service is released before being registered again, so a pass starts from a
                // fresh registration rather than stacking a second one.
                _sc03Api.ReleaseHidDevice();
                _sc03Api.RegisterHidDevice();
                _sc03CApi.ReleaseHidDevice();
                _sc03CApi.RegisterHidDevice();
                _sc06Api.ReleaseHidDevice();
                _sc06Api.RegisterHidDevice();
                _sc06Api1.ReleaseHidDevice();
                _sc06Api1.RegisterHidDevice();
                _sc07Api.ReleaseHidDevice();
                _sc07Api.RegisterHidDevice();
                _sc07dApi.ReleaseHidDevice();
                _sc07dApi.RegisterHidDevice();
                _sc07EApi.ReleaseHidDevice();
                _sc07EApi.RegisterHidDevice();
                // The _sc13 services keep an existing registration when the device is present and
                // has connected, so their cover events are not interrupted by a re-registration.
                if (!_sc13Api.IsHidDeviceExist || !_sc13Api.IsHidEverConnected)
                {
                    _sc13Api.ReleaseHidDevice();
                    _sc13Api.RegisterHidDevice();
                }
                if (!_sc13Api1.IsHidDeviceExist || !_sc13Api1.IsHidEverConnected)
                {
                    _sc13Api1.ReleaseHidDevice();
                    _sc13Api1.RegisterHidDevice();
                }

                _sc07FApi.ReleaseHidDevice();
                _sc07FApi.RegisterHidDevice();
                _sc07F1Api.ReleaseHidDevice();
                _sc07F1Api.RegisterHidDevice();
                _sc08Api.ReleaseHidDevice();
                _sc08Api.RegisterHidDevice();
                _sc088862Api.ReleaseHidDevice();
                _sc088862Api.RegisterHidDevice();
                // These lines log IsHidEverConnected first and IsHidDeviceExist second, matching
                // the connected & exist order in the text.
                Log.Info($"After Try: is sc03 hid connected & exist:{_sc03Api.IsHidEverConnected} & {_sc03Api.IsHidDeviceExist}");
                Log.Info($"After Try: is sc03C hid connected & exist:{_sc03CApi.IsHidEverConnected} & {_sc03CApi.IsHidDeviceExist}");
                Log.Info($"After Try: is sc07 hid connected & exist:{_sc07Api.IsHidEverConnected} & {_sc07Api.IsHidDeviceExist}");
                Log.Info($"After Try: is sc07d hid connected & exist:{_sc07dApi.IsHidEverConnected} & {_sc07dApi.IsHidDeviceExist}");
                Log.Info($"After Try: is sc07E hid connected & exist:{_sc07EApi.IsHidEverConnected} & {_sc07EApi.IsHidDeviceExist}");
                Log.Info($"After Try: is sc13 hid connected & exist:{_sc13Api.IsHidEverConnected} & {_sc13Api.IsHidDeviceExist}");
                Log.Info($"After Try: is sc13 cost reducing hid connected & exist:{_sc13Api1.IsHidEverConnected} & {_sc13Api1.IsHidDeviceExist}");
                Log.Info($"After Try: is sc07F hid connected & exist:{_sc07FApi.IsHidEverConnected} & {_sc07FApi.IsHidDeviceExist}");
                Log.Info($"After Try: is sc07F hid connected & exist:{_sc07F1Api.IsHidEverConnected} & {_sc07F1Api.IsHidDeviceExist}");
                Log.Info($"After Try: is sc08 hid connected & exist:{_sc08Api.IsHidEverConnected} & {_sc08Api.IsHidDeviceExist}");
                Log.Info($"After Try: is sc08_8862 hid connected & exist:{_sc088862Api.IsHidEverConnected} & {_sc088862Api.IsHidDeviceExist}");
                Log.Info($"After Try: is sc06 hid connected & exist:{_sc06Api.IsHidEverConnected} & {_sc06Api.IsHidDeviceExist}");
                Log.Info($"After Try: is sc06 cost reducing hid connected & exist:{_sc06Api1.IsHidEverConnected} & {_sc06Api1.IsHidDeviceExist}");
                // The delay gives newly registered devices 600 ms to connect before their state is
                // checked again.
                DispatcherTask.Start(600, () =>
                    {
                        Log.Info($"In dispatcher Task: is sc03 hid connected & exist:{_sc03Api.IsHidEverConnected} & {_sc03Api.IsHidDeviceExist}");
                        Log.Info($"After Try: is sc03C hid connected & exist:{_sc03CApi.IsHidEverConnected} & {_sc03CApi.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc07 hid connected & exist:{_sc07Api.IsHidEverConnected} & {_sc07Api.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc07d hid connected & exist:{_sc07dApi.IsHidEverConnected} & {_sc07dApi.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc07E hid connected & exist:{_sc07EApi.IsHidEverConnected} & {_sc07EApi.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc13 hid connected & exist:{_sc13Api.IsHidEverConnected} & {_sc13Api.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc13 cost reducing hid connected & exist:{_sc13Api1.IsHidEverConnected} & {_sc13Api1.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc07F hid connected & exist:{_sc07FApi.IsHidEverConnected} & {_sc07FApi.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc07F hid connected & exist:{_sc07F1Api.IsHidEverConnected} & {_sc07F1Api.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc08 hid connected & exist:{_sc08Api.IsHidEverConnected} & {_sc08Api.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc08_8862 hid connected & exist:{_sc088862Api.IsHidEverConnected} & {_sc088862Api.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc06 hid connected & exist:{_sc06Api.IsHidEverConnected} & {_sc06Api.IsHidDeviceExist}");
                        Log.Info($"In dispatcher Task: is sc06 cost reducing hid connected & exist:{_sc06Api1.IsHidEverConnected} & {_sc06Api1.IsHidDeviceExist}");
                        // A device that is present but has never connected triggers another pass;
                        // each such device calls InvokeAsync, so one check may request several
                        // passes, all through the same _checkDeviceTask.
                        if (!_sc03Api.IsHidEverConnected && _sc03Api.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc03CApi.IsHidEverConnected && _sc03CApi.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc06Api.IsHidEverConnected && _sc06Api.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc06Api1.IsHidEverConnected && _sc06Api1.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc07Api.IsHidEverConnected && _sc07Api.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc07dApi.IsHidEverConnected && _sc07dApi.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc07EApi.IsHidEverConnected && _sc07EApi.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc13Api.IsHidEverConnected&& _sc13Api.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc13Api1.IsHidEverConnected && _sc13Api1.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc07FApi.IsHidEverConnected && _sc07FApi.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc07F1Api.IsHidEverConnected && _sc07F1Api.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc08Api.IsHidEverConnected && _sc08Api.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        if (!_sc088862Api.IsHidEverConnected && _sc088862Api.IsHidDeviceExist)
                        {
                            _checkDeviceTask.InvokeAsync(null);
                        }
                        // Logged after the retry requests are issued, which are asynchronous, so
                        // these values may still show the state before the requested passes run.
                        Log.Info($"In Dispatcher Task after run: is sc03 hid connected & exist:{_sc03Api.IsHidEverConnected} & {_sc03Api.IsHidDeviceExist}");
                        Log.Info($"After Try: is sc03C hid connected & exist:{_sc03CApi.IsHidEverConnected} & {_sc03CApi.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc07 hid connected & exist:{_sc07Api.IsHidEverConnected} & {_sc07Api.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc07d hid connected & exist:{_sc07dApi.IsHidEverConnected} & {_sc07dApi.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc07E hid connected & exist:{_sc07EApi.IsHidEverConnected} & {_sc07EApi.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc13 hid connected & exist:{_sc13Api.IsHidEverConnected} & {_sc13Api.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc13 cost reducing hid connected & exist:{_sc13Api1.IsHidEverConnected} & {_sc13Api1.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc07F hid connected & exist:{_sc07FApi.IsHidEverConnected} & {_sc07FApi.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc07F hid connected & exist:{_sc07F1Api.IsHidEverConnected} & {_sc07F1Api.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc06 hid connected & exist:{_sc06Api.IsHidEverConnected} & {_sc06Api.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc06 cost reducing hid connected & exist:{_sc06Api1.IsHidEverConnected} & {_sc06Api1.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc08 hid connected & exist:{_sc08Api.IsHidEverConnected} & {_sc08Api.IsHidDeviceExist}");
                        Log.Info($"In Dispatcher Task after run: is sc08_8862 hid connected & exist:{_sc088862Api.IsHidEverConnected} & {_sc088862Api.IsHidDeviceExist}");
                    });
            }
        }
        /// <summary>
        /// Hooks device-change notifications for this window's handle; the messages themselves
        /// reach UsbDeviceManager through WndProc.
        /// </summary>
        private void RegisterDeviceChangeEvent()
        {
            UsbDeviceManager.Instance.AddDeviceChangedHook(Handle);
            UsbDeviceManager.Instance.DeviceUpdated += UsbDeviceUpdated_DeviceUpdated;
        }

        /// <summary>
        /// Only arrivals restart the delay; removals are ignored. Stop then Start restarts the 600
        /// ms countdown, so a burst of arrivals leads to one registration pass 600 ms after the
        /// last arrival.
        /// </summary>
        private void UsbDeviceUpdated_DeviceUpdated(object sender, DeviceUpdatedEventArgs e)
        {
            if (e.UsbUpdatedType== DeviceUpdatedType.DeviceArrival)
            {
                Log.Info("---------------------device changed");
                _updateTimer.Stop();
                _updateTimer.Start();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; resetting the count gives the new devices a full nine
        /// passes.
        /// </summary>
        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            _updateTimer.Stop();
            _registerHidRepeatCount = 0;
            _checkDeviceTask.InvokeAsync(null);
        }


        /// <summary>
        /// Chooses between launching a new camera process and adopting a running one. A process
        /// counts as absent when none is found or when it is the one StopEasiCamera last closed;
        /// that one gets 500 ms to exit and is killed if still running. Either way the finally
        /// block closes the gate for 500 ms, even when an exception was logged.
        /// </summary>
        private void StartEasiCamera()
        {
            try
            {
                if (_canExcute)
                {
                    // Only the first process with the name is considered; any others are not
                    // checked.
                    var camera = Process.GetProcessesByName("EasiCamera").FirstOrDefault();
                    if (camera == null || camera.Id == _lastStopCameraPid)
                    {
                        if (camera != null && !camera.WaitForExit(500))
                        {
                            camera.Kill();
                        }
                        var easicameraPath = Path.Combine(Application.StartupPath, "EasiCamera.exe");
                        // If the executable is missing, nothing is started and communication is
                        // left as it was; the path is still logged below.
                        if (File.Exists(easicameraPath))
                        {
                            // Communication is stopped before the launch and is started again by
                            // ProcessOnExited when this new process exits.
                            _communicationManager.StopCommunication();
                            camera = new Process
                            {
                                StartInfo = new ProcessStartInfo
                                {
                                    FileName = easicameraPath,
                                    Arguments = "-call_from_background 1"
                                },
                                EnableRaisingEvents = true
                            };
                            camera.Exited += ProcessOnExited;
                            camera.Start();
                            // The new process becomes the watched one, so a later call that finds
                            // it running does not subscribe to its exit a second time.
                            _watchedCameraPid = camera.Id;

                            // Sends the flash command to eleven services to signal that the camera
                            // was started; _sc08Api and _sc088862Api are not sent it.
                            _sc03Api?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc03CApi?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc06Api?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc06Api1?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc07Api?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc07dApi?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc07EApi?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc13Api?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc13Api1?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc07FApi?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                            _sc07F1Api?.WriteCmdToHardware(Cmds.SetTouchLedFlash);
                        }

                        Log.Info("camera path: " + easicameraPath);
                    }
                    else
                    {
                        // Another instance is already running, so communication is stopped until
                        // that instance exits.
                        _communicationManager.StopCommunication();
                        // A fresh Process object is returned each time, so the pid comparison is
                        // what keeps a process that is already watched from gaining another Exited
                        // handler.
                        if (camera.Id != _watchedCameraPid)
                        {
                            _watchedCameraPid = camera.Id;
                            camera.EnableRaisingEvents = true;
                            camera.Exited += ProcessOnExited;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Warn($"error in starting camera: {exception}");
            }
            finally
            {
                _canExcute = false;
                _excuteTimer.Stop();
                _excuteTimer.Start();
            }
        }

        /// <summary>
        /// Win32 SetErrorMode; the enum values below are the matching flag bits, combined with
        /// bitwise OR.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern ErrorModes SetErrorMode(ErrorModes uMode);

        [Flags]
        public enum ErrorModes : uint
        {
            SYSTEM_DEFAULT = 0x0,
            SEM_FAILCRITICALERRORS = 0x0001,
            SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
            SEM_NOGPFAULTERRORBOX = 0x0002,
            SEM_NOOPENFILEERRORBOX = 0x8000
        }

        /// <summary>
        /// Asks every process with the name to close by posting a close to its main window, then
        /// releases this side's Process handle; neither call waits for the process to end or kills
        /// it.
        /// </summary>
        private void StopEasiCamera()
        {
            var process = Process.GetProcessesByName("EasiCamera");
            for(int i=0;i<process.Length;i++)
            {
                try
                {

                    // Recorded before the close attempt, so after the loop it holds the id of the
                    // last process in the array; StartEasiCamera replaces a process with that id
                    // instead of adopting it.
                    _lastStopCameraPid = process[i].Id;
                    process[i].CloseMainWindow();
                    process[i].Close();

                    Log.Info($"execute close process {_lastStopCameraPid}");
                }
                catch (Exception e)
                {
                    // If reading Id fails, the pid in this message is the one stored by an earlier
                    // iteration or call.
                    Log.Error($"Close process {_lastStopCameraPid} failed", e);

                }
            }
        }

        /// <summary>
        /// Raised on a thread-pool thread when a watched camera process ends; communication resumes
        /// because no camera is known to be running.
        /// </summary>
        private void ProcessOnExited(object sender, EventArgs e)
        {
            StartCommunication();
        }

        /// <summary>
        /// The base handler runs first so normal window processing is unchanged; every message is
        /// then passed to UsbDeviceManager, which picks out device changes for the hook added on
        /// load.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            try
            {
                // Messages can still arrive during teardown; once the form is disposed they are no
                // longer forwarded.
                if (!IsDisposed)
                {
                    UsbDeviceManager.Instance.HwndHandler(Handle, m.Msg, m.WParam, m.LParam);
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the device handler are logged as warnings and not rethrown, so a
                // failure there does not leave the window procedure.
                Log.Warn($"error : {exception}");
            }
        }

        /// <summary>
        /// Sends the touch-LED-on command to nine services; the null-conditional calls do nothing
        /// for a null field.
        /// </summary>
        public void SetTouchLedOn()
        {
            _sc03Api?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
            _sc07Api?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
            _sc07dApi?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
            _sc07EApi?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
            _sc13Api?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
            _sc13Api1?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
            _sc07FApi?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
            _sc07F1Api?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
            _sc03CApi?.WriteCmdToHardware(ReservedValues.SetTouchLedOn);
        }

        /// <summary>
        /// Calls the static restart without awaiting it, so this method returns at once while the
        /// wait and launch continue in the background.
        /// </summary>
        public void RestartEasiCamera()
        {
            StartNewestVersionEasiCamera();
        }

        /// <summary>
        /// Waits up to 5 seconds for every process with the camera name to be gone and returns
        /// without starting anything if one is still running; otherwise it launches the executable
        /// from the startup folder directly, without the shell and without the background argument.
        /// </summary>
        public static async Task StartNewestVersionEasiCamera()
        {
            var startupPath = Path.Combine(Application.StartupPath, "EasiCamera.exe");
            if (!await WaitEasiCameraExited(TimeSpan.FromSeconds(5)))
            {
                return;
            }
            if (!string.IsNullOrEmpty(startupPath))
            {
                Process.Start(new ProcessStartInfo(startupPath) { UseShellExecute = false });
            }
        }

        /// <summary>
        /// Polls once a second until no process with the name is left. Example with a 5 s timeout:
        /// checks at about 0, 1, 2, 3 and 4 s; if the process is still present at 4 s, the delay
        /// ends near 5 s, the loop test fails and false is returned.
        /// </summary>
        private static async Task<bool> WaitEasiCameraExited(TimeSpan timeout)
        {
            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed < timeout)
            {
                if (!CheckEasiCameraProcessExists())
                {
                    return true;
                }
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            return false;
        }

        /// <summary>
        /// True when at least one process with the camera name exists at the moment of the call.
        /// </summary>
        public static bool CheckEasiCameraProcessExists()
        {
            // By name: under Mono, the name of a process that ends during the listing throws.
            return Process.GetProcessesByName("EasiCamera").Any();
        }

        /// <summary>
        /// Disposes the component container created in InitializeComponent before the base form
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up only the component container and basic form properties; the form has no controls
        /// because it is never shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "Form1";
        }
    }
}
