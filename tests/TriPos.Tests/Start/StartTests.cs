/*
 * Starts the program's AppHost once for the whole class through the RunningAppHost fixture and
 * calls it over HTTP. The tests ask for the versions list in JSON and in XML, send a request with
 * an unknown developer key, and call a lane's card endpoint right after start. Every call goes
 * through Get, which adds the client application headers and the given tp-authorization value.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using TriPos.SelfHostService;
using Xunit;

namespace TriPos.Tests.Start
{
    /// <summary>
    /// Job 1 (start and discovery) and job 12 (tp-authorization check): the program's AppHost, started on a free loopback
    /// port with the triPOS.config shipped beside it (test mode APPCONFIG, one developer key).
    /// </summary>
    public class StartTests : IClassFixture<StartTests.RunningAppHost>
    {
        private const string DeveloperKey = "0b5e7b51-2b4a-4f3c-9d1e-7a6c3f2e1d09";

        private readonly RunningAppHost host;

        public StartTests(RunningAppHost host)
        {
            this.host = host;
        }

        [Theory]
        [InlineData("application/json", "{")]
        [InlineData("application/xml", "<")]
        public void VersionsAnswerInTheFormatAsked(string accept, string expectedStart)
        {
            // The Accept header alone selects the format, and the response's content type must
            // echo it.
            var response = host.Get("api/versions", accept, "Version=1.0, Credential=" + DeveloperKey);
            var body = response.Content.ReadAsStringAsync().Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(accept, response.Content.Headers.ContentType.MediaType);
            Assert.StartsWith(expectedStart, body.TrimStart());
            Assert.Contains("apiVersionsResponse", body);
            Assert.Contains("/api/v1", body);
        }

        [Fact]
        public void UnknownDeveloperKeyGetsTheSecurityErrorResponse()
        {
            var response = host.Get("api/versions", "application/json", "Version=1.0, Credential=not-a-developer");
            var body = response.Content.ReadAsStringAsync().Result;

            // An unknown credential is answered with 401 and the developer account error, not with
            // the versions body.
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
            Assert.Contains("Invalid developer account", body);
        }

        [Fact]
        public void LaneAnswersAsSoonAsTheProgramListens()
        {
            // No wait or retry here: the lane must answer OK on the first request after the host
            // starts.
            var response = host.Get("api/v1/card/1", "application/json", "Version=1.0, Credential=" + DeveloperKey);

            Assert.True(response.StatusCode == HttpStatusCode.OK, response.Content.ReadAsStringAsync().Result);
        }

        public sealed class RunningAppHost : IDisposable
        {
            private readonly AppHost appHost = new AppHost();
            private readonly HttpClient client = new HttpClient();

            /// <summary>
            /// Binds port 0 so the OS picks a free loopback port, reads it back, and frees it for
            /// AppHost.Start on the same address.
            /// </summary>
            public RunningAppHost()
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();

                client.BaseAddress = new Uri($"http://127.0.0.1:{port}/");
                appHost.Init();
                appHost.Start(client.BaseAddress.ToString());
            }

            /// <summary>
            /// TryAddWithoutValidation lets the custom tp- headers and the tp-authorization value
            /// through without HttpClient's header format checks. The call blocks on Result.
            /// </summary>
            public HttpResponseMessage Get(string path, string accept, string authorization)
            {
                var request = new HttpRequestMessage(HttpMethod.Get, path);
                request.Headers.TryAddWithoutValidation("Accept", accept);
                request.Headers.TryAddWithoutValidation("tp-application-id", "1234");
                request.Headers.TryAddWithoutValidation("tp-application-name", "TriPos.Tests");
                request.Headers.TryAddWithoutValidation("tp-application-version", "1.0.0");
                request.Headers.TryAddWithoutValidation("tp-authorization", authorization);
                return client.SendAsync(request).Result;
            }

            /// <summary>
            /// Disposes the HTTP client first, then the app host.
            /// </summary>
            public void Dispose()
            {
                client.Dispose();
                appHost.Dispose();
            }
        }
    }
}
