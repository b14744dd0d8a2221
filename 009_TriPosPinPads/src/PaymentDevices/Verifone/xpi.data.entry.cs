/*
 * Collects PIN, amount, numeric and keyboard input from a pin pad by sending text commands over
 * the inherited transport and parsing the ASCII replies. GetPinEntryAsync builds a PIN request
 * from the beginning-event arguments and splits a valid reply into a KSN and a PIN block; if the
 * exchange fails it sends a stop command, shows a timeout message and throws. GetInputAsync fills
 * the prompt table on first use, looks up the requested prompt and, by its type, routes it to the
 * amount, general-prompt or keyboard helper. Each helper turns device status codes into a
 * cancellation, a timeout or returned text. Only the prompt table and the RequestGuid from
 * construction persist between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TriPos.Api.Exceptions;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone;
using TriPos.PinPads.VeriFone.Requests.CXPI;
using TriPos.PinPads.VeriFone.Responses.CXPI;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Resources;

namespace TriPos.PinPads.PaymentDevices.Verifone
{
    public class XpiDataEntry : TransportDevice, IDataEntry
    {
        protected readonly PaymentDevice _parentDevice;

        /// <summary>
        /// Cancel Command.
        /// </summary>
        protected const string S00CancelCommand = "S00";

        protected const string S00OptionalFlag = "1";

        /// <summary>
        /// Sent as "0" for four separate flag fields of the S120 general-prompt command, not only
        /// the idle-screen flag.
        /// </summary>
        private const string DoNotShowIdleScreen = "0";
        private const string Z62Command = "Z62.";
        private const string Z62CommandResponse = "Z62";
        /// <summary>
        /// Status code "03" means cancelled in three places: after the Z62 prefix in PIN replies,
        /// and at the start of general-prompt and amount replies.
        /// </summary>
        private const string Z62CommandCancelResponse = "03";
        private const string X71Command = "71";
        private const int X71ResponseFunctionKeyIndicatorLength = 1;
        private const int X71ResponseMinimumKsnLength = 10;
        private const int X71ResponsePinBlockLength = 16;
        /// <summary>
        /// A PIN reply body (after the "71" prefix) must be at least 1 + 10 + 16 = 27 characters:
        /// one indicator character, a KSN of at least 10 characters, and a 16-character PIN block.
        /// </summary>
        private const int X71ResponseMinimumDataLength = X71ResponseFunctionKeyIndicatorLength +
                                                         X71ResponseMinimumKsnLength +
                                                         X71ResponsePinBlockLength;

        private const string X72Command = "72";
        private const string XpiDataEntryText = "XpiDataEntry ";
        private const string PinPadExceptionResponseTimeout = " response is timeout";
        private const string PinPadExceptionResponseCancelled = " response is cancelled";
        private const string PinPadExceptionMissingP2PEKey = "Missing P2PE key, cannot proceed with pin pad configuration.";
        private const string PinPadExceptionResponseType = " response type=";
        private const string PinPadExceptionResponseInvalidLength = " response invalid length=";
        private const string InvalidPromptTypeExceptionMessage = "Invalid input prompt type : ";        
        private const string AccountNumberCannotBeEmpty = "Account number cannot be empty/null.";
        private const string CanadaDoesNotAllowKeyboardInput = "XpiDataEntry: Canada mode does not allow keyboard input.";
        /// <summary>
        /// Built once by LoadInputPrompts and then reused. Each Prompt's concrete type must match
        /// the cast chosen for its InputPromptType in GetInputAsync.
        /// </summary>
        protected Dictionary<InputPromptType, Prompt> InputPrompts { get; set; }

        /// <summary>
        /// Gets or sets the request's globally unique identifier (GUID).
        /// </summary>
        public Guid RequestGuid { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="XpiDataEntry" /> class.
        /// </summary>
        /// <param name="transport">The transport.</param>
        /// <param name="packetValidator">The packet validator.</param>
        /// <param name="requestGuid">The request globally unique identifier (GUID).</param>
        public XpiDataEntry(
            IPinPadTransport transport,
            IPacketValidator packetValidator,
            Guid requestGuid) : base(transport, packetValidator, null)
        {
            // This GUID is used only for the "Timeout" display shown when PIN entry fails.
            RequestGuid = requestGuid;
        }

        /// <summary>
        /// Gets the PIN entry asynchronous.
        /// </summary>
        /// <param name="getPinEntryBeginningEventArgs">The get pin entry beginning event args.</param>
        /// <returns>Task&lt;PinData&gt; - returns pin data.</returns>
        /// <exception cref="PinPadException">Pin pad response is cancelled, timed out or invalid</exception>
        public async Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs)
        {
            PinData pinData = null;
            // A null argument becomes a Skip action, so the method returns null without contacting
            // the device.
            getPinEntryBeginningEventArgs = getPinEntryBeginningEventArgs ??
                                            new GetPinEntryBeginningEventArgs(BeginningEventAction.Skip);
            // Only the Continue action sends a command; every other action falls through and
            // returns null.
            if (getPinEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (string.IsNullOrEmpty(getPinEntryBeginningEventArgs.AccountNumber))
                {
                    // The account number goes straight into the command, so an empty one is
                    // rejected before anything is written.
                    throw new PinPadException(PinPadErrorCode.Error, AccountNumberCannotBeEmpty);
                }
                StringBuilder commandBuilder = new StringBuilder(Z62Command);

                commandBuilder.Append(getPinEntryBeginningEventArgs.AccountNumber);
                commandBuilder.Append(PinPadTransport.StringFs);
                // "D2" pads to two digits, so minimum 4 and maximum 12 append "0412". A value
                // above 99 would produce three digits and shift every later field.
                commandBuilder.Append(getPinEntryBeginningEventArgs.MinimumEntry.ToString("D2"));
                commandBuilder.Append(getPinEntryBeginningEventArgs.MaximumEntry.ToString("D2"));
                commandBuilder.Append("N");
                commandBuilder.Append(getPinEntryBeginningEventArgs.Prompt);
                commandBuilder.Append(PinPadTransport.StringFs);
                commandBuilder.Append(PinPadTransport.StringFs);  // Error Prompt (not used for now, Short prompt is issue for 20x4 devices
                commandBuilder.Append("PLEASE WAIT...");

                byte[] response;

                try
                {
                    // Any exception from this exchange, not only a timeout, lands in the catch
                    // block below and is reported as a timeout.
                    response = await WriteReadPacketWithChecksAsync(commandBuilder.ToString(),
                        UserInputTimeout, null).ConfigureAwait(false);
                }
                catch
                {
                    // Before throwing, the command "S000" is written and its reply awaited. If
                    // this write itself throws, that exception propagates instead of the timeout
                    // PinPadException.
                    byte[] timeOutWriteCommand = Encoding.ASCII.GetBytes("S000");
                    await WriteReadPacketAsync(timeOutWriteCommand, PINPadUserInputTimeout).ConfigureAwait(false);
                    await Task.Delay(500).ConfigureAwait(false);
                    await DisplayMessageAsync("Timeout", RequestGuid).ConfigureAwait(false);
                    // The 3000 ms delay keeps the "Timeout" message visible before control returns
                    // to the caller with the exception.
                    await Task.Delay(3000).ConfigureAwait(false);
                    throw new PinPadException(PinPadErrorCode.Timeout,
                        ErrorMessages.TransactionTimeout + " : " + XpiDataEntryText + Z62Command + PinPadExceptionResponseTimeout);
                }

                // The first byte is checked before any string conversion. An empty response array
                // would throw IndexOutOfRangeException here.
                if (response[0] == 4)
                {
                    throw new PinPadException(PinPadErrorCode.Cancelled,
                        ErrorMessages.TransactionCancelled + " : " + XpiDataEntryText + Z62Command);
                }

                string responseAsString = response.ToAsciiString();

                // A reply beginning "Z6203" is treated as user cancellation, the same outcome as
                // the byte check above.
                if (responseAsString.StartsWith(Z62CommandResponse + Z62CommandCancelResponse))
                {
                    throw new PinPadException(PinPadErrorCode.Cancelled,
                        ErrorMessages.TransactionCancelled + " : " + XpiDataEntryText + Z62Command);
                }

                // Any reply not starting with "71" is rejected, and its full text is included in
                // the error message.
                if (!responseAsString.StartsWith(X71Command))
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        ErrorMessages.InvalidPindPadResponse + " : " + XpiDataEntryText + Z62Command + PinPadExceptionResponseType + responseAsString);
                }

                responseAsString = responseAsString.Substring(X71Command.Length);

                // Compares against the text "1": a full reply of exactly "711" means a missing
                // P2PE key, not PIN data.
                if (responseAsString == X71ResponseFunctionKeyIndicatorLength.ToString())
                {
                    throw new PinPadException(PinPadErrorCode.MissingP2peKey, PinPadExceptionMissingP2PEKey);
                }

                if (responseAsString.Length < X71ResponseMinimumDataLength)
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        XpiDataEntryText + Z62Command + PinPadExceptionResponseInvalidLength + responseAsString.Length);
                }

                // Example: a 37-character body gives a PIN block from its last 16 characters and a
                // KSN of 37 - 1 - 16 = 20 characters starting after the indicator. A 27-character
                // body gives a 10-character KSN.
                string pinBlock = responseAsString.Substring(responseAsString.Length - X71ResponsePinBlockLength);
                string ksn =
                    responseAsString.Substring(X71ResponseFunctionKeyIndicatorLength,
                        responseAsString.Length - X71ResponseFunctionKeyIndicatorLength -
                        X71ResponsePinBlockLength);
                pinData = new PinData(pinBlock, ksn);
            }

            return pinData;
        }

        public async Task DisplayMessageAsync(string message, Guid requestGuid)
        {
            // A new display helper is created on the inherited transport for each call, and the
            // text is shown with a timeout value of 3000.
            VerifoneXpiPinPadDisplay display = new VerifoneXpiPinPadDisplay(transport);
            await display.DisplayTextAsync(message, 3000, requestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the input asynchronous.
        /// </summary>
        /// <param name="promptType">Type of the prompt.<see cref="InputPromptType" /></param>
        /// <param name="countryCode">The country code.<see cref="CountryCode" /></param>
        /// <returns>Input in string format  - Written for tipping use case for now</returns>
        /// <exception cref="InvalidPromptTypeException">Prompt type not avaialble</exception>
        public async Task<string> GetInputAsync(InputPromptType promptType, CountryCode countryCode)
        {            
            // The table is built only on the first call; later calls reuse it.
            LoadInputPrompts();
            string userInput;
            // Unknown prompt types are caught here, so the switch below always receives a non-null
            // prompt.
            Prompt prompt = InputPrompts.ContainsKey(promptType) ? InputPrompts[promptType] : null;
            if (prompt == null)
            {
                throw new InvalidPromptTypeException(InvalidPromptTypeExceptionMessage +
                                                     promptType.ToString());
            }

            // The switch uses the stored prompt's PromptType, which in the built-in table matches
            // the key it was found under.
            switch (prompt.PromptType)
            {
                case InputPromptType.EnterTip:
                case InputPromptType.EnterCashBack:
                case InputPromptType.EnterAmount:
                    VeriFoneCXpiPromptWithText promptWithText = (VeriFoneCXpiPromptWithText)prompt;
                    // Amount-style prompts pass only their Text. Their MinEntries and MaxEntries
                    // are not sent to the device.
                    userInput = await GetAmountInput(string.Empty, string.Empty, promptWithText.Text).ConfigureAwait(false);
                    break;
                case InputPromptType.EnterPin:
                case InputPromptType.EnterAccount:
                case InputPromptType.EnterZipCode:
                    VeriFoneCXpiGeneralPrompt generalPrompt = (VeriFoneCXpiGeneralPrompt)prompt;
                    // Min and max lengths are sent as plain ToString text, so 5 becomes "5", with
                    // no padding.
                    userInput = await GetGeneralPromptEntry(generalPrompt.PromptId1, generalPrompt.PromptId2,
                            generalPrompt.MinEntries.ToString(), generalPrompt.MaxEntries.ToString())
                        .ConfigureAwait(false);
                    break;
                case InputPromptType.ServerId:
                case InputPromptType.CheckNumber:
                case InputPromptType.TableNumber:
                    promptWithText = (VeriFoneCXpiPromptWithText)prompt;
                    // The keyboard path is the only one that uses the country code. For any
                    // country other than Usa it throws before writing.
                    userInput = await GetKeyboardInput(promptWithText.Text, true, promptWithText.IsAlphaNumeric,
                        promptWithText.MinEntries, promptWithText.MaxEntries, PINPadUserInputTimeout, countryCode).ConfigureAwait(false);
                    break;
                default:
                    // Covers prompt types outside the explicit cases. A table entry that is not a
                    // VeriFoneCXpiGeneralPrompt would throw InvalidCastException here.
                    VeriFoneCXpiGeneralPrompt veriFoneCxpiGeneralPrompt = (VeriFoneCXpiGeneralPrompt)prompt;
                    userInput = await GetGeneralPromptEntry(veriFoneCxpiGeneralPrompt.PromptId1,
                            veriFoneCxpiGeneralPrompt.PromptId2, veriFoneCxpiGeneralPrompt.MinEntries.ToString(),
                            veriFoneCxpiGeneralPrompt.MaxEntries.ToString())
                        .ConfigureAwait(false);
                    break;
            }
            
            // Null when the keyboard helper exhausts its retries; otherwise the text the device
            // returned.
            return userInput;
        }

        private async Task<string> GetGeneralPromptEntry(string msg1Id, string msg2Id, string minLength,
            string maxLength)
        {
            // PINPadUserInputTimeout is sent inside the command as the device's own timeout field,
            // while triPOSUserInputTimeout is the time allowed for the local read.
            byte[] rspData =
                await WriteReadPacketAsync(
                        $"S120{msg1Id}{msg2Id}{PinPadTransport.StringFs}" +
                        $"{minLength}{PinPadTransport.StringFs}" +
                        $"{maxLength}{PinPadTransport.StringFs}" +
                        $"{PinPadTransport.StringFs}" + // Initial Entry
                        $"{DoNotShowIdleScreen}{PinPadTransport.StringFs}" + // Do not show idle
                        $"{DoNotShowIdleScreen}{PinPadTransport.StringFs}" + // Do not go home on valid entry
                        $"{DoNotShowIdleScreen}{PinPadTransport.StringFs}" + // Do not go home on invalid entry
                        $"{DoNotShowIdleScreen}{PinPadTransport.StringFs}" + // Do not go home on timeout
                        $"{PINPadUserInputTimeout}", triPOSUserInputTimeout // Timeout
                    )
                    .ConfigureAwait(false);

            string response = rspData.ToAsciiString();

            // The code is the first two characters. A reply shorter than two characters makes
            // Substring throw ArgumentOutOfRangeException.
            string responseCode = response.Substring(0, 2);
            // The SC261 does not place the command name in response
            if (responseCode.Equals(Z62CommandCancelResponse) || responseCode.Equals("04"))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled);
            }

            if (responseCode.Equals("02"))
            {
                // A "02" status becomes a plain TimeoutException rather than a PinPadException.
                throw new TimeoutException();
            }

            // Every other two-character code is treated as success; only the characters after it
            // are returned.
            string inputData = response.Substring(2);// return inputData only
            return inputData;
        }

        /// <summary>
        /// Collects sales amount
        /// </summary>
        /// <param name="extraPromptText"></param>
        /// <param name="initialAmountToDisplay"></param>
        /// <param name="requiredPromptText"></param>
        /// <returns></returns>
        private async Task<string> GetAmountInput(string extraPromptText, string initialAmountToDisplay,
            string requiredPromptText)
        {
            // The command fields, each separated by a field separator, are the extra prompt text,
            // the initial amount and the required prompt text. GetInputAsync passes empty strings
            // for the first two.
            byte[] rspData =
                await WriteReadPacketAsync(
                        $"Z56{extraPromptText}" +
                        $"{PinPadTransport.StringFs}" +
                        $"{initialAmountToDisplay}{PinPadTransport.StringFs}" +
                        $"{requiredPromptText}",
                        UserInputTimeout)
                    .ConfigureAwait(false);
            string response = rspData.ToAsciiString();

            // The reply is expected to echo "Z56" first; those three characters are skipped
            // unchecked. Example: "Z5600150" gives code "00" and input "150".
            string responseCode = response.Substring("Z56".Length, 2);
            // The SC261 does not place the command name in response
            if (responseCode.Equals(Z62CommandCancelResponse))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled);
            }

            if (responseCode.Equals("04"))
            {
                // "04" yields an empty amount rather than a cancellation, so callers cannot tell
                // it apart from an empty entry.
                return string.Empty;
            }

            if (responseCode.Equals("02"))
            {
                throw new TimeoutException();
            }

            // Returns everything after the five-character prefix made of the echo and the status
            // code.
            string inputData = response.Substring("Z56".Length + 2);// return inputData only
            return inputData;
        }

        /// <summary>
        /// Reads user input from the keyboard
        /// </summary>
        /// <param name="prompt"></param>
        /// <param name="echoInput"></param>
        /// <param name="alphanumeric"></param>
        /// <param name="minimumEntries"></param>
        /// <param name="maximumEntries"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        internal async Task<string> GetKeyboardInput(string prompt, bool echoInput, bool alphanumeric,
            int minimumEntries, int maximumEntries, int timeout, CountryCode countryCode)
        {
            // The check compares against Usa only, so every other country code is refused,
            // whatever the message text names.
            if (countryCode != CountryCode.Usa)
            {
                throw new PinPadException(PinPadErrorCode.Error, CanadaDoesNotAllowKeyboardInput);
            }

            // keyboard data always returns when kb input is chosen, unless there is an issue
            // with how inputs go. So recall if failed
            const int maximumKeyboardInputAttempts = 3;
            int keyboardInputTry = 0;
            // Each attempt sends a new request. A reply that fails the min/max check counts as one
            // of three tries; exceptions from the transport are not retried.
            while (keyboardInputTry < maximumKeyboardInputAttempts)
            {
                PromptForInputRequest request =
                    new PromptForInputRequest(prompt, echoInput, timeout, maximumEntries, alphanumeric);

                byte[] response = await WriteReadPacketAsync(request.CreateRequestString(), triPOSUserInputTimeout)
                    .ConfigureAwait(false);

                // minimumEntries and maximumEntries are used here to validate the reply, while
                // only maximumEntries goes into the request.
                PromptForInputResponse promptForInputResponse =
                    new PromptForInputResponse(response, minimumEntries, maximumEntries);

                if (promptForInputResponse.NoDataButInputWithinMinMaxEntries())
                {
                    // Returns on the first reply that passes NoDataButInputWithinMinMaxEntries.
                    return promptForInputResponse.InputData;
                }

                keyboardInputTry++;
            }

            // After three rejected replies, null is returned rather than an exception being
            // thrown.
            return null;
        }


        protected void LoadInputPrompts() {
            // Returns early once the table exists, so values assigned to InputPrompts by a
            // subclass are kept.
            if (InputPrompts != null) {
                return;
            }

    
            // Nine prompts. Every MaxEntries is 10, taken from the KSN length constant.
            // EnterAccount has min and max 10, EnterPin min 5, the amount types min 0, and the
            // others min 1.
            InputPrompts = new Dictionary<InputPromptType, Prompt> {
                {
                    InputPromptType.EnterTip, new VeriFoneCXpiPromptWithText {
                        PromptType = InputPromptType.EnterTip,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Text = "ENTER TIP"
                    }
                },
                {
                    InputPromptType.EnterCashBack, new VeriFoneCXpiPromptWithText {
                        PromptType = InputPromptType.EnterCashBack,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Text = "ENTER CASHBACK"
                    }
                },
                {
                    InputPromptType.EnterAmount, new VeriFoneCXpiPromptWithText {
                        PromptType = InputPromptType.EnterAmount,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Text = "ENTER AMOUNT"
                    }
                },
                {
                    InputPromptType.EnterPin, new VeriFoneCXpiGeneralPrompt {
                        PromptType = InputPromptType.EnterPin,
                        IsAlphaNumeric = false,
                        MinEntries = 5,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Timeout = PINPadUserInputTimeout,
                        PromptId1 = "001",
                        PromptId2 = "095"
                    }
                },
                {
                    InputPromptType.EnterAccount, new VeriFoneCXpiGeneralPrompt {
                        PromptType = InputPromptType.EnterAccount,
                        IsAlphaNumeric = false,
                        MinEntries = X71ResponseMinimumKsnLength,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Timeout = PINPadUserInputTimeout,
                        PromptId1 = "001",
                        PromptId2 = "086"
                    }
                },
                {
                    InputPromptType.EnterZipCode, new VeriFoneCXpiGeneralPrompt {
                        PromptType = InputPromptType.EnterZipCode,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Timeout = PINPadUserInputTimeout,
                        PromptId1 = "001",
                        PromptId2 = "076"
                    }
                },
                {
                    InputPromptType.ServerId, new VeriFoneCXpiPromptWithText {
                        PromptType = InputPromptType.ServerId,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Text = "SERVER ID"
                    }
                },
                {
                    InputPromptType.CheckNumber, new VeriFoneCXpiPromptWithText {
                        PromptType = InputPromptType.CheckNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Text = "CHECK NUMBER"
                    }
                },
                {
                    InputPromptType.TableNumber, new VeriFoneCXpiPromptWithText {
                        PromptType = InputPromptType.TableNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = X71ResponseMinimumKsnLength,
                        DefaultFormatType = InputFormatType.Manual,
                        Text = "TABLE NUMBER"
                    }
                }
            };
        }
    }
}
