/*
 * Logs every message it receives at trace level: the channel, the auto-publish target and time,
 * the whole message serialized to JSON, and its InstanceAsJson payload.
 */
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.Logging;
using TriPos.Shared.Messaging;
using Newtonsoft.Json;

namespace TriPos.Pipeline.Messaging
{
    public class LogMessagesForChannel : ChannelSubscriber
    {
        public override void HandleMessage(ChannelMessage message)
        {
            // The whole message is serialized with Json.NET first, so the log line includes the
            // payload twice: once inside this JSON and once as the raw InstanceAsJson.
            var messageAsJson = JsonConvert.SerializeObject(message);
            Log.Trace($"Message Sent to [Channel --> {message.SentToChannel}]" +
                                   $" [AutoPublishToChannel --> {message.AutoPublishToChannel}]" +
                                   $" [AutoPublishToChannelOn --> {message.AutoPublishToChannelAfter}]" +
                                   $" [ChannelMessage --> {messageAsJson}]" +
                                   $" [ChannelMessage.InstanceAsJson --> {message.InstanceAsJson}]");
        }
    }
}
