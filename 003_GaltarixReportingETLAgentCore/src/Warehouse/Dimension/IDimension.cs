/*
 * Contract for a warehouse dimension row. It carries an int key and a name column, builds
 * parameterized insert and update SQL through an IDBMSProvider, and maps itself into new or
 * existing DataRows. It also creates the DataTable schema, with or without constraints, and
 * exposes a string-to-int registry.
 */
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
	internal interface IDimension
	{
		void SetKeyValue(int key);
		string GetNameColumnValue();
		string GetKeyColumnName();
		string GetNameColumnName();
		void SetNameColumnValue(string s);
		string GetTableName();
		string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList);
		IDataParameter[] GetInsertParameters(IDBMSProvider provider);
		int GetKey();
		DataRow MapNewDataRow(DataTable table);
		void MapUpdateDataRow(DataRow row);
		DataTable CreateTableSchema();
		DataTable CreateTableSchemaWithConstraints();
		IDataParameter[] GetUpdateParameters(IDBMSProvider provider);
		string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList);
		IDictionary<string, int> GetRegistry();
	}
}
