/*
 * Reads responses whose fields sit inside a "data" object, while code, message and statusCode stay
 * in the outer envelope. The envelope is filled into a helper object, and its three fields are
 * then copied onto this instance.
 */
namespace EasiCamera.Web
{
    public class CloudResponseDataPackageByPopulateBase : CloudResponseByPopulateBase
    {
        /// <summary>
        /// Protected, so only derived response types create instances.
        /// </summary>
        protected CloudResponseDataPackageByPopulateBase()
        {
        }

        protected override void ParseHtml(string html)
        {
            // Data starts out as this instance. The envelope fields land on the helper and are
            // copied back after population.
            var package = new ParseDataTempHelperModel { Data = this };
            try
            {
                Newtonsoft.Json.JsonConvert.PopulateObject(html, package);
            }
            catch (System.Exception ex)
            {
                Sytazo.IO.Log.Error("ParseHtmlError\r\n" + this.Url + "\r\n" + EasiCamera.Util.StringExtensionMethod.SubstringSafe(html, 0, 2000), ex);
                throw new System.InvalidCastException("请检查网络连接或网络认证", ex);
            }
            this.Message = package.Message;
            this.Code = package.Code;
            this.BackendStatusCode = package.BackendStatusCode;
        }

        /// <summary>
        /// Inherits code, message and statusCode, so the helper accepts the full envelope.
        /// </summary>
        private class ParseDataTempHelperModel : CloudResponseByPopulateBase
        {
            [Newtonsoft.Json.JsonProperty("data")]
            public object Data { get; set; }
        }
    }
}
