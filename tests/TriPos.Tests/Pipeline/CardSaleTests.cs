using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using PaymentGatewayStub;
using TriPos.PinPads.Test;
using TriPos.Pipeline;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Operations;
using TriPos.Pipeline.Pipelines.Signature;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.SelfHostService;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Messaging;
using TriPos.Shared.Models;
using Xunit;

namespace TriPos.Tests.Pipeline
{
    /// <summary>
    /// The started program (its AppHost with the triPOS.config beside it: lane 1 on the Null PIN pad, testMode APPCONFIG)
    /// and the payment gateway stand-in on the app setting HostUrl. Runs alone, after the parallel tests, since the app
    /// host and the stand-in's address are one per process.
    /// </summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public sealed class StartedProgram : IDisposable, ICollectionFixture<StartedProgram>
    {
        public const string Name = "Started program with the gateway stand-in";
        private const string DeveloperKey = "0b5e7b51-2b4a-4f3c-9d1e-7a6c3f2e1d09";

        private readonly AppHost appHost = new AppHost();
        private readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public PaymentGateway Gateway { get; } = new PaymentGateway();

        public StartedProgram()
        {
            Gateway.Start(ConfigurationManager.AppSettings["HostUrl"]);

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            client.BaseAddress = new Uri($"http://127.0.0.1:{port}/");
            appHost.Init();
            appHost.Start(client.BaseAddress.ToString());
        }

        /// <summary>Posts the JSON body with the headers a client application sends; returns the status and the body.</summary>
        public Tuple<HttpStatusCode, string> Post(string path, string json)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            request.Headers.TryAddWithoutValidation("Accept", "application/json");
            request.Headers.TryAddWithoutValidation("tp-application-id", "1234");
            request.Headers.TryAddWithoutValidation("tp-application-name", "TriPos.Tests");
            request.Headers.TryAddWithoutValidation("tp-application-version", "1.0.0");
            request.Headers.TryAddWithoutValidation("tp-authorization", "Version=1.0, Credential=" + DeveloperKey);
            var response = client.SendAsync(request).Result;
            return Tuple.Create(response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>Sends the request (with a JSON body when given) and the client application's headers; returns the status and the body.</summary>
        public Tuple<HttpStatusCode, string> Send(HttpMethod method, string path, string json = null)
        {
            var request = new HttpRequestMessage(method, path);
            if (json != null) request.Content = new StringContent(json, Encoding.UTF8, "application/json");
            request.Headers.TryAddWithoutValidation("Accept", "application/json");
            request.Headers.TryAddWithoutValidation("tp-application-id", "1234");
            request.Headers.TryAddWithoutValidation("tp-application-name", "TriPos.Tests");
            request.Headers.TryAddWithoutValidation("tp-application-version", "1.0.0");
            request.Headers.TryAddWithoutValidation("tp-authorization", "Version=1.0, Credential=" + DeveloperKey);
            var response = client.SendAsync(request).Result;
            return Tuple.Create(response.StatusCode, response.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Puts triPOS.config's text back; a PUT of the server settings as they are makes the program read the file again
        /// (with useHttps: the settings manager writes no server section without it), then the text is put back once more (the PUT
        /// writes the server section in its own form).
        /// </summary>
        public void RestoreConfig(string original)
        {
            var configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "triPOS.config");
            File.WriteAllText(configPath, original);
            var port = Regex.Match(original, "<listeningPort>(\\d+)</listeningPort>").Groups[1].Value;
            var reload = Send(HttpMethod.Put, "api/v1/configuration/server", "{\"listeningPort\":\"" + port + "\",\"useHttps\":\"false\"}");
            Assert.True(reload.Item2.Contains("\"serverSettingsUpdated\":true"), reload.Item2);
            File.WriteAllText(configPath, original);
        }

        public void Dispose()
        {
            client.Dispose();
            appHost.Dispose();
            Gateway.Stop();
        }
    }

    /// <summary>
    /// Job: a card sale on lane 1 (Null PIN pad) through the sale pipeline the program builds, to the gateway stand-in,
    /// which declines an amount of 9000 + n with code n.
    /// </summary>
    [Collection(StartedProgram.Name)]
    public class CardSaleTests
    {
        private readonly StartedProgram program;

        public CardSaleTests(StartedProgram program)
        {
            this.program = program;
        }

        [Theory]
        [InlineData("1.00", true, "\"statusCode\":\"Successful\"")]
        [InlineData("9020.00", false, "\"statusCode\":\"Declined\"")]
        public void SaleOnTheNullLaneReachesTheGatewayStandIn(string amount, bool approved, string expectedStatus)
        {
            Transactions.TransactionTests.WaitForHostOnline();
            var sent = program.Gateway.Requests.Count;
            var body = "{\"laneId\":1,\"transactionAmount\":\"" + amount + "\"}";

            // The lane's PIN pad is connected by the connection monitor of the start, about a second after it.
            var answer = program.Post("api/v1/sale", body);
            for (var i = 0; i < 20 && answer.Item2.Contains("Could not find a PIN pad"); i++)
            {
                Thread.Sleep(500);
                answer = program.Post("api/v1/sale", body);
            }

            Assert.True(answer.Item1 == HttpStatusCode.OK, answer.Item2);
            Assert.True(answer.Item2.Contains("\"isApproved\":" + (approved ? "true" : "false")), answer.Item2);
            Assert.True(answer.Item2.Contains(expectedStatus), answer.Item2);
            Assert.Contains(program.Gateway.Requests.Skip(sent), r => r.Contains("<CreditCardSale") && r.Contains(amount));
        }

        /// <summary>The sale's card data step reads the account and expiry of a contactless chip card (not encrypted) and of a
        /// swipe whose track 2 has no expiration date (track 1 has it).</summary>
        [Fact]
        public void CardDataOfAContactlessChipCardAndOfASwipeWithoutTrack2ExpiryIsRead()
        {
            var contactless = new CardSaleTransactionPipelineDto
            {
                CardData = new ContactlessIccCardData { Tags = new TlvCollection { { EmvTag.Track2EquivalentData, new byte[] { 0x48, 0x95, 0x28, 0x00, 0x00, 0x00, 0x00, 0x06, 0xD2, 0x51, 0x21, 0x01 } } } }
            };
            var swiped = new CardSaleTransactionPipelineDto
            {
                CardData = new SwipedCardData { Track1 = "%B4895280000000006^TEST/CARD^2512101?", Track2 = ";4895280000000006?" }
            };

            new ProcessCardDataOperation().ParseCardData(contactless);
            new ProcessCardDataOperation().ParseCardData(swiped);

            Assert.Equal(TransactionDataEntryModeDto.ContactlessIcc, contactless.EntryMode);
            Assert.Equal("4895280000000006", contactless.AccountNumber);
            Assert.Equal("12", contactless.ExpirationMonth);
            Assert.Equal("4895280000000006", swiped.AccountNumber);
            Assert.Equal("12", swiped.ExpirationMonth);
            Assert.Equal("25", swiped.ExpirationYear);
        }

        /// <summary>A step that does nothing, standing in for the storing steps around the one under test.</summary>
        private sealed class NoStep<T> : Operation<T> where T : class
        {
            public override Task ExecuteAsync(T data) => Task.CompletedTask;
        }

        /// <summary>Lane 1 of a triPOS.config with the Null pad, as the lane provider builds it.</summary>
        private static LaneContext Lane()
        {
            var master = new MasterConfig();
            master.Lanes.SerialLanes.Add(new LaneConfig { LaneId = 1, PinPad = new PinPadConfig { Driver = "Null", ComPort = "COM1", Parity = "None", StopBits = "One", Handshake = "None" } });
            return new LaneContext(new RequestBaseDto { LaneId = 1 }, master) { QuickChipData = new QuickChipData() };
        }

        /// <summary>The standardized sale pipelines give a sale the card sale type the card sale pipeline gives, not the credit
        /// sale type, whatever the payment type.</summary>
        [Theory]
        [InlineData(typeof(StandardCardSalePipeline))]
        [InlineData(typeof(StandardCardSaleWithTipEnabled))]
        [InlineData(typeof(StandardPRQCCardSalePipeline))]
        public async Task StandardSalePipelinesTypeADebitSaleAsACardSale(Type pipelineType)
        {
            var pipeline = (CardSalePipelineBase)Activator.CreateInstance(pipelineType);
            pipeline.InitializePipeline(new CardSaleInitializeDto { Lane = Lane(), PaymentType = PaymentType.Debit });

            var data = await pipeline.ExecuteAsync();

            Assert.Equal(TransactionType.CardSale, data.TransactionType);
        }

        /// <summary>An inserted EBT card gets the EBT chip flow from each processor's flow.</summary>
        [Theory]
        [InlineData("Global")]
        [InlineData("Quarevo")]
        [InlineData("Chase")]
        [InlineData("Tsys")]
        public async Task InsertedEbtCardGetsTheEbtEmvFlow(string processor)
        {
            var factory = new TransactionFlowFactory(new StandarizedFlowFeatureFlag(false));
            var data = new CardSaleTransactionPipelineDto { Lane = Lane(), PaymentType = PaymentType.Ebt, EntryMode = TransactionDataEntryModeDto.ContactIcc, TransactionType = TransactionType.Sale };
            data.Lane.PinPad = new NullPinPad();
            await TransactionFlowFactoryTests.ProcessorFlow(processor, factory).ExecuteAsync(data);

            Assert.Equal("UsdEbtEmvFlow", data.CustomFlow?.GetType().Name);
        }

        /// <summary>A sale stored for later ("store") and completed locally is approved for its own amount.</summary>
        [Fact]
        public async Task SaleCompletedLocallyForStoringIsApprovedForItsAmount()
        {
            var data = new CardSaleTransactionPipelineDto { Lane = Lane(), Action = "store", TransactionType = TransactionType.CardSale, OriginalAmount = 12.34m, EntryMode = TransactionDataEntryModeDto.Swiped, SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByPaymentType };
            data.Lane.PinPad = new NullPinPad();
            data.CustomFlow = new TransactionFlowFactory(new StandarizedFlowFeatureFlag(false)).GetCreditFlow(CurrencyCodeDto.Usd, data, null);

            await new CompleteEmvTransactionOperation(new NoStep<IStoreAndForwardDto>(), new NoStep<IStorableTransaction>(), new HostConnectionStatus()).ExecuteAsync(data);

            Assert.Equal(OfflineProcessingResult.Successful, data.PostHostProcessingResult);
            Assert.Equal(12.34m, data.HostResponse.HostApprovedAmount);
        }

        /// <summary>When the post-host step fails (here it has no host answer to finish), a signature still required is recorded
        /// as a PIN pad error, as the pre-read completion does, so no signature is asked after the cancel.</summary>
        [Fact]
        public async Task FailedPostHostStepRecordsARequiredSignatureAsAPadError()
        {
            var data = new CardSaleTransactionPipelineDto { Lane = new LaneContext(), TransactionType = TransactionType.CardSale, SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequired };
            data.CustomFlow = new TransactionFlowFactory(new StandarizedFlowFeatureFlag(false)).GetCreditFlow(CurrencyCodeDto.Usd, data, null);

            await new PinPadPostHostProcessingOperation().ExecuteAsync(data);

            Assert.Equal(SignatureStatusCodeDto.SignatureRequiredPinPadError, data.SignatureStatusCodeDto);
        }

        /// <summary>The market-code-for-pre-authorization-only option gives a sale (the card asking for a signature) or a void
        /// its default signature status instead of failing.</summary>
        [Theory]
        [InlineData(TransactionType.Sale, true, SignatureStatusCodeDto.SignatureRequired)]
        [InlineData(TransactionType.Void, false, SignatureStatusCodeDto.SignatureNotRequiredByPaymentType)]
        public void MarketCodeForPreAuthOnlyGivesOtherTransactionsTheirDefault(TransactionType type, bool cardAsksForSignature, SignatureStatusCodeDto expected)
        {
            var data = new CardSaleTransactionPipelineDto { TransactionType = type, PaymentType = PaymentType.Credit, PromptForSignature = TransactionDataSignaturePromptOptionDto.UseMarketCodeDescriptionForPreAuthOnly };
            var factory = new SignaturePromptFactory(new LaneContext());

            var prompt = cardAsksForSignature ? factory.GetPrompt(data, CvmPerformed.Signature) : factory.GetPrompt(data);

            Assert.Equal(expected, prompt.GetStatus());
        }
    }
}
