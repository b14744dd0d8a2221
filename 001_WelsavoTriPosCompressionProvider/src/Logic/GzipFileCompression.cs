/*
 * Compresses and decompresses files behind IFileCompression. Single-file methods pipe a FileStream
 * through GZipStream, while CompressFiles and CompressDirectory build zip archives instead. The
 * stream-returning DecompressFile keeps its opened file and GZipStream in fields, so the instance
 * owns them until Dispose closes both. The other methods keep no state between calls.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using Welsavo.TriPos.Compression.Contracts.Interfaces;
using Welsavo.TriPos.Compression.Providers.Gzip.Const;
using Welsavo.TriPos.Validation.Contracts.Logic;

namespace Welsavo.TriPos.Compression.Providers.Gzip.Logic
{
    public class GzipFileCompression : IFileCompression
    {
        /// <summary>
        /// Set only by the stream-returning DecompressFile; both stay open while the caller reads
        /// and are released by Dispose.
        /// </summary>
        private Stream _inputStream;
        private Stream _zipStream;
        private bool _disposed;

        public string GetPreferredFileExtension()
        {
            return FileExtensionNames.Gz;
        }

        public void CompressFile(string inputFilename, string outputFilename, CompressionLevel compressionLevel = CompressionLevel.Optimal)
        {
            Guard.ThrowIfNullOrEmpty(inputFilename, nameof(inputFilename));
            Guard.ThrowIfNullOrEmpty(outputFilename, nameof(outputFilename));
            var fileToCompress = new FileInfo(inputFilename);
            if (!fileToCompress.Exists)
            {
                throw new FileNotFoundException(inputFilename);
            }

            using (var originalFileStream = fileToCompress.OpenRead())
            {
                // Hidden inputs, and names whose extension is exactly .gz, return silently with no
                // output file; the comparison is case-sensitive, so .GZ is compressed again.
                if ((File.GetAttributes(fileToCompress.FullName) & FileAttributes.Hidden) == FileAttributes.Hidden || fileToCompress.Extension == FileExtensionNames.Gz)
                {
                    return;
                }

                using (var outputFileStream = File.Create(outputFilename))
                {
                    // The GZipStream is disposed before the output stream, so its final block and
                    // footer are written; disposing it also closes outputFileStream.
                    using (var compressionStream = new GZipStream(outputFileStream, compressionLevel))
                    {
                        originalFileStream.CopyTo(compressionStream);
                    }
                }
            }
        }

        public void CompressFiles(string outputFilename, CompressionLevel compressionLevel = CompressionLevel.Optimal, params string[] filesToCompress)
        {
            Guard.ThrowIfNullOrEmpty(outputFilename, nameof(outputFilename));
            // An empty list returns before any output file is created.
            if (filesToCompress.Length < 1)
            {
                return;
            }
            using (var stream = new FileStream(outputFilename, FileMode.Create))
            {
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
                {
                    foreach (var file in filesToCompress)
                    {
                        var fileToCompress = new FileInfo(file);
                        // Each entry is named by its file name alone, so folder structure is
                        // dropped, and same-named files from different folders become entries with
                        // identical names.
                        archive.CreateEntryFromFile(file, fileToCompress.Name, compressionLevel);
                    }
                }
            }
        }

        public void CompressDirectory(string outputFilename, CompressionLevel compressionLevel = CompressionLevel.Optimal, string pathToCompress = "")
        {
            Guard.ThrowIfNullOrEmpty(outputFilename, nameof(outputFilename));
            Guard.ThrowIfNullOrEmpty(pathToCompress, nameof(pathToCompress));
            // Writes a zip, not a gzip file; true nests entries under the directory's own name, so
            // compressing data/logs yields entries like logs/a.txt.
            ZipFile.CreateFromDirectory(pathToCompress, outputFilename, compressionLevel, true);
        }

        public void DecompressFile(string inputFilename, string outputFilename, bool inputExtensionMustMatchCompressionFormat = true)
        {
            Guard.ThrowIfNullOrEmpty(inputFilename, nameof(inputFilename));
            Guard.ThrowIfNullOrEmpty(outputFilename, nameof(outputFilename));
            var fileToDecompress = new FileInfo(inputFilename);
            if (!fileToDecompress.Exists)
            {
                throw new FileNotFoundException(inputFilename);
            }

            // With the check on, anything but an exact .gz extension returns without creating the
            // output; with it off, non-gzip content makes GZipStream throw while reading.
            if (inputExtensionMustMatchCompressionFormat && fileToDecompress.Extension != FileExtensionNames.Gz)
            {
                return;
            }

            using (var originalFileStream = fileToDecompress.OpenRead())
            {
                // The output is created before decompression starts, so a read failure leaves an
                // empty or partial file.
                using (var destinationFileStream = File.Create(outputFilename))
                {
                    using (var decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress))
                    {
                        decompressionStream.CopyTo(destinationFileStream);
                    }
                }
            }
        }

        public Stream DecompressFile(string inputFilename, bool inputExtensionMustMatchCompressionFormat = true)
        {
            Guard.ThrowIfNullOrEmpty(inputFilename, nameof(inputFilename));
            var fileToDecompress = new FileInfo(inputFilename);
            if (!fileToDecompress.Exists)
            {
                throw new FileNotFoundException(inputFilename);
            }

            // Returns null rather than a stream when the extension check fails, so callers must
            // test for null.
            if (inputExtensionMustMatchCompressionFormat && fileToDecompress.Extension != FileExtensionNames.Gz)
            {
                return null;
            }

            // The returned stream reads through both fields; disposing this instance closes it, so
            // it has to be fully read first.
            _inputStream = fileToDecompress.OpenRead();
            _zipStream = new GZipStream(_inputStream, CompressionMode.Decompress);
            return _zipStream;
        }

        ~GzipFileCompression()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        [ExcludeFromCodeCoverage]
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer passes false and so releases nothing; the flag makes repeated Dispose
            // calls no-ops.
            if (_disposed || !disposing) return;
            _inputStream?.Dispose();
            _inputStream = null;
            _zipStream?.Dispose();
            _zipStream = null;
            _disposed = true;
        }
    }
}
