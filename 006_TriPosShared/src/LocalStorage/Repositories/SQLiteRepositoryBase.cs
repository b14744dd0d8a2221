using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;

namespace TriPos.Shared.LocalStorage.Repositories
{
    /// <summary>
    /// Commands of the local SQLite store: one connection per command, every value passed as a
    /// parameter.
    /// </summary>
    public abstract class SQLiteRepositoryBase
    {
        private readonly string connectionString;

        protected SQLiteRepositoryBase(string databaseFileName, string createTableSql)
        {
            connectionString = new SQLiteConnectionStringBuilder { DataSource = databaseFileName }.ConnectionString;
            Execute(createTableSql);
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
                return (int)connection.LastInsertRowId;
            }
        }

        protected List<T> Query<T>(string sql, Dictionary<string, object> values, Func<SQLiteDataReader, T> map)
        {
            var result = new List<T>();
            using (var connection = Open())
            using (var command = CreateCommand(connection, sql, values))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(map(reader));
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
                command.Parameters.AddWithValue(value.Key, value.Value ?? DBNull.Value);
            }

            return command;
        }
    }
}
