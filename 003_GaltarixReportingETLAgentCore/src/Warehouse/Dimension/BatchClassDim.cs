/*
 * Adds slowly changing dimension handling to the batch_class_dim row class. LoadSCDRegistry reads
 * every row except key -1 into a static dictionary keyed by batch_class, which all instances
 * share. UpdateSCD then writes each loaded entry back, with an extra condition so a stored row
 * changes only when the entry's dt_last_change is later. LoadSCDRegistry has to run before
 * UpdateSCD, which iterates that dictionary and would meet null otherwise. LoadMe fills the
 * current instance from the row matching one batch_class value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    // SCD Implementation
    internal class BatchClassDim : BatchClassDimBase, ISCDim
    {

        DBDataUtil _dbUtil = new DBDataUtil();

        ILogger _logger = LogRegistry.LoggerInstance;
        
        /// <summary>
        /// Static, so a load through any instance replaces the registry seen by all of them.
        /// </summary>
        private static IDictionary<string, ISCDim> _registry;

        public IDictionary<string, ISCDim> GetSCDRegistry()
        {
            return (_registry);
        }

        public void LoadSCDRegistry(IDBMSProvider provider)
        {
            _logger.LogInfo(GetType(), "Loading SCD {0} ", GetType().Name);

            // A new dictionary replaces any earlier load instead of merging into it.
            _registry = new Dictionary<string, ISCDim>();
            StringBuilder select = new StringBuilder();
            select.Append("select ");
            select.Append("batch_class_key, batch_class, batch_class_descr, dt_last_change, etl_job_key, product_key ");
            select.Append("from batch_class_dim where batch_class_key != -1 ");
            IDataReader reader = provider.Select(select.ToString());
            int i = 0;
            while (reader.Read())
            {
                var scDim = new BatchClassDim();
                
                scDim.SetKeyValue(_dbUtil.GetKeyOrDef(reader["batch_class_key"]));
                scDim.BatchClass = _dbUtil.GetStringOrDef(reader["batch_class"]);
                scDim.BatchClassDescr = _dbUtil.GetStringOrDef(reader["batch_class_descr"]);
                scDim.DtLastChange = _dbUtil.GetDateOrDef(reader["dt_last_change"]);
                scDim.EtlJobKey = _dbUtil.GetIntOrDef(reader["etl_job_key"]);
                scDim.ProductKey = _dbUtil.GetIntOrDef(reader["product_key"]);

                
                // Dictionary.Add throws on a repeated key, so two rows with the same batch_class
                // stop the load.
                _registry.Add(scDim.BatchClass, scDim);
                i++;
            }
            reader.Close();
            _logger.LogInfo(GetType(), "Load OK {0} ", i.ToString());
        }

        public void UpdateSCD(IDBMSProvider provider)
        {
            _logger.LogInfo(GetType(), "Updating SCD {0} ", GetType().Name);
            int j = 0;
            foreach (KeyValuePair<string, ISCDim> item in _registry)
            {
                // parameters
                ISCDim scDim = item.Value;
                IDimension dim = ((IDimension)scDim);
                // get parameters array
                IDataParameter[] paramArray = dim.GetUpdateParameters(provider);
                // get sql statement with tmp update parameters
                var sb = new StringBuilder(dim.GetUpdateString(provider, paramArray));
                // additional sql where clause for scd updates (this version is newer than existing record)
                sb.Append(" and ");
                // Reuses the dt_last_change parameter already in paramArray; it is there because
                // loading assigns DtLastChange, which raises its flag.
                sb.Append(provider.FormatParamPlaceHolder("dt_last_change"));
                sb.Append(" > dt_last_change ");
                // Sums affected-row counts, so the logged total is rows actually changed, not
                // entries visited.
                j += provider.ExecuteNonQuery(sb.ToString(), paramArray);
            }
            _logger.LogInfo(GetType(), "Updating OK {0} ", j.ToString());
        }
        
        public void LoadMe(IDBMSProvider provider, string key)
        {
            var select = new StringBuilder();
            select.Append("select ");
            select.Append("batch_class_key, batch_class, batch_class_descr, dt_last_change, etl_job_key, product_key ");
            select.Append("from batch_class_dim where batch_class = '{0}' ");
            // Single quotes in the key are doubled so it stays one SQL string literal, and null
            // becomes the empty string. When no row matches, the instance keeps its current
            // values.
            IDataReader reader = provider.Select(string.Format(select.ToString(), (key ?? string.Empty).Replace("'", "''")));
            if (reader.Read())
            {
                SetKeyValue(_dbUtil.GetKeyOrDef(reader["batch_class_key"]));
                BatchClass = _dbUtil.GetStringOrDef(reader["batch_class"]);
                BatchClassDescr = _dbUtil.GetStringOrDef(reader["batch_class_descr"]);
                DtLastChange = _dbUtil.GetDateOrDef(reader["dt_last_change"]);
                EtlJobKey = _dbUtil.GetIntOrDef(reader["etl_job_key"]);
                ProductKey = _dbUtil.GetIntOrDef(reader["product_key"]);
            }
            reader.Close();
            reader.Dispose();

        }

        /// <summary>
        /// Strictly later only: equal timestamps return false.
        /// </summary>
        public Boolean IsNewerThan(ISCDim scDim)
        {
            if (this.DtLastChange > scDim.GetLastChangeDt())
            {
                return (true);
            }
            return (false);
        }

        public System.DateTime GetLastChangeDt()
        {
            return (this.DtLastChange);
        }
    }
}
