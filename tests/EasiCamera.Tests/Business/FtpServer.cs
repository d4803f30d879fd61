using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace EasiCamera.Tests.Business
{
    /// <summary>
    /// A small FTP server on 127.0.0.1 serving a folder (passive mode, Unix-style listings), standing
    /// in for the wireless camera's.
    /// </summary>
    internal sealed class FtpServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);

        public FtpServer(string root)
        {
            Root = root;
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var client = await _listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        public string Root { get; }

        public string Address => "127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;

        private void Serve(TcpClient client)
        {
            using (client)
            using (var reader = new StreamReader(client.GetStream()))
            using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
            {
                var cwd = "/";
                TcpListener data = null;
                writer.WriteLine("220 ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var command = line.Split(' ')[0].ToUpperInvariant();
                    var argument = line.Length > command.Length ? line.Substring(command.Length + 1) : "";
                    var path = argument.StartsWith("/") ? argument : cwd.TrimEnd('/') + "/" + argument;
                    var local = Path.Combine(Root, path.Trim('/'));
                    switch (command)
                    {
                        case "USER": writer.WriteLine("331 password"); break;
                        case "PASS": writer.WriteLine("230 logged in"); break;
                        case "PWD": writer.WriteLine($"257 \"{cwd}\""); break;
                        case "CWD": cwd = path; writer.WriteLine("250 ok"); break;
                        case "PASV":
                            data = new TcpListener(IPAddress.Loopback, 0);
                            data.Start();
                            var port = ((IPEndPoint)data.LocalEndpoint).Port;
                            writer.WriteLine($"227 Entering Passive Mode (127,0,0,1,{port / 256},{port % 256})");
                            break;
                        case "LIST":
                            var lines = Directory.GetDirectories(local).Select(d => "drwxr-xr-x 1 owner group 0 Jan 01 00:00 " + Path.GetFileName(d))
                                .Concat(Directory.GetFiles(local).Select(f => $"-rw-r--r-- 1 owner group {new FileInfo(f).Length} Jan 01 00:00 {Path.GetFileName(f)}"));
                            Send(writer, data, string.Concat(lines.Select(l => l + "\r\n")).Select(c => (byte)c).ToArray());
                            break;
                        case "RETR": Send(writer, data, File.ReadAllBytes(local)); break;
                        case "SIZE": writer.WriteLine(File.Exists(local) ? "213 " + new FileInfo(local).Length : "550 no file"); break;
                        case "DELE": File.Delete(local); writer.WriteLine("250 deleted"); break;
                        case "RMD": Directory.Delete(local); writer.WriteLine("250 removed"); break;
                        case "QUIT": writer.WriteLine("221 bye"); return;
                        default: writer.WriteLine("200 ok"); break;
                    }
                }
            }
        }

        private static void Send(StreamWriter writer, TcpListener data, byte[] content)
        {
            writer.WriteLine("150 opening");
            using (var connection = data.AcceptTcpClient())
            {
                connection.GetStream().Write(content, 0, content.Length);
            }
            data.Stop();
            writer.WriteLine("226 done");
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
