/*
 * Caches rows of ta_classif_group_dim in a static dictionary keyed by the combined id-version
 * column, then writes them back with updates that only apply newer change times. ComposeKey builds
 * that combined value from the group id and version, each trimmed to column widths read through
 * FieldsRestrictionsRegistry. LoadSCDRegistry must run before GetSCDRegistry or UpdateSCD, because
 * the dictionary stays null until then. LoadMe fills the current instance from a row matched on
 * classification_group_id, not on the combined value.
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
    internal class TaClassificationGroupDim : TaClassificationGroupDimBase, ISCDim, IComposedKeyDim
    {
        
        /// <summary>
        /// Shared by all instances. Each LoadSCDRegistry call swaps in a new dictionary.
        /// </summary>
        private static IDictionary<string, ISCDim> _registry;
        DBDataUtil _dbUtil = new DBDataUtil();
        ILogger _logger = LogRegistry.LoggerInstance;
        /// <summary>
        /// Built on the first ComposeKey call with a non-default id, then reused by this instance
        /// only.
        /// </summary>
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
            sb.Append("classification_group_key, classification_group_name, classification_group_id, classification_group_version, classification_group_id_vers, classif_group_cat_key, dt_last_change, etl_job_key ");
            // The row with key -1 is not cached.
            sb.Append("from ta_classif_group_dim where classification_group_key != -1 ");

            IDataReader dr = provider.Select(sb.ToString());
            int i = 0;
            while(dr.Read())
	        {
                TaClassificationGroupDim dim = new TaClassificationGroupDim();

                dim.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["classification_group_key"]));
                dim.ClassificationGroupName = this._dbUtil.GetStringOrDef(dr["classification_group_name"]);
                dim.ClassificationGroupId = this._dbUtil.GetStringOrDef(dr["classification_group_id"]);
                dim.ClassificationGroupVersion = this._dbUtil.GetStringOrDef(dr["classification_group_version"]);
                dim.ClassificationGroupIdVersion = this._dbUtil.GetStringOrDef(dr["classification_group_id_vers"]);
                dim.ClassificationGroupCategoryKey = this._dbUtil.GetIntOrDef(dr["classif_group_cat_key"]);
                dim.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                dim.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
                // Keyed by the stored combined id-version. A duplicate value in the table makes
                // Add throw and stops the load.
                _registry.Add(dim.ClassificationGroupIdVersion, dim);
                i++;
	        }
            dr.Close();
            _logger.LogInfo(this.GetType(), "Load OK {0} ", i.ToString());
        }

        public void UpdateSCD(IDBMSProvider provider)
        {
            _logger.LogInfo(this.GetType(), "Updating SCD {0} ", this.GetType().Name);
            int rv = 0;
            
            // Runs one guarded update per cached row. rv counts only the rows the database
            // actually changed.
            foreach (KeyValuePair<string, ISCDim> kvp in _registry)
            {
                ISCDim scDim = kvp.Value;
                IDimension scDimA = scDim as IDimension;
                IDataParameter[] parameters = scDimA.GetUpdateParameters(provider);
                StringBuilder sb = new StringBuilder(scDimA.GetUpdateString(provider, parameters)); //take the same parameters/string
                sb.Append(" and ");
                // The row is updated only when the cached dt_last_change is later than the stored
                // one. The condition reuses the dt_last_change parameter already in the array.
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
            sb.Append("classification_group_key, classification_group_name, classification_group_id, classification_group_version, classification_group_id_vers, classif_group_cat_key, dt_last_change, etl_job_key ");
            sb.Append("from ta_classif_group_dim where classification_group_id = '{0}' ");

            // Quotes are doubled for the SQL literal. A null key formats as an empty string.
            IDataReader dr = provider.Select(String.Format(sb.ToString(), key == null ? null : key.Replace("'", "''")));

            // Only the first match is used. No match leaves the instance unchanged.
            if (dr.Read())
            {
                this.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["classification_group_key"]));
                this.ClassificationGroupName = this._dbUtil.GetStringOrDef(dr["classification_group_name"]);
                this.ClassificationGroupId = this._dbUtil.GetStringOrDef(dr["classification_group_id"]);
                this.ClassificationGroupVersion = this._dbUtil.GetStringOrDef(dr["classification_group_version"]);
                this.ClassificationGroupIdVersion = this._dbUtil.GetStringOrDef(dr["classification_group_id_vers"]);
                this.ClassificationGroupCategoryKey = this._dbUtil.GetIntOrDef(dr["classif_group_cat_key"]);
                this.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                this.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
            }
            dr.Close();
            dr.Dispose();
        }

        public bool IsNewerThan(ISCDim scDim)
        {
            // Equal times count as not newer.
            return this.DtLastChange > scDim.GetLastChangeDt();

        }

        public DateTime GetLastChangeDt()
        {
            return this.DtLastChange;
        }


        /// <summary>
        /// Sets ClassificationGroupIdVersion and returns this same instance as the key. Take limits
        /// of 5, 10 and 8. Id ABCDEFGH becomes ABCDE, version 2.0 stays, and the join ABCDE_2.0 has
        /// 9 characters, so it is cut to ABCDE_2.
        /// </summary>
        public object ComposeKey(IDBMSProvider provider)
        {
            // If the id equals DBDataUtil's default for an empty input, the combined value gets
            // that same default and no limits are read.
            if (this.ClassificationGroupId != this._dbUtil.GetStringOrDef(""))
            {
                if (this._restrictionsRegistry == null)
                {
                    this._restrictionsRegistry = new FieldsRestrictionsRegistry(provider);
                }

                // Limits are looked up by column name. A column missing from the result makes the
                // indexer throw KeyNotFoundException.
                Dictionary<string, int> restrictions = this._restrictionsRegistry.GetTextLimitationsForTable(this.GetTableName());

                int classificationGroupIdMax = restrictions["classification_group_id"];
                // Each part is cut only when longer than its own limit, so the joined value can
                // still exceed the combined column.
                string classificationGroupIdFinal = classificationGroupIdMax < this.ClassificationGroupId.Length ? this.ClassificationGroupId.Substring(0, classificationGroupIdMax) : this.ClassificationGroupId;


                int classificationVersionMax = restrictions["classification_group_version"];
                string classificationVersionFinal = classificationVersionMax < this.ClassificationGroupVersion.Length ? this.ClassificationGroupVersion.Substring(0, classificationVersionMax) : this.ClassificationGroupVersion;

                ClassificationGroupIdVersion = classificationGroupIdFinal + "_" + classificationVersionFinal;

                int classificationGroupIdVersionMax = restrictions["classification_group_id_vers"];
                // The final cut keeps the value within classification_group_id_vers. A long id can
                // push the version part out entirely.
                this.ClassificationGroupIdVersion = classificationGroupIdVersionMax < this.ClassificationGroupIdVersion.Length ? this.ClassificationGroupIdVersion.Substring(0, classificationGroupIdVersionMax) : this.ClassificationGroupIdVersion;

            }
            else
            {
                this.ClassificationGroupIdVersion = _dbUtil.GetStringOrDef("");

            }
            return this;
        }
    }
}
