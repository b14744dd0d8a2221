/*
 * Chooses the processing flow for a Quarevo transaction and stores it in data.CustomFlow, based on
 * payment type and entry mode. ExecuteAsync rejects, in order, a keyed debit-only card,
 * contactless entry on an SXXA PIN pad, and a non-USD lane currency. It then asks the factory for
 * the matching flow, passing the lane currency, the transaction data and the host. The work is
 * synchronous, and callers read the chosen flow from the data object.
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
    public class QuarevoTransactionFlow : BaseTransactionFlow
    {
        private readonly IHost _host;

        public QuarevoTransactionFlow(IHost host, TransactionFlowFactory transactionFlowFactory) : base(host, transactionFlowFactory)
        {
            _host = host;
        }

        /// <summary>
        /// The method isn't async, so the exceptions below are thrown straight to the caller
        /// instead of being stored in the returned task.
        /// </summary>
        public override Task ExecuteAsync(ITransactionFlowDto data)
        {
            // Runs first, so a keyed debit-only card reports KeyedDebitCard even if a later check
            // would also fail.
            if (data.IsCardDebitOnly && data.EntryMode == Shared.Models.TransactionDataEntryModeDto.Keyed)
            {
                throw new PinPadException(PinPadErrorCode.KeyedDebitCard, @"A debit only card was keyed in on the PIN pad. Debit cards must be swiped.");
            }

            // Blocks contactless entry on SXXA PIN pads for every payment type before any flow is
            // chosen; the message names the pad type and the configured processor.
            if (data.Lane.PinPad.Type == PinPadType.SXXA && data.EntryMode == Shared.Models.TransactionDataEntryModeDto.ContactlessIcc)
            {
                throw new TransactionFlowException($"{data.Lane.PinPad.Type } Pinpad does not support EMV Contactless for processor {data.Lane.Config.Host.Processor}");
            }
            
            if (data.Lane.Config.Transaction.CurrencyCode != CurrencyCodeDto.Usd)
            {
                // The message shows the currency enum name and its integer value in brackets.
                throw new CustomTransactionFlowException($"currency currently not supported: {data.Lane.Config.Transaction.CurrencyCode} [{(int)data.Lane.Config.Transaction.CurrencyCode}]");                }


            switch (data.PaymentType)
            {
                case PaymentType.Credit:
                    if (data.EntryMode == Shared.Models.TransactionDataEntryModeDto.ContactIcc)
                    {
                        // A credit chip insert gets the EMV flow only when the data implements the
                        // EMV interface; otherwise CustomFlow is left unchanged here.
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
                        // Non-chip credit entry, such as swiped or keyed, takes the plain credit
                        // flow.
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
                        // Contactless debit takes the factory flow as it comes, with no AID flags
                        // set on it afterwards.
                        data.CustomFlow = _transactionFlowFactory.GetDebitEmvContactlessFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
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
                    // Only contact chip EBT uses the EMV flow; every other EBT entry mode takes
                    // the plain EBT flow.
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

            // Returns a completed task, since nothing here awaits.
            return Task.FromResult(0);
        }
    }
}
