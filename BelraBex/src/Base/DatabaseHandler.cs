/*
 * Wraps one MySqlConnector connection per handler, opened when the handler is made, with a single
 * current command on it. Callers get a handler from GetDatabaseHandler, create a command, add
 * parameters and execute it, then dispose the handler to close the command and the connection.
 * Each CreateCommand disposes the previous command, so only the latest one is usable.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using DatabaseHandlers.DatabaseInterface;
using MySqlConnector;

namespace DatabaseHandlers.DatabaseInterface
{
    /// <summary>One open connection to the PMS database and the command being built on it.</summary>
    public interface IDatabase : IDisposable
    {
        void CreateCommand(string sql, DbTransaction transaction = null);
        void AddParameter(string name, DbType type, object value, ParameterDirection direction);
        DbDataReader ExecuteReader();
        int ExecuteNonQuery();
        DbTransaction BeginTransaction();
        DbDataAdapter CreateAdapter();
        int SQLGetId(IDataRecord reader, int index);
    }
}

namespace DatabaseHandlers
{
    public class DatabaseHandler : IDatabase
    {
        private readonly MySqlConnection mConnection;
        private MySqlCommand mCommand;

        /// <summary>The connection string: environment variable PMS_DB, else App.config's connection string "PMS".</summary>
        public static string ConnectionString
        {
            get
            {
                // The setting is read each time a handler is made, so a change to PMS_DB reaches
                // the next connection; an empty variable counts as unset.
                string env = Environment.GetEnvironmentVariable("PMS_DB");
                if (!string.IsNullOrEmpty(env)) return env;
                ConnectionStringSettings setting = ConfigurationManager.ConnectionStrings["PMS"];
                if (setting == null) throw new ConfigurationErrorsException("No database setting: set PMS_DB or the connection string PMS");
                return setting.ConnectionString;
            }
        }

        /// <summary>
        /// The constructor is private, so handlers come only from GetDatabaseHandler; because the
        /// connection opens here, a bad connection string or an unreachable server throws at
        /// creation.
        /// </summary>
        private DatabaseHandler()
        {
            mConnection = new MySqlConnection(ConnectionString);
            mConnection.Open();
        }

        public static IDatabase GetDatabaseHandler()
        {
            return new DatabaseHandler();
        }

        public static string SQLBoolean(bool value)
        {
            return value ? "1" : "0";
        }

        public void CreateCommand(string sql, DbTransaction transaction = null)
        {
            mCommand?.Dispose();
            // The cast requires a MySqlConnector transaction, such as BeginTransaction returns;
            // null means the command runs outside a transaction.
            mCommand = new MySqlCommand(sql, mConnection, (MySqlTransaction)transaction);
        }

        public void AddParameter(string name, DbType type, object value, ParameterDirection direction)
        {
            // A null value is sent as DBNull, which gives SQL NULL.
            mCommand.Parameters.Add(new MySqlParameter(name, value ?? DBNull.Value) { DbType = type, Direction = direction });
        }

        public DbDataReader ExecuteReader() { return mCommand.ExecuteReader(); }

        public int ExecuteNonQuery() { return mCommand.ExecuteNonQuery(); }

        public DbTransaction BeginTransaction() { return mConnection.BeginTransaction(); }

        public DbDataAdapter CreateAdapter() { return new MySqlDataAdapter(mCommand); }

        public int SQLGetId(IDataRecord reader, int index)
        {
            // A NULL id becomes -1, the value the record classes use for no row.
            return reader.IsDBNull(index) ? -1 : Convert.ToInt32(reader.GetValue(index));
        }

        public void Dispose()
        {
            mCommand?.Dispose();
            mConnection.Dispose();
        }
    }
}
