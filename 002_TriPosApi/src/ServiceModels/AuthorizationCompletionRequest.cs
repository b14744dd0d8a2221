/*
 * Defines the request body for completing an earlier card authorization, posted to the completion
 * route with the original transaction ID in the path. Final amounts, Level II tax data,
 * stored-credential fields, the address and optional lodging or auto rental sections are bound
 * from the request by their DataMember names. The constructor creates the configuration override
 * section in advance, and SetConfigurationIfNull restores it if binding leaves it null, so code
 * that reads Configuration gets an object either way. SetLodgingDefaults gives a supplied lodging
 * section an extra-charges array when none was sent.
 */
using ServiceStack;
using System.Net;
using TriPos.Shared.Common;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Api.Common;
using ServiceStack.Web;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// The route binds the {transactionId} path segment into TransactionId, so a POST to
    /// /v1/authorization/123/completion yields TransactionId "123".
    /// </summary>
    [TriPosRoute(
        "/v1/authorization/{transactionId}/completion",
        "POST",
        "authorizationCompletion",
        ExpressMethods = "CreditCardAuthorizationCompletion",
        Summary = "Updates a previous card authorization with the final totals",
        Notes = "This completes the original authorization and initiates and exchange of funds. The transactionId is the value returned by the original authorization.")]
    [DataContract(Name = "authorizationCompletionRequest")]
    [ApiResponse(HttpStatusCode.BadRequest, "1) Returned if MarketCode is not HotelLodging but the request includes lodging parameters on a valid lodging request. " +
        "2) Returned if the lodging checkInDate or checkOutDate is not in the ISO 8601 format of YYYY-MM-DD on a valid lodging request. " +
        "3) Returned if the lodging roomAmount is less than 0.00 on a valid lodging request. " +
        "4) Returned if the lodging duration is less than 0 on a valid lodging request.")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class AuthorizationCompletionRequest : LaneRequest, IReturn<AuthorizationCompletionResponse>, ILaneLockingRequest, ILodgingRequest, IHasConfigurationRequest
    {
        /// <summary>
        /// Created here so that a request which omits the configuration section still carries an
        /// empty override object rather than null.
        /// </summary>
        public AuthorizationCompletionRequest()
        {
            Configuration = new AuthorizationCompletionRequestConfiguration();
        }

        /// <summary>
        /// Marked required in both the data contract and the API metadata, and the Parameters
        /// attribute gives a maximum length of 19 characters.
        /// </summary>
        [DataMember(Name = "transactionId", IsRequired = true)]
        [Description("The ID of a previous authorization transaction.")]
        [Parameters(Max = "19", DefaultParam = "")]
        [ApiMember(Name = "transactionId", ParameterType = "path", IsRequired = true, DataType = "string", Description = "The ID of a previous authorization transaction.")]
        public string TransactionId { get; set; }

        [DataMember(Name = "address", IsRequired = false)]
        [Description("The cardholder address information for the transaction.")]
        public Address Address { get; set; }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public AuthorizationCompletionRequestConfiguration Configuration { get; set; }

        /// <summary>
        /// Fee and tip are plain decimals, so when either is left out of the request it reads as
        /// 0.00, which matches its documented default.
        /// </summary>
        [Description("The convenience fee amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged")]
        [DataMember(Name = "convenienceFeeAmount", IsRequired = false)]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal ConvenienceFeeAmount { get; set; }

        [Description("The tip amount of the transaction. This amount is added to the TotalAmount before the cardholder is charged.")]
        [DataMember(Name = "tipAmount", IsRequired = false)]
        [Parameters(Max = "12", DefaultParam = "0.00")]
        public decimal TipAmount { get; set; }

        [Description("The total transaction amount. This is the amount of funds to move on the card")]
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Parameters(Max = "10", DefaultParam = "0.00")]
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// Nullable so that an omitted value stays null and can be told apart from an explicit
        /// 0.00, which the description treats as tax-exempt.
        /// </summary>
        [Description("The amount of sales tax for the transaction. This is for Level II, submit amount for tax or 0.00 for tax-exempt.")]
        [DataMember(Name = "salesTaxAmount", IsRequired = false)]
        [Parameters(Max = "10", DefaultParam = null)]
        public decimal? SalesTaxAmount { get; set; }

        [Description("The commercial card customer code for the transaction. This is for Level II.")]
        [DataMember(Name = "commercialCardCustomerCode", IsRequired = false)]
        [Parameters(Max = "40", DefaultParam = "")]
        public string CommercialCardCustomerCode { get; set; }
        
        [Description("Intent of why the credentials are being stored.")]
        [DataMember(Name = "recurringPaymentType", IsRequired = false)]
        [ApiAllowableValues("RecurringPaymentType", typeof(RecurringPaymentType))]
        [Parameters(Max = "32", DefaultParam = "")]
        public RecurringPaymentType? RecurringPaymentType { get; set; }

        [Description("Specifies the type of transaction.")]
        [DataMember(Name = "submissionType", IsRequired = false)]
        [ApiAllowableValues("SubmissionType", typeof(SubmissionType))]
        [Parameters(Max = "32", DefaultParam = "")]
        public SubmissionType? SubmissionType { get; set; }

        [Description("The card brand specific transaction ID that should be stored by the integrator.")]
        [DataMember(Name = "networkTransactionID", IsRequired = false)]
        [Parameters(Max = "40", DefaultParam = "")]
        public string NetworkTransactionID { get; set; }

        /// <summary>
        /// No IsRequired is set here, and it defaults to false, so the section may be absent and
        /// Lodging then stays null.
        /// </summary>
        [DataMember(Name = "lodging")]
        [Description("The lodging parameters to be passed in for a lodging transaction. <a href='../help/kb/lodging.html'>more&raquo;</a>")]
        public LodgingTransactionCompletion Lodging { get; set; }

        [DataMember(Name = "autoRental")]
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        public AutoRental AutoRental { get; set; }

        /// <summary>
        /// Acts only when a lodging section is present but has no extra-charges detail. It then
        /// assigns a one-element array whose single slot holds the element type's default value. A
        /// null Lodging, or one that already has details, is left unchanged.
        /// </summary>
        public void SetLodgingDefaults()
        {
            if(Lodging != null && Lodging.ExtraChargesDetail == null) {
                Lodging.ExtraChargesDetail = new LodgingExtraChargesDetail[1];
            }
        }

        /// <summary>
        /// Needed because binding a body that sends configuration as null can replace the instance
        /// made in the constructor; calling this afterwards puts back an empty override object.
        /// </summary>
        public void SetConfigurationIfNull()
        {
            if (Configuration == null) Configuration = new AuthorizationCompletionRequestConfiguration();
        }
    }
}
