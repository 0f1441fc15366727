/*
 * Wraps one Oracle connection and at most one open transaction, so callers can run queries,
 * parameterized statements, stored procedures and bulk loads against it. GetConnection creates and
 * opens the connection, switching the session schema when needed. It must run before the command
 * methods, which assume _connection is set. BeginWork stores a ReadCommitted transaction in _tx,
 * and most command methods attach _tx until CommitWork or RollbackWork clears it. The class also
 * builds CREATE TABLE text from a DataTable schema by mapping CLR column types to Oracle column
 * type names.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using Oracle.DataAccess.Client;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    class OracleDataProvider : IDBMSProvider
    {
        /// <summary>
        /// Kept from the constructor; after construction only _user and _schema are read, by the
        /// schema switch in GetConnection.
        /// </summary>
        private readonly string _server;
        private readonly int _port;
        private readonly string _sid;
        private readonly string _user;
        private readonly string _password;
        private readonly string _schema;

        /// <summary>
        /// Shared by every command method; created lazily in GetConnection and set back to null by
        /// CloseConnection, so the next GetConnection builds a new one.
        /// </summary>
        private OracleConnection _connection = null;
        /// <summary>
        /// Current transaction, or null when none is open; commands assign it to cmd.Transaction.
        /// </summary>
        private OracleTransaction _tx = null;


        /// <summary>
        /// Default timeout in seconds for commands and bulk copies; both constructors replace the
        /// 300 initializer with their commandTimeoutSecs argument.
        /// </summary>
        private readonly int CMD_TIMEOUT_SECS = 300;   // 5 min.
        private string _connectionString = string.Empty;

        private ILogger _logger = LogRegistry.LoggerInstance;

        /// <summary>
        /// Builds a full connect descriptor from host, port and SID: server H, port 1521 and sid S
        /// give HOST=H, PORT=1521 and SID=S inside DESCRIPTION. Pooling=false keeps sessions from
        /// being reused through a connection pool.
        /// </summary>
        public OracleDataProvider(string server, int port, string sid, string user, string password, string schema,int commandTimeoutSecs)
        {
            _server = server;
            _port = port;
            _sid = sid;
            _user = user;
            _password = password;
            _schema = schema;
            this.CMD_TIMEOUT_SECS = commandTimeoutSecs;
            string cs = "User Id={0};Password={1};Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={2})(PORT={3}))(CONNECT_DATA=(SID={4})));Pooling=false;";
            _connectionString = string.Format(cs, _user, _password, _server, _port, _sid);
        }

        /// <summary>
        /// Passes sid straight through as the Data Source, for a name the Oracle client resolves
        /// itself; _server and _port are set to empty and zero.
        /// </summary>
        public OracleDataProvider(string sid, string user, string password, string schema, int commandTimeoutSecs)
        {
            _server = string.Empty;
            _port = 0;
            _sid = sid;
            _user = user;
            _password = password;
            _schema = schema;
            this.CMD_TIMEOUT_SECS = commandTimeoutSecs;
            string cs = "User Id={0};Password={1};Data Source={2};Pooling=false;";
            _connectionString = string.Format(cs, _user, _password, _sid);
        }

        #region IDBMSProvider Members

        /// <summary>
        /// Only an open connection is closed and disposed, then the field is reset so GetConnection
        /// starts over; errors are logged rather than rethrown.
        /// </summary>
        public void CloseConnection()
        {
            try
            {
                if (_connection != null && _connection.State == ConnectionState.Open)
                {
                    _connection.Close();
                    _connection.Dispose();
                }
                _connection = null;
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(), "Could not close database connection.", ex);
            }
        }

        /// <summary>
        /// Creates the connection on the first call and opens it when it is not open; an already
        /// open connection is returned as is, without repeating the schema switch.
        /// </summary>
        public IDbConnection GetConnection()
        {

            if (_connection == null)
            {
                _connection = new OracleConnection(_connectionString);
            }
            try
            {
                if (_connection.State != ConnectionState.Open)
                {
                    _connection.Open();

                    //Switch the current active schema
                    if (!string.IsNullOrEmpty(_schema) && _schema != _user)
                    {
                        OracleCommand cmd = new OracleCommand("ALTER SESSION SET CURRENT_SCHEMA=" + _schema, _connection);
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (OracleException ex)
            {
                throw new DataAccessException(ex.Message, ex);
            }
            return _connection;
        }

        /// <summary>
        /// Requires GetConnection to have run; Debug.Assert checks this only in debug builds.
        /// </summary>
        public IDbTransaction BeginWork()
        {
            Debug.Assert(_connection != null);
            _tx = _connection.BeginTransaction(IsolationLevel.ReadCommitted);
            return _tx;
        }

        /// <summary>
        /// Runs the query in the current transaction and returns the open reader, which the caller
        /// must read and close; paramList must not be null because it is enumerated.
        /// </summary>
        public IDataReader Select(string select, IDataParameter[] paramList)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(select, _connection))
            {
                cmd.Transaction = _tx;
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                
                // SetFetchSize reads cmd.RowSize, so it is called after ExecuteReader.
                IDataReader dr = cmd.ExecuteReader();
                SetFetchSize(cmd);
                return dr;
            }
        }

        /// <summary>
        /// Single-parameter form of the overload above.
        /// </summary>
        public IDataReader Select(string select, IDataParameter param)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(select, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                cmd.Parameters.Add(param);

                IDataReader dr = cmd.ExecuteReader();
                SetFetchSize(cmd);
                return dr;
            }
        }

        public IDataReader Select(string select)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(select, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                
                IDataReader dr = cmd.ExecuteReader();
                SetFetchSize(cmd);
                return dr;
            }
        }

        /// <summary>
        /// The string and int? overloads assign value directly, without the DBNull substitution
        /// that the DateTime, bool and byte[] overloads make for null.
        /// </summary>
        public IDataParameter CreateParameter(string name, string value)
        {
            IDataParameter param = new OracleParameter(name, OracleDbType.NVarchar2)
            {
                Value = value
            };
            return param;
        }

        public IDataParameter CreateParameter(string name, int? value)
        {
            IDataParameter param = new OracleParameter(name, OracleDbType.Int32)
            {
                Value = value
            };
            return param;
        }

        public IDataParameter CreateParameter(string name, DateTime? value)
        {
            IDataParameter param = new OracleParameter(name, OracleDbType.TimeStamp);
            if (value.HasValue)
            {
                param.Value = value;
            }
            else
            {
                param.Value = System.DBNull.Value;
            }
            return param;
        }

        /// <summary>
        /// Booleans bind as Int16, matching the INT column type OracleGetType gives System.Boolean.
        /// </summary>
        public IDataParameter CreateParameter(string name, bool? value)
        {
            IDataParameter param = new OracleParameter(name, OracleDbType.Int16);
            if (value == null)
                param.Value = System.DBNull.Value;
            else
                param.Value = value;
            return param;
        }

        public IDataParameter CreateParameter(string name, byte[] value)
        {
            IDataParameter param = new OracleParameter(name, OracleDbType.Raw);
            if (value == null)
                param.Value = System.DBNull.Value;
            else
                param.Value = value;
            return param;
        }

        /// <summary>
        /// The predicate 1=2 matches no rows, so FillSchema with SchemaType.Source reads only
        /// column metadata such as names, types and lengths. tableName goes into the SQL text as
        /// is.
        /// </summary>
        public DataTable GetTableSchema(string tableName)
        {
            using (OracleCommand cmd = new OracleCommand(String.Format("select * from {0} where 1=2", tableName), _connection))
            {
                OracleDataAdapter adap = new OracleDataAdapter(cmd);
                DataTable dtst = new DataTable();
                adap.FillSchema(dtst, SchemaType.Source);
                return dtst;
            }
        }

        /// <summary>
        /// For columns NAME (string, MaxLength 50) and QTY (Int32) this gives "create table T (NAME
        /// NVARCHAR2(50),QTY INT)"; the Remove drops the comma after the last column.
        /// </summary>
        public string GetTableDDL(string tableName, DataTable schema)
        {
            StringBuilder createSql = new StringBuilder(string.Format("create table {0} (", tableName));
            foreach (DataColumn column in schema.Columns)
            {
                createSql.Append(string.Format("{0} {1},", column.ColumnName, OracleGetType(column)));
            }
            createSql.Remove(createSql.Length - 1, 1);
            createSql.Append(")");
            return createSql.ToString();
        }

        /// <summary>
        /// Gets the tmp_ name and empties that table through TruncateTable instead of issuing
        /// CREATE; it returns 0.
        /// </summary>
        public int CreateTempTable(string tableName, DataTable schema)
        {
            string tempTableName = GetTempTableName(tableName);
            this.TruncateTable(tempTableName);
            return 0;
        }

        /// <summary>
        /// Truncates instead of dropping, so the tmp_ table stays in place, empty; it returns 0.
        /// </summary>
        public int DropTempTable(string tableName)
        {
            string tempTableName = GetTempTableName(tableName);
            this.TruncateTable(tempTableName);
            return 0;
        }

        /// <summary>
        /// Wraps the statement in an anonymous PL/SQL block so SQL%ROWCOUNT is read right after it:
        /// "merge into T ..." becomes "begin merge into T ...; :rec_num := sql%rowcount; end; ".
        /// The output bind then carries the affected row count back as the return value.
        /// </summary>
        public int ExecuteMergeQuery(string sqlCommand)
        {
            sqlCommand = "begin " + sqlCommand + "; :rec_num := sql%rowcount; end; ";
            using (OracleCommand cmd = new OracleCommand(sqlCommand, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                // The literal 0 selects the int? overload; direction and type are then set so the
                // provider fills the value on return.
                IDataParameter rec = this.CreateParameter("rec_num", 0);
                rec.Direction = ParameterDirection.Output;
                rec.DbType = DbType.Int32;
                cmd.Parameters.Add(rec);
                cmd.ExecuteNonQuery();
                object result = cmd.Parameters["rec_num"].Value;
                return Convert.ToInt32(result);
            }
        }

        public int ExecuteNonQuery(string sqlCommand)
        {
            using (OracleCommand cmd = new OracleCommand(sqlCommand, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads the whole table in one batch: 500 rows give a BatchSize of 510. Each column maps
        /// to a destination column of the same name.
        /// </summary>
        public int ExecuteBulkCopyTask(string tableName, DataTable data)
        {
            OracleBulkCopy bulkCopy = null;
            try
            {
                bulkCopy = new OracleBulkCopy(_connection, OracleBulkCopyOptions.Default);
                bulkCopy.DestinationTableName = tableName;
                bulkCopy.BatchSize = data.Rows.Count + 10;
                foreach (DataColumn column in data.Columns)
                {
                    // With debug logging on, each column is first selected from the target table,
                    // so a column the table lacks fails there, after its name has been logged.
                    if (_logger.IsDebugEnabled())
                    {
                        _logger.LogDebug(this.GetType(), "Mapping " + column.ColumnName + " DataType:" + column.DataType);
                        this.ExecuteNonQuery("select " + column.ColumnName + " from " + tableName);
                    }

                    bulkCopy.ColumnMappings.Add(new OracleBulkCopyColumnMapping(column.ColumnName, column.ColumnName));
                }
                bulkCopy.BulkCopyTimeout = CMD_TIMEOUT_SECS;
                bulkCopy.WriteToServer(data);
                // The finally block disposes the bulk copy even when WriteToServer throws; on
                // success it has already been closed and disposed here.
                bulkCopy.ColumnMappings.Clear();
                bulkCopy.Close();
                bulkCopy.Dispose();
            }
            finally
            {
                if (bulkCopy != null)
                    bulkCopy.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// Streams rows from the reader with UseInternalTransaction, so each batch runs in its own
        /// transaction apart from _tx. BatchSize is 1000 unless data.RecordsAffected is positive; a
        /// SessionIdReader over 37 items reports 37 and gives one batch of 37.
        /// </summary>
        public int ExecuteBulkCopyTask(string tableName, IDataReader data, IDictionary<string, string> mappings)
        {
            OracleBulkCopy bulkCopy = null;
            try
            {
                bulkCopy = new OracleBulkCopy(_connection, OracleBulkCopyOptions.UseInternalTransaction);
                bulkCopy.DestinationTableName = tableName;
                bulkCopy.BatchSize = 1000;

                if (data.RecordsAffected > 0)
                    bulkCopy.BatchSize = data.RecordsAffected;

                // Without mappings, each reader column goes to the destination column with the
                // same name; otherwise each key is a source column and its value is the
                // destination column.
                if (mappings == null)
                {
                    for (int i = 0; i < data.FieldCount; i++)
                    {
                        //get each col name
                        string colName = data.GetName(i);
                        bulkCopy.ColumnMappings.Add(new OracleBulkCopyColumnMapping(colName, colName));
                    }
                }
                else //use the explicit destinationtablename - data column map
                {
                    foreach (KeyValuePair<string, string> pair in mappings)
                    {
                        string src = pair.Key;
                        string dest = pair.Value;
                        bulkCopy.ColumnMappings.Add(new OracleBulkCopyColumnMapping(src, dest));
                    }
                }
                bulkCopy.BulkCopyTimeout = CMD_TIMEOUT_SECS;
                bulkCopy.WriteToServer(data);

                bulkCopy.Close();

            }
            finally
            {
                if (bulkCopy != null) bulkCopy.Dispose();
            }
            return 0;
        }

        public int ExecuteNonQuery(string sql, IDataParameter[] paramList)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(sql, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// BeginInvoke runs ExecuteSP asynchronously and passes the delegate as the async state, so
        /// the callback can read it from AsyncState and call EndInvoke to get the result. _tx is
        /// cleared first, so the procedure runs without the shared transaction.
        /// </summary>
        public IAsyncResult BeginExecuteSP(string sql,IDataParameter[] paramList,AsyncCallback callback,int timeout)
        {
            BeginExecuteSPDelegate executeDelegate = new BeginExecuteSPDelegate(ExecuteSP);
            _tx = null;
            IAsyncResult result = executeDelegate.BeginInvoke(sql, paramList, timeout, callback, executeDelegate);
            return result;
        }

        /// <summary>
        /// Treats sql as a stored procedure name (CommandType.StoredProcedure) and uses cmdTimoeout
        /// seconds instead of the default.
        /// </summary>
        public int ExecuteSP(string sql, IDataParameter[] paramList,int cmdTimoeout)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(sql, _connection))
            {
                cmd.CommandTimeout = cmdTimoeout;
                cmd.Transaction = _tx;
                cmd.CommandType = CommandType.StoredProcedure;
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                return cmd.ExecuteNonQuery();
            }
        }

        public int ExecuteSP(string sql, IDataParameter[] paramList)
        {
            return ExecuteSP(sql, paramList, CMD_TIMEOUT_SECS);
        }

        /// <summary>
        /// Convert.ToInt32 turns a null result, as from a query with no rows, into 0, but throws
        /// InvalidCastException on DBNull; ExecuteScalarIntNullable handles both cases.
        /// </summary>
        public int ExecuteScalarInt(string sql, IDataParameter[] paramList)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(sql, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                object result = cmd.ExecuteScalar();
                int val = Convert.ToInt32(result);
                return val;
            }
        }

        /// <summary>
        /// A SQL NULL comes back as DBNull, not null, so it is checked as well. A query with no
        /// rows or a SQL NULL gives null here.
        /// </summary>
        public int? ExecuteScalarIntNullable(string sql, IDataParameter param)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(sql, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                cmd.Parameters.Add(param);
                object result = cmd.ExecuteScalar();
                int? val = null;
                if (result != null && result != DBNull.Value)
                {
                    val = Convert.ToInt32(result);
                }
                return val;
            }
        }

        public int ExecuteScalarInt(string sql, IDataParameter param)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(sql, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                cmd.Parameters.Add(param);
                object result = cmd.ExecuteScalar();
                int val = Convert.ToInt32(result);
                return val;
            }
        }

        /// <summary>
        /// Convert.ToString returns an empty string for both a null and a DBNull result, so no row
        /// and a SQL NULL look the same to the caller.
        /// </summary>
        public string ExecuteScalarString(string sql, IDataParameter[] paramList)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(sql, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                object result = cmd.ExecuteScalar();
                string val = Convert.ToString(result);
                return val;
            }
        }        

        public string ExecuteScalarString(string sql, IDataParameter param)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(sql, _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                cmd.Transaction = _tx;
                cmd.Parameters.Add(param);
                object result = cmd.ExecuteScalar();
                string val = Convert.ToString(result);
                return val;
            }
        }

        /// <summary>
        /// Appends a RETURNING clause: "insert into T (A) values (:a)" with key ID becomes "...
        /// returning ID into :newid", and the generated key is read from the output bind. It does
        /// not set cmd.Transaction.
        /// </summary>
        public int InsertOneReturnId(string keyColumnName, string sql, IDataParameter[] paramList)
        {
            Debug.Assert(_connection != null);
            using (OracleCommand cmd = new OracleCommand(sql + " returning " + keyColumnName + " into :newid", _connection))
            {
                cmd.CommandTimeout = CMD_TIMEOUT_SECS;
                foreach (IDataParameter param in paramList)
                {
                    cmd.Parameters.Add(param);
                }
                IDataParameter newid = this.CreateParameter("newid", 0);
                newid.Direction = ParameterDirection.Output;
                newid.DbType = DbType.Int32;
                cmd.Parameters.Add(newid);

                cmd.ExecuteScalar();
                object result = cmd.Parameters["newid"].Value;
                int val = Convert.ToInt32(result);
                return val;
            }
        }

        /// <summary>
        /// Adds the prefix once: "orders" becomes "tmp_orders", while "tmp_orders" stays as it is.
        /// The check is case-sensitive, so "TMP_orders" gets the prefix added.
        /// </summary>
        public string GetTempTableName(string tableName)
        {
            return tableName.StartsWith("tmp_") ? tableName : "tmp_" + tableName;
        }

        /// <summary>
        /// Builds a bind list: parameters a and b give ":a,:b". paramList needs at least one
        /// parameter, because Remove(-1) throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetInsertParameterVarsString(IDataParameter[] paramList)
        {
            StringBuilder paramVars = new StringBuilder();
            foreach (IDataParameter param in paramList)
            {
                paramVars.Append(":" + param.ParameterName + ",");
            }
            return paramVars.ToString().Remove(paramVars.Length-1);
        }

        public string FormatParamPlaceHolder(string paramName)
        {
            return ":" + paramName;
        }

        public bool IsTransactionalBulkInsertSupported()
        {
            return false;
        }
        #endregion

        #region IDataTransaction Members                

        /// <summary>
        /// Does nothing when no transaction is open. Unlike RollbackWork it lets errors propagate;
        /// if Commit throws, _tx stays set and can still be rolled back.
        /// </summary>
        public void CommitWork()
        {
            if (_tx != null)
            {
                _tx.Commit();
                _tx.Dispose();
                _tx = null;
            }
        }

        /// <summary>
        /// Errors are logged, not rethrown; if Rollback throws, _tx keeps its old value.
        /// </summary>
        public void RollbackWork()
        {
            try
            {
                if (_tx != null)
                {
                    _tx.Rollback();
                    _tx.Dispose();
                    _tx = null;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(), "Could not rollback work.", ex);
            }
        }

        #endregion

        #region private methods
        /// <summary>
        /// Runs the stored procedure sp_truncate_tbl with the table name in p_tname, retyped from
        /// the NVARCHAR2 that CreateParameter sets to VARCHAR2. It uses the default timeout and the
        /// current _tx.
        /// </summary>
        public void TruncateTable(string tableName)
        {
            OracleParameter tableParam = (OracleParameter)CreateParameter("p_tname", tableName);
            tableParam.OracleDbType = OracleDbType.Varchar2;

            this.ExecuteSP(String.Format("sp_truncate_tbl"), new IDataParameter[] 
                { tableParam });
        }

        /// <summary>
        /// Precision 10 and scale 2 are fixed here, so every Decimal column takes the scale &gt; 0
        /// branch and maps to REAL.
        /// </summary>
        private string OracleGetType(DataColumn column)
        {
            return OracleGetType(column.DataType, column.MaxLength, 10, 2);
        }

        /// <summary>
        /// Maps by CLR type name. String becomes NVARCHAR2(n) with n = 1024 when columnSize is -1;
        /// Byte[] becomes RAW(n) with 16 for -1. A type not listed throws.
        /// </summary>
        private string OracleGetType(object type, int columnSize, int numericPrecision, int numericScale)
        {
            switch (type.ToString())
            {
                case ("System.String"):
                    return "NVARCHAR2(" + ((columnSize == -1) ? 1024 : columnSize).ToString() + ")";
                case ("System.Decimal"):
                    if (numericScale > 0)
                    {
                        return "REAL";
                    }
                    else //(scale <= 0)
                    {
                        if (numericPrecision > 10)
                        {
                            return ("BIGINT");
                        }
                        else
                        {
                            return ("INT");
                        }
                    }
                case ("System.Double"):
                case ("System.Single"): //float 
                    return "REAL";
                case ("System.Int64"):
                    return ("NUMBER(19)");
                case ("System.Int16"):
                case ("System.Int32"):
                case ("System.Boolean"):
                    return ("INT");
                case ("System.DateTime"):
                    return ("DATE");
                case ("System.Byte[]"):
                    return "RAW(" + ((columnSize == -1) ? 16 : columnSize).ToString() + ")";
                default:
                    throw new Exception(type + " not implemented.");
            }
        }

        /// <summary>
        /// Aims at about 1000 rows per round trip. A RowSize of 200 bytes gives 200,000, which
        /// replaces a smaller current FetchSize. A RowSize of 8,000 gives 8,000,000, which is
        /// capped at 5,242,880. A value not above the current FetchSize leaves it unchanged.
        /// </summary>
        private void SetFetchSize(OracleCommand cmd)
        {
            long fetchSize = cmd.RowSize * 1000;//over fetch 2-3 MB in every database trip
            if (fetchSize > cmd.FetchSize)
            {
                if(fetchSize > 5 * 1024 * 1024) //5 MB max fetch size allowed; default = 64k
                {
                    fetchSize = 5 * 1024 * 1024;
                }
                cmd.FetchSize = fetchSize;

            }                
        }
        #endregion
    }
}
