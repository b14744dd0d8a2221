/*
 * Applies the Canadian processor's rules when choosing a transaction flow. The lane currency must
 * be CAD, and EBT is refused. Credit, debit and gift requests are routed through the inherited
 * TransactionFlowFactory with the same entry-mode branching as the base class. Because the base
 * method is never called, the base's USD check and its keyed debit-only card check do not run
 * here. With CAD passed in, the factory returns its Canada namespace flow classes.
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
    public class GallariaCanadaTransactionFlow : BaseTransactionFlow
    {
        /// <summary>
        /// This class keeps its own copy of the host, because the base class holds its copy in a
        /// private field.
        /// </summary>
        private readonly IHost _host;
        public GallariaCanadaTransactionFlow(IHost host, TransactionFlowFactory transactionFlowFactory) : base(host, transactionFlowFactory)
        {
            _host = host;
        }

        /// <summary>
        /// Executes the transaction based on treansaction type
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override Task ExecuteAsync(ITransactionFlowDto data)
        {
            // Replaces the base rule that only USD is allowed; for example, a USD lane fails here
            // before any payment type is inspected.
            if (data.Lane.Config.Transaction.CurrencyCode != CurrencyCodeDto.Cad)
            {
                throw new CustomTransactionFlowException($"processor does not support {data.Lane.Config.Transaction.CurrencyCode} [{(int)data.Lane.Config.Transaction.CurrencyCode}] currency.");
            }

            switch (data.PaymentType)
            {
                case PaymentType.Credit:
                    if (data.EntryMode == TransactionDataEntryModeDto.ContactIcc)
                    {
                        // As in the base class, a contact chip request that lacks the EMV
                        // interface leaves CustomFlow unchanged.
                        if (data is IEmvTransactionFlowDto)
                        {
                            // For a CAD contact chip credit request the factory returns
                            // CadEmvFlow, the same class it returns for contact chip debit.
                            data.CustomFlow = _transactionFlowFactory.GetCreditEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                        }
                    }
                    else if (data.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetCreditContactlessEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else
                    {
                        data.CustomFlow = _transactionFlowFactory.GetCreditFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    }
                    break;
                case PaymentType.Debit:
                    if (data.EntryMode == TransactionDataEntryModeDto.ContactIcc)
                    {
                        data.CustomFlow = _transactionFlowFactory.GetDebitEmvFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else if (data.EntryMode == TransactionDataEntryModeDto.ContactlessIcc)
                    {
                        // With CAD, the factory returns CadDebitEmvContactlessFlow here.
                        data.CustomFlow = _transactionFlowFactory.GetDebitEmvContactlessFlow(data.Lane.Config.Transaction.CurrencyCode, data as IEmvTransactionFlowDto, _host);
                    }
                    else
                    {
                        data.CustomFlow = _transactionFlowFactory.GetDebitFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    }
                    break;
                case PaymentType.Gift:
                    // The factory returns GiftCardFlow for CAD, the same class it returns for USD.
                    data.CustomFlow = _transactionFlowFactory.GetGiftFlow(data.Lane.Config.Transaction.CurrencyCode, data, _host);
                    break;
                case PaymentType.Ebt:
                    // EBT is a known payment type but is refused here, so callers get a
                    // processor-specific message instead of the generic default one.
                    throw new TransactionFlowException($"processor does not support payment type {data.PaymentType}");
                default:
                    throw new TransactionFlowException($"PaymentType: {data.PaymentType} not supported by triPOS.");
            }
            return Task.FromResult(0);
        }
    }
}
