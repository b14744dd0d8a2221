/*
 * Drives a VeriFone pin pad over the XPI packet protocol, covering connection setup, one-time
 * configuration, prompts and keyed input, display, printing and the handling of encrypted card
 * data. When the transport reports a connection, the class opens a mux channel if there is one and
 * reads the device info. It then checks the model, forces VSD encryption, reads the country mode
 * and derives capabilities from it, in that order. ConfigureAsync runs the one-time device setup
 * once per instance and refreshes the idle prompt whenever it changes. Card reads come back as TLV
 * data; the E07 tags are checked and then copied into the encrypted card-data type that matches
 * the payment type.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Commands.Reboot;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Display;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Print;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Requests.CXPI;
using TriPos.PinPads.VeriFone.Responses.CXPI;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.VeriFone
{
    /// <summary>
    /// Reuses the XPI base for packet exchange and transaction flow, and overrides device setup,
    /// prompts, display and the mapping of E07 encrypted card data.
    /// </summary>
    public class VeriFoneCXpiPinPad : VeriFoneXpiPinPad
    {
        // E07 tags

        private const EmvTag E07EncryptedCardDataTag = (EmvTag)0xdf9020;
        /// <summary>
        /// These two tags key the encrypted card blob and its KSN in the parsed TLV collection.
        /// Every card-data mapping below requires both of them.
        /// </summary>
        private const EmvTag E07EncryptedKsnTag = (EmvTag)0xdf9021;

        private readonly VeriFoneCXpiPinPadDisplay _pinPadDisplay;
        private readonly VeriFoneCXpiPinPadPrintCapable _pinPadPrint;
        /// <summary>
        /// Holds the last idle prompt the device accepted, before any characters were replaced. It
        /// starts as null, so a configuration whose IdlePrompt is also null sends nothing.
        /// </summary>
        private string idlePrompt;
        private readonly IPinPadReboot _pinPadReboot;

        #region Exception Messages
        /// <summary>
        /// Fixed messages for the PinPadExceptions thrown below. The invalid-payment-type message
        /// has the numeric type appended to it.
        /// </summary>
        private const string PinPadExceptionRestartMessage = "VerifoneXPI has not responded after restart";
        private const string PinPadExceptionChannelMessage1 = "VeriFoneCXpiPinPad : Unable to open channel.";
        private const string PinPadExceptionChannelMessage2 = "VeriFoneCXpiPinPad : Unable to close channel.";
        private const string PinPadExceptionDeviceInfoMsg = "Unable to get device info";
        private const string PinPadExceptionPaymentType = "VerifoneCXPI encrypted card data missing encrypted payment type";
        private const string PinPadExceptionCardData = "VerifoneCXPI encrypted card data missing encrypted card data";
        private const string PinPadExceptionKsnMsg = "VerifoneCXPI encrypted card data missing encrypted card data KSN";
        private const string PinPadExceptionInvalidPaymentType = "VerifoneCXPI encrypted card data invalid encrypted payment type t=";
        private const string PinPadExceptionKeyboardMsg = "VerifoneXPI Canada mode does not allow keyboard input.";
        #endregion
            
        /// <summary>
        /// Model substrings matched with Contains against the model string the device reports. 805
        /// and 690 are rejected, and 810, 820 and E355 pick the Vx type.
        /// </summary>
        private const string Vx805 = "805";
        private const string Vx810 = "810";
        private const string Vx820 = "820";
        private const string VxE355 = "E355";
        private const string Vx690 = "690";
        /// <summary>
        /// The display is built first because the reboot, reset and EMV config helpers all take it.
        /// The reboot helper is created before the reset helper because the reset helper needs it.
        /// </summary>
        public VeriFoneCXpiPinPad(IPinPadTransport transport) : base(transport)
        {
            _pinPadDisplay = new VeriFoneCXpiPinPadDisplay(transport);
            _pinPadReboot = new VerifoneXpiPinPadReboot(Transport, _pinPadDisplay);
            pinPadReset = new VerifoneCXpiPinPadReset(transport, _pinPadDisplay, _pinPadReboot);
            emvConfiguration = new VerifoneCXpiPinPadEmvConfig(transport, _pinPadDisplay, PacketValidator,
                RequestHandler);
            _pinPadPrint = new VeriFoneCXpiPinPadPrintCapable(transport);
        }

        /// <summary>
        /// Runs synchronously inside the transport's connected event, so each async step is blocked
        /// on in turn. The order matters: the channel must be open before any packet is sent, and
        /// the country mode must be read before the capabilities that depend on it are set.
        /// </summary>
        protected override void TransportOnPinPadConnected(object sender, EventArgs eventArgs)
        {
            OpenChannel();

            var deviceInfo = GetDeviceInfo().GetAwaiter().GetResult();
            SetDeviceType(deviceInfo);
            SetEncryptionType().GetAwaiter().GetResult();
            SetXpiCountryMode().GetAwaiter().GetResult();
            SetCapabilitiesBasedOnCountryModeAsync().GetAwaiter().GetResult();
            // Raised last, so listeners see a device whose type, encryption and capabilities have
            // already been set.
            OnPinPadConnected(deviceInfo);
        }

        public override Task DisplayAsync(DisplayRequestDto request)
        {
            // Uses multi-line display only when there are lines, the device supports it and at
            // least one line has visible text. Otherwise it falls back to the single Text field.
            if (request.MultiLineText.Count > 0 && CanDoMultiLineDisplay && AllLinesAreNotNullOrWhitespace(request.MultiLineText))
            {
                return _pinPadDisplay.DisplayMultiLineTextAsync(request.MultiLineText, -1, RequestGuid);
            }
            return _pinPadDisplay.DisplayMessageAsync(request.Text, RequestGuid);
        }

        /// <summary>
        /// Returns true as soon as any one line is non-blank. For example, ["", "TOTAL"] gives
        /// true, and an empty list gives false.
        /// </summary>
        private bool AllLinesAreNotNullOrWhitespace(List<string> multiLineText)
        {
            return multiLineText.Any(s => !string.IsNullOrWhiteSpace(s));
        }

        public override async Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            // do one time configuration things:
            // setting pinpad: disable card reader unless card read requested, clear security code, setting emv variables, 
            if (!IsConfigured)
            {
                // These steps run only until IsConfigured is set. If any of them throws, the flag
                // stays false and the next call runs the whole block again.
                await DisableCardReaderUnlessCardReadRequestAsync().ConfigureAwait(false);
                await ConfigureSecurityCodeClearAsync().ConfigureAwait(false);
                var emvVariablesSet = await ConfigurationAsync(configurationBeginningEventArgs, emvConfiguration)
                    .ConfigureAwait(false);
                // The restart wait happens only when the EMV configuration step reports that it
                // wrote variables. If the device doesn't come back in time, configuration fails
                // and IsConfigured is not set.
                if (emvVariablesSet && !await _pinPadReboot.WaitForRestartAsync(configurationBeginningEventArgs.UnitTest).ConfigureAwait(false))
                {
                    throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionRestartMessage);
                }

                WaitForCardToBeRemoved = configurationBeginningEventArgs.WaitForCardToBeRemoved;
                IsConfigured = true;
            }

            // Skips the round trip when the requested prompt matches the last one the device
            // accepted.
            if (idlePrompt == configurationBeginningEventArgs.IdlePrompt) return;
            // A blank or whitespace prompt is sent as a single space. Otherwise the text is passed
            // through the display's character filter first.
            var idlePromptToSet = !string.IsNullOrWhiteSpace(configurationBeginningEventArgs.IdlePrompt)
                ? _pinPadDisplay.SpacesForInvalidCharacters(configurationBeginningEventArgs.IdlePrompt) 
                : " ";
            var setIdlePromptRequest = new SetIdlePromptRequest()
            {
                IdlePrompt1 = idlePromptToSet
            };
            var setIdlePromptResponse = await RequestHandler.SendRequestAsync(setIdlePromptRequest).ConfigureAwait(false);

            if (!setIdlePromptResponse.Successful)
            {
                Log.Error("Failed to set the idle prompt", RequestGuid);
            }
            else
            {
                // The cache takes the unfiltered requested text, and only after a successful
                // response, so a failed set is retried on the next call.
                idlePrompt = configurationBeginningEventArgs.IdlePrompt;
            }
        }

        private void OpenChannel()
        {
            // Only a MuxMessageTransportDecorator has channels. With any other transport this
            // method does nothing.
            if (Transport is MuxMessageTransportDecorator muxTransport)
            {
                if (!muxTransport.OpenChannelAsync(RequestGuid).GetAwaiter().GetResult())
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        PinPadExceptionChannelMessage1);
                }
            }
        }

        private void CloseChannel()
        {
            if (Transport is MuxMessageTransportDecorator muxTransport)
            {
                if (!muxTransport.CloseChannelAsync(RequestGuid).GetAwaiter().GetResult())
                {
                    throw new PinPadException(PinPadErrorCode.Error,
                        PinPadExceptionChannelMessage2);
                }
            }
        }

        /// <summary>
        /// Sends a serial-number-block request with the non-user-input timeout and parses the reply
        /// into connection event args. Any failure, whether in I/O or parsing, is logged and
        /// rethrown as a PinPadException with a generic message.
        /// </summary>
        private async Task<PinPadConnectedEventArgs> GetDeviceInfo()
        {
            try
            {
                // Get the device info
                var getDeviceInfoRequest = new SerialNumberBlockRequest();
                var requestAsByteArray = await WriteReadPacketAsync(getDeviceInfoRequest.CreateRequestString(),
                    NonUserInputTimeout).ConfigureAwait(false);
                var deviceInfoResponse = new SerialNumberBlockResponse(requestAsByteArray);

                return new PinPadConnectedEventArgs
                (
                    deviceInfoResponse.Model,
                    deviceInfoResponse.SerialNumber,
                    deviceInfoResponse.ApplicationVersion,
                    deviceInfoResponse.OperatingSystemVersion,
                    deviceInfoResponse.SecurityVersion,
                    deviceInfoResponse.EmvKernelVersion
                );
            }
            catch (Exception e)
            {
                Log.Error("VerifoneXPI connection event", e);
                throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionDeviceInfoMsg);
            }
        }

        /// <summary>
        /// Checks the model in a fixed order, and the first match wins. For example, a model
        /// "VX820" sets Vx820. A model containing none of the substrings leaves xpiXpiVxType
        /// unchanged, and 805 or 690 throw NotSupportedException before any type is set.
        /// </summary>
        internal void SetDeviceType(PinPadConnectedEventArgs pinPadConnectedEventArgs)
        {
            if (pinPadConnectedEventArgs.Model.Contains(Vx805) || pinPadConnectedEventArgs.Model.Contains(Vx690))
            {
                throw new NotSupportedException("The device '" + pinPadConnectedEventArgs.Model + "' is no longer supported.");
            }

            if (pinPadConnectedEventArgs.Model.Contains(Vx810))
            {
                xpiXpiVxType = XpiVxType.Vx810;
                return;
            }
            if (pinPadConnectedEventArgs.Model.Contains(Vx820))
            {
                xpiXpiVxType = XpiVxType.Vx820;
                return;
            }
            if (pinPadConnectedEventArgs.Model.Contains(VxE355))
            {
                xpiXpiVxType = XpiVxType.E355;
            }
        }

        /// <summary>
        /// Does a full device-info exchange on every call and blocks until it completes.
        /// </summary>
        public override string GetSerialNumber()
        {
            var deviceInfo = GetDeviceInfo().GetAwaiter().GetResult();
            return deviceInfo.SerialNumber;
        }

        /// <summary>
        /// Builds the prompt table only once. Later calls return at once while InputPrompts is
        /// non-null. Text prompts carry display text; general prompts carry a pair of device prompt
        /// ids plus a timeout.
        /// </summary>
        protected override void LoadInputPrompts(bool isCanada)
        {
            if (InputPrompts != null) return;

            InputPrompts = new Dictionary<InputPromptType, Prompt>
            {
                {
                    InputPromptType.Tip, new VeriFoneCXpiPromptWithText
                    {
                        PromptType = InputPromptType.Tip,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Text = "ENTER TIP"
                    }
                },
                {
                    InputPromptType.Cashback, new VeriFoneCXpiPromptWithText
                    {
                        PromptType = InputPromptType.Cashback,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Text = "ENTER CASHBACK"
                    }
                },
                {
                    InputPromptType.Amount, new VeriFoneCXpiPromptWithText
                    {
                        PromptType = InputPromptType.Amount,
                        IsAlphaNumeric = false,
                        MinEntries = 0,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Text = "ENTER AMOUNT"
                    }
                },
                {
                    InputPromptType.LaneNumber, new VeriFoneCXpiGeneralPrompt
                    {
                        PromptType = InputPromptType.LaneNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 5,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Timeout = PinPadUserInputTimeout,
                        PromptId1 = "001",
                        PromptId2 = "095",
                    }
                },
                {
                    InputPromptType.CustomerCode, new VeriFoneCXpiGeneralPrompt
                    {
                        PromptType = InputPromptType.CustomerCode,
                        IsAlphaNumeric = false,
                        MinEntries = 10,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Timeout = PinPadUserInputTimeout,
                        PromptId1 = "001",
                        PromptId2 = "086",
                    }
                },
                {
                    InputPromptType.Auth, new VeriFoneCXpiGeneralPrompt
                    {
                        PromptType = InputPromptType.Auth,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Timeout = PinPadUserInputTimeout,
                        PromptId1 = "001",
                        PromptId2 = "076",
                    }
                },
                {
                    InputPromptType.ServerId, new VeriFoneCXpiPromptWithText
                    {
                        PromptType = InputPromptType.ServerId,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Text = "SERVER ID"
                    }
                },
                {
                    InputPromptType.CheckNumber, new VeriFoneCXpiPromptWithText
                    {
                        PromptType = InputPromptType.CheckNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Text = "CHECK NUMBER"
                    }
                },
                {
                    InputPromptType.TableNumber, new VeriFoneCXpiPromptWithText
                    {
                        PromptType = InputPromptType.TableNumber,
                        IsAlphaNumeric = false,
                        MinEntries = 1,
                        MaxEntries = 10,
                        DefaultFormatType = InputFormatType.Numeric,
                        Text = "TABLE NUMBER"
                    }
                },
            };
        }

        /// <summary>
        /// Routes by prompt type. Amount-style prompts use the Z56 amount entry, the lane, customer
        /// and auth prompts use the S120 general prompt entry, and server, check and table prompts
        /// use keyboard entry. Each cast assumes the prompt type matches the class set up in
        /// LoadInputPrompts, and a mismatch throws InvalidCastException.
        /// </summary>
        protected override async Task<string> GetInputAsync(Prompt prompt, InputFormatType? formatType)
        {
            switch (prompt.PromptType)
            {
                case InputPromptType.Tip:
                case InputPromptType.Cashback:
                case InputPromptType.Amount:
                {
                    var getInputPrompt = (VeriFoneCXpiPromptWithText)prompt;
                    var input =
                        await GetAmountInput("", "", getInputPrompt.Text).ConfigureAwait(false);
                    return input;
                }
                case InputPromptType.LaneNumber:
                case InputPromptType.CustomerCode:
                case InputPromptType.Auth:
                {
                    var generalPrompt = (VeriFoneCXpiGeneralPrompt)prompt;
                    var input = await GetGeneralPromptEntry(generalPrompt.PromptId1, generalPrompt.PromptId2,
                        generalPrompt.MinEntries.ToString(), generalPrompt.MaxEntries.ToString()).ConfigureAwait(false);
                    return input;
                }
                // These go through GetKeyboardInput, so they throw outside USA country mode and
                // can return null after three failed attempts.
                case InputPromptType.ServerId:
                case InputPromptType.CheckNumber:
                case InputPromptType.TableNumber:
                {
                    var getInputPrompt = (VeriFoneCXpiPromptWithText)prompt;
                    return await GetKeyboardInput(getInputPrompt.Text, true, getInputPrompt.IsAlphaNumeric,
                        getInputPrompt.MinEntries, getInputPrompt.MaxEntries, PinPadUserInputTimeout);
                }
                // Any other prompt type must be a VeriFoneCXpiGeneralPrompt.
                default:
                {
                    var generalPrompt = (VeriFoneCXpiGeneralPrompt)prompt;
                    var input = await GetGeneralPromptEntry(generalPrompt.PromptId1, generalPrompt.PromptId2,
                        generalPrompt.MinEntries.ToString(), generalPrompt.MaxEntries.ToString()).ConfigureAwait(false);
                    return input;
                }
            }
        }

        /// <summary>
        /// Builds an S120 packet from the two prompt ids, then FS-separated fields for the min and
        /// max lengths, several fixed "0" fields and the device-side timeout. It waits up to the
        /// triPOS-side timeout for the reply.
        /// </summary>
        private async Task<string> GetGeneralPromptEntry(string msg1Id, string msg2Id, string minLength, string maxLength)
        {
            var response = await WriteReadPacketAsync("S120" + msg1Id + msg2Id + PinPadTransport.StringFs + minLength +
                                                     PinPadTransport.StringFs + maxLength +
                                                     PinPadTransport.StringFs + PinPadTransport.StringFs + "0" +
                                                     PinPadTransport.StringFs + "0" + PinPadTransport.StringFs +
                                                     "0" + PinPadTransport.StringFs + "0" +
                                                     PinPadTransport.StringFs + PinPadUserInputTimeout.ToString(),
                triPOSUserInputTimeout);
            var respAsString = response.ToAsciiString();
            // The first two characters of the reply are the result code. For example, "0012345"
            // gives code "00" and returns "12345". A reply shorter than two characters makes
            // Substring throw.
            var respCode = respAsString.Substring(0, 2);
            // Both 03 and 04 count as cancellation here, whereas GetAmountInput treats 04 as an
            // empty entry.
            if (respCode.Equals("03") || respCode.Equals("04"))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled);
            }

            if (respCode.Equals("02"))
            {
                throw new TimeoutException();
            }

            string data = respAsString.Substring(2);
            return data;
        }

        /// <summary>
        /// Sends a Z56 amount request made of extra text, initial amount and required text,
        /// separated by FS, and waits up to UserInputTimeout.
        /// </summary>
        private async Task<string> GetAmountInput(string extraPromptText, string initialAmountToDisplay,
            string requiredPromptText)
        {
            var response =
                await WriteReadPacketAsync(
                    "Z56" + extraPromptText + PinPadTransport.StringFs + initialAmountToDisplay +
                    PinPadTransport.StringFs + requiredPromptText, UserInputTimeout).ConfigureAwait(false);
            var respAsString = response.ToAsciiString();
            // The reply echoes "Z56", so the two-character code starts at index 3. For example,
            // "Z56001250" gives code "00" and returns "1250".
            var respCode = respAsString.Substring("Z56".Length, 2);
            if (respCode.Equals("03"))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled);
            }

            // A code of 04 returns an empty string instead of throwing, so the caller sees no
            // amount rather than a cancellation.
            if (respCode.Equals("04"))
            {
                return string.Empty;
            }

            if (respCode.Equals("02"))
            {
                throw new TimeoutException();
            }

            string data = respAsString.Substring("Z56".Length + 2);
            return data;
        }

        /// <summary>
        /// Asks the device for VSD encryption and reads back the mode it reports. Any other mode
        /// aborts connection setup with both modes named in the message.
        /// </summary>
        private async Task SetEncryptionType()
        {
            const EncryptionMode encryptionMode = EncryptionMode.VSD;
            var setEncryptionModeRequest = new SelectEncryptionModeRequest(encryptionMode);
            var requestAsByteArray
                = await WriteReadPacketAsync(setEncryptionModeRequest.CreateRequestString(), NonUserInputTimeout)
                    .ConfigureAwait(false);

            var response = new ReturnNewEncryptionModeResponse(requestAsByteArray);

            if (response.EncryptionMode != encryptionMode)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                    $"VerifoneCXPI unable to set encryption mode to {encryptionMode}. It is set to {response.EncryptionMode}.");
            }

            Log.Info($"VeriFoneCXPI: set device encryption type to {response.EncryptionMode}");
        }

        /// <summary>
        /// The four entry capabilities are true only when the country mode is USA, and all four are
        /// false otherwise. The device is then reset so it starts the session from a clean state.
        /// </summary>
        private async Task SetCapabilitiesBasedOnCountryModeAsync()
        {
            CanDoSecurityCodeEntry = (int)XpiCountryMode == CountryCodes.USA;
            CanDoPinEntry = (int)XpiCountryMode == CountryCodes.USA;
            CanDoPostalCodeEntry = (int)XpiCountryMode == CountryCodes.USA;
            CanDoContactlessMsdCardEntry = (int)XpiCountryMode == CountryCodes.USA;
            await ResetAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Rejected outright outside USA mode. Otherwise it makes up to three prompt attempts and
        /// returns the first response that NoDataButInputWithinMinMaxEntries accepts, checked
        /// against the given entry limits.
        /// </summary>
        internal override async Task<string> GetKeyboardInput(string prompt, bool echoInput, bool alphanumeric,
            int minimumEntries, int maximumEntries, int timeout)
        {
            if ((int)XpiCountryMode != CountryCodes.USA)
            {
                throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionKeyboardMsg);
            }

            var keyboardInputTry = 0;

            while (keyboardInputTry < 3)
            {
                var promptForInputRequest = new PromptForInputRequest(prompt, echoInput, timeout, maximumEntries, alphanumeric);

                // The device-side timeout travels inside the request, while the read waits up to
                // triPOSUserInputTimeout.
                var requestAsByteArray = await WriteReadPacketAsync(promptForInputRequest.CreateRequestString(), triPOSUserInputTimeout).ConfigureAwait(false);

                var response = new PromptForInputResponse(requestAsByteArray, minimumEntries, maximumEntries);
                if (response.NoDataButInputWithinMinMaxEntries())
                {
                    return response.InputData;
                }
                keyboardInputTry += 1;
            }
            // Return null for keypad 'cancelled' and timeout (3 consecutive NODATAs) or other errors
            return null;
        }

        // CSRFC65555 Set CSVCCODECLR to 1
        protected override async Task ConfigureSecurityCodeClearAsync()
        {

            // Reads CSVCCODECLR and writes "1" only when the device holds some other value, so a
            // device that is already set gets no write. The base implementation runs afterwards in
            // every case.
            Log.Debug("VerifoneXPI checking CSVCCODECLR", RequestGuid);

            // This one-second delay is not passed through ConfigureAwait(false), unlike most
            // awaits in this class.
            await Task.Delay(1000); //ins4066: we have to wait just a bit before querying for CSVCCODECLR after boot or it keeps timing out

            const string csvccodeclr = "CSVCCODECLR";
            var currentValue = await GetConfigurationAsync(csvccodeclr).ConfigureAwait(false);
            if (currentValue != "1")
            {
                Log.Debug("VerifoneXPI setting CSVCCODECLR", RequestGuid);
                await SetConfigurationAsync(csvccodeclr, "1").ConfigureAwait(false);
                Log.Debug("VerifoneXPI waiting for reboot because of configuration change", RequestGuid);
                // In this class RebootAsync is overridden to complete immediately, so this call
                // does not itself wait for a restart.
                await RebootAsync(true);
            }

            await base.ConfigureSecurityCodeClearAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Completes at once without sending anything to the device.
        /// </summary>
        public override async Task RebootAsync(bool waitForRestart = true)
        {
            // No need to replicate v/x behavior
            await Task.FromResult(0).ConfigureAwait(false);
            return;
        }

        /// <summary>
        /// Sends all the variables in one request, in the dictionary's order. A failed response
        /// throws with the device's error message.
        /// </summary>
        protected override async Task SetConfigurationAsync(OrderedDictionary variables)
        {
            // create the request from this command
            var pinPadSetConfigurationRequest
                = new SetConfigurationVariableRequest(variables);

            var response = await RequestHandler.SendRequestAsync(pinPadSetConfigurationRequest);

            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
        }

        /// <summary>
        /// Delegates to the reset helper with the current request GUID.
        /// </summary>
        protected override async Task ResetAsync(bool allowFallbackSwipe)
        {
            await pinPadReset.ResetAsync(RequestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Always throws, so callers must not offer barcode scanning on this device.
        /// </summary>
        public override Task<BarcodeRead> ScanBarcodeAsync(BarcodeScanOptions options = null)
        {
            throw new NotImplementedException("Barcode scanning is not supported for this Verifone CXpi device.");
        }

        /// <summary>
        /// Pauses one second, shows the final prompt and holds it for three seconds, then resets
        /// the device. The whole call takes at least four seconds.
        /// </summary>
        protected override async Task DisplayFinalMessage(
            FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs)
        {
            await Task.Delay(1000).ConfigureAwait(false);
            await _pinPadDisplay.DisplayTextAsync(finalizeTransactionEventArgs.Prompt, -1, RequestGuid).ConfigureAwait(false);
            await Task.Delay(3000).ConfigureAwait(false);
            await ResetAsync().ConfigureAwait(false);
        }

        protected override TlvCollection GetEncryptedCardDataTags(byte[] data)
        {
            // Parses TLV from byte 6 to the end. For example, a 20-byte buffer yields the TLV
            // found in bytes 6 through 19.
            var tags = TlvUtility.ParseTlvData(data, 6, data.Length - 6);
            return tags;
        }

        protected override CardData GetEncryptedCardDataFromTags(TlvCollection tags, CardData cardData)
        {
            // When either the generic master server tag or the masked PAN tag is present, the card
            // data passes through unchanged and the E07 checks below are skipped.
            if (tags.ContainsKey(MsrCardData.GenericMasterServerTag) || tags.ContainsKey(Emv.MaskedPanTag))
            {
                //processing masked data from the legacy interface processing actions
                return cardData;
            }

            // See E0711-1BxPA044-R_DERT-Format.pdf
            //emv tag 9f4501 = 4100 -> CDP - CD is the embedded CDET type, P is the validity of any encrypted track data
            //emv tag dfad5e = track data; unencrypted_track2_length (1 byt) | track2 | unencrypted_track1_length (1 byt) | encrypted_track1
            //emv tag DF812A = encrypted track 2 KSN data Or EMV KSN

            if (!tags.ContainsKey(Emv.PaymentTypeTag))
            {

                // Each of the three required tags is checked separately, so the exception message
                // names the one that is missing.
                throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionPaymentType);
            }

            if (!tags.ContainsKey(E07EncryptedCardDataTag))
            {

                throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionCardData);
            }

            if (!tags.ContainsKey(E07EncryptedKsnTag))
            {
                throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionKsnMsg);
            }

            // Parses the payment type as a 16-bit value from the start of the tag's bytes, and it
            // selects which encrypted card-data type to build.
            var paymentType = tags[Emv.PaymentTypeTag].ToUInt16(0, true);

            switch (paymentType)
            {
                case (ushort)EmvPaymentType.SwipedCard:
                {
                    // A swipe whose card data turns out to be contactless MSD is mapped as
                    // contactless. Any other swipe must be SwipedCardData.
                    if (cardData is ContactlessMagneticStripeCardData)
                    {
                        return GetEncryptedContactlessMagneticStripeCardDataFromTags(tags,
                            (ContactlessMagneticStripeCardData) cardData);
                    }

                    return GetEncryptedSwipedCardDataFromTags(tags, (SwipedCardData) cardData);
                }
                case (ushort)EmvPaymentType.MagStripe:
                {
                    return GetEncryptedContactlessMagneticStripeCardDataFromTags(tags,
                        (ContactlessMagneticStripeCardData) cardData);
                }
                case (ushort)EmvPaymentType.Contact:
                {
                    return GetEncryptedContactIccCardDataFromTags(tags, (ContactIccCardData) cardData);
                }
                case (ushort)EmvPaymentType.MagStripeContactless:
                {
                    return GetEncryptedContactlessIccCardDataFromTags(tags, (ContactlessIccCardData) cardData);
                }
                case (ushort)EmvPaymentType.KeyedCard:
                {
                    return GetEncryptedKeyedCardDataFromTags(tags, (KeyedCardData) cardData);
                }
                default:
                {
                    // An unknown payment type throws, with its numeric value appended to the
                    // message.
                    throw new PinPadException(PinPadErrorCode.Error, PinPadExceptionInvalidPaymentType + paymentType);
                }
            }
        }

        /// <summary>
        /// Both track fields get the same E07 card-data blob and the same KSN. The masked tracks
        /// come from the swipe that was read.
        /// </summary>
        protected override EncryptedSwipedCardData GetEncryptedSwipedCardDataFromTags(TlvCollection tags,
            SwipedCardData swipedCardData)
        {
            var encrypted =
                new EncryptedSwipedCardData
                {
                    Encryption = CardDataEncryption.Vsd,
                    EncryptedTrack1 = tags[E07EncryptedCardDataTag].ToHexString(),
                    EncryptedTrack1Ksn = tags[E07EncryptedKsnTag].ToHexString(),
                    EncryptedTrack2 = tags[E07EncryptedCardDataTag].ToHexString(),
                    EncryptedTrack2Ksn = tags[E07EncryptedKsnTag].ToHexString(),
                    MaskedTrack1 = swipedCardData.Track1,
                    MaskedTrack2 = swipedCardData.Track2,

                };
            return encrypted;
        }

        /// <summary>
        /// Maps contactless MSD the same way as a swipe: one E07 blob and KSN fill both track
        /// slots, and the masked tracks come from the card data.
        /// </summary>
        protected override EncryptedContactlessMagneticStripeCardData GetEncryptedContactlessMagneticStripeCardDataFromTags(
            TlvCollection tags,
            ContactlessMagneticStripeCardData swipedCardData)
        {
            var encrypted = new EncryptedContactlessMagneticStripeCardData
            {
                Encryption = CardDataEncryption.Vsd,
                EncryptedTrack1 = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedTrack1Ksn = tags[E07EncryptedKsnTag].ToHexString(),
                EncryptedTrack2 = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedTrack2Ksn = tags[E07EncryptedKsnTag].ToHexString(),
                MaskedTrack1 = swipedCardData.Track1,
                MaskedTrack2 = swipedCardData.Track2,

            };

            return encrypted;
        }

        /// <summary>
        /// Marks the data as EMV TDES and carries the card's EMV tags across, which VSD mapping
        /// does not do.
        /// </summary>
        protected override EncryptedContactIccCardData GetEncryptedContactIccCardDataFromTags(TlvCollection tags,
            ContactIccCardData contactIccCardData)
        {
            var encrypted = new EncryptedContactIccCardData
            {
                Encryption = EmvDataEncryption.EmvTdes,
                EncryptedData = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedDataKsn = tags[E07EncryptedKsnTag].ToHexString(),
                Tags = contactIccCardData.Tags
            };
            return encrypted;
        }

        /// <summary>
        /// The keyed account number is copied into MaskedAccountNumber, next to the E07 blob, KSN,
        /// expiry and reason for the missing security code.
        /// </summary>
        protected override EncryptedKeyedCardData
            GetEncryptedKeyedCardDataFromTags(TlvCollection tags, KeyedCardData keyedCardData)
        {
            var encrypted = new EncryptedKeyedCardData
            {
                Encryption = CardDataEncryption.Vsd,
                EncryptedData = tags[E07EncryptedCardDataTag].ToHexString(),
                EncryptedDataKsn = tags[E07EncryptedKsnTag].ToHexString(),
                ExpirationDate = keyedCardData.ExpirationDate,
                MaskedAccountNumber = keyedCardData.AccountNumber,
                SecurityCodeNotPresentReason = keyedCardData.SecurityCodeNotPresentReason
            };
            return encrypted;
        }
        /// <summary>
        /// Resets the device, then waits 600 ms before returning so the reset can take effect.
        /// </summary>
        public override async Task DisableFormAsync()
        {
            await pinPadReset.ResetAsync(RequestGuid).ConfigureAwait(false);
            await Task.Delay(600).ConfigureAwait(false);
        }


        /// <summary>
        /// This device takes XML print data.
        /// </summary>
        public override PrintFormat PrintFormat
        {
            get { return PrintFormat.Xml; }
        }

        /// <summary>
        /// Passes the print data unchanged to the print helper and returns its result.
        /// </summary>
        public override async Task<PrintResult> Print(string printData)
        {
            var result = await _pinPadPrint.Print(printData).ConfigureAwait(false);
            return result;
        }
    }
}
