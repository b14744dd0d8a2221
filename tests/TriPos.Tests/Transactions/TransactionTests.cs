using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using ServiceStack;
using TriPos.Shared.Messaging;
using TriPos.Tests.Pipeline;
using Xunit;

namespace TriPos.Tests.Transactions
{
    /// <summary>
    /// Jobs 2–4 from the started program to the gateway stand-in (which declines 9000 + n with code n): the sale on other
    /// Null pads, authorization with its completion and incremental, and refund, credit, return, reversal, void, force.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class TransactionTests
    {
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "triPOS.config");
        private readonly StartedProgram program;

        public TransactionTests(StartedProgram program)
        {
            this.program = program;
        }

        /// <summary>
        /// Sends the request (retrying while the lane's pad is not connected yet); returns the answer and the gateway requests it made.
        /// Waits first for the host to be online again when an earlier test stopped the gateway (else the request is stored offline).
        /// </summary>
        private Tuple<string, string[]> Run(string path, string json)
        {
            WaitForHostOnline();
            var sent = program.Gateway.Requests.Count;
            var answer = program.Post(path, json);
            for (var i = 0; i < 20 && answer.Item2.Contains("Could not find a"); i++)
            {
                Thread.Sleep(500);
                answer = program.Post(path, json);
            }

            Assert.True(answer.Item1 == HttpStatusCode.OK, answer.Item2);
            return Tuple.Create(answer.Item2, program.Gateway.Requests.Skip(sent).ToArray());
        }

        /// <summary>Waits (up to 20 s) until the program's host connectivity watcher sees the gateway again.</summary>
        internal static void WaitForHostOnline()
        {
            var status = HostContext.Resolve<HostConnectionStatus>();
            for (var i = 0; i < 40 && !status.IsOnline; i++)
            {
                Thread.Sleep(500);
            }
        }

        private string SaleTransactionId()
        {
            var sale = Run("api/v1/sale", "{\"laneId\":1,\"transactionAmount\":\"3.00\"}").Item1;
            return Regex.Match(sale, "\"transactionId\":\"(\\d+)\"").Groups[1].Value;
        }

        /// <summary>Job 2 on lane 9, added for the case on the given Null pad; the config is put back after.</summary>
        [Theory]
        [InlineData("DebitNull", "\"allowDebit\":true", "<DebitCardSale ", "\"paymentType\":\"Debit\"", "\"pinVerified\":true")]
        public void SaleOnAnotherNullPadReachesTheGateway(string driver, string configuration, string message, string paymentType, string entry)
        {
            var original = File.ReadAllText(ConfigPath);
            var reload = "{\"listeningPort\":\"" + Regex.Match(original, "<listeningPort>(\\d+)</listeningPort>").Groups[1].Value + "\",\"useHttps\":\"false\"}";
            try
            {
                var lane = "{\"laneId\":9,\"description\":\"Lane 9\",\"driver\":\"" + driver + "\",\"isContactlessMsdEntryAllowed\":true,\"isContactlessEmvEntryAllowed\":false," +
                    "\"isManualEntryAllowed\":false,\"terminalId\":\"0009\",\"terminalType\":\"PointOfSale\",\"serial\":{\"comPort\":\"COM9\",\"dataBits\":\"8\"," +
                    "\"parity\":\"None\",\"stopBits\":\"One\",\"handshake\":\"None\",\"baudRate\":\"19200\"}}";
                Assert.Contains("\"laneCreated\":true", program.Send(HttpMethod.Post, "api/v1/configuration/lanes/serial", lane).Item2);
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);

                var answer = Run("api/v1/sale", "{\"laneId\":9,\"transactionAmount\":\"5.00\",\"configuration\":{" + configuration + "}}");

                Assert.True(answer.Item1.Contains("\"isApproved\":true"), answer.Item1);
                Assert.Contains(paymentType, answer.Item1);
                Assert.Contains(entry, answer.Item1);
                Assert.Contains(answer.Item2, r => r.Contains(message) && r.Contains("5.00"));
            }
            finally
            {
                program.Send(HttpMethod.Delete, "api/v1/configuration/lanes/serial/9");
                File.WriteAllText(ConfigPath, original);
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);
                File.WriteAllText(ConfigPath, original);
            }
        }

        /// <summary>A chip sale on lane 5, added on the ConfigurableNull pad switched over its port 7000 to an encrypted contact chip entry:
        /// the EMV steps send the card's EMV data and the answer carries the EMV fields; the config is put back after.</summary>
        [Fact]
        public void ChipSaleRunsTheEmvStepsToTheGateway()
        {
            var original = File.ReadAllText(ConfigPath);
            var reload = "{\"listeningPort\":\"" + Regex.Match(original, "<listeningPort>(\\d+)</listeningPort>").Groups[1].Value + "\",\"useHttps\":\"false\"}";
            try
            {
                var lane = "{\"laneId\":5,\"description\":\"Lane 5\",\"driver\":\"ConfigurableNull\",\"isContactlessMsdEntryAllowed\":false,\"isContactlessEmvEntryAllowed\":false," +
                    "\"isManualEntryAllowed\":false,\"terminalId\":\"0005\",\"terminalType\":\"PointOfSale\",\"serial\":{\"comPort\":\"COM5\",\"dataBits\":\"8\"," +
                    "\"parity\":\"None\",\"stopBits\":\"One\",\"handshake\":\"None\",\"baudRate\":\"19200\"}}";
                Assert.Contains("\"laneCreated\":true", program.Send(HttpMethod.Post, "api/v1/configuration/lanes/serial", lane).Item2);
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);
                using (var pad = new HttpClient())
                {
                    // The pad opens its port when the lane's pad is connected and configured, about a second after the reload.
                    var chip = "{\"pinPadCardInputType\":\"EncryptedContactIccCardEntry\"}";
                    for (var i = 0; i < 40 && !pad.PutAsync("http://127.0.0.1:7000/carddata", new StringContent(chip)).ContinueWith(t => !t.IsFaulted && t.Result.IsSuccessStatusCode).Result; i++)
                    {
                        Thread.Sleep(500);
                    }

                    var emv = "{\"Track2EquivalentData\":\"R2FzkAEBARnSISIBF1iSiIk=\",\"EncryptedData\":\"6851E9E227F9F79A48A17D95357C6419\",\"EncryptedDataKsn\":\"629949010000668013F9\",\"Encryption\":\"TdesPkcs7\"}";
                    Assert.True(pad.PutAsync("http://127.0.0.1:7000/emv", new StringContent(emv)).Result.IsSuccessStatusCode);
                }

                var answer = Run("api/v1/sale", "{\"laneId\":5,\"transactionAmount\":\"6.00\"}");

                Assert.True(answer.Item1.Contains("\"isApproved\":true"), answer.Item1);
                Assert.Contains("\"applicationIdentifier\":\"A0000000031010\"", answer.Item1);
                Assert.Contains(answer.Item2, r => r.Contains("<CreditCardSale ") && r.Contains("<EMVData>") && r.Contains("6.00"));
            }
            finally
            {
                program.Send(HttpMethod.Delete, "api/v1/configuration/lanes/serial/5");
                File.WriteAllText(ConfigPath, original);
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);
                File.WriteAllText(ConfigPath, original);
            }
        }

        /// <summary>Job 2 with a tip passed in, on lane 9 (Null pad, not interactive, so nothing is confirmed on it): the tip is
        /// added once to the total; the config is put back after.</summary>
        [Fact]
        public void PassedInTipIsAddedOnceOnANonInteractivePad()
        {
            var original = File.ReadAllText(ConfigPath);
            var reload = "{\"listeningPort\":\"" + Regex.Match(original, "<listeningPort>(\\d+)</listeningPort>").Groups[1].Value + "\",\"useHttps\":\"false\"}";
            try
            {
                var lane = "<serialLane laneId=\"4\" description=\"Lane 4\"><host><terminalId>0004</terminalId></host><pinpad><driver>Null</driver>" +
                    "<comPort>COM4</comPort><baudRate>19200</baudRate><dataBits>8</dataBits><parity>None</parity><stopBits>One</stopBits>" +
                    "<handshake>None</handshake><terminalType>PointOfSale</terminalType><isInteractiveMode>false</isInteractiveMode></pinpad></serialLane>";
                File.WriteAllText(ConfigPath, original.Replace("</serialLane>", "</serialLane>" + lane));
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);

                var answer = Run("api/v1/sale", "{\"laneId\":4,\"transactionAmount\":\"5.00\",\"tipAmount\":\"1.00\",\"configuration\":{\"tipOptions\":{\"type\":\"Amount\",\"tipSelections\":\"1,2\",\"otherOption\":\"None\"}}}");

                Assert.True(answer.Item1.Contains("\"isApproved\":true"), answer.Item1);
                Assert.Contains("\"tipAmount\":1", answer.Item1);
                Assert.Contains("\"totalAmount\":6", answer.Item1);
                Assert.Contains(answer.Item2, r => r.Contains("<CreditCardSale ") && r.Contains("<TransactionAmount>6.00<"));
            }
            finally
            {
                File.WriteAllText(ConfigPath, original);
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);
                File.WriteAllText(ConfigPath, original);
            }
        }

        /// <summary>Job 3: an authorization, then its incremental and its completion by the transaction id it got.</summary>
        [Fact]
        public void AuthorizationIsIncreasedAndCompletedByItsTransactionId()
        {
            var authorization = Run("api/v1/authorization", "{\"laneId\":1,\"transactionAmount\":\"2.00\"}");
            Assert.Contains("\"isApproved\":true", authorization.Item1);
            Assert.Contains(authorization.Item2, r => r.Contains("<CreditCardAuthorization "));
            var transactionId = Regex.Match(authorization.Item1, "\"transactionId\":\"(\\d+)\"").Groups[1].Value;

            var incremental = Run("api/v1/authorization/" + transactionId + "/incremental", "{\"laneId\":1,\"transactionAmount\":\"1.00\"}");
            var completion = Run("api/v1/authorization/" + transactionId + "/completion", "{\"laneId\":1,\"transactionAmount\":\"3.00\"}");

            Assert.Contains("\"isApproved\":true", incremental.Item1);
            Assert.Contains(incremental.Item2, r => r.Contains("<CreditCardIncrementalAuthorization ") && r.Contains(transactionId));
            Assert.Contains("\"isApproved\":true", completion.Item1);
            Assert.Contains(completion.Item2, r => r.Contains("<CreditCardAuthorizationCompletion ") && r.Contains(transactionId));
        }

        /// <summary>Job 4 without an earlier transaction: refund (and its /credit alias) read the card, force credit takes an approval number.</summary>
        [Theory]
        [InlineData("api/v1/refund", "{\"laneId\":1,\"transactionAmount\":\"1.00\"}", "<CreditCardCredit ")]
        [InlineData("api/v1/credit", "{\"laneId\":1,\"transactionAmount\":\"1.00\"}", "<CreditCardCredit ")]
        [InlineData("api/v1/force/credit", "{\"laneId\":1,\"transactionAmount\":\"1.00\",\"approvalNumber\":\"123456\"}", "<CreditCardForce ")]
        [InlineData("api/v1/force/credit", "{\"laneId\":1,\"transactionAmount\":\"1.00\",\"approvalNumber\":\"123456\",\"configuration\":null}", "<CreditCardForce ")]
        public void RefundAndForceReachTheGateway(string path, string json, string message)
        {
            var answer = Run(path, json);

            Assert.Contains("\"isApproved\":true", answer.Item1);
            Assert.Contains(answer.Item2, r => r.Contains(message));
        }

        /// <summary>Job 4 on an earlier sale: return (both routes), reversal and void name its transaction id.</summary>
        [Theory]
        [InlineData("api/v1/return/{0}/credit", "{\"laneId\":1,\"transactionAmount\":\"1.00\"}", "<CreditCardReturn ", "Approved")]
        [InlineData("api/v1/sale/{0}/return/credit", "{\"laneId\":1,\"transactionAmount\":\"1.00\"}", "<CreditCardReturn ", "Approved")]
        [InlineData("api/v1/reversal/{0}/credit", "{\"laneId\":1,\"transactionAmount\":\"3.00\"}", "<CreditCardReversal ", "Completed")]
        [InlineData("api/v1/void/{0}", "{\"laneId\":1}", "<CreditCardVoid ", "Completed")]
        public void ReturnReversalAndVoidNameTheSale(string path, string json, string message, string status)
        {
            var transactionId = SaleTransactionId();

            var answer = Run(string.Format(path, transactionId), json);

            Assert.Contains("\"isApproved\":true", answer.Item1);
            Assert.Contains("\"statusCode\":\"" + status + "\"", answer.Item1);
            Assert.Contains(answer.Item2, r => r.Contains(message) && r.Contains(transactionId));
        }

        /// <summary>The gateway's decline comes back as a declined answer on each kind of card transaction.</summary>
        [Theory]
        [InlineData("api/v1/authorization")]
        [InlineData("api/v1/refund")]
        [InlineData("api/v1/force/credit")]
        public void GatewayDeclineIsNotApproved(string path)
        {
            var answer = Run(path, "{\"laneId\":1,\"transactionAmount\":\"9020.00\",\"approvalNumber\":\"123456\"}");

            Assert.Contains("\"isApproved\":false", answer.Item1);
            Assert.Contains("\"statusCode\":\"Declined\"", answer.Item1);
        }

        /// <summary>Request rules the jobs rest on stop the request before any gateway request: a reversal of EBT needs its EBT type,
        /// cashback on a card that is not debit cancels the sale (the lane's Null pad reads a credit card), and an amount that is not a
        /// number is a validation error.</summary>
        [Theory]
        [InlineData("api/v1/reversal/1/ebt", "{\"laneId\":1,\"transactionAmount\":\"1.00\"}", "EBT")]
        [InlineData("api/v1/sale", "{\"laneId\":1,\"transactionAmount\":\"1.00\",\"requestedCashbackAmount\":\"2.00\"}", "\"statusCode\":\"Unknown\"")]
        [InlineData("api/v1/sale", "{\"laneId\":1,\"transactionAmount\":\"abc\"}", "Transaction amount is required")]
        [InlineData("api/v1/authorization", "{\"laneId\":1,\"transactionAmount\":\"abc\"}", "Transaction amount is required")]
        [InlineData("api/v1/refund", "{\"laneId\":1,\"transactionAmount\":\"abc\"}", "Transaction amount is required")]
        [InlineData("api/v1/force/credit", "{\"laneId\":1,\"transactionAmount\":\"abc\",\"approvalNumber\":\"123456\"}", "Transaction amount is required")]
        public void RequestRulesStopBeforeTheGateway(string path, string json, string expected)
        {
            var sent = program.Gateway.Requests.Count;

            var answer = program.Post(path, json);

            Assert.True(answer.Item2.Contains(expected), answer.Item2);
            Assert.Equal(sent, program.Gateway.Requests.Count);
        }

        /// <summary>A balance query needs gift or EBT: the credit chosen on lane 1's Null pad is refused as not supported.</summary>
        [Fact]
        public void BalanceQueryOnACreditCardIsRefusedAsNotSupported()
        {
            var answer = Run("api/v1/balance", "{\"laneId\":1}");

            Assert.True(answer.Item1.Contains("\"statusCode\":\"CardNotSupported\""), answer.Item1);
            Assert.Empty(answer.Item2);
        }

        /// <summary>The host's status on an incremental answer comes back by its name, not as a bare number.</summary>
        [Fact]
        public void IncrementalAnswerNamesItsStatus()
        {
            var answer = Run("api/v1/authorization/1234/incremental", "{\"laneId\":1,\"transactionAmount\":\"1.00\"}");

            Assert.Contains("\"statusCode\":\"TransactionCompleted\"", answer.Item1);
        }
    }
}
