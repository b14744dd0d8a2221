/*
 * Publishes channel messages by Channel value or string channel name. Also hands out a publisher
 * for the create, save and auto-publish operations.
 */
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.Messaging
{
    public interface IChannelMessageService
    {
        void Publish(Channel channel, ChannelMessage channelMessage);
        void Publish(string channel, ChannelMessage channelMessage);
        IChannelMessagePublisher GetMessagePublisher();
    }
}
