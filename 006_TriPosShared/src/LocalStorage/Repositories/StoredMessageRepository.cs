/*
 * Stores the transactions kept for later submission in one SQLite table through
 * SQLiteRepositoryBase. Save stamps LastTouchedOnUtc, then either inserts a new row or updates the
 * row with the entity's Id. The queries select rows by State, by OriginalRequestId or all
 * together, and Map rebuilds each row as a StoredTransaction. Amounts and times are written as
 * invariant text, so amounts are summed after parsing and CreatedDate is ordered by its text.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using TriPos.Shared.Common;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.LocalStorage.Repositories
{
    /// <summary>
    /// Keeps the transactions stored for forward submission in a SQLite file. The table is created
    /// when absent; the request id is unique, so a second save of one request id fails with a
    /// constraint error.
    /// </summary>
    public class StoredMessageRepository : SQLiteRepositoryBase<StoredTransaction>, IStoredMessageRepository
    {
        /// <summary>
        /// Running CREATE TABLE IF NOT EXISTS when the repository is built keeps an existing table
        /// and its rows.
        /// </summary>
        public StoredMessageRepository(string databaseFileName)
            : base(databaseFileName, "StoredTransaction",
                   "CREATE TABLE IF NOT EXISTS StoredTransaction (" +
                   "Id INTEGER PRIMARY KEY AUTOINCREMENT, RequestId TEXT NOT NULL UNIQUE, LastTouchedOnUtc TEXT, TriPosType TEXT, " +
                   "InstanceAsJson TEXT, TransactionType TEXT, TransactionId TEXT, CreatedDate TEXT, TotalAmount TEXT, State TEXT, " +
                   "OriginalRequestId TEXT, Response TEXT)")
        {
        }

        public bool Save(StoredTransaction entity)
        {
            // When the entity's IsValidForSave check fails, nothing is written, LastTouchedOnUtc
            // is left as it was and the method returns false.
            if (!entity.IsValidForSave())
            {
                return false;
            }

            // The time is set on the entity before writing, so the entity holds the new value even
            // when the UPDATE finds no row.
            entity.LastTouchedOnUtc = DateTime.UtcNow;
            var values = new Dictionary<string, object>
            {
                { "@Id", entity.Id },
                { "@RequestId", entity.RequestId.ToString() },
                { "@LastTouchedOnUtc", ToText(entity.LastTouchedOnUtc) },
                { "@TriPosType", entity.TriPosType },
                { "@InstanceAsJson", entity.InstanceAsJson },
                { "@TransactionType", entity.TransactionType },
                { "@TransactionId", entity.TransactionId },
                { "@CreatedDate", ToText(entity.CreatedDate) },
                { "@TotalAmount", entity.TotalAmount.ToString(CultureInfo.InvariantCulture) },
                { "@State", entity.State },
                { "@OriginalRequestId", entity.OriginalRequestId },
                { "@Response", entity.Response }
            };

            // A nonzero Id updates that row. The result is true only if the row still exists, and
            // a missing row is not inserted again.
            if (entity.Id != 0)
            {
                return Execute("UPDATE StoredTransaction SET RequestId = @RequestId, LastTouchedOnUtc = @LastTouchedOnUtc, TriPosType = @TriPosType, " +
                               "InstanceAsJson = @InstanceAsJson, TransactionType = @TransactionType, TransactionId = @TransactionId, CreatedDate = @CreatedDate, " +
                               "TotalAmount = @TotalAmount, State = @State, OriginalRequestId = @OriginalRequestId, Response = @Response WHERE Id = @Id", values) > 0;
            }

            // The id that SQLite chooses for the new row goes onto the entity, so a later Save of
            // the same object updates the row instead of inserting another.
            entity.Id = Insert("INSERT INTO StoredTransaction (RequestId, LastTouchedOnUtc, TriPosType, InstanceAsJson, TransactionType, TransactionId, " +
                               "CreatedDate, TotalAmount, State, OriginalRequestId, Response) VALUES (@RequestId, @LastTouchedOnUtc, @TriPosType, " +
                               "@InstanceAsJson, @TransactionType, @TransactionId, @CreatedDate, @TotalAmount, @State, @OriginalRequestId, @Response)", values);
            return true;
        }

        public IEnumerable<StoredTransaction> GetStoredMessages()
        {
            return Query("ORDER BY Id", new Dictionary<string, object>());
        }

        /// <summary>
        /// TotalAmount is stored as text, so the matching rows are loaded and summed here. For
        /// example, Stored 10.00, Processed 5.00 and Deleted 2.00 give 10.00. A row with NULL State
        /// also drops out, because NOT IN on NULL is not true.
        /// </summary>
        public decimal GetUnprocessedTotalAmount()
        {
            // Processed and deleted records no longer count against the limit.
            return Query("WHERE State NOT IN (@Processed, @Deleted)", new Dictionary<string, object>
                {
                    { "@Processed", StoredTransactionState.Processed.ToString() },
                    { "@Deleted", StoredTransactionState.Deleted.ToString() }
                })
                .Sum(x => x.TotalAmount);
        }

        public StoredTransaction GetOldestTransactionWithStateOfStored()
        {
            // CreatedDate is compared by its round-trip text and Id breaks ties. When no row is in
            // the Stored state, the result is default.
            return Query("WHERE State = @State ORDER BY CreatedDate, Id LIMIT 1",
                new Dictionary<string, object> { { "@State", StoredTransactionState.Stored.ToString() } }).FirstOrDefault();
        }

        /// <summary>
        /// A null argument matches nothing, because = NULL is never true, and the result is an
        /// empty list.
        /// </summary>
        public IEnumerable<StoredTransaction> GetTransactionDetailsOfOriginalRequestId(string OriginalRequestId)
        {
            // An empty original request id (every stored sale has one) ties the entry to no other.
            return Query("WHERE OriginalRequestId = @OriginalRequestId AND OriginalRequestId <> ''", new Dictionary<string, object> { { "@OriginalRequestId", OriginalRequestId } });
        }

        protected override StoredTransaction Map(SQLiteDataReader reader)
        {
            // Save always writes TotalAmount as invariant text, for example 12.50m as "12.50", and
            // decimal.Parse reads it back with the same value and scale.
            return new StoredTransaction
            {
                Id = Convert.ToInt32(reader["Id"]),
                RequestId = Guid.Parse((string)reader["RequestId"]),
                LastTouchedOnUtc = FromText(reader["LastTouchedOnUtc"]),
                TriPosType = reader["TriPosType"] as string,
                InstanceAsJson = reader["InstanceAsJson"] as string,
                TransactionType = reader["TransactionType"] as string,
                TransactionId = reader["TransactionId"] as string,
                CreatedDate = FromText(reader["CreatedDate"]),
                TotalAmount = decimal.Parse((string)reader["TotalAmount"], CultureInfo.InvariantCulture),
                State = reader["State"] as string,
                OriginalRequestId = reader["OriginalRequestId"] as string,
                Response = reader["Response"] as string
            };
        }
    }
}
