/*
 * Defines the void request, keyed by transaction id with optional clerk, shift, ticket and
 * reference fields, and the void response, which adds card logo, terminal id and account number to
 * BaseResponseDto.
 */
using System;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class VoidRequestDto : RequestBaseDto
    {
        /// <summary>
        /// Nullable, so an unset code stays distinguishable from the enum's default value.
        /// </summary>
        public CardHolderPresentCodeDto? CardHolderPresentCode { get; set; }
        public string ClerkNumber { get; set; }
        public TransactionIdRequestConfigurationDto Configuration { get; set; }
        public string ReferenceNumber { get; set; }
        public string ShiftId { get; set; }
        public string TicketNumber { get; set; }
        public string TransactionId { get; set; }
        public string TerminalType { get; set; }
    }

    public class VoidResponseDto : BaseResponseDto
    {
        public string CardLogo { get; set; }
        public string TerminalId { get; set; }
        public string AccountNumber { get; set; }
    } //end Void
}
