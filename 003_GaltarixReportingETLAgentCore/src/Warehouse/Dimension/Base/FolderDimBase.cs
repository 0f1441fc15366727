/*
 * Holds one row of the folder dimension, made up of a folder name, a folder ID and the ETL job
 * key, and renders it as parameterized SQL, DataRow values or DataTable schemas for folder_dim.
 * Setters flag each column as assigned, so updates touch only assigned columns, while inserts
 * always send all three. The lookup string here is the folder ID, not the folder name:
 * GetNameColumnValue, SetNameColumnValue and GetKey all work on FolderId. Parameter arrays are
 * built first and then passed to the matching statement builder, which derives its text from them.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    /// <summary>
    /// Data holder for Folder dimension
	/// </summary>
    internal abstract class FolderDimBase : IDimension
    {
        private string _folderName;
        private string _folderId;
        private int _etlJobKey;

        /// <summary>
        /// Each default passes through a setter that marks the column as specified, so the flag is
        /// reset after each assignment. Otherwise an update would overwrite stored values with "Not
        /// set" and -1.
        /// </summary>
        public FolderDimBase()
        {
            Key = -1;
            IsKeySpecified = false;
            FolderName = "Not set";
            IsFolderNameSpecified = false;
            FolderId = "Not set";
            IsFolderIdSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
        }

        /// <summary>
        /// Private surrogate key, which stays -1 until SetKeyValue assigns it.
        /// </summary>
        private int Key { get; set; }
        public bool IsKeySpecified { get; set; }

		public bool IsFolderNameSpecified { get; set; }
		/// <summary>
        /// Name of folder
        /// </summary>
        public string FolderName
        {
            get { return _folderName; }
            set { _folderName = value; IsFolderNameSpecified = true; }
        }
		public bool IsFolderIdSpecified { get; set; }
		/// <summary>
        /// ID of folder used in KTM
        /// </summary>
        public string FolderId
        {
            get { return _folderId; }
            set { _folderId = value; IsFolderIdSpecified = true; }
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

        /// <summary>
        /// Returns FolderId, so registry lookups and name-column handling are keyed on the folder
        /// ID rather than on FolderName.
        /// </summary>
        public string GetNameColumnValue()
        {
            return FolderId;
        }

        public void SetNameColumnValue(string s)
        {
            FolderId = s;
        }

        public string GetNameColumnName()
        {
            return "folder_id";
        }

        public string GetKeyColumnName()
        {
            return "folder_key";
        }

        public string GetTableName()
        {
            return "folder_dim";
        }

        /// <summary>
        /// Columns are listed in the order in which GetInsertParameters adds them, because the
        /// provider renders the values list from that same array. The folder_key column is omitted.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return "insert into " + this.GetTableName() + " (" +
                    "folder_name, " +
                    "folder_id, " +
                    "etl_job_key" +
                    ") values (" +
                    provider.GetInsertParameterVarsString(paramList) +
                    ") ";
        }

        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>() {
                    provider.CreateParameter("folder_name", this.FolderName),
                    provider.CreateParameter("folder_id", this.FolderId),
                    provider.CreateParameter("etl_job_key", this.EtlJobKey)}.ToArray<IDataParameter>();
        }

        /// <summary>
        /// Assigned columns come first, and the key comes last if it is set. Example: with only
        /// FolderName and the key set, the array holds folder_name and then folder_key.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> paramList = new List<IDataParameter>();
            if (IsFolderNameSpecified) { paramList.Add(provider.CreateParameter("folder_name", 
                                                FolderName)); }
            if (IsFolderIdSpecified) { paramList.Add(provider.CreateParameter("folder_id", 
                                                FolderId)); }
            if (IsEtlJobKeySpecified) { paramList.Add(provider.CreateParameter("etl_job_key", 
                                                EtlJobKey)); }
            if (IsKeySpecified) { paramList.Add(provider.CreateParameter("folder_key", 
                                                Key)); }


            return paramList.ToArray<IDataParameter>();
        }

        /// <summary>
        /// Set items come from every parameter except the one named folder_key, which replaces the
        /// default "where 1 = 2"; with no key parameter, the update matches no rows. Remove strips
        /// the trailing comma of the last set item. Example: folder_name plus folder_key yields
        /// "update folder_dim set folder_name = (placeholder) where folder_key = (placeholder) ".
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
            // Uses the set key when it is not -1. Otherwise it looks up FolderId in the shared
            // folder registry and returns -1 when the ID is absent.
            if (Key != -1)
            {
                return Key;
            }
            if (DimensionLookupRegistry.FolderDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.FolderDimRegistry[GetNameColumnValue()];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes all four columns, including the key even when it is -1, then adds the row to the
        /// table and returns it. The table must carry the CreateTableSchema columns.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            var row = table.NewRow();
            row["folder_key"] = Key;
            row["folder_name"] = FolderName;
            row["folder_id"] = FolderId;
            row["etl_job_key"] = EtlJobKey;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Copies only flagged columns, so a row update mirrors GetUpdateParameters.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified) { row["folder_key"] = Key; }
            if (IsFolderNameSpecified) { row["folder_name"] = FolderName; }
            if (IsFolderIdSpecified) { row["folder_id"] = FolderId; }
            if (IsEtlJobKeySpecified) { row["etl_job_key"] = EtlJobKey; }
        }

        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(this.GetTableName());
            return this.CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the given table and adds the four columns to it. Reusing a table that already
        /// has these columns throws on the duplicate names.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = this.GetTableName();
            rv.Columns.Add("folder_key", typeof(int));
            rv.Columns.Add("folder_name", typeof(string));
            rv.Columns.Add("folder_id", typeof(string));
            rv.Columns.Add("etl_job_key", typeof(int));
            return rv;
        }

        /// <summary>
        /// Builds the same four columns, all non-nullable, without a primary key.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            var rv = new DataTable(this.GetTableName());
            var col0 = rv.Columns.Add("folder_key", typeof(int));
            col0.AllowDBNull = false;
            var col1 = rv.Columns.Add("folder_name", typeof(string));
            col1.AllowDBNull = false;
            var col2 = rv.Columns.Add("folder_id", typeof(string));
            col2.AllowDBNull = false;
            var col3 = rv.Columns.Add("etl_job_key", typeof(int));
            col3.AllowDBNull = false;
            return rv;
        }

        public IDictionary<string, int> GetRegistry()
        {
            return DimensionLookupRegistry.FolderDimRegistry;
        }

    }
}
