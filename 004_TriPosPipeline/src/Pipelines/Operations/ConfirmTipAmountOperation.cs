/*
 * Handles the tip step on the PIN pad for a card transaction. When the pad cannot do
 * confirmations, it only logs the amounts already on the DTO. When the pad can, there are three
 * cases. With no tip passed in, the pad collects one if tips are allowed. A positive passed-in tip
 * must be confirmed by the customer, and declining throws a Cancelled PinPadException. A passed-in
 * tip is cleared to zero when tips are not allowed.
 */
using System.Threading.Tasks;
using TriPos.PinPads;
using TriPos.PinPads.Exceptions;
using TriPos.PinPads.Resources;
using TriPos.Shared.Logging;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Common;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class ConfirmTipAmountOperation : ConfirmAmountOperation<IConfirmTipAmountDto>
    {
        private const string TransactionDataDoesNotExist = "Expected transaction data to exist on card sale process";
        private const string TipAmountNotConfirmed = "The passed in tip amount was not confirmed.";
        private const string TransactionIsBeingCancelled = "Transaction is being cancelled. ";

        public override Task ExecuteAsync(IConfirmTipAmountDto data)
        {
            Log.Debug(LogMessages.ConfirmAmounts, data);

            return ConfirmTipAmountAsync(data);
        }

        internal async Task ConfirmTipAmountAsync(IConfirmTipAmountDto data)
        {
            if (!PinPadCanDoConfirmations(data))
            {
                // Nothing is calculated here; the helper below only logs OriginalAmount, TipAmount
                // and TotalAmount as they already are.
                PopulateNonInteractiveTotalAmount(data);
                return;
            }

            if (data.Lane.Config.Application.EnhancedLaneStatus)
            {
                data.Lane.LaneStatus = Common.LaneStatus.PromptingToConfirmTipAmount;
            }

            // A zero or negative tip means none was passed in; the early return means a tip
            // collected here is not also sent through the confirmation below.
            if (data.TipAmount <= decimal.Zero)
            {
                if (data.TipOptions.IsTipAllowed)
                {
                    // The entered tip overwrites TipAmount and may itself be zero when the
                    // customer adds none.
                    data.TipAmount = await PinPadHelper.GetTipAmountAsync(data.TipOptions, data.OriginalAmount, data.Lane).ConfigureAwait(false);
                    if (data.TipAmount > decimal.Zero)
                    {
                        Log.Debug($"Adding tip amount: {data.TipAmount}", data);
                    }
                }
                else
                {
                    Log.Debug("Configuration does not support tip.", data);
                }

                return;
            }

            // Reached only with a positive tip passed in by the caller.
            if (data.TipOptions.IsTipAllowed)
            {
                // The pad language is set before every tip confirmation, whatever the processor.
                await PinPadHelper.SetLanguage(data.Lane);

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
                // Example: a passed-in tip of 3.00 with tips disallowed becomes 0 without any
                // prompt.
                data.TipAmount = decimal.Zero;
            }
        }

        /// <summary>
        /// Reads TotalAmount from data rather than deriving it; the tip is logged only when tips
        /// are allowed.
        /// </summary>
        private void PopulateNonInteractiveTotalAmount(IConfirmTipAmountDto data)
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
