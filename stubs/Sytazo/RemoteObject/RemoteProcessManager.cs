// Stand-in for the maker's Sytazo.RemoteObject.RemoteProcessManager: starts a host process for an
// assembly and hands out proxies of its [Remote] classes over .NET Remoting IPC.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;

namespace Sytazo.RemoteObject
{
    public class RemoteProcessManager
    {
        /// <summary>
        /// The host program, found beside the hosted assembly.
        /// </summary>
        public const string HostFileName = "Sytazo.RemoteObject.Host.exe";

        /// <summary>
        /// The host's first line on standard output once its channel is open.
        /// </summary>
        public const string ReadyLine = "Sytazo.RemoteObject ready";

        private readonly Assembly _assembly;
        private readonly string _portName = "Sytazo.RemoteObject." + Guid.NewGuid().ToString("N");
        private Process _process;

        public RemoteProcessManager(Assembly assembly)
        {
            _assembly = assembly;
        }

        /// <summary>
        /// Starts the host and waits until it publishes the assembly's [Remote] classes. The host
        /// reads its standard input and ends when this process closes it by ending.
        /// </summary>
        public Task Connect()
        {
            var ready = new TaskCompletionSource<bool>();
            // CodeBase, not Location: the assembly's own folder, also when it was loaded from a shadow copy.
            var path = new Uri(_assembly.CodeBase).LocalPath;
            var folder = Path.GetDirectoryName(path);
            var info = new ProcessStartInfo(Path.Combine(folder, HostFileName), $"\"{path}\" {_portName}")
            {
                UseShellExecute = false,
                WorkingDirectory = folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            _process = new Process { StartInfo = info };
            _process.OutputDataReceived += (s, e) =>
            {
                if (e.Data == ReadyLine)
                {
                    ready.TrySetResult(true);
                }
                else if (e.Data == null)
                {
                    ready.TrySetException(new InvalidOperationException("The remote host ended before it was ready."));
                }
                else
                {
                    Console.WriteLine(e.Data);
                }
            };
            _process.Start();
            _process.BeginOutputReadLine();
            return ready.Task;
        }

        /// <summary>
        /// A proxy of the host's instance of T.
        /// </summary>
        public T GetObject<T>()
        {
            return (T)Activator.GetObject(typeof(T), $"ipc://{_portName}/{typeof(T).FullName}");
        }
    }
}
