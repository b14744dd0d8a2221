/*
 * Walks a card sale through PIN pad prompts that confirm its original amount, tip, convenience fee
 * and total. ExecuteAsync hands the shared data object to ConfirmAmountsAsync, which first checks
 * whether the pad can prompt at all; if it cannot, the amounts are only logged. Otherwise the
 * private steps run one after another on the same data: the tip step may write TipAmount, and the
 * final step reads TotalAmount. A declined prompt in any step throws a PinPadException with the
 * Cancelled code, which stops the remaining steps.
 */
using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Resources;
using TriPos.PinPads.Exceptions;
using TriPos.Pipeline.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    public class ConfirmSaleAmountsOperation : Operation<IConfirmSaleAmountsDto>
    {
        /// <summary>
        /// Returns the task from ConfirmAmountsAsync without awaiting it, so any cancellation
        /// exception reaches the caller through that task.
        /// </summary>
        public override Task ExecuteAsync(IConfirmSaleAmountsDto data)
        {
            Log.Trace(LogMessages.ConfirmAmounts, data);
            return ConfirmAmountsAsync(data);
        }

        /// <summary>
        /// The total step runs last so that it reads TotalAmount after the tip step may have
        /// replaced or zeroed TipAmount.
        /// </summary>
        internal async Task ConfirmAmountsAsync(IConfirmSaleAmountsDto data)
        {
            Log.Enter(data);
            Log.Trace("Confirming amounts", data);
            if (data == null)
            {
                throw new NullReferenceException($"Expected transaction data to exist on card sale process");
            }

            // When the pad cannot prompt, nothing is confirmed or changed, and the method returns
            // before the exit log.
            if (!PinPadCanDoConfirmations(data))
            {
                PopulateNonInteractiveTotalAmount(data);
                return;
            }

            Log.Trace($"Request Transaction Amount: {data.OriginalAmount}", data);

            await ConfirmOriginalTransactionAmountAsync(data);
            await ConfirmTipAmountAsync(data);
            await ConfirmConvenienceFeeAmountAsync(data);
            await ConfirmTotalAmountAsync(data);

            Log.Exit(data);
        }

        /// <summary>
        /// Prompts only when the fee is above zero and the lane's transaction config asks for fee
        /// confirmation. A confirmed fee leaves the data unchanged, and a declined fee cancels the
        /// sale.
        /// </summary>
        private async Task ConfirmConvenienceFeeAmountAsync(IConfirmSaleAmountsDto data)
        {
            if (data.ConvenienceFeeAmount <= 0 || !data.Lane.Config.Transaction.ConfirmConvenienceFeeAmount)
            {
                return;
            }

            Log.Trace($"There is a convenience fee: {data.ConvenienceFeeAmount}", data);
            var isConvenienceFeeConfirmed = await PinPadHelper.ConfirmAmountOnPinPadAsync(data.ConvenienceFeeAmount,
                PinPadPromptMessages.ConfirmConvenienceFeeAmount, data.Lane);
            if (isConvenienceFeeConfirmed)
            {
                Log.Trace("Adding convenience fee to the running total.", data);
            }
            else
            {
                Log.Trace("Transaction is being cancelled. The convenience fee was not confirmed.", data);
                throw new PinPadException(TriPos.PinPads.Exceptions.PinPadErrorCode.Cancelled,
                    "The convenience fee was not confirmed.");
            }
        }

        /// <summary>
        /// Whether this prompt runs depends on the request's ConfirmOriginalAmount flag, not on
        /// lane config. When the flag is false, the original amount is never shown.
        /// </summary>
        private async Task ConfirmOriginalTransactionAmountAsync(IConfirmSaleAmountsDto data)
        {
            if (!data.ConfirmOriginalAmount)
            {
                Log.Trace("Original transaction amount confirmation disabled.", data);
                return;
            }

            var isOriginalAmountConfirmed =
                await PinPadHelper.ConfirmAmountOnPinPadAsync(data.OriginalAmount, PinPadPromptMessages.ConfirmAmount, data.Lane);

            if (isOriginalAmountConfirmed)
            {
                Log.Trace("The original transaction amount was confirmed.", data);
            }
            else
            {
                Log.Trace("Transaction is being cancelled. The initial transaction amount was not confirmed.", data);
                throw new PinPadException(TriPos.PinPads.Exceptions.PinPadErrorCode.Cancelled,
                    "The initial transaction amount was not confirmed.");
            }
        }

        /// <summary>
        /// Handles three cases. If no tip is given (zero or less) and tips are allowed, the pad
        /// asks for one, and its answer replaces TipAmount, which may stay zero. If a tip is given
        /// and tips are allowed, the pad only confirms it, and a decline cancels the sale. If a tip
        /// is given but tips are not allowed, the tip is dropped without a prompt: a TipAmount of
        /// 5.00 becomes 0.
        /// </summary>
        private async Task ConfirmTipAmountAsync(IConfirmSaleAmountsDto data)
        {
            if (data.TipAmount <= 0)
            {
                //If tip was not passed in then prompt for it
                if (data.TipOptions.IsTipAllowed)
                {
                    data.TipAmount = await PinPadHelper.GetTipAmountAsync(data.TipOptions,
                        data.OriginalAmount, data.Lane);

                    if (data.TipAmount > 0)
                    {
                        Log.Trace($"Adding tip amount: {data.TipAmount}", data);
                    }
                }
                else
                {
                    Log.Trace("Configuration does not support tip.", data);
                }
            }
            else //if tip was passed in then just confirm that it is correct
            {
                if (data.TipOptions.IsTipAllowed)
                {
                    var isTipConfirmed =
                        await PinPadHelper.ConfirmAmountOnPinPadAsync(data.TipAmount, PinPadPromptMessages.ConfirmTipAmount,
                            data.Lane);

                    if (isTipConfirmed)
                    {
                        Log.Trace("Adding passed in tip to the running total.", data);
                    }
                    else
                    {
                        Log.Trace("Transaction is being cancelled. The passed in tip amount was not confirmed.", data);
                        throw new PinPadException(TriPos.PinPads.Exceptions.PinPadErrorCode.Cancelled,
                            "The passed in tip amount was not confirmed.");
                    }
                }
                //if tip was passed in but tip is not supported then set to zero
                else
                {
                    data.TipAmount = 0M;
                }
            }
        }

        /// <summary>
        /// The total is confirmed only when it differs from the original amount. For example, an
        /// original of 20.00 with a total of 20.00 skips the prompt, while a total of 23.00 must be
        /// confirmed, or the sale is cancelled.
        /// </summary>
        private async Task ConfirmTotalAmountAsync(IConfirmSaleAmountsDto data)
        {
            if (data.OriginalAmount != data.TotalAmount)
            {
                if (data.OriginalAmount != data.TotalAmount)
                {
                    Log.Trace(
                        $"The total does not match the original transaction amount. Total amount to be run: {data.TotalAmount}. Original amount: {data.OriginalAmount}",
                        data);
                }

                var isTotalConfirmed =
                    await PinPadHelper.ConfirmAmountOnPinPadAsync(data.TotalAmount, PinPadPromptMessages.ConfirmTotalAmount,
                        data.Lane);

                if (isTotalConfirmed)
                {
                    Log.Trace($"The running total was confirmed: {data.TotalAmount}", data);
                }
                else
                {
                    Log.Trace("Transaction is being cancelled. The total amount was not confirmed.", data);
                    throw new PinPadException(TriPos.PinPads.Exceptions.PinPadErrorCode.Cancelled,
                        "Total amount was not confirmed.");
                }
            }
            else
            {
                Log.Trace(
                    "The base transaction amount is the same as the total transaction amount.",
                    data);
            }
        }

        /// <summary>
        /// Checks each of the three conditions separately before combining them, so every failing
        /// reason is logged, not just the first. Confirmations need a connected pad, interactive
        /// mode and pad support for total confirmation.
        /// </summary>
        private bool PinPadCanDoConfirmations(IConfirmSaleAmountsDto data)
        {
            if (!data.Lane.PinPad.IsConnected)
            {
                Log.Trace("PIN pad is not connected.", data);
            }

            if (!data.IsPinPadInteractiveMode)
            {
                Log.Trace("PIN pad in not in interactive mode.", data);
            }

            if (!data.Lane.PinPad.CanDoTotalConfirmation)
            {
                Log.Trace("PIN pad cannot do total confirmations.", data);
            }

            return data.Lane.PinPad.IsConnected && data.IsPinPadInteractiveMode &&
                   data.Lane.PinPad.CanDoTotalConfirmation;
        }

        /// <summary>
        /// Only traces values and neither prompts nor alters TipAmount, so a tip passed in stays as
        /// given on this path. The tip line is logged only when tips are allowed.
        /// </summary>
        private void PopulateNonInteractiveTotalAmount(IConfirmSaleAmountsDto data)
        {
            Log.Trace("PIN pad is not initialized or not in an interactive mode - calculating total amount automatically",
                data);
            Log.Trace($@"Requested transaction amount: {data.OriginalAmount}", data);

            if (data.TipOptions.IsTipAllowed)
            {
                Log.Trace($@"Requested tip amount: {data.TipAmount}", data);
            }

            Log.Trace($@"Total amount to be run: {data.TotalAmount}", data);
        }
    }
}
