using TriPos.Shared.Extensions;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// Base receiver of a Channel Message.
    /// </summary>
    public abstract class ChannelSubscriber: IChannelSubscriber, IVisitor<IChannelMessagePublisher>
    {
        /// <summary>
        /// Null until a publisher is accepted. A subscriber that publishes before that dereferences
        /// null.
        /// </summary>
        protected IChannelMessagePublisher ChannelMessagePublisher;

        protected ChannelSubscriber()
        {
            ChannelMessagePublisher = null;
        }

        public abstract void HandleMessage(ChannelMessage message);

        /// <summary>
        /// We allow the Visitor here to mutate the ChannelMessagePublisher
        /// </summary>
        /// <param name="visitor"></param>
        public void AcceptVisitor(IChannelMessagePublisher visitor)
        {
            // A null visitor is rejected, so once set the publisher never returns to null through
            // this path.
            visitor.ThrowIfArgIsNull(nameof(visitor));

            ChannelMessagePublisher = visitor;
        }

        public IChannelMessagePublisher GetVisitor()
        {
            return ChannelMessagePublisher;
        }
    }
}
