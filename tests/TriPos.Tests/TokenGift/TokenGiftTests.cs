/*
 * Runs end-to-end tests against the shared started program. Most tests send HTTP requests through
 * program.Send or through the retrying Send helper. AssertReachesGateway then checks for an OK
 * answer with no errors, an expected JSON fragment, and a new gateway request that contains an
 * expected XML tag. Gateway checks count program.Gateway.Requests before the call and skip that
 * many, so only requests recorded afterwards are searched. Tests that change lanes or transaction
 * settings read triPOS.config first and give it back to program.RestoreConfig. The swipe-fallback
 * test builds a CreateTokenPipeline directly from small private fakes and uses no HTTP.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Host;
using TriPos.Hosts.Test;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.CardRead;
using TriPos.Pipeline.Processes.Transactions.Processes;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Test;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Tests.Pipeline;
using Xunit;

namespace TriPos.Tests.TokenGift
{
    /// <summary>
    /// Jobs 5 (token and payment-account transactions), 6 (gift, balance, EBT voucher) and 7 (BIN and transaction query)
    /// from the started program on lane 1 (Null PIN pad) to the gateway stand-in.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class TokenGiftTests
    {
        /// <summary>
        /// Payment account id placed in paths; routes that carry it expect the same id echoed back
        /// as paymentAccountId.
        /// </summary>
        private const string Account = "F2932E21-507D-49AB-8E88-CB663E5BFCE2";
        /// <summary>
        /// JSON members without braces, spliced into token request bodies after transactionAmount;
        /// InvalidRequestsAreRefusedBeforeTheGateway repeats them without tokenId.
        /// </summary>
        private const string Token = "\"tokenId\":\"ABC123\",\"tokenProvider\":\"OmniToken\",\"vaultId\":\"1\",\"cardLogo\":\"Visa\"";
        /// <summary>
        /// Config file in the test output folder; tests read its text before changing configuration
        /// through the API so they can restore it.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "triPOS.config");

        /// <summary>
        /// Shared by the xUnit collection, so lanes, the gateway's request log and the config carry
        /// over between tests in that collection.
        /// </summary>
        private readonly StartedProgram program;

        public TokenGiftTests(StartedProgram program)
        {
            this.program = program;
        }

        /// <summary>
        /// Each row gives the verb, the path and the body, then the opening XML tag the gateway
        /// request must contain and a fragment the JSON answer must contain. The /1234 token paths
        /// must produce the WithTransID form, while the plain ones produce TokenCreate.
        /// </summary>
        [Theory]
        [InlineData("POST", "api/v1/sale/token", "{\"laneId\":1,\"transactionAmount\":\"1.00\"," + Token + "}", "<CreditCardSale ", "\"isApproved\":true")]
        [InlineData("POST", "api/v1/authorization/token", "{\"laneId\":1,\"transactionAmount\":\"1.00\"," + Token + "}", "<CreditCardAuthorization ", "\"isApproved\":true")]
        [InlineData("POST", "api/v1/refund/token", "{\"laneId\":1,\"transactionAmount\":\"1.00\"," + Token + "}", "<CreditCardCredit ", "\"isApproved\":true")]
        [InlineData("POST", "api/v1/paymentAccount", "{\"laneId\":1,\"paymentAccountReferenceNumber\":\"R1\"}", "<PaymentAccountCreate ", "\"paymentAccountId\":\"")]
        [InlineData("PUT", "api/v1/paymentAccount/" + Account, "{\"laneId\":1,\"paymentAccountReferenceNumber\":\"R1\",\"updateCardData\":false}", "<PaymentAccountUpdate ", "\"paymentAccountId\":\"" + Account)]
        [InlineData("DELETE", "api/v1/paymentAccount/" + Account, null, "<PaymentAccountDelete ", "\"paymentAccountId\":\"" + Account)]
        [InlineData("POST", "api/v1/sale/" + Account, "{\"laneId\":1,\"transactionAmount\":\"3.00\"}", "<CreditCardSale ", "\"totalAmount\":3.00")]
        [InlineData("POST", "api/v1/authorization/" + Account, "{\"laneId\":1,\"transactionAmount\":\"3.00\"}", "<CreditCardAuthorization ", "\"totalAmount\":3.00")]
        [InlineData("POST", "api/v1/refund/" + Account, "{\"laneId\":1,\"transactionAmount\":\"3.00\"}", "<CreditCardCredit ", "\"isApproved\":true")]
        [InlineData("POST", "api/v1/token/paymetric", "{\"laneId\":1,\"vaultId\":\"V1\"}", "<TokenCreate ", "\"tokenProvider\":\"Paymetric\"")]
        [InlineData("POST", "api/v1/token/paymetric/1234", "{\"laneId\":1,\"vaultId\":\"V1\"}", "<TokenCreateWithTransID ", "\"tokenProvider\":\"Paymetric\"")]
        [InlineData("POST", "api/v1/token/omni", "{\"laneId\":1}", "<TokenCreate ", "\"tokenProvider\":\"OmniToken\"")]
        [InlineData("POST", "api/v1/token/omni/1234", "{\"laneId\":1}", "<TokenCreateWithTransID ", "\"tokenProvider\":\"OmniToken\"")]
        public void TokenAndPaymentAccountRoutesReachTheGateway(string verb, string path, string json, string sent, string expected)
        {
            // Attribute arguments must be constants, so the verb arrives as a string and becomes
            // an HttpMethod here.
            AssertReachesGateway(new HttpMethod(verb), path, json, sent, expected);
        }

        [Fact]
        public void BinQueryReachesTheGateway()
        {
            // A GET with no body; the expected answer marks the card as credit.
            AssertReachesGateway(HttpMethod.Get, "api/v1/binQuery/1", null, "<EnhancedBINQuery ", "\"credit\":true");
        }

        /// <summary>A transaction query finds the sale the gateway answered, by its id and by its reference in today's range, and no id never made.</summary>
        [Fact]
        public void TransactionQueryFindsTheTransactionsAnswered()
        {
            // The reference number TQ77 is what the second query searches for, and Send retries
            // while lane 1's PIN pad is not yet joined.
            var sale = Send(HttpMethod.Post, "api/v1/sale/" + Account, "{\"laneId\":1,\"transactionAmount\":\"3.00\",\"referenceNumber\":\"TQ77\"}");
            // Takes the digits of transactionId from the sale's JSON answer, to be used in both
            // queries.
            var id = Regex.Match(sale.Item2, "\"transactionId\":\"(\\d+)\"").Groups[1].Value;
            // Local date in the form the query range uses; the range below runs from the first to
            // the last millisecond of this day.
            var day = DateTime.Now.ToString("yyyy-MM-dd");

            // Query by id. The closing Parameters tag right after TransactionID requires the id to
            // be the last parameter sent, and the answer must pair the id with the Approved
            // status.
            AssertReachesGateway(HttpMethod.Post, "api/v1/transactionQuery", "{\"transactionId\":\"" + id + "\"}", "<TransactionID>" + id + "</TransactionID></Parameters>",
                "\"transactionId\":\"" + id + "\",\"transactionStatus\":\"Approved\"");
            // Query by reference number and day range; the answer must contain the sale's id.
            AssertReachesGateway(HttpMethod.Post, "api/v1/transactionQuery",
                "{\"referenceNumber\":\"TQ77\",\"transactionDateTimeBegin\":\"" + day + " 00:00:00.000\",\"transactionDateTimeEnd\":\"" + day + " 23:59:59.999\"}",
                "<TransactionDateTimeBegin>" + day + " 00:00:00.000</TransactionDateTimeBegin>", "\"transactionId\":\"" + id + "\"");
            // An id no sale produced must give no reporting data array with an item in it.
            Assert.DoesNotContain("\"reportingData\":[{", Send(HttpMethod.Post, "api/v1/transactionQuery", "{\"transactionId\":\"990099009900\"}").Item2);
        }

        /// <summary>A reporting data item of the transaction query answer writes its AVS response code and its time stamp, each under its own name.</summary>
        [Fact]
        public void ReportingDataKeepsTheAvsResponseCodeAndTheTimeStamp()
        {
            // Serializes with ServiceStack's ContentTypes as JSON, so the check covers the member
            // names the service itself writes.
            var json = ContentTypes.Serialize(new ReportingDataItemDto { AvsResponseCode = "Y", TimeStamp = "2026-01-02 10:00:00" }, "application/json");

            Assert.Contains("\"avsResponseCode\":\"Y\"", json);
            Assert.Contains("\"timeStamp\":\"2026-01-02 10:00:00\"", json);
        }

        /// <summary>
        /// The gateway keeps the gift card's balance across activate, reload, unload and a balance query. A balance query takes a
        /// gift card: lane 8 on the GiftNull pad is added for them (gift allowed by the request), then the config is put back.
        /// </summary>
        [Fact]
        public void GiftCardBalanceIsKeptAcrossActivateReloadUnloadAndBalanceQuery()
        {
            // Saved before lane 8 is added, so the finally block can put the file back.
            var original = File.ReadAllText(ConfigPath);
            try
            {
                // Lane 8 on the GiftNull driver with manual entry allowed and its own serial
                // settings.
                var lane = "{\"laneId\":8,\"description\":\"Lane 8\",\"driver\":\"GiftNull\",\"isContactlessMsdEntryAllowed\":false,\"isContactlessEmvEntryAllowed\":false," +
                    "\"isManualEntryAllowed\":true,\"terminalId\":\"0008\",\"terminalType\":\"PointOfSale\",\"serial\":{\"comPort\":\"COM8\",\"dataBits\":\"8\"," +
                    "\"parity\":\"None\",\"stopBits\":\"One\",\"handshake\":\"None\",\"baudRate\":\"19200\"}}";
                // The lane must be reported as created before any gift request is sent to it.
                Assert.Contains("\"laneCreated\":true", program.Send(HttpMethod.Post, "api/v1/configuration/lanes/serial", lane).Item2);

                // The order matters because each step builds on the balance left by the previous
                // one.
                AssertReachesGateway(HttpMethod.Post, "api/v1/gift/activate", "{\"laneId\":8,\"transactionAmount\":\"20.00\"}", "<GiftCardActivate ", "\"balanceAmount\":20.00");
                // 20.00 + 5.00 gives 25.00.
                AssertReachesGateway(HttpMethod.Post, "api/v1/gift/reload", "{\"laneId\":8,\"transactionAmount\":\"5.00\"}", "<GiftCardReload ", "\"balanceAmount\":25.00");
                // 25.00 − 7.50 gives 17.50.
                AssertReachesGateway(HttpMethod.Post, "api/v1/gift/unload", "{\"laneId\":8,\"transactionAmount\":\"7.50\"}", "<GiftCardUnload ", "\"balanceAmount\":17.50");
                // isGiftSupported in the request lets the balance inquiry take the gift card; the
                // answer must still show 17.50.
                AssertReachesGateway(HttpMethod.Post, "api/v1/balance", "{\"laneId\":8,\"isGiftSupported\":\"true\"}", "<GiftCardBalanceInquiry ", "\"balanceAmount\":17.50");
            }
            finally
            {
                // Runs even when an assertion above fails: the lane is deleted first and then the
                // config text is restored.
                program.Send(HttpMethod.Delete, "api/v1/configuration/lanes/serial/8");
                program.RestoreConfig(original);
            }
        }

        /// <summary>
        /// Without food stamp support in the transaction settings the voucher stops in the pipeline with the code's own answer.
        /// The request's isCscSupported is for that request alone: transaction settings saved after it keep the configured one.
        /// </summary>
        [Fact]
        public void EbtVoucherIsRefusedWithoutFoodStampSupport()
        {
            // Gateway requests already logged, skipped below so only this voucher's traffic is
            // checked.
            var sent = program.Gateway.Requests.Count;

            // isCscSupported is sent as true here so the settings saved later can show it did not
            // persist.
            var answer = Send(HttpMethod.Post, "api/v1/ebtVoucher", "{\"laneId\":1,\"transactionAmount\":\"4.00\",\"voucherNumber\":\"123456789012345\",\"approvalNumber\":\"123456\",\"isCscSupported\":\"true\"}");

            Assert.Contains("isEbtFoodStampSupported flag is not enabled", answer.Item2);
            Assert.Contains("\"isApproved\":false", answer.Item2);
            // The refusal must happen before any EBTVoucher request reaches the gateway.
            Assert.DoesNotContain(program.Gateway.Requests.Skip(sent), r => r.Contains("<EBTVoucher "));

            var original = File.ReadAllText(ConfigPath);
            // Saves the settings with food stamps enabled and no isCscSupported member; the answer
            // shows the value in effect after the save.
            var saved = program.Send(HttpMethod.Put, "api/v1/configuration/transaction",
                "{\"allowPartialApprovals\":false,\"confirmOriginalAmount\":false,\"creditAvsEntryCondition\":\"Never\",\"checkForDuplicateTransactions\":false," +
                "\"currencyCode\":\"Usd\",\"isCashBackAllowed\":false,\"isDebitSupported\":false,\"isEmvSupported\":false,\"isGiftSupported\":true," +
                "\"isEbtFoodStampSupported\":true,\"isEbtCashBenefitSupported\":false,\"confirmConvenienceFeeAmount\":false,\"isTipAllowed\":false," +
                "\"marketCode\":\"Retail\",\"creditSaleSignatureThresholdAmount\":0,\"signatureFormat\":\"PointsLittleEndian\",\"maximumCashbackAmount\":0," +
                "\"emvFallbackAllowed\":\"AllowAfterChipError\",\"cardReadRetries\":3,\"store\":{\"storeMode\":\"PerRequest\",\"unprocessedTotalAmountLimit\":100}," +
                "\"forward\":{\"forwardMode\":\"PerRequest\"},\"isDynamicCurrencyConversionEnabled\":false,\"isAmexDebitAllowed\":false}");
            // Restored before the assertion so the config is back even if the assertion fails.
            program.RestoreConfig(original);
            // false here means the voucher request's true applied to that request alone.
            Assert.Contains("\"isCscSupported\":false", saved.Item2);
        }

        /// <summary>
        /// Each row must fail with the message given: tokenId missing, "abc" not a valid payment
        /// account id, lane 0, or the paymetric route without a vaultId.
        /// </summary>
        [Theory]
        [InlineData("POST", "api/v1/sale/token", "{\"laneId\":1,\"transactionAmount\":\"1.00\",\"tokenProvider\":\"OmniToken\",\"vaultId\":\"1\",\"cardLogo\":\"Visa\"}", "Missing tokenId.")]
        [InlineData("POST", "api/v1/sale/abc", "{\"laneId\":1,\"transactionAmount\":\"3.00\"}", "Invalid/missing paymentAccountId.")]
        [InlineData("DELETE", "api/v1/paymentAccount/abc", null, "Invalid/missing paymentAccountId.")]
        [InlineData("POST", "api/v1/token/omni", "{\"laneId\":0}", "A valid laneId was not specified")]
        [InlineData("POST", "api/v1/token/paymetric", "{\"laneId\":1}", "A vaultId was not specified")]
        public void InvalidRequestsAreRefusedBeforeTheGateway(string verb, string path, string json, string message)
        {
            // Calls program.Send without the retry helper, and a 400 answer is expected.
            var answer = program.Send(new HttpMethod(verb), path, json);

            Assert.Equal(HttpStatusCode.BadRequest, answer.Item1);
            Assert.Contains(message, answer.Item2);
        }

        /// <summary>A declined payment-account sale reports no total and its status by name; an approved one the amount (the other case above).</summary>
        [Fact]
        public void DeclinedPaymentAccountSaleHasNoTotal()
        {
            // The test expects this amount to be declined.
            var answer = Send(HttpMethod.Post, "api/v1/sale/" + Account, "{\"laneId\":1,\"transactionAmount\":\"9020.00\"}");

            Assert.Contains("\"isApproved\":false", answer.Item2);
            // A decline reports 0.00 rather than the 9020.00 sent.
            Assert.Contains("\"totalAmount\":0.00", answer.Item2);
            Assert.Contains("\"statusCode\":\"CompletedWithError\"", answer.Item2);
        }

        /// <summary>A card swiped after a technical chip error (the card still inserted) is reported as a magnetic-stripe fallback.</summary>
        [Fact]
        public async Task TokenFromACardSwipedAfterATechnicalChipErrorIsASwipeFallback()
        {
            // The pad reports a card inserted and the connection is started before the pipeline
            // uses it.
            var pad = new InsertedCardPad();
            pad.StartConnection();
            // Lane built in memory on a default MasterConfig; OneLane hands it out for any lane
            // id.
            var lane = new LaneContext { PinPad = pad, Config = new TriPos.Pipeline.Common.LaneConfiguration(new MasterConfig()) };
            var pipeline = new CreateTokenPipeline(new TokenHost(), new ChipErrorThenSwipe(), new CardInfoProvider(), new OneLane(lane));

            // One retry leaves room for the second read, the one that returns the swipe.
            var response = await pipeline.ProcessRequestAsync(new CreateTokenRequestDto { LaneId = 1, CardReadRetries = 1 });

            // A chip error followed by a swipe while the card is still inserted must be a
            // technical fallback with a magnetic-stripe fallback entry mode.
            Assert.Equal(EmvFallbackType.TechnicalFallback, response.EmvFallback);
            Assert.Equal(TransactionDataEntryModeDto.MagStripeFallback, response.EntryMode);
        }

        private void AssertReachesGateway(HttpMethod verb, string path, string json, string sent, string expected)
        {
            var before = program.Gateway.Requests.Count;

            var answer = Send(verb, path, json);

            // The body is the failure message, so a refused request shows why it was refused.
            Assert.True(answer.Item1 == HttpStatusCode.OK, answer.Item2);
            Assert.Contains("\"_hasErrors\":false", answer.Item2);
            Assert.Contains(expected, answer.Item2);
            // Any gateway request logged after the call may match, since one call can log several
            // requests.
            Assert.Contains(program.Gateway.Requests.Skip(before), r => r.Contains(sent));
        }

        /// <summary>Sends the request; while the connection monitor has not yet joined the lane's PIN pad, sends it again.</summary>
        private Tuple<HttpStatusCode, string> Send(HttpMethod verb, string path, string json)
        {
            // Up to 20 more tries, 500 ms apart, about 10 seconds of waiting. The last answer is
            // returned even if it still holds the error, and the caller's asserts then fail on it.
            var answer = program.Send(verb, path, json);
            for (var i = 0; i < 20 && answer.Item2.Contains("Could not find a"); i++)
            {
                Thread.Sleep(500);
                answer = program.Send(verb, path, json);
            }

            return answer;
        }

        private sealed class InsertedCardPad : NullPinPad
        {
            /// <summary>
            /// Always true, so the pipeline sees the card still inserted when the swipe comes.
            /// </summary>
            public override Task<bool> IsCardInsertedAsync() => Task.FromResult(true);
        }

        /// <summary>The first read fails with a technical chip error, the next one is a swipe.</summary>
        private sealed class ChipErrorThenSwipe : ICardDataProvider
        {
            /// <summary>
            /// Count of reads: the post-increment makes the first call see 0 and throw, while every
            /// later call sees 1 or more.
            /// </summary>
            private int reads;

            public Task<CardData> GetCardDataFromPinPadAsync(ILaneIdentifier laneIdentifier, CardDataEntryMethods disallowedEntryMethods, TransactionType transactionType, bool isCreditOnly = false, string isCscSupported = "")
            {
                if (reads++ == 0)
                {
                    // The flow status carried by the exception marks the read as a chip error from
                    // a card malfunction.
                    throw new PinPadException(TransactionFlowStatus.FallbackChipErrorCardMalfunction, "Chip error");
                }

                return Task.FromResult<CardData>(new SwipedCardData { Track2 = "4895280000000006=2512101" });
            }
        }

        private sealed class OneLane : ILaneContextProvider
        {
            private readonly ILaneContext lane;

            public OneLane(ILaneContext lane)
            {
                this.lane = lane;
            }

            /// <summary>
            /// Returns the same lane for every identifier; GetLanes and GetLaneIds throw, so a call
            /// to either fails the test.
            /// </summary>
            public Task<ILaneContext> GetLane(ILaneIdentifier laneIdentfier) => Task.FromResult(lane);

            public Task<System.Collections.Generic.IEnumerable<ILaneContext>> GetLanes(ILaneIdentifier laneIdentfier) => throw new NotSupportedException();

            public Task<System.Collections.Generic.IEnumerable<int>> GetLaneIds(ILaneIdentifier laneIdentfier) => throw new NotSupportedException();
        }

        private sealed class TokenHost : NullHost
        {
            /// <summary>
            /// Fresh config and connection status; only the paymetric token call below is
            /// overridden, and it answers with an empty response.
            /// </summary>
            public TokenHost() : base(new MasterConfig(), new HostConnectionStatus())
            {
            }

            public override Task<CreateTokenResponseDto> ProcessCreatePaymetricTokenAsync(CreateTokenRequestDto request, CardData cardData) => Task.FromResult(new CreateTokenResponseDto());
        }
    }
}
