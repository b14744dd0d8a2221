/*
 * Configures an Ingenico RBA pin pad and runs one card-entry exchange on it. ConfigureAsync does
 * the full setup only once (EMV configuration, daily reboot time, barcode reader, idle screen,
 * then a reset and an optional reboot), and on later calls only refreshes the idle screen when it
 * changed. GetCardEntryAsync builds a "23." request from the allowed entry methods and the device
 * model, then polls for the reply in short slices until a time budget runs out or TokenSource is
 * cancelled. It then checks the reply's status and source characters and hands off to the swiped,
 * keyed, contactless or EMV readers. The virtual hooks at the end change encryption, reading and
 * fallback in derived classes.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Commands.Reset;
using TriPos.PinPads.Configuration;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Ingenico.Messages;
using TriPos.PinPads.Ingenico.Utilities;
using TriPos.PinPads.Resources;
using TriPos.PinPads.Transport;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.PinPads.Ingenico
{
    /// <summary>
    /// Ingenico RBA PinPad configuration class.
    /// </summary>
    /// <seealso cref="TriPos.PinPads.Ingenico.IngenicoRbaPinPad" />
    public partial class IngenicoRbaPinPad : PinPad
    {
        /// <summary>
        /// Full configuration runs only while IsConfigured is false. After that, a call only pushes
        /// a new idle prompt or image to the device, and only when one of them differs from the
        /// current IdleScreen.
        /// </summary>
        public override async Task ConfigureAsync(ConfigurationEvent configurationBeginningEventArgs)
        {
            // IdleScreen must exist before either branch, because both branches write its Message
            // and Image.
            if (IdleScreen == null)
            {
                IdleScreen = new PinPadIdleScreenConfig();
            }
            if (!IsConfigured)
            {
                var applicationVersion = GetApplicationVersion(ApplicationVersion);

                var ingenicoContract = new IngenicoPinPadEmvContract
                { RbaType = rbaType, PinPadConfiguration = pinPadConfiguration, ApplicationVersion = applicationVersion, FileDownloader = fileDownloader, PciVersion = PciVersion };

                // The requested contactless flag is narrowed to what the device can do before
                // ConfigEmvAsync sees it. For example, a request with contactless on, sent to a
                // pad without contactless ICC entry, becomes false.
                configurationBeginningEventArgs.EmvContactlessEnabled = CanDoContactlessIccCardEntry && configurationBeginningEventArgs.EmvContactlessEnabled;

                await emvConfiguration.OfflineAsync(1000).ConfigureAwait(false);

                IsDebitSupported = configurationBeginningEventArgs.IsDebitSupported;
                IsDebitRefundSupported = configurationBeginningEventArgs.IsDebitRefundSupported;
                IsDisplayCustomAidScreen = configurationBeginningEventArgs.IsDisplayCustomAidScreen.GetValueOrDefault();
                PreferredAid = configurationBeginningEventArgs.PreferredAid;
                WaitForCardToBeRemoved = configurationBeginningEventArgs.WaitForCardToBeRemoved;

                await emvConfiguration.SetOfflineFormAsync().ConfigureAwait(false);

                // The prompt text follows CultureInfo, so the "please wait" message appears in the
                // configured language while the slow EMV setup below runs.
                var promptMessages = new PinPadPromptMessagesLocalized(CultureInfo);
                Log.Info("CultureInfo:  " + CultureInfo.DisplayName + " " + CultureInfo.TwoLetterISOLanguageName + " " + CultureInfo.IetfLanguageTag+" Sample Prompt for 'Updating Please Wait:' " + promptMessages.UpdatingPleaseWait);
                await ShowPinPadMessageAsync(promptMessages.UpdatingPleaseWait + "...").ConfigureAwait(false);

                await Task.Delay(10).ConfigureAwait(false);

                // waitForReboot is true here, so if the stored reboot time differs, the device is
                // reset and rebooted inside this call before the barcode and idle setup go on.
                await emvConfiguration.ConfigEmvAsync(configurationBeginningEventArgs, RequestGuid, ingenicoContract).ConfigureAwait(false);

                await SetRebootTimeAsync(configurationBeginningEventArgs.RebootTime, true).ConfigureAwait(false);
                await ConfigureBarcodeReader(configurationBeginningEventArgs.CancellationToken).ConfigureAwait(false);

                IdleScreen.Message = configurationBeginningEventArgs.IdlePrompt;
                IdleScreen.Image = configurationBeginningEventArgs.IdleImage;

                WaitForCardToBeRemoved = configurationBeginningEventArgs.WaitForCardToBeRemoved;

                isUnattended = configurationBeginningEventArgs.IsUnattended;

                // IsConfigured is set before ResetAsync and before any reboot. A reboot failure
                // below therefore does not cause the full setup to run again on the next call.
                IsConfigured = true;
                await ResetAsync().ConfigureAwait(false);

                // EMV configuration can ask for a reboot through this flag. It is cleared first,
                // so one request leads to one reboot.
                if (emvConfiguration.RebootDevice)
                {
                    emvConfiguration.RebootDevice = false;
                    await new RebootMessage(Transport).RebootAsync(true, false, 15).ConfigureAwait(false);
                }
            }
            else if (IdleScreen?.Message != configurationBeginningEventArgs.IdlePrompt || IdleScreen?.Image != configurationBeginningEventArgs.IdleImage)
            {
                IdleScreen.Message = configurationBeginningEventArgs.IdlePrompt;
                IdleScreen.Image = configurationBeginningEventArgs.IdleImage;
                await ingenicoPinPadIdle.GoIdleAsync(RequestGuid, IdleScreen).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The device is written, reset and rebooted only when the requested time differs from the
        /// stored one. If the stored value cannot be parsed it reads as zero, so any nonzero
        /// request then rewrites it.
        /// </summary>
        public override async Task SetRebootTimeAsync(TimeSpan rebootTime, bool waitForReboot = true)
        {
            var curRebootTime = await GetCurrentRebootTimeAsync().ConfigureAwait(false);
            if (rebootTime != curRebootTime)
            {
                await SetCurrentRebootTimeAsync(rebootTime).ConfigureAwait(false);
                await ResetAsync().ConfigureAwait(false);
                Log.Debug("IngenicoRBA or IngenicoUPP will reboot because of reboot time update");
                await ingenicoPinPadReboot.RebootAsync(waitForReboot, false, default(Guid)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// pinPadReset is not used; this overload forwards to the TimeSpan-only version.
        /// </summary>
        public override async Task SetRebootTimeAsync(IPinPadReset pinPadReset, TimeSpan rebootTime, bool waitForReboot = true)
        {
            await SetRebootTimeAsync(rebootTime, waitForReboot).ConfigureAwait(false);
        }

        /// <summary>
        /// Because DateTime.ToLocalTime treats an unspecified kind as UTC, the stored time is read
        /// as UTC and returned as a local time of day. For example, a stored 0200 in a UTC-5 zone
        /// comes back as 21:00.
        /// </summary>
        public override async Task<TimeSpan> GetRebootTimeAsync()
        {
            var currentRebootTime = await GetCurrentRebootTimeAsync().ConfigureAwait(false);
            var rebootTimeLocal = new DateTime(currentRebootTime.Ticks).ToLocalTime();
            return rebootTimeLocal.TimeOfDay;
        }

        /// <summary>
        /// Reads the device setting as a four-digit "hhmm" string. For example, "0230" parses to
        /// 02:30. Text that is not in that form gives a zero TimeSpan (midnight) instead of an
        /// exception.
        /// </summary>
        protected async Task<TimeSpan> GetCurrentRebootTimeAsync()
        {
            var strCurRebootTime = await pinPadConfiguration.GetConfigurationAsync(ConfigDailyRebootTime).ConfigureAwait(false);
            TimeSpan curRebootTime;
            try
            {
                curRebootTime = TimeSpan.ParseExact(strCurRebootTime, "hhmm",
                    CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                curRebootTime = new TimeSpan(0);
            }

            return curRebootTime;
        }

        protected async Task SetCurrentRebootTimeAsync(TimeSpan rebootTime)
        {
            // The TimeSpan custom format "hhmm" writes two-digit hours and minutes and drops any
            // days. For example, 02:30 is stored as "0230", which is the form
            // GetCurrentRebootTimeAsync parses.
            await pinPadConfiguration.SetConfigurationAsync(ConfigDailyRebootTime, rebootTime.ToString("hhmm")).ConfigureAwait(false);
        }

        /// <summary>
        /// Does nothing on devices without barcode capability. Otherwise it builds a BarcodeConfig
        /// over the shared Transport and sends the setup tagged with RequestGuid.
        /// </summary>
        public async Task ConfigureBarcodeReader(System.Threading.CancellationToken cancellationToken)
        {
            if (CanDoBarcodeRead)
            {
                global::TriPos.PinPads.Configuration.BarcodeConfig barcodeConfig = new global::TriPos.PinPads.Configuration.BarcodeConfig(Transport);
                await barcodeConfig.ConfigureBarcodeReader(RequestGuid,cancellationToken).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A null argument is treated as Skip and returns null. Any action other than Continue also
        /// returns null, after the per-transaction flags and UserInputTimeout have been reset.
        /// </summary>
        public override async Task<CardData> GetCardEntryAsync(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            getCardEntryBeginningEventArgs = getCardEntryBeginningEventArgs ?? new GetCardEntryBeginningEventArgs(BeginningEventAction.Skip);
            // These flags carry state between GetCardEntryAsync and the later EMV steps, so they
            // are cleared at the start of each card entry.
            _isAuthorizationConfirmedReceived = false;
            _isResumeEmvFlowToBeCalledLater = false;
            IsEmvContactlessTransaction = false;
            IsPreReadTransaction = getCardEntryBeginningEventArgs.IsPreReadTransaction;
            if (getCardEntryBeginningEventArgs.IsCanadaProcessor)
            {
                // For Canadian processing, the pad's language is set before any prompt is shown.
                await SetLanguage(getCardEntryBeginningEventArgs.LanguageCode).ConfigureAwait(false);
            }
            UserInputTimeout = getCardEntryBeginningEventArgs.UserInputTimeout;
            if (getCardEntryBeginningEventArgs.Action != BeginningEventAction.Continue)
            {
                return null;
            }

            CheckAllowedMethods(getCardEntryBeginningEventArgs);
            // On an S4000, keyed entry is removed unless it is the only method allowed. For
            // example, Swiped|Keyed becomes Swiped, while Keyed alone is kept.
            if (Model.ToUpper() == "S4000" && getCardEntryBeginningEventArgs.AllowedEntryMethods != CardDataEntryMethods.Keyed)
            {
                getCardEntryBeginningEventArgs.AllowedEntryMethods &= ~CardDataEntryMethods.Keyed;
            }
            // The keyed arguments returned here are kept for the "H" branch at the end, which
            // passes them to GetKeyedCardDataAsync.
            GetKeyedCardEntryBeginningEventArgs getKeyedCardEntryBeginningEventArgs = await SetupCardEntryAsync(getCardEntryBeginningEventArgs).ConfigureAwait(false);


            var SetVariableFirstLineCommand = string.Format("{0}{1}{2}", "28.", "90", "000111");
            bool IsCapableForSetVariableCommand = true;
            bool HasOnlyTwoDisplayLine = false;

            // The model decides how the amount line is shown. It goes through a separate
            // set-variable packet, onto the prompt itself for the two-line models, or onto a new
            // line of the prompt. Models not listed keep the set-variable packet.
            switch (Model.ToUpper())
            {
                case "ICMP":
                case "IUC285":
                    HasOnlyTwoDisplayLine = true;
                    IsCapableForSetVariableCommand = false;
                    break;
                case "ISMP4":
                case "IPP350":
                case "L3000":
                case "L3600":
                case "LK2500":
                case "L5000":
                case "L7000":
                case "M5000":
                case "L8000":
                case "S4000":
                case "S3000":
                    IsCapableForSetVariableCommand = false;
                    break;
                case "IPP320":
                case "ISC250":
                case "ISC480":
                    // For these models the set-variable packet is used only when the form version
                    // read from the device is below 20.
                    var formVersion = await pinPadConfiguration.GetConfigurationAsync(FormVersion);
                    IsCapableForSetVariableCommand = formVersion.ToIntWithDefault(0) < 20;
                    break;
            }
            // The encryption hook runs before the request is built. In this class it does nothing.
            await GetCardDataEncryption();

            var request = new System.Text.StringBuilder("23.");
            // A keyed-only request gets a fixed prompt, three empty separator fields and the
            // letter "H". The prompt, amount and template logic below is skipped.
            if (getCardEntryBeginningEventArgs.AllowedEntryMethods == CardDataEntryMethods.Keyed)
            {
                request.Append("Enter Card Number");
                request.Append(PinPadTransport.StringFs)
                    .Append(PinPadTransport.StringFs)
                    .Append(PinPadTransport.StringFs);
                request.Append("H");
            }
            else
            {
                request.Append(getCardEntryBeginningEventArgs.Prompt);
                var promptMessages = new PinPadPromptMessagesLocalized(CultureInfo);
                if (getCardEntryBeginningEventArgs.DisplayTransactionAmount || getCardEntryBeginningEventArgs.IsCanadaProcessor)
                {
                    string transactionType;
                    if (getCardEntryBeginningEventArgs.IsCanadaProcessor)
                    {
                        transactionType = GetTransactionTypeDisplayText(getCardEntryBeginningEventArgs.TransactionType,
                            promptMessages);
                    }
                    else
                    {
                        transactionType = promptMessages.Amount;
                    }

                    if (!string.IsNullOrEmpty(transactionType))
                    {
                        // The amount goes through the separate set-variable packet, and the same
                        // line is blanked after the reply. Token-create requests never show it
                        // this way.
                        if (IsCapableForSetVariableCommand && !getCardEntryBeginningEventArgs.IsTokenCreateRequest)
                        {
                            await WritePacketAsync(SetVariableFirstLineCommand + transactionType +
                                " : " +
                                getCardEntryBeginningEventArgs.PurchaseAmount.ToString("C")).ConfigureAwait(false);
                        }
                        else if (HasOnlyTwoDisplayLine)
                        {
                            request.Append(" " + getCardEntryBeginningEventArgs.PurchaseAmount.ToString("C"));
                        }
                        else
                        {
                            // AppendLine adds Environment.NewLine after the text, so the amount
                            // line ends the prompt field before the separators that follow.
                            request.AppendLine("\n" + transactionType + " : " + getCardEntryBeginningEventArgs.PurchaseAmount.ToString("C"));
                        }
                    }

                }
                // This is true when contact chip, contactless chip or both are allowed. It picks
                // the template below and adds the "C" letter.
                bool isChipOrContactless = ((getCardEntryBeginningEventArgs.AllowedEntryMethods & (CardDataEntryMethods.ContactIcc | CardDataEntryMethods.ContactlessIcc)) != 0);
                // The template field is filled only on devices without keyed entry and outside
                // UPP, or on the listed application versions and UPP devices. Any other device
                // gets empty separator fields.
                if (!CanDoKeyedCardEntry && !IsUppDevice())
                {
                    request.Append(PinPadTransport.StringFs)
                        .Append("cancel.k3z")
                        .Append(PinPadTransport.StringFs)
                        .Append(PinPadTransport.StringFs);
                }
                else if (ApplicationVersion == "230c" ||
                    ApplicationVersion == "23.0.44.0005" ||
                    ApplicationVersion == "23iG" ||
                    ApplicationVersion == "23.50.16.0001" ||
                    IsUppDevice())
                {
                    bool isKeyed = ((getCardEntryBeginningEventArgs.AllowedEntryMethods & CardDataEntryMethods.Keyed) != 0);

                    // The template depends on two flags. For example, chip and keyed allowed gives
                    // "CCODM.K3Z"; swipe only, without keyed, gives "COD.K3Z".
                    string template = isChipOrContactless ? "CCOD.K3Z" : "COD.K3Z";
                    if (isKeyed)
                    {
                        template = isChipOrContactless ? "CCODM.K3Z" : "CODM.K3Z";
                    }
                    request.Append(PinPadTransport.StringFs)
                    .Append(template)
                    .Append(PinPadTransport.StringFs)
                    .Append(PinPadTransport.StringFs);
                }
                else
                {
                    request.Append(PinPadTransport.StringFs)
                    .Append(PinPadTransport.StringFs)
                    .Append(PinPadTransport.StringFs);
                }

                // The letters go in a fixed order: "M", then "C", then "S". For example, swiped
                // plus contact chip gives "MCS", and swipe alone gives "MS".
                if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & CardDataEntryMethods.Swiped) == CardDataEntryMethods.Swiped)
                {
                    request.Append("M");
                }
                if (isChipOrContactless)
                {
                    request.Append("C");
                }
                if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & CardDataEntryMethods.Swiped) == CardDataEntryMethods.Swiped)
                {
                    request.Append("S");
                }
            }

            // For chip entry, the transaction type and amount are sent before the "23." request.
            // The amount is formatted to two decimals and the dot is dropped. For example, 12.5
            // becomes "12.50" and is sent as "1250".
            if ((getCardEntryBeginningEventArgs.AllowedEntryMethods & CardDataEntryMethods.ContactlessIcc) != 0 || (getCardEntryBeginningEventArgs.AllowedEntryMethods & CardDataEntryMethods.ContactIcc) != 0)
            {
                await SetTransactionType(getCardEntryBeginningEventArgs.TransactionType);
                var aid = string.Format("{0:0.00}", getCardEntryBeginningEventArgs.PurchaseAmount).Replace(".", "");
                await WritePacketAsync("13." + aid + PinPadTransport.StringGs);
            }

            await WritePacketAsync(request.ToString()).ConfigureAwait(false);
            // The time budget is spent in slices of UserInputTimeoutSplitter. For example, 60000
            // with a slice of 5000 allows up to 12 reads. A budget of zero or less skips the loop
            // and ends in a TimeoutException.
            int timeout = UserInputTimeout;
            byte[] response = null;
            // A new TokenSource is created for each entry. Cancelling it from elsewhere stops the
            // polling at the next slice boundary.
            TokenSource = new System.Threading.CancellationTokenSource();
            while (response == null && timeout > 0 && !TokenSource.Token.IsCancellationRequested)
            {
                try
                {
                    // A read that times out only ends the current slice. The exception is
                    // swallowed so polling goes on until the budget is spent.
                    response = await GetCardDataResponse();
                }
                catch (TimeoutException)
                {
                }

                timeout -= UserInputTimeoutSplitter;
            }

            // Cancellation is checked before the timeout, so a cancelled wait always reports
            // ProgrammaticallyCancelled. TokenSource is cleared on both paths so a later cancel
            // request does not touch a finished entry.
            if (TokenSource.Token.IsCancellationRequested)
            {
                TokenSource = null;
                throw new PinPadException(PinPadErrorCode.ProgrammaticallyCancelled, "Transaction is cancelled.");
            }
            TokenSource = null;

            if (response == null && timeout <= 0)
            {
                throw new TimeoutException();
            }

            // This blanks the amount line that the set-variable packet filled before the wait. It
            // runs only under the same conditions that wrote it.
            if (getCardEntryBeginningEventArgs.DisplayTransactionAmount & IsCapableForSetVariableCommand && !getCardEntryBeginningEventArgs.IsTokenCreateRequest)
            {
                await WritePacketAsync(SetVariableFirstLineCommand + " ").ConfigureAwait(false);
            }

            if (response == null)
            {
                throw new PinPadException(PinPadErrorCode.Error, "IngenicoRBA or IngenicoUPP 23. response is null");
            }

            string responseString;
            try
            {
                responseString = response.ToAsciiString();
                // On the IUC285, a short "23.1S" reply sets WaitForCardToBeRemoved, which changes
                // how a card-removed EMV failure is reported in the "S" branch below.
                if (Model.ToUpper() == "IUC285" && responseString.Contains("23.1S") && (responseString.Length < 20))
                {
                    WaitForCardToBeRemoved = true;
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }
            // The minimum length is 6: the "23." prefix, one status character, one source
            // character and at least one data character. The length check is skipped for the
            // iUC285 RBA type.
            var minResponseLength = "23.".Length + "0".Length + "M".Length + 1;
            if (response.Length < minResponseLength
                  && rbaType != RbaType.iUC285
              )
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.UnableToReadCard + " : IngenicoRBA or IngenicoUPP 23. response is too short l=" + response.Length);
            }

            if (!responseString.StartsWith("23."))
            {
                throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.UnableToReadCard + " : IngenicoRBA or IngenicoUPP 23. response type=" + responseString);
            }
 
            // The status is the character at index 3 and the source is at index 4. For example,
            // "23.0M..." gives status "0" and source "M".
            var status = responseString.Substring("23.".Length, "0".Length);
            var source = responseString.Substring("23.".Length + "0".Length, "M".Length);
            // Status "2", or status "3" with source "N", counts as a cancel. Status "1" goes past
            // these checks only with source "S".
            if (status == "2" ||
                (status == "3" && source == "N"))
            {
                throw new PinPadException(PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled + " : IngenicoRBA or IngenicoUPP 23.");
            }

            if (status == "1" && source == "M")
            {
                throw new PinPadException(PinPadErrorCode.BadCard, ErrorMessages.InvalidCardRead + " : IngenicoRBA or IngenicoUPP 23. response type=" + responseString);
            }

            if (status == "1" && source != "S")
            {
                throw new PinPadException(PinPadErrorCode.BadCard, ErrorMessages.IncompleteContactlessRead + " : IngenicoRBA or IngenicoUPP 23. response type=" + responseString);
            }
            HandleMSDTransactionForUpp(status, source);
            // A nonzero status ends in HandleFallBack. In this class that method always throws, so
            // only status "0" reaches the source switch unless a derived class returns normally
            // from it.
            if (status != "0")
            {
                // Every nonzero status except "1" marks the transaction as contactless.
                if (status != "1")
                {
                    ContactlessTransaction = true;
                }

                if (!getCardEntryBeginningEventArgs.IsCanadaProcessor)
                {
                    // Outside Canadian processing, status "4" or "5" shows the contactless-limit
                    // form, except for token creation. Canadian processing only waits DefaultDelay
                    // instead.
                    if ((status == "5" || status == "4") && !getCardEntryBeginningEventArgs.IsTokenCreateRequest)
                    {
                        await DisplayContactlessLimitExceededForm();
                    }
                }
                else
                {
                    await Task.Delay(DefaultDelay).ConfigureAwait(false);
                }
                if (CheckInterfaceSwitchResponseForContactlessUpp(status, source).Result)
                {
                    throw new PinPadException(PinPadErrorCode.UseChipReader, ErrorMessages.InvalidCardRead + "interface change");
                }

                await HandleFallBack(status, source, "23.", "S");
            }

            // In cloud environments the debit and AID settings are taken from each card-entry
            // request, not only from configuration.
            if (EnvironmentUtility.IsCloud())
            {
                IsDisplayCustomAidScreen = getCardEntryBeginningEventArgs.IsDisplayCustomAidScreen;
                IsDebitRefundSupported = getCardEntryBeginningEventArgs.IsDebitRefundSupported;
                IsDebitSupported = getCardEntryBeginningEventArgs.IsDebitSupported;
            }

            // The card data starts at index 5, right after the status and source characters.
            var cardData = responseString.Substring(minResponseLength - 1);
            // In each successful branch, except for token creation, the language is resolved from
            // LanguagePreference and the request's code and set on the device. The order of the
            // case labels does not change matching; default catches any unlisted source.
            switch (source)
            {
                case "S":
                    Log.Debug("IngenicoRBA or IngenicoUPP initiating EMV transaction", RequestGuid);
                    // This call is outside the try, so its exceptions pass up without the error
                    // mapping below.
                    await InitiateEmvTransactionAsync(
                        getCardEntryBeginningEventArgs.RequestedCashbackAmount,
                        getCardEntryBeginningEventArgs.AllowDebit,
                        getCardEntryBeginningEventArgs.TransactionType,
                        getCardEntryBeginningEventArgs.IsCreditOnly, 
                      getCardEntryBeginningEventArgs.AllowedPaymentTypes,
                      getCardEntryBeginningEventArgs.UnSupportedPaymentTypeMessage);
                    try
                    {
                        Log.Debug("IngenicoRBA or IngenicoUPP getting EMV card data", RequestGuid);
                        var cardDataIccCard = await GetIccCardData(getCardEntryBeginningEventArgs).ConfigureAwait(false); ;
                        if (!getCardEntryBeginningEventArgs.IsTokenCreateRequest)
                        {
                            cardDataIccCard.Language = CultureInfoUtility.GetLanguageCode(LanguagePreference,
                                getCardEntryBeginningEventArgs.LanguageCode);
                            await SetLanguage(cardDataIccCard.Language);
                            cardDataIccCard.FleetServiceIndicator = await GetFleetServiceIndicatorAsync(getCardEntryBeginningEventArgs.IsFleetEnabled).ConfigureAwait(false);
                        }

                        return cardDataIccCard;
                    }
                    catch (Exception ex)
                    {
                        if (ex is PinPadException exception)
                        {
                            // A card removed while WaitForCardToBeRemoved is false becomes a
                            // BadCard with no fallback. When the flag is true, the same status is
                            // turned into InvalidReadRetry further down.
                            if (exception.Status == TransactionFlowStatus.CardInsertedRemoved && !WaitForCardToBeRemoved)
                            {
                                throw new CardEntryException(PinPadErrorCode.BadCard, "IngenicoRBA or IngenicoUPP Unable to read EMV card. No Fall back allowed",TransactionDataEntryModeDto.ContactIcc);
                            }
                            if (exception.Status == TransactionFlowStatus.Timeout)
                            {
                                throw new PinPadException(PinPadErrorCode.Timeout, ErrorMessages.TransactionTimeout);
                            }

                            CardEntryException cardEntryException = new CardEntryException(exception.Status, exception.Message, TransactionDataEntryModeDto.ContactIcc);
                            if (cardEntryException.Status == TransactionFlowStatus.CardInsertedRemoved)
                            {
                                cardEntryException.Status = TransactionFlowStatus.InvalidReadRetry;
                            }
                            throw cardEntryException;
                        }
                        // Any other exception becomes a CardEntryException. A TimeoutException
                        // maps to Timeout with the no-selection message; everything else maps to
                        // Cancelled.
                        string errorMessage = ex.Message;
                        var pinPadErrorCode = PinPadErrorCode.Cancelled;
                        if (ex is TimeoutException)
                        {
                            errorMessage = ErrorMessages.NoSelectionMade;
                            pinPadErrorCode = PinPadErrorCode.Timeout;
                        }
                        throw new CardEntryException(pinPadErrorCode, "IngenicoRBA GetIccCardData." + errorMessage,TransactionDataEntryModeDto.ContactIcc);
                    }

                case "E":
                case "q":
                    Log.Debug("IngenicoRBA or IngenicoUPP initiating EMV transaction", RequestGuid);
                    try
                    {
                        // This is set before the read, so it stays true even if the contactless
                        // read fails.
                        IsEmvContactlessTransaction = true;
                        Log.Debug("IngenicoRBA or IngenicoUPP getting EMV card data", RequestGuid);
                        var cardDataIccContactlessCard = await GetIccContactlessCardData(getCardEntryBeginningEventArgs);
                        if (!getCardEntryBeginningEventArgs.IsTokenCreateRequest)
                        {
                            cardDataIccContactlessCard.Language = CultureInfoUtility.GetLanguageCode(LanguagePreference,
                                getCardEntryBeginningEventArgs.LanguageCode);
                            await SetLanguage(cardDataIccContactlessCard.Language);
                            cardDataIccContactlessCard.FleetServiceIndicator = await GetFleetServiceIndicatorAsync(getCardEntryBeginningEventArgs.IsFleetEnabled).ConfigureAwait(false);
                        }

                        return cardDataIccContactlessCard;
                    }
                    catch (PinPadException exception)
                    {
                        // A removed card is rethrown as the same exception object with its status
                        // changed to InvalidReadRetry. UseChipReader becomes a plain Error. A user
                        // cancel keeps its status but gets the cancelled message. Exceptions that
                        // are not PinPadException pass up unchanged.
                        if (exception.Status == TransactionFlowStatus.CardInsertedRemoved)
                        {
                            exception.Status = TransactionFlowStatus.InvalidReadRetry;
                            throw;
                        }
                        else if (exception.Status == TransactionFlowStatus.UseChipReader)
                        {
                            throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidCardRead + " : IngenicoRBA or IngenicoUPP 23. source =" + source);
                        }
                        else if (exception.Status == TransactionFlowStatus.CancelledByUser)
                        {
                            throw new PinPadException(exception.Status, ErrorMessages.TransactionCancelled + " : IngenicoRBA or IngenicoUPP 23. source = " + source);
                        }
                        else
                        {
                            throw;
                        }
                    }

                default:
                    throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.UnableToReadCard + " : IngenicoRBA or IngenicoUPP 23. unknown source s=" + source);

                case "C":
                    Log.Debug("IngenicoRBA or IngenicoUPP getting contactless MSD card data", RequestGuid);
                    var cardDataContactless = await GetContactlessCardDataAsync(cardData);
                    if (!getCardEntryBeginningEventArgs.IsTokenCreateRequest)
                    {
                        cardDataContactless.Language = CultureInfoUtility.GetLanguageCode(LanguagePreference,
                            getCardEntryBeginningEventArgs.LanguageCode);
                        await SetLanguage(cardDataContactless.Language);
                        cardDataContactless.FleetServiceIndicator = await GetFleetServiceIndicatorAsync(getCardEntryBeginningEventArgs.IsFleetEnabled).ConfigureAwait(false);
                    }

                    return cardDataContactless;

                case "H":
                    Log.Debug("IngenicoRBA or IngenicoUPP getting keyed card data", RequestGuid);
                    // Keyed entry uses the arguments from SetupCardEntryAsync and, unlike the
                    // other branches, sets no fleet indicator.
                    var cardDataKeyed = await GetKeyedCardDataAsync(cardData, getKeyedCardEntryBeginningEventArgs);
                    if (!getCardEntryBeginningEventArgs.IsTokenCreateRequest)
                    {
                        cardDataKeyed.Language = CultureInfoUtility.GetLanguageCode(LanguagePreference,
                           getCardEntryBeginningEventArgs.LanguageCode);
                        await SetLanguage(cardDataKeyed.Language);
                    }

                    return cardDataKeyed;

                case "M":
                    Log.Debug("IngenicoRBA or IngenicoUPP getting swiped card data", RequestGuid);
                    var cardDataMsr = await GetSwipedCardDataAsync(cardData);
                    if (!getCardEntryBeginningEventArgs.IsTokenCreateRequest)
                    {
                        cardDataMsr.Language = CultureInfoUtility.GetLanguageCode(LanguagePreference, getCardEntryBeginningEventArgs.LanguageCode);
                        await SetLanguage(cardDataMsr.Language);
                        cardDataMsr.FleetServiceIndicator = await GetFleetServiceIndicatorAsync(getCardEntryBeginningEventArgs.IsFleetEnabled).ConfigureAwait(false);
                        // Only the swiped path also reads the fleet technology indicator.
                        cardDataMsr.FleetTechnologyIndicator = await GetFleetTechnologyIndicatorAsync(getCardEntryBeginningEventArgs.IsFleetEnabled).ConfigureAwait(false);

                    }

                    return cardDataMsr;
            }
        }


        /// <summary>
        /// Throws unless the allowed methods share at least one bit with Swiped, Keyed or
        /// ContactlessIcc. Derived classes can replace this check.
        /// </summary>
        protected virtual void CheckAllowedMethods(GetCardEntryBeginningEventArgs getCardEntryBeginningEventArgs)
        {
            if ((getCardEntryBeginningEventArgs.AllowedEntryMethods &
                 (CardDataEntryMethods.Swiped | CardDataEntryMethods.Keyed | CardDataEntryMethods.Swiped |
                  CardDataEntryMethods.ContactlessIcc)) == 0)
            {
                throw new PinPadException(PinPadErrorCode.Error,
                              "IngenicoRBA or IngenicoUPP does not support " +
                              getCardEntryBeginningEventArgs.AllowedEntryMethods);
            }
        }

        /// <summary>
        /// Does nothing here. It runs after the error-status checks and before the nonzero-status
        /// handling, with the raw status and source characters.
        /// </summary>
        protected virtual void HandleMSDTransactionForUpp(string status, string source)
        {

        }

        /// <summary>
        /// Always false here, so no interface-change exception is raised from this class.
        /// </summary>
        protected virtual async Task<bool> CheckInterfaceSwitchResponseForContactlessUpp(string status, string source)
        {
            await Task.FromResult(0);
            return false;
        }

        /// <summary>
        /// A failed card read is fatal here; a UPP device overrides this to restart EMV after a
        /// failed smart card read.
        /// </summary>
        protected virtual Task HandleFallBack(string status, string source, string onDemandCardReadCommand, string onDemandCardReadSourceSmartCard)
        {
            throw new PinPadException(PinPadErrorCode.Error, ErrorMessages.InvalidCardRead + " : IngenicoRBA " + onDemandCardReadCommand + " error s=" + status);
        }

        /// <summary>
        /// Does nothing here. It is awaited just before the card-entry request is built.
        /// </summary>
        protected virtual async Task GetCardDataEncryption()
        {
            await Task.FromResult(0);
        }


        protected virtual async Task<byte[]> GetCardDataResponse()
        {
            // Each call waits at most one UserInputTimeoutSplitter slice, which is what lets the
            // polling loop in GetCardEntryAsync check its budget and cancellation between reads.
            var response = await ReadPacketAsync(UserInputTimeoutSplitter, true).ConfigureAwait(false);

            return response;
        }
    }
}
