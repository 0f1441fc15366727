/*
 * Holds one row of the form type dimension: a form type name, the ETL job key and the key of the
 * associated product. It produces parameterized SQL, DataRow values and DataTable schemas for
 * form_type_dim. Each setter marks its column as assigned, and updates and row updates use only
 * assigned columns, while inserts send all three non-key columns. The private surrogate key is
 * assigned through SetKeyValue; otherwise GetKey resolves it by looking up the form type name in
 * the shared registry. ProductKey is stored as a plain int column, and nothing in this class
 * resolves it.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    /// <summary>
    /// Data holder for FormType dimension
	/// </summary>
    internal abstract class FormTypeDimBase : IDimension
    {
        private string _formType;
        private int _etlJobKey;
        private int _productKey;

        /// <summary>
        /// Defaults are assigned through the setters, which set the flags, so each flag is cleared
        /// afterwards. Keeping that order stops an update from writing "Not set" and -1 keys over
        /// stored values.
        /// </summary>
        public FormTypeDimBase()
        {
            Key = -1;
            IsKeySpecified = false;
            FormType = "Not set";
            IsFormTypeSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
            // -1 marks the product as not yet known, and it is still inserted as -1 if it is never
            // assigned.
            ProductKey = -1;
            IsProductKeySpecified = false;
        }

        /// <summary>
        /// Private surrogate key, which stays -1 until SetKeyValue assigns it.
        /// </summary>
        private int Key { get; set; }
        public bool IsKeySpecified { get; set; }

		public bool IsFormTypeSpecified { get; set; }
		/// <summary>
        /// Name of form type
        /// </summary>
        public string FormType
        {
            get { return _formType; }
            set { _formType = value; IsFormTypeSpecified = true; }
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
		public bool IsProductKeySpecified { get; set; }
		/// <summary>
        /// Product associated with form type
        /// </summary>
        public int ProductKey
        {
            get { return _productKey; }
            set { _productKey = value; IsProductKeySpecified = true; }
        }

        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        public string GetNameColumnValue()
        {
            return FormType;
        }

        public void SetNameColumnValue(string s)
        {
            FormType = s;
        }

        public string GetNameColumnName()
        {
            return "form_type";
        }

        public string GetKeyColumnName()
        {
            return "form_type_key";
        }

        public string GetTableName()
        {
            return "form_type_dim";
        }

        /// <summary>
        /// Column order must match GetInsertParameters, because the provider renders the values
        /// from that array. The form_type_key column is left out.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return "insert into " + this.GetTableName() + " (" +
                    "form_type, " +
                    "etl_job_key, " +
                    "product_key" +
                    ") values (" +
                    provider.GetInsertParameterVarsString(paramList) +
                    ") ";
        }

        /// <summary>
        /// Sends the form type, job key and product key whether or not they were assigned.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>() {
                    provider.CreateParameter("form_type", this.FormType),
                    provider.CreateParameter("etl_job_key", this.EtlJobKey),
                    provider.CreateParameter("product_key", this.ProductKey)}.ToArray<IDataParameter>();
        }

        /// <summary>
        /// Assigned columns come in declaration order, then the key if it is set. Example: with
        /// ProductKey and the key set, the array holds product_key and then form_type_key.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> paramList = new List<IDataParameter>();
            if (IsFormTypeSpecified) { paramList.Add(provider.CreateParameter("form_type", 
                                                FormType)); }
            if (IsEtlJobKeySpecified) { paramList.Add(provider.CreateParameter("etl_job_key", 
                                                EtlJobKey)); }
            if (IsProductKeySpecified) { paramList.Add(provider.CreateParameter("product_key", 
                                                ProductKey)); }
            if (IsKeySpecified) { paramList.Add(provider.CreateParameter("form_type_key", 
                                                Key)); }


            return paramList.ToArray<IDataParameter>();
        }

        /// <summary>
        /// Parameters other than form_type_key become comma-separated set items. The key parameter
        /// turns into the where clause, replacing "where 1 = 2", which otherwise matches nothing.
        /// Dropping the last character removes the trailing comma. Example: form_type and
        /// form_type_key produce "update form_type_dim set form_type = (placeholder) where
        /// form_type_key = (placeholder) ".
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
            // Returns the set key unless it is -1. Otherwise it returns the registry value for
            // FormType, or -1 when there is no entry.
            if (Key != -1)
            {
                return Key;
            }
            if (DimensionLookupRegistry.FormTypeDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.FormTypeDimRegistry[GetNameColumnValue()];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes all columns, including a key of -1 when it is unset, and appends the row to the
        /// table before returning it.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            var row = table.NewRow();
            row["form_type_key"] = Key;
            row["form_type"] = FormType;
            row["etl_job_key"] = EtlJobKey;
            row["product_key"] = ProductKey;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Copies only flagged columns onto an existing row, matching the filter in
        /// GetUpdateParameters.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified) { row["form_type_key"] = Key; }
            if (IsFormTypeSpecified) { row["form_type"] = FormType; }
            if (IsEtlJobKeySpecified) { row["etl_job_key"] = EtlJobKey; }
            if (IsProductKeySpecified) { row["product_key"] = ProductKey; }
        }

        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(this.GetTableName());
            return this.CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the given table and adds the four columns. Existing columns with these names
        /// cause a duplicate-name exception.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = this.GetTableName();
            rv.Columns.Add("form_type_key", typeof(int));
            rv.Columns.Add("form_type", typeof(string));
            rv.Columns.Add("etl_job_key", typeof(int));
            rv.Columns.Add("product_key", typeof(int));
            return rv;
        }

        /// <summary>
        /// Builds the same columns, each non-nullable. No primary key is defined.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            var rv = new DataTable(this.GetTableName());
            var col0 = rv.Columns.Add("form_type_key", typeof(int));
            col0.AllowDBNull = false;
            var col1 = rv.Columns.Add("form_type", typeof(string));
            col1.AllowDBNull = false;
            var col2 = rv.Columns.Add("etl_job_key", typeof(int));
            col2.AllowDBNull = false;
            var col3 = rv.Columns.Add("product_key", typeof(int));
            col3.AllowDBNull = false;
            return rv;
        }

        public IDictionary<string, int> GetRegistry()
        {
            return DimensionLookupRegistry.FormTypeDimRegistry;
        }

    }
}
