// Stand-in for the maker's Sytazo.IO logger: writes each entry to text files in the folder that
// LoggerConfiguration names (a folder under the temp path until Configure is called).
using System;
using System.IO;
using System.Threading;

namespace Sytazo.IO
{
    public static class Log
    {
        private static readonly object Sync = new object();
        private static LoggerConfiguration _configuration =
            new LoggerConfiguration(Path.Combine(Path.GetTempPath(), "Sytazo", "Log"));

        public static string LogFolder => _configuration.LogFolder;

        public static void Configure(LoggerConfiguration configuration)
        {
            _configuration = configuration;
        }

        public static void Info(string message, Exception exception = null) => Write(LogLevel.Info, message, exception);

        public static void Info(Exception exception) => Write(LogLevel.Info, exception?.Message, exception);

        public static void Warn(string message, Exception exception = null) => Write(LogLevel.Warn, message, exception);

        public static void Warn(Exception exception) => Write(LogLevel.Warn, exception?.Message, exception);

        public static void Error(string message, Exception exception = null) => Write(LogLevel.Error, message, exception);

        public static void Error(Exception exception) => Write(LogLevel.Error, exception?.Message, exception);

        public static void Fatal(string message, Exception exception = null) => Write(LogLevel.Fatal, message, exception);

        /// <summary>
        /// Info entries go to all_info.txt, warnings and errors to message.txt, fatal entries to
        /// fatal.txt; a file that reaches DefaultMaximumFileSize is continued in name_1.txt, name_2.txt ...
        /// </summary>
        private static void Write(LogLevel level, string message, Exception exception)
        {
            var configuration = _configuration;
            var context = new LogValueContext(DateTime.Now, level, message, exception, Thread.CurrentThread);
            var formatter = level == LogLevel.Info ? configuration.InfoLogValuesFormatter
                : level == LogLevel.Fatal ? configuration.FatalLogValuesFormatter
                : configuration.MessageLogValuesFormatter;
            var text = formatter?.Format(context)
                ?? $"[{context.DateTime:yyyy-MM-dd HH:mm:ss,fff}][{context.ThreadId}]{DefaultLogLevelConverter.LogLevelToText(level)} {message}{(exception != null ? " " + exception : string.Empty)}";
            var name = level == LogLevel.Info ? "all_info" : level == LogLevel.Fatal ? "fatal" : "message";
            try
            {
                lock (Sync)
                {
                    Directory.CreateDirectory(configuration.LogFolder);
                    var file = Path.Combine(configuration.LogFolder, name + ".txt");
                    for (var i = 1; File.Exists(file) && new FileInfo(file).Length >= configuration.DefaultMaximumFileSize; i++)
                    {
                        file = Path.Combine(configuration.LogFolder, $"{name}_{i}.txt");
                    }
                    File.AppendAllText(file, text + Environment.NewLine);
                }
            }
            catch (IOException)
            {
                // Logging never breaks the caller.
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
