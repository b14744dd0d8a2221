/*
 * Defines the exception thrown when a BIN file download fails. It can carry extra text in
 * Messages, and Message appends those entries to the base message, joined by commas. The caller
 * attributes record the calling file, member and line. These are formatted into one entry that is
 * added after any supplied messages. The string and list constructors add nothing at all when
 * their input is blank, null or empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Welsavo.TriPos.BinTable.Contracts.Const;

namespace Welsavo.TriPos.BinTable.Providers.Http.Exceptions
{
    [Serializable]
    public class BinFileDownloadException : Exception
    {
        /// <summary>
        /// For example, a base message "X" with Messages ["a", "b"] gives "X,a,b". With no entries
        /// it gives "X,".
        /// </summary>
        public override string Message => base.Message + "," + string.Join(",", Messages);
        public IList<string> Messages { get; set; } = new List<string>();

        public BinFileDownloadException()
        {
        }

        public BinFileDownloadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected BinFileDownloadException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Wraps ex under a fixed base message and always records the caller, because there is no
        /// input to check.
        /// </summary>
        public BinFileDownloadException(
            Exception ex,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0) : base("BinTable Library caught an exception. Please review logs for more details.", ex)
        {
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// The text goes into Messages, not the base message, so Message starts with the default
        /// Exception text.
        /// </summary>
        public BinFileDownloadException(
            string message,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // A null or whitespace message returns early, leaving Messages empty and recording no
            // caller.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            Messages.Add(message);
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public BinFileDownloadException(
            IList<string> messages,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty list also skips the caller entry.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)Messages).AddRange(messages);
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            // Appended last, so the call site always follows the messages it describes.
            Messages.Add($"BinFileDownloadException: {BinFileValidationMessages.GetCallerString(callerName, callerFilePath, lineNumber)}");
        }
    }
}
