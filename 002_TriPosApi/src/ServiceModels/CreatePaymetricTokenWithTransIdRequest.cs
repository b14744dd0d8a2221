/*
 * Describes a POST that creates a Paymetric token from an earlier transaction ID instead of a card
 * read. It implements ILaneIdentifier but not ILaneLockingRequest. Validate checks laneId,
 * transactionId and vaultId in that order. It throws RequestArgumentNullException, naming the
 * first field that fails.
 */
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Token data request data transfer object.
    /// </summary>
    [TriPosRoute("/v1/token/paymetric/{transactionId}", "POST", "createPaymetricTokenWithTransId", ExpressMethods = "TokenCreateWithTransId", Summary = "Creates a Paymetric token based on a previous transaction ID")]
    [DataContract(Name = "createPaymetricTokenWithTransIdRequest")]
    [ApiResponse(HttpStatusCode.InternalServerError, "The token could not be created with the transaction ID given.")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class CreatePaymetricTokenWithTransIdRequest : ApiRequest, IReturn<CreatePaymetricTokenResponse>, ILaneIdentifier
    {
        /// <summary>
        /// Gets or sets the transaction identifier.
        /// </summary>
        [DataMember(Name = "transactionId", IsRequired = true)]
        [ApiMember(Name="transactionId", ParameterType = "path", DataType = "string", IsRequired = true, Description = "The ID of a previous transaction.")]
        [Parameters(DefaultParam = "", Max = "19")]
        public string TransactionId { get; set; }

        /// <summary>
        /// Gets the vault id.
        /// </summary>
        /// <value>The vault id.</value>
        [DataMember(Name = "vaultId", IsRequired = true)]
        [Description("The Vault ID with Paymetric.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public string VaultId { get; set; }

        /// <summary>
        /// An int, so an omitted laneId binds as 0, and Validate rejects that value.
        /// </summary>
        [Description("The lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters(DefaultParam = "", Max = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <exception cref="TriPos.Api.Exceptions.RequestArgumentNullException">
        /// laneId
        /// or
        /// transactionId
        /// or
        /// vaultId
        /// </exception>
        internal void Validate()
        {
            // Zero and negative IDs both count as missing. For example, a body without laneId
            // binds LaneId to 0 and throws with "laneId".
            if (LaneId <= 0)
            {
                throw new RequestArgumentNullException("laneId");
            }

            // IsNullOrWhiteSpace treats null, "" and all-space text such as "   " as missing.
            if (string.IsNullOrWhiteSpace(TransactionId))
            {
                throw new RequestArgumentNullException("transactionId");
            }

            // Checked last, so a request missing both transactionId and vaultId reports only
            // transactionId.
            if (string.IsNullOrWhiteSpace(VaultId))
            {
                throw new RequestArgumentNullException("vaultId");
            }
        }
    }
}
