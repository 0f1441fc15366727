/*
 * Holds one row of the field recognition status dimension, a status name plus four counts and the
 * ETL job key, and turns it into parameterized SQL insert and update statements, DataRow values or
 * DataTable schemas for field_recog_status_dim. Each column setter records that its column was
 * explicitly assigned. Update parameters and row updates include only those assigned columns, so
 * columns left untouched keep their stored values. The surrogate key stays private: it is set only
 * through SetKeyValue and read through GetKey, which falls back to the shared name-to-key registry
 * when no key was set. Callers build a parameter array first and then pass that same array to the
 * matching statement builder, because the statement text is derived from it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    /// <summary>
    /// Data holder for FieldRecogStatus dimension
	/// </summary>
    internal abstract class FieldRecogStatusDimBase : IDimension
    {
        /// <summary>
        /// Backing fields for the column properties. The property setters also turn on the matching
        /// Is...Specified flag, so assign through the properties when a change should reach
        /// updates.
        /// </summary>
        private string _fieldRecogStatusName;
        private int _validCorrNum;
        private int _validIncorrNum;
        private int _invalidCorrNum;
        private int _invalidIncorrNum;
        private int _etlJobKey;

        /// <summary>
        /// Defaults are stored through the property setters, which mark each column as specified,
        /// so each flag is cleared right after its assignment. Reversing that order would leave
        /// every column flagged, and an update would then write "Not set", zeros and -1 over stored
        /// values.
        /// </summary>
        public FieldRecogStatusDimBase()
        {
            // -1 means no key is assigned, and GetKey treats it as the signal to consult the
            // registry.
            Key = -1;
            IsKeySpecified = false;
            FieldRecogStatusName = "Not set";
            IsFieldRecogStatusNameSpecified = false;
            ValidCorrNum = 0;
            IsValidCorrNumSpecified = false;
            ValidIncorrNum = 0;
            IsValidIncorrNumSpecified = false;
            InvalidCorrNum = 0;
            IsInvalidCorrNumSpecified = false;
            InvalidIncorrNum = 0;
            IsInvalidIncorrNumSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
        }

        /// <summary>
        /// Surrogate key of the row. It is private, so it changes only through SetKeyValue, which
        /// also flags it for updates and row mapping.
        /// </summary>
        private int Key { get; set; }
        public bool IsKeySpecified { get; set; }

		public bool IsFieldRecogStatusNameSpecified { get; set; }
		/// <summary>
        /// Text name of field status
        /// </summary>
        public string FieldRecogStatusName
        {
            get { return _fieldRecogStatusName; }
            set { _fieldRecogStatusName = value; IsFieldRecogStatusNameSpecified = true; }
        }
		public bool IsValidCorrNumSpecified { get; set; }
		/// <summary>
        /// Number of correctly recognized properly valid fields
        /// </summary>
        public int ValidCorrNum
        {
            get { return _validCorrNum; }
            set { _validCorrNum = value; IsValidCorrNumSpecified = true; }
        }
		public bool IsValidIncorrNumSpecified { get; set; }
		/// <summary>
        /// Number of incorrectly recognized properly valid fields
        /// </summary>
        public int ValidIncorrNum
        {
            get { return _validIncorrNum; }
            set { _validIncorrNum = value; IsValidIncorrNumSpecified = true; }
        }
		public bool IsInvalidCorrNumSpecified { get; set; }
		/// <summary>
        /// Number of correctly recognized invalid fields
        /// </summary>
        public int InvalidCorrNum
        {
            get { return _invalidCorrNum; }
            set { _invalidCorrNum = value; IsInvalidCorrNumSpecified = true; }
        }
		public bool IsInvalidIncorrNumSpecified { get; set; }
		/// <summary>
        /// Number of incorrectly recognized invalid fields
        /// </summary>
        public int InvalidIncorrNum
        {
            get { return _invalidIncorrNum; }
            set { _invalidIncorrNum = value; IsInvalidIncorrNumSpecified = true; }
        }
		public bool IsEtlJobKeySpecified { get; set; }
		/// <summary>
        /// Key of ETL job that created the record
        /// </summary>
        public int EtlJobKey
        {
            get { return _etlJobKey; }
            set { _etlJobKey = value; IsEtlJobKeySpecified = true; }
        }

        /// <summary>
        /// Setting the key flags it, so GetUpdateParameters appends the key parameter that
        /// GetUpdateString turns into the where clause.
        /// </summary>
        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// The name column value is the lookup string GetKey uses against the registry; here it is
        /// the status name.
        /// </summary>
        public string GetNameColumnValue()
        {
            return FieldRecogStatusName;
        }

        public void SetNameColumnValue(string s)
        {
            FieldRecogStatusName = s;
        }

        public string GetNameColumnName()
        {
            return "field_recog_status_name";
        }

        public string GetKeyColumnName()
        {
            return "field_recog_status_key";
        }

        public string GetTableName()
        {
            return "field_recog_status_dim";
        }

        /// <summary>
        /// Columns are listed in the same order in which GetInsertParameters creates parameters,
        /// and the provider renders the values list from paramList, so the two must change
        /// together. The key column is left out, so the insert does not supply it.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return "insert into " + this.GetTableName() + " (" +
                    "field_recog_status_name, " +
                    "valid_corr_num, " +
                    "valid_incorr_num, " +
                    "invalid_corr_num, " +
                    "invalid_incorr_num, " +
                    "etl_job_key" +
                    ") values (" +
                    provider.GetInsertParameterVarsString(paramList) +
                    ") ";
        }

        /// <summary>
        /// Every non-key column is sent regardless of its Specified flag, so unassigned columns are
        /// inserted with the constructor defaults, for example "Not set" as the name and 0 for each
        /// count.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>() {
                    provider.CreateParameter("field_recog_status_name", this.FieldRecogStatusName),
                    provider.CreateParameter("valid_corr_num", this.ValidCorrNum),
                    provider.CreateParameter("valid_incorr_num", this.ValidIncorrNum),
                    provider.CreateParameter("invalid_corr_num", this.InvalidCorrNum),
                    provider.CreateParameter("invalid_incorr_num", this.InvalidIncorrNum),
                    provider.CreateParameter("etl_job_key", this.EtlJobKey)}.ToArray<IDataParameter>();
        }

        /// <summary>
        /// Only assigned columns become parameters, in column order, with the key parameter last
        /// when SetKeyValue was called. Example: after setting ValidCorrNum and the key, the array
        /// holds valid_corr_num and then field_recog_status_key.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> paramList = new List<IDataParameter>();
            if (IsFieldRecogStatusNameSpecified) { paramList.Add(provider.CreateParameter("field_recog_status_name", 
                                                FieldRecogStatusName)); }
            if (IsValidCorrNumSpecified) { paramList.Add(provider.CreateParameter("valid_corr_num", 
                                                ValidCorrNum)); }
            if (IsValidIncorrNumSpecified) { paramList.Add(provider.CreateParameter("valid_incorr_num", 
                                                ValidIncorrNum)); }
            if (IsInvalidCorrNumSpecified) { paramList.Add(provider.CreateParameter("invalid_corr_num", 
                                                InvalidCorrNum)); }
            if (IsInvalidIncorrNumSpecified) { paramList.Add(provider.CreateParameter("invalid_incorr_num", 
                                                InvalidIncorrNum)); }
            if (IsEtlJobKeySpecified) { paramList.Add(provider.CreateParameter("etl_job_key", 
                                                EtlJobKey)); }
            if (IsKeySpecified) { paramList.Add(provider.CreateParameter("field_recog_status_key", 
                                                Key)); }


            return paramList.ToArray<IDataParameter>();
        }

        /// <summary>
        /// Non-key parameters become "name = placeholder," items, and the parameter whose name
        /// equals the key column becomes the where clause. Without a key parameter, the default
        /// "where 1 = 2" matches no row, so the update changes nothing. Example: valid_corr_num and
        /// field_recog_status_key give "update field_recog_status_dim set valid_corr_num =
        /// (placeholder) where field_recog_status_key = (placeholder) ", with the placeholder form
        /// chosen by the provider.
        /// </summary>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder setSection = new StringBuilder(string.Format("update {0} set ", this.GetTableName()));
            string conditionSection = string.Format(" where 1 = 2 ");

            foreach (IDataParameter param in paramList)
            {
                if (param.ParameterName != this.GetKeyColumnName())
                {
                    setSection.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    conditionSection = string.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }

            // Remove drops the last character, which is the trailing comma left by the final set
            // item.
            return setSection.ToString().Remove(setSection.Length - 1) + conditionSection;
        }

        // Dimension's helper methods
        public int GetKey()
        {
            // The explicitly set key is preferred. Otherwise the status name is looked up in the
            // shared registry, and -1 is returned when neither yields a key. A key set to -1
            // through SetKeyValue counts as unset here.
            if (Key != -1)
            {
                return Key;
            }
            if (DimensionLookupRegistry.FieldRecogStatusDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.FieldRecogStatusDimRegistry[GetNameColumnValue()];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes every column, including the key even when it is still -1, and adds the row to the
        /// table before returning it. The table needs the columns from CreateTableSchema, or
        /// assigning a row value throws.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            var row = table.NewRow();
            row["field_recog_status_key"] = Key;
            row["field_recog_status_name"] = FieldRecogStatusName;
            row["valid_corr_num"] = ValidCorrNum;
            row["valid_incorr_num"] = ValidIncorrNum;
            row["invalid_corr_num"] = InvalidCorrNum;
            row["invalid_incorr_num"] = InvalidIncorrNum;
            row["etl_job_key"] = EtlJobKey;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Copies only assigned columns onto an existing row, mirroring the filtering in
        /// GetUpdateParameters.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified) { row["field_recog_status_key"] = Key; }
            if (IsFieldRecogStatusNameSpecified) { row["field_recog_status_name"] = FieldRecogStatusName; }
            if (IsValidCorrNumSpecified) { row["valid_corr_num"] = ValidCorrNum; }
            if (IsValidIncorrNumSpecified) { row["valid_incorr_num"] = ValidIncorrNum; }
            if (IsInvalidCorrNumSpecified) { row["invalid_corr_num"] = InvalidCorrNum; }
            if (IsInvalidIncorrNumSpecified) { row["invalid_incorr_num"] = InvalidIncorrNum; }
            if (IsEtlJobKeySpecified) { row["etl_job_key"] = EtlJobKey; }
        }

        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(this.GetTableName());
            return this.CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the passed table and adds the seven columns to it. Calling this on a table that
        /// already has these columns throws, because DataColumnCollection rejects duplicate names.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = this.GetTableName();
            rv.Columns.Add("field_recog_status_key", typeof(int));
            rv.Columns.Add("field_recog_status_name", typeof(string));
            rv.Columns.Add("valid_corr_num", typeof(int));
            rv.Columns.Add("valid_incorr_num", typeof(int));
            rv.Columns.Add("invalid_corr_num", typeof(int));
            rv.Columns.Add("invalid_incorr_num", typeof(int));
            rv.Columns.Add("etl_job_key", typeof(int));
            return rv;
        }

        /// <summary>
        /// Builds the same columns as CreateTableSchema, each marked non-nullable. No primary key
        /// or unique constraint is added.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            var rv = new DataTable(this.GetTableName());
            var col0 = rv.Columns.Add("field_recog_status_key", typeof(int));
            col0.AllowDBNull = false;
            var col1 = rv.Columns.Add("field_recog_status_name", typeof(string));
            col1.AllowDBNull = false;
            var col2 = rv.Columns.Add("valid_corr_num", typeof(int));
            col2.AllowDBNull = false;
            var col3 = rv.Columns.Add("valid_incorr_num", typeof(int));
            col3.AllowDBNull = false;
            var col4 = rv.Columns.Add("invalid_corr_num", typeof(int));
            col4.AllowDBNull = false;
            var col5 = rv.Columns.Add("invalid_incorr_num", typeof(int));
            col5.AllowDBNull = false;
            var col6 = rv.Columns.Add("etl_job_key", typeof(int));
            col6.AllowDBNull = false;
            return rv;
        }

        /// <summary>
        /// Returns the same shared dictionary that GetKey reads, which maps status names to keys.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return DimensionLookupRegistry.FieldRecogStatusDimRegistry;
        }

    }
}
