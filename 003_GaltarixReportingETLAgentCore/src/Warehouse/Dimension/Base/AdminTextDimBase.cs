/*
 * Maps one row of admin_text_dim, an integer key and an action text, between object properties,
 * ADO.NET parameters, SQL text and DataTable rows. Column setters record a Specified flag; update
 * parameters and MapUpdateDataRow include only flagged columns, whereas insert parameters and
 * MapNewDataRow carry both. GetUpdateString builds its where clause from the key parameter and its
 * set list from the others, so it pairs with GetUpdateParameters. The schema methods create tables
 * with the exact column names the row-mapping methods write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    abstract class AdminTextDimBase : IDimension
    {
        public AdminTextDimBase()
        {
            // The property setter turns IsAdminTextKeySpecified on, so the flag is cleared on the
            // next line; keep that order or the -1 default gets updated.
            AdminTextKey = -1;
            IsAdminTextKeySpecified = false;
            Key = -1;
            // Assigning through ActionText sets its flag, hence the reset after it; "Not set"
            // still reaches inserts.
            ActionText = "Not set";
            IsActionTextSpecified = false;
        }

        /// <summary>
        /// Set only by SetKeyValue; -1 means absent.
        /// </summary>
        private int Key { get; set;}
        public bool IsKeySpecified { set; get;}
        
        // admin_text_key property declaration
        public bool IsAdminTextKeySpecified { get; set; }
        private int _adminTextKey;
        
        public int AdminTextKey
        {
            get { return _adminTextKey; }

            set {
                _adminTextKey = value;
                IsAdminTextKeySpecified = true;
             }
        }
        // action_text property declaration
        public bool IsActionTextSpecified { get; set; }
        private string _actionText;

        public string ActionText
        {
            get { return _actionText; }

            set {
                _actionText = value;
                IsActionTextSpecified = true;
             }
        }

        /// <summary>
        /// Marks IsKeySpecified as well; a stored value other than -1 is what GetKey returns.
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
            return "admin_text_key";
        }

        public string GetTableName()
        {
            return "admin_text_dim";
        }

        /// <summary>
        /// Expects paramList in the order of the column list here, key first, matching
        /// GetInsertParameters.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return String.Concat(
                "insert into admin_text_dim (admin_text_key, action_text) values (",
                provider.GetInsertParameterVarsString(paramList), ") ");
        }

        /// <summary>
        /// Ignores the Specified flags: both columns always go out, defaults included.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>()
                {
                provider.CreateParameter("admin_text_key", this.AdminTextKey),
                provider.CreateParameter("action_text", this.ActionText)
                }.ToArray();
        }

        /// <summary>
        /// Returns an empty array if neither property was assigned after construction.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> rv = new List<IDataParameter>();
            if (IsAdminTextKeySpecified)
            {
                rv.Add(provider.CreateParameter("admin_text_key", this.AdminTextKey));
            }
            if (IsActionTextSpecified)
            {
                rv.Add(provider.CreateParameter("action_text", this.ActionText));
            }
            return rv.ToArray();
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder sql = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Stays in place, matching no row, unless paramList holds admin_text_key.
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
            // With no other column to set, the key is assigned to itself so the statement stays valid.
            if (sql[sql.Length - 1] != ',')
                sql.Append(GetKeyColumnName() + " = " + GetKeyColumnName() + ",");
            // Strips the comma the loop or the fallback left last. Example: action_text and
            // admin_text_key give "update admin_text_dim set action_text = {placeholder} where
            // admin_text_key = {placeholder} ".
            return sql.ToString().Remove(sql.Length - 1) + where;
        }

        /// <summary>
        /// Returns the SetKeyValue key if not -1.
        /// </summary>
        public int GetKey()
        {
            if (Key != -1)
                return Key;
            
            if (DimensionLookupRegistry.AdminTextDimRegistry.ContainsKey(GetNameColumnValue()))
                return DimensionLookupRegistry.AdminTextDimRegistry[GetNameColumnValue()];
            else
                return -1;
        }

        /// <summary>
        /// Both column names must exist in table or the indexer throws ArgumentException; the row
        /// is appended to table and returned.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow rv = table.NewRow();
            rv["admin_text_key"] = this.AdminTextKey;
            rv["action_text"] = this.ActionText;
            table.Rows.Add(rv);
            return rv;
        }

        /// <summary>
        /// Columns not flagged are left untouched in row.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsAdminTextKeySpecified)
            {
                row["admin_text_key"] = this.AdminTextKey;
            }
            if (IsActionTextSpecified)
            {
                row["action_text"] = this.ActionText;
            }
        }

        public DataTable CreateTableSchema()
        {
            DataTable rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the given table and appends the columns; existing columns of the same name cause
        /// DuplicateNameException.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("admin_text_key", typeof(int));
            rv.Columns.Add("action_text", typeof(string));
            return rv;
        }

        /// <summary>
        /// Repeats the column setup instead of calling CreateTableSchema, so change both together;
        /// both columns are non-nullable.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable rv = new DataTable(GetTableName());            
            DataColumn keycol = rv.Columns.Add("admin_text_key", typeof(int));
            keycol.AllowDBNull = false;
            DataColumn titlecol = rv.Columns.Add("action_text", typeof(string));
            titlecol.AllowDBNull = false;            
            return rv;
        }

        /// <summary>
        /// Returns the registry's own dictionary, so additions are visible to all users of it.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return (DimensionLookupRegistry.AdminTextDimRegistry);
        }
}
}
