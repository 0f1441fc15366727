/*
 * Wraps another load task. Loading passes straight through. Updating first flags temp-table rows
 * whose admin_action_id already exists in admin_action, logs how many there are, and then runs the
 * wrapped task's update.
 */
using System;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    class LoadAdminActionEx: ILoadDataTask
    {
        ILoadDataTask _loadAdminActionTask;
        private ILogger _logger = LogRegistry.LoggerInstance;
        public LoadAdminActionEx(ILoadDataTask loadAdminActionTask)
        {
            _loadAdminActionTask = loadAdminActionTask;
        }
        public int LoadData(IDBMSProvider dataProvider, DataTable table)
        {
            return _loadAdminActionTask.LoadData(dataProvider, table);
        }

        /// <summary>
        /// The flagging runs before the wrapped UpdateData so the is_dupl marks are in place when
        /// it runs. Example: if ExecuteNonQuery returns 3, warning 1101 reports 3 already-processed
        /// admin actions; if it returns 0, nothing is logged.
        /// </summary>
        public int UpdateData(IDBMSProvider dataProvider, System.Data.DataTable table, string parentTable)
        {
            string sourceTableName = dataProvider.GetTempTableName(table.TableName);
            StringBuilder sb = new StringBuilder();
            sb.Append("update {0} set is_dupl = 1 where admin_action_id in ");
            sb.Append("(select admin_action_id from admin_action where {0}.admin_action_id = admin_action.admin_action_id)");
            int nDups = dataProvider.ExecuteNonQuery(String.Format(sb.ToString(), sourceTableName));
            if (nDups > 0)
            {
                ILogger loggerEx = LogRegistry.LoggerInstanceEx;
                loggerEx.LogWarning(GetType(), "{0} batch admin actions, that have already been processed. These records will be discarded.", nDups.ToString(), 1101);
            }

            return _loadAdminActionTask.UpdateData(dataProvider,table, parentTable);
        }
    }
}
