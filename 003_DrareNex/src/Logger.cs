/*
 * Appends timestamped text to one log file in an EasiUpdate folder under the user's roaming
 * AppData, which the static constructor creates and points LogFilePath at before first use.
 * WriteLog writes a block with the full exception text and a separator and ignores write errors,
 * while LogOut writes one line plus the exception message and shows a message box when writing
 * fails.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace DrareNex
{
    /// <summary>
    /// 日志管理类。
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// 获取或设置日志文件路径。
        /// </summary>
        public static string LogFilePath { get; set; }

        static Logger()
        {
            // If creating the folder throws here, the type fails to initialize and every later use
            // of Logger throws.
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "EasiUpdate");
            if (!Directory.Exists(folderPath)) Directory.CreateDirectory(folderPath);
            LogFilePath = Path.Combine(folderPath, "Log.txt");
        }

        /// <summary>
        /// 写入日志内容及异常详情。
        /// </summary>
        /// <param name="content"></param>
        /// <param name="ex"></param>
        public static void WriteLog(string content , Exception ex)
        {
            // 若未定义日志存储路径则不写入日志
            if (string.IsNullOrEmpty(LogFilePath))
                return;

            StringBuilder builder = new StringBuilder();
            builder.AppendLine();
            builder.AppendLine(DateTime.Now + @"    " + content);
            // A null exception still leaves an empty line in the block.
            builder.AppendLine(ex == null ? string.Empty : ex.ToString());
            builder.AppendLine(@"----------------------------------------");
            try
            {
                File.AppendAllText(LogFilePath, builder.ToString());
            }
            catch 
            {
            }
        }

        public static void LogOut(string log, Exception exception = null)
        {
            // 若未定义日志存储路径则不写入日志
            if (string.IsNullOrEmpty(LogFilePath))
                return;

            try
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine($@"{DateTime.Now}    {log}");
                if (exception != null)
                {
                    // Only the exception message is logged here, not the stack trace, unlike
                    // WriteLog.
                    builder.AppendLine($@"{DateTime.Now}    {exception.Message}");
                }

                File.AppendAllText(LogFilePath, builder.ToString());
            }

            catch (Exception e)
            {
                ShowError(e.Message);
            }
        }

        /// <summary>
        /// Apart from LogOut, so that logging compiles and runs where WPF is missing (Mono).
        /// </summary>
        private static void ShowError(string message)
        {
            // The box is modal and blocks the calling thread until it is dismissed.
            MessageBox.Show(message);
        }
    }
}
