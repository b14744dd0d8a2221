/*
 * Validates a transaction request and picks the concrete flow that will carry it out, storing that
 * flow on the request itself. ExecuteAsync rejects keyed debit-only cards and any currency other
 * than USD. It then branches on payment type and entry mode to call one TransactionFlowFactory
 * method, which builds the flow from the request's lane, card data and the host held here. Nothing
 * here runs the chosen flow; callers read data.CustomFlow afterwards. Subclasses can override
 * ExecuteAsync to apply other currency and payment-type rules while reusing the same factory.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.PinPads.Exceptions;

using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Processes.Transactions
{
    public class BaseTransactionFlow
    {
        private readonly IHost _host;
        /// <summary>
        /// Protected so that derived classes, such as the Canadian flow, can reach the same factory
        /// when they replace ExecuteAsync.
        /// </summary>
        protected readonly TransactionFlowFactory _transactionFlowFactory;

        public BaseTransactionFlow(IHost host, TransactionFlowFactory transactionFlowFactory)
        {
            _host = host;
            _transactionFlowFactory = transactionFlowFactory;
        }

        /// <summary>
        /// Executes the transaction based on treansaction type
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public virtual Task ExecuteAsync(ITransactionFlowDto data)
        {
            // This check comes before the currency test, so a keyed debit-only card fails with a
            // PIN pad error even when the currency is also unsupported.
            if (data.IsCardDebitOnly && data.EntryMode == TransactionDataEntryModeDto.Keyed)
            {
                throw new TriPos.PinPads.Exceptions.PinPadException(PinPadErrorCode.Error, "A debit only card was keyed in on the PIN pad. Debit cards must be swiped.");
            }
            // Only USD passes this check, so the factory's CAD branches are never reached through
            // this class.
            if (data.Lane.Config.Transaction.CurrencyCode != CurrencyCodeDto.Usd)
            {
                // The message shows the currency both as its enum name and as its underlying
                // integer value.
                throw new CustomTransactionFlowException($"currency currently not supported: {data.Lane.Config.Transaction.CurrencyCode} [{(int)data.Lane.Config.Transaction.CurrencyCode}]");
            }

            switch (data.PaymentType)
            {
                case PaymentType.Credit:
                    if (data.EntryMode == TransactionDataEntryModeDto.ContactIcc)
                    {
                        // If the request does not implement the EMV interface, nothing is
                        // assigned, and CustomFlow keeps whatever value it already had.
                        if (data is IEmvTransactionFlowDto)
                        {
                            data.CustomFlow = _transactionFlowFactory.GetCreditEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                        }
                    }
                    else if (data.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetCreditContactlessEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else
                    {
                        // Any entry mode other than contact or contactless chip falls through to
                        // the plain credit flow, and that includes keyed entry.
                        data.CustomFlow = _transactionFlowFactory.GetCreditFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    }
                    break;
                case PaymentType.Debit:
                    // Unlike the credit and EBT branches, contact chip debit has no interface
                    // check before the request is cast.
                    if (data.EntryMode == TransactionDataEntryModeDto.ContactIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetDebitEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else if (data.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetDebitEmvContactlessFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else
                    {
                        data.CustomFlow = _transactionFlowFactory.GetDebitFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    }
                    break;
                case PaymentType.Gift:
                    // Gift ignores entry mode entirely; the factory chooses its flow by currency
                    // alone.
                    data.CustomFlow = _transactionFlowFactory.GetGiftFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    break;
                case PaymentType.Ebt:
                    if (data.EntryMode == TransactionDataEntryModeDto.ContactIcc)
                    {
                        if (data is IEmvTransactionFlowDto)
                        {
                            data.CustomFlow = _transactionFlowFactory.GetEbtEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                        }
                    }
                    else if(data.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetEbtContactlessEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else
                    {
                        data.CustomFlow = _transactionFlowFactory.GetEbtFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    }
                    break;
                // Payment types without a case here, such as any value added to the enum later,
                // end in a generic unsupported error.
                default:
                    throw new TransactionFlowException($"PaymentType: {data.PaymentType} not supported by triPOS.");
            }
            // The method does all its work synchronously; it returns a completed task only to fit
            // the async signature.
            return Task.FromResult(0);
        }
    }
}
