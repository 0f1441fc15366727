/*
 * Caches rows of ta_categories_dim in a static dictionary keyed by category name, then writes them
 * back with updates that only apply newer change times. LoadSCDRegistry must run first. Until then
 * the dictionary is null, so GetSCDRegistry returns null and UpdateSCD throws. Each load replaces
 * the dictionary for every instance of the class. LoadMe fills the current instance from one row
 * matched by name, and IsNewerThan compares rows by their last change time.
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
    internal class TaCategoriesDim : TaCategoriesDimBase, ISCDim
    {
        private DBDataUtil _dbUtil = new DBDataUtil();
        private ILogger _logger = LogRegistry.LoggerInstance;
        /// <summary>
        /// Static, so every TaCategoriesDim instance shares it. Its entries are new instances built
        /// per row, not the instance that loaded them.
        /// </summary>
        private static IDictionary<string, ISCDim> _registry;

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
            sb.Append("category_key, category_id, category_name, dt_last_change, etl_job_key ");
            // The row whose key is -1 is left out of the cache.
            sb.Append("from ta_categories_dim where category_key != -1 ");

            IDataReader dr = provider.Select(sb.ToString());
            int i = 0;
            while (dr.Read())
            {
                TaCategoriesDim dim = new TaCategoriesDim();

                dim.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["category_key"]));
                dim.CategoryName = this._dbUtil.GetStringOrDef(dr["category_name"]);
                dim.CategoryId = this._dbUtil.GetStringOrDef(dr["category_id"]);
                dim.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                dim.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
                // Dictionary.Add throws on a duplicate key, so two rows with the same category
                // name stop the load with an ArgumentException.
                _registry.Add(dim.CategoryName, dim);
                i++;
            }
            dr.Close();
            _logger.LogInfo(this.GetType(), "Load OK {0} ", i.ToString());
        }

        public void UpdateSCD(IDBMSProvider provider)
        {
            _logger.LogInfo(this.GetType(), "Updating SCD {0} ", this.GetType().Name);
            int rv = 0;

            // Each cached row gets its own update statement. rv sums the counts the database
            // reports, so it shows rows actually changed, not rows tried.
            foreach (KeyValuePair<string, ISCDim> kvp in _registry)
            {
                ISCDim scDim = kvp.Value;
                IDimension scDimA = scDim as IDimension;
                IDataParameter[] parameters = scDimA.GetUpdateParameters(provider);
                StringBuilder sb = new StringBuilder(scDimA.GetUpdateString(provider, parameters)); //take the same parameters/string
                sb.Append(" and ");
                // The extra condition lets the update touch a stored row only when the cached
                // dt_last_change is later. An equal or older value leaves the row alone. The
                // placeholder binds to the dt_last_change parameter expected in the same array.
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
            sb.Append("category_key, category_name, category_id, dt_last_change, etl_job_key ");
            sb.Append("from ta_categories_dim where category_name = '{0}' ");

            // Single quotes are doubled so the key fits in the quoted literal, so Tax's becomes
            // 'Tax''s'. A null key formats as nothing, giving category_name = ''.
            IDataReader dr = provider.Select(String.Format(sb.ToString(), key == null ? null : key.Replace("'", "''")));

            // Only the first matching row is read. With no match the instance keeps its previous
            // values.
            if (dr.Read())
            {
                this.SetKeyValue(this._dbUtil.GetKeyOrDef(dr["category_key"]));
                this.CategoryName = this._dbUtil.GetStringOrDef(dr["category_name"]);
                this.CategoryId = this._dbUtil.GetStringOrDef(dr["category_id"]);
                this.DtLastChange = this._dbUtil.GetDateOrDef(dr["dt_last_change"]);
                this.EtlJobKey = this._dbUtil.GetIntOrDef(dr["etl_job_key"]);
            }
            dr.Close();
            dr.Dispose();
        }

        public bool IsNewerThan(ISCDim scDim)
        {
            // Strictly later: equal times return false.
            return this.DtLastChange > scDim.GetLastChangeDt();

        }

        public DateTime GetLastChangeDt()
        {
            return this.DtLastChange;
        }
    }
}
