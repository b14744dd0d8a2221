/*
 * Sends GET requests to each discovery and status route of the shared started program and checks
 * for a 200 and a fragment of the body, such as a link href, a rel or a _type. A separate test
 * stops the gateway the program talks to and checks that host status reports Offline. It restarts
 * the gateway afterwards so the other tests in the collection still see it online.
 */
using System.Configuration;
using System.Net;
using System.Net.Http;
using TriPos.Tests.Pipeline;
using Xunit;

namespace TriPos.Tests.Config
{
    /// <summary>
    /// Jobs 1 (discovery) and 9 (status), through the started program with the gateway stand-in.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class StatusAndDiscoveryTests
    {
        /// <summary>
        /// The shared running program, injected from the collection fixture.
        /// </summary>
        private readonly StartedProgram program;

        public StatusAndDiscoveryTests(StartedProgram program)
        {
            this.program = program;
        }

        [Theory]
        [InlineData("api/versions", "\"_type\":\"apiVersionsResponse\"")]
        [InlineData("api/v1", "/api/v1/sale\"")]
        [InlineData("api/v1/card", "\"rel\":\"card\"")]
        [InlineData("api/v1/card/financial", "\"rel\":\"financialCard\"")]
        [InlineData("api/v1/card/nonfinancial", "\"rel\":\"nonFinancialCard\"")]
        [InlineData("api/v1/force", "/api/v1/force/credit\"")]
        [InlineData("api/v1/gift", "/api/v1/gift/activate\"")]
        [InlineData("api/v1/selection", "/api/v1/selection/1\"")]
        [InlineData("api/v1/status", "\"rel\":\"hostStatus\"")]
        [InlineData("api/v1/status/host", "\"hostStatus\":\"Online\"")]
        [InlineData("api/v1/status/lane/1", "\"_type\":\"laneStatusResponse\"")]
        [InlineData("api/v1/status/triPOS/hello", "{\"echo\":\"hello\"")]
        [InlineData("api/v1/storedtransactions/1", "\"_type\":\"getStoredTransactionsResponse\"")]
        public void DiscoveryAndStatusRoutesAnswer(string path, string expected)
        {
            var answer = program.Send(HttpMethod.Get, path);

            Assert.Equal(HttpStatusCode.OK, answer.Item1);
            // Fragments end at a closing quote where needed, so "/api/v1/sale" cannot be matched
            // by a longer href.
            Assert.Contains(expected, answer.Item2);
        }

        [Fact]
        public void HostStatusIsOfflineWhileTheGatewayIsDown()
        {
            // Stopping the gateway affects every test in the collection until it is started again.
            program.Gateway.Stop();
            try
            {
                var answer = program.Send(HttpMethod.Get, "api/v1/status/host");

                Assert.Contains("\"hostStatus\":\"Offline\"", answer.Item2);
            }
            finally
            {
                // Restarted in finally at the configured HostUrl, so a failed assertion does not
                // leave the shared gateway down for later tests.
                program.Gateway.Start(ConfigurationManager.AppSettings["HostUrl"]);
            }
        }
    }
}
