using System;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using Newtonsoft.Json;

namespace TriPos.Pipeline.Messaging
{
    /// <summary>
    /// This guy will handle the responsibility of storing the serialized ChannelMessage to disk.
    /// This is meant to be subscribed to by the CriticalPathChannel as the first guy thats
    /// communicated to when an update is bubbled.
    /// </summary>
    [SubscribeHandlerToChannels(Channel.CriticalPathChannel)]
    public class PersistChannelMessage : ChannelSubscriber
    {
        private readonly IChannelMessageRepository channelMessageRepository;

        public PersistChannelMessage(IChannelMessageRepository channelMessageRepository)
        {
            this.channelMessageRepository = channelMessageRepository;
        }

        /// <summary>
        /// A false result from Save is turned into an exception, so the channel sees both a failed
        /// save and a throwing save as an error. The catch logs a second time and rethrows, so a
        /// false save is logged twice.
        /// </summary>
        public override void HandleMessage(ChannelMessage channelMessage)
        {
            try
            {
                if (channelMessageRepository.Save(channelMessage))
                {
                    return;
                }
                Log.Error(
                    $"Unable to persist the ChannelMessage to the db. ChannelMessage:{JsonConvert.SerializeObject(channelMessage)}");
                throw new
                    System.Data.DataException(
                    $"Failed to save this message to the database. ChannelMessage:{channelMessage.ToJsonString()}");
            }
            catch (Exception e)
            {
                Log.Error($"Unable to persist the ChannelMessage to the db. ChannelMessage:{JsonConvert.SerializeObject(channelMessage)}", e);
                // The exception is rethrown, not swallowed, so the message is not treated as
                // handled when it could not be persisted.
                throw;
            }
        }
    }
}
