/*
 * Asks the cardholder on a Verifone XPI pin pad to pick one of up to four on-screen choices and
 * maps the reply back to a value for the caller. GetChoice builds an S13 packet with two prompt
 * lines, four choice fields and a language digit, then sends it through WriteReadPacketAsync. It
 * turns the two-character response code into a zero-based choice index or an ENTER value, or
 * throws a PinPadException. Total confirmation, payment type selection and generic selection all
 * go through GetChoice. If the write or read fails, it sends the X72 command, shows "Timeout" and
 * throws a timeout error.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ServiceStack;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using Extensions = TriPos.Shared.Extensions.Extensions;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    public class XpiChoiceInput : TransportDevice, IChoiceInput
    {
        public IChoiceInput ChoiceInput { get; set; }
        /// <summary>
        /// Each prompt line is cut to this many characters before it goes into the packet.
        /// </summary>
        private const int MaximumPromptLength = 16;
        /// <summary>
        /// Each choice label is cut to this many characters, so a longer label shows only its first
        /// 16.
        /// </summary>
        private const int MaximumChoiceLength = 16;
        protected const string S00CancelCommand = "S00";
        protected const string S00OptionalFlag = "1";
        private const string X72Command = "72";
        private const string S13Command = "S13";
        private const int S13MaximumPromptLines = 2;
        /// <summary>
        /// The first two characters of the ASCII response are compared against these codes. Choice
        /// codes 10 to 13 map to indices 0 to 3 by subtracting 10.
        /// </summary>
        private const string S13Timeout = "02";
        private const string S13Ok = "00";
        private const string S13CancelKey = "03";
        private const string S13ClearKey = "04";
        private const string S13Choice1 = "10";
        private const string S13Choice2 = "11";
        private const string S13Choice3 = "12";
        private const string S13Choice4 = "13";
        /// <summary>
        /// Added to the caller's timeout for the S13 read, so a timeout of 30000 becomes 35000.
        /// </summary>
        private const int TimoutBuffer = 5000;
        private readonly IPinPadDisplay _pinPadDisplay;
        protected readonly Guid RequestGuid;
        private const string XpiLanguageCodeEnglish = "0";
        private const string XpiLanguageCodeFrench = "1";
        /// <summary>
        /// Shorter responses are rejected before parsing, so the Substring(0, 2) calls further down
        /// always have two characters to read.
        /// </summary>
        private const int S13MinimumResponseLength = 2;

        public XpiChoiceInput(IPinPadTransport pinPadTransport, Guid requestGuid) : base(pinPadTransport)
        {
            // DisplayMessageAsync builds its display from this field, not from _pinPadDisplay.
            transport = pinPadTransport;
            // Used here only to split a single prompt string into display lines.
            _pinPadDisplay = new VerifoneXpiPinPadDisplay(pinPadTransport);
            RequestGuid = requestGuid;
        }

        public async Task<bool> GetTotalConfirmationAsync(string prompt, decimal amount, LanguageCode languageCode, int timeout)
        {
            // The amount is formatted as currency in the current culture and appended after a
            // space. The combined text is then split across the two prompt lines.
            var result = await GetYesNo(prompt + " " + amount.ToString("C"), languageCode, timeout).ConfigureAwait(false);
            return result;
        }

        private async Task<bool> GetYesNo(string prompt, LanguageCode languageCode, int timeout)
        {
            // ENTER is mapped to index 0 (YES), so pressing ENTER confirms. Only index 0 gives
            // true.
            var result = await GetChoice(prompt, new[] { "YES", "NO" }, languageCode, timeout, 0).ConfigureAwait(false);
            return result == 0;
        }

        /// <summary>
        /// An enterChoice of -1 makes an ENTER press throw an error. A non-empty prompts array is
        /// used as given, and prompt is then ignored.
        /// </summary>
        protected async Task<int> GetChoice(string prompt, string[] choices, LanguageCode languageCode, int timeout, int enterChoice = -1, string[] prompts = null)
        {
            int maximumPromptLength = MaximumPromptLength, maximumChoiceLength = MaximumChoiceLength;            
            //
            // Build S13 packet
            //
            var packet = new System.Text.StringBuilder(S13Command);
            //
            // Prompt
            //
            var choicePrompts = (!prompts.IsEmptyOrNull()) ? prompts : _pinPadDisplay.SplitTextForDisplay(prompt, maximumPromptLength, S13MaximumPromptLines, RequestGuid);
            // Exactly two prompt fields are always written, each ending in the field separator. A
            // missing or empty line is sent as a single space.
            for (var i = 0; i < S13MaximumPromptLines; i++)
            {
                var promptItem = GetChoicePromptItem(choicePrompts, i, maximumPromptLength);
                packet.Append(promptItem);
                packet.Append(PinPadTransport.StringFs);
            }
            //
            // Choices
            //
            var maximumChoices = Math.Min(choices.Length, 4);
            int j;
            // Choices beyond the fourth are dropped, and each remaining label is trimmed to 16
            // characters.
            for (j = 0; j < maximumChoices; j++)
            {
                packet.Append(choices[j].Length > maximumChoiceLength ? choices[j].Substring(0, maximumChoiceLength) : choices[j]);
                packet.Append(PinPadTransport.StringFs);
            }
            //
            // Pad S13. S13 format requires 4 options
            //
            for (; j < 4; j++)
            {
				// With YES/NO, two labelled fields are followed by two empty ones, so the language
				// digit always comes after four choice fields.
				packet.Append(PinPadTransport.StringFs);
            }
            //
            // Language
            //
            if (languageCode == LanguageCode.French)
            {
                // French sends "1". Any other language code falls back to "0".
                packet.Append(XpiLanguageCodeFrench);
            }
            else
            {
                packet.Append(XpiLanguageCodeEnglish);
            }
            //
            // Response is 1 byte response id + n bytes of data
            //
            byte[] response;

            //
            // Ask user    
            //
            try
            {
                // Any exception from the write or the read is handled below as a timeout, whatever
                // its cause.
                response = await WriteReadPacketAsync(packet.ToString(), timeout + TimoutBuffer).ConfigureAwait(false);
            }
            catch
            {
                //
                // For X72 delay a little to allow terminal to trt the comm write
                //
                await Task.Delay(200).ConfigureAwait(false);
                // The X72 packet is written without reading a reply. After a one-second wait a
                // "Timeout" message is shown, and after another second the timeout exception is
                // thrown. The original exception is not attached.
                await WritePacketAsync(X72Command).ConfigureAwait(false);
                //
                // Wait for X72 to process
                //
                await Task.Delay(1000).ConfigureAwait(false);
                await DisplayMessageAsync("Timeout", RequestGuid).ConfigureAwait(false);
                await Task.Delay(1000).ConfigureAwait(false);
                throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + " : XpiChoiceInput S13");
            }
            //
            // Extract response
            //
            if(response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S13 response is null");
            }
            if (response.Length < S13MinimumResponseLength)
            {
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S13 invalid response length l=" + response.Length);
            }

            // The whole response is decoded as ASCII, but only its first two characters decide the
            // outcome.
            var responseCode = response.ToAsciiString();
            //
            // Look for timeout
            //
            if (responseCode.StartsWith(S13Timeout))
            {
                throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout + " :  VerifoneXPI S13");
            }
            //
            // Look for ok
            //
            if (responseCode.StartsWith(S13Ok))
            {
                // An ENTER press is accepted only when the caller supplied an enterChoice;
                // otherwise it is treated as an error.
                if (enterChoice < 0)
                {

                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S13 ENTER pressed with no enter choice");
                }
                Log.Debug($"VerifoneXPI S13 ENTER pressed returning enter choice {enterChoice}",RequestGuid);
                return enterChoice;
            }

            //
            // Look for cancel or clear
            //
            if (responseCode.StartsWith(S13CancelKey) || responseCode.StartsWith(S13ClearKey))
            {

                // Both the cancel key and the clear key are reported to the caller as a
                // cancellation.
                throw new PinPadException(PinPadErrorCode.Cancelled, "VerifoneXPI S13 cancelled response");
            }
            //
            // Look for choice
            //
            if (responseCode.StartsWith(S13Choice1) || responseCode.StartsWith(S13Choice2) || responseCode.StartsWith(S13Choice3) || responseCode.StartsWith(S13Choice4))
            {
                // For example, a response starting "12" parses to 12, and 12 - 10 gives index 2,
                // the third choice.
                var choice = int.Parse(responseCode.Substring(0, 2));
                return choice - 10;
            }

            // Any other code, including an unexpected two-character one, ends in a generic error
            // that reports the code.
            throw new PinPadException(PinPadErrorCode.Error, "VerifoneXPI S13 invalid response e=" + responseCode.Substring(0, 2));

        }
        /// <summary>
        /// A new display object is created on each call over the base transport, and the message is
        /// shown with 3000 as its display time.
        /// </summary>
        public async Task DisplayMessageAsync(string message, Guid requestGuid)
        {
            var display = new VerifoneXpiPinPadDisplay(transport);
            await display.DisplayTextAsync(message, 3000, requestGuid).ConfigureAwait(false);
        }

        private string GetChoicePromptItem(string[] prompts, int index, int maxPromptLength)
        {
            // If the index is past the end of the array or the entry is empty, a single space is
            // sent, so the prompt field is never blank.
            var prompt = ShouldDisplayWhitespaceForPrompt(prompts, index) ? " " : prompts[index];
            prompt = prompt.Length > maxPromptLength ? prompt.Substring(0, maxPromptLength) : prompt;
            return prompt;
        }

        private bool ShouldDisplayWhitespaceForPrompt(string[] prompts, int index)
        {
            // Covers both a split that returned fewer than two lines and an explicitly empty line.
            return index >= prompts.Length || prompts[index].IsEmpty();
        }

        /// <summary>
        /// Execute the Payment Type Selection event
        /// </summary>
        /// <param name="getPaymentTypeSelectionBeginningEventArgs"></param>
        /// <returns></returns>
        public async Task<PaymentType> GetPaymentTypeSelectionAsync(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs)
        {
            
            var returnValue = PaymentType.Undefined;
            // Null arguments become Skip, which returns PaymentType.Undefined without contacting
            // the device.
            getPaymentTypeSelectionBeginningEventArgs = getPaymentTypeSelectionBeginningEventArgs ?? new GetPaymentTypeSelectionBeginningEventArgs(BeginningEventAction.Skip);

            if (getPaymentTypeSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (getPaymentTypeSelectionBeginningEventArgs.PaymentTypes == null || getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "PaymentTypes null or empty.");
                }

                // Only the first four payment types can be offered, matching the four S13 choice
                // fields.
                var maximumChoices = Math.Min(getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count, 4);
                string[] choices = new string[maximumChoices];
                for (int i = 0; i < choices.Length; i++)
                {
                    // The label is taken from the entry at position i, and the matching
                    // PaymentType is taken from the key at the same position in Keys. The two
                    // orders must therefore agree.
                    choices[i] = (string)getPaymentTypeSelectionBeginningEventArgs.PaymentTypes[i];
                }
                //
                // Display it and get user choice
                //
                var paymentTypeChoice = await GetChoice(getPaymentTypeSelectionBeginningEventArgs.Prompt,
                    choices, getPaymentTypeSelectionBeginningEventArgs.LanguageCode, UserInputTimeout).ConfigureAwait(false);

                // No enterChoice is passed, so an ENTER press throws instead of returning a value.
                // Any index that is returned is 0 or greater.
                if (paymentTypeChoice >= 0)
                {
                    var paymentTypes = new PaymentType[getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count];
                    getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Keys.CopyTo(paymentTypes, 0);
                    // The keys are copied into an array so the choice index can select the
                    // PaymentType at the same position.
                    returnValue = paymentTypes[paymentTypeChoice];
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Execute Selection event via S13 choice input request
        /// </summary>
        /// <param name="getSelectionBeginningEventArgs"></param>
        /// <returns></returns>
        public async Task<int> GetSelectionAsync(GetSelectionBeginningEventArgs getSelectionBeginningEventArgs)
        {

            //
            // Display it and get user choice
            //
            var choice = await GetChoice(getSelectionBeginningEventArgs.Prompt,
                getSelectionBeginningEventArgs.Selections, getSelectionBeginningEventArgs.LanguageCode,
                UserInputTimeout).ConfigureAwait(false);

            // Selections go straight to GetChoice, so only the first four are shown and pressing
            // ENTER throws an error.
            return choice ;
        }
    }
}
