/*
 * Request for GET /v1/signature/{laneId}, which shows a signature form on a lane's pinpad and
 * returns a GetLaneSignatureResponse. The lane id comes from the URL path. The header, subheader,
 * prompt text and form name are documented as query parameters with maximum lengths of 256, 1000,
 * 1000 and 16. Form is documented as required with the options "simple" and "contract", yet its
 * initializer is an empty string. So if a client leaves it out, the property is empty rather than
 * null. The class implements ILaneLockingRequest alongside IReturn, like the other pinpad requests
 * here.
 */
using ServiceStack;
using TriPos.Api.Common;
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.Shared.Common;
using TriPos.Shared.Extensions;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Get signature request.
    /// </summary>
    [TriPosRoute("/v1/signature/{laneId}", "GET",
        "laneSignature", Summary = "Displays the specified signature form",
        Notes = "Use the signature endpoint to get a cardholder signature via the pinpad. " +
                "See <a href='../help/kb/signature.html'>signature documentation</a> for more information.")]
    [DataContract(Name = "getLaneSignatureRequest")]
    public class GetLaneSignatureRequest : ApiRequest, IReturn<GetLaneSignatureResponse>, ILaneLockingRequest
    {

        /// <summary>
        /// Lane id.
        /// </summary>
        [Description("The lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [ApiMember(Name = "laneId",
           ParameterType = "path",
           IsRequired = true,
           DataType = "int",
           Description = "The lane ID.")]

        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// The text to be displayed on the header.
        /// </summary>
        [Description("The PIN pad header text.")]
        [ApiMember(
            ParameterType = "query",
            IsRequired = false,
            DataType = "string",
            Name = "header",
            Description = "The header text to display to the cardholder.")]
        [DataMember(Name = "header")]
        [Parameters(Max = "256", DefaultParam = "")]
        public string Header { get; set; }

        /// <summary>
        /// The text to be displayed after the header.
        /// </summary>
        [Description("The PIN pad subheader text.")]
        [ApiMember(
            ParameterType = "query",
            IsRequired = false,
            DataType = "string",
            Name = "subHeader",
            Description = "The subheader text to display to the cardholder.")]
        [DataMember(Name = "subHeader")]
        [Parameters(Max = "1000", DefaultParam = "")]
        public string SubHeader { get; set; }

        /// <summary>
        /// Text to be displayed when requesting the customer enter their PIN.
        /// </summary>
        [Description("The PIN pad prompt text.")]
        [ApiMember(
            ParameterType = "query",
            IsRequired = false,
            DataType = "string",
            Name = "text",
            Description = "The text to display to the cardholder.")]
        [DataMember(Name = "text")]
        [Parameters(Max = "1000", DefaultParam = "")]
        public string Text { get; set; }


        /// <summary>
        /// The signature form to return
        /// </summary>
        [Description("The signature form to display. Options are 'simple' and 'contract'.")]
        [ApiMember(
            ParameterType = "query",
            IsRequired = true,
            DataType = "string",
            Name = "form",
            Description = "The signature form to display. Options are 'simple' and 'contract'. <a href='../help/kb/signature.html'>more &raquo;</a>")]
        [DataMember(Name = "form")]
        [Parameters(Max = "16", DefaultParam = "")]
        public string Form { get; set; } = string.Empty;

        /// <summary>
        /// GotoIdle has DataMember and Parameters but no Description or ApiMember attribute, so the
        /// query-parameter docs that list the members above do not list it. When it is not supplied
        /// it keeps the bool default, false, which matches its documented DefaultParam.
        /// </summary>
        [DataMember(Name = "gotoIdle")]
        [Parameters(Max = "5", DefaultParam = "false")]
        public bool GotoIdle { get; set; }
    }
}
