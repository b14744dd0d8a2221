/*
 * Returns the outcome of an incremental authorization: amount, account, card logo and terminal.
 */
using AutoMapper;
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    [PosApiMapped(Type = typeof(TriPosClientApiV4.TransactionIncrementalAuthorizationResponse))]
    public class IncrementalAuthorizationResponseDto : BaseResponseDto
    {
        public decimal TotalAmount { get; set; }
        public string AccountNumber { get; set; }
        public string CardLogo { get; set; }
        public string TerminalId { get; set; }

        /// <summary>
        /// ReferenceNumber and the token fields are excluded from AutoMapper mapping and must be
        /// set separately.
        /// </summary>
        [IgnoreMap]
        public string ReferenceNumber { get; set; }

        [IgnoreMap]
        public string TokenId { get; set; }

        [IgnoreMap]
        public string TokenProvider { get; set; }
    }
}
