/*
 * Handles the Ingenico pin pad's soft-key choice screens, yes/no screens, PIN, postal code, tip
 * and signature entry, and prompt-driven keyed input. Each device call either fills an on-device
 * form through ingenicoFormEntry or sends a dotted RBA command string ("20.", "21.", "27.", "31.")
 * through WriteReadPacketAsync and then parses the reply. Every reply is checked for its command
 * prefix and a single status character, where "1" is turned into a Cancelled PinPadException and
 * anything but "0" into an Error. Signature capture reads a block count and then fetches that many
 * numbered variables, which GetSignatureDataAsync joins and converts. The public overrides first
 * default a null beginning-event argument to Skip and return an empty result unless its Action is
 * Continue.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Commands;
using TriPos.PinPads.Common;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.Ingenico
{
    public partial class IngenicoRbaPinPad : PinPad
    {
        #region Soft Key Choice Requests

        /// <summary>
        /// Shows the multi-selection form with header, subheader and prompt, and returns the
        /// zero-based index into choices of the button pressed; ESC is raised as a Cancelled
        /// PinPadException.
        /// </summary>
        private async Task<int> GetMultiSelectionChoiceAsync(string prompt, string[] choices, string header, string subHeader)
        {
            var numOfKeys = MaximumChoices;
            // Choices are placed on the last buttons of the MaximumChoices slots. For example,
            // with MaximumChoices of 6 and 3 choices, choiceStart is 3 and choices go on sel4,
            // sel5 and sel6.
            var choiceStart = numOfKeys - choices.Length;
            // When there are more choices than slots, start at the first slot, and only the first
            // MaximumChoices choices get a button.
            if (choiceStart < 0)
            {
                choiceStart = 0;
            }
            var updateTextItems = new List<UpdateTextItem>();
            var showButtonIds = new List<string>();
            for (var index = choiceStart; index < numOfKeys; index++)
            {
                updateTextItems.Add(new UpdateTextItem()
                {
                    Id = "sel" + (index + 1).ToString(),
                    Text = choices[index - choiceStart],
                    Type = UpdateTextItem.ControlType.Button
                });
                showButtonIds.Add("sel" + (index + 1).ToString());
            }
            // Empty or null texts become a single space, so that every field is sent a non-empty
            // value.
            header=string.IsNullOrEmpty(header) ? " " : header;
            subHeader=string.IsNullOrEmpty(subHeader) ? " " : subHeader;
            prompt=string.IsNullOrEmpty(prompt) ? " " : prompt;
            // The prompt goes into device variable 110 rather than into a form field, and unlike
            // the header texts it is not passed through SpacesForInvalidCharacters.
            await this.pinPadConfiguration.SetVariable("110", prompt);
            updateTextItems.Add(new UpdateTextItem() { Id = "HEADER1", Text = ingenicoPinPadDisplay.SpacesForInvalidCharacters(header), Type = UpdateTextItem.ControlType.TextField });
            updateTextItems.Add(new UpdateTextItem() { Id = "SUBHEADER1", Text = ingenicoPinPadDisplay.SpacesForInvalidCharacters(subHeader), Type = UpdateTextItem.ControlType.TextField });
            await Task.Delay(100).ConfigureAwait(false);
            // Only the buttons in showButtonIds are made visible, so unused sel slots stay hidden.
            var selection = await this.ingenicoFormEntry.FormEntryAsync("tpselmulti.k3z", updateTextItems, null, showButtonIds.ToArray(), true).ConfigureAwait(false);
            switch (selection)
            {
                case PinPadTransport.StringEsc:
                    throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
                default:
                    // This maps the pressed button number back to a choice index. In the example
                    // above, a reply of "5" gives 5 - 3 - 1 = 1, which is choices[1]. A
                    // non-numeric reply other than ESC makes int.Parse throw FormatException.
                    return int.Parse(selection)- choiceStart - 1;
            }
        }

        /// <summary>
        /// This is the single-prompt variant of GetMultiSelectionChoiceAsync. It uses the tpsel
        /// form and one promptline1 field, with the same right-aligned button layout and index
        /// mapping.
        /// </summary>
        private async Task<int> GetChoiceAsync(string prompt, string[] choices)
        {
            var numOfKeys = MaximumChoices;
            var choiceStart = numOfKeys - choices.Length;
            if (choiceStart < 0)
            {
                choiceStart = 0;
            }
            var updateTextItems = new List<UpdateTextItem>();
            var showButtonIds = new List<string>();
            for (var index = choiceStart; index < numOfKeys; index++)
            {
                updateTextItems.Add(new UpdateTextItem()
                {
                    Id = "sel" + (index + 1).ToString(),
                    Text = choices[index - choiceStart],
                    Type = UpdateTextItem.ControlType.Button
                });
                showButtonIds.Add("sel" + (index + 1).ToString());
            }
            // Unlike the multi-selection form, an empty prompt is not replaced with a space here.
            updateTextItems.Add(new UpdateTextItem() { Id = "promptline1", Text = ingenicoPinPadDisplay.SpacesForInvalidCharacters(prompt), Type = UpdateTextItem.ControlType.TextField });
            await Task.Delay(100).ConfigureAwait(false);
            var selection = await this.ingenicoFormEntry.FormEntryAsync("tpsel.k3z", updateTextItems, null, showButtonIds.ToArray(), true).ConfigureAwait(false);
            switch (selection)
            {
                case PinPadTransport.StringEsc:
                    throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
                default:
                    // The reply is the button number. With choiceStart 3, a reply of "4" maps to
                    // index 0.
                    return int.Parse(selection) - choiceStart - 1;
            }
        }

        #endregion

        #region Yes/No Requests

        /// <summary>
        /// Appends the amount in the current culture's currency format to the prompt. Under en-US,
        /// "Total" and 12.5 become "Total $12.50". The question is then asked through
        /// GetYesNoAsync.
        /// </summary>
        private async Task<bool> GetConfirmAmountAsync(string prompt, decimal amount, string model = "")
        {
            // A null model is normalised to an empty string before being passed on.
            if (model == null) model = string.Empty;
            var result = await GetYesNoAsync($"{prompt} {amount:C}", model);
            return result;
        }

        /// <summary>
        /// Returns true only for a "Y" reply or a carriage return (the Enter key). ESC throws a
        /// Cancelled PinPadException, and every other reply yields false.
        /// </summary>
        private async Task<bool> GetYesNoAsync(string prompt, string model = "")
        {
            var enterButtonValue = '\r'.ToString();
            var updateTextItems = new List<UpdateTextItem>()
            {
                new UpdateTextItem() { Id = "promptline1", Text = ingenicoPinPadDisplay.SpacesForInvalidCharacters(prompt), Type = UpdateTextItem.ControlType.TextField }
            };
            var result = await this.ingenicoFormEntry.FormEntryAsync("tpyesno.k3z", updateTextItems, true);
            switch (result)
            {
                case PinPadTransport.StringEsc:
                    throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
                default:
                    return result == "Y" || result == enterButtonValue;
            }
        }

        /// <summary>
        /// Yes/no form with header, subheader and body text. Unlike GetYesNoAsync it has no ESC
        /// case, so ESC simply returns false instead of throwing.
        /// </summary>
        private async Task<bool> GetYesNoText(string header, string subheader, string text)
        {
            var enterButtonValue = '\r'.ToString();
            header=string.IsNullOrEmpty(header) ? " " : header;
            subheader = string.IsNullOrEmpty(subheader) ? " " : subheader;
            text = string.IsNullOrEmpty(text) ? " " : text;
            var updateTextItems = new List<UpdateTextItem>()
            {
                new UpdateTextItem() { Id = "header1", Text = ingenicoPinPadDisplay.SpacesForInvalidCharacters(header), Type = UpdateTextItem.ControlType.TextField },
                new UpdateTextItem() { Id = "subheader1", Text = ingenicoPinPadDisplay.SpacesForInvalidCharacters(subheader), Type = UpdateTextItem.ControlType.TextField },
                new UpdateTextItem() { Id = IsUppDevice() ? "SELECTTEXT" : "linedisplay2", Text = ingenicoPinPadDisplay.SpacesForInvalidCharacters(text), Type = UpdateTextItem.ControlType.TextField }
            };
            var result = await this.ingenicoFormEntry.FormEntryAsync("yesnotext.k3z", updateTextItems, true).ConfigureAwait(false);
            return result == "Y" || result == enterButtonValue;
        }
        #endregion





        /// <summary>
        /// Reads the FormVersion configuration value. When it is below 20 (an unreadable value
        /// counts as 0), every CRLF pair in the tip prompt is flattened to a space. The event args
        /// are changed in place.
        /// </summary>
        public async Task RemoveNewLineCharacterFromTipPrompt(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs)
        {
            var configurationResponse = await this.pinPadConfiguration.GetConfigurationAsync(FormVersion);
            if (configurationResponse.ToIntWithDefault(0) < 20)
            { 
                getTipSelectionBeginningEventArgs.Prompt = getTipSelectionBeginningEventArgs.Prompt.Replace("\r\n", " "); 
            }
        }
        
        /// <summary>
        /// Matches the upper-cased enum name against the known transaction types and returns the
        /// localized prompt text. Any other type returns null, so callers must handle a missing
        /// label.
        /// </summary>
        protected static string GetTransactionTypeDisplayText(TransactionType transactionType, PinPadPromptMessagesLocalized prompts)
        {
            switch (transactionType.ToString().ToUpper())
            {
                case "SALE":
                    return prompts.Sale;
                case "AUTHORIZATION":
                    return prompts.Authorization;
                case "REFUND":
                    return prompts.Refund;
                case "RETURN":
                    return prompts.Return;
                case "REVERSAL":
                    return prompts.Reversal;
                case "FORCEPOST":
                    return prompts.ForcePost;
                case "VOID":
                    return prompts.Void;
                default:
                    return null;
            }
        }


        #region Data entry util

        /// <summary>
        /// Fills signatureResult through GetSignatureEntryAsync and maps cancellation and timeout
        /// onto status codes instead of letting them escape. Other PinPadExceptions are rethrown
        /// unchanged.
        /// </summary>
        internal async Task PopulateSignatureResult(ISignatureResult signatureResult, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            if (this.CanDoSignatureEntry == false)
            {
                //if the device can't do signature entry, then set signature status code to skipped 
                signatureResult.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                return;
            }
            // A null argument is treated as Skip, so the method returns without touching
            // signatureResult.
            getSignatureEntryBeginningEventArgs = getSignatureEntryBeginningEventArgs ?? new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getSignatureEntryBeginningEventArgs.Action != PinPads.BeginningEvents.BeginningEventAction.Continue)
            { 
                return; 
            }
            try
            {
                signatureResult.Signature = await GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs.Prompt, getSignatureEntryBeginningEventArgs.Format, this.UserInputTimeout).ConfigureAwait(false);
                // When no signature data comes back, SignatureStatusCodeDto is left as the caller
                // set it.
                if (signatureResult.Signature != null)
                {
                    signatureResult.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
                }
            }
            catch (PinPadException pinPadException) when (pinPadException.Status == TransactionFlowStatus.SignatureCancelled)
            {
                signatureResult.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                Log.Debug("Cardholder cancelled getting the signature", RequestGuid);
            }
            catch (TimeoutException)
            {
                signatureResult.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                Log.Debug("PIN pad timed out while getting the signature", RequestGuid);
            }
            catch (PinPadException)
            {
                throw;
            }
        }
        #endregion

        #region Override PinPad

        /// <summary>
        /// Sends the "31." PIN request for the given account number and splits the reply into PIN
        /// block and serial number. It returns null when the event is not Continue, and throws if
        /// the account number is empty.
        /// </summary>
        public override async Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs)
        {
            getPinEntryBeginningEventArgs = getPinEntryBeginningEventArgs ?? new GetPinEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getPinEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return null;
            }
            if (string.IsNullOrEmpty(getPinEntryBeginningEventArgs.AccountNumber))
            {
                throw new PinPadException(PinPadErrorCode.Error, "Account number cannot be empty/null.");
            }

            // The request is "31.D*14", then a field separator, then the account number.
            var pinRequestCommand = new StringBuilder("31.");
            pinRequestCommand.Append("D");
            pinRequestCommand.Append("*");
            pinRequestCommand.Append("14");
            pinRequestCommand.Append(PinPadTransport.StringFs);
            pinRequestCommand.Append(getPinEntryBeginningEventArgs.AccountNumber);

            var response = await WriteReadPacketAsync(pinRequestCommand.ToString(), UserInputTimeout).ConfigureAwait(false);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 31. response response is null");
            }
            var responseText = response.ToAsciiString();
            if (responseText.StartsWith("31.") == false)
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionFailed + " : IngenicoRBA or IngenicoUPP 31. response type=" + responseText);
            }
            // The character right after "31." is the status: "0" means success, "1" means
            // cancelled, and anything else is an error.
            var status = responseText.Substring("31.".Length, 1);
            if (status == "1")
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled + " : IngenicoRBA or IngenicoUPP 31. cancelled");
            }
            if (status != "0")
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionFailed + " : IngenicoRBA or IngenicoUPP 31. error s=" + status);
            }
            var data = responseText.Substring("31.".Length + 1);
            // The last 20 characters of the data are the serial number and everything before them
            // is the PIN block. For example, 36 characters of data give a 16-character PIN block.
            // Data shorter than 20 characters makes Substring throw.
            var pinBlock = data.Substring(0, (data.Length - 20));
            var serialNumber = data.Substring(pinBlock.Length);
            return new PinData(pinBlock, serialNumber);
        }
        /// <summary>
        /// Requests postal code entry through the keyed-input command, using prompt index 227,
        /// format index 11 and '0' as the display character. The event's IsCanadaProcessor flag
        /// selects alphanumeric entry ("27.") over numeric entry ("21.").
        /// </summary>
        public override async Task<string> GetPostalCodeEntryAsync(GetPostalCodeEntryBeginningEventArgs getPostalCodeEntryBeginningEventArgs)
        {
            getPostalCodeEntryBeginningEventArgs = getPostalCodeEntryBeginningEventArgs ?? new GetPostalCodeEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getPostalCodeEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return null;
            }
            var postalCode = await GetInputAsync(227, 11, getPostalCodeEntryBeginningEventArgs.MinimumEntry, getPostalCodeEntryBeginningEventArgs.MaximumEntry, getPostalCodeEntryBeginningEventArgs.IsCanadaProcessor, inputRequestDisplayCharacter: '0').ConfigureAwait(false);
            return postalCode;
        }
        /// <summary>
        /// This method is not async, so the NotImplementedException is thrown directly at the call
        /// rather than stored in a returned Task.
        /// </summary>
        public override Task<SecurityCodeData> GetSecurityCodeEntryAsync(GetSecurityCodeEntryBeginningEventArgs getSecurityCodeEntryBeginningEventArgs)
        {
            throw new NotImplementedException("IngenicoRBA or IngenicoUPP security code is included in keyed data");
        }
        /// <summary>
        /// Captures a signature only when the event's Action is Continue, and returns null
        /// otherwise, including when the argument is null.
        /// </summary>
        public override async Task<SignatureData> GetSignatureEntryAsync(GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            SignatureData signatureData = null;
            getSignatureEntryBeginningEventArgs = getSignatureEntryBeginningEventArgs ?? new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getSignatureEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                signatureData = await GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs.Prompt, getSignatureEntryBeginningEventArgs.Format, this.UserInputTimeout).ConfigureAwait(false);
            }
            return signatureData;
        }
        /// <summary>
        /// Requests up to 10 numeric digits and reads them as cents. For example, an input of
        /// "1250" gives 12.50, and an empty or whitespace input gives 0.00.
        /// </summary>
        public override async Task<decimal> GetTipEntryAsync(GetTipEntryBeginningEventArgs getTipEntryBeginningEventArgs)
        {
            decimal tipAmount = new decimal();
            var divisor = 100m;
            getTipEntryBeginningEventArgs = getTipEntryBeginningEventArgs ?? new GetTipEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getTipEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return tipAmount;
            }
            // The language is set before the input prompt is shown, so the prompt appears in the
            // requested language.
            await this.SetLanguage(getTipEntryBeginningEventArgs.LanguageCode);
            var input = await GetInputAsync(301, 3, 0, 10, false).ConfigureAwait(false);
            tipAmount = string.IsNullOrWhiteSpace(input) ? 0.00m : (decimal)int.Parse(input) / divisor;
            return tipAmount;
        }
        #endregion
        #region Private PinPad Methods

        /// <summary>
        /// Request to Pin Pad for keyed entry
        /// </summary>
        /// <param name="promptIndex">prompt index</param>
        /// <param name="formatIndex">format index</param>
        /// <param name="minimumInput">0-99 minimum entry</param>
        /// <param name="maximumInput">0-99 maximum entry</param>
        /// <param name="isAlphaNumeric">is alphanumeric entry</param>
        /// <returns>Null or Input string between [minimum and maximum] inclusive</returns>
        private async Task<string> GetInputAsync(int promptIndex, int formatIndex, int minimumInput, int maximumInput, bool isAlphaNumeric, char inputRequestDisplayCharacter = '0')
        {
            // Builds and sends a keyed-input command, then returns the text after the status
            // character. Numeric entry uses "21." with the input form and alphanumeric entry uses
            // "27." with the alpha form.
            string inputRequestCommand = string.Empty;
            string defaultFormName = string.Empty;





            if (isAlphaNumeric)
            {
                inputRequestCommand = "27.";
                defaultFormName = "alpha.k3z";
            }
            else
            {
                inputRequestCommand = "21.";
                defaultFormName = "input.k3z";
            }
            // Layout: command, display character, minimum and maximum as two digits each, prompt
            // index, FS, format index, FS, form name. For example, numeric entry with min 0, max
            // 10, prompt 301 and format 3 gives "21.0" "00" "10" "301" FS "3" FS "input.k3z".
            // Values above 99 would print three digits.
            var inputRequestCommandBuffer = new StringBuilder(inputRequestCommand);
            inputRequestCommandBuffer.Append(inputRequestDisplayCharacter); //Asterisk/0 Display
            inputRequestCommandBuffer.Append(minimumInput.ToString("D2"));
            inputRequestCommandBuffer.Append(maximumInput.ToString("D2"));
            inputRequestCommandBuffer.Append(promptIndex);
            inputRequestCommandBuffer.Append(PinPadTransport.StringFs);
            inputRequestCommandBuffer.Append(formatIndex);
            inputRequestCommandBuffer.Append(PinPadTransport.StringFs);
            inputRequestCommandBuffer.Append(defaultFormName);
            var response = await WriteReadPacketAsync(inputRequestCommandBuffer.ToString(), UserInputTimeout).ConfigureAwait(false);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP " + inputRequestCommand + " response is null");
            }
            // The reply must be long enough to hold the prefix plus the status character before
            // the status is read.
            if (response.Length < inputRequestCommand.Length + 1)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP " + inputRequestCommand + " invalid response length l=" + response.Length.ToString());
            }
            var responseText = response.ToAsciiString();
            if (responseText.StartsWith(inputRequestCommand) == false)
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionFailed + " : IngenicoRBA or IngenicoUPP " + inputRequestCommand + " invalid response r=" + responseText.Substring(0, 2));
            }
            var status = responseText.Substring(inputRequestCommand.Length, 1);
            if (status == "1")
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled + " : IngenicoRBA or IngenicoUPP " + inputRequestCommand + " cancelled response");
            }
            if (status != "0")
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionFailed + " : IngenicoRBA or IngenicoUPP " + inputRequestCommand + " error response s=" + status);
            }
            // Everything after the status character is the entered text. For the example above, a
            // reply of "21.01250" returns "1250".
            return responseText.Substring(inputRequestCommand.Length + 1);
        }

        #endregion

        #region Signature Processing

        /// <summary>
        /// Sends "20." followed by the cleaned prompt to start signature capture. The status
        /// character is checked, and the block count that follows it is passed to
        /// GetSignatureDataAsync. A timeout is rethrown as a new TimeoutException with a
        /// signature-specific message.
        /// </summary>
        protected virtual async Task<SignatureData> GetSignatureEntryAsync(string prompt, SignatureFormat format, int timeout)
        {
            var request = new StringBuilder("20.");
            if (string.IsNullOrEmpty(prompt) == false)
            {
                request.Append(ingenicoPinPadDisplay.SpacesForInvalidCharacters(prompt));
            }
            try
            {
                var response = await WriteReadPacketAsync(request.ToString(), timeout).ConfigureAwait(false);

                // If the card-status handler reports "R", the same "20." request is written once
                // more, and the second reply is the one that gets parsed.
                string cardStatus = Handle09CardStatusResponse(response);
                if (!string.IsNullOrEmpty(cardStatus) && cardStatus == "R")
                {
                    response = await WriteReadPacketAsync(request.ToString(), timeout).ConfigureAwait(false);
                }

                if (response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 20. response response is null");
                }
                if (response.Length < ("20.".Length) + 1)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 20. response length=" + response.Length.ToString());
                }
                var responseText = response.ToAsciiString();
                if (responseText.StartsWith("20.") == false)
                {
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidResponse + " : IngenicoRBA or IngenicoUPP 20. response type=" + responseText);
                }
                var status = responseText.Substring("20.".Length, 1);
                if (status == "1")
                {
                    throw new PinPadException(PinPadErrorCode.Cancelled, "IngenicoRBA or IngenicoUPP 20. CANCEL pressed");
                }
                if (status != "0")
                {
                    throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 20. error status=" + status);
                }
                var signatureBlockCountString = responseText.Substring(("20.".Length + 1));
                return await GetSignatureDataAsync(signatureBlockCountString, format).ConfigureAwait(false);
            }
            catch (TimeoutException)
            {
                throw new TimeoutException("IngenicoRBA or IngenicoUPP 20. Timeout on Signature screen");
            }
        }
        /// <summary>
        /// Shows the signature-with-text form and reads the signature once the form returns
        /// something other than the clear key. The block count comes from variable 712 rather than
        /// from a command reply.
        /// </summary>
        private async Task<SignatureData> GetContractSignatureAsync(string header, string subHeader, string text, SignatureFormat format)
        {
            header=string.IsNullOrEmpty(header) ? " " : ingenicoPinPadDisplay.SpacesForInvalidCharacters(header);
            subHeader = string.IsNullOrEmpty(subHeader) ? " " : ingenicoPinPadDisplay.SpacesForInvalidCharacters(subHeader);
            text = string.IsNullOrEmpty(text) ? " " : ingenicoPinPadDisplay.SpacesForInvalidCharacters(text);

            var textList = new List<UpdateTextItem>()
            {
                new UpdateTextItem() { Id = "lblHeader", Text = header, Type = UpdateTextItem.ControlType.TextField },
                new UpdateTextItem() { Id = "lblSubHeader", Text = subHeader, Type = UpdateTextItem.ControlType.TextField },
                new UpdateTextItem() { Id = IsUppDevice() ? "SELECTTEXT" : "linedisplay2", Text = text, Type = UpdateTextItem.ControlType.TextField }
            };

            var yesNoButtonValue = "\x8";  //CLEAR
            string yesNoResponse;
            // A reply of backspace (the CLEAR key) shows the form again, so the form repeats until
            // any other key ends it.
            while (yesNoButtonValue == "\x8")
            {
                yesNoResponse = await this.ingenicoFormEntry.FormEntryAsync("SIGNTEXT.K3Z", textList, true).ConfigureAwait(false);
                yesNoButtonValue = yesNoResponse;
            }
            // ESC cancels. Any other non-clear reply goes on to read the signature.
            if (yesNoButtonValue == PinPadTransport.StringEsc)
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
            }

            string signatureBlockCountString = await GetVariableAsync(712).ConfigureAwait(false);
            return await GetSignatureDataAsync(signatureBlockCountString, format).ConfigureAwait(false);
        }

        /// <summary>
        /// Parses the block count, reads variables 700 through 700 + count - 1 in order, joins
        /// them, and turns the text into bytes. For example, a count of 3 reads variables 700, 701
        /// and 702.
        /// </summary>
        private async Task<SignatureData> GetSignatureDataAsync(string signatureBlockCountString, SignatureFormat format)
        {
            int signatureBlockCount;
            // Null, non-numeric or out-of-range counts are wrapped as an Error PinPadException
            // that carries the parser's message.
            try
            {
                signatureBlockCount = int.Parse(signatureBlockCountString);
            }
            catch (ArgumentNullException ex)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP GetVariableCommand exception message=" + ex.Message);
            }
            catch (FormatException ex)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP GetVariableCommand exception message=" + ex.Message);
            }
            catch (OverflowException ex)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP GetVariableCommand exception message=" + ex.Message);
            }

            // A zero or negative count is rejected before any variable is read.
            if (signatureBlockCount <= 0)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP GetVariableCommand invalid block count=" + signatureBlockCount.ToString() + "(" + signatureBlockCountString + ")");
            }

            var signatureData = new StringBuilder();
            for (int signatureBlock = 0; signatureBlock < signatureBlockCount; signatureBlock++)
            {
                string signatureDataPart = await GetVariableAsync(700 + signatureBlock).ConfigureAwait(false);
                signatureData.Append(signatureDataPart);
            }
            var signatureBytes = System.Text.Encoding.ASCII.GetBytes(signatureData.ToString());

            // The signature is returned in 3-byte ASCII combinations; convert them unless ASCII output was requested.
            if (format != SignatureFormat.Ascii)
            {
                // BMP output asks the converter for its 2-byte mode. Every other non-ASCII format
                // uses the default mode.
                var use2Byte = format == SignatureFormat.Bmp;
                signatureBytes = Shared.Utilities.SignatureUtility.ConvertAscii3Byte(signatureBytes, use2Byte);
            }

            return new SignatureData(format, signatureBytes);
        }
        #endregion





        #region Input Type handling
        /// <summary>
        /// Prompt-driven input. The prompt must be an IngenicoRbaInputPrompt, or the cast throws
        /// InvalidCastException. Its indexes and limits are combined with the selected input format
        /// and passed to the command-level GetInputAsync.
        /// </summary>
        protected override async Task<string> GetInputAsync(Prompt prompt, InputFormatType? formatType)
        {
            string rawString = null;
            var inputprompt = (IngenicoRbaInputPrompt)prompt;
            // The format table is loaded before the lookup, because inputFormats is read right
            // after.
            LoadInputFormats();

            // A null or unknown format type falls back to the prompt's DefaultFormatType, which is
            // then looked up in the same table.
            if (formatType == null || !(inputFormats.ContainsKey(formatType.Value))) 
            {
                Log.Warn("Format ID does not exist. Using default format :" + inputprompt.DefaultFormatType.ToString(), RequestGuid);
                formatType = inputprompt.DefaultFormatType;
            }

            var inputFormat = inputFormats[formatType.Value];
            // The format's MaxEntries overrides the prompt's limit when it is set, and the
            // prompt's DisplayChar is converted to the display character.
            rawString = await GetInputAsync(inputprompt.PromptIdx, inputFormat.FormatIdx, inputprompt.MinEntries, inputFormat.MaxEntries ?? inputprompt.MaxEntries, inputprompt.IsAlphaNumeric, (char)inputprompt.DisplayChar).ConfigureAwait(false);
            return rawString;
        }

        #endregion
    }
}
