/*
 * On each Sleep channel message, ignores its contents and republishes every stored message that
 * the repository reports as having an auto-publish channel. Each one has that channel moved into
 * SentToChannel and its schedule cleared before it is published.
 */
using System;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline.Messaging
{
    [SubscribeHandlerToChannels(Channel.Sleep)]
    public class PublishAutoChannelMessages : ChannelSubscriber
    {
        private readonly IChannelMessageRepository channelMessageRepository;

        public PublishAutoChannelMessages(IChannelMessageRepository channelMessageRepository)
        {
            this.channelMessageRepository = channelMessageRepository;
        }

        public override void HandleMessage(ChannelMessage message)
        {
            var channelMessagesWithAutoChannel = channelMessageRepository.GetChannelMessagesWithAutoChannel();
            foreach (var channelMessage in channelMessagesWithAutoChannel)
            {
                channelMessage.SentToChannel = channelMessage.AutoPublishToChannel;
                channelMessage.AutoPublishToChannel = string.Empty;
                // The cleared fields are saved before PublishMessage runs, so any retry schedule
                // the receiving handler saves during publishing comes later and is not overwritten
                // by this loop.
                channelMessage.AutoPublishToChannelAfter = DateTime.MaxValue;
                channelMessageRepository.Save(channelMessage);
                ChannelMessagePublisher.PublishMessage(channelMessage.SentToChannel, channelMessage);
            }
        }
    }
}
