/*
 * Wraps the static Myou reporting API. The constructor initializes it with an app key chosen by
 * whether the device is recognized as an IWB, uploads cached data, posts the launch event and
 * hooks crashes. Every event id posted through this class is also recorded in a static operation
 * list, capped by RecordOperation and trimmed by GetOperations. Error and crash reports include
 * that list ahead of the stack text. Error reports are deduplicated through a static PostedErrors
 * list, so each distinct key is sent once per process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using Sytazo.IO;
using EasiCamera.Control;
using EasiCamera.Util;
using Myou;

namespace EasiCamera.Business.Services
{
    public class MyouService : IMyouService
    {
        private const string AppName = "EasiCamera";
        public MyouService()
        {
            // Init receives the app name, EC.Info.Version and one of two configured app keys.
            Myou.MyouService.Init(AppName, EC.Info.Version, HardwareRecognizer.IsIwb? MYouConfig.IwbAppKey : MYouConfig.PcAppKey, string.Empty, true);
            Log.Info($"Is Iwb device? {HardwareRecognizer.IsIwb}");
            Myou.MyouService.PostCacheDataAsync();
            // Posted straight to Myou, so unlike PostEventAsync below it is not added to the
            // operation history.
            Myou.MyouService.PostEventAsync("app_launch", DateTime.Now.ToLongDateString());
            Myou.MyouService.Crashed += MyouService_Crashed;
        }

        private void MyouService_Crashed(object sender, CrashEventArgs e)
        {
            // The stack is captured inside this handler, so the report lists the frames that led
            // to the handler, not those of the crashing exception.
            var stacktrace = new StackTrace(true);
            var stackFrames = stacktrace.GetFrames();
            var message = string.Empty;
            if (stackFrames != null)
            {
                // Frames without file information contribute only their method signature and a
                // line break; frames that have it use StackFrame.ToString.
                message = stackFrames.Aggregate(message, (current, stackFrame) => current +
                                                                                  (stackFrame.GetFileName() == null
                                                                                      ? stackFrame.GetMethod().ToString() + Environment.NewLine
                                                                                      : stackFrame.ToString()));
            }
            else
            {
                message = "StackFrame is null";
            }



            var errorMsg = GetErrorMessage(message, "Crash", String.Empty);

            // The text is added to the crash info list that Myou passes in rather than posted
            // here.
            e.CrashInfoList.Add(errorMsg);
        }

        public void PostEventAsync(string eventId)
        {
            try
            {
                // Null or empty ids are ignored. The id is recorded before posting, and any
                // exception is logged instead of thrown.
                if (!string.IsNullOrEmpty(eventId))
                {
                    RecordOperation(eventId);
                    Myou.MyouService.PostEventAsync(eventId);
                }
            }
            catch (Exception exception)
            {
                Log.Warn("error posting myou data " + exception);
            }
        }

        public void PostEventAsync(string eventId, string eventValue)
        {
            try
            {
                if (!string.IsNullOrEmpty(eventId))
                {
                    RecordOperation(eventId);
                    Myou.MyouService.PostEventAsync(eventId, eventValue);
                }
            }
            catch (Exception exception)
            {
                Log.Warn("error posting myou data " + exception);
            }
        }

        public void PostException(UnhandledExceptionEventArgs args)
        {
            var error = args.ExceptionObject.ToString();
            // Deduplicated by the full text of the exception object, so the same unhandled
            // exception is posted only once.
            if (PostedErrors.Contains(error))
            {
                return;
            }

            PostedErrors.Add(error);

            PostException(error, "UnhandledException", string.Empty);
        }

        public void PostException(Exception exception)
        {
            PostException(exception, string.Empty, string.Empty);
        }

        public void PostException(Exception exception, string tips)
        {
            PostException(exception, tips, string.Empty);
        }

        public void PostException(Exception exception, string tips, string context)
        {
            try
            {
                // The dedup key here is only the stack trace, so two exceptions thrown from the
                // same place with different messages are posted once. An exception with no stack
                // trace uses null as its key, which then blocks later exceptions that also have
                // none.
                string error = exception.StackTrace;
                if (PostedErrors.Contains(error))
                {
                    return;
                }

                PostedErrors.Add(error);

                PostException(exception.ToString(), tips, context);
            }
            catch (Exception e)
            {
                Log.Warn(e);
            }
        }

        private void PostException(string exception, string tips, string context)
        {
            Myou.MyouService.PostErrorMessage(GetErrorMessage(exception, tips, context));
        }

        public void SaveCacheFile(string eventId)
        {
            try
            {
                Myou.MyouService.SaveBufferToCacheFile(eventId);
            }
            catch (Exception exception)
            {
                Log.Warn("error saving myou cache " + exception);
            }
        }

        private string GetErrorMessage(string error, string tips, string context)
        {
            StringBuilder builder = new StringBuilder();
            // Sections appear in a fixed order: OS, camera name and path, operation history,
            // optional tips and context, then the error text.
            builder.AppendLine("Os : " + Environment.OSVersion.VersionString);
            // If the camera lookup throws, for example with an unset DeviceViewModel, camera lines
            // not yet written are left out and the rest of the report is still built.
            try
            {
                builder.AppendLine("Camera name : " + EC.CameraApi.DeviceViewModel.MainPreViewElement?.Camera?.Name);
                builder.AppendLine("Camera device path : " + EC.CameraApi.DeviceViewModel.MainPreViewElement?.Camera?.DevicePath);
            }
            catch (Exception e)
            {
                Log.Warn("Can not find camera info When use Myou service.", e);
            }

            builder.AppendLine("在此之前，操作了：");
            builder.AppendLine(GetOperations());
            if (!string.IsNullOrEmpty(tips))
            {
                builder.AppendLine("额外信息：" + tips);
            }
            if (!string.IsNullOrEmpty(context))
            {
                builder.AppendLine("当前状态：");
                builder.AppendLine(context);
            }
            builder.AppendLine("异常堆栈：");
            builder.AppendLine(error);
            return builder.ToString();
        }

        private static string GetOperations()
        {
            lock (LockObj)
            {
                // Keeps the first SolidCount entries and the latest 90. With 150 entries,
                // redundantCount is 50, so indices 0–9 and 60–149 are joined, 100 lines in all; at
                // 100 or fewer entries every one is kept.
                var count = Operations.Count;
                var redundantCount = Math.Max(count - 100, 0);
                var resultEnumerable = Operations
                    .Where((value, index) => index < SolidCount || index >= (redundantCount + SolidCount));

                return string.Join(Environment.NewLine, resultEnumerable) ?? string.Empty;
            }
        }

        /// <summary>
        /// These lists are static, so all instances share the history and the posted error keys.
        /// Only Operations is accessed under LockObj.
        /// </summary>
        private static readonly IList<string> Operations = new List<string>();
        private static readonly IList<string> PostedErrors = new List<string>();
        private static readonly object LockObj = new object();

        //保留的固定头部事件数
        private const int SolidCount = 10;

        private static void RecordOperation(string eventID)
        {
            lock (LockObj)
            {
                // Once the list exceeds 210 entries, the 100 after the fixed head are removed by
                // repeated RemoveAt at index SolidCount. For example, 211 entries drop to 111, and
                // adding the new id makes 112.
                if (Operations.Count > 210)
                {
                    for (int i = SolidCount; i < 110; i++)
                    {
                        Operations.RemoveAt(SolidCount);
                    }
                }

                Operations.Add(eventID);
            }
        }
    }
}
