/*
 * Holds one row of the group value dimension, which is just a group value string and the ETL job
 * key, and renders it as parameterized SQL, DataRow values and DataTable schemas for
 * group_value_dim. Setters flag each column as assigned, so updates include only assigned columns,
 * while inserts send both. The surrogate key is private: SetKeyValue sets it, and otherwise GetKey
 * resolves it from the shared registry using the group value as the lookup string. Parameter
 * arrays are built first and passed to the string builders, which derive the statement text from
 * them.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    /// <summary>
    /// Data holder for GroupValue dimension
	/// </summary>
    internal abstract class GroupValueDimBase : IDimension
    {
        private string _groupValue;
        private int _etlJobKey;

        /// <summary>
        /// The setters flag each column as they store its default, so every flag is cleared after
        /// its assignment. Reversing that order would make an update write "Not set" and -1 over
        /// stored values.
        /// </summary>
        public GroupValueDimBase()
        {
            Key = -1;
            IsKeySpecified = false;
            GroupValue = "Not set";
            IsGroupValueSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
        }

        /// <summary>
        /// Private surrogate key, which stays -1 until SetKeyValue assigns it.
        /// </summary>
        private int Key { get; set; }
        public bool IsKeySpecified { get; set; }

		public bool IsGroupValueSpecified { get; set; }
		/// <summary>
        /// Value of group
        /// </summary>
        public string GroupValue
        {
            get { return _groupValue; }
            set { _groupValue = value; IsGroupValueSpecified = true; }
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

        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        public string GetNameColumnValue()
        {
            return GroupValue;
        }

        public void SetNameColumnValue(string s)
        {
            GroupValue = s;
        }

        public string GetNameColumnName()
        {
            return "group_value";
        }

        public string GetKeyColumnName()
        {
            return "group_value_key";
        }

        public string GetTableName()
        {
            return "group_value_dim";
        }

        /// <summary>
        /// The two listed columns follow the order of GetInsertParameters, because the provider
        /// renders the values from paramList. The group_value_key column is not inserted.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return "insert into " + this.GetTableName() + " (" +
                    "group_value, " +
                    "etl_job_key" +
                    ") values (" +
                    provider.GetInsertParameterVarsString(paramList) +
                    ") ";
        }

        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>() {
                    provider.CreateParameter("group_value", this.GroupValue),
                    provider.CreateParameter("etl_job_key", this.EtlJobKey)}.ToArray<IDataParameter>();
        }

        /// <summary>
        /// Assigned columns come first and the key last when it is set. Example: with only
        /// GroupValue set, the array holds a single group_value parameter and no key, so
        /// GetUpdateString produces a where clause that matches no rows.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> paramList = new List<IDataParameter>();
            if (IsGroupValueSpecified) { paramList.Add(provider.CreateParameter("group_value", 
                                                GroupValue)); }
            if (IsEtlJobKeySpecified) { paramList.Add(provider.CreateParameter("etl_job_key", 
                                                EtlJobKey)); }
            if (IsKeySpecified) { paramList.Add(provider.CreateParameter("group_value_key", 
                                                Key)); }


            return paramList.ToArray<IDataParameter>();
        }

        /// <summary>
        /// Every parameter except group_value_key becomes a "name = placeholder," set item, and the
        /// key parameter becomes the where clause. If no key parameter is present, "where 1 = 2"
        /// stays and nothing is updated. Dropping the last character removes the trailing comma.
        /// Example: group_value with group_value_key gives "update group_value_dim set group_value
        /// = (placeholder) where group_value_key = (placeholder) ".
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

            return setSection.ToString().Remove(setSection.Length - 1) + conditionSection;
        }

        // Dimension's helper methods
        public int GetKey()
        {
            // The set key wins unless it is -1. Otherwise the registry entry for GroupValue is
            // returned, or -1 if there is none.
            if (Key != -1)
            {
                return Key;
            }
            if (DimensionLookupRegistry.GroupValueDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.GroupValueDimRegistry[GetNameColumnValue()];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes the key, even when it is -1, and both columns, then adds the row to the table and
        /// returns it.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            var row = table.NewRow();
            row["group_value_key"] = Key;
            row["group_value"] = GroupValue;
            row["etl_job_key"] = EtlJobKey;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Copies only flagged columns, matching the filter in GetUpdateParameters.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified) { row["group_value_key"] = Key; }
            if (IsGroupValueSpecified) { row["group_value"] = GroupValue; }
            if (IsEtlJobKeySpecified) { row["etl_job_key"] = EtlJobKey; }
        }

        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(this.GetTableName());
            return this.CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the passed table and adds the three columns. Duplicate column names throw.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = this.GetTableName();
            rv.Columns.Add("group_value_key", typeof(int));
            rv.Columns.Add("group_value", typeof(string));
            rv.Columns.Add("etl_job_key", typeof(int));
            return rv;
        }

        /// <summary>
        /// Builds the same three columns, all non-nullable, with no primary key.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            var rv = new DataTable(this.GetTableName());
            var col0 = rv.Columns.Add("group_value_key", typeof(int));
            col0.AllowDBNull = false;
            var col1 = rv.Columns.Add("group_value", typeof(string));
            col1.AllowDBNull = false;
            var col2 = rv.Columns.Add("etl_job_key", typeof(int));
            col2.AllowDBNull = false;
            return rv;
        }

        /// <summary>
        /// Returns the shared dictionary that GetKey reads.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return DimensionLookupRegistry.GroupValueDimRegistry;
        }

    }
}
