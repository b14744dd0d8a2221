/*
 * Static wrappers that fetch the message publisher and the stored-message repository from
 * ServiceStack's HostContext container, for code that does not receive them by injection.
 */
using ServiceStack;
using TriPos.Shared.LocalStorage.Repositories;
using TriPos.Shared.Messaging;

namespace TriPos.Pipeline
{
    public static class HostContextResolver
    {
        public static IChannelMessagePublisher GetMessagePublisher()
        {
            return HostContext.Resolve<IChannelMessagePublisher>();
        }

        public static IStoredMessageRepository GetMessageRepository()
        {
            return HostContext.Resolve<IStoredMessageRepository>();
        }
    }
}
