/*
 * Wraps another load task for batch-action rows and adds a duplicate check ahead of its update
 * step. LoadData is passed straight through. UpdateData first flags temp-table rows whose
 * kc_batch_action_id already exists in kc_batch_action, logs a warning with the flagged count, and
 * only then calls the wrapped UpdateData. Because of that order, the flags are already set in the
 * temp table when the wrapped task reads it.
 */
using System;
using System.Text;

using System.Data;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    internal class LoadKcBatchActionEx : ILoadDataTask
    {
        private ILoadDataTask _loadKcBatchActionTask;
        private ILogger _logger = LogRegistry.LoggerInstance;

        public LoadKcBatchActionEx(ILoadDataTask loadKcBatchActionTask)
        {
            _loadKcBatchActionTask = loadKcBatchActionTask;
        }


        public int LoadData(IDBMSProvider dataProvider, DataTable table)
        {
            return _loadKcBatchActionTask.LoadData(dataProvider, table);
        }


        public int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable)
        {
            string tempTable = dataProvider.GetTempTableName(table.TableName);

            // mark duplicates
            StringBuilder query = new StringBuilder();
            // {0} appears twice, and String.Format fills both with the temp table name, so the
            // subquery is correlated on that table's id. The warning is logged only when the
            // update affects at least one row. The method returns the wrapped task's count, not
            // the flagged count.
            query.Append("update {0} set is_dupl = 1 where kc_batch_action_id in ");
            query.Append("(select kc_batch_action_id from kc_batch_action where {0}.kc_batch_action_id = kc_batch_action.kc_batch_action_id)");

            int count = dataProvider.ExecuteNonQuery(String.Format(query.ToString(), tempTable));
            if (count > 0)
            {
                ILogger logger = LogRegistry.LoggerInstanceEx;
                logger.LogWarning(GetType(), "{0} batch sessions arrived, that have already been processed. " +
                    "These records will be discarded.", count.ToString(), 1101);
            }

            return _loadKcBatchActionTask.UpdateData(dataProvider, table, parentTable);
        }
    }
}
