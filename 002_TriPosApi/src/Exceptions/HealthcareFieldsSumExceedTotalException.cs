/*
 * Exception for healthcare field amounts whose sum exceeds the total, carrying a Messages sequence
 * of detail lines. The caller-attribute constructors store the given text, then append a location
 * entry made from compiler-supplied caller details. The plain string constructor wins for ordinary
 * one-string calls, so the caller-attribute string overload runs only with explicit caller
 * arguments. The remaining constructors just forward to the base exception.
 */
using Welsavo.TriPos.Validation.Contracts.Logic;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TriPos.Shared.Exceptions;

namespace TriPos.Api.Exceptions
{
    [Serializable]
    public class HealthcareFieldsSumExceedTotalException : TriPosException
    {
        /// <summary>
        /// Exposed as IEnumerable&lt;string&gt;, but every write casts it to List&lt;string&gt;, so
        /// it must stay a List&lt;string&gt;.
        /// </summary>
        public IEnumerable<string> Messages { get; set; } = new List<string>();

        public HealthcareFieldsSumExceedTotalException(string message)
            : base(message)
        {
        }

        public HealthcareFieldsSumExceedTotalException()
        {
        }

        public HealthcareFieldsSumExceedTotalException(
            string message,
            Exception innerException
        ) : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected HealthcareFieldsSumExceedTotalException(SerializationInfo info,
                                       StreamingContext context)
        : base(info, context)
        {
        }

        /// <summary>
        /// Does not pass message to base, so the base Message keeps its default and the text lives
        /// only in Messages.
        /// </summary>
        public HealthcareFieldsSumExceedTotalException(string message,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // Guard runs before any entry is written, so Messages changes only after the check
            // returns.
            Guard.ThrowIfNullOrWhitespace(message, nameof(message));

            ((List<string>)Messages).Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public HealthcareFieldsSumExceedTotalException(IEnumerable<string> messages,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // Null or empty input leaves the sequence empty and skips the location entry.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)Messages).AddRange(messages);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            ((List<string>)Messages).Add(string.Format("{0}:at {1}:{2}:{3}",
                            nameof(HealthcareFieldsSumExceedTotalException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
