using System;
using System.Linq;

namespace TriPos.Shared.Messaging
{
    /// <seealso cref="System.Attribute" />
    public class SubscribeHandlerToChannelsAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the subscribed channels.
        /// </summary>
        /// <value>The subscribed channels.</value>
        public Channel[] SubscribedChannels { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscribeHandlerToChannelsAttribute"/> class.
        /// </summary>
        /// <param name="subscribedChannels">The subscribed channels.</param>
        /// <exception cref="System.ArgumentNullException">
        /// subscribedChannels
        /// or
        /// subscribedChannels
        /// </exception>
        public SubscribeHandlerToChannelsAttribute(params Channel[] subscribedChannels)
        {
            // An empty params list is reported as ArgumentNullException, the same as null.
            if (subscribedChannels == null || !subscribedChannels.Any())
            {
                throw new ArgumentNullException("subscribedChannels");
            }

            // The array is stored as given, so a caller that passes an array can still change it
            // afterwards.
            SubscribedChannels = subscribedChannels;
        }
    }
}
