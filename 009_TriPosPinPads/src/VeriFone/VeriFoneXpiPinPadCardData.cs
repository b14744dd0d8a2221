/*
 * Reads card data from a VeriFone XPI pin pad over the packet transport and, when the device
 * reports encryption, swaps the clear result for an encrypted card data object. Swipe and keyed
 * entry each send an S16 request built from a language digit, prompt flags and a three-digit
 * timeout in seconds, then split the reply on the field separator. A cancel reply on the swipe
 * paths falls through to keyed entry when that is allowed. Each successful read then issues E06,
 * whose base64 payload is parsed by GetEncryptedCardDataTags and mapped by payment type in
 * GetEncryptedCardDataFromTags. Keyed entry and S20 share a sliced polling loop that TokenSource
 * can stop; each creates it and then clears it.
 */
namespace TriPos.PinPads.VeriFone
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using BeginningEvents;
    using Exceptions;
    using Shared.Common;
    using Shared.Extensions;
    using Shared.Logging;
    using Shared.Resources;
    using Transport;

    public partial class VeriFoneXpiPinPad
    {
        /// <summary>
        /// Tags read from the decoded E06 payload; GetEncryptedCardDataTags accepts only entries
        /// whose first byte is 0x90, matching the three 0x90xx constants here.
        /// </summary>
        private const EmvTag TagSC5EncryptedPaymentType = (EmvTag)0x9001;
        private const EmvTag TagSC5EncryptedCardData = (EmvTag)0x9020;
        private const EmvTag TagSC5EncryptedCardDataKsn = (EmvTag)0x9021;
        private const EmvTag TagContactlessEncryptedCardData = (EmvTag)0xDF9020;
        private const EmvTag TagContactlessEncryptedCardDataKsn = (EmvTag)0xDF9021;
        /// <summary>
        /// Issuer script tags 0x71 and 0x72 are the only values WriteScriptsToFileAsync accepts.
        /// </summary>
        private const EmvTag TagEmvIssuerScript1 = (EmvTag)0x71;
        private const EmvTag TagEmvIssuerScript2 = (EmvTag)0x72;

        /// <summary>
        /// Swipe-only entry. A cancel-style reply can turn into keyed entry. A success reply is
        /// parsed into track data and passed through E06, and the result must still be
        /// SwipedCardData.
        /// </summary>
        protected virtual async Task<CardData> GetSwipedOnlyCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            // The first field after the command is the language digit: 1 for Spanish, 0 for any
            // other language.
            var sendPacket = new System.Text.StringBuilder(S16Command);

            if (getCardEntryBeginningEventArgs.LanguageCode == LanguageCode.Spanish)
            {
                sendPacket.Append("1");
            }
            else
            {
                sendPacket.Append("0");
            }

            // Same layout as the request in GetKeyedCardEntryAsync, except the expiry and
            // security-code flags are fixed at 0 and the fourth digit is 2 rather than 1.
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append("0");
            sendPacket.Append("0");
            sendPacket.Append("0");
            sendPacket.Append("2");
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append("0");
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append("0");
            sendPacket.Append(PinPadTransport.StringFs);
            // Milliseconds become whole seconds, padded to three digits. For example, 45000 gives
            // "045", and 45999 also gives "045" because integer division drops the remainder.
            sendPacket.AppendFormat("{0:D3}", this.PinPadUserInputTimeout / 1000);

            // Unlike GetKeyedCardEntryAsync, this waits in one call with no slicing, so
            // TokenSource cannot stop it.
            byte[] response = await this.WriteReadPacketAsync(sendPacket.ToString(), UserInputWithFixedSixtySecondTimeout).ConfigureAwait(false);

            // The status code is the first two characters, so anything shorter cannot be
            // classified.
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 response is null");
            }
            else if (response.Length < 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 invalid response length l=" + response.Length);
            }

            string responseString = response.ToAsciiString();

            // Codes 03 and 04 hand over to keyed entry. If the args are not keyed args, a Skip
            // instance is passed instead, and GetKeyedCardEntryAsync then returns null without
            // talking to the device.
            if (responseString.StartsWith("03") || responseString.StartsWith("04"))
            {
                if (!this.KeyedEntryIsAllowed(getCardEntryBeginningEventArgs))
                {
                    throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S16 cancelled response");
                }

                return await this.GetKeyedCardEntryAsync((getCardEntryBeginningEventArgs as GetKeyedCardEntryBeginningEventArgs) ?? new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Skip)).ConfigureAwait(false);
            }
            else if (responseString == "01")
            {
                throw new PinPadException(PinPadErrorCode.BadCard, ErrorMessages.InvalidCardRead + " : VeriFoneXPI S16 response code " + responseString.Substring(0, 2));
            }
            else if (responseString.StartsWith("02"))
            {
                throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + " : VerifoneXPI S16");
            }
            else if (!responseString.StartsWith("00"))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 error response e=" + responseString.Substring(0, 2));
            }

            // Field 0 holds the status code, then Track3, Track2 and Track1 follow in fields 1 to
            // 3. A reply with fewer than four fields makes the indexing throw
            // IndexOutOfRangeException. Track1 is cut at its first '.' and the '.' is put back, so
            // "AB.CD" becomes "AB.".
            string[] responseFields = responseString.Split(PinPadTransport.Fs, StringSplitOptions.None);

            var swipedCardData = new SwipedCardData
            {
                Track1 = responseFields[3].Split(".")[0] + ".",
                Track2 = responseFields[2],
                Track3 = responseFields[1],
            };

            // E06 may return the same object unchanged or an encrypted object. Whatever comes back
            // must still be a SwipedCardData, or the call throws.
            CardData cardData = await this.GetEncryptedCardDataAsync(swipedCardData).ConfigureAwait(false);

            if (!(cardData is SwipedCardData))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 error value is not swipe card data");
            }

            return cardData;
        }

        /// <summary>
        /// Runs the ResponseMessageS16 status and field-count checks first, so
        /// SetCardDataIfActionWasSwipedS16 only sees a successful reply. It then passes that result
        /// through E06.
        /// </summary>
        private async Task<CardData> GetSwipedCardDataAsyncS16(ResponseMessageS16 ppResponseMessageS16)
        {
            ppResponseMessageS16.ThrowIfFailed(new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 error response e=" + ppResponseMessageS16.ResponseCode + "; Unable to read card"), this.RequestGuid);
            ppResponseMessageS16.ThrowIfInvalidFieldLength(new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 error response fields f=" + ppResponseMessageS16.Fields.Length), this.RequestGuid);

            CardData cardData = this.SetCardDataIfActionWasSwipedS16(ppResponseMessageS16, null);

            return (CardData)await this.GetEncryptedCardDataAsync(cardData).ConfigureAwait(false);
        }

        /// <summary>
        /// Same prompt as keyed entry but with 2 as the fourth digit. The reply goes through
        /// ResponseMessageS16 checks, and a user cancel leads to keyed entry when allowed.
        /// </summary>
        protected virtual async Task<CardData> GetSwipedCardDataAsync_S16(GetKeyedCardEntryBeginningEventArgs getKeyedCardEntryBeginningEventArgs)
        {
            // A null argument becomes a Skip instance, so the next check returns null.
            getKeyedCardEntryBeginningEventArgs = getKeyedCardEntryBeginningEventArgs ?? new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Skip);

            if (getKeyedCardEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return null;
            }

            var sendPacket = new System.Text.StringBuilder(S16Command);

            if (getKeyedCardEntryBeginningEventArgs.LanguageCode == LanguageCode.Spanish)
            {
                sendPacket.Append("1");
            }
            else
            {
                sendPacket.Append("0");
            }

            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append("0");
            sendPacket.Append(string.IsNullOrWhiteSpace(getKeyedCardEntryBeginningEventArgs.ExpirationDatePrompt) ? "0" : "1");
            sendPacket.Append("0");
            sendPacket.Append("2");
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append(string.IsNullOrWhiteSpace(getKeyedCardEntryBeginningEventArgs.SecurityCodePrompt) ? "0" : "1");
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append("0");
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.AppendFormat("{0:D3}", this.PinPadUserInputTimeout / 1000);

            var response = await this.WriteReadPacketWithChecksAsync(sendPacket.ToString(), UserInputWithFixedSixtySecondTimeout).ConfigureAwait(false);

            ResponseMessageS16 ppResponseMessageS16 = new ResponseMessageS16(response);
            // Length and timeout checks throw before the cancel test, so only well-formed,
            // non-timeout replies reach the branch below.
            ppResponseMessageS16.ThrowIfInvalidResponseLength(RequestGuid);
            ppResponseMessageS16.ThrowIfTimout(RequestGuid);

            // A cancel with keyed entry disallowed throws here. A cancel with keyed entry allowed
            // goes to keyed entry on the next line. Any other reply is parsed as a swipe.
            if (ppResponseMessageS16.UserCancelled(RequestGuid) && !this.KeyedEntryIsAllowed(getKeyedCardEntryBeginningEventArgs))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S16 cancelled response");
            }

            CardData cardData = ppResponseMessageS16.UserCancelled(RequestGuid) ? await this.GetKeyedCardEntryAsync(getKeyedCardEntryBeginningEventArgs ?? new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Skip)).ConfigureAwait(false) : await GetSwipedCardDataAsyncS16(ppResponseMessageS16).ConfigureAwait(false);

            return cardData;
        }

        /// <summary>
        /// Keyed card entry. It sends S16 and polls in slices so a cancel can interrupt it. It then
        /// parses the account number, expiry and security code from the reply and passes them
        /// through E06.
        /// </summary>
        protected virtual async Task<CardData> GetKeyedCardEntryAsync(GetKeyedCardEntryBeginningEventArgs getKeyedCardEntryBeginningEventArgs)
        {
            getKeyedCardEntryBeginningEventArgs = getKeyedCardEntryBeginningEventArgs ?? new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Skip);

            if (getKeyedCardEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return null;
            }

            var sendPacket = new System.Text.StringBuilder(S16Command);

            if (getKeyedCardEntryBeginningEventArgs.LanguageCode == LanguageCode.Spanish)
            {
                sendPacket.Append("1");
            }
            else
            {
                sendPacket.Append("0");
            }

            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append("0");
            // The prompt flags are 1 only when the caller supplied non-blank prompt text.
            // Otherwise they are 0.
            sendPacket.Append(string.IsNullOrWhiteSpace(getKeyedCardEntryBeginningEventArgs.ExpirationDatePrompt) ? "0" : "1");
            sendPacket.Append("0");
            sendPacket.Append("1");
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append(string.IsNullOrWhiteSpace(getKeyedCardEntryBeginningEventArgs.SecurityCodePrompt) ? "0" : "1");
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.Append("0");
            sendPacket.Append(PinPadTransport.StringFs);
            sendPacket.AppendFormat("{0:D3}", this.PinPadUserInputTimeout / 1000);

            byte[] response = null;

            // Writes the request without reading, so the reply can be collected in slices by the
            // loop below.
            await this.WritePacketAsync(sendPacket.ToString()).ConfigureAwait(false);

            // The total wait budget in milliseconds, consumed one UserInputTimeoutSplitter slice
            // at a time.
            int timeout = UserInputWithFixedSixtySecondTimeout;

            // A fresh source is made for each entry. Cancelling it ends the loop after the current
            // read slice returns.
            this.TokenSource = new System.Threading.CancellationTokenSource();

            // Stops on a reply, an exhausted budget or a cancel. For example, a budget of 60000
            // with 5000-ms slices allows at most 12 empty reads, and a TimeoutException from one
            // slice just counts as an empty read.
            while (response == null && timeout > 0 && !this.TokenSource.Token.IsCancellationRequested)
            {
                try
                {
                    response = await this.ReadPacketAsync(this.UserInputTimeoutSplitter, true).ConfigureAwait(false);
                }
                catch (TimeoutException)
                {
                }

                // The remaining time drops by one slice only when no packet arrived, so a reply on
                // the last slice is not thrown away as a timeout by the check below.
                if (response == null) timeout -= this.UserInputTimeoutSplitter;
            }

            // Cancel is checked before timeout, so a cancel wins even when the budget also ran
            // out. The device is shown a message and reset before the exception is thrown.
            if (this.TokenSource.Token.IsCancellationRequested)
            {
                this.TokenSource = null;

                await this.ShowPinPadMessageAsync("Cancelled");
                await this.ResetAsync();

                throw new PinPadException(PinPadErrorCode.ProgrammaticallyCancelled, "Transaction is cancelled.");
            }

            // Cleared on every path that reaches here, so the next caller always starts with a new
            // source.
            this.TokenSource = null;

            // The budget only drops when nothing arrived, so reaching zero means no reply was
            // received.
            if (timeout <= 0)
            {
                throw new TimeoutException();
            }

            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 response is null");
            }
            else if (response.Length < 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 invalid response length l=" + response.Length);
            }

            string responseString = response.ToAsciiString();

            // Here 03 and 04 mean a cancel and throw, with no further fallback. Any other non-00
            // code is reported as invalid card data.
            if (responseString.StartsWith("02"))
            {
                throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + " : VerifoneXPI S16");
            }
            else if (responseString.StartsWith("03") || responseString.StartsWith("04"))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled + " : VerifoneXPI S16");
            }
            else if (!responseString.StartsWith("00"))
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidCardData + " : VerifoneXPI S16");
            }

            // Field 0 is the status code followed by the account number, so "004111" yields
            // "4111". Field 1 is the expiry. Field 3 is the security code, and field 2 is not read
            // here.
            string[] responseFields = responseString.Split(PinPadTransport.Fs, StringSplitOptions.None);

            var keyedCardData = new KeyedCardData
            {
                AccountNumber = responseFields[0].Substring(2),
            };

            if (responseFields.Length > 1)
            {
                keyedCardData.ExpirationDate = responseFields[1];
            }

            // A missing or blank field 3 is recorded as Illegible rather than left unset.
            if (responseFields.Length < 4 || string.IsNullOrWhiteSpace(responseFields[3]))
            {
                keyedCardData.SecurityCodeNotPresentReason = SecurityCodeNotPresentReason.Illegible;
            }
            else
            {
                keyedCardData.SecurityCode = responseFields[3];
                keyedCardData.SecurityCodeNotPresentReason = SecurityCodeNotPresentReason.Provided;
            }

            // The E06 result must still be KeyedCardData, or the call throws.
            CardData cardData = await this.GetEncryptedCardDataAsync(keyedCardData).ConfigureAwait(false);

            if (!(cardData is KeyedCardData))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 error value is not keyed card data");
            }

            return cardData;
        }

        /// <summary>
        /// Asks the pin pad with E06 for the encrypted form of the card just read. It returns the
        /// clear input when encryption is off, absent or of type 00. Otherwise it decodes field 2
        /// from base64 and maps its tags onto an encrypted card data object.
        /// </summary>
        private async Task<CardData> GetEncryptedCardDataAsync(CardData cardData)
        {
            byte[] response = await this.WriteReadPacketAsync("E06", this.triPOSUserInputTimeout).ConfigureAwait(false);

            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI E06 response is null");
            }
            else if (response.Length < 5)
            {
                // The response is variable length, so check that it is at least as long as “99” and that it actually starts with “99”.

                if (response.Length >= "99".Length
                 && response.ToAsciiString().StartsWith("99"))
                {
                    Log.Info("VerifoneXPI E06 response indicates encryption is not enabled/supported", RequestGuid);

                    return cardData;
                }
                else
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI E06 invalid response length l=" + response.Length);
                }
            }

            // A full reply is "E07", then a two-character result code at offset 3, then a
            // two-character encryption type at offset 5, with field-separated data after that.
            string responseString = response.ToAsciiString();

            if (!responseString.StartsWith("E07"))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI E06 invalid response r=" + responseString.Substring(0, "E07".Length + "00".Length));
            }

            string responseResultCode = responseString.Substring("E07".Length, "00".Length);
            // Result codes 99 and 01 are not errors. The clear card data is returned unchanged and
            // only logged.
            if (responseResultCode == "99")
            {
                Log.Info("VerifoneXPI E06 response code indicates encryption is not enabled/supported", RequestGuid);
                return cardData;
            }

            if (responseResultCode == "01")
            {
                Log.Info("VerifoneXPI E06 response code indicates no encrypted data", RequestGuid);
                return cardData;
            }

            if (responseResultCode != "00")
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI E06 response code is not success rc=" + responseResultCode);
            }
            else if (response.Length < 5 + "06".Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI E06 invalid encryption type length l=" + response.Length);
            }

            string encryptionType = responseString.Substring(5, "06".Length);

            Log.Debug("VerifoneXPI E06 encryption type is " + encryptionType, this.RequestGuid);

            // Type 00 returns the clear data. Only 05 and 06 continue to TLV parsing, and any
            // other value throws.
            if (encryptionType == "00")
            {
                return cardData;
            }
            else if (encryptionType != "05" && encryptionType != "06")
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI E06 invalid encryption type t=" + encryptionType);
            }

            // Field 2 must be valid base64, or Convert.FromBase64String throws FormatException.
            string[] responseFields = responseString.Split(PinPadTransport.Fs, StringSplitOptions.None);

            if (responseFields.Length < 3)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI E06 invalid field count f=" + responseFields.Length);
            }

            byte[] encryptedCardDataTagsAsByteArray = Convert.FromBase64String(responseFields[2]);
            TlvCollection encryptedCardDataTags = this.GetEncryptedCardDataTags(encryptedCardDataTagsAsByteArray);

            return this.GetEncryptedCardDataFromTags(encryptedCardDataTags, cardData);
        }

        /// <summary>
        /// Sends one fixed C21 packet with NonUserInputTimeout and returns once any reply or
        /// exception arrives.
        /// </summary>
        private async Task SetTag9CToCashback()
        {
            string sendPacket;

            // HOST_TAG_9C_DATA_SETTING
            sendPacket = "C2101" + "9C" + "000" + "0109";

            // We don't validate the response as some VX can return 
            // with code 7 "Function Not Supported by the current platform" if
            // they are not configured, but we still want to continue.
            await this.WriteReadPacketAsync(sendPacket, NonUserInputTimeout).ConfigureAwait(false);
        }

        /// <summary>
        /// Parses the decoded E06 payload from offset 6 onward. Each entry is a two-byte tag
        /// starting with 0x90, a two-byte length and that many data bytes. For example, an entry
        /// whose length field is 3 advances i by 2+2+3=7. An empty tail after offset 6 yields an
        /// empty collection.
        /// </summary>
        protected virtual TlvCollection GetEncryptedCardDataTags(byte[] data)
        {
            var tags = new TlvCollection();

            for (int i = 6; i < data.Length;)
            {
                if (data[i] != 0x90)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI encrypted card data invalid tag t=" + data[i].ToString("X2") + " at i=" + i);
                }
                else if (data.Length - i < 2)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI encrypted card data invalid length for tag");
                }

                var tagValue = data.ToUInt16(i, true);
                i += 2;

                if (data.Length - i < 2)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI encrypted card data invalid length for length");
                }

                var tagDataLength = data.ToUInt16(i, true);
                i += 2;

                if (data.Length - i < tagDataLength)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI encrypted card data invalid length for data");
                }

                var tagDataArray = new byte[tagDataLength];
                Array.Copy(data, i, tagDataArray, 0, tagDataLength);
                i += tagDataLength;

                tags.Add((EmvTag)tagValue, tagDataArray);
            }

            return tags;
        }

        /// <summary>
        /// Requires the payment type, encrypted data and KSN tags, then chooses the builder from
        /// the first two bytes of the payment type value. Each cast throws InvalidCastException if
        /// the clear card data is of another type.
        /// </summary>
        protected virtual CardData GetEncryptedCardDataFromTags(TlvCollection tags, CardData cardData)
        {
            if (!tags.ContainsKey(TagSC5EncryptedPaymentType))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI encrypted card data missing encrypted payment type");
            }

            if (!tags.ContainsKey(TagSC5EncryptedCardData))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI encrypted card data missing encrypted card data");
            }

            if (!tags.ContainsKey(TagSC5EncryptedCardDataKsn))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI encrypted card data missing encrypted card data KSN");
            }

            var encryptedPaymentType = tags[TagSC5EncryptedPaymentType].ToUInt16(0, true);

            switch (encryptedPaymentType)
            {
                // Type 0x0001 covers both swipe and contactless magnetic stripe. The runtime type
                // of the clear card data decides which builder runs.
                case 0x0001: 
                    if (cardData is ContactlessMagneticStripeCardData)
                    {
                        return this.GetEncryptedContactlessMagneticStripeCardDataFromTags(tags, (ContactlessMagneticStripeCardData)cardData);
                    }
                    else
                    {
                        return this.GetEncryptedSwipedCardDataFromTags(tags, (SwipedCardData)cardData);
                    }

                case 0x0004:
                    return this.GetEncryptedContactlessMagneticStripeCardDataFromTags(tags, (ContactlessMagneticStripeCardData)cardData);

                case 0x0002:
                    return this.GetEncryptedContactIccCardDataFromTags(tags, (ContactIccCardData)cardData);

                case 0x0003:
                    return this.GetEncryptedKeyedCardDataFromTags(tags, (KeyedCardData)cardData);

                default:
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI encrypted card data invalid encrypted payment type t=" + encryptedPaymentType);
            }
        }

        /// <summary>
        /// Track 1 and track 2 receive the same encrypted value and KSN hex strings. The masked
        /// tracks are copied from the clear swipe.
        /// </summary>
        protected virtual EncryptedSwipedCardData GetEncryptedSwipedCardDataFromTags(TlvCollection tags, SwipedCardData swipedCardData)
        {
            var encryptedSwipedCardData = new EncryptedSwipedCardData
            {
                // We only encrypt with DUKPT if the pin pad did it
                Encryption = CardDataEncryption.PinPadDukptTdes,

                EncryptedTrack1 = tags[TagSC5EncryptedCardData].ToHexString(),
                EncryptedTrack1Ksn = tags[TagSC5EncryptedCardDataKsn].ToHexString(),
                EncryptedTrack2 = tags[TagSC5EncryptedCardData].ToHexString(),
                EncryptedTrack2Ksn = tags[TagSC5EncryptedCardDataKsn].ToHexString(),

                MaskedTrack1 = swipedCardData.Track1,
                MaskedTrack2 = swipedCardData.Track2,
            };

            return encryptedSwipedCardData;
        }

        /// <summary>
        /// Same mapping as the swipe builder, producing the contactless magnetic stripe type.
        /// </summary>
        protected virtual EncryptedContactlessMagneticStripeCardData GetEncryptedContactlessMagneticStripeCardDataFromTags(TlvCollection tags, ContactlessMagneticStripeCardData swipedCardData)
        {
            var encryptedSwipedCardData = new EncryptedContactlessMagneticStripeCardData
            {
                // We only encrypt with DUKPT if the pin pad did it
                Encryption = CardDataEncryption.PinPadDukptTdes,

                EncryptedTrack1 = tags[TagSC5EncryptedCardData].ToHexString(),
                EncryptedTrack1Ksn = tags[TagSC5EncryptedCardDataKsn].ToHexString(),
                EncryptedTrack2 = tags[TagSC5EncryptedCardData].ToHexString(),
                EncryptedTrack2Ksn = tags[TagSC5EncryptedCardDataKsn].ToHexString(),

                MaskedTrack1 = swipedCardData.Track1,
                MaskedTrack2 = swipedCardData.Track2,
            };

            return encryptedSwipedCardData;
        }

        /// <summary>
        /// The encrypted blob and KSN come from the same 0x9020/0x9021 tags, and the EMV tag
        /// collection is carried over from the clear data.
        /// </summary>
        protected virtual EncryptedContactIccCardData GetEncryptedContactIccCardDataFromTags(TlvCollection tags, ContactIccCardData contactIccCardData)
        {
            var encryptedEmvCardData = new EncryptedContactIccCardData
            {
                // We only encrypt with DUKPT if the pin pad did it
                Encryption = EmvDataEncryption.PinPadDukptTdes,

                EncryptedData = tags[TagSC5EncryptedCardData].ToHexString(),
                EncryptedDataKsn = tags[TagSC5EncryptedCardDataKsn].ToHexString(),

                Tags = contactIccCardData.Tags,
            };

            return encryptedEmvCardData;
        }

        /// <summary>
        /// Reads the DF9020/DF9021 contactless constants rather than the 0x90xx tags that
        /// GetEncryptedCardDataFromTags checks for.
        /// </summary>
        protected virtual EncryptedContactlessIccCardData GetEncryptedContactlessIccCardDataFromTags(TlvCollection tags, ContactlessIccCardData contactlessIccCardData)
        {
            var encryptedContactlessEmvCardData = new EncryptedContactlessIccCardData
            {
                // We only encrypt with DUKPT if the pin pad did it
                Encryption = EmvDataEncryption.PinPadDukptTdes,

                EncryptedData = tags[TagContactlessEncryptedCardData]?.ToHexString(),
                EncryptedDataKsn = tags[TagContactlessEncryptedCardDataKsn]?.ToHexString(),

                Tags = contactlessIccCardData.Tags,
            };

            return encryptedContactlessEmvCardData;
        }

        /// <summary>
        /// The masked account number is the AccountNumber string exactly as the keyed entry stored
        /// it. Expiry and security-code status are copied over too.
        /// </summary>
        protected virtual EncryptedKeyedCardData GetEncryptedKeyedCardDataFromTags(TlvCollection tags, KeyedCardData keyedCardData)
        {
            var encryptedKeyedCardData = new EncryptedKeyedCardData
            {
                // We only encrypt with DUKPT if the pin pad did it
                Encryption = CardDataEncryption.PinPadDukptTdes,

                EncryptedData = tags[TagSC5EncryptedCardData].ToHexString(),
                EncryptedDataKsn = tags[TagSC5EncryptedCardDataKsn].ToHexString(),

                ExpirationDate = keyedCardData.ExpirationDate,
                MaskedAccountNumber = keyedCardData.AccountNumber,
                SecurityCodeNotPresentReason = keyedCardData.SecurityCodeNotPresentReason,
            };

            return encryptedKeyedCardData;
        }

        /// <summary>
        /// Private method that writes the issuer scripts to the pin pad, one C25 command per script.
        /// c25 [tag] [fClearFirst] [End of chain] [script data length] [script data]
        /// </summary>
        private async Task WriteScriptsToFileAsync(EmvTag tag, IEnumerable<byte[]> scripts)
        {
            // Only the two issuer script tags can be sent. Any other tag throws before anything is
            // written.
            if (tag != TagEmvIssuerScript1 && tag != TagEmvIssuerScript2)
            {
                throw new ArgumentException($"VeriFoneXPI write scripts to file tag is not {TagEmvIssuerScript1} ({(uint)TagEmvIssuerScript1:X2}) or {TagEmvIssuerScript2} ({(uint)TagEmvIssuerScript2:X2}), tag={(uint)tag:X2}");
            }

            // The first packet carries 0 in this position and every later packet carries 1.
            var c25ClearFlag = "0";

            foreach (var script in scripts)
            {
                var sendPacket = new System.Text.StringBuilder("C25");

                sendPacket.AppendFormat("{0:X2}", (uint)tag);
                sendPacket.Append(c25ClearFlag);
                c25ClearFlag = "1";
                // The end-of-chain field is the same fixed value in every packet.
                sendPacket.Append("01");

                // The length counts bytes in three decimal digits while the data is hex, so a
                // 20-byte script becomes "020" followed by 40 hex characters.
                sendPacket.AppendFormat("{0:D3}", script.Length);
                sendPacket.Append(script.ToHexString());

                var response = await this.WriteReadPacketWithChecksAsync(sendPacket.ToString(), NonUserInputTimeout, 5).ConfigureAwait(false);
                var response_as_string = response.ToAsciiString();

                // A reply for another command stops the loop, so later scripts are not sent.
                if (!response_as_string.StartsWith("C25"))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C25 response type=" + response_as_string.Substring(0, "C25".Length));
                }

                // Checks the C25 status code. Scripts are sent strictly one at a time, each
                // awaited and checked before the next.
                this.CheckCxxResponseCode(response, false, false);
            }
        }

        /// <summary>
        /// Sends S20 with a timeout in seconds and polls for the reply with the same
        /// slice-and-cancel loop as keyed entry. Unlike keyed entry, the budget here is
        /// triPOSUserInputTimeout. The reply is wrapped in ResponseMessageS20 without status checks
        /// here.
        /// </summary>
        private async Task<ResponseMessageS20> GetResponseToS20CommandMessageAsync()
        {
            byte[] response = null;

            // Using Action Type 'Card Input' implicitly sets language to 'EN'.
            // This is in the Verifone documentation: 'Get PIN, Get Card, Send Message, and Get Workstation ID requests are an exception,
            // and will always use language English.'.

            await this.WritePacketAsync(VeriFoneXpiPinPad.S20Command + (this.PinPadUserInputTimeout / 1000).ToString("D3")).ConfigureAwait(false);

            int timeout = this.triPOSUserInputTimeout;

            this.TokenSource = new System.Threading.CancellationTokenSource();

            while (response == null && timeout > 0 && !this.TokenSource.Token.IsCancellationRequested)
            {
                try
                {
                    response = await this.ReadPacketAsync(this.UserInputTimeoutSplitter, true).ConfigureAwait(false);
                }
                catch (TimeoutException)
                {
                }

                if (response == null) timeout -= this.UserInputTimeoutSplitter;
            }

            // As in keyed entry, a cancel is checked before the timeout. The device is shown a
            // message and reset, then ProgrammaticallyCancelled is thrown.
            if (this.TokenSource.Token.IsCancellationRequested)
            {
                this.TokenSource = null;

                await this.ShowPinPadMessageAsync("Cancelled");
                await this.ResetAsync();

                throw new PinPadException(PinPadErrorCode.ProgrammaticallyCancelled, "Transaction is cancelled.");
            }

            this.TokenSource = null;

            if (timeout <= 0)
            {
                throw new TimeoutException();
            }

            // Reaching here means a packet arrived, because a null reply only leaves the loop once
            // the budget is spent, and that throws above.
            var serviceModeEntryCommandResponse = new ResponseMessageS20(response);
            return serviceModeEntryCommandResponse;
        }
    }
}
