/*
 * Asks the customer to confirm the final total on the PIN pad when it differs from the original
 * amount. Three gates must all pass: the pad can do confirmations, and both the PinPad and
 * Transaction config flags enable the confirm-total screen. If any gate fails, the method returns
 * without doing anything. Equal amounts are only logged. A declined prompt throws a Cancelled
 * PinPadException whose message joins ErrorMessages.TransactionCancelled with the local text.
 */
using System.Threading.Tasks;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Common;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class ConfirmTotalAmountOperation : ConfirmAmountOperation<IConfirmTotalAmountDto>
    {
        private const string TotalAmountNotConfirmed = "Total amount was not confirmed.";
        private const string TransactionIsBeingCancelled = "Transaction is being cancelled. ";

        public override Task ExecuteAsync(IConfirmTotalAmountDto data)
        {
            Log.Debug(LogMessages.ConfirmAmounts, data);

            return ConfirmTotalAmountAsync(data);
        }

        internal async Task ConfirmTotalAmountAsync(IConfirmTotalAmountDto data)
        {
            if (!PinPadCanDoConfirmations(data) || !data.Lane.Config.PinPad.IsConfirmTotalAmountScreenDisplayed || !data.Lane.Config.Transaction.IsConfirmTotalAmountScreenDisplayed)
            {
                return;
            }

            if (data.Lane.Config.Application.EnhancedLaneStatus)
            {
                data.Lane.LaneStatus = Common.LaneStatus.PromptingToConfirmTotalAmount;
            }

            // Example: an original of 20.00 with a total of 23.00 after a tip prompts for 23.00,
            // while 20.00 and 20.00 skip the prompt.
            if (data.OriginalAmount != data.TotalAmount)
            {
                if (data.OriginalAmount != data.TotalAmount)
                {
                    Log.Debug($"The total does not match the original transaction amount. Total amount to be run: {data.TotalAmount}. Original amount: {data.OriginalAmount}", data);
                }

                // The pad shows TotalAmount, not OriginalAmount, with prompt text localized by the
                // pad's CultureInfo.
                if (await PinPadHelper.ConfirmAmountOnPinPadAsync(data.TotalAmount, new PinPads.Resources.PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo).ConfirmTotalAmount, data.Lane).ConfigureAwait(false))
                {
                    Log.Debug($"The running total was confirmed: {data.TotalAmount}", data);
                }
                else
                {
                    Log.Debug("Transaction is being cancelled. Total amount was not confirmed.", data);
                    // The message reads as the shared cancellation text, then " : ", then "Total
                    // amount was not confirmed.".
                    throw new PinPadException(PinPads.Exceptions.PinPadErrorCode.Cancelled, ErrorMessages.TransactionCancelled + " : " + TotalAmountNotConfirmed);
                }
            }
            else
            {
                Log.Debug("The base transaction amount is the same as the total transaction amount.", data);
            }
        }
    }
}
