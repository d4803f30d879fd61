using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace EasiCamera.Tests.Network
{
    /// <summary>
    /// An HTTP server on 127.0.0.1 (on the given ports) that answers every request with
    /// <see cref="Status"/> and <see cref="Answer"/>, and keeps each request as
    /// "METHOD url token body".
    /// </summary>
    internal sealed class HttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public HttpServer(params int[] ports)
        {
            foreach (var port in ports)
            {
                _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            }
            _listener.Start();
            Task.Run(Serve);
        }

        public int Status { get; set; } = 200;

        public string Answer { get; set; } = "{}";

        public BlockingCollection<string> Requests { get; } = new BlockingCollection<string>();

        /// <summary>
        /// A port no one listens on now.
        /// </summary>
        public static int FreePort()
        {
            // Binding port 0 makes the system choose a port, which is read back and freed again
            // for the caller.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Closing makes the awaited GetContextAsync throw, which ends the serve loop.
            _listener.Close();
        }

        private async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    // A request without a token header leaves that field empty, which gives two
                    // spaces in a row.
                    Requests.Add($"{context.Request.HttpMethod} {context.Request.Url} {context.Request.Headers["token"]} {reader.ReadToEnd()}");
                }
                // Answer and Status are read per request, so a test sets them before its call.
                var bytes = Encoding.UTF8.GetBytes(Answer);
                context.Response.StatusCode = Status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
