/*
 * Sends English short-composition correction and OCR requests as JSON POSTs through one shared web
 * service wrapper. The host comes from an environment variable, with a fallback address when it is
 * unset. Each public method builds its request object, attaches the shared token header collection
 * and a TimeOut of 20000, and awaits the typed response from PostAsync. The text request and the
 * image request use the same correction route, but the image route also carries a :8802 prefix.
 */
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Sytazo.Net.Http;

namespace EasiCamera.Business
{
    /// <summary>
    /// Serialized as a DataContract, so only members marked DataMember go into the JSON body, and
    /// Article is sent under the key "content".
    /// </summary>
    [Request("/short_composition_correction", RequestMethods.POST)]
    [DataContract]
    public class CorrectEnglishCompositionByTextRequest : JsonRequest
    {
        [DataMember(Name = "content")]
        public string Article { get; set; }
    }

    /// <summary>
    /// Carries the image under the JSON key "image_base64". Its route differs from the text request
    /// only by the :8802 prefix.
    /// </summary>
    [Request(":8802/short_composition_correction", RequestMethods.POST)]
    [DataContract]
    class CorrectEnglishCompositionByImageRequest : JsonRequest
    {
        [DataMember(Name = "image_base64")]
        public string ImageBase64 { get; set; }
    }

    public class EnglishCompositionProvider : IEnglishCompositionProvider
    {
        private readonly IEasiCameraWebService _webService;

        private const string UserToken = "YOUR_USER_TOKEN";

        /// <summary>
        /// One header collection holding the token entry is built once per provider and shared by
        /// every request it sends, so any change to it affects all three calls.
        /// </summary>
        private System.Net.WebHeaderCollection _webHeaderCollection = new System.Net.WebHeaderCollection
        {
            $"token:{UserToken}"
        };

        public EnglishCompositionProvider()
        {
            // The host is set in the constructor, before any request can be made, and every later
            // call on this provider goes through this wrapper.
            _webService = new EasiCameraWebService();
            //短作文批改及ocr请求
            _webService.Host = System.Environment.GetEnvironmentVariable("EASICAMERA_COMPOSITION_HOST") ?? "https://composition-service.example/composition";
        }

        /// <summary>
        /// 通过图片获取短作文批改结果（识别图中文字）
        /// </summary>
        /// <param name="imageBase64"></param>
        /// <returns></returns>
        public async Task<CorrectEnglishCompositionResponse> GetCorrectEnglishCompositionByImageResult(string imageBase64)
        {
            var request = (new CorrectEnglishCompositionByImageRequest
            {
                ImageBase64 = imageBase64,
                HeaderCollection = _webHeaderCollection,
                TimeOut = 20000
            });
            // The base64 string is passed on unchanged, and the awaited result is typed by the
            // generic argument as CorrectEnglishCompositionResponse.
            return await _webService.PostAsync<CorrectEnglishCompositionResponse>(request);
        }

        /// <summary>
        /// 通过文本获取短作文批改结果
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public async Task<CorrectEnglishCompositionResponse> GetCorrectEnglishCompositionByTextResult(string text)
        {
            var request = (new CorrectEnglishCompositionByTextRequest
            {
                Article = text,
                HeaderCollection = _webHeaderCollection,
                TimeOut = 20000
            });
            return await _webService.PostAsync<CorrectEnglishCompositionResponse>(request);
        }

        /// <summary>
        /// 获取OCR文本
        /// </summary>
        /// <param name="imageBase64"></param>
        /// <returns></returns>
        public async Task<GetOcrTextResponse> GetOcrText(string imageBase64)
        {
            // Built the same way as the image correction request, with the same headers and
            // timeout. Only the request type and the response type differ.
            var request = (new GetOcrTextRequest
            {
                ImageBase64 = imageBase64,
                HeaderCollection = _webHeaderCollection,
                TimeOut = 20000
            });
            return await _webService.PostAsync<GetOcrTextResponse>(request);
        }
    }
}
