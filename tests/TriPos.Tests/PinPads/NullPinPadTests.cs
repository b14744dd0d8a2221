/*
 * Builds the program's test PIN pads through DistributedPinPadFactory, using a one-lane config
 * from a nested factory, then connects and configures each pad. For each driver name it checks the
 * card-data type and value that card entry returns, whether signature entry is offered, and that a
 * signature comes back in the requested format. Other tests cover a lane missing from the config,
 * Null-pad prompts answering from values placed in their event args, and the ConfigurableNull pad,
 * which takes card data, input, selection and barcode over a local HTTP port before the prompts
 * are made.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Test;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;
using Xunit;

namespace TriPos.Tests.PinPads
{
    /// <summary>The program's own test PIN pads, built by DistributedPinPadFactory from a lane's pinpad settings.</summary>
    public class NullPinPadTests
    {
        /// <summary>
        /// Serves a fixed MasterConfig with one serial lane 1 using the given driver. Dispose does
        /// nothing because the factory holds nothing to release.
        /// </summary>
        private sealed class ConfigFactory : IConfigFactory
        {
            private readonly MasterConfig masterConfig;

            public ConfigFactory(string driver)
            {
                masterConfig = new MasterConfig();
                // Only lane 1 is added, so any other LaneId is unknown to the pad factory.
                masterConfig.Lanes.SerialLanes.Add(new LaneConfig
                {
                    LaneId = 1,
                    PinPad = new PinPadConfig { Driver = driver, ComPort = "COM1", Parity = "None", StopBits = "One", Handshake = "None" }
                });
            }

            public MasterConfig GetMasterConfig() => masterConfig;

            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The order is create, start the connection, then configure, which leaves the pad
        /// connected and configured as the first test asserts.
        /// </summary>
        private static async Task<IPinPad> CreateConnectedConfiguredPadAsync(string driver)
        {
            // The factory picks the pad from the lane's driver setting, looked up by the request's
            // LaneId.
            var pinPad = new DistributedPinPadFactory(new ConfigFactory(driver)).Create(new RequestBaseDto { LaneId = 1 });
            pinPad.StartConnection();
            await pinPad.ConfigureAsync(new ConfigurationEvent());
            return pinPad;
        }

        [Theory]
        [InlineData("Null", typeof(SwipedCardData), "4895280000000006=2512101", true)]
        [InlineData("DebitNull", typeof(EncryptedSwipedCardData), "2670B6370D5DD2D067DC9AEE22C22AECC88B221219AA48DCA6259F122444141EF5B9A677270D7A7C", true)]
        [InlineData("GiftNull", typeof(KeyedCardData), "4895280000000006", true)]
        [InlineData("FinancialCardReadNull", typeof(EncryptedSwipedCardData), "2670B6370D5DD2D067DC9AEE22C22AECC88B221219AA48DCA6259F122444141EF5B9A677270D7A7C", true)]
        [InlineData("NullDoesNotSupportSignature", typeof(SwipedCardData), "4895280000000006=2512101", false)]
        [InlineData("NullReturnsContactlessMsd", typeof(ContactlessMagneticStripeCardData), "4895280000000006=2512101", true)]
        [InlineData("NullReturnsEncryptedContactlessMsd", typeof(EncryptedContactlessMagneticStripeCardData), "2670B6370D5DD2D067DC9AEE22C22AECC88B221219AA48DCA6259F122444141EF5B9A677270D7A7C", true)]
        public async Task Lane_driver_gives_a_connected_configured_pad_whose_card_and_signature_carry_its_values(
            string driver, Type cardDataType, string cardValue, bool canSign)
        {
            var pinPad = await CreateConnectedConfiguredPadAsync(driver);

            Assert.True(pinPad.IsConnected);
            Assert.True(pinPad.IsConfigured);
            Assert.False(string.IsNullOrEmpty(pinPad.Model));
            Assert.False(string.IsNullOrEmpty(pinPad.SerialNumber));

            var cardData = await pinPad.GetCardEntryAsync(new GetCardEntryBeginningEventArgs(BeginningEventAction.Start));
            Assert.IsType(cardDataType, cardData);
            // Encrypted data is checked first and yields its encrypted track 2, then swiped data
            // yields its track 2. Anything else is cast to keyed data for its account number, and
            // a type matching none of these fails the cast.
            var value = cardData is EncryptedSwipedCardData encrypted ? encrypted.EncryptedTrack2
                : cardData is SwipedCardData swiped ? swiped.Track2
                : ((KeyedCardData)cardData).AccountNumber;
            Assert.Equal(cardValue, value);

            // Even the driver that reports no signature support returns signature data in the
            // requested format.
            Assert.Equal(canSign, pinPad.CanDoSignatureEntry);
            var signature = await pinPad.GetSignatureEntryAsync(new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Start) { Format = SignatureFormat.PointsBigEndian });
            Assert.Equal(SignatureFormat.PointsBigEndian, signature.Format);
            Assert.NotEmpty(signature.Data);
        }

        [Fact]
        public void A_lane_missing_from_the_settings_gives_a_driver_error()
        {
            var factory = new DistributedPinPadFactory(new ConfigFactory("Null"));

            // Lane 2 is not in the config, so creation fails with a driver error.
            Assert.Throws<PinPadDriverException>(() => factory.Create(new RequestBaseDto { LaneId = 2 }));
        }

        [Fact]
        public async Task Prompts_answer_with_the_values_the_pipeline_hands_the_null_pad()
        {
            var pinPad = await CreateConnectedConfiguredPadAsync("Null");

            // SelectedAmountIndex is zero-based: index 1 of {10, 20} gives 20.
            Assert.Equal(20m, await pinPad.GetTipSelectionAsync(new GetTipSelectionBeginningEventArgs(BeginningEventAction.Start)
            {
                Amounts = new[] { 10m, 20m },
                NullPinPadGetTipSelectionBeginningEventArgs = new NullPinPadGetTipSelectionBeginningEventArgs { SelectedAmountIndex = 1 }
            }));
            // The Null pad answers the postal code prompt with this fixed value.
            Assert.Equal("85226", await pinPad.GetPostalCodeEntryAsync(new GetPostalCodeEntryBeginningEventArgs(BeginningEventAction.Start)));
            // ConfirmAmount false makes the confirmation come back false.
            Assert.False(await pinPad.GetTotalConfirmationAsync(new GetTotalConfirmationBeginningEventArgs(BeginningEventAction.Start)
            {
                NullPinPadGetTotalConfirmationBeginningEventArgs = new NullPinPadGetTotalConfirmationBeginningEventArgs { ConfirmAmount = false }
            }));
        }

        [Fact]
        public async Task ConfigurableNull_takes_card_data_input_selection_and_barcode_over_its_http_port()
        {
            // The cast fails if the factory gives any other type for the ConfigurableNull driver.
            var pinPad = (ConfigurableNullPinPad)await CreateConnectedConfiguredPadAsync("ConfigurableNull");
            try
            {
                using (var client = new HttpClient())
                {
                    var body = new StringContent("{\"pinPadCardInputType\":\"Swiped\",\"track2\":\"5413330089010608=2512101\",\"inputText\":\"6025551234\",\"selectionIndex\":2,\"barcode\":\"9780201633610\"}", Encoding.UTF8, "application/json");
                    // The JSON sets the values that the next card, input, selection and barcode
                    // prompts return.
                    var response = await client.PutAsync("http://127.0.0.1:7000/carddata", body);
                    Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
                    // Turns on input entry through the flags endpoint before GetInputAsync is
                    // called.
                    Assert.True((await client.PutAsync("http://127.0.0.1:7000/flags", new StringContent("{\"CanDoInputEntry\":true}"))).IsSuccessStatusCode);
                }

                var cardData = await pinPad.GetCardEntryAsync(new GetCardEntryBeginningEventArgs(BeginningEventAction.Start));
                Assert.Equal("5413330089010608=2512101", Assert.IsType<SwipedCardData>(cardData).Track2);
                Assert.Equal("6025551234", await pinPad.GetInputAsync(new InputRequestDto { PromptType = InputPromptType.Phone }));
                // The selection index (2) comes from the earlier PUT, not from the event args.
                Assert.Equal(2, await pinPad.GetSelectionAsync(new GetSelectionBeginningEventArgs(BeginningEventAction.Start)));
                Assert.Equal("9780201633610", (await pinPad.ScanBarcodeAsync()).Data);
            }
            finally
            {
                // Disposed in finally, so the pad is released even when an assertion fails.
                pinPad.Dispose();
            }
        }
    }
}
