/*
 * Constant file-name suffixes for gzip archives and signature files.
 */
namespace Welsavo.TriPos.BinTable.Contracts.Const
{
    public static class BinFileExtensions
    {
        public const string GzipExtension = ".gz";
        public const string SignatureExtension = ".tri";
    }
}
