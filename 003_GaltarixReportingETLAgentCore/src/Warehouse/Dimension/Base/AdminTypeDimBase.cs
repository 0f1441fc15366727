/*
 * Maps one row of admin_type_dim, an integer key, a type text and an integer param_num, between
 * object properties, ADO.NET parameters, SQL text and DataTable rows. Every column property sets a
 * matching Specified flag when assigned; GetUpdateParameters and MapUpdateDataRow act only on
 * flagged columns, while GetInsertParameters and MapNewDataRow always carry all three.
 * GetUpdateString uses the admin_type_key parameter for its where clause and the remaining
 * parameters as set items, so it is meant to receive the array GetUpdateParameters returns. The
 * schema methods build the three-column table that the row-mapping methods fill.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    abstract class AdminTypeDimBase : IDimension
    {
        public AdminTypeDimBase()
        {
            // The setter raises IsAdminTypeKeySpecified, so the flag must be reset after this
            // assignment, not before, to keep the -1 default out of updates.
            AdminTypeKey = -1;
            IsAdminTypeKeySpecified = false;
            // Same pattern for TypeText: the setter flags it and the next line clears the flag,
            // leaving "Not set" as the insert-only default.
            TypeText = "Not set";
            IsTypeTextSpecified = false;
            // 0 is the param_num inserted when ParamNum is never set; the following reset excludes
            // it from updates.
            ParamNum = 0;
            IsParamNumSpecified = false;
            Key = -1;
        }

        /// <summary>
        /// Holds the SetKeyValue value; -1 means none.
        /// </summary>
        private int Key { get; set;}
        public bool IsKeySpecified { set; get;}
        
        // admin_type_key property declaration
        public bool IsAdminTypeKeySpecified { get; set; }
        private int _adminTypeKey;
        
        public int AdminTypeKey
        {
            get { return _adminTypeKey; }

            set {
                _adminTypeKey = value;
                IsAdminTypeKeySpecified = true;
             }
        }
        // type_text property declaration
        public bool IsTypeTextSpecified { get; set; }
        private string _typeText;

        public string TypeText
        {
            get { return _typeText; }

            set {
                _typeText = value;
                IsTypeTextSpecified = true;
             }
        }
        // param_num property declaration
        public bool IsParamNumSpecified { get; set; }
        private int _paramNum;

        public int ParamNum
        {
            get { return _paramNum; }

            set {
                _paramNum = value;
                IsParamNumSpecified = true;
             }
        }

        /// <summary>
        /// Also marks IsKeySpecified; GetKey returns the stored key unless it is -1.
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
            return "admin_type_key";
        }

        public string GetTableName()
        {
            return "admin_type_dim";
        }

        /// <summary>
        /// Three fixed columns, so paramList must supply key, type text and param_num in this
        /// order, as GetInsertParameters does.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return String.Concat(
                "insert into admin_type_dim (admin_type_key, type_text, param_num) values (",
                provider.GetInsertParameterVarsString(paramList), ") ");
        }

        /// <summary>
        /// All three columns are always included, whatever the Specified flags say.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>()
                {
                provider.CreateParameter("admin_type_key", this.AdminTypeKey),
                provider.CreateParameter("type_text", this.TypeText),
                provider.CreateParameter("param_num", this.ParamNum)
                }.ToArray();
        }

        /// <summary>
        /// Parameter order follows the checks below; with no property assigned the array is empty.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> rv = new List<IDataParameter>();
            if (IsAdminTypeKeySpecified)
            {
                rv.Add(provider.CreateParameter("admin_type_key", this.AdminTypeKey));
            }
            if (IsTypeTextSpecified)
            {
                rv.Add(provider.CreateParameter("type_text", this.TypeText));
            }
            if (IsParamNumSpecified)
            {
                rv.Add(provider.CreateParameter("param_num", this.ParamNum));
            }
            return rv.ToArray();
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder sql = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Default clause matching no row, replaced only when paramList contains
            // admin_type_key.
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
            // Removes the comma after the last set item. Example: admin_type_key, type_text and
            // param_num give "update admin_type_dim set type_text = {placeholder},param_num =
            // {placeholder} where admin_type_key = {placeholder} ".
            return sql.ToString().Remove(sql.Length - 1) + where;
        }

        /// <summary>
        /// Returns the key from SetKeyValue when not -1.
        /// </summary>
        public int GetKey()
        {
            if (Key != -1)
                return Key;
            
            if (DimensionLookupRegistry.AdminTypeDimRegistry.ContainsKey(GetNameColumnValue()))
                return DimensionLookupRegistry.AdminTypeDimRegistry[GetNameColumnValue()];
            else
                return -1;
        }

        /// <summary>
        /// table must contain all three column names, as from CreateTableSchema, or the indexer
        /// throws ArgumentException; the row is added to table.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow rv = table.NewRow();
            rv["admin_type_key"] = this.AdminTypeKey;
            rv["type_text"] = this.TypeText;
            rv["param_num"] = this.ParamNum;
            table.Rows.Add(rv);
            return rv;
        }

        /// <summary>
        /// Writes only flagged columns; others in row are unchanged.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsAdminTypeKeySpecified)
            {
                row["admin_type_key"] = this.AdminTypeKey;
            }
            if (IsTypeTextSpecified)
            {
                row["type_text"] = this.TypeText;
            }
            if (IsParamNumSpecified)
            {
                row["param_num"] = this.ParamNum;
            }
        }

        public DataTable CreateTableSchema()
        {
            DataTable rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the supplied table and adds three columns; any name already present makes
        /// Columns.Add throw DuplicateNameException.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("admin_type_key", typeof(int));
            rv.Columns.Add("type_text", typeof(string));
            rv.Columns.Add("param_num", typeof(int));
            return rv;
        }

        /// <summary>
        /// Duplicates the column list of CreateTableSchema, so edits must go to both; all three
        /// columns reject DBNull.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable rv = new DataTable(GetTableName());            
            DataColumn keycol = rv.Columns.Add("admin_type_key", typeof(int));
            keycol.AllowDBNull = false;
            DataColumn titlecol = rv.Columns.Add("type_text", typeof(string));
            titlecol.AllowDBNull = false;
            DataColumn paramnumcol = rv.Columns.Add("param_num", typeof(int));
            paramnumcol.AllowDBNull = false;            
            return rv;
        }

        /// <summary>
        /// Returns the shared dictionary, not a copy, so additions through it are seen everywhere
        /// it is used.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return (DimensionLookupRegistry.AdminTypeDimRegistry);
        }
}
}
