/*
 * Implements the user-input side of the VeriFone XPI pin pad driver: keyboard entry,
 * multiple-choice and yes/no screens, PIN, postal code, security code, cashback and tip entry,
 * plus the idle screen, transaction cancel and card-presence checks. Most device operations build
 * an ASCII command string from a command prefix, field values and PinPadTransport.StringFs
 * separators, send it through WriteReadPacketAsync or WritePacketAsync, and turn the prefix of the
 * ASCII reply into a value or a PinPadException. The entry points that take beginning-event
 * arguments treat a null argument as Skip and return a default value unless the action is
 * Continue. GetKeyboardInput serves postal code, security code and prompt-driven input, while
 * GetChoice serves GetYesNo and GetConfirmAmount. CancelTransactionAsync and
 * RefreshIdleScreenAsync both end with ResetAsync.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using static TriPos.PinPads.BeginningEvents.BeginningEventArgs;

namespace TriPos.PinPads.VeriFone
{
    public partial class VeriFoneXpiPinPad : PinPad
    {
        #region Public Properties

        /// <summary>
        /// Timeout in milliseconds for user-input commands; GetKeyboardInput sends it to the device
        /// in whole seconds, so the default 60000 becomes "060".
        /// </summary>
        [ExcludeFromCodeCoverage]
        public int UserInputTimeout { get; set; } = 60000;

        /// <summary>
        /// Selects the screen layout in GetChoice: Vx820 and Vx690 allow 16 characters per prompt
        /// and choice, and any other type falls back to 9 prompt and 7 choice characters.
        /// </summary>
        protected XpiVxType xpiXpiVxType = XpiVxType.Vx820;

        #endregion

        protected int UserInputTimeoutSplitter = 1000;

        public VeriFoneXpiPinPad(IPinPadTransport transport) : base(transport)
        {
            // Initialize runs before the helper objects are built, so anything it sets up is in
            // place when they are created.
            this.Initialize();

            // The display must be created first because the EMV configuration and reboot helpers
            // below receive it in their constructors.
            pinPadDisplay = new VerifoneXpiPinPadDisplay(transport);
            emvConfiguration = new VerifoneXpiPinPadEmvConfig(transport, pinPadDisplay, PacketValidator, RequestHandler);
            pinPadReboot = new VerifoneXpiPinPadReboot(Transport, pinPadDisplay);

            pinPadReset = new TriPos.PinPads.Commands.Reset.VerifoneXpiPinPadReset(Transport);
        }

        /// <summary>
        /// Sends one keyboard-entry command and retries up to three times while the entered text is
        /// outside the minimum and maximum lengths; a limit of zero or less disables that bound.
        /// </summary>
        internal virtual async Task<string> GetKeyboardInput(string prompt, bool echoInput, bool alphanumeric, int minimumEntries, int maximumEntries, int timeout)
        {
            // Keyboard entry is only allowed when the country mode is Usa; any other mode fails
            // before anything is sent.
            if (XpiCountryMode != CountryCode.Usa)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Canada mode does not allow keyboard input.");
            }

            // A fresh command is built on each attempt, so a retry repeats the same prompt with
            // the same settings.
            for (var keyboardInputTry = 0; keyboardInputTry < 3; keyboardInputTry++)
            {
                var builder = new StringBuilder(Z52Command);
                builder.Append(prompt);
                builder.Append(PinPadTransport.StringFs);
                builder.Append(echoInput ? "1" : "0");
                // The timeout goes out as whole seconds padded to at least three digits: 60000 ms
                // becomes "060" and 1500 ms becomes "001"; D3 only pads, so 1500000 ms would
                // produce the four digits "1500".
                builder.AppendFormat("{0:D3}", timeout / 1000);
                // Maximum entries are padded to two digits, so 10 becomes "10" and 4 becomes "04".
                builder.AppendFormat("{0:D2}", maximumEntries);
                builder.Append(PinPadTransport.StringFs);
                builder.Append(alphanumeric ? "0" : "1"); // 0 = Full keyboard, 1 = Numeric pad only

                // The read waits 5 longer than the timeout given to the device, leaving room for a
                // reply that arrives just as the device times out.
                var response = await WriteReadPacketAsync(builder.ToString(), timeout + 5)
                    .ConfigureAwait(false);
                if (response == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Z51 response is null");
                }
                if (response.Length < 3)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Z51 invalid response length l=" + response.Length);
                }

                var commandResponse = response.ToAsciiString();
                if (!commandResponse.StartsWith(Z51Response))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Z51 invalid response r=" + commandResponse.Substring(0, Z51Response.Length));
                }

                var input = commandResponse.Substring(Z51Response.Length);
                // A reply starting with "?" is reported as a transaction timeout and ends the
                // method at once instead of retrying.
                if (input.StartsWith("?"))
                {
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionTimeout + " :  VerifoneXPI Z51");
                }

                // A reply whose data starts with a NUL character is treated as an empty entry,
                // which is accepted when minimumEntries is zero.
                if (input.StartsWith("\0"))
                {
                    input = string.Empty;
                }

                // With minimumEntries 5, an entry of "123" is only logged and the loop tries
                // again; after the third bad entry the method throws.
                if (minimumEntries > 0 && input.Length < minimumEntries)
                {
                    Log.Info("VerifoneXPI Z51 input is too short", RequestGuid);
                }
                else if (maximumEntries > 0 && input.Length > maximumEntries)
                {
                    Log.Info("VerifoneXPI Z51 input is too long", RequestGuid);
                }
                else
                {
                    return input;
                }
            }

            // Reached only after three attempts that each returned text outside the allowed
            // length.
            throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI could not get keyboard input");
        }

        /// <summary>
        /// Gets a choice input from the user
        /// </summary>
        /// <param name="prompt">The prompt will be split if it is
        /// not empty into maximum 2 lines.  When empty no prompt is displayed in the request.</param>
        /// <param name="choices">the choices to select from must not be empty</param>
        /// <param name="timeout">time out value in mS</param>
        /// <param name="enterChoice">If specified this value will be returned if the ENTER key is pressed on a pinpad</param>
        /// <param name="prompts">List of user choices</param>
        /// <returns>the index of the item chosen by the user</returns>
        protected async Task<int> GetChoice(string prompt, string[] choices, LanguageCode languageCode, int timeout, int enterChoice = -1, string[] prompts = null)
        {
            // Both limits depend on xpiXpiVxType and are used to cut prompt lines and choice
            // labels so they fit the screen.
            int promptLength;
            int choicesLength;

            if (xpiXpiVxType == XpiVxType.Vx820)
            {
                promptLength = 16;
                choicesLength = 16;
            }
            else if (xpiXpiVxType == XpiVxType.Vx690)
            {
                promptLength = 16;
                choicesLength = 16;
            }
            else
            {
                //Vx680
                promptLength = 9;
                choicesLength = 7;
            }

            var commandBuffer = new StringBuilder(S13Command);

            // Caller-supplied prompt lines take priority; otherwise the single prompt is split
            // into at most two lines of promptLength characters.
            var updatedPrompts = !prompts.IsEmptyOrNull() ? prompts : pinPadDisplay.SplitTextForDisplay(prompt, promptLength, 2, RequestGuid);

            // Exactly two prompt fields are always sent, each followed by a field separator, even
            // when fewer prompt lines exist.
            for (var index = 0; index < 2; index++)
            {
                // Assumes updatedPrompts can be indexed at 0 and 1, or that
                // ShouldDisplayWhitespaceForPrompt picks the blank prompt for the missing entries.
                var promptItem = GetChoicePromptItem(updatedPrompts, index, promptLength);
                commandBuffer.Append(promptItem);
                commandBuffer.Append(PinPadTransport.StringFs);
            }

            // At most four choices are sent; extra entries in choices are ignored and each label
            // is cut to choicesLength characters.
            var maxChoicesLength = Math.Min(choices.Length, 4);
            var index1 = 0;
            for (; index1 < maxChoicesLength; index1++)
            {
                commandBuffer.Append(choices[index1].Length > choicesLength ? choices[index1].Substring(0, choicesLength) : choices[index1]);
                commandBuffer.Append(PinPadTransport.StringFs);
            }

            // The command always carries four choice fields, so with two choices two empty
            // separators follow, keeping the later fields in place.
            for (; index1 < 4; index1++) // add field separators for empty slots
            {
                commandBuffer.Append(PinPadTransport.StringFs);
            }

            // The final flag is "1" for French and "0" for every other language.
            if (languageCode == LanguageCode.French)
            {
                commandBuffer.Append("1");
            }
            else
            {
                commandBuffer.Append("0");
            }

            var response = await WriteReadPacketAsync(commandBuffer.ToString(), timeout)
                .ConfigureAwait(false);
            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S13 response is null");
            }
            if (response.Length < 2)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S13 invalid response length l=" + response.Length);
            }

            var commandResponse = response.ToAsciiString();
            // Reply codes are read from the first two characters: "02" is a timeout, "00" is the
            // ENTER key, and "03" or "04" means cancelled.
            if (commandResponse.StartsWith("02"))
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionTimeout + " :  VerifoneXPI S13");
            }
            if (commandResponse.StartsWith("00"))
            {
                // ENTER is only accepted when the caller supplied a non-negative enterChoice; the
                // default -1 turns ENTER into an error.
                if (enterChoice < 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S13 ENTER pressed with no enter choice");
                }
                Log.Debug("VerifoneXPI S13" + $" ENTER pressed returning enter choice {enterChoice}", RequestGuid);
                return enterChoice;
            }
            if (commandResponse.StartsWith("03") || commandResponse.StartsWith("04"))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S13 cancelled response");
            }
            if (commandResponse.StartsWith(S13Choice1) || commandResponse.StartsWith(S13Choice2) || commandResponse.StartsWith(S13Choice3) || commandResponse.StartsWith(S13Choice4))
            {
                // The two-digit reply code minus 10 gives the zero-based index; a reply starting
                // with "12", for example, returns 2.
                return int.Parse(commandResponse.Substring(0, 2)) - 10; // convert to a base 0 choice index value
            }
            throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S13 invalid response e=" + commandResponse.Substring(0, 2));
        }

        /// <summary>
        /// Picks one prompt line for the choice screen: a single space when
        /// ShouldDisplayWhitespaceForPrompt says so, otherwise the line cut to maxPromptLength
        /// characters.
        /// </summary>
        private string GetChoicePromptItem(string[] prompts, int index, int maxPromptLength)
        {
            string choicePrompt = ShouldDisplayWhitespaceForPrompt(prompts, index) ? " " : prompts[index];
            choicePrompt = choicePrompt.Length > maxPromptLength ? choicePrompt.Substring(0, maxPromptLength) : choicePrompt;
            return choicePrompt;
        }

        /// <summary>
        /// Shows the prompt followed by the amount formatted with the current culture's currency
        /// format and returns the yes/no answer.
        /// </summary>
        private async Task<bool> GetConfirmAmount(string prompt, decimal amount, LanguageCode languageCode, int timeout)
        {
            var yesResult = await GetYesNo($"{prompt} {amount:C}", languageCode, timeout)
                .ConfigureAwait(false);
            return yesResult;
        }

        /// <summary>
        /// Offers YES at index 0 and NO at index 1 and passes 0 as the ENTER choice, so pressing
        /// ENTER counts as YES.
        /// </summary>
        private async Task<bool> GetYesNo(string prompt, LanguageCode languageCode, int timeout)
        {
            var choice = await GetChoice(prompt, new[] { "YES", "NO" }, languageCode, timeout, 0)
                .ConfigureAwait(false);
            return choice == 0;
        }
        /// <summary>
        /// Prompts shorter than 17 characters turn each literal backslash-n sequence into a line
        /// break; longer prompts drop the sequence so the text runs on one line.
        /// </summary>
        private string BreakLineAdjustmentForTipMessage(string prompt)
        {
            if (prompt.Length < 17)
            {
                // Carriage returns are stripped after the replacement, so where
                // Environment.NewLine is "\r\n" only "\n" remains; "TIP\\nAMT" becomes "TIP" and
                // "AMT" separated by "\n".
                return prompt.Replace("\\n", Environment.NewLine).Replace("\r", string.Empty);
            }
            else
            {
                return prompt.Replace("\\n", string.Empty);
            }
        }

        public override async Task<decimal> GetCashbackEntryAsync(GetCashbackEntryBeginningEventArgs getCashbackEntryBeginningEventArgs)
        {
            decimal returnValue = default;
            // A null argument becomes a Skip action, so the method returns zero without touching
            // the device.
            getCashbackEntryBeginningEventArgs = getCashbackEntryBeginningEventArgs ?? new GetCashbackEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getCashbackEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                decimal input;
                // Re-prompts until the amount is not above MaximumAmount and is a whole multiple
                // of AmountIncrement; with a maximum of 100 and an increment of 5, 23 and 105 are
                // rejected and 20 is returned.
                do
                {
                    input = await GetAmountInputAsync(GetAmountInputPrompt.GetCashbackEntry, getCashbackEntryBeginningEventArgs.LanguageCode).ConfigureAwait(false);
                }
                while (input > getCashbackEntryBeginningEventArgs.MaximumAmount || input % getCashbackEntryBeginningEventArgs.AmountIncrement != 0);
                returnValue = input;
            }

            return returnValue;
        }

        public override async Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs)
        {
            PinData returnValue = null;
            getPinEntryBeginningEventArgs = getPinEntryBeginningEventArgs ?? new GetPinEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getPinEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // The account number is part of the PIN command, so an empty or null value is
                // rejected before anything is sent.
                if (string.IsNullOrEmpty(getPinEntryBeginningEventArgs.AccountNumber))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Account number cannot be empty/null.");
                }
                var builder = new StringBuilder(Z62Command);
                builder.Append(getPinEntryBeginningEventArgs.AccountNumber);
                builder.Append(PinPadTransport.StringFs);
                // Minimum and maximum PIN lengths are sent as two digits each, so 4 and 12 become
                // "0412".
                builder.Append(getPinEntryBeginningEventArgs.MinimumEntry.ToString("D2"));
                builder.Append(getPinEntryBeginningEventArgs.MaximumEntry.ToString("D2"));
                builder.Append("Y");
                builder.Append(getPinEntryBeginningEventArgs.Prompt);
                builder.Append(PinPadTransport.StringFs);
                builder.Append(PinPadTransport.StringFs);
                builder.Append("PLEASE WAIT...");
                try
                {
                    // The read uses UserInputTimeout plus UserInputTimeoutDeviceBuffer so the
                    // driver waits slightly longer than the device itself.
                    var response = await WriteReadPacketWithChecksAsync(builder.ToString(), UserInputTimeout + UserInputTimeoutDeviceBuffer).ConfigureAwait(false);
                    // A reply whose first byte is Eot means the entry was cancelled.
                    if (response[0] == PinPadTransport.Eot)
                    {
                        throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled + " : VerifoneXPI Z62.");
                    }

                    var commandResponse = response.ToAsciiString();
                    if (!commandResponse.StartsWith(X71Command))
                    {
                        var errorMessage = "VerifoneXPI Z62. response type = " + commandResponse;
                        // When the reply does not start with X71Command, its ending chooses the
                        // error: "03" reports that PIN bypass is not allowed and Z62Timeout
                        // reports a timeout.
                        if (commandResponse.EndsWith("03"))
                        {
                            throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.PinBypassNotAllowed + " : " + errorMessage);
                        }
                        if (commandResponse.EndsWith(Z62Timeout))
                        {
                            throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.TransactionTimeout + " : " + errorMessage);
                        }
                        throw new PinPadException(PinPadErrorCode.Error, errorMessage);
                    }

                    commandResponse = commandResponse.Substring(X71Command.Length);
                    // A bare "0" after the prefix means no PIN data came back, and the method
                    // returns null.
                    if (commandResponse == "0")
                    {
                        return null;
                    }

                    if (commandResponse.Length < X71ResponseMinimumDataLength)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI Z62. response invalid length=" + commandResponse.Length);
                    }
                    // The last 16 characters are the encrypted PIN block; the KSN is everything
                    // between the first character and that block, so 37 characters of data give a
                    // 20-character KSN from positions 1 to 20.
                    var encryptedPin = commandResponse.Substring(commandResponse.Length - 16);
                    var ksn = commandResponse.Substring(1, commandResponse.Length - 1 - 16);
                    returnValue = new PinData(encryptedPin, ksn);
                }
                catch (Exception)
                {
                    // Any failure, including the exceptions thrown above, sends X72Command to the
                    // device before the original exception is rethrown.
                    await WritePacketAsync(X72Command).ConfigureAwait(false);
                    throw;
                }
            }

            return returnValue;
        }

        public override async Task<string> GetPostalCodeEntryAsync(GetPostalCodeEntryBeginningEventArgs getPostalCodeEntryBeginningEventArgs)
        {
            string returnValue = null;
            getPostalCodeEntryBeginningEventArgs = getPostalCodeEntryBeginningEventArgs ?? new GetPostalCodeEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getPostalCodeEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // Postal code entry echoes keys and allows the full keyboard, with the length
                // limits taken from the event arguments.
                var postalCode = await GetKeyboardInput(XpiPostalCodePrompt, true, true, getPostalCodeEntryBeginningEventArgs.MinimumEntry, getPostalCodeEntryBeginningEventArgs.MaximumEntry, UserInputTimeout).ConfigureAwait(false);
                returnValue = postalCode;
            }

            return returnValue;
        }

        public override Task<TriPos.Shared.Common.SignatureData> GetSignatureEntryAsync(GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            throw new NotImplementedException();
        }

        public override async Task<decimal> GetTipEntryAsync(GetTipEntryBeginningEventArgs getTipEntryBeginningEventArgs)
        {
            decimal returnValue = default;
            getTipEntryBeginningEventArgs = getTipEntryBeginningEventArgs ?? new GetTipEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getTipEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                var tip = await GetAmountInputAsync(GetAmountInputPrompt.GetTipEntry, getTipEntryBeginningEventArgs.LanguageCode).ConfigureAwait(false);
                returnValue = tip;
            }

            return returnValue;
        }

        public override async Task<SecurityCodeData> GetSecurityCodeEntryAsync(GetSecurityCodeEntryBeginningEventArgs getSecurityCodeEntryBeginningEventArgs)
        {
            SecurityCodeData returnValue = null;
            getSecurityCodeEntryBeginningEventArgs = getSecurityCodeEntryBeginningEventArgs ?? new GetSecurityCodeEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getSecurityCodeEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // Security code entry hides the keys and allows the numeric pad only.
                var securityCode = await GetKeyboardInput(XpiSecurityCodePrompt, false, false, getSecurityCodeEntryBeginningEventArgs.MinimumEntry, getSecurityCodeEntryBeginningEventArgs.MaximumEntry, UserInputTimeout).ConfigureAwait(false);
                // An empty entry is recorded as NotProvided, any other entry as Provided with the
                // entered text.
                returnValue = new SecurityCodeData(string.IsNullOrEmpty(securityCode) ? SecurityCodeNotPresentReason.NotProvided : SecurityCodeNotPresentReason.Provided, securityCode);
            }

            return returnValue;
        }

        public override Task<bool> GetYesNoTextAsync(YesNoTextRequestDto request)
        {
            throw new NotImplementedException("VerifoneXPI does not support YesNoTextArea selection.");
        }

        public override Task<TriPos.Shared.Common.SignatureData> GetContractSignatureAsync(RequestContractSignatureDto request, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            throw new NotImplementedException();
        }

        protected override async Task<string> GetInputAsync(TriPos.PinPads.Common.Prompt prompt, InputFormatType? formatType)
        {
            // Only a VeriFoneXpiPrompt is accepted; any other Prompt type fails here with
            // InvalidCastException.
            var xpiPrompt = (VeriFoneXpiPrompt)prompt;
            var response = await GetKeyboardInput(xpiPrompt.Text, xpiPrompt.EchoInput, xpiPrompt.IsAlphaNumeric, xpiPrompt.MinEntries, xpiPrompt.MaxEntries, xpiPrompt.Timeout).ConfigureAwait(false);
            return response;
        }

        /// <summary>
        /// Builds the prompt table once; later calls keep the existing InputPrompts unchanged.
        /// </summary>
        protected override void LoadInputPrompts(bool isCanada)
        {
            if (InputPrompts != null)
            {
                return;
            }

            InputPrompts = new Dictionary<InputPromptType, TriPos.PinPads.Common.Prompt>
            {
                { InputPromptType.Tip, new VeriFoneXpiPrompt
                    {
                            PromptType = InputPromptType.Tip,
                            IsAlphaNumeric = true,
                            MinEntries = 0,
                            MaxEntries = 10,
                            DefaultFormatType = InputFormatType.Numeric,
                            Text = "TIP",
                            EchoInput = true,
                            Timeout = 60000,
                    }
                },
                { InputPromptType.Cashback, new VeriFoneXpiPrompt
                    {
                            PromptType = InputPromptType.Cashback,
                            IsAlphaNumeric = true,
                            MinEntries = 0,
                            MaxEntries = 10,
                            DefaultFormatType = InputFormatType.Numeric,
                            Text = "ENTER CASHBACK",
                            EchoInput = true,
                            Timeout = 60000,
                    }
                },
                { InputPromptType.Amount, new VeriFoneXpiPrompt
                    {
                            PromptType = InputPromptType.Amount,
                            IsAlphaNumeric = true,
                            MinEntries = 0,
                            MaxEntries = 10,
                            DefaultFormatType = InputFormatType.Numeric,
                            Text = "ENTER AMOUNT",
                            EchoInput = true,
                            Timeout = 60000,
                    }
                },
                { InputPromptType.PostalCode, new VeriFoneXpiPrompt
                    {
                            PromptType = InputPromptType.PostalCode,
                            IsAlphaNumeric = true,
                            MinEntries = 5,
                            MaxEntries = 10,
                            DefaultFormatType = InputFormatType.AlphaNumeric,
                            Text = XpiPostalCodePrompt,
                            EchoInput = true,
                            Timeout = 60000,
                    }
                },
                { InputPromptType.Phone, new VeriFoneXpiPrompt
                    {
                            PromptType = InputPromptType.Phone,
                            IsAlphaNumeric = true,
                            MinEntries = 10,
                            MaxEntries = 10,
                            DefaultFormatType = InputFormatType.Phone,
                            Text = "ENTER PHONE",
                            EchoInput = true,
                            Timeout = 60000,
                    }
                },
                { InputPromptType.EasyPay, new VeriFoneXpiPrompt
                    {
                            PromptType = InputPromptType.EasyPay,
                            IsAlphaNumeric = false,
                            MinEntries = 4,
                            MaxEntries = 4,
                            DefaultFormatType = InputFormatType.EasyPay,
                            Text = "ENTER EASYPAY CODE",
                            EchoInput = true,
                            Timeout = 60000,
                    }
                },
            };
        }

        /// <summary>
        /// True only when the Keyed flag is set in the allowed entry methods bitmask.
        /// </summary>
        protected bool KeyedEntryIsAllowed(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            return getCardEntryBeginningEventArgs.AllowedEntryMethods.HasFlag(EntryMethodsBitmask.Keyed);
        }

        public override Task<TriPos.Shared.Common.PrintResult> Print(string printData)
        {
            throw new NotImplementedException("Printing is not supported for this Verifone Xpi device.");
        }

        public override Task<BarcodeRead> ScanBarcodeAsync(BarcodeScanOptions options = null)
        {
            throw new NotImplementedException("Barcode scanning is not supported for this Verifone Xpi device.");
        }

        public override PinPadIdleScreenConfig IdleScreen { get; set; }

        public override Shared.Common.PinPadType Type => Shared.Common.PinPadType.XPI;

        protected CountryCode XpiCountryMode { get; set; }

        /// <summary>
        /// assume devices may wait the entire timeout value provided to them
        /// </summary>
        protected virtual int PinPadUserInputTimeout => UserInputTimeout;

        /// <summary>
        /// assume sometimes device responses do happen a little after what the device timeout is set to
        /// </summary>
        protected virtual int triPOSUserInputTimeout => UserInputWithFixedSixtySecondTimeout;

        /// <summary>
        /// No device command is sent when a transaction begins.
        /// </summary>
        public override void BeginTransaction()
        {
        }

        /// <summary>
        /// Cancel the transaction that is encapsulated in the Driver interface.
        /// </summary>
        public override async Task CancelTransactionAsync()
        {
            // A failure while waiting for card removal is only logged, so the reset below still
            // runs; exceptions from the reset itself propagate to the caller.
            try
            {
                await RemoveCardAsync().ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Log.Error("VerifoneXPI Remove Card Request ", exception, RequestGuid);
            }

            await ResetAsync().ConfigureAwait(false);
        }

        public override Task FilePutAsync(FilePutBeginningEventArgs filePutBeginningEventArgs)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends the finalize prompt to the display helper, passing 3 along with the text.
        /// </summary>
        protected virtual async Task DisplayFinalMessage(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs)
        {
            await pinPadDisplay.DisplayTextAsync(finalizeTransactionEventArgs.Prompt, 3, RequestGuid).ConfigureAwait(false);
        }

        public override async Task<TlvCollection> GetRequiredEmvTagsAsync(GetRequiredEmvTagsBeginningEventArgs getRequiredEmvTagsBeginningEventArgs)
        {
            var returnValue = new TlvCollection();
            // A null argument becomes Skip, so an empty TlvCollection is returned instead of
            // querying the device.
            getRequiredEmvTagsBeginningEventArgs = getRequiredEmvTagsBeginningEventArgs ?? new GetRequiredEmvTagsBeginningEventArgs(BeginningEventAction.Skip);
            if (getRequiredEmvTagsBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                var requiredEmvTags = await GetRequiredEmvTags(getRequiredEmvTagsBeginningEventArgs.RequestedTags).ConfigureAwait(false);
                returnValue = requiredEmvTags;
            }

            return returnValue;
        }

        public override async Task ResetAsync()
        {
            // Forwards to the ResetAsync overload with true.
            await ResetAsync(true).ConfigureAwait(false);
        }

        public override async Task SetLanguage(LanguageCode language)
        {
            // Completes without sending anything to the device.
            await Task.CompletedTask;
        }

        public override Task SoftResetAsync()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A non-blank idle message goes out after Z8Command with its text passed through
        /// SpacesForInvalidCharacters; a missing or blank message sends "Z8 " with no text.
        /// </summary>
        public override async Task RefreshIdleScreenAsync()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(IdleScreen?.Message))
                {
                    await WritePacketAsync(Z8Command + pinPadDisplay.SpacesForInvalidCharacters(IdleScreen.Message)).ConfigureAwait(false);
                }
                else
                {
                    await WritePacketAsync("Z8 ").ConfigureAwait(false);
                }
                // The reset follows the idle screen command inside the same try, so a timeout from
                // either step is logged and not rethrown; other exceptions propagate.
                await ResetAsync().ConfigureAwait(false);
            }
            catch (TimeoutException timeoutException)
            {
                Log.Error("VerifoneXPI Z8 timeout", timeoutException, RequestGuid);
            }
        }

        public override async Task<bool> RemoveCardAsync()
        {
            // Returns false without contacting the device when WaitForCardToBeRemoved is off.
            if (WaitForCardToBeRemoved)
            {
                // The wait is limited by UserInputTimeout here. It is then capped again
                // by GetInputTimeoutInMilliseconds.
                var cardRemoved = await WaitForCardToBeRemovedAsync(UserInputTimeout, true).ConfigureAwait(false);
                return cardRemoved;
            }
            return false;
        }

        private int GetInputTimeoutInMilliseconds(int timeoutInMilliseconds)
        {
            // The caller's value, in milliseconds, is capped at
            // UserInputTimeoutForCardRemoveInMilliseconds.
            return Math.Min(timeoutInMilliseconds, UserInputTimeoutForCardRemoveInMilliseconds);
        }

        /// <summary>
        /// Returns true only when a card was inserted and the device replied to I020 with
        /// I02Command followed by "0"; every other outcome returns false.
        /// </summary>
        public override async Task<bool> WaitForCardToBeRemovedAsync(int timeout, bool beep = true)
        {
            var returnValue = false;
            // With no card inserted the method returns false at once and sends no I020 command.
            var cardInserted = await IsCardInsertedAsync().ConfigureAwait(false);
            if (!cardInserted)
            {
                return false;
            }

            try
            {
                // The caller's timeout is capped by GetInputTimeoutInMilliseconds before the
                // device is asked to wait.
                var response = await WriteReadPacketAsync("I020", GetInputTimeoutInMilliseconds(timeout))
                    .ConfigureAwait(false);
                // Null, short or unexpected replies are logged rather than thrown, leaving the
                // result false.
                if (response == null)
                {
                    Log.Error("VerifoneXPI I02 response is null", RequestGuid);
                }
                else if (response.Length < 4)
                {
                    Log.Error("VerifoneXPI I02 response len=" + response.Length, RequestGuid);
                }
                else
                {
                    // Only the prefix and the single status character after it are read from the
                    // reply.
                    var commandResponse = response.ToAsciiString(0, I02Command.Length + "0".Length);
                    if (!commandResponse.StartsWith(I02Command))
                    {
                        Log.Error("VerifoneXPI I02 response type=" + commandResponse.Substring(0, I02Command.Length), RequestGuid);
                    }
                    else
                    {
                        var check = commandResponse.Substring(I02Command.Length, "0".Length);
                        returnValue = check == "0";
                    }
                }
            }
            catch (TimeoutException timeoutException)
            {
                Log.Error("VerifoneXPI I02 timeout", timeoutException, RequestGuid);
            }

            return returnValue;
        }

        public override async Task<bool> IsCardInsertedAsync()
        {
            try
            {
                // Reads card presence with the non-user-input timeout and passes 3 and the
                // I05Command prefix to WriteReadPacketAsync.
                var response = await WriteReadPacketAsync("I050", NonUserInputTimeout, 3, new[] { I05Command })
                    .ConfigureAwait(false);
                // A reply of at least 4 bytes is read as inserted when the character after the
                // I05Command prefix is "1".
                if (response?.Length >= 4)
                {
                    var commandResponse = response.ToAsciiString(0, I05Command.Length + "1".Length);
                    var check = commandResponse.Substring(I05Command.Length, "1".Length);
                    return check == "1";
                }
                // A null or short reply is logged as a chip read error and counts as no card
                // inserted.
                Log.Error(ErrorMessages.ChipReadError + "VerifoneXPI I05", RequestGuid);
            }
            catch (TimeoutException timeoutException)
            {
                // A timeout is logged and also reported as no card inserted.
                Log.Error("VerifoneXPI I05 timeout", timeoutException, RequestGuid);
            }

            return false;
        }
    }
}
