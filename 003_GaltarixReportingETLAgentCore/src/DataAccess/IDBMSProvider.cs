using System;
using System.Collections.Generic;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    /// <summary>
    /// Signature matches ExecuteSP with an explicit timeout, so BeginExecuteSP can run it
    /// asynchronously.
    /// </summary>
    internal delegate int BeginExecuteSPDelegate(string sql, IDataParameter[] paramList, int timeout);

    /// <summary>
    /// Database abstraction for staging and warehouse access, so the ETL code is the same on every
    /// supported DBMS.
    /// </summary>
    public interface IDBMSProvider
    {
        IDbConnection GetConnection();
		/// <summary>
		/// Pairs with GetConnection; callers should close the connection they obtained.
		/// </summary>
		void CloseConnection();
		
		/// <summary>
		/// Begins a database transaction.
		/// </summary>
		IDbTransaction BeginWork();

        /// <summary>
        /// Execute the specified select (with or without parameters)
        /// </summary>

        IDataReader Select(string select, IDataParameter[] paramList);
        /// <summary>
        /// Single-parameter convenience overload of Select.
        /// </summary>
        IDataReader Select(string select, IDataParameter param);
        
        IDataReader Select(string select);

        /// <summary>
        /// Creates a parameter using the connection.
        /// </summary>
        IDataParameter CreateParameter(string name, string value);
		/// <summary>
		/// Nullable overloads allow a null value to be passed as a database parameter.
		/// </summary>
		IDataParameter CreateParameter(string name, int? value);
		IDataParameter CreateParameter(string name, DateTime? value);
		IDataParameter CreateParameter(string name, bool? value);
		IDataParameter CreateParameter(string name, byte[] value);

		/// <summary>
		/// Gets the table schema.
		/// </summary>
		/// <param name="tableName">Table name.</param>
		DataTable GetTableSchema(string tableName);

		/// <summary>
		/// Gets the table Data Definition Language.
		/// </summary>
		/// <param name="tableName">Name of the table whose DDL is being queried.</param>
		/// <param name="schema">Table schema used to build the column names and types.</param>
		string GetTableDDL(string tableName, DataTable schema);

		/// <summary>
		/// Gets the name of the temp table from the given table name.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		string GetTempTableName(string tableName);

		/// <summary>
		/// Creates the temp table.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="schema">Table schema used to build the column names and types in the create table statement.</param>
		/// <returns>1 if the table was successfully created, 0 if it already exists, -1 in case of an error.</returns>
		int CreateTempTable(string tableName, DataTable schema);

		/// <summary>
		/// Drops the temp table.
		/// </summary>
		/// <param name="tableName">Name of the table to drop.</param>
		/// <returns>1 if the table was successfully dropped, 0 if it doesn't exists, -1 in case of an error.</returns>
		int DropTempTable(string tableName);

		/// <summary>
		/// Executes a standard SQL query.
		/// </summary>
		/// <param name="sqlCommand">A sql string query.</param>
		/// <returns>Number of rows affected.</returns>
		int ExecuteNonQuery(string sqlCommand);
		
		/// <summary>
		/// Executes the merge query potentially two times, if a transaction can't be aquired.
		/// </summary>
		/// <param name="sqlCommand">The sql command.</param>
		/// <returns></returns>
		int ExecuteMergeQuery(string sqlCommand);

		/// <summary>
		/// Bulk copy of an in-memory table into tableName.
		/// </summary>
		int ExecuteBulkCopyTask(string tableName, DataTable data);
		/// <summary>
		/// Streams from a reader; mappings pairs source column names with target column names.
		/// </summary>
		int ExecuteBulkCopyTask(string tableName, IDataReader data, IDictionary<string, string> mappings = null);

		/// <summary>
		/// Executes a stored procedure using the Dbcommand's current connection. Uses the default CommandTimeoutSeconds value configured.
		/// </summary>
		/// <param name="sql">The sql.</param>
		/// <param name="paramList">The parameter list.</param>
		/// <returns>Number of rows affected.</returns>
		int ExecuteNonQuery(string sql, params IDataParameter[] paramList);

        /// <summary>
        /// Executes an Execute Procedure Command using the Dbcommand's current connection. Uses the default CommandTimeout value configured.
        /// </summary>
        /// <param name="sql">The sql Command.</param>
        /// <param name="paramList">The parameter list.</param>
        /// <returns>Number of rows affected.</returns>
        /// <remarks>This function should be implemented based on the database provider's specifications with regards to the handling of Stored Procedures.</remarks>
        int ExecuteSP(string sql, params IDataParameter[] paramList);

	    /// <summary>
	    /// Same as ExecuteSP but with the timeout given by the caller instead of the configured
	    /// default.
	    /// </summary>
	    int ExecuteSP(string sql, IDataParameter[] paramList, int cmdTimoeout);

        /// <summary>
        /// Executes a scalar query with an int return type.
        /// </summary>
        /// <param name="sql">The SQL.</param>
        /// <param name="paramList">The parameters.</param>
        /// <returns></returns>
        int ExecuteScalarInt(string sql, params IDataParameter[] paramList);
        /// <summary>
        /// Single-parameter overload of ExecuteScalarInt.
        /// </summary>
        int ExecuteScalarInt(string sql, IDataParameter param);

        /// <summary>
        /// Executes a scalar query with an nullable int return type.
        /// </summary>
        /// <param name="sql">The sql.</param>
        /// <param name="param">The param.</param>
        /// <returns></returns>
        int? ExecuteScalarIntNullable(string sql, IDataParameter param);
        
        /// <summary>
        /// Executes a scalar query with a string return type.
        /// </summary>
        /// <param name="sql">The sql.</param>
        /// <param name="paramList">The param list.</param>
        /// <returns>The value of the first column of the first row, in string form</returns>
        string ExecuteScalarString(string sql, params IDataParameter[] paramList);
        /// <summary>
        /// Single-parameter overload of ExecuteScalarString.
        /// </summary>
        string ExecuteScalarString(string sql, IDataParameter param);

        /// <summary>
        /// Executes an Insert query and returns the key of the inserted entry using the given or default Command Timeout.
        /// </summary>
        int InsertOneReturnId(string keyColumnName, string sql, params IDataParameter[] paramList);

	    /// <summary>
		/// Gets the insert parameter vars string.
		/// </summary>
		/// <param name="paramList">The parameter list.</param>
		/// <returns>String of variables</returns>
		/// <remarks>Parameters on all DBMS-Providers are implemented using ordinals = order from the parameter list.
		///  We are using the names of the parameters to call their appropriate variables commonly with more than one DBMS providers.</remarks>
        string GetInsertParameterVarsString(IDataParameter[] paramList);

        /// <summary>
        /// Formats the param placeholder for DBs differently i.e by prefixing a special character in the beginning.
        /// </summary>
        /// <param name="paramName">The parameter name.</param>
        string FormatParamPlaceHolder(string paramName);

        /// <summary>
        /// Determines whether bulk insert can be a part of a transaction
        /// </summary>
        /// <returns>true if supported</returns>
        bool IsTransactionalBulkInsertSupported();
		
		/// <summary>
		/// Commits the data base work.
		/// </summary>
		void CommitWork();
		
		/// <summary>
		/// Rollback the current transaction.
		/// </summary>
		void RollbackWork();

		/// <summary>
		///  Performs an asynchronous the provided sql query in the background.
		/// </summary>
		/// <param name="sql">The sql.</param>
		/// <param name="paramList">The parameter list.</param>
		/// <returns></returns>
		IAsyncResult BeginExecuteSP(string sql, IDataParameter[] paramList, AsyncCallback callback, int timeout);

        /// <summary>
        /// Truncates the table.
        /// </summary>
        void TruncateTable(string tableName);
    }
}
