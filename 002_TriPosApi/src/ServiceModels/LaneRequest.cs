using System.Runtime.Serialization;
using ServiceStack.DataAnnotations;
using TriPos.SelfHostService.swagger;
using TriPos.Shared.Common;
using TriPos.Shared.Requests;
using ServiceStack;

namespace TriPos.Api.ServiceModels
{
    /// <summary>
    /// This is the base for lane-bound requests. It carries the lane selection and the optional
    /// reference fields that every derived request also serializes.
    /// </summary>
    [DataContract(Name = "laneRequest")]
    [ApiResponse(System.Net.HttpStatusCode.OK, "Success")]
    public class LaneRequest : ApiRequest, ILaneIdentifier, IRequestId
    {
        /// <summary>
        /// Gets or sets the cardHolderPresentInd
        /// </summary>
        [DataMember(Name = "cardHolderPresentCode", IsRequired = false)]
        [Description("Defines whether the cardholder is present at the transaction. This value is optional, but recommended to be set. If this value is not set in the request, it will be automatically set based on the market code.")]
        [Parameters(Max = "32", DefaultParam = "")]
        [ApiAllowableValues("CardHolderPresentCode", typeof(CardHolderPresentCode))]
        public CardHolderPresentCode? CardHolderPresentCode { get; set; }

        /// <summary>
        /// An optional clerk ID to supply on the transaction.
        /// </summary>
        [DataMember(Name = "clerkNumber", IsRequired = false)]
        [Description("An optional clerk number for reference.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string ClerkNumber { get; set; }

        /// <summary>
        /// Specifies which lane to use. This value is required
        /// </summary>
        [DataMember(Name = "laneId", IsRequired = true)]
        [Description("Specifies which lane to use.")]
        [Parameters(Max = "", DefaultParam = "")]
        public int LaneId { get; set; }

        /// <summary>
        /// A user defined reference number that can be used to link transactions in your system
        /// </summary>
        [DataMember(Name = "referenceNumber", IsRequired = false)]
        [Description("A user defined reference number.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string ReferenceNumber { get; set; }

        /// <summary>
        /// An optional shift ID.
        /// </summary>
        [DataMember(Name = "shiftId", IsRequired = false)]
        [Description("An optional shift id for reference.")]
        [Parameters(Max = "10", DefaultParam = "")]
        public string ShiftId { get; set; }

        /// <summary>
        /// An optional ticket number. This is normally displayed back to the cardholder while a transaction is being processed
        /// </summary>
        [DataMember(Name = "ticketNumber", IsRequired = false)]
        [Description("An optional ticket number.")]
        [Parameters(Max = "50", DefaultParam = "")]
        public string TicketNumber { get; set; }
    }
}
