/*
 * Feeds JSON bodies to cloud reply types through Load and checks the fields filled from them and
 * the success verdict. The tests show how the failure code is chosen: a non-zero body code wins,
 * and otherwise a backend statusCode other than 200 becomes the code.
 */
using System;
using System.Net;
using EasiCamera.Web;
using Xunit;

namespace EasiCamera.Tests.Core
{
    /// <summary>
    /// Cloud replies as the web service hands them over: the body is parsed into the reply, which
    /// then says whether the request succeeded.
    /// </summary>
    public class CloudResponseTests
    {
        /// <summary>
        /// The new() constraint lets the helper build any reply type, which Load then fills from
        /// the URL, status and body.
        /// </summary>
        private static T Receive<T>(string body, HttpStatusCode status = HttpStatusCode.OK) where T : CloudResponseByPopulateBase, new()
        {
            var response = new T();
            response.Load("http://127.0.0.1/api", status, body);
            return response;
        }

        [Fact]
        public void DataPackage_FillsPayloadAndEnvelope()
        {
            // The envelope fields code and message sit beside a data object, whose fields fill the
            // typed payload.
            var response = Receive<GetOcrTextResponse>(
                "{\"code\":0,\"message\":\"ok\",\"data\":{\"status\":3,\"text\":{\"context\":\"hello\",\"title\":\"t\"}}}");

            Assert.True(response.IsSuccessBusiness);
            Assert.Equal("ok", response.Message);
            Assert.Equal(3, response.Status);
            Assert.Equal("hello", response.TextInfo.Context);
        }

        /// <summary>
        /// In the rows, a body code of 1001 gives 1001; code 0 with statusCode 500 gives 500; code
        /// -1 with 404 gives 404; even statusCode 100 gives a failure.
        /// </summary>
        [Theory]
        [InlineData("{\"code\":1001,\"message\":\"bad\"}", 1001)]
        [InlineData("{\"code\":0,\"statusCode\":500}", 500)]
        [InlineData("{\"code\":-1,\"statusCode\":404}", 404)]
        [InlineData("{\"code\":0,\"statusCode\":100}", 100)]
        public void Failure_CodeComesFromBodyOrBackendStatus(string body, int code)
        {
            var response = Receive<CloudResponseByPopulateBase>(body);

            Assert.Equal(code, response.Code);
            Assert.False(response.IsSuccessBusiness);
        }

        [Fact]
        public void BackendStatus200_KeepsBodyCode()
        {
            // With statusCode 200, the body code 0 stays and maps to Success.
            var response = Receive<CloudResponseByPopulateBase>("{\"code\":0,\"statusCode\":200}");

            Assert.Equal(CloudResponseCode.Success, response.ResponseCode);
            Assert.True(response.IsSuccessBusiness);
        }

        [Fact]
        public void BodyThatIsNoJson_IsAnErrorAskingToCheckTheNetwork()
        {
            // A body that is not JSON gives an InvalidCastException as the error, and the log
            // shows Code:0 because no code was parsed.
            var response = Receive<GetOcrTextResponse>("<html>portal login</html>");

            Assert.IsType<InvalidCastException>(response.Error);
            Assert.False(response.IsSuccessBusiness);
            Assert.Contains("Code:0", response.BuildErrorLog());
        }
    }
}
