using ServiceStack;
using TriPos.Shared.LocalStorage.Repositories;

namespace TriPos.Shared.Messaging
{
    /// <summary>
    /// Convenience wrapper around the host context.
    /// </summary>
    public static class HostContextResolver
    {
        /// <summary>
        /// Gets the message publisher.
        /// </summary>
        /// <returns>IChannelMessagePublisher.</returns>
        public static IChannelMessagePublisher GetMessagePublisher()
        {
            // Resolves from the ServiceStack host container, so it works only after the host has
            // registered these services.
            return HostContext.Resolve<IChannelMessagePublisher>();
        }

        /// <summary>
        /// Gets the message repository.
        /// </summary>
        /// <returns>IStoredMessageRepository.</returns>
        public static IStoredMessageRepository GetMessageRepository()
        {
            // Returns whatever is registered for IStoredMessageRepository; this class makes no
            // check on the result.
            return HostContext.Resolve<IStoredMessageRepository>();
        }
    }
}
