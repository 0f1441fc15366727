/*
 * Holds one row of the field_aggregate_fact table as integer keys and counters, and turns that row
 * into SQL text with provider parameters or into DataTable rows and schemas. Each public setter
 * stores its value and also raises a matching "specified" flag. Insert-side methods
 * (GetInsertParameters, GetInsertString, MapNewDataRow) write every column whatever the flags say.
 * Update-side methods (GetUpdateParameters, GetUpdateString, MapUpdateDataRow) write only flagged
 * columns. GetUpdateString expects the array built by GetUpdateParameters, where the key
 * parameter, if present, becomes the where clause and every other parameter becomes a set clause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
	/// <summary>
	/// Implements IFact for the single field_aggregate_fact table; every member shown here is
	/// concrete, with table and column names fixed as literals.
	/// </summary>
	internal abstract class FieldAggregateFactBase : IFact
	{
		/// <summary>
		/// Backing fields for the public properties below; code should assign through the
		/// properties so the matching specified flag is raised, since writing a field directly
		/// leaves its flag unchanged.
		/// </summary>
		int _fieldKey;
		int _batchKey;
		int _groupValueKey;
		int _totalDocsNum;
		int _totalPagesNum;
		int _totalFieldsNum;
		int _validCorrFieldNum;
		int _validIncorrFieldNum;
		int _invalidCorrFieldNum;
		int _invalidIncorrFieldNum;
		int _totalCharsNum;
		int _confCorrCharsNum;
		int _confIncorrCharsNum;
		int _unconfCorrCharsNum;
		int _unconfIncorrCharsNum;
		int _etlJobKey;
		int _fieldColumnKey;
	
		public FieldAggregateFactBase()
		{
			// Every property setter raises its flag, so each flag is cleared right after its value
			// is seeded; swapping any pair would leave that flag true and make the update methods
			// write the default. Keys start at -1 and counters at 0, and these are the values the
			// insert paths send for anything never set.
			Key = -1;
			IsKeySpecified = false;
			FieldKey = -1;
			IsFieldKeySpecified = false;
			BatchKey = -1;
			IsBatchKeySpecified = false;
			GroupValueKey = -1;
			IsGroupValueKeySpecified = false;
			TotalDocsNum = 0;
			IsTotalDocsNumSpecified = false;
			TotalPagesNum = 0;
			IsTotalPagesNumSpecified = false;
			TotalFieldsNum = 0;
			IsTotalFieldsNumSpecified = false;
			ValidCorrFieldNum = 0;
			IsValidCorrFieldNumSpecified = false;
			ValidIncorrFieldNum = 0;
			IsValidIncorrFieldNumSpecified = false;
			InvalidCorrFieldNum = 0;
			IsInvalidCorrFieldNumSpecified = false;
			InvalidIncorrFieldNum = 0;
			IsInvalidIncorrFieldNumSpecified = false;
			TotalCharsNum = 0;
			IsTotalCharsNumSpecified = false;
			ConfCorrCharsNum = 0;
			IsConfCorrCharsNumSpecified = false;
			ConfIncorrCharsNum = 0;
			IsConfIncorrCharsNumSpecified = false;
			UnconfCorrCharsNum = 0;
			IsUnconfCorrCharsNumSpecified = false;
			UnconfIncorrCharsNum = 0;
			IsUnconfIncorrCharsNumSpecified = false;
			EtlJobKey = -1;
			IsEtlJobKeySpecified = false;
			FieldColumnKey = -1;
			IsFieldColumnKeySpecified = false;
		}
		
        /// <summary>
        /// Private auto-property with no flag side effect, unlike the other values; SetKeyValue is
        /// the only shown way to set it, and it also raises IsKeySpecified.
        /// </summary>
        int Key { get; set; }

        /// <summary>
        /// Public setter lets callers clear or raise the flag without touching the key, which
        /// changes whether the key reaches the update parameters and MapUpdateDataRow.
        /// </summary>
        public bool IsKeySpecified { get; set; }


        /// <summary>
        /// Like every flag below, this one is publicly settable, so a caller can drop a column from
        /// an update after assigning it.
        /// </summary>
        public bool IsFieldKeySpecified { get; set; }

        /// <summary>
        /// Pattern shared by every property below: any assignment raises the flag, even one that
        /// writes the same value already held, so the column is then included in updates.
        /// </summary>
        public int FieldKey
        {
            get { return _fieldKey; }
            set
            {
                _fieldKey = value;
                IsFieldKeySpecified = true;
            }
        }

        public bool IsBatchKeySpecified { get; set; }

        public int BatchKey
        {
            get { return _batchKey; }
            set
            {
                _batchKey = value;
                IsBatchKeySpecified = true;
            }
        }

        public bool IsGroupValueKeySpecified { get; set; }

        public int GroupValueKey
        {
            get { return _groupValueKey; }
            set
            {
                _groupValueKey = value;
                IsGroupValueKeySpecified = true;
            }
        }

        public bool IsTotalDocsNumSpecified { get; set; }

        public int TotalDocsNum
        {
            get { return _totalDocsNum; }
            set
            {
                _totalDocsNum = value;
                IsTotalDocsNumSpecified = true;
            }
        }

        public bool IsTotalPagesNumSpecified { get; set; }

        public int TotalPagesNum
        {
            get { return _totalPagesNum; }
            set
            {
                _totalPagesNum = value;
                IsTotalPagesNumSpecified = true;
            }
        }

        public bool IsTotalFieldsNumSpecified { get; set; }

        public int TotalFieldsNum
        {
            get { return _totalFieldsNum; }
            set
            {
                _totalFieldsNum = value;
                IsTotalFieldsNumSpecified = true;
            }
        }

        public bool IsValidCorrFieldNumSpecified { get; set; }

        public int ValidCorrFieldNum
        {
            get { return _validCorrFieldNum; }
            set
            {
                _validCorrFieldNum = value;
                IsValidCorrFieldNumSpecified = true;
            }
        }

        public bool IsValidIncorrFieldNumSpecified { get; set; }

        public int ValidIncorrFieldNum
        {
            get { return _validIncorrFieldNum; }
            set
            {
                _validIncorrFieldNum = value;
                IsValidIncorrFieldNumSpecified = true;
            }
        }

        public bool IsInvalidCorrFieldNumSpecified { get; set; }

        public int InvalidCorrFieldNum
        {
            get { return _invalidCorrFieldNum; }
            set
            {
                _invalidCorrFieldNum = value;
                IsInvalidCorrFieldNumSpecified = true;
            }
        }

        public bool IsInvalidIncorrFieldNumSpecified { get; set; }

        public int InvalidIncorrFieldNum
        {
            get { return _invalidIncorrFieldNum; }
            set
            {
                _invalidIncorrFieldNum = value;
                IsInvalidIncorrFieldNumSpecified = true;
            }
        }

        public bool IsTotalCharsNumSpecified { get; set; }

        public int TotalCharsNum
        {
            get { return _totalCharsNum; }
            set
            {
                _totalCharsNum = value;
                IsTotalCharsNumSpecified = true;
            }
        }

        public bool IsConfCorrCharsNumSpecified { get; set; }

        public int ConfCorrCharsNum
        {
            get { return _confCorrCharsNum; }
            set
            {
                _confCorrCharsNum = value;
                IsConfCorrCharsNumSpecified = true;
            }
        }

        public bool IsConfIncorrCharsNumSpecified { get; set; }

        public int ConfIncorrCharsNum
        {
            get { return _confIncorrCharsNum; }
            set
            {
                _confIncorrCharsNum = value;
                IsConfIncorrCharsNumSpecified = true;
            }
        }

        public bool IsUnconfCorrCharsNumSpecified { get; set; }

        public int UnconfCorrCharsNum
        {
            get { return _unconfCorrCharsNum; }
            set
            {
                _unconfCorrCharsNum = value;
                IsUnconfCorrCharsNumSpecified = true;
            }
        }

        public bool IsUnconfIncorrCharsNumSpecified { get; set; }

        public int UnconfIncorrCharsNum
        {
            get { return _unconfIncorrCharsNum; }
            set
            {
                _unconfIncorrCharsNum = value;
                IsUnconfIncorrCharsNumSpecified = true;
            }
        }

        public bool IsEtlJobKeySpecified { get; set; }

        public int EtlJobKey
        {
            get { return _etlJobKey; }
            set
            {
                _etlJobKey = value;
                IsEtlJobKeySpecified = true;
            }
        }

        

        public bool IsFieldColumnKeySpecified { get; set; }

        public int FieldColumnKey
        {
            get { return _fieldColumnKey; }
            set
            {
                _fieldColumnKey = value;
                IsFieldColumnKeySpecified = true;
            }
        }

        #region IFact Members

        /// <summary>
        /// Setting the key through this method is what lets GetUpdateParameters emit
        /// field_aggregate_key, which GetUpdateString needs to build a real where clause.
        /// </summary>
        public void SetKeyValue(int key)
		{
			Key = key;
			IsKeySpecified = true;
		}

		public string GetNameColumnValue()
		{
			throw new NotImplementedException();
		}

		public void SetNameColumnValue(string s)
		{
			throw new NotImplementedException();
		}

		public string GetNameColumnName()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Also used as a parameter name: GetUpdateString compares each parameter name against this
		/// string, so it must stay identical to the name used in GetUpdateParameters and
		/// MapUpdateDataRow.
		/// </summary>
		public string GetKeyColumnName()
		{
			return "field_aggregate_key";
		}

		public string GetTableName()
		{
			return "field_aggregate_fact";
		}

		public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
		{
			// The column list leaves out field_aggregate_key, and the provider formats paramList
			// into the values list in the order given, so paramList must follow this exact column
			// order, as GetInsertParameters does.
			var r = "insert into " + GetTableName() + " (field_key, batch_key, group_value_key, total_docs_num, total_pages_num, total_fields_num, valid_corr_field_num, valid_incorr_field_num, invalid_corr_field_num, invalid_incorr_field_num, total_chars_num, conf_corr_chars_num, conf_incorr_chars_num, unconf_corr_chars_num, unconf_incorr_chars_num, etl_job_key, field_column_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
			return r;
		}

		/// <summary>
		/// Emits all seventeen non-key columns regardless of flags, in the same order as the column
		/// list in GetInsertString; unset keys go in as -1 and unset counters as 0.
		/// </summary>
		public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
			var r = new List<IDataParameter>();
			r.Add(provider.CreateParameter("field_key", FieldKey));
			r.Add(provider.CreateParameter("batch_key", BatchKey));
			r.Add(provider.CreateParameter("group_value_key", GroupValueKey));
			r.Add(provider.CreateParameter("total_docs_num", TotalDocsNum));
			r.Add(provider.CreateParameter("total_pages_num", TotalPagesNum));
			r.Add(provider.CreateParameter("total_fields_num", TotalFieldsNum));
			r.Add(provider.CreateParameter("valid_corr_field_num", ValidCorrFieldNum));
			r.Add(provider.CreateParameter("valid_incorr_field_num", ValidIncorrFieldNum));
			r.Add(provider.CreateParameter("invalid_corr_field_num", InvalidCorrFieldNum));
			r.Add(provider.CreateParameter("invalid_incorr_field_num", InvalidIncorrFieldNum));
			r.Add(provider.CreateParameter("total_chars_num", TotalCharsNum));
			r.Add(provider.CreateParameter("conf_corr_chars_num", ConfCorrCharsNum));
			r.Add(provider.CreateParameter("conf_incorr_chars_num", ConfIncorrCharsNum));
			r.Add(provider.CreateParameter("unconf_corr_chars_num", UnconfCorrCharsNum));
			r.Add(provider.CreateParameter("unconf_incorr_chars_num", UnconfIncorrCharsNum));
			r.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			r.Add(provider.CreateParameter("field_column_key", FieldColumnKey));
			return r.ToArray();
		}

		/// <summary>
		/// Adds only flagged columns, with the key last. Example: on a new instance, setting
		/// TotalDocsNum = 5 and calling SetKeyValue(7) yields two parameters, total_docs_num = 5
		/// and field_aggregate_key = 7. With nothing set, the array is empty.
		/// </summary>
		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
		{
			var r = new List<IDataParameter>();
			if (IsFieldKeySpecified)
				r.Add(provider.CreateParameter("field_key", FieldKey));
			if (IsBatchKeySpecified)
				r.Add(provider.CreateParameter("batch_key", BatchKey));
			if (IsGroupValueKeySpecified)
				r.Add(provider.CreateParameter("group_value_key", GroupValueKey));
			if (IsTotalDocsNumSpecified)
				r.Add(provider.CreateParameter("total_docs_num", TotalDocsNum));
			if (IsTotalPagesNumSpecified)
				r.Add(provider.CreateParameter("total_pages_num", TotalPagesNum));
			if (IsTotalFieldsNumSpecified)
				r.Add(provider.CreateParameter("total_fields_num", TotalFieldsNum));
			if (IsValidCorrFieldNumSpecified)
				r.Add(provider.CreateParameter("valid_corr_field_num", ValidCorrFieldNum));
			if (IsValidIncorrFieldNumSpecified)
				r.Add(provider.CreateParameter("valid_incorr_field_num", ValidIncorrFieldNum));
			if (IsInvalidCorrFieldNumSpecified)
				r.Add(provider.CreateParameter("invalid_corr_field_num", InvalidCorrFieldNum));
			if (IsInvalidIncorrFieldNumSpecified)
				r.Add(provider.CreateParameter("invalid_incorr_field_num", InvalidIncorrFieldNum));
			if (IsTotalCharsNumSpecified)
				r.Add(provider.CreateParameter("total_chars_num", TotalCharsNum));
			if (IsConfCorrCharsNumSpecified)
				r.Add(provider.CreateParameter("conf_corr_chars_num", ConfCorrCharsNum));
			if (IsConfIncorrCharsNumSpecified)
				r.Add(provider.CreateParameter("conf_incorr_chars_num", ConfIncorrCharsNum));
			if (IsUnconfCorrCharsNumSpecified)
				r.Add(provider.CreateParameter("unconf_corr_chars_num", UnconfCorrCharsNum));
			if (IsUnconfIncorrCharsNumSpecified)
				r.Add(provider.CreateParameter("unconf_incorr_chars_num", UnconfIncorrCharsNum));
			if (IsEtlJobKeySpecified)
				r.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			if (IsFieldColumnKeySpecified)
				r.Add(provider.CreateParameter("field_column_key", FieldColumnKey));
			if (IsKeySpecified)
				r.Add(provider.CreateParameter("field_aggregate_key", Key));
			return r.ToArray();
		}

		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
		{
			// Builds "update field_aggregate_fact set" followed by one "name = placeholder," per
			// non-key parameter, where the placeholder text comes from the provider.
			var r = new StringBuilder(string.Format("update {0} set ", GetTableName()));
			// Default where clause is always false, so when paramList holds no key parameter the
			// statement matches no rows rather than updating the whole table.
			var w = string.Format(" where 1 = 2 ");
			foreach (var p in paramList)
			{
				// String != is an ordinal, case-sensitive comparison, so only a parameter named
				// exactly field_aggregate_key becomes the where clause; any other name becomes a
				// set clause.
				if(p.ParameterName != GetKeyColumnName())
					r.Append(p.ParameterName + " = " + provider.FormatParamPlaceHolder(p.ParameterName) + ",");
				else
					w = string.Format(" where {0} = {1} ", p.ParameterName, provider.FormatParamPlaceHolder(p.ParameterName));
			}
			// Drops the trailing comma left by the last set clause. Example: parameters
			// total_docs_num and field_aggregate_key give "update field_aggregate_fact set
			// total_docs_num = P1 where field_aggregate_key = P2", with P1 and P2 being the
			// provider's placeholders.
			return r.ToString().Remove(r.Length - 1) + w;
		}

		/// <summary>
		/// Returns -1 until SetKeyValue is called, since the constructor seeds Key with -1.
		/// </summary>
		public int GetKey()
		{
			return Key;
		}

		/// <summary>
		/// Unlike the SQL insert, this also writes field_aggregate_key, so an unset key lands as
		/// -1. The row is added to the table before returning, and the table must already have all
		/// these column names, or the indexer throws ArgumentException.
		/// </summary>
		public DataRow MapNewDataRow(DataTable table)
		{
			var r = table.NewRow();
			r["field_aggregate_key"] = Key;
			r["field_key"] = FieldKey;
			r["batch_key"] = BatchKey;
			r["group_value_key"] = GroupValueKey;
			r["total_docs_num"] = TotalDocsNum;
			r["total_pages_num"] = TotalPagesNum;
			r["total_fields_num"] = TotalFieldsNum;
			r["valid_corr_field_num"] = ValidCorrFieldNum;
			r["valid_incorr_field_num"] = ValidIncorrFieldNum;
			r["invalid_corr_field_num"] = InvalidCorrFieldNum;
			r["invalid_incorr_field_num"] = InvalidIncorrFieldNum;
			r["total_chars_num"] = TotalCharsNum;
			r["conf_corr_chars_num"] = ConfCorrCharsNum;
			r["conf_incorr_chars_num"] = ConfIncorrCharsNum;
			r["unconf_corr_chars_num"] = UnconfCorrCharsNum;
			r["unconf_incorr_chars_num"] = UnconfIncorrCharsNum;
			r["etl_job_key"] = EtlJobKey;
			r["field_column_key"] = FieldColumnKey;
			table.Rows.Add(r);
			return r;
		}

		/// <summary>
		/// Writes only flagged columns, so the row keeps its existing values for the rest. The key
		/// is written when flagged, which changes the row's key column itself.
		/// </summary>
		public void MapUpdateDataRow(DataRow row)
		{
			if(IsKeySpecified)
				row["field_aggregate_key"] = Key;
			if(IsFieldKeySpecified)
				row["field_key"] = FieldKey;
			if(IsBatchKeySpecified)
				row["batch_key"] = BatchKey;
			if(IsGroupValueKeySpecified)
				row["group_value_key"] = GroupValueKey;
			if(IsTotalDocsNumSpecified)
				row["total_docs_num"] = TotalDocsNum;
			if(IsTotalPagesNumSpecified)
				row["total_pages_num"] = TotalPagesNum;
			if(IsTotalFieldsNumSpecified)
				row["total_fields_num"] = TotalFieldsNum;
			if(IsValidCorrFieldNumSpecified)
				row["valid_corr_field_num"] = ValidCorrFieldNum;
			if(IsValidIncorrFieldNumSpecified)
				row["valid_incorr_field_num"] = ValidIncorrFieldNum;
			if(IsInvalidCorrFieldNumSpecified)
				row["invalid_corr_field_num"] = InvalidCorrFieldNum;
			if(IsInvalidIncorrFieldNumSpecified)
				row["invalid_incorr_field_num"] = InvalidIncorrFieldNum;
			if(IsTotalCharsNumSpecified)
				row["total_chars_num"] = TotalCharsNum;
			if(IsConfCorrCharsNumSpecified)
				row["conf_corr_chars_num"] = ConfCorrCharsNum;
			if(IsConfIncorrCharsNumSpecified)
				row["conf_incorr_chars_num"] = ConfIncorrCharsNum;
			if(IsUnconfCorrCharsNumSpecified)
				row["unconf_corr_chars_num"] = UnconfCorrCharsNum;
			if(IsUnconfIncorrCharsNumSpecified)
				row["unconf_incorr_chars_num"] = UnconfIncorrCharsNum;
			if(IsEtlJobKeySpecified)
				row["etl_job_key"] = EtlJobKey;
			if(IsFieldColumnKeySpecified)
				row["field_column_key"] = FieldColumnKey;
		}

		/// <summary>
		/// Renames and fills the table passed in, returning that same instance; calling it on a
		/// table that already has any of these columns throws DuplicateNameException.
		/// </summary>
		public DataTable CreateTableSchema(DataTable rv)
		{
			rv.TableName = GetTableName();
			rv.Columns.Add("field_aggregate_key", typeof(Int32));
			rv.Columns.Add("field_key", typeof(Int32));
			rv.Columns.Add("batch_key", typeof(Int32));
			rv.Columns.Add("group_value_key", typeof(Int32));
			rv.Columns.Add("total_docs_num", typeof(Int32));
			rv.Columns.Add("total_pages_num", typeof(Int32));
			rv.Columns.Add("total_fields_num", typeof(Int32));
			rv.Columns.Add("valid_corr_field_num", typeof(Int32));
			rv.Columns.Add("valid_incorr_field_num", typeof(Int32));
			rv.Columns.Add("invalid_corr_field_num", typeof(Int32));
			rv.Columns.Add("invalid_incorr_field_num", typeof(Int32));
			rv.Columns.Add("total_chars_num", typeof(Int32));
			rv.Columns.Add("conf_corr_chars_num", typeof(Int32));
			rv.Columns.Add("conf_incorr_chars_num", typeof(Int32));
			rv.Columns.Add("unconf_corr_chars_num", typeof(Int32));
			rv.Columns.Add("unconf_incorr_chars_num", typeof(Int32));
			rv.Columns.Add("etl_job_key", typeof(Int32));
			rv.Columns.Add("field_column_key", typeof(Int32));
			return rv;
		}

		/// <summary>
		/// Convenience overload that builds a fresh table named after the fact table, so the column
		/// names cannot collide.
		/// </summary>
		public DataTable CreateTableSchema()
		{
			var tb = new DataTable(GetTableName());
			return CreateTableSchema(tb);
		}

		/// <summary>
		/// Same eighteen columns in the same order as CreateTableSchema, each with AllowDBNull
		/// false; no primary key or unique constraint is set. Rows built by MapNewDataRow fill
		/// every column, so they satisfy this constraint.
		/// </summary>
		public DataTable CreateTableSchemaWithConstraints()
		{
			var rv = new DataTable(GetTableName());
			var column = rv.Columns.Add("field_aggregate_key", typeof(System.Int32));
			column.AllowDBNull = false;
			var column1 = rv.Columns.Add("field_key", typeof(System.Int32));
			column1.AllowDBNull = false;
			var column2 = rv.Columns.Add("batch_key", typeof(System.Int32));
			column2.AllowDBNull = false;
			var column3 = rv.Columns.Add("group_value_key", typeof(System.Int32));
			column3.AllowDBNull = false;
			var column4 = rv.Columns.Add("total_docs_num", typeof(System.Int32));
			column4.AllowDBNull = false;
			var column5 = rv.Columns.Add("total_pages_num", typeof(System.Int32));
			column5.AllowDBNull = false;
			var column6 = rv.Columns.Add("total_fields_num", typeof(System.Int32));
			column6.AllowDBNull = false;
			var column7 = rv.Columns.Add("valid_corr_field_num", typeof(System.Int32));
			column7.AllowDBNull = false;
			var column8 = rv.Columns.Add("valid_incorr_field_num", typeof(System.Int32));
			column8.AllowDBNull = false;
			var column9 = rv.Columns.Add("invalid_corr_field_num", typeof(System.Int32));
			column9.AllowDBNull = false;
			var column10 = rv.Columns.Add("invalid_incorr_field_num", typeof(System.Int32));
			column10.AllowDBNull = false;
			var column11 = rv.Columns.Add("total_chars_num", typeof(System.Int32));
			column11.AllowDBNull = false;
			var column12 = rv.Columns.Add("conf_corr_chars_num", typeof(System.Int32));
			column12.AllowDBNull = false;
			var column13 = rv.Columns.Add("conf_incorr_chars_num", typeof(System.Int32));
			column13.AllowDBNull = false;
			var column14 = rv.Columns.Add("unconf_corr_chars_num", typeof(System.Int32));
			column14.AllowDBNull = false;
			var column15 = rv.Columns.Add("unconf_incorr_chars_num", typeof(System.Int32));
			column15.AllowDBNull = false;
			var column16 = rv.Columns.Add("etl_job_key", typeof(System.Int32));
			column16.AllowDBNull = false;
			var column17 = rv.Columns.Add("field_column_key", typeof(System.Int32));
			column17.AllowDBNull = false;
			return rv;
		}

		#endregion
	}
}
