/*
 * Stores channel messages in one SQLite table through SQLiteRepositoryBase, which opens a
 * connection for each command and turns rows back into objects through Map. Save inserts a new row
 * when Id is zero and otherwise updates the row with that Id. GetChannelMessagesWithAutoChannel
 * picks the messages that are due by comparing stored time text, and ToText and FromText make a
 * saved time read back with the same kind.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using TriPos.Shared.LocalStorage.Models;

namespace TriPos.Shared.LocalStorage.Repositories
{
    /// <summary>
    /// Keeps the channel messages waiting to be published again (reversals, forces, transaction
    /// updates to retry) in a SQLite file; the table is created when absent.
    /// </summary>
    public class ChannelMessageRepository : SQLiteRepositoryBase<ChannelMessage>, IChannelMessageRepository
    {
        /// <summary>
        /// The CREATE TABLE IF NOT EXISTS text runs when the repository is built, so an existing
        /// table keeps its rows. RequestId has no UNIQUE rule here, so several messages may share
        /// one.
        /// </summary>
        public ChannelMessageRepository(string databaseFileName)
            : base(databaseFileName, "ChannelMessage",
                   "CREATE TABLE IF NOT EXISTS ChannelMessage (" +
                   "Id INTEGER PRIMARY KEY AUTOINCREMENT, RequestId TEXT NOT NULL, LastTouchedOnUtc TEXT, TriPosType TEXT, InstanceAsJson TEXT, " +
                   "RetryAttempts INTEGER, SentToChannel TEXT, AutoPublishToChannel TEXT, AutoPublishToChannelAfter TEXT, TransactionId TEXT)")
        {
        }

        public bool Save(ChannelMessage entity)
        {
            // IsValidForSave is the entity's own check. When it fails, nothing is written and the
            // method returns false.
            if (!entity.IsValidForSave())
            {
                return false;
            }

            var values = new Dictionary<string, object>
            {
                { "@Id", entity.Id },
                { "@RequestId", entity.RequestId.ToString() },
                { "@LastTouchedOnUtc", ToText(entity.LastTouchedOnUtc) },
                { "@TriPosType", entity.TriPosType },
                { "@InstanceAsJson", entity.InstanceAsJson },
                { "@RetryAttempts", entity.RetryAttempts },
                { "@SentToChannel", entity.SentToChannel },
                { "@AutoPublishToChannel", entity.AutoPublishToChannel },
                { "@AutoPublishToChannelAfter", ToText(entity.AutoPublishToChannelAfter) },
                { "@TransactionId", entity.TransactionId }
            };

            // A nonzero Id means the row was saved before. The result is true only if a row with
            // that Id still exists, and a missing row is not inserted again.
            if (entity.Id != 0)
            {
                return Execute("UPDATE ChannelMessage SET RequestId = @RequestId, LastTouchedOnUtc = @LastTouchedOnUtc, TriPosType = @TriPosType, " +
                               "InstanceAsJson = @InstanceAsJson, RetryAttempts = @RetryAttempts, SentToChannel = @SentToChannel, " +
                               "AutoPublishToChannel = @AutoPublishToChannel, AutoPublishToChannelAfter = @AutoPublishToChannelAfter, " +
                               "TransactionId = @TransactionId WHERE Id = @Id", values) > 0;
            }

            // The INSERT leaves Id out, so SQLite chooses it and the entity takes it. For example,
            // the first row of a table that has never held a row gets 1.
            entity.Id = Insert("INSERT INTO ChannelMessage (RequestId, LastTouchedOnUtc, TriPosType, InstanceAsJson, RetryAttempts, SentToChannel, " +
                               "AutoPublishToChannel, AutoPublishToChannelAfter, TransactionId) VALUES (@RequestId, @LastTouchedOnUtc, @TriPosType, " +
                               "@InstanceAsJson, @RetryAttempts, @SentToChannel, @AutoPublishToChannel, @AutoPublishToChannelAfter, @TransactionId)", values);
            return true;
        }

        /// <summary>
        /// Rows whose AutoPublishToChannel is NULL also drop out, because NULL &lt;&gt; '' is not
        /// true in SQL. The due rows come back lowest Id first.
        /// </summary>
        public IEnumerable<ChannelMessage> GetChannelMessagesWithAutoChannel()
        {
            // A message waits for its auto-publish time; the round-trip text of UTC times sorts
            // in time order.
            return Query("WHERE AutoPublishToChannel <> '' AND AutoPublishToChannelAfter <= @Now ORDER BY Id",
                new Dictionary<string, object> { { "@Now", ToText(DateTime.UtcNow) } });
        }

        protected override ChannelMessage Map(SQLiteDataReader reader)
        {
            // Save always writes RequestId and RetryAttempts, so these conversions hold for its
            // rows. NULL text columns read back as null, and NULL times read back as
            // DateTime.MinValue.
            return new ChannelMessage
            {
                Id = Convert.ToInt32(reader["Id"]),
                RequestId = Guid.Parse((string)reader["RequestId"]),
                LastTouchedOnUtc = FromText(reader["LastTouchedOnUtc"]),
                TriPosType = reader["TriPosType"] as string,
                InstanceAsJson = reader["InstanceAsJson"] as string,
                RetryAttempts = Convert.ToInt32(reader["RetryAttempts"]),
                SentToChannel = reader["SentToChannel"] as string,
                AutoPublishToChannel = reader["AutoPublishToChannel"] as string,
                AutoPublishToChannelAfter = FromText(reader["AutoPublishToChannelAfter"]),
                TransactionId = reader["TransactionId"] as string
            };
        }
    }
}
