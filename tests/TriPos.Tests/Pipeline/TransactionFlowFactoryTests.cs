/*
 * Checks which transaction flow TransactionFlowFactory returns for a card kind, a currency and the
 * standardized-flow flag, then runs some of those flows on a Null PIN pad to see the PIN prompt
 * action and the cash back they give. The table test names the expected flow class, or null where
 * the factory must throw CustomTransactionFlowException. SwipedSale builds the connected pad, lane
 * and swiped sale the flow tests share. ProcessorFlow maps a processor name to its processor flow
 * and is also called from the card sale tests.
 */
using System;
using System.Threading.Tasks;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.PinPads.BeginningEvents;
using TriPos.PinPads.Test;
using TriPos.Shared.Common;
using TriPos.Shared.Configuration;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;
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
        /// No card kind has a flow for Eur, and EBT has none for Cad; the flag moves USD credit,
        /// debit and EBT to the Standard flows, while Cad credit with the flag on stays
        /// CadCreditFlow and Cad gift gets GiftCardFlow.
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
            var factory = new TransactionFlowFactory(new StandarizedFlowFeatureFlag(standardized));
            // A bare LaneContext is enough here, since only the factory's choice is checked.
            var data = new CardSaleTransactionPipelineDto { Lane = new LaneContext(), TransactionType = TransactionType.Sale };

            // The call is wrapped in a delegate so the same call can either be expected to throw
            // or be run for its result.
            Func<object> create;
            switch (card)
            {
                case "Credit": create = () => factory.GetCreditFlow(currency, data, null); break;
                case "Debit": create = () => factory.GetDebitFlow(currency, data, null); break;
                case "Ebt": create = () => factory.GetEbtFlow(currency, data, null); break;
                case "Gift": create = () => factory.GetGiftFlow(currency, data, null); break;
                case "CreditEmv": create = () => factory.GetCreditEmvFlow(currency, data, null); break;
                // Any other card name, here only "EbtEmv", goes to the EBT EMV flow.
                default: create = () => factory.GetEbtEmvFlow(currency, data, null); break;
            }

            if (expectedFlow == null)
            {
                Assert.Throws<CustomTransactionFlowException>(create);
            }
            else
            {
                // Compared by class name only, not by full type.
                Assert.Equal(expectedFlow, create().GetType().Name);
            }
        }

        /// <summary>The Null pad, keeping the action the PIN prompt was asked with (real pads prompt only on Continue).</summary>
        private sealed class PinActionPad : NullPinPad
        {
            /// <summary>
            /// Stays null until a PIN prompt is asked, so the Continue assertion also fails when no
            /// prompt happens at all.
            /// </summary>
            public BeginningEventAction? PinAction;

            public override Task<PinData> GetPinEntryAsync(GetPinEntryBeginningEventArgs getPinEntryBeginningEventArgs)
            {
                PinAction = getPinEntryBeginningEventArgs.Action;
                return base.GetPinEntryAsync(getPinEntryBeginningEventArgs);
            }
        }

        /// <summary>
        /// The pad is started before use, the lane gets a configuration built from a default
        /// MasterConfig, and the sale is interactive with an account number set.
        /// </summary>
        private static CardSaleTransactionPipelineDto SwipedSale(PaymentType paymentType, NullPinPad pad)
        {
            pad.StartConnection();
            var lane = new LaneContext { PinPad = pad, Config = new TriPos.Pipeline.Common.LaneConfiguration(new MasterConfig()) };
            return new CardSaleTransactionPipelineDto { Lane = lane, PaymentType = paymentType, TransactionType = TransactionType.Sale, IsPinPadInteractiveMode = true, AccountNumber = "4895280000000006" };
        }

        /// <summary>
        /// Every debit and EBT case, with the flag both off and on.
        /// </summary>
        [Theory]
        [InlineData(PaymentType.Debit, false)]
        [InlineData(PaymentType.Debit, true)]
        [InlineData(PaymentType.Ebt, false)]
        [InlineData(PaymentType.Ebt, true)]
        public async Task A_swiped_debit_or_ebt_card_asks_the_pad_to_go_on_with_the_PIN_prompt(PaymentType paymentType, bool standardized)
        {
            var pad = new PinActionPad();
            var data = SwipedSale(paymentType, pad);
            var factory = new TransactionFlowFactory(new StandarizedFlowFeatureFlag(standardized));
            var flow = paymentType == PaymentType.Debit ? factory.GetDebitFlow(CurrencyCodeDto.Usd, data, null) : factory.GetEbtFlow(CurrencyCodeDto.Usd, data, null);

            // Switch cases are tested in order; the default case casts to MsrTransactionFlow, so a
            // debit flow of another type throws here.
            switch (flow)
            {
                // The standard EBT flow is checked after GetEbtPinAsync and again, by the
                // assertion below, after GetPinAsync.
                case StandardEbtTransactionFlow standardEbt: await standardEbt.GetEbtPinAsync(); Assert.Equal(BeginningEventAction.Continue, pad.PinAction); await standardEbt.GetPinAsync(); break;
                case StandardMsrTransactionFlow standardMsr: await standardMsr.GetPinAsync(); break;
                case EbtTransactionFlow ebt: await ebt.GetEbtPinAsync(); break;
                default: await ((MsrTransactionFlow)flow).GetDebitPinAsync(); break;
            }

            Assert.Equal(BeginningEventAction.Continue, pad.PinAction);
        }

        /// <summary>
        /// The sale takes the requested 5; a refund is expected to take none.
        /// </summary>
        [Theory]
        [InlineData(TransactionType.Sale, 5)]
        [InlineData(TransactionType.Refund, 0)]
        public async Task A_swiped_cash_benefit_ebt_card_takes_the_requested_cash_back_except_on_a_refund(TransactionType transactionType, decimal cashback)
        {
            // Cash-benefit EBT, swiped, with 5 requested, 5 offered and cash back allowed in the
            // lane config, so only the transaction type differs between cases.
            var data = SwipedSale(PaymentType.Ebt, new NullPinPad());
            data.TransactionType = transactionType;
            data.EbtType = EbtTypeSelection.CashBenefit;
            data.CardData = new SwipedCardData();
            data.RequestedCashbackAmount = 5;
            data.CashbackOptions = new CashbackOptionsDto { SelectionAmounts = "5" };
            data.Lane.Config.Transaction.IsCashbackAllowedBacking = "true";

            var flow = (EbtTransactionFlow)new TransactionFlowFactory(new StandarizedFlowFeatureFlag(false)).GetEbtFlow(CurrencyCodeDto.Usd, data, null);
            // This interaction step is where the requested amount is expected to become
            // CashbackAmount.
            await flow.UserOtherAmountsInteractionAsync();

            Assert.Equal(cashback, data.CashbackAmount);
        }

        [Theory]
        [InlineData("Global")]
        [InlineData("Quarevo")]
        [InlineData("Chase")]
        [InlineData("Tsys")]
        public async Task A_swiped_debit_card_whose_data_is_not_an_emv_dto_gets_the_debit_flow(string processor)
        {
            var factory = new TransactionFlowFactory(new StandarizedFlowFeatureFlag(false));
            // A return DTO with a swiped entry mode, so the processor flow must choose without EMV
            // card data.
            var data = new CardReturnPipelineDto { Lane = SwipedSale(PaymentType.Debit, new NullPinPad()).Lane, PaymentType = PaymentType.Debit, EntryMode = TransactionDataEntryModeDto.Swiped };
            await ProcessorFlow(processor, factory).ExecuteAsync(data);

            // Each processor flow must set CustomFlow to the plain USD debit flow, as the flag is
            // off.
            Assert.Equal("UsdDebitFlow", data.CustomFlow.GetType().Name);
        }

        /// <summary>The transaction flow of the processor named.</summary>
        internal static BaseTransactionFlow ProcessorFlow(string processor, TransactionFlowFactory factory) =>
            processor == "Global" ? new GlobalTransactionFlow(null, factory)
                : processor == "Quarevo" ? new QuarevoTransactionFlow(null, factory)
                : processor == "Chase" ? new ChaseTransactionFlow(null, factory) : new TsysTransactionFlow(null, factory);
    }
}
