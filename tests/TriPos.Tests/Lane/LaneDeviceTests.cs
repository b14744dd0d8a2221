/*
 * Drives the lane device routes of the shared started program on lane 1, which uses the Null PIN
 * pad. It checks success bodies, the errors returned for features that pad lacks, and validation
 * errors for missing or unknown body values. The pad connects some time after start or after a
 * config reload, so most calls go through a retrying Send. One test adds lane 6 with a different
 * driver through the configuration API and reloads the server settings. Afterwards it restores the
 * config file and reloads again, so the other tests in the collection see the original lanes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using TriPos.Tests.Pipeline;
using Xunit;

namespace TriPos.Tests.Lane
{
    /// <summary>
    /// Job 8: the lane device routes on lane 1 (Null PIN pad) of the started program.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class LaneDeviceTests
    {
        /// <summary>
        /// The shared running program, injected from the collection fixture.
        /// </summary>
        private readonly StartedProgram program;

        public LaneDeviceTests(StartedProgram program)
        {
            this.program = program;
        }

        /// <summary>The lane's PIN pad is connected and configured by the connection monitor about a second after the start (or a config read).</summary>
        private Tuple<HttpStatusCode, string> Send(string verb, string path, string json)
        {
            var answer = program.Send(new HttpMethod(verb), path, json);
            // Retries up to 20 times with a 500 ms pause (about 10 seconds) while the body says
            // the pad was not found. Any other answer returns at once. If the pad never appears,
            // the last answer is returned so the assertion shows it.
            for (var i = 0; i < 20 && answer.Item2.Contains("Could not find a"); i++)
            {
                Thread.Sleep(500);
                answer = program.Send(new HttpMethod(verb), path, json);
            }

            return answer;
        }

        [Theory]
        [InlineData("GET", "api/v1/card/1", null, "\"cardType\":\"NonFinancial\"")]
        [InlineData("GET", "api/v1/card/nonfinancial/1", null, "\"track2\":\"4895280000000006=2512101\"")]
        [InlineData("GET", "api/v1/barcode/1", null, "\"readData\":\"012345678905\"")]
        [InlineData("GET", "api/v1/signature/1?form=simple", null, "\"statusCode\":\"SignaturePresent\"")]
        [InlineData("GET", "api/v1/signature", null, "/api/v1/signature/1\"")]
        [InlineData("POST", "api/v1/display", "{\"laneId\":1,\"text\":\"Hello\"}", "\"_type\":\"displayResponse\"")]
        [InlineData("POST", "api/v1/idle", "{\"laneId\":1}", "\"_type\":\"idleResponse\"")]
        [InlineData("POST", "api/v1/reboot", "{\"laneId\":1}", "\"_type\":\"rebootLaneResponse\"")]
        [InlineData("POST", "api/v1/scrollingDisplay", "{\"laneId\":1,\"lineItem\":\"Cookies 3.99\",\"subtotal\":\"3.99\",\"tax\":\"0.30\",\"total\":\"4.29\"}", "\"_type\":\"scrollingDisplayResponse\"")]
        [InlineData("POST", "api/v1/receipt", "{\"laneId\":1,\"accountNumber\":\"************0006\",\"cardLogo\":\"Visa\",\"entryMode\":\"Swiped\",\"isApproved\":true,\"referenceNumber\":\"1\",\"subTotalAmount\":1.00,\"terminalId\":\"0001\",\"transactionDateTime\":\"2024-01-01 12:00:00\"}", "\"printResult\":\"Success\"")]
        public void Lane_device_route_answers_from_the_null_pad(string verb, string path, string json, string expected)
        {
            var answer = Send(verb, path, json);

            // The body is passed as the failure message, so an unexpected status shows the
            // server's error.
            Assert.True(answer.Item1 == HttpStatusCode.OK, answer.Item2);
            Assert.Contains(expected, answer.Item2);
        }

        /// <summary>
        /// A lane added on the FinancialCardReadNull pad (the config is read again, then put back) reads its encrypted swipe as a
        /// financial card. Lane 6: no other test adds it, so the connection pool holds no pad of another driver for it.
        /// </summary>
        [Fact]
        public void Financial_card_read_on_the_FinancialCardReadNull_lane_gives_the_masked_account()
        {
            var configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "triPOS.config");
            // The file text is kept so the finally block can put it back exactly.
            var original = File.ReadAllText(configPath);
            // The reload body reuses the port taken from the file's listeningPort element, so the
            // program keeps listening where the tests send.
            var reload = "{\"listeningPort\":\"" + System.Text.RegularExpressions.Regex.Match(original, "<listeningPort>(\\d+)</listeningPort>").Groups[1].Value + "\",\"useHttps\":\"false\"}";
            try
            {
                // Adds serial lane 6 with the FinancialCardReadNull driver; the program stores it
                // in the config.
                program.Send(HttpMethod.Post, "api/v1/configuration/lanes/serial", "{\"laneId\":6,\"description\":\"Lane 6\",\"driver\":\"FinancialCardReadNull\",\"isContactlessMsdEntryAllowed\":false," +
                    "\"isContactlessEmvEntryAllowed\":false,\"isManualEntryAllowed\":true,\"terminalId\":\"0006\",\"terminalType\":\"PointOfSale\",\"serial\":{\"comPort\":\"COM6\",\"dataBits\":\"8\",\"parity\":\"None\",\"stopBits\":\"One\",\"handshake\":\"None\",\"baudRate\":\"19200\"}}");
                // Reloading the server settings makes the program read the config again, so lane 6
                // becomes available.
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);

                // Goes through the retrying Send because lane 6's pad connects only after the
                // reload.
                var answer = Send("GET", "api/v1/card/financial/6", null);

                Assert.True(answer.Item1 == HttpStatusCode.OK, answer.Item2);
                Assert.Contains("\"accountNumber\":\"************0006\"", answer.Item2);
            }
            finally
            {
                // The file is restored before the reload so the program reads the original lanes
                // and drops lane 6.
                File.WriteAllText(configPath, original);
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);
                // Written again after the reload, so the file ends byte-for-byte as it was
                // whatever that request stored.
                File.WriteAllText(configPath, original);
            }
        }

        /// <summary>What the Null pad can't do is answered with the code's own error.</summary>
        [Theory]
        [InlineData("GET", "api/v1/card/financial/1", null, HttpStatusCode.NotFound, "could not be parsed as Financial Data")]
        [InlineData("GET", "api/v1/input/1?promptType=Zip", null, HttpStatusCode.BadRequest, "Input feature is not supported")]
        [InlineData("GET", "api/v1/selection/1?form=YesNoTextArea&text=ok", null, HttpStatusCode.BadRequest, "Selection feature is not supported")]
        [InlineData("GET", "api/v1/pinPadSelectionPrompt?laneId=1&promptText=Pick&options=a|b", null, HttpStatusCode.BadRequest, "Selection feature is not supported")]
        [InlineData("POST", "api/v1/cancel", "{\"laneId\":1}", HttpStatusCode.InternalServerError, "Transaction cancellation cannot be requested at this stage.")]
        public void Null_pad_limits_come_back_as_the_codes_errors(string verb, string path, string json, HttpStatusCode status, string expected)
        {
            // Retrying Send, so "pad not found" is not mistaken for the feature error under test.
            var answer = Send(verb, path, json);

            Assert.True(answer.Item1 == status, answer.Item2);
            Assert.Contains(expected, answer.Item2);
        }

        /// <summary>Members the body leaves out reach the request's validator (not the binding).</summary>
        [Theory]
        [InlineData("api/v1/cancel", "{}", "laneId cannot be null or 0, laneId not found in triPOS.config")]
        [InlineData("api/v1/idle", "{\"laneId\":7}", "laneId not found in triPOS.config")]
        [InlineData("api/v1/receipt", "{\"laneId\":1}", "SubTotalAmount cannot be null.,TransactionDateTime cannot be null.")]
        public void Missing_or_unknown_values_come_back_as_validation_errors(string path, string json, string expected)
        {
            // Plain Send with no retry, because these answers come from request validation and not
            // from the pad.
            var answer = program.Send(HttpMethod.Post, path, json);

            Assert.True(answer.Item1 == HttpStatusCode.BadRequest, answer.Item2);
            // The exception type name appears in the body along with the messages. For the
            // receipt, several messages are joined with commas.
            Assert.Contains("RequestValidationException", answer.Item2);
            Assert.Contains(expected, answer.Item2);
        }
    }
}
