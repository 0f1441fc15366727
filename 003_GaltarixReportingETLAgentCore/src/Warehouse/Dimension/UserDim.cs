/*
 * Caches rows of user_dim in a static dictionary keyed by logon_name_type, then writes them back
 * with updates limited to newer change times. ComposeKey forms that key from the logon name,
 * trimmed to its column width, plus the numeric user type. LoadSCDRegistry must come before
 * GetSCDRegistry or UpdateSCD, because the dictionary is null until loaded. LoadMe loads one row
 * matched on logon_name_type into the current instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class UserDim : UserDimBase, ISCDim, IComposedKeyDim
    {
        /// <summary>
        /// One dictionary per class, replaced by each load.
        /// </summary>
        private static IDictionary<string, ISCDim> _registry;

        DBDataUtil _dbUtil = new DBDataUtil();
        ILogger _logger = LogRegistry.LoggerInstance;
        private FieldsRestrictionsRegistry _restrictionsRegistry;


        public IDictionary<string, ISCDim> GetSCDRegistry()
        {
            return _registry;
        }

        public void LoadSCDRegistry(IDBMSProvider provider)
        {
            _logger.LogInfo(this.GetType(), "Loading SCD {0} ", this.GetType().Name);
            _registry = new Dictionary<string, ISCDim>();
            StringBuilder sb = new StringBuilder();

            sb.Append("select ");
            sb.Append("user_key, user_logon_name, user_fullname, dt_last_change, etl_job_key, user_type, logon_name_type ");
            // The user row keyed -1 is not cached.
            sb.Append("from user_dim where user_key != -1 ");

            IDataReader dr = provider.Select(sb.ToString());
            int i = 0;
            while (dr.Read())
            {
                UserDim dim = new UserDim();

                dim.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["user_key"]));
                dim.UserLogonName = this._dbUtil.GetStringOrDef(dr["user_logon_name"]);
                dim.UserFullname = this._dbUtil.GetStringOrDef(dr["user_fullname"]);
                dim.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                dim.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
                dim.UserType = this._dbUtil.GetIntOrDef(dr["user_type"]);
                dim.LogonNameType = this._dbUtil.GetStringOrDef(dr["logon_name_type"]);
                // Keyed by the stored logon_name_type. Duplicates make Add throw and stop the
                // load.
                _registry.Add(dim.LogonNameType, dim);
                i++;
            }
            dr.Close();
            _logger.LogInfo(this.GetType(), "Load OK {0} ", i.ToString());
        }

        public void UpdateSCD(IDBMSProvider provider)
        {
            _logger.LogInfo(this.GetType(), "Updating SCD {0} ", this.GetType().Name);
            int rv = 0;

            // Issues one update per cached user. rv totals the rows actually changed.
            foreach (KeyValuePair<string, ISCDim> kvp in _registry)
            {
                ISCDim scDim = kvp.Value;
                IDimension scDimA = scDim as IDimension;
                IDataParameter[] parameters = scDimA.GetUpdateParameters(provider);
                StringBuilder sb = new StringBuilder(scDimA.GetUpdateString(provider, parameters)); //take the same parameters/string
                sb.Append(" and ");
                // A stored row is overwritten only when the cached dt_last_change is strictly
                // later. The condition uses the dt_last_change parameter already in the array.
                sb.Append(provider.FormatParamPlaceHolder("dt_last_change"));
                sb.Append(" > dt_last_change ");
                rv += provider.ExecuteNonQuery(sb.ToString(), parameters);
            }
            _logger.LogInfo(this.GetType(), "Updating OK {0} ", rv.ToString());
        }


        public void LoadMe(IDBMSProvider provider, string key)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("select ");
            sb.Append("user_key, user_logon_name, user_fullname, dt_last_change, etl_job_key, user_type, logon_name_type ");
            sb.Append("from user_dim where logon_name_type = '{0}' ");

            // Quotes are doubled for the SQL literal. A null key formats as empty.
            IDataReader dr = provider.Select(String.Format(sb.ToString(), key == null ? null : key.Replace("'", "''")));

            // Uses the first row found. No row leaves the fields unchanged.
            if (dr.Read())
            {
                this.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["user_key"]));
                this.UserLogonName = this._dbUtil.GetStringOrDef(dr["user_logon_name"]);
                this.UserFullname = this._dbUtil.GetStringOrDef(dr["user_fullname"]);
                this.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                this.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
                this.UserType = this._dbUtil.GetIntOrDef(dr["user_type"]);
                this.LogonNameType = this._dbUtil.GetStringOrDef(dr["logon_name_type"]);
            }
            dr.Close();
            dr.Dispose();
        }

        public bool IsNewerThan(ISCDim scDim)
        {
            // Returns false on equal times.
            return this.DtLastChange > scDim.GetLastChangeDt();

        }

        public DateTime GetLastChangeDt()
        {
            return this.DtLastChange;
        }


        /// <summary>
        /// Sets LogonNameType and returns this instance. With a logon name limit of 5, operator01
        /// with user type 2 becomes opera_2, which is then checked against the logon_name_type
        /// limit.
        /// </summary>
        public object ComposeKey(IDBMSProvider provider)
        {
            // A logon name equal to DBDataUtil's default for empty input yields the default key
            // without reading limits.
            if (this.UserLogonName != this._dbUtil.GetStringOrDef(""))
            {
                if (this._restrictionsRegistry == null)
                {
                    this._restrictionsRegistry = new FieldsRestrictionsRegistry(provider);
                }

                Dictionary<string, int> restrictions = this._restrictionsRegistry.GetTextLimitationsForTable(this.GetTableName());

                // Only the logon name is trimmed before joining. The user type is appended in
                // full.
                int classIdMax = restrictions["user_logon_name"];
                string classIdFinal = classIdMax < this.UserLogonName.Length ? this.UserLogonName.Substring(0, classIdMax) : this.UserLogonName;

                // The integer UserType is converted to text by string concatenation.
                this.LogonNameType = classIdFinal + "_" + this.UserType;


                int classIdVersionMax = restrictions["logon_name_type"];
                // The final cut can remove the type suffix if the trimmed name already fills the
                // column.
                this.LogonNameType = classIdVersionMax < this.LogonNameType.Length ? this.LogonNameType.Substring(0, classIdVersionMax) : this.LogonNameType;

            }
            else
            {
                this.LogonNameType = _dbUtil.GetStringOrDef("");

            }
            return this;
        }
    }
}
