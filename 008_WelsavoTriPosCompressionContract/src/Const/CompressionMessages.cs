namespace Welsavo.TriPos.Compression.Contracts.Const
{
    /// <summary>
    /// WELSAVO Tri-POS Compression Library messages
    /// </summary>
    public static class CompressionMessages
    {
        /// <summary>
        /// Invalid file format
        /// </summary>
        public const string InvalidFileFormat = "Could not decompress file, invalid file format.";

        /// <summary>
        /// Compression Library caught an exception. Please review logs for more details.
        /// </summary>
        public const string CaughtException = "Compression Library caught an exception. Please review logs for more details.";

        /// <summary>
        /// Generates a string indicating the caller method data - used to inform developers where a Messages was thrown.
        /// </summary>
        /// <param name="callerName">Calling method name</param>
        /// <param name="callerFilePath">Calling file path</param>
        /// <param name="callerLine">Calling line</param>
        /// <returns>Caller data</returns>
        public static string GetCallerString(string callerName, string callerFilePath, int callerLine)
        {
            // The output is path, member and line joined by colons, for example "at
            // C:\src\Zip.cs:CompressFile:42". A Windows path brings its own colon after the drive
            // letter, so splitting on ':' gives more than three parts.
            return $"at {callerFilePath}:{callerName}:{callerLine}";
        }
    }
}
