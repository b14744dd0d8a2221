using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Common;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.PinPads.Test;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;
using TriPos.Shared.Resources;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Common
{
    /// <summary>
    /// A Helper class that assists calling methods on the PIN pad.
    /// </summary>
    public static class PinPadHelper
    {
        /// <summary>
        /// Cancels the transaction on the PIN pad.
        /// </summary>
        /// <param name="laneContext">Request information about the current request.</param>
        /// <param name="transactionStatusCode">Transaction Status Code</param>
        /// <returns>An task object for managing the task status.</returns>
        public static async Task CancelTransactionAsync(ILaneContext laneContext, TransactionFlowStatus transactionStatusCode)
        {
            Log.Debug("Canceling transaction on PIN pad.", laneContext);

            // A missing context or device makes cancellation a no-op, so it can be called during
            // teardown without a device.
            if (laneContext?.PinPad == null)
            {
                return;
            }

            var promptMessages = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);

            //Cancel transaction on PIN pad.
            await DisplayTimedMessageAsync(promptMessages.Cancelled, false, laneContext).ConfigureAwait(false);
            await laneContext.PinPad.CancelTransactionAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Confirm amount on PIN pad.
        /// </summary>
        /// <param name="totalAmount">The total amount.</param>
        /// <param name="prompt">The prompt.</param>
        /// <param name="laneContext">The lane context.</param>
        /// <returns>An object representing the asynchronous operation.</returns>
        public static async Task<bool> ConfirmAmountOnPinPadAsync(decimal totalAmount, string prompt, ILaneContext laneContext)
        {
            var beginningEventArgs = new GetTotalConfirmationBeginningEventArgs(BeginningEventAction.Start)
            {
                Prompt = prompt,
                TotalAmount = totalAmount
            };

            beginningEventArgs.Model = laneContext.PinPad.Model;

            if (laneContext.PinPad is BaseNullPinPad)
            {
                // The simulated device is told to confirm the amount, so scripted runs always
                // approve.
                beginningEventArgs.NullPinPadGetTotalConfirmationBeginningEventArgs = new NullPinPadGetTotalConfirmationBeginningEventArgs { ConfirmAmount = true };
            }

            return await laneContext.PinPad.GetTotalConfirmationAsync(beginningEventArgs).ConfigureAwait(false);
        }

        /// <summary>
        /// Confirm DCC amount on PIN pad
        /// </summary>
        /// <param name="totalAmount"></param>
        /// <param name="prompt"></param>
        /// <param name="laneContext"></param>
        /// <param name="currencyCode"></param>
        /// <param name="amount"></param>
        /// <param name="conversionRate"></param>
        /// <param name="markUp"></param>
        /// <returns></returns>
        public static async Task<int> ConfirmDCCAmountOnPinPadAsync(decimal totalAmount, string prompt, ILaneContext laneContext, string[] currencyCode, string[] amount, string conversionRate, string markUp)
        {
            var beginningEventArgs = new GetDCCConfirmationBeginningEventArgs(BeginningEventAction.Start)
            {
                Prompt = prompt,
                TotalAmount = totalAmount,
                Model = laneContext.PinPad.Model,
                CurrencyCodes = currencyCode,
                TranasctionAmount = amount,
                ConversionRate = conversionRate,
                MarkUp = markUp
            };

            if (laneContext.PinPad is BaseNullPinPad)
            {
                // The simulated device confirms automatically, the same way as in
                // ConfirmAmountOnPinPadAsync.
                beginningEventArgs.NullPinPadGetTotalConfirmationBeginningEventArgs = new NullPinPadGetTotalConfirmationBeginningEventArgs { ConfirmAmount = true };
            }

            return await laneContext.PinPad.GetDCCConfirmationAsync(beginningEventArgs).ConfigureAwait(false);
        }

        public static async Task SetLanguage(ILaneContext laneContext)
        {
            // The language comes from the application configuration, not from the device culture.
            await laneContext.PinPad.SetLanguage(laneContext.Config.Application.Language);
        }

        /// <summary>
        /// Continue an EMV transaction on the PIN pad.
        /// </summary>
        /// <param name="paymentType">Payment Type.</param>
        /// <param name="transactionType">Transaction Type.</param>
        /// <param name="totalAmount">Total amount.</param>
        /// <param name="otherAmount">Other amount.</param>
        /// <param name="forceOnline">Force online.</param>
        /// <param name="requestedTags">Requested EMV tags.</param>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status.</returns>
        public static Task<ContinueEmvTransactionData> ContinueEmvTransactionAsync(
            PaymentType paymentType,
            TransactionType transactionType,
            decimal totalAmount,
            decimal otherAmount,
            bool forceOnline,
            EmvTag[] requestedTags,
            ILaneContext laneContext)
        {
            var beginningEventArgs = new ContinueEmvTransactionBeginningEventArgs(BeginningEventAction.Start)
            {
                Prompt = "NOT USED",
                TotalAmount = totalAmount,
                OtherAmount = otherAmount,
                ForceOnline = forceOnline,
                RequestedTags = requestedTags,
                PaymentType = paymentType,
                TransactionType = transactionType
            };
            // Signature capture is not requested as part of continuing the EMV transaction.
            var getSignatureEntryBeginningEventArgs = new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Ignore);
            return (laneContext.PinPad.ContinueEmvTransactionAsync(beginningEventArgs, getSignatureEntryBeginningEventArgs));
        }

        /// <summary>
        /// Displays a timed message on the PIN pad.
        /// </summary>
        /// <param name="message">Message to display.</param>
        /// <param name="resetPinPad">Reset the PIN pad.</param>
        /// <param name="laneContext">Lane Context.</param>
        /// <param name="delayMs">Optional Delay in millisecond</param>
        public static async Task DisplayTimedMessageAsync(this string message, bool resetPinPad, ILaneContext laneContext, int delayMs = 1000)
        {
            // Any device whose type name contains "null", in any case, skips timed messages
            // entirely, including the optional reset.
            if (laneContext.PinPad.Type.ToString().ToLower().Contains("null"))
            {
                return;
            }

            // Delays are capped at 30 seconds. For example, 45000 becomes 30000. Zero or negative
            // delays fall to the else branch, are only logged, and show nothing.
            if (delayMs > 30000)
            {
                delayMs = 30000;
            }

            if ((delayMs > 0) && (delayMs <= 30000))
            {
                // A disconnected device gets neither the message nor the wait nor the reset, and
                // no error is raised.
                if (!laneContext.PinPad.IsConnected)
                {
                    return;
                }

                await laneContext.PinPad.WaitAsync(
                    new WaitBeginningEventArgs(BeginningEventAction.Start)
                    {
                        Prompt = message
                    }).ConfigureAwait(false);

                // The message stays on screen for the full delay before any reset, because a reset
                // clears it.
                await Task.Delay(delayMs).ConfigureAwait(false);

                // A reset is done only when both the caller asks for it and the device is
                // configured to wait for card removal.
                if (resetPinPad && laneContext.PinPad.WaitForCardToBeRemoved)
                {
                    await laneContext.PinPad.ResetAsync().ConfigureAwait(false);
                }
            }
            else
            {
                Log.Debug($"Invalid delay: {delayMs}ms", laneContext);
            }
        }

        /// <summary>
        /// Gets the card data for tender payment types allowed for the specific UI settings defined.
        /// </summary>
        /// <param name="allowedEntryMethods">Allowed Entry Methods.</param>
        /// <param name="transactionType">Transaction Type.</param>
        /// <param name="isCscSupported">Is CSC Supported.</param>
        /// <param name="laneContext">Request information about the current request.</param>
        /// <param name="isCreditOnly">isCreditOnly.</param>
        /// <returns>An task object for managing the task status.</returns>
        public static Task<CardData> GetCardDataAsync(
            CardDataEntryMethods allowedEntryMethods,
            TransactionType transactionType,
            bool isCscSupported,
            ILaneContext laneContext, bool isCreditOnly = false)
        {
            return GetCardDataAsync(
                allowedEntryMethods: allowedEntryMethods,
                transactionType: transactionType,
                purchaseAmount: 0.00M,
                isCscSupported: isCscSupported,
                laneContext: laneContext,
                displayTransactionAmount: false,
                requestedCashbackAmount: 0.0M,
                isDebitAllowed: null,
                isCreditOnly: isCreditOnly,
                AllowedPaymentTypes: null);
        }

        /// <summary>
        /// Gets the card data for tender payment types allowed for the specific UI settings defined.
        /// </summary>
        /// <param name="allowedEntryMethods">Allowed Entry Methods.</param>
        /// <param name="transactionType">Transaction Type.</param>
        /// <param name="purchaseAmount">Purchase amount.</param>
        /// <param name="isCscSupported">Is CSC Supported.</param>
        /// <param name="laneContext">Request information about the current request.</param>
        /// <param name="displayTransactionAmount">Display the transaction amount?</param>
        /// <param name="requestedCashbackAmount">Requested Cashback Amount.</param>
        /// <param name="isCreditOnly">isCreditOnly</param>
        /// <param name="isDebitAllowed">Is Debit (acquirer supports it)?</param>
        /// <param name="cardRetryCount">in case of fallback number of retries.</param>
        /// <param name="AllowedPaymentTypes">List of allowed payment types</param>
        /// <returns>An task object for managing the task status.</returns>
        public static async Task<CardData> GetCardDataAsync(
            CardDataEntryMethods allowedEntryMethods,
            TransactionType transactionType,
            decimal purchaseAmount,
            bool isCscSupported,
            ILaneContext laneContext,
            bool displayTransactionAmount,
            decimal requestedCashbackAmount,
            bool? isDebitAllowed,
            bool isCreditOnly,
            PaymentType[] AllowedPaymentTypes,
            int cardRetryCount = 0)
        {
            string prompt;
            var promptMessages = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);

            // Both branches choose the prompt the same way. The token branch differs only in the
            // amount adjustment below.
            if (transactionType == TransactionType.AddCard || transactionType == TransactionType.CreateToken)
            {
                // Chip or contactless wins over swipe. For example, Chip|Swiped gets the
                // insert/slide/tap prompt, and only a swipe-only set gets insert/slide.
                if ((allowedEntryMethods & CardDataEntryMethods.ContactIcc) != 0 || (allowedEntryMethods & CardDataEntryMethods.ContactlessIcc) != 0)
                {
                    prompt = promptMessages.InsertOrSlideOrTapCard;
                }
                else if ((allowedEntryMethods & CardDataEntryMethods.Swiped) != 0)
                {
                    prompt = promptMessages.InsertOrSlideCard;
                }
                else
                {
                    prompt = promptMessages.EnterCard;
                }

                // Token creation and add-card may pass a zero amount. It is raised to 0.01 so the
                // card read receives a non-zero purchase amount, while any non-zero amount is kept
                // as given.
                purchaseAmount = (purchaseAmount == 0.00M) ? 0.01M : purchaseAmount;
            }
            else
            {
                if ((allowedEntryMethods & CardDataEntryMethods.ContactIcc) != 0 || (allowedEntryMethods & CardDataEntryMethods.ContactlessIcc) != 0)
                {
                    prompt = promptMessages.InsertOrSlideOrTapCard;
                }
                else if ((allowedEntryMethods & CardDataEntryMethods.Swiped) != 0)
                {
                    prompt = promptMessages.InsertOrSlideCard;
                }
                else
                {
                    prompt = promptMessages.EnterCard;
                }
            }

            var beginningEventArgs = new GetKeyedCardEntryBeginningEventArgs(BeginningEventAction.Start)
            {
                Prompt = prompt,
                AllowedEntryMethods = allowedEntryMethods,
                TransactionType = transactionType,
                PurchaseAmount = purchaseAmount,
                ExpirationDatePrompt = promptMessages.EnterExpirationData,
                SecurityCodePrompt = isCscSupported ? promptMessages.EnterCsc : null,
                KeyedPrompt = promptMessages.EnterKeyedCard,
                DisplayTransactionAmount = displayTransactionAmount,
                UserInputTimeout = new UserConfigurableTimeout().GetInputTimeout(laneContext.Config.PinPad.UserInputTimeout, laneContext.Config.PinPad.IsUnattended),
                CardReadTimeout = new UserConfigurableTimeout().GetCardReadTimeout(laneContext.Config.PinPad.CardReadTimeout, new UserConfigurableTimeout().GetInputTimeout(laneContext.Config.PinPad.UserInputTimeout, laneContext.Config.PinPad.IsUnattended)),
                RequestedCashbackAmount = requestedCashbackAmount,
                QuickChipEnabled = laneContext.Config.Application.QuickChip,
                AllowDebit = isDebitAllowed,
                IsCreditOnly = isCreditOnly,
                AllowedPaymentTypes = AllowedPaymentTypes,
                UnSupportedPaymentTypeMessage = promptMessages.UnSupportedPaymentType,
                IsDisplayCustomAidScreen = laneContext.Config.PinPad.IsDisplayCustomAidScreen,
                IsDebitRefundSupported = laneContext.Config.Transaction.IsDebitRefundSupported,
                IsDebitSupported = laneContext.Config.Transaction.IsDebitSupported,
                IsFullRefundEnabled = laneContext.PinPad.CanDoFullRefund,
                IsPreReadTransaction = laneContext.QuickChipData?.PreRead == true,
                IsCanadaProcessor = laneContext.Config.Host.Processor == ProcessorName.Chase_Canada,
                LanguageCode = laneContext.Config.Application.Language,
                IsEmvFallback = laneContext.Config.Transaction.IsEmvSupported && allowedEntryMethods != CardDataEntryMethods.Keyed
                    && (laneContext.Config.PinPad.IsContactlessEmvEntryAllowed || laneContext.Config.PinPad.IsContactlessMsdEntryAllowed)
                    && (allowedEntryMethods & CardDataEntryMethods.Swiped) == 0,
                CardRetryCount = cardRetryCount,
                IsContactlessEmvEntryAllowed = laneContext.Config.PinPad.IsContactlessEmvEntryAllowed,
                TerminalCapability = laneContext.Config.Emv?.TerminalCapability,
                IsFleetEnabled = laneContext.Config.Transaction.IsFleetSupported,
                IsTokenCreateRequest = transactionType == TransactionType.AddCard || transactionType == TransactionType.CreateToken,
                ProcessorName = laneContext.Config.Host.Processor
            };

            // The simulated device gets the card input type it was configured with, which drives
            // the scripted card read.
            if (laneContext.PinPad is BaseNullPinPad)
            {
                var nullPinPad = (BaseNullPinPad)laneContext.PinPad;

                beginningEventArgs.NullPinPadGetCardEntryBeginningEventArgs = new NullPinPadGetCardEntryBeginningEventArgs { NullPinPadCardInputType = nullPinPad.PinPadCardInputType };
            }

            return await laneContext.PinPad.GetCardEntryAsync(beginningEventArgs).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the security code entered on the PIN pad.
        /// </summary>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status.</returns>
        public static async Task<SecurityCodeData> GetCardSecurityCodeAsync(ILaneContext laneContext)
        {
            var beginningEventArgs = new GetSecurityCodeEntryBeginningEventArgs(BeginningEventAction.Start);

            if (laneContext.PinPad is BaseNullPinPad)
            {
                var nullPinPad = (BaseNullPinPad)laneContext.PinPad;

                // The simulated device returns its configured security code and reason for
                // absence.
                beginningEventArgs.NullPinPadGetSecurityCodeEntryBeginningEventArgs = new NullPinPadGetSecurityCodeEntryBeginningEventArgs
                {
                    EnteredSecurityCode = nullPinPad.SecurityCode,
                    NotPresentReason = nullPinPad.NotPresentReason
                };
            }

            return await laneContext.PinPad.GetSecurityCodeEntryAsync(beginningEventArgs).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets if cashback is wanted.
        /// </summary>
        /// <param name="cashbackOptions">Cashback options.</param>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status that returns an integer based on if cashback is wanted.</returns>
        public static async Task<int> GetWantCashbackAsync(CashbackOptionsDto cashbackOptions, ILaneContext laneContext)
        {
            // Return codes: 2 means the device cannot do cashback and nobody was asked, 1 means
            // yes, 0 means no.
            const int DidNotPromptUser = 2;

            Log.Debug("Cashback is allowed. Prompting user if they want cashback.", laneContext);

            if (!laneContext.PinPad.CanDoCashbackSelection && !laneContext.PinPad.CanDoCashbackEntry)
            {
                return DidNotPromptUser;
            }

            var beginningEventArgs = new GetWantCashbackBeginningEventArgs(BeginningEventAction.Start)
            {
                Action = BeginningEventAction.Start,
                Prompt = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo).WantCashback
            };

            if (laneContext.PinPad is BaseNullPinPad)
            {
                var nullPinPad = laneContext.PinPad as BaseNullPinPad;

                beginningEventArgs.NullPinPadGetWantCashbackBeginningEventArgs = new NullPinPadGetWantCashbackBeginningEventArgs { WantCashback = nullPinPad.WantCashback };
            }

            return await laneContext.PinPad.GetWantCashbackAsync(beginningEventArgs).ConfigureAwait(false) ? 1 : 0;
        }

        /// <summary>
        /// Gets if cashback is wanted for Standard Path Transaction.
        /// </summary>
        /// <param name="cashbackOptions">Cashback options.</param>
        /// <param name="laneContext">Information about the current request.</param>
        /// <param name="totalAmount">Total amount of the transaction being processed.</param>
        /// <returns>An task object for managing the task status that returns an integer based on if cashback is wanted.</returns>
        public static async Task<int> GetStandardWantCashbackAsync(CashbackOptionsDto cashbackOptions, ILaneContext laneContext, decimal totalAmount)
        {
            // The return codes match GetWantCashbackAsync: 2 means not prompted, 1 means yes, 0
            // means no.
            const int DidNotPromptUser = 2;

            Log.Debug("Cashback is allowed. Prompting user if they want cashback.", laneContext);

            if (!laneContext.PinPad.CanDoCashbackSelection && !laneContext.PinPad.CanDoCashbackEntry)
            {
                return DidNotPromptUser;
            }

            //Render Total amount along with cashback confirmation screen.
            string PromptMessage = string.Empty;
            // A zero or negative total shows only the cashback question, without the amount line.
            if(totalAmount > 0)
            {
                // The currency comes from the transaction settings, not the device culture. The
                // group separator is removed, so 1234.50 is shown without a thousands separator,
                // such as 1234.50 with the currency symbol.
                var numberFormatInfo = CultureInfoUtility.Create(laneContext.Config.Transaction.CurrencyCode, LanguageCode.English).NumberFormat;
                numberFormatInfo.CurrencyGroupSeparator = string.Empty;
                PromptMessage = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo).ConfirmTotalAmount + " " + totalAmount.ToString("C", numberFormatInfo) + "\n" + new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo).WantCashback;
            }
            else
            {
                PromptMessage = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo).WantCashback;
            }

            var beginningEventArgs = new GetWantCashbackBeginningEventArgs(BeginningEventAction.Start)
            {
                Action = BeginningEventAction.Start,
                Prompt = PromptMessage               
            };

            if (laneContext.PinPad is BaseNullPinPad)
            {
                var nullPinPad = laneContext.PinPad as BaseNullPinPad;

                beginningEventArgs.NullPinPadGetWantCashbackBeginningEventArgs = new NullPinPadGetWantCashbackBeginningEventArgs { WantCashback = nullPinPad.WantCashback };
            }

            return await laneContext.PinPad.GetWantCashbackAsync(beginningEventArgs).ConfigureAwait(false) ? 1 : 0;
        }

        /// <summary>
        /// Gets the cashback amount from user.
        /// </summary>
        /// <param name="cashbackOptions">Cashback options.</param>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status that returns the cashback amount.</returns>
        public static async Task<decimal> GetCashbackAmountAsync(CashbackOptionsDto cashbackOptions, ILaneContext laneContext)
        {
            Log.Debug("Cashback was requested.", laneContext);

            return await GetCashbackSelectionAmountAsync(cashbackOptions, laneContext).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the postal code or AVS info entered on the PIN pad.
        /// </summary>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status.</returns>
        public static async Task<string> GetPostalBillingCodeAsync(ILaneContext laneContext)
        {
            Log.Debug("Getting postal code/AVS from PIN pad.", laneContext);

            var beginningEventArgs = new GetPostalCodeEntryBeginningEventArgs(BeginningEventAction.Start)
            {
                Prompt = (new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo)).EnterPostalCode,
                IsCanadaProcessor = laneContext.Config.Host.Processor == ProcessorName.Chase_Canada

            };

            // The postal code is scripted only for the simulated device. Real devices prompt the
            // customer.
            var nullPinPad = laneContext.PinPad as BaseNullPinPad;

            if (nullPinPad != null)
            {
                beginningEventArgs.NullPinPadGetPostalCodeEntryBeginningEventArgs = new NullPinPadGetPostalCodeEntryBeginningEventArgs
                {
                    EnteredPostalCode = nullPinPad.PostalCode
                };
            }

            return await laneContext.PinPad.GetPostalCodeEntryAsync(beginningEventArgs).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the tip amount from user.
        /// </summary>
        /// <param name="tipOptions">The tip options.</param>
        /// <param name="originalTransactionAmount">The original transaction amount.</param>
        /// <param name="laneContext">Information about the request lane.</param>
        /// <returns>An task object for managing the task status that returns the tip amount.</returns>
        public static async Task<decimal> GetTipAmountAsync(TipOptionsDto tipOptions, decimal originalTransactionAmount, ILaneContext laneContext)
        {
            decimal tipAmount = default(decimal);

            Log.Debug("Getting tip amount.", laneContext);

            // An empty selection list outside the cloud environment switches to typed tip entry.
            // This mutates the caller's options object, so the change persists beyond this call.
            if (string.IsNullOrWhiteSpace(tipOptions.TipSelections) && !EnvironmentUtility.IsCloud())
            {
                tipOptions.Prompt = true;
            }

            // A device that can neither select nor enter tips yields a tip of 0 without prompting.
            if (laneContext.PinPad.CanDoTipSelection || laneContext.PinPad.CanDoTipEntry)
            {
                Log.Debug("PIN pad can do tips.", laneContext);
                // The device language is set before any tip screen is shown, so the prompts appear
                // in the configured language.
                await SetLanguage(laneContext).ConfigureAwait(false);

                if (tipOptions.Prompt)
                {
                    tipAmount = await GetTipEntryAmountAsync(laneContext).ConfigureAwait(false);
                }
                else
                {
                    bool isNoneSelected = false;
                    bool isOtherSelected = false;

                    if (laneContext.PinPad.CanDoTipSelection)
                    {
                        TipSelectionResult result = await GetTipSelectionAmountAsync(tipOptions.TipSelections, originalTransactionAmount, laneContext).ConfigureAwait(false);
                        tipAmount = result.Amount;
                        isNoneSelected = result.NoneSelected;
                        isOtherSelected = result.OtherSelected;
                    }

                    // Manual entry follows selection only when the customer pressed Other: zero
                    // amount, None not forced, and Other flagged. Choosing None or a real amount
                    // ends here.
                    if (tipAmount == 0 && laneContext.PinPad.CanDoTipEntry && !isNoneSelected && isOtherSelected)
                    {
                        tipAmount = await GetTipEntryAmountAsync(laneContext).ConfigureAwait(false);
                    }
                }
            }

            return tipAmount;
        }

        /// <summary>
        /// Resets the PIN pad.
        /// </summary>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status.</returns>
        public static Task ResetPinPadAsync(ILaneContext laneContext)
        {
            Log.Debug("Resetting PIN pad.", laneContext);

            return laneContext.PinPad.ResetAsync();
        }

        /// <summary>
        /// Shows a transaction status message on the PIN pad.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status.</returns>
        public static async Task ShowPinPadMessageAsync(this string message, ILaneContext laneContext)
        {
            if (laneContext.PinPad != null)
            {
                await laneContext.PinPad.WaitAsync(new WaitBeginningEventArgs(BeginningEventAction.Start)
                {
                    Prompt = message
                }).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Checks if a card is inserted on the PIN pad.
        /// </summary>
        /// <param name="laneContext">Information about the request context.</param>
        /// <returns>True if a card is inserted; otherwise, false.</returns>
        public static async Task<bool> CheckIfACardIsInsertedAsync(ILaneContext laneContext)
        {
            Log.Debug("Checking if a card is inserted on PIN pad.", laneContext);
            return await laneContext.PinPad.CheckIfACardIsInsertedAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Check if Card Removed.
        /// </summary>
        /// <param name="laneContext">Information about the request context.</param>
        /// <returns>True if a card removed; otherwise, false.</returns>
        public static async Task<bool> WaitToRemoveCardAsync(ILaneContext laneContext)
        {
            return await laneContext.PinPad.WaitToRemoveCardAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Check Card Removed.
        /// </summary>
        /// <param name="laneContext">Information about the request context.</param>
        /// <returns>True if a card removed; otherwise, false.</returns>
        public static async Task<bool> RemoveCardAsync(ILaneContext laneContext)
        {
            return await laneContext.PinPad.RemoveCardAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the signature data from the PIN pad.
        /// </summary>
        /// <param name="laneContext">Information about the request.</param>
        /// <param name="getSignatureEntryBeginningEventArgs">Event args for the pin pad GetSignatureEntryAsync API call.</param>
        /// <returns>An task object for managing the task status that returns the signature data.</returns>
        public static async Task<SignatureData> GetSignatureDataAsync(ILaneContext laneContext, GetSignatureEntryBeginningEventArgs getSignatureEntryBeginningEventArgs)
        {
            getSignatureEntryBeginningEventArgs = getSignatureEntryBeginningEventArgs ?? new GetSignatureEntryBeginningEventArgs(BeginningEventAction.Ignore);
            // A missing argument is treated as Ignore. Anything other than Start returns a
            // one-byte placeholder signature without touching the device.
            if (getSignatureEntryBeginningEventArgs.Action != BeginningEventAction.Start)
            {
                return new SignatureData(SignatureFormat.TopazSigString, new byte[] { 0x0 });
            }

            return await laneContext.PinPad.GetSignatureEntryAsync(getSignatureEntryBeginningEventArgs).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the amount for cashback.
        /// </summary>
        /// <param name="cashbackOptions">Cashback options.</param>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status that returns the cashback amount.</returns>
        private static async Task<decimal> GetCashbackSelectionAmountAsync(CashbackOptionsDto cashbackOptions, ILaneContext laneContext)
        {
            Log.Debug("PIN pad supports cashback via selection.", laneContext);

            List<int> suggestedCashbackAmounts = new List<int>();
            bool other = false;

            if (!string.IsNullOrWhiteSpace(cashbackOptions.SelectionAmounts))
            {
                // Entries are compared exactly as split, without trimming. "Other" in any case
                // enables the Other button, and only positive whole numbers become choices.
                foreach (string suggestedCashbackAmount in cashbackOptions.SelectionAmounts.Split(','))
                {
                    if (suggestedCashbackAmount.Equals("other", StringComparison.OrdinalIgnoreCase))
                    {
                        other = true;
                    }
                    else
                    {
                        int cashbackAmount;

                        if (int.TryParse(suggestedCashbackAmount, out cashbackAmount) && cashbackAmount > 0)
                        {
                            suggestedCashbackAmounts.Add(cashbackAmount);
                        }
                    }
                }
            }

            int amountIncrement = 1;
            int maximumAmount = 0;

            // Without manual-entry options, the increment is 1 and the maximum is 0.
            if (cashbackOptions.ManualEntry != null)
            {
                amountIncrement = cashbackOptions.ManualEntry.AmountIncrement;
                maximumAmount = cashbackOptions.ManualEntry.MaximumAmount;
            }

            PinPadPromptMessagesLocalized promptMessages = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);

            var args = new GetCashbackSelectionBeginningEventArgs(BeginningEventAction.Start)
            {
                Prompt = promptMessages.SelectCashbackAmount,
                DisplayOtherButton = other,
                OtherButtonText = "Other",
                Amounts = suggestedCashbackAmounts.ToArray(),
                MaximumAmount = maximumAmount,
                AmountIncrement = amountIncrement,
                CashbackEntryPrompt = string.Format(promptMessages.EnterCashbackAmount, amountIncrement)
            };

            if (laneContext.PinPad is BaseNullPinPad)
            {
                var nullPinPad = (BaseNullPinPad)laneContext.PinPad;

                // On the test device, a configured cashback amount that is not among the choices
                // selects the first button. The same amount is also supplied for manual entry.
                int selectedAmountIndex = suggestedCashbackAmounts.IndexOf((int)nullPinPad.CashbackAmount);
                if (selectedAmountIndex < 0)
                {
                    selectedAmountIndex = 0;
                }

                args.NullPinPadGetCashbackSelectionBeginningEventArgs = new NullPinPadGetCashbackSelectionBeginningEventArgs
                {
                    SelectedAmountIndex = selectedAmountIndex
                };

                args.NullPinPadGetCashbackEntryBeginningEventArgs = new NullPinPadGetCashbackEntryBeginningEventArgs { EnteredAmount = nullPinPad.CashbackAmount };
            }

            decimal cashback = 0.0M;

            // Selection is used only when the device supports it and at least one amount is
            // configured. Otherwise manual entry is tried, and if that is also unavailable the
            // cashback is 0.
            if (laneContext.PinPad.CanDoCashbackSelection && suggestedCashbackAmounts.Count > 0)
            {
                Log.Debug("Cashback selection amounts were configured.", laneContext);
                cashback = await laneContext.PinPad.GetCashbackSelectionAsync(args).ConfigureAwait(false);
            }
            else if (laneContext.PinPad.CanDoCashbackEntry)
            {
                Log.Debug("Cashback must be manually entered.", laneContext);
                cashback = await laneContext.PinPad.GetCashbackEntryAsync(args).ConfigureAwait(false);
            }
            else
            {
                Log.Debug(
                    string.Format(
                        "Unable to do cashback. PIN pad can do cashback selection: {0}. Number of configured selections: {1}. PIN pad can do cashback manual entry: {2}.",
                        laneContext.PinPad.CanDoCashbackSelection,
                        suggestedCashbackAmounts.Count,
                        laneContext.PinPad.CanDoCashbackEntry),
                    laneContext);
            }

            return cashback;
        }

        /// <summary>
        /// Gets tip amount via manual entry.
        /// </summary>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status that returns the tip amount.</returns>
        private static Task<decimal> GetTipEntryAmountAsync(ILaneContext laneContext)
        {
            Log.Debug("PIN pad supports tip via manual entry.", laneContext);

            var beginningEventArgs = new GetTipEntryBeginningEventArgs(BeginningEventAction.Start)
            {
                Prompt = (new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo)).EnterTipAmount,
                LanguageCode = laneContext.Config.Application.Language
            };

            if (laneContext.PinPad is BaseNullPinPad)
            {
                var nullPinPad = laneContext.PinPad as BaseNullPinPad;

                beginningEventArgs.NullPinPadGetTipEntryBeginningEventArgs = new NullPinPadGetTipEntryBeginningEventArgs { EnteredAmount = nullPinPad.TipAmount };
            }

            return laneContext.PinPad.GetTipEntryAsync(beginningEventArgs);
        }

        /// <summary>
        /// Gets tip amount via selection.
        /// </summary>
        /// <param name="tipSelections">Delimited list of tip amounts.</param>
        /// <param name="originalTransactionAmount">The new transaction amount for partial approval.</param>
        /// <param name="laneContext">Information about the current request.</param>
        /// <returns>An task object for managing the task status that returns the tip amount.</returns>
        private static async Task<TipSelectionResult> GetTipSelectionAmountAsync(string tipSelections, decimal originalTransactionAmount, ILaneContext laneContext)
        {
            Log.Debug("PIN pad supports tip via selection.", laneContext);
            TipSelectionResult result = new TipSelectionResult();
            decimal tipAmount = 0.0M;
            var suggestedTipAmounts = new List<decimal>();
            var suggestedTipPercentages = new List<int>();
            bool showNone = false;
            bool showOther = false;

            if (!string.IsNullOrWhiteSpace(tipSelections))
            {
                bool isPercentTip = false;

                // Determine type of suggested tips provided
                string[] tipString = tipSelections.Split(',');
                // If any one entry contains '%', every numeric entry is treated as a percentage.
                // For example, "15%,20,none" offers 15% and 20% of the amount, not 20 currency
                // units.
                foreach (string sel in tipString)
                {
                    var trimedEntry = sel.Trim();
                    if (trimedEntry.Contains("%"))
                    {
                        isPercentTip = true;
                    }
                }

                foreach (string suggestedTipSelection in tipString)
                {
                    string suggestedTipTrimed = suggestedTipSelection.Trim();

                    if (suggestedTipTrimed.Equals("none", StringComparison.OrdinalIgnoreCase))
                    {
                        showNone = true;
                    }
                    else if (suggestedTipTrimed.Equals("other", StringComparison.OrdinalIgnoreCase))
                    {
                        showOther = true;
                    }
                    else
                    {
                        decimal suggestedTipAmount = 0;

                        int suggestedAmount = -1;
                        bool allowzeroTip = false;
                        // Calculate suggested tip amount based on percentage or actual amount
                        if (isPercentTip)
                        {
                            // Only whole-number percentages parse. An entry such as "12.5%" fails
                            // TryParse, so its tip stays 0 and, after rounding, a 0.00 choice is
                            // offered.
                            if (int.TryParse(suggestedTipTrimed.Replace("%", string.Empty), out suggestedAmount))
                            {
                                // Worked example: 18% of 33.33 is 0.18 * 33.33 = 5.9994, which the
                                // rounding below turns into 6.00. A zero transaction amount makes
                                // every percentage 0.
                                suggestedTipAmount = (decimal)suggestedAmount / 100 * originalTransactionAmount;
                                if (suggestedTipAmount == 0)
                                {
                                    allowzeroTip = true;
                                }
                            }
                        }
                        else
                        {
                            // A failed parse leaves 0, so an unreadable fixed entry becomes a 0.00
                            // choice. A negative fixed entry parses but fails the check below and
                            // is dropped.
                            decimal.TryParse(suggestedTipTrimed, out suggestedTipAmount);
                        }

                        if (allowzeroTip || suggestedTipAmount >= 0)
                        {
                            // Rounding to cents happens before the duplicate check. For example,
                            // 15% and 16% of 1.00 round to 0.15 and 0.16 and stay distinct, while
                            // values that round alike collapse into one button.
                            suggestedTipAmount = Math.Round(suggestedTipAmount, 2, MidpointRounding.AwayFromZero);

                            // Amounts and percentages are only added together here, so the two
                            // arrays stay index-aligned for the device. The first percentage that
                            // produces a given amount wins.
                            if (!suggestedTipAmounts.Contains(suggestedTipAmount))
                            {
                                suggestedTipAmounts.Add(suggestedTipAmount);
                                if (isPercentTip)
                                    suggestedTipPercentages.Add(suggestedAmount);
                            }
                        }
                    }
                }
            }

            if (suggestedTipAmounts.Count > 0)
            {
                Log.Debug("Tip selection amounts were configured.", laneContext);

                // A device that cannot take typed tips has no way out through Other. The None
                // button is forced on so the customer can always decline.
                if (!laneContext.PinPad.CanDoTipEntry)
                {
                    showNone = true;
                }

                PinPadPromptMessagesLocalized promptMessages = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);
                var tipSelEvent = new GetTipSelectionBeginningEventArgs(BeginningEventAction.Start)
                {
                    Prompt = GetTipSelectionVerbose(laneContext, originalTransactionAmount),
                    NoneButtonText = showNone ? promptMessages.NoneButtonText : String.Empty,
                    OtherButtonText = (showOther || (!showOther && !showNone)) ? promptMessages.OtherButtonText : String.Empty,
                    Amounts = suggestedTipAmounts.ToArray(),
                    Percentages = suggestedTipPercentages.ToArray()
                };

                if (laneContext.PinPad is BaseNullPinPad nullPinPad)
                {
                    tipSelEvent.NullPinPadGetTipSelectionBeginningEventArgs = new NullPinPadGetTipSelectionBeginningEventArgs
                    {
                        SelectedAmountIndex = suggestedTipAmounts.IndexOf(nullPinPad.TipAmount)
                    };
                    // On the test device, a configured tip that is not among the offered amounts
                    // falls back to the first button instead of an invalid index.
                    if (tipSelEvent.NullPinPadGetTipSelectionBeginningEventArgs.SelectedAmountIndex < 0)
                    {
                        tipSelEvent.NullPinPadGetTipSelectionBeginningEventArgs.SelectedAmountIndex = 0;
                    }
                }

                tipAmount = await laneContext.PinPad.GetTipSelectionAsync(tipSelEvent).ConfigureAwait(false);
            }
            else
            {
                // With no amounts configured, nothing is shown. NoneSelected therefore ends up
                // false and tipAmount stays 0.
                showNone = false;
                Log.Debug("No tip selection amounts were configured.", laneContext);
            }

            // Value -99 means the Other button was pressed so invoke manual tip entry instead of Tip Selection
            if (tipAmount == -99m)
            {
                // The device reports a press of the Other button as -99 rather than as an amount.
                // It is turned into "Other selected" with a zero amount so that GetTipAmountAsync
                // goes on to manual entry. Without this, -99 would be returned as the tip.
                result.NoneSelected = false;
                result.OtherSelected = true;
                tipAmount = 0;
            }
            else
            {
                // NoneSelected reflects whether the None button was offered, not which button was
                // pressed. GetTipAmountAsync uses it only to skip manual entry.
                result.NoneSelected = showNone;
            }

            result.Amount = tipAmount;
            return result;
        }

        public static async Task ThrowIfManualEntryNotAllowed(bool invokeManualEntry, ILaneContext laneContext)
        {
            // Nothing happens when manual entry is not requested or the device supports keyed
            // entry.
            if (invokeManualEntry && !laneContext.PinPad.CanDoKeyedCardEntry)
            {
                // Order matters: the message is shown for 3 seconds, then the device is reset, and
                // only then is the exception thrown, so the device is idle when the caller handles
                // the error.
                await DisplayTimedMessageAsync(new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo).ManualEntryNotAllowed, true, laneContext, 3000);
                await laneContext.PinPad.ResetAsync().ConfigureAwait(false);

                throw new PinPadException(PinPadErrorCode.Error, ExceptionMessages.ManualEntryNotSupported);
            }
        }

        private static string GetTipSelectionVerbose(ILaneContext laneContext, decimal originalTransactionAmount)
        {
            PinPadPromptMessagesLocalized promptMessages = new PinPadPromptMessagesLocalized(laneContext.PinPad.CultureInfo);

            // The quick chip flow uses a prompt without the amount.
            if (laneContext.QuickChipData != null && laneContext.QuickChipData.QuickChip)
            {
                return promptMessages.SelectTipAmountVerbose;
            }
            else
            {
                // The amount is formatted as in the cashback prompt: transaction currency, no
                // group separator.
                var numberFormatInfo = CultureInfoUtility.Create(laneContext.Config.Transaction.CurrencyCode, LanguageCode.English).NumberFormat;
                numberFormatInfo.CurrencyGroupSeparator = string.Empty;

                // Models whose name contains "vx805", in any case, use their own prompt format.
                if (!string.IsNullOrEmpty(laneContext.PinPad.Model) && laneContext.PinPad.Model.ToLower().Contains("vx805"))
                {
                    return string.Format(promptMessages.SelectTipVx805, originalTransactionAmount.ToString("C", numberFormatInfo));
                }
                else
                {
                    // The localized text contains a literal backslash-n. It is replaced with a
                    // real line break before the amount is inserted.
                    return string.Format(promptMessages.SelectTipWithActualAmount.Replace("\\n", Environment.NewLine), originalTransactionAmount.ToString("C", numberFormatInfo));
                }
            }
        }
    }
}
