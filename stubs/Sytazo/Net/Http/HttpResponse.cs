// Stand-in for the maker's Sytazo.Net.Http replies: a reply keeps the HTTP outcome and parses its body
// (requests: HttpRequest.cs).
using System;
using System.Net;

namespace Sytazo.Net.Http
{
    public class HttpResponse
    {
        public HttpResponse()
        {
        }

        public HttpResponse(HttpStatusCode statusCode, Exception error)
        {
            StatusCode = statusCode;
            Error = error;
        }

        public string Url { get; set; }

        public HttpStatusCode StatusCode { get; set; }

        /// <summary>
        /// The body as received.
        /// </summary>
        public string Html { get; private set; }

        public Exception Error { get; set; }

        /// <summary>
        /// Takes the outcome of a request and parses the body; a parse error becomes
        /// <see cref="Error"/>.
        /// </summary>
        public void Load(string url, HttpStatusCode statusCode, string html)
        {
            Url = url;
            StatusCode = statusCode;
            Html = html;
            try
            {
                ParseHtml(html);
            }
            catch (Exception ex)
            {
                Error = ex;
            }
        }

        protected virtual void ParseHtml(string html)
        {
        }
    }

    /// <summary>
    /// A reply whose body is JSON, filled into this object.
    /// </summary>
    public class JsonResponse : HttpResponse
    {
        public JsonResponse()
        {
        }

        public JsonResponse(HttpStatusCode statusCode, Exception error) : base(statusCode, error)
        {
        }

        /// <summary>
        /// A 2xx reply without error.
        /// </summary>
        public bool Success => Error == null && (int)StatusCode >= 200 && (int)StatusCode < 300;

        /// <summary>
        /// Whether the service did what was asked: here, <see cref="Success"/>.
        /// </summary>
        public virtual bool IsSuccessBusiness => Success;

        protected override void ParseHtml(string html)
        {
            Newtonsoft.Json.JsonConvert.PopulateObject(html, this);
        }
    }

    public class DownloadProgress
    {
        public long CurrentProgress { get; set; }

        public long TotalProgress { get; set; }
    }
}
