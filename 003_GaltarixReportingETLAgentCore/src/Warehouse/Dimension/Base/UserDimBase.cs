/*
 * Holds one row of the user_dim table and maps it to ADO.NET rows, schemas and parameterized
 * insert and update SQL via an IDBMSProvider. Assigning any column property raises its
 * Is...Specified flag; those flags choose the columns for GetUpdateParameters and
 * MapUpdateDataRow, while inserts and new rows always take every column. GetUpdateString turns the
 * array from GetUpdateParameters into SET entries plus a user_key WHERE clause. GetKey falls back
 * to the user registry in DimensionLookupRegistry, keyed by the logon_name_type value.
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
    /// Abstract base carrying the user_dim columns and SQL building; callers use a derived class.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented")]
    internal abstract class UserDimBase : IDimension
    {
        #region Attributes

        private string _userLogonName;
        private string _userFullname;
        private DateTime _dtLastChange;
        private int _etlJobKey;
        private int _userType;
        private string _logonNameType;

        #endregion Attributes

        #region Constructors
        /// <summary>
        /// Defaults go through the setters, which raise the flags, so each flag is cleared right
        /// after its property. UserFullname starts as null rather than a text default, and it is
        /// the only column left nullable in CreateTableSchemaWithConstraints.
        /// </summary>
        public UserDimBase()
        {
            // -1 means no key assigned, which sends GetKey to the registry.
            Key = -1;
            this.IsKeySpecified = false;
            this.UserLogonName = "Not set";
            this.IsUserLogonNameSpecified = false;
            this.UserFullname = null;
            this.IsUserFullnameSpecified = false;
            this.DtLastChange = new DateTime(1753, 01, 01, 00, 00, 00);
            this.IsDtLastChangeSpecified = false;
            this.EtlJobKey = -1;
            this.IsEtlJobKeySpecified = false;
            this.UserType = -1;
            this.IsUserTypeSpecified = false;
            this.LogonNameType = "Not set";
            this.IsLogonNameTypeSpecified = false;
        }
        #endregion Constructors
        #region Methods

        /// <summary>
        /// Set value for property key 
        /// </summary>
        /// <param name="key"></param>
        public void SetKeyValue(int key)
        {
            // The only way from outside this class to set the private Key; the raised flag makes
            // GetUpdateParameters include user_key, which GetUpdateString uses for its WHERE
            // clause.
            Key = key;
            IsKeySpecified = true;
        }
        #endregion Methods

        #region Properties I_SCD_Dim
        /// <summary>
        /// logon_name_type is this dimension's name column, so its value is the registry lookup key
        /// in GetKey.
        /// </summary>
        public string GetNameColumnValue()
        {
            return this.LogonNameType;
        }
        /// <summary>
        /// Uses the LogonNameType setter, so the column also counts as specified for updates.
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            this.LogonNameType = s;
        }

        #endregion Properties I_SCD_Dim

        #region Properties

        public String GetNameColumnName()
        {
            return "logon_name_type";
        }

        public bool IsKeySpecified { get; set; }
        private int Key { get; set; }

        public bool IsUserLogonNameSpecified { get; set; }
            
        /// <summary>
        /// Column properties share this shape: any assignment, even of an equal value, raises the
        /// flag and puts the column into the next update.
        /// </summary>
        public string UserLogonName
        {
            get { return (_userLogonName); }
            set { _userLogonName = value; IsUserLogonNameSpecified = true; }
        }

        public bool IsUserFullnameSpecified { get; set; }
            
        public string UserFullname
        {
            get { return (_userFullname); }
            set { _userFullname = value; IsUserFullnameSpecified = true; }
        }

        public bool IsDtLastChangeSpecified { get; set; }
            
        public DateTime DtLastChange
        {
            get { return (_dtLastChange); }
            set { _dtLastChange = value; IsDtLastChangeSpecified = true; }
        }

        public bool IsEtlJobKeySpecified { get; set; }
            
        public int EtlJobKey
        {
            get { return (_etlJobKey); }
            set { _etlJobKey = value; IsEtlJobKeySpecified = true; }
        }

        public bool IsUserTypeSpecified { get; set; }
            
        public int UserType
        {
            get { return (_userType); }
            set { _userType = value; IsUserTypeSpecified = true; }
        }

        public bool IsLogonNameTypeSpecified { get; set; }
            
        public string LogonNameType
        {
            get { return (_logonNameType); }
            set { _logonNameType = value; IsLogonNameTypeSpecified = true; }
        }

        #endregion Properties
        #region IDim Members

        public string GetKeyColumnName()
        {
            return "user_key";
        }

        public string GetTableName()
        {
            return "user_dim";
        }

        /// <summary>
        /// The six listed columns exclude user_key; the values part is rendered from paramList, so
        /// it has to be the array from GetInsertParameters, in the same order.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {

            string sql = "insert into user_dim " +
                            "(user_logon_name, user_fullname, dt_last_change, etl_job_key, user_type, " +
                            "logon_name_type) " +
                            "values (" + provider.GetInsertParameterVarsString(paramList) + ") ";

			return (sql);
        }

        /// <summary>
        /// Includes all six non-key columns regardless of flags, so unset ones go in with their
        /// constructor defaults, UserFullname as null.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {

            return (new List<IDataParameter>()
            {

                        provider.CreateParameter("user_logon_name", UserLogonName),
                        provider.CreateParameter("user_fullname", UserFullname),
                        provider.CreateParameter("dt_last_change", DtLastChange),
                        provider.CreateParameter("etl_job_key", EtlJobKey),
                        provider.CreateParameter("user_type", UserType),
                        provider.CreateParameter("logon_name_type", LogonNameType),
            }.ToArray());            
        }

        /// <summary>
        /// Only flagged columns are added, with the key last. Example: a fresh object after
        /// UserType = 3 and SetKeyValue(12) yields user_type and user_key.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {

            List<IDataParameter> paramList = new List<IDataParameter>();
            
            if (this.IsUserLogonNameSpecified)
                paramList.Add(provider.CreateParameter("user_logon_name", UserLogonName));
            
            if (this.IsUserFullnameSpecified)
                paramList.Add(provider.CreateParameter("user_fullname", UserFullname));
            
            if (this.IsDtLastChangeSpecified)
                paramList.Add(provider.CreateParameter("dt_last_change", DtLastChange));
            
            if (this.IsEtlJobKeySpecified)
                paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            
            if (this.IsUserTypeSpecified)
                paramList.Add(provider.CreateParameter("user_type", UserType));
            
            if (this.IsLogonNameTypeSpecified)
                paramList.Add(provider.CreateParameter("logon_name_type", LogonNameType));
            
            if (this.IsKeySpecified)
                paramList.Add(provider.CreateParameter("user_key", Key));
            
            return (paramList.ToArray());
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The key parameter becomes the WHERE clause and every other one a "name =
            // placeholder," SET entry. The example above gives "update user_dim set user_type = P1
            // where user_key = P2 ", with P as the provider's placeholder form.
            StringBuilder sb = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Matches no rows, so without a user_key parameter the statement changes nothing.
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
            // Removes the last character, which is the comma after the final SET entry when at
            // least one was appended.
            return sb.ToString().Remove(sb.Length - 1) + where;
        }

        /// <summary>
        /// An assigned key first, then the registry entry for LogonNameType, else -1. Example: Key
        /// -1 with "x" registered as 4 returns 4; an unregistered or null name does not return
        /// normally from a registry hit, a null one makes the lookup throw.
        /// </summary>
        public int GetKey()
        {
            if (Key != -1)
            {
                return Key;
            }
            if (DimensionLookupRegistry.UserDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.UserDimRegistry[GetNameColumnValue()];
            }
            return -1;
        }

        /// <summary>
        /// Fills all columns, Key included (-1 if never set), appends the row to the table and
        /// returns it; the table must already have these columns, as CreateTableSchema provides.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow dataRow = table.NewRow();
            dataRow["user_key"] = Key;
            dataRow["user_logon_name"] = UserLogonName;
            dataRow["user_fullname"] = UserFullname;
            dataRow["dt_last_change"] = DtLastChange;
            dataRow["etl_job_key"] = EtlJobKey;
            dataRow["user_type"] = UserType;
            dataRow["logon_name_type"] = LogonNameType;
            table.Rows.Add(dataRow);
            return dataRow;
        }

        /// <summary>
        /// Writes only flagged columns, leaving the rest of the row untouched.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified) { row["user_key"] = Key; }
            if (IsUserLogonNameSpecified) { row["user_logon_name"] = UserLogonName; }
            if (IsUserFullnameSpecified) { row["user_fullname"] = UserFullname; }
            if (IsDtLastChangeSpecified) { row["dt_last_change"] = DtLastChange; }
            if (IsEtlJobKeySpecified) { row["etl_job_key"] = EtlJobKey; }
            if (IsUserTypeSpecified) { row["user_type"] = UserType; }
            if (IsLogonNameTypeSpecified) { row["logon_name_type"] = LogonNameType; }
        }

        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Names the table user_dim and adds seven columns; a table already holding one of these
        /// names makes Columns.Add throw.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("user_key", System.Type.GetType("System.Int32"));
            rv.Columns.Add("user_logon_name", System.Type.GetType("System.String"));
            rv.Columns.Add("user_fullname", System.Type.GetType("System.String"));
            rv.Columns.Add("dt_last_change", System.Type.GetType("System.DateTime"));
            rv.Columns.Add("etl_job_key", System.Type.GetType("System.Int32"));
            rv.Columns.Add("user_type", System.Type.GetType("System.Int32"));
            rv.Columns.Add("logon_name_type", System.Type.GetType("System.String"));
            return rv;
        }
        public DataTable CreateTableSchemaWithConstraints()
        {
            var rv = new DataTable(GetTableName());

            DataColumn col = rv.Columns.Add("user_key", System.Type.GetType("System.Int32"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("user_logon_name", System.Type.GetType("System.String"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("user_fullname", System.Type.GetType("System.String"));
            // user_fullname alone accepts DBNull, in line with its null default in the
            // constructor.
            col.AllowDBNull = true;
            col = rv.Columns.Add("dt_last_change", System.Type.GetType("System.DateTime"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("etl_job_key", System.Type.GetType("System.Int32"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("user_type", System.Type.GetType("System.Int32"));
            col.AllowDBNull = false;
            col = rv.Columns.Add("logon_name_type", System.Type.GetType("System.String"));
            col.AllowDBNull = false;

            return rv;
        }

        /// <summary>
        /// The registry GetKey looks in, mapping logon_name_type values to user_key values.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return DimensionLookupRegistry.UserDimRegistry;
        }
        #endregion IDim Members
    }
}
