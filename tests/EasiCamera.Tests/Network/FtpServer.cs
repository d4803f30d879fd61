/*
 * Runs a loopback FTP server for tests. The constructor starts a listener on a system-picked port,
 * and Accept hands each connection to its own Serve task. Serve reads one command per line and
 * answers with a status line, working on files under the root folder. LIST and RETR push their
 * bytes through the data listener that the last PASV opened, and Send stops that listener after
 * one transfer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace EasiCamera.Tests.Network
{
    /// <summary>
    /// A small FTP server on 127.0.0.1 that serves a folder to one user, as a wireless camera does:
    /// passive data connections and the commands the program's FTP client sends.
    /// </summary>
    internal sealed class FtpServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick the port; the Port property reads the chosen one back.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _root;
        private readonly string _user;
        private readonly string _password;

        public FtpServer(string root, string user, string password)
        {
            _root = root;
            _user = user;
            _password = password;
            _listener.Start();
            Task.Run(Accept);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    // Stop makes the pending accept throw, which ends this loop.
                    return;
                }
                // Each client runs on its own task, so a long session does not hold up the next
                // accept.
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                var writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 camera ready");
                string user = null, directory = "/", line;
                var loggedIn = false;
                TcpListener data = null;
                while ((line = reader.ReadLine()) != null)
                {
                    // For "CWD DCIM" the verb is CWD and the argument is DCIM. With directory "/",
                    // path becomes "/DCIM" and local becomes the root joined with "DCIM". An
                    // argument that starts with a slash is used as given.
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    var argument = line.Substring(verb.Length).Trim();
                    var path = argument.StartsWith("/") ? argument : directory.TrimEnd('/') + "/" + argument;
                    var local = Path.Combine(_root, path.Trim('/'));
                    // USER, PASS and QUIT are handled before the login gate. Every other verb gets
                    // 530 until a PASS has matched both the user and the password.
                    if (verb == "USER")
                    {
                        user = argument;
                        writer.WriteLine("331 password please");
                    }
                    else if (verb == "PASS")
                    {
                        loggedIn = user == _user && argument == _password;
                        writer.WriteLine(loggedIn ? "230 logged in" : "530 login incorrect");
                    }
                    else if (verb == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        return;
                    }
                    else if (!loggedIn)
                    {
                        writer.WriteLine("530 not logged in");
                    }
                    else if (verb == "PWD")
                    {
                        writer.WriteLine($"257 \"{directory}\"");
                    }
                    else if (verb == "CWD" && Directory.Exists(local))
                    {
                        // Stored with one leading slash and no trailing slash, e.g. "/DCIM/100",
                        // which PWD then reports.
                        directory = "/" + path.Trim('/');
                        writer.WriteLine("250 directory changed");
                    }
                    else if (verb == "TYPE")
                    {
                        writer.WriteLine("200 type set");
                    }
                    else if (verb == "PASV")
                    {
                        // Each PASV opens a fresh data listener. Send stops it after one transfer,
                        // so every LIST or RETR needs its own PASV first.
                        data = new TcpListener(IPAddress.Loopback, 0);
                        data.Start();
                        var port = ((IPEndPoint)data.LocalEndpoint).Port;
                        // The port is sent as two bytes: port 50000 gives 195 and 80, since 195 *
                        // 256 + 80 = 50000.
                        writer.WriteLine($"227 Entering Passive Mode (127,0,0,1,{port / 256},{port % 256})");
                    }
                    else if (verb == "LIST" && Directory.Exists(local))
                    {
                        // Lines follow the Unix ls layout with folders before files, a fixed date
                        // and the file length as the size. Each line ends in CRLF.
                        var entries = Directory.GetDirectories(local).Select(d => "drwxr-xr-x 1 camera camera 0 Jan 01 00:00 " + Path.GetFileName(d))
                            .Concat(Directory.GetFiles(local).Select(f => $"-rw-r--r-- 1 camera camera {new FileInfo(f).Length} Jan 01 00:00 {Path.GetFileName(f)}"));
                        Send(writer, data, Encoding.UTF8.GetBytes(string.Concat(entries.Select(e => e + "\r\n"))));
                    }
                    else if (verb == "SIZE" && File.Exists(local))
                    {
                        writer.WriteLine("213 " + new FileInfo(local).Length);
                    }
                    else if (verb == "RETR" && File.Exists(local))
                    {
                        Send(writer, data, File.ReadAllBytes(local));
                    }
                    else if (verb == "DELE" && File.Exists(local))
                    {
                        File.Delete(local);
                        writer.WriteLine("250 deleted");
                    }
                    else if (verb == "RMD" && Directory.Exists(local) && !Directory.EnumerateFileSystemEntries(local).Any())
                    {
                        Directory.Delete(local);
                        writer.WriteLine("250 removed");
                    }
                    else
                    {
                        writer.WriteLine("550 not done");
                    }
                }
            }
        }

        private static void Send(StreamWriter writer, TcpListener data, byte[] bytes)
        {
            // 150 goes out before the accept, so the client knows to connect. 226 is written only
            // after the data connection is closed, and that close marks the end of the bytes.
            writer.WriteLine("150 opening data connection");
            using (var connection = data.AcceptTcpClient())
            {
                connection.GetStream().Write(bytes, 0, bytes.Length);
            }
            data.Stop();
            writer.WriteLine("226 transfer complete");
        }
    }
}
