/*
 * Maps one row of admin_param_dim, an integer key plus a text column, between properties, ADO.NET
 * parameters, SQL text and DataTable rows. Setting a column property also sets its Specified flag;
 * updates, both as parameters and as DataRow copies, use only flagged columns, while inserts and
 * new rows always use both. GetUpdateString turns the key parameter into the where clause and
 * every other parameter into a set item, so it should get the array from GetUpdateParameters.
 * CreateTableSchema supplies the column layout MapNewDataRow and MapUpdateDataRow write into.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    abstract class AdminParamDimBase : IDimension
    {
        public AdminParamDimBase()
        {
            // Going through the setter flips IsAdminParamKeySpecified on, which is why it is reset
            // right after; otherwise an untouched -1 key would enter update parameters.
            AdminParamKey = -1;
            IsAdminParamKeySpecified = false;
            // Default text sent on insert when ParamText is never assigned; the following reset
            // keeps it out of updates.
            ParamText = "Not set";
            IsParamTextSpecified = false;
            Key = -1;
        }

        /// <summary>
        /// Filled by SetKeyValue; -1 stands for no key.
        /// </summary>
        private int Key { get; set;}
        public bool IsKeySpecified { set; get;}
        
        // admin_param_key property declaration
        public bool IsAdminParamKeySpecified { get; set; }
        private int _adminParamKey;
        
        public int AdminParamKey
        {
            get { return _adminParamKey; }

            set {
                _adminParamKey = value;
                IsAdminParamKeySpecified = true;
             }
        }
        // param_text property declaration
        public bool IsParamTextSpecified { get; set; }
        private string _paramText;

        public string ParamText
        {
            get { return _paramText; }

            set {
                _paramText = value;
                IsParamTextSpecified = true;
             }
        }

        /// <summary>
        /// GetKey returns this key whenever it differs from -1.
        /// </summary>
        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        public string GetNameColumnValue()
        {
            throw new System.NotImplementedException();
        }

        public void SetNameColumnValue(string s)
        {
            throw new NotImplementedException();
        }

        public string GetNameColumnName()
        {
            throw new NotImplementedException();
        }

        public string GetKeyColumnName()
        {
            return "admin_param_key";
        }

        public string GetTableName()
        {
            return "admin_param_dim";
        }

        /// <summary>
        /// paramList must match the fixed column order, key then text, as GetInsertParameters
        /// produces.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return String.Concat(
                "insert into admin_param_dim (admin_param_key, param_text) values (",
                provider.GetInsertParameterVarsString(paramList), ") ");
        }

        /// <summary>
        /// Sends both columns regardless of the Specified flags, so unassigned ones go in as -1 and
        /// "Not set".
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>()
                {
                provider.CreateParameter("admin_param_key", this.AdminParamKey),
                provider.CreateParameter("param_text", this.ParamText)
                }.ToArray();
        }

        /// <summary>
        /// Empty array when no property was set after construction.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> rv = new List<IDataParameter>();
            if (IsAdminParamKeySpecified)
            {
                rv.Add(provider.CreateParameter("admin_param_key", this.AdminParamKey));
            }
            if (IsParamTextSpecified)
            {
                rv.Add(provider.CreateParameter("param_text", this.ParamText));
            }
            return rv.ToArray();
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder sql = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Fallback that matches no row, used when paramList lacks admin_param_key.
            string where = string.Format(" where 1 = 2 ");
            foreach (IDataParameter par in paramList)
            {
                if (par.ParameterName != GetKeyColumnName())
                {
                    sql.Append(par.ParameterName + " = " + provider.FormatParamPlaceHolder(par.ParameterName) + ",");
                }
                else
                {
                    where = string.Format(" where {0} = {1} ", par.ParameterName,
                        provider.FormatParamPlaceHolder(par.ParameterName));
                }
            }
            // With no set items, assign the key column to itself so the set list is not empty.
            if (sql[sql.Length - 1] != ',')
                sql.Append(GetKeyColumnName() + " = " + GetKeyColumnName() + ",");
            // The self-assignment above ensures a trailing comma, so this always strips a comma.
            // Example: a list with only admin_param_key gives "update admin_param_dim set
            // admin_param_key = admin_param_key where admin_param_key = {placeholder} ".
            return sql.ToString().Remove(sql.Length - 1) + where;
        }

        /// <summary>
        /// Gives back the key from SetKeyValue if it is not -1.
        /// </summary>
        public int GetKey()
        {
            if (Key != -1)
                return Key;
            
            if (DimensionLookupRegistry.AdminParamDimRegistry.ContainsKey(GetNameColumnValue()))
                return DimensionLookupRegistry.AdminParamDimRegistry[GetNameColumnValue()];
            else
                return -1;
        }

        /// <summary>
        /// Needs a table with both column names or the indexer throws ArgumentException; the new
        /// row is added to table before being returned.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow rv = table.NewRow();
            rv["admin_param_key"] = this.AdminParamKey;
            rv["param_text"] = this.ParamText;
            table.Rows.Add(rv);
            return rv;
        }

        /// <summary>
        /// Unflagged columns keep their current values in row.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsAdminParamKeySpecified)
            {
                row["admin_param_key"] = this.AdminParamKey;
            }
            if (IsParamTextSpecified)
            {
                row["param_text"] = this.ParamText;
            }
        }

        public DataTable CreateTableSchema()
        {
            DataTable rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Also renames the passed table; if either column already exists, Columns.Add throws
        /// DuplicateNameException.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("admin_param_key", typeof(int));
            rv.Columns.Add("param_text", typeof(string));
            return rv;
        }

        /// <summary>
        /// Separate column setup from CreateTableSchema, so keep the two in step; neither column
        /// accepts DBNull.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable rv = new DataTable(GetTableName());            
            DataColumn keycol = rv.Columns.Add("admin_param_key", typeof(int));
            keycol.AllowDBNull = false;
            DataColumn titlecol = rv.Columns.Add("param_text", typeof(string));
            titlecol.AllowDBNull = false;            
            return rv;
        }

        /// <summary>
        /// The shared dictionary itself is returned, so changes made through it reach every caller.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return (DimensionLookupRegistry.AdminParamDimRegistry);
        }
}
}
