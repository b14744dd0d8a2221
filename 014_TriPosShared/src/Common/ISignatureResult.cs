/*
 * Pairs captured signature data with the status code that explains it.
 */
using TriPos.Shared.Models;

namespace TriPos.Shared.Common
{
    public interface ISignatureResult
    {
        SignatureData Signature { get; set; }
        SignatureStatusCodeDto SignatureStatusCodeDto { get; set; }
    }
}
