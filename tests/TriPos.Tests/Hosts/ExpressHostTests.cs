/*
 * Tests the Express host in two ways. ExpressHostTests builds a new ExpressHost for each test,
 * sends it HostData or request objects, and reads the outcome either from its HostCompleted or
 * HostError event or from the returned response. GatewayFixture keeps one PaymentGateway listening
 * on HostUrl for the whole class, and the tests search its Requests for the message bodies sent.
 * Since those requests pile up across tests, each test finds its own by a reference number, amount
 * or transaction id rather than by position. ExpressHostProgramTests goes through the started
 * program's HTTP routes and gateway instead, changing triPOS.config and putting its text back
 * afterwards.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PaymentGatewayStub;
using TriPos.Hosts.Common;
using TriPos.Hosts.Events;
using TriPos.Hosts.Express;
using TriPos.Hosts.Test;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Mapper;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Tests.Pipeline;
using Xunit;

namespace TriPos.Tests.Hosts
{
    /// <summary>
    /// The payment gateway stand-in, listening on the app setting HostUrl for the tests of this class. Its class runs with
    /// the parallel collections, which xunit finishes before it starts the StartedProgram collection (DisableParallelization)
    /// whose stand-in takes the same address; so the two never listen at once.
    /// </summary>
    public sealed class GatewayFixture : IDisposable
    {
        /// <summary>
        /// Read from the test assembly's app settings and given to Start as the listening address.
        /// </summary>
        public string Prefix { get; } = ConfigurationManager.AppSettings["HostUrl"];
        public PaymentGateway Gateway { get; } = new PaymentGateway();

        public GatewayFixture()
        {
            // Start runs in the constructor, so the gateway listens before the first test of the
            // class, and the mappers are registered before any host is built.
            Gateway.Start(Prefix);
            TriPOSMapper.RegisterMaps();
        }

        /// <summary>
        /// Runs when xunit disposes the class fixture after the class's last test.
        /// </summary>
        public void Dispose() => Gateway.Stop();
    }

    /// <summary>
    /// The Express host against the stand-in (testMode APPCONFIG, HostUrl from TriPos.Tests.dll.config); the
    /// stand-in answers by amount: 9000 + n gives ExpressResponseCode n, 9000 or more with cents a body that is not XML.
    /// </summary>
    public class ExpressHostTests : IClassFixture<GatewayFixture>
    {
        private readonly GatewayFixture fixture;

        public ExpressHostTests(GatewayFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Only the test mode is set on a fresh MasterConfig; each test gets its own host for lane
        /// 1 and its own HostConnectionStatus.
        /// </summary>
        private static ExpressHost NewHost()
        {
            var master = new MasterConfig();
            master.Application.TestModeBacking = "APPCONFIG";
            return new ExpressHost(1, master, new HostConnectionStatus());
        }

        /// <summary>
        /// A swiped sale whose total and subtotal are both the given amount, with reference R1 and
        /// credentials 1 to 4; tests change ReferenceNumber afterwards to find their message among
        /// the gateway's requests.
        /// </summary>
        private static HostData Sale(decimal amount, PaymentType paymentType) => new HostData
        {
            TransactionType = TransactionType.Sale,
            PaymentType = paymentType,
            TotalAmount = amount,
            SubtotalAmount = amount,
            ReferenceNumber = "R1",
            CardData = new SwipedCardData { Track2 = ";4111111111111111=25121010000000000000?" },
            PinData = new PinData("1234567890ABCDEF", "FFFF9876543210E00001"),
            Application = new ApplicationSection(),
            Credentials = new CredentialsSection { AcceptorId = "1", AccountId = "2", AccountToken = "3", TerminalId = "4" }
        };

        /// <summary>
        /// Both handlers are attached before the call and write the same variable, so the result is
        /// whichever event fired last, or null if neither fired before ProcessTransactionAsync
        /// completed; the callers' IsType then tells a completion from an error.
        /// </summary>
        private static async Task<EventArgs> SendAsync(ExpressHost host, HostData hostData)
        {
            EventArgs result = null;
            host.HostCompleted += (sender, e) => result = e;
            host.HostError += (sender, e) => result = e;
            await host.ProcessTransactionAsync(hostData);
            return result;
        }

        [Fact]
        public async Task DebitSale_IsApprovedWithTheGatewaysAnswer()
        {
            // 12.34 is below the 9000 range of the class summary, and the test expects the full
            // amount to be approved.
            var result = Assert.IsType<HostCompletedEventArgs>(await SendAsync(NewHost(), Sale(12.34m, PaymentType.Debit)));

            Assert.Equal(TriPosHostResponseCode.Approved, result.TriPosHostResponseCode);
            Assert.Equal(12.34m, result.HostApprovedAmount);
            Assert.False(string.IsNullOrEmpty(result.TransactionId));
            Assert.False(string.IsNullOrEmpty(result.ApprovalNumber));
            Assert.Equal("R1", result.ReferenceNumber);
            // The masked number keeps only the last four digits, behind twelve asterisks.
            Assert.Equal("************1111", result.HostCardNumberMasked);
            Assert.Equal(DateTime.Now.Date, result.HostTransactionDateTime.Date);
        }

        [Fact]
        public async Task CreditSale_SendsTheClearSwipedCard()
        {
            var sale = Sale(1.00m, PaymentType.Credit);
            // A reference of its own lets the assertion pick this sale's CreditCardSale out of
            // everything the gateway has recorded.
            sale.ReferenceNumber = "CLEAR1";

            Assert.IsType<HostCompletedEventArgs>(await SendAsync(NewHost(), sale));

            // The request must carry the Track2Data exactly as it was swiped.
            Assert.Contains(fixture.Gateway.Requests, r => r.StartsWith("<CreditCardSale") && r.Contains("CLEAR1") && r.Contains("<Track2Data>;4111111111111111=25121010000000000000?</Track2Data>"));
        }

        /// <summary>A swipe after a chip fallback sends its category as the card input code.</summary>
        [Theory]
        [InlineData(EmvFallbackType.TechnicalFallback, 9)]
        [InlineData(EmvFallbackType.NonTechnicalFallback, 10)]
        public async Task FallbackSwipe_SendsItsCardInputCode(EmvFallbackType fallback, int expected)
        {
            var sale = Sale(1.00m, PaymentType.Credit);
            // The fallback's name goes into the reference, so the two rows look for different
            // messages.
            sale.ReferenceNumber = "FB" + fallback;
            sale.EmvFallback = fallback;

            Assert.IsType<HostCompletedEventArgs>(await SendAsync(NewHost(), sale));

            // The trailing < makes the reference match up to the element's end, so a longer
            // reference that merely starts with it does not count.
            Assert.Contains(fixture.Gateway.Requests, r => r.Contains(sale.ReferenceNumber + "<") && r.Contains("<CardInputCode>" + expected + "</CardInputCode>"));
        }

        [Fact]
        public async Task Return_AnswersTheApprovedAmountAsTotal()
        {
            // Goes through ProcessReturnAsync with the credentials and an original transaction id,
            // using neither HostData nor events.
            var request = new ReturnRequestDto { AcceptorId = "1", AccountId = "2", AccountToken = "3", TransactionId = "42", TransactionAmount = 7.00m, PaymentType = PaymentType.Credit };

            var response = await NewHost().ProcessReturnAsync(request);

            Assert.True(response.IsApproved);
            Assert.Equal(7.00m, response.TotalAmount);
        }

        [Fact]
        public async Task DeclinedForwardSale_KeepsItsTotal()
        {
            // 9020 is 9000 plus 20, so by the class summary the gateway answers response code 20;
            // the sale is declined, but TotalAmount still shows the 9020 asked for.
            var response = await NewHost().ProcessForwardSaleAsync(Sale(9020m, PaymentType.Credit));

            Assert.False(response.IsApproved);
            Assert.Equal(9020m, response.TotalAmount);
        }

        /// <summary>
        /// Each amount picks response code n = amount - 9000, giving 20, 23, 101 and 90, and each n
        /// must map to the row's TriPosHostResponseCode; none is an approval, so the approved
        /// amount is 0.
        /// </summary>
        [Theory]
        [InlineData(9020, TriPosHostResponseCode.Decline)]
        [InlineData(9023, TriPosHostResponseCode.Duplicate)]
        [InlineData(9101, TriPosHostResponseCode.InvalidData)]
        [InlineData(9090, TriPosHostResponseCode.Unknown)]
        public async Task ResponseCodes_AreMapped(int amount, TriPosHostResponseCode expected)
        {
            var result = Assert.IsType<HostCompletedEventArgs>(await SendAsync(NewHost(), Sale(amount, PaymentType.Credit)));

            Assert.Equal(expected, result.TriPosHostResponseCode);
            Assert.Equal(0m, result.HostApprovedAmount);
        }

        [Theory]
        [InlineData("10001.00")]
        [InlineData("9000.50")]
        public async Task CommunicationErrorOrUnreadableAnswer_SendsASystemReversal(string amount)
        {
            // The amount is parsed with the invariant culture and also kept as text, so the
            // reversal's TransactionAmount can be compared to the same string with its two
            // decimals. 9000.50 is 9000 or more with cents, so by the class summary its answer is
            // not XML; 10001.00 covers the other case in the test's name.
            var sale = Sale(decimal.Parse(amount, System.Globalization.CultureInfo.InvariantCulture), PaymentType.Credit);
            sale.ReferenceNumber = "REV" + amount;

            var result = Assert.IsType<HostErrorEventArgs>(await SendAsync(NewHost(), sale));
            Assert.Equal(HostErrorCode.NeedsReversal, result.HostErrorCode);

            // The reversal follows after Express.SystemReversalWaitTime.
            string reversal = null;
            // Polls every 250 ms for a reversal with this sale's reference, giving up 5000 ms
            // after the wait time; waited counts only the delays, not the real time passed.
            for (var waited = 0; reversal == null && waited < Express.SystemReversalWaitTime + 5000; waited += 250)
            {
                await Task.Delay(250);
                reversal = fixture.Gateway.Requests.FirstOrDefault(r => r.StartsWith("<CreditCardReversal") && r.Contains("<ReferenceNumber>" + sale.ReferenceNumber + "<"));
            }

            Assert.NotNull(reversal);
            // The reversal must repeat the original amount text, for example 9000.50, and carry
            // ReversalType 0.
            Assert.Contains("<ReversalType>0</ReversalType>", reversal);
            Assert.Contains("<TransactionAmount>" + amount + "</TransactionAmount>", reversal);
        }

        /// <summary>The message built for each transaction type and payment type the pipelines send to the host.</summary>
        [Theory]
        [InlineData(TransactionType.CreditSale, PaymentType.Credit, null, "CreditCardSale")]
        [InlineData(TransactionType.CreditSale, PaymentType.Debit, null, "DebitCardSale")]
        [InlineData(TransactionType.CardSale, PaymentType.Gift, null, "GiftCardSale")]
        [InlineData(TransactionType.CardForce, PaymentType.Credit, null, "CreditCardForce")]
        [InlineData(TransactionType.Return, PaymentType.Credit, "1", "CreditCardReturn")]
        [InlineData(TransactionType.Return, PaymentType.Debit, "1", "DebitCardReturn")]
        [InlineData(TransactionType.Return, PaymentType.Gift, "1", "GiftCardReturn")]
        [InlineData(TransactionType.Refund, PaymentType.Credit, null, "CreditCardCredit")]
        [InlineData(TransactionType.BalanceQuery, PaymentType.Gift, null, "GiftCardBalanceInquiry")]
        [InlineData(TransactionType.GiftCardActivate, PaymentType.Gift, null, "GiftCardActivate")]
        [InlineData(TransactionType.GiftCardReload, PaymentType.Gift, null, "GiftCardReload")]
        [InlineData(TransactionType.GiftCardUnload, PaymentType.Gift, null, "GiftCardUnload")]
        [InlineData(TransactionType.GiftCardClose, PaymentType.Gift, null, "GiftCardClose")]
        [InlineData(TransactionType.GiftCardBalanceTransfer, PaymentType.Gift, null, "GiftCardBalanceTransfer")]
        [InlineData(TransactionType.AuthorizationCompletion, PaymentType.Gift, "1", "GiftCardAuthorizationCompletion")]
        [InlineData(TransactionType.TransactionQuery, PaymentType.None, null, "TransactionQuery")]
        public void RequestMessage_IsChosenByTransactionAndPaymentType(TransactionType transactionType, PaymentType paymentType, string transactionId, string expected)
        {
            // The return and authorization completion rows also set TransactionId to 1; the other
            // rows leave it null.
            var hostData = new HostData { TransactionType = transactionType, PaymentType = paymentType, TransactionId = transactionId };

            // The Express gets an empty Guid and blank credentials and application; a row passes
            // when the chosen message's class is named after the expected text plus Message, for
            // example CreditCardSaleMessage.
            var express = new RequestMessageFactory().SetRequestMessage(new Express(Guid.Empty), hostData, new Credentials(), new Application());

            Assert.Equal(expected + "Message", express.RequestMessage.GetType().Name);
        }

        [Fact]
        public async Task TransactionQuery_SendsTheFiltersAndReturnsTheItems()
        {
            // A debit sale first yields a transaction id from the gateway to query for.
            var sale = Assert.IsType<HostCompletedEventArgs>(await SendAsync(NewHost(), Sale(4.56m, PaymentType.Debit)));
            var request = new TransactionQueryRequestDto { AcceptorId = "1", AccountId = "2", AccountToken = "3", TransactionId = sale.TransactionId, RequestId = Guid.NewGuid().ToString() };

            var response = await NewHost().ProcessTransactionQueryAsync(request);

            Assert.Contains(fixture.Gateway.Requests, r => r.StartsWith("<TransactionQuery") && r.Contains("<TransactionID>" + sale.TransactionId + "</TransactionID>"));
            // Exactly one item must come back: the sale just made, with status Approved.
            var item = Assert.Single(response.ReportingDataItems);
            Assert.Equal(sale.TransactionId, item.TransactionId);
            Assert.Equal("Approved", item.TransactionStatus);
            // The RequestId is sent as text and must come back as the same Guid.
            Assert.Equal(Guid.Parse(request.RequestId), response.RequestId);
        }
    }

    /// <summary>The EBT voucher and the Null host's card transform in the started program (its maps registered).</summary>
    [Collection(StartedProgram.Name)]
    public class ExpressHostProgramTests
    {
        /// <summary>
        /// The same file the started program uses; this class shares that program through the
        /// collection.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "triPOS.config");
        private readonly StartedProgram program;

        public ExpressHostProgramTests(StartedProgram program)
        {
            this.program = program;
        }

        /// <summary>With EBT food stamp allowed (the config is put back after), the voucher on lane 1 reaches the gateway with
        /// the card, the EBT type (food stamp, chosen on the Null pad) and the voucher number, and is approved for its amount.</summary>
        [Fact]
        public void EbtVoucher_ReachesTheGatewayAndIsApproved()
        {
            var original = File.ReadAllText(ConfigPath);
            // Server settings carrying the current listening port, taken from the file with a
            // regex, and useHttps false; the server PUT after the file edit sends them back
            // unchanged.
            var reload = "{\"listeningPort\":\"" + Regex.Match(original, "<listeningPort>(\\d+)</listeningPort>").Groups[1].Value + "\",\"useHttps\":\"false\"}";
            try
            {
                // Inserts the food stamp flag right after the isTipAllowed element, so the edit
                // only takes effect if the file contains that exact element text.
                File.WriteAllText(ConfigPath, original.Replace("<isTipAllowed>false</isTipAllowed>", "<isTipAllowed>false</isTipAllowed><isEbtFoodStampSupported>true</isEbtFoodStampSupported>"));
                program.Send(HttpMethod.Put, "api/v1/configuration/server", reload);
                // The host has to be online again before the voucher is posted.
                Transactions.TransactionTests.WaitForHostOnline();
                // Counting the requests first lets the check below look only at the ones sent for
                // this voucher.
                var sent = program.Gateway.Requests.Count;

                var answer = program.Post("api/v1/ebtVoucher", "{\"laneId\":1,\"transactionAmount\":\"6.50\",\"voucherNumber\":\"V123\",\"approvalNumber\":\"A1\"}").Item2;

                // The JSON answer gives the total as 6.5, although 6.50 was sent.
                Assert.True(answer.Contains("\"isApproved\":true") && answer.Contains("\"totalAmount\":6.5"), answer);
                Assert.Contains(program.Gateway.Requests.Skip(sent), r => r.StartsWith("<EBTVoucher ") && r.Contains("<Track2Data>")
                    && r.Contains("<EBTType>1</EBTType>") && r.Contains("<VoucherNumber>V123</VoucherNumber>"));
            }
            finally
            {
                program.RestoreConfig(original);
            }
        }

        [Fact]
        public void NullHost_TransformsTheCardDataAsExpressDoes()
        {
            var card = new EncryptedSwipedCardData { EncryptedTrack2 = "E2", EncryptedTrack2Ksn = "K2", Encryption = CardDataEncryption.TdesDukpt };

            // The NullHost is built on an empty MasterConfig, and only its card transform is used;
            // the encrypted track 2 text must come out unchanged as EncryptedTrack2Data.
            var result = new NullHost(new MasterConfig(), new HostConnectionStatus()).TransformCardData(card);

            Assert.Equal("E2", result.EncryptedTrack2Data);
        }
    }
}
