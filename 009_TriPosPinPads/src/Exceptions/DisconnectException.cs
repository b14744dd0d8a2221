/*
 * Exception for a lost PIN pad connection that can carry a list of messages, plus one final entry
 * naming the source file, member and line that raised it. The caller-info constructors fill only
 * Messages and leave the base Exception message at its default text. The other constructors leave
 * Messages empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;

namespace TriPos.PinPads.Exceptions
{
    [Serializable]
    public class DisconnectException : Exception
    {
        public IList<string> Messages { get; set; } = new List<string>();

        public DisconnectException()
        {
        }

        public DisconnectException ( string message, Exception innerException )
                : base ( message, innerException )
        {
        }

        public DisconnectException ( string message )
                : base ( message )
        {
        }

        [ExcludeFromCodeCoverage]
        protected DisconnectException ( SerializationInfo info, StreamingContext context )
                : base ( info, context )
        {
        }

        /// <summary>
        /// A call that passes only a message binds to the plain string constructor, because C#
        /// prefers the overload that needs no default arguments. This one runs only when a
        /// caller-info argument is passed explicitly.
        /// </summary>
        public DisconnectException ( string message,
                                     [CallerFilePath] string callerFilePath = "",
                                     [CallerMemberName] string callerName = "",
                                     [CallerLineNumber] int    lineNumber = 0 )
        {
            // A blank message adds nothing, not even the caller entry.
            if ( string.IsNullOrWhiteSpace ( message ) )
            {
                return;
            }

            Messages.Add ( message );
            AddCallerInfo ( callerFilePath, callerName, lineNumber );
        }

        public DisconnectException ( IList< string > messages,
                                     [CallerFilePath] string callerFilePath = "",
                                     [CallerMemberName] string callerName = "",
                                     [CallerLineNumber] int    lineNumber = 0 )
        {
            if ( messages == null ||
                 !messages.Any() )
            {
                return;
            }

            ( ( List< string > ) Messages ).AddRange ( messages );
            AddCallerInfo ( callerFilePath, callerName, lineNumber );
        }

        private void AddCallerInfo( string callerFilePath, string callerName, int lineNumber )
        {
	        Messages.Add ( $"{nameof ( DisconnectException )}:at {callerFilePath}:{callerName}:{lineNumber}" );
        }
    }
}
