/*
 * Describes a POST request that creates an Omni token from an earlier transaction, named by the
 * transactionId path segment, instead of from a new card read. It implements ILaneIdentifier and
 * IRequestId rather than ILaneLockingRequest. Its internal Validate method rejects a missing lane
 * ID or transaction ID.
 */
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Api.Exceptions;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using ServiceStack.DataAnnotations;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
	[TriPosRoute("/v1/token/omni/{transactionId}", "POST", "createOmniTokenWithTransId", ExpressMethods = nameof(TriPos.Shared.Common.ServiceMethods.TokenCreateWithTransId),
		Summary = "Creates a Omni token based on a previous transaction ID")]
	[DataContract(Name = "createOmniTokenWithTransIdRequest")]
	[ApiResponse(HttpStatusCode.InternalServerError, "The token could not be created with the transaction ID given.")]
	[ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
	public class CreateOmniTokenWithTransIdRequest : ApiRequest, IReturn<CreateOmniTokenResponse>, ILaneIdentifier, IRequestId
	{
        [DataMember(Name = "transactionId", IsRequired = true)]
        [ApiMember(Name = "transactionId", ParameterType = "path", DataType = "string", IsRequired = true, Description = "The ID of a previous transaction.")]
        [swagger.Parameters(Max = "19")]
        public string TransactionId { get; set; }

        [DataMember(Name = "vaultId", IsRequired = false)]
        [Description("The Vault ID with Omni.")]
        [swagger.Parameters(Max = "10")]
		public string VaultId { get; set; }

		[Description("The lane ID.")]
		[DataMember(Name = "laneId", IsRequired = true)]
        [swagger.Parameters]
		public int LaneId { get; set; }

		/// <summary>
		/// Throws on the first failing check, so a request missing both values reports only laneId.
		/// </summary>
		internal void Validate()
		{
			// A lane ID of 0, which is the int default when none is sent, counts as missing, and
			// so does any negative number.
			if (LaneId <= 0)
			{
				throw new RequestArgumentNullException("laneId");
			}

			// Null, empty and whitespace-only IDs such as "  " are all rejected.
			if (string.IsNullOrWhiteSpace(TransactionId))
			{
				throw new RequestArgumentNullException("transactionId");
			}
		}
	}
}
