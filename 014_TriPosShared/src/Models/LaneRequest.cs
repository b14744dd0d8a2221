/*
 * Adds a lane's clerk, shift, ticket and reference identifiers to the shared request fields, plus
 * an optional cardholder-present code.
 */
using System.Diagnostics.CodeAnalysis;
using ServiceStack;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class LaneRequest : RequestBaseDto
    {
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        public string ClerkNumber { get; set; }
        public string ReferenceNumber { get; set; }
        public string ShiftId { get; set; }
        public string TicketNumber { get; set; }
    }
}
