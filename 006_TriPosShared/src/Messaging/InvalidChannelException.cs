/*
 * Exception for channel errors that writes its message to the error log as soon as it is
 * constructed, whether or not it is later thrown.
 */
using System;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Messaging
{
    [Serializable]
    public class InvalidChannelException : Exception
    {
        public InvalidChannelException(string message) : base(message)
        {
            Log.Error(message);
        }

        public InvalidChannelException(ChannelMessage channelMessage, string message)
            : base(message)
        {
            Log.Error(message);
            // Also logs the message's JSON payload so its content is recorded.
            Log.Error($"Potentialy Lost ChannelMessage:{channelMessage.InstanceAsJson}");
        }
    }
}
