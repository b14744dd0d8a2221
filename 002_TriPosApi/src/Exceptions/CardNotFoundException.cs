/*
 * Exception for a card that cannot be found. Besides the base message, it keeps a Messages list of
 * text lines plus one caller-location line. The caller-attribute constructors fill that list: they
 * store the given message or messages, then AddCallerInfo appends an entry built from the
 * compiler-supplied file path, member name and line number. The plain constructors leave Messages
 * empty and only set the base exception.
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
    public class CardNotFoundException: TriPosException
    {
        /// <summary>
        /// Starts as a List&lt;string&gt;. The list constructor's cast depends on this, and it
        /// holds because this initializer runs before any constructor body.
        /// </summary>
        public IList<string> Messages { get; set; } = new List<string>();

        public CardNotFoundException()
        {
        }

        public CardNotFoundException(string message) : base(message)
        {
        }

        public CardNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        [ExcludeFromCodeCoverage]
        protected CardNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// ex.Message is read in the base call before the body runs, so ex must not be null.
        /// Messages receives only the location line here.
        /// </summary>
        public CardNotFoundException(Exception ex,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
            : base(ex.Message, ex)
        {
            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        /// <summary>
        /// A call with just a string binds to the plain string constructor above, because C#
        /// prefers the overload that needs no default arguments. This overload runs only when
        /// caller details are passed explicitly. message never reaches base, so Message keeps the
        /// framework default.
        /// </summary>
        public CardNotFoundException(string message,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // The message goes through Guard before being stored, so Messages is filled only after
            // that check returns.
            Guard.ThrowIfNullOrWhitespace(message, nameof(message));

            Messages.Add(message);

            AddCallerInfo(callerFilePath, callerName, lineNumber);
        }

        public CardNotFoundException(IList<string> messages,
                    [CallerFilePath] string callerFilePath = "",
                    [CallerMemberName] string callerName = "",
                    [CallerLineNumber] int lineNumber = 0)
        {
            // A null or empty list leaves Messages empty and adds no location line.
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
                            nameof(CardNotFoundException),
                            callerFilePath,
                            callerName,
                            lineNumber));
        }
    }
}
