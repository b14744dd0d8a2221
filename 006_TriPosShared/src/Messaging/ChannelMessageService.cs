/*
 * Delivers a message to every subscriber that the catalog lists for a channel, one subscriber at a
 * time, by calling HandleMessage directly. The constructor creates a publisher bound to this
 * service and gives it to the catalog, which passes it on to its subscribers. Handlers can
 * therefore publish follow-up messages back through this same service.
 */
using System;
using System.Linq;
using TriPos.Shared.Extensions;
using TriPos.Shared.Logging;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.Messaging
{
    public class ChannelMessageService : IChannelMessageService
    {
        private readonly IChannelMessagePublisher channelMessagePublisher;
        private readonly IChannelSubscriberCatalog channelSubscriberCatalog;

        public ChannelMessageService(IChannelSubscriberCatalog channelSubscriberCatalog)
        {
            if (channelSubscriberCatalog == null)
            {
                throw new ArgumentNullException(nameof(channelSubscriberCatalog));
            }

            // Created before the catalog handoff because the catalog's AcceptVisitor rejects a
            // null visitor.
            channelMessagePublisher = new ChannelMessagePublisher(this);
            this.channelSubscriberCatalog = channelSubscriberCatalog;
            this.channelSubscriberCatalog.AcceptVisitor(channelMessagePublisher);
        }

        public void Publish(Channel channel, ChannelMessage channelMessage)
        {
            Extensions.Extensions.ThrowIfArgIsNull(channelMessage, nameof(channelMessage));

            Publish(channel.ToString(), channelMessage);
        }

        public void Publish(string channel, ChannelMessage channelMessage)
        {
            Extensions.Extensions.ThrowIfArgIsNullOrWhiteSpace(channel, nameof(channel));
            Extensions.Extensions.ThrowIfArgIsNull(channelMessage, nameof(channelMessage));

            // ToArray takes a snapshot of the catalog's live list, so handlers that add or remove
            // subscriptions during delivery don't disturb this loop.
            var channelMessageSubscribers = channelSubscriberCatalog.GetSubscribersToChannel(channel).ToArray();

            if (!channelMessageSubscribers.Any())
            {
                return;
            }

            foreach (var subscriber in channelMessageSubscribers)
            {
                try
                {
                    // Each subscriber receives its own CloneShallow result rather than the shared
                    // instance.
                    var messageCopy = channelMessage.CloneShallow();
                    subscriber.HandleMessage(messageCopy);
                }
                catch (Exception e)
                {
                    // A failing subscriber is logged and skipped. The remaining subscribers still
                    // get the message, and Publish does not rethrow handler errors.
                    Log.Fatal($"Attempt to publish to channel:'{channel}' has failed. MessageData:{channelMessage.InstanceAsJson}", e);
                }
            }
        }

        public IChannelMessagePublisher GetMessagePublisher()
        {            
            return channelMessagePublisher;
        }
    }
}
