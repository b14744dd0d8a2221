/*
 * Writes a file's SHA-512 digest as raw bytes to a signature file, and later checks a file or
 * in-memory data against such a digest. Create and both Validate overloads share no state, and
 * each makes its own SHA512 instance. Validate never returns false: a length or byte mismatch
 * throws HashException carrying the text from Sha512Messages, so callers treat a normal return as
 * a match.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
// ReSharper disable All
using Welsavo.TriPos.Crypto.Contracts.Exceptions;
using Welsavo.TriPos.Crypto.Sha512.Const;
using Welsavo.TriPos.Validation.Contracts.Logic;

namespace Welsavo.TriPos.Crypto.Sha512.Hashing
{
    public class FileSignature
    {
        private const string DefaultSignedExtension = ".sig";

        public bool Create(string inputFilename, string signatureFilename = "")
        {
            Guard.ThrowIfNullOrEmpty(inputFilename, "inputFilename");
            Guard.ThrowIfFileNotFound(inputFilename, "inputFilename");

            FileInfo fileInfo = new FileInfo(inputFilename);
            SHA512 sha = SHA512.Create();

            // A null, empty or whitespace-only signature path falls back to the input path with
            // its extension swapped, so reports/data.bin gives reports/data.sig.
            if (string.IsNullOrWhiteSpace(signatureFilename))
            {
                signatureFilename = Path.ChangeExtension(inputFilename, DefaultSignedExtension);
            }

            using (FileStream fileStream = fileInfo.OpenRead())
            {
                // The signature file holds only the 64 digest bytes, with no header, and replaces
                // any file already at that path.
                File.WriteAllBytes(signatureFilename, sha.ComputeHash(fileStream));
                // Reports whether the signature file is present after the write.
                return File.Exists(signatureFilename);
            }
        }

        public bool Validate(string inputFilename, string signatureFilename)
        {
            Guard.ThrowIfNullOrEmpty(inputFilename, "inputFilename");
            Guard.ThrowIfNullOrEmpty(signatureFilename, "signatureFilename");
            Guard.ThrowIfFileNotFound(inputFilename, "inputFilename");
            Guard.ThrowIfFileNotFound(signatureFilename, "signatureFilename");

            SHA512 sha = SHA512.Create();
            byte[] inputHash = sha.ComputeHash(File.ReadAllBytes(inputFilename));

            byte[] signatureData = File.ReadAllBytes(signatureFilename);

            // Checked first so the byte comparison below cannot index past inputHash when the
            // signature is longer, and a shorter signature cannot pass by matching only a prefix.
            if (signatureData.Length != inputHash.Length)
            {
                throw new HashException(Sha512Messages.SignatureVerificationMismatch(inputFilename, signatureFilename));
            }

            // Any byte that differs at the same index fails validation.
            if(signatureData.Where((t, index) => t != inputHash[index]).Any())
            {
                throw new HashException(Sha512Messages.SignatureVerificationMismatch(inputFilename, signatureFilename));
            }

            return true;
        }

        public bool Validate(MemoryStream inputFileStream, MemoryStream signatureFileStream)
        {
            Guard.ThrowIfNull(inputFileStream, "inputFileStream");
            Guard.ThrowIfNull(signatureFileStream, "signatureFileStream");

            SHA512 sha = SHA512.Create();
            // ToArray copies the whole stream content whatever its current Position, so callers
            // need not rewind the streams.
            byte[] inputHash = sha.ComputeHash(inputFileStream.ToArray());

            byte[] signatureData = signatureFileStream.ToArray();
            
            if (signatureData.Length != inputHash.Length)
            {
                // The message uses the parameter names because streams carry no file name.
                throw new HashException(Sha512Messages.SignatureVerificationMismatch("inputFileStream", "signatureFileStream"));
            }

            if (signatureData.Where((t, index) => t != inputHash[index]).Any())
            {
                throw new HashException(Sha512Messages.SignatureVerificationMismatch("inputFileStream", "signatureFileStream"));
            }

            return true;
        }
    }
}
