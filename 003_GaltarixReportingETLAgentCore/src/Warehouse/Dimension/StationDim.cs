/*
 * Caches and writes back the station dimension as a slowly changing dimension, and builds its
 * composed text key. LoadSCDRegistry fills a static cache of StationDim rows keyed by
 * station_name_site_id. UpdateSCD writes each cached row back only where its last-change date is
 * later than the stored one. LoadMe fills the current instance from one row. ComposeKey derives
 * station_name_site_id from StationName and SiteId, cut to the warehouse column lengths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.Common.Logging;


namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class StationDim : Base.StationDimBase, ISCDim, IComposedKeyDim
    {
        #region Members

        /// <summary>
        /// Static, so all StationDim instances share one cache. It stays null until LoadSCDRegistry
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
            // station_name_site_id makes Add throw.
            _registry = new Dictionary<string, ISCDim>();
            StringBuilder querySB = new StringBuilder();
            querySB.Append("select ");
            querySB.Append("station_key, station_name, site_id, station_name_site_id, site_name, dt_last_change, etl_job_key ");
            querySB.Append("from station_dim where station_key != -1 ");
            IDataReader dr = provider.Select(querySB.ToString());
            int cnt = 0;
            while (dr.Read())
            {

                StationDim station = new StationDim();
                station.SetKeyValue(_dbUtil.GetKeyOrDef(dr["station_key"]));
                station.StationName = _dbUtil.GetStringOrDef(dr["station_name"]);
                station.SiteId = _dbUtil.GetIntOrDef(dr["site_id"]);
                station.SiteName = _dbUtil.GetStringOrDef(dr["site_name"]);
                station.StationNameSiteId = _dbUtil.GetStringOrDef(dr["station_name_site_id"]);
                station.DtLastChange = _dbUtil.GetDateOrDef(dr["dt_last_change"]);
                station.EtlJobKey = _dbUtil.GetIntOrDef(dr["etl_job_key"]);

                _registry.Add(station.StationNameSiteId, station);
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
            querySB.Append("station_key, station_name, site_id, station_name_site_id, site_name, dt_last_change, etl_job_key ");
            querySB.Append("from station_dim where station_name_site_id = '{0}' ");
            // Single quotes are doubled to keep the key inside the SQL literal, and a null key
            // formats as an empty literal. When no row matches, the instance keeps its current
            // values; only the first matching row is read.
            IDataReader dr = provider.Select(String.Format(querySB.ToString(), key == null ? null : key.Replace("'", "''")));


            if (dr.Read())
            {
                SetKeyValue(_dbUtil.GetKeyOrDef(dr["station_key"]));
                StationName = _dbUtil.GetStringOrDef(dr["station_name"]);
                SiteId = _dbUtil.GetIntOrDef(dr["site_id"]);
                SiteName = _dbUtil.GetStringOrDef(dr["site_name"]);
                StationNameSiteId = _dbUtil.GetStringOrDef(dr["station_name_site_id"]);
                DtLastChange = _dbUtil.GetDateOrDef(dr["dt_last_change"]);
                EtlJobKey = _dbUtil.GetIntOrDef(dr["etl_job_key"]);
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
            // An empty-default StationName leaves that same default as the composed key.
            if (this.StationName != _dbUtil.GetStringOrDef(""))
            {

                ////////////////////////////////////////////////////
                // fill composed key to appropriate length //
                ////////////////////////////////////////////////////

                if (_restrictionsRegistry == null)
                {
                    _restrictionsRegistry = new FieldsRestrictionsRegistry(provider);
                }
                Dictionary<String, int> registry = _restrictionsRegistry.GetTextLimitationsForTable(GetTableName());
                // Indexing throws KeyNotFoundException if the limits have no station_name entry.
                int modIdLength = registry["station_name"];

                String verifiedTruncModId = modIdLength < this.StationName.Length ? this.StationName.Substring(0, modIdLength) : this.StationName;

                // Example: StationName 'SCANNER01' with a station_name limit of 7 becomes
                // 'SCANNER'. SiteId 12 then gives 'SCANNER_12', and a station_name_site_id limit
                // of 9 cuts it to 'SCANNER_1'.
                this.StationNameSiteId = verifiedTruncModId + "_" + this.SiteId;

                int modIdTypeLength = registry["station_name_site_id"];
                this.StationNameSiteId =
                  modIdTypeLength < this.StationNameSiteId.Length ? this.StationNameSiteId.Substring(0, modIdTypeLength) : this.StationNameSiteId;
            }
            else
                this.StationNameSiteId = _dbUtil.GetStringOrDef("");

            // Returns the same instance with StationNameSiteId set.
            return this;
        }
        #endregion
    }
}
