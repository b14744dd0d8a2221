using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// IChannelSubscribers listen to the lane specific transient memory channel catalog; if a message comes in on the channel
    /// </summary>
    public interface IChannelSubscriber: IVisitor<IChannelMessagePublisher>
    {
        /// <summary>
        /// Handles the ChannelMessage that came in on the channel to which the subscriber is subscribed.
        /// </summary>
        /// <param name="message">The message.</param>
        void HandleMessage(ChannelMessage message);
    }
}
