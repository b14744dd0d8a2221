/*
 * Defines a security exception that can carry messages tagged with the caller's file, member and
 * line, plus a verbose message kept apart from the short message given to the base class. The
 * caller-info constructors fill Messages and then call AddCallerInfo, which appends one location
 * entry after the supplied text. GetObjectData adds VerboseMessage to the serialized fields.
 */
namespace TriPos.Api.Exceptions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Runtime.Serialization;

    [Serializable]
    public class VerboseSecurityException : SecurityException
    {
        /// <summary>
        /// Default text used only by the parameterless constructor; the one-string constructors
        /// pass their own parameter instead.
        /// </summary>
        private const string message = "Verbose Security failed!";
        /// <summary>
        /// Starts as a List&lt;string&gt;. The constructors and AddCallerInfo cast it to
        /// List&lt;string&gt;, so any value assigned here must also be one.
        /// </summary>
        public IEnumerable<string> Messages { get; set; } = new List<string>();

        public VerboseSecurityException() : base(message)
        {
        }

        public VerboseSecurityException(string message) : base(message)
        {

        }

        public VerboseSecurityException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// This is the constructor that appends the caller information as part of the message
        /// </summary>
        /// <param name="message">Message that is to be bubbles up to the exception</param>
        /// <param name="callerFilePath">Automatically applied by the compiler</param>
        /// <param name="callerName">Automatically applied by the compiler</param>
        /// <param name="lineNumber">Automatically applied by the compiler</param>
        public VerboseSecurityException(string message, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            ((List<string>)Messages).Add(message);
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public VerboseSecurityException(IEnumerable<string> messages, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // Null or empty input leaves Messages empty and adds no caller entry.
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
                nameof(VerboseSecurityException), callerFilePath, callerName, lineNumber));
        }

        public VerboseSecurityException(string shortMessage, string verboseMessage) : base(shortMessage)
        {
            this.VerboseMessage = verboseMessage;
        }

        public string VerboseMessage { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored under the key VerboseMessage so that it travels with the serialized
            // exception.
            info.AddValue("VerboseMessage", VerboseMessage);
        }
    }
}
