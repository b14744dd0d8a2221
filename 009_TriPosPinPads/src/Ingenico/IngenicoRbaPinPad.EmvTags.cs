/*
 * Encodes EMV tags in the RBA device's text format, sends amount and payment-type commands, and
 * reads and checks multi-packet EMV replies from Ingenico RBA or UPP pin pads.
 * GetEmvResponseWithTagsAsync reads packets until one is marked as the last record, checking each
 * packet's prefix, status and separator, then joins the tag text and parses it. GetIccCardData and
 * GetIccContactlessCardData call it and turn the parsed tags into clear or encrypted card data.
 * SendEmvAuthorizationConfirmationAsync works in the other direction: it adds confirmation tags,
 * formats them with BuildRbaEmvTagsAndData and spreads them over as many "33.04." packets as the
 * device's maximum message length allows. The members share the transport's asynchronous packet
 * subscription, the AsynchronousReceivedPackets buffer and the _isAuthorizationConfirmedReceived
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.PinPads.Utilities;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.Ingenico
{
    public partial class IngenicoRbaPinPad : PinPad
    {
        #region Build Tags And Data Stream for the RBA Devices

        /// <summary>
        /// Builds the Tags and Data strings for the RBA API method calls.
        /// </summary>
        /// <param name="emvTags">TlvCollection of EMV tags to pass on to the Reader.</param>
        /// <returns> A List Of LVs with all Data for the API call.</returns>
        private List<string> BuildRbaEmvTagsAndData(TlvCollection emvTags)
        {
            // Holds one formatted string per tag, in the collection's enumeration order; a null
            // collection gives an empty list, not an exception.
            var lvArray = new List<string>();

            if (emvTags != null)
            {
                foreach (var tag in emvTags)
                {
                    var tagStringbuilder = new StringBuilder();

                    // RBA EMV Tags have a prefix prepended to them
                    // the processed online indicator tag has a D
                    // all other tags have a T
                    // binary EMV values have a h
                    // textual EMV values have an a

                    if (tag.Key == EmvTag.ProcessedOnlineIndicator)
                        tagStringbuilder.Append('D');
                    else
                        tagStringbuilder.Append('T');

                    // The tag number is written as uppercase hex with at least two digits, so tag
                    // 0x8A becomes "T8A" and the processed online indicator gets a "D" in place of
                    // the "T".
                    tagStringbuilder.AppendFormat("{0:X2}", (uint)tag.Key);

                    tagStringbuilder.Append(":");
                    // The length field is the byte count of the raw value in hex, not the length
                    // of the encoded text. A two-byte ARC "05" gives "T8A:02:a05", and a
                    // three-byte binary value 12 34 56 gives ":03:h123456".
                    tagStringbuilder.AppendFormat("{0:X2}", tag.Value.Length);

                    tagStringbuilder.Append(":");
                    // Only the authorisation response code and the processed online indicator are
                    // sent as ASCII text; every other tag value is sent as hex digits.
                    if (tag.Key == EmvTag.AuthorisationResponseCode ||
                        tag.Key == EmvTag.ProcessedOnlineIndicator)
                    {
                        tagStringbuilder.Append('a');
                        tagStringbuilder.Append(tag.Value.ToAsciiString());
                    }
                    else
                    {
                        tagStringbuilder.Append('h');
                        tagStringbuilder.Append(tag.Value.ToHexString());
                    }
                    // No separators are added here; SendEmvAuthorizationConfirmationAsync puts an
                    // FS between entries as it packs them into packets.
                    lvArray.Add(tagStringbuilder.ToString());
                }
            }
            return lvArray;
        }

        #endregion

        protected async Task SetAmountAsync(decimal totalAmount, decimal otherAmount = 0.0m)
        {
            // Builds the "13." amount command. The amounts are sent in whole cents, with no
            // decimal point.
            var commandStringBuilder = new StringBuilder("13.");

            // The purchase amount excludes the other (cashback) amount. Total 25.50 with other
            // 5.00 gives purchase 20.50, sent as "2050", then GS and "500", so the command is
            // "13.2050<GS>500".
            var purchaseAmount = totalAmount - otherAmount;
            // "F0" rounds to a whole number of cents, so any fraction of a cent is rounded away
            // rather than sent.
            commandStringBuilder.Append((purchaseAmount * 100).ToString("F0"));

            // The other-amount field is only added when it is positive; zero leaves the command
            // with just the purchase amount.
            if (otherAmount > 0.00m)
            {
                commandStringBuilder.Append(PinPadTransport.StringGs);
                commandStringBuilder.Append((otherAmount * 100).ToString("F0"));
            }

            // This is a write only; no reply is read or checked for this command.
            await WritePacketAsync(commandStringBuilder.ToString()).ConfigureAwait(false);
        }

        private async Task SetPaymentTypeAsync(PaymentType paymentType)
        {
            // The finished command is "04.0B000" for credit or "04.0A000" for debit.
            var commandStringBuilder = new StringBuilder("04.");

            commandStringBuilder.Append("0"); //Instant Execute response

            switch (paymentType)
            {
                case PaymentType.Credit:
                    Log.Info("IngenicoRBA or IngenicoUPP send payment type, setting credit (B)");
                    commandStringBuilder.Append("B");
                    break;
                case PaymentType.Debit:
                // DebitOrCredit is sent the same way as Debit, with code "A".
                case PaymentType.DebitOrCredit:
                    Log.Info("IngenicoRBA or IngenicoUPP send payment type, setting debit (A)");
                    commandStringBuilder.Append("A");
                    break;
                default:
                    // Any other payment type throws before anything is written to the device.
                    throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP send payment type, unknown payment type={paymentType}");
            }

            commandStringBuilder.Append("000"); // Reserved Filler

            // Waits for the device's reply for at most NonUserInputTimeout.
            var response = await WriteReadPacketAsync(commandStringBuilder.ToString(), NonUserInputTimeout).ConfigureAwait(false);

            var responseBytes = response;

            var responseString = responseBytes.ToAsciiString();

            // The card-removed check runs before the header check, so a reply carrying that code
            // is reported as CardRemoved even if it does not begin with "04.".
            if (responseString.Contains(ErrorResponseCodeCardRemoved))
                throw new PinPadException(PinPadErrorCode.CardRemoved, "Error during card read, the card was removed prematurely");
            
            //check for header 04 in the reply
            if (!responseString.StartsWith("04."))
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + $" : IngenicoRBA or IngenicoUPP send payment type, response has invalid type t={responseString}");

            //check for success
            if (responseString.Length < 4)
                throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP send payment type, response is too short l={responseBytes.Length}");

            // The status is the single character right after "04."; the length check above makes
            // sure index 3 exists. Any value but "0" fails, so "04.1" throws with s=1.
            var result = responseString.Substring("04.".Length, 1);

            if (result != "0")
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.PinPadFailed + $" : IngenicoRBA or IngenicoUPP send payment type, response is error s={result}");
        }

        private async Task<CardData> GetContactlessCardDataAsync(string trackData)
        {
            // Reuses the swipe parser on the track data, and the contactless result mirrors
            // whether that parse gave encrypted or clear data.
            var cardData = await GetSwipedCardDataAsync(trackData).ConfigureAwait(false);

            // In the encrypted case, the encrypted tracks, their KSNs, the encryption type and the
            // masked tracks are copied onto the contactless magnetic stripe type.
            var encryptedCardData = cardData as EncryptedSwipedCardData;
            if (encryptedCardData != null)
            {
                return new EncryptedContactlessMagneticStripeCardData
                {
                    EncryptedTrack1 = encryptedCardData.EncryptedTrack1,
                    EncryptedTrack1Ksn = encryptedCardData.EncryptedTrack1Ksn,
                    EncryptedTrack2 = encryptedCardData.EncryptedTrack2,
                    EncryptedTrack2Ksn = encryptedCardData.EncryptedTrack2Ksn,
                    Encryption = encryptedCardData.Encryption,
                    MaskedTrack1 = encryptedCardData.MaskedTrack1,
                    MaskedTrack2 = encryptedCardData.MaskedTrack2
                };
            }

            var clearCardData = cardData as SwipedCardData;
            // A parse result that is neither encrypted nor clear swiped data is rejected, and the
            // exception names its runtime type.
            if (clearCardData == null)
                throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP contactless card data response invalid data type t={cardData.GetType()}");

            return new ContactlessMagneticStripeCardData
            {
                Track1 = clearCardData.Track1,
                Track2 = clearCardData.Track2
            };
        }

        protected virtual async Task<CardData> GetIccCardData(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            // The handler stays subscribed only while the card is read; the finally block
            // unsubscribes it and clears the buffered packets so that none carry over into a later
            // read.
            Transport.AsynchronousPacketReceived += TransportOnAsynchronousPacketReceived;
            try
            {
                // The transaction type and amount are sent here only when neither Tap nor Keyed is
                // among the allowed entry methods; otherwise both commands are skipped.
                if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & (CardDataEntryMethods.Tap | CardDataEntryMethods.Keyed)) == 0)
                {
                    await SetTransactionType(getCardEntryBeginningEventArgs.TransactionType).ConfigureAwait(false);
                    await SetAmountAsync(getCardEntryBeginningEventArgs.PurchaseAmount).ConfigureAwait(false);
                }

                // The first packet may be a Track 2 equivalent or an authorization confirmation,
                // but only Track2EquivalentData passes the check below, so a confirmation at this
                // point ends in an error.
                var emvResponseWithTags = await GetEmvResponseWithTagsAsync(new[] { EmvResponseWithTagsType.Track2EquivalentData, EmvResponseWithTagsType.AuthorizationConfirmation }, UserInputTimeout).ConfigureAwait(false);

                //track data was found
                if (emvResponseWithTags.Type != EmvResponseWithTagsType.Track2EquivalentData)
                    throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA invalid response type returned for GetIccCardData");

                // State is saved here only for transaction types in this set;
                // GetClearOrEncryptedIccCardDataAsync saves it again, so those types are saved
                // twice.
                if (TransactionTypesThatRequireAuthorizationRequest.Contains(getCardEntryBeginningEventArgs
                    .TransactionType))
                    await SaveStateAsync().ConfigureAwait(false);

                // Only the tag keys are passed on for token processing, not their values.
                await ProcessTokenData(getCardEntryBeginningEventArgs, emvResponseWithTags.Tags.Keys.ToArray()).ConfigureAwait(false);

                var cardData = await GetClearOrEncryptedIccCardDataAsync(emvResponseWithTags.Tags).ConfigureAwait(false);

                return cardData;
            }
            finally
            {
                Transport.AsynchronousPacketReceived -= TransportOnAsynchronousPacketReceived;
                AsynchronousReceivedPackets.Clear();
            }
        }

        protected virtual async Task<CardData> GetIccContactlessCardData(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            try
            {
                // The tap path passes the transaction type, which GetEmvResponseWithTagsAsync uses
                // to decide whether to wait for the flow-suspended message; this await has no
                // ConfigureAwait(false).
                var emvResponseWithTags = await GetEmvResponseWithTagsAsync(new[] { EmvResponseWithTagsType.AuthorizationRequest, EmvResponseWithTagsType.AuthorizationConfirmation }, UserInputTimeout, CardDataEntryMethods.Tap, getCardEntryBeginningEventArgs.IsCanadaProcessor, getCardEntryBeginningEventArgs.TransactionType);

                //EMV authorization data was found
                if (emvResponseWithTags.Type != EmvResponseWithTagsType.AuthorizationRequest &&
                    emvResponseWithTags.Type != EmvResponseWithTagsType.AuthorizationConfirmation)
                    throw new PinPadException(PinPadErrorCode.Error,
                        "IngenicoRBA invalid response type returned for GetIccContactlessCardData");

                // The confirmation flag is set on the card data only when the device answered with
                // an authorization confirmation instead of an authorization request.
                return GetClearOrEncryptedContactlessCardDataAsync(emvResponseWithTags.Tags,
                    emvResponseWithTags.Type == EmvResponseWithTagsType.AuthorizationConfirmation);
            }
            catch (Exception e)
            {
                // Cancellation stays a PinPadException with Cancelled status. A timeout, whether
                // reported as a PinPadException status or as a TimeoutException, becomes a plain
                // TimeoutException. Every other error, including other PinPadExceptions, is
                // wrapped as ContactlessReadFailed with the original exception's text appended.
                if (e is PinPadException pinPadException)
                {
                    if (pinPadException.Status == TransactionFlowStatus.Cancelled)
                        throw new PinPadException(TransactionFlowStatus.Cancelled, "IngenicoRBA or IngenicoUPP command cancelled.");

                    if (pinPadException.Status == TransactionFlowStatus.Timeout)
                        throw new TimeoutException();
                }
                else if (e is TimeoutException)
                {
                    throw new TimeoutException();
                }

                throw new PinPadException(PinPadErrorCode.Error,
                    ErrorMessages.ContactlessReadFailed +
                    " : IngenicoRBA can't read contactless tags for GetEmvResponseWithTagsAsync:" + e);
            }
        }

        protected async Task<ContactIccCardData> GetClearOrEncryptedIccCardDataAsync(TlvCollection tags)
        {
            // A null result means the encrypted Track 2 tag is absent, and the card data then
            // falls back to a clear object that carries only the tags.
            var cardData = GetEncryptedIccCardData(tags) ?? new ContactIccCardData();

            cardData.Tags = tags;

            // State is saved only after the tags have been attached to the card data.
            await SaveStateAsync().ConfigureAwait(false);

            return cardData;
        }

        /// <summary>
        /// This method is synchronous despite its Async suffix; it never touches the device.
        /// </summary>
        protected ContactlessIccCardData GetClearOrEncryptedContactlessCardDataAsync(TlvCollection tags, bool isEmvAuthorizationConfirmation = false)
        {
            var cardData = GetEncryptedContactlessIccCardData(tags) ?? new ContactlessIccCardData();

            cardData.Tags = tags;

            if (isEmvAuthorizationConfirmation)
                cardData.IsEmvAuthorizationConfirmationResponse = true;

            return cardData;
        }

        protected virtual EncryptedContactlessIccCardData GetEncryptedContactlessIccCardData(TlvCollection tags)
        {
            // Both the contact and contactless lookups use this same tag, whose ASCII value holds
            // the encrypted track and the KSN separated by a colon.
            if (!tags.ContainsKey(EmvTag.TrkTwoEquivInContactlessMagstripeModeProcessingInfo))
                return null;

            var track2CardData = tags[EmvTag.TrkTwoEquivInContactlessMagstripeModeProcessingInfo].ToAsciiString();

            // Data is encrypted track 2 data, then ':' followed by the KSN
            var splitData = track2CardData.Split(':');

            // "ABCD:1234" gives EncryptedData "ABCD" and KSN "1234". Only the first two parts are
            // used, and a value with no colon throws.
            if (splitData.Length < 2)
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA EMV tags has invalid encrypted track 2 data");

            var cardData = new EncryptedContactlessIccCardData
            {
                EncryptedData = splitData[0],
                EncryptedDataKsn = splitData[1],
                Encryption = EmvDataEncryption.Aes128
            };

            // The PIN value is split at a fixed point: the first 16 characters are the encrypted
            // PIN block and the rest is its KSN. A value shorter than 16 characters makes
            // Substring throw ArgumentOutOfRangeException.
            if (tags.ContainsKey(EmvTag.TransactionPersonalIdentificationNumberData))
            {
                var encryptedPinData = tags[EmvTag.TransactionPersonalIdentificationNumberData].ToAsciiString();
                var encryptedPinBlock = encryptedPinData.Substring(0, 16);
                var encryptedPinKsn = encryptedPinData.Substring(16);

                cardData.CardPinData = new PinData(encryptedPinBlock, encryptedPinKsn);
            }

            return cardData;
        }
       /// <summary>
       /// Contact variant of the parse above. It splits the same tag in the same way but never
       /// attaches PIN data.
       /// </summary>
       protected virtual EncryptedContactIccCardData GetEncryptedIccCardData(TlvCollection tags)
        {
            if (!tags.ContainsKey(EmvTag.TrkTwoEquivInContactlessMagstripeModeProcessingInfo))
                return null;

            var track2CardData = tags[EmvTag.TrkTwoEquivInContactlessMagstripeModeProcessingInfo].ToAsciiString();

            // Data is encrypted track 2 data, then ':' followed by the KSN
            var splitData = track2CardData.Split(':');

            if (splitData.Length < 2)
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA EMV tags has invalid encrypted track 2 data");

            var cardData = new EncryptedContactIccCardData
            {
                EncryptedData = splitData[0],
                EncryptedDataKsn = splitData[1],
                Encryption = EmvDataEncryption.Aes128
            };

            return cardData;
        }

        protected async Task SendEmvAuthorizationConfirmationAsync(TlvCollection responseTags, bool processedOnline, bool approved, CardDataEntryMethods cardDataEntryMethod)
        {
            var emvConfirmationTags = new TlvCollection(responseTags);
            //if this is a declined tap then put in the non-approved response code
            if (cardDataEntryMethod == CardDataEntryMethods.Tap && !approved)
            {
                // A declined tap gets ARC "05" and no processed online indicator. Every other case
                // gets the indicator as the ASCII byte '1' or '0'.
                emvConfirmationTags.Add(EmvTag.AuthorisationResponseCode, Encoding.ASCII.GetBytes("05"));
            }
            else
            {
                emvConfirmationTags.Add(EmvTag.ProcessedOnlineIndicator,
                    new byte[] { (byte)(processedOnline ? '1' : '0') });
            }

            // The ARC checked here may come from the caller's tags or from the declined-tap
            // branch; a non-blank value may get extra qualifier tags added by
            // IngenicoRbaArcQualifier.
            if (emvConfirmationTags.ContainsKey(EmvTag.AuthorisationResponseCode))
            {
                var arcString = emvConfirmationTags[EmvTag.AuthorisationResponseCode].ToAsciiString();

                if (!arcString.IsNullorWhitespace())
                {
                    var arcQualifier = new IngenicoRbaArcQualifier();
                    if (arcQualifier.NeedToQualifyArc(arcString))
                        arcQualifier.AddQualifierToTags(emvConfirmationTags, arcString);
                }
            }

            // Each entry looks like "T8A:02:a05"; the packing loop below removes entries from this
            // list as it sends them.
            var rbaEmvTags = BuildRbaEmvTagsAndData(emvConfirmationTags);

            var packetNumber = 0;
            // The packet size limit depends on whether the device is a UPP or an RBA model.
            int maximumLengthToValidate = this.IsUppDevice() ? UppMaximumMessageLength : RbaMaximumMessageLength;
            do
            {
                Log.Info($"IngenicoRBA or IngenicoUPP, finalize building authorization response packet {packetNumber}");

                // Header layout: "33.04." then "00", then the packet number in decimal with no
                // padding, then a status digit added after the loop, then FS and the tags.
                var commandStringBuilder = new StringBuilder("33.04.");
                commandStringBuilder.Append("00");
                commandStringBuilder.Append(packetNumber);

                var finalSendString = new StringBuilder();

                // chip read status field
                // if first record, checks if last record in sequence (0 = first & last), else (1 = first of many)
                // if not first record, checks if last record in sequence(3 = last), else (	2	= more to come)

                // now add the data for this block

                // check the next tag length to see if we need to limit sending it.
                while (rbaEmvTags.Count > 0)
                {
                    var responseTag = rbaEmvTags[0];
                    // FS separates tags within one packet; the first tag in a packet gets no
                    // leading separator.
                    if (finalSendString.Length != 0)
                        responseTag = responseTag.Insert(0, PinPadTransport.StringFs);

                    // The two 1s reserve room for the status digit and the FS that are appended
                    // after this loop. With a limit of 100 and the 9-character header "33.04.000",
                    // the tags may take up to 89 characters.
                    if ((commandStringBuilder.Length + 1 + 1 + finalSendString.Length + responseTag.Length) > maximumLengthToValidate)
                    {
                        // A tag too long even for an empty packet can never be sent, so it throws.
                        // Otherwise the loop stops and the tag waits for the next packet.
                        if (finalSendString.Length == 0)
                        {
                            Log.Info($"IngenicoRBA or IngenicoUPP, authorization response has tag length greater then {maximumLengthToValidate}, responeTag {responseTag}");
                            throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP Authorization response tags is too long");
                        }
                        else
                        {
                            Log.Info($"IngenicoRBA or IngenicoUPP, authorization response has tag length greater then {maximumLengthToValidate}, responeTag {responseTag}");

                            break;
                        }
                    }

                    finalSendString.Append(responseTag);
                    // A tag is removed only after it has been appended, so a tag that did not fit
                    // stays first in the list and starts the next packet with no leading FS.
                    rbaEmvTags.RemoveAt(0);
                }

                // Status digit: 0 means the only packet, 1 the first of several, 2 a middle packet
                // and 3 the last one.
                if (rbaEmvTags.Count () <= 0)
                {
                    Log.Info("IngenicoRBA or IngenicoUPP, finalize building authorization response packet type " + (packetNumber == 0 ? "first and last":"last"));
                    commandStringBuilder.Append(packetNumber == 0 ? "0" : "3");
                }
                else
                {
                    Log.Info("IngenicoRBA or IngenicoUPP, finalize building authorization response packet type " + (packetNumber == 0 ? "first of more" : "more"));
                    commandStringBuilder.Append(packetNumber == 0 ? "1" : "2");
                }

                commandStringBuilder.Append(PinPadTransport.StringFs);
                commandStringBuilder.Append(finalSendString);

                Log.Info($"IngenicoRBA or IngenicoUPP, finalize sending authorization response packet {packetNumber}");
                await WritePacketAsync(commandStringBuilder.ToString()).ConfigureAwait(false);

                // The flag is set after every packet write, not just the last one.
                _isAuthorizationConfirmedReceived = true;

                // The loop sends further packets for as long as unsent tags remain.
                packetNumber++;
            }
            while (rbaEmvTags.Count > 0);
        }

        protected async Task<GetEmvResponseWithTagsResponse> GetEmvResponseWithTagsAsync(EmvResponseWithTagsType[] allowedEmvResponseWithTagsTypes, int initialTimeout, CardDataEntryMethods cardDataEntryMethod = CardDataEntryMethods.ContactIcc, bool isCanadaProcessor = false, TransactionType transactionType = default(TransactionType))
        {
            Log.Info($"IngenicoRBA or IngenicoUPP, receiving EMV response with tags");

            // Maps each allowed type to its expected reply prefix; a type listed twice would make
            // ToDictionary throw ArgumentException.
            var responseTypeDictionary = allowedEmvResponseWithTagsTypes.ToDictionary(
                allowedEmvResponseWithTagsType => allowedEmvResponseWithTagsType,
                allowedEmvResponseWithTagsType => GetEmvResponseWithTagsTypes[allowedEmvResponseWithTagsType]);

            GetEmvResponseWithTagsResponse returnValue = null;
            var emvTags = new StringBuilder();

            // Only the first packet waits for the longer, caller-supplied timeout; after a packet
            // arrives the timeout drops to NonUserInputTimeout for the remaining packets.
            var timeout = initialTimeout;

            //allow for multi-message responses
            do
            {
                Log.Info($"IngenicoRBA or IngenicoUPP, receiving EMV response with tags block");

                // get the packets of information
                byte[] responseBytes = null;

                if (cardDataEntryMethod == CardDataEntryMethods.Tap)
                {
                    // The tap path gets its packet from ContactlessEmvResponse, which also
                    // receives the shared tag buffer.
                    responseBytes = await ContactlessEmvResponse(responseBytes, transactionType, emvTags).ConfigureAwait(false);
                }
                else
                {
                    // The contact path first takes a packet already received through the
                    // asynchronous handler and reads from the transport only when none is waiting.
                    responseBytes = GetEmvResponseWithTagsHandleAsynchronouslyReceivedPackets();

                    if (responseBytes == null)
                    {
                        responseBytes = await GetResponsePacket(timeout);

                        // a second 33.11 packet has to be handled before the actual response is read
                        if (responseBytes.ToAsciiString().StartsWith("33.11.0000"))
                        {
                            await HandleSecond3311MessageAsync(responseBytes.ToAsciiString()).ConfigureAwait(true);
                            responseBytes = await GetResponsePacket(timeout).ConfigureAwait(false);
                        }
                    }
                }
                
                // Eleven characters cover every fixed index read below: the status at indexes 6
                // and 7 and the packet type at index 9. In "33.nn.0003<FS>..." the status is "00"
                // and the packet type is "3".
                if (responseBytes.Length < 11)
                {
                    throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : IngenicoRBA or IngenicoUPP EMV response with tags is too short l={responseBytes.Length}");
                }

                timeout = NonUserInputTimeout;

                var response = responseBytes.ToAsciiString();

                //check to see if we are getting the language prefence from the card
                GetEmvCardLanguagePreference(response);

                // "??=" substitutes "NOTAGS" only when the text is null; the first five characters
                // are logged as the message type.
                Log.Debug("Message type from Card read:" + $"{response ??= "NOTAGS"}".Substring (0,5), RequestGuid);

                // The first packet fixes the response type by matching prefixes in the order the
                // types were given. Every later packet must start with that same prefix.
                if (returnValue == null)
                {
                    foreach (var responseType in responseTypeDictionary)
                    {
                        if (response.StartsWith(responseType.Value))
                        {
                            returnValue = new GetEmvResponseWithTagsResponse
                            {
                                Type = responseType.Key
                            };

                            break;
                        }
                    }

                    if (returnValue == null)
                        throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + $" : IngenicoRBA or IngenicoUPP EMV response with tags first packet has invalid type t={response}");
                }
                else
                {
                    if (!response.StartsWith(responseTypeDictionary[returnValue.Type]))
                        throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP EMV response with tags subsequent packet has invalid type t={response}");
                }

                if (response.Length < 11)
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + $" : IngenicoRBA or IngenicoUPP EMV response with tags is too short l={responseBytes.Length}");

                var result = response.Substring(6, 2);

                if (result != "00")
                    throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP EMV response with tags is error s={result}");

                var separatorIndex = response.IndexOf(PinPadTransport.StringFs);

                // The separator must exist after index 0; everything after the first FS is tag
                // text.
                if (separatorIndex <= 0)
                    throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP EMV response with tags is missing separator");

                var emvTagsString = response.Substring(separatorIndex + 1);

                // strip the latest packet field separator if it exists at end
                emvTagsString = emvTagsString.TrimEnd(Convert.ToChar(28));

                emvTags.Append(emvTagsString);


                // The packet-type digit has the same meaning as in outgoing packets: 0 only, 1
                // first of several, 2 more to come, 3 last.
                var packetTypeString = response.Substring(9, 1);

                // On the last packet of a confirmation or request reply, a contact read, or a tap
                // that is not a refund, reads the device's follow-up flow-suspended message before
                // leaving the loop.
                if (packetTypeString == "0" || packetTypeString == "3")
                {
                    // 0 = first and last record, 3 = last record
                    // if it's the last record in this sequence exit
                    if ((response.StartsWith(EmvAuthorizationConfirmationResponse) || response.StartsWith(EmvAuthorizationRequest)) &&
                        ((transactionType != TransactionType.Refund && cardDataEntryMethod == CardDataEntryMethods.Tap) || cardDataEntryMethod == CardDataEntryMethods.ContactIcc))
                    {
                        // the device will send the 'second half' of the 33 message, must read before continuing
                        await WaitFor33EMVFlowSuspendedResponse().ConfigureAwait(false);
                    }

                    break;
                }
                
                // Types 1 and 2 continue the loop to read the next packet; any other digit throws.
                if (packetTypeString != "1" && packetTypeString != "2")
                    throw new PinPadException(PinPadErrorCode.Error, $"IngenicoRBA or IngenicoUPP EMV response with tags has invalid packet type p={packetTypeString}");
            }
            while (true);

            //parse tags
            returnValue.Tags = GetIngenicoEMVTagResponse.ParseRbaEmvTags(emvTags.ToString());


            /* after reading the response tags, ensure we have the required non-EMV tags
           */
            await GetIngenicoEMVTagResponse.CheckNonEmvTags(returnValue.Type, returnValue.Tags,this.IsUppDevice());

            // The cryptogram information data is only logged here, as hex.
            if (returnValue.Tags.ContainsKey(EmvTag.CryptogramInformationData))
            {
                Log.Debug("CryptogramInformationData:" + $"{returnValue.Tags[EmvTag.CryptogramInformationData].ToHexString(false)}");
            }

#pragma warning disable CS0618
            // An ARC of "Z1" together with decision "D" replaces the cryptogram information data
            // with a single zero byte. This runs before CheckOfflineResult, so the offline result
            // is computed from the replaced value.
            if (returnValue.Type == EmvResponseWithTagsType.AuthorizationConfirmation &&
                returnValue.Tags.ContainsKey(EmvTag.AuthorisationResponseCode) &&
                returnValue.Tags[EmvTag.AuthorisationResponseCode].ToAsciiString() == "Z1" 
                && returnValue.Tags.ContainsKey(EmvTag.TransactionDecision) &&
                returnValue.Tags[EmvTag.TransactionDecision].ToAsciiString() == "D"  )
            {
                //for UPP chip read offline declined cases, send 00 in the cryptogram information data
                returnValue.Tags[EmvTag.CryptogramInformationData] = new byte[1] { 0x00 };
            }
#pragma warning restore CS0618 

            // The offline result decides below whether a contact confirmation still needs to wait
            // for the device's flow suspension.
            var offlineProcessingResult = EmvUtility.CheckOfflineResult(returnValue.Tags);

            //check to see if we need to send an external authorization confirmation
            if (returnValue.Type == EmvResponseWithTagsType.AuthorizationConfirmation &&
               offlineProcessingResult != OfflineProcessingResult.ApprovedOfflineByCard && cardDataEntryMethod != CardDataEntryMethods.Tap)
            {

                // Any failure while waiting is logged and swallowed, so the parsed tags are still
                // returned to the caller.
                try { await WaitForEMVFlowSuspensionAsync(); }
                catch (Exception e){
                    Log.Debug("WaitForEMVFlowSuspensionAsync:" + e.Message);
                }
            }

            return returnValue;
        }
    }
}
