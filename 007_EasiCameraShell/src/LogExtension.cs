/*
 * Sets up file logging as the first extension App attaches. Attach creates EC.Info, which supplies
 * the app version here and is read later by ECApiExtension. It builds the log folder under the
 * roaming application data folder from the product family and product name, then configures the
 * logger. Message and fatal entries use a multi-line block with a separator line; info entries use
 * one line. Every entry includes the version. Finally a background task deletes old info logs.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using Sytazo;
using EasiCamera.Annotations;
using EasiCamera.Business.Helpers;
using EasiCamera.Business.Services;
using EasiCamera.Communication;
using EasiCamera.Shell.Localizations;
using EasiCamera.Shell.Properties;
using Sytazo.IO;

namespace EasiCamera.Shell
{
    /// <summary>
    /// Log module initialization.
    /// </summary>
    internal class LogExtension : IExtension<App>
    {
        public void Attach(App owner)
        {
            EC.Info = new ECAppInfo();
            //相关日志
            string appVersion = EC.Info.Version;
            string logDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ProductFamily,
                ProductName,
                "Log");
            var timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            var processId = Process.GetCurrentProcess().Id.ToString();
            // The log path is the start time in yyyyMMdd_HHmmss form, a comma and the process id,
            // e.g. ending in ,4321, so two runs in the same second still differ. Files are capped
            // at 5 * 1024 * 1024 = 5,242,880 bytes.
            Log.Configure(new LoggerConfiguration(Path.Combine(logDir, timestamp + "," + processId))
            {
                DefaultMaximumFileSize = 5 * 1024 * 1024,
                MessageLogValuesFormatter = new DelegateLogValuesFormatter(context => { return $"***************************************************************\r\n\r\n应用版本：  {appVersion}\r\n记录时间：  {context.DateTime:yyyy-MM-dd HH:mm:ss,fff}\r\n线程ID  ：  [{GetThreadName(context)}]\r\n日志级别：  {Sytazo.IO.DefaultLogLevelConverter.LogLevelToText(context.LogLevel).ToUpper()}\r\n出错类  ：  LastMessageLog property:[(null)] - \r\n错误描述：  {Sytazo.IO.DefaultLogLevelConverter.LogLevelToText(context.LogLevel)} {context.LogMessage}{(context.Exception != null ? " " + context.Exception.ToString() : string.Empty)}\r\n\r\n"; }),
                FatalLogValuesFormatter = new DelegateLogValuesFormatter(context => { return $"***************************************************************\r\n\r\n应用版本：  {appVersion}\r\n记录时间：  {context.DateTime:yyyy-MM-dd HH:mm:ss,fff}\r\n线程ID  ：  [{GetThreadName(context)}]\r\n日志级别：  {Sytazo.IO.DefaultLogLevelConverter.LogLevelToText(context.LogLevel).ToUpper()}\r\n出错类  ：  LastMessageLog property:[(null)] - \r\n错误描述：  {Sytazo.IO.DefaultLogLevelConverter.LogLevelToText(context.LogLevel)} {context.LogMessage}{(context.Exception != null ? " " + context.Exception.ToString() : string.Empty)}\r\n\r\n"; }),
                InfoLogValuesFormatter = new DelegateLogValuesFormatter(context => { return $"[{context.DateTime:yyyy-MM-dd HH:mm:ss,fff}][{appVersion}]{Sytazo.IO.DefaultLogLevelConverter.LogLevelToText(context.LogLevel)} {context.LogMessage}{(context.Exception != null ? " " + context.Exception.ToString() : string.Empty)}"; }),
            });
            DeleteOutdataLogFileAsync();
        }

        public void Detach(App owner)
        {
        }
        /// <summary>
        /// Uses the assembly's product attribute and falls back to EasiCamera when that value is
        /// empty or whitespace.
        /// </summary>
        private string ProductName
        {
            get
            {
                string appName = typeof(LogExtension).Assembly.GetCustomAttribute<AssemblyProductAttribute>().Product;
                appName = string.IsNullOrWhiteSpace(appName) ? "EasiCamera" : appName;
                return appName;
            }
        }

        /// <summary>
        /// Looks for an AssemblyInfoAttribute whose Key is "ProductFamily" and returns its Value;
        /// without one, a built-in default name is returned.
        /// </summary>
        private string ProductFamily
        {
            get
            {
                if (Assembly.GetExecutingAssembly().GetCustomAttributes().FirstOrDefault(x =>
                    x is AssemblyInfoAttribute attribute && attribute.Key == nameof(ProductFamily)) is
                    AssemblyInfoAttribute info)
                {
                    return info.Value;
                }

                return "Velsatec";
            }
        }

        /// <summary>
        /// Runs in a separate task, so Attach returns before the sweep finishes. Files in
        /// Log.LogFolder whose path contains all_info are deleted once created more than 15 days
        /// ago: 16 days old is deleted, exactly 15.0 days is kept. An error is logged as fatal and
        /// ends the sweep.
        /// </summary>
        private void DeleteOutdataLogFileAsync()
        {
            new TaskFactory().StartNew(() =>
            {
                try
                {
                    if (Directory.Exists(Sytazo.IO.Log.LogFolder))
                    {
                        var InfoFiles = Directory.GetFiles(Sytazo.IO.Log.LogFolder).Where(p => p.Contains(@"all_info"));
                        Sytazo.IO.Log.Info("Start to delete outdate log files.");
                        foreach (var file in InfoFiles.ToArray())
                        {
                            if (DateTime.Now.Subtract(File.GetCreationTime(file)).TotalDays > 15)
                            {
                                File.Delete(file);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Fatal("Occur error when deleting outdate log files.", e);
                }
            });
        }

        /// <summary>
        /// A thread named Main with id 1 gives Main:1; an unnamed thread with id 7 gives just 7.
        /// </summary>
        private static string GetThreadName(in LogValueContext context)
        {
            if (string.IsNullOrEmpty(context.ThreadName))
            {
                return context.ThreadId.ToString();
            }

            return $"{context.ThreadName}:{context.ThreadId}";
        }
    }
}
