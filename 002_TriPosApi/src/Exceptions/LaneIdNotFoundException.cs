/*
 * Exception for a lane id that cannot be found, carrying a Messages list of details. The
 * caller-attribute constructors record the given text and then a location entry from
 * AddCallerInfo, using the file, member and line the compiler fills in. The plain constructors,
 * including a simple string one that ordinary one-string calls bind to, forward to Exception and
 * leave the list empty.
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
    public class LaneIdNotFoundException : Exception
    {
        /// <summary>
        /// Initialised to a List&lt;string&gt; before constructor bodies run, so the AddRange cast
        /// holds.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        public LaneIdNotFoundException()
        {
        }

        public LaneIdNotFoundException(string message) : base(message)
        {
        }

        public LaneIdNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected LaneIdNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Copies ex.Message as its own message and keeps ex as inner. A null ex fails in the base
        /// call.
        /// </summary>
        public LaneIdNotFoundException(Exception ex,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
            : base(ex.Message, ex)
        {
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// Chosen only with explicit caller arguments, because the plain string overload needs no
        /// defaults and wins otherwise.
        /// </summary>
        public LaneIdNotFoundException(string message,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // A blank message returns with nothing recorded, and message is not passed to base.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public LaneIdNotFoundException(IList<string> messages,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty list returns early, so not even the location entry is added.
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
                            nameof(LaneIdNotFoundException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
