/*
 * Wraps a single SqlConnection and at most one SqlTransaction, and every command, bulk copy and
 * schema method shares them. GetConnection must run before any of these. Each time it opens the
 * connection it also reads the database collation, which the DDL builder uses for string columns.
 * BeginWork starts a read-committed transaction that later commands join until CommitWork or
 * RollbackWork ends it. The temp-table helpers build session-local staging tables from a
 * DataTable: GetTableDDL and SQLGetType produce the CREATE TABLE text, and the bulk copy methods
 * load rows into them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    internal class SqlDataProvider : IDBMSProvider
    {
        protected string _server;
        protected string _database;
        protected string _user;
        protected string _password;
        protected int _port;
        private SqlConnection _connection;
        private SqlTransaction _tx;
        /// <summary>
        /// The value 300 is only a default, since every constructor overwrites it with its
        /// commandTimeoutSecs argument.
        /// </summary>
        protected int CMD_TIMEOUT_SECS = 300;
        protected string _connectionString = String.Empty;
        private ILogger _logger = LogRegistry.LoggerInstance;
        /// <summary>
        /// Refreshed on every open in GetConnection; while it stays empty, string columns are
        /// created without a COLLATE clause.
        /// </summary>
        private string _collation = String.Empty;

        public SqlDataProvider(string server, string database, string user, string password, int port, int commandTimeoutSecs)
        {
            _server = server;
            _database = database;
            _user = user;
            _password = password;
            _port = port;
            CMD_TIMEOUT_SECS = commandTimeoutSecs;
            // Pooling is off, so closing the connection ends the physical session, and with it any
            // # temp tables created on it.
            _connectionString = string.Format("Pooling=false;Persist Security Info=False;Data Source={0},{1};Initial Catalog={2};User ID={3};Password={4}",
                _server, _port, _database, _user, _password);
        }

        public SqlDataProvider(string server, string database, int port, int commandTimeoutSecs)
        {
            _server = server;
            _database = database;
            _port = port;
            CMD_TIMEOUT_SECS = commandTimeoutSecs;
            // Uses Windows integrated authentication; _user and _password stay null.
            _connectionString = string.Format("Pooling=false;Persist Security Info=False;Data Source={0},{1};Initial Catalog={2};Trusted_Connection=True",
                _server, _port, _database);
        }

        /// <summary>
        /// The string is used as given; _server, _database and _port stay unset.
        /// </summary>
        public SqlDataProvider(string connectionString, int commandTimeoutSecs)
        {
            CMD_TIMEOUT_SECS = commandTimeoutSecs;
            _connectionString = connectionString;
        }

        #region iDBMSProvider Members

        public IDbConnection GetConnection()
        {
            // One connection object is reused across calls; CloseConnection sets it back to null,
            // so the next call builds a fresh one.
            if (_connection == null)
            {
                _connection = new SqlConnection(_connectionString);
            }

            if (_connection.State != ConnectionState.Open)
            {
                // The collation lookup must follow Open because ExecuteSP runs on this same
                // connection. The output parameter needs an explicit Size (255 here), otherwise
                // SqlClient cannot return a string value.
                _connection.Open();
                IDataParameter param = CreateParameter("collation", "");
                param.Direction = ParameterDirection.Output;
                ((SqlParameter)param).Size = 255;

                IDataParameter db = CreateParameter("dbname", _connection.Database);
                ExecuteSP("sp_get_db_collation", new IDataParameter[] { db, param });
                _collation = Convert.ToString(param.Value);
            }
            return _connection;
        }

        public void CloseConnection()
        {       
            try
            {
                // Only an open connection is closed and disposed, but the reference is cleared in
                // every case. Errors are logged and not rethrown.
                if (_connection != null && _connection.State == ConnectionState.Open)
                {
                    _connection.Close();      
                    _connection.Dispose();
                }
                _connection = null;
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(), "Could not close database connection.",ex);                
            }
        }

        public IDbTransaction BeginWork()
        {
            // Needs the open connection from GetConnection. Any earlier _tx reference is replaced,
            // not ended.
            _tx = _connection.BeginTransaction(IsolationLevel.ReadCommitted);
            return _tx;
        }

        public IDataReader Select(string select, IDataParameter[] paramList)
        {
            IDataReader r = null;
            // The command is disposed when the block ends, but the reader it returned stays
            // usable. The caller owns that reader and must close it.
            using (SqlCommand cmd = new SqlCommand(select, _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                // paramList must not be null; an empty array runs the query without parameters.
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                r = cmd.ExecuteReader();
            }
            return r;
        }


        public IDataReader Select(string select, IDataParameter param)
        {
            using (SqlCommand cmd = new SqlCommand(select, _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Parameters.Add(param);
                return cmd.ExecuteReader();
            }
        }

        public IDataReader Select(string select)
        {
            using (SqlCommand cmd = new SqlCommand(select, _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                return cmd.ExecuteReader();
            }
        }

        public virtual int CreateTempTable(string tableName, DataTable schema)
        {
            tableName = GetTempTableName(tableName);
            // Dropping first lets a re-run with the same name replace a table left over from an
            // earlier load on this connection.
            DropTempTable(tableName);           
            ExecuteNonQuery(GetTableDDL(tableName, schema));
            return 0;
        }

        public virtual int DropTempTable(string tableName)
        {
            tableName = GetTempTableName(tableName);          
            // For example, "orders" becomes "#tmp_orders". The table is dropped only when
            // object_id('tempdb..#tmp_orders') finds it, so dropping a missing table does not
            // fail.
            string sql = "if object_id('tempdb.." + tableName + "') is not null drop table " + tableName;
            ExecuteNonQuery(sql);
            return 0;
        }

        public int ExecuteMergeQuery(string sqlCommand)
        {
            // SQL Server requires a MERGE statement to end with a semicolon, so one is appended
            // when it is missing.
            if (!sqlCommand.EndsWith(";"))
            {
                sqlCommand += ";";
            }
            return ExecuteNonQuery(sqlCommand);
        }

        public int ExecuteNonQuery(string sqlCommand)
        {
            using (SqlCommand cmd = new SqlCommand(sqlCommand, _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                return cmd.ExecuteNonQuery();
            }
        }
        public int ExecuteBulkCopyTask(string tableName, DataTable data)
        {
            // The bulk copy joins the current transaction when there is one, so its rows commit or
            // roll back with the other work.
            SqlBulkCopy bcp = new SqlBulkCopy(_connection, SqlBulkCopyOptions.Default, _tx);
            try
            {
                bcp.DestinationTableName = tableName;
                bcp.BatchSize = 10000;
                foreach (DataColumn col in data.Columns)
                {
                    // Columns are matched by name, so the destination needs a column with each
                    // DataTable column's name; column order does not matter.
                    bcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping(col.ColumnName, col.ColumnName));
                }
                bcp.BulkCopyTimeout = CMD_TIMEOUT_SECS;
                bcp.WriteToServer(data);
                bcp.Close();
            }
            finally
            {
                if (bcp != null)
                {
                    ((IDisposable)bcp).Dispose();
                }
            }
            // Returns 0 whatever the number of rows copied.
            return 0;
        }

        public int ExecuteBulkCopyTask(string tableName, IDataReader data, IDictionary<string, string> mappings)
        {
            SqlBulkCopy bcp = new SqlBulkCopy(_connection, SqlBulkCopyOptions.Default, _tx);
            try
            {
                bcp.DestinationTableName = tableName;
                bcp.BatchSize = 10000;
                // With null mappings, every reader column goes to the destination column of the
                // same name. Otherwise only the listed pairs are copied, each as key = source and
                // value = destination.
                if (mappings == null)
                {
                    for (int i = 0; i < data.FieldCount; i++)
                    {
                        string colName = data.GetName(i);
                        bcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping(colName, colName));
                    }
                }
                else
                {
                    foreach (var map in mappings)
                    {
                        string sourceName = map.Key;
                        string destName = map.Value;
                        bcp.ColumnMappings.Add(new SqlBulkCopyColumnMapping(sourceName, destName));
                    }
                }                
                bcp.BulkCopyTimeout = CMD_TIMEOUT_SECS;              
                bcp.WriteToServer(data);
                bcp.Close();
            }
            finally
            {
                if (bcp != null)
                {
                    ((IDisposable)bcp).Dispose();
                }
            }
            return 0;
        }

        public int ExecuteNonQuery(string sql, IDataParameter[] paramList)
        {
            int rowsAffected = 0;
            using (SqlCommand cmd = new SqlCommand(sql, _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                rowsAffected = cmd.ExecuteNonQuery();
            }
            return rowsAffected;
        }

        public int ExecuteSP(string sql, IDataParameter[] paramList, int cmdTimoeout)
        {
            int rowsAffected = 0;
            using (SqlCommand cmd = new SqlCommand(sql, _connection, _tx))
            {
                // Uses the caller's timeout instead of CMD_TIMEOUT_SECS; the overload without a
                // timeout passes CMD_TIMEOUT_SECS here.
                cmd.CommandTimeout = cmdTimoeout;
                cmd.CommandType = CommandType.StoredProcedure;
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                rowsAffected = cmd.ExecuteNonQuery();
            }
            return rowsAffected;
        }

        public IAsyncResult BeginExecuteSP(string sql, IDataParameter[] paramList, AsyncCallback callback, int timeout)
        {
            // The command is built without a transaction. Clearing _tx also makes the following
            // synchronous commands run outside any transaction until BeginWork is called again.
            _tx = null; // transactions support is not there when playing with async calls
            SqlCommand cmd = new SqlCommand(sql, _connection);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = timeout;
            foreach (IDataParameter param in paramList)
            {
                cmd.Parameters.Add(param);
            }

            // The command is passed as the async state, so the callback can get it from AsyncState
            // and call EndExecuteNonQuery on it. It is not disposed here.
            return cmd.BeginExecuteNonQuery(callback, cmd);
        }

        public int ExecuteSP(string sql, IDataParameter[] paramList)
        {
            return ExecuteSP(sql, paramList, CMD_TIMEOUT_SECS);
        }

        public int ExecuteScalarInt(string sql, IDataParameter[] paramList)
        {
            int rv_int = 0;

            using (SqlCommand cmd = new SqlCommand(sql, _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;

                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }

                object rv = cmd.ExecuteScalar();
                // Convert.ToInt32 gives 0 when no row comes back (null) and throws
                // InvalidCastException for a DBNull result.
                rv_int = Convert.ToInt32(rv);
            }
            return rv_int;
        }

        public int ExecuteScalarInt(string sql, IDataParameter param)
        {
            using (SqlCommand cmd = new SqlCommand(sql, _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Parameters.Add(param);
                object rv = cmd.ExecuteScalar();
                return Convert.ToInt32(rv);
            }
        }

        public int? ExecuteScalarIntNullable(string sql, IDataParameter param)
        {
            using (SqlCommand cmd = new SqlCommand(sql, _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Parameters.Add(param);
                object rv = cmd.ExecuteScalar();
                int? ret = default(int?);
                // Both "no row" (null) and a SQL NULL (DBNull) become a null int? instead of 0 or
                // an exception.
                if (rv != null && rv != DBNull.Value)
                {
                    ret = Convert.ToInt32(rv);
                }
                return ret;
            }
        }

        public string ExecuteScalarString(string sql, IDataParameter[] paramList)
        {
            string rv_str = "";

            // No CommandTimeout is set here, so SqlCommand's default of 30 seconds applies instead
            // of CMD_TIMEOUT_SECS.
            using (SqlCommand cmd = new SqlCommand(sql, _connection, _tx))
            {
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                object rv = cmd.ExecuteScalar();
                // Both null and DBNull convert to an empty string.
                rv_str = Convert.ToString(rv);
            }
            return rv_str;
        }

        public string ExecuteScalarString(string sql, IDataParameter param)
        {
            using (SqlCommand cmd = new SqlCommand(sql, _connection, _tx))
            {
                cmd.Parameters.Add(param);
                object rv = cmd.ExecuteScalar();
                return Convert.ToString(rv);
            }
        }

        public IDataParameter CreateParameter(string name, string value)
        {
            IDataParameter param = new SqlParameter(name, SqlDbType.NVarChar) { Value = value };
            return param;
        }

        public IDataParameter CreateParameter(string name, int? value)
        {
            // A null int is sent as DBNull, since SqlClient treats a null Value as an unset value.
            IDataParameter param = new SqlParameter(name, SqlDbType.Int) { Value = (object)value ?? DBNull.Value };
            return param;
        }

        public IDataParameter CreateParameter(string name, DateTime? value)
        {
            // A null value is sent as DBNull; the same null handling holds for the bool and byte[]
            // overloads below.
            IDataParameter param = new SqlParameter(name, SqlDbType.DateTime);
            if (!value.HasValue)
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = value;
            }
            return param;
        }

        public IDataParameter CreateParameter(string name, bool? value)
        {
            IDataParameter param = new SqlParameter(name, SqlDbType.Bit);
            if (!value.HasValue)
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = value;
            }
            return param;
        }

        public IDataParameter CreateParameter(string name, byte[] value)
        {
            IDataParameter param = new SqlParameter(name, SqlDbType.Binary);           
            if (value == null)
            {
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = value;
            }
            return param;
        }       

        public DataTable GetTableSchema(string tableName)
        {
            // The condition "1=2" returns no rows, so FillSchema reads only the column metadata.
            // The table name is inserted into the SQL text as given.
            using (SqlCommand selectCMD = new SqlCommand(string.Format("select * from {0} where 1=2", tableName), _connection, _tx))
            {
                SqlDataAdapter adapter = new SqlDataAdapter(selectCMD);
                DataTable schemaTable = new DataTable();
                adapter.FillSchema(schemaTable, SchemaType.Source);
                return schemaTable;
            }
        }

        public string GetTableDDL(string tableName, DataTable schema)
        {
            // For example, with a string Name column of MaxLength 50 and a decimal Amount column,
            // and no collation, the result is "create table [#tmp_orders]([Name] NVARCHAR(50)
            // ,[Amount] DECIMAL(10,2) )".
            StringBuilder sb = new StringBuilder(string.Format("create table [{0}](", tableName));
            foreach (DataColumn col in schema.Columns)
            {
                sb.Append(string.Format("[{0}] {1} ,", col.ColumnName, SQLGetType(col)));
            }
            // Removes the comma left after the last column definition.
            sb.Remove(sb.Length - 1, 1);
            sb.Append(")");
            return sb.ToString();
        }
        
        public virtual string GetTempTableName(string tableName)
        {
            // The "#" makes it a local temp table that exists only on this connection, so
            // creating, loading and merging it must all use the same connection.
            if (tableName.StartsWith("#tmp_"))
            {
                return tableName;
            }
            else
            {
                return "#tmp_" + tableName;
            }
        } 

        public string GetInsertParameterVarsString(IDataParameter[] paramList)
        {
            StringBuilder sb = new StringBuilder();
            foreach (IDataParameter dp in paramList)
            {
                sb.Append("@" + dp.ParameterName + ",");
            }
            // Parameters a and b give "@a,@b". An empty list makes Remove(-1) throw
            // ArgumentOutOfRangeException.
            return sb.ToString().Remove(sb.Length - 1);
        }

        public string FormatParamPlaceHolder(string paramName)
        {
            return "@" + paramName;
        }

        public int InsertOneReturnId(string keyColumnName, string sql, IDataParameter[] paramList)
        {
            int rv_int = 0;
            // SCOPE_IDENTITY returns the identity value generated in this batch's scope, so
            // identities generated by triggers do not affect it. Its numeric result is converted
            // to int.
            using (SqlCommand cmd = new SqlCommand(sql + "; SELECT SCOPE_IDENTITY()", _connection, _tx))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;

                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }

                object rv = cmd.ExecuteScalar();
                rv_int = Convert.ToInt32(rv);
            }
            return rv_int;
        }

        public bool IsTransactionalBulkInsertSupported()
        {
            // Returns true because the bulk copy methods pass _tx to SqlBulkCopy.
            return true;
        }
        #endregion     

        public void CommitWork()
        {
            // Does nothing when no transaction is open.
            if (_tx != null)
            {
                _tx.Commit();
                _tx.Dispose();
                _tx = null;
            }
        }

        public void RollbackWork()
        {
            // Failures are logged and not rethrown. If Rollback throws, _tx keeps its reference
            // because the Dispose and null steps are skipped.
            try
            {
                if (_tx != null)
                {
                    _tx.Rollback();
                    _tx.Dispose();
                    _tx = null;
                }
            }
            catch(Exception ex)
            {
                _logger.LogError(this.GetType(), "Could not rollback work.", ex);
            }
        }

        public void TruncateTable(string tableName)
        {
            // The name goes into the SQL as given, and TRUNCATE needs the table to exist.
            ExecuteNonQuery(string.Format("truncate table {0}", tableName));            
        }

        string SQLGetType(DataColumn column)
        {
            // DataColumn exposes no precision or scale, so every decimal is typed with precision
            // 10 and scale 2, which maps to DECIMAL(10,2).
            return SQLGetType(column.DataType, column.MaxLength, 10, 2);
        }

        string SQLGetType(object type, int columnSize, int numericPrecision, int numericScale)
        {
            switch (type.ToString())
            {
                case "System.String":
                    // A MaxLength of -1 (the DataColumn default, meaning no limit) becomes
                    // NVARCHAR(1024); otherwise the length is used, e.g. 50 gives NVARCHAR(50).
                    // The connection's collation is appended when one is known.
                    return (columnSize == -1
                        ? string.IsNullOrEmpty(_collation) ? "NVARCHAR(1024)" : string.Format("NVARCHAR(1024) COLLATE {0}", _collation)
                        : string.IsNullOrEmpty(_collation) ? string.Format("NVARCHAR({0})", columnSize) : string.Format("NVARCHAR({0}) COLLATE {1}", columnSize, _collation));
                case "System.Decimal":
                    // With a scale above 0 the result is DECIMAL(p,s). With scale 0, a precision
                    // above 10 gives BIGINT and anything else gives INT. Calls through
                    // SQLGetType(DataColumn) always pass scale 2, so they always get
                    // DECIMAL(10,2).
                    if (numericScale > 0)
                        return string.Format("DECIMAL({0},{1})", numericPrecision, numericScale);
                    else if (numericPrecision > 10)
                        return "BIGINT";
                    else
                        return "INT";
                case "System.Double":
                    return "FLOAT";
                case "System.Single":
                    return "REAL";
                case "System.Int64":
                    return "BIGINT";
                case "System.Int16":
                case "System.Int32":
                    return "INT";                
                case "System.DateTime":
                    return "DATETIME";
                case "System.Byte[]":
                    // A byte array without a set length becomes binary(16).
                    return (columnSize == -1
                        ? "binary(16)"
                        : string.Format("binary({0})", columnSize));
                case "System.Boolean":
                    // A Boolean is stored as an INT column.
                    return "INT";
                default:
                    // Any other type, such as System.Guid, throws.
                    throw new Exception(type + " not implemented.");
            }
        }
    }
}
