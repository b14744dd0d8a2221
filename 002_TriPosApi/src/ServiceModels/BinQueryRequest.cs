/*
 * Request for GET /v1/binQuery/{laneId}, which reads a swiped or inserted card on the given lane
 * and has the host check which BIN range the card falls in. The route attribute names the express
 * method it maps to. The response attributes document a 404 for cards missing from the BIN table
 * and a 401 for missing credentials. The lane ID comes from the path and the two optional flags
 * from the query string.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Net;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.Api.ServiceModels;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;


namespace TriPos.Api.ServiceModels
{
    [TriPosRoute("/v1/binQuery/{laneId}", "GET", "binQuery",
        Summary = "Determine if a card falls into a specific BIN range such as prepaid, healthcare, or debit",
        ExpressMethods = "EnhancedBINQuery",
        Notes = "Use the GET /binQuery/{laneId} endpoint to determine if a card falls into a specific BIN range such as prepaid, healthcare, or debit. The BIN query endpoint always makes an online call to the host in order to ensure the most up-to-date BIN information. If the card swiped or inserted is not found in the online BIN table, this endpoint returns a 404 Not Found HTTP response.")]
    [DataContract(Name = "binQueryRequest")]
    [ApiResponse(HttpStatusCode.NotFound, "Returned if card is not found in the BIN table")]
    [ApiResponse(HttpStatusCode.Unauthorized, "Returned if the AcceptorId, AccountId, AccountToken and TerminalId (config file only) are not provided in the HTTP request header or in the config file.")]
    public class BinQueryRequest : ApiRequest, IReturn<BinQueryResponse>, ILaneLockingRequest
    {
        // Gets or sets the lane ID.
        [DataMember(Name = "laneId", IsRequired = true)]
        [Description("The lane ID.")]
        [ApiMember(Name = "laneId", ParameterType = "path", IsRequired = true, DataType = "int", Description = "The lane ID.")]
        [Parameters(Max = "", DefaultParam = "0")]
        public int LaneId { get; set; }

        /// <summary>
        /// The wire name is invokeManualEntry, but the C# property is spelled InokeManualEntry, so
        /// code must use the property name exactly as written.
        /// </summary>
        [DataMember(Name = "invokeManualEntry", IsRequired = false)]
        [Description(" Invokes manual card entry.")]
        [ApiMember(Name = "invokeManualEntry", ParameterType = "query", IsRequired = false, DataType = "boolean", Description = "The flag that invokes manual entry directly.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool InokeManualEntry { get; set; }

        /// <summary>
        /// Unlike invokeManualEntry, this flag is text such as "true" rather than a bool, and
        /// nothing in this class parses it.
        /// </summary>
        [DataMember(Name = "isCscSupported", IsRequired = false)]
        [Description("Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [ApiMember(Name = "isCscSupported", ParameterType = "query", IsRequired = false, DataType = "string", Description = "Invokes prompt for cardholder to enter card security code for manual keyed card entry.")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public string IsCscSupported { get; set; }
    }
}
