using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// Prompts for and gets card data from the customer.
    /// </summary>
    public class ObtainCardDataOperation : Operation<IObtainCardDataDto>
    {
        private const string SwipedCardIsChipCapable = "Swiped card is chip capable. Please insert card.";
        private const string UnableToObtainCardData = "Unable to obtain card data";
        private const string ManualEntryNotSupported = "Manual entry not supported for this device";

        /// <inheritdoc />
        public override async Task ExecuteAsync(IObtainCardDataDto data)
        {
            if (data.Lane.QuickChipData != null && data.Lane.QuickChipData.PreRead)
            {
                Log.Trace("Executing QuickChip Pre - read.", data);
            }
            else
            {
                Log.Trace(LogMessages.ObtainCardInfo, data);
            }

            // A request that already carries a transaction ID has no need for card data, so no
            // prompts are shown and the lane status is left as it was.
            if (!string.IsNullOrWhiteSpace(data.TransactionId))
            {
                if (data.Lane.QuickChipData != null && data.Lane.QuickChipData.PreRead)
                {
                    Log.Trace("No need to do quick chip pre-read. Request was populated with Transaction ID data.", data);
                }
                else
                {
                    Log.Debug("No need to get card data. Request was populated with Transaction ID data.", data);
                }

                return;
            }

            var allowedEntryMethods = GetAllowedEntryMethods(data.Lane);
            // Entry methods the request marks as unsupported are removed even when the lane
            // configuration would allow them.
            allowedEntryMethods &= ~data.UnsupportedEntryMethods;

            // Manual entry narrows the choice to keyed only, but only if keyed entry survived the
            // filtering above. Otherwise the full set is kept, and the pin pad capability check
            // below decides.
            if (data.InvokeManualEntry && (allowedEntryMethods & CardDataEntryMethods.Keyed) != 0)
            {
                allowedEntryMethods = CardDataEntryMethods.Keyed;
            }

            if (data.Lane.QuickChipData != null && data.Lane.QuickChipData.PreRead)
            {
                data.Lane.LaneStatus = data.Lane.Config.Application.EnhancedLaneStatus
                    ? LaneStatus.QuickChipPreRead
                    : LaneStatus.Busy;
            }
            else
            {
                data.Lane.LaneStatus = data.Lane.Config.Application.EnhancedLaneStatus
                    ? LaneStatus.PromptingCustomerForPayment
                    : LaneStatus.Busy;
            }

            if (!data.Lane.PinPad.CanDoKeyedCardEntry && data.InvokeManualEntry)
            {
                throw new PinPadException(PinPadErrorCode.Error, ManualEntryNotSupported);
            }

            if (data.Lane.Config.Transaction.PromptToRemoveCardAtTransactionStart &&
                await data.Lane.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
            {
                await PromptToRemoveCardAsync(data.Lane).ConfigureAwait(false);
            }

            ThrowIfQuickChipAndFleetEnabled(data);

            var retries = data.Lane.Config.Transaction.CardReadRetries;

            // The loop runs retries + 1 times, so CardReadRetries = 2 gives three reads (retry 0,
            // 1, 2). With zero retries there is a single read and no re-prompt path, because the
            // retry < retries - 1 checks below are never true.
            for (var retry = 0; retry <= retries; retry++)
            {
                try
                {
                    if (data.Lane.QuickChipData != null && data.Lane.QuickChipData.PreRead)
                    {
                        // A QuickChip pre-read sends the original amount without the tip. A normal
                        // read sends OriginalAmount + TipAmount, for example 20.00 + 3.00 = 23.00.
                        data.CardData = await PinPadHelper.GetCardDataAsync(
                                                                  allowedEntryMethods,
                                                                  data.TransactionType,
                                                                  data.OriginalAmount,
                                                                  data.Lane.Config.Transaction.IsCscSupported,
                                                                  data.Lane,
                                                                  data.DisplayTransactionAmount,
                                                                  data.RequestedCashbackAmount,
                                                                  data.AllowDebit,
                                                                  data.IsCreditOnlyEndPoint,
                                                                  data.AllowedPaymentTypes,
                                                                  retry)
                                                             .ConfigureAwait(false);
                    }
                    else
                    {
                        data.CardData = await PinPadHelper.GetCardDataAsync(
                                                                  allowedEntryMethods,
                                                                  data.TransactionType,
                                                                  data.OriginalAmount + data.TipAmount,
                                                                  data.Lane.Config.Transaction.IsCscSupported,
                                                                  data.Lane,
                                                                  data.DisplayTransactionAmount,
                                                                  data.RequestedCashbackAmount,
                                                                  data.AllowDebit,
                                                                  data.IsCreditOnlyEndPoint,
                                                                  data.AllowedPaymentTypes,
                                                                  retry)
                                                             .ConfigureAwait(false);
                    }

                    // A null result is not treated as an error. The loop simply moves on to the
                    // next pass without any prompt.
                    if (data.CardData != null)
                    {
                        var request = data.Lane.PinPad.CultureInfo?.TwoLetterISOLanguageName;
                        var response = CultureInfoUtility.GetLanguageName(data.CardData.Language);
                        // The pin pad culture is switched only when a language was already set and
                        // the card reports a different one.
                        if (!string.IsNullOrEmpty(request) && request != response)
                        {
                            data.Lane.PinPad.CultureInfo = CultureInfoUtility.GetCultureInfo(data.Lane.Config.Application.CountryCode, data.CardData.Language);
                        }

                        // A non-encrypted read returns at once when a non-financial read is
                        // expected, without the EMV and fallback checks.
                        if (!data.CardData.IsEncrypted && data.NonFinancialExpected)
                        {
                            return;
                        }

                        if (ContinueWithCardData(allowedEntryMethods, data))
                        {
                            return;
                        }

                        // This compares against retries - 1, not retries, so the last two passes
                        // both end in the chip-capable error. With retries = 3, passes 0 and 1
                        // prompt for the chip reader and pass 2 throws; pass 3 is only reached
                        // through a continue from the catch block.
                        if (retry < retries - 1)
                        {
                            await PromptToUseChipReaderAsync(data.Lane).ConfigureAwait(false);
                        }
                        else
                        {
                            var status = TransactionFlowStatus.SwipedCardIsChipCapable;
                            Log.Warn(status.ToString(), data);
                            throw new TransactionFlowException(SwipedCardIsChipCapable, status);
                        }
                    }
                }
                catch (PinPadException pinPadException)
                {
                    // Plain read retries stop one pass early, leaving the last pass for the chip
                    // and contactless fallback branches below. With retries = 2, only a failure on
                    // pass 0 is retried this way.
                    var continueRetries = retry < retries - 1;
                    if (continueRetries &&
                        await ContinueCardReadRetry(pinPadException, data).ConfigureAwait(false))
                    {
                        continue;
                    }

                    // Chip fallback strips every ICC and contactless MSD method, so the next pass
                    // can offer only swipe and, where allowed, keyed entry. The flags stay removed
                    // for all later passes.
                    if (ContinueIfChipException(allowedEntryMethods, pinPadException, data))
                    {
                        allowedEntryMethods &= ~CardDataEntryMethods.ContactIcc;
                        allowedEntryMethods &= ~CardDataEntryMethods.ContactlessIcc;
                        allowedEntryMethods &= ~CardDataEntryMethods.ContactlessMsd;

                        // The card is only asked out when another pass will follow. On the final
                        // pass the loop ends and the "unable to obtain" exception is thrown
                        // instead.
                        if (retry < retries && await data.Lane.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
                        {
                            await PromptToRemoveCardAsync(data.Lane).ConfigureAwait(false);
                        }

                        continue;
                    }

                    // This is checked only after chip fallback has been ruled out. It removes
                    // contactless ICC alone, so contact chip and contactless MSD stay offered on
                    // the next read.
                    if (ContinueIfContactlessException(allowedEntryMethods, pinPadException, data))
                    {
                        allowedEntryMethods &= ~CardDataEntryMethods.ContactlessIcc;
                        if (retry < retries && await data.Lane.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
                        {
                            await PromptToRemoveCardAsync(data.Lane).ConfigureAwait(false);
                        }

                        continue;
                    }

                    // The entry mode reported by the failed read is copied to the request before
                    // rethrowing, so later steps can still see how the card was presented.
                    if (pinPadException is CardEntryException cee && data is IProcessCardDataDto pp)
                    {
                        pp.EntryMode = cee.EntryMode;
                    }

                    throw;
                }
            }

            // Reached only when every pass ended in a continue, that is, each read failed with a
            // retryable or fallback error.
            if (data.Lane.QuickChipData != null && data.Lane.QuickChipData.PreRead)
            {
                throw new PinPadException(PinPadErrorCode.Error, "Unable to do quick chip pre-read");
            }

            throw new PinPadException(PinPadErrorCode.Error, UnableToObtainCardData);
        }

        /// <summary>
        /// Prompt to use the chip reader.
        /// </summary>
        /// <param name="laneContext">The interface that holds the needed information for the cancellation operation.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        protected internal virtual Task PromptToUseChipReaderAsync(ILaneContext laneContext)
        {
            var prompt = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);

            return PinPadHelper.DisplayTimedMessageAsync(
                prompt.UseChipReader,
                false,
                laneContext,
                1000);
        }

        /// <summary>
        /// Prompts that we were unable to read the card.
        /// </summary>
        /// <param name="laneContext">The interface that holds the needed information for the cancellation operation.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        protected internal virtual Task PromptUnableToReadCardAsync(ILaneContext laneContext)
        {
            var prompt = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);

            return PinPadHelper.DisplayTimedMessageAsync(
                prompt.UnableToReadCard,
                false,
                laneContext,
                1000);
        }

        /// <summary>
        /// Prompt to remove the card.
        /// </summary>
        /// <param name="laneContext">The interface that holds the needed information for the cancellation operation.</param>
        /// <returns>A <see cref="Task"/> that represents the asynchronous operation.</returns>
        protected internal virtual async Task PromptToRemoveCardAsync(ILaneContext laneContext)
        {
            try
            {
                // Waits with no practical time limit. A pin pad error is only logged, so the read
                // flow carries on.
                await laneContext.PinPad.WaitForCardToBeRemovedAsync(int.MaxValue, true).ConfigureAwait(false);
            }
            catch (PinPadException e)
            {
                Log.Error("Error with PIN pad remove card or reset", e, laneContext);
            }
        }

        /// <summary>
        /// A swiped card has a chip when the service code on its track 2 starts with 2 or 6.
        /// Encrypted swipes are read from their masked track 2.
        /// </summary>
        /// <param name="data">The data transfer object for obtaining card data.</param>
        /// <returns>True if the swiped card is chip capable, otherwise false.</returns>
        protected internal virtual bool IsChipCapableSwipedCard(IObtainCardDataDto data)
        {
            var swipedCardData = data.CardData as SwipedCardData;
            if (swipedCardData == null)
            {
                return false;
            }

            try
            {
                var serviceCode = FinancialTrack2Data.Parse((swipedCardData as EncryptedSwipedCardData)?.MaskedTrack2 ?? swipedCardData.Track2).ServiceCode;
                return !string.IsNullOrEmpty(serviceCode) && (serviceCode[0] == '2' || serviceCode[0] == '6');
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Determines whether we should continue if we successfully read the card.
        /// </summary>
        /// <param name="allowedEntryMethods">The allowed payment card entry methods.</param>
        /// <param name="data">The data transfer object for obtaining card data.</param>
        /// <returns>True if we should continue, otherwise false.</returns>
        protected internal virtual bool ContinueWithCardData(CardDataEntryMethods allowedEntryMethods, IObtainCardDataDto data)
        {
            // Without EMV support any card data is accepted, including a swipe of a chip card.
            if (!data.Lane.Config.Transaction.IsEmvSupported)
            {
                return true;
            }

            var isChipCapableSwipedCard = IsChipCapableSwipedCard(data);

            // Card data is accepted when contact chip is not offered or the swiped card is not
            // chip capable. Returning false tells the caller to ask for the chip to be inserted
            // instead.
            if ((allowedEntryMethods & CardDataEntryMethods.ContactIcc) != CardDataEntryMethods.ContactIcc || !isChipCapableSwipedCard)
            {
                // A successful swipe of a card that is not chip capable clears any fallback flag
                // left by an earlier failed chip read.
                if (data.EmvFallback != EmvFallbackType.None && !isChipCapableSwipedCard && data.CardData is SwipedCardData)
                {
                    data.EmvFallback = EmvFallbackType.None;
                }
                else
                {
                    if (data.CardData is EncryptedContactlessMagneticStripeCardData && !data.Lane.Config.PinPad.IsContactlessMsdEntryAllowed)
                    {
                        throw new TransactionFlowException(ErrorMessages.MsdContactlessNotAllowed, TransactionFlowStatus.ContactlessMsdNotSupported);
                    }

                    if (data.CardData is EncryptedContactlessIccCardData && !data.Lane.Config.PinPad.IsContactlessEmvEntryAllowed)
                    {
                        throw new TransactionFlowException(ErrorMessages.EmvContactlessNotAllowed, TransactionFlowStatus.ContactlessEmvNotSupported);
                    }
                }

                return true;
            }

            // On the S4000 an encrypted swipe of a chip-capable card is accepted and recorded as
            // technical fallback, not rejected.
            if (data.Lane.PinPad.Model == "S4000" && isChipCapableSwipedCard && data.CardData is EncryptedSwipedCardData)
            {
                data.EmvFallback = EmvFallbackType.TechnicalFallback;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether we should continue if we had a chip exception.
        /// </summary>
        /// <param name="allowedEntryMethods">The allowed payment card entry methods.</param>
        /// <param name="pinPadException">The exception from the pin pad.</param>
        /// <param name="data">The data transfer object for obtaining card data.</param>
        /// <returns>True if we should continue, otherwise false.</returns>
        protected internal virtual bool ContinueIfChipException(CardDataEntryMethods allowedEntryMethods, PinPadException pinPadException, IObtainCardDataDto data)
        {
            // Fallback applies only while contact chip is still offered. After the first fallback
            // strips ContactIcc, a second chip error is not handled here and is rethrown.
            if (IsInsertAllowed(allowedEntryMethods) && IsFallbackError(pinPadException.Status))
            {
                // The unattended check runs before the configuration check, so an IUC285 refuses
                // fallback whatever the EmvFallback setting is.
                ThrowIfUnattendedPinPad(pinPadException, data.Lane.PinPad.Model);
                ThrowIfFallbackNotEnabled(pinPadException, data);
                Log.Info($"Enabling fallback mode. {(string.IsNullOrWhiteSpace(pinPadException.Message) ? pinPadException.Status.ToString() : pinPadException.Message)}, maps to {pinPadException.Status}", data);

                data.EmvFallback = IsTechnicalFallback(pinPadException.Status) ? EmvFallbackType.TechnicalFallback : EmvFallbackType.NonTechnicalFallback;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether we should continue if we had a contactless exception.
        /// </summary>
        /// <param name="allowedEntryMethods">The allowed payment card entry methods.</param>
        /// <param name="pinPadException">The exception from the pin pad.</param>
        /// <param name="data">The data transfer object for obtaining card data.</param>
        /// <returns>True if we should continue, otherwise false.</returns>
        protected internal virtual bool ContinueIfContactlessException(CardDataEntryMethods allowedEntryMethods, PinPadException pinPadException, IObtainCardDataDto data)
        {
            if (IsContactlessIccAllowed(allowedEntryMethods) && pinPadException.Status == TransactionFlowStatus.ContactlessEmvNotSupported)
            {
                ThrowIfUnattendedPinPad(pinPadException, data.Lane.PinPad.Model);
                Log.Info($"Enabling fallback mode. {(string.IsNullOrWhiteSpace(pinPadException.Message) ? pinPadException.Status.ToString() : pinPadException.Message)}, maps to {pinPadException.Status}", data);

                // EmvContactlessNotSupported is not one of the technical statuses, so this path
                // always records NonTechnical.
                data.EmvFallback = IsTechnicalFallback(pinPadException.Status) ? EmvFallbackType.TechnicalFallback : EmvFallbackType.NonTechnicalFallback;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether we should continue retrying to get card data.
        /// </summary>
        /// <param name="pinPadException">The exception from the pin pad.</param>
        /// <param name="data">The data transfer object for obtaining card data.</param>
        /// <returns>True if we should continue retrying to get card data, otherwise false.</returns>
        private async Task<bool> ContinueCardReadRetry(PinPadException pinPadException, IObtainCardDataDto data)
        {
            // Technical fallback statuses are also retryable, so a chip read error is first
            // retried as a plain read and becomes fallback only on a later pass.
            if (IsRetryAllowed(pinPadException.Status))
            {
                await PromptUnableToReadCardAsync(data.Lane).ConfigureAwait(false);
                if (await data.Lane.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
                {
                    await PromptToRemoveCardAsync(data.Lane).ConfigureAwait(false);
                }

                return true;
            }

            return false;
        }

        internal bool IsInsertAllowed(CardDataEntryMethods allowedEntryMethods)
        {
            return (allowedEntryMethods & CardDataEntryMethods.ContactIcc) == CardDataEntryMethods.ContactIcc;
        }

        internal bool IsContactlessIccAllowed(CardDataEntryMethods allowedEntryMethods)
        {
            return (allowedEntryMethods & CardDataEntryMethods.ContactlessIcc) == CardDataEntryMethods.ContactlessIcc;
        }

        internal bool IsFallbackError(TransactionFlowStatus status)
        {
            return IsTechnicalFallback(status) || IsNonTechnicalFallback(status);
        }

        internal bool IsTechnicalFallback(TransactionFlowStatus status)
        {
            return status == TransactionFlowStatus.EmvChipRead || status == TransactionFlowStatus.EmvChipCommunicationError || status == TransactionFlowStatus.EmvApplicationNotSupported || status == TransactionFlowStatus.EmvChipDataError;
        }

        internal bool IsRetryAllowed(TransactionFlowStatus status)
        {
            return IsTechnicalFallback(status) || status == TransactionFlowStatus.EmvCouldNotReadCard || status == TransactionFlowStatus.EmvNoApplicationMatched;
        }

        internal bool IsNonTechnicalFallback(TransactionFlowStatus status)
        {
            return status == TransactionFlowStatus.EmvCardholderStopped;
        }

        internal void ThrowIfFallbackNotEnabled(PinPadException pinPadException, IObtainCardDataDto data)
        {
            // The setting is compared by its enum name against EmvFallbackDto.NeverAllow, so both enums
            // must keep the same member name.
            var str = data.Lane.Config.Transaction.EmvFallback.ToString();
            if (ConfigEmvFallbackValueIsNeverAllow(str))
            {
                ThrowEmvFallbackException(pinPadException, str);
            }
        }

        private CardDataEntryMethods GetAllowedEntryMethods(ILaneContext laneContext)
        {
            var allowedEntryMethods = CardDataEntryMethods.Swiped;

            allowedEntryMethods = AddKeyedIfAllowed(allowedEntryMethods, laneContext);
            allowedEntryMethods = AddContactIccIfAllowed(allowedEntryMethods, laneContext);
            allowedEntryMethods = AddContactlessMsdIfAllowed(allowedEntryMethods, laneContext);
            allowedEntryMethods = AddContactlessEmvIfAllowed(allowedEntryMethods, laneContext);

            return allowedEntryMethods;
        }

        private CardDataEntryMethods AddKeyedIfAllowed(CardDataEntryMethods allowedEntryMethods, ILaneContext laneContext)
        {
            if (laneContext.Config.PinPad.IsManualEntryAllowed && laneContext.PinPad.CanDoKeyedCardEntry)
            {
                allowedEntryMethods |= CardDataEntryMethods.Keyed;
            }

            return allowedEntryMethods;
        }

        private CardDataEntryMethods AddContactIccIfAllowed(CardDataEntryMethods allowedEntryMethods, ILaneContext laneContext)
        {
            if (laneContext.Config.Transaction.IsEmvSupported)
            {
                // Contact chip is offered only when the device has a contact chip reader.
                if (laneContext.PinPad.CanDoContactIccCardEntry)
                {
                    allowedEntryMethods |= CardDataEntryMethods.ContactIcc;
                }
            }

            return allowedEntryMethods;
        }

        private CardDataEntryMethods AddContactlessMsdIfAllowed(CardDataEntryMethods allowedEntryMethods, ILaneContext laneContext)
        {
            if (laneContext.Config.PinPad.IsContactlessMsdEntryAllowed && laneContext.PinPad.CanDoContactlessMsdCardEntry)
            {
                allowedEntryMethods |= CardDataEntryMethods.ContactlessMsd;
            }

            return allowedEntryMethods;
        }

        private CardDataEntryMethods AddContactlessEmvIfAllowed(CardDataEntryMethods allowedEntryMethods, ILaneContext laneContext)
        {
            if (laneContext.Config.Transaction.IsEmvSupported)
            {
                if (laneContext.PinPad.CanDoContactlessIccCardEntry)
                {
                    // The store-level flag can enable contactless EMV even when the pin pad
                    // setting is off, and a null store flag counts as off.
                    if (laneContext.Config.PinPad.IsContactlessEmvEntryAllowed || (laneContext.StoreConfiguration.ContactlessEmvEnabled ?? false))
                    {
                        allowedEntryMethods |= CardDataEntryMethods.ContactlessIcc;
                    }
                }
            }

            return allowedEntryMethods;
        }

        /// <summary>
        /// Return true if config file is set to NEVER
        /// </summary>
        /// <param name="emvFallbackConfigValue">emv fall back from specified in type config file</param>
        /// <returns>true if emv fall back value is NEVER else return false</returns>
        internal bool ConfigEmvFallbackValueIsNeverAllow(string emvFallbackConfigValue)
        {
            return emvFallbackConfigValue.Equals(EmvFallbackDto.NeverAllow.ToString());
        }

        /// <summary>
        /// This method will throw an excpetion if fallback is NEVER
        /// </summary>
        /// <param name="pinPadException">pinPadException containing a transactionstatus. This transactionstatus will be replaced with EmvFallbackException</param>
        /// <param name="configFallbackValue">type config, EmvFallback configuration value</param>
        internal void ThrowEmvFallbackException(PinPadException pinPadException, string configFallbackValue)
        {
            throw new EmvFallbackException($"{pinPadException.Status} error occurred, EmvFallback is set to {configFallbackValue} in triPOS.config", pinPadException.Status);
        }

        /// <summary>
        /// Determines whether the pin pad is an Idle Unattended Pin Pad
        /// </summary>
        /// <param name="pinPadException">pinPadException containing a transactionstatus.</param>
        /// <param name="pinpadModel">pinpad model type.</param>
        internal void ThrowIfUnattendedPinPad(PinPadException pinPadException, string pinpadModel)
        {
            // Compares in upper case so that model names in any letter case match, and a null
            // model never matches.
            if (pinpadModel?.ToUpper() == "IUC285")
            {
                throw new EmvFallbackException($"{pinPadException.Status} error occurred, EmvFallback is not allowed for Unattended Pinpad.", pinPadException.Status);
            }
        }

        /// <summary>
        /// This method will throw an exception if QuickChip and Fleet are both enabled.  This configuration is not currently supported.
        /// </summary>
        /// <param name="data">The obtain card data input request.</param>
        internal void ThrowIfQuickChipAndFleetEnabled(IObtainCardDataDto data)
        {
            if (data.Lane.Config.Transaction.IsFleetSupported && data.Lane.Config.Application.QuickChip)
            {
                throw new TransactionFlowException(ErrorMessages.QuickChipAndFleetNotAllowed, TransactionFlowStatus.QuickChipAndFleetFeatureNotAllowed);
            }
        }

        /// <summary>
        /// This method will check if the <see cref="string"/> pan is in the range to allow fallback
        /// </summary>
        /// <param name="pan">The pan to check.</param>
        public bool CheckIfPanInChipCapabilityExceptionRange(string pan)
        {
            // Only the first six digits count. For example, "7012345678" gives 701234, which is in
            // range. A prefix with a non-digit fails parsing and returns false, and so does a PAN
            // shorter than six characters.
            var isPanValid = pan != null && pan.Length >= 6;
            if (isPanValid)
            {
                var panPrefix = pan.Substring(0, 6);
                var panToCheck = int.TryParse(panPrefix, out var numPanToCheck);

                if(panToCheck && (numPanToCheck >= 700000 && numPanToCheck <= 799999 )){
                    return true;
                }
            }

            return false;
        }
    }
}
