/*
 * Exception for a disabled healthcare feature that carries a Messages list of detail lines. Its
 * caller-attribute message constructor is the only single-string overload. An ordinary new call
 * with a string therefore sets the base Message and, through compiler-filled caller attributes,
 * records the text and a location line. The list overload copies the given messages before
 * appending the location. The Exception overload keeps the original as inner and records only the
 * location.
 */
using Welsavo.TriPos.Validation.Contracts.Logic;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace TriPos.Api.Exceptions
{
    [Serializable]
    public class HealthcareDisabledException : Exception
    {
        /// <summary>
        /// Set to a List&lt;string&gt; before any constructor body runs, which the AddRange cast
        /// depends on.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        public HealthcareDisabledException()
        {
        }

        public HealthcareDisabledException(string message, Exception innerException) : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected HealthcareDisabledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// ex must be non-null, because ex.Message is read in the base call before this body runs.
        /// </summary>
        public HealthcareDisabledException(Exception ex,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
            : base(ex.Message, ex)
        {
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public HealthcareDisabledException(string message,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
            : base(message)
        {
            // A blank message still becomes the base Message, but Messages stays empty and no
            // location is added.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public HealthcareDisabledException(IList<string> messages,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // Null or empty input returns here with Messages left empty.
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
                            nameof(HealthcareDisabledException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
