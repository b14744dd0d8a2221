/*
 * Defines the POST /v1/scrollingDisplay request: a lane ID, one new line of text, and the running
 * subtotal, tax and total. All display values stay strings and are never parsed or reformatted.
 * ToDto copies them, together with the acceptor, account, request, application and token values
 * inherited from ApiRequest, into ScrollingDisplayRequestDto. IReturn declares DisplayResponse as
 * the reply type, not the ScrollingDisplayResponse class defined alongside it.
 */
using ServiceStack;
using ServiceStack.DataAnnotations;
using System.Net;
using System.Runtime.Serialization;
using TriPos.Api.Common;
using TriPos.SelfHostService.swagger;

namespace TriPos.Api.ServiceModels
{
    [DataContract(Name = "scrollingDisplayRequest")]
    [ApiResponse(HttpStatusCode.BadRequest, "Returned if parameter values are missing or invalid.")]
    [TriPosRoute("/v1/scrollingDisplay", "POST", "scrollingDisplay", Summary = "Displays an item on an area of the PIN pad screen that scrolls as items are added.", Notes = "Use the scrolling display endpoint to repeatedly add items to a scroll area of the PIN pad screen while displaying the subtotal, tax, and total of the transaction. This endpoint returns an HTTP status code of 200 if the text was successfully displayed on the PIN pad. See <a href='../help/kb/scrollingdisplay.html'>scrolling display documentation</a> fore more information.")]
    public class ScrollingDisplayRequest : ApiRequest, IReturn<DisplayResponse>, ILaneLockingRequest
    {
        /// <summary>
        /// A plain int, so an omitted lane deserializes as 0 rather than null.
        /// </summary>
        [Description("The lane ID.")]
        [DataMember(Name = "laneId", IsRequired = true)]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        [Description("The new text line to be added in the scrolling area of the PIN pad screen. It typically includes a description and the price of an individual item (i.e. Cookies... $3.99).")]
        [DataMember(Name = "lineItem", IsRequired = true)]
        [Parameters(Max = "256", DefaultParam = "")]
        public string LineItem { get; set; }

        /// <summary>
        /// The subtotal, tax and total are shown on the PIN pad as sent, so the client supplies the
        /// formatting, such as a currency sign or decimal places.
        /// </summary>
        [Description("The new subtotal of all the scanned items including the new line item.")]
        [DataMember(Name = "subtotal", IsRequired = true)]
        [Parameters(Max = "16", DefaultParam = "")]
        public string Subtotal { get; set; }

        [Description("The tax value of the new subtotal.")]
        [DataMember(Name = "tax", IsRequired = true)]
        [Parameters(Max = "16", DefaultParam = "")]
        public string Tax { get; set; }

        [Description("The value of the new subtotal and tax.")]
        [DataMember(Name = "total", IsRequired = true)]
        [Parameters(Max = "12", DefaultParam = "")]
        public string Total { get; set; }

        /// <summary>
        /// A one-to-one copy of the fields. A field added to the request must also be added here,
        /// or it never reaches the DTO.
        /// </summary>
        public Shared.Models.ScrollingDisplayRequestDto ToDto()
        {
            return new Shared.Models.ScrollingDisplayRequestDto()
            {
                LaneId = LaneId,
                LineItem = LineItem,
                Subtotal = Subtotal,
                Tax = Tax,
                Total = Total,
                AcceptorId = AcceptorId,
                AccountId = AccountId,
                RequestId = RequestId,
                ApplicationId = ApplicationId,
                AccountToken = AccountToken
            };
        }
    }
}
