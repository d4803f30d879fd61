// Stand-in for the maker's Sytazo.Net.WebServices.WebService: sends a request over HTTP to its
// address (the request's Url, or Host and the [Request] path, where a path ":port/..." names another
// port of the host) with the [Request] method and the request's body, and parses the answer into
// the reply type.
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Sytazo.Net.Http;

namespace Sytazo.Net.WebServices
{
    public class WebService
    {
        public string Host { get; set; }

        public Task<TResponse> GetAsync<TResponse>(HttpRequest request) where TResponse : HttpResponse, new()
        {
            return Task.Run(() => Send<TResponse>(request, "GET"));
        }

        public Task<TResponse> PostAsync<TResponse>(HttpRequest request) where TResponse : HttpResponse, new()
        {
            return Task.Run(() => Send<TResponse>(request, "POST"));
        }

        /// <summary>
        /// A reply with an HTTP error status keeps that status and its parsed body, with the error in
        /// <see cref="HttpResponse.Error"/>; no reply at all gives status BadGateway and the error.
        /// </summary>
        private TResponse Send<TResponse>(HttpRequest request, string method) where TResponse : HttpResponse, new()
        {
            var attribute = request.GetType().GetCustomAttribute<RequestAttribute>();
            if (attribute != null)
            {
                method = attribute.Method == RequestMethods.GET ? "GET" : "POST";
            }

            var url = string.IsNullOrEmpty(request.Url) ? Join(Host, attribute?.Path) : request.Url;
            var response = new TResponse();
            try
            {
                var webRequest = (HttpWebRequest)WebRequest.Create(url);
                webRequest.Method = method;
                if (request.TimeOut > 0)
                {
                    webRequest.Timeout = request.TimeOut;
                }

                if (request.HeaderCollection != null)
                {
                    webRequest.Headers.Add(request.HeaderCollection);
                }

                var body = request.GetBody();
                if (body != null && method != "GET")
                {
                    var bytes = Encoding.UTF8.GetBytes(body);
                    webRequest.ContentType = "application/json; charset=utf-8";
                    webRequest.ContentLength = bytes.Length;
                    using (var stream = webRequest.GetRequestStream())
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }

                using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    response.Load(url, webResponse.StatusCode, Read(webResponse));
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse webResponse)
            {
                using (webResponse)
                {
                    response.Load(url, webResponse.StatusCode, Read(webResponse));
                }

                response.Error = response.Error ?? ex;
            }
            catch (Exception ex)
            {
                response.Url = url;
                response.StatusCode = HttpStatusCode.BadGateway;
                response.Error = ex;
            }

            return response;
        }

        /// <summary>
        /// The host followed by the path; a path that starts with ":port" sends it to that port of the host.
        /// </summary>
        private static string Join(string host, string path)
        {
            if (path == null || !path.StartsWith(":"))
            {
                return host + path;
            }

            var slash = path.IndexOf('/');
            var uri = new UriBuilder(host) { Port = int.Parse(path.Substring(1, slash - 1)) };
            uri.Path = uri.Path.TrimEnd('/') + path.Substring(slash);
            return uri.Uri.ToString();
        }

        private static string Read(HttpWebResponse webResponse)
        {
            using (var reader = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
