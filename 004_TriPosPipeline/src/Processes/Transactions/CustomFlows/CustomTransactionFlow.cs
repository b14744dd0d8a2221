/*
 * Runs the pin pad side of a card transaction around the host call and is shared by the custom
 * flows that derive from it. The constructor reads quick-chip state from the lane context and the
 * action on the flow data. InitializeSignatureStatus then stores a signature status on that flow
 * data, and FinishTransactionAsync and FinishPreReadTransactionAsync later read it to build the
 * finalize and signature events sent to the pad. The cashback helpers set CashbackAmount on the
 * flow data, either by confirming a requested amount or by asking the customer, and a separate
 * check reads EMV tags to decide whether the card permits cashback. Derived flows supply the
 * pre-host, user interaction and post-host steps, and they share the flow data, card data, host
 * and lane context held here.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Pipelines.Signature;
using TriPos.Pipeline.Processes.Transactions.Fleet;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Processes.Transactions.CustomFlows
{
    /// <summary>
    /// Holds the state shared by every custom flow and the pad finishing logic; the abstract
    /// members at the end are the steps each subclass must provide.
    /// </summary>
    public abstract class CustomTransactionFlow : ICustomTransactionFlow
    {
        /// <summary>
        /// Exception texts thrown by the cashback checks and by InitializeSignatureStatus when flow
        /// data is missing.
        /// </summary>
        private const string TransactionIsBeingCancelledBecauseItCannotDoCashback = "Transaction is being cancelled because it cannot do cashback.Ensure that debit and cashback is enabled and that the card used is cashback-capable.";
        private const string ThePassedInCashBackAmountWasNotConfirmed = "The passed in cashback amount was not confirmed.";
        private const string TransactionDataIsNull = "TransactionData is null.";

        /// <summary>
        /// Holds exactly two types, refund and debit. Being public and static, this one array is
        /// shared by all flows.
        /// </summary>
        public static readonly TransactionType[] TransactionTypeThatRequiredSignatureChangeForUnAttendedDevices = { TransactionType.Refund, TransactionType.Debit };

        /// <summary>
        /// Flow data given to the constructor. TransactionData is a read-only alias for the same
        /// reference, and most methods here read this field rather than their own argument.
        /// </summary>
        protected readonly ITransactionFlowDto transactionFlowData;
        protected ITransactionFlowDto TransactionData => transactionFlowData;
        /// <summary>
        /// Card data kept from construction. The constructor may already have overwritten its
        /// credit-capable flag from store-and-forward data.
        /// </summary>
        protected readonly CardData CardData;
        protected readonly IHost Host;

        protected CustomTransactionFlow(
             ILaneContext laneContext,
             IHost host,
             ITransactionFlowDto transactionData,
             CardData cardData
            )
        {
            LaneContext = laneContext;
            transactionFlowData = transactionData;
            CardData = cardData;
            // An action of "store" in any letter case marks the flow as offline. A null flow data
            // or a null action leaves the flag false.
            IsOfflineTransaction = transactionFlowData?.Action?.ToLower() == "store";
            Host = host;
            // Built from the lane context and used only by InitializeSignatureStatus to pick the
            // signature prompt for this flow data.
            SignaturePromptFactory = new SignaturePromptFactory(laneContext);

            // Without quick-chip data on the lane, IsPreRead and IsQuickChip both stay false.
            if (laneContext != null && laneContext.QuickChipData != null)
            {
                IsPreRead = laneContext.QuickChipData.PreRead;
                IsQuickChip = laneContext.QuickChipData.QuickChip;
            }

            // Holds only when quick chip is enabled in config, no card read or amount wait is in
            // progress, and the type's name is a QuickChipTransactionType member. The
            // null-conditional above does not cover transactionFlowData here, so a null transactionFlowData throws at this point
            // whenever the earlier checks pass.
            var canSkipCChips =
                   laneContext != null
                   && laneContext.QuickChipData != null
                   && laneContext.QuickChipData.IsQuickChipEnabledInConfig
                   && !laneContext.QuickChipData.PreRead
                   && !laneContext.QuickChipData.QuickChip
                   && !laneContext.QuickChipData.WaitingForAmount
                   && Enum.IsDefined(typeof(QuickChipTransactionType), transactionFlowData.TransactionType.ToString());

            if (cardData != null)
            {
                // The store-and-forward credit-capable flag replaces the card's own flag only on a
                // skippable quick-chip path or a pre-read. It also requires the flow data to
                // implement IStoreAndForwardDto; otherwise the card data is left unchanged.
                if ((canSkipCChips || IsPreRead) && transactionFlowData is IStoreAndForwardDto dto)
                {
                    cardData.IsCardCreditCapable = dto.IsCardCreditCapable;
                }
            }
        }

        /// <summary>
        /// Assigned in the constructor. The protected setter lets a subclass replace the factory,
        /// as long as it does so before InitializeSignatureStatus runs.
        /// </summary>
        protected SignaturePromptFactory SignaturePromptFactory { get; set; }

        public ILaneContext LaneContext { get; set; }

        /// <summary>
        /// Sets transactionFlowData.SignatureStatusCodeDto, which both finish methods read, so this must run before
        /// them. If it does not, they dereference a null status.
        /// </summary>
        public virtual void InitializeSignatureStatus()
        {
            // The flow data is logged before the null check, so a null value still reaches the log
            // call.
            Log.Debug("Initializing whether signature is required", transactionFlowData);

            if (transactionFlowData == null)
            {
                throw new TransactionFlowException(TransactionDataIsNull);
            }

            // The factory chooses the prompt from the flow data. Its status becomes the only
            // signature decision that the later finish steps see.
            var prompt = SignaturePromptFactory.GetPrompt(transactionFlowData);

            // Only amount-based prompts receive the total and the credit sale signature threshold,
            // so only their status can depend on those two amounts.
            if (prompt is IHasAmountSignaturePrompt hasAmountSignaturePrompt)
            {
                hasAmountSignaturePrompt.TransactionAmount = transactionFlowData.TotalAmount;
                hasAmountSignaturePrompt.ThresholdAmount = transactionFlowData.CreditSaleSignatureThresholdAmount;
            }

            transactionFlowData.SignatureStatusCodeDto = prompt.GetStatus();
        }

        /// <summary>
        /// Finalizes a pre-read transaction on the pad. The event is always marked offline, and a
        /// signature is asked for whenever the status requires one, whatever the host decided. The
        /// pad's result is returned, except that a non-cancel pad error yields a result with a
        /// not-required-by-type status.
        /// </summary>
        internal virtual async Task<FinalizedTransactionData> FinishPreReadTransactionAsync(IHostResponse hostResponse)
        {
            hostResponse.ThrowIfArgIsNull(nameof(hostResponse));

            Log.Debug("Finalizing pre-read transaction", transactionFlowData);

            if (!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage))
            {
                Log.Debug("Processor response message: " + hostResponse.HostResponseMessage, transactionFlowData);
            }

            FinalizedTransactionData returnValue;
            var finalizeTransactionEvent = new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Begin)
            {
                Approved = hostResponse.IsApproved,
                GetSignature = transactionFlowData.SignatureStatusCodeDto.SignatureIsRequired(),
                CurrencyCode = LaneContext.Config.Transaction.CurrencyCode,
                ProcessedOnline = hostResponse.StatusCode != TransactionFlowStatus.DeviceResponseTimeout,
                ApprovalCode = hostResponse.HostApprovalNumber,
                IsOfflineTransaction = true,
                ResponseTags = hostResponse.EmvTags,
                QuickChipEnabled = LaneContext.Config.Application.QuickChip
            };

            // Contact chip and keyed both map to keyed, and both contactless modes map to
            // ContactlessIcc. Any other entry mode leaves the event's method at its default.
            switch (transactionFlowData.EntryMode)
            {
                case TransactionDataEntryModeDto.ContactIcc:
                case TransactionDataEntryModeDto.Keyed:
                    finalizeTransactionEvent.CardDataEntryMethod = CardDataEntryMethods.Keyed;
                    break;
                case TransactionDataEntryModeDto.Swiped:
                    finalizeTransactionEvent.CardDataEntryMethod = CardDataEntryMethods.Swiped;
                    break;
                case TransactionDataEntryModeDto.ContactlessIcc:
                    finalizeTransactionEvent.CardDataEntryMethod = CardDataEntryMethods.ContactlessIcc;
                    break;
                case TransactionDataEntryModeDto.ContactlessChip:
                    finalizeTransactionEvent.CardDataEntryMethod = CardDataEntryMethods.ContactlessIcc;
                    break;
            }

            // Prompt texts are taken in the pad's own culture, not the application's.
            var localizedMessages = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);

            // Every branch here picks a failure text. With a signature required the text is the
            // generic decline; otherwise gift card activation and balance get their own failure
            // texts.
            if (transactionFlowData.SignatureStatusCodeDto.SignatureIsRequired())
            {
                finalizeTransactionEvent.Prompt = localizedMessages.Declined;
            }
            else
            {
                switch (transactionFlowData.TransactionType)
                {
                    case TransactionType.GiftCardActivation:
                        finalizeTransactionEvent.Prompt = localizedMessages.GiftCardActivationDeclined;
                        break;
                    case TransactionType.Balance:
                        finalizeTransactionEvent.Prompt = localizedMessages.BalanceQueryFailed;
                        break;
                    default:
                        finalizeTransactionEvent.Prompt = localizedMessages.Declined;
                        break;
                }
            }

            // A non-blank host response message replaces the default signature prompt and is
            // upper-cased with the invariant culture. For example, "sign below" is shown as "SIGN
            // BELOW".
            var getSignatureEntryBeginningEvent = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Begin)
            {
                Format = LaneContext.Config.Transaction.SignatureFormat,
                Prompt = string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage)
                            ? localizedMessages.Signature
                            : hostResponse.HostResponseMessage.ToUpper(CultureInfo.InvariantCulture)
            };

            try
            {
                // The lane status is set to PinPad before the pad is awaited, so anything reading
                // the status sees the pad as busy during finalization.
                LaneContext.LaneStatus = LaneStatus.PinPad;
                returnValue = await LaneContext.PinPad.FinalizeTransactionAsync(finalizeTransactionEvent, getSignatureEntryBeginningEvent);

                // A pad that cannot capture signatures is recorded as a pad error after
                // finalizing. This overwrites whatever status the pad returned.
                if (transactionFlowData.SignatureStatusCodeDto.SignatureIsRequired() && !LaneContext.PinPad.CanDoSignatureEntry)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                }
            }
            catch (PinPadException ppex)
            {
                // Cancel, terminate and declined-payment-method statuses are rethrown to the
                // caller. Any other pad error is logged as a lost connection, and a result with no
                // signature requirement is returned so the flow can continue.
                if (ppex.Status == TransactionFlowStatus.PinPadTerminatedTransaction ||
                      ppex.Status == TransactionFlowStatus.PinPadDeclinedPaymentMethod ||
                      ppex.Status == TransactionFlowStatus.TransactionCancelled ||
                      ppex.Status == TransactionFlowStatus.TransactionRequestCancelled)
                {
                    //Let the flow bubble up to the user
                    throw;
                }

                returnValue = new FinalizedTransactionData()
                {
                    SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByTransactionType
                };

                Log.Error(string.Format(ErrorMessages.DeviceConnectionLost, LaneContext.Config.LaneId), ppex, transactionFlowData);
            }

            return returnValue;
        }

        /// <summary>
        /// Finalizes a regular transaction on the pad. A signature is requested only when the host
        /// approved and the stored status requires one. The offline flag comes from the
        /// constructor's action check, and approval chooses between the success and failure
        /// prompts. A quick-chip flow that is still waiting for an amount bypasses the pad's
        /// finalize call.
        /// </summary>
        internal virtual async Task<FinalizedTransactionData> FinishTransactionAsync(IHostResponse hostResponse)
        {
            hostResponse.ThrowIfArgIsNull(nameof(hostResponse));

            var returnValue = new FinalizedTransactionData() { SignatureStatusCodeDto = transactionFlowData.SignatureStatusCodeDto };

            Log.Debug("Finalizing transaction", transactionFlowData);

            if (!string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage))
            {
                Log.Debug("Processor response message: " + hostResponse.HostResponseMessage, transactionFlowData);
            }

            var finalizeTransactionEvent = new FinalizeTransactionBeginningEventArgs(BeginningEventAction.Begin)
            {
                Approved = hostResponse.IsApproved,
                GetSignature = hostResponse.IsApproved && transactionFlowData.SignatureStatusCodeDto.SignatureIsRequired(),
                CurrencyCode = LaneContext.Config.Transaction.CurrencyCode,
                ProcessedOnline = hostResponse.StatusCode != TransactionFlowStatus.DeviceResponseTimeout && !IsOfflineTransaction,
                ApprovalCode = hostResponse.HostApprovalNumber,
                IsOfflineTransaction = IsOfflineTransaction,
                ResponseTags = hostResponse.EmvTags,
                QuickChipEnabled = LaneContext.Config.Application.QuickChip
            };
            // Unlike the pre-read switch, ContactlessChip has no mapping here, so that mode leaves
            // the event's method at its default.
            if (transactionFlowData.EntryMode == TransactionDataEntryModeDto.ContactIcc || transactionFlowData.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                finalizeTransactionEvent.CardDataEntryMethod = CardDataEntryMethods.Keyed;
            }
            else if (transactionFlowData.EntryMode == TransactionDataEntryModeDto.Swiped)
            {
                finalizeTransactionEvent.CardDataEntryMethod = CardDataEntryMethods.Swiped;
            }
            else if (transactionFlowData.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
            {
                finalizeTransactionEvent.CardDataEntryMethod = CardDataEntryMethods.ContactlessIcc;
            }

            var localizedMessages = new PinPadPromptMessagesLocalized(LaneContext.PinPad.CultureInfo);

            // With a signature required, the prompt is the generic approved or declined text.
            // Otherwise leased, update, gift activation and balance each have their own pair; for
            // example, an approved Update shows PaymentAccountUpdated and a declined one shows
            // PaymentAccountUpdateFailed.
            if (transactionFlowData.SignatureStatusCodeDto.SignatureIsRequired())
            {
                finalizeTransactionEvent.Prompt = hostResponse.IsApproved ? localizedMessages.Approved : localizedMessages.Declined;
            }
            else
            {
                switch (transactionFlowData.TransactionType)
                {
                    case TransactionType.Leased:
                        finalizeTransactionEvent.Prompt = hostResponse.IsApproved ? localizedMessages.PaymentAccountCreated : localizedMessages.PaymentAccountCreationFailed;
                        break;
                    case TransactionType.Update:
                        finalizeTransactionEvent.Prompt = hostResponse.IsApproved ? localizedMessages.PaymentAccountUpdated : localizedMessages.PaymentAccountUpdateFailed;
                        break;
                    case TransactionType.GiftCardActivation:
                        finalizeTransactionEvent.Prompt = hostResponse.IsApproved
                                                                ? localizedMessages.GiftCardActivationSuccessful
                                                                : localizedMessages.GiftCardActivationDeclined;
                        break;
                    case TransactionType.Balance:
                        finalizeTransactionEvent.Prompt = hostResponse.IsApproved
                                                                ? localizedMessages.BalanceQuerySuccessful
                                                                : localizedMessages.BalanceQueryFailed;
                        break;
                    default:
                        finalizeTransactionEvent.Prompt = hostResponse.IsApproved
                                                                ? localizedMessages.Approved
                                                                : localizedMessages.Declined;
                        break;
                }
            }

            // Built the same way as in the pre-read path: a non-blank host message is shown
            // upper-cased in place of the default signature text.
            var getSignatureEntryBeginningEvent = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Begin)
            {
                Format = LaneContext.Config.Transaction.SignatureFormat,
                Prompt = string.IsNullOrWhiteSpace(hostResponse.HostResponseMessage)
                                        ? localizedMessages.Signature
                                        : hostResponse.HostResponseMessage.ToUpper(CultureInfo.InvariantCulture)
            };

            try
            {
                // Set before finalizing. A successful pad call then replaces returnValue, so the
                // same check is applied again to the pad result.
                if (transactionFlowData.SignatureStatusCodeDto.SignatureIsRequired() && !LaneContext.PinPad.CanDoSignatureEntry)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                }

                // Marks the lane as busy on the pad before either the quick-chip branch or the
                // finalize call.
                LaneContext.LaneStatus = LaneStatus.PinPad;

                // Quick chip still waiting for an amount: the pad's finalize call is skipped. The
                // event is forced to approved and offline, and the host-based approved or declined
                // message is shown for two seconds. A signature is then captured directly if one
                // is wanted. The result starts empty, so its status is only what this branch sets.
                if (IsQuickChip && LaneContext.QuickChipData.WaitingForAmount)
                {
                    var result = new FinalizedTransactionData();
                    var offlineProcessResult = OfflineProcessingResult.ApproveLocally;
                    finalizeTransactionEvent.IsOfflineTransaction = true;
                    finalizeTransactionEvent.Approved = true;

                    // Because offlineProcessResult is fixed at ApproveLocally, this evaluates to
                    // true, so the signature step below depends only on GetSignature.
                    finalizeTransactionEvent.Approved =
                        offlineProcessResult == OfflineProcessingResult.ApproveLocally ||
                        finalizeTransactionEvent.IsOfflineTransaction;

                    await PinPadHelper.ShowPinPadMessageAsync(hostResponse.IsApproved ? localizedMessages.Approved : localizedMessages.Declined, LaneContext);
                    await Task.Delay(2000);

                    // GetSignature was computed from host approval and the stored status, so a
                    // host decline never reaches signature capture in this branch.
                    if (finalizeTransactionEvent.Approved && finalizeTransactionEvent.GetSignature)
                    {
                        if (!LaneContext.PinPad.CanDoSignatureEntry)
                        {
                            result.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                        }
                        else
                        {
                            // GotoIdle is cleared on this directly used signature event, which is
                            // not the case for the event handed to FinalizeTransactionAsync.
                            getSignatureEntryBeginningEvent.GotoIdle = false;
                            result.Signature = await PinPadHelper.GetSignatureDataAsync(LaneContext, getSignatureEntryBeginningEvent).ConfigureAwait(false);

                            // A null signature from the helper leaves the result's status at its
                            // default instead of SignaturePresent.
                            if (result.Signature != null)
                            {
                                result.SignatureStatusCodeDto = SignatureStatusCodeDto.SignaturePresent;
                            }
                        }
                    }

                    returnValue = result;
                    return returnValue;
                }

                // Only balance transactions pass their type on the finalize event; every other
                // type leaves the event's TransactionType at its default.
                if (transactionFlowData.TransactionType == TransactionType.Balance)
                {
                    finalizeTransactionEvent.TransactionType = transactionFlowData.TransactionType;
                }

                returnValue = await LaneContext.PinPad.FinalizeTransactionAsync(finalizeTransactionEvent, getSignatureEntryBeginningEvent).ConfigureAwait(false);

                // The pad's result replaces the value set before the call, so the pin pad error
                // status must be applied again here to survive.
                if (transactionFlowData.SignatureStatusCodeDto.SignatureIsRequired() && !LaneContext.PinPad.CanDoSignatureEntry)
                {
                    returnValue.SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureRequiredPinPadError;
                }
            }
            catch (PinPadException ppex)
            {
                if (ppex.Status == TransactionFlowStatus.PinPadTerminatedTransaction ||
                      ppex.Status == TransactionFlowStatus.PinPadDeclinedPaymentMethod ||
                      ppex.Status == TransactionFlowStatus.TransactionCancelled ||
                      ppex.Status == TransactionFlowStatus.TransactionRequestCancelled)
                {
                    //Let the flow bubble up to the user
                    throw;
                }

                // A device timeout returns at once with a not-required-by-threshold status, and it
                // is logged as a timeout instead of a lost connection.
                if (ppex.Status == TransactionFlowStatus.DeviceTimeout)
                {
                    returnValue = new FinalizedTransactionData()
                    {
                        SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByThresholdAmount
                    };

                    Log.Error(string.Format(ErrorMessages.DeviceTimeout, LaneContext.Config.LaneId), ppex, transactionFlowData);

                    return returnValue;
                }

                // Any other non-cancel pad error ends with a result that has a
                // not-required-by-type status.
                returnValue = new FinalizedTransactionData()
                {
                    SignatureStatusCodeDto = SignatureStatusCodeDto.SignatureNotRequiredByTransactionType
                };

                Log.Error(string.Format(ErrorMessages.DeviceConnectionLost, LaneContext.Config.LaneId), ppex, transactionFlowData);
            }

            return returnValue;
        }

        /// <summary>
        /// Sets transactionData.CashbackAmount. Cashback passed in on transactionFlowData is confirmed on the pad,
        /// and is refused when the card cannot do cashback. Otherwise the customer is prompted when
        /// both card and config allow it. This method reads transactionFlowData, not the transactionData argument,
        /// for the requested amount.
        /// </summary>
        internal async Task CheckCashback(ITransactionFlowDto transactionData, bool isCardCashbackCapable)
        {
            // A requested amount counts only if it is above zero. A zero or negative request, or
            // flow data that lacks ICashbackCapableDto, falls through to the customer prompt
            // branch.
            if (transactionFlowData is ICashbackCapableDto dto && dto.RequestedCashbackAmount > 0)
            {
                // A card that cannot do cashback aborts the whole transaction instead of silently
                // dropping the requested amount.
                if (!isCardCashbackCapable)
                {
                    Log.Debug("Transaction is being cancelled because it cannot do cashback.", transactionData);

                    throw new CustomTransactionFlowException(TransactionIsBeingCancelledBecauseItCannotDoCashback);
                }

                // With cashback disabled in config, the request is ignored without error, and
                // CashbackAmount keeps whatever value it had.
                if (!transactionData.Lane.Config.Transaction.IsCashbackAllowed)
                {
                    return;
                }

                // The amount is stored before confirmation because the confirm step reads it from
                // the flow data. A refusal then throws with the amount still set.
                transactionData.CashbackAmount = dto.RequestedCashbackAmount;

                if (await ConfirmPinPadCashbackAmount(transactionData).ConfigureAwait(false))
                {
                    Log.Debug("Adding passed in casbhack to the running total.", transactionData);
                }
                else
                {
                    Log.Debug("Transaction is being cancelled. The passed in cashback amount was not confirmed.", transactionData);

                    throw new CustomTransactionFlowException(ThePassedInCashBackAmountWasNotConfirmed);
                }
            }
            else if (isCardCashbackCapable && transactionData.Lane.Config.Transaction.IsCashbackAllowed)
            {
                transactionData.CashbackAmount =
                    await GetPinPadCashbackAmountAsync(transactionData).ConfigureAwait(false);
            }

            // Logs only a positive amount; a declined prompt returns zero and logs nothing.
            if (transactionData.CashbackAmount > 0)
            {
                Log.Debug($"Adding cashback amount: {transactionData.CashbackAmount}", transactionData);
            }
        }

        /// <summary>
        /// Makes the same decisions as CheckCashback, but confirmation goes through
        /// StandardConfirmPinPadCashbackAmount, which also shows the remaining total. Prompting
        /// goes through GetStandardPinPadCashbackAmountAsync, which passes the total amount to the
        /// pad helper.
        /// </summary>
        internal async Task StandardCheckCashback(ITransactionFlowDto transactionData,
                                                     bool isCardCashbackCapable)
        {
            if (transactionFlowData is ICashbackCapableDto dto && dto.RequestedCashbackAmount > 0)
            {
                if (!isCardCashbackCapable)
                {
                    Log.Debug("Transaction is being cancelled because it cannot do cashback.", transactionData);

                    throw new CustomTransactionFlowException(TransactionIsBeingCancelledBecauseItCannotDoCashback);
                }

                if (!transactionData.Lane.Config.Transaction.IsCashbackAllowed)
                {
                    return;
                }

                transactionData.CashbackAmount = dto.RequestedCashbackAmount;

                if (await StandardConfirmPinPadCashbackAmount(transactionData).ConfigureAwait(false))
                {
                    Log.Debug("Adding passed in casbhack to the running total.", transactionData);
                }
                else
                {
                    Log.Debug("Transaction is being cancelled. The passed in cashback amount was not confirmed.", transactionData);

                    throw new CustomTransactionFlowException(ThePassedInCashBackAmountWasNotConfirmed);
                }
            }
            else if (isCardCashbackCapable && transactionData.Lane.Config.Transaction.IsCashbackAllowed)
            {
                transactionData.CashbackAmount =
                    await GetStandardPinPadCashbackAmountAsync(transactionData).ConfigureAwait(false);
            }

            if (transactionData.CashbackAmount > 0)
            {
                Log.Debug($"Adding cashback amount: {transactionData.CashbackAmount}", transactionData);
            }
        }

        internal virtual async Task<bool> ConfirmPinPadCashbackAmount(ITransactionFlowDto transactionData)
        {
            // Moves the lane to the confirm-cashback status only when enhanced lane status is
            // enabled; otherwise the lane status is untouched.
            if (transactionData.Lane.Config.Application.EnhancedLaneStatus) transactionData.Lane.LaneStatus = LaneStatus.PromptingToConfirmCashBack;

            // The pad's yes or no answer to the verbose want-cashback text, shown with
            // CashbackAmount, is the result of the method.
            return await PinPadHelper.ConfirmAmountOnPinPadAsync(transactionData.CashbackAmount, new PinPadPromptMessagesLocalized(transactionData.Lane.PinPad.CultureInfo).WantCashbackVerbose, transactionData.Lane).ConfigureAwait(false);
        }

        internal virtual async Task<bool> StandardConfirmPinPadCashbackAmount(ITransactionFlowDto transactionData)
        {

            if (transactionData.Lane.Config.Application.EnhancedLaneStatus) transactionData.Lane.LaneStatus = LaneStatus.PromptingToConfirmCashBack;

            // Currency and culture are read through transactionData.CustomFlow.LaneContext rather
            // than this flow's LaneContext, so CustomFlow must be set. The English number format
            // for the configured currency is used, with the group separator removed, so 1,234.50
            // prints as 1234.50 with the currency sign.
            var info = CultureInfoUtility.Create(transactionData.CustomFlow.LaneContext.Config.Transaction.CurrencyCode, LanguageCode.English).NumberFormat;

            info.CurrencyGroupSeparator = string.Empty;

            // The text shows total minus cashback. With TotalAmount 60.00 and CashbackAmount
            // 20.00, it reads the confirm-total text, then 60.00 − 20.00 = 40.00, then a newline
            // and the want-cashback text.
            var returnValue = new PinPadPromptMessagesLocalized(transactionData.CustomFlow.LaneContext.PinPad.CultureInfo).ConfirmTotalAmount + " " +
                              (transactionData.TotalAmount - transactionData.CashbackAmount).ToString("C", info) + "\n" +
                              new PinPadPromptMessagesLocalized(transactionData.CustomFlow.LaneContext.PinPad.CultureInfo).WantCashback;

            return await PinPadHelper.ConfirmAmountOnPinPadAsync(transactionData.CashbackAmount, returnValue, transactionData.Lane).ConfigureAwait(false);
        }

        /// <summary>
        /// Asks with the flow's cashback options, using this flow's LaneContext rather than the
        /// argument's lane. A reply of 0 or 2 returns zero without asking for an amount. Any other
        /// reply moves the lane to the amount-prompt status when enhanced status is on, and returns
        /// the amount the customer enters.
        /// </summary>
        internal virtual async Task<decimal> GetPinPadCashbackAmountAsync(ITransactionFlowDto transactionData)
        {

            if (transactionData.Lane.Config.Application.EnhancedLaneStatus) transactionData.Lane.LaneStatus = LaneStatus.PromptingToConfirmCashBack;

            switch (await PinPadHelper.GetWantCashbackAsync(transactionData.CashbackOptions, LaneContext).ConfigureAwait(false))
            {
                case 0:
                case 2:
                    return 0;

                default:
                    if (transactionData.Lane.Config.Application.EnhancedLaneStatus) transactionData.Lane.LaneStatus = LaneStatus.PromptingForCashBackAmount;

                    return await PinPadHelper.GetCashbackAmountAsync(transactionData.CashbackOptions, LaneContext)
                                .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Same as GetPinPadCashbackAmountAsync, except that the total amount is also passed to the
        /// want-cashback prompt. The amount entry step is shared with the non-standard path.
        /// </summary>
        internal virtual async Task<decimal> GetStandardPinPadCashbackAmountAsync(ITransactionFlowDto transactionData)
        {

            if (transactionData.Lane.Config.Application.EnhancedLaneStatus) transactionData.Lane.LaneStatus = LaneStatus.PromptingToConfirmCashBack;

            switch (await PinPadHelper.GetStandardWantCashbackAsync(transactionData.CashbackOptions, LaneContext, transactionData.TotalAmount).ConfigureAwait(false))
            {
                case 0:
                case 2:
                    return 0;

                default:
                    if (transactionData.Lane.Config.Application.EnhancedLaneStatus) transactionData.Lane.LaneStatus = LaneStatus.PromptingForCashBackAmount;

                    return await PinPadHelper.GetCashbackAmountAsync(transactionData.CashbackOptions, LaneContext)
                                .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Decides from card EMV tags alone whether cashback is permitted, with no pad interaction;
        /// it finishes synchronously. Byte index 1 of the application usage control holds the bits
        /// checked here: 0x80 for domestic cashback and 0x40 for international, as the log texts
        /// state. A short value or a missing country code yields false.
        /// </summary>
        internal virtual async Task<bool> CheckCashbackAllowedAsync(TlvCollection Tags)
        {
            var returnValue = false;

            //Get the existing tags
            var issuerAppData = Tags[EmvTag.ApplicationUsageControl];
            // A value shorter than two bytes cannot hold byte index 1, so the check is logged and
            // the result stays false.
            if (issuerAppData.Length < 2)
            {
                var errorMessage =
                    $"ICC card data tags application usage control is too short, length is {issuerAppData.Length} but should be {2}";
                Log.Info(errorMessage, transactionFlowData);
                Log.Certification(errorMessage);
            }
            else
            {
                Log.Debug("ICC card data application usage control: " + issuerAppData.ToHexString(true));
                // 0xC0 is 0x80 | 0x40, so a card with neither bit set is refused before any
                // country code is read.
                if ((issuerAppData[1] & 0xC0) == 0)
                {
                    Log.Info("ICC card data application usage control does not allow cashback", transactionFlowData);
                }
                else if (!Tags.ContainsKey(EmvTag.IssuerCountryCode))
                {
                    Log.Info("ICC card data tags does not contain issuer country code", transactionFlowData);
                }
                else
                {
                    // Both country codes are BCD-decoded before comparison; for example, bytes
                    // 0x12 0x34 become 1234.
                    var cardCountry = Tags[EmvTag.IssuerCountryCode].BcdToUInt16();
                    var debugMessage =
                        $"ICC card data issuer country code: {cardCountry} ({Tags[EmvTag.IssuerCountryCode].ToHexString()})";
                    Log.Info(debugMessage, transactionFlowData);
                    Log.Certification(debugMessage);
                    if (!Tags.ContainsKey(EmvTag.TerminalCountryCode))
                    {
                        Log.Info("ICC card data tags does not contain terminal country code", transactionFlowData);
                        Log.Certification("ICC card data tags does not contain terminal country code");
                    }
                    else
                    {
                        var deviceCountry = Tags[EmvTag.TerminalCountryCode].BcdToUInt16();
                        debugMessage =
                            $"ICC card data terminal country code: {deviceCountry} ({Tags[EmvTag.TerminalCountryCode].ToHexString()})";
                        Log.Trace(debugMessage, transactionFlowData);
                        Log.Certification(debugMessage);
                        // Matching countries test the domestic bit, and differing ones the
                        // international bit. For example, byte 0x40 gives false at home but true
                        // abroad, while 0xC0 gives true in both cases.
                        if (cardCountry == deviceCountry)
                        {
                            returnValue = (issuerAppData[1] & 0x80) != 0;
                            if (!returnValue)
                            {
                                Log.Info("ICC card data application usage control does not allow domestic cashback", transactionFlowData);
                                Log.Certification("ICC card data application usage control does not allow domestic cashback");
                            }
                        }
                        else
                        {
                            returnValue = (issuerAppData[1] & 0x40) != 0;
                            if (!returnValue)
                            {
                                Log.Info("ICC card data application usage control does not allow international cashback", transactionFlowData);
                                Log.Certification("ICC card data application usage control does not allow international cashback");
                            }
                        }
                    }
                }
            }

            // Task.FromResult only wraps the already computed value to fit the async virtual
            // signature that subclasses may override.
            return await Task.FromResult(returnValue);
        }

        /// <summary>
        /// Returns without prompting when the lane is missing, the pad is unattended, or the
        /// configured processor is not the single one this check names.
        /// </summary>
        internal virtual async Task FleetPromptAsync(ITransactionFlowDto transactionData)
        {
            if ((transactionData.Lane == null) ||
                transactionData.Lane.Config.PinPad.IsUnattended ||
                transactionData.Lane.Config.Host.Processor != ProcessorName.Moneris)
            {
                return;
            }

            // Prompting also needs fleet support in config, a fleet-capable card and fleet
            // enhanced data. Capability is read from the lane's quick-chip data when the flow data
            // is quick chip, and otherwise from the flow data itself.
            var canPrompt = transactionData.Lane.Config.Transaction.IsFleetSupported &&
                (transactionData.IsQuickChip
                    ? transactionData.Lane.QuickChipData.IsCardFleetCapable
                    : transactionData.IsCardFleetCapable) &&
                (transactionData.Fleet?.FleetEnhancedData != null);

            if (canPrompt)
            {
                // A factory picks the prompt handler for this flow data, and its task is awaited
                // with no result kept.
                await new GetFleetPromptDataFactory()
                   .Create(transactionData)
                   .GetFleetPromptDataAsync(transactionData, LaneContext)
                   .ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Turns a local approval into a local decline, but only for refunds flagged to reject
        /// offline approvals. All other results pass through unchanged. It checks transactionFlowData, not the
        /// transactionData argument.
        /// </summary>
        internal virtual async Task<OfflineProcessingResult> RejectOfflineApprovalAsync(ITransactionFlowDto transactionData, OfflineProcessingResult result)
        {
            // For example, a refund flagged RejectOfflineApproval with ApproveLocally becomes
            // DeclineLocally, while a refund that was already declined, or any sale, keeps the
            // result it came in with.
            if ((transactionFlowData.TransactionType == TransactionType.Refund) && transactionFlowData.RejectOfflineApproval && (result == OfflineProcessingResult.ApproveLocally))
            {
                result = OfflineProcessingResult.DeclineLocally;
                Log.Info("REJECTED_OFFLINE_APPROVAL: The transaction was declined offline", transactionFlowData);
            }

            return await Task.FromResult(result);
        }

        /// <summary>
        /// Abstract steps each derived flow implements: pre-host processing, user interaction,
        /// post-host processing for regular and pre-read transactions, and the check before the
        /// host call on whether debit should become credit.
        /// </summary>
        public abstract Task<OfflineProcessingResult> PostHostProcessingPreReadAsync(IHostResponse hostResponse);

        public abstract void PreHostProcessingCheckIfDebitShouldBeConvertedToCredit(CvmPerformed cvmPerformed);

        public abstract Task<OfflineProcessingResult> PostHostProcessingAsync(IHostResponse hostResponse);

        public abstract Task<IHostResponse> PreHostProcessingAsync();

        public abstract Task<IHostResponse> StandardPreHostProcessingAsync();

        public abstract Task UserInteractAsync();

        public abstract Task StandardUserInteractAsync();

        /// <summary>
        /// Set by the constructor from the "store" action and read by FinishTransactionAsync for
        /// the offline and processed-online flags. The public setter allows later changes.
        /// </summary>
        public bool IsOfflineTransaction { get; set; }

        /// <summary>
        /// Copied from quick-chip data at construction. A true value lets the constructor copy the
        /// store-and-forward credit-capable flag onto the card.
        /// </summary>
        public bool IsPreRead { get; set; }

        /// <summary>
        /// Copied from quick-chip data at construction. It gates the waiting-for-amount branch in
        /// FinishTransactionAsync.
        /// </summary>
        public bool IsQuickChip { get; set; }

        public bool TransactionTypeNotConvertible { get; set; }

        public bool AllowDebitOnBellowCvmLimit { get; set; }

        public bool FailedToGoOnline { get; set; }
    }
}
