using System.IO;
using System.IO.Compression;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Utilities
{
    /// <summary>
    /// Static class containing utility methods for working with compressed files or streams of data.
    /// </summary>
    public static class Compression
    {
        /// <summary>
        /// Compress file to a file with extension .gz.
        /// </summary>
        /// <param name="fileName">File name to compress.</param>
        public static void CompressFile(string fileName)
        {
            // Writes fileName + ".gz" beside the original and leaves the original in place. An
            // existing .gz file of that name is overwritten by File.Create.
            Log.Trace($"Compressing file {fileName}");
            FileInfo fileToCompress = new FileInfo(fileName);
            if (fileToCompress.Exists)
            {
                using (FileStream originalFileStream = fileToCompress.OpenRead())
                {
                    // Hidden files and files already ending in .gz are skipped without a log
                    // entry. The non-short-circuit '&' still evaluates both tests.
                    if ((File.GetAttributes(fileToCompress.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden & fileToCompress.Extension != ".gz")
                    {
                        using (FileStream compressedFileStream = File.Create(fileToCompress.FullName + ".gz"))
                        {
                            using (GZipStream compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
                            {
                                originalFileStream.CopyTo(compressionStream);
                                // The compressed length logged here is read before the GZip stream
                                // is disposed, so the final flushed bytes may not be counted yet.
                                Log.Trace($"Compressed {fileToCompress.Name} from {fileToCompress.Length} to {compressedFileStream.Length} bytes.");
                            }
                        }
                    }
                }
            }
            else
            {
                Log.Warn($"Could not compress file. File [{fileName}] does not exist.", null);
            }
        }

        /// <summary>
        /// Decompress file compressed with GZip compression.  Decompressed file is written to a file with the same name as the compressed file with the .gz extension removed.
        /// This method will only decompress a file if the filename ends with a .gz extension.
        /// </summary>
        /// <param name="fileName">Name of file to decompress.  File name must end with .gz extenstion.</param>
        public static void DecompressFile(string fileName)
        {
            Log.Trace($"Decompressing file {fileName}");
            FileInfo fileToDecompress = new FileInfo(fileName);
            if (fileToDecompress.Exists)
            {
                if (fileToDecompress.Extension == ".gz")
                {
                    using (FileStream originalFileStream = fileToDecompress.OpenRead())
                    {
                        string currentFileName = fileToDecompress.FullName;
                        // Strips only the trailing ".gz", so "app.log.gz" becomes "app.log"; an
                        // existing file of that name is overwritten.
                        string newFileName = currentFileName.Remove(currentFileName.Length - fileToDecompress.Extension.Length);

                        using (FileStream decompressedFileStream = File.Create(newFileName))
                        {
                            using (GZipStream decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                            {
                                decompressionStream.CopyTo(decompressedFileStream);
                                Log.Trace($"Decompressed: {fileToDecompress.Name}");
                            }
                        }
                    }
                }
                else
                {
                    Log.Warn($"Could not decompress file [{fileName}]. Files must end with the extension .gz when trying to decompress.", null);
                }
            }
            else
            {
                Log.Warn($"Could not decompress file. File [{fileName}] does not exist.", null);
            }
        }
    }
}
