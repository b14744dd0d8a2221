/*
 * Drives the Ingenico and VeriFone PIN pad drivers against a fake transport that records each
 * command written and answers it by its prefix, then checks the card data, exception status or
 * idle command they produce. Keyed-entry parsing is reached by reflection on a non-public driver
 * method. The chip finalize and idle screen tests go through public calls on the same fake
 * transport. The VeriFone test builds a VSD string from a TLV-encoded security code. Each read
 * answers the write just before it, so the order of write then read is what the drivers rely on
 * here.
 */
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Commands;
using TriPos.PinPads.Commands.Idle;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Ingenico;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Utilities;
using Xunit;

namespace TriPos.Tests.PinPads
{
    /// <summary>The drivers' parsing of the card data a real pad sends back, and their chip finalize and idle screen, fed from a transport that answers each command.</summary>
    public class CardDataParsingTests
    {
        /// <summary>
        /// Reports itself connected and makes connect, purge, reopen and stop do nothing, so the
        /// drivers run with no hardware; its only state is the text of the last packet written.
        /// </summary>
        private sealed class AnsweringTransport : PinPadTransport
        {
            public string LastCommand { get; private set; }

            public override bool IsConnected => true;
            public override bool IsSameConnection(IPinPadTransport transport) => transport == this;
            public override void PurgeInBuffer() { }
            public override void PurgeOutBuffer() { }
            public override void ReopenConnection() { }
            public override bool Connect() => true;
            public override void StopConnection() { }

            /// <summary>
            /// Keeps the packet as ASCII text so ReadPacketAsync can pick its answer from it and
            /// tests can assert on the exact command sent; waitForAck and the cancellation token
            /// are ignored.
            /// </summary>
            public override Task WritePacketAsync(byte[] data, bool waitForAck, CancellationToken cancellationToken)
            {
                LastCommand = Encoding.ASCII.GetString(data);
                return Task.FromResult(0);
            }

            // Configuration 0091_0001 (card data encryption) answers "11"; the EMV status (33.01) reads the chip card as
            // removed; each variable answers as not set.
            public override Task<byte[]> ReadPacketAsync(int timeout, bool sendAck = true) =>
                Task.FromResult(Encoding.ASCII.GetBytes(LastCommand.StartsWith("61.") ? "61.2" + StringGs + "91" + StringGs + "11"
                    : LastCommand.StartsWith("33.01.") ? "33.01.0000" + StringFs + "00R" + new string('0', 32) : "29.6"));
        }

        /// <summary>
        /// In the first case field 2 has a fourth colon-separated part, and the expected data and
        /// KSN come from field 2; in the second it stops at three parts, and the expected values
        /// are those carried in field 1.
        /// </summary>
        [Theory]
        [InlineData("FFFF9876543210E00001:1:16:0123456789ABCDEF", "0123456789ABCDEF", "FFFF9876543210E00001")]
        [InlineData("FFFF9876543210E00001:1:16", "A1B2C3D4", "FFFF9876543210E00002")]
        public async Task Ingenico_keyed_entry_takes_field_2_only_when_it_holds_the_data_part(string field2, string data, string ksn)
        {
            // The method is non-public, so it is looked up by reflection; if it is renamed,
            // GetMethod returns null and the Invoke below throws.
            var getKeyedCardData = typeof(IngenicoRbaPinPad).GetMethod("GetKeyedCardDataAsync", BindingFlags.Instance | BindingFlags.NonPublic);
            // Three FS-separated fields: an empty one, then "data:KSN" in field 1, then the case's
            // field 2.
            var trackData = string.Join(PinPadTransport.StringFs, "", "A1B2C3D4:FFFF9876543210E00002", field2);

            // Invoke returns object, so the result is cast to the Task<CardData> the method
            // returns before it is awaited.
            var cardData = await (Task<CardData>)getKeyedCardData.Invoke(new IngenicoRbaPinPad(new AnsweringTransport()),
                new object[] { trackData, new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Start) });

            var encrypted = Assert.IsType<EncryptedKeyedCardData>(cardData);
            Assert.Equal(data, encrypted.EncryptedData);
            Assert.Equal(ksn, encrypted.EncryptedDataKsn);
        }

        [Fact]
        public async Task Ingenico_chip_finalize_stops_when_the_status_reads_the_card_removed()
        {
            // An approved, online-processed contact chip transaction; the fake transport answers
            // the 33.01 status query with the reply its comment reads as card removed.
            var finalize = new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Continue) { CardDataEntryMethod = CardDataEntryMethods.ContactIcc, Approved = true, ProcessedOnline = true };

            // The driver signals the removal by throwing PinPadException, whose Status is checked
            // next.
            var exception = await Assert.ThrowsAsync<PinPadException>(() => new IngenicoRbaPinPad(new AnsweringTransport()).FinalizeTransactionAsync(finalize, null));

            Assert.Equal(TransactionFlowStatus.CardRemoved, exception.Status);
        }

        /// <summary>
        /// With no idle config the later idle expects the IDLEL form with an IVAR1 image item; with
        /// a configured message it expects the IDLEP form with TVAR1 set to that message.
        /// </summary>
        [Theory]
        [InlineData(null, "IDLEL.K3Z", "IVAR1,TRIPOS.PNG")]
        [InlineData("Welcome", "IDLEP.K3Z", "TVAR1,Welcome")]
        public async Task Ingenico_idle_shows_a_one_off_message_once_and_leaves_the_idle_config_as_it_was(string configured, string laterForm, string laterItem)
        {
            var transport = new AnsweringTransport();
            var config = configured == null ? null : new PinPadIdleScreenConfig { Message = configured };
            // The form entry writes through the same transport the test reads, so LastCommand is
            // the idle command just sent.
            var idle = new IngenicoPinPadIdle(new IngenicoFormEntry(transport), config);

            await idle.GoIdleAsync(Guid.NewGuid(), "Lane closed");
            // The one-off message goes out as command 24 with the IDLEP form and TVAR1 set to the
            // text, whatever is configured.
            Assert.Equal("24.IDLEP.K3Z" + PinPadTransport.StringFs + "TVAR1,Lane closed", transport.LastCommand);

            // No message this time, so what is shown must come from the config, or its absence,
            // alone.
            await idle.GoIdleAsync(Guid.NewGuid());
            Assert.Equal("24." + laterForm + PinPadTransport.StringFs + laterItem, transport.LastCommand);
            // The config's Message must be unchanged, which fails if the one-off message was
            // written into the shared config.
            Assert.Equal(configured, config?.Message);
        }

        /// <summary>
        /// A read code "123" is Provided; a single space is expected to be reported as Illegible.
        /// </summary>
        [Theory]
        [InlineData("123", SecurityCodeNotPresentReason.Provided)]
        [InlineData(" ", SecurityCodeNotPresentReason.Illegible)]
        public void VeriFone_keyed_vsd_read_reports_a_read_security_code_as_provided(string securityCode, SecurityCodeNotPresentReason reason)
        {
            // The VSD string is the parser's encryption tag followed by base64 of one TLV holding
            // the security code as ASCII bytes.
            var vsd = VeriFoneFormAgentCardParser.CardDataEncryptionTag
                + Convert.ToBase64String(TlvUtility.GetTlvBytes(EmvTag.PlatformVsdResponse_SecurityCode, Encoding.ASCII.GetBytes(securityCode)));

            // The parser is handed an empty KeyedCardData, and the result must still be keyed card
            // data.
            var keyed = Assert.IsType<KeyedCardData>(new VeriFoneFormAgentCardParser().ParseVsdCardData(vsd, new KeyedCardData(), Guid.NewGuid()));

            Assert.Equal(securityCode, keyed.SecurityCode);
            Assert.Equal(reason, keyed.SecurityCodeNotPresentReason);
        }
    }
}
