/*
 * Defines an exception that gathers text messages in a list and appends a caller location entry
 * that the compiler fills in from the throw site. Constructors taking an exception wrap it under
 * the generic crypto message, while those taking text put it into Messages instead of the base
 * Message. Constructors with caller parameters end by adding one "HashException: at
 * path:member:line" entry, unless given blank or empty input.
 */
using Welsavo.TriPos.Crypto.Contracts.Const;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Welsavo.TriPos.Crypto.Contracts.Exceptions
{
    /// <summary>
    /// HASH EXCEPTION - Collects messages with caller information, optionally wrapping an other exception
    /// </summary>
    [Serializable]
    public class HashException : Exception
    {
        /// <summary>
        /// Starts as an empty List and receives entries in insertion order, with any caller entry
        /// added last.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        public HashException() { }

        /// <summary>
        /// Unlike the caller-aware constructors, this adds no caller entry, so Messages stays
        /// empty.
        /// </summary>
        public HashException(string message, Exception innerException) : base(message, innerException) { }
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected HashException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public HashException(Exception ex,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0) : base(CryptoMessages.CaughtException, ex)
        {
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public HashException(string message,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Blank or whitespace text leaves Messages empty and skips the caller entry as well.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }
            Messages.Add(message);
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public HashException(IList<string> messages,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty list leaves Messages empty with no caller entry.
            if (messages == null || !messages.Any())
            {
                return;
            }
            ((List<string>)Messages).AddRange(messages);
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            Messages.Add($"HashException: {CryptoMessages.GetCallerString(callerName, callerFilePath, lineNumber)}");
        }
    }
}
