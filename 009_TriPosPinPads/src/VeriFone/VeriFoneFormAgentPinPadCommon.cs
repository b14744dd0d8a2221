/*
 * Drives a form-based pin pad through a request handler. Each cardholder prompt is sent as one
 * batch: load a named form (DeviceFormPrefix plus a suffix), set control properties, show the form
 * and draw text. The method then waits within a timeout for a form event or data reply and maps it
 * to a value or to a PinPadException with Cancelled, Timeout or Error. Configuration writes device
 * variables, sets the contactless flag and stores idle image state, and later card-entry and idle
 * calls read those back. Signature capture takes a control's coordinates from a batch reply,
 * streams the signature in chunks and checks a device status variable. Restart and reboot helpers
 * silence transport connect events and ping until the device answers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.IdleImage;
using TriPos.PinPads.Transport;
using TriPos.PinPads.VeriFone.Requests.FormAgent;
using TriPos.PinPads.VeriFone.Requests.Xpi;
using TriPos.PinPads.VeriFone.Responses.FormAgent;
using TriPos.PinPads.VeriFone.Responses.Xpi;
using TriPos.PinPads.Commands.Idle;
using System.Threading;

namespace TriPos.PinPads.VeriFone
{
    //// https://developer.verifone.com/projects/vipa-form-agent/wiki/07_Standard_Form_Events
    //// https://developer.verifone.com/projects/vipa-form-agent/wiki/09_Standard_Forms
    //// https://developer.verifone.com/projects/vipa-form-agent/wiki/07_Protocol
    //// https://developer.verifone.com/docs/integration/vipa-form-agent
    //// https://developer.verifone.com/xpi/guide/mx-system-specifications
    //// https://developer.verifone.com/docs/integration

    public class VeriFoneFormAgentPinPadCommon
    {
        public const string BaseFormPrefix = "FA_";
        public const string XverResponseAppTag = "APP";
        public const string XverResponseOsTag = "OS";
        public const string XverResponseUnitidTag = "UNITID";
        public const string XverResponseModelTag = "MODEL";
        /// <summary>
        /// Largest number of buttons the selection forms fill. GetChoiceAsync and
        /// GetChoiceTextAsync cut longer lists to this size, and cashback selection keeps one slot
        /// for its Other button when the amounts would fill every button.
        /// </summary>
        public const int PromptForChoiceMaxChoices = 6;
        /// <summary>
        /// Shared placement for DisplayTextRequest: column 0, row 40, wrap limits 1000 and 150,
        /// font 22. Several screens override the row, wrap row or font for header layouts.
        /// </summary>
        private const int XdtxXPosition = 0;
        private const int XdtxYPosition = 40;
        private const int XdtxXWrap = 1000;
        private const int XdtxYWrap = 150;
        private const int XdtxFontSize = 22;
        /// <summary>
        /// Response timeouts in milliseconds: 10 s for device-driven replies such as each signature
        /// chunk, 60 s for cardholder input and 90 s for the start of a signature.
        /// </summary>
        private const int NonUserInputTimeout = 10000;
        private const int UserInputTimeout = 60000;
        private const int UserSignatureInputTimeout = 90000;
        /// <summary>
        /// Bit flags for the keypad control's OPTIONS property, which GetKeyboardInputAsync sends
        /// as a decimal string.
        /// </summary>
        private const short FormKeyboardInputOptionVisible = 1;
        private const short FormKeyboardInputOptionBorderVisible = 2;
        private const short FormKeyboardInputOptionTextBoxBorder = 16;
        private const short FormKeyboardInputOptionAllowLeadingZeros = 64;
        private const short FormKeyboardInputOptionSkipLiteralsInDisplayString = 256;
        private const short FormKeyboardInputOptionWink = 8192;
        private const short FormKeyboardInputOptionKeyBeepPress = 16384;
        private const short FormKeyboardInputOptionRightToLeft = 128;
        /// <summary>
        /// Combines every flag above except right-to-left: 1+2+16+64+256+8192+16384 = 24915, which
        /// fits in a short. Amount entry adds the 128 right-to-left bit, giving 25043.
        /// </summary>
        private const short FormKeyboardInputDefaultOptions = FormKeyboardInputOptionVisible | FormKeyboardInputOptionBorderVisible | FormKeyboardInputOptionTextBoxBorder | FormKeyboardInputOptionAllowLeadingZeros | FormKeyboardInputOptionSkipLiteralsInDisplayString | FormKeyboardInputOptionWink | FormKeyboardInputOptionKeyBeepPress;
        /// <summary>
        /// Button control IDs compared as strings against FormEventResponse.ControlId in the yes/no
        /// screens; either one counts as a yes.
        /// </summary>
        private const string CbynEnter = "5";
        private const string CbynYesButton = "1";
        /// <summary>
        /// Control ID of the signature box on both signature forms; its coordinates bound the
        /// capture area.
        /// </summary>
        private const int FormAgentSignatureSignatureBoxId = 3;
        private const string CustomIdleImageName = "CustomIdle";
        /// <summary>
        /// The transport is used directly only to silence connect/disconnect events during a
        /// restart wait and for raw packet exchange; every form and device command goes through
        /// requestHandler.
        /// </summary>
        private readonly IPinPadTransport transport;
        private readonly IPacketValidator packetValidator;
        private readonly IResourceHandler resourceHandler;
        private readonly IRequestHandler requestHandler;
        private readonly IVeriFoneFormAgentCardParser cardParser;
        private readonly VeriFoneHelper veriFoneHelper;
        /// <summary>
        /// Reads and writes named device configuration variables, built on the same request handler
        /// as the form requests.
        /// </summary>
        private readonly VeriFoneFormAgentConfiguration verifoneConfiguration;

        /// <summary>
        /// Set by ConfigureContactlessAsync; when true, the swipe screen also draws the contactless
        /// icon. It starts false, so no icon is drawn before configuration runs.
        /// </summary>
        private bool constactlessEnabled = false;
        public const string SIGCAPSTATUS_CMD = "SIGCAPSTATUS";

        /// <summary>
        /// Stores the injected collaborators and creates the packet validator, helper and
        /// configuration wrapper here. The wrapper is bound to the same request handler, so
        /// configuration reads and writes share the command channel with form requests.
        /// </summary>
        public VeriFoneFormAgentPinPadCommon(IPinPadTransport transport, IResourceHandler resourceHandler, IRequestHandler requestHandler, IVeriFoneFormAgentCardParser cardParser)
        {
            this.transport = transport;
            this.packetValidator = new PacketValidator();
            this.resourceHandler = resourceHandler;
            this.requestHandler = requestHandler;
            this.cardParser = cardParser;
            this.veriFoneHelper = new VeriFoneHelper();
            this.verifoneConfiguration = new VeriFoneFormAgentConfiguration(this.requestHandler);
        }
        /// <summary>
        /// Model selector. Cast to int, it indexes the helper's ScreenSizes table, and the Mx925
        /// value switches fonts and header rows in several layouts.
        /// </summary>
        public MxType Type { get; set; }

        /// <summary>
        /// Prepended to every form name (SEL, YN, MSG, SIGN and so on). C# concatenation treats a
        /// null prefix as empty, so an unset prefix loads the bare names.
        /// </summary>
        public string DeviceFormPrefix { get; set; }

        /// <summary>
        /// Text handed to the idle screen by GotoIdleAsync; set by configuration or by
        /// SetIdleScreen.
        /// </summary>
        public string IdlePrompt { get; set; }

        public string IdleImage { get; set; }

        /// <summary>
        /// Result of the last image validation in ValidateAndStoreCustomIdleImageAsync;
        /// GotoIdleAsync passes it on.
        /// </summary>
        public bool IsCustomIdleEnabled { get; private set; }

        public string CustomIdleImageExtension { get; private set; }

        /// <summary>
        /// Device file name for the stored idle image: the fixed base name plus the saved
        /// extension. For example, "logo.png" gives "CustomIdle.png", and a null or extensionless
        /// file gives just "CustomIdle".
        /// </summary>
        public string CustomIdleImageFullName
        {
            get
            {
                return CustomIdleImageName + this.CustomIdleImageExtension;
            }
        }

        /// <summary>
        /// Writes two fixed device variables, then the contactless settings, then stores the idle
        /// prompt and validates the idle image. The return value is only the contactless result, so
        /// a restart is signalled only when DISABLERFID or RFIDDATA changed; the two fixed writes
        /// and the image step never ask for one here.
        /// </summary>
        public async Task<bool> ConfigurationAsync(TriPos.PinPads.BeginningEvents.ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            await this.verifoneConfiguration.SetConfigurationAsync("MBXTXTJ", "C", requestGuid).ConfigureAwait(false);
            await this.verifoneConfiguration.SetConfigurationAsync("XDTXRESP", "1", requestGuid).ConfigureAwait(false);

            bool restartApplication = await this.ConfigureContactlessAsync(configurationBeginningEventArgs, requestGuid).ConfigureAwait(false);
            this.IdlePrompt = configurationBeginningEventArgs.IdlePrompt;
            await this.ValidateAndStoreCustomIdleImageAsync(configurationBeginningEventArgs.IdleImage, requestGuid).ConfigureAwait(false);

            return restartApplication;
        }

        /// <summary>
        /// Records the file and its extension before validation, so CustomIdleImageFullName
        /// reflects the new file even when validation fails. IsCustomIdleEnabled is then set from
        /// the validator's answer, which receives the current Type.
        /// </summary>
        public async Task ValidateAndStoreCustomIdleImageAsync(string imageFile, Guid requestGuid)
        {
            this.IdleImage = imageFile;
            this.CustomIdleImageExtension = System.IO.Path.GetExtension(imageFile);

            VeriFoneFormAgentIdleImage idleImage = new VeriFoneFormAgentIdleImage(this.resourceHandler, this.veriFoneHelper, this.requestHandler);
            this.IsCustomIdleEnabled = await idleImage.ValidateAndStoreCustomIdleImageAsync(imageFile, requestGuid, this.Type).ConfigureAwait(false);
        }

        /// <summary>
        /// Aligns two device variables with the contactless decision and returns true when either
        /// one had to be written. Worked case: ContactlessMsd true and no EMV contactless
        /// configuration expects DISABLERFID "0" and RFIDDATA "1"; every other case expects "1" and
        /// "0".
        /// </summary>
        internal async Task<bool> ConfigureContactlessAsync(TriPos.PinPads.BeginningEvents.ConfigurationEvent configurationBeginningEventArgs, Guid requestGuid)
        {
            bool restartApplication = false;

            // If ExternalTsq exists, then FormAgent performs contactless
            // through other means, and should disable internal contactless.
            // However, if contactless is explicitly enabled or disabled
            // through the registry, this takes priority and we should
            // leave the DISABLERFID flag alone.
            bool formAgentShouldEnableRfid = configurationBeginningEventArgs.ContactlessMsd
                && (configurationBeginningEventArgs.EmvConfiguration == null ||
                    configurationBeginningEventArgs.EmvConfiguration.ContactlessConfiguration == null);

            // The expected values come from this call's arguments, so a change takes effect on
            // this configuration pass.
            bool restart = await SetContactlessVariablesAsync("DISABLERFID", "0", formAgentShouldEnableRfid ? "0" : "1", requestGuid).ConfigureAwait(false);
            // OR-ing keeps a true from the first call even when the second needs no change. Each
            // call is its own statement, so both variables are always checked.
            restartApplication |= restart;

            restart = await SetContactlessVariablesAsync("RFIDDATA", "0", formAgentShouldEnableRfid ? "1" : "0", requestGuid).ConfigureAwait(false);
            restartApplication |= restart;

            // This flag also decides whether GetCardEntryAsync draws the contactless icon. Setting
            // it here keeps the drawn icon in step with the device variables written above.
            this.constactlessEnabled = formAgentShouldEnableRfid;

            return restartApplication;
        }
        /// <summary>
        /// Reads the variable, treats a blank or whitespace answer as the supplied default, and
        /// writes the expected value only on a mismatch. Example: DISABLERFID reads back empty, so
        /// it counts as "0"; with "1" expected, the value is written and true is returned. The
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        private async Task<bool> SetContactlessVariablesAsync(string configName, string defaultConfigValue, string expectedConfigValue, Guid requestGuid)
        {
            bool restartApplication = false;

            string currentSetting = await this.verifoneConfiguration.GetConfigurationAsync(configName, requestGuid).ConfigureAwait(false);
            if (string.IsNullOrWhiteSpace(currentSetting))
            {
                currentSetting = defaultConfigValue;
            }

            if (!string.Equals(currentSetting, expectedConfigValue))
            {
                Log.Debug($"VerifoneFA is making changes to the {configName}  RFID setting because current is {currentSetting} and new is {expectedConfigValue}", requestGuid);
                await this.verifoneConfiguration.SetConfigurationAsync(configName, expectedConfigValue, requestGuid).ConfigureAwait(false);
                restartApplication = true;
            }
            return restartApplication;
        }

        /// <summary>
        /// Collects a signature for approved transactions that need one, then shows the closing
        /// prompt and, for online transactions, returns the screen to idle. A cardholder cancel or
        /// a timeout is reported through SignatureStatusCodeDto instead of being thrown. A
        /// TimeoutException is wrapped in a PinPadException and other non-pin-pad exceptions
        /// propagate. Pin-pad exceptions with any other status are caught without a rethrow, which
        /// leaves the status unset.
        /// </summary>
        public async Task<FinalizedTransactionData> FinalizeTransactionAsync(FinalizeTransactionBeginningEventArgs finalizeTransactionEventArgs, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs, Guid requestGuid, PinPadIdleScreenConfig idleScreenConfig)
        {
            FinalizedTransactionData returnValue = new FinalizedTransactionData();
            bool isMessagePrompted = false;

            if (finalizeTransactionEventArgs.Approved && finalizeTransactionEventArgs.GetSignature)
            {
                try
                {
                    // Drawing the prompt first puts it on screen before the signature form.
                    // isMessagePrompted then stops the same prompt being drawn again after
                    // signing; pre-read transactions skip it.
                    if (!string.IsNullOrEmpty(finalizeTransactionEventArgs.Prompt) && !finalizeTransactionEventArgs.IsPreReadTransaction)
                    {
                        await this.DisplayMessageAsync(finalizeTransactionEventArgs.Prompt, requestGuid).ConfigureAwait(false);
                        isMessagePrompted = true;
                    }

                    if (getSignatureEntryBeginningEventArgs != null)
                    {
                        // If given a prompt for finalizing the transaction and GetSignatureEntry is enabled, use the prompt for GetSignatureEntry as well
                        getSignatureEntryBeginningEventArgs.Prompt = finalizeTransactionEventArgs.Prompt ?? getSignatureEntryBeginningEventArgs.Prompt;
                    }

                    // With no signature arguments, a Skip event is substituted, so
                    // GetSignatureEntryAsync returns null and the status stays unset.
                    returnValue.Signature = await this.GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs ?? new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Skip), requestGuid).ConfigureAwait(false);
                    if (returnValue.Signature != null)
                    {
                        returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
                    }
                }
                catch (PinPadException ex) when (ex.Status == TransactionFlowStatus.Cancelled)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredCancelledByCardholder;
                    Log.Debug("Cardholder cancelled getting the signature", requestGuid);
                }
                catch (PinPadException ex) when (ex.Status == TransactionFlowStatus.Timeout)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                    Log.Debug("Pin pad timed out getting the signature", requestGuid);
                }
                catch (Exception ex)
                {
                    // Only exceptions that the two filtered catches above did not take arrive
                    // here.
                    PinPadException casted = ex as PinPadException;
                    if (casted != null)
                    {
                        if (casted.Status == TransactionFlowStatus.Timeout)
                        {
                            Log.Error("Error finalizing transaction with XPI", ex, requestGuid);
                            throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with XPI");
                        }
                    }
                    else
                    {
                        if (ex is TimeoutException)
                        {
                            Log.Error("Error finalizing transaction with XPI", ex, requestGuid);
                            throw new PinPadException(PinPadErrorCode.Error, "Error finalizing transaction with XPI");
                        }

                        // There are more cases that get hit here during transactions via Transaction Handler, but TPE Client handles it fine when rethrown.
                        throw;
                    }
                }
            }

            // With no prompt there is nothing to show, so the method returns without going idle
            // and leaves whatever the signature or earlier screen drew.
            if (string.IsNullOrEmpty(finalizeTransactionEventArgs.Prompt))
            {
                return returnValue;
            }

            // For Auth-only / Offline transactions, the transaction could hang if a prompt is given immediately afterwards
            if (!finalizeTransactionEventArgs.IsOfflineTransaction)
            {
                // The 2000 ms pause keeps the prompt visible before GotoIdleAsync replaces it.
                if (!isMessagePrompted && !finalizeTransactionEventArgs.IsPreReadTransaction)
                {
                    await this.DisplayMessageAsync(finalizeTransactionEventArgs.Prompt, requestGuid).ConfigureAwait(false);
                    await Task.Delay(2000).ConfigureAwait(false);
                }

                // There will be no need to return to idle if its Contactless Pre-Read transaction. 
                if (finalizeTransactionEventArgs.Prompt != "Pre-Read Successful")
                {
                    await this.GotoIdleAsync(requestGuid, idleScreenConfig).ConfigureAwait(false);
                }
            }
            else
            {
                // Offline transactions only draw the prompt, with no pause and no return to idle.
                if (!isMessagePrompted && !finalizeTransactionEventArgs.IsPreReadTransaction)
                {
                    await this.DisplayMessageAsync(finalizeTransactionEventArgs.Prompt, requestGuid).ConfigureAwait(false);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Runs only for Continue. When swipe is allowed, it shows the swipe form and waits up to
        /// 60 s for card data or a form event. That branch always returns or throws, so the keyed
        /// fallback below runs only when swipe is not allowed and keyed is. With neither flag set,
        /// or with any other action, the result is null.
        /// </summary>
        public async Task<CardData> GetCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs, GetKeyedCardEntryBeginningEventArgs getKeyedCardEntryBeginningEventArgs, Guid requestGuid)
        {
            CardData swipedCardData = null;
            if (getCardEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & PinPadCardEntryMethod.Swiped) == PinPadCardEntryMethod.Swiped)
                {
                    // https://developer.verifone.com/xpi/programming-guide/flow-process-form-agent-card-data
                    BatchRequest batch = new BatchRequest();

                    // Batch order matters: the form is loaded, then shown, then text and the icon
                    // are drawn over it, all in one send.
                    InitFormRequest initFormRequest = new InitFormRequest() { FormName = this.DeviceFormPrefix + "SLDCD" };
                    batch.Requests.Add(initFormRequest);

                    ShowFormRequest showFormRequest = new ShowFormRequest();
                    batch.Requests.Add(showFormRequest);

                    DisplayTextRequest displayTextRequest = new DisplayTextRequest()
                    {
                        Text = getCardEntryBeginningEventArgs.Prompt,
                        X = XdtxXPosition,
                        Y = XdtxYPosition,
                        WrapColumn = XdtxXWrap,
                        WrapRow = XdtxYWrap,
                        FontSize = XdtxFontSize
                    };
                    batch.Requests.Add(displayTextRequest);

                    if (this.constactlessEnabled)
                    {
                        // Centers the 152 by 106 icon on the model's screen. Example: a screen 800
                        // wide and 480 high gives X = (800 - 152) / 2 = 324 and Y = (480 - 106) /
                        // 2 = 187. Integer division drops any half pixel.
                        int screenWidth = this.veriFoneHelper.ScreenSizes[(int)this.Type].Width;
                        int screenHeight = this.veriFoneHelper.ScreenSizes[(int)this.Type].Height;
                    
                        int centeredX = (screenWidth - 152) / 2;
                        int centeredY = (screenHeight - 106) / 2;
                    
                        DisplayImageAtRequest displayImageAt = new DisplayImageAtRequest()
                        {
                            ImageFileName = "CTLS_icon.png",
                            X = centeredX,
                            Y = centeredY,
                            Width = -1, // -1 means use the image width as it is
                            Height = -1, // -1 means use the image height as it is
                            Scale = false
                        };
                    
                        batch.Requests.Add(displayImageAt);
                    }

                    BatchResponse batchResponse = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
                    if (!batchResponse.Successful)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
                    }

                    // The card-data request is sent only after the batch succeeds. Its reply comes
                    // later as a CardDataResponse, or as a FormEventResponse if the cardholder
                    // presses the form instead of presenting a card.
                    GetCardDataRequest getCardDataRequest = new GetCardDataRequest()
                    {
                        TrackDataOptions = CardTrackData.Track1 | CardTrackData.Track2 | CardTrackData.Track3,
                    };
                    await this.requestHandler.SendRequestAsync(getCardDataRequest).ConfigureAwait(false);
                    // Accepts whichever of the two response types arrives first within
                    // UserInputTimeout.
                    var response = await this.requestHandler.WaitForResponseAsync(new Type[] { typeof(FormEventResponse), typeof(CardDataResponse) }, UserInputTimeout).ConfigureAwait(false);

                    if (response is FormEventResponse)
                    {
                        FormEventResponse eventResponse = response as FormEventResponse;

                        // Reset the terminal so that it is not still waiting for the swipe (otherwise, the next transaction flow will throw an exception 
                        // if it tries to, for example, request the account number through keyed entry).
                        ResetTerminalStateRequest resetTerminalStateRequest = new ResetTerminalStateRequest();
                        await this.requestHandler.SendRequestAsync(resetTerminalStateRequest).ConfigureAwait(false);

                        // Button 1 passes the keyed arguments to GetKeyedCardEntryAsync, which
                        // reads their Action, so they must not be null on that path.
                        switch (eventResponse.ControlType)
                        {
                            case FormEventControlTypes.Button:
                                var xevtButtonResponseControlData = eventResponse.ControlData as XevtButtonResponseControlData;
                                switch (xevtButtonResponseControlData.ButtonControlId)
                                {
                                    case 1: // "START" - user selected Manual entry
                                        return await this.GetKeyedCardEntryAsync(getKeyedCardEntryBeginningEventArgs, requestGuid).ConfigureAwait(false);
                                    case 3: // OK - user pressed "Q (12)" which we assume was for Cancel (but setting this button's text to "Cancel" in the Xver does not work)
                                        throw new PinPadException(PinPadErrorCode.Cancelled);
                                    default:
                                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA GetCardData XEVT invalid button ID " + xevtButtonResponseControlData.ButtonControlId);
                                }
                            case FormEventControlTypes.HardKeyPad:
                                var xevtHardKeyPadResponseControlData = eventResponse.ControlData as XevtHardKeyPadResponseControlData;
                                // Only a key-press event is accepted; the cancel key raises
                                // Cancelled and any other key is an error.
                                if (xevtHardKeyPadResponseControlData.Key != XevtHardKeyPadResponseControlData.KeyEvent.OnKeyPress)
                                {
                                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA GetCardData XEVT invalid hard keypad event " + xevtHardKeyPadResponseControlData.Key.ToString());
                                }
                                switch (xevtHardKeyPadResponseControlData.Value)
                                {
                                    case "27": // cancel key
                                        throw new PinPadException(PinPadErrorCode.Cancelled);
                                    default:
                                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA GetCardData XEVT invalid hard keypad value " + xevtHardKeyPadResponseControlData.Value);
                                }
                            default:
                                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA GetCardData XEVT invalid control type " + eventResponse.ControlType.ToString());
                        }
                    }
                    else if (response is CardDataResponse)
                    {
                        CardDataResponse cardDataResponse = response as CardDataResponse;

                        if (!cardDataResponse.Successful)
                        {
                            throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
                        }

                        CardData returnValue = null;

                        // Magstripe reads become SwipedCardData. NFC and RFID reads start from the
                        // parser's contactless object, which is cast to
                        // ContactlessMagneticStripeCardData to attach the tracks. Both are then
                        // enriched from VsdData. Any other CardInputType falls through and returns
                        // null.
                        switch (cardDataResponse.CardInputType)
                        {
                            case CardDataSource.Magstripe:
                                returnValue = new SwipedCardData()
                                {
                                    Track1 = cardDataResponse.Track1,
                                    Track2 = cardDataResponse.Track2,
                                    Track3 = cardDataResponse.Track3
                                };

                                returnValue = this.cardParser.ParseVsdCardData(cardDataResponse.VsdData, returnValue, requestGuid);
                                break;
                            case CardDataSource.Nfc:
                            case CardDataSource.Rfid:
                                returnValue = this.cardParser.ExtractRfidData(cardDataResponse.RfidData, requestGuid);
                                ((ContactlessMagneticStripeCardData)returnValue).Track1 = cardDataResponse.Track1;
                                ((ContactlessMagneticStripeCardData)returnValue).Track2 = cardDataResponse.Track2;
                                ((ContactlessMagneticStripeCardData)returnValue).Track3 = cardDataResponse.Track3;

                                returnValue = this.cardParser.ParseVsdCardData(cardDataResponse.VsdData, returnValue, requestGuid);
                                break;
                        }

                        return returnValue;
                    }
                    else
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA GetCardData type=" + (response.HasError ? response.ErrorMessage : response.GetType().ToString()));
                    }
                }

                // Not all ISVs wish to use the swiped-only functionality, and in that case the device is supposed to fall
                // back to getting manual entry (without prompting the user for this fallback), so that's what VFI wants us to do
                if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & PinPadCardEntryMethod.Keyed) == PinPadCardEntryMethod.Keyed)
                {
                    swipedCardData = await this.GetKeyedCardEntryAsync(getKeyedCardEntryBeginningEventArgs, requestGuid).ConfigureAwait(false);
                }
            }

            return swipedCardData;
        }

        /// <summary>
        /// Yes/no on the YN form; returns false without prompting unless the action is Continue.
        /// </summary>
        public async Task<bool> GetWantCashback(GetWantCashbackBeginningEventArgs getWantCashbackBeginningEventArgs, Guid requestGuid)
        {
            bool returnValue = false;

            if (getWantCashbackBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await this.GetYesNoAsync(getWantCashbackBeginningEventArgs.Prompt, requestGuid).ConfigureAwait(false);
            }

            return returnValue;
        }

        /// <summary>
        /// Asks for an amount without cents and repeats it, with one error beep, until the value is
        /// at most MaximumAmount and an exact multiple of AmountIncrement. Example with maximum 100
        /// and increment 20: 45 gives 45 % 20 = 5, so it beeps and asks again, while 40 is
        /// returned. An increment of zero makes decimal % throw DivideByZeroException. A cancel on
        /// the keypad form leaves the loop as a Cancelled exception.
        /// </summary>
        public async Task<decimal> GetCashbackEntry(GetCashbackEntryBeginningEventArgs getCashbackEntryBeginningEventArgs, Guid requestGuid)
        {
            decimal returnValue = 0.0M;
            // A null argument becomes a Skip event, so the method returns 0 without prompting.
            getCashbackEntryBeginningEventArgs = getCashbackEntryBeginningEventArgs ?? new GetCashbackSelectionBeginningEventArgs(BeginningEventAction.Skip);
            if (getCashbackEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                while (true)
                {
                    decimal input = await this.GetAmountInputAsync(getCashbackEntryBeginningEventArgs.CashbackEntryPrompt, requestGuid, false).ConfigureAwait(false);
                    if (input <= getCashbackEntryBeginningEventArgs.MaximumAmount &&
                        input % getCashbackEntryBeginningEventArgs.AmountIncrement == 0)
                    {
                        returnValue = input;
                        break;
                    }

                    await this.BeepAsync(true, 0, 1).ConfigureAwait(false);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Builds currency labels for the preset amounts with no decimal places, plus an optional
        /// Other button, and maps the chosen index back to an amount. Choosing Other hands off to
        /// GetCashbackEntry with the same arguments.
        /// </summary>
        public async Task<decimal> GetCashbackSelection(GetCashbackSelectionBeginningEventArgs getCashbackSelectionBeginningEventArgs, Guid requestGuid)
        {
            decimal returnValue = 0.0M;
            getCashbackSelectionBeginningEventArgs = getCashbackSelectionBeginningEventArgs ?? new GetCashbackSelectionBeginningEventArgs(BeginningEventAction.Skip);
            if (getCashbackSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (getCashbackSelectionBeginningEventArgs.Amounts == null || getCashbackSelectionBeginningEventArgs.Amounts.Length == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Amounts null or empty.");
                }

                int choiceCount = getCashbackSelectionBeginningEventArgs.Amounts.Length;
                // When Other is on and there are six or more amounts, only five amounts are shown
                // so Other fits as the sixth button. Example: 7 amounts with Other gives 5 amount
                // labels plus Other at index 5, while 3 amounts with Other puts Other at index 3.
                if (getCashbackSelectionBeginningEventArgs.DisplayOtherButton && choiceCount >= VeriFoneFormAgentPinPadCommon.PromptForChoiceMaxChoices)
                {
                    choiceCount = VeriFoneFormAgentPinPadCommon.PromptForChoiceMaxChoices - 1;
                }

                // With CurrencyDecimalDigits set to 0, 20 formats as a whole-unit string such as
                // "$20" under a dollar culture. Fractional amounts are rounded for display only;
                // the returned value comes from the array entry itself.
                NumberFormatInfo nfi = CultureInfoUtility.Create(getCashbackSelectionBeginningEventArgs.CurrencyCode, getCashbackSelectionBeginningEventArgs.LanguageCode).NumberFormat;
                nfi.CurrencyDecimalDigits = 0;
                string[] choices = new string[choiceCount + (getCashbackSelectionBeginningEventArgs.DisplayOtherButton ? 1 : 0)];
                int i;
                for (i = 0; i < choiceCount; ++i)
                {
                    choices[i] = getCashbackSelectionBeginningEventArgs.Amounts[i].ToString("C", nfi);
                }

                // Without Other, otherIndex stays -1, so every response is used as an amount
                // index.
                int otherIndex = -1;
                if (getCashbackSelectionBeginningEventArgs.DisplayOtherButton)
                {
                    otherIndex = i;
                    choices[otherIndex] = getCashbackSelectionBeginningEventArgs.OtherButtonText;
                }

                int response = await this.GetChoiceAsync(getCashbackSelectionBeginningEventArgs.Prompt, choices, requestGuid).ConfigureAwait(false);
                if (response == otherIndex)
                {
                    returnValue = await this.GetCashbackEntry(getCashbackSelectionBeginningEventArgs, requestGuid).ConfigureAwait(false);
                }
                else
                {
                    returnValue = (decimal)getCashbackSelectionBeginningEventArgs.Amounts[response];
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Shows up to six payment type labels taken from the collection's values and returns the
        /// key at the chosen position. A null argument or an action other than Continue returns
        /// PaymentType.CaptureVariations without prompting.
        /// </summary>
        public async Task<PaymentType> GetPaymentTypeSelection(GetPaymentTypeSelectionBeginningEventArgs getPaymentTypeSelectionBeginningEventArgs, Guid requestGuid)
        {
            PaymentType returnValue = PaymentType.CaptureVariations;   // VFI advised us that 0 (CaptureVariations) is the international translation of "OTHER_PAYMENT" which is the original text that was coded
            getPaymentTypeSelectionBeginningEventArgs = getPaymentTypeSelectionBeginningEventArgs ?? new GetPaymentTypeSelectionBeginningEventArgs(BeginningEventAction.Skip);
            if (getPaymentTypeSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (getPaymentTypeSelectionBeginningEventArgs.PaymentTypes == null || getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "PaymentTypes null or empty.");
                }

                // XSEL can only support 6 options: 5 + OTHER
                int choiceCount = Math.Min(getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count, VeriFoneFormAgentPinPadCommon.PromptForChoiceMaxChoices);

                string[] choices = new string[choiceCount];
                for (int i = 0; i < choices.Length; ++i)
                {
                    choices[i] = (string)getPaymentTypeSelectionBeginningEventArgs.PaymentTypes[i];
                }

                int response = await this.GetChoiceAsync(getPaymentTypeSelectionBeginningEventArgs.Prompt, choices, requestGuid).ConfigureAwait(false);
                if (response >= 0)
                {
                    // Dictionary keyes are not ordered, only values are, so need to convert it to an array and access the right position
                    PaymentType[] paymentTypes = new PaymentType[getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Count];
                    getPaymentTypeSelectionBeginningEventArgs.PaymentTypes.Keys.CopyTo(paymentTypes, 0);
                    returnValue = (PaymentType)paymentTypes[response];
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Requests PIN entry for the given account and waits up to 60 s for the DUKPT response;
        /// the returned PinData holds the PIN block and key serial number. An empty account number
        /// is rejected before anything is sent, and an end-of-text response counts as a cardholder
        /// cancel.
        /// </summary>
        public async Task<PinData> GetPinEntry(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs, Guid requestGuid)
        {
            PinData returnValue = null;
            if (getPinEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (string.IsNullOrEmpty(getPinEntryBeginningEventArgs.AccountNumber))
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Account number cannot be empty/null.");
                }

                GetPinExRequest getPinRequest = new GetPinExRequest()
                {
                    AccountNumber = getPinEntryBeginningEventArgs.AccountNumber,
                    MinPINLength = getPinEntryBeginningEventArgs.MinimumEntry,
                    MaxPINLength = getPinEntryBeginningEventArgs.MaximumEntry,
                    NullPINFlag = 'N',
                    Prompt1 = getPinEntryBeginningEventArgs.Prompt,
                    IsCreditConversion = false
                };
                await this.requestHandler.SendRequestAsync(getPinRequest).ConfigureAwait(false);

                var getPinResponse = await this.requestHandler.WaitForResponseAsync<GetPINExUsingDUKPTResponse>(VeriFoneFormAgentPinPadCommon.UserInputTimeout).ConfigureAwait(false);
                if (!getPinResponse.Successful)
                {
                    throw new PinPadException(PinPadErrorCode.Error, getPinResponse.ErrorMessage);
                }

                if (getPinResponse.IsEndOfText)
                {
                    throw new PinPadException(PinPadErrorCode.Cancelled);
                }

                returnValue = new PinData(getPinResponse.PINBlock, getPinResponse.KeySerialNumber);
            }

            return returnValue;
        }

        /// <summary>
        /// Uses the numeric keypad form, with display and format strings sized to MaximumEntry.
        /// Example: MaximumEntry 5 gives five spaces and "NNNNN". A negative MaximumEntry makes
        /// PadRight throw ArgumentOutOfRangeException.
        /// </summary>
        public async Task<string> GetPostalCodeEntryAsync(GetPostalCodeEntryBeginningEventArgs getPostalCodeEntryBeginningEventArgs, Guid requestGuid)
        {
            string returnValue = null;
            if (getPostalCodeEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await this.GetKeyboardInputAsync(
                    getPostalCodeEntryBeginningEventArgs.Prompt,
                    false,
                    (short)getPostalCodeEntryBeginningEventArgs.MinimumEntry,
                    FormKeyboardInputDefaultOptions,
                    string.Empty.PadRight(getPostalCodeEntryBeginningEventArgs.MaximumEntry, ' '),
                    string.Empty.PadRight(getPostalCodeEntryBeginningEventArgs.MaximumEntry, 'N'),
                    requestGuid).ConfigureAwait(false);
            }

            return returnValue;
        }

        /// <summary>
        /// Captures a signature inside the box given by getControlCoordinateResponse. One batch
        /// sets the capture parameters and box area and starts capture. The method then waits up to
        /// 90 s for a start reply with the total size and reads data chunks, 10 s each, until
        /// MoreToCome is no longer 'Y'. Afterwards it reads SIGCAPSTATUS and turns timeout, cancel
        /// and failure states into exceptions even when data arrived.
        /// </summary>
        protected async Task<SignatureData> GetSignatureAsync(GetControlCoordinatesResponse getControlCoordinateResponse, Guid requestGuid, BatchResponse batchResponse, SignatureFormat signatureFormat)
        {
            SignatureData returnValue = null;
            bool isLittleEndian = false;
            char signatureMode = '0';
            int signatureOffset = 10;
            // DataAsImage is little-endian, mode '0', with the first 10 bytes dropped.
            // BinaryVectorData is big-endian, mode '5', with nothing dropped. Any other format
            // keeps the defaults above, which match DataAsImage except for byte order.
            switch (signatureFormat)
            {
                case SignatureFormat.DataAsImage:
                    isLittleEndian = true;
                    break;
                case SignatureFormat.BinaryVectorData:
                    isLittleEndian = false;
                    signatureMode = '5';
                    signatureOffset = 0;
                    break;
            }

            BatchRequest batch = new BatchRequest();

            GetSigCapParamsRequest signatureCaptureParameters = new GetSigCapParamsRequest()
            {
                IsLittleEndian = isLittleEndian,
                SignatureMode = signatureMode
            };

            batch.Requests.Add(signatureCaptureParameters);

            GetSigCapBoxAreaRequest signatureCaptureBoxArea = new GetSigCapBoxAreaRequest()
            {
                StartX = getControlCoordinateResponse.X1,
                StartY = getControlCoordinateResponse.Y1,
                EndX = getControlCoordinateResponse.X2,
                EndY = getControlCoordinateResponse.Y2,
            };
            batch.Requests.Add(signatureCaptureBoxArea);

            GetSignatureDataRequest getSignatureDataRequest = new GetSignatureDataRequest();
            batch.Requests.Add(getSignatureDataRequest);

            BatchResponse response = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            var getSignatureDataStartResponse = await this.requestHandler.WaitForResponseAsync<GetSignatureDataStartResponse>(VeriFoneFormAgentPinPadCommon.UserSignatureInputTimeout).ConfigureAwait(false);
            if (!getSignatureDataStartResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            // When TotalDataBytes is zero or less, no chunks are read and the result stays null,
            // though the status check below can still throw.
            if (getSignatureDataStartResponse.TotalDataBytes > 0)
            {
                using (MemoryStream signatureStream = new MemoryStream(getSignatureDataStartResponse.TotalDataBytes))
                {
                    int? mask = null;
                    GetSignatureDataDataResponse getSignatureDataDataResponse;
                    do
                    {
                        getSignatureDataDataResponse = await this.requestHandler.WaitForResponseAsync<GetSignatureDataDataResponse>(VeriFoneFormAgentPinPadCommon.NonUserInputTimeout).ConfigureAwait(false);
                        if (!getSignatureDataDataResponse.Successful)
                        {
                            throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
                        }

                        signatureStream.Write(getSignatureDataDataResponse.SigData, 0, getSignatureDataDataResponse.SigData.Length);
                        mask = getSignatureDataDataResponse?.MoreToCome;
                    } while (mask == 'Y');
                    // Position is the number of bytes written, and GetBuffer returns the stream's
                    // backing array, so the copy skips the offset directly. Example: 510 bytes
                    // received with offset 10 gives a 500-byte signature. Fewer bytes than the
                    // offset make the array size negative, which throws OverflowException.
                    byte[] binaryEncodedSignature = new byte[signatureStream.Position - signatureOffset];
                    Array.Copy(signatureStream.GetBuffer(), signatureOffset, binaryEncodedSignature, 0, binaryEncodedSignature.Length);
                    returnValue = new SignatureData(signatureFormat, binaryEncodedSignature);
                }
            }

            // The status string is parsed as a short and cast to SigCapStatus; Convert.ToInt16
            // returns 0 for null and throws FormatException for non-numeric text. Values 5 and 7
            // mean timeout, 6 and 99 mean cancel, and 10 and 100 mean error. Every other value,
            // including done-by-key, lets the signature through.
            string sigCapStatusString = await this.verifoneConfiguration.GetConfigurationAsync(SIGCAPSTATUS_CMD, Guid.NewGuid()).ConfigureAwait(false);
            VeriFoneFormAgentPinPadCommon.SigCapStatus sigCapStatus = (VeriFoneFormAgentPinPadCommon.SigCapStatus)Convert.ToInt16(sigCapStatusString);
            switch (sigCapStatus)
            {
                case VeriFoneFormAgentPinPadCommon.SigCapStatus.SigCapDoneTo:
                case VeriFoneFormAgentPinPadCommon.SigCapStatus.SigCapAbortTo: // Express Pad - SigCapNoInit - 888888
                    throw new PinPadException(PinPadErrorCode.Timeout, batchResponse.ErrorMessage);
                case VeriFoneFormAgentPinPadCommon.SigCapStatus.SigCapAbortKey: // Express Pad- SigCapSendAbort
                case VeriFoneFormAgentPinPadCommon.SigCapStatus.SigCapResetSession: // Express Pad - SigCapNoInit - No data (Timeout)
                    throw new PinPadException(PinPadErrorCode.Cancelled, batchResponse.ErrorMessage);
                case VeriFoneFormAgentPinPadCommon.SigCapStatus.SigCapInitFailure: // Express Pad - SigCapNoInit - 2
                case VeriFoneFormAgentPinPadCommon.SigCapStatus.SigCapNoMem: // Express Pad - SigCapNoInit - 999999
                    throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            return returnValue;
        }

        /// <summary>
        /// Loads the SIGN form, asks for the signature box coordinates in the same batch, shows the
        /// form and draws the fixed caption, then hands the coordinates to GetSignatureAsync. Any
        /// action other than Continue returns null. The Mx925 value uses font 28 at row 40; other
        /// models use font 22 at row 17.
        /// </summary>
        public async Task<SignatureData> GetSignatureEntryAsync(GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs, Guid requestGuid)
        {
            SignatureData returnValue = null;

            if (getSignatureEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                // "Please sign" is currently hardcoded based on the existing ADK implementation, future feature
                BatchRequest batchRequest = new BatchRequest();
                batchRequest.Requests.Add(new InitFormRequest() { FormName = this.DeviceFormPrefix + "SIGN" });
                batchRequest.Requests.Add(new GetControlCoordinatesRequest() { ControlId = VeriFoneFormAgentPinPadCommon.FormAgentSignatureSignatureBoxId });
                batchRequest.Requests.Add(new ShowFormRequest());
                int fontSize = this.Type == MxType.Mx925 ? 28 : XdtxFontSize;
                int displayTextYPosition = this.Type == MxType.Mx925 ? XdtxYPosition : 17;
                batchRequest.Requests.Add(
                    new DisplayTextRequest()
                    {
                        Text = "Please sign",
                        X = XdtxXPosition,
                        Y = displayTextYPosition,
                        WrapColumn = XdtxXWrap,
                        WrapRow = XdtxYWrap,
                        FontSize = fontSize
                    });

                BatchResponse response = await this.requestHandler.SendRequestAsync(batchRequest).ConfigureAwait(false);
                if (!response.Successful)
                {
                    throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
                }

                // The coordinates reply sits at index 1 because GetControlCoordinatesRequest is
                // the second request in the batch; reordering the batch means moving this index
                // too.
                var getControlCoordinateResponse = response.Responses[1] as GetControlCoordinatesResponse;
                if (getControlCoordinateResponse == null)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Failed to receive response for XGCC");
                }

                returnValue = await this.GetSignatureAsync(getControlCoordinateResponse, requestGuid, response, getSignatureEntryBeginningEventArgs.Format).ConfigureAwait(false);
            }

            return returnValue;
        }

        /// <summary>
        /// Keyed tip with cents; a null argument becomes Skip and returns 0. Entered digits are
        /// read as cents, so 1250 returns 12.50.
        /// </summary>
        public async Task<decimal> GetTipEntryAsync(GetTipEntryBeginningEventArgs getTipEntryBeginningEventArgs, Guid requestGuid)
        {
            decimal returnValue = 0.0M;
            getTipEntryBeginningEventArgs = getTipEntryBeginningEventArgs ?? new GetTipEntryBeginningEventArgs(BeginningEventAction.Skip);
            if (getTipEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await this.GetAmountInputAsync(getTipEntryBeginningEventArgs.Prompt, requestGuid).ConfigureAwait(false);
            }

            return returnValue;
        }

        /// <summary>
        /// Builds tip buttons from Percentages when present, otherwise from currency-formatted
        /// Amounts, plus Other and/or None, then interprets the chosen index. Other returns -99,
        /// None returns 0, and any other index returns Amounts at that index. Amounts must be
        /// non-empty even when percentages are shown.
        /// </summary>
        public async Task<decimal> GetTipSelectionAsync(GetTipSelectionBeginningEventArgs getTipSelectionBeginningEventArgs, Guid requestGuid)
        {
            decimal returnValue = 0.0M;
            if (getTipSelectionBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                if (getTipSelectionBeginningEventArgs.Amounts == null || getTipSelectionBeginningEventArgs.Amounts.Length == 0)
                {
                    throw new PinPadException(PinPadErrorCode.Error, "Amounts null or empty.");
                }

                NumberFormatInfo nfi = CultureInfoUtility.Create(
                    getTipSelectionBeginningEventArgs.CurrencyCode,
                    getTipSelectionBeginningEventArgs.LanguageCode).NumberFormat;

                // Currency labels default to two decimals; for example, 2.25 shows as "$2.25"
                // under a dollar culture.
                nfi.CurrencyDecimalDigits = 2;
                int choiceCount;
                string[] choices;

                // Both branches size the array for the labels plus one or two extra buttons; two
                // only when both the None and Other texts are set.
                if (getTipSelectionBeginningEventArgs.Percentages != null && getTipSelectionBeginningEventArgs.Percentages.Length > 0)
                {
                    if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
                    {
                        choices = new string[getTipSelectionBeginningEventArgs.Percentages.Length + 2];
                    }
                    else
                    {
                        choices = new string[getTipSelectionBeginningEventArgs.Percentages.Length + 1];
                    }

                    for (choiceCount = 0; choiceCount < getTipSelectionBeginningEventArgs.Percentages.Length; ++choiceCount)
                    {
                        // The int cast truncates toward zero, so a percentage of 17.5 shows as
                        // "17%".
                        int percentage = (int)getTipSelectionBeginningEventArgs.Percentages[choiceCount];
                        choices[choiceCount] = percentage.ToString() + "%";
                    }
                }
                else
                {
                    // If any amount exceeds 100, every label drops to whole units and the amounts
                    // are rounded. Math.Round on a decimal rounds halves to even, so 150.5 becomes
                    // 150 and 151.5 becomes 152.
                    foreach (decimal amount in getTipSelectionBeginningEventArgs.Amounts)
                    {
                        if (amount > 100)
                        {
                            nfi.CurrencyDecimalDigits = 0;
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
                    {
                        choices = new string[getTipSelectionBeginningEventArgs.Amounts.Length + 2];
                    }
                    else
                    {
                        choices = new string[getTipSelectionBeginningEventArgs.Amounts.Length + 1];
                    }

                    for (choiceCount = 0; choiceCount < getTipSelectionBeginningEventArgs.Amounts.Length; ++choiceCount)
                    {
                        decimal sampleTip = getTipSelectionBeginningEventArgs.Amounts[choiceCount];
                        if (nfi.CurrencyDecimalDigits == 0)
                        {
                            sampleTip = Math.Round(sampleTip);
                        }

                        choices[choiceCount] = sampleTip.ToString("C", nfi);
                    }
                }

                // choiceCount ends equal to the number of labels built, and the extra buttons
                // start right after them, capped at index 5. Example with three amounts and both
                // texts set: Other goes to index 3 and None to index 4. A response of 3 returns
                // -99, 4 returns 0, and 0 to 2 return Amounts[0] to Amounts[2].
                int buttonCount = 5;

                int noneIndex = choiceCount > buttonCount ? buttonCount : choiceCount;
                int otherIndex = -1;

                // Fill in the "other" and "none" buttons (only if both are non-blank, per VFI's suggestion)
                if (!string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) && !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.OtherButtonText))
                {
                    otherIndex = noneIndex;
                    noneIndex += 1;
                    choices[otherIndex] = getTipSelectionBeginningEventArgs.OtherButtonText;
                    choices[noneIndex] = getTipSelectionBeginningEventArgs.NoneButtonText;
                }
                else
                {
                    // Per VFI's request, we now use the "other" button as appropriate if "none" is blank (following a
                    // message posted 05/27/16 in the "Integration Partner's Slack" - "slack.vfi.com")
                    choices[noneIndex] = !string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText) ? getTipSelectionBeginningEventArgs.NoneButtonText : getTipSelectionBeginningEventArgs.OtherButtonText;
                    // With only one text set, a single extra button takes index choiceCount. If
                    // None is empty, that button acts as Other and returns -99; if None is set, it
                    // acts as None and otherIndex stays -1. Example with three amounts and only
                    // None: the button at index 3 returns 0.
                    if (string.IsNullOrEmpty(getTipSelectionBeginningEventArgs.NoneButtonText))
                    {
                        otherIndex = noneIndex;
                    }
                }

                int response = await this.GetChoiceAsync(getTipSelectionBeginningEventArgs.Prompt, choices, requestGuid).ConfigureAwait(false);
                if (response == otherIndex)
                {
                    // -99 signals that Other was pressed rather than a tip amount.
                    return new decimal(-99);
                }

                if (response != noneIndex)
                {
                    returnValue = getTipSelectionBeginningEventArgs.Amounts[response];
                    // Rounds the returned tip the same way as its label when whole units are
                    // shown, so the value matches what the cardholder saw.
                    if (nfi.CurrencyDecimalDigits == 0)
                    {
                        returnValue = Math.Round(returnValue);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Yes/no on the total; GetConfirmAmountAsync formats the amount with the current culture.
        /// </summary>
        public async Task<bool> GetTotalConfirmationAsync(GetTotalConfirmationBeginningEventArgs getTotalConfirmationBeginningEventArgs, Guid requestGuid)
        {
            bool returnValue = false;
            if (getTotalConfirmationBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                returnValue = await this.GetConfirmAmountAsync(getTotalConfirmationBeginningEventArgs.Prompt, getTotalConfirmationBeginningEventArgs.TotalAmount, requestGuid).ConfigureAwait(false);
            }

            return returnValue;
        }

        /// <summary>
        /// Shows the prompt on the message form and returns at once, with no wait for input.
        /// </summary>
        public async Task WaitAsync(WaitBeginningEventArgs waitBeginningEventArgs, Guid requestGuid)
        {
            await this.DisplayMessageAsync(waitBeginningEventArgs.Prompt, requestGuid).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends one manual-entry request for a PAN of 13 to 19 digits, a mandatory expiry and an
        /// optional security code, all unmasked, and takes the reply from SendRequestAsync. The two
        /// halves of the expiry are swapped, so "2612" becomes "1226"; an expiry shorter than four
        /// characters makes Substring throw. An empty CVV sets NotProvided; otherwise Provided is
        /// set with the code.
        /// </summary>
        public async Task<CardData> GetKeyedCardEntryAsync(GetKeyedCardEntryBeginningEventArgs getKeyedCardEntryBeginningEventArgs, Guid requestGuid)
        {
            CardData returnValue = null;
            if (getKeyedCardEntryBeginningEventArgs.Action == BeginningEventAction.Continue)
            {
                GetManualCardDataRequest getManualCardDataRequest = new GetManualCardDataRequest()
                {
                    PanEntryPromptString = getKeyedCardEntryBeginningEventArgs.Prompt,
                    MinPanDigits = 13,
                    MaxPanDigits = 19,
                    IsPanNotMasked = true,
                    ExpiryPromptString = getKeyedCardEntryBeginningEventArgs.ExpirationDatePrompt,
                    IsExpiryNotMasked = true,
                    IsExpiryMandatory = true,
                    CvvPromptString = getKeyedCardEntryBeginningEventArgs.SecurityCodePrompt,
                    IsCvvNotMasked = true
                };
                GetManualCardDataResponse getManualCardDataResponse = await this.requestHandler.SendRequestAsync(getManualCardDataRequest).ConfigureAwait(false);
                if (!getManualCardDataResponse.Successful)
                {
                    throw new PinPadException(PinPadErrorCode.Error, getManualCardDataResponse.ErrorMessage);
                }

                returnValue = new KeyedCardData()
                {
                    AccountNumber = getManualCardDataResponse.Pan,
                    ExpirationDate = getManualCardDataResponse.ExpiryDate.Substring(2, 2) + getManualCardDataResponse.ExpiryDate.Substring(0, 2)
                };

                if (string.IsNullOrEmpty(getManualCardDataResponse.Cvv))
                {
                    ((KeyedCardData)returnValue).SecurityCodeNotPresentReason = SecurityCodeNotPresentReason.NotProvided;
                }
                else
                {
                    ((KeyedCardData)returnValue).SecurityCodeNotPresentReason = SecurityCodeNotPresentReason.Provided;
                    ((KeyedCardData)returnValue).SecurityCode = getManualCardDataResponse.Cvv;
                }

                if (getManualCardDataResponse.VsdData != null)
                {
                    returnValue = this.cardParser.ParseVsdCardData(getManualCardDataResponse.VsdData, (KeyedCardData)returnValue, requestGuid);
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Builds idle settings from the stored prompt and image. A supplied idle config replaces
        /// them only in the cloud environment. The settings go to a new idle helper for each call.
        /// In the override, IsCustomIdleEnabled is true only for a non-blank image name, and the
        /// extension still comes from local configuration.
        /// </summary>
        public async Task GotoIdleAsync(Guid requestGuid, PinPadIdleScreenConfig idleConfig)
        {
            var idleSettings = new PinPadIdleSettings
            {
                IdlePrompt = this.IdlePrompt,
                IdleImageExtension = this.CustomIdleImageExtension,
                IsCustomIdleEnabled = this.IsCustomIdleEnabled,
                IdleImage = this.CustomIdleImageFullName
            };

            if (idleConfig != null && EnvironmentUtility.IsCloud())
            {
                idleSettings.IdlePrompt = idleConfig.Message;
                idleSettings.IdleImage = idleConfig.Image;
                idleSettings.IsCustomIdleEnabled = !string.IsNullOrWhiteSpace(idleConfig.Image);
            }

            VeriFoneFormAgentXpiPinPadIdle idle = new VeriFoneFormAgentXpiPinPadIdle(this.requestHandler, this.Type, this.veriFoneHelper, this.DeviceFormPrefix, idleSettings);
            await idle.GoIdleAsync(requestGuid, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Loads and shows the message form, then draws the message with wrap row 400 instead of
        /// 150, leaving room for longer multi-line text. A null or empty message shows the bare
        /// form.
        /// </summary>
        public async Task DisplayMessageAsync(string message, Guid requestGuid)
        {
            InitFormRequest initFormRequest = new InitFormRequest() { FormName = this.DeviceFormPrefix + "MSG" };
            ShowFormRequest showFormRequest = new ShowFormRequest();

            BatchRequest batch = new BatchRequest();
            batch.Requests.Add(initFormRequest);
            batch.Requests.Add(showFormRequest);

            if (!string.IsNullOrEmpty(message))
            {
                DisplayTextRequest displayTextRequest = new DisplayTextRequest()
                {
                    Text = message,
                    X = XdtxXPosition,
                    Y = XdtxYPosition,
                    WrapColumn = XdtxXWrap,
                    WrapRow = 400,
                    FontSize = XdtxFontSize
                };
                batch.Requests.Add(displayTextRequest);
            }

            BatchResponse response = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
        }

        /// <summary>
        /// Draws a restart notice, pauses 500 ms, sends the restart command and, when asked, waits
        /// for the device to answer again. The first wait is 15000 ms, or 10 ms when unitTest is
        /// true, followed by up to 45 s of pinging.
        /// </summary>
        public async Task RestartApplicationAsync(bool waitForRestart, bool unitTest, Guid requestGuid)
        {
            await this.DisplayMessageAsync("RESTARTING APPLICATION\n\n\nPLEASE WAIT...", requestGuid).ConfigureAwait(false);
            await Task.Delay(500).ConfigureAwait(false);

            RestartApplicationRequest request = new RestartApplicationRequest();
            await this.requestHandler.SendRequestAsync(request).ConfigureAwait(false);
            
            if (waitForRestart)
            {
                int initialTimeout = unitTest ? 10 : 15000;
                await this.WaitForApplicationRestartAsync(initialTimeout, requestGuid).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Pings every 1000 ms (the value of XdtxXWrap) for up to 45 s after the initial wait. A
        /// failure is logged and rethrown as one generic PinPadException, so the inner exception
        /// type appears only in the log.
        /// </summary>
        public async Task WaitForApplicationRestartAsync(int initialTimeout, Guid requestGuid)
        {
            try
            {
                await this.WaitForRestartAsync(initialTimeout, 45000, VeriFoneFormAgentPinPadCommon.XdtxXWrap).ConfigureAwait(false);
            }
            catch (PinPadException ex)
            {
                Log.Error(ex.Message, requestGuid);   // There was a comment for this originally "(we can't do anything about it, and it's not fatal, plus it happens occasionally and we don't want TPE Client to fail)."
                Log.Error("VerifoneFA failed to restart application", requestGuid);
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA failed to restart application");
            }
        }

        /// <summary>
        /// Waits 60 s before the first ping, then pings every 10 s for up to 600 s, so the whole
        /// wait can reach about 11 minutes.
        /// </summary>
        public async Task WaitForRebootAsync(Guid requestGuid)
        {
            try
            {
                // Per VFI, reboot takes approx 90 seconds
                await this.WaitForRestartAsync(VeriFoneFormAgentPinPadCommon.UserInputTimeout, 600000, VeriFoneFormAgentPinPadCommon.NonUserInputTimeout).ConfigureAwait(false);
            }
            catch (PinPadException ex)
            {
                Log.Error(ex.Message, requestGuid);   // There was a comment for this originally "(we can't do anything about it, and it's not fatal, plus it happens occasionally and we don't want TPE Client to fail)."
                Log.Error("VerifoneFA failed to reboot", requestGuid);
                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA failed to reboot");
            }
        }

        /// <summary>
        /// Polls the device with a reset command until one send succeeds or the ping window ends.
        /// Trace with a 1000 ms interval and a 45000 ms window: each failed send is followed by a 1
        /// s delay, and elapsed time is measured from the end of the initial wait. Sends therefore
        /// happen at about 0, 1 ... 44 s, and the loop stops at 45 s. A timeout always follows a
        /// failed send, so lastException is set when the final throw runs.
        /// </summary>
        private async Task WaitForRestartAsync(int initialTimeout, int timeToWaitAfterInitialTimeout, int pingInterval)
        {
            // The issue when sending a request to the pin pad while it is restarting is that sometimes the 
            // IsBusy status goes to false before the restart actually happens, and then the pin pad returns a packet 
            // asynchronously after it has actually restarted. Since our transport doesn't know about these integrations (Form Agent & OPI), 
            // it will always pass back the Event which is the response to the prior command (if one arrives). The art to this is simply 
            // knowing the length of time the pin pad will be busy restarting. 
            // It takes a minimum of 30u seconds to restart, so the period of time we need to wait should never be less than 30 seconds of TWO pings 
            // If we try to reset the pin pad it will throw an exception even though the pin pad does indeed respond to the packets we send 
            // and responses it handles. We cannot wait at all prior to sending a packet, otherwise if there was no restart because the 
            // pin pad versions were the same, then it will timeout with this same error. So first we wait before sending the first ping packet, 
            // then we wait a second time maintaining our own timer to measure time expired exceeding our intended threshold. 
            // The only occurrances of this would be if the customer had some legacy deployment with version mismatches. 
            bool restarted = false;
            // Connect/disconnect events stay suppressed for the whole wait. Send errors are caught
            // inside the loop, so the flag is always cleared again below.
            this.transport.SuppressConnectDisconnectEvents = true;
            if (initialTimeout > 0)
            {
                await Task.Delay(initialTimeout).ConfigureAwait(false);
            }

            // A non-positive interval falls back to 1000 ms, so the loop never spins without a
            // delay.
            if (pingInterval <= 0)
            {
                pingInterval = XdtxXWrap;
            }
            
            Exception lastException = null;
            DateTime dateTimeStart = DateTime.Now;
            do
            {
                try
                {
                    // Any arbitrary packet will do here
                    ResetTerminalStateRequest resetTerminalStateRequest = new ResetTerminalStateRequest();
                    await this.requestHandler.SendRequestAsync(resetTerminalStateRequest).ConfigureAwait(false);
                    restarted = true;
                    break;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                } 

                await Task.Delay(pingInterval).ConfigureAwait(false);
                TimeSpan duration = DateTime.Now - dateTimeStart;
                if (duration.TotalMilliseconds >= timeToWaitAfterInitialTimeout)
                {
                    // We've waited too long and the terminal did not respond to our packets, so break out of the loop
                    break;
                }
            }
            while (true);

            // resume the connect/disconnect events for the transport (prevents multiple messages in the status) 
            this.transport.SuppressConnectDisconnectEvents = false;
            if (restarted)
            {
                // no need to log that the terminal did restart because this might mask an issue 
                return;
            }

            throw new PinPadException(PinPadErrorCode.Error, $"{lastException.GetType()}: {lastException.Message}");
        }

        /// <summary>
        /// Fills buttons 1 to n of the SEL form, n at most six, with captions and makes them
        /// visible, shows the form, draws the prompt if there is one and waits up to 60 s. A button
        /// press maps to a zero-based choice through FormSELButtonIdIndexMap. A hard-key press of
        /// the cancel key raises Cancelled; other keys and control types are errors. Choices after
        /// the sixth are never shown.
        /// </summary>
        public async Task<int> GetChoiceAsync(string prompt, string[] choices, Guid requestGuid)
        {
            int maxChoicesOnForm = VeriFoneFormAgentPinPadCommon.PromptForChoiceMaxChoices;
            int maxChoices = choices.Length;
            if (maxChoices > maxChoicesOnForm)
            {
                maxChoices = maxChoicesOnForm; // RangeChecking and the additional dialog button reduces the number by one where necessary
            }

            BatchRequest batch = new BatchRequest();

            InitFormRequest initFormRequest = new InitFormRequest() { FormName = this.DeviceFormPrefix + "SEL" };
            batch.Requests.Add(initFormRequest);

            int buttonNumber = 1;
            for (int i = 0; i < maxChoices; ++i)
            {
                batch.Requests.Add(new SetPropValueRequest()
                {
                    ControlId = buttonNumber,
                    PropName = "CAPTION",
                    PropType = VerifonePropertyType.String,
                    PropValue = choices[i]
                });

                batch.Requests.Add(new SetPropValueRequest()
                {
                    ControlId = buttonNumber,
                    PropName = "VISIBLE",
                    PropType = VerifonePropertyType.Bool,
                    PropValue = "1"
                });
                buttonNumber++;
            }

            ShowFormRequest showFormRequest = new ShowFormRequest() { PresentationMode = PresentationMode.Normal };
            batch.Requests.Add(showFormRequest);

            // A blank prompt sends no text request, so only the buttons appear.
            if (!prompt.IsNullorWhitespace())
            {
                DisplayTextRequest displayTextRequest = new DisplayTextRequest()
                {
                    Text = prompt,
                    X = XdtxXPosition,
                    Y = XdtxYPosition,
                    WrapColumn = XdtxXWrap,
                    WrapRow = XdtxYWrap,
                    FontSize = XdtxFontSize
                };
                batch.Requests.Add(displayTextRequest);
            }

            BatchResponse batchResponse = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
            if (!batchResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            FormEventResponse response = await this.requestHandler.WaitForResponseAsync<FormEventResponse>(VeriFoneFormAgentPinPadCommon.UserInputTimeout).ConfigureAwait(false);
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            int index;
            switch (response.ControlType)
            {
                case FormEventControlTypes.Button:
                    var xevtButtonResponseControlData = response.ControlData as XevtButtonResponseControlData;
                    // The lookup runs first, so button 10 reaches the cancel check only when the
                    // map contains it; unknown IDs raise Error.
                    if (!XevtButtonResponseControlData.FormSELButtonIdIndexMap.TryGetValue(xevtButtonResponseControlData.ButtonControlId, out index))
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT invalid button " + xevtButtonResponseControlData.ButtonControlId);
                    }
                    else if (10 == xevtButtonResponseControlData.ButtonControlId)
                    {
                        throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
                    }

                    return index;
                case FormEventControlTypes.HardKeyPad:
                    var xevtHardKeyPadResponseControlData = response.ControlData as XevtHardKeyPadResponseControlData;
                    if (xevtHardKeyPadResponseControlData.Key != XevtHardKeyPadResponseControlData.KeyEvent.OnKeyPress)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT invalid hard keypad event " + response.ControlData?.ToString());
                    }
                    else if (xevtHardKeyPadResponseControlData.Value != "27")
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT invalid hard keypad value v=" + xevtHardKeyPadResponseControlData.Value);
                    }
                    else
                    {
                        throw new PinPadException(PinPadErrorCode.Cancelled);
                    }
                default:
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT response invalid control type " + response.ControlType.ToString());
            }
        }
        
        /// <summary>
        /// Same button handling as GetChoiceAsync, on the SELTEXT form, plus a header at row 17, a
        /// smaller subheader at row 50 and body text placed into control 7. Header font is 28 on
        /// Mx925 and 22 otherwise. The subheader is 8 points smaller (20 or 14) and wraps at
        /// headerWrapRow minus 10 (25 or 20), while the header wraps at the shared 150.
        /// </summary>
        public async Task<int> GetChoiceTextAsync(GetSelectionTextRequestDto request, Guid requestGuid)
        {
            BatchRequest batch = new BatchRequest();

            int maxChoicesOnForm = VeriFoneFormAgentPinPadCommon.PromptForChoiceMaxChoices;
            int maxChoices = request.SplitOptions.Length;
            if (maxChoices > maxChoicesOnForm)
            {
                maxChoices = maxChoicesOnForm; // RangeChecking and the additional dialog button reduces the number by one where necessary
            }

            InitFormRequest initFormRequest = new InitFormRequest() { FormName = this.DeviceFormPrefix + "SELTEXT" };
            batch.Requests.Add(initFormRequest);

            for (int i = 0; i < maxChoices; ++i)
            {
                batch.Requests.Add(new SetPropValueRequest()
                {
                    ControlId = i+1, // button id starts at 1 in the form
                    PropName = "CAPTION",
                    PropType = VerifonePropertyType.String,
                    PropValue = request.SplitOptions[i]
                });

                batch.Requests.Add(new SetPropValueRequest()
                {
                    ControlId = i+1, // button id starts at 1 in the form
                    PropName = "VISIBLE",
                    PropType = VerifonePropertyType.Bool,
                    PropValue = "1"
                });
            }

            ShowFormRequest showFormRequest = new ShowFormRequest() { PresentationMode = PresentationMode.Normal };
            batch.Requests.Add(showFormRequest);

            int fontSize = this.Type == MxType.Mx925 ? 28 : XdtxFontSize;
            int subHeaderFontSize = fontSize - 8;

            int headerWrapRow = this.Type == MxType.Mx925 ? 35 : 30;
            int subHeaderWrapRow = headerWrapRow - 10;
            
            if (!string.IsNullOrEmpty(request.Header))
            {
                DisplayTextRequest headerRequest = new DisplayTextRequest()
                {
                    Text = request.Header,
                    X = XdtxXPosition,
                    Y = 17,
                    WrapColumn = XdtxXWrap,
                    WrapRow = XdtxYWrap,
                    Options = DisplayTextOptions.Visible | DisplayTextOptions.IgnoreHeight,
                    FontSize = fontSize
                };
                batch.Requests.Add(headerRequest);
            }

            if (!string.IsNullOrEmpty(request.SubHeader))
            {
                DisplayTextRequest subHeaderRequest = new DisplayTextRequest()
                {
                    Text = request.SubHeader,
                    X = XdtxXPosition,
                    Y = 50,
                    WrapColumn = XdtxXWrap,
                    WrapRow = subHeaderWrapRow,
                    FontSize = subHeaderFontSize
                };
                batch.Requests.Add(subHeaderRequest);
            }

            if (!string.IsNullOrEmpty(request.Text))
            {
                batch.Requests.Add(this.DisplayTextArea(request.Text, 7));
            }

            BatchResponse batchResponse = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
            if (!batchResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            FormEventResponse response = await this.requestHandler.WaitForResponseAsync<FormEventResponse>(VeriFoneFormAgentPinPadCommon.UserInputTimeout).ConfigureAwait(false);
            switch (response.ControlType)
            {
                case FormEventControlTypes.Button:
                    var xevtButtonResponseControlData = response.ControlData as XevtButtonResponseControlData;
                    if (!XevtButtonResponseControlData.FormSELButtonIdIndexMap.TryGetValue(xevtButtonResponseControlData.ButtonControlId, out int index))
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT invalid button " + xevtButtonResponseControlData.ButtonControlId);
                    }
                    else if (10 == xevtButtonResponseControlData.ButtonControlId)
                    {
                        throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
                    }

                    return index;
                case FormEventControlTypes.HardKeyPad:
                    var xevtHardKeyPadResponseControlData = response.ControlData as XevtHardKeyPadResponseControlData;
                    if (xevtHardKeyPadResponseControlData.Key != XevtHardKeyPadResponseControlData.KeyEvent.OnKeyPress)
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT XEVT invalid hard keypad event " + response.ControlData?.ToString());
                    }
                    else if (xevtHardKeyPadResponseControlData.Value != "27")
                    {
                        throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT XEVT invalid hard keypad value v=" + xevtHardKeyPadResponseControlData.Value);
                    }
                    else
                    {
                        throw new PinPadException(PinPadErrorCode.Cancelled);
                    }
                default:
                    throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT response invalid control type " + response.ControlType.ToString());
            }
        }

        /// <summary>
        /// Shows the YN form with the prompt and waits up to 60 s for a button. Button IDs "5" and
        /// "1" return true and any other button ID returns false, so only non-button events throw
        /// Error.
        /// </summary>
        public async Task<bool> GetYesNoAsync(string prompt, Guid requestGuid)
        {
            InitFormRequest initFormRequest = new InitFormRequest() { FormName = this.DeviceFormPrefix + "YN" };
            ShowFormRequest showFormRequest = new ShowFormRequest();

            DisplayTextRequest displayTextRequest = new DisplayTextRequest()
            {
                Text = prompt,
                X = XdtxXPosition,
                Y = XdtxYPosition,
                WrapColumn = XdtxXWrap,
                WrapRow = XdtxYWrap,
                FontSize = XdtxFontSize
            };

            BatchRequest batch = new BatchRequest();
            batch.Requests.Add(initFormRequest);
            batch.Requests.Add(showFormRequest);
            batch.Requests.Add(displayTextRequest);

            BatchResponse batchResponse = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
            if (!batchResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            var response = await this.requestHandler.WaitForResponseAsync<FormEventResponse>(VeriFoneFormAgentPinPadCommon.UserInputTimeout).ConfigureAwait(false);
            if (response.ControlType == FormEventControlTypes.Button)
            {
                return response.ControlId == VeriFoneFormAgentPinPadCommon.CbynEnter || response.ControlId == VeriFoneFormAgentPinPadCommon.CbynYesButton;
            }

            throw new PinPadException(PinPadErrorCode.Error, "VerifoneFAXEVT response control type=" + response.ControlType.ToString());
        }

        /// <summary>
        /// YNTEXT version of the yes/no screen. Control 3 is a text box set to scroll three items,
        /// and it receives the body text after the form is shown. Header and subheader sizing
        /// follow the Mx925 rules of GetChoiceTextAsync, except that the header wraps at
        /// headerWrapRow. Buttons map as in GetYesNoAsync.
        /// </summary>
        public async Task<bool> GetYesNoTextAsync(YesNoTextRequestDto request, Guid requestGuid)
        {
            int fontSize = this.Type == MxType.Mx925 ? 28 : XdtxFontSize;
            int subHeaderFontSize = fontSize - 8;
            int headerWrapRow = this.Type == MxType.Mx925 ? 35 : 30;
            int subHeaderWrapRow = headerWrapRow - 10;

            InitFormRequest initFormRequest = new InitFormRequest() { FormName = this.DeviceFormPrefix + "YNTEXT" };
            SetPropValueRequest setItemsToScrollRequest = new SetPropValueRequest()
            {
                ControlId = 3,
                PropName = "ITEMS_TO_SCROLL",
                PropType = VerifonePropertyType.Short,
                PropValue = "3"
            };
            ShowFormRequest showFormRequest = new ShowFormRequest();

            BatchRequest batch = new BatchRequest();
            batch.Requests.Add(initFormRequest);
            batch.Requests.Add(setItemsToScrollRequest);
            batch.Requests.Add(showFormRequest);

            if (!string.IsNullOrWhiteSpace(request.Header))
            {
                DisplayTextRequest desplayHeaderRequest = new DisplayTextRequest()
                {
                    Text = request.Header,
                    X = XdtxXPosition,
                    Y = 17,
                    WrapColumn = XdtxXWrap,
                    WrapRow = headerWrapRow,
                    FontSize = fontSize
                };
                batch.Requests.Add(desplayHeaderRequest);
            }

            if (!string.IsNullOrWhiteSpace(request.SubHeader))
            {
                DisplayTextRequest subHeaderRequest = new DisplayTextRequest()
                {
                    Text = request.SubHeader,
                    X = XdtxXPosition,
                    Y = 50, // This is the first point after the header
                    WrapColumn = XdtxXWrap,
                    WrapRow = subHeaderWrapRow,
                    Options = DisplayTextOptions.Visible | DisplayTextOptions.IgnoreHeight | DisplayTextOptions.TransparentBackground,
                    FontSize = subHeaderFontSize
                };
                batch.Requests.Add(subHeaderRequest);
            }

            if (!string.IsNullOrWhiteSpace(request.Text))
            {
                batch.Requests.Add(new ReplaceTextBoxRequest()
                {
                    ControlId = 3, // scroll text control Id in YNtext form
                    Text = request.Text
                });
            }

            BatchResponse batchResponse = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
            if (!batchResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            var response = await this.requestHandler.WaitForResponseAsync<FormEventResponse>(VeriFoneFormAgentPinPadCommon.UserInputTimeout).ConfigureAwait(false);
            if (response.ControlType == FormEventControlTypes.Button)
            {
                return response.ControlId == VeriFoneFormAgentPinPadCommon.CbynEnter || response.ControlId == VeriFoneFormAgentPinPadCommon.CbynYesButton;
            }

            throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT response control type=" + response.ControlType.ToString());
        }

        /// <summary>
        /// Shows contract text with a signature box on the SIGNTEXT form and captures the signature
        /// in the format from getSignatureEntryBeginningEventArgs. That argument is dereferenced,
        /// so it must not be null, and its Action is not checked. Control 6 holds the scrolling
        /// text and control 3 is the signature box.
        /// </summary>
        public async Task<SignatureData> GetContractSignatureAsync(RequestContractSignatureDto request, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs, Guid requestGuid)
        {
            int fontSize = this.Type == MxType.Mx925 ? 28 : XdtxFontSize;
            int subHeaderFontSize = fontSize - 8;
            int headerWrapRow = this.Type == MxType.Mx925 ? 35 : 30;
            int subHeaderWrapRow = headerWrapRow - 10;

            InitFormRequest initFormRequest = new InitFormRequest() { FormName = this.DeviceFormPrefix + "SIGNTEXT" };
            SetPropValueRequest setItemsToScrollRequest = new SetPropValueRequest()
            {
                ControlId = 6,
                PropName = "ITEMS_TO_SCROLL",
                PropType = VerifonePropertyType.Short,
                PropValue = "3"
            };
            GetControlCoordinatesRequest getControlCoordinatesRequest = new GetControlCoordinatesRequest() { ControlId = VeriFoneFormAgentPinPadCommon.FormAgentSignatureSignatureBoxId };
            ShowFormRequest showFormRequest = new ShowFormRequest();

            BatchRequest batch = new BatchRequest();
            batch.Requests.Add(initFormRequest);
            batch.Requests.Add(setItemsToScrollRequest);
            batch.Requests.Add(getControlCoordinatesRequest);
            batch.Requests.Add(showFormRequest);

            if (!string.IsNullOrWhiteSpace(request.Text))
            {
                var displayTextAreaRequest = this.DisplayTextArea(request.Text, 6);
                batch.Requests.Add(displayTextAreaRequest);
            }

            if (!string.IsNullOrWhiteSpace(request.Header))
            {
                DisplayTextRequest displayHeaderRequest = new DisplayTextRequest()
                {
                    Text = request.Header,
                    X = XdtxXPosition,
                    Y = 17,
                    WrapColumn = XdtxXWrap,
                    WrapRow = headerWrapRow,
                    Options = DisplayTextOptions.Visible | DisplayTextOptions.IgnoreHeight,
                    FontSize = fontSize
                };
                batch.Requests.Add(displayHeaderRequest);
            }

            if (!string.IsNullOrWhiteSpace(request.SubHeader))
            {
                DisplayTextRequest subHeaderRequest = new DisplayTextRequest()
                {
                    Text = request.SubHeader,
                    X = XdtxXPosition,
                    Y = 50, // This is the first point after the header
                    WrapColumn = XdtxXWrap,
                    WrapRow = subHeaderWrapRow,
                    FontSize = subHeaderFontSize
                };
                batch.Requests.Add(subHeaderRequest);
            }

            BatchResponse batchResponse = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
            if (!batchResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            // Index 2 matches GetControlCoordinatesRequest being the third request in the batch,
            // after the form load and the scroll setting.
            var getControlCoordinateResponse = batchResponse.Responses[2] as GetControlCoordinatesResponse;
            if (getControlCoordinateResponse == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Failed to receive response for XGCC");
            }

            SignatureData signature = await this.GetSignatureAsync(getControlCoordinateResponse, requestGuid, batchResponse, getSignatureEntryBeginningEventArgs.Format).ConfigureAwait(false);
            return signature;
        }

        /// <summary>
        /// Skips the request handler and exchanges a raw packet on the transport, then has the
        /// validator check the reply length against the packet and the optional minimum.
        /// </summary>
        public async Task<byte[]> WriteReadPacketAsync(string packet, int readTimeout, Guid requestGuid, int? minLength = null)
        {
            byte[] returnValue = await this.transport.WriteReadPacketAsync(packet, readTimeout).ConfigureAwait(false);
            this.packetValidator.ValidateResponseLength(returnValue, packet, minLength);

            return returnValue;
        }
        /// <summary>
        /// Updates only the stored prompt for the next GotoIdleAsync; a null config clears it, and
        /// the image settings stay as they are.
        /// </summary>
        public void SetIdleScreen(PinPadIdleScreenConfig idleScreen, Guid requestGuid)
        {
            this.IdlePrompt = idleScreen?.Message;
        }

        /// <summary>
        /// Builds a text-box replacement for the given control without sending it; callers add it
        /// to their own batch. Defaults to control 3.
        /// </summary>
        private ReplaceTextBoxRequest DisplayTextArea(string text, int formElementId = 3)
        {
            ReplaceTextBoxRequest replaceTextBoxRequest = new ReplaceTextBoxRequest()
            {
                ControlId = formElementId,
                Text = text
            };

            return replaceTextBoxRequest;
        }
        /// <summary>
        /// Reads an amount from the numeric keypad form with right-to-left entry. The digits are
        /// parsed as a decimal and, when cents are allowed, divided by 100: entering 1250 yields
        /// 12.50, and without cents 25 yields 25. An empty result returns 0, and text that is not a
        /// number makes decimal.Parse throw FormatException.
        /// </summary>
        private async Task<decimal> GetAmountInputAsync(string prompt, Guid requestGuid, bool allowCents = true)
        {
            decimal returnValue = 0.0M;
            string displayString;
            string formatString;

            if (allowCents)
            {
                displayString = "$        0.00"; // ensures enough space for displaying the amount e.g. large amount with 9 digits before the decimal point and two places after
                formatString = "CNNNNNNNNNCNN"; // 9 digits before and 2 after the decimal point
            }
            else
            {
                displayString = "$        0";
                formatString = "CNNNNNNNNN";
            }

            string result = await this.GetKeyboardInputAsync(prompt, false, 0, FormKeyboardInputDefaultOptions | FormKeyboardInputOptionRightToLeft, displayString, formatString, requestGuid).ConfigureAwait(false);
            if (!string.IsNullOrEmpty(result))
            {
                returnValue = decimal.Parse(result);
                if (allowCents)
                {
                    returnValue /= 100;
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Loads the alphanumeric or numeric keyboard form and sets minimum entries, option bits,
        /// display string and format string on control 2 before showing it. It then draws the
        /// prompt and waits up to 60 s. Only keypad events are accepted: Enter returns the typed
        /// value, Cancel raises Cancelled, and other key events or control types raise Error.
        /// </summary>
        public async Task<string> GetKeyboardInputAsync(string prompt, bool alphanumeric, short minimumEntries, short options, string displayString, string formatString, Guid requestGuid)
        {
            InitFormRequest initFormRequest = new InitFormRequest() { FormName = this.DeviceFormPrefix + (alphanumeric ? "ALPHANUM" : "NRKBD") };
            SetPropValueRequest minEntriesRequest = new SetPropValueRequest()
            {
                ControlId = 2,
                PropName = "MIN_ENTRIES",
                PropType = VerifonePropertyType.Short,
                PropValue = minimumEntries.ToString(),
            };
            SetPropValueRequest optionEntriesRequest = new SetPropValueRequest()
            {
                ControlId = 2,
                PropName = "OPTIONS",
                PropType = VerifonePropertyType.Short,
                PropValue = options.ToString(),
            };
            SetPropValueRequest displayStringRequest = new SetPropValueRequest()
            {
                ControlId = 2,
                PropName = "DISPLAY_STRING",
                PropType = VerifonePropertyType.String,
                PropValue = displayString,
            };
            SetPropValueRequest formatStringRequest = new SetPropValueRequest()
            {
                ControlId = 2,
                PropName = "FORMAT_STRING",
                PropType = VerifonePropertyType.String,
                PropValue = formatString,
            };
            ShowFormRequest showFormRequest = new ShowFormRequest();
            DisplayTextRequest displayTextRequest = new DisplayTextRequest()
            {
                Text = prompt,
                X = XdtxXPosition,
                Y = XdtxYPosition,
                WrapColumn = XdtxXWrap,
                WrapRow = XdtxYWrap,
                FontSize = XdtxFontSize
            };

            BatchRequest batch = new BatchRequest();
            batch.Requests.Add(initFormRequest);
            batch.Requests.Add(minEntriesRequest);
            batch.Requests.Add(optionEntriesRequest);
            batch.Requests.Add(displayStringRequest);
            batch.Requests.Add(formatStringRequest);
            batch.Requests.Add(showFormRequest);
            batch.Requests.Add(displayTextRequest);

            BatchResponse batchResponse = await this.requestHandler.SendRequestAsync(batch).ConfigureAwait(false);
            if (!batchResponse.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, batchResponse.ErrorMessage);
            }

            var response = await this.requestHandler.WaitForResponseAsync<FormEventResponse>(VeriFoneFormAgentPinPadCommon.UserInputTimeout).ConfigureAwait(false);
            if (response.ControlType == FormEventControlTypes.Keypad)
            {
                var xevtKeyPadResponseControlData = response.ControlData as XevtKeyPadResponseControlData;
                if (xevtKeyPadResponseControlData.Key == XevtKeyPadResponseControlData.KeyEvent.OnCancel)
                {
                    throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled);
                }
                else if (xevtKeyPadResponseControlData.Key == XevtKeyPadResponseControlData.KeyEvent.OnEnter)
                {
                    return xevtKeyPadResponseControlData.Value;
                }

                throw new PinPadException(PinPadErrorCode.Error, "VerifoneFA XEVT response event type=" + xevtKeyPadResponseControlData.Key.ToString());
            }

            throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidPindPadResponse + " : VerifoneFA XEVT response ct=" + response.ControlType.ToString());
        }

        /// <summary>
        /// Sends a tone request and waits for its reply; a failed reply raises Error. The cashback
        /// entry loop uses one error tone with no gap.
        /// </summary>
        private async Task BeepAsync(bool errorTone, int millisecondsBetweenTones, int repeatCount)
        {
            SoundToneRequest soundToneRequest = new SoundToneRequest()
            {
                Tone = errorTone ? SoundToneRequest.SoundTone.Error : SoundToneRequest.SoundTone.Normal,
                Repetitions = repeatCount,
                Interval = millisecondsBetweenTones,
            };

            SoundToneResponse response = await this.requestHandler.SendRequestAsync(soundToneRequest).ConfigureAwait(false);
            if (!response.Successful)
            {
                throw new PinPadException(PinPadErrorCode.Error, response.ErrorMessage);
            }
        }

        /// <summary>
        /// Appends the amount to the prompt in the current thread culture's currency format, so
        /// 12.5 becomes "$12.50" under en-US, and reuses the yes/no form.
        /// </summary>
        private Task<bool> GetConfirmAmountAsync(string prompt, decimal amount, Guid requestGuid)
        {
            // Use local YES/NO prompt as local confirm/cancel prompt
            return this.GetYesNoAsync(prompt + " " + amount.ToString("C"), requestGuid);
        }

        /// <summary>
        /// Values parsed from the device's SIGCAPSTATUS variable. Numbering starts at 1 and runs in
        /// order, so SigCapDoneTo is 5, SigCapAbortKey 6, SigCapAbortTo 7 and SigCapInitFailure 10;
        /// the last two are fixed at 99 and 100. GetSignatureAsync acts on six of these values.
        /// </summary>
        public enum SigCapStatus
        {
            SigCapIdle = 1,
            SigCapWaitPenDown,
            SigCapOn,
            SigCapDoneKey,
            SigCapDoneTo,
            SigCapAbortKey,
            SigCapAbortTo,
            SigCapAbortApp,
            SigCapAbortMem,
            SigCapInitFailure,
            SigCapResetSession = 99,
            SigCapNoMem = 100
        }
    }
}
