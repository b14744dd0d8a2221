/*
 * Channel message storage adds a query for auto-channel messages to the generic save, read and
 * delete by id.
 */
using System.Collections.Generic;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.LocalStorage.Repositories
{
    public interface IChannelMessageRepository : IInstanceDataMessageRepository<ChannelMessage>
    {
        IEnumerable<ChannelMessage> GetChannelMessagesWithAutoChannel();
    }
}
