/*
 * Stored-transaction storage adds listing, the unprocessed total amount, the oldest entry still in
 * the Stored state, and lookup of rows sharing an original request id passed as a string.
 */
using System.Collections.Generic;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.LocalStorage.Repositories
{
    public interface IStoredMessageRepository : IInstanceDataMessageRepository<StoredTransaction>
    {
        IEnumerable<StoredTransaction> GetStoredMessages();
        decimal GetUnprocessedTotalAmount();
        StoredTransaction GetOldestTransactionWithStateOfStored();
        IEnumerable<StoredTransaction> GetTransactionDetailsOfOriginalRequestId(string OriginalRequestId);
    }
}
