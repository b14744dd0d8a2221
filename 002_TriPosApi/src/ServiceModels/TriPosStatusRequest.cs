/*
 * Implements a liveness echo: GET /v1/status/triPOS/{echo} takes text from the path, and
 * TriPosStatusResponse holds that text with its own _type field. The response does not derive from
 * a shared response base, so these two members are all it serializes.
 */
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "triPosStatusRequest")]
    [TriPosRoute("/v1/status/triPOS/{echo}", "GET", "triposStatus", Summary = "Echos the text passed to triPOS. A successful echo indicates that triPOS is running and responding to requests", Notes = null)]
    public class TriPosStatusRequest : ApiRequest, IReturn<TriPosStatusResponse>
    {
        [ApiMember(Name = "echo", ParameterType = "path", IsRequired = true, DataType = "int", Description = "Text value that will be echoed back in the response.")]
        [Description("Text value that will be echoed back in the response.")]
        [DataMember(Name = "echo", IsRequired = true)]
        [Parameters(Max = "256", DefaultParam = "")]
        public string Echo { get; set; }
    }

    [DataContract(Name = "triPosStatusResponse")]
    public class TriPosStatusResponse
    {
        /// <summary>
        /// Stores the given text as Echo and fixes Type to the contract name; a null echo stays
        /// null.
        /// </summary>
        public TriPosStatusResponse(string echo)
        {
            Echo = echo;
            Type = "triPosStatusResponse";
        }

        [Description("Provided text to be echoed back in the response.")]
        [DataMember(Name = "echo")]
        [Parameters(Max = "256", DefaultParam = "")]
        public string Echo { get; set; }

        [DataMember(Name = "_type")]
        [Description("The type of object held in the result.")]
        [Parameters(Max = "100", DefaultParam = "")]
        public string Type { get; set; }
    }
}
