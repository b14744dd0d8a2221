/*
 * Gzips a file into a sibling ".gz" file and unpacks a ".gz" file back to its name without the
 * extension. Both methods leave the source file in place, log what they did, and only warn when
 * the file is missing or has the wrong extension.
 */
using System.IO;
using System.IO.Compression;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Utilities
{
    public static class Compression
    {
        /// <summary>
        /// Will attempt to compress a given file using built-in Gzip functionality. Original file will not be deleted
        /// </summary>
        /// <param name="fileName"></param>
        public static void CompressFile(string fileName)
        {
            Log.Trace(string.Format("Compressing file {0}", fileName));
            FileInfo fileToCompress = new FileInfo(fileName);
            if (fileToCompress.Exists)
            {
                // The source is opened before the hidden and extension checks, so an unreadable
                // file throws even when it would have been skipped.
                using (FileStream originalFileStream = fileToCompress.OpenRead())
                {
                    // Hidden files and files already ending in ".gz" are skipped without a log
                    // line. The extension test is case-sensitive, so "a.GZ" would be compressed to
                    // "a.GZ.gz".
                    if ((File.GetAttributes(fileToCompress.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden && 
                        fileToCompress.Extension != ".gz")
                    {
                        // File.Create replaces any existing file of that name. For example,
                        // "app.log" becomes "app.log.gz".
                        using (FileStream compressedFileStream = File.Create(fileToCompress.FullName + ".gz"))
                        {
                            using (GZipStream compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress))
                            {
                                originalFileStream.CopyTo(compressionStream);
                                Log.Trace(string.Format("Compressed {0} from {1} to {2} bytes.", fileToCompress.Name, fileToCompress.Length, compressedFileStream.Length));
                            }
                        }
                    }
                }
            }
            else
            {
                Log.Warn(string.Format("Could not compress file. File [{0}] does not exist.", fileName));
            }
        }

        /// <summary>
        /// Will attempt to decompress a file with .gz extention using built-in Gzip functionality. Original compressed file will not be deleted
        /// </summary>
        /// <param name="fileName"></param>
        public static void DecompressFile(string fileName)
        {
            Log.Trace(string.Format("Decompressing file {0}", fileName));
            FileInfo fileToDecompress = new FileInfo(fileName);
            if (fileToDecompress.Exists)
            {
                // This is an exact, case-sensitive match, so "archive.GZ" reaches the warning
                // branch below.
                if (fileToDecompress.Extension == ".gz")
                {
                    using (FileStream originalFileStream = fileToDecompress.OpenRead())
                    {
                        string currentFileName = fileToDecompress.FullName;
                        // The extension's length is cut from the full path, so
                        // "C:\logs\app.log.gz" is written as "C:\logs\app.log", replacing any file
                        // already there.
                        using (FileStream decompressedFileStream = File.Create(currentFileName.Remove(currentFileName.Length - fileToDecompress.Extension.Length)))
                        {
                            // The GZipStream wraps the source stream and decompresses as it is
                            // read. Disposing it also closes originalFileStream, before the outer
                            // using does so.
                            using (GZipStream decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                            {
                                decompressionStream.CopyTo(decompressedFileStream);
                                Log.Trace(string.Format("Decompressed: {0}", fileToDecompress.Name));
                            }
                        }
                    }
                }
                else
                {
                    Log.Warn(string.Format("Could not decompress file [{0}]. Files must end with the extension .gz when trying to decompress.", fileName));
                }
            }
            else
            {
                Log.Warn(string.Format("Could not decompress file. File [{0}] does not exist.", fileName));
            }
        }
    }
}
