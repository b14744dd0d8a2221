/*
 * Describes a POST that raises an earlier authorization, named by the transactionId path segment,
 * by TransactionAmount. LaneId is inherited from LaneRequest. Optional lodging, auto rental,
 * estimated-amount and token-type fields travel with the request, and Configuration carries
 * per-request overrides. Validate checks only transactionId, transactionAmount and laneId, in that
 * order. Rules about market code and lodging, listed in the 400 response text, are not checked by
 * this class.
 */
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Incremental authorization request.
    /// </summary>
    [DataContract(Name = "incrementalAuthorizationRequest")]
    [TriPosRoute("/v1/authorization/{transactionId}/incremental", "POST", "incrementalAuthorization", ExpressMethods = "CreditCardIncrementalAuthorization", Summary = "Increases a previous card authorization by the given transactionAmount", Notes = "This increments the original authorization by the given transactionAmount. The transactionId is the value returned by the original authorization. <a href='../help/kb/incrementalAuth.html'>More&raquo;</a>")]
    [ApiResponse(HttpStatusCode.BadRequest, "1) Returned if the laneId, transactionId or transactionAmount are missing from the request. 2) Returned if the triPOS.config marketCode AND the request configuration marketCode are both null or default. One must be set to a non-default value. 3) Returned if your MarketCode is not HotelLodging but your request includes lodging parameters. 4) Returned if the lodging duration is less than 0 on a valid lodging request.")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]

    public class IncrementalAuthorizationRequest : LaneRequest, IReturn<IncrementalAuthorizationResponse>
    {
        /// <summary>
        /// Configuration is created here, so code reading it right after construction gets an
        /// object rather than null. A body that sets configuration explicitly can still replace
        /// that object during deserialization.
        /// </summary>
        public IncrementalAuthorizationRequest()
        {
            Configuration = new TransactionIdRequestConfiguration();
        }

        /// <summary>
        ///The configuration class is a set of fields that can be set on a per transaction basis.
        /// </summary>
        /// <value>The configuration.</value>
        [DataMember(Name = "configuration", IsRequired = false)]
        [Description ("Applicable configuration values that can be set per request.")]
        public TransactionIdRequestConfiguration Configuration { get; set; }

        /// <summary>
        /// Gets the transaction identifier.
        /// </summary>
        [DataMember(Name = "transactionId", IsRequired = true)]
        [ApiMember(Name="transactionId", ParameterType = "path", DataType = "string", IsRequired = true, Description = "The ID of a previous authorization transaction.")]
        [Parameters(DefaultParam = "", Max = "19")]
        [Description("The ID of a previous authorization transaction.")]
        public string TransactionId { get; set; }

        /// <summary>
        /// Gets the transaction amount.
        /// </summary>
        [DataMember(Name = "transactionAmount", IsRequired = true)]
        [Parameters(DefaultParam = "0.00", Max = "10")]
        [Description("The amount by which to increase the authorization amount.")]
        public decimal TransactionAmount { get; set; }

        /// <summary>
        /// To be passed in for a lodging transaction. <a href='../help/kb/lodging.html'>more&raquo;</a>
        /// </summary>
        /// <value>The lodging.</value>
        [DataMember(Name = "lodging")]
        [Description("The lodging parameter to be passed in for a lodging transaction. <a href='../help/kb/lodging.html'>more&raquo;</a>")]
        public LodgingIncrementalAuthorization Lodging { get; set; }

        /// <summary>
        /// To be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>
        /// </summary>
        /// <value>The auto rental.</value>
        [DataMember(Name = "autoRental")]
        [Description("The auto rental parameters to be passed in for an auto rental transaction. <a href='../help/kb/autorental.html'>more&raquo;</a>")]
        public AutoRentalBasic AutoRental { get; set; }

        /// <summary>
        /// Gets the estimated amount indicator to to communicate whether the final amount is known or estimated at the time of processing.
        /// </summary>
        [DataMember(Name = "estimatedAmountIndicator", IsRequired = false)]
        [Description("The EstimatedAmountIndicator can be used by merchants/integrators to define the TransactionAmount submitted to Express either as an Estimated Amount (i.e. amount to charge cardholder may change) or a Final Amount (i.e. amount to charge cardholder will not change).  It will be a 1-character request field supporting the following request settings:")]
        [ApiAllowableValues("EstimatedAmountIndicator", " (0 or empty/missing) = Default/Unknown", "1 = Estimated Amount", "2 = Final Amount")]
        [Parameters(DefaultParam = "0", Max = "1")]
        public string EstimatedAmountIndicator { get; set; }

        /// <summary>
        /// Free-form text limited to 20 characters, with "OmniToken" listed as its allowed value.
        /// It is left null when the caller does not ask for a token.
        /// </summary>
        [DataMember(Name = "getToken", IsRequired = false)]
        [Description("To retrieve Token in the transaction. <a href='../help/kb/GetToken.html'>more&raquo;</a>")]
        [ApiAllowableValues("GetTokenType", "OmniToken")]
        [Parameters(DefaultParam = "", Max = "20")]
        public string GetTokenType { get; set; }

        /// <summary>
        /// Throws RequestArgumentNullException naming the first failing field by its JSON name.
        /// Out-of-range values are reported the same way as missing ones.
        /// </summary>
        internal void Validate()
        {
            if (string.IsNullOrWhiteSpace(TransactionId))
            {
                throw new RequestArgumentNullException("transactionId");
            }

            // A decimal defaults to 0, so an omitted transactionAmount fails here, as does a
            // negative one such as -5.00; only amounts above zero pass.
            if (TransactionAmount <= 0)
            {
                throw new RequestArgumentNullException("transactionAmount");
            }

            // LaneId comes from LaneRequest. An omitted or non-positive lane is reported only
            // after the transaction ID and amount have passed.
            if (LaneId <= 0)
            {
                throw new RequestArgumentNullException("laneId");
            }
        }
    }
}
