/*
 * Wraps another load task. LoadData passes through unchanged. UpdateData first sets is_dupl = 1 on
 * temp rows whose batch_edit_id is already in batch_edit, logs the count, and then delegates to
 * the wrapped update.
 */
using System;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    class LoadBatchEditEx: ILoadDataTask
    {
        ILoadDataTask _loadBatchEditTask;
        private ILogger _logger = LogRegistry.LoggerInstance;
        public LoadBatchEditEx(ILoadDataTask loadBatchEditTask)
        {
            _loadBatchEditTask = loadBatchEditTask;
        }
        public int LoadData(IDBMSProvider dataProvider, DataTable table)
        {
            return _loadBatchEditTask.LoadData(dataProvider, table);
        }

        /// <summary>
        /// Delegation has to come last. A child task that merges is_dupl from its parent's temp
        /// table, as the field-action task does, only sees these marks after this statement has
        /// run.
        /// </summary>
        public int UpdateData(IDBMSProvider dataProvider, System.Data.DataTable table, string parentTable)
        {
            string sourceTableName = dataProvider.GetTempTableName(table.TableName);
            StringBuilder sb = new StringBuilder();
            sb.Append("update {0} set is_dupl = 1 where batch_edit_id in ");
            sb.Append("(select batch_edit_id from batch_edit where {0}.batch_edit_id = batch_edit.batch_edit_id)");
            int nDups = dataProvider.ExecuteNonQuery(String.Format(sb.ToString(), sourceTableName));
            if (nDups > 0)
            {
                ILogger loggerEx = LogRegistry.LoggerInstanceEx;
                loggerEx.LogWarning(GetType(), "{0} batch edit actions, that have already been processed. These records will be discarded.", nDups.ToString(), 1101);
            }

            return _loadBatchEditTask.UpdateData(dataProvider, table, parentTable);
        }
    }
}
