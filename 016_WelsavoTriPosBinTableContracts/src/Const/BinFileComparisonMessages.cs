/*
 * Shared text for comparison code: a fixed message for a caught exception, and a formatter for a
 * caller's location.
 */
namespace Welsavo.TriPos.BinTable.Contracts.Const
{
    public static class BinFileComparisonMessages
    {
        public const string CaughtException = "BinTable Library caught an exception. Please review logs for more details.";

        public static string GetCallerString(string callerName, string callerFilePath, int callerLine)
        {
            // Order is path, then member, then line, so ("Load", "A.cs", 42) gives "at
            // A.cs:Load:42".
            return string.Format("at {0}:{1}:{2}", callerFilePath, callerName, callerLine);
        }
    }
}
