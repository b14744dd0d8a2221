/*
 * Chooses the processing flow for a Global transaction and stores it in data.CustomFlow, based on
 * payment type and entry mode. ExecuteAsync rejects a keyed debit-only card and then a non-USD
 * lane currency. It then calls the factory method for the payment type and mode, passing the lane
 * currency, the transaction data and the host. The method finishes synchronously, and callers read
 * the chosen flow from the data object afterwards.
 */
using System.Threading.Tasks;
using TriPos.Hosts.Interfaces;
using TriPos.PinPads.Exceptions;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Shared.Common;
using TriPos.Shared.Exceptions;
using TriPos.Shared.Utilities;

namespace TriPos.Pipeline.Processes.Transactions
{
    public class GlobalTransactionFlow : BaseTransactionFlow
    {
        private readonly IHost _host;

        public GlobalTransactionFlow(IHost host, TransactionFlowFactory transactionFlowFactory)
            : base(host, transactionFlowFactory)
        {
            _host = host;
        }

        /// <summary>
        /// Because the method isn't async, the exceptions below reach the caller directly during
        /// the call instead of surfacing through the returned task.
        /// </summary>
        public override Task ExecuteAsync(ITransactionFlowDto data)
        {
            // Checked first, so a keyed debit-only card fails with KeyedDebitCard even when the
            // lane currency is also unsupported, and for any payment type.
            if (data.IsCardDebitOnly && data.EntryMode == Shared.Models.TransactionDataEntryModeDto.Keyed)
            {
                throw new PinPadException(PinPadErrorCode.KeyedDebitCard, "A debit only card was keyed in on the PIN pad. Debit cards must be swiped.");
            }

            if (data.Lane.Config.Transaction.CurrencyCode != CurrencyCodeDto.Usd)
            {
                // The message shows the currency enum name and, in brackets, its integer value.
                throw new CustomTransactionFlowException($"currency currently not supported: {data.Lane.Config.Transaction.CurrencyCode} [{(int)data.Lane.Config.Transaction.CurrencyCode}]");
            }

            switch (data.PaymentType)
            {
                case PaymentType.Credit:
                    if (data.EntryMode == Shared.Models.TransactionDataEntryModeDto.ContactIcc)
                    {
                        // The EMV credit flow is assigned only when the data implements the EMV
                        // interface; a chip insert without it leaves CustomFlow untouched here.
                        if (data is IEmvTransactionFlowDto)
                        {
                            data.CustomFlow = _transactionFlowFactory.GetCreditEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                        }
                    }
                    else if (data.EntryMode == Shared.Models.TransactionDataEntryModeDto.ContactlessIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetCreditContactlessEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else
                    {
                        // Swiped, keyed and any other non-chip credit entry fall through to the
                        // plain credit flow.
                        data.CustomFlow = _transactionFlowFactory.GetCreditFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    }

                    break;

                case PaymentType.Debit:
                    if (data.EntryMode == Shared.Models.TransactionDataEntryModeDto.ContactIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetDebitEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else if (data.EntryMode == Shared.Models.TransactionDataEntryModeDto.ContactlessIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetDebitEmvContactlessFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);

                        // The two flags below are applied to the flow the factory just returned,
                        // so the factory call has to stay first.
                        var contactlessCardData = data.CardData as ContactlessIccCardData;

                        // Visa Global Debit AID requires the QPS
                        data.CustomFlow.TransactionTypeNotConvertible = EmvUtility.IsGlobalDebitAid(contactlessCardData.ApplicationIdentifier);

                        // Allow debit cards in the Common US AID under the $50 CVM limit to pass through as debit (At the time this is inclusive of both Chase and TSYS)
                        data.CustomFlow.AllowDebitOnBellowCvmLimit = EmvUtility.IsCommonUsDebitAid(contactlessCardData.ApplicationIdentifier);
                    }
                    else
                    {
                        data.CustomFlow = _transactionFlowFactory.GetDebitFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    }


                    break;

                case PaymentType.Gift:
                    data.CustomFlow = _transactionFlowFactory.GetGiftFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);

                    break;

                // An EMV EBT transaction must pass the interface check before its flow is
                // assigned here.
                case PaymentType.Ebt:
                    // Only contact chip EBT uses the EMV flow; contactless and every other EBT
                    // entry mode get the plain EBT flow.
                    if (data.EntryMode == Shared.Models.TransactionDataEntryModeDto.ContactIcc)
                    {
                        if (!(data is IEmvTransactionFlowDto))
                            throw new TransactionFlowException(@"The card was inserted but the transaction does not support EMV");

                        data.CustomFlow = _transactionFlowFactory.GetEbtEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else
                    {
                        data.CustomFlow = _transactionFlowFactory.GetEbtFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    }
                    break;
                // Unhandled payment types are rejected with the type name in the message.
                default:
                    throw new TransactionFlowException(string.Format(@"PaymentType: {0} not supported by triPOS.", data.PaymentType));
            }

            // A completed task is returned because no step here awaits.
            return Task.FromResult(0);
        }
    }
}
