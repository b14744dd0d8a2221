/*
 * Has the same shape as ModelValidationException but is raised for text that could not be turned
 * into a number. Guard's parsing methods throw it with one ParsingError text, and each constructor
 * that receives text appends a last entry naming the calling file, member and line.
 */
using Welsavo.TriPos.Validation.Contracts.Const;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Welsavo.TriPos.Validation.Contracts.Exceptions
{
    [Serializable]
    public class TryParseException : Exception
    {
        public IList<string> Messages { get; set; } = new List<string>();

        public TryParseException() : base() { }

        public TryParseException(string message, Exception innerException) : base(message, innerException) { }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected TryParseException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// As with the other wrapping constructor, the base message is the invalid-configuration
        /// text regardless of the wrapped exception.
        /// </summary>
        public TryParseException(
            Exception ex,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0) : base(ValidationMessages.InvalidConfiguration, ex)
        {
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public TryParseException(
            string message,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Blank text means no entries at all, not even the caller entry.
            if(string.IsNullOrWhiteSpace(message)) return;

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public TryParseException(
            IList<string> messages,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty list is ignored the same way. Otherwise the items are copied and the
            // caller entry goes last, so two failures give three entries.
            if (messages == null || !messages.Any()) return;
            ((List<string>)Messages).AddRange(messages);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            Messages.Add($"{nameof(TryParseException)}: " + ValidationMessages.GetCallerString(callerName, callerFilePath, lineNumber));
        }
    }
}
