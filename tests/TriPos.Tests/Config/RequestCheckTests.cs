/*
 * Sends failing requests through the shared started program and checks the status code and a
 * fragment of the body that the exception handlers produce. It also runs the header validation
 * attribute directly on a fake request, checking that each missing or malformed application header
 * throws the expected exception type and message. The collection attribute makes xUnit share one
 * StartedProgram instance across every class in that collection.
 */
using System;
using System.Net;
using System.Net.Http;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Api.ServiceModels;
using TriPos.Shared.Exceptions;
using TriPos.Tests.Api;
using TriPos.Tests.Pipeline;
using Xunit;

namespace TriPos.Tests.Config
{
    /// <summary>
    /// Job 12: the checks every service runs, and the answers of the exception handlers, through the started program.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class RequestCheckTests
    {
        /// <summary>
        /// Supplied by xUnit from the collection fixture; the same running program is used by all
        /// tests in the collection.
        /// </summary>
        private readonly StartedProgram program;

        public RequestCheckTests(StartedProgram program)
        {
            this.program = program;
        }

        [Theory]
        [InlineData("GET", "api/v1/test/serviceException", null, HttpStatusCode.InternalServerError, "General exception thrown for testing Service Exception Request")]
        // The POST action takes object, so no service method serves the request: the framework's error is the uncaught exception.
        [InlineData("POST", "api/v1/test/uncaughtException", "{}", HttpStatusCode.InternalServerError, "\"exceptionType\":\"System.NotImplementedException\"")]
        [InlineData("POST", "api/v1/idle", "{\"laneId\":\"\"}", HttpStatusCode.BadRequest, "'' is an invalid value for laneId")]
        [InlineData("POST", "api/v1/idle", "{\"laneId\":0}", HttpStatusCode.BadRequest, "laneId cannot be null or 0, laneId not found in triPOS.config")]
        public void ErrorsAnswerThroughTheCodesHandlers(string verb, string path, string json, HttpStatusCode status, string expected)
        {
            // Send answers with a tuple: Item1 is the HTTP status and Item2 the body text.
            var answer = program.Send(new HttpMethod(verb), path, json);

            Assert.Equal(status, answer.Item1);
            // Contains, not Equal, because the body is a larger JSON document around the message.
            Assert.Contains(expected, answer.Item2);
        }

        [Theory]
        [InlineData(null, "x", "1.0.0", typeof(InvalidRequestException), "The request header is missing [tp-application-id].")]
        [InlineData("12a", "x", "1.0.0", typeof(InvalidApplicationIdException), "The tp-application-id must be an integer.")]
        [InlineData("1234", null, "1.0.0", typeof(InvalidRequestException), "The request header is missing [tp-application-name].")]
        [InlineData("1234", "x", " ", typeof(InvalidRequestException), "The request header is missing [tp-application-version].")]
        public void ApplicationHeadersAreRequired(string id, string name, string version, Type exceptionType, string message)
        {
            // Headers are assigned even when null, so the null cases exercise a header that has no
            // value.
            var request = new FakeRequest();
            request.Headers["tp-application-id"] = id;
            request.Headers["tp-application-name"] = name;
            // In one case the version is a single space, and it is reported as missing just like
            // an absent header.
            request.Headers["tp-application-version"] = version;

            // A SaleRequest with LaneId 1 is passed as the request body, so only the headers can
            // make the check fail.
            var exception = Assert.Throws(exceptionType, () => new HeaderValidationAttribute().Execute(request, request.Response, new SaleRequest { LaneId = 1 }));

            // The message is compared exactly, including the bracketed header name and the final
            // period.
            Assert.Equal(message, exception.Message);
        }
    }
}
