/*
 * Formats its message from a format string and arguments through TriPosException.
 */
using System;

namespace TriPos.Shared.Exceptions
{
    [Serializable]
    public class TokenCreateException : TriPosException 
    {
        public TokenCreateException(string format, params object[] args)
            : base(format, args)
        {

        }
    }
}
