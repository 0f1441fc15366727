/*
 * Holds one row of the tsf_class_dim table and turns it into ADO.NET rows, table schemas and
 * parameterized insert and update SQL through an IDBMSProvider. Each column value sits in a
 * property whose setter also raises a matching Is...Specified flag. Those flags decide which
 * columns go into update parameters and into MapUpdateDataRow, while inserts and new rows always
 * take every column. GetUpdateParameters has to run first, because GetUpdateString builds its SET
 * list and WHERE clause from the array it is given, just as GetInsertString renders the array from
 * GetInsertParameters. Key lookups fall back to a string-to-int map in DimensionLookupRegistry,
 * keyed by the class_group_version value.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    /// <summary>
    /// Abstract, so callers work with a derived class; all column mapping and SQL building for
    /// tsf_class_dim lives here.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented")]
    internal abstract class TsfClassDimBase : IDimension
    {
        #region Attributes

        /// <summary>
        /// Backing fields for the column properties below; the specified flags are raised only when
        /// a value is assigned through a property, not through these fields.
        /// </summary>
        private string _tsfClass;
        private int _etlJobKey;
        private int _productKey;
        private DateTime _dtLastChange;
        private string _taDocumentTypeId;
        private string _taDocumentGroupName;
        private string _taDocumentGroupVersion;
        private int _taDocumentGroupCategoryKey;
        private string _taDocumentGroupId;
        private string _classGroupVersion;

        #endregion Attributes

        #region Constructors
        /// <summary>
        /// Each default is assigned through its property, whose setter marks it specified, so each
        /// flag is cleared again right after. Keep that order: swapping the two lines of a pair
        /// would leave the flag true and send the default value into update parameters.
        /// </summary>
        public TsfClassDimBase()
        {
            // -1 marks no surrogate key: GetKey then falls back to the registry, and MapNewDataRow
            // writes -1 into tsf_class_key.
            Key = -1;
            this.IsKeySpecified = false;
            this.TsfClass = "Not set";
            this.IsTsfClassSpecified = false;
            this.EtlJobKey = -1;
            this.IsEtlJobKeySpecified = false;
            this.ProductKey = -1;
            this.IsProductKeySpecified = false;
            // Default date used until a real last-change time is assigned.
            this.DtLastChange = new DateTime(1753, 01, 01, 00, 00, 00);
            this.IsDtLastChangeSpecified = false;
            this.TaDocumentTypeId = "Not set";
            this.IsTaDocumentTypeIdSpecified = false;
            this.TaDocumentGroupName = "Not set";
            this.IsTaDocumentGroupNameSpecified = false;
            this.TaDocumentGroupVersion = "Not set";
            this.IsTaDocumentGroupVersionSpecified = false;
            this.TaDocumentGroupCategoryKey = -1;
            this.IsTaDocumentGroupCategoryKeySpecified = false;
            this.TaDocumentGroupId = "Not set";
            this.IsTaDocumentGroupIdSpecified = false;
            this.ClassGroupVersion = "Not set";
            this.IsClassGroupVersionSpecified = false;
        }
        #endregion Constructors
        #region Methods

        /// <summary>
        /// Set value for property key 
        /// </summary>
        /// <param name="key"></param>
        public void SetKeyValue(int key)
        {
            // Key has a private setter, so from outside this class this is the only way to assign
            // it; the raised flag makes GetUpdateParameters add the tsf_class_key parameter that
            // GetUpdateString turns into the WHERE clause.
            Key = key;
            IsKeySpecified = true;
        }
        #endregion Methods

        #region Properties I_SCD_Dim
        /// <summary>
        /// class_group_version is this dimension's name column; its value is the lookup key GetKey
        /// uses in the registry.
        /// </summary>
        public string GetNameColumnValue()
        {
            return this.ClassGroupVersion;
        }
        /// <summary>
        /// Goes through the ClassGroupVersion setter, so the column also counts as specified for
        /// the next update.
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            this.ClassGroupVersion = s;
        }

        #endregion Properties I_SCD_Dim

        #region Properties

        /// <summary>
        /// Column name paired with GetNameColumnValue; it names the same column the SQL and DataRow
        /// methods map from ClassGroupVersion.
        /// </summary>
        public String GetNameColumnName()
        {
            return "class_group_version";
        }

        /// <summary>
        /// Raised only by SetKeyValue; when false, no key parameter is produced and GetUpdateString
        /// keeps its default clause, so the update matches no row.
        /// </summary>
        public bool IsKeySpecified { get; set; }
        /// <summary>
        /// Private, so only the constructor and SetKeyValue assign it; -1 means unset.
        /// </summary>
        private int Key { get; set; }

        public bool IsTsfClassSpecified { get; set; }
            
        /// <summary>
        /// Every column property follows this pattern: the setter stores the value and raises the
        /// flag even when the value is unchanged, so any assignment puts the column into the next
        /// update.
        /// </summary>
        public string TsfClass
        {
            get { return (_tsfClass); }
            set { _tsfClass = value; IsTsfClassSpecified = true; }
        }

        public bool IsEtlJobKeySpecified { get; set; }
            
        public int EtlJobKey
        {
            get { return (_etlJobKey); }
            set { _etlJobKey = value; IsEtlJobKeySpecified = true; }
        }

        public bool IsProductKeySpecified { get; set; }
            
        public int ProductKey
        {
            get { return (_productKey); }
            set { _productKey = value; IsProductKeySpecified = true; }
        }

        public bool IsDtLastChangeSpecified { get; set; }
            
        public DateTime DtLastChange
        {
            get { return (_dtLastChange); }
            set { _dtLastChange = value; IsDtLastChangeSpecified = true; }
        }

        public bool IsTaDocumentTypeIdSpecified { get; set; }
            
        public string TaDocumentTypeId
        {
            get { return (_taDocumentTypeId); }
            set { _taDocumentTypeId = value; IsTaDocumentTypeIdSpecified = true; }
        }

        public bool IsTaDocumentGroupNameSpecified { get; set; }
            
        public string TaDocumentGroupName
        {
            get { return (_taDocumentGroupName); }
            set { _taDocumentGroupName = value; IsTaDocumentGroupNameSpecified = true; }
        }

        public bool IsTaDocumentGroupVersionSpecified { get; set; }
            
        public string TaDocumentGroupVersion
        {
            get { return (_taDocumentGroupVersion); }
            set { _taDocumentGroupVersion = value; IsTaDocumentGroupVersionSpecified = true; }
        }

        public bool IsTaDocumentGroupCategoryKeySpecified { get; set; }
            
        public int TaDocumentGroupCategoryKey
        {
            get { return (_taDocumentGroupCategoryKey); }
            set { _taDocumentGroupCategoryKey = value; IsTaDocumentGroupCategoryKeySpecified = true; }
        }

        public bool IsTaDocumentGroupIdSpecified { get; set; }
            
        public string TaDocumentGroupId
        {
            get { return (_taDocumentGroupId); }
            set { _taDocumentGroupId = value; IsTaDocumentGroupIdSpecified = true; }
        }

        public bool IsClassGroupVersionSpecified { get; set; }
            
        public string ClassGroupVersion
        {
            get { return (_classGroupVersion); }
            set { _classGroupVersion = value; IsClassGroupVersionSpecified = true; }
        }

        #endregion Properties
        #region IDim Members

        public string GetKeyColumnName()
        {
            return "tsf_class_key";
        }

        public string GetTableName()
        {
            return "tsf_class_dim";
        }

        /// <summary>
        /// Only the column list is fixed here; the values part comes from the provider's rendering
        /// of paramList, so the array passed in must be the one from GetInsertParameters, in the
        /// same ten-column order. tsf_class_key is not among the inserted columns.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {

            string sql = "insert into tsf_class_dim " +
                            "(tsf_class, etl_job_key, product_key, dt_last_change, ta_document_type_id, ta_document_group_name, " +
                            "ta_document_group_version, ta_document_group_cat_key, ta_document_group_id, class_group_version) " +
                            "values (" + provider.GetInsertParameterVarsString(paramList) + ") ";

			return (sql);
        }

        /// <summary>
        /// Sends all ten non-key columns whatever their flags say, so unset ones go in with their
        /// constructor defaults ("Not set", -1 or the default date).
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {

            return (new List<IDataParameter>()
            {

                        provider.CreateParameter("tsf_class", TsfClass),
                        provider.CreateParameter("etl_job_key", EtlJobKey),
                        provider.CreateParameter("product_key", ProductKey),
                        provider.CreateParameter("dt_last_change", DtLastChange),
                        provider.CreateParameter("ta_document_type_id", TaDocumentTypeId),
                        provider.CreateParameter("ta_document_group_name", TaDocumentGroupName),
                        provider.CreateParameter("ta_document_group_version", TaDocumentGroupVersion),
                        provider.CreateParameter("ta_document_group_cat_key", TaDocumentGroupCategoryKey),
                        provider.CreateParameter("ta_document_group_id", TaDocumentGroupId),
                        provider.CreateParameter("class_group_version", ClassGroupVersion),
            }.ToArray());            
        }

        /// <summary>
        /// Collects only columns whose flag is raised, then appends the key last; GetUpdateString
        /// finds tsf_class_key by name in this array to build its WHERE clause. Example: a fresh
        /// object after TsfClass = "A" and SetKeyValue(7) yields two parameters, tsf_class and
        /// tsf_class_key.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {

            List<IDataParameter> paramList = new List<IDataParameter>();
            
            if (this.IsTsfClassSpecified)
                paramList.Add(provider.CreateParameter("tsf_class", TsfClass));
            
            if (this.IsEtlJobKeySpecified)
                paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            
            if (this.IsProductKeySpecified)
                paramList.Add(provider.CreateParameter("product_key", ProductKey));
            
            if (this.IsDtLastChangeSpecified)
                paramList.Add(provider.CreateParameter("dt_last_change", DtLastChange));
            
            if (this.IsTaDocumentTypeIdSpecified)
                paramList.Add(provider.CreateParameter("ta_document_type_id", TaDocumentTypeId));
            
            if (this.IsTaDocumentGroupNameSpecified)
                paramList.Add(provider.CreateParameter("ta_document_group_name", TaDocumentGroupName));
            
            if (this.IsTaDocumentGroupVersionSpecified)
                paramList.Add(provider.CreateParameter("ta_document_group_version", TaDocumentGroupVersion));
            
            if (this.IsTaDocumentGroupCategoryKeySpecified)
                paramList.Add(provider.CreateParameter("ta_document_group_cat_key", TaDocumentGroupCategoryKey));
            
            if (this.IsTaDocumentGroupIdSpecified)
                paramList.Add(provider.CreateParameter("ta_document_group_id", TaDocumentGroupId));
            
            if (this.IsClassGroupVersionSpecified)
                paramList.Add(provider.CreateParameter("class_group_version", ClassGroupVersion));
            
            if (this.IsKeySpecified)
                paramList.Add(provider.CreateParameter("tsf_class_key", Key));
            
            return (paramList.ToArray());
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // Each non-key parameter becomes a "name = placeholder," entry, and the key parameter,
            // if present, replaces the default WHERE. The two-parameter example above gives
            // "update tsf_class_dim set tsf_class = P1 where tsf_class_key = P2 ", where P stands
            // for the provider's placeholder form.
            StringBuilder sb = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // This default matches no rows, so an array without tsf_class_key changes nothing
            // instead of every row.
            string where = string.Format(" where 1 = 2 ");//by default none
            foreach (IDataParameter param in paramList) // iterate all parameters including primary key
            {
                if (param.ParameterName != GetKeyColumnName())
                {
                    sb.Append(param.ParameterName + " = " +
                              provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    where = string.Format(" where {0} = {1} ", param.ParameterName,
                                          provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Remove drops the final character, which is the comma after the last SET entry when
            // at least one non-key parameter was appended.
            return sb.ToString().Remove(sb.Length - 1) + where;
        }

        /// <summary>
        /// An assigned key wins; otherwise the ClassGroupVersion value is looked up in the
        /// registry. Example: with Key -1 and "v2" registered as 15 the result is 15, and a name
        /// missing from the registry gives -1. A null name makes the dictionary lookup throw.
        /// </summary>
        public int GetKey()
        {
            if (Key != -1)
            {
                return Key;
            }
            if (DimensionLookupRegistry.TsfClassDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.TsfClassDimRegistry[GetNameColumnValue()];
            }
            return -1;
        }

        /// <summary>
        /// Writes every column regardless of flags, Key included (-1 if never set), adds the row to
        /// the table and returns it; the table needs the columns from CreateTableSchema, or the
        /// DataRow indexer throws.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow dataRow = table.NewRow();
            dataRow["tsf_class_key"] = Key;
            dataRow["tsf_class"] = TsfClass;
            dataRow["etl_job_key"] = EtlJobKey;
            dataRow["product_key"] = ProductKey;
            dataRow["dt_last_change"] = DtLastChange;
            dataRow["ta_document_type_id"] = TaDocumentTypeId;
            dataRow["ta_document_group_name"] = TaDocumentGroupName;
            dataRow["ta_document_group_version"] = TaDocumentGroupVersion;
            dataRow["ta_document_group_cat_key"] = TaDocumentGroupCategoryKey;
            dataRow["ta_document_group_id"] = TaDocumentGroupId;
            dataRow["class_group_version"] = ClassGroupVersion;
            table.Rows.Add(dataRow);
            return dataRow;
        }

        /// <summary>
        /// Copies only the specified columns onto an existing row, so columns this object never set
        /// keep what the row already holds.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified) { row["tsf_class_key"] = Key; }
            if (IsTsfClassSpecified) { row["tsf_class"] = TsfClass; }
            if (IsEtlJobKeySpecified) { row["etl_job_key"] = EtlJobKey; }
            if (IsProductKeySpecified) { row["product_key"] = ProductKey; }
            if (IsDtLastChangeSpecified) { row["dt_last_change"] = DtLastChange; }
            if (IsTaDocumentTypeIdSpecified) { row["ta_document_type_id"] = TaDocumentTypeId; }
            if (IsTaDocumentGroupNameSpecified) { row["ta_document_group_name"] = TaDocumentGroupName; }
            if (IsTaDocumentGroupVersionSpecified) { row["ta_document_group_version"] = TaDocumentGroupVersion; }
            if (IsTaDocumentGroupCategoryKeySpecified) { row["ta_document_group_cat_key"] = TaDocumentGroupCategoryKey; }
            if (IsTaDocumentGroupIdSpecified) { row["ta_document_group_id"] = TaDocumentGroupId; }
            if (IsClassGroupVersionSpecified) { row["class_group_version"] = ClassGroupVersion; }
        }

        /// <summary>
        /// Builds a new table named tsf_class_dim and lets the overload below add the columns.
        /// </summary>
        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the given table and adds the eleven columns; Columns.Add throws if a column with
        /// one of these names already exists, so pass a table without them.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("tsf_class_key", System.Type.GetType("System.Int32"));
            rv.Columns.Add("tsf_class", System.Type.GetType("System.String"));
            rv.Columns.Add("etl_job_key", System.Type.GetType("System.Int32"));
            rv.Columns.Add("product_key", System.Type.GetType("System.Int32"));
            rv.Columns.Add("dt_last_change", System.Type.GetType("System.DateTime"));
            rv.Columns.Add("ta_document_type_id", System.Type.GetType("System.String"));
            rv.Columns.Add("ta_document_group_name", System.Type.GetType("System.String"));
            rv.Columns.Add("ta_document_group_version", System.Type.GetType("System.String"));
            rv.Columns.Add("ta_document_group_cat_key", System.Type.GetType("System.Int32"));
            rv.Columns.Add("ta_document_group_id", System.Type.GetType("System.String"));
            rv.Columns.Add("class_group_version", System.Type.GetType("System.String"));
            return rv;
        }
        /// <summary>
        /// Same eleven columns as CreateTableSchema, but each one rejects DBNull.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            var rv = new DataTable(GetTableName());

            DataColumn col = rv.Columns.Add("tsf_class_key", System.Type.GetType("System.Int32"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("tsf_class", System.Type.GetType("System.String"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("etl_job_key", System.Type.GetType("System.Int32"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("product_key", System.Type.GetType("System.Int32"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("dt_last_change", System.Type.GetType("System.DateTime"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("ta_document_type_id", System.Type.GetType("System.String"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("ta_document_group_name", System.Type.GetType("System.String"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("ta_document_group_version", System.Type.GetType("System.String"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("ta_document_group_cat_key", System.Type.GetType("System.Int32"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("ta_document_group_id", System.Type.GetType("System.String"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("class_group_version", System.Type.GetType("System.String"));
            col.AllowDBNull = false;

            return rv;
        }

        /// <summary>
        /// Exposes the registry GetKey consults, which maps class_group_version values to
        /// tsf_class_key values.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return DimensionLookupRegistry.TsfClassDimRegistry;
        }
        #endregion IDim Members
    }
}
