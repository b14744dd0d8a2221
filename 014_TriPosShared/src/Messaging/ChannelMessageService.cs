using System;
using System.Linq;
using TriPos.Shared.Extensions;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.Logging;

namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// A Messenger for publishing messages to channels and dispatching those messages to channel subscribers.
    /// </summary>
    /// <seealso cref="TriPos.Shared.Messaging.IChannelMessageService" />
    public class ChannelMessageService : IChannelMessageService
    {
        /// <summary>
        /// The channel message publisher
        /// </summary>
        private readonly IChannelMessagePublisher channelMessagePublisher;
        /// <summary>
        /// The channel subscriber catalog
        /// </summary>
        private readonly IChannelSubscriberCatalog channelSubscriberCatalog;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelMessageService" /> class.
        /// </summary>
        /// <param name="channelSubscriberCatalog">The channel subscriber catalog.</param>
        /// <exception cref="System.ArgumentNullException">channelSubscriberCatalog</exception>
        public ChannelMessageService(IChannelSubscriberCatalog channelSubscriberCatalog)
        {
            if (channelSubscriberCatalog == null)
            {
                throw new ArgumentNullException("channelSubscriberCatalog");
            }
            // The publisher wraps this service, so anything published through it comes back into
            // Publish here.
            channelMessagePublisher = new ChannelMessagePublisher(this);
            this.channelSubscriberCatalog = channelSubscriberCatalog;

            // Allow Subscribers in the catalog to have a visitor to this ChannelMessageService.
            this.channelSubscriberCatalog.AcceptVisitor(this.channelMessagePublisher);

        }

        /// <summary>
        /// Publish the is message.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="channelMessage">The channel message.</param>
        public void Publish(Channel channel, ChannelMessage channelMessage)
        {
            channelMessage.ThrowIfArgIsNull<ChannelMessage>("channelMessage");
            Publish(channel.ToString(), channelMessage);
        }

        /// <summary>
        /// Publishes the specified channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="channelMessage">The channel message.</param>
        /// <exception cref="System.ArgumentException">Message cannot be null or empty. - message
        /// or
        /// Channel cannot be null or empty. - channel
        /// </exception>
        public void Publish(string channel, ChannelMessage channelMessage)
        {
            channel.ThrowIfArgIsNullOrWhiteSpace("channel");
            channelMessage.ThrowIfArgIsNull<ChannelMessage>("channelMessage");
            // ToArray takes a snapshot, so handlers that subscribe or unsubscribe during dispatch
            // cannot break the loop.
            var subscribers = channelSubscriberCatalog.GetSubscribersToChannel(channel).ToArray();

            // Check if any subscribers exist if so publish to them.
            if (!subscribers.Any())
            {
                // There are no subscribers for this channel, this is bad. The message will not be processed.
                // You should consider checking you don't have an issue before you get bitten by a runtime issue.
                return;
            }

            foreach (var subscriber in subscribers)
            {
                // Push the message out to all subscribers of the given channel.
                try
                {
                    // Each subscriber gets its own shallow copy, so changes to scalar fields stay
                    // private, but referenced objects are still shared.
                    var clone = channelMessage.CloneShallow();
                    subscriber.HandleMessage(clone);
                }
                catch (Exception e)
                {
                    // The failure is logged and the loop goes on, so one failing subscriber does
                    // not stop delivery to the rest, and the caller never sees the exception.
                    Log.Fatal(string.Format("Attempt to publish to channel:'{0}' has failed. MessageData:{1}", channel, channelMessage.InstanceAsJson), e);
                }
            }
        }

        /// <summary>
        /// Gets the message publisher.
        /// </summary>
        /// <returns>An instance of the message publisher.</returns>
        public IChannelMessagePublisher GetMessagePublisher()
        {
            return channelMessagePublisher;
        }
    }
}
