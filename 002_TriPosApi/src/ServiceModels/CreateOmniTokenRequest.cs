/*
 * Describes the POST request that asks for an Omni token from a card read on a given lane,
 * optionally with keyed entry and a security-code prompt. IReturn<CreateOmniTokenResponse> ties it
 * to the response that carries the token, and the class implements ILaneLockingRequest.
 */
using System.Net;
using System.Runtime.Serialization;
using ServiceStack;
using TriPos.Api.Common;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using ServiceStack.DataAnnotations;
using swagger = TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// ExpressMethods takes the TokenCreate member name through nameof, so renaming that member
    /// changes this value with it.
    /// </summary>
    [TriPosRoute("/v1/token/omni", "POST", "createOmniToken", ExpressMethods = nameof(TriPos.Shared.Common.ServiceMethods.TokenCreate),
        Summary = "Creates a Omni token based on a card swipe", Notes = "This endpoint is for swipe capable omni token creation.")]
    [DataContract(Name = "createOmniTokenRequest")]
    [ApiResponse(HttpStatusCode.InternalServerError, "The token could not be created with the card used.")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class CreateOmniTokenRequest : ApiRequest, IReturn<CreateOmniTokenResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// LaneId is the only member marked required; the others set IsRequired to false.
        /// </summary>
        [DataMember(Name = "laneId", IsRequired = true)]
        [Description("Specifies which lane to use.")]
        [swagger.Parameters]
        public int LaneId { get; set; }

        [DataMember(Name = "vaultId", IsRequired = false)]
        [Description("The Vault ID with Omni.")]
        [swagger.Parameters(Max = "10")]
		public string VaultId { get; set; }

        /// <summary>
        /// InokeManualEntry is serialized as "invokeManualEntry", and callers send the DataMember
        /// name, not the property name.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description("Invokes manual card entry.")]
        [swagger.Parameters(Max = "5", DefaultParam = "false")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// IsCscSupported is a string, not a bool, so whatever text the caller sends is kept as
        /// given.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [swagger.Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }

        [DataMember(Name = "configuration", IsRequired = false)]
        [Description("Any value included in this section will override the corresponding value set in the triPOS.config")]
        public TokenRequestConfiguration Configuration { get; set; }
    }
}
