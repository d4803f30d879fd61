/*
 * Wraps one exception for display, with a repeat count that raises PropertyChanged. When a
 * debugger is attached, it also builds a per-frame breakdown of the stack trace. For each frame it
 * records the source file, the first project file found by walking up from the source folder, and
 * the module, type, method and line. A frame is marked local when a project was found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Sytazo.Diagnostics.Annotations;

namespace EasiCamera.Shell.Diagnostics
{
    internal class ExceptionViewModel : INotifyPropertyChanged
    {
        public Exception Exception { get; private set; }

        public string Message => Exception.Message;

        public string TypeName => Exception.GetType().FullName;

        public string DesiredStackTrace => Exception.StackTrace;

        public List<CustomStackFrame> CustomStackTrace { get; private set; }

        public bool IsCodeEnabled { get; private set; }

        /// <summary>
        /// Starts at 1 because the instance is created for the first occurrence.
        /// </summary>
        private int _count = 1;

        public int Count
        {
            get { return _count; }
            set { _count = value; OnPropertyChanged("Count"); }
        }

        internal ExceptionViewModel(Exception ex)
        {
            Exception = ex;

            // Without a debugger, CustomStackTrace stays null and IsCodeEnabled stays false.
            if (!Debugger.IsAttached)
            {
                return;
            }

            var stackTrace = new System.Diagnostics.StackTrace(ex, true);
            CustomStackTrace = new List<CustomStackFrame>();
            for (int i = 0; i < stackTrace.FrameCount; i++)
            {
                var frame = new CustomStackFrame();
                var rawFrame = stackTrace.GetFrame(i);

                var file = rawFrame.GetFileName();

                if (file != null)
                {
                    var codeFile = new FileInfo(file);
                    FileInfo projFile = null;
                    var directoryInfo = codeFile.Directory;
                    while (directoryInfo != null && directoryInfo.Exists)
                    {
                        var projFiles = directoryInfo.GetFiles("*.csproj");
                        if (projFiles.Any())
                        {
                            projFile = projFiles.First();
                            break;
                        }
                        directoryInfo = directoryInfo.Parent;
                    }

                    frame.CodeFile = codeFile.Name;
                    if (projFile != null)
                    {
                        frame.ProjFile = Path.GetFileNameWithoutExtension(projFile.Name);
                    }
                }

                var method = rawFrame.GetMethod();
                if (method != null)
                {
                    frame.Module = method.Module;
                    Type type = method.DeclaringType;
                    frame.Type = type;
                    frame.Method = method;
                }

                frame.FileLineNumber = rawFrame.GetFileLineNumber();
                frame.IsLocalCode = frame.ProjFile != null;

                CustomStackTrace.Add(frame);
            }

            // True when at least one frame was traced to a project.
            IsCodeEnabled = CustomStackTrace.Any(x => x.IsLocalCode);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    internal class CustomStackFrame
    {
        public string CodeFile { get; set; }
        public string ProjFile { get; set; }
        public Module Module { get; set; }
        public Type Type { get; set; }
        public MethodBase Method { get; set; }
        public int FileLineNumber { get; set; }
        public bool IsLocalCode { get; set; }
    }
}
