/*
 * Returns which option the cardholder picked on the PIN pad as a zero-based SelectionIndex, and
 * the constructor sets the Type name.
 */
using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using ServiceStack.Web;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "pinPadSelectionResponse")]
    public class PinPadSelectionResponse : ApiResponse
    {
        public PinPadSelectionResponse(IRequest webRequest) : base(webRequest)
        {
            Type = "pinPadSelectionResponse";
        }

        /// <summary>
        /// The index counts from zero: with options Yes and No passed in that order, choosing No
        /// gives 1.
        /// </summary>
        [DataMember(Name = "selectionIndex")]
        [Description("The zero-based index of the option that the cardholder selected. The first option you pass in will be considered option 0.")]
        [Parameters(DefaultParam = "", Max = "10")]
        public int SelectionIndex { get; set; }
    }
}
