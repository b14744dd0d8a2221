namespace TriPos.Api.Exceptions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// The type that represents the exception that is thrown when there is a read error when attempting to read a card 
    /// </summary>
    [Serializable]
    public class CardReadException : Exception
    {
        /// <summary>
        /// Gets or sets the collection of messages.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// Initializes a new instance of <see cref="CardReadException"/>.
        /// </summary>
        public CardReadException()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="CardReadException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the purpose of the exception</param>
        public CardReadException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="CardReadException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the purpose of the exception</param>
        /// <param name="innerException">The inner exception</param>
        public CardReadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="CardReadException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        [ExcludeFromCodeCoverage]
        protected CardReadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="CardReadException"/> class.
        /// This constructor automatically appends caller information to the message.
        /// </summary>
        /// <param name="message">The message that describes the purpose of the exception</param>
        /// <param name="callerFilePath">Caller's file path is automatically applied by the compiler</param>
        /// <param name="callerName">Caller's method name is automatically applied by the compiler</param>
        /// <param name="lineNumber">Caller's line number is automatically applied by the compiler</param>
        public CardReadException(string message, [CallerFilePath] string callerFilePath = "", 
            [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // A blank message adds nothing, so Messages stays empty and no caller entry is
            // written.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            // Base Message is not set by this overload; the text lives only in Messages.
            this.Messages.Add(message);
            // The caller entry follows the message, so Messages ends up with exactly two entries.
            this.AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="CardReadException"/> class.
        /// This constructor automatically appends caller information to the message.
        /// </summary>
        /// <param name="messages">The message that describes the purpose of the exception</param>
        /// <param name="callerFilePath">Caller's file path is automatically applied by the compiler</param>
        /// <param name="callerName">Caller's method name is automatically applied by the compiler</param>
        /// <param name="lineNumber">Caller's line number is automatically applied by the compiler</param>
        public CardReadException(IList<string> messages, [CallerFilePath] string callerFilePath = "", 
            [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty list gives an exception with no messages at all.
            if (messages == null || !messages.Any())
            {
                return;
            }

            ((List<string>)this.Messages).AddRange(messages);
            // Caller information is appended once, after all supplied messages.
            this.AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            // Produces entries such as "CardReadException:at C:\src\Reader.cs:Read:17".
            this.Messages.Add(string.Format("{0}:at {1}:{2}:{3}",
                nameof(CardReadException), callerFilePath, callerName, lineNumber));
        }
    }
}
