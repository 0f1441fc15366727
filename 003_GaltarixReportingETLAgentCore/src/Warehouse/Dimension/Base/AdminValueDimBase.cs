/*
 * Maps one row of admin_value_dim between object properties, ADO.NET parameters, SQL text and
 * DataTable rows; its key lives in the private Key set by SetKeyValue, and admin_value is the name
 * column used for registry lookup. Property setters and SetKeyValue raise Specified flags;
 * GetUpdateParameters and MapUpdateDataRow use only flagged columns, while GetInsertParameters
 * always sends admin_value and etl_job_key but never the key. GetKey prefers the stored key, then
 * the registry entry for AdminValue. GetUpdateString matches rows by admin_value_key, which
 * appears only after SetKeyValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    abstract class AdminValueDimBase : IDimension
    {
        public AdminValueDimBase()
        {
            // Key is a plain private property, so unlike the setters below it raises no flag.
            Key = -1;
            IsKeySpecified = false;
            // The AdminValue and EtlJobKey setters flag themselves, so each flag is cleared just
            // after its assignment.
            AdminValue = "Not set";
            IsAdminValueSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
        }

        /// <summary>
        /// -1 means no key; GetKey then falls back to the registry.
        /// </summary>
        private int Key { get; set;}
        public bool IsKeySpecified { set; get;}

        // admin_value property declaration
        public bool IsAdminValueSpecified { get; set; }
        private string _adminValue;

        public string AdminValue
        {
            get { return _adminValue; }

            set
            {
                _adminValue = value;
                IsAdminValueSpecified = true;
            }
        }

        // etl_job_key property declaration
        public bool IsEtlJobKeySpecified { get; set; }
        private int _etlJobKey;

        public int EtlJobKey
        {
            get { return _etlJobKey; }

            set
            {
                _etlJobKey = value;
                IsEtlJobKeySpecified = true;
            }
        }

        /// <summary>
        /// Needed before an update can match a row, since GetUpdateParameters adds admin_value_key
        /// only when IsKeySpecified is true.
        /// </summary>
        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// AdminValue is the registry key that GetKey looks up.
        /// </summary>
        public string GetNameColumnValue()
        {
            return AdminValue;
        }

        /// <summary>
        /// Goes through the property, so the value is also flagged for update.
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            AdminValue = s;
        }

        public string GetNameColumnName()
        {
            return "admin_value";
        }

        public string GetKeyColumnName()
        {
            return "admin_value_key";
        }

        public string GetTableName()
        {
            return "admin_value_dim";
        }

        /// <summary>
        /// admin_value_key is not in the column list, so this statement does not set it; paramList
        /// must be admin_value then etl_job_key.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return String.Concat(
                "insert into admin_value_dim (admin_value, etl_job_key) values (",
                provider.GetInsertParameterVarsString(paramList), ") ");
        }

        /// <summary>
        /// Both columns always go out, so an unset etl_job_key is sent as -1.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            return new List<IDataParameter>()
                {
                provider.CreateParameter("admin_value", this.AdminValue),
                provider.CreateParameter("etl_job_key", this.EtlJobKey)
                }.ToArray();
        }

        /// <summary>
        /// The key parameter comes last and only after SetKeyValue; GetUpdateString turns it into
        /// the where clause.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> rv = new List<IDataParameter>();
            if (IsAdminValueSpecified)
            {
                rv.Add(provider.CreateParameter("admin_value", this.AdminValue));
            }
            if (IsEtlJobKeySpecified)
            {
                rv.Add(provider.CreateParameter("etl_job_key", this.EtlJobKey));
            }
            if (IsKeySpecified)
            {
                rv.Add(provider.CreateParameter("admin_value_key", this.Key));
            }
            return rv.ToArray();
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder sql = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Matches no row when paramList has no admin_value_key, that is, when SetKeyValue was
            // never called.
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
            // Drops the final comma. Example: AdminValue set and SetKeyValue(5) give "update
            // admin_value_dim set admin_value = {placeholder} where admin_value_key =
            // {placeholder} " with the key parameter holding 5.
            return sql.ToString().Remove(sql.Length - 1) + where;
        }

        /// <summary>
        /// Example: no SetKeyValue, AdminValue "x" registered as 7, returns 7; an unregistered "x"
        /// returns -1.
        /// </summary>
        public int GetKey()
        {
            if (Key != -1)
                return Key;

            if (DimensionLookupRegistry.AdminValueDimRegistry.ContainsKey(GetNameColumnValue()))
                return DimensionLookupRegistry.AdminValueDimRegistry[GetNameColumnValue()];
            else
                return -1;
        }

        /// <summary>
        /// Writes Key even when it is still -1; table needs all three column names or the indexer
        /// throws ArgumentException.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow rv = table.NewRow();
            rv["admin_value_key"] = Key;
            rv["admin_value"] = this.AdminValue;
            rv["etl_job_key"] = this.EtlJobKey;
            table.Rows.Add(rv);
            return rv;
        }

        /// <summary>
        /// The key column is written only after SetKeyValue; other unflagged columns stay as they
        /// were.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified)
            {
                row["admin_value_key"] = Key;
            }
            if (IsAdminValueSpecified)
            {
                row["admin_value"] = this.AdminValue;
            }
            if (IsEtlJobKeySpecified)
            {
                row["etl_job_key"] = this.EtlJobKey;
            }
        }

        public DataTable CreateTableSchema()
        {
            DataTable rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Renames the given table and adds three columns; a name already present throws
        /// DuplicateNameException.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("admin_value_key", typeof(int));
            rv.Columns.Add("admin_value", typeof(string));
            rv.Columns.Add("etl_job_key", typeof(int));
            return rv;
        }

        /// <summary>
        /// Keeps its own column list apart from CreateTableSchema, so update both together; none of
        /// the three columns accepts DBNull.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable rv = new DataTable(GetTableName());
            DataColumn keycol = rv.Columns.Add("admin_value_key", typeof(int));
            keycol.AllowDBNull = false;
            DataColumn titlecol = rv.Columns.Add("admin_value", typeof(string));
            titlecol.AllowDBNull = false;
            DataColumn etljobkeycol = rv.Columns.Add("etl_job_key", typeof(int));
            etljobkeycol.AllowDBNull = false;
            return rv;
        }

        /// <summary>
        /// The same dictionary GetKey reads, returned without copying, so entries added here change
        /// later GetKey results.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return (DimensionLookupRegistry.AdminValueDimRegistry);
        }
    }
}
