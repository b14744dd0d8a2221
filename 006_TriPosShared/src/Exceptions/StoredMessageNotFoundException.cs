using System;

namespace TriPos.Shared.Exceptions
{
    /// <summary>
    /// Class for StoredMessage Not Found Exception
    /// </summary>
    [Serializable]
    public class StoredMessageNotFoundException : Exception
    {
        public StoredMessageNotFoundException()
        {
        }

        /// <summary>
        /// Raised when no stored message matches a lookup.
        /// </summary>
        public StoredMessageNotFoundException(string message)
            : base(message)
        {
        }
    }
}
