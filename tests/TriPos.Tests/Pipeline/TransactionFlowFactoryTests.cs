using System;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using Xunit;

namespace TriPos.Tests.Pipeline
{
    /// <summary>
    /// The flow the factory picks for a card kind, the lane's currency and the standardized-flow flag; a currency without
    /// a flow for that card kind is refused.
    /// </summary>
    public class TransactionFlowFactoryTests
    {
        /// <summary>
        /// A null flow means the factory refuses that card kind and currency. The flag changes only
        /// the USD credit, debit and EBT flows: CAD credit is CadCreditFlow either way, and gift is
        /// GiftCardFlow for CAD.
        /// </summary>
        [Theory]
        [InlineData("Credit", CurrencyCodeDto.Usd, false, "UsdCreditFlow")]
        [InlineData("Credit", CurrencyCodeDto.Usd, true, "StandardUsdCreditFlow")]
        [InlineData("Credit", CurrencyCodeDto.Cad, true, "CadCreditFlow")]
        [InlineData("Debit", CurrencyCodeDto.Usd, false, "UsdDebitFlow")]
        [InlineData("Debit", CurrencyCodeDto.Usd, true, "StandardUsdDebitFlow")]
        [InlineData("Debit", CurrencyCodeDto.Cad, false, "CadDebitFlow")]
        [InlineData("Ebt", CurrencyCodeDto.Usd, false, "EbtTransactionFlow")]
        [InlineData("Ebt", CurrencyCodeDto.Usd, true, "StandardEbtTransactionFlow")]
        [InlineData("Ebt", CurrencyCodeDto.Cad, false, null)]
        [InlineData("Gift", CurrencyCodeDto.Cad, true, "GiftCardFlow")]
        [InlineData("Gift", CurrencyCodeDto.Eur, false, null)]
        [InlineData("Credit", CurrencyCodeDto.Eur, false, null)]
        [InlineData("CreditEmv", CurrencyCodeDto.Eur, false, null)]
        [InlineData("EbtEmv", CurrencyCodeDto.Cad, false, null)]
        public void The_factory_picks_the_flow_for_card_currency_and_flag(string card, CurrencyCodeDto currency, bool standardized, string expectedFlow)
        {
            // StandarizedFlowFeatureFlag is spelled as it stands.
            var factory = new TransactionFlowFactory(new StandarizedFlowFeatureFlag(standardized));
            // Minimal data: an empty lane context and a sale. The last argument is null for every
            // flow.
            var data = new CardSaleTransactionPipelineDto { Lane = new LaneContext(), TransactionType = TransactionType.Sale };

            Func<object> create;
            switch (card)
            {
                case "Credit": create = () => factory.GetCreditFlow(currency, data, null); break;
                case "Debit": create = () => factory.GetDebitFlow(currency, data, null); break;
                case "Ebt": create = () => factory.GetEbtFlow(currency, data, null); break;
                case "Gift": create = () => factory.GetGiftFlow(currency, data, null); break;
                case "CreditEmv": create = () => factory.GetCreditEmvFlow(currency, data, null); break;
                // The default case covers "EbtEmv".
                default: create = () => factory.GetEbtEmvFlow(currency, data, null); break;
            }

            // A refused currency throws CustomTransactionFlowException at creation.
            if (expectedFlow == null)
            {
                Assert.Throws<CustomTransactionFlowException>(create);
            }
            else
            {
                Assert.Equal(expectedFlow, create().GetType().Name);
            }
        }
    }
}
