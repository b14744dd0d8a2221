namespace TriPos.Api.Exceptions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using TriPos.Shared.Exceptions;

    /// <summary>
    /// The type that represents a exception for an invalid request id header for an external application.
    /// </summary>
    [Serializable]
    public class InvalidRequestIdHeaderException : TriPosException
    {
        /// <summary>
        /// Gets or sets the error messages.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidRequestIdHeaderException"/> class.
        /// </summary>
        public InvalidRequestIdHeaderException()
        {
        }

        /// <summary>
        /// The message that is displayed as part of this exception
        /// </summary>
        /// <param name="message">The message</param>
        public InvalidRequestIdHeaderException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The message that is displayed as part of this exception
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="innerException">The inner exception</param>
        public InvalidRequestIdHeaderException(string message, Exception innerException)
            : base(innerException, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidRequestIdHeaderException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        [ExcludeFromCodeCoverage]
        protected InvalidRequestIdHeaderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Base exception constructor.
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <param name="callerFilePath">Caller file path.</param>
        /// <param name="callerName">Caller method name.</param>
        /// <param name="lineNumber">Caller line number.</param>
        public InvalidRequestIdHeaderException(Exception ex, [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
            : base(ex, ex.Message)
        {
            // Runs after the base constructor, so the caller entry is appended after any messages
            // the base already added to the list.
            this.AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// Base exception constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="args">Format args.</param>
        public InvalidRequestIdHeaderException(string message, params object[] args)
            : base(message, args)
        {
            // A blank message leaves Messages empty, so no caller entry is recorded for it either.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            // This overload records no caller information, unlike the exception and list
            // overloads.
            this.Messages.Add(message);
        }

        /// <summary>
        /// Adds multiple error messages all at once.
        /// </summary>
        /// <param name="messages">The messages.</param>
        /// <param name="callerFilePath">Caller file path.</param>
        /// <param name="callerName">Caller method name.</param>
        /// <param name="lineNumber">Caller line number.</param>
        public InvalidRequestIdHeaderException(IList<string> messages, [CallerFilePath] string callerFilePath = "",
            [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty list yields an exception with no messages and no caller entry.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)this.Messages).AddRange(messages);
            // The caller entry always comes last, after every supplied message.
            this.AddCallerInfo(callerFilePath, callerName, lineNumber);
        }
        /// <summary>
        /// Entry format is "InvalidRequestIdHeaderException:at {file}:{member}:{line}", for example
        /// "InvalidRequestIdHeaderException:at C:\src\Lane.cs:Open:42".
        /// </summary>
        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            this.Messages.Add(string.Format("{0}:at {1}:{2}:{3}",
                nameof(InvalidRequestIdHeaderException), callerFilePath, callerName, lineNumber));
        }
    }
}
