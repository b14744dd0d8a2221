using System.IO;
using System.Linq;
using System.Security.Cryptography;
// ReSharper disable All
using jlf = Welsavo.TriPos.Validation.Contracts.Logic.Guard;
using cex = Welsavo.TriPos.Crypto.Contracts.Exceptions;
using cmx = Welsavo.TriPos.Crypto.Sha512.Const.Sha512Messages;

namespace Welsavo.TriPos.Crypto.Sha512.Hashing
{
    public class FileSignature
    {
        private const string DefaultSignedExtension = ".sig";

        public bool Create(string inputFilename, string signatureFilename = "")
        {
            jlf.ThrowIfNullOrEmpty(inputFilename, "inputFilename");
            jlf.ThrowIfFileNotFound(inputFilename, "inputFilename");

            FileInfo fileInfo = new FileInfo(inputFilename);
            SHA512 sha = SHA512.Create();

            if (string.IsNullOrWhiteSpace(signatureFilename))
            {
                signatureFilename = Path.ChangeExtension(inputFilename, DefaultSignedExtension);
            }

            using (FileStream fileStream = fileInfo.OpenRead())
            {
                File.WriteAllBytes(signatureFilename, sha.ComputeHash(fileStream));
                return File.Exists(signatureFilename);
            }
        }

        public bool Validate(string inputFilename, string signatureFilename)
        {
            jlf.ThrowIfNullOrEmpty(inputFilename, "inputFilename");
            jlf.ThrowIfNullOrEmpty(signatureFilename, "signatureFilename");
            jlf.ThrowIfFileNotFound(inputFilename, "inputFilename");
            jlf.ThrowIfFileNotFound(signatureFilename, "signatureFilename");

            SHA512 sha = SHA512.Create();
            byte[] inputHash = sha.ComputeHash(File.ReadAllBytes(inputFilename));

            byte[] signatureData = File.ReadAllBytes(signatureFilename);

            if (signatureData.Length != inputHash.Length)
            {
                throw new cex.HashException(cmx.SignatureVerificationMismatch(inputFilename, signatureFilename));
            }

            if(signatureData.Where((t, index) => t != inputHash[index]).Any())
            {
                throw new cex.HashException(cmx.SignatureVerificationMismatch(inputFilename, signatureFilename));
            }

            return true;
        }

        public bool Validate(MemoryStream inputFileStream, MemoryStream signatureFileStream)
        {
            jlf.ThrowIfNull(inputFileStream, "inputFileStream");
            jlf.ThrowIfNull(signatureFileStream, "signatureFileStream");

            SHA512 sha = SHA512.Create();
            byte[] inputHash = sha.ComputeHash(inputFileStream.ToArray());

            byte[] signatureData = signatureFileStream.ToArray();
            
            if (signatureData.Length != inputHash.Length)
            {
                throw new cex.HashException(cmx.SignatureVerificationMismatch("inputFileStream", "signatureFileStream"));
            }

            if (signatureData.Where((t, index) => t != inputHash[index]).Any())
            {
                throw new cex.HashException(cmx.SignatureVerificationMismatch("inputFileStream", "signatureFileStream"));
            }

            return true;
        }
    }
}
