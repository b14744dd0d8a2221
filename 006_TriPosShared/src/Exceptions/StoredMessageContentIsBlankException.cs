using System;

namespace TriPos.Shared.Exceptions
{
    /// <summary>
    /// Class for Message Content Is Blank Exception
    /// </summary>
    [Serializable]
    public class StoredMessageContentIsBlankException : Exception
    {
        public StoredMessageContentIsBlankException()
        {
        }
 
        /// <summary>
        /// Raised when stored message content is empty.
        /// </summary>
        public StoredMessageContentIsBlankException(string message)
            : base(message)
        {
        }
    }
}
