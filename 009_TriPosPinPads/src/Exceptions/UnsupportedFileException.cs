/*
 * Plain exception for a file that cannot be handled. It takes only an optional message.
 */
using System;

namespace TriPos.PinPads.Exceptions
{
    [Serializable]
    public class UnsupportedFileException : Exception
    {
        public UnsupportedFileException()
        {
        }

        public UnsupportedFileException(string message)
            : base(message)
        {
        }
    }
}
