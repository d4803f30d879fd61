/*
 * Checks the registered English composition provider against a local HttpServer. The constructor
 * points EASICAMERA_COMPOSITION_HOST at a free port, then registers and resolves the provider.
 * Each test sets the server's canned JSON, calls the provider, and then reads back both the
 * recorded requests and the parsed result.
 */
using System;
using System.Threading.Tasks;
using EasiCamera.Business;
using Sytazo.Composition;
using Xunit;

namespace EasiCamera.Tests.Network
{
    /// <summary>
    /// 010's EnglishCompositionProvider as the shell registers it, posting to a correction service
    /// played here on 127.0.0.1 (EASICAMERA_COMPOSITION_HOST); the image correction goes to the
    /// host's port 8802.
    /// </summary>
    [Collection("Communication")]
    public class EnglishCompositionTests : IDisposable
    {
        private const string Scored = "{\"code\":0,\"message\":\"ok\",\"data\":{\"status\":1,\"content\":{\"exception_status\":0,\"result\":{" +
            "\"essay_score\":82.5,\"process_essay_text\":[\"I goes to school.\"],\"three_dimension_scores\":{\"vocab\":25,\"coherence\":30,\"grammar_sent\":27.5}," +
            "\"grammar_errors_list\":[[{\"fromx\":2,\"fromy\":0,\"tox\":6,\"toy\":0,\"ruleId\":\"AGREEMENT\",\"context\":\"I goes\",\"replacements\":[\"go\"]}]]," +
            "\"evaluation_text\":\"\",\"spelling_errors_list\":[]}}}}";

        private readonly int _port = HttpServer.FreePort();
        private readonly HttpServer _server;
        private readonly EnglishCompositionProvider _provider;

        public EnglishCompositionTests()
        {
            // Listens on the free port and on 8802 at once, so the text request and the image
            // request both land in the same Requests queue.
            _server = new HttpServer(_port, 8802);
            // Set before the container makes the provider in the next two lines. Dispose clears it
            // again because an environment variable is process-wide.
            Environment.SetEnvironmentVariable("EASICAMERA_COMPOSITION_HOST", $"http://127.0.0.1:{_port}/composition");
            Container.Current.Set<IEnglishCompositionProvider>(() => new EnglishCompositionProvider());
            _provider = (EnglishCompositionProvider)Container.Current.Get<IEnglishCompositionProvider>();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EASICAMERA_COMPOSITION_HOST", null);
            _server.Dispose();
        }

        [Fact]
        public async Task TextAndImage_ArePosted_AndTheScoredResultIsParsed()
        {
            // One Answer serves both calls, so both responses must parse to the same result.
            _server.Answer = Scored;

            var byText = await _provider.GetCorrectEnglishCompositionByTextResult("I goes to school.");
            var byImage = await _provider.GetCorrectEnglishCompositionByImageResult("aW1hZ2U=");

            // Requests.Take blocks until a request is recorded and returns requests in arrival
            // order. The text call goes to the variable's host and the image call goes to 8802 on
            // the same path; the third field is the token header.
            Assert.Equal($"POST http://127.0.0.1:{_port}/composition/short_composition_correction YOUR_USER_TOKEN {{\"content\":\"I goes to school.\"}}", _server.Requests.Take());
            Assert.Equal("POST http://127.0.0.1:8802/composition/short_composition_correction YOUR_USER_TOKEN {\"image_base64\":\"aW1hZ2U=\"}", _server.Requests.Take());
            foreach (var response in new[] { byText, byImage })
            {
                Assert.True(response.IsSuccessBusiness);
                Assert.Equal(82.5, response.Content.Result.EssayScore);
                Assert.Equal(27.5, response.Content.Result.DimensionScores.GrammarScore);
                // The outer and the inner GrammarErrors lists must each hold exactly one entry,
                // matching the nested array in Scored.
                var error = Assert.Single(Assert.Single(response.Content.Result.GrammarErrors));
                Assert.Equal(("I goes", 2, 6, "go"), (error.Context, error.FromX, error.ToX, Assert.Single(error.Replacements)));
            }
        }

        [Fact]
        public async Task Ocr_ReturnsTheImagesText()
        {
            _server.Answer = "{\"code\":0,\"data\":{\"status\":1,\"text\":{\"context\":\"I goes to school.\",\"title\":\"My day\"}}}";

            var response = await _provider.GetOcrText("aW1hZ2U=");

            Assert.Equal($"POST http://127.0.0.1:{_port}/composition/ocr YOUR_USER_TOKEN {{\"image_base64\":\"aW1hZ2U=\"}}", _server.Requests.Take());
            Assert.True(response.IsSuccessBusiness);
            Assert.Equal(("I goes to school.", "My day"), (response.TextInfo.Context, response.TextInfo.Title));
        }

        [Fact]
        public async Task AnErrorEnvelope_IsAFailure()
        {
            _server.Answer = "{\"code\":40001,\"message\":\"token expired\",\"data\":null}";

            var response = await _provider.GetCorrectEnglishCompositionByTextResult("I goes to school.");

            Assert.False(response.IsSuccessBusiness);
            // A nonzero code with null data must give a failed response that still carries the
            // envelope's code and message.
            Assert.Equal((40001, "token expired"), (response.Code, response.Message));
            Assert.Null(response.Content);
        }
    }
}
