/*
 * Holds one batch_edit_fact row in memory and turns it into SQL text, parameters and DataRow
 * values. Each settable column has a flag that its setter raises. The update path
 * (GetUpdateParameters feeding GetUpdateString, or MapUpdateDataRow) writes only flagged columns,
 * while GetInsertParameters and MapNewDataRow write them all. Outside the constructor, the key
 * changes only through SetKeyValue; it drives the WHERE clause of updates and is not part of the
 * insert.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Data;
 
	using Galtarix.Reporting.ETLAgent.Core.DataAccess;

	internal abstract class BatchEditFactBase : IFact {

		public BatchEditFactBase() 
		{
		Key = -1;
IsKeySpecified = false;

// Each default goes through its setter, which raises the flag, so each flag must be cleared after
// its value; swapping the two lines would leave the field marked as specified.
BatchEditId = "Not set";
IsBatchEditIdSpecified = false;

DateKey = -1;
IsDateKeySpecified = false;

		}

		/// <summary>
		/// Private, so callers must use SetKeyValue, which also raises IsKeySpecified, and read it
		/// back through GetKey.
		/// </summary>
		private int Key {
			get;
			set;
		}

		public bool IsKeySpecified{
			get;
			set;
		}



		public bool IsBatchEditIdSpecified{
			get;
			set;
		}

		private string _batchEditId;
		public string BatchEditId {
			get {
				return _batchEditId;
			}
			set {
				_batchEditId = value;
				IsBatchEditIdSpecified = true;
			}
		}



		public bool IsDateKeySpecified {
			get;
			set;
		}

		private int _dateKey;
		public int DateKey {
			get {
				return _dateKey;
			}
			set {
				_dateKey = value;
				IsDateKeySpecified = true;
			}
		}

		public void SetKeyValue(int key) 
		{
			Key = key;
			IsKeySpecified = true;
		}

		public string GetNameColumnValue() {		
			throw new NotImplementedException();
		}

		public void SetNameColumnValue(string s) {		
			throw new NotImplementedException();
		}

		public string GetNameColumnName() {
			throw new NotImplementedException();
		}

		public string GetKeyColumnName() 
		{
			return "batch_edit_key";
		}

		public string GetTableName() 
		{
			return "batch_edit_fact";
		}

		public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList) 
		{

			// The column list is fixed and must stay in the order GetInsertParameters builds its
			// array, because the provider forms the values list from paramList.
			return "insert into batch_edit_fact"  
						+ " (batch_edit_id"
						+ ", date_key"
						+ ") values ("
						+ provider.GetInsertParameterVarsString(paramList) 
						+ ") ";
		}

		public IDataParameter[] GetInsertParameters(IDBMSProvider provider) 
		{

			var paramList = new List<IDataParameter>{
				provider.CreateParameter("batch_edit_id", BatchEditId),
				provider.CreateParameter("date_key", DateKey),
			};

			return paramList.ToArray();

		}

		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider) 
		{
			List<IDataParameter> paramList = new List<IDataParameter>();
			
			if (IsBatchEditIdSpecified) 
			{
			paramList.Add(provider.CreateParameter("batch_edit_id", BatchEditId));
			}

			if (IsDateKeySpecified) 
			{
			paramList.Add(provider.CreateParameter("date_key", DateKey));
			}

			// The key goes last and only when set; GetUpdateString recognises it by name and turns
			// it into the WHERE clause instead of a SET item.
			if(IsKeySpecified) {
				paramList.Add(provider.CreateParameter("batch_edit_key", Key));
			}

			return paramList.ToArray();

		}

		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList) 
		{
			StringBuilder sqlUpdateString = new StringBuilder(string.Format("update {0} set ", GetTableName()));
			string sqlWhereString = string.Format(" where 1 = 2 "); //default value is to not update

			// For example, with BatchEditId set and the key set, this yields "update
			// batch_edit_fact set batch_edit_id = p," and " where batch_edit_key = p ", where p is
			// the provider's placeholder; without the key the where stays 1 = 2 and matches no
			// row.
			foreach (IDataParameter param in paramList) 
			{
				if(param.ParameterName != GetKeyColumnName()) 
				{
                    sqlUpdateString.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
				}
				else 
				{
					sqlWhereString = string.Format(" where {0} = {1} ", param.ParameterName,
						provider.FormatParamPlaceHolder(param.ParameterName));
				}
			}
			// Remove drops the builder's last character, which is the comma left by the final SET
			// item.
			return sqlUpdateString.ToString().Remove(sqlUpdateString.Length-1) + sqlWhereString;
		}

		public int GetKey() 
		{
			return Key;
		}

		public DataRow MapNewDataRow(DataTable table) 
		{
			DataRow dataRow = table.NewRow();


			// All columns are written whatever the flags, so unset fields carry the constructor
			// defaults of -1 and "Not set"; the row is also added to the table, not only returned.
			dataRow["batch_edit_key"] = Key;

			dataRow["batch_edit_id"] = BatchEditId;

			dataRow["date_key"] = DateKey;


			table.Rows.Add(dataRow);
			return dataRow;
		}

		public void MapUpdateDataRow(DataRow row) 
		{
			// Only flagged fields are copied, so other columns of the existing row keep their
			// values.
			if (IsKeySpecified) 
			{
				row["batch_edit_key"] = Key;
			}



			if (IsBatchEditIdSpecified) 
			{
				row["batch_edit_id"] = BatchEditId;
			}



			if (IsDateKeySpecified) 
			{
				row["date_key"] = DateKey;
			}

		}


		public DataTable CreateTableSchema() 
		{
			DataTable table = new DataTable(GetTableName());
			return CreateTableSchema(table);
		}


		public DataTable CreateTableSchema(DataTable rv) 
		{


			// Renames and fills the caller's table in place; a table that already holds these
			// columns makes Columns.Add throw on the duplicate name.
			rv.TableName = GetTableName();
            rv.Columns.Add("batch_edit_key", typeof(int));
            rv.Columns.Add("batch_edit_id", typeof(string));
            rv.Columns.Add("date_key", typeof(int));
	

			return rv;
		}


		public DataTable CreateTableSchemaWithConstraints() 
		{
			// Same columns as CreateTableSchema, but each rejects DBNull; no primary key or
			// uniqueness is set.
			DataTable table = new DataTable(GetTableName());

			DataColumn colBatchEditKey = table.Columns.Add("batch_edit_key", typeof(int));
			colBatchEditKey.AllowDBNull = false;
			
			DataColumn colBatchEditId = table.Columns.Add("batch_edit_id", typeof(string));
			colBatchEditId.AllowDBNull = false;
		
			DataColumn colDateKey = table.Columns.Add("date_key", typeof(int));
			colDateKey.AllowDBNull = false;
		

			return table;
		}


	}
}
