using System;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// A type of exception thrown when a specified channel does not exist when
    /// attempting to post a message to it.
    /// </summary>
    [Serializable]
    public class InvalidChannelException : Exception
    {
        /// <summary>
        /// Each construction logs the message, so the error is recorded even when the exception is
        /// caught.
        /// </summary>
        public InvalidChannelException(string message) : base(message)
        {
            Log.Error(message);
        }

        public InvalidChannelException(ChannelMessage channelMessage, string message) : base(message)
        {
            Log.Error(message);
            // The message is logged as JSON so that its content can still be recovered from the
            // log.
            Log.Error(string.Format("Potentialy Lost ChannelMessage:{0}", channelMessage.InstanceAsJson));
        }
    }
}
