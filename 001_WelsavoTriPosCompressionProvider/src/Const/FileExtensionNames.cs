/*
 * Holds the file extension used to name and recognise gzip output.
 */
namespace Welsavo.TriPos.Compression.Providers.Gzip.Const
{
    public static class FileExtensionNames
    {
        public const string Gz = ".gz";
    }
}
