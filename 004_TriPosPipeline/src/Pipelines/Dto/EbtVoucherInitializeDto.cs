using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Models;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
  /// <summary>
  /// Request data for starting an EBT voucher sale. Application, Credentials and Transaction are
  /// created non-null; Lane, MarketCode and VoucherNumber start null.
  /// </summary>
  public class EbtVoucherInitializeDto : IRequestId
  {
    #region IRequestModelDto

    /// <summary>
    /// Lane the request arrived on; assigned by the caller.
    /// </summary>
    public TriPos.Pipeline.Common.ILaneContext Lane { get; set; }

    /// <summary>
    /// ID of the request for identification and response
    /// </summary>
    public string RequestId { get; set; }

    #endregion IRequestModelDto

    #region InitializeRequestDto

    /// <summary>
    /// Gets or Sets Application
    /// </summary>
    public ApplicationSection Application { get; set; } = new ApplicationSection();

    /// <summary>
    /// (Optional but recommended) Identifies the person responsible for conducting the transaction.
    /// </summary>
    public string ClerkNumber { get; set; }

    /// <summary>
    /// The Credentials section of the request
    /// </summary>
    public CredentialsSection Credentials { get; set; } = new CredentialsSection();

    /// <summary>
    /// Unique ticket number assigned by the POS
    /// </summary>
    public string TicketNumber { get; set; }

    /// <summary>
    /// The Transaction secion of the request
    /// </summary>
    public TransactionRequestTransactionSection Transaction { get; set; } = new TransactionRequestTransactionSection();

    /// <summary>
    /// Query for transactions that use the exact same account number and amount within the past 30 seconds where the bin is configured.
    /// </summary>
    public bool CheckForDuplicateTransactions { get; set; }

    /// <summary>
    /// Identifies the payment transaction type including the industry being served.
    /// </summary>
    public MarketCodeDto MarketCode { get; set; }

    /// <summary>
    /// Voucher number on the ebt voucher
    /// </summary>
    public string VoucherNumber { get; set; }

    #endregion InitializeRequestDto
  }
}
