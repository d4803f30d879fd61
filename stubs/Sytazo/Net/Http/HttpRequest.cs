// Stand-in for the maker's Sytazo.Net.Http requests: a request class names its method and path with
// [Request]; a JSON request's [DataMember] properties are its body. WebServices.WebService sends them.
using System;
using System.Net;
using Newtonsoft.Json;

namespace Sytazo.Net.Http
{
    public enum RequestMethods
    {
        GET,
        POST
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class RequestAttribute : Attribute
    {
        public RequestAttribute(string path, RequestMethods method)
        {
            Path = path;
            Method = method;
        }

        /// <summary>
        /// Appended to the web service's host.
        /// </summary>
        public string Path { get; }

        public RequestMethods Method { get; }
    }

    public class HttpRequest
    {
        /// <summary>
        /// The whole address; when empty, the web service's host and the [Request] path.
        /// </summary>
        [JsonIgnore]
        public string Url { get; set; }

        [JsonIgnore]
        public WebHeaderCollection HeaderCollection { get; set; }

        /// <summary>
        /// Milliseconds; 0 keeps the default timeout.
        /// </summary>
        [JsonIgnore]
        public int TimeOut { get; set; }

        /// <summary>
        /// The body to send, or null for none.
        /// </summary>
        internal virtual string GetBody()
        {
            return null;
        }
    }

    /// <summary>
    /// A request sent with its JSON serialization as the body.
    /// </summary>
    public class JsonRequest : HttpRequest
    {
        internal override string GetBody()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
