/*
 * Lists the encryption modes VSD and NOE, with Unknown as the zero default.
 */
namespace TriPos.PinPads.VeriFone.Requests.CXPI
{
    public enum EncryptionMode
    {
        Unknown,
        VSD,
        NOE,
    }
}
