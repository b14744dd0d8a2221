/*
 * Asks the pin pad for a billing postal code when quick chip is enabled, the payment is not gift
 * or private label, the pin pad supports postal entry and the AVS rule applies. This happens only
 * if no billing postal code is already present.
 */
using System;
using System.Threading.Tasks;

using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Pipelines.Operations
{
	/// <summary>
	/// Standard Zip Code entry Operation for the payment pipeline.
	/// </summary>
	public class StandardZipCodeOperation : Operation<IStandardZipCodeDto>
    {
        #region Implementation of Operation<IStandardZipCodeDto>
        /// <summary>
        /// Executes the standard CFlow Zip Code entry process.
        /// </summary>
        /// <param name="data">The zip code entry context to pass through this operation.</param>
        /// <returns>The task in which this operation is executed.</returns>
        public override async Task ExecuteAsync(IStandardZipCodeDto data)
        {
            await PromptForBillingZipCodeEntry(data).ConfigureAwait(false);
        }
#endregion

        private async Task PromptForBillingZipCodeEntry(IStandardZipCodeDto data)
        {
            var isKeyed = data.EntryMode == Shared.Models.TransactionDataEntryModeDto.Keyed;
            // Cloud reads the quick chip flag from the store configuration, converting it with
            // Convert.ToBoolean; otherwise it is read from the lane's application config.
            if (((EnvironmentUtility.IsCloud()
                    ? Convert.ToBoolean(data.CustomFlow.LaneContext.StoreConfiguration.QuickChipEnabled)
                    : data.Lane.Config.Application.QuickChip)
                && data.PaymentType != PaymentType.Gift && data.PaymentType != PaymentType.PrivateLabel) &&
                data.CustomFlow.LaneContext.PinPad.CanDoPostalCodeEntry && CreditAvsConditionIsSatisfied(data, isKeyed))
            {
                // An existing non-blank postal code is kept and no prompt is shown.
                if (string.IsNullOrWhiteSpace(data.Address?.BillingPostalCode))
                {
                    var postalCode = await PinPadHelper.GetPostalBillingCodeAsync(data.CustomFlow.LaneContext);

                    // Address is created on demand so the entered code has somewhere to go.
                    if (data.Address == null)
                    {
                        data.Address = new AddressDto();
                    }

                    data.Address.BillingPostalCode = postalCode;
                }
            }
        }

        private bool CreditAvsConditionIsSatisfied(IStandardZipCodeDto data, bool isKeyed)
        {
            // Always requires entry for every entry mode; Manual requires it only for keyed entry.
            // For example, Manual with swiped entry returns false.
            return (data.CustomFlow.LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.Always) ||
                (isKeyed &&
                   data.CustomFlow.LaneContext.Config.Transaction.CreditAvsEntryCondition == AvsEntryRequiredType.Manual);
        }
    }
}
