using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// Keeps a dictionary from channel name to its subscriber list and hands each subscriber the
    /// current publisher so that handlers can publish in turn.
    /// </summary>
    public class ChannelSubscriberCatalog: IChannelSubscriberCatalog, IVisitor<IChannelMessagePublisher>
    {
        /// <summary>
        /// The caller's dictionary is held as given, not copied, and is changed in place when
        /// channels are opened.
        /// </summary>
        private readonly IDictionary<string, IList<IChannelSubscriber>> subscribers;
        private IChannelMessagePublisher visitingChannelMessagePublisher;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelSubscriberCatalog"/> class.
        /// </summary>
        /// <param name="subscribers">The subscribers.</param>
        /// <exception cref="System.ArgumentNullException">subscribers</exception>
        public ChannelSubscriberCatalog(IDictionary<string, IList<IChannelSubscriber>> subscribers)
        {
            if (subscribers == null)
            {
                throw new ArgumentNullException("subscribers");
            }

            this.subscribers = subscribers;
            // Stays null until AcceptVisitor runs, so subscribers added before then are passed a
            // null publisher.
            this.visitingChannelMessagePublisher = null;
        }

        /// <summary>
        /// Gets the subscribers to channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>IEnumerable&lt;IChannelSubscriber&gt;.</returns>
        public IEnumerable<IChannelSubscriber> GetSubscribersToChannel(Channel channel)
        {
            // Enum channels are matched by their ToString name, so an enum member and the same
            // plain string reach the same subscriber list.
            return GetSubscribersToChannel(channel.ToString());
        }

        /// <summary>
        /// Gets the subscribers to channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <returns>IEnumerable&lt;IChannelSubscriber&gt;.</returns>
        public IEnumerable<IChannelSubscriber> GetSubscribersToChannel(string channel)
        {
            // An empty array is returned for an unknown channel, so callers never get null.
            var channelSubscribers = new List<IChannelSubscriber>().ToArray();

            // Return a list of subscribers only if any exist for that channel.
            if (subscribers.ContainsKey(channel))
            {
                // Returns the live list from the dictionary, so callers that keep it see later
                // adds and removals; ChannelMessageService copies it with ToArray before it loops.
                return subscribers[channel];
            }
            return channelSubscribers;
        }

        /// <summary>
        /// Adds the subscription to channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="channelSubscriber">The channel subscriber.</param>
        /// <exception cref="System.ArgumentException">Channel cannot be null or empty. - channel</exception>
        public void AddSubscriptionToChannel(string channel, IChannelSubscriber channelSubscriber)
        {
            // Whitespace-only names are rejected so that no channel key can be blank.
            channel.ThrowIfArgIsNullOrWhiteSpace("channel");
            channelSubscriber.ThrowIfArgIsNull<IChannelSubscriber>("channelSubscriber");
            
            // Now that someone is subscribing to a channel we must open that channel if it hasn't already been done
            // it is only done once by checking to see if it exists in the dictionary.
            InitChannelOnFirstCall(channel, channelSubscriber);

            // Add the channel subscriber to the given channel.
            subscribers[channel].Add(channelSubscriber);
        }

        /// <summary>
        /// Removes the subscription from channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="channelSubscriber">The channel subscriber.</param>
        /// <exception cref="System.ArgumentNullException">channel
        /// or
        /// channel
        /// </exception>
        public void RemoveSubscriptionFromChannel(string channel, IChannelSubscriber channelSubscriber)
        {
            channel.ThrowIfArgIsNullOrWhiteSpace("channel");
            channelSubscriber.ThrowIfArgIsNull<IChannelSubscriber>("channelSubscriber");

            // Removing from a channel that was never opened does nothing and does not throw.
            if (!subscribers.ContainsKey(channel))
            {
                return;
            }
            // List.Remove drops only the first matching entry, so a subscriber added twice stays
            // subscribed once.
            subscribers[channel].Remove(channelSubscriber);
        }

        /// <summary>
        /// Opens the channel on first call.
        /// </summary>
        /// <param name="channel">The channel.</param>
        /// <param name="channelSubscriber">The subscriber.</param>
        private void InitChannelOnFirstCall(string channel, IChannelSubscriber channelSubscriber)
        {
            channel.ThrowIfArgIsNullOrWhiteSpace("channel");
            channelSubscriber.ThrowIfArgIsNull<IChannelSubscriber>("channelSubscriber");

            if (!subscribers.ContainsKey(channel))
            {
                // The empty list is created only on the first subscription, so existing
                // subscribers are kept.
                subscribers[channel] = new List<IChannelSubscriber>();
            }

            // As per our ChannelMessageVisitation
            // make sure that our subscriber receives the visitation so they have the proper
            // Visitor if they want to publish anything after handling a message from within the catalog.
            channelSubscriber.AcceptVisitor(visitingChannelMessagePublisher);
        }

        /// <summary>
        /// Accepts the IChannelMessagePublisher as a visitor
        /// </summary>
        /// <param name="visitor">The channel message publisher.</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        public void AcceptVisitor(IChannelMessagePublisher visitor)
        {
            visitor.ThrowIfArgIsNull<IChannelMessagePublisher>("visitor");
            // The new publisher replaces any earlier one, and every existing subscriber is given
            // it below.
            visitingChannelMessagePublisher = visitor;

            // Let all subscribers to all channels know about the visitation so they have access to publishing channel
            // messages.
            PassThisVisitorAlongToChannelSubscribers();
        }

        /// <summary>
        /// Gets the visitor.
        /// </summary>
        /// <returns>The IChannelMessagePublisher that is accepted as a visitor.</returns>
        public IChannelMessagePublisher GetVisitor()
        {
            return visitingChannelMessagePublisher;
        }

        /// <summary>
        /// Passes the this visitor along to channel subscribers.
        /// </summary>
        private void PassThisVisitorAlongToChannelSubscribers()
        {
            foreach (var channel in subscribers)
            {
                foreach (var channelSubscriber in subscribers[channel.Key])
                {   
                    // Subscribers added later get the publisher from InitChannelOnFirstCall
                    // instead.
                    channelSubscriber.AcceptVisitor(visitingChannelMessagePublisher);
                }
            }
        }
    }
}
