/*
 * Caches and writes back the mod dimension as a slowly changing dimension, and builds its composed
 * text key. LoadSCDRegistry fills a static cache of ModDim rows keyed by mod_id_type. UpdateSCD
 * then writes each cached row back only where its last-change date is later than the stored one.
 * LoadMe fills the current instance from one row. ComposeKey derives mod_id_type from ModId,
 * ModType and ProductKey, cut to the warehouse column lengths.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.Common.Logging;



namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class ModDim : Base.ModDimBase, ISCDim, IComposedKeyDim
    {
        #region Memebers
        /// <summary>
        /// Static, so all ModDim instances share one cache. It stays null until LoadSCDRegistry
        /// runs, and UpdateSCD needs it set.
        /// </summary>
        private static IDictionary<String, ISCDim> _registry;
        private DBDataUtil _dbUtil = new DBDataUtil();
        private ILogger _logger = LogRegistry.LoggerInstance;

        /// <summary>
        /// Created on the first ComposeKey call and kept for later calls on the same instance.
        /// </summary>
        private FieldsRestrictionsRegistry _restrictionsRegistry;
        #endregion


        #region ISCDim

        public IDictionary<String, ISCDim> GetSCDRegistry()
        {
            return _registry;
        }

        public void LoadSCDRegistry(IDBMSProvider provider)
        {

            _logger.LogInfo(GetType(), "Loading SCD {0} ", GetType().Name);
            // Each load replaces the whole cache. Rows with key -1 are skipped, and a repeated
            // mod_id_type makes Add throw.
            _registry = new Dictionary<string, ISCDim>();
            StringBuilder querySB = new StringBuilder();
            querySB.Append("select ");
            querySB.Append("mod_key, mod_id_type, mod_type, mod_name, mod_id, dt_last_change, etl_job_key, product_key ");
            querySB.Append("from mod_dim where mod_key != -1 ");
            IDataReader dr = provider.Select(querySB.ToString());
            int cnt = 0;
            while (dr.Read())
            {

                ModDim mod = new ModDim();
                mod.SetKeyValue(_dbUtil.GetKeyOrDef(dr["mod_key"]));
                mod.ModIdType = _dbUtil.GetStringOrDef(dr["mod_id_type"]);
                mod.ModType = _dbUtil.GetIntOrDef(dr["mod_type"]);
                mod.ModName = _dbUtil.GetStringOrDef(dr["mod_name"]);
                mod.ModId = _dbUtil.GetStringOrDef(dr["mod_id"]);
                mod.DtLastChange = _dbUtil.GetDateOrDef(dr["dt_last_change"]);
                mod.EtlJobKey = _dbUtil.GetIntOrDef(dr["etl_job_key"]);
                mod.ProductKey = _dbUtil.GetIntOrDef(dr["product_key"]);

                _registry.Add(mod.ModIdType, mod);
                cnt++;
            }
            dr.Close();
            _logger.LogInfo(GetType(), "Load OK {0} ", cnt.ToString());

        }

        public void UpdateSCD(IDBMSProvider provider)
        {

            _logger.LogInfo(GetType(), "Updating SCD {0} ", GetType().Name);
            int upd = 0;

            foreach (KeyValuePair<String, ISCDim> p in _registry)
            {

                ISCDim temp = p.Value;
                IDimension dim = (IDimension)temp;
                IDataParameter[] parameters = dim.GetUpdateParameters(provider);

                // The date test added here means a row is written only when the cached date is
                // later than the stored dt_last_change. Because the test is joined with 'and', the
                // base update statement has to end in a condition.
                StringBuilder sb = new StringBuilder(dim.GetUpdateString(provider, parameters));
                sb.Append(" and ");
                sb.Append(provider.FormatParamPlaceHolder("dt_last_change"));
                sb.Append(" > dt_last_change ");

                // The affected-row counts are summed only for the log message.
                upd += provider.ExecuteNonQuery(sb.ToString(), parameters);
            }
            _logger.LogInfo(GetType(), "Updating OK {0} ", upd.ToString());
        }

        public void LoadMe(IDBMSProvider provider, String key)
        {
            StringBuilder querySB = new StringBuilder();
            querySB.Append("select ");
            querySB.Append("mod_key, mod_id_type, mod_type, mod_name, mod_id, dt_last_change, etl_job_key, product_key ");
            querySB.Append("from mod_dim where mod_id_type = '{0}' ");
            // Single quotes are doubled to keep the key inside the SQL literal, and a null key
            // formats as an empty literal. When no row matches, the instance keeps its current
            // values; only the first matching row is read.
            IDataReader dr = provider.Select(String.Format(querySB.ToString(), key == null ? null : key.Replace("'", "''")));
            if (dr.Read())
            {
                SetKeyValue(_dbUtil.GetKeyOrDef(dr["mod_key"]));
                ModIdType = _dbUtil.GetStringOrDef(dr["mod_id_type"]);
                ModType = _dbUtil.GetIntOrDef(dr["mod_type"]);
                ModName = _dbUtil.GetStringOrDef(dr["mod_name"]);
                ModId = _dbUtil.GetStringOrDef(dr["mod_id"]);
                DtLastChange = _dbUtil.GetDateOrDef(dr["dt_last_change"]);
                EtlJobKey = _dbUtil.GetIntOrDef(dr["etl_job_key"]);
                ProductKey = _dbUtil.GetIntOrDef(dr["product_key"]);

            }
            dr.Close();
            dr.Dispose();
        }

        public bool IsNewerThan(ISCDim scDim)
        {
            // Strictly later: equal dates give false.
            if (DtLastChange > scDim.GetLastChangeDt())
                return true;
            return false;
        }

        public DateTime GetLastChangeDt()
        {
            return DtLastChange;
        }

        public object ComposeKey(IDBMSProvider provider)
        {
            // A ModId equal to the empty-string default leaves that same default as the key.
            if (this.ModId != _dbUtil.GetStringOrDef(""))
            {

                ////////////////////////////////////////////////////
                // fill composed key to appropriate length //
                ////////////////////////////////////////////////////

                if (_restrictionsRegistry == null)
                {
                    _restrictionsRegistry = new FieldsRestrictionsRegistry(provider);
                }
                Dictionary<String, int> registry = _restrictionsRegistry.GetTextLimitationsForTable(GetTableName());
                // Indexing throws KeyNotFoundException if the limits have no mod_id entry.
                int modIdLength = registry["mod_id"];

                String verifiedTruncModId = modIdLength < this.ModId.Length ? this.ModId.Substring(0, modIdLength) : this.ModId;

                // Example: ModId 'ABCDEFGH' with a mod_id limit of 5 becomes 'ABCDE'. ModType 3
                // and ProductKey 7 then give 'ABCDE_3_7', and a mod_id_type limit of 8 cuts it to
                // 'ABCDE_3_'.
                this.ModIdType = verifiedTruncModId + "_" + this.ModType + "_" + this.ProductKey;

                int modIdTypeLength = registry["mod_id_type"];
                this.ModIdType =
                  modIdTypeLength < this.ModIdType.Length ? this.ModIdType.Substring(0, modIdTypeLength) : this.ModIdType;
            }
            else
                this.ModIdType = _dbUtil.GetStringOrDef("");

            return this;
        }
        #endregion

    }
}
