/*
 * Deletes processed staging data older than a configurable number of days by running a fixed list
 * of stored procedures against the staging database. The cut-off is computed once from the
 * database server's clock. Each procedure is then called repeatedly with a batch size, the cut-off
 * and an output row count, one committed unit of work per call, until it reports zero rows
 * deleted. Only PerformUpdates does work; the other ILoadDataTask members are empty.
 */
using System;
using System.Linq;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    class DeleteStagingData : ILoadDataTask
    {
        /// <summary>
        /// Days subtracted from the server time: with 30, rows older than 30 days before the
        /// server's current time are targeted.
        /// </summary>
        int _olderThanDays;
        int _batchSize;
        IDBMSProvider _stagingProvider;
        private ILogger _logger = LogRegistry.LoggerInstance;

        public DeleteStagingData(int olderThanDays, int batchSize, IDBMSProvider stagingProvider)
        {
            _olderThanDays = olderThanDays;
            _batchSize = batchSize;
            _stagingProvider = stagingProvider;
        }

        /// <summary>
        /// No temporary table or DataTable is involved, so these members do nothing and BulkLoad
        /// reports zero rows.
        /// </summary>
        public void CleanupTempData() { }
        public void DisposeData() { }
        public int BulkLoad() { return 0; }

        public int PerformUpdates()
        {
            int result = 0;
            // Starts above zero so each procedure's loop runs at least once; it is reset before
            // every procedure.
            int recordsDeleted = 1;
            _logger.LogInfo(this.GetType(), "Deleting staging data ... ");
            // Run one after another in this order, each until it deletes nothing, before the next
            // one starts.
            string[] cleanupSPList = new string[]{
                "sp_del_kc_doc_field",
                "sp_del_kc_doc_page",
                "sp_del_kc_doc",
                "sp_del_batch_field",
                "sp_del_kc_batch_action",
                "sp_del_ch_det_batch_act",
                "sp_del_ch_det_doc_act",
                "sp_del_ch_det_page_act",
                "sp_del_ch_det_fold_act",
                "sp_del_ch_det_gen_act",
                "sp_del_ch_det_field_act",
                "sp_del_batch_edit",
                "sp_del_admin_action"
            };

            IDataReader reader = null;
            _logger.LogInfo(this.GetType(), "Getting current system time from database server ...");
            // A SqlDataProvider gets GETDATE(); any other provider is sent the Oracle-style
            // systimestamp query against dual.
            reader = (_stagingProvider is SqlDataProvider) ? _stagingProvider.Select(string.Format("select GETDATE() as curr_date"))
                                                 : _stagingProvider.Select(string.Format("select systimestamp as curr_date from dual", _olderThanDays));
            reader.Read();
            DateTime curr_date = (reader.IsDBNull(0)) ? DateTime.MaxValue : Convert.ToDateTime(reader[0]);
            _logger.LogInfo(this.GetType(), "Current system time from database server {0}", curr_date.ToString());
            // ToUniversalTime treats an Unspecified value as local time of the agent machine, so
            // the cut-off shifts by that machine's offset.
            curr_date = curr_date.ToUniversalTime();
            _logger.LogInfo(this.GetType(), "Current system time from database server converted to UTC {0}", curr_date.ToString());
            DateTime olderThanDate = curr_date.AddDays(_olderThanDays * -1);
            reader.Close();

            _logger.LogInfo(this.GetType(), "Deleting processed staging data older than {0} days", _olderThanDays.ToString());
            _logger.LogInfo(this.GetType(), "Deleting processed staging data older than {0}", olderThanDate.ToString());
            foreach (string cleanupSP in cleanupSPList)
            {
            	_logger.LogInfo(this.GetType(), "Executing {0} ....", cleanupSP);
                recordsDeleted = 1;
                int totalDeleted = 0;
                while (recordsDeleted > 0)
                {
                    // Checked before every batch, so a stop request ends the work between batches;
                    // batches already committed stay deleted.
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                        throw new ServiceStoppingException();

                    _stagingProvider.BeginWork();
                    IDataParameter batchsize = _stagingProvider.CreateParameter("batchsize", _batchSize);
                    IDataParameter older_than_date = _stagingProvider.CreateParameter("older_than_date", olderThanDate);
                    // Output parameter through which the procedure reports how many rows this call
                    // deleted; the value passed in is only its initial value.
                    IDataParameter rowsaffected = _stagingProvider.CreateParameter("rowsaffected", recordsDeleted);
                    rowsaffected.Direction = ParameterDirection.Output;
                    rowsaffected.DbType = DbType.Int32;

                    _stagingProvider.ExecuteSP(cleanupSP, new IDataParameter[] { batchsize, older_than_date, rowsaffected });
                    // result sums deletions over all procedures and is the return value, while
                    // totalDeleted is the per-procedure count logged when its loop ends.
                    result += recordsDeleted = Convert.ToInt32(rowsaffected.Value);
                    totalDeleted += recordsDeleted;
                    _stagingProvider.CommitWork();

                    if (recordsDeleted > 0)
                    	_logger.LogInfo(this.GetType(), string.Format("{0} ... {1} records deleted ...", cleanupSP, recordsDeleted.ToString()));
                    else
                    	_logger.LogInfo(this.GetType(), string.Format("{0} Done ... Total {1} records deleted ...", cleanupSP, totalDeleted.ToString()));
                }
            }
            _logger.LogInfo(this.GetType(), "Deleting old staging data .... OK ");
            return result;
        }
    }
}
