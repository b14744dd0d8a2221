using System;
using System.Collections.Generic;
using System.Linq;
using TriPos.Shared.Extensions;

namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// Maps channel names to subscriber lists. It also holds the publisher that every subscriber
    /// receives.
    /// </summary>
    public class ChannelSubscriberCatalog : IChannelSubscriberCatalog, IVisitor<IChannelMessagePublisher>
    {
        private readonly IDictionary<string, IList<IChannelSubscriber>> subscribers;
        private IChannelMessagePublisher visitingChannelMessagePublisher;

        public ChannelSubscriberCatalog(IDictionary<string, IList<IChannelSubscriber>> subscribers)
        {
            if (subscribers == null)
            {
                throw new ArgumentNullException(nameof(subscribers));
            }

            // The caller's dictionary is used directly, not copied. Channel names match by that
            // dictionary's key comparer.
            this.subscribers = subscribers;
            visitingChannelMessagePublisher = null;
        }

        public IEnumerable<IChannelSubscriber> GetSubscribersToChannel(Channel channel)
        {
            return GetSubscribersToChannel(channel.ToString());
        }

        public IEnumerable<IChannelSubscriber> GetSubscribersToChannel(string channel)
        {
            var subscriber = new List<IChannelSubscriber>().ToArray();

            if (subscribers.ContainsKey(channel))
            {
                // Returns the live list, not a copy. ChannelMessageService snapshots it before
                // iterating.
                return subscribers[channel];
            }

            return subscriber;
        }

        public void AddSubscriptionToChannel(string channel, IChannelSubscriber channelSubscriber)
        {
            channel.ThrowIfArgIsNullOrWhiteSpace(nameof(channel));
            channelSubscriber.ThrowIfArgIsNull(nameof(channelSubscriber));

            InitChannelOnFirstCall(channel, channelSubscriber);
            // Nothing prevents duplicates. A subscriber added twice handles each message twice,
            // and one Remove call takes out one entry.
            subscribers[channel].Add(channelSubscriber);
        }

        public void RemoveSubscriptionFromChannel(string channel, IChannelSubscriber channelSubscriber)
        {
            channel.ThrowIfArgIsNullOrWhiteSpace(nameof(channel));
            channelSubscriber.ThrowIfArgIsNull(nameof(channelSubscriber));

            if (!subscribers.ContainsKey(channel))
            {
                return;
            }
            
            // The channel key stays even when its list becomes empty.
            subscribers[channel].Remove(channelSubscriber);
        }

        /// <summary>
        /// We init on first call because every Subscriber cares about which channels they subscribe to. A catalog must get this information in a dynamic manner. 
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="channelSubscriber"></param>
        private void InitChannelOnFirstCall(string channel, IChannelSubscriber channelSubscriber)
        {
            channel.ThrowIfArgIsNullOrWhiteSpace(nameof(channel));
            channelSubscriber.ThrowIfArgIsNull(nameof(channelSubscriber));

            if (!subscribers.ContainsKey(channel))
            {
                subscribers[channel] = new List<IChannelSubscriber>();
            }

            // Here we always attempt to give a 'behavior' i.e. ChannelMessagePublisher to the channelSubscriber
            channelSubscriber.AcceptVisitor(visitingChannelMessagePublisher);
        }        

        /// <summary>
        /// The ChannelSubscriberCatalog also conforms to the visitor principle -> visiting meaning a lateral visit
        /// We hope to initialize ChannelSubscribers with as little (direct) knowledge of each other as possible
        /// </summary>
        /// <param name="visitor"></param>
        public void AcceptVisitor(IChannelMessagePublisher visitor)
        {
            visitor.ThrowIfArgIsNull(nameof(visitor));

            visitingChannelMessagePublisher = visitor;

            // Subscribers registered earlier get the new publisher here. Later ones get it in
            // InitChannelOnFirstCall.
            PassThisVisitorAlongToChannelSubscribers();
        }

        public IChannelMessagePublisher GetVisitor()
        {
            return visitingChannelMessagePublisher;
        }

        private void PassThisVisitorAlongToChannelSubscribers()
        {
            foreach (var currentSubscriberChannel in subscribers)
            {
                foreach (var channelSubsciber in subscribers[currentSubscriberChannel.Key])
                {
                    channelSubsciber.AcceptVisitor(visitingChannelMessagePublisher);
                }
            }
        }
    }
}
