using System;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Request body for the POST display route, which writes text to the PIN pad on the given lane;
    /// its interfaces mark it as a lane-locking request keyed by lane ID.
    /// </summary>
    [DataContract(Name = "displayRequest")]
    [ApiResponse(System.Net.HttpStatusCode.BadRequest, "Returned if parameter values are missing or invalid.")]
    [TriPosRoute("/v1/display", "POST", "display", Summary = "Displays a text on the PIN pad.",
        Notes = "Use the display endpoint to display a text on the PIN pad. This endpoint returns an HTTP status " +
                "code of 200 if the text was successfully displayed on the PIN pad. See " +
                "<a href='../help/kb/display.html'>display documentation</a> fore more information.")]
    public class DisplayRequest : ApiRequest, IReturn<DisplayResponse>, ILaneLockingRequest,
        TriPos.Shared.Common.ILaneIdentifier, TriPos.Shared.Requests.IRequestId
    {
        /// <summary>
        /// Required in the body, so a request without a lane ID is rejected rather than defaulting
        /// to lane 0.
        /// </summary>
        [DataMember(Name = "laneId", IsRequired = true)]
        [Description("The lane ID.")]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// Sets the full text to be displayed on the PIN pad.
        /// triPOS will break the text into multiple lines based upon the size of the PIN pad's screen.
        /// Please test the content of the text with the desired PIN pad to verify that it is displayed as expected.
        /// </summary>
        [DataMember(Name = "text", IsRequired = false)]
        [Description("The full text to display on the PIN pad. triPOS may split the text into multiple " +
            "lines based on the size of the PIN pad's screen. Please test the text with the desired PIN pad " +
            "to make sure it is displayed as expected. " + "<a href='../help/kb/display.html'>" + "More&raquo</a>")]
        [Parameters(Max = "1000", DefaultParam = "")]
        public string Text { get; set; }
    }

    /// <summary>
    /// Served over GET, so the lane comes from the path and the prompt and format come from the
    /// query string rather than a body.
    /// </summary>
    [DataContract(Name = "inputRequest")]
    [ApiResponse(System.Net.HttpStatusCode.BadRequest, "Returned if parameter values are missing or invalid.")]
    [ApiResponse(System.Net.HttpStatusCode.InternalServerError, "Returned if the cardholder allows the PIN " +
        "pad to time out before submitting input.")]
    [TriPosRoute("/v1/input/{laneId}", "GET", "input", Summary =
        "Displays the prompt associated to the promptType and accepts input text from the card holder",
        Notes = "Use the input endpoint to prompt the cardholder for input. This endpoint returns " +
            "an HTTP status code of 200 if the cardholder pressed the ok or cancel button. See " +
            "<a href='../help/kb/input.html'>input documentation</a> for more information.")]
    public class InputRequest : ApiRequest, IReturn<InputResponse>, ILaneLockingRequest,
        TriPos.Shared.Common.ILaneIdentifier, TriPos.Shared.Requests.IRequestId
    {
        /// <summary>
        /// Declared as a string path parameter for the API docs but bound to an int, so the path
        /// segment must parse as a whole number.
        /// </summary>
        [DataMember(Name = "laneId")]
        [ApiMember(ParameterType = "path", IsRequired = true, DataType = "string", Name = "laneId", Description = "The lane ID.")]
        [Description("The lane ID.")]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// Specifies the type of prompt to be displayed on the pin pad.
        /// This field is required.  
        /// </summary>
        [DataMember(Name = "promptType")]
        [ApiMember(ParameterType = "query", IsRequired = true, DataType = "string", Name = "promptType", Description = "The type of prompt to display on the PIN pad. " + "<a href='../help/kb/input.html'>" + "more&raquo;</a>")]
        [Description("The type of prompt to display on the PIN pad.")]
        [Parameters(Max = "32", DefaultParam = "")]
        public string PromptType { get; set; }


        /// <summary>
        /// Defines how the input should be formatted on the pinpad.
        /// </summary>
        [DataMember(Name = "formatType")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "formatType", Description = "The PIN pad uses this format to display the input on the PIN pad as the cardholder enters it. " + "<a href='../help/kb/input.html'>" + "more&raquo;</a>")]
        [Description("The PIN pad uses this format to display the input on the PIN pad as the cardholder enters it.")]
        [Parameters(Max = "40", DefaultParam = "null")]
        public string FormatType { get; set; }   
    }

    /// <summary>
    /// Carries no fields of its own; the inherited response fields are all the display call
    /// returns.
    /// </summary>
    [DataContract(Name = "displayResponse")]
    public class DisplayResponse : ApiResponse
    {
        /// <summary>
        /// The web request is passed to the base response so it can build its common fields from
        /// it.
        /// </summary>
        public DisplayResponse(ServiceStack.Web.IRequest webRequest) : base(webRequest)
        {
            // Type is camel-cased here but Pascal-cased in InputResponse, so clients comparing
            // this value exactly must expect both spellings.
            Type = "displayResponse";
        }
    }

    /// <summary>
    /// Holds what the cardholder typed and whether they confirmed or cancelled.
    /// </summary>
    [DataContract(Name = "inputResponse")]
    public class InputResponse : ApiResponse
    {
        /// <summary>
        /// The web request is passed to the base response so it can build its common fields from
        /// it.
        /// </summary>
        public InputResponse(ServiceStack.Web.IRequest webRequest) : base(webRequest)
        {
            // This casing differs from the "inputResponse" data contract name; change it only
            // together with any client that reads this value.
            Type = "InputResponse";
        }

        /// <summary>
        /// The text entered by the cardholder into the pinpad's input field.
        /// </summary>
        [DataMember(Name = "inputText")]
        [Description("The raw, unformatted text that the cardholder entered into the input field on the PIN pad.")]
        [Parameters(Max = "1000", DefaultParam = "")]
        public string InputText { get; set; }

        /// <summary>
        /// Defines the interaction the cardholder had with the PIN Pad.
        /// </summary>
        [DataMember(Name = "cardholderAction")]
        [Description("The cardholder interaction with the PIN pad.")]
        [ApiAllowableValues("cardholderAction", typeof(CardholderAction))]
        [Parameters(Max = "32", DefaultParam = "")]
        public CardholderAction CardholderAction { get; set; }
    }
}
