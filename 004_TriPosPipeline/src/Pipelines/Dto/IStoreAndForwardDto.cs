/*
 * The store-and-forward contract, accepted by IStoreAndForwardService.StoreTransactionToDatabase
 * and GetStorePaymentType. It pairs payment details (amount, entry mode, PIN data, payment type,
 * account number, transaction type) with the lane, host response and custom flow. It also carries
 * flags for host availability and whether the transaction has been stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Pipeline.Services;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
    /// <summary>
    /// Dto for store and forward.
    /// </summary>
    public interface IStoreAndForwardDto : IHostDataDto, IRequestId {
        /// <summary>
        /// Get-only, so the total cannot be assigned through this interface.
        /// </summary>
        decimal TotalAmount { get; }
        TransactionDataEntryModeDto EntryMode { get; set; }
        PinData CardPinData { get; set; }
        PaymentType PaymentType { get; set; }
        string AccountNumber { get; set; }
        ILaneContext Lane { get; set; }
        IHostResponse HostResponse { get; set; }
        string Action { get; set; }
        bool IsCardCreditCapable { get; }
        TransactionType TransactionType { get; set; }
        bool IsCardHealthcareCapable { get; }
        CustomTransactionFlow CustomFlow { get; set; }
        /// <summary>
        /// This settable flag is a separate member from the get-only
        /// IStoreAndForwardService.IsHostOnline. A caller must copy the service value in if the two
        /// are to agree.
        /// </summary>
        bool IsHostOnline { get; set; }
        /// <summary>
        /// Set once the transaction is stored for later forwarding.
        /// </summary>
        bool TransactionStored { get; set; }
    }
}
