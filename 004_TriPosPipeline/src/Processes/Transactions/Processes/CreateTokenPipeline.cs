/*
 * Reads a card on the PIN pad, asks the host to create a token from it, and returns the host's
 * response with card holder name, BIN value, BIN flags, entry mode and EMV fallback type added.
 * ProcessRequestAsync drives the whole flow. It picks the allowed entry methods, then loops over
 * card reads. On each PinPadException it tries a plain retry, then a contact-chip fallback, then a
 * contactless fallback, and otherwise cancels and rethrows. After a read, a failure shows a
 * token-failed prompt and resets the pad according to the card's entry mode. TransactionData is
 * created lazily and kept on the instance across calls.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.Resources;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.CardRead;
using TriPos.Pipeline.Resources;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Exceptions;
using System;

namespace TriPos.Pipeline.Processes.Transactions.Processes
{
    public class CreateTokenPipeline : IProcessRequest<CreateTokenRequestDto, CreateTokenResponseDto>
    {
        /// <summary>
        /// Base set of entry methods. ProcessRequestAsync adds ContactIcc and ContactlessIcc to it
        /// for card entry, or replaces it with Keyed alone for manual entry.
        /// </summary>
        private const CardDataEntryMethods EntryMethods = CardDataEntryMethods.Swiped | CardDataEntryMethods.Keyed | CardDataEntryMethods.Tap;
        private readonly IHost host;
        private readonly ICardDataProvider cardDataProvider;
        private readonly ICardInfoProvider cardInfoProvider;
        private readonly ILaneContextProvider laneContextProvider;
        private const string manualEntryNotSupported = "Manual entry not supported for this device.";
        /// <summary>
        /// GetBinAttributes creates this only when it is null. An instance assigned from outside,
        /// or left by an earlier request, is reused, and ProcessCardData is called on it again.
        /// </summary>
        public TransactionData TransactionData { get; set; }


        public CreateTokenPipeline(IHost host, ICardDataProvider cardDataProvider, ICardInfoProvider cardInfoProvider, ILaneContextProvider laneContextProvider)
        {
            host.ThrowIfArgIsNull(nameof(host));
            cardDataProvider.ThrowIfArgIsNull(nameof(cardDataProvider));
            cardInfoProvider.ThrowIfArgIsNull(nameof(cardInfoProvider));
            this.host = host;
            this.cardDataProvider = cardDataProvider;
            this.cardInfoProvider = cardInfoProvider;
            this.laneContextProvider = laneContextProvider;
        }

        /// <summary>
        /// Returns true only for a technical fallback status or ChipError, and the caller then
        /// starts the next read. Before returning true it shows the unable-to-read prompt for 1000
        /// ms and waits for removal if a card is still inserted. Other statuses return false
        /// without any prompt.
        /// </summary>
        private async Task<bool> ContinueCardReadRetry(PinPadException pinPadException, ILaneContext laneContext)
        {
            if (IsRetryAllowed(pinPadException.Status))
            {
                await PromptUnableToReadCardAsync(laneContext).ConfigureAwait(false);
                if (await laneContext.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
                {
                    await PromptToRemoveCardAsync(laneContext).ConfigureAwait(false);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies only while contact chip entry is still allowed and the status is a fallback
        /// error. It throws EmvFallbackException for the unattended model or when config is
        /// NeverAllow. Otherwise it returns (true, fallback type name); when it does not apply it
        /// returns (false, "").
        /// </summary>
        private Tuple<bool,string> ContinueIfChipException(CardDataEntryMethods allowedEntryMethods, PinPadException pinPadException, ILaneContext laneContext)
        {
            if (IsInsertAllowed(allowedEntryMethods) && IsFallbackError(pinPadException.Status))
            {
                this.ThrowIfUnattendedPinPad(pinPadException, laneContext.PinPad.Model);

                this.ThrowIfFallbackNotEnabled(pinPadException, laneContext);

                // For example, FallbackChipErrorCardMalfunction gives "TechnicalFallback" and
                // FallbackChipErrorServiceNotAllowed gives "NonTechnicalFallback". The string is
                // parsed back into the enum when the response is built.
                EmvFallbackType fallbackType = this.IsTechnicalFallback(pinPadException.Status) ? EmvFallbackType.TechnicalFallback : EmvFallbackType.NonTechnicalFallback;

                return new Tuple<bool, string>(true, fallbackType.ToString());
            }
            return new Tuple<bool, string>(false, "");
        }

        private bool IsInsertAllowed(CardDataEntryMethods allowedEntryMethods)
        {
            return allowedEntryMethods.HasFlag(CardDataEntryMethods.ContactIcc);
        }
        private bool IsFallbackError(TransactionFlowStatus status)
        {
            return (this.IsTechnicalFallback(status) || this.IsNonTechnicalFallback(status));
        }

        private bool IsTechnicalFallback(TransactionFlowStatus status)
        {
            // These four statuses also satisfy IsRetryAllowed, so while plain retries remain they
            // take the retry path before reaching fallback.
            return (status == TransactionFlowStatus.FallbackChipErrorAidNotAccepted || status == TransactionFlowStatus.FallbackChipErrorUnrecognizedTransacrionCertificate
                || status == TransactionFlowStatus.FallbackChipErrorFailToSelectApplication || status == TransactionFlowStatus.FallbackChipErrorCardMalfunction);
        }

        private bool IsNonTechnicalFallback(TransactionFlowStatus status)
        {
            return (status == TransactionFlowStatus.FallbackChipErrorServiceNotAllowed);
        }

        /// <summary>
        /// Any PinPadException is logged and swallowed so the card-read loop can carry on. The wait
        /// uses int.MaxValue as its timeout.
        /// </summary>
        private async Task PromptToRemoveCardAsync(ILaneContext laneContext)
        {
            try
            {
                // remove the card
                await laneContext.PinPad.WaitForCardToBeRemovedAsync(int.MaxValue, true).ConfigureAwait(false);
            }
            catch (PinPadException ex)
            {
                Log.Error("Error with PIN pad remove card or reset", ex, laneContext);
            }
        }

        private Tuple<bool, string> ContinueIfContactlessException(CardDataEntryMethods allowedEntryMethods, PinPadException pinPadException, ILaneContext laneContext)
        {
            // Only FallbackContactlessChipError qualifies. Unlike the contact-chip path, the
            // EmvFallback config setting is not checked here.
            if (IsContactlessIccAllowed(allowedEntryMethods) && pinPadException.Status == TransactionFlowStatus.FallbackContactlessChipError)
            {
                this.ThrowIfUnattendedPinPad(pinPadException, laneContext.PinPad.Model);

                // FallbackContactlessChipError is not one of the technical statuses, so this
                // branch always yields NonTechnicalFallback.
                EmvFallbackType fallbackType = this.IsTechnicalFallback(pinPadException.Status) ? EmvFallbackType.TechnicalFallback : EmvFallbackType.NonTechnicalFallback;

                return new Tuple<bool, string>(true, fallbackType.ToString());
            }
            return new Tuple<bool, string>(false, "");
        }

        private bool IsContactlessIccAllowed(CardDataEntryMethods allowedEntryMethods)
        {
            return allowedEntryMethods.HasFlag(CardDataEntryMethods.ContactlessIcc);
        }

        private bool IsRetryAllowed(TransactionFlowStatus status)
        {
            return this.IsTechnicalFallback(status) || status == TransactionFlowStatus.ChipError;
        }

        private void ThrowIfFallbackNotEnabled(PinPadException pinPadException, ILaneContext laneContext)
        {
            // The config enum is compared to EmvFallbackDto.NeverAllow by name. The comparison is
            // an ordinal, case-sensitive string match, so both enums need the same member name.
            string emvFallbackConfigValue = laneContext.Config.Transaction.EmvFallback.ToString();
            if (this.ConfigEmvFallbackValueIsNeverAllow(emvFallbackConfigValue))
            {
                this.ThrowEmvFallbackException(pinPadException, emvFallbackConfigValue);
            }
        }

        private bool ConfigEmvFallbackValueIsNeverAllow(string emvFallbackConfigValue)
        {
            return emvFallbackConfigValue.Equals(EmvFallbackDto.NeverAllow.ToString());
        }

        private void ThrowEmvFallbackException(PinPadException pinPadException, string configFallbackValue)
        {
            var message = $"{pinPadException.Status} error occurred, EmvFallback is set to {configFallbackValue} in triPOS.config";
            throw new EmvFallbackException(message, pinPadException.Status);
        }

        private void ThrowIfUnattendedPinPad(PinPadException pinPadException, string pinpadModel)
        {
            // Model match is case-insensitive through ToUpper. A null model passes without
            // throwing.
            if (pinpadModel?.ToUpper() == "IUC285")
            {
                throw new EmvFallbackException($"{pinPadException.Status} error occurred, EmvFallback is not allowed for Unattended Pinpad.", pinPadException.Status);
            }
        }

        private Task PromptUnableToReadCardAsync(ILaneContext laneContext)
        {
            return PinPadHelper.DisplayTimedMessageAsync(new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo).UnableToReadCard, false, laneContext, 1000);
        }

        /// <summary>
        /// Builds prompts from a culture based on the country code and the card's language, rather
        /// than the pad's culture. Because response.EntryMode was overwritten before this call, a
        /// technical-fallback swipe arrives as MagStripeFallback and takes the final branch, not
        /// the Swiped one.
        /// </summary>
        private async Task FinishTransactionAsync(CreateTokenResponseDto response, ILaneContext laneContext)
        {
            PinPadPromptMessagesLocalized localizedMessages = new PinPadPromptMessagesLocalized(CultureInfoUtility.GetCultureInfo(laneContext.Config.Application.CountryCode, response.Language));

            // Only the final branch hands these event args to the pad. The Swiped and Keyed
            // branches use just its Prompt.
            FinalizeTransactionBeginningEventArgs finalizeTransactionEvent = new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Process)
            {
                Approved = response.IsApproved,
                CurrencyCode = laneContext.Config.Transaction.CurrencyCode,
                ApprovalCode = response.ApprovalNumber,
                Prompt = response.IsApproved ? localizedMessages.TokenCreated : localizedMessages.TokenCreationFailed
            };

            GetSignatureEntryBeginningEventArgs signatureEntryBeginningEventArgs = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Process)
            {
                Format = laneContext.Config.Transaction.SignatureFormat
            };
            if (response.EntryMode == TransactionDataEntryModeDto.Swiped)
            {
                await laneContext.PinPad.RestoreAndClearStateEmvFlow(response.IsApproved,TransactionType.CreateToken, TransactionDataEntryModeDto.Swiped).ConfigureAwait(false);
                await finalizeTransactionEvent.Prompt.DisplayTimedMessageAsync(false, laneContext,  3000).ConfigureAwait(false);
                // Card removal and reset happen only when the pad is configured to wait for
                // removal.
                if (laneContext.PinPad.WaitForCardToBeRemoved)
                {
                    await laneContext.PinPad.RemoveCardAsync().ConfigureAwait(false);
                    await laneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }
            }
            else if (response.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                await finalizeTransactionEvent.Prompt.DisplayTimedMessageAsync(false, laneContext, 1000).ConfigureAwait(false);
                await laneContext.PinPad.RestoreAndClearStateEmvFlow(response.IsApproved,TransactionType.Refund, TransactionDataEntryModeDto.Keyed).ConfigureAwait(false);
            }
            else
            {
                await laneContext.PinPad.FinalizeTransactionAsync(finalizeTransactionEvent, signatureEntryBeginningEventArgs).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Creates TransactionData from the configured BIN file and the lane's request id if
        /// needed, feeds it the card data, and returns the BIN flags as text. The result is
        /// computed synchronously and wrapped in a completed task.
        /// </summary>
        private async Task<string> GetBinAttributes(CreateTokenRequestDto requestDto, CardData cardData, ILaneContext laneContext)
        {
            if (TransactionData == null)
            {
                TransactionData = new TransactionData(laneContext.Config.Application.BinFileName, laneContext.RequestId);
                // The request id is set only on creation, so a reused TransactionData keeps the id
                // it was created with.
                TransactionData.RequestId = laneContext.RequestId;
            }

            TransactionData.ProcessCardData(cardData);
            return await Task.FromResult(TransactionData.BinFlags.ToString());
        }

        public async Task<CreateTokenResponseDto> ProcessRequestAsync(CreateTokenRequestDto request)
        {
            // Works on a local copy so that flags cleared during fallback affect only this
            // request.
            CardDataEntryMethods entryMethods = EntryMethods;
            ILaneContext laneContext = await laneContextProvider.GetLane(request).ConfigureAwait(false);
            PinPadPromptMessagesLocalized localizedMessages = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);

            // We need to only let manual entry or card entry to keep it simple, any other values would result in ignoring/swallowing
            // any other pre-existing values in the filter enum.
            if (request.InvokeManualEntry)
            {
                // Manual entry is for Credit based transactions only. Cannot accept debit types. We will throw a pinpad exception if either
                // the interface doesn't support manual entry (open tender), or the app doesn't support manual entry (edge).
                if (!laneContext.PinPad.CanDoKeyedCardEntry)
                {
                    // No card read is attempted on this path. The pad shows the message for 3000
                    // ms, resets, and the request fails with a PinPadException.
                    await localizedMessages.ManualEntryNotAllowed.DisplayTimedMessageAsync(true, laneContext, 3000).ConfigureAwait(false);

                    await laneContext.PinPad.ResetAsync().ConfigureAwait(false);

                    throw new PinPadException(PinPadErrorCode.Error, manualEntryNotSupported);
                }

                entryMethods = CardDataEntryMethods.Keyed;
            }
            else
            {
                // For example, card entry allows Swiped | Keyed | Tap | ContactIcc |
                // ContactlessIcc.
                entryMethods |= CardDataEntryMethods.ContactIcc | CardDataEntryMethods.ContactlessIcc;
            }

            CardData cardData = null;
            laneContext.LaneStatus = LaneStatus.PinPad;
            // A request value overrides config only when it is above zero. Null or zero falls back
            // to the configured count.
            int cardReadRetry = request.CardReadRetries > 0 ? request.CardReadRetries.Value : laneContext.Config.Transaction.CardReadRetries;
            string emvFallback = string.Empty;
            // The loop uses <=, so N retries allow N + 1 reads; for example, a value of 2 allows
            // reads at retries 0, 1 and 2. If every read returns null, or a fallback continues on
            // the last pass, the loop ends with cardData still null and processing goes on below.
            for (int retries = 0; retries <= cardReadRetry; retries++)
            {
                try
                {
                    // entryMethods shrinks after a fallback, so later reads offer fewer entry
                    // methods.
                    cardData = await cardDataProvider.GetCardDataFromPinPadAsync(request, entryMethods, TransactionType.Refund, true, request.IsCscSupported).ConfigureAwait(false);

                    if (cardData != null)
                    {
                        break;
                    }
                }
                catch (PinPadException pinPadException)
                {
                    // The plain retry is considered only while retries < cardReadRetry - 1. With a
                    // value of 2 that is the first pass only, and with 0 or 1 it never happens.
                    // Short-circuiting means no retry prompt is shown when the bound fails.
                    if (retries < cardReadRetry - 1 &&
                        await ContinueCardReadRetry(pinPadException, laneContext).ConfigureAwait(false))
                    {
                        // Retry reading card based on config and status code
                        continue;
                    }
                    // An EmvFallbackException thrown here leaves the method directly, without the
                    // cancel prompt, card removal and reset below.
                    Tuple<bool, string> continueIfChipException = this.ContinueIfChipException(entryMethods, pinPadException, laneContext);
                    if (continueIfChipException.Item1)
                    {
                        // Both chip flags are cleared, so IsInsertAllowed fails on later passes.
                        // This makes contact-chip fallback happen at most once per request, and
                        // later reads accept only swipe, keyed or tap.
                        entryMethods &= ~CardDataEntryMethods.ContactIcc;
                        entryMethods &= ~CardDataEntryMethods.ContactlessIcc;
                        // The fallback type is recorded only when a card is still inserted and
                        // attempts remain. If the card was already removed, emvFallback stays
                        // empty and a later swipe is reported as plain Swiped.
                        if (retries < cardReadRetry)
                        {
                            if (await laneContext.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
                            {
                                // Retry reading card based on config and status code
                                emvFallback = continueIfChipException.Item2;
                                await this.PromptToRemoveCardAsync(laneContext).ConfigureAwait(false);
                            }
                        }
                        // This continues even on the last pass, which ends the loop without
                        // another read.
                        continue;
                    }
                    Tuple<bool, string> continueIfContactlessException = this.ContinueIfContactlessException(entryMethods, pinPadException, laneContext);
                    if (continueIfContactlessException.Item1)
                    {
                        // Only contactless is dropped, so an inserted chip read is still offered
                        // on the next attempt.
                        entryMethods &= ~CardDataEntryMethods.ContactlessIcc;
                        if (retries < cardReadRetry)
                        {
                            if (await laneContext.PinPad.IsCardInsertedAsync().ConfigureAwait(false))
                            {
                                // Retry reading card based on config and status code
                                emvFallback = continueIfContactlessException.Item2;
                                await this.PromptToRemoveCardAsync(laneContext).ConfigureAwait(false);
                            }
                        }
                        continue;
                    }
                    // Cancel and reset the PIN pad
                    await localizedMessages.Cancelled.DisplayTimedMessageAsync(false, laneContext, 3000).ConfigureAwait(false);
                    // The card is removed before the reset so the pad is left idle before the
                    // exception propagates.
                    await laneContext.PinPad.RemoveCardAsync().ConfigureAwait(false);
                    await laneContext.PinPad.ResetAsync().ConfigureAwait(false);

                    // Re-throw to caller
                    throw;
                }
            }

            string binAttributes;
            CreateTokenResponseDto response;
            // Everything from the processing prompt through finalizing sits in this try. A failure
            // in any of these steps, including FinishTransactionAsync itself, reaches the cleanup
            // in the catch.
            try
            {
                await localizedMessages.Processing.ShowPinPadMessageAsync(laneContext).ConfigureAwait(false);

                // BIN flags are computed before the host call, so an error processing card data
                // stops the request before any token request is sent.
                binAttributes = await GetBinAttributes(request, cardData, laneContext).ConfigureAwait(false);
                response = await host.ProcessCreatePaymetricTokenAsync(request, cardData).ConfigureAwait(false);

                // Card holder name and BIN value come from the card info provider, not from the
                // host response.
                Shared.Common.CardInfo cardInfo = cardInfoProvider.RetrieveCardInfo(cardData,request.RequestId);
                response.CardHolderName = cardInfo.CardHolderName;
                response.BinValue = cardInfo.BinValue;
                // Only a swipe that followed a technical chip fallback is reported as
                // MagStripeFallback; a non-technical fallback keeps the card's own entry mode.
                response.EntryMode = cardData.EntryMode == TransactionDataEntryModeDto.Swiped && !string.IsNullOrEmpty(emvFallback) && emvFallback.ToLower() == EmvFallbackType.TechnicalFallback.ToString().ToLower() ?
                    TransactionDataEntryModeDto.MagStripeFallback
                    : cardData.EntryMode;
                response.Language = cardData.Language;
                response.BinAttributes = binAttributes;
                // The string came from EmvFallbackType.ToString, so it parses back to the same
                // member. An empty string maps to EmvFallbackType.Empty.
                response.EmvFallback = (!String.IsNullOrEmpty(emvFallback)) ? (EmvFallbackType)EmvFallbackType.Parse(typeof(EmvFallbackType), emvFallback) : EmvFallbackType.Empty;

                // Called after the response is filled because it branches on EntryMode and uses
                // IsApproved, ApprovalNumber and Language.
                await this.FinishTransactionAsync(response, laneContext).ConfigureAwait(false);

                return response;
            }
            catch (Exception)
            {
                // This uses the card's own entry mode, not the response's, so a fallback swipe is
                // handled as Swiped here. A null cardData falls through to the last branch.
                if (cardData?.EntryMode == TransactionDataEntryModeDto.Swiped)
                {
                    await laneContext.PinPad.RestoreAndClearStateEmvFlow(false, TransactionType.CreateToken, TransactionDataEntryModeDto.Swiped).ConfigureAwait(false);
                    await localizedMessages.TokenCreationFailed.DisplayTimedMessageAsync(false, laneContext, 3000).ConfigureAwait(false);
                    await laneContext.PinPad.RemoveCardAsync().ConfigureAwait(false);
                    await laneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }
                else if (cardData?.EntryMode == TransactionDataEntryModeDto.Keyed)
                {
                    await localizedMessages.TokenCreationFailed.DisplayTimedMessageAsync(false, laneContext, 1000).ConfigureAwait(false);
                    await laneContext.PinPad.RestoreAndClearStateEmvFlow(false, TransactionType.CreateToken, TransactionDataEntryModeDto.Keyed).ConfigureAwait(false);
                }
                else
                {
                    await localizedMessages.TokenCreationFailed.DisplayTimedMessageAsync(false, laneContext, 3000).ConfigureAwait(false);
                    await laneContext.PinPad.RemoveCardAsync().ConfigureAwait(false);
                    await laneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }
                // A bare throw rethrows the original exception with its stack intact after the pad
                // has been cleaned up.
                throw;
            }
        }
    }
}
