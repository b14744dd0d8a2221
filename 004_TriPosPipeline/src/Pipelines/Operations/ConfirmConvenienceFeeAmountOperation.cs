/*
 * Asks the customer to confirm a convenience fee on the PIN pad and cancels the transaction if
 * they refuse. ExecuteAsync logs the step and delegates to ConfirmConvenienceFeeAmountAsync. That
 * method uses the base class check to skip everything when the pad cannot confirm amounts, and
 * sets the lane status when enhanced status is on. It prompts only for a positive fee with
 * confirmation enabled in the transaction config.
 */
namespace TriPos.Pipeline.Pipelines.Operations
{
    using System.Threading.Tasks;
    using TriPos.PinPads.Exceptions;
    using TriPos.PinPads.Resources;
    using TriPos.Pipeline.Common;
    using TriPos.Pipeline.Pipelines.Dto;
    using TriPos.Shared.Logging;
    using TriPos.Shared.Resources;

    public class ConfirmConvenienceFeeAmountOperation : ConfirmAmountOperation<IConfirmConvenienceFeeAmountDto>
    {
        private const string ConvenienceFeeNotConfirmed = "The convenience fee was not confirmed.";
        private const string TransactionIsBeingCancelled = "Transaction is being cancelled. ";

        public override Task ExecuteAsync(IConfirmConvenienceFeeAmountDto data)
        {
            Log.Debug(LogMessages.ConfirmAmounts, data);
            return this.ConfirmConvenienceFeeAmountAsync(data);
        }

        /// <summary>
        /// Returns normally both when confirmation is skipped and when the fee is accepted; only a
        /// refusal throws. For example, a fee of 0 or ConfirmConvenienceFeeAmount set to false
        /// leaves the pad untouched.
        /// </summary>
        internal async Task ConfirmConvenienceFeeAmountAsync(IConfirmConvenienceFeeAmountDto data)
        {
            if (this.PinPadCanDoConfirmations(data) == false)
            {
                return;
            }

            if (data.Lane.Config.Application.EnhancedLaneStatus)
            {
                data.Lane.LaneStatus = LaneStatus.PromptingToConfirmConvenienceFeeAmount;
            }

            if (data.ConvenienceFeeAmount > 0 && data.Lane.Config.Transaction.ConfirmConvenienceFeeAmount)
            {
                Log.Debug($"There is a convenience fee: {data.ConvenienceFeeAmount}", data);
                string convenienceFeeMessage;
                // The model match is case-insensitive through ToUpper, and a null model selects
                // the standard prompt text.
                if (data.Lane.Config.PinPad.Model?.ToUpper().Contains("UX300") ?? false)
                {
                    convenienceFeeMessage = new PinPadPromptMessagesLocalized(
                            data.Lane.PinPad.CultureInfo).ConfirmConvenienceFeeAmountForUx;
                }
                else
                {
                    convenienceFeeMessage = new PinPadPromptMessagesLocalized(
                            data.Lane.PinPad.CultureInfo).ConfirmConvenienceFeeAmount;
                }

                var convenienceFeeConfirmed = await
                    PinPadHelper.ConfirmAmountOnPinPadAsync(
                        data.ConvenienceFeeAmount,
                        convenienceFeeMessage,
                        data.Lane).ConfigureAwait(false);

                // A refusal raises PinPadException with PinPadErrorCode.Cancelled after logging
                // the cancellation.
                if (convenienceFeeConfirmed == false)
                {
                    Log.Debug($"{TransactionIsBeingCancelled}{ConvenienceFeeNotConfirmed}", data);
                    throw new PinPadException(PinPadErrorCode.Cancelled, ConvenienceFeeNotConfirmed);
                }

                Log.Debug("Adding convenience fee to the running total.", data);
            }
        }
    }
}
