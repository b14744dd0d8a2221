/*
 * Builds the exception message text used when a file or stream does not match its stored SHA-512
 * digest.
 */
namespace Welsavo.TriPos.Crypto.Sha512.Const
{
    public static class Sha512Messages
    {
        public static string SignatureVerificationMismatch(string inputFilename, string signatureFilename) =>
            $"Signature verification mismatch inputFilename:{inputFilename} vs signatureFilename:{signatureFilename}";
    }
}
