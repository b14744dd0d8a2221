/*
 * Exception raised when a healthcare field count is exceeded, holding detail text in a Messages
 * list. The constructors taking caller attributes store the given text and then add a location
 * entry formatted by AddCallerInfo. The plain message, inner-exception and serialization
 * constructors only forward to Exception and leave the list empty. Because a plain string
 * constructor exists, the caller-attribute string overload is reached only when caller details are
 * passed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace TriPos.Api.Exceptions
{
    [Serializable]
    public class HealthcareFieldsCountExceedException:Exception
    {
        /// <summary>
        /// A List&lt;string&gt; from the start; the AddRange cast below relies on that.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        public HealthcareFieldsCountExceedException(string message) : base(message)
        {
        }

        public HealthcareFieldsCountExceedException()
        {
        }

        public HealthcareFieldsCountExceedException(string message, Exception innerException) 
            : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected HealthcareFieldsCountExceedException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }

        /// <summary>
        /// Wraps another exception, copying its message and keeping it as inner. A null ex fails on
        /// ex.Message before the body runs.
        /// </summary>
        public HealthcareFieldsCountExceedException(Exception ex,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
            : base(ex.Message, ex)
        {
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// new HealthcareFieldsCountExceedException("text") binds to the plain string constructor,
        /// which C# prefers because it needs no default arguments. This overload also leaves the
        /// base Message at its default.
        /// </summary>
        public HealthcareFieldsCountExceedException(string message,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // Null or whitespace text returns early with no entries and no location line.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public HealthcareFieldsCountExceedException(IList<string> messages,
            [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            // An empty or null list records nothing, not even the caller location.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)Messages).AddRange(messages);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }
        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            Messages.Add(string.Format("{0}:at {1}:{2}:{3}",
                            nameof(HealthcareFieldsCountExceedException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
