/*
 * Base class for cloud JSON responses that are read by filling this object in place from the
 * response body. The Code property merges the body's "code" with its "statusCode" field. Code then
 * drives ResponseCode and IsSuccessBusiness. Parse failures are logged and turned into an
 * InvalidCastException. LogError and BuildErrorLog format the same details for logs.
 */
namespace EasiCamera.Web
{
    [System.Runtime.Serialization.DataContract]
    public class CloudResponseByPopulateBase : Sytazo.Net.Http.JsonResponse, Sytazo.Net.WebServices.Monitors.IApiMonitorResponse
    {
        private int _code;

        public CloudResponseByPopulateBase()
        {
        }

        public CloudResponseByPopulateBase(System.Net.HttpStatusCode statusCode, System.Exception error)
            : base(statusCode, error)
        {
        }

        [System.Runtime.Serialization.DataMember(Name = "code")]
        public virtual int Code
        {
            get
            {
                // The lifted comparison is false when BackendStatusCode is null. For example, code
                // 0 with statusCode 500 returns 500, and code -1 with statusCode 404 returns 404.
                if (this._code <= 0 && this.BackendStatusCode > 200)
                {
                    return this.BackendStatusCode.Value;
                }
                // This covers a zero code with a non-200 backend status at or below 200, such as
                // 150. A code of -1 with statusCode 150 matches neither branch and stays -1.
                if (this._code == 0 && this.BackendStatusCode.HasValue && this.BackendStatusCode.Value != 0 && this.BackendStatusCode.Value != 200)
                {
                    return this.BackendStatusCode.Value;
                }
                return this._code;
            }
            set
            {
                this._code = value;
            }
        }

        [System.Runtime.Serialization.DataMember(Name = "statusCode")]
        public int? BackendStatusCode { get; set; }

        public virtual CloudResponseCode ResponseCode
        {
            get
            {
                // Code is cast straight to the enum, so any backend status picked above becomes
                // the response code.
                return (CloudResponseCode)this.Code;
            }
        }

        public override bool IsSuccessBusiness
        {
            get
            {
                // Success needs both the Success code and no transport Error.
                return this.ResponseCode == CloudResponseCode.Success && this.Error == null;
            }
        }

        [System.Runtime.Serialization.DataMember(Name = "message")]
        public string Message { get; set; } = string.Empty;

        protected override void ParseHtml(string html)
        {
            try
            {
                // Newtonsoft.Json honours the DataMember names here, so "code", "statusCode" and
                // "message" in the body land on these properties.
                Newtonsoft.Json.JsonConvert.PopulateObject(html, this);
            }
            catch (System.Exception ex)
            {
                // Logs the URL and at most the first 2000 characters of the body, then rethrows
                // with a message about the network connection.
                Sytazo.IO.Log.Error("ParseHtmlError\r\n" + this.Url + "\r\n" + EasiCamera.Util.StringExtensionMethod.SubstringSafe(html, 0, 2000), ex);
                throw new System.InvalidCastException("请检查网络连接或网络认证", ex);
            }
        }

        public void LogError(string prefix)
        {
            Sytazo.IO.Log.Error(string.Format("{0}\r\n[{1}] Code:{2}; HttpStatusCode:{3}; {4}\r\n{5}", prefix, this.GetType().FullName, this.Code, this.StatusCode, this.Message, this.Html), this.Error);
        }

        public string BuildErrorLog()
        {
            return string.Format("\r\n[{0}] Code:{1}; HttpStatusCode:{2}; {3}\r\n{4}", this.GetType().FullName, this.Code, this.StatusCode, this.Message, this.Html);
        }
    }
}
