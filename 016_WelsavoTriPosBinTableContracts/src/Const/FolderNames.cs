/*
 * Fixed folder names as constants, so every reader of a name sees the same string.
 */
namespace Welsavo.TriPos.BinTable.Contracts.Const
{
    public static class FolderNames
    {
        public const string Error = "Error";
        public const string Archive = "Archive";
        public const string Staging = "Staging";
        public const string TemporaryUnzip = "TemporaryUnzip";
    }
}
