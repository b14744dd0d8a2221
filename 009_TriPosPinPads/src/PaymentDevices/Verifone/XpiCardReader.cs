/*
 * Reads payment card data from a Verifone XPI pin pad and tracks whether a card is still inserted.
 * GetCardDataAsync picks one entry path from the allowed entry methods: a chip read through the
 * parent device's chip reader, a swipe-only S16 exchange after an EMV fallback, an S20
 * swipe-or-tap exchange, or keyed entry through the parent's keypad. A chip read that asks for
 * another tap, swipe or insert, or a cancel during S20, can switch to keyed entry. Swiped and
 * tapped track data go through the encrypted card data extractor before being returned. Card
 * presence is polled with I05, removal is prompted with I02, and RequestGuid tags the log lines
 * and response checks.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    /// <summary>
    /// Sends commands through the inherited transport methods; parentDevice supplies the chip
    /// reader and keypad, which are used only when it implements IChipReaderCapable or
    /// IKeypadCapable.
    /// </summary>
    public class XpiCardReader : TransportDevice, ICardReader
    {
        /// <summary>
        /// Passed to every Log call and ResponseMessageS20 check so device errors can be tied to
        /// one request.
        /// </summary>
        public Guid RequestGuid { get; set; }
        /// <summary>
        /// Must be true, together with the ContactIcc bit in the allowed methods, before a chip
        /// read is tried; when false, the request goes to the fallback, swipe or keyed paths
        /// instead.
        /// </summary>
        public bool IsEmvEnabled { get; set; }
        /// <summary>
        /// Must be true, together with the Keyed bit, before any path switches to the keypad.
        /// </summary>
        public bool IsKeyedEntryEnabled { get; set; }

        protected readonly IEncryptedCardDataExtractor encryptedCardDataExtractor;
        protected readonly PaymentDevice parentDevice;

        private const string S20Command = "S20";

        private const string I02Command = "I02";
        private const string I02Success = "0";

        private const string I05Command = "I05";
        private const string I05CardPresent = "1";
        private const string I05ResponseValueLength = "1";

        /// <summary>
        /// An I05 reply needs the three-letter echo plus one status character, e.g. I051, or it is
        /// treated as no card present.
        /// </summary>
        private const int I05MinimumResponseLength = 4;//Command Type(3) + Response Value(1)

        private const int I02MinimumResponseLength = 4;//Command Type(3) + Response Value(1)

        /// <summary>
        /// When true, RemoveCardAsync polls until the card is pulled, for up to 75 seconds; when
        /// false it only reports the current presence.
        /// </summary>
        public bool WaitForCardToBeRemoved { get; set; }

        private const string S16Command = "S16";

        /// <summary>
        /// Compared with the whole S16 reply rather than its prefix, so only a bare 01 is reported
        /// as a bad card read.
        /// </summary>
        private const string CxxCardBadSwipe = "01";

        private const string XpiLanguageCodeEnglish = "0";
        private const string XpiLanguageCodeFrench = "1";

        /// <summary>
        /// An S16 reply needs at least the two-digit status code that the prefix checks below
        /// compare.
        /// </summary>
        private const int S16MinimumResponseLength = 2;
        private const string S16Success = "00";
        private const string S16Timeout = "02";
        private const string S16CancelKey = "03";
        private string S16ClearKey = "04";

        // parent UserInputTimeout = 60000; => convert to 60 * 1000
        // S20 in Xpi Base Driver Client Programmers Manual says: 002 to 255 (2 to 255 seconds)
        // 255 s -> 255000
        private const int UserInputWithFixedSixtySecondTimeout = 75000;

        protected int UserInputTimeoutSplitter = 1000;

        public bool IsEmvAllowed(CardDataEntryMethods allowedEntryMethods)
        {
            // A bitwise test of the flag set: with IsEmvEnabled true, Swiped | ContactIcc passes,
            // and Swiped alone fails whatever the flag is.
            return IsEmvEnabled && ((allowedEntryMethods & CardDataEntryMethods.ContactIcc) == CardDataEntryMethods.ContactIcc);
        }

        public bool IsSwipedAllowed(CardDataEntryMethods allowedEntryMethods)
        {
            // Unlike chip and keyed entry, swipe needs no enable flag, only the Swiped bit.
            return ((allowedEntryMethods & CardDataEntryMethods.Swiped) == CardDataEntryMethods.Swiped);
        }

        public bool IsKeyedEntryAllowed(CardDataEntryMethods allowedEntryMethods)
        {
            return IsKeyedEntryEnabled && ((allowedEntryMethods & CardDataEntryMethods.Keyed) == CardDataEntryMethods.Keyed);
        }

        public XpiCardReader(PaymentDevice paymentDevice, IEncryptedCardDataExtractor iEncryptedCardDataExtractor, IPinPadTransport transport, IPacketValidator packetValidator, Guid requestGuid)
            :base(transport, packetValidator, null)
        {
            encryptedCardDataExtractor = iEncryptedCardDataExtractor;
            parentDevice = paymentDevice;
            RequestGuid = requestGuid;
        }

        /// <summary>
        /// Wraps the plain arguments in event args with no prompt, no amount display and a zero
        /// amount, so both overloads share one dispatch.
        /// </summary>
        public async Task<CardData> GetCardDataAsync(TransactionType transactionType, CardDataEntryMethods allowedEntryMethods)
        {            
            return await GetCardDataAsync(new GetCardEntryBeginningEventArgs(BeginningEvents.BeginningEventAction.Continue)
            {
                TransactionType = transactionType,
                AllowedEntryMethods = allowedEntryMethods,
                Prompt = null,
                DisplayTransactionAmount = false,
                PurchaseAmount = 0.00m
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Tries the entry paths in a fixed priority and runs only the first that applies; if none
        /// applies, the result is null.
        /// </summary>
        public async Task<CardData> GetCardDataAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            CardData cardData = null;

            if (IsEmvAllowed(getCardEntryBeginningEventArgs.AllowedEntryMethods))
            {
                cardData = await GetIccCardDataAsync(getCardEntryBeginningEventArgs.TransactionType, getCardEntryBeginningEventArgs.AllowedEntryMethods, getCardEntryBeginningEventArgs.Prompt, getCardEntryBeginningEventArgs.DisplayTransactionAmount, getCardEntryBeginningEventArgs.PurchaseAmount).ConfigureAwait(false);
            }
            // handle EMV failing on the first insert since they
            // didn't specify to fall back in the initial prompt
            else if (getCardEntryBeginningEventArgs.IsEmvFallback)
            {
                // Reached only when EMV is not allowed for this call. The flag is cleared before
                // the S16 read, so a later call with the same args takes the normal dispatch
                // instead of forcing swipe-only again.
                getCardEntryBeginningEventArgs.IsEmvFallback = false;
                cardData = await GetSwipedOnlyCardEntryAsync(getCardEntryBeginningEventArgs).ConfigureAwait(false);

            }
            else if (IsSwipedAllowed(getCardEntryBeginningEventArgs.AllowedEntryMethods))
            {
                // S20 accepts a swipe or a tap, and a cancel there can continue into keyed entry.
                cardData = await GetSwipedCardDataAsync(getCardEntryBeginningEventArgs.AllowedEntryMethods).ConfigureAwait(false);
            }
            else if (IsKeyedEntryAllowed(getCardEntryBeginningEventArgs.AllowedEntryMethods))
            {
                cardData = await GetKeyedCardEntryAsync().ConfigureAwait(false);
            }

            return cardData;
        }

        /// <summary>
        /// The request is built as S16, a language digit, then FS-separated fields, e.g. English
        /// gives S160&lt;FS&gt;0002&lt;FS&gt;0&lt;FS&gt;0&lt;FS&gt;075.
        /// </summary>
        protected async Task<CardData> GetSwipedOnlyCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            StringBuilder request = new StringBuilder(S16Command);
            
            switch (getCardEntryBeginningEventArgs.LanguageCode)
            {
                case LanguageCode.French:
                    request.Append(XpiLanguageCodeFrench);
                    break;

                default:
                    request.Append(XpiLanguageCodeEnglish);
                    break;
            }

            request.Append(PinPadTransport.StringFs);

            // Not displayed
            request.Append("0"); //Field 1 	Lines 1 to 3
            request.Append("0"); //Field 2 	Line 4
            request.Append("0"); //Field 3 	Function keys 
            request.Append("2"); //Field 4 	Card types to accept

            request.Append(PinPadTransport.StringFs);

            // MSR
            request.Append("0");

            request.Append(PinPadTransport.StringFs);

            // End of request
            request.Append("0");

            request.Append(PinPadTransport.StringFs);

            request.AppendFormat("{0:D3}", UserInputWithFixedSixtySecondTimeout / 1000);

            // The device gets 75 seconds to wait for the card, and the read waits the same 75000
            // ms.
            var S16Buffer = await WriteReadPacketAsync(request.ToString(), UserInputWithFixedSixtySecondTimeout).ConfigureAwait(false);

            if (S16Buffer == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 response is null");
            }

            if (S16Buffer.Length < S16MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 invalid response length l=" + S16Buffer.Length);
                
            }

            var S16ResponseCode = S16Buffer.ToAsciiString();

            // The checks run in order: cancel and clear, then the exact bad-swipe code, then
            // timeout. Anything else not starting with 00 is a general error that carries its
            // first two characters.
            if (S16ResponseCode.StartsWith(S16CancelKey) || S16ResponseCode.StartsWith(S16ClearKey))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S16 cancelled response");
            }

            if (S16ResponseCode == CxxCardBadSwipe)
            {
                throw new PinPadException(PinPadErrorCode.BadCard, $"{ErrorMessages.InvalidCardRead} : VeriFoneXPI S16 response code {S16ResponseCode.Substring(0,2)}");
                
            }

            if (S16ResponseCode.StartsWith(S16Timeout))
            {
                throw new PinPadException(PinPadErrorCode.Timeout, $"{ErrorMessages.TransactionTimeout} : VerifoneXPI S16");
            }

            if (!S16ResponseCode.StartsWith(S16Success))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 error response e=" + S16ResponseCode.Substring(0,2));
            }

            // Field 1 becomes Track3, and field 2 holds Track2 and Track1 joined by a dot, each
            // losing two leading characters; e.g. a field 2 of xx123.yyABC gives Track2 123 and
            // Track1 ABC.
            var S16Fields = S16ResponseCode.Split(ControlChars.FS);
            var S16SwipedCardData = new SwipedCardData()
            {
                Track1 = S16Fields[2].Split(".")[1].Substring(2),
                Track2 = S16Fields[2].Split(".")[0].Substring(2),
                Track3 = S16Fields[1],
            };

            // The extractor must return swipe data here; any other card data type becomes an
            // error.
            var encrypted = await encryptedCardDataExtractor.GetEncryptedCardDataAsync(S16SwipedCardData).ConfigureAwait(false);

            if (!(encrypted is SwipedCardData))
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S16 error value is not swipe card data");
            }

            return encrypted;
        }

        /// <summary>
        /// Hands the read to the parent's chip reader and returns null if the parent has none.
        /// </summary>
        private async Task<CardData> GetIccCardDataAsync(TransactionType transactionType, CardDataEntryMethods allowedEntryMethods, string CardEntryPrompt, bool isDisplayTransactionAmount, decimal purchaseAmount = 0.00m)
        {
            CardData cardData = null;

            try
            {
                // I know this is ugly - this is because the ICardReader is only supported when we are ChipReaderCapable
                // which is something we did not wire trigger
                if (parentDevice is IChipReaderCapable)
                {
                    cardData = await ((IChipReaderCapable)parentDevice).ChipReader.GetCardDataAsync(transactionType, CardEntryPrompt, isDisplayTransactionAmount, purchaseAmount).ConfigureAwait(false);
                }
            }
            catch (PinPadException ex)
            {
                // Only a request to tap, swipe or insert again is handled here. Any other
                // PinPadException propagates with its original stack, because throw; rethrows it.
                if (ex.Status != TransactionFlowStatus.AskUserToTapSwipeOrInsertCard)
                {
                    throw;
                }

                // In the case of a fallback where the reader returns AskUserToTapSwipeOrInsertCard, we check if the keyed entry is allowed, if it is
                // we call xpi native keyed entry with GetKeyedCardEntryAsync, otherwise re-throw the caught PinPadException.
                if (IsKeyedEntryAllowed(allowedEntryMethods))
                {
                    cardData = await GetKeyedCardEntryAsync().ConfigureAwait(false);
                }
                else
                {
                    throw;
                }
            }

            return cardData;
        }

        private async Task<CardData> GetSwipedCardDataAsync(CardDataEntryMethods allowedEntryMethods)
        {
            // The length and timeout checks on the S20 reply run before the cancel test below.
            var ppResponseMessageS20 = await GetResponseToS20CommandMessageAsync().ConfigureAwait(false);
            ppResponseMessageS20.ThrowIfInvalidResponseLength(RequestGuid);
            ppResponseMessageS20.ThrowIfTimout(RequestGuid);

            // cancelled
            if (ppResponseMessageS20.UserCancelled(RequestGuid) && !IsKeyedEntryAllowed(allowedEntryMethods))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, $"VerifoneXPI S20 cancelled response");
            }

            CardData cardData;
            if (ppResponseMessageS20.UserCancelled(RequestGuid) && IsKeyedEntryAllowed(allowedEntryMethods))
            {
                cardData = await GetKeyedCardEntryAsync().ConfigureAwait(false);
            }
            else
            {
                cardData = await GetSwipedCardDataAsync(ppResponseMessageS20).ConfigureAwait(false);
            }

            return cardData;
        }

        private async Task<ResponseMessageS20> GetResponseToS20CommandMessageAsync()
        {
            // The seconds field comes from the inherited UserInputTimeout, e.g. 60000 ms becomes
            // S20060, while the read waits the fixed 75000 ms, so in that case the device's 60
            // seconds run out first.
            var receivedBytes = await WriteReadPacketWithChecksAsync(S20Command + ((int)(UserInputTimeout / 1000)).ToString("D3"), UserInputWithFixedSixtySecondTimeout).ConfigureAwait(false);
           
            return new ResponseMessageS20(receivedBytes);
        }

        /// <summary>
        /// After the failure and field-count checks, at most one of the swiped or tapped builders
        /// fills the card data, depending on ActionTaken. For any other action, null is passed to
        /// the extractor.
        /// </summary>
        private async Task<CardData> GetSwipedCardDataAsync(ResponseMessageS20 ppResponseMessageS20)
        {
            // see VeriFone Inc. Xpi Base Driver Client Programmer's Manual doc: xpi_7.12.0.pdf - Command Message S20
            ppResponseMessageS20.ThrowIfFailed(new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI S20 error response e={ppResponseMessageS20.ResponseCode}; Unable to read card"), RequestGuid);
            ppResponseMessageS20.ThrowIfInvalidFieldLength(new PinPadException(PinPadErrorCode.Error, $"VerifoneXPI S20 error response fields f={ppResponseMessageS20.Fields.Length}"), RequestGuid);

            var returnValue = SetCardDataIfActionWasSwiped(ppResponseMessageS20, null);
            returnValue = SetCardDataIfActionWasTapped(ppResponseMessageS20, returnValue);

            var cardData = await encryptedCardDataExtractor.GetEncryptedCardDataAsync(returnValue).ConfigureAwait(false); //Swipe and Tap all make up swiped card data
            return cardData;
        }

        private CardData SetCardDataIfActionWasTapped(ResponseMessageS20 ppResponseMessageS20, CardData returnValue)
        {
            if (ppResponseMessageS20.ActionTaken != ActionTaken.Tapped)
            {
                return returnValue;
            }

            // A tap uses the swipe field layout without Track3: field 0 minus its first two
            // characters is Track2, and field 1 is Track1.
            returnValue = new ContactlessMagneticStripeCardData()
            {
                Track1 = ppResponseMessageS20.Fields[1],
                Track2 = ppResponseMessageS20.Fields[0].Substring(2),
            };
            return returnValue;
        }

        private CardData SetCardDataIfActionWasSwiped(ResponseMessageS20 ppResponseMessageS20, CardData returnValue)
        {
            if (ppResponseMessageS20.ActionTaken != ActionTaken.Swiped)
            {
                return returnValue;
            }

            // In the swiped layout, field 0 minus two leading characters is Track2, field 1 is
            // Track1 and field 2 is Track3.
            returnValue = new SwipedCardData()
            {
                Track1 = ppResponseMessageS20.Fields[1],
                Track2 = ppResponseMessageS20.Fields[0].Substring(2),
                Track3 = ppResponseMessageS20.Fields[2]
            };

            return returnValue;
        }

        /// <summary>
        /// Overridable; returns null when the parent device has no keypad, and callers pass that on
        /// as no card data.
        /// </summary>
        protected virtual async Task<CardData> GetKeyedCardEntryAsync()
        {
            CardData cardData = null;
            if (parentDevice is IKeypadCapable)
            {
                cardData = await ((IKeypadCapable)parentDevice).Keypad.GetCardDataAsync().ConfigureAwait(false);
            }
            return cardData;
        }

        /// <summary>
        /// With WaitForCardToBeRemoved set, the result comes from the removal wait. Otherwise it is
        /// the current I05 presence, so true then means a card is still inserted.
        /// </summary>
        public async Task<bool> RemoveCardAsync()
        {
            if (WaitForCardToBeRemoved)
            {
                return await WaitForCardToBeRemovedAsync(UserInputWithFixedSixtySecondTimeout, true).ConfigureAwait(false);
            }

            return await IsCardInsertedAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns false at once when no card is present. Otherwise it polls I05 until the card is
        /// gone, which returns true, or until timeout milliseconds pass. Each poll that still sees
        /// a card sends I020, and the last valid I02 result is returned when time runs out.
        /// </summary>
        public async Task<bool> WaitForCardToBeRemovedAsync(int timeout, bool beep = true) //milliseconds
        {
            bool returnValue = false;
            var isCardPresent = await IsCardInsertedAsync().ConfigureAwait(false);
            if (!isCardPresent)
            {
   
                return false;
            }

            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // The clock is checked only between rounds, so one slow I05 or I02 exchange can
                // run past timeout.
                while (stopwatch.ElapsedMilliseconds <= timeout)
                {
                    var cardInserted = await IsCardInsertedAsync().ConfigureAwait(false);
                    if (cardInserted)
                    {
                        var I02Buffer = await WriteReadPacketAsync(I02Command + "0", UserInputTimeout).ConfigureAwait(false);

                        if (I02Buffer == null)
                        {
                            Log.Error("VerifoneXPI I02 response is null", RequestGuid);
                            // A bad I02 reply skips to the next round and leaves the last result
                            // unchanged.
                            continue;
                        }

                        if (I02Buffer.Length < I02MinimumResponseLength)
                        {
                            Log.Error("VerifoneXPI I02 response len=" + I02Buffer.Length, RequestGuid);
                            continue;                            
                        }

                        // Only the first four characters are decoded, e.g. I020 yields status 0,
                        // which counts as success.
                        var I02ResponseType = I02Buffer.ToAsciiString(0, I02Command.Length + I02Success.Length);

                        if (!I02ResponseType.StartsWith(I02Command))
                        {
                            Log.Error("VerifoneXPI I02 response type=" + I02ResponseType.Substring(0, I02Command.Length), RequestGuid);
                            continue;
                        }

                        var I02ResponseValue = I02ResponseType.Substring(I02Command.Length, I02Success.Length);

                        returnValue = I02ResponseValue == I02Success;
                        continue;
                    }

                    // Reached only when the poll sees no card, which ends the wait with true.
                    return true;
                }
            }
            catch (TimeoutException exception)
            {
                // A TimeoutException from the I02 exchange ends the wait with true, the same
                // result as removal.
                Log.Error("VerifoneXPI I02 timeout", exception, RequestGuid);
                return true;
            }

            return returnValue;
        }

        /// <summary>
        /// Sends I050 and reads the first four characters of the reply, e.g. I051 gives true and
        /// I050 false. Null, short or wrongly typed replies give false, but a TimeoutException
        /// gives true.
        /// </summary>
        public async Task<bool> IsCardInsertedAsync()
        {
            bool returnValue = false;
            try
            {
               
                // Calls transport.WriteReadPacketAsync directly rather than the inherited
                // WriteReadPacketAsync that the S16 and I02 exchanges use.
                var I05Buffer = await transport.WriteReadPacketAsync(I05Command + "0", UserInputTimeout).ConfigureAwait(false);

                if (I05Buffer == null)
                {
                    Log.Error("VerifoneXPI I05 response is null", RequestGuid);
                    return false;
                }

                if (I05Buffer.Length < I05MinimumResponseLength)
                {
                    Log.Error("VerifoneXPI I05 response len=" + I05Buffer.Length, RequestGuid);
                    return false;
                }

                var I05ResponseType = I05Buffer.ToAsciiString(0, I05Command.Length + I05ResponseValueLength.Length);

                if (!I05ResponseType.StartsWith(I05Command))
                {
                    Log.Error("VerifoneXPI I05 response type=" + I05ResponseType.Substring(0, I05Command.Length), RequestGuid);
                    return false;
                }

                var I05ResponseValue = I05ResponseType.Substring(I05Command.Length, I05ResponseValueLength.Length);

                returnValue = I05ResponseValue == I05CardPresent;
            }
            catch (TimeoutException exception)
            {
                Log.Error("VerifoneXPI I02 timeout", exception, RequestGuid);
                return true;
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the same result as IsCardInsertedAsync.
        /// </summary>
        public async Task<bool> CheckIfACardIsInsertedAsync()
        {
            return await IsCardInsertedAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Sends one I020 and returns true only for a valid I02 reply whose status digit is 0.
        /// Every failure, including any exception, is logged and gives false.
        /// </summary>
        public async Task<bool> WaitToRemoveCardAsync() //milliseconds
        {
            bool returnValue = false;
            try
            {

                var I02Buffer = await WriteReadPacketAsync(I02Command + "0", UserInputTimeout).ConfigureAwait(false);

                if (I02Buffer == null)
                {
                    Log.Error("VerifoneXPI I02 response is null", RequestGuid);
                    return returnValue;
                }

                if (I02Buffer.Length < I02MinimumResponseLength)
                {
                    Log.Error("VerifoneXPI I02 response len=" + I02Buffer.Length, RequestGuid);
                    return returnValue;
                }

                var I02ResponseType = I02Buffer.ToAsciiString(0, I02Command.Length + I02Success.Length);

                if (!I02ResponseType.StartsWith(I02Command))
                {
                    Log.Error("VerifoneXPI I02 response type=" + I02ResponseType.Substring(0, I02Command.Length), RequestGuid);
                    return returnValue;
                }

                var I02ResponseValue = I02ResponseType.Substring(I02Command.Length, I02Success.Length);

                returnValue = I02ResponseValue == I02Success;
                
            }
            catch (TimeoutException exception)
            {
                Log.Error("VerifoneXPI I02 timeout", exception, RequestGuid);
            }
            catch (Exception exception)
            {
                Log.Error("VerifoneXPI Wait on Remove Card Request ", exception);
            }

            return returnValue;

        }
    }
}
