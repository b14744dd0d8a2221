/*
 * Validates a staged gzip file in three checks run in order: extension, decompressed line format,
 * and signature against the matching ".tri" file. Only the first failing check runs to completion,
 * and the result carries that check's messages alone. All the work is synchronous; the task
 * returned is already complete.
 */
namespace Welsavo.TriPos.BinTable.Logic;

using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Contracts.Models;
using Crypto.Sha512.Hashing;

public static class BinTableFileValidator
{
    #region interface implements

    /// <summary>
    /// The result starts as valid, and each later check runs only if the one before it passed.
    /// </summary>
    public static Task<BinFileValidationResult> ValidateAsync(string rootPath, string fileName)
    {
        var binFileValidationResult = new BinFileValidationResult();

        binFileValidationResult.IsFileValid = true;

        // lets validate file extension first

        var fileExtensionValidation = ValidateFileExtension(rootPath, fileName);

        if (!fileExtensionValidation.IsFileValid)
        {
            // Replaces the result's message list with the failing check's list instead of merging
            // them.
            binFileValidationResult.Messages = fileExtensionValidation.Messages;

            binFileValidationResult.IsFileValid = fileExtensionValidation.IsFileValid;
        }
        else
        {
            var fileFormatValidation = ValidateFileFormat(rootPath, fileName);

            if (!fileFormatValidation.IsFileValid)
            {
                binFileValidationResult.Messages = fileFormatValidation.Messages;

                binFileValidationResult.IsFileValid = fileFormatValidation.IsFileValid;
            }
            else
            {
                var fileSignatureValidation = ValidateFileSignature(rootPath, fileName);

                if (!fileSignatureValidation.IsFileValid)
                {
                    binFileValidationResult.Messages = fileSignatureValidation.Messages;

                    binFileValidationResult.IsFileValid = fileSignatureValidation.IsFileValid;
                }
            }
        }

        return Task.FromResult(binFileValidationResult);
    }

    #endregion interface implements

    #region private methods

    private static BinFileValidationResult ValidateFileExtension(string filePath, string fileName)
    {
        var binFileValidationResult = new BinFileValidationResult { IsFileValid = true };

        // Only the last extension counts, case-insensitively. "bins.GZ" and "bins.tar.gz" pass,
        // while "bins.gz.tri" fails.
        if (!string.Equals(Path.GetExtension(Path.Combine(filePath, fileName)), ".gz", System.StringComparison.OrdinalIgnoreCase))
        {
            binFileValidationResult.IsFileValid = false;

            binFileValidationResult.Messages.Add(string.Concat(fileName, " file extension does not matched"));
        }

        return binFileValidationResult;
    }

    private static BinFileValidationResult ValidateFileFormat(string filePath, string fileName)
    {
        var binFileValidationResult = new BinFileValidationResult() { IsFileValid = true };

        string? line;
        using (var fileStream = File.OpenRead(Path.Combine(filePath, fileName)))
        {
            using (var streamReader = new StreamReader(new GZipStream(fileStream, CompressionMode.Decompress)))
            {
                // An empty decompressed stream never enters the loop and passes.
                while ((line = streamReader.ReadLine()) is not null)
                {
                    // Header and trailer lines are skipped; every other line must be a data record:
                    // lines of 38 or fewer characters after trimming and lines without "^" reject
                    // the whole file.
                    if (line.StartsWith("HEADER", System.StringComparison.InvariantCultureIgnoreCase)
                        || line.StartsWith("TRAILR", System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    // The length is measured after trimming, but "^" is searched in the untrimmed
                    // line. A blank line fails (length 0), and so does a 40-character line with no
                    // "^". A 39-character line containing "^" passes.
                    if (line.Trim().Length <= 38
                        || !line.Contains("^"))
                    {
                        binFileValidationResult.IsFileValid = false;

                        binFileValidationResult.Messages.Add(string.Concat("[", Path.Combine(filePath, fileName), "]", " file does not contain valid content."));

                        // Stops at the first bad line, so the result holds a single message.
                        break;
                    }
                }
            }

            fileStream.Close();

            return binFileValidationResult;
        }
    }

    /// <summary>
    /// Compares the source file's raw compressed bytes against the decompressed contents of the
    /// gzip-compressed ".tri" file, with both held fully in memory. When Validate returns false,
    /// the result becomes invalid without a message; only an exception adds one.
    /// </summary>
    private static BinFileValidationResult ValidateFileSignature(string filePath, string fileName)
    {
        var binFileValidationResult = new BinFileValidationResult() { IsFileValid = true };

        var signatureFileName = Path.Combine(filePath, string.Concat(fileName, ".tri"));

        var sourceFileInfo = new FileInfo(Path.Combine(filePath, fileName));

        var signatureFileInfo = new FileInfo(signatureFileName);

        if (!sourceFileInfo.Exists)
        {
            // The FileInfo is formatted through its ToString, which yields a path.
            binFileValidationResult.Messages.Add(string.Format("[{0}] source file for signature verification does not exist.", sourceFileInfo));
            binFileValidationResult.IsFileValid = false;
            return binFileValidationResult;
        }

        if (!signatureFileInfo.Exists)
        {
            binFileValidationResult.Messages.Add(string.Format("[{0}] signature file for signature verification does not exist.", signatureFileInfo));
            binFileValidationResult.IsFileValid = false;
            return binFileValidationResult;
        }

        using (var file = sourceFileInfo.OpenRead())
        {
            // By default the GZipStream disposes the signature file stream it wraps, so the inner
            // OpenRead needs no using of its own.
            using (var gzSignatureFile = new GZipStream(signatureFileInfo.OpenRead(), CompressionMode.Decompress))
            {
                var fileArray = new MemoryStream();
                file.CopyTo(fileArray);

                var fileToMemoryStream = new MemoryStream();
                gzSignatureFile.CopyTo(fileToMemoryStream);

                var hash = new FileSignature();
                try
                {
                    binFileValidationResult.IsFileValid = hash.Validate(fileArray, fileToMemoryStream);
                }
                catch (System.Exception ex)
                {
                    binFileValidationResult.Messages.Add(string.Concat("[", signatureFileInfo.FullName, "]", " signature verification mismatch: ", ex.Message));
                    binFileValidationResult.IsFileValid = false;
                }
            }
        }

        return binFileValidationResult;
    }

    #endregion private methods
}
