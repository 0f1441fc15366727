/*
 * Caches rows of tsf_class_dim in a static dictionary keyed by class_group_version, then writes
 * them back with updates that only apply newer change times. ComposeKey builds that key from three
 * fields: the class, the document group name and the document group version. Each is trimmed to
 * its column width from FieldsRestrictionsRegistry before joining. LoadSCDRegistry has to run
 * before GetSCDRegistry or UpdateSCD, because the dictionary is null until then. LoadMe fills the
 * current instance from a row matched on tsf_class alone.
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
    internal class TsfClassDim : TsfClassDimBase, ISCDim, IComposedKeyDim
    {

        /// <summary>
        /// Static and shared by every instance. Each load replaces it.
        /// </summary>
        private static IDictionary<string, ISCDim> _registry;

        DBDataUtil _dbUtil = new DBDataUtil();
        ILogger _logger = LogRegistry.LoggerInstance;
        /// <summary>
        /// Filled on the first ComposeKey call with a non-default class and reused afterwards.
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
            sb.Append("tsf_class_key, tsf_class, etl_job_key, product_key, dt_last_change, ta_document_type_id, ta_document_group_name, ta_document_group_version, ta_document_group_id, ta_document_group_cat_key, class_group_version ");
            // The row with key -1 is kept out of the cache.
            sb.Append("from tsf_class_dim where tsf_class_key != -1 ");

            IDataReader dr = provider.Select(sb.ToString());
            int i = 0;
            while (dr.Read())
            {
                TsfClassDim dim = new TsfClassDim();

                dim.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["tsf_class_key"]));
                dim.TsfClass = this._dbUtil.GetStringOrDef(dr["tsf_class"]);
                dim.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
                dim.ProductKey = this._dbUtil.GetIntOrDef(dr["product_key"]);
                dim.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                dim.TaDocumentTypeId = this._dbUtil.GetStringOrDef(dr["ta_document_type_id"]);
                dim.TaDocumentGroupName = this._dbUtil.GetStringOrDef(dr["ta_document_group_name"]);
                dim.TaDocumentGroupVersion = this._dbUtil.GetStringOrDef(dr["ta_document_group_version"]);
                dim.TaDocumentGroupId = this._dbUtil.GetStringOrDef(dr["ta_document_group_id"]);
                dim.TaDocumentGroupCategoryKey = this._dbUtil.GetIntOrDef(dr["ta_document_group_cat_key"]);
                dim.ClassGroupVersion = this._dbUtil.GetStringOrDef(dr["class_group_version"]);
                // Keyed by the stored class_group_version. A repeated value makes Add throw, which
                // ends the load.
                _registry.Add(dim.ClassGroupVersion, dim);
                i++;
            }
            dr.Close();
            _logger.LogInfo(this.GetType(), "Load OK {0} ", i.ToString());
        }

        public void UpdateSCD(IDBMSProvider provider)
        {
            _logger.LogInfo(this.GetType(), "Updating SCD {0} ", this.GetType().Name);
            int rv = 0;

            // One update per cached row. rv reports the total rows the database changed.
            foreach (KeyValuePair<string, ISCDim> kvp in _registry)
            {
                ISCDim scDim = kvp.Value;
                IDimension scDimA = scDim as IDimension;
                IDataParameter[] parameters = scDimA.GetUpdateParameters(provider);
                StringBuilder sb = new StringBuilder(scDimA.GetUpdateString(provider, parameters)); //take the same parameters/string
                sb.Append(" and ");
                // The appended condition skips rows whose stored dt_last_change is equal or later,
                // reusing the dt_last_change parameter from the array.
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
            sb.Append("tsf_class_key, tsf_class, etl_job_key, product_key, dt_last_change, ta_document_type_id, ta_document_group_name, ta_document_group_version, ta_document_group_id, ta_document_group_cat_key, class_group_version ");
            sb.Append("from tsf_class_dim where tsf_class = '{0}' ");

            // Quotes in the key are doubled for the literal. A null key formats as empty.
            IDataReader dr = provider.Select(String.Format(sb.ToString(), key == null ? null : key.Replace("'", "''")));

            // Reads the first match only. Without a match the instance is left as it was.
            if (dr.Read())
            {
                this.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["tsf_class_key"]));
                this.TsfClass = this._dbUtil.GetStringOrDef(dr["tsf_class"]);
                this.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
                this.ProductKey = this._dbUtil.GetIntOrDef(dr["product_key"]);
                this.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                this.TaDocumentTypeId = this._dbUtil.GetStringOrDef(dr["ta_document_type_id"]);
                this.TaDocumentGroupName = this._dbUtil.GetStringOrDef(dr["ta_document_group_name"]);
                this.TaDocumentGroupVersion = this._dbUtil.GetStringOrDef(dr["ta_document_group_version"]);
                this.TaDocumentGroupId = this._dbUtil.GetStringOrDef(dr["ta_document_group_id"]);
                this.TaDocumentGroupCategoryKey = this._dbUtil.GetIntOrDef(dr["ta_document_group_cat_key"]);
                this.ClassGroupVersion = this._dbUtil.GetStringOrDef(dr["class_group_version"]);
            }
            dr.Close();
            dr.Dispose();
        }

        public bool IsNewerThan(ISCDim scDim)
        {
            // Equal change times are not newer.
            return this.DtLastChange > scDim.GetLastChangeDt();

        }

        public DateTime GetLastChangeDt()
        {
            return this.DtLastChange;
        }


        /// <summary>
        /// Sets ClassGroupVersion and returns this instance. Take limits 4, 20, 5 and 10. INVOICE
        /// becomes INVO, and Finance and 1 stay. The join INVO_Finance_1 is cut to INVO_Finan.
        /// </summary>
        public object ComposeKey(IDBMSProvider provider)
        {
            // Only TsfClass is tested. If it equals DBDataUtil's default for empty input, the key
            // gets that default too.
            if (this.TsfClass != this._dbUtil.GetStringOrDef(""))
            {
                if (this._restrictionsRegistry == null)
                {
                    this._restrictionsRegistry = new FieldsRestrictionsRegistry(provider);
                }

                // Limits are indexed by column name. An absent column throws KeyNotFoundException.
                Dictionary<string, int> restrictions = this._restrictionsRegistry.GetTextLimitationsForTable(this.GetTableName());

                int tsfClassMax = restrictions["tsf_class"];
                string tsfClassFinal = tsfClassMax < this.TsfClass.Length ? this.TsfClass.Substring(0, tsfClassMax) : this.TsfClass;


                int taDocumentGroupNameMax = restrictions["ta_document_group_name"];
                string taDocumentGroupNameFinal = taDocumentGroupNameMax < this.TaDocumentGroupName.Length ? this.TaDocumentGroupName.Substring(0, taDocumentGroupNameMax) : this.TaDocumentGroupName;

                int taDocumentGroupVersionMax = restrictions["ta_document_group_version"];
                string _taDocumentGroupVersionFinal = taDocumentGroupVersionMax < this.TaDocumentGroupVersion.Length ? this.TaDocumentGroupVersion.Substring(0, taDocumentGroupVersionMax) : this.TaDocumentGroupVersion;

                // Separators are always added, so an empty group name still gives two underscores
                // in a row, as in INVO__1.
                this.ClassGroupVersion = tsfClassFinal + "_" + taDocumentGroupNameFinal + "_" + _taDocumentGroupVersionFinal;

                int classGroupVersionMax = restrictions["class_group_version"];
                // The last cut to the class_group_version width can drop the group name and
                // version parts.
                this.ClassGroupVersion = classGroupVersionMax < this.ClassGroupVersion.Length ? this.ClassGroupVersion.Substring(0, classGroupVersionMax) : this.ClassGroupVersion;

            }
            else
            {
                this.ClassGroupVersion = _dbUtil.GetStringOrDef("");

            }
            return this;
        }
    }
}
