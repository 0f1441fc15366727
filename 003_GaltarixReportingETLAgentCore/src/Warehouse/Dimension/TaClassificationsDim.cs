/*
 * Caches rows of ta_classifications_dim in a static dictionary keyed by the
 * classification_id_version column, then pushes them back with updates guarded by change time.
 * ComposeKey derives that key from the classification id and version, both trimmed to the column
 * widths given by FieldsRestrictionsRegistry. Call LoadSCDRegistry before GetSCDRegistry or
 * UpdateSCD, because the shared dictionary is null until the first load. LoadMe reads a single row
 * matched on classification_id into the current instance.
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
    internal class TaClassificationsDim  : TaClassificationsDimBase, ISCDim, IComposedKeyDim
    {

        /// <summary>
        /// One dictionary for the whole class, replaced on every load.
        /// </summary>
        private static IDictionary<string, ISCDim> _registry;

        DBDataUtil _dbUtil = new DBDataUtil();
        ILogger _logger = LogRegistry.LoggerInstance;
        /// <summary>
        /// Created lazily by ComposeKey and kept for later calls on this instance.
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
            sb.Append("classification_key, classification_name, classification_id, classification_version, classification_id_version, dt_last_change, etl_job_key ");
            // Excludes the row keyed -1.
            sb.Append("from ta_classifications_dim where classification_key != -1 ");

            IDataReader dr = provider.Select(sb.ToString());
            int i = 0;
            while (dr.Read())
            {
                TaClassificationsDim dim = new TaClassificationsDim();

                dim.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["classification_key"]));
                dim.ClassificationName = this._dbUtil.GetStringOrDef(dr["classification_name"]);
                dim.ClassificationId = this._dbUtil.GetStringOrDef(dr["classification_id"]);
                dim.ClassificationVersion = this._dbUtil.GetStringOrDef(dr["classification_version"]);
                dim.ClassificationIdVersion = this._dbUtil.GetStringOrDef(dr["classification_id_version"]);
                dim.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                dim.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
                // A second row with the same classification_id_version makes Add throw and aborts
                // the load.
                _registry.Add(dim.ClassificationIdVersion, dim);
                i++;
            }
            dr.Close();
            _logger.LogInfo(this.GetType(), "Load OK {0} ", i.ToString());
        }

        public void UpdateSCD(IDBMSProvider provider)
        {
            _logger.LogInfo(this.GetType(), "Updating SCD {0} ", this.GetType().Name);
            int rv = 0;

            // rv adds up rows changed across all cached entries. Rows whose stored date is not
            // older contribute 0.
            foreach (KeyValuePair<string, ISCDim> kvp in _registry)
            {
                ISCDim scDim = kvp.Value;
                IDimension scDimA = scDim as IDimension;
                IDataParameter[] parameters = scDimA.GetUpdateParameters(provider);
                StringBuilder sb = new StringBuilder(scDimA.GetUpdateString(provider, parameters)); //take the same parameters/string
                sb.Append(" and ");
                // Only a strictly later cached dt_last_change overwrites the stored row. The
                // placeholder uses the parameter of that name from the update parameters.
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
            sb.Append("classification_key, classification_name, classification_id, classification_version, classification_id_version, dt_last_change, etl_job_key ");
            sb.Append("from ta_classifications_dim where classification_id = '{0}' ");

            // Doubling quotes keeps a key such as v1's inside the literal as 'v1''s'. A null key
            // becomes an empty match value.
            IDataReader dr = provider.Select(String.Format(sb.ToString(), key == null ? null : key.Replace("'", "''")));

            // First row only. No row means no fields change.
            if (dr.Read())
            {
                this.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["classification_key"]));
                this.ClassificationName = this._dbUtil.GetStringOrDef(dr["classification_name"]);
                this.ClassificationId = this._dbUtil.GetStringOrDef(dr["classification_id"]);
                this.ClassificationVersion = this._dbUtil.GetStringOrDef(dr["classification_version"]);
                this.ClassificationIdVersion = this._dbUtil.GetStringOrDef(dr["classification_id_version"]);
                this.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                this.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
            }
            dr.Close();
            dr.Dispose();
        }

        public bool IsNewerThan(ISCDim scDim)
        {
            // Returns false when both times are equal.
            return this.DtLastChange > scDim.GetLastChangeDt();

        }

        public DateTime GetLastChangeDt()
        {
            return this.DtLastChange;
        }


        /// <summary>
        /// Sets ClassificationIdVersion and returns this instance. With limits 6, 4 and 20, id
        /// CLS-0042 becomes CLS-00, version v3 stays, and the join CLS-00_v3 fits as is.
        /// </summary>
        public object ComposeKey(IDBMSProvider provider)
        {
            // An id equal to DBDataUtil's default for empty input gives a default composite and
            // skips the limit lookup.
            if (this.ClassificationId != this._dbUtil.GetStringOrDef(""))
            {
                if (this._restrictionsRegistry == null)
                {
                    this._restrictionsRegistry = new FieldsRestrictionsRegistry(provider);
                }

                // Column limits come back keyed by column name. A missing name throws
                // KeyNotFoundException.
                Dictionary<string, int> restrictions = this._restrictionsRegistry.GetTextLimitationsForTable(this.GetTableName());

                int classificationIdMax = restrictions["classification_id"];
                string classificationIdFinal = classificationIdMax < this.ClassificationId.Length ? this.ClassificationId.Substring(0, classificationIdMax) : this.ClassificationId;


                int classificationVersionMax = restrictions["classification_version"];
                string classificationVersionFinal = classificationVersionMax < this.ClassificationVersion.Length ? this.ClassificationVersion.Substring(0, classificationVersionMax) : this.ClassificationVersion;

                // Joined with an underscore after each part has been trimmed separately.
                this.ClassificationIdVersion = classificationIdFinal + "_" + classificationVersionFinal;

                int classificationIdVersionMax = restrictions["classification_id_version"];
                // The combined column has its own limit, so the joined value is cut again if it is
                // longer.
                this.ClassificationIdVersion = classificationIdVersionMax < this.ClassificationIdVersion.Length ? this.ClassificationIdVersion.Substring(0, classificationIdVersionMax) : this.ClassificationIdVersion;

            }
            else
            {
                this.ClassificationIdVersion = _dbUtil.GetStringOrDef("");

            }
            return this;
        }
    }
}
