/*
 * A SQL Azure version of the SQL Server provider. It connects through an encrypted connection
 * string. Its staging tables are permanent tables named with a "tmp_" prefix, and they are
 * truncated instead of being created or dropped.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    class SqlAzureDataProvider : SqlDataProvider
    {
        public SqlAzureDataProvider(string server, string database, string user, string password, int port, int commandTimeoutSecs) : base(server, database, user, password, port, commandTimeoutSecs)
        {           
            _server = server;
            _database = database;
            _user = user;
            _password = password;
            _port = port;
            CMD_TIMEOUT_SECS = commandTimeoutSecs;
            // This replaces the connection string the base constructor built, so the encrypted
            // form with a 30 second connect timeout is the one used.
            _connectionString = string.Format("Server={0},{1};Database={2};User ID={3};Password={4};Trusted_Connection=False;Encrypt=True;Connection Timeout=30;", _server, _port, _database, _user, _password);
        }

        public SqlAzureDataProvider(string connectionString, int commandTimeoutSecs) : base(connectionString, commandTimeoutSecs)
        {
            CMD_TIMEOUT_SECS = commandTimeoutSecs;
            _connectionString = connectionString;
        }

        public override int CreateTempTable(string tableName, DataTable schema)
        {
            // The schema argument is not used, so the table, such as "tmp_orders" for "orders",
            // must already exist in the database; it is only emptied.
            tableName = GetTempTableName(tableName);
            TruncateTable(tableName);
            return 0;
        }

        public override string GetTempTableName(string tableName)
        {
            if (tableName.StartsWith("tmp_"))
            {
                return tableName;
            }
            else
            {
                return "tmp_" + tableName;
            }
        }

        public override int DropTempTable(string tableName)
        {
            // The name is truncated exactly as given, without adding the prefix, so callers pass
            // the full name returned by GetTempTableName.
            TruncateTable(tableName);
            return 0;
        }
    }
}
