/*
 * Builds the concrete CustomTransactionFlow object for one card transaction, with one method for
 * each payment type and entry-mode pairing, each of which then chooses by currency. Each method
 * passes the request's lane and card data, plus the given host, into the new flow. Chip-based
 * flows also receive a message publisher fetched from HostContextResolver on each call. USD
 * non-chip credit, debit and EBT requests use a feature flag to choose between standard and older
 * flow classes, while CAD requests map to classes in the Canada namespace. Any currency a method
 * does not handle ends in a CustomTransactionFlowException naming the product and the currency.
 */
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;

namespace TriPos.Pipeline.Processes.Transactions
{
    public class TransactionFlowFactory
    {
        /// <summary>
        /// The flag's Enabled value is read on every build call rather than once at construction,
        /// so the chosen class follows its value at that moment.
        /// </summary>
        private readonly StandarizedFlowFeatureFlag _standarizedFlowFeatureFlag;
        public TransactionFlowFactory(StandarizedFlowFeatureFlag standarizedFlowFeatureFlag)
        {
            _standarizedFlowFeatureFlag = standarizedFlowFeatureFlag;
        }

        /// <summary>
        /// Called for credit entry modes other than contact and contactless chip. For example, USD
        /// with the flag enabled gives StandardUsdCreditFlow, USD with it disabled gives
        /// UsdCreditFlow, CAD gives CadCreditFlow, and any other currency throws.
        /// </summary>
        public CustomTransactionFlow GetCreditFlow(CurrencyCodeDto transactionCurrencyCode, ITransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                if (_standarizedFlowFeatureFlag.Enabled)
                {
                    return new StandardUsdCreditFlow(data.Lane, host, data, data.CardData);
                }
                return new UsdCreditFlow(data.Lane, host, data, data.CardData);
            }
            if (transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new Transactions.Canada.CustomFlows.CadCreditFlow(data.Lane, host, data, data.CardData);
            }
            // The thrown message shows the currency both as its enum name and as its integer
            // value, in square brackets.
            throw new CustomTransactionFlowException($"CREDIT: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// EBT has no CAD flow, so any currency other than USD throws. Unlike the other builders,
        /// this one also passes the transaction type into the flow it creates.
        /// </summary>
        public CustomTransactionFlow GetEbtFlow(CurrencyCodeDto transactionCurrencyCode, ITransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                if (_standarizedFlowFeatureFlag.Enabled)
                {
                    return new StandardEbtTransactionFlow(data.Lane, host, data, data.CardData, data.TransactionType);
                }
                return new EbtTransactionFlow(data.Lane, host, data, data.CardData, data.TransactionType);
            }

            throw new CustomTransactionFlowException($"EBT: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// Follows the same shape as GetCreditFlow: the flag picks StandardUsdDebitFlow or
        /// UsdDebitFlow for USD, and CAD gives CadDebitFlow.
        /// </summary>
        public CustomTransactionFlow GetDebitFlow(CurrencyCodeDto transactionCurrencyCode, ITransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                if (_standarizedFlowFeatureFlag.Enabled)
                {
                    return new StandardUsdDebitFlow(data.Lane, host, data, data.CardData);
                }
                return new UsdDebitFlow(data.Lane, host, data, data.CardData);
            }
            if (transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new Transactions.Canada.CustomFlows.CadDebitFlow(data.Lane, host, data, data.CardData);
            }
            throw new CustomTransactionFlowException($"DEBIT: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// No feature flag applies to chip flows, so each currency maps to one fixed class. For
        /// CAD, contact chip credit and contact chip debit both return CadEmvFlow.
        /// </summary>
        public CustomTransactionFlow GetCreditEmvFlow(CurrencyCodeDto transactionCurrencyCode, IEmvTransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                // A publisher is fetched anew for each flow built, rather than stored in the
                // factory.
                return new UsdCreditEmvFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            if (transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new Transactions.Canada.CustomFlows.CadEmvFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            throw new CustomTransactionFlowException($"CREDIT CONTACTLESS EMV: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// The request arrives already cast to the EMV interface, so its Lane and CardData are read
        /// through that interface.
        /// </summary>
        public CustomTransactionFlow GetCreditContactlessEmvFlow(CurrencyCodeDto transactionCurrencyCode, IEmvTransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                return new UsdCreditContactlessEmvFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            if (transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new Transactions.Canada.CustomFlows.CadCreditContactlessEmvFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            throw new CustomTransactionFlowException($"CREDIT CONTACTLESS  EMV: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// For CAD this method returns the same CadEmvFlow class as GetCreditEmvFlow; only USD uses
        /// a debit-specific chip class.
        /// </summary>
        public CustomTransactionFlow GetDebitEmvFlow(CurrencyCodeDto transactionCurrencyCode, IEmvTransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                return new UsdDebitEmvFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            if (transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new Transactions.Canada.CustomFlows.CadEmvFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            throw new CustomTransactionFlowException($"DEBIT EMV: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// Contactless debit has distinct classes for both currencies: UsdDebitEmvContactlessFlow
        /// and CadDebitEmvContactlessFlow.
        /// </summary>
        public CustomTransactionFlow GetDebitEmvContactlessFlow(CurrencyCodeDto transactionCurrencyCode, IEmvTransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                return new UsdDebitEmvContactlessFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            if (transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new Transactions.Canada.CustomFlows.CadDebitEmvContactlessFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            throw new CustomTransactionFlowException($"DEBIT EMV: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// EBT chip flows exist only for USD, which matches GetEbtFlow; the Canadian transaction
        /// flow refuses EBT before reaching this method.
        /// </summary>
        public CustomTransactionFlow GetEbtEmvFlow(CurrencyCodeDto transactionCurrencyCode, IEmvTransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                return new UsdEbtEmvFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            throw new CustomTransactionFlowException($"EBT CONTACT EMV: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// Like the contact EBT builder, this method supports USD only and throws for any other
        /// currency.
        /// </summary>
        public CustomTransactionFlow GetEbtContactlessEmvFlow(CurrencyCodeDto transactionCurrencyCode, IEmvTransactionFlowDto data, IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd)
            {
                return new UsdEbtEmvContactlessFlow(data.Lane, host, data, data.CardData, HostContextResolver.GetMessagePublisher());
            }
            throw new CustomTransactionFlowException($"EBT CONTACTLESS  EMV: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }

        /// <summary>
        /// Gift accepts both USD and CAD and returns the same GiftCardFlow for each, so the
        /// currency only decides whether an exception is thrown. No feature flag or message
        /// publisher is involved.
        /// </summary>
        public CustomTransactionFlow GetGiftFlow(CurrencyCodeDto transactionCurrencyCode, ITransactionFlowDto data,
            IHost host)
        {
            if (transactionCurrencyCode == CurrencyCodeDto.Usd
                || transactionCurrencyCode == CurrencyCodeDto.Cad)
            {
                return new GiftCardFlow(data.Lane, host, data, data.CardData);
            }

            throw new CustomTransactionFlowException($"GIFT CARD EMV: currency currently not supported: {transactionCurrencyCode} [{(int)transactionCurrencyCode}]");
        }
    }
}
