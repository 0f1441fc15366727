/*
 * Keeps one batch_field_fact row, made of batch, field, field value and ETL job references, and
 * renders it as insert or update SQL with parameters, or as DataRow values. Every public column
 * property raises its Is...Specified flag when assigned. Updates and MapUpdateDataRow use only
 * flagged columns, while inserts take all four value columns and MapNewDataRow all five including
 * the key. Callers get the parameters from GetInsertParameters or GetUpdateParameters and pass
 * that same array to the matching string builder; the update string names its placeholders after
 * those parameters.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using System.Data;
 
	using Galtarix.Reporting.ETLAgent.Core.DataAccess;

	internal abstract class BatchFieldFactBase : IFact {

		public BatchFieldFactBase() 
		{
		Key = -1;
IsKeySpecified = false;

BatchKey = -1;
IsBatchKeySpecified = false;

FieldKey = -1;
IsFieldKeySpecified = false;

FieldValue = "Not set";
// The setter has just raised the flag while storing the default, so it is cleared afterwards;
// reversing the order would mark FieldValue as specified.
IsFieldValueSpecified = false;

EtlJobKey = -1;
IsEtlJobKeySpecified = false;

		}

		/// <summary>
		/// Private, so the key can only be set through SetKeyValue, which also raises
		/// IsKeySpecified.
		/// </summary>
		private int Key {
			get;
			set;
		}

		public bool IsKeySpecified{
			get;
			set;
		}



		public bool IsBatchKeySpecified {
			get;
			set;
		}

		private int _batchKey;
		public int BatchKey {
			get {
				return _batchKey;
			}
			set {
				_batchKey = value;
				IsBatchKeySpecified = true;
			}
		}



		public bool IsFieldKeySpecified {
			get;
			set;
		}

		private int _fieldKey;
		public int FieldKey {
			get {
				return _fieldKey;
			}
			set {
				_fieldKey = value;
				IsFieldKeySpecified = true;
			}
		}



		public bool IsFieldValueSpecified{
			get;
			set;
		}

		private string _fieldValue;
		public string FieldValue {
			get {
				return _fieldValue;
			}
			set {
				_fieldValue = value;
				IsFieldValueSpecified = true;
			}
		}



		public bool IsEtlJobKeySpecified {
			get;
			set;
		}

		private int _etlJobKey;
		public int EtlJobKey {
			get {
				return _etlJobKey;
			}
			set {
				_etlJobKey = value;
				IsEtlJobKeySpecified = true;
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
			return "batch_field_key";
		}

		public string GetTableName() 
		{
			return "batch_field_fact";
		}

		public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList) 
		{

			// The column order must match GetInsertParameters: batch_key, field_key, field_value,
			// etl_job_key; batch_field_key is not inserted.
			return "insert into batch_field_fact"  
						+ " (batch_key"
						+ ", field_key"
						+ ", field_value"
						+ ", etl_job_key"
						+ ") values ("
						+ provider.GetInsertParameterVarsString(paramList) 
						+ ") ";
		}

		public IDataParameter[] GetInsertParameters(IDBMSProvider provider) 
		{

			// All four values are sent even when never assigned, so an unset field inserts -1 or
			// "Not set".
			var paramList = new List<IDataParameter>{
				provider.CreateParameter("batch_key", BatchKey),
				provider.CreateParameter("field_key", FieldKey),
				provider.CreateParameter("field_value", FieldValue),
				provider.CreateParameter("etl_job_key", EtlJobKey),
			};

			return paramList.ToArray();

		}

		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider) 
		{
			List<IDataParameter> paramList = new List<IDataParameter>();
			
			// Only columns assigned after construction are included, unless a caller has reset the
			// public flag, so an update touches just what changed.
			if (IsBatchKeySpecified) 
			{
			paramList.Add(provider.CreateParameter("batch_key", BatchKey));
			}

			if (IsFieldKeySpecified) 
			{
			paramList.Add(provider.CreateParameter("field_key", FieldKey));
			}

			if (IsFieldValueSpecified) 
			{
			paramList.Add(provider.CreateParameter("field_value", FieldValue));
			}

			if (IsEtlJobKeySpecified) 
			{
			paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			}

			// The key is appended last and only when set; GetUpdateString turns it into the WHERE
			// clause rather than a SET item.
			if(IsKeySpecified) {
				paramList.Add(provider.CreateParameter("batch_field_key", Key));
			}

			return paramList.ToArray();

		}

		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList) 
		{
			StringBuilder sqlUpdateString = new StringBuilder(string.Format("update {0} set ", GetTableName()));
			string sqlWhereString = string.Format(" where 1 = 2 "); //default value is to not update

			// For example, with FieldValue and EtlJobKey assigned and a key set, the loop builds
			// "set field_value = p,etl_job_key = p," and " where batch_field_key = p "; with no
			// key the where stays 1 = 2 and no row changes.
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
			// Remove strips the comma that the last SET item leaves at the end of the builder.
			return sqlUpdateString.ToString().Remove(sqlUpdateString.Length-1) + sqlWhereString;
		}

		public int GetKey() 
		{
			return Key;
		}

		public DataRow MapNewDataRow(DataTable table) 
		{
			DataRow dataRow = table.NewRow();


			// Unlike the insert SQL, the new row carries the key too, which is -1 if SetKeyValue
			// was never called.
			dataRow["batch_field_key"] = Key;

			dataRow["batch_key"] = BatchKey;

			dataRow["field_key"] = FieldKey;

			dataRow["field_value"] = FieldValue;

			dataRow["etl_job_key"] = EtlJobKey;


			table.Rows.Add(dataRow);
			return dataRow;
		}

		public void MapUpdateDataRow(DataRow row) 
		{
			// Only flagged values overwrite the row, leaving its other columns as they were.
			if (IsKeySpecified) 
			{
				row["batch_field_key"] = Key;
			}



			if (IsBatchKeySpecified) 
			{
				row["batch_key"] = BatchKey;
			}


			if (IsFieldKeySpecified) 
			{
				row["field_key"] = FieldKey;
			}


			if (IsFieldValueSpecified) 
			{
				row["field_value"] = FieldValue;
			}


			if (IsEtlJobKeySpecified) 
			{
				row["etl_job_key"] = EtlJobKey;
			}

		}


		public DataTable CreateTableSchema() 
		{
			DataTable table = new DataTable(GetTableName());
			return CreateTableSchema(table);
		}


		public DataTable CreateTableSchema(DataTable rv) 
		{


			// Works on the caller's table in place; if it already holds any of these columns,
			// Columns.Add throws on the duplicate name.
			rv.TableName = GetTableName();
            rv.Columns.Add("batch_field_key", typeof(int));
            rv.Columns.Add("batch_key", typeof(int));
            rv.Columns.Add("field_key", typeof(int));
            rv.Columns.Add("field_value", typeof(string));
            rv.Columns.Add("etl_job_key", typeof(int));
	

			return rv;
		}


		public DataTable CreateTableSchemaWithConstraints() 
		{
			// Same five columns as CreateTableSchema, each set to reject DBNull; no primary key is
			// defined.
			DataTable table = new DataTable(GetTableName());

			DataColumn colBatchFieldKey = table.Columns.Add("batch_field_key", typeof(int));
			colBatchFieldKey.AllowDBNull = false;
			
			DataColumn colBatchKey = table.Columns.Add("batch_key", typeof(int));
			colBatchKey.AllowDBNull = false;
			
			DataColumn colFieldKey = table.Columns.Add("field_key", typeof(int));
			colFieldKey.AllowDBNull = false;
			
			DataColumn colFieldValue = table.Columns.Add("field_value", typeof(string));
			colFieldValue.AllowDBNull = false;
			
			DataColumn colEtlJobKey = table.Columns.Add("etl_job_key", typeof(int));
			colEtlJobKey.AllowDBNull = false;
		

			return table;
		}


	}
}
