/*
 * Settles which EBT benefit, food stamp or cash benefit, a transaction uses, and may replace the
 * amount with the food stamp amount. Balance inquiries and pre-authorizations paid by EBT are set
 * to food stamp at once, with no prompt. Other transactions continue only if the PIN pad is
 * connected and in interactive mode. If the request already carries an EBT type, only the amount
 * rule runs. Otherwise the lane configuration picks the type, or the cardholder picks it on the
 * PIN pad when both types are supported.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Resources;
using TriPos.Shared.Common;
using TriPos.Shared.Logging;
using TriPos.Shared.Resources;

namespace TriPos.Pipeline.Pipelines.Operations
{
    //This operation will confirm whether pinpad is connected or not , if pinpad is connected
    //it will ask the user to select what type of EBT payment is required.
    public class EbtTypeOperation : Operation<IEbtTypeDto>
    {
        public override Task ExecuteAsync(IEbtTypeDto data)
        {
            Log.Debug(LogMessages.ConfirmEbtType, data);
            return ConfirmEbtTypeAsync(data);
        }

        private async Task ConfirmEbtTypeAsync(IEbtTypeDto data)
        {
            Log.Debug("Confirming Ebt type", data);
            if (data == null)
            {
                throw new System.NullReferenceException("Expected transaction data to exist on card sale process");
            }

            // This early exit comes before the PIN pad check, so these transaction types get
            // FoodStamp even with no PIN pad connected. They also return before the amount
            // replacement runs.
            if (data.TransactionType == TransactionType.BalanceInquiry || data.TransactionType == TransactionType.PreAuthorize)
            {
                if (data.PaymentType.Equals(PaymentType.Ebt))
                {
                    data.EbtType = EbtTypeSelection.FoodStamp;
                    return;
                }
            }

            // When the PIN pad cannot confirm, the method returns here. EbtType stays as it came
            // in, and OriginalAmount is not replaced.
            if (!PinPadCanDoConfirmations(data))
            {
                return;
            }

            if (data.PaymentType.Equals(PaymentType.Ebt))
            {
                // A type sent in the request is kept without prompting. Only the food stamp amount
                // rule then applies.
                if (data.EbtType.HasValue)
                {
                    ReplaceOriginalAmountWithFoodStampAmount(data);
                    return;
                }

                var promptsLocalized = new PinPadPromptMessagesLocalized(data.Lane.PinPad.CultureInfo);

                //at this point ebt type was not passed in the request message
                if (data.Lane.Config.Transaction.IsEbtFoodStampSupported && data.Lane.Config.Transaction.IsEbtCashBenefitSupported)
                {
                    var prompts = new List<string>
                    {
                        promptsLocalized.FoodStamp,
                        promptsLocalized.CashBenefit
                    };

                    var e = new GetSelectionBeginningEventArgs(BeginningEventAction.Requested) { Selections = prompts.ToArray(), Prompt = promptsLocalized.SelectCardType };
                    // The PIN pad returns the index of the chosen entry in the prompts list.
                    int ebtTypeIndex = await data.Lane.PinPad.GetSelectionAsync(e);

                    //convert integer index chosen to EBT type selection
                    data.EbtType = prompts[ebtTypeIndex] == promptsLocalized.CashBenefit
                        ? EbtTypeSelection.CashBenefit
                        : EbtTypeSelection.FoodStamp;

                    Log.Debug($"Requested Ebt type index: {data.EbtType}", data);
                }
                else if (data.Lane.Config.Transaction.IsEbtFoodStampSupported)
                {
                    data.EbtType = EbtTypeSelection.FoodStamp;
                }
                else if (data.Lane.Config.Transaction.IsEbtCashBenefitSupported)
                {
                    data.EbtType = EbtTypeSelection.CashBenefit;
                }
            }

            ReplaceOriginalAmountWithFoodStampAmount(data);
        }

        /// <summary>
        /// Worked example: with an EBT payment, EbtType FoodStamp, FoodStampAmount 12.50 and
        /// OriginalAmount 20.00, OriginalAmount becomes 12.50. When FoodStampAmount is 0 or the
        /// type is CashBenefit, the amount is left unchanged.
        /// </summary>
        private void ReplaceOriginalAmountWithFoodStampAmount(IEbtTypeDto data)
        {
            // If the EBT type is Food Stamps and the FoodStamp Amount is greater than 0
            // then replace the original amount with food stamp amount.
            if (data.PaymentType.Equals(PaymentType.Ebt))
            {
                if (data.EbtType == EbtTypeSelection.FoodStamp && data.FoodStampAmount > decimal.Zero)
                {
                    Log.Debug($"Request FoodStamp Amount: {data.FoodStampAmount}", data);
                    data.OriginalAmount = data.FoodStampAmount;
                }
            }
        }

        private bool PinPadCanDoConfirmations(IEbtTypeDto data)
        {
            if (!data.Lane.PinPad.IsConnected)
                Log.Debug("PIN pad is not connected.", data);

            if (!data.IsPinPadInteractiveMode)
                Log.Debug("PIN pad in not in interactive mode.", data);

            return data.Lane.PinPad.IsConnected && data.IsPinPadInteractiveMode;
        }
    }
}
