/*
 * Keeps track of which subscribers listen on which channel. Lookups work by Channel value or
 * string name, but adding and removing take string names only. The catalog is also visited by a
 * message publisher.
 */
using System.Collections.Generic;

namespace TriPos.Shared.Messaging
{
    public interface IChannelSubscriberCatalog: IVisitor<IChannelMessagePublisher>
    {
        IEnumerable<IChannelSubscriber> GetSubscribersToChannel(Channel channel);

        IEnumerable<IChannelSubscriber> GetSubscribersToChannel(string channel);

        void AddSubscriptionToChannel(string channel, IChannelSubscriber channelSubscriber);

        void RemoveSubscriptionFromChannel(string channel, IChannelSubscriber channelSubscriber);
    }
}
