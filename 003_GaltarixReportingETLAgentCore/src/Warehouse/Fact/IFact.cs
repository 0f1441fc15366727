/*
 * Contract for a warehouse fact row, shaped like a dimension. It has a key and a name column,
 * builds insert and update SQL and parameters through a provider, maps into new or existing
 * DataRows, and creates its schema with or without constraints.
 */
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact
{
	internal interface IFact
	{
		void SetKeyValue(int key);
		string GetNameColumnValue();
		string GetKeyColumnName();
		string GetNameColumnName();
		string GetTableName();
		void SetNameColumnValue(string s);
		string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList);
		IDataParameter[] GetInsertParameters(IDBMSProvider provider);
		int GetKey();
		DataRow MapNewDataRow(DataTable table);
		void MapUpdateDataRow(DataRow row);
		DataTable CreateTableSchema();
		DataTable CreateTableSchemaWithConstraints();
		IDataParameter[] GetUpdateParameters(IDBMSProvider provider);
		string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList);
	}
}
