// Stand-in for the maker's Sytazo.IO logger configuration, formatters and log levels.
using System;
using System.Threading;

namespace Sytazo.IO
{
    public class LoggerConfiguration
    {
        public LoggerConfiguration(string logFolder)
        {
            LogFolder = logFolder;
        }

        public string LogFolder { get; }

        public long DefaultMaximumFileSize { get; set; } = 5 * 1024 * 1024;

        public DelegateLogValuesFormatter MessageLogValuesFormatter { get; set; }

        public DelegateLogValuesFormatter FatalLogValuesFormatter { get; set; }

        public DelegateLogValuesFormatter InfoLogValuesFormatter { get; set; }
    }

    public class DelegateLogValuesFormatter
    {
        private readonly Func<LogValueContext, string> _format;

        public DelegateLogValuesFormatter(Func<LogValueContext, string> format)
        {
            _format = format;
        }

        public string Format(LogValueContext context) => _format(context);
    }

    public readonly struct LogValueContext
    {
        public LogValueContext(DateTime dateTime, LogLevel logLevel, string logMessage, Exception exception, Thread thread)
        {
            DateTime = dateTime;
            LogLevel = logLevel;
            LogMessage = logMessage;
            Exception = exception;
            ThreadId = thread.ManagedThreadId;
            ThreadName = thread.Name;
        }

        public DateTime DateTime { get; }

        public LogLevel LogLevel { get; }

        public string LogMessage { get; }

        public Exception Exception { get; }

        public int ThreadId { get; }

        public string ThreadName { get; }
    }

    public enum LogLevel
    {
        Info,
        Warn,
        Error,
        Fatal,
    }

    public static class DefaultLogLevelConverter
    {
        public static string LogLevelToText(LogLevel level) => level.ToString();
    }
}
