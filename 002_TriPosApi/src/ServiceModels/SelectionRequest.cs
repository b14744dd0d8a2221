/*
 * Describes the request and response for the pinpad selection endpoint, reached through
 * ServiceStack with the route GET /v1/selection/{laneId}. LaneId comes from the path, and the
 * other properties come from the query string under the names in their DataMember and ApiMember
 * attributes. Those attributes also drive the Swagger output, and ApiAllowableValues limits the
 * documented choices for "form" to the SelectionForm values. IReturn<SelectionResponse> ties this
 * request to its response type. Text and MultiLineText start as empty strings, so an absent query
 * value leaves them empty, while Header, SubHeader, Options and Form stay null. Options and
 * MultiLineText carry several entries in one string split by pipes, so "one|two|three" stands for
 * three options.
 */
using System.Net;
using System.Runtime.Serialization;
using AutoMapper;
using ServiceStack;
using ServiceStack.DataAnnotations;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Models;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// Describes a selection request, which prompts the cardholder for input via the pinpad
    /// </summary>
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if either the 'text' or 'options' parameter is empty when the form is 'MultiOption' or if the 'options' parameter is empty when the form is MultiOptionTextArea.")]
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if the 'form' parameter is empty or invalid.")]
    [ApiResponse(HttpStatusCode.InternalServerError, "Returned if the cardholder doesn't respond within the specified amount of time.")]
    [TriPosRoute("/v1/selection/{laneId}", "GET", "selection", Summary = "Displays the specified selection form", Notes = "Use the selection endpoint to get cardholder selections via the pinpad. See <a href='../help/kb/selection.html'>selection documentation</a> for more information.")]
    [DataContract(Name = "selectionRequest")]
    public class SelectionRequest : ApiRequest, IReturn<SelectionResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// Gets or sets the lane identifier.
        /// </summary>
        [Description("The desired lane ID.")]
        [ApiMember(ParameterType = "path", IsRequired = true, DataType = "string", Name = "laneId", Description = "The lane ID.")]
        [DataMember(Name = "laneId")]
        [Parameters(DefaultParam = "", Max = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// Gets or sets the requested form.
        /// </summary>
        /// <value>The form.</value>
        [DataMember(Name = "form", IsRequired = true)]
        [Description("The selection form to display. <a href='../help/kb/selection.html'>more&raquo;</a>")]
        [ApiAllowableValues("form", typeof(SelectionForm))]
        [ApiMember(ParameterType = "query", IsRequired = true, DataType = "string", Name = "form", Description = "The selection form to display. <a href='../help/kb/selection.html'>more&raquo;</a>")]
        [Parameters(DefaultParam = "", Max = "4096")]
        public string Form { get; set; }

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>The header.</value>
        [Description("The PIN pad header text.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "header", Description = "The header text to display to the cardholder. This is only used for the YesNoTextArea or MultiOptionTextArea form.")]
        [DataMember(Name = "header")]
        [Parameters(DefaultParam = "", Max = "256")]
        public string Header { get; set; }

        /// <summary>
        /// Gets or sets the sub header.
        /// </summary>
        /// <value>The sub.</value>
        [Description("The PIN pad subheader text.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "subHeader", Description = "The subheader text to display to the cardholder. This is only used for the YesNoTextArea or MultiOptionTextArea form.")]
        [DataMember(Name = "subHeader")]
        [Parameters(DefaultParam = "", Max = "1000")]
        public string SubHeader { get; set; }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        /// <value>The options.</value>
        [Description("The selection options.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "options", Description = "The selection options to provide to the cardholder. Separate each option with a pipe '|' (e.g. options=one|two|three). This is only used with the MultiOption and MultiOptionTextArea forms.")]
        [DataMember(Name = "options")]
        [Parameters(DefaultParam = "", Max = "32")]
        public string Options { get; set; }

        /// <summary>
        /// Gets or sets the request text.
        /// </summary>
        /// <value>The request text.</value>
        [Description("The text to display to the cardholder. For the MultiOption form, this is the prompt text. For the YesNoTextArea form, this is the text for the text area.")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "text", Description = "The text to display to the cardholder. For the MultiOption form, this is the prompt text. For the YesNoTextArea form, this is the text for the text area. Use | (pipe) for newline.")]
        [DataMember(Name = "text")]
        [Parameters(DefaultParam = "", Max = "1000")]
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the multi line text.
        /// </summary>
        /// <value>The multi line text.</value>
        [Description("The list of individual lines of text to be displayed on the PIN pad. Separate each line of text with a pipe '|' (e.g. multiLineText=promptLine1|promptLine2). Only some PIN pads support multi-line display. The maximum number of lines and characters per line varies among PIN pads. Please test the multi-line text with the desired PIN pad to make sure it is displayed as expected. <a href='../help/kb/selection.html'>More&raquo</a>")]
        [ApiMember(ParameterType = "query", IsRequired = false, DataType = "string", Name = "multiLineText", Description = "The list of individual lines of text to be displayed on the PIN pad. Separate each text with a pipe '|' (e.g. multiLineText=promptLine1|promptLine2). For the MultiOption form, this is the prompt text.")]
        [DataMember(Name = "multiLineText")]
        [Parameters(DefaultParam = "", Max = "1000")]
        public string MultiLineText { get; set; } = string.Empty;


    }

    /// <summary>
    /// Describes a selection response.
    /// </summary>
    [DataContract(Name = "selectionResponse")]
    public class SelectionResponse : ApiResponse
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionResponse"/> class.
        /// </summary>
        public SelectionResponse(ServiceStack.Web.IRequest webRequest)
            : base(webRequest)
        {
            // The constructor passes the ServiceStack web request on to the ApiResponse base. It
            // then sets Type to the same name as this class's DataContract, so the type label in
            // the serialized body matches the contract name. SelectionIndex is an int with no
            // initializer, so a response that is never assigned an index reports 0. That value
            // looks the same as a choice of the first option, or of "No" on the YesNoTextArea
            // form.
            this.Type = "selectionResponse";
        }

        /// <summary>
        /// Gets or sets the selection index.
        /// </summary>
        /// <value>The selection index.</value>
        [DataMember(Name = "selectionIndex")]
        [Description("For the YesNoTextArea form, selectionIndex will be 0 when the cardholder selects No and 1 when the cardholder selects Yes. For the MultiOption form, selectionIndex is the zero-based index of the option that the cardholder selected. The first option specified will be considered option 0.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public int SelectionIndex { get; set; }
    }
}
