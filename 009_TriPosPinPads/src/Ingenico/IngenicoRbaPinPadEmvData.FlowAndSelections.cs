/*
 * Runs the Ingenico RBA EMV message exchange that follows a card read, and the on-screen choice
 * prompts used during a sale. The EMV methods read and write "33.xx" packets through the transport
 * and send the host decision as a 33.04 message. They coordinate through the shared flags
 * _isAuthorizationConfirmedReceived and _isResumeEmvFlowToBeCalledLater and through SaveStateAsync
 * and RestoreStateAsync. RestoreAndClearStateEmvFlow begins by restoring state, so it relies on an
 * earlier save such as the one in ContactlessEmvResponse. Most prompt methods share one shape:
 * null event args become a Skip instance, only a Continue action reaches
 * ingenicoPinPadChoiceInput, and otherwise a default value comes back.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Ingenico
{
    public partial class IngenicoRbaPinPad : PinPad
    {
        /// <summary>
        /// Processes the EMV transaction asynchronous.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>The response.</returns>
        protected virtual async Task<byte[]> ContactlessEmvResponse(byte[] response, TransactionType transactionType, StringBuilder emvTags)
        {
            // Reads the next device packet with the user-input timeout, and its ASCII form decides
            // which path follows.
            response = await ReadPacketAsync(UserInputTimeout, true).ConfigureAwait(false);
            var messageType = response.ToAsciiString();
            // Only the first five characters, the message id such as "33.01", are logged, and a
            // null string is logged as NOTAGS.
            Log.Debug("Message type from Card read:" + (messageType ?? "NOTAGS").Substring(0, 5), RequestGuid);
            // Only the track-2-equivalent message is followed by a second read; any other packet
            // is returned as read and no state is saved.
            if (messageType.StartsWith(EmvTrack2EquivalentDataMessage))
            {
                //Authorization Request response
               response = await ReadPacketAsync(UserInputTimeout, true).ConfigureAwait(false);
               var emvAuthorizationRequest = response.ToAsciiString();

               // The second packet is expected to be the authorization request; when it is,
               // pre-read Credit and Void transactions get the 33.04 confirmation sent right away,
               // and other types send nothing here.
               if (emvAuthorizationRequest.StartsWith(EmvAuthorizationRequest))
               {
                   if (IsPreReadTransaction)
                   {
                       if (transactionType == TransactionType.Credit || transactionType == TransactionType.Void)
                       {
                           await HandleEmvAuthorizationConfirmationMessage();
                       }
                   }
               }

                // State is saved whenever the track-2 message arrived, even if the second packet
                // was not an authorization request.
                await SaveStateAsync().ConfigureAwait(false);
            }


            // The result is the last packet read: the first one when it was not track-2 data,
            // otherwise the second.
            return response;
        }

        /// <summary>
        /// Contactless EMV or ChipAndPin - Return Signs response for Authorization request
        /// </summary>
        /// <returns></returns>
        protected virtual byte[] GetEmvResponseWithTagsHandleAsynchronouslyReceivedPackets()
        {
            // Scans AsynchronousReceivedPackets and skips null entries; an authorization
            // confirmation response among them is taken to mean the card was pulled before data
            // was captured, so CardRemoved is thrown.
            foreach (byte[] packet in AsynchronousReceivedPackets)
            {
                if (packet != null)
                {
                    var msgType = packet.ToAsciiString();
                    if ((msgType ?? "").StartsWith(EmvAuthorizationConfirmationResponse))
                    {
                        throw new PinPadException(PinPadErrorCode.CardRemoved, "The cardholder removed the card before any data was obtained.");
                    }
                }
            }
            // Null means no confirmation response was found, which includes an empty collection.
            return null;
        }

        /// <summary>
        /// Finishes an EMV flow after the host decision. It restores saved state, sends 33.04 with
        /// tag 8A and waits for the suspend step. It then resumes the chip flow, either now or
        /// later, or resets the device for keyed and fallback entries.
        /// </summary>
        public override async Task RestoreAndClearStateEmvFlow(bool isApproved, TransactionType transactionType, TransactionDataEntryModeDto transactionDataEntryMode = 0)
        {
            await RestoreStateAsync().ConfigureAwait(false);


            // "33.04.0000" plus a field separator is the same prefix
            // HandleEmvAuthorizationConfirmationMessage sends; here the tag 8A value follows it.
            StringBuilder emvTags = new StringBuilder("33.04.0000" + PinPadTransport.StringFs);
            // Tag 8A is the EMV authorization response code: "00" is sent for an approval and "05"
            // for every decline.
            if (isApproved)
            {
                emvTags.Append("T8A:0002:a00");
            }
            else
            {
                emvTags.Append("T8A:0002:a05");
            }

            await WritePacketAsync(emvTags.ToString()).ConfigureAwait(false);

            byte[] response;
            // The reply is read with the user-input timeout and kept as text for the stand-alone
            // quick chip card-removed check below.
            response = await ReadPacketAsync(UserInputTimeout, true).ConfigureAwait(false);

            string emvResponseString05 = response.ToAsciiString();

            // The base WaitFor33EMVFlowSuspendedResponse finishes at once. If an override throws,
            // keyed or fallback Credit resets the device and returns, skipping every step below;
            // all other cases only log and carry on.
            try
            {
                //Card removal/emvresponse timeout suspend event step happens here
                await WaitFor33EMVFlowSuspendedResponse().ConfigureAwait(false);

            }
            catch (Exception ex)
            {
                if (transactionDataEntryMode == TransactionDataEntryModeDto.Keyed || transactionDataEntryMode == TransactionDataEntryModeDto.MagStripeFallback)
                {
                    if (transactionType == TransactionType.Credit)
                    {
                        await ResetAsync().ConfigureAwait(false);
                        return;
                    }
                }
                Log.Info("IngenicoRba or IngenicoUpp read suspend step from device. ", ex);
            }

            // In stand-alone quick chip mode, a card-removed code in the 33.04 reply is raised as
            // CardRemoved, but only after the suspend wait.
            if (IsStandAloneQuickChip)
            {
                if (emvResponseString05.Contains(ErrorResponseCodeCardRemoved))
                {
                    throw new PinPadException(PinPadErrorCode.CardRemoved, ErrorMessages.CardRemoved);
                }
            }


            // Chip entries mark the authorization as confirmed. When the device does not wait for
            // card removal, or runs quick chip, the resume is deferred by setting
            // _isResumeEmvFlowToBeCalledLater and saving state; otherwise the flow resumes now and
            // waits for the card to be pulled.
            if (!(transactionDataEntryMode == TransactionDataEntryModeDto.Keyed || transactionDataEntryMode == TransactionDataEntryModeDto.MagStripeFallback))
            {
                _isAuthorizationConfirmedReceived = true;
                if (!WaitForCardToBeRemoved || IsStandAloneQuickChip)
                {
                    _isResumeEmvFlowToBeCalledLater = true;
                    await SaveStateAsync().ConfigureAwait(false);
                }
                else
                {
                    await ResumeEmvAndSkipBuiltInScreens(UserInputTimeout, false).ConfigureAwait(false);
                }
            }
            else
            {
                // Keyed and fallback entries are flagged as contactless EMV, and Credit and Debit
                // also send the UPP resume tag "J".
                IsEmvContactlessTransaction = true;
                if (transactionDataEntryMode == TransactionDataEntryModeDto.Keyed || transactionDataEntryMode == TransactionDataEntryModeDto.MagStripeFallback)
                {
                    if (transactionType == TransactionType.Credit || transactionType == TransactionType.Debit)
                    {
                        await SetEmvTagDataToResumeEmvForUPP("J").ConfigureAwait(false);
                    }
                }
                // Keyed and fallback entries always end with a device reset here, whatever the
                // transaction type.
                await ResetAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Check device application version contains the latest version of Contactless-EMV Approval per the IngenicoRBA pin pad.
        /// Pass the input as Application version string and that should from Pin pad StatusResponse using Crimson.
        /// </summary>
        /// <returns></returns>
        public static bool CheckContactlessEmvCardEntry(string applicationVersionString)
        {
            //1. Try converting string to version ( for Bluepad)
            System.Version version;
            // Version.TryParse needs at least a major and a minor part. So "23.0.1" parses and
            // yields true (23 >= 23) and "22.9" yields false, while a lone "23" fails the parse
            // and falls through to Utilities.ApplicationVersion.
            if (System.Version.TryParse(applicationVersionString, out version))
            {
                return (version.Major >= 23);
            }

            //2. For IPP (converted to clean format double digit versions)
            var applicationVersion = new Utilities.ApplicationVersion(applicationVersionString);
            return (applicationVersion.MajorVersion >= 23);
        }

        /// <summary>
        /// Just awaits IsCardInsertedAsync and passes its result on; no waiting or polling happens
        /// here.
        /// </summary>
        public virtual async Task<bool> IsCardInsertedRemovedWaitAync()
        {
            bool isCardInserted = await IsCardInsertedAsync().ConfigureAwait(false);
            return isCardInserted;
        }

        protected virtual async Task WaitFor33EMVFlowSuspendedResponse()
        {
            // Completes at once in the base class; derived types can override it, and
            // RestoreAndClearStateEmvFlow catches whatever the override throws.
            await Task.FromResult(0);
        }


        /// <summary>
        /// Eftpos Emv AuthorizationConfirmation
        /// </summary>
        /// <returns></returns>
        public async Task HandleEmvAuthorizationConfirmationMessage()
        {
            // The pieces build "33.04.0000" plus a field separator with no tag data, and one reply
            // is read with the non-user timeout and discarded. The flag is set only after that
            // exchange returns, so a transport exception leaves it unchanged.
            var emvTags = new StringBuilder("33.04.");
            emvTags.Append("00");
            emvTags.Append("0");
            emvTags.Append("0");
            emvTags.Append(PinPadTransport.StringFs);

            await this.Transport.WriteReadPacketAsync(emvTags.ToString(), NonUserInputTimeout).ConfigureAwait(false);
            _isAuthorizationConfirmedReceived = true;
        }

        protected async Task ProcessTokenData(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs, EmvTag[] tags)
        {
            // Only types listed in TransactionTypesThatRequireAuthorizationRequest continue the
            // EMV flow here. They use zero total and other amounts, a Credit payment type and the
            // Topaz signature format, and the caller's tags are passed on as the requested tags.
            if (TransactionTypesThatRequireAuthorizationRequest.Contains(getCardEntryBeginningEventArgs.TransactionType))
            {
                var requestedTags = tags;
                var getSignatureEntryBeginningEventArgs = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Continue) { Format = SignatureFormat.Topaz };
                var continueEmvTransactionBeginningEventArgs = new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.Continue)
                {
                    TotalAmount = 0,
                    OtherAmount = 0,
                    RequestedTags = requestedTags,
                    PaymentType = PaymentType.Credit,
                    TransactionType = getCardEntryBeginningEventArgs.TransactionType
                };
                await this.ContinueEmvTransactionAsync(continueEmvTransactionBeginningEventArgs, getSignatureEntryBeginningEventArgs);

                //Apple Pay Phone X terminal, only need authorization confirmation here
                if (IsUppDevice())
                {
                    // On UPP devices, the resume tag "R" is sent after the continue call.
                    await SetEmvTagDataToResumeEmvForUPP("R").ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Resumes the EMV and not to use built in device screens.
        /// </summary>
        /// <param name="timeout"></param>
        /// <param name="beep"></param>
        /// <returns></returns>
        private async Task<bool> ResumeEmvAndSkipBuiltInScreens(int timeout, bool beep, bool IsCardRemovedAtDecisionScreen = false)
        {
            // Sends the "J" resume tag, sets isCardRemoveMethodCalledForFirstTime, then waits for
            // the chip card to be removed. Any exception from these steps is logged and returned
            // as false, so false covers both a failed step and a false result from
            // WaitForChipCardToBeRemovedAsync.
            try
            {
                await SetEmvTagDataToResumeEmv("J", IsCardRemovedAtDecisionScreen).ConfigureAwait(false);
                isCardRemoveMethodCalledForFirstTime = true;

                bool removedCard = await WaitForChipCardToBeRemovedAsync(timeout, beep).ConfigureAwait(false);

                return removedCard;
            }
            catch (Exception ex)
            {
                Log.Debug("ResumeEmvAndSkipBuiltInScreens: " + ex.ToString());
                return false;
            }

        }


        /// <summary>
        /// Get 3301 response if not already received.
        /// </summary>
        /// <param name="response"></param>
        /// <param name="request"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public async Task<byte[]> ReadFor3301Response(byte[] response, string request, int timeout = 500)
        {
            // Only a response that already starts with "33.01" triggers another read, with the
            // given timeout (500 by default), and that packet then goes through
            // CheckFor3301Response with the original request. Every exception is swallowed, so the
            // method returns the newest packet assigned before the failure, or the input
            // unchanged.
            try
            {
                    //If the read returns a success response then try to read 3301 response again 
                    //If the 3301 response is not available then continues exceuting.
                    if(response.ToAsciiString().StartsWith("33.01")) 
                    {
                     response = await Transport.ReadPacketAsync(timeout, true).ConfigureAwait(false);
                     response = await CheckFor3301Response(response, request).ConfigureAwait(false);
                    }
            }

            catch
            {
            }

            return response;
        }

        /// <summary>
        /// Displays the contactless limit exceeded form.
        /// </summary>
        protected virtual async Task DisplayContactlessLimitExceededForm()
        {
            // Does nothing in the base class; derived types can override it.
            await Task.FromResult(0);
        }


        protected async Task HandleSecond3311MessageAsync(string response)//This WaitAndHandle3311MessageAsync is to handle the secon 3311 message asynchronously which is asking to insert the card after removing it.
        {
            // Parses tag 4F out of the 3311 text. After "T4F", the text ":05:h0102030405…" splits
            // on ':' into "", "05" and "h0102030405…". "05" read as hex is 5 bytes, so
            // Substring(1, 10) skips the format letter and takes "0102030405".
            string[] splitMessage = response.Split("T4F");
            string[] indexItems = splitMessage[1].Split(':');
            string denyMessageIndex = indexItems[2].Substring(1, Convert.ToInt32(indexItems[1], 16) * 2);
            var emvTags = new StringBuilder("33.12." + "0000" + PinPadTransport.StringFs);
            // Echoes the value back in 33.12 as "T004F:0005:h0102030405"; the "00" prefix gives a
            // four-digit length only when the parsed length has two digits.
            emvTags.Append(string.Format("T004F:00{0}:h{1}", indexItems[1], denyMessageIndex));
            emvTags.Append(PinPadTransport.StringFs);
            byte[] message = await WriteReadPacketAsync(emvTags.ToString(), NonUserInputTimeout).ConfigureAwait(false);
            // A card-removed code anywhere in the 33.12 reply is raised as CardRemoved.
            if (message.ToAsciiString().Contains(ErrorResponseCodeCardRemoved))
            {
                throw new PinPadException(PinPadErrorCode.CardRemoved, "Error during card read, the card was removed prematurely");

            }
        }

        public override async Task<bool> GetWantCashbackAsync(GetWantCashbackBeginningEventArgs getWantCashbackBeginningEventArgs)
        {
            var returnValue = false;
            // Null args mean Skip, which returns false without showing anything.
            getWantCashbackBeginningEventArgs = getWantCashbackBeginningEventArgs ?? new GetWantCashbackBeginningEventArgs(BeginningEventAction.Skip);
            if (getWantCashbackBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await ingenicoPinPadChoiceInput.GetYesNoAsync(getWantCashbackBeginningEventArgs.Prompt).ConfigureAwait(false);
            }

            return returnValue;
        }

        public override async Task<decimal> GetCashbackSelectionAsync(GetCashbackSelectionBeginningEventArgs getCashbackSelectionBeginningEventArgs)
        {
            decimal returnValue = default(decimal);

            int maximumChoices = this.MaximumChoices;
            getCashbackSelectionBeginningEventArgs = getCashbackSelectionBeginningEventArgs ?? new GetCashbackSelectionBeginningEventArgs(BeginningEventAction.Skip);
            if (getCashbackSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // A Continue action requires at least one amount.
                if (getCashbackSelectionBeginningEventArgs.Amounts == null || getCashbackSelectionBeginningEventArgs.Amounts.Length == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Amounts null or empty.");
                }

                int choice;
                int amountsLength = getCashbackSelectionBeginningEventArgs.Amounts.Length;
                // With an Other button, at most MaximumChoices - 1 amounts are shown so the button
                // still fits: MaximumChoices 4 with 5 amounts gives 3 amounts plus Other. Without
                // the button, every amount is listed.
                if (getCashbackSelectionBeginningEventArgs.DisplayOtherButton && amountsLength >= maximumChoices)
                {
                    amountsLength = maximumChoices - 1;
                }

                NumberFormatInfo numberFormatInfo = TriPos.Shared.Common.CultureInfoUtility.Create(getCashbackSelectionBeginningEventArgs.CurrencyCode, getCashbackSelectionBeginningEventArgs.LanguageCode).NumberFormat;
                // Cashback labels are formatted as currency with no decimal places.
                numberFormatInfo.CurrencyDecimalDigits = 0;
                string[] cashbackPrompts = new string[amountsLength + (getCashbackSelectionBeginningEventArgs.DisplayOtherButton ? 1 : 0)];
                for (int i = 0; i < amountsLength; i++)
                {
                    cashbackPrompts[i] = getCashbackSelectionBeginningEventArgs.Amounts[i].ToString("C", numberFormatInfo);
                }

                int otherIndex = -1;
                if (getCashbackSelectionBeginningEventArgs.DisplayOtherButton)
                {
                    // Other always takes the last slot; without it, otherIndex stays -1 and the
                    // chosen index goes straight into Amounts.
                    otherIndex = cashbackPrompts.Length - 1;
                    cashbackPrompts[otherIndex] = getCashbackSelectionBeginningEventArgs.OtherButtonText;
                }

                choice = await ingenicoPinPadChoiceInput.GetChoiceAsync(getCashbackSelectionBeginningEventArgs.Prompt, cashbackPrompts, this.MaximumChoices).ConfigureAwait(false);
                // Choosing Other asks for a typed amount through GetCashbackEntryAsync; any other
                // index selects from Amounts, which lines up with the labels because both use the
                // same order.
                returnValue = (choice == otherIndex) ? await GetCashbackEntryAsync(getCashbackSelectionBeginningEventArgs).ConfigureAwait(false) : (decimal)getCashbackSelectionBeginningEventArgs.Amounts[choice];
            }

            return returnValue;
        }

        public override async Task<PaymentType> GetPaymentTypeSelectionAsync(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs)
        {
            PaymentType returnValue = 0; //init with default value
            int maximumChoices = this.MaximumChoices;
            getPaymentTypeSelectionBeginningEventArgs = getPaymentTypeSelectionBeginningEventArgs ?? new GetPaymentTypeSelectionBeginningEventArgs(BeginningEventAction.Skip);
            if (getPaymentTypeSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (getPaymentTypeSelectionBeginningEventArgs.PaymentTypes == null || getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "PaymentTypes null or empty.");
                }

                int choice;
                // At most MaximumChoices labels are shown, taken from the start of PaymentTypes.
                int paymentTypesCount = Math.Min(getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count, maximumChoices);
                string[] choices = new string[paymentTypesCount];
                for (int i = 0; i < choices.Length; i++)
                {
                    choices[i] = (string)getPaymentTypeSelectionBeginningEventArgs.PaymentTypes[i];
                }

                choice = await ingenicoPinPadChoiceInput.GetChoiceAsync(getPaymentTypeSelectionBeginningEventArgs.Prompt, choices, this.MaximumChoices).ConfigureAwait(false);
                // A negative choice returns the default PaymentType value 0.
                if (choice < 0)
                {
                    return returnValue;
                }

                // The chosen index is mapped to the key at the same position in PaymentTypes.Keys,
                // so labels and keys must share one order.
                PaymentType[] paymentTypes = new PaymentType[getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count];
                getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Keys.CopyTo(paymentTypes, 0);
                returnValue = paymentTypes[choice];
            }

            return returnValue;
        }

        public override async Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs getSelectionBeginningEventArgs)
        {
            //Ingenico need to have a space before numbers between 1-9
            for (int i = 0; i < getSelectionBeginningEventArgs.Selections.Length; i++)
            {
                int number;
                // Every entry that int.TryParse accepts gets a leading space, so "7" becomes " 7"
                // and "12" becomes " 12" as well.
                if (int.TryParse(getSelectionBeginningEventArgs.Selections[i], out number))
                {
                    getSelectionBeginningEventArgs.Selections[i] = " " + getSelectionBeginningEventArgs.Selections[i];
                }
            }
            getSelectionBeginningEventArgs = getSelectionBeginningEventArgs ?? new GetSelectionBeginningEventArgs(BeginningEventAction.Skip);
            // Trimming to MaximumChoices happens before the action check. A non-Continue action
            // then returns -1, and a list that is empty after trimming throws.
            getSelectionBeginningEventArgs.Selections = TrimSelectionList(getSelectionBeginningEventArgs.Selections, MaximumChoices);
            if (getSelectionBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return -1;
            }
            if (getSelectionBeginningEventArgs.Selections == null || getSelectionBeginningEventArgs.Selections.Length == 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Selections null or empty.");
            }

            // The index from GetChoiceAsync is returned unchanged.
            int choice = await ingenicoPinPadChoiceInput.GetChoiceAsync(getSelectionBeginningEventArgs.Prompt, getSelectionBeginningEventArgs.Selections, MaximumChoices).ConfigureAwait(false);

            return choice;
        }

        public override async Task<int> GetSelectionTextAsync(GetSelectionTextRequestDto request)
        {
            var cnt = MaximumChoices;

            // The wrap width depends on the model: L5000 has its own limit, L7000 and L8000 share
            // one, and every other RbaType throws before any prompt is shown.
            switch (rbaType)
            {
                case RbaType.L5000:
                    cnt = maxCharLimitMultiOptionTextAreatL5000;
                    break;
                case RbaType.L7000:
                case RbaType.L8000:
                    cnt = maxCharLimitMultiOptionTextAreatL7000;
                    break;
                default:
                    throw new PinPadNotSupportedException("Selection feature is not supported for this PIN pad.");
            }

            var getMultiSelectionBeginningEventArgs = new GetMultiSelectionBeginningEventArgs(BeginningEventAction.Continue)
            {
                Selections = request.SplitOptions,
                Header = request.Header,
                SubHeader = request.SubHeader,
                Prompt = request.Text
            };

            //Ingenico need to have a space before numbers between 1-9
            for (int i = 0; i < getMultiSelectionBeginningEventArgs.Selections.Length; i++)
            {
                int number;
                // Numeric options get the same leading space as in GetSelectionAsync.
                if (int.TryParse(getMultiSelectionBeginningEventArgs.Selections[i], out number))
                {
                    getMultiSelectionBeginningEventArgs.Selections[i] = " " + getMultiSelectionBeginningEventArgs.Selections[i];
                }
            }

            getMultiSelectionBeginningEventArgs = getMultiSelectionBeginningEventArgs ?? new GetMultiSelectionBeginningEventArgs(BeginningEventAction.Skip);
            getMultiSelectionBeginningEventArgs.Selections = TrimSelectionList(getMultiSelectionBeginningEventArgs.Selections, MaximumChoices);

            if (getMultiSelectionBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return -1;
            }
            if (getMultiSelectionBeginningEventArgs.Selections == null || getMultiSelectionBeginningEventArgs.Selections.Length == 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Selections null or empty.");
            }

            // The pattern "(.{N})" with "$1\n" puts a line break after every N characters: with N
            // = 3, "abcdefg" becomes "abc\ndef\ng". Because "." does not match "\n", an existing
            // line break restarts the count.
            var strBuilder = "(.{" + cnt.ToString() + "})";
            getMultiSelectionBeginningEventArgs.Prompt = Regex.Replace(getMultiSelectionBeginningEventArgs.Prompt, strBuilder, "$1\n");

            // The header and sub header go with the wrapped prompt to
            // GetMultiSelectionChoiceAsync, and its result is returned as it is.
            var choice = await GetMultiSelectionChoiceAsync(getMultiSelectionBeginningEventArgs.Prompt, getMultiSelectionBeginningEventArgs.Selections, getMultiSelectionBeginningEventArgs.Header,
                getMultiSelectionBeginningEventArgs.SubHeader)
                .ConfigureAwait(false);

            return choice;
        }

        public override async Task<decimal> GetTipSelectionAsync(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs)
        {
            decimal returnValue = default(decimal);
            // noneButtonMaxIndex caps the slot where the None or Other button goes: 5 by default
            // and 3 for the listed models, which are matched case-insensitively through ToUpper.
            int noneButtonMaxIndex = 5;
            switch (Model.ToUpper())
            {
                case "IPP320":
                case "IPP350":
                case "ISMP4":
                case "L3000":
                case "L3600":
                case "LK2500":
                case "M5000":
                    noneButtonMaxIndex = 3;
                    break;
            }

            getTipSelectionBeginningEventArgs = getTipSelectionBeginningEventArgs ?? new GetTipSelectionBeginningEventArgs(BeginningEventAction.Skip);
            // Tip selections are trimmed against that cap before the action check, and a
            // non-Continue action returns 0.
            TrimTipSelections(getTipSelectionBeginningEventArgs, noneButtonMaxIndex);

            if (getTipSelectionBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return returnValue;
            }
            // Amounts is required even when percentages are shown, because the chosen index is
            // still looked up in Amounts.
            if (getTipSelectionBeginningEventArgs.Amounts == null || getTipSelectionBeginningEventArgs.Amounts.Length == 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Amounts null or empty.");
            }

            NumberFormatInfo numberFormatInfo = TriPos.Shared.Common.CultureInfoUtility.Create(getTipSelectionBeginningEventArgs.CurrencyCode, getTipSelectionBeginningEventArgs.LanguageCode).NumberFormat;
            numberFormatInfo.CurrencyDecimalDigits = 2;

            string[] tipPrompts;
            int i;

            // Non-empty Percentages replace the amount labels, so 15 is shown as "15%". The array
            // has one extra slot for a single None or Other button, or two when both texts are
            // set.
            if (getTipSelectionBeginningEventArgs.Percentages != null && getTipSelectionBeginningEventArgs.Percentages.Length != 0)
            {
                if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
                {
                    tipPrompts = new string[getTipSelectionBeginningEventArgs.Percentages.Length + 2];
                }
                else
                {
                    tipPrompts = new string[getTipSelectionBeginningEventArgs.Percentages.Length + 1];
                }

                for (i = 0; i < getTipSelectionBeginningEventArgs.Percentages.Length; i++)
                {
                    int percentage = getTipSelectionBeginningEventArgs.Percentages[i];
                    tipPrompts[i] = percentage.ToString() + "%";
                }
            }
            else
            {
                // Amounts normally show two decimals. If any amount exceeds
                // GetMaximumTipWithDecimalDigits, all of them are shown with none and rounded, and
                // the returned tip is rounded too.
                decimal maximumTipWithOnlyZeroDecimalPercent = GetMaximumTipWithDecimalDigits();
                foreach (decimal amount in getTipSelectionBeginningEventArgs.Amounts)
                {
                    if (amount > maximumTipWithOnlyZeroDecimalPercent)
                    {
                        numberFormatInfo.CurrencyDecimalDigits = 0;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
                {
                    tipPrompts = new string[getTipSelectionBeginningEventArgs.Amounts.Length + 2];
                }
                else
                {
                    tipPrompts = new string[getTipSelectionBeginningEventArgs.Amounts.Length + 1];
                }

                for (i = 0; i < getTipSelectionBeginningEventArgs.Amounts.Length; i++)
                {
                    decimal amount = getTipSelectionBeginningEventArgs.Amounts[i];
                    if (numberFormatInfo.CurrencyDecimalDigits == 0)
                    {
                        // Math.Round rounds a midpoint to the even neighbour, so 12.50 shows as 12
                        // and 13.50 as 14.
                        amount = Math.Round(amount);
                    }

                    tipPrompts[i] = amount.ToString("C", numberFormatInfo);
                }
            }

            //ensure "No Tip" button appears on first screen to meet with requirement of UPP (10 "None" No Tip 600 Use predefined string.)
            int noneIndex = i > noneButtonMaxIndex ? noneButtonMaxIndex : i;
            // noneIndex is the label count capped at noneButtonMaxIndex. For example, three
            // amounts with both texts give a five-slot array with Other at 3 and None at 4; with
            // only one text, the array has four slots and that text goes in slot 3.
            int otherIndex = -1;
            if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
            {
                otherIndex = noneIndex;
                noneIndex++;
                tipPrompts[otherIndex] = getTipSelectionBeginningEventArgs.OtherButtonText;
                tipPrompts[noneIndex] = getTipSelectionBeginningEventArgs.NoneButtonText;
            }
            else
            {
                tipPrompts[noneIndex] = !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText)
                                          ? getTipSelectionBeginningEventArgs.NoneButtonText
                                          : getTipSelectionBeginningEventArgs.OtherButtonText;

                // When the None text is empty, the slot shows the Other text and becomes the Other
                // index. Because the Other check runs first, choosing it returns -99, not 0.
                if (string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText))
                {
                    otherIndex = noneIndex;
                }
            }

            if (Model.ToUpper() == "ISC250")
            {
                // On ISC250, a prompt containing CRLF goes through
                // RemoveNewLineCharacterFromTipPrompt before it is shown.
                if (getTipSelectionBeginningEventArgs.Prompt.Contains("\r\n"))
                {
                    await RemoveNewLineCharacterFromTipPrompt(getTipSelectionBeginningEventArgs).ConfigureAwait(false);
                }
            }

            int tipChoice = await ingenicoPinPadChoiceInput.GetChoiceAsync(getTipSelectionBeginningEventArgs.Prompt, tipPrompts, MaximumChoices).ConfigureAwait(false);

            // -99 marks the Other button rather than an amount, and the None slot returns 0.
            if (tipChoice == otherIndex)
            {
                return -99m;
            }

            if (tipChoice == noneIndex)
            {
                return returnValue;
            }

            // Any other index maps into Amounts, so with percentage labels, Amounts must line up
            // index by index with Percentages.
            returnValue = getTipSelectionBeginningEventArgs.Amounts[tipChoice];
            if (numberFormatInfo.CurrencyDecimalDigits == 0)
            {
                returnValue = Math.Round(returnValue);
            }

            return returnValue;
        }

        public override async Task<bool> GetTotalConfirmationAsync(GetTotalConfirmationBeginningEventArgs getTotalConfirmationBeginningEventArgs)
        {
            var returnValue = false;

            getTotalConfirmationBeginningEventArgs = getTotalConfirmationBeginningEventArgs ?? new GetTotalConfirmationBeginningEventArgs(BeginningEventAction.Skip);
            // Skip or null args return false; Continue shows the prompt with the total and returns
            // the device's confirm answer.
            if (getTotalConfirmationBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await ingenicoPinPadChoiceInput.GetConfirmAmountAsync(getTotalConfirmationBeginningEventArgs.Prompt, getTotalConfirmationBeginningEventArgs.TotalAmount).ConfigureAwait(false);
            }

            return returnValue;
        }

        public override async Task<int> GetDCCConfirmationAsync(GetDCCConfirmationBeginningEventArgs getDCCConfirmationBeginningEventArgs)
        {
            var returnValue = 0;
            getDCCConfirmationBeginningEventArgs = getDCCConfirmationBeginningEventArgs ?? new GetDCCConfirmationBeginningEventArgs(BeginningEventAction.Skip);
            if (getDCCConfirmationBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // Returns the int from GetYesNoDCCAsync, built from the rate, currency codes,
                // amount and markup; a skipped prompt returns 0.
                returnValue = await ingenicoPinPadChoiceInput.GetYesNoDCCAsync(getDCCConfirmationBeginningEventArgs.Prompt, getDCCConfirmationBeginningEventArgs.ConversionRate,
                    getDCCConfirmationBeginningEventArgs.CurrencyCodes, getDCCConfirmationBeginningEventArgs.TranasctionAmount, getDCCConfirmationBeginningEventArgs.MarkUp).ConfigureAwait(false);
            }

            return returnValue;
        }

        public override async Task<bool> GetYesNoAsync(GetYesNoBeginningEventArgs getYesNoBeginningEventArgs)
        {
            var returnValue = false;

            // Null args mean Skip, which returns false without a prompt.
            getYesNoBeginningEventArgs = getYesNoBeginningEventArgs ?? new GetYesNoBeginningEventArgs(BeginningEventAction.Skip);
            if (getYesNoBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await ingenicoPinPadChoiceInput.GetYesNoAsync(getYesNoBeginningEventArgs.Prompt).ConfigureAwait(false);
            }

            return returnValue;
        }

        public override Task<bool> GetYesNoTextAsync(YesNoTextRequestDto request)
        {
            // Only these RBA types, Unknown included, get the header, sub header and text prompt;
            // any other type is logged and PinPadNotSupportedException is thrown.
            if (rbaType == RbaType.Unknown || rbaType == RbaType.iSC350 || rbaType == RbaType.iSC480 || rbaType == RbaType.L5000 || rbaType == RbaType.L7000 || rbaType == RbaType.M5000 || rbaType == RbaType.L8000)
            {
                return GetYesNoText(request.Header, request.SubHeader, request.Text);
            }
            Log.Trace(rbaType.ToString() + " does not support YesNoText for a selection.");
            throw new PinPadNotSupportedException(rbaType.ToString() + " does not support YesNoText for a selection.");
        }
    }
}
