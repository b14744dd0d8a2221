/*
 * Drives a chip, contactless and swipe card reader over a shared packet transport, using commands
 * that start with a three-character ASCII key. GetCardDataAsync resets the device, sends D30
 * prompt packets, then sends a binary C30 request and turns the tagged reply into card data
 * according to the entry mode. ContinueEmvTransactionAsync sends C32 to collect online PIN data
 * and EMV tags. FinalizeTransactionAsync either writes issuer scripts with C25 and sends C34 for
 * contact chip cards, or shows a final message and resets the device. The C30, C32, C34 and C36
 * requests and replies share one layout: the ASCII key, a two-byte big-endian payload length, then
 * TLV fields, with replies also carrying two code characters after the key. RequestGuid,
 * LanguageCode, the Reset helper and the display object are shared by every step, and the methods
 * expect the order card read, continue, finalize.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    /// <summary>
    /// Chip reader for the Verifone XPI Chip and Signature device.
    /// </summary>
    public class XpiChipReader : TransportDevice, IChipReader
    {
        #region Member Variables

        /// <summary>
        /// The encrypted card data extractor.
        /// </summary>
        protected readonly IEncryptedCardDataExtractor encryptedCardDataExtractor;

        #endregion Member Vairables

        #region Constants

        /// <summary>
        /// The S00 cancel command.
        /// </summary>
        protected const string S00CancelCommand = "S00";

        /// <summary>
        /// The S00 optional flag.
        /// </summary>
        protected const string S00OptionalFlag = "1";

        /// <summary>
        /// Flag value for the D30 prompt packet when no custom prompts are supplied. It is written
        /// in place of the "1" that precedes a list of four prompts.
        /// </summary>
        private const string DoNotShowIdleScreen = "0";

        #region C30 Command

        /// <summary>
        /// The C30 command.
        /// </summary>
        protected const string C30Command = "C30";

        /// <summary>
        /// The C31 response.
        /// </summary>
        protected const string C31Response = "C31";

        /// <summary>
        /// The C31 minimum response length.
        /// </summary>
        protected const int C31MinimumResponseLength = 5;

        /// <summary>
        /// The C32 command.
        /// </summary>
        private const string C32Command = "C32";

        /// <summary>
        /// The C33 response.
        /// </summary>
        private const string C33Response = "C33";

        /// <summary>
        /// The C33 minimum response length.
        /// </summary>
        private const int C33MinimumResponseLength = 5;

        /// <summary>
        /// The C34 command.
        /// </summary>
        private const string C34Command = "C34";

        /// <summary>
        /// The C34 minimum response length.
        /// </summary>
        private const int C34MinimumResponseLength = 5;

        /// <summary>
        /// The C36 command.
        /// </summary>
        protected const string C36Command = "C36";

        /// <summary>
        /// The C36 minimum response length.
        /// </summary>
        protected const int C36MinimumResponseLength = 5;

        /// <summary>
        /// The E07 tag for encrypted card data.
        /// </summary>
        protected const EmvTag E07EncryptedCardDataTag = (EmvTag)0x9020;

        /// <summary>
        /// The E07 tag for the encrypted Key Serial Number (KSN).
        /// </summary>
        protected const EmvTag E07EncryptedKsnTag = (EmvTag)0x9021;

        #endregion C30 Command

        #region D30 Command

        /// <summary>
        /// The command.
        /// </summary>
        protected const string D30Command = "D30";

        /// <summary>
        /// The success code for the command.
        /// </summary>
        protected const string D30Success = "00";

        /// <summary>
        /// The minimum response length.
        /// </summary>
        protected const int D30MinimumResponseLength = 5;

        #endregion D30 Command

        #region Private EMV Tags

        /// <summary>
        /// The private C1 tag.
        /// </summary>
        protected const EmvTag PrivateEmvTagC1 = (EmvTag)0xC1;

        /// <summary>
        /// The private C2 tag.
        /// </summary>
        protected const EmvTag PrivateEmvTagC2 = (EmvTag)0xC2;

        /// <summary>
        /// The private E1 tag.
        /// </summary>
        protected const EmvTag PrivateEmvTagE1 = (EmvTag)0xE1;

        /// <summary>
        /// The private E2 tag.
        /// </summary>
        protected const EmvTag PrivateEmvTagE2 = (EmvTag)0xE2;

        /// <summary>
        /// The private tag for the online PIN data.
        /// </summary>
        protected const EmvTag PrivateEmvTagOnlinePinData = (EmvTag)0x9FA005;

        #endregion Private EMV Tags

        #endregion Constants

        #region Data Members

        /// <summary>
        /// Display helper built in the constructor on the same transport as this reader. Only
        /// DisplayFinalMessage uses it, to show the closing prompt.
        /// </summary>
        readonly IPinPadDisplay pinpadDisplay;

        #endregion Data Members

        #region Properties

        /// <summary>
        /// Gets or sets the language code to convert the prompts to.
        /// </summary>
        public LanguageCode LanguageCode
        {
            // Read each time a C30 request is built. FrenchCanadian sends language "2", and every
            // other value sends "1".
            get; set;
        }

        /// <summary>
        /// Gets or sets the request GUID.
        /// </summary>
        public Guid RequestGuid
        {
            // Passed to the reset helper, to every CxxResponse code check and to log calls, so one
            // value ties together all device traffic for a request.
            get; set;
        }

        /// <summary>
        /// Gets or sets the PIN pad reset.
        /// </summary>
        protected IPinPadReset Reset
        {
            // Used before each C30 card read, to clear the device, and after any non-contact-chip
            // finalize, to discard the transaction.
            get; set;
        }
        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="XpiChipReader"/> class.
        /// </summary>
        /// <param name="iEncryptedCardDataExtractor">The encrypted card data extractor.</param>
        /// <param name="transport">The PIN pad transport.</param>
        /// <param name="reset">The PIN pad reset.</param>
        /// <param name="packetValidator">The PIN pad packet validator</param>
        /// <param name="requestGuid">The request GUID.</param>
        public XpiChipReader(IEncryptedCardDataExtractor iEncryptedCardDataExtractor, IPinPadTransport transport, IPinPadReset reset, IPacketValidator packetValidator,
        Guid requestGuid)
            : base(transport, packetValidator)
        {
            // Kept for the four card-data builders, which hand their chip, contactless or track
            // data to it for the encrypted CardData result.
            encryptedCardDataExtractor = iEncryptedCardDataExtractor;
            this.Reset = reset;
            RequestGuid = requestGuid;
            // English is the default, so the C30 language byte is "1" unless a caller sets
            // FrenchCanadian.
            LanguageCode = LanguageCode.English;
            // The display sends over the same transport as the reader, so its writes are
            // interleaved with the reader's command packets.
            pinpadDisplay = new VerifoneXpiPinPadDisplay(transport);
        }

        #region IChipReader Methods

        /// <summary>
        /// Performs additional steps, such as online PIN entry, required to complete the EMV transaction.
        /// </summary>
        /// <param name="continueEmvTransactionBeginningEventArgs">The beginning event args for the Continue EMV Transaction.</param>
        /// <param name="getSignatureEntryBeginningEventArgs">The beginning event args </param>
        /// <returns>The context of the EMV transaction containing information to complete the transaction offline.</returns>
        public async Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(ContinueEmvTransactionBeginningEventArgs continueEmvTransactionBeginningEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            ContinueEmvTransactionData returnValue = new ContinueEmvTransactionData();
            // A null argument is treated as Continue, so a missing beginning event still runs the
            // C32 exchange. Any other action skips the device and returns an empty result.
            continueEmvTransactionBeginningEventArgs = continueEmvTransactionBeginningEventArgs ?? new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.Continue);

            if (continueEmvTransactionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // Only a positive other (cashback) amount sends the extra tag-setting command
                // first, so the device holds it before C32 arrives.
                if (continueEmvTransactionBeginningEventArgs.OtherAmount > decimal.Zero)
                {
                    await SetTag9CToCashback().ConfigureAwait(continueOnCapturedContext: false);
                }

                byte[] request;
                // The request is built as "C32", a two-byte length gap, then a fixed sequence of
                // C1 fields in order: total, other amount, two zero bytes, the force-online flag
                // and an optional E1 list. The device reads these fields by position, so the order
                // must not change.
                using (MemoryStream reqStream = new MemoryStream())
                {
                    byte[] tlv = Encoding.ASCII.GetBytes(XpiChipReader.C32Command);
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                    reqStream.Position += 2; // Increment past where length will eventually be

                    // Amounts are sent as whole cents, for example 12.34 becomes 1234.
                    // Convert.ToInt32 throws an OverflowException for amounts too large for an
                    // int.
                    tlv = TlvUtility.GetTlvBytes(PrivateEmvTagC1, Convert.ToInt32(continueEmvTransactionBeginningEventArgs.TotalAmount * 100).GetBytes(true));
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                    tlv = TlvUtility.GetTlvBytes(PrivateEmvTagC1, Convert.ToInt32(continueEmvTransactionBeginningEventArgs.OtherAmount * 100).GetBytes(true));
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                    tlv = TlvUtility.GetTlvBytes(PrivateEmvTagC1, (byte)0x00);
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                    tlv = TlvUtility.GetTlvBytes(PrivateEmvTagC1, (byte)0x00);
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                    // Manual card entry takes priority and gives 2. Otherwise ForceOnline gives 1,
                    // and any other case gives 0.
                    byte forceOnline = 0x00;
                    if (continueEmvTransactionBeginningEventArgs.TransactionType == TransactionType.ManualCardDataEntry)
                    {
                        forceOnline = 0x02;
                    }
                    else if (continueEmvTransactionBeginningEventArgs.ForceOnline)
                    {
                        forceOnline = 0x01;
                    }
                    tlv = TlvUtility.GetTlvBytes(PrivateEmvTagC1, forceOnline);
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                    // The E1 field holds only tag identifiers, with no lengths or values, naming
                    // the EMV tags to return. It is left out entirely when RequestedTags is null.
                    if (continueEmvTransactionBeginningEventArgs.RequestedTags != null)
                    {
                        using (MemoryStream requestTagsStream = new MemoryStream())
                        {
                            foreach (EmvTag tag in continueEmvTransactionBeginningEventArgs.RequestedTags)
                            {
                                byte[] tagBytes = TlvUtility.GetTlvTagBytes(tag);
                                await requestTagsStream.WriteAsync(tagBytes, 0, tagBytes.Length).ConfigureAwait(continueOnCapturedContext: false);
                            }
                            tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagE1, requestTagsStream.ToArray());
                            await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                        }
                    }

                    // The payload length counts everything after the key and the two length bytes.
                    // For example, a 40-byte stream gives 40 - (3 + 2) = 35. It is then written
                    // back into the gap at offset 3, just after "C32".
                    ushort payloadLength = (ushort)(reqStream.Position - (XpiChipReader.C32Command.Length + 2));
                    tlv = payloadLength.GetBytes(true);
                    reqStream.Position = XpiChipReader.C32Command.Length;
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                    request = reqStream.ToArray();
                }

                byte[] response;
                try
                {
                    // UserInputTimeout is used because the device may wait for the cardholder,
                    // such as during PIN entry, before it replies.
                    response = await WriteReadPacketAsync(request, UserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (Exception)
                {
                    // Any failure, timeout or not, sends the "S000" stop command between short
                    // pauses and is reported as a Timeout. If the stop command itself throws, that
                    // exception propagates instead of the PinPadException.
                    await Task.Delay(200).ConfigureAwait(false);
                    byte[] stopCmdUnsolicitedReq = Encoding.ASCII.GetBytes("S000");
                    await WriteReadPacketAsync(stopCmdUnsolicitedReq, PINPadUserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
                    await Task.Delay(400).ConfigureAwait(false);

                    throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + " : VerifoneXPI C32");
                }

                if (response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C32 response is null");
                }
                // A reply too short to carry a key and a code gets the "S001" stop command, with
                // the same pauses, before the error is thrown.
                if (response.Length < C33MinimumResponseLength)
                {
                    await Task.Delay(200).ConfigureAwait(false);
                    byte[] stopCmdUnsolicitedReq = Encoding.ASCII.GetBytes("S001");
                    await WriteReadPacketAsync(stopCmdUnsolicitedReq, PINPadUserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
                    await Task.Delay(400).ConfigureAwait(false);

                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C32 response len=" + response.Length);
                }
                string responseKey = response.ToAsciiString();
                if (!responseKey.StartsWith(XpiChipReader.C33Response))
                {
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + " : VerifoneXPI C32 response type=" + responseKey.Substring(0, XpiChipReader.C33Response.Length));
                }

                // Only checks the two code characters after the key. The returned code is not used
                // here, and a failure code surfaces as whatever CheckCode does.
                CxxResponse cxxResponse = new CxxResponse(RequestGuid);
                cxxResponse.CheckCode(response, hasLength: false, hasPrefix: false);
                // Bytes 5 and 6 hold the big-endian payload length. For example, 0x00 0x2A means
                // 42 bytes of TLV data starting at offset 7.
                if (response.Length < 7)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C32 response missing length len=" + response.Length);
                }
                int payloadLen = (response[5] << 8) | response[6];
                if (payloadLen <= 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C32 response invalid payload length len=" + payloadLen);
                }

                // Parsing starts at offset 7, after the three-character key, the two code
                // characters and the two length bytes.
                TlvCollection tagsLocal = TlvUtility.ParseTlvData(response, (XpiChipReader.C32Command.Length + 2 + 2), payloadLen);
                // Fills PinData only when the online PIN tag is present and non-empty. Otherwise
                // the result keeps no PIN data.
                GetPinDataFromResponse(tagsLocal, returnValue);

                // E2 carries a nested TLV block, which is parsed and becomes the main tag set of
                // the result.
                if (tagsLocal.ContainsKey(PrivateEmvTagE2))
                {
                    byte[] respTags = tagsLocal[PrivateEmvTagE2];
                    returnValue.Tags = TlvUtility.ParseTlvData(respTags);
                }

                // Top-level tags are added only when E2 did not already supply the same tag, so E2
                // values win on duplicates. The private C1, C2, E1 and E2 framing tags are never
                // copied.
                foreach (KeyValuePair<EmvTag, byte[]> kvp in tagsLocal)
                {
                    if (!returnValue.Tags.Keys.Contains(kvp.Key) && kvp.Key != PrivateEmvTagC1 && kvp.Key != PrivateEmvTagC2 && kvp.Key != PrivateEmvTagE1 && kvp.Key != PrivateEmvTagE2)
                    {
                        returnValue.Tags.Add(kvp.Key, kvp.Value);
                    }
                }
            }

            // When the action is not Continue, this is an empty result and the device is not
            // contacted.
            return returnValue;
        }

        /// <summary>
        /// Sends a fixed C21 command string and ignores its reply. Only a thrown exception would
        /// stop the C32 exchange that follows.
        /// </summary>
        private async Task SetTag9CToCashback()
        {
            // Set Tag 9C to cashback
            byte[] response = await WriteReadPacketAsync("C21019C0000109", NonUserInputTimeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets card data.
        /// </summary>
        /// <param name="transactionType">Transaction type.</param>
        /// <returns>Card data.</returns>
        public async Task<CardData> GetCardDataAsync(TransactionType transactionType)
        {
            // Delegates with no custom prompt, no amount display and an amount of zero.
            CardData returnValue = await GetCardDataAsync(transactionType, null, false).ConfigureAwait(continueOnCapturedContext: false);
            return returnValue;
        }

        /// <summary>
        /// Gets card data.
        /// </summary>
        /// <param name="transactionType">Transaction type.</param>
        /// <param name="CardEntryPrompt">Entry mode.</param>
        /// <param name="isDisplayTransactionAmount">Display transaction amount.</param>
        /// <param name="amount">Amount.</param>
        /// <returns>Card data.</returns>
        public async Task<CardData> GetCardDataAsync(TransactionType transactionType, string CardEntryPrompt, bool isDisplayTransactionAmount, decimal amount = 0.00M)
        {
            // Sets the time the device waits for a card. It is capped at 255000 ms, so the seconds
            // value fits in one byte (255), and raised to at least 30000 ms. For example, 300000
            // gives 255000 and 10000 gives 30000. The original configured value still governs the
            // host-side loop below.
            int cardReadTimeoutMin = 30000;
            int configCardReadTimeout = CardReadTimeout;
            int currentCardReadTimeout = configCardReadTimeout;
            if (configCardReadTimeout > 255000)
            {
                currentCardReadTimeout = 255000;
            }
            if (configCardReadTimeout < cardReadTimeoutMin)
            {
                currentCardReadTimeout = cardReadTimeoutMin;
            }

            // The order matters: reset first, then the default D30 prompt setup, then the D30
            // prompt showing the amount, so the last prompt sent before C30 is the one with the
            // amount.
            await Reset.ResetAsync(RequestGuid).ConfigureAwait(continueOnCapturedContext: false);
            await SetGetIccCardDataPrompts(null).ConfigureAwait(continueOnCapturedContext: false);
            await DisplayAmount(isDisplayTransactionAmount, CardEntryPrompt).ConfigureAwait(continueOnCapturedContext: false);
            byte[] request;

            using (MemoryStream reqStream = new MemoryStream())
            {
                byte[] tlv = Encoding.ASCII.GetBytes(XpiChipReader.C30Command);
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                reqStream.Position += 2; // Increment past where length will eventually be

                // Timeout in whole seconds, taken from the clamped value. For example, 45000 ms
                // gives 45.
                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, (byte)(currentCardReadTimeout / 1000));
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, (byte)1);
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                // Each pair of date or time digits is read as hex and becomes one byte, so six
                // digits give three bytes in BCD form.
                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, DateTime.Now.ToString("yyMMdd").HexToByteArray());
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, DateTime.Now.ToString("HHmmss").HexToByteArray());
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                // Only three transaction types get their own code. Every other type, sale
                // included, sends 0x00.
                byte iso8583TransactionType;
                switch (transactionType)
                {
                    case TransactionType.ManualCardDataEntry:
                        iso8583TransactionType = 0x14;
                        break;

                    case TransactionType.EmvAuthorize:
                        iso8583TransactionType = 0x02;
                        break;

                    case TransactionType.EmvReturnRefund:
                        iso8583TransactionType = 0x16;
                        break;

                    default:
                        iso8583TransactionType = 0x00;
                        break;
                }
                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, iso8583TransactionType);
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, Encoding.ASCII.GetBytes(LanguageCode == LanguageCode.FrenchCanadian ? "2" : "1"));
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                // Written as raw bytes: the C1 tag byte and a zero length byte, giving a C1 field
                // with an empty value.
                tlv = new byte[] { (byte)XpiChipReader.PrivateEmvTagC1, 0x00 };
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                // The amount is padded to an even number of hex digits so that HexToByteArray gets
                // whole bytes. For example, "123" becomes "0123", which gives 0x01 0x23.
                string _amount = amount.DecimalToHex(0);
                string prefix = (((_amount.Length % 2) == 1) ? "0" : "");
                _amount = prefix + _amount;

                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, _amount.HexToByteArray());
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, Convert.ToInt32(0.00).GetBytes(true)); //Value portion of the 9F03 tag
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, iso8583TransactionType); //Value portion of the 9C tag
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                // Same length back-fill as for C32: the payload length covers everything after
                // "C30" and the two-byte gap, and is written at offset 3.
                ushort payloadLength = (ushort)(reqStream.Position - (XpiChipReader.C30Command.Length + 2));
                tlv = payloadLength.GetBytes(true);
                reqStream.Position = XpiChipReader.C30Command.Length;
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                request = reqStream.ToArray();
            }

            // Stays null when every attempt times out without a card inserted. This leads to the
            // "response is null" error below.
            byte[] response = null;

            Stopwatch timer = new Stopwatch();
            timer.Start();
            // Retries until the configured total time has passed. With 600000 ms configured and no
            // card, the attempts wait about 255000, then 255000, then the last 90000 ms. After
            // that the remaining time is below 30000 ms and the loop ends.
            while (timer.Elapsed.TotalMilliseconds <= configCardReadTimeout)
            {
                // Shortens each wait so the combined waits never go past the configured total. The
                // seconds byte already inside the C30 request stays unchanged.
                if ((configCardReadTimeout - timer.Elapsed.TotalMilliseconds) < currentCardReadTimeout)
                {
                    currentCardReadTimeout = (int) (configCardReadTimeout - timer.Elapsed.TotalMilliseconds);
                }
                try
                {
                    // The 10 ms margin means the host timeout fires just before the shortened
                    // deadline.
                    response = await WriteReadPacketAsync(request, currentCardReadTimeout - 10).ConfigureAwait(continueOnCapturedContext: false);
                }
                catch (TimeoutException)
                {
                    // After a timeout, the device is told to stop with "S000", and the stop reply
                    // is ignored. A card found inserted means the cardholder started but did not
                    // finish, so the read fails. With no card, the loop may retry.
                    byte[] stopCmdUnsolicitedReq = Encoding.ASCII.GetBytes("S000");
                    byte[] stopCmdUnsolicitedResp = await WriteReadPacketAsync(stopCmdUnsolicitedReq, NonUserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
                    bool isCardInserted = await IsCardInsertedAsync().ConfigureAwait(continueOnCapturedContext: false);
                    if (isCardInserted)
                    {
                        throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + " : VerifoneXPI C30");
                    }
                }
                catch (Exception)
                {
                    // Any other failure, including one from the stop or card-presence exchange
                    // above, is reported as a Timeout.
                    throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + " : VerifoneXPI C30");
                }

                // Also stops retrying when less than 30000 ms is left, so a retry always has at
                // least that minimum window.
                if (response != null || (configCardReadTimeout - timer.Elapsed.TotalMilliseconds) < cardReadTimeoutMin)
                {
                    break;
                }
            }
            
            timer.Stop();

            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response is null");
            }
            if (response.Length < C31MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response len=" + response.Length);
            }
            string responseKey = response.ToAsciiString();
            if (!responseKey.StartsWith(XpiChipReader.C31Response))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response type=" + responseKey.Substring(0, XpiChipReader.C31Response.Length));
            }

            CxxResponse cxxResponse = new CxxResponse(RequestGuid);
            // Here both flags are true, and the returned code is kept because it decides how a
            // missing entry mode is recovered below.
            string returnCode = cxxResponse.CheckCode(response, hasLength: true, hasPrefix: true);
            if (response.Length < 7)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response missing length len=" + response.Length);
            }
            // Payload length is big-endian in bytes 5 and 6, and the TLV data starts at offset 7.
            int payloadLen = (response[5] << 8) | response[6];
            if (payloadLen <= 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response invalid payload length len=" + payloadLen);
            }

            TlvCollection tags = TlvUtility.ParseTlvData(response, (XpiChipReader.C30Command.Length + 2 + 2), payloadLen);

            // If the point of service entry mode is missing, get it from the response code or from the device.
            if (!tags.ContainsKey((EmvTag)0x9F39))
            {
                // Either infers swipe from code "21" or asks the device for the entry mode with
                // C36, adding tag 0x9F39 to the tags in both cases.
                await GetIccCardPointOfServiceEntryModeFromCardAsync(returnCode, tags).ConfigureAwait(continueOnCapturedContext: false);
            }

            CardData returnValue;
            // The entry-mode byte is read as two decimal digits and converted to the enum, and
            // that value picks which card-data builder runs.
            switch (GetIccCardPointOfServiceEntryModeFromTags(tags))
            {
                case PointOfServiceEntryMode.ChipCard:
                    returnValue = await GetIccCardChipCardDataAsync(tags).ConfigureAwait(continueOnCapturedContext: false);
                    break;

                case PointOfServiceEntryMode.ContactlessChipCard:
                    returnValue = await GetIccCardContactlessChipCardDataAsync(tags).ConfigureAwait(continueOnCapturedContext: false);
                    // Contactless chip reads may carry online PIN data already, so it is copied
                    // onto the card data when present.
                    ContinueEmvTransactionData rvLocal = new ContinueEmvTransactionData();
                    GetPinDataFromResponse(tags, rvLocal);
                    if (rvLocal.PinData != null)
                    {
                        returnValue.CardPinData = rvLocal.PinData;
                    }
                    break;

                case PointOfServiceEntryMode.MagneticStripeIntact:
                    returnValue = await GetIccCardMagneticStripeDataAsync(tags).ConfigureAwait(continueOnCapturedContext: false);
                    break;

                case PointOfServiceEntryMode.ContactlessMagneticStripe:
                    returnValue = await GetIccCardContactlessMagneticStripeDataAsync(tags).ConfigureAwait(continueOnCapturedContext: false);
                    break;

                default:
                    // (EmvTag)40761 is the same tag as 0x9F39, so the message shows the raw
                    // entry-mode byte in hex for any mode not handled above.
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.EmvContactlessNotAllowed + " :  VerifoneXPI C30 entry mode m=" + tags[(EmvTag)40761][0].ToString("X2"));
            }

            return returnValue;
        }

        /// <summary>
        /// Shared by the C32 reply and the contactless branch of the card read. It writes PinData
        /// into the given result only when the online PIN tag exists and is non-empty.
        /// </summary>
        internal void GetPinDataFromResponse(TlvCollection tags, ContinueEmvTransactionData returnValue)
        {
            if (tags.ContainsKey(PrivateEmvTagOnlinePinData) && tags[PrivateEmvTagOnlinePinData].ToAsciiString().Length > 0)
            {
                string _pinData = tags[PrivateEmvTagOnlinePinData].ToAsciiString();
                // Splits at each character with code 28. When at least two parts come back, only
                // the first two are used.
                string[] _split = _pinData.Split((byte)28, StringSplitOptions.None);
                // Without a separator, the value is split by position: the first 20 characters,
                // then the rest. For example, a 36-character value gives a 20-character part and a
                // 16-character part. Values shorter than 20 characters are rejected.
                if (_split.Length < 2)
                {
                    if (_pinData.Length < 20)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C32 response invalid PIN data len=" + _pinData.Length);
                    }
                    _split = new string[2];
                    _split[0] = _pinData.Substring(0, 20);
                    _split[1] = _pinData.Substring(20);
                }

                // The second part is passed first and the first part second, matching the
                // constructor's parameter order.
                returnValue.PinData = new PinData(_split[1], _split[0]);
            }
        }

        /// <summary>
        /// Performs a check to see if the card is currently present in the chip reader.
        /// </summary>
        /// <returns>A boolean indicating if the chip card is inserted.</returns>
        public async Task<bool> IsCardInsertedAsync()
        {
            bool returnValue = false;
            try
            {
                // Sent straight through the transport rather than the base class helper. It sends
                // "I050" and expects "I05" followed by one status digit.
                byte[] response = await transport.WriteReadPacketAsync("I050", UserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
                if (response == null)
                {
                    Log.Error("VerifoneXPI I05 response is null", RequestGuid);
                }
                else if (response.Length < 4)
                {
                    Log.Error("VerifoneXPI I05 response len=" + response.Length, RequestGuid);
                }
                else
                {
                    // Only the first four characters matter: the "I05" key and the status digit.
                    string responseKey = response.ToAsciiString(0, "I05".Length + "1".Length);
                    if (!responseKey.StartsWith("I05"))
                    {
                        Log.Error("VerifoneXPI I05 response type=" + responseKey.Substring(0, "I05".Length), RequestGuid);
                    }
                    else
                    {
                        string returnCode = responseKey.Substring("I05".Length, "1".Length);
                        // Only status "1" counts as inserted. A null, short or mismatched reply is
                        // logged and reported as not inserted.
                        returnValue = returnCode == "1";
                    }
                }
            }
            catch (TimeoutException ex)
            {
                Log.Error("VerifoneXPI I05 timeout", ex, RequestGuid);
                // Other exception types are not caught here and propagate to the caller.
                return true; // Assume the card is still in out of an abundance of caution. 
            }

            return returnValue;
        }

        /// <summary>
        /// Gets the required EMV tags from the chip reader.
        /// </summary>
        /// <param name="getRequiredEmvTagsBeginningEventArgs">The beginning event args for the Get Required EMV Tags request.</param>
        /// <returns>The collection of EMV tags and values.</returns>
        public async Task<TlvCollection> GetRequiredEmvTagsAsync(GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs)
        {
            TlvCollection returnValue = new TlvCollection();
            // A null argument is treated as Skip, so no C36 is sent and an empty collection is
            // returned.
            getRequiredEmvTagsBeginningEventArgs = getRequiredEmvTagsBeginningEventArgs ?? new GetRequiredEmvTagsBeginningEventArgs(BeginningEventAction.Skip);
            if (getRequiredEmvTagsBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // Only Continue sends C36, and only the tags nested in the reply's E2 block come
                // back.
                returnValue = await GetRequiredEmvTags(getRequiredEmvTagsBeginningEventArgs.RequestedTags).ConfigureAwait(continueOnCapturedContext: false);
            }

            return returnValue;
        }

        /// <summary>
        /// Finalizes the offline transaction.
        /// </summary>
        /// <param name="finalizeTransactionEventArgs">The beginning event args for the Finalize Transaction request.</param>
        /// <param name="getSignatureEntryBeginningEventArgs">The beginning event args for the Get Signature Entry request.</param>
        /// <returns>The finalized transaction data returned from the chip reader.</returns>
        public async Task<FinalizedTransactionData> FinalizeTransactionAsync(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            FinalizedTransactionData returnValue = new FinalizedTransactionData();

            // A null argument becomes a Continue event. Only the entry method, flags and tags are
            // read below, not the action.
            finalizeTransactionEventArgs = finalizeTransactionEventArgs ?? new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Continue);
            // Only contact chip transactions talk to the card through C25 and C34. Tip entry and
            // every other method just show the final prompt and reset.
            if (finalizeTransactionEventArgs.CardDataEntryMethod == CardDataEntryMethods.ContactIcc)
            {
                if (finalizeTransactionEventArgs.ResponseTags != null)
                {
                    // Issuer scripts are pulled out of the response tags and written with C25
                    // before C34. Removing them keeps them out of the E1 block that C34 carries.
                    foreach (EmvTag scriptTag in new[] { EmvTag.IssuerScriptTemplate1, EmvTag.IssuerScriptTemplate2 })
                    {
                        List<byte[]> scripts = new List<byte[]>();
                        
                        // GetValues returns every occurrence of the tag, so a reply with several
                        // scripts of the same template sends each one.
                        foreach (byte[] issuerScript in finalizeTransactionEventArgs.ResponseTags.GetValues(scriptTag))
                        {
                            scripts.Add(issuerScript);
                        }

                        finalizeTransactionEventArgs.ResponseTags.Remove(scriptTag);
                        // With no scripts for the tag, the list is empty and no C25 command is
                        // sent.
                        await WriteScriptsToFileAsync(scriptTag, scripts).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }

                byte[] request;
                using (MemoryStream reqStream = new MemoryStream())
                {
                    byte[] tlv = Encoding.ASCII.GetBytes(XpiChipReader.C34Command);
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                    reqStream.Position += 2; // Increment past where length will eventually be

                    // The first C1 byte combines online and approval status: online approved 0,
                    // online declined 1, offline approved 2, offline declined 3.
                    if (finalizeTransactionEventArgs.ProcessedOnline)
                    {
                        tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, (byte)(finalizeTransactionEventArgs.Approved ? 0x00 : 0x01));
                    }
                    else
                    {
                        tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, (byte)(finalizeTransactionEventArgs.Approved ? 0x02 : 0x03));
                    }

                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                    // The second C1 byte is 0 for an offline transaction and 1 otherwise.
                    if (finalizeTransactionEventArgs.IsOfflineTransaction)
                    {
                        tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, (byte)0x00);
                    }
                    else
                    {
                        tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagC1, (byte)0x01);
                    }
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);

                    // The E1 field is always sent, even when empty if ResponseTags is null. Unlike
                    // C32, it holds full tag, length and value triples.
                    using (MemoryStream responseTagsStream = new MemoryStream())
                    {
                        if (finalizeTransactionEventArgs.ResponseTags != null)
                        {
                            foreach (KeyValuePair<EmvTag, byte[]> tag in finalizeTransactionEventArgs.ResponseTags)
                            {
                                byte[] tagBytes = TlvUtility.GetTlvBytes(tag.Key, tag.Value);
                                await responseTagsStream.WriteAsync(tagBytes, 0, tagBytes.Length).ConfigureAwait(continueOnCapturedContext: false);
                            }
                        }
                        tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagE1, responseTagsStream.ToArray());
                        await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                    }

                    ushort payloadLength = (ushort)(reqStream.Position - (XpiChipReader.C34Command.Length + 2));
                    tlv = payloadLength.GetBytes(true);
                    reqStream.Position = XpiChipReader.C34Command.Length;
                    await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                    request = reqStream.ToArray();
                }

                // The reply key checked is "C34", the same as the command, unlike C30 and C32,
                // whose replies use the next number.
                byte[] response = await WriteReadPacketAsync(request, NonUserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
                if (response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C34 response is null");
                }
                if (response.Length < XpiChipReader.C34MinimumResponseLength)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C34 response len=" + response.Length);
                }
                string responseKey = response.ToAsciiString();
                if (!responseKey.StartsWith(XpiChipReader.C34Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + " : VerifoneXPI C34 response type=" + responseKey.Substring(0, XpiChipReader.C34Command.Length));
                }

                CxxResponse cxxResponse = new CxxResponse(RequestGuid);
                // The returned code is not used. Only the checks made inside CheckCode apply.
                cxxResponse.CheckCode(response, hasLength: false, hasPrefix: false);
                if (response.Length < 7)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C34 response missing length len=" + response.Length);
                }
                int payloadLen = (response[5] << 8) | response[6];
                if (payloadLen <= 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C34 response invalid payload length len=" + payloadLen);
                }

                TlvCollection tags = TlvUtility.ParseTlvData(response, (XpiChipReader.C34Command.Length + 2 + 2), payloadLen);

                // When the device does not return tag 0x9F5B, the script results are rebuilt from
                // the C2 values.
                if (!tags.ContainsKey((EmvTag)0x9F5B))
                {
                    List<byte[]> scriptResults = tags.GetValues(PrivateEmvTagC2);
                    if (scriptResults.Count > 0)
                    {
                        // The first C2 value's first byte is the reported count, and the C2 values
                        // after it are the results. For example, three C2 values headed by 0x02
                        // give two results, which are joined into one 9F5B value. A count that
                        // differs from the number of values that follow raises an error.
                        byte scriptResultsCount = scriptResults[0][0];
                        Log.Debug("VerifoneXPI C34 response reports " + scriptResultsCount + " script results, actual count is " + (scriptResults.Count - 1), RequestGuid);
                        if (scriptResultsCount != (scriptResults.Count - 1))
                        {
                            throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C34 response reports " + scriptResultsCount + " script results, actual count is " + (scriptResults.Count - 1));
                        }

                        if (scriptResultsCount > 0)
                        {
                            using (MemoryStream scriptTagsStream = new MemoryStream())
                            {
                                for (int i = 1; i <= scriptResultsCount; ++i)
                                {
                                    await scriptTagsStream.WriteAsync(scriptResults[i], 0, scriptResults[i].Length).ConfigureAwait(continueOnCapturedContext: false);
                                }
                                tags.Add((EmvTag)0x9F5B, scriptTagsStream.ToArray());
                            }
                        }
                        else
                        {
                            Log.Debug("VerifoneXPI C34 response reports empty issuer script results", RequestGuid);
                        }
                    }
                }
                // C2 is removed whether or not it was used, so the caller never sees the device's
                // private result values.
                tags.Remove(PrivateEmvTagC2);
                returnValue.Tags = tags;
                // A fixed two-second pause before returning after the C34 exchange.
                await Task.Delay(2000).ConfigureAwait(continueOnCapturedContext: false);
            }
            else if (finalizeTransactionEventArgs.CardDataEntryMethod == CardDataEntryMethods.TipEntry)
            {
                // Pre-read tip entry leaves the device untouched. Otherwise the final prompt is
                // shown and the device is reset, as for non-chip entry.
                if (!finalizeTransactionEventArgs.IsPreReadTransaction)
                {
                    await DisplayFinalMessage(finalizeTransactionEventArgs).ConfigureAwait(false);
                    // Reset the unit to discard the transaction
                    await Reset.ResetAsync(RequestGuid).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            else
            {
                // Every entry method other than contact chip or tip entry goes here, including
                // null, where the final prompt is shown and the device is reset.
                await DisplayFinalMessage(finalizeTransactionEventArgs).ConfigureAwait(false);
                // Reset the unit to discard the transaction
                await Reset.ResetAsync(RequestGuid).ConfigureAwait(continueOnCapturedContext: false);
            }

            return returnValue;
        }

        /// <summary>
        /// Show the right message on the display.
        /// </summary>
        /// <returns>Task.</returns>
        protected virtual async Task DisplayFinalMessage(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs)
        {
            // Shows the event's prompt with a 2000 argument, then waits two more seconds so the
            // message stays up before any reset that follows. Being virtual, subclasses can change
            // this step.
            await pinpadDisplay.DisplayTextAsync(finalizeTransactionEventArgs.Prompt,2000, RequestGuid).ConfigureAwait(continueOnCapturedContext: false);
            await Task.Delay(2000).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Write scripts to the device.
        /// </summary>
        /// <param name="tag">The tag to use for all scripts</param>
        /// <param name="scripts">The scripts to write</param>
        private async Task WriteScriptsToFileAsync(EmvTag tag, IEnumerable<byte[]> scripts)
        {
            // Only the two issuer script template tags are accepted. Any other tag throws an
            // ArgumentException before anything is sent.
            if (tag != EmvTag.IssuerScriptTemplate1 && tag != EmvTag.IssuerScriptTemplate2)
            {
                throw new ArgumentException(string.Format("VeriFoneXPI write scripts to file tag is not {0} ({0:X2}) or {1} ({1:X2}), tag={2:X2}", EmvTag.IssuerScriptTemplate1, EmvTag.IssuerScriptTemplate2, (uint)tag));
            }

            // The first script sends clear flag "0" and every later one sends "1", so only the
            // first C25 of each tag is marked differently.
            string c25ClearFlag= "0";
            foreach (byte[] issuerScript in scripts)
            {
                // Layout: "C25", the tag as two uppercase hex digits, the clear flag, "01", the
                // byte length as three decimal digits, then the script as hex. For example, a
                // 4-byte script gives length "004" followed by 8 hex characters.
                string c25Command = "C25" + string.Format("{0:X2}", (uint)tag) + c25ClearFlag + "01" + string.Format("{0:D3}", issuerScript.Length) + issuerScript.ToHexString();
                c25ClearFlag = "1";

                // Uses the checked write/read variant with an extra argument of 5. The reply is
                // then required to start with "C25".
                byte[] response = await WriteReadPacketWithChecksAsync(c25Command, NonUserInputTimeout, 5).ConfigureAwait(continueOnCapturedContext: false);

                string responseKey = response.ToAsciiString();
                if (!responseKey.StartsWith("C25"))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C25 response type=" + responseKey.Substring(0, "C25".Length));
                }

                CxxResponse cxxResponse = new CxxResponse(RequestGuid);
                // Any failure code from the device stops the loop, so later scripts for this tag
                // are not sent.
                cxxResponse.CheckCode(response, hasLength: false, hasPrefix: false);
            }
        }

        /// <summary>
        /// Gets the ICC card chip card data.
        /// </summary>
        /// <param name="tags">The tags to use to construct the chip card data.</param>
        /// <returns>The card data.</returns>
        private async Task<CardData> GetIccCardChipCardDataAsync(TlvCollection tags)
        {
            ContactIccCardData iccCardData = new ContactIccCardData();
            // C2 holds the device's private values and is removed before the tags become chip card
            // data. The caller's collection is changed in place.
            tags.Remove(PrivateEmvTagC2);
            iccCardData.Tags = tags;

            // The extractor turns the raw chip tags into the CardData that GetCardDataAsync
            // returns.
            CardData returnValue = await encryptedCardDataExtractor.GetEncryptedCardDataAsync(iccCardData).ConfigureAwait(continueOnCapturedContext: false);
            return returnValue;
        }

        /// <summary>
        /// Gets the ICC card chip card data.
        /// </summary>
        /// <param name="tags">The tags to use to construct.</param>
        /// <returns>The card data.</returns>
        private async Task<CardData> GetIccCardContactlessChipCardDataAsync(TlvCollection tags)
        {
            ContactlessIccCardData iccCardData = new ContactlessIccCardData();
            // Same as the contact chip builder, but wraps the tags as contactless chip data.
            tags.Remove(PrivateEmvTagC2);
            iccCardData.Tags = tags;

            CardData returnValue = await encryptedCardDataExtractor.GetEncryptedCardDataAsync(iccCardData).ConfigureAwait(continueOnCapturedContext: false);
            return returnValue;
        }

        /// <summary>
        /// Gets the ICC card magnetic stripe data.
        /// </summary>
        /// <param name="tags">The tags.</param>
        /// <returns>The card data.</returns>
        private async Task<CardData> GetIccCardMagneticStripeDataAsync(TlvCollection tags)
        {
            SwipedCardData swipedCardData = new SwipedCardData();
            // For swipes, the C2 values carry the tracks in order: the first is track 2, and the
            // optional second is track 1. At least one is required.
            List<byte[]> tracks = tags.GetValues(PrivateEmvTagC2);

            if (tracks.Count < 1)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 no track data returned for point of service entry mode m=" + tags[(EmvTag)40761][0].ToString("X2"));
            }

            
            // Track 2 is always set. Track 1 is set only when a second C2 value exists, and any
            // more values are ignored.
            swipedCardData.Track2 = tracks[0].ToAsciiString();
            if (tracks.Count > 1)
            {
                swipedCardData.Track1 = tracks[1].ToAsciiString();
            }

            CardData returnValue = await encryptedCardDataExtractor.GetEncryptedCardDataAsync(swipedCardData).ConfigureAwait(continueOnCapturedContext: false);
            return returnValue;
        }

        /// <summary>
        /// Gets the ICC card magnetic stripe data.
        /// </summary>
        /// <param name="tags">The tags.</param>
        /// <returns>The card data.</returns>
        private async Task<CardData> GetIccCardContactlessMagneticStripeDataAsync(TlvCollection tags)
        {
            // Same track handling as the swipe builder, but produces contactless magnetic stripe
            // data.
            ContactlessMagneticStripeCardData swipedCardData = new ContactlessMagneticStripeCardData();
            List<byte[]> tracks = tags.GetValues(PrivateEmvTagC2);

            if (tracks.Count < 1)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 no track data returned for point of service entry mode m=" + tags[(EmvTag)40761][0].ToString("X2"));
            }

            // Track 2 from the first C2 value. Track 1 follows only when a second value exists.
            swipedCardData.Track2 = tracks[0].ToAsciiString();

            if (tracks.Count > 1)
            {
                swipedCardData.Track1 = tracks[1].ToAsciiString();
            }

            CardData returnValue = await encryptedCardDataExtractor.GetEncryptedCardDataAsync(swipedCardData).ConfigureAwait(continueOnCapturedContext: false);
            return returnValue;
        }

        /// <summary>
        /// Displays the amount.
        /// </summary>
        /// <param name="showAmount">If true, show amount with the prompt.</param>
        /// <param name="CardEntryPrompt">Card entry prompt.</param>
        /// <returns>The task.</returns>
        protected async Task DisplayAmount(bool showAmount, string CardEntryPrompt)
        {
            // Empty prompts and the full "INSERT, TAP OR SLIDE CARD" text both become the shorter
            // "INSERT, TAP OR SLIDE". Any other prompt is sent unchanged.
            if (String.IsNullOrEmpty(CardEntryPrompt))
            {
                CardEntryPrompt = "INSERT, TAP OR SLIDE";
            }
            else
            {
                if (CardEntryPrompt == "INSERT, TAP OR SLIDE CARD")
                {
                    CardEntryPrompt = "INSERT, TAP OR SLIDE";
                }
            }

            // Builds a D30 packet with its fields split by the transport's field separator.
            // showAmount chooses between "1Total " and "0" in the third field, and the prompt is
            // preceded by "0" in the fourth.
            string cmd = XpiChipReader.D30Command + PinPadTransport.StringFs + "1" + PinPadTransport.StringFs + (showAmount ? "1Total " : "0") + PinPadTransport.StringFs + "0"
                + CardEntryPrompt + PinPadTransport.StringFs + "0" + PinPadTransport.StringFs + "0";

            byte[] response = await WriteReadPacketAsync(cmd, NonUserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D30 response is null");
            }
            if (response.Length < XpiChipReader.D30MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D30 response len=" + response.Length);
            }
            string responseKey = response.ToAsciiString();
            if (!responseKey.StartsWith(XpiChipReader.D30Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + " : VerifoneFA D30 response type=" + responseKey.Substring(0, XpiChipReader.D30Command.Length));
            }
            // After the "D30" key, the next two characters must be "00". Any other code is thrown
            // as an error.
            string returnValue = responseKey.Substring(XpiChipReader.D30Command.Length, XpiChipReader.D30Success.Length);
            if (returnValue != XpiChipReader.D30Success)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA D30 response returnValue=" + returnValue);
            }
        }

        /// <summary>
        /// Sets the Get ICC Card Data prompts.
        /// </summary>
        /// <param name="prompts">The collection of prompts. If none are provided, the default messages will be used.</param>
        /// <returns>The task.</returns>
        protected virtual async Task SetGetIccCardDataPrompts(string[] prompts)
        {
            StringBuilder d30Command = new StringBuilder(XpiChipReader.D30Command);
            d30Command.Append(PinPadTransport.StringFs);

            // With no prompts, only the flag "0" follows the separator, and no prompt fields are
            // sent.
            if (prompts == null || prompts.Length == 0)
            {
                d30Command.Append(DoNotShowIdleScreen);
            }
            else
            {
                // With prompts, the flag "1" is followed by exactly four prompt fields.
                d30Command.Append(S00OptionalFlag);

                int i = 0;
                // Prompts past the fourth are dropped.
                for (; i < prompts.Length && i < 4; ++i)
                {
                    d30Command.Append(PinPadTransport.StringFs);
                    d30Command.Append(prompts[i]);
                }

                // Missing prompts are filled with "0". For example, two prompts give D30, FS, 1,
                // FS, p0, FS, p1, FS, 0, FS, 0.
                for (; i < 4; ++i)
                {
                    d30Command.Append(PinPadTransport.StringFs);
                    d30Command.Append("0"); // Fill the remaining prompts.
                }
            }

            // Same reply checks as DisplayAmount: a reply of at least five characters, the "D30"
            // key, then code "00".
            byte[] response = await WriteReadPacketAsync(d30Command.ToString(), NonUserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D30 response is null");
            }
            if (response.Length < XpiChipReader.D30MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D30 response len=" + response.Length);
            }
            string responseKey = response.ToAsciiString();
            if (!responseKey.StartsWith(XpiChipReader.D30Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + " : VerifoneFA D30 response type=" + responseKey.Substring(0, XpiChipReader.D30Command.Length));
            }
            string returnValue = responseKey.Substring(XpiChipReader.D30Command.Length, XpiChipReader.D30Success.Length);
            if (returnValue != XpiChipReader.D30Success)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA D30 response returnValue=" + returnValue);
            }
        }

        /// <summary>
        /// Gets the entry mode using the C30 response code.
        /// </summary>
        /// <param name="responseCode">The response code.</param>
        /// <param name="tags">The tags.</param>
        /// <returns>The task.</returns>
        private async Task GetIccCardPointOfServiceEntryModeFromCardAsync(string responseCode, TlvCollection tags)
        {
            // Code "21" from the C30 check is taken as a swipe, so no extra device call is made.
            if (responseCode == "21")
            {
                // Set the point of service entry mode to swipe.
                byte[] swipePointOfServiceEntryMode = new byte[] { 0x02 };
                // Entry mode 0x02 reads as two decimal digits, giving 2, which
                // GetIccCardPointOfServiceEntryModeFromTags then turns into the enum.
                tags.Add((EmvTag)0x9F39, swipePointOfServiceEntryMode);
            }
            else
            {
                // Get the required point of service entry mode.
                TlvCollection requiredTags = await GetRequiredEmvTags(new[] { (EmvTag)0x9F39 }).ConfigureAwait(continueOnCapturedContext: false);

                // If the requested tag isn't present, throw an exception.
                if (!requiredTags.ContainsKey((EmvTag)0x9F39))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response missing point of service entry mode");
                }
                // (EmvTag)40761 is the same tag as 0x9F39, so this copies the entry mode the
                // device reported into the C30 tags.
                tags.Add((EmvTag)40761, requiredTags[(EmvTag)40761]);
            }
        }

        /// <summary>
        /// Gets the required EMV tags.
        /// </summary>
        /// <param name="requestedTags">The requested tags.</param>
        /// <returns>The tags.</returns>
        protected async Task<TlvCollection> GetRequiredEmvTags(EmvTag[] requestedTags)
        {
            // Stays empty when the reply has no E2 block.
            TlvCollection returnValue = new TlvCollection();

            byte[] request;
            using (MemoryStream reqStream = new MemoryStream())
            {
                byte[] tlv = Encoding.ASCII.GetBytes(XpiChipReader.C36Command);
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                reqStream.Position += 2; // Increment past where length will eventually be

                // With null requested tags, no E1 field is written, and the payload length written
                // back is 0.
                if (requestedTags != null)
                {
                    using (MemoryStream requestedTagsStream = new MemoryStream())
                    {
                        foreach (EmvTag tag in requestedTags)
                        {
                            byte[] tagBytes = TlvUtility.GetTlvTagBytes(tag);
                            await requestedTagsStream.WriteAsync(tagBytes, 0, tagBytes.Length).ConfigureAwait(continueOnCapturedContext: false);
                        }
                        tlv = TlvUtility.GetTlvBytes(XpiChipReader.PrivateEmvTagE1, requestedTagsStream.ToArray());
                        await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }

                // Length back-fill as for C30 and C32: the bytes after "C36" and the two-byte gap,
                // written at offset 3.
                ushort payloadLength = (ushort)(reqStream.Position - (XpiChipReader.C36Command.Length + 2));
                tlv = payloadLength.GetBytes(true);
                reqStream.Position = XpiChipReader.C36Command.Length;
                await reqStream.WriteAsync(tlv, 0, tlv.Length).ConfigureAwait(continueOnCapturedContext: false);
                request = reqStream.ToArray();
            }

            byte[] response = await WriteReadPacketAsync(request, NonUserInputTimeout).ConfigureAwait(continueOnCapturedContext: false);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response is null");
            }
            if (response.Length < XpiChipReader.C36MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response len=" + response.Length);
            }
            string responseKey = response.ToAsciiString();
            if (!responseKey.StartsWith(XpiChipReader.C36Command))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response type=" + responseKey.Substring(0, XpiChipReader.C36Command.Length));
            }

            CxxResponse cxxResponse = new CxxResponse(RequestGuid);
            cxxResponse.CheckCode(response, hasLength: false, hasPrefix: false);
            if (response.Length < 7)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response missing length len=" + response.Length);
            }
            // Big-endian payload length in bytes 5 and 6, and a zero length is rejected.
            int payloadLen = (response[5] << 8) | response[6];
            if (payloadLen <= 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C36 response invalid payload length len=" + payloadLen);
            }

            // Parses from offset 7, past the key, the two code characters and the two length
            // bytes.
            TlvCollection tags = TlvUtility.ParseTlvData(response, (XpiChipReader.C36Command.Length + 2 + 2), payloadLen);
            // Only the nested E2 block is returned, and every other top-level tag in the reply is
            // dropped.
            if (tags.ContainsKey(PrivateEmvTagE2))
            {
                byte[] respTags = tags[PrivateEmvTagE2];
                returnValue = TlvUtility.ParseTlvData(respTags);
            }

            return returnValue;
        }

        /// <summary>
        /// Calculate the point of service entry mode from the C30 response.
        /// </summary>
        /// <param name="tags">The tags.</param>
        /// <returns>The entry mode.</returns>
        private PointOfServiceEntryMode GetIccCardPointOfServiceEntryModeFromTags(TlvCollection tags)
        {
            // The first byte of tag 0x9F39 is read as two decimal digits, high nibble times ten
            // plus low nibble. For example, 0x91 gives 9 * 10 + 1 = 91 and 0x05 gives 5. A missing
            // tag throws from the collection lookup.
            int returnValue = ((tags[(EmvTag)0x9F39][0] >> 4) & 0x0F) * 10;
            returnValue += (tags[(EmvTag)0x9F39][0] & 0x0F);
            return (PointOfServiceEntryMode)returnValue;
        }

        #endregion IChipReader Methods
    }
}
