using System.IO;
using System.IO.Compression;

namespace Welsavo.TriPos.Compression.Contracts.Interfaces
{
    /// <summary>
    /// WELSAVO Tri-POS Compression Library - for Zip/GZip/etc
    /// </summary>
    public interface IFileCompression : System.IDisposable
    {
        /// <summary>
        /// Compresses a file
        /// </summary>
        /// <param name="inputFilename">Input filename</param>
        /// <param name="outputFilename">Output filename</param>
        /// <param name="compressionLevel">Level to compress the file</param>
        void CompressFile(string inputFilename, string outputFilename, CompressionLevel compressionLevel = CompressionLevel.Optimal);

        /// <summary>
        /// Decompress a file to an output file
        /// </summary>
        /// <param name="inputFilename">Input filename</param>
        /// <param name="outputFilename">Output filename</param>
        /// <param name="inputExtensionMustMatchCompressionFormat">If set to false, will not error out if the input file extension does not match expected compression format</param>
        void DecompressFile(string inputFilename, string outputFilename, bool inputExtensionMustMatchCompressionFormat = true);

        /// <summary>
        /// Decompress a file to a stream
        /// </summary>
        /// <param name="inputFilename">Filename to Decompress</param>
        /// <param name="inputExtensionMustMatchCompressionFormat">If set to false, will not error out if the input file extension does not match expected compression format</param>
        /// <returns>Returns decompressed stream of the input file</returns>
        Stream DecompressFile(string inputFilename, bool inputExtensionMustMatchCompressionFormat = true);

        /// <summary>
        /// Retrieves the preferred extension for the file. I.e. zip => ".zip"
        /// </summary>
        /// <returns>Preferred file extension</returns>
        string GetPreferredFileExtension();

        /// <summary>
        /// Compresses all files/subfolders of the current directory to a specified zip/compression file
        /// </summary>
        /// <param name="outputFilename">Output filename</param>
        /// <param name="compressionLevel">Level to compress the file</param>
        /// <param name="pathToCompress">Specify the sub-folder to compress. Defaults to current folder.</param>
        void CompressDirectory(string outputFilename, CompressionLevel compressionLevel = CompressionLevel.Optimal, string pathToCompress = "");

        /// <summary>
        /// Compresses the specified files
        /// </summary>
        /// <param name="outputFilename">Output filename</param>
        /// <param name="compressionLevel">Level to compress the file</param>
        /// <param name="filesToCompress">Files to compress</param>
        void CompressFiles(string outputFilename, CompressionLevel compressionLevel = CompressionLevel.Optimal, params string[] filesToCompress);
    }
}
