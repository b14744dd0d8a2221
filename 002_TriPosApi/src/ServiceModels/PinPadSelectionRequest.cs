using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Provide a custom selection prompt with options to the PIN Pad
    /// </summary>
    [TriPosRoute("/v1/pinPadSelectionPrompt", "GET", "pinPadSelectionPrompt", Summary = "[Deprecated] Displays a custom PIN pad prompt with custom selection options")]
    [ApiResponse(System.Net.HttpStatusCode.InternalServerError, "Returned if the cardholder doesn't respond within the specified amount of time.")]
    [DataContract(Name = "pinPadSelectionRequest")]
    public class PinPadSelectionRequest : ApiRequest, IReturn<PinPadSelectionResponse>
    {
        /// <summary>
        /// Specify the lane desired.
        /// </summary>
        [Description("The desired lane ID.")]
        [ApiMember(ParameterType = "query", IsRequired = true, DataType = "string", Name = "laneId", Description = "The lane ID.")]
        [DataMember(Name = "laneId")]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// The prompt text to be displayed to the cardholder
        /// </summary>
        [Description("The PIN pad prompt text.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "promptText", Description = "The text to display to the cardholder.")]
        [DataMember(Name = "promptText")]
        [Parameters(Max = "1000", DefaultParam = "")]
        public string PromptText { get; set; }

        /// <summary>
        /// A pipe delimited list of options
        /// </summary>
        [Description("The PIN pad selection options.")]
        [ApiMember(ParameterType = "query", IsRequired = true, DataType = "string", Name = "options", Description = "The options to provide to the cardholder. Separate each option with a pipe '|' (e.g. options=one|two|three)")]
        [DataMember(Name = "options")]
        [Parameters(Max = "32", DefaultParam = "")]
        public string Options { get; set; }

        /// <summary>
        /// The multipe lines of text to be displayed on the idle screen
        /// </summary>
        [Description("The list of individual lines of text to be displayed on the PIN pad. Separate each line of text with a pipe '|' (e.g. multiLineText=promptLine1|promptLine2). Only some PIN pads support multi-line display. The maximum number of lines and characters per line varies among PIN pads. Please test the multi-line text with the desired PIN pad to make sure it is displayed as expected.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "multiLinePromptText", Description = "The list of individual lines of text to be displayed on the PIN pad.")]
        [DataMember(Name = "multiLinePromptText")]
        [Parameters(Max = "1000", DefaultParam = "")]
        public string MultiLinePromptText { get; set; } = string.Empty;
    }
}
