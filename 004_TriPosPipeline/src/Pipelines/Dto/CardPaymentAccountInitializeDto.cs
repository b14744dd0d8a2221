using TriPos.Hosts.Interfaces;
using TriPos.Pipeline.Processes.Transactions;
using TriPos.Pipeline.Processes.Transactions.BinLookup;
using TriPos.Pipeline.Processes.Transactions.CustomFlows;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Pipeline.Pipelines.Dto
{
  /// <summary>
  /// Request data for setting up a card payment account. The request sections are created non-null;
  /// Lane, Lodging and MarketCode start null.
  /// </summary>
  public class CardPaymentAccountInitializeDto : IRequestId
  {
    #region NewCardAvailableDto

    /// <summary>
    /// Defaults to false, so the request refers to an existing account unless it is set.
    /// </summary>
    public bool IsNewAccount { get; set; } = false;

    #endregion NewCardAvailableDto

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

    #region IPaymentAccountInitializeDto

    /// <summary>
    /// Lodging details; null when the request has none.
    /// </summary>
    public TriPos.Shared.Models.LodgingDto Lodging { get; set; }

    /// <summary>
    /// Optional property to override the default signature behavior on transactions
    /// </summary>
    public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }

    /// <summary>
    /// Optional convenience fee (sometimes called a service fee) that is added to the card that indicates that a purchase was made online
    /// or is a service.
    /// </summary>
    public decimal ConvenienceFeeAmount { get; set; }

    /// <summary>
    /// Allow partial approvals if the amount is higher than the pre-paid amount loaded on the card
    /// </summary>
    public bool AllowPartialApprovals { get; set; }

    /// <summary>
    /// Clerk/employee ID or number
    /// </summary>
    public string ClerkNumber { get; set; }

    /// <summary>
    /// Commercial card customer code (alpha/numeric)
    /// </summary>
    public string CommercialCardCustomerCode { get; set; }

    /// <summary>
    /// Describes a sequence of reoccuring transactions (i.e. Subscriptions, monthly)
    /// </summary>
    public RecurringPaymentType? RecurringPaymentType { get; set; }

    /// <summary>
    /// Nullable so an unset submission type is distinct from the enum's default.
    /// </summary>
    public SubmissionType? SubmissionType { get; set; }

    /// <summary>
    /// Passed through unchanged; no format is checked here.
    /// </summary>
    public string NetworkTransactionID { get; set; }

    /// <summary>
    /// Amount of sales tax applied against purchase
    /// </summary>
    public decimal? SalesTaxAmount { get; set; }

    /// <summary>
    /// Id that links to a clerk's shift entry
    /// </summary>
    public string ShiftId { get; set; }

    /// <summary>
    /// Ticket number/identifier to tie the batch to the ticket
    /// </summary>
    public string TicketNumber { get; set; }

    /// <summary>
    /// Query for transactions that use the exact same account number and amount within the past 30 seconds where the bin is configured.
    /// </summary>
    public bool CheckForDuplicateTransactions { get; set; }

    /// <summary>
    /// Identifies the payment transaction type including the industry being served.
    /// </summary>
    public MarketCodeDto MarketCode { get; set; }

    /// <summary>
    /// Id for an existing payment account
    /// </summary>
    public string PaymentAccountId { get; set; }

    /// <summary>
    /// The payment card issuers reference number for the card.
    /// </summary>
    public string PaymentAccountReferenceNumber { get; set; }

    /// <summary>
    /// When set, card entry is requested as manual entry.
    /// </summary>
    public bool InvokeManualEntry { get; set; }

    #endregion IPaymentAccountInitializeDto

    #region InitializeRequestDto

    /// <summary>
    /// Gets or Sets Application
    /// </summary>
    public ApplicationSection Application { get; set; } = new ApplicationSection();

    /// <summary>
    /// The Credentials section of the request
    /// </summary>
    public CredentialsSection Credentials { get; set; } = new CredentialsSection();

    /// <summary>
    /// The Transaction secion of the request
    /// </summary>
    public TransactionRequestTransactionSection Transaction { get; set; } = new TransactionRequestTransactionSection();

    /// <summary>
    /// The Healthcare section of the request
    /// </summary>
    public Shared.Models.HealthcareDto Healthcare { get; set; } = new Shared.Models.HealthcareDto();

    #endregion InitializeRequestDto
  }
}
