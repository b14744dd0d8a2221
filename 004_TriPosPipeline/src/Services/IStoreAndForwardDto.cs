/*
 * Describes the transaction data a store-and-forward service works with: the amount, entry mode,
 * PIN data, card and payment details, lane, host response, action and custom flow. TotalAmount and
 * the two card-capability flags are read-only, so users of this interface can read them but not
 * set them.
 */
using TriPos.Pipeline.Common;
using TriPos.Pipeline.Pipelines.Dto;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using TriPos.Hosts;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Services
{
    public interface IStoreAndForwardDto : IHostDataDto, IRequestId
    {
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
    }
}
