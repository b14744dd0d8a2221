/*
 * Reads card data from a VeriFone pin pad over its XPI command set, covering chip, swiped,
 * contactless and keyed-fallback entry. The main card-read method resets the device, sets the
 * on-screen prompt with D32 requests, sends a binary C30 request, and polls for the reply in
 * slices while watching the shared TokenSource for cancellation. If the pad answers with a U01
 * list of the card's AIDs, the code filters them by debit and credit rules, may ask the customer
 * to choose, and sends a U01 reply before reading the final response. That response is parsed as
 * TLV tags, and its 9F39 entry mode picks which chip, stripe or contactless reader builds the
 * CardData. Separate helpers map S20 and S16 swipe or tap fields to track data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Requests.XPI;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.VeriFone
{
    public partial class VeriFoneXpiPinPad : PinPad
    {
        #region properties/fields

        /// <summary>
        /// Every field of the C30 request and each AID wrapper in the U01 reply is written under
        /// TagC1, Tag4F wraps an AID value, and Tag9F39 is read back from the final response as the
        /// entry mode.
        /// </summary>
        private const EmvTag TagC1 = (EmvTag)0xC1;
        private const EmvTag Tag4F = (EmvTag)0x4F;
        private const EmvTag Tag9F39 = (EmvTag)0x9F39;

        #endregion properties/fields

        #region IPinPad implementation

        /// <summary>
        /// Replaces returnValue with contactless stripe data only when the S20 action is Tapped;
        /// otherwise the caller's value comes back unchanged, so these helpers can be chained.
        /// Fields[0] carries Track2 with a two-character length prefix and Fields[1] carries
        /// Track1.
        /// </summary>
        private CardData SetCardDataIfActionWasTapped( ResponseMessageS20 ppResponseMessageS20, CardData returnValue )
        {


            if ( ppResponseMessageS20.ActionTaken == ActionTaken.Tapped )
            {
                returnValue = new ContactlessMagneticStripeCardData
                {
                    Track1 = ppResponseMessageS20.Fields[1],
                    Track2 = ppResponseMessageS20.Fields[0].Substring(2) // strip the Track Data Length (2 char hex), Track2 has TDL
                };
            }

            return returnValue;

        }
        /// <summary>
        /// Same pattern as the tapped helper, but for Swiped, and it also takes Track3 from
        /// Fields[2]; any other action returns the incoming value untouched.
        /// </summary>
        private CardData SetCardDataIfActionWasSwiped( ResponseMessageS20 ppResponseMessageS20, CardData returnValue )
        {
            if ( ppResponseMessageS20.ActionTaken == ActionTaken.Swiped )
            {
                returnValue = new SwipedCardData
                {
                    Track1 = ppResponseMessageS20.Fields[1],
                    Track2 = ppResponseMessageS20.Fields[0].Substring(2), // strip the Track Data Length (2 char hex)
                    Track3 = ppResponseMessageS20.Fields[2]
                };
            }
            return returnValue;
        }

        /// <summary>
        /// Unlike the S20 helpers, this one does not check an action and always returns new swiped
        /// data, with Track2 from Fields[2] and Track1 from Fields[3] and no length prefix
        /// stripped.
        /// </summary>
        private CardData SetCardDataIfActionWasSwipedS16( ResponseMessageS16 ppResponseMessageS16, CardData returnValue )
        {
            returnValue = new SwipedCardData
            {
                Track1 = ppResponseMessageS16.Fields[3],
                Track2 = ppResponseMessageS16.Fields[2]
            };

            return returnValue;
        }

        /// <summary>
        /// Unpacks the beginning-event arguments into the full C30 card read, and turns a
        /// FallbackToKeyedEntry failure into a keyed-entry prompt when keyed entry is permitted;
        /// every other PinPadException is rethrown.
        /// </summary>
        private async Task<CardData> GetIccCardDataAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            CardData returnValue;

            try
            {
                returnValue = await GetIccCardDataAsync(getCardEntryBeginningEventArgs.TransactionType,
                    getCardEntryBeginningEventArgs.LanguageCode, getCardEntryBeginningEventArgs.DisplayTransactionAmount,
                        getCardEntryBeginningEventArgs.PurchaseAmount, getCardEntryBeginningEventArgs.RequestedCashbackAmount, getCardEntryBeginningEventArgs.AllowDebit,
                        getCardEntryBeginningEventArgs.IsCreditOnly, getCardEntryBeginningEventArgs.AllowedPaymentTypes ,getCardEntryBeginningEventArgs.UnSupportedPaymentTypeMessage,
                        getCardEntryBeginningEventArgs.Prompt).ConfigureAwait(false);
            }
            catch (PinPadException ex)
            {
                // Both conditions must hold; a fallback status without keyed permission is
                // rethrown like any other error.
                if ((ex.Status == TransactionFlowStatus.FallbackToKeyedEntry) && KeyedEntryIsAllowed(getCardEntryBeginningEventArgs))
                {
                    // Fall back to keyed entry unless a card is still inserted.
                    await Task.Delay( 500).ConfigureAwait( false );
                    // If a card is still in the slot, the method waits for it to be removed, up to
                    // UserInputTimeout, and then rethrows the original fallback exception instead
                    // of prompting for keyed entry.
                    bool hasCardBeenInserted = await IsCardInsertedAsync( ).ConfigureAwait( false );
                    if (hasCardBeenInserted)
                    {
                        await WaitForCardToBeRemovedAsync(this.UserInputTimeout, true).ConfigureAwait( false );
                        throw;
                    }
                    // When the incoming arguments are not already the keyed-entry type, a fresh
                    // set with the Skip action is passed so the keyed read runs without the
                    // caller's event data.
                    returnValue = await GetKeyedCardEntryAsync(getCardEntryBeginningEventArgs as GetKeyedCardEntryBeginningEventArgs ??
                        new GetKeyedCardEntryBeginningEventArgs( BeginningEventAction.Skip)).ConfigureAwait(false);
                }
                else throw;
            }

            return returnValue;
        }

        /// <summary>
        /// Runs the full C30 chip-read exchange and returns card data for whichever entry mode the
        /// pad reports. It throws PinPadException on a cancel, a malformed response or a disallowed
        /// payment type, TimeoutException when no reply arrives in time, and CardEntryException
        /// when the AID selection fails.
        /// </summary>
        private async Task<CardData> GetIccCardDataAsync( TransactionType transactionType, LanguageCode languageCode, bool isDisplayTransactionAmount, decimal amount,decimal requestedCashbackAmount, bool? allowDebit,bool isCreditOnly, PaymentType[] allowedPaymentTypes, string unSupportedPaymentTypeMsg, string promptMessage )
        {
            // Reset and prompt setup must finish before C30 is written, because the prompt set by
            // D32 is what the pad shows while it waits for a card.
            await this.ResetAsync(true).ConfigureAwait(false);
            await this.SetGetIccCardDataPrompts(new[] { promptMessage }).ConfigureAwait(false);
            if (isDisplayTransactionAmount)
            {
                await this.DisplayAmount(promptMessage).ConfigureAwait(false);
            }

            byte[] request;
            using (var reqStream = new MemoryStream())
            {
                // Request layout: ASCII command, a two-byte length slot, then TLV fields; the slot
                // is filled in once the total size is known.
                var bytes = Encoding.ASCII.GetBytes(C30Command);
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                // Leaves two zero bytes for the payload length, which is written back at the end
                // once every field is in the stream.
                reqStream.Position += 2; // skip length

                //set user input timeout in seconds
                bytes = TlvUtility.GetTlvBytes(TagC1, (byte)(this.PinPadUserInputTimeout / 1000));
                // The timeout is sent in whole seconds in one byte, e.g. 30000 ms becomes 30; the
                // unchecked byte cast keeps only the low eight bits, so 300000 ms (300) is sent as
                // 44.
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //set result option to return tags
                bytes = TlvUtility.GetTlvBytes(TagC1, 0x01);
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);


                //set date
                bytes = TlvUtility.GetTlvBytes(TagC1, DateTime.Now.ToString("yyMMdd").HexToByteArray());
                // The date and time strings are read as hex, so each pair of decimal digits
                // becomes one byte and six digits become three bytes.
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //set time
                bytes = TlvUtility.GetTlvBytes(TagC1, DateTime.Now.ToString("HHmmss").HexToByteArray());
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //set ISO8583 TransactionType
                var iso8583TransactionType = transactionType == TransactionType.Return ? (char)32
                            : transactionType == TransactionType.EmvRefund ? (char)2
                            : transactionType == TransactionType.EmvCredit ? (char)22
                            : transactionType == TransactionType.Completion || transactionType == TransactionType.BalanceInquiry ? (char)30
                            : (char)0;
                // Return, EmvRefund, EmvCredit and Completion or BalanceInquiry each map to their
                // own code, and every other transaction type sends 0. The same byte is repeated in
                // the data section below.
                bytes = TlvUtility.GetTlvBytes(TagC1, (byte)iso8583TransactionType);
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //set language
                bytes = TlvUtility.GetTlvBytes(TagC1, Encoding.ASCII.GetBytes(languageCode == LanguageCode.English ? "2" : "1"));
                // English sends the ASCII character "2" and every other language sends "1".
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //start tag data fields
                bytes = new byte[] { (byte)TagC1, 0x00 };
                // A bare TagC1 with length zero divides the option fields above from the data
                // fields that follow.
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //set amount
                bytes = TlvUtility.GetTlvBytes(TagC1, Convert.ToInt32(amount * 100m).GetBytes(true));
                // The amount is sent as whole cents, e.g. 12.34 becomes 1234; Convert.ToInt32
                // rounds half to even, so 12.345 becomes 1234.
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //set merchant tip
                bytes = TlvUtility.GetTlvBytes(TagC1, Convert.ToInt32(0d).GetBytes(true));
                // The tip is always sent as zero cents.
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //set ISO8583 TransactionType
                bytes = TlvUtility.GetTlvBytes(TagC1, (byte)iso8583TransactionType);
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                //write the payload length after the command
                var length = (ushort)(reqStream.Position - (C30Command.Length + sizeof(ushort)));

                // Payload length excludes the command and the two-byte slot itself, e.g. if the
                // stream ends 40 bytes after the slot, the slot receives 40.
                bytes = length.GetBytes(true);
                // Rewinds to the placeholder so the length overwrites the two reserved bytes in
                // place; ToArray below returns the whole buffer whatever the position is.
                reqStream.Position = C30Command.Length;
                await reqStream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);

                request = reqStream.ToArray();
            }


            byte[] response = null;

            try
            {

                //send the request and wait for the response

                await WritePacketAsync(request, true).ConfigureAwait(false);

                //read in slices until the user input timeout elapses or the request is cancelled

                int timeout = this.triPOSUserInputTimeout; //ioMax

                // A fresh token source is created for each C30 read, and it is the token the loop
                // below checks between reads.
                TokenSource = new CancellationTokenSource();

                // Polls in slices of UserInputTimeoutSplitter until a packet arrives, the budget
                // runs out or the token is cancelled, e.g. a 60000 ms budget with 5000 ms slices
                // allows up to 12 reads. A cancel takes effect only after the current read returns
                // or times out.
                while (response == null && timeout > 0 && !TokenSource.Token.IsCancellationRequested)       // wait for readPacket till timeout
                {
                    try
                    {
                        // A TimeoutException from one slice is swallowed so the loop can try again
                        // with the remaining budget.
                        response = await ReadPacketAsync(UserInputTimeoutSplitter, true).ConfigureAwait(false);
                    }
                    catch (TimeoutException)
                    {

                    }
                    if (response == null) timeout -= UserInputTimeoutSplitter;
                }

                // On cancellation the pad shows "Cancelled" and is reset before the exception is
                // thrown; the catch below then also writes a cancel packet.
                if (TokenSource.Token.IsCancellationRequested)
                {
                    TokenSource = null;
                    await this.ShowPinPadMessageAsync("Cancelled");
                    await this.ResetAsync();
                    throw new PinPadException(PinPadErrorCode.ProgrammaticallyCancelled, "Transaction is cancelled.");
                }

                TokenSource = null;
                // Reached only when every slice came back empty, so the whole budget was used up.
                if (timeout <= 0) // timeout check: we waited till timeout now throw exception
                {
                    throw new TimeoutException();
                }
            }
            catch (Exception)                                           // send cancel and rethrow
            {
                // Any failure while sending or reading, including the cancel and timeout thrown
                // above, makes the code send a cancel packet before rethrowing the original
                // exception.
                var requestCXX = new CancelRequest(true, false);

                await WritePacketAsync(requestCXX.CreateRequestString()).ConfigureAwait(false);
                throw;
            }

            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response is null");
            }

            if (response.Length < 5)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response len=" + response.Length);
            }

            string asciiResponse = response.ToAsciiString();

            // Debit starts from the caller's flag or falls back to the device setting; for a
            // Return on a pad that supports debit, the refund setting overrides it.
            var isDebitAllowed = allowDebit ?? this.IsDebitSupported;
            PaymentType SelectedPaymentType = PaymentType.None;

            if (transactionType == TransactionType.Return && IsDebitSupported)
            {
                isDebitAllowed = IsDebitRefundSupported;
            }
            else
            {
                if (allowDebit != null)
                    isDebitAllowed = allowDebit.Value;
            }

            // A single allowed payment type becomes the required type for AID filtering, and
            // listing Debit anywhere forces debit to be allowed, overriding the flags above.
            if (allowedPaymentTypes != null && allowedPaymentTypes.Length > 0)
            {
                if (allowedPaymentTypes.Length == 1)
                    SelectedPaymentType = allowedPaymentTypes.FirstOrDefault();

                if (allowedPaymentTypes.Contains(PaymentType.Debit))
                    isDebitAllowed = true;
            }

            // In some cases the EMV transaction is immediately approved and no U01 response is returned
            if( asciiResponse.StartsWith(U01Command) == false )
            {
                //just confirm correct prefix and length
                if( response.Length < 5 )
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response len=" + response.Length);
                }

                // When the pad skips the U01 step, the response must be the C31 reply, which is
                // then parsed as TLV below.
                if( asciiResponse.StartsWith(C31Response) == false )
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response type=" + asciiResponse.Substring(0, C31Response.Length) );
                }
            }
            else
            {
                //if more than one aid in u01 response, check to see if debit is selected to select the debit aid (need to see selection screen)
                int timeout = 0;
                // Maps each AID hex string that may be offered to its label, "Debit" or "Credit";
                // insertion order decides the selection index used later.
                Dictionary<string, string> displayAids = new Dictionary<string, string>();
                // u01 may have multiple aids so get them from u01
                var u01Aids = GetAidFromU01( response );
                string AidSelected = "";
                int returnValue = 0;
                // An empty list here means the U01 payload held no readable AID segment, so the
                // card read cannot go on.
                if (u01Aids.Count == 0)
                {
                    //if the u01 response has no aid sent
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI U01 response missing AIDs len=" + response.Length);
                }

                // Debit AIDs are dropped when debit is not allowed, credit is required, or the
                // sale is credit only; credit AIDs are dropped when debit is required.
                for (int cnt = 0; cnt < u01Aids.Count; cnt++)           // check in the reponse returned by pp
                {
                    bool debitAid = EmvUtility.IsDebitAid(u01Aids[cnt]);
                    if (debitAid)
                    {
                        if (!isDebitAllowed || SelectedPaymentType == PaymentType.Credit || isCreditOnly)       // if transaction is NON-PIN Debit or Credit then do not display debit aids
                            continue;
                    }
                    else
                    {
                        if (SelectedPaymentType == PaymentType.Debit)       // if transaction is PIN Debit then do not display credit aids
                            continue;
                    }
                    // Dictionary.Add throws if the same AID appears twice in the U01 list.
                    displayAids.Add(u01Aids[cnt], debitAid ? "Debit" : "Credit");
                }

                // When a payment type was required but none of the card's AIDs match it, the pad
                // is cancelled, the unsupported-type message is shown for two seconds, and the
                // card is flagged for removal before a NotAllowed error is thrown. With no
                // required type, an empty list falls through to letting the pad choose.
                if (displayAids.Count == 0 && SelectedPaymentType != PaymentType.None)
                {
                    CancelRequest request2 = new CancelRequest(true, false);
                    response = await this.WriteReadPacketAsync(request2.CreateRequestString(), 1000).ConfigureAwait(false);
                    this.DisplayTimedMessageAsync(unSupportedPaymentTypeMsg, 2000, false).GetAwaiter().GetResult();
                    // This flag is set before the throw, so the card-removal wait is requested
                    // only on this path.
                    this.WaitForCardToBeRemoved = true;
                    throw new PinPadException(TransactionFlowStatus.NotAllowed, ExceptionMessages.ConfigurationNotAllowsPaymentTypes);
                }
                else if (u01Aids.Count == 2 && IsDisplayCustomAidScreen && displayAids.Count > 1)                // if both and aids for debit and credit are selected on PP - (SELECTIVE SCENARIO)
                {
                    //if cashback is requested and a debit aid is present then select the debit aid automatically

                    GetSelectionBeginningEventArgs eventArguments = new GetSelectionBeginningEventArgs(BeginningEventAction.Continue)
                    {
                        Prompt = "Select Payment Type",
                        Selections = displayAids.Values.ToArray()
                    };
                    try
                    {
                        // When cashback is requested, a debit AID is picked without asking,
                        // because the debit label is among those offered.
                        if (requestedCashbackAmount > 0 && displayAids.ContainsValue("Debit"))      
                        {
                            AidSelected = displayAids.FirstOrDefault(x => x.Value.Contains("Debit")).Key;     // select the first debit key aid from the queue
                        }
                        else
                        {
                            // GetSelectionAsync returns an index into the labels array; Keys and
                            // Values of one dictionary enumerate in matching order, so the same
                            // index picks the AID.
                            returnValue = this.GetSelectionAsync(eventArguments).GetAwaiter().GetResult();
                            // select the aid the user has selected
                            AidSelected = displayAids.Keys.ToArray()[returnValue];
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failed or timed-out selection cancels the pending U01, shows the
                        // localized "Cancelled" text for two seconds, and throws a
                        // CardEntryException whose status is Timeout for a TimeoutException and
                        // Cancelled otherwise.
                        CancelRequest request2 = new CancelRequest(true, false);
                        await this.WritePacketAsync(request2.CreateRequestString()).ConfigureAwait(false);
                        this.PinPadPromptMessagesLocalized = new PinPadPromptMessagesLocalized(CultureInfo);
                        await pinPadDisplay.DisplayTextAsync(this.PinPadPromptMessagesLocalized.Cancelled, 2000, this.RequestGuid);


                        string message = exception.Message;
                        PinPadErrorCode status = PinPadErrorCode.Cancelled;
                        if (exception is TimeoutException)
                        {
                            message = ErrorMessages.NoSelectionMade;
                            status = PinPadErrorCode.Timeout;
                        }

                        throw new CardEntryException(status, message + " : VerifoneXPI C30", TransactionDataEntryModeDto.Unknown);
                    }
                }

                // Reached when no selection was made above, either because the selection screen
                // did not apply or because it returned no AID.
                if (string.IsNullOrEmpty(AidSelected))      // if auto select - (NON-SELECTIVE SCENARIO) - cases below
                {
                    // With exactly one eligible AID, it is chosen only when a payment type list
                    // was given, debit is not allowed, or the sale is credit only; returnValue is
                    // still 0 here, so index 0 is the sole entry. Otherwise AidSelected stays
                    // empty and the pad picks.
                    if (displayAids.Count > 0 && displayAids.Count == 1)
                    {
                        // select the single aid when a payment type is requested, debit is not allowed or credit only is set
                        if ((allowedPaymentTypes != null || !isDebitAllowed) || isCreditOnly)
                            AidSelected = displayAids.Keys.ToArray()[returnValue];
                    }
                }

                using (MemoryStream reqStream = new MemoryStream())                     // builds the aids (debit or credit) packet to send to the pp as per index or one aid
                {
                    // When several AIDs are eligible, none was picked and a payment type list or
                    // credit-only mode applies, every eligible AID is sent back so the pad shows
                    // its own selection among them.
                    if (displayAids.Count > 1 && string.IsNullOrEmpty(AidSelected) && (allowedPaymentTypes != null || isCreditOnly))           // (SELECTIVE SCENARIO) - cases below
                    {
                        // Here the timeout holds the total byte size of all AID wrappers; it is
                        // written as the leading length byte of the list and also added to the
                        // read timeout below.
                        timeout = GetTotalAidLength(displayAids);

                        byte[] U01CommandByte = Encoding.ASCII.GetBytes(U01Command);
                        int Index = 0;
                        foreach (var displayAid in displayAids)
                        {
                            var u01SelectedAidLength = displayAid.Key.Length / 2;
                            var u01Tag4FLength = u01SelectedAidLength + 2;
                            // Each entry is the AID wrapped as 4F then C1 with their lengths; only
                            // the first entry is prefixed with the total length computed above.
                            string U01SelectedAIDCommand = string.Format("{3}C1{2}4F{1}{0}", displayAid.Key, u01SelectedAidLength.IntToHex(1), u01Tag4FLength.IntToHex(1), Index == 0 ? timeout.IntToHex(1) : string.Empty);

                            // The ASCII U01 command is written once, before the first AID entry.
                            if (Index == 0)
                            {
                                await reqStream.WriteAsync(U01CommandByte, 0, U01CommandByte.Length).ConfigureAwait(false);
                            }

                            U01CommandByte = U01SelectedAIDCommand.HexToByteArray();
                            await reqStream.WriteAsync(U01CommandByte, 0, U01CommandByte.Length).ConfigureAwait(false);
                            Index++;
                        }
                    }
                    else
                    {
                        var u01AidLength = string.Empty;
                        // An empty AID sends a single zero length byte after U01, which leaves the
                        // choice to the pad, and the extra wait is half of NonUserInputTimeout.
                        if (string.IsNullOrEmpty(AidSelected))                                                                          // if auto select let the pin pad choose the aid (NON-SELECTIVE SCENARIO)
                        {
                            u01AidLength = "00";
                            timeout = NonUserInputTimeout / 2;
                        }
                        else                                                                                                            // builds the aid string to send to the pin pad
                        {
                            // For a 7-byte AID (14 hex characters) the lengths are 7 for the AID,
                            // 9 for the 4F wrapper and 11 for the outer C1 wrapper, which leads
                            // the string.
                            var u01SelectedAidLength = AidSelected.Length / 2;
                            var u01Tag4FLength = u01SelectedAidLength + 2;
                            var u01TagC1Length = u01SelectedAidLength + 4;
                            u01AidLength = string.Format("{3}C1{2}4F{1}{0}", AidSelected, u01SelectedAidLength.IntToHex(1), u01Tag4FLength.IntToHex(1), u01TagC1Length.IntToHex(1));
                        }

                        byte[] U01CommandBytes = Encoding.ASCII.GetBytes(U01Command);
                        await reqStream.WriteAsync(U01CommandBytes, 0, U01CommandBytes.Length).ConfigureAwait(false);

                        U01CommandBytes = u01AidLength.HexToByteArray();
                        await reqStream.WriteAsync(U01CommandBytes, 0, U01CommandBytes.Length).ConfigureAwait(false);
                    }

                    request = reqStream.ToArray();
                }

                // The wait is the user-input timeout plus the extra value set by the branch above.
                response = await this.WriteReadPacketAsync(request, PinPadUserInputTimeout + timeout).ConfigureAwait(false);
                asciiResponse = response.ToAsciiString();
            }
            // The response code is read before the length checks and is later passed on when the
            // entry mode has to be fetched from the card.
            var responseCode = this.CheckCxxResponseCode( response );

            if (response.Length < 7)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response missing length len=" + response.Length);
            }
            // Payload length is a big-endian 16-bit value in bytes 5 and 6, e.g. 0x01 and 0x2C
            // give 300.
            var payloadLength = ( response[ 5 ] << 8 ) | response[ 6 ];
            if (payloadLength <= 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI C30 response invalid payload length len=" + payloadLength);
            }

            // TLV data starts after the command, the status field and the two-byte length, so both
            // fixed fields are skipped before parsing payloadLength bytes.
            var tags = TlvUtility.ParseTlvData( response, C30Command.Length + sizeof(ushort) + sizeof(ushort), payloadLength );


            // When 9F39 is missing, the entry mode is fetched separately and stored in the tag
            // collection, so the lookup below does not fail.
            if (!tags.ContainsKey(Tag9F39))           // add tag in tlv collection if not present to avoid exception in tag collection
            {
                await this.GetIccCardPointOfServiceEntryModeFromCardAsync(responseCode, tags).ConfigureAwait(false);
            }

            var entryMode = GetIccCardPointOfServiceEntryModeFromTags(tags);

            CardData cardData;
            // Each supported entry mode has its own reader over the same tag set; any other mode,
            // such as a contactless mode that is not allowed, ends in the default error.
            switch (entryMode)
            {
                case PointOfServiceEntryMode.ChipCard:
                    cardData = await this.GetIccCardChipCardDataAsync(tags).ConfigureAwait(false);
                    break;
                case PointOfServiceEntryMode.MagneticStripeIntact:
                    cardData = await this.GetIccCardMagneticStripeDataAsync(tags).ConfigureAwait(false);
                    break;
                case PointOfServiceEntryMode.ContactlessMagneticStripe:
                    cardData = await this.GetIccCardContactlessMagneticStripeDataAsync(tags).ConfigureAwait(false);
                    break;
                case PointOfServiceEntryMode.ContactlessChipCard:
                    cardData = await this.GetContactlessIccCardChipCardDataAsync(tags).ConfigureAwait(false);
                    break;
                default:
                    // The error text carries the first byte of 9F39 as two hex digits so the
                    // rejected mode can be seen in logs.
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.EmvContactlessNotAllowed + " :  VerifoneXPI C30 entry mode m=" + tags[Tag9F39][0].ToString("X2"));
            }
            return cardData;
        }

        #endregion IPinPad implementation

        #region VeriFoneXpiPinPad specific



        /// <summary>
        /// Sends a D32 request that sets or clears the idle prompt, and succeeds only when the
        /// reply echoes D32 followed by status "00".
        /// </summary>
        protected virtual async Task SetGetIccCardDataPrompts(string[] prompts)
        {
            StringBuilder request = new StringBuilder(D32Command);
            request.Append(PinPadTransport.StringFs);

            // A null or empty prompt array resets the prompt and tone settings to their defaults
            // instead of showing text.
            if (prompts == null ||
                prompts.Length == 0)
            {
                //if no prompts, used default prompt/tone settings
                RequestDefaultPromptsAndClearSettings(request);
            }
            else
            {
                //else provide prompt to display
                RequestPromptsWithNewSettings(request, prompts);
            }

            // No user is involved in this exchange, so the shorter non-user timeout applies.
            var response = await WriteReadPacketAsync(request.ToString(), NonUserInputTimeout).ConfigureAwait(false);

            //there isn't really any useful data in the D32 response, just knowing success or failure
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D32 response is null");
            }

            //just confirm correct prefix and length
            if (response.Length < 5)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D32 response len=" + response.Length);
            }

            string asciiResponse = response.ToAsciiString();

            // The reply must echo the D32 command; its payload is not used beyond the status
            // check.
            if (asciiResponse.StartsWith(D32Command) == false)
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + " : VerifoneFA D32 response type=" + asciiResponse.Substring(0, D32Command.Length));
            }

            const int sizeOfStatusCode = 2;
            // The two characters right after the echoed command are the status, and anything other
            // than "00" is an error.
            if (asciiResponse.Substring(D32Command.Length, sizeOfStatusCode) != "00")
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA D32 response returnValue=" + asciiResponse.Substring(D32Command.Length, sizeOfStatusCode));
            }
        }

        /// <summary>
        /// Fills every D32 field with "0", each followed by a field separator, which requests the
        /// default prompt behaviour.
        /// </summary>
        private void RequestDefaultPromptsAndClearSettings(StringBuilder request)
        {
            //dsr
            request.Append("0");
            request.Append(PinPadTransport.StringFs);

            //display choice
            request.Append("0");
            request.Append(PinPadTransport.StringFs);

            //beeper on
            request.Append("0");
            request.Append(PinPadTransport.StringFs);

            //no prompt number
            request.Append("0");
            request.Append(PinPadTransport.StringFs);

            //no text to print
            request.Append("0");
            request.Append(PinPadTransport.StringFs);
        }

        /// <summary>
        /// Sets the first field to "1" so the text is shown; only prompts[0] is used, it is
        /// appended straight after the prompt number with no separator, and the last field has no
        /// trailing separator.
        /// </summary>
        private void RequestPromptsWithNewSettings(StringBuilder request, string[] prompts)
        {
            //dsr
            request.Append("1");
            request.Append(PinPadTransport.StringFs);

            //display choice
            request.Append("0");
            request.Append(PinPadTransport.StringFs);

            //beeper on
            request.Append("0");
            request.Append(PinPadTransport.StringFs);

            //no prompt number
            request.Append("0");
            //text to print / display
            request.Append(prompts[0]);
            request.Append(PinPadTransport.StringFs);

            //no paper print needed (dsr handles it)
            request.Append("0");
        }

        /// <summary>
        /// Sends the same D32 field layout as the custom-prompt path built in one string, except
        /// that the last field is "1".
        /// </summary>
        protected async Task DisplayAmount(string promptMessage)
        {
            // The prompt text follows the fourth "0" with no separator, matching the prompt layout
            // built for D32 above.
            string request = D32Command + PinPadTransport.StringFs + "1" + PinPadTransport.StringFs + "0" + PinPadTransport.StringFs + "0" + PinPadTransport.StringFs + "0" + promptMessage + PinPadTransport.StringFs + "1";

            var response = await WriteReadPacketAsync(request, NonUserInputTimeout).ConfigureAwait(false);

            //there isn't really any useful data in the D32 response, just knowing success or failure
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D32 response is null");
            }

            //just confirm correct prefix and length
            if (response.Length < 5)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI D32 response len=" + response.Length);
            }

            string asciiResponse = response.ToAsciiString();

            if (asciiResponse.StartsWith(D32Command) == false)
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + " : VerifoneFA D32 response type=" + asciiResponse.Substring(0, D32Command.Length));
            }

            const int sizeOfStatusCode = 2;
            // The status check is the same as in the prompt setup: two characters after the echoed
            // command must read "00".
            if (asciiResponse.Substring(D32Command.Length, sizeOfStatusCode) != "00")
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA D32 response returnValue=" + asciiResponse.Substring(D32Command.Length, sizeOfStatusCode));
            }
        }

        //This function is to extract different AID present in the card 
        private static List<string> GetAidFromU01( byte[] response )
        {
            // The response is handled as a hex string, so every byte becomes two characters and
            // all offsets below count hex digits.
            string asciiResponse = response.ToHexString();
            int cutResponseFrom = 10;
            string tag4FString = "4F";
            if (asciiResponse.Length > cutResponseFrom)
            {
                // Dropping the first 10 hex characters skips the first five bytes of the response,
                // including the command.
                asciiResponse = asciiResponse.Substring(cutResponseFrom, asciiResponse.Length - cutResponseFrom);
            }
            // Each segment after the first starts right after a "4F" pair, so its first two hex
            // characters should be the AID length.
            var lstItems = asciiResponse.Split(new[] { tag4FString }, StringSplitOptions.None);         // splits the response on the basis of the tag 4F
            // No "4F" pair at all means no AID can be read, and the method throws instead of
            // returning an empty list.
            if (lstItems.Length <= 1)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Card doesn't contain AID");
            }

            // Two hex characters hold the one-byte length that comes before each AID value.
            int index = 2;      //index 0 is the EMVPinPadResult tag (actionS20Response) so skip tag data
            List<string> aids = new List<string>();
            for (int i = 0; i < lstItems.Length; i++)
            {
                if (i == 0)
                {
                    Log.Info(string.Format("{0} aids found on card ",lstItems.Length-1));
                    continue;
                }
                // Segments too short for a length byte, or shorter than the length they claim, are
                // skipped without an error.
                if (lstItems[i].Length < index)
                    continue;
                string aidData = lstItems[i].Substring(0, index);
                int dataToRead;
                // The length is parsed as hex; a failed parse gives 0 and the segment
                // is skipped.
                int.TryParse(aidData, NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out dataToRead);
                // The length counts bytes and each byte takes two hex characters, e.g. "07" reads
                // 14 characters of AID.
                var dataLength = dataToRead * 2;
                if (dataLength == 0 || lstItems[i].Length < index + dataLength)
                {
                    continue;
                }
                var aid = lstItems[i].Substring(index, dataLength);
                Log.Info(string.Format("Aid {0} on card: {1}", i,aid));
                aids.Add(aid);
            }

            return aids;
        }
        /// <summary>
        /// Sums the encoded size of each AID wrapped first as 4F and then as C1, matching the
        /// entries built for the U01 list.
        /// </summary>
        private static int GetTotalAidLength(Dictionary<string, string> displayAids)
        {
            int totalAidLength = 0;
            foreach (var aid in displayAids)
            {
                var aidByte = aid.Key.HexToByteArray();
                var tag4FByte = TlvUtility.GetTlvBytes(Tag4F, aidByte);
                var tagC1Byte = TlvUtility.GetTlvBytes(TagC1, tag4FByte);

                // With one-byte tag and length fields a 7-byte AID adds 11 bytes (9 for the 4F
                // wrapper plus 2), so two such AIDs total 22.
                totalAidLength += tagC1Byte.Length;
            }

            return totalAidLength;
        }

        #endregion VeriFoneXpiPinPad specific
    }
}
