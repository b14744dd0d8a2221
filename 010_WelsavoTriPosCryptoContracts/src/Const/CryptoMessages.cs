/*
 * Holds the fixed and formatted message texts that hash exceptions use for their base message and
 * their caller trace entries.
 */
namespace Welsavo.TriPos.Crypto.Contracts.Const
{
    /// <summary>
    /// Crypto Library Exception Constants for Exceptions and Logging
    /// </summary>
    public static class CryptoMessages
    {
        public const string CaughtException = "Generic Crypto Exception";

        public static string InvalidSecurityKey(string name) => $"The {name} security key was invalid.";

        /// <summary>
        /// The file path comes before the member name regardless of parameter order, giving for
        /// example "at Foo.cs:Run:42".
        /// </summary>
        public static string GetCallerString(string callerName, string callerFilePath, int callerLine) => string.Format("at {0}:{1}:{2}", callerFilePath, callerName, callerLine);
    }
}
