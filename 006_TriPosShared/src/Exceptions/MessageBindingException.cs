using System;

namespace TriPos.Shared.Exceptions
{
    /// <summary>
    /// This exception is thrown when a message encountered during deserialization/serialization cannot be mapped to a known
    /// message type or serializable object type.
    /// </summary>
    [Serializable]
    public class MessageBindingException : ApplicationException
    {
        /// <summary>
        /// Derives from ApplicationException, so handlers catching TriPosException will not see it.
        /// </summary>
        public MessageBindingException(string message)
            : base(message)
        {
        }
    }
}
