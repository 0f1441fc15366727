/*
 * Maps one row of admin_context_dim, an integer key and a text column, between object properties,
 * ADO.NET parameters, SQL text and DataTable rows. Each column setter raises a Specified flag, so
 * GetUpdateParameters and MapUpdateDataRow touch only columns assigned after construction, while
 * GetInsertParameters and MapNewDataRow always carry both columns. GetUpdateString expects a list
 * like the one GetUpdateParameters builds: the key column's parameter becomes the where clause and
 * the rest become set items. Rows can be mapped only into a table whose columns match, such as one
 * from the schema methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    abstract class AdminContextDimBase : IDimension
    {
        public AdminContextDimBase()
        {
            // The setter marks IsAdminContextKeySpecified true, so the flag must be cleared after
            // this assignment; swapping the two lines would leave the default -1 marked for
            // update.
            AdminContextKey = -1;
            IsAdminContextKeySpecified = false;
            // "Not set" is what an insert sends when no text is assigned; the next line keeps this
            // default out of updates.
            ContextText = "Not set";
            IsContextTextSpecified = false;
            Key = -1;
        }

        /// <summary>
        /// Value from SetKeyValue; -1 means unassigned, which GetKey tests for.
        /// </summary>
        private int Key { get; set;}
        public bool IsKeySpecified { set; get;}
        
        // admin_context_key property declaration
        public bool IsAdminContextKeySpecified { get; set; }
        private int _adminContextKey;
        
        public int AdminContextKey
        {
            get { return _adminContextKey; }

            set {
                _adminContextKey = value;
                IsAdminContextKeySpecified = true;
             }
        }
        // context_text property declaration
        public bool IsContextTextSpecified { get; set; }
        private string _contextText;

        public string ContextText
        {
            get { return _contextText; }

            set {
                _contextText = value;
                IsContextTextSpecified = true;
             }
        }

        /// <summary>
        /// Stores the key and marks IsKeySpecified; GetKey returns it whenever it is not -1.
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
            return "admin_context_key";
        }

        public string GetTableName()
        {
            return "admin_context_dim";
        }

        /// <summary>
        /// The column list is fixed, so paramList must hold the key and then the text parameter,
        /// the order GetInsertParameters uses.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return String.Concat(
                "insert into admin_context_dim (admin_context_key, context_text) values (",
                provider.GetInsertParameterVarsString(paramList), ") ");
        }

        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>()
                {
                provider.CreateParameter("admin_context_key", this.AdminContextKey),
                provider.CreateParameter("context_text", this.ContextText)
                }.ToArray();
        }

        /// <summary>
        /// With nothing assigned since construction the result is an empty array.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> rv = new List<IDataParameter>();
            if (IsAdminContextKeySpecified)
            {
                rv.Add(provider.CreateParameter("admin_context_key", this.AdminContextKey));
            }
            if (IsContextTextSpecified)
            {
                rv.Add(provider.CreateParameter("context_text", this.ContextText));
            }
            return rv.ToArray();
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder sql = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // This default matches no row, so an update whose paramList has no admin_context_key
            // parameter changes nothing.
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
            // Drops the comma after the last set item. Example: parameters admin_context_key and
            // context_text give "update admin_context_dim set context_text = {placeholder} where
            // admin_context_key = {placeholder} ", each placeholder from the provider.
            return sql.ToString().Remove(sql.Length - 1) + where;
        }

        /// <summary>
        /// Returns the key stored by SetKeyValue when it is not -1.
        /// </summary>
        public int GetKey()
        {
            if (Key != -1)
                return Key;
            
            if (DimensionLookupRegistry.AdminContextDimRegistry.ContainsKey(GetNameColumnValue()))
                return DimensionLookupRegistry.AdminContextDimRegistry[GetNameColumnValue()];
            else
                return -1;
        }

        /// <summary>
        /// The table needs both column names, as CreateTableSchema gives, or the row indexer throws
        /// ArgumentException; the row is also appended to table.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow rv = table.NewRow();
            rv["admin_context_key"] = this.AdminContextKey;
            rv["context_text"] = this.ContextText;
            table.Rows.Add(rv);
            return rv;
        }

        /// <summary>
        /// Leaves unflagged columns of the row as they were.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsAdminContextKeySpecified)
            {
                row["admin_context_key"] = this.AdminContextKey;
            }
            if (IsContextTextSpecified)
            {
                row["context_text"] = this.ContextText;
            }
        }

        public DataTable CreateTableSchema()
        {
            DataTable rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the given table and adds both columns; a table already holding either name makes
        /// Columns.Add throw DuplicateNameException.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("admin_context_key", typeof(int));
            rv.Columns.Add("context_text", typeof(string));
            return rv;
        }

        /// <summary>
        /// Adds its columns itself rather than through CreateTableSchema, so column changes go in
        /// both places; both columns reject DBNull.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable rv = new DataTable(GetTableName());            
            DataColumn keycol = rv.Columns.Add("admin_context_key", typeof(int));
            keycol.AllowDBNull = false;
            DataColumn titlecol = rv.Columns.Add("context_text", typeof(string));
            titlecol.AllowDBNull = false;            
            return rv;
        }

        /// <summary>
        /// Hands back the dictionary held by DimensionLookupRegistry, not a copy, so entries a
        /// caller adds are seen by every other user of it.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return (DimensionLookupRegistry.AdminContextDimRegistry);
        }
}
}
