/*
 * Runs the dynamic currency conversion step for a transaction. When the lane uses the Express
 * processor with DCC enabled and there is no host response yet, host processing runs first. A host
 * response whose message is "DCCRequested" leads to a pin pad prompt in which the customer picks
 * between USD and the foreign currency, and the choice is recorded in DCCRequested. Any other
 * outcome records RequestFailed. The foreign code, amount and conversion rate from the host are
 * copied onto the DTO before the choice is evaluated.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Globalization;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.Resources;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Pipeline.Common;

namespace TriPos.Pipeline.Pipelines.Operations
{
    /// <summary>
    /// Process Dynamic Currency Conversion.
    /// </summary>
    public class DynamicCurrencyConversionOperation : ConfirmAmountOperation<IDynamicCurrencyConversionDto>
    {
        private readonly IOperation<IHostProcessingDto> _hostProcessingOperation;

        /// <summary>
        /// Initializes a new instance of the <see cref="DynamicCurrencyConversionOperation"/> class.
        /// </summary>
        /// <param name="hostProcessing">Host processing.</param>
        public DynamicCurrencyConversionOperation(IOperation<IHostProcessingDto> hostProcessing)
        {
            _hostProcessingOperation = hostProcessing;
        }

        /// <summary>
        /// Process operation asynchronous.
        /// </summary>
        /// <param name="data">Transaction data.</param>
        /// <returns>Task.</returns>
        public override async Task ExecuteAsync(IDynamicCurrencyConversionDto data)
        {
            // Host processing runs here only when there is no response yet, so a response already
            // on the DTO is never requested again.
            if (data.CustomFlow.LaneContext.Config.Host.Processor == ProcessorName.Express
                && data.CustomFlow.LaneContext.Config.Transaction.IsDynamicCurrencyConversionEnabled
                && data.HostResponse == null)
            {
                await _hostProcessingOperation.ExecuteAsync(data).ConfigureAwait(false);
            }

            if (data.HostResponse != null && data.HostResponse.ExpressResponseMessage == "DCCRequested")
            {
                await DCC(data, data.HostResponse).ConfigureAwait(false);
            }
            else
            {
                // RequestFailed is also recorded when host processing was skipped or did not
                // return a DCC request.
                data.DCCRequested = DCCRequestStatus.RequestFailed.ToString();
            }
        }

        private async Task DCC(IDynamicCurrencyConversionDto data, IHostResponse hostResponse)
        {
            // If the pin pad cannot do confirmations, DCCRequested is left untouched.
            if (!PinPadCanDoConfirmations(data))
            {
                return;
            }

            Log.Debug($"Request Transaction Amount: {data.OriginalAmount}", data);
            var confirmAmountData = data as IConfirmAmountDto;
            if (confirmAmountData.Lane.Config.Application.EnhancedLaneStatus)
            {
                confirmAmountData.Lane.LaneStatus = LaneStatus.PromptingToConfirmDCCAmount;
            }

            // Both the foreign code and the foreign amount must be present to offer a choice.
            if (hostResponse.ForeignCurrencyCode != null && hostResponse.ForeignTransactionAmount != null)
            {
                var currencyTranscation = new List<string>() { "USD" };
                // The host's numeric currency code is parsed and cast to CurrencyCodeDto, and the
                // enum name is shown in upper case as the second option.
                var convCurrencyCode = (CurrencyCodeDto)Convert.ToInt32(hostResponse.ForeignCurrencyCode);
                currencyTranscation.Add(convCurrencyCode.ToString().ToUpper());

                //check and send only two currencies valid for DCC selection.
                string[] currencyList = currencyTranscation.ToArray();
                // The amounts are listed in the same order as the currencies: the total amount for
                // USD, then the host's foreign amount.
                string[] amountList = new List<string>() { data.TotalAmount.ToString(), hostResponse.ForeignTransactionAmount }.ToArray();
                var dccResponse = "0";

                var dccStepResponse = await PinPadHelper.ConfirmDCCAmountOnPinPadAsync(data.OriginalAmount, new PinPadPromptMessagesLocalized(confirmAmountData.Lane.PinPad.CultureInfo).select_your_currency, confirmAmountData.Lane, currencyList, amountList, GetConversionRateToShow(hostResponse.ConversionRate).ToString(),dccResponse).ConfigureAwait(false);
                data.ForeignCurrencyCode = hostResponse.ForeignCurrencyCode;
                data.ForeignTransactionAmount = hostResponse.ForeignTransactionAmount;
                data.ConversionRate = hostResponse.ConversionRate;

                // Any pin pad result other than 0 or 1 leaves DCCRequested unchanged, although the
                // foreign values were already copied.
                switch (dccStepResponse)
                {
                    case 0:
                        //No Change
                        data.DCCRequested = DCCRequestStatus.RequestApprovedForeign.ToString();
                        break;
                    case 1:
                        //Change
                        data.DCCRequested = DCCRequestStatus.RequestApproved.ToString();
                        break;

                    default:
                        break;
                }
            }
            else
            {
                data.DCCRequested = DCCRequestStatus.RequestFailed.ToString();
            }
        }

        /// <summary>
        /// The first character gives a power-of-ten divisor for the remaining digits. For example,
        /// "41234567" gives 1234567 / 10^4 = 123.4567. A null rate yields 0.
        /// </summary>
        private static decimal GetConversionRateToShow(string conversionRate)
        {
            var indicator = Convert.ToInt32(conversionRate?.Substring(0, 1));
            var exchangeRate = Convert.ToInt32(conversionRate?.Substring(1, conversionRate.Length - 1));
            var totalConvRate = (decimal)Math.Pow(10, indicator);
            return (decimal)exchangeRate / totalConvRate;
        }
    }
}
