/*
 * Drives the EMV chip-card steps of the pin pad protocol: choosing an application (AID), resuming
 * a suspended EMV flow, fetching requested EMV tags, polling status for card presence, and saving,
 * restoring or clearing device state. Most methods build an ASCII command with a "33.xx." or "34."
 * prefix and field separators, send it through WriteReadPacketAsync or Transport, then check the
 * reply's length, prefix and status characters before parsing it. SendStatusMessage is the shared
 * status query, and IsCardInsertedAsync and the card-removal waits are built on it. The fields
 * _isResumeEmvFlowToBeCalledLater, isCardRemoveMethodCalledForFirstTime and
 * _isAuthorizationConfirmedReceived carry state between calls, so card-removal handling depends on
 * what earlier EMV steps set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Ingenico.Messages;
using TriPos.PinPads.Resources;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using static TriPos.PinPads.Transport.PinPadTransport;

namespace TriPos.PinPads.Ingenico
{
    public partial class IngenicoRbaPinPad : PinPad
    {
        #region Public Methods

        /// <summary>
        /// Returns an AID selection string in the form "T4F:00{Length}:h{Value}" for the chosen
        /// application, or an empty string when no choice is needed. For example, a chosen Aid with
        /// Length 7 gives "T4F:007:h" followed by its hex Value. Length is written in decimal after
        /// the "00", so a Length of 16 would give "0016".
        /// </summary>
        private string ExternalAidSelectionCustomForm (List<Aid> aids, decimal requestedCashbackAmount)
        {
            // Stays empty unless exactly two applications with different labels are found, so one
            // AID, three AIDs or two AIDs with the same label all return "".
            var paymentType = string.Empty;
            PinPadPromptMessagesLocalized messages = new PinPadPromptMessagesLocalized(CultureInfo);
            // Lowercased so it can be compared with each Aid label, which is also lowercased
            // below.
            string debitLabel = messages.Debit.ToLower();
            
            // Both First and Last are read, so this needs the exact count of two. Two Credit
            // labels, for instance, skip selection entirely.
            if (aids.Count == 2 && aids.First().Label != aids.Last().Label)
            {
                int paymentTypeIndex;

                // if cashback amount greater zero and there is a debit token we do not want to ask the customer 
                if (requestedCashbackAmount > 0 && aids.Any(a => a.Label.ToLower() == debitLabel))
                {
                    // With cashback requested, the debit application is picked without prompting.
                    // FindIndex returns the first AID whose lowercased label matches.
                    paymentTypeIndex = aids.FindIndex(aid => 
                        aid.Label.ToLower() ==  debitLabel);  
                }
                else
                {
                    // Both labels are offered to the customer in list order, so the returned index
                    // lines up with the aids list.
                    var selectionBeginningEventArgs = new GetSelectionBeginningEventArgs(BeginningEventAction.Continue)
                    {
                        Prompt = messages.SelectPaymentType,
                        Selections = aids.Select(a => a.Label).ToArray()
                    };
                    
                    // Blocks the calling thread on the async selection prompt, because this method
                    // is synchronous.
                    paymentTypeIndex = GetSelectionAsync(selectionBeginningEventArgs).GetAwaiter().GetResult();
                }
                // ElementAt throws if the selection index falls outside the two-element list, for
                // example a negative result.
                paymentType = $"T4F:00{aids.ElementAt(paymentTypeIndex).Length}:h{aids.ElementAt(paymentTypeIndex).Value}";
            }

            return paymentType;
        }
        /// <summary>
        /// Sends a "33.12." command that tells the device how the application is chosen. Either the
        /// single selectedAidEmvTag or every entry of filteredAidList is appended, each followed by
        /// a separator. When both are empty, the command ends after the flag field.
        /// </summary>
        private async Task ExternalAidSelection (string selectedAidEmvTag, List<string> filteredAidList = null)
        {
            // The flag is "1" whenever a selected tag is passed and "0" otherwise, even if
            // filteredAidList has entries.
            var externalAidPromptSelection = string.IsNullOrEmpty(selectedAidEmvTag) ? "0" : "1"; // 1 select source, 0 selection by application
            
            // Header is "33.12." plus the two-character version "00" and two reserved single
            // characters, giving "33.12.0000".
            var requestForExternalAid = new StringBuilder("33.12.");
            requestForExternalAid.Append("00");
            requestForExternalAid.Append("0");
            requestForExternalAid.Append("0");
            requestForExternalAid.Append(StringFs);
            requestForExternalAid.Append(externalAidPromptSelection);
            requestForExternalAid.Append(StringFs);
            if (!string.IsNullOrEmpty(selectedAidEmvTag))
            {
                requestForExternalAid.Append(selectedAidEmvTag);
                requestForExternalAid.Append(StringFs);
            }
            else if (!filteredAidList.IsEmptyOrNull())
            {
                foreach (var selectedAid in filteredAidList)
                {
                    requestForExternalAid.Append(selectedAid);
                    requestForExternalAid.Append(StringFs);
                }
            }

            // Waits for a single reply using NonUserInputTimeout.
            var response = await WriteReadPacketAsync(requestForExternalAid.ToString(), NonUserInputTimeout).ConfigureAwait(false);
            // The minimum is the 8 characters of "33.12.00". Shorter replies are rejected before
            // any text is inspected.
            if (response.Length < $"{"33.12."}{"00"}".Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{"IngenicoRBA or IngenicoUPP"} {requestForExternalAid} response length={response.Length}");
            }
            
            // Apart from the length check, only this card-removed code is checked. Any other reply
            // content is accepted without error.
            if (response.ToAsciiString().Contains(ErrorResponseCodeCardRemoved))
            {
                throw new PinPadException(PinPadErrorCode.CardRemoved, "Error during card read, the card was removed prematurely");
            }
        }

        /// <summary>
        /// Parses a reply that lists card applications. Each entry starts with "T4F" and holds
        /// ":"-separated fields: a hex byte length, then a value with a one-character type prefix.
        /// Example chunk ":07:h" plus 14 hex digits gives length 7, value = those 14 digits, and a
        /// Debit or Credit label from EmvUtility.IsDebitAid.
        /// </summary>
        private static List<Aid> GetAidsFromExternalAidList (byte[] response)
        {
            var aids = new List<Aid>();
            var responseString = response.ToAsciiString();
            // Element 0 is whatever precedes the first "T4F" marker. It is used only to log how
            // many AIDs follow.
            var aidList = responseString.Split("T4F");
            for (int j = 0; j < aidList.Length; j++)
            {
                if (j == 0)
                {
                    Log.Info(
                        $"{aidList.Length - 1} aids found on card ");
                }
                else
                {
                    // A chunk with fewer than three fields throws IndexOutOfRangeException, and a
                    // non-hex length throws FormatException.
                    var responseAid = aidList[j].Split(":");
                    // The length counts bytes and is read as hex. It is doubled because each byte
                    // is two hex characters, so "0A" means 10 bytes or 20 characters.
                    var length = Convert.ToInt32(responseAid[1], 16) * 2;
                    // Index 1 skips the one-character type prefix such as 'h'. If the value is
                    // shorter than the declared length, Substring throws.
                    var value = responseAid[2].Substring(1, length);
                    Log.Info($"Aid {j} on card: {value}");
                    aids.Add(new Aid
                    {
                        Value = value,
                        Length = Convert.ToInt32(responseAid[1], 16),
                        Label = (EmvUtility.IsDebitAid(value) ? "Debit" : "Credit")
                    });
                }
            }

            return aids;
        }

        /// <summary>
        /// Here this only returns a completed task and sends nothing. Because it is virtual, a
        /// derived class can put its own resume step here.
        /// </summary>
        protected virtual async Task SetEmvTagDataToResumeEmvForUPP (string reqCommandType)
        {
            // Don't require a UPP specific resume command
            await Task.FromResult(0);
        }
        
        /// <summary>
        /// Sends the "33.09." resume command with reqCommandType and an empty status field, then
        /// requires a reply that starts with "33.09." and has status "00".
        /// IsCardRemovedAtDecisionScreen skips the card-presence check, so the resume goes ahead
        /// even when the card is gone.
        /// </summary>
        protected async Task SetEmvTagDataToResumeEmv (string reqCommandType, bool IsCardRemovedAtDecisionScreen = false)
        {
            // user has approved
            var request = new StringBuilder("33.09.");
            // cmd_version
            request.Append("00");
            // The header becomes "33.09.0000" before the first separator.
            request.Append("0"); // reserved_for_future_use_1
            request.Append("0"); // reserved_for_future_use_2
            //EMV Transaction Resume Command
            request.Append(StringFs); // SEP
            // Command Type – ASCII character that defines the command:
            // ‘R’ - (0x52) If authorization Request,
            //  Send Authorization Confirmation Command using EMVStatus field indicating the result of the transaction’s go online attempt.
            request.Append(reqCommandType);

            // Two separators in a row leave the status field empty.
            request.Append(StringFs); // SEP
            request.Append(StringFs); // status in case of zero

            //For contactless transactions, card removed/card inserted status is not available
            if (!IsEmvContactlessTransaction && !await IsCardInsertedAsync() && !IsCardRemovedAtDecisionScreen)
            {
                // For a contact card that is no longer inserted, the resume is still sent so the
                // device can leave its suspended EMV state, and then CardRemoved is thrown. The
                // reply is not checked. IsCardInsertedAsync returns false on any error, so a
                // failed status query also lands here. Contactless transactions skip the query
                // completely because of short-circuit evaluation.
                await Transport.WriteReadPacketAsync(request.ToString(), NonUserInputTimeout).ConfigureAwait(false);
                throw new PinPadException(PinPadErrorCode.CardRemoved, "Error during card read, the card was removed prematurely");
            }
            
            // This is the normal path, with a card still present or the check skipped.
            var response = await Transport.WriteReadPacketAsync(request.ToString(), NonUserInputTimeout)
                                            .ConfigureAwait(false);
            
            // This is 8, the length of "33.09.00", which is the shortest reply that can hold the
            // status code.
            var minPacketSize = $"{"33.09."}{"00"}".Length;
            if (response.Length < minPacketSize)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{"IngenicoRBA or IngenicoUPP"} {"33.09."} response length={response.Length}");
            }
            
            // The reply goes through ReadFor3301Response, using the same request text and 3000,
            // before its prefix is checked.
            response = await ReadFor3301Response(response, request.ToString(), 3000).ConfigureAwait(false);
            
            var responseString = response.ToAsciiString();
            if (!responseString.StartsWith("33.09."))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : {"IngenicoRBA or IngenicoUPP"} {"33.09."} response type={responseString}");   
            }
            
            // The status is the two characters right after the prefix. For example "33.0900..."
            // gives "00", while "33.0901..." throws.
            var responseStatusCode = responseString.Substring($"{"33.09."}".Length, $"{"00"}".Length);
            if (responseStatusCode != "00")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : {"IngenicoRBA or IngenicoUPP"} {"33.09."} status code={responseStatusCode}");
            }
        }
        
        /// <summary>
        /// A null event args object is treated as Skip, so the device is contacted only when Action
        /// is Continue. Otherwise an empty collection is returned.
        /// </summary>
        public override async Task<TlvCollection> GetRequiredEmvTagsAsync(GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs)
        {
            var returnValue = new TlvCollection();
            getRequiredEmvTagsBeginningEventArgs = getRequiredEmvTagsBeginningEventArgs ?? new GetRequiredEmvTagsBeginningEventArgs(BeginningEventAction.Skip);
            if (getRequiredEmvTagsBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return returnValue;
            }

            // Calls the private overload with the requested tags.
            returnValue = await GetRequiredEmvTagsAsync(getRequiredEmvTagsBeginningEventArgs.RequestedTags).ConfigureAwait(false);
            
            // For an EMV credit pre-auth the device's EMV flow is also completed after the tags
            // are read. The tag data is still returned.
            if (getRequiredEmvTagsBeginningEventArgs.TransactionType == TransactionType.EmvCreditPreAuth)
            {
                await ForceCreditEMVFlowComplete(getRequiredEmvTagsBeginningEventArgs.TransactionDataEntryMode).ConfigureAwait(false);
            }

            return returnValue;
        }
        
        /// <summary>
        /// Pushes the device through a credit EMV flow. It sets the payment type, sets default
        /// amounts, waits for the authorization request and confirmation, resumes with "R", and
        /// then restores and clears the EMV state. Each step is awaited in turn, so a failure in
        /// any step skips the ones after it.
        /// </summary>
        public async Task ForceCreditEMVFlowComplete(TransactionDataEntryModeDto transactionDataEntryMode)
        {
            await SetPaymentTypeAsync(PaymentType.Credit).ConfigureAwait(false);
            // The default (zero) amounts are sent.
            await SetAmountAsync(default, default).ConfigureAwait(false);

            // authorization request
            var unused = await GetEmvResponseWithTagsAsync(
                new []
                {
                    EmvResponseWithTagsType.AuthorizationRequest,
                    EmvResponseWithTagsType.AuthorizationConfirmation,
                },                          
                UserPinEntryTimeout,
                CardDataEntryMethods.Keyed,
                false,
                TransactionType.PreAuthCapture).ConfigureAwait(false);

            // card read successful
            await SetEmvTagDataToResumeEmv("R").ConfigureAwait(false);
            // Passes true with VoidPreAuthCapture and the caller's entry mode to restore and clear
            // the saved EMV state.
            await RestoreAndClearStateEmvFlow(true, TransactionType.VoidPreAuthCapture, transactionDataEntryMode).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends a "33.10." request for the given tags and parses the TLV data that follows the
        /// first separator in the reply. Each tag is written as uppercase hex with at least two
        /// digits and a trailing colon. For example, tags 0x82 and 0x9F02 give "82:9F02" after the
        /// final colon is trimmed.
        /// </summary>
        private async Task<TlvCollection> GetRequiredEmvTagsAsync(IEnumerable<EmvTag> requiredTags)
        {
            var request = new StringBuilder("33.10.");
            request.Append("00");
            request.Append("0"); // reserved_for_future_use_1
            request.Append("0"); // reserved_for_future_use_2
            request.Append(StringFs); // sep
            // "T" is written as the command-type field.
            request.Append("T");
            request.Append(StringFs); // sep
            foreach (var emvTag in requiredTags)
            {
                // The tag's numeric value is formatted as hex. Values over 0xFF simply produce
                // more digits, so no extra padding is applied.
                var tags_temp = $"{(int)emvTag:X2}:";
                request.Append(tags_temp);
            }

            var requestString = request.ToString();
            // Only the last colon can be trailing. With no tags, the string ends in a separator
            // and nothing is trimmed, so the request ends with two separators.
            requestString = requestString.TrimEnd(':');
            requestString += StringFs; // " unique_list_of_tags_on_cancel" is option

            var response = await WriteReadPacketAsync(requestString, NonUserInputTimeout).ConfigureAwait(false);

            // This is 11: "33.10.00" plus three more characters for separators and data.
            var minLengthCheck = $"{"33.10."}{"00"}".Length + 1 + 1 + 1;
            if (response.Length < minLengthCheck)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{"IngenicoRBA or IngenicoUPP"} {"33.10."} response length={response.Length}");
            }

            response = await ReadFor3301Response(response, requestString, NonUserInputTimeout).ConfigureAwait(false);

            var responseString = response.ToAsciiString();
            if (!responseString.StartsWith("33.10."))
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : {"IngenicoRBA or IngenicoUPP"} {"33.10."} response type={responseString}");
            }

            // The status sits at positions 6 and 7. Anything other than "00" is rejected.
            var responseStatusCode = responseString.Substring($"{"33.10."}".Length, $"{"00"}".Length);
            if (responseStatusCode != "00")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : {"IngenicoRBA or IngenicoUPP"} {"33.10."} status code={responseStatusCode}");
            }
            // Everything after the first separator is treated as tag data. A separator at index 0
            // or missing means no header, so an exception is thrown.
            var sepIndex = responseString.IndexOf(StringFs, StringComparison.Ordinal);
            if (sepIndex <= 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{"IngenicoRBA or IngenicoUPP"} {"33.10."} response is missing separator");
            }

            var completeTlvString = responseString.Substring(sepIndex + 1);
            // Trailing separators are stripped so the parser sees only tag data.
            completeTlvString = completeTlvString.TrimEnd(PinPadTransport.FsChar);
                
            var newResult = GetIngenicoEMVTagResponse.ParseRbaEmvTags(completeTlvString);
                
            return newResult;
        }
        
        /// <summary>
        /// Polls the device status until it no longer reports EMV or the timeout in milliseconds
        /// passes. Polls run back to back with no delay. The do-while always sends at least one
        /// query, even with a timeout of 0. Running out of time returns quietly without an error.
        /// </summary>
        private async Task WaitForEmvToFinish (int timeout = 1000)
        {
            var statusMessage = new StatusMessage(Transport);
            var dateTimeStart = DateTime.Now;
            StatusMessage.StatusIndicator statusIndicator;
            do
            {
                statusIndicator = await statusMessage.GetAsync().ConfigureAwait(false);
            } while (statusIndicator == StatusMessage.StatusIndicator.EMV && (DateTime.Now - dateTimeStart).TotalMilliseconds < timeout);
        }

        /// <inheritdoc />
        public override async Task<bool> WaitForCardToBeRemovedAsync(int timeout, bool beep = true)
        {
            // This first result is true when the card reads as inserted, so the block below runs
            // only when no card is seen.
            var isCardRemoved = await IsCardInsertedAsync().ConfigureAwait(false);
            if (!isCardRemoved)
            {
                // In stand-alone QuickChip mode on a non-UPP device with a pending resume, the
                // flag is cleared before restoring state. That keeps the resume from running a
                // second time even if the restore or resume throws.
                if (!IsUppDevice() && IsStandAloneQuickChip && _isResumeEmvFlowToBeCalledLater)
                {
                    _isResumeEmvFlowToBeCalledLater = false;
                    await RestoreStateAsync();
                    var isCardStillPresent = await ResumeEmvAndSkipBuiltInScreens(timeout, false, false).ConfigureAwait(false);
                    return isCardStillPresent;
                }

                // The status is read again before deciding the card is really out.
                var isCardInserted = await IsCardInsertedAsync().ConfigureAwait(false);
                if (!isCardInserted)
                {
                    // Only non-UPP devices resume here, and only when removal waiting is off or
                    // the mode is QuickChip. The resume runs only if the suspended flag reads "1".
                    if (_isResumeEmvFlowToBeCalledLater && !IsUppDevice() && (!WaitForCardToBeRemoved || IsStandAloneQuickChip))
                    {
                        _isResumeEmvFlowToBeCalledLater = false;
                        await RestoreStateAsync();
                        var suspendedValueTemp = await SendStatusMessage(StatusRequestEmvFlowSuspendedIndex, 1).ConfigureAwait(false);
                        if (string.Equals(suspendedValueTemp, "1"))
                        {
                            var resumeEmvSuccess = await ResumeEmvAndSkipBuiltInScreens(timeout, false, true).ConfigureAwait(false);
                            return resumeEmvSuccess;
                        }
                    }

                    // With no card and no resume, the method waits briefly for the EMV status to
                    // clear and reports the card as removed.
                    await WaitForEmvToFinish().ConfigureAwait(false);
                    return true;
                }
            }
            
            if (IsStandAloneQuickChip)
            {
                // QuickChip mode waits without a practical limit, since Int32.MaxValue
                // milliseconds is about 24.8 days.
                timeout = Int32.MaxValue;
            }
            // Same resume condition as above, but for a card that is still inserted. The resume
            // call decides the result instead of the removal poll.
            if (_isResumeEmvFlowToBeCalledLater && !IsUppDevice() && (!WaitForCardToBeRemoved || IsStandAloneQuickChip))
            {
                _isResumeEmvFlowToBeCalledLater = false;
                await RestoreStateAsync().ConfigureAwait(false);
                var resumeEmvSuccess = await ResumeEmvAndSkipBuiltInScreens(timeout, false, false).ConfigureAwait(false);
                return resumeEmvSuccess;
            }
 
            var pinPadPromptMessagesLocalized = new PinPadPromptMessagesLocalized(CultureInfo);
            var updateTextItems = new List<UpdateTextItem>
            {
                new UpdateTextItem
                {
                    // Sets the first prompt line of form "msg.k3z" to the localized remove-card
                    // text. Characters the display cannot show are replaced with spaces.
                    Id = "promptline1",
                    Text = ingenicoPinPadDisplay.SpacesForInvalidCharacters(pinPadPromptMessagesLocalized.RemoveCard),
                    Type = UpdateTextItem.ControlType.TextField,
                }
            };
            await ingenicoFormEntry.FormEntryAsync("msg.k3z", updateTextItems).ConfigureAwait(false);

            // The prompt is shown first, and then the card is polled until it is removed or the
            // timeout runs out.
            return await WaitForChipCardToBeRemovedAsync(timeout, beep).ConfigureAwait(false);

        }

        /// <summary>
        /// Polls about every 100 ms until the card is out or the timeout passes. It returns true on
        /// removal and false on timeout. A negative timeout becomes 1000. While beep is true, an
        /// error beep sounds every 2000 ms, the first one about two seconds in.
        /// </summary>
        public async Task<bool> WaitForChipCardToBeRemovedAsync(int timeout, bool beep = true)
        {
            var isCardRemoved = false;
            if (timeout < 0)
            {
                timeout = 1000;
            }

            var dateTimeNow = DateTime.Now;
            var dateTimeStart = dateTimeNow;
            var dateTimeLastBeep = beep ? dateTimeNow : DateTime.MaxValue;
            var cardWasInserted = false;
            while ((dateTimeNow - dateTimeStart).TotalMilliseconds <= timeout)
            {
                // While this field is true, each pass also reads the EMV-suspended flag. Any value
                // other than "1" or "0", such as a card-status string from SendStatusMessage,
                // counts as removal. The field is reset to false on a successful return.
                if (isCardRemoveMethodCalledForFirstTime)
                {
                    var suspendedValue = await SendStatusMessage(StatusRequestEmvFlowSuspendedIndex, 1).ConfigureAwait(false);

                    // On Mono, Catch09CardStatusResponse runs on every pass before the value is
                    // checked. Elsewhere it runs only once removal has been detected.
                    if (!EnvironmentUtility.IsMono())
                    {
                        if (!string.Equals(suspendedValue, "1") && !string.Equals(suspendedValue, "0"))
                        {
                            isCardRemoved = true;
                        }

                        if(isCardRemoved)
                        {
                            await Catch09CardStatusResponse().ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        await Catch09CardStatusResponse().ConfigureAwait(false);

                        if (!string.Equals(suspendedValue, "1") && !string.Equals(suspendedValue, "0"))
                        {
                            isCardRemoved = true;
                        }
                    }
                }

                if (!await IsCardInsertedRemovedWaitAync().ConfigureAwait(false) || isCardRemoved)
                {
                    // cardWasInserted is still false on the first pass, so a card already out at
                    // the start skips the drain read. The drain is also skipped once
                    // CompleteEmvQuickChipTransactionAsync has set
                    // _isAuthorizationConfirmedReceived.
                    if (cardWasInserted && !_isAuthorizationConfirmedReceived)
                    {
                        // Clear EMV response 0x05 if it was received
                        try
                        {
                            // Reads and discards one pending packet, waiting up to 500, so a late
                            // EMV reply does not get mixed into the next command's reply.
                            await Transport.ReadPacketAsync(500, true).ConfigureAwait(false);
                        }
                        catch
                        {
                            //We tried our best. Empty buffer commands will now handle whatever is left over with the risk that they throw an error and
                            //contribute to double-charging the customer
                        }
                    }

                    await WaitForEmvToFinish().ConfigureAwait(false);
                    isCardRemoveMethodCalledForFirstTime = false;
                    return true;
                }

                cardWasInserted = true;
                // dateTimeNow is updated only after the delay and the beep check, so the beep
                // interval is measured from the previous pass's time.
                await Task.Delay(100).ConfigureAwait(false);
                if (beep)
                {
                    if ((dateTimeNow - dateTimeLastBeep).TotalMilliseconds >= 2000)
                    {
                        await ErrorBeepAsync().ConfigureAwait(false);
                        dateTimeLastBeep = dateTimeNow;
                    }
                }

                dateTimeNow = DateTime.Now;
            }

            return false;
        }

        /// <summary>
        /// Pulls a fixed-width flag out of a "33.01." status reply. It takes flagValueLength
        /// characters at flagIndex from the second separator-delimited field. For example, with
        /// field 1 "ABI", index 2 and length 1 return "I". Replies of another type return null only
        /// when ignoreOtherMessages is set.
        /// </summary>
        protected virtual string ReadStatusMessage(int flagIndex, int flagValueLength, bool ignoreOtherMessages, byte[] response)
        {
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{"IngenicoRBA or IngenicoUPP"} {"33.01."} response is null");
            }

            // The minimum is 8 characters, the length of "33.01.00".
            if (response.Length < $"{"33.01."}{"00"}".Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : {"IngenicoRBA or IngenicoUPP"} {"33.01."} invalid response length l={response.Length}");
            }

            var responseString = response.ToAsciiString();
            if (!responseString.StartsWith("33.01."))
            {
                if (ignoreOtherMessages)
                {
                    return null;
                }

                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : {"IngenicoRBA or IngenicoUPP"} {"33.01."} invalid response r={responseString}");
            }

            // With no separator, index 1 throws IndexOutOfRangeException. A field that is too
            // short makes Substring throw.
            var arrResponses = responseString.Split(StringFs, StringSplitOptions.None);
            var flagValue = arrResponses[1].Substring(flagIndex, flagValueLength);
            return flagValue;
        }

        /// <summary>
        /// Sends a "33.01." status request and returns either the requested flag or, when
        /// Handle09CardStatusResponse returns a non-empty value, that card-status text instead.
        /// Callers such as IsCardInsertedAsync compare the result to fixed values, so a card-status
        /// string simply does not match them.
        /// </summary>
        protected async Task<string> SendStatusMessage(int flagIndex, int flagValueLength)
        {
            var request = new StringBuilder("33.01.");
            // cmd_version
            request.Append("00");
            request.Append("0");
            request.Append("0");
            request.Append(StringFs);
            request.Append(StringFs);

            // The extra "U" field is added only for these four ApplicationVersion values, and only
            // when the EMV-suspended flag is requested.
            if (ApplicationVersion == "230c" || ApplicationVersion == "23.0.44.0005" || ApplicationVersion == "23iG" || ApplicationVersion == "23.50.16.0001")
            {
                if (flagIndex == StatusRequestEmvFlowSuspendedIndex)
                {
                    request.Append("U");
                }
            }
            request.Append(StringFs);
            request.Append(StringFs);

            var response = await WriteReadPacketAsync(request.ToString(), NonUserInputTimeout).ConfigureAwait(false);

            // Each check may send the request again and replace the reply before the card status
            // and the flag are read.
            response = await CheckFor00Response(request, response).ConfigureAwait(false);

            response = await CheckFor3305Response(request, response).ConfigureAwait(false);

            var cardStatus = Handle09CardStatusResponse(response);
            if (cardStatus != string.Empty)
            {
                return cardStatus;
            }

            var statusString = ReadStatusMessage(flagIndex, flagValueLength, false, response);
            // With ignoreOtherMessages false, this class's ReadStatusMessage throws rather than
            // return null. The check guards against an override that returns null.
            if (statusString == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{"IngenicoRBA or IngenicoUPP"} {"33.01."} response is null");
            }

            return statusString;
        }

        /// <summary>
        /// A reply that starts with "00" triggers one resend, and only for the iUC285 and S3000
        /// types. Other types keep the "00" reply, which later fails the "33.01." prefix check
        /// unless a card status is found first.
        /// </summary>
        private async Task<byte[]> CheckFor00Response(StringBuilder request, byte[] response)
        {
            if (response.ToAsciiString().StartsWith("00"))
            {
                if (rbaType == RbaType.iUC285 || rbaType == RbaType.S3000)
                {
                    response = await WriteReadPacketAsync(request.ToString(), NonUserInputTimeout).ConfigureAwait(false);
                }
            }

            return response;
        }

        private async Task<byte[]> CheckFor3305Response(StringBuilder request, byte[] response)
        {
            // A reply that starts with the authorization-confirmation code is dropped, and the
            // request is sent once more.
            if (response.ToAsciiString().StartsWith(EmvAuthorizationConfirmationResponse))
            {
                response = await WriteReadPacketAsync(request.ToString(), NonUserInputTimeout).ConfigureAwait(false);
            }

            return response;
        }
        
        

        #region IPinPad Implementation

        /// <summary>
        /// Any failure in the status query is swallowed and reported as "no card". Only the value
        /// "I" at flag position 2 counts as inserted.
        /// </summary>
        public override async Task<bool> IsCardInsertedAsync()
        {
            try
            {
                var isCardInserted = await SendStatusMessage(2, 1).ConfigureAwait(false);
                return isCardInserted == "I";
            }
            catch
            {
                // ignored
            }

            return false;
        }

        
        #endregion
        

        /// <summary>
        /// Unlike GetRequiredEmvTagsAsync, null event args default to Continue here. When Action is
        /// anything else, null is returned and nothing is sent.
        /// </summary>
        public override async Task<SignatureData> GetContractSignatureAsync(RequestContractSignatureDto request, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            SignatureData signatureData = null;
            getSignatureEntryBeginningEventArgs = getSignatureEntryBeginningEventArgs ?? new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Continue);
            if (getSignatureEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // user was asked to select yes, no or ok in AmountApproval so we need to soft reset before display signature 
                await SoftResetAsync();
                
                signatureData = await GetContractSignatureAsync(request.Header, request.SubHeader, request.Text, getSignatureEntryBeginningEventArgs.Format).ConfigureAwait(false);
            }

            return signatureData;
        }
        
        /// <summary>
        /// Returns true only when a card reads as inserted. Otherwise it waits for the EMV status
        /// to clear and returns false. Errors, mostly from that wait since IsCardInsertedAsync
        /// already catches its own, are logged and reported as false.
        /// </summary>
        public override async Task<bool> CheckIfACardIsInsertedAsync()
        {
            try
            {
                var cardIsInserted = await IsCardInsertedAsync().ConfigureAwait(false);
                if (!cardIsInserted)
                {
                    await WaitForEmvToFinish().ConfigureAwait(false);
                }
                else
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error("IngenicoRba or IngenicoUPP Check for Inserted Card Request ", e);
            }

            return false;
        }

        /// <summary>
        /// Simply delegates to RemoveCardAsync.
        /// </summary>
        public override async Task<bool> WaitToRemoveCardAsync()
        {
            return await RemoveCardAsync().ConfigureAwait(false);
        }
        
        /// <summary>
        /// Sends "33.04." with one TLV entry: tag "D1004", length field "0001" and hex value "h00".
        /// The packet is only written, and no reply is read. Setting
        /// _isAuthorizationConfirmedReceived afterwards stops WaitForChipCardToBeRemovedAsync from
        /// draining a packet after removal.
        /// </summary>
        public override async Task CompleteEmvQuickChipTransactionAsync()
        {
            var request = new StringBuilder("33.04.");
            // cmd_version
            request.Append("00");
            request.Append("0"); // reserved_for_future_use_1
            request.Append("0"); // reserved_for_future_use_2
            request.Append(StringFs); // SEP
            request.Append("D1004:"); // EMVStatus / OnlineStatus
            request.Append("0001:"); // length field
            request.Append("h00");
            request.Append(StringFs);  // SEP
            await Transport.WritePacketAsync(request.ToString()).ConfigureAwait(false);
            _isAuthorizationConfirmedReceived = true;
        }

        /// <summary>
        /// Sends "34." plus the action letter: "S" from SaveStateAsync, "R" from RestoreStateAsync
        /// and "C" from ClearStateAsync. The reply must start with "34." and have status character
        /// "0" right after it. For example "34.0" passes and "34.1" throws.
        /// </summary>
        private async Task SaveRestoreStateAsync(string stateAction)
        {
            var request = "34." + stateAction;

            var response = await WriteReadPacketAsync(request, NonUserInputTimeout).ConfigureAwait(false);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{"IngenicoRBA"} {"34."} response is null");
            }
            // The minimum is 4 characters, for "34." plus one status character. That also makes
            // the two-character Substring below safe.
            if (response.Length < $"{"34."}{1}".Length)
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.TransactionCancelled} : {"IngenicoRBA"} {"34."} invalid response length l={response.Length}");
            }

            response = await ReadFor3301Response(response, request.ToString(), 3000).ConfigureAwait(false);
            
            var responseString = response.ToAsciiString();
            if (!responseString.StartsWith("34."))
            {
                // Before throwing on a reply of another type, an authorization-confirmation reply
                // has its EMV tags handled, so that data is not lost.
                await CheckFor3305Response(response, responseString);
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.TransactionCancelled} : {"IngenicoRBA"} {"34."} invalid response r={responseString.Substring(0, 2)}");
            }

            // The status is the single character at index 3.
            var status = responseString.Substring($"{"34."}".Length, 1);
            if (status != "0")
            {
                throw new PinPadException(PinPadErrorCode.Error, $"{ErrorMessages.InvalidResponse} : {"IngenicoRBA"} {"34."} invalid status s={status}");
            }
        }

        /// <summary>
        /// Sends the request once more if the reply is a "33.01" status message, and returns the
        /// new reply.
        /// </summary>
        private async Task<byte[]> CheckFor3301Response(byte[] response, string request)
        {
            if (response.ToAsciiString().StartsWith("33.01"))
            {
                response = await WriteReadPacketAsync(request, NonUserInputTimeout).ConfigureAwait(false);
            }

            return response;
        }

        /// <summary>
        /// Passes the raw reply to the EMV tag handler only when its text starts with the
        /// authorization-confirmation code. Otherwise it does nothing.
        /// </summary>
        private async Task CheckFor3305Response(byte[] response, string responseString)
        {
            if (responseString.StartsWith(EmvAuthorizationConfirmationResponse))
            {
                await GetIngenicoEMVTagResponse.HandleEmvResponseWithTags(response, IsUppDevice());
            }
        }

        protected virtual async Task SaveStateAsync()
        {
            // Without this delay we noticed that the pin pad we were testing would return status zero to the save state command.
            await Task.Delay(250).ConfigureAwait(false);
            await SaveRestoreStateAsync("S").ConfigureAwait(false);
        }

        protected virtual async Task RestoreStateAsync()
        {
            await SaveRestoreStateAsync("R").ConfigureAwait(false);
        }

        protected virtual async Task ClearStateAsync()
        {
            await SaveRestoreStateAsync("C").ConfigureAwait(false);
        }
        #endregion
    }

}
