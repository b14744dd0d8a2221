/*
 * Decides which file names need a signature check and verifies a file against a gzip-compressed
 * signature file found under a resource prefix. ValidateFile copies the file and the decompressed
 * signature into memory and passes both to FileSignature. A missing signature file, or an
 * exception during validation, gives false rather than an error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Welsavo.TriPos.Crypto.Sha512.Hashing;
using TriPos.Shared.Logging;

namespace TriPos.PinPads.Common
{
    public class ValidateFileSignature
    {
        const string RbaFileExtension = ".OGZ";
        protected const string PackageFileExtension = ".PGZ";
        const string FormsFileExtension = ".TGZ";
        const string TagsFileExtension = ".XML";

        /// <summary>
        /// This is a case-insensitive substring test, not a suffix test. "FORMS.TGZ" needs a check,
        /// but any name containing "BIN", such as "BINFORMS.TGZ", does not.
        /// </summary>
        public bool IsValidateFileSignatureRequire(string fileNameBase)
        {
            var requireValidateSignature =
                (fileNameBase.ToUpper().Contains(RbaFileExtension) || fileNameBase.ToUpper().Contains(PackageFileExtension) ||
                 fileNameBase.ToUpper().Contains(FormsFileExtension) || fileNameBase.ToUpper().Contains(TagsFileExtension)) &&
                !fileNameBase.ToUpper().Contains("BIN");

            return requireValidateSignature;
        }

        public bool ValidateFile(string fileName, string DiskResourcesPrefix, string SignatureFileExtension)
        {
            var fileInfo = new FileInfo(fileName);
            // The signature path is the prefix joined with the file name plus the signature
            // extension, e.g. prefix "res", file "A.OGZ" and extension ".sig" give "res/A.OGZ.sig"
            // with the platform's separator. The file itself is opened by fileName alone.
            var fileSignatureInfo = new FileInfo(Path.Combine(DiskResourcesPrefix, fileName) + SignatureFileExtension);
            var isValid = false;

            // A missing signature file is logged as a warning and reported as invalid.
            if (!fileSignatureInfo.Exists)
            {
                Log.Warn($"[{fileSignatureInfo.FullName}] signature file for signature verification does not exist.");

                return isValid;
            }

            using (var fileInputStream = fileInfo.OpenRead())
            {
                var signatureStream = fileSignatureInfo.OpenRead();
                // Disposing the GZipStream also disposes the signature stream it wraps.
                using (var decompressed = new GZipStream(signatureStream, CompressionMode.Decompress))
                {
                    var outStreamTemp = new MemoryStream();
                    fileInputStream.CopyTo(outStreamTemp);

                    var outputStreamTempSignature = new MemoryStream();
                    decompressed.CopyTo(outputStreamTempSignature);

                    var signatureVerify = new FileSignature();
                    // Exceptions from Validate are logged and turned into false; exceptions from
                    // opening or copying the files are not caught here.
                    try
                    {
                        isValid = signatureVerify.Validate(outStreamTemp, outputStreamTempSignature);
                        return isValid;
                    }
                    catch (Exception err)
                    {
                        Log.Error("Exception in signature verification." + err.Message);
                        return isValid;
                    }
                }
            }
        }
    }
}
