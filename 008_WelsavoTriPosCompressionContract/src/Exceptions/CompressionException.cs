using Welsavo.TriPos.Compression.Contracts.Const;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Welsavo.TriPos.Compression.Contracts.Exceptions
{
    /// <summary>
    /// Generic exception for WELSAVO Tri-POS Compression Library
    /// </summary>
    [Serializable]
    public class CompressionException : Exception
    {
        /// <summary>
        /// Error messages
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        public CompressionException()
            : base() { }

        /// <summary>
        /// Constructor - specify exception message
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException"> The exception that is the cause of the current exception. If innerException is not null,<br />
        /// then the current exception is raised in a catch block handling innerException.</param>
        public CompressionException(string message, Exception innerException)
            : base(message, innerException) { }

        /// <summary>Initializes a new instance of the <see cref="CompressionException" /> class with serialized data.</summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="info" /> parameter is null.</exception>
        /// <exception cref="SerializationException">The class name is null or <see cref="Exception.HResult" /> is zero (0).</exception>
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        protected CompressionException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Constructor - specify exception object
        /// </summary>
        /// <param name="ex">Exception object</param>
        /// <param name="callerFilePath">Name of calling file</param>
        /// <param name="callerName">Name of calling application method</param>
        /// <param name="lineNumber">Line number of calling application method</param>
        public CompressionException(Exception ex, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
            : base("Compression Library caught an exception. Please review logs for more details.", ex)
        {
            // The base Message here is the fixed text, and the wrapped exception's own message is
            // not copied into Messages. Messages holds only this caller line.
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// Constructor - specify exception message
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="callerFilePath">Name of calling file</param>
        /// <param name="callerName">Name of calling application method</param>
        /// <param name="lineNumber">Line number of calling application method</param>
        public CompressionException(string message, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // A null, empty or whitespace message returns early, so Messages stays empty and no
            // caller line is recorded either. This constructor passes nothing to the base, so the
            // text is kept only in Messages, not in Message.
            if (string.IsNullOrWhiteSpace(message)) { return; }

            // The caller's message goes in before the caller line, so readers see the error first
            // and its origin last.
            this.Messages.Add(message);
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="messages">Messages</param>
        /// <param name="callerFilePath">Name of calling file</param>
        /// <param name="callerName">Name of calling application method</param>
        /// <param name="lineNumber">Line number of calling application method</param>
        public CompressionException(IList<string> messages, [CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // A null list and an empty list are handled alike: both return with Messages empty and
            // no caller line. Only a non-empty list reaches the copy below.
            if (!messages?.Any() ?? true) { return; }

            ((List<string>)this.Messages).AddRange(messages);
            // The caller line is appended after every supplied message, so it is always the last
            // entry.
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// The caller values are filled in by the compiler at the call site of the public
        /// constructor, so they name the code that raised the exception, not this class.
        /// </summary>
        private void AddCallerInfo(string callerFilePath, string callerName, int lineNumber)
        {
            // The entry reads "CompressionException: at {file}:{member}:{line}", for example
            // "CompressionException: at Zip.cs:CompressFile:42".
            this.Messages.Add($"CompressionException: {Const.CompressionMessages.GetCallerString(callerName, callerFilePath, lineNumber)}");
        }
    }
}
