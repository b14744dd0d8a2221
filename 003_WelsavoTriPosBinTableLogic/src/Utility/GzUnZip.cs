/*
 * Unpacks a gzip-compressed tar archive into a destination folder. It first decompresses into a
 * file under a "TemporaryUnzip" folder in the process's current directory, then extracts the tar
 * entries into the destination, and finally deletes the temporary folder.
 */
namespace Welsavo.TriPos.BinTable.Logic.Utility;

using System.IO;
using System.Text;
using Compression.Providers.Gzip.Logic;
using ICSharpCode.SharpZipLib.Tar;
using Validation.Contracts.Logic;

public static class GzUnZip
{
    public static void ExtractFilesToStaging(FileInfo fileToDecompress, string destinationPath)
    {
        Guard.ThrowIfNull(fileToDecompress, nameof(fileToDecompress));
        Guard.ThrowIfNullOrEmpty(destinationPath, nameof(destinationPath));

        var currentFileName = fileToDecompress.FullName;

        var temporaryUnzipPath = Path.Combine(Directory.GetCurrentDirectory(), "TemporaryUnzip");

        if (!Directory.Exists(temporaryUnzipPath))
        {
            Directory.CreateDirectory(temporaryUnzipPath);
        }

        // Drops only the last extension from the name: "bins.tar.gz" with extension ".gz" becomes
        // "bins.tar".
        var temporaryUnzipFilename = Path.Combine(temporaryUnzipPath, Path.GetFileName(currentFileName.Remove(currentFileName.Length - fileToDecompress.Extension.Length)));

        using (FileStream decompressedFileStream = File.Create(temporaryUnzipFilename))
        {
            using var gzipFileCompression = new GzipFileCompression();

            var gz = gzipFileCompression.DecompressFile(currentFileName, true);
            gz.CopyTo(decompressedFileStream);
        }

        ExtractTar(temporaryUnzipFilename, destinationPath);

        // Deleted recursively, so any other content in that folder goes too. If an earlier step
        // throws, this line is never reached and the folder stays.
        Directory.Delete(temporaryUnzipPath, true);
    }

    private static void ExtractTar(string filename, string outputDir)
    {
        using var inStream = File.OpenRead(filename);
        // Entry names are read as ASCII.
        var tarArchive = TarArchive.CreateInputTarArchive(inStream, Encoding.ASCII);
        tarArchive.ExtractContents(outputDir);
    }
}
