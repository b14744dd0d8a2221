/*
 * Gives each repository the create, delete, read, insert and query steps for its one table, with
 * the SQL text supplied by the derived class. Every call opens its own connection through Open,
 * builds a command in CreateCommand with the values as parameters, and disposes both before
 * returning. Query reads every row through the derived Map before the connection closes, and
 * ToText and FromText keep times as round-trip text.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace TriPos.Shared.LocalStorage.Repositories
{
    /// <summary>
    /// Commands of the local SQLite store on one table: one connection per command, every value
    /// passed as a parameter; rows are read back through Map.
    /// </summary>
    public abstract class SQLiteRepositoryBase<TEntity>
    {
        private readonly string connectionString;
        private readonly string table;

        /// <summary>
        /// The create-table SQL runs once for each instance, while it is built. The table name is
        /// joined into the SQL text because parameters can hold only values, not names.
        /// </summary>
        protected SQLiteRepositoryBase(string databaseFileName, string table, string createTableSql)
        {
            connectionString = new SQLiteConnectionStringBuilder { DataSource = databaseFileName }.ConnectionString;
            this.table = table;
            Execute(createTableSql);
        }

        protected abstract TEntity Map(SQLiteDataReader reader);

        public int Delete(int id)
        {
            return Execute("DELETE FROM " + table + " WHERE Id = @Id", new Dictionary<string, object> { { "@Id", id } });
        }

        public int Delete(Guid requestId)
        {
            // The derived Save methods write RequestId as Guid.ToString() text, so the lookup uses
            // that same form in order to match.
            return Execute("DELETE FROM " + table + " WHERE RequestId = @RequestId", new Dictionary<string, object> { { "@RequestId", requestId.ToString() } });
        }

        public TEntity Read(int id)
        {
            // When no row matches, the result is default(TEntity), which is null for a class.
            return Query("WHERE Id = @Id", new Dictionary<string, object> { { "@Id", id } }).FirstOrDefault();
        }

        public TEntity Read(Guid requestId)
        {
            return Query("WHERE RequestId = @RequestId", new Dictionary<string, object> { { "@RequestId", requestId.ToString() } }).FirstOrDefault();
        }

        protected int Execute(string sql, Dictionary<string, object> values = null)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs an insert and gives back the id of the new row.
        /// </summary>
        protected int Insert(string sql, Dictionary<string, object> values)
        {
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, values))
            {
                command.ExecuteNonQuery();
                // LastInsertRowId belongs to the connection, so it must be read on the connection
                // that ran the insert, before that connection is disposed.
                return (int)connection.LastInsertRowId;
            }
        }

        /// <summary>
        /// The rows of the table that the condition (a WHERE / ORDER BY clause) selects.
        /// </summary>
        protected List<TEntity> Query(string condition, Dictionary<string, object> values)
        {
            // The whole result goes into a list, so the rows stay usable after the connection
            // closes.
            var result = new List<TEntity>();
            using (var connection = Open())
            using (var command = CreateCommand(connection, "SELECT * FROM " + table + " " + condition, values))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(Map(reader));
                }
            }

            return result;
        }

        protected static string ToText(DateTime value)
        {
            return value.ToString("o", CultureInfo.InvariantCulture);
        }

        protected static DateTime FromText(object value)
        {
            // A NULL column arrives as DBNull rather than a string and gives DateTime.MinValue.
            // Text ending in Z parses back with Utc kind.
            return value is string text ? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) : default(DateTime);
        }

        private SQLiteConnection Open()
        {
            var connection = new SQLiteConnection(connectionString);
            connection.Open();
            return connection;
        }

        private static SQLiteCommand CreateCommand(SQLiteConnection connection, string sql, Dictionary<string, object> values)
        {
            var command = new SQLiteCommand(sql, connection);
            foreach (var value in values ?? new Dictionary<string, object>())
            {
                // Null values become DBNull, so the column gets SQL NULL. A null dictionary adds
                // no parameters.
                command.Parameters.AddWithValue(value.Key, value.Value ?? DBNull.Value);
            }

            return command;
        }
    }
}
