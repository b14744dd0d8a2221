/*
 * Carries issuer script results, as a TLV collection, for one transaction id.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class TransactionUpdateRequestDto : RequestBaseDto
    {
        public string TransactionId { get; set; }
        public TlvCollection IssuerScriptResults { get; set; }
    }
}
