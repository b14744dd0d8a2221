/*
 * Asks the customer to confirm the requested transaction amount on the PIN pad, as one step that
 * reads and updates a shared transaction DTO. ExecuteAsync logs and hands off to
 * ConfirmOriginalAmountAsync. That method returns early when the base check says the pad cannot do
 * confirmations. Otherwise it may update the lane status, resolve the EBT type, and swap in the
 * food stamp amount for quick-chip EBT cash. It then prompts only when ConfirmOriginalAmount is
 * set. A declined prompt raises a PinPadException with the Cancelled code.
 */
using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;
using TriPos.Pipeline.Common;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class ConfirmOriginalAmountOperation : ConfirmAmountOperation<IConfirmOriginalAmountDto>
    {
        private const string InitialTransactionAmountNotConfirmed = "The initial transaction amount was not confirmed.";
        private const string TransactionIsBeingCancelled = "Transaction is being cancelled. ";

        public override Task ExecuteAsync(IConfirmOriginalAmountDto data)
        {
            Log.Debug(LogMessages.ConfirmAmounts, data);

            return ConfirmOriginalAmountAsync(data);
        }

        internal async Task ConfirmOriginalAmountAsync(IConfirmOriginalAmountDto data)
        {
            if (!PinPadCanDoConfirmations(data))
            {
                return;
            }

            Log.Debug($"Request Transaction Amount: {data.OriginalAmount}", data);
            if (data.Lane.Config.Application.EnhancedLaneStatus)
            {
                data.Lane.LaneStatus = LaneStatus.PromptingToConfirmAmount;
            }

            // An EbtType already on the request wins; the quick-chip value is used only when it is
            // null, and if both are null the EBT cash branch below cannot match.
            data.EbtType = data.EbtType ?? data.Lane.QuickChipData?.EbtType;
            // Example: an EBT cash quick-chip sale with FoodStampAmount 12.50 overwrites
            // OriginalAmount with 12.50, so the pad shows 12.50 and the new value stays on data.
            if (data.PaymentType.Equals(PaymentType.Ebt) && (data.EbtType == EbtTypeSelection.Cash) && (data.FoodStampAmount > 0))
            {
                // Missing QuickChipData counts as false, leaving OriginalAmount untouched.
                if (data.Lane.QuickChipData?.QuickChip ?? false)
                {
                    Log.Debug($"Request FoodStamp Amount: {data.FoodStampAmount}", data);
                    data.OriginalAmount = data.FoodStampAmount;
                }
            }
            if (data.ConfirmOriginalAmount)
            {
                // Only for the Moneris processor is the pad language set before the prompt.
                if (data.Lane.Config.Host.Processor == ProcessorName.Moneris)
                {
                    await PinPadHelper.SetLanguage(data.Lane).ConfigureAwait(false);
                }

                // The prompt text comes from the pad's CultureInfo, and a false result means the
                // customer declined.
                if (await PinPadHelper.ConfirmAmountOnPinPadAsync(data.OriginalAmount, new PinPads.Resources.PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo).ConfirmAmount, data.Lane)
                    .ConfigureAwait(false))
                {
                    Log.Debug("The original transaction amount was confirmed.", data);
                }
                else
                {
                    Log.Debug("Transaction is being cancelled. The initial transaction amount was not confirmed.", data);
                    throw new PinPadException(PinPads.Exceptions.PinPadErrorCode.Cancelled, InitialTransactionAmountNotConfirmed);
                }
            }
            else
            {
                Log.Debug("Original transaction amount confirmation disabled.", data);
            }
        }
    }
}
