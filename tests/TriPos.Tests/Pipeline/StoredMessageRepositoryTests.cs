/*
 * Exercises StoredMessageRepository on a fresh SQLite file in a temporary folder. The test saves a
 * sale in state Stored, reads its total and the oldest stored row, rejects a second row with the
 * same request id, and then moves the row to Processed.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.LocalStorage.Models;
using TriPos.Shared.LocalStorage.Repositories;
using Xunit;

namespace TriPos.Tests.Pipeline
{
    /// <summary>The store-and-forward table in SQLite, as StoreAndForwardService and ForwardProcess use it.</summary>
    public class StoredMessageRepositoryTests
    {
        /// <summary>
        /// A minimal row in state Stored; only the request id and the amount vary between calls.
        /// </summary>
        private static StoredTransaction Sale(Guid requestId, decimal amount) => new StoredTransaction
        {
            RequestId = requestId, TriPosType = "HostData", InstanceAsJson = "{}", TransactionType = "Sale",
            State = StoredTransactionState.Stored.ToString(), TotalAmount = amount
        };

        [Fact]
        public void A_stored_sale_is_read_back_counted_until_processed_and_its_request_id_stays_unique()
        {
            using var temp = new TempFolder();
            var repository = new StoredMessageRepository(temp.File("stored.db"));
            var requestId = Guid.NewGuid();

            Assert.True(repository.Save(Sale(requestId, 12.34m)));
            Assert.Equal(12.34m, repository.GetUnprocessedTotalAmount());
            Assert.Equal(requestId, repository.GetOldestTransactionWithStateOfStored().RequestId);

            // StoreAndForwardService turns this constraint error into "the tp-request-id must be unique".
            var duplicate = Assert.Throws<SQLiteException>(() => repository.Save(Sale(requestId, 1m)));
            Assert.Equal(SQLiteErrorCode.Constraint, duplicate.ResultCode);

            var stored = repository.Read(requestId);
            stored.State = StoredTransactionState.Processed.ToString();
            // Saving the row read back updates it, while a new object with the same request id
            // threw above.
            Assert.True(repository.Save(stored));
            Assert.Equal(0m, repository.GetUnprocessedTotalAmount());
            // The processed row leaves the unprocessed total, but GetStoredMessages still returns
            // it.
            Assert.Single(repository.GetStoredMessages());
        }
    }
}
