/*
 * Attribute naming the channels a handler subscribes to. It needs at least one channel, and a null
 * or empty list throws ArgumentNullException when reflection creates the attribute.
 */
using System;
using System.Linq;

namespace TriPos.Shared.Messaging
{
    public class SubscribeHandlerToChannelsAttribute : Attribute
    {
        public Channel[] SubscribedChannels { get; set; }

        public SubscribeHandlerToChannelsAttribute(params Channel[] subscribedChannels)
        {
            if (subscribedChannels == null || !subscribedChannels.Any())
            {
                throw new ArgumentNullException(nameof(subscribedChannels));
            }

            SubscribedChannels = subscribedChannels;
        }
    }
}
