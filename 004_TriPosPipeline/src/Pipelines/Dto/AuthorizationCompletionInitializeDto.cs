using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Pipeline.Pipelines.Dto
{
  /// <summary>
  /// Request data for starting an authorization completion. The request sections are created
  /// non-null at construction, so callers can set fields on them without a null check; Lodging,
  /// AutoRental, MarketCode and PromptForSignature start null.
  /// </summary>
  public class AuthorizationCompletionInitializeDto : TriPos.Shared.Requests.IRequestId, IAutoRentalCapableDto
  {
    #region ITransactionRequestDto

    /// <summary>
    /// Request flags and lane data copied forward into the pipeline state; each has a property of
    /// the same name on the completion pipeline data.
    /// </summary>
    public bool AllowPartialApprovals { get; set; }

    public string ClerkNumber { get; set; }

    public string CommercialCardCustomerCode { get; set; }

    public RecurringPaymentType? RecurringPaymentType { get; set; }

    public SubmissionType? SubmissionType { get; set; }

    public string NetworkTransactionID { get; set; }

    /// <summary>
    /// Lane the request arrived on; not created here and null until assigned.
    /// </summary>
    public TriPos.Pipeline.Common.ILaneContext Lane { get; set; }

    public decimal ConvenienceFeeAmount { get; set; }

    public LodgingDto Lodging { get; set; }

    public IAutoRentalDto AutoRental { get; set; }

    #endregion ITransactionRequestDto

    #region IRequestModelDto

    /// <summary>
    /// Identifier used to match the response to this request.
    /// </summary>
    public string RequestId { get; set; }

    /// <summary>
    /// Null means no sales tax amount was supplied, which differs from a supplied zero.
    /// </summary>
    public decimal? SalesTaxAmount { get; set; }

    public string ShiftId { get; set; }

    public string TicketNumber { get; set; }

    ///<inheritdoc/>
    public MarketCodeDto MarketCode { get; set; }

    ///<inheritdoc/>
    public bool CheckForDuplicateTransactions { get; set; }

    #endregion IRequestModelDto

    #region InitializeRequestDto

    /// <summary>
    /// Gets or Sets Application
    /// </summary>
    public Shared.Requests.ApplicationSection Application { get; set; } = new Shared.Requests.ApplicationSection();

    /// <summary>
    /// The Credentials section of the request
    /// </summary>
    public Shared.Requests.CredentialsSection Credentials { get; set; } = new Shared.Requests.CredentialsSection();

    /// <summary>
    /// The Transaction section of the request
    /// </summary>
    public Shared.Requests.TransactionRequestTransactionSection Transaction { get; set; } = new Shared.Requests.TransactionRequestTransactionSection();

    /// <summary>
    /// The Healthcare section of the request
    /// </summary>
    public Shared.Models.HealthcareDto Healthcare { get; set; } = new Shared.Models.HealthcareDto();

    /// <summary>
    /// The Payment account of the request.
    /// </summary>
    public Shared.Requests.PaymentAccountProperties PaymentAccount { get; set; } = new Shared.Requests.PaymentAccountProperties();

    /// <summary>
    /// Optional property to override the default signature behavior on transactions
    /// </summary>
    public TransactionDataSignaturePromptOptionDto PromptForSignature { get; set; }

    #endregion InitializeRequestDto
  }
}
