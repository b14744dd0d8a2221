/*
 * Shared text for validation code: a fixed message for a caught exception, and a formatter for a
 * caller's location.
 */
namespace Welsavo.TriPos.BinTable.Contracts.Const
{
    public static class BinFileValidationMessages
    {
        public const string CaughtException = "BinTable Library caught an exception. Please review logs for more details.";

        public static string GetCallerString(string callerName, string callerFilePath, int callerLine)
        {
            // Order is path, then member, then line, so ("Check", "B.cs", 7) gives "at
            // B.cs:Check:7".
            return string.Format("at {0}:{1}:{2}", callerFilePath, callerName, callerLine);
        }
    }
}
