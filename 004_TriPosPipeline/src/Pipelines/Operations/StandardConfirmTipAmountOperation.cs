/*
 * Handles a tip step that can first ask the customer, yes or no, whether they want to leave a tip.
 * When the pad cannot do confirmations, it only logs the amounts already on the DTO. With no tip
 * passed in, the yes/no prompt appears only when tips are allowed, the lane allows tip prompts,
 * and TipSelections is non-empty. A "no" sets the tip to zero; a "yes", or a skipped prompt, leads
 * to tip amount entry. A positive passed-in tip must be confirmed, and declining throws a
 * Cancelled PinPadException. A passed-in tip is cleared to zero when tips are not allowed.
 */
using System;
using System.Threading.Tasks;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Logging;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Common;
using TriPos.Shared.Resources;
using System.Globalization;
using TriPos.Shared.Common;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class StandardConfirmTipAmountOperation : ConfirmAmountOperation<IStandardConfirmTipAmountDto>
    {
        private const string TransactionDataDoesNotExist = "Expected transaction data to exist on card sale process";
        private const string TipAmountNotConfirmed = "The passed in tip amount was not confirmed.";
        private const string TransactionIsBeingCancelled = "Transaction is being cancelled. ";

        public override Task ExecuteAsync(IStandardConfirmTipAmountDto data)
        {
            Log.Debug(LogMessages.ConfirmAmounts, data);

            return ConfirmTipAmountAsync(data);
        }

        internal async Task ConfirmTipAmountAsync(IStandardConfirmTipAmountDto data)
        {
            if (!PinPadCanDoConfirmations(data))
            {
                // Nothing is calculated here; the helper only logs the amounts as they stand on
                // data.
                PopulateNonInteractiveTotalAmount(data);
                return;
            }

            if (data.Lane.Config.Application.EnhancedLaneStatus)
            {
                data.Lane.LaneStatus = Common.LaneStatus.PromptingToConfirmTipAmount;
            }

            // A zero or negative tip means none was passed in, so the tip is gathered from the
            // customer and the confirmation below is skipped by the return.
            if (data.TipAmount <= decimal.Zero)
            {
                // This defaults to true so that when the yes/no prompt is skipped, the flow still
                // goes to tip entry, as long as tips are allowed.
                bool isTipAccepted = true;

                if (data.TipOptions.IsTipAllowed && data.Lane.Config.Transaction.IsTipPromptAllowed && !string.IsNullOrEmpty(data.TipOptions.TipSelections))
                {
                    // The number format comes from the lane's currency code with English, not from
                    // the pad culture, while the prompt wording is still localized by the pad's
                    // CultureInfo.
                    NumberFormatInfo numberFormatInfo =
                        CultureInfoUtility.Create(data.Lane.Config.Transaction.CurrencyCode, LanguageCode.English).NumberFormat;

                    // Clearing the group separator makes an amount like 1234.50 appear with no
                    // thousands separator in the prompt.
                    numberFormatInfo.CurrencyGroupSeparator = string.Empty;
                    // Literal backslash-n sequences in the localized text become real line breaks,
                    // and the original amount, formatted as currency, fills the placeholder.
                    GetYesNoBeginningEventArgs args = new GetYesNoBeginningEventArgs(BeginningEventAction.LeaveTip)
                    {
                        Prompt = string.Format(new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo)
                            .WantToLeaveTip.Replace(@"\n", Environment.NewLine), data.OriginalAmount.ToString("C", numberFormatInfo))
                    };

                    // The LeaveTip action tags the event, and the customer's answer replaces the
                    // default true.
                    isTipAccepted = await data.Lane.PinPad.GetYesNoAsync(args).ConfigureAwait(false);
                }

                // Tips being disallowed is checked first, so the yes/no answer is ignored and
                // TipAmount is left as it was.
                if (!data.TipOptions.IsTipAllowed)
                {
                    Log.Debug("Configuration does not support tip.", data);
                }
                else if (!isTipAccepted)
                {
                    // Setting zero also turns a negative incoming value into 0.
                    data.TipAmount = decimal.Zero;
                    Log.Debug("Tip denied by customer.", data);
                }
                else
                {
                    // Tip entry uses the tip options and original amount, and the result can be
                    // zero.
                    data.TipAmount = await PinPadHelper.GetTipAmountAsync(data.TipOptions, data.OriginalAmount, data.Lane).ConfigureAwait(false);
                    if (data.TipAmount > decimal.Zero)
                    {
                        Log.Debug($"Adding tip amount: {data.TipAmount}", data);
                    }
                }

                return;
            }

            if (data.TipOptions.IsTipAllowed)
            {
                if (await PinPadHelper.ConfirmAmountOnPinPadAsync(data.TipAmount, new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo).ConfirmTipAmount, data.Lane).ConfigureAwait(false))
                {
                    Log.Debug("Adding passed in tip to the running total.", data);
                }
                else
                {
                    Log.Debug("Transaction is being cancelled. The passed in tip amount was not confirmed.", data);
                    throw new PinPadException(PinPadErrorCode.Cancelled, TipAmountNotConfirmed);
                }
            }
            else
            {
                // Example: a passed-in tip of 2.00 with tips disallowed is dropped to 0 without
                // prompting.
                data.TipAmount = decimal.Zero;
            }
        }

        /// <summary>
        /// TipAmount is logged only when tips are allowed, and TotalAmount is read as already set
        /// rather than computed.
        /// </summary>
        private void PopulateNonInteractiveTotalAmount(IStandardConfirmTipAmountDto data)
        {            
            Log.Debug("PIN pad is not initialized or not in an interactive mode - calculating total amount automatically", data);
            Log.Debug("Requested transaction amount: " + data.OriginalAmount.ToString(), data);

            if (data.TipOptions.IsTipAllowed)
            {
                Log.Debug("Requested tip amount: " + data.TipAmount.ToString(), data);
            }

            Log.Debug("Total amount to be run: " + data.TotalAmount.ToString(), data);
        }
    }
}
