/*
 * Deletes old FIELD_ACCUM_FACT rows through repeated size-limited DELETE statements, each run in
 * its own unit of work and committed before the next. PerformUpdates reads the current time from
 * the database server, converts it to UTC and subtracts the configured day count to get a cutoff.
 * It then passes that cutoff as a parameter to DELETE text chosen for SQL Server or Oracle. The
 * other ILoadDataTask members do nothing or return 0.
 */
using System;
using System.Threading;
using System.Data;
using System.Xml.XPath;

using System.Text;
using System.Resources;


using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.Common;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    class PurgeFieldData : ILoadDataTask
    {
        private int _olderThanDays;
        /// <summary>
        /// Row cap for one DELETE. It is placed in {0} of the statement text, so it limits how much
        /// each committed batch removes.
        /// </summary>
        private int _batchSize;
        private IDBMSProvider _whProvider;
        private ILogger _logger = LogRegistry.LoggerInstance;

        public PurgeFieldData(int olderThanDays, int batchSize, IDBMSProvider whProvider)
        {
            this._olderThanDays = olderThanDays;
            this._whProvider = whProvider;
            this._batchSize = batchSize;
        }

        
        #region ILoadDataTask Members
        /// <summary>
        /// No temporary data is used by this task.
        /// </summary>
        public void CleanupTempData()
        {
        }

        /// <summary>
        /// No record data is held by this task.
        /// </summary>
        public void DisposeData()
        {
        }

        /// <summary>
        /// Nothing is bulk loaded by this task.
        /// </summary>
        public int BulkLoad()
        {
            return 0;
        }

        /// <summary>
        /// Deletes FIELD_ACCUM_FACT rows older than the configured number of days,
        /// in batches that are each committed separately.
        /// </summary>
        /// <returns>Number of rows deleted from the table.</returns>
        public int PerformUpdates()
        {
            string deleteSql = this._whProvider is SqlDataProvider ? GetDeleteProcMSSQL() : GetDeleteProcOracle();
            
            this._logger.LogInfo(this.GetType(), "Purging old field data ...");
            int totalRowsDeleted = 0;
            // Starts at 1 so the loop runs at least once. The loop ends after the first batch that
            // deletes zero rows.
            int deleted = 1;
            
            IDataReader dr = null;
            
            this._logger.LogInfo(this.GetType(), "Getting current system time from database server ...");
            dr = this._whProvider is SqlDataProvider ? this._whProvider.Select(string.Format("select GETDATE() as curr_date", this._olderThanDays) ) : this._whProvider.Select(string.Format("select systimestamp as curr_date from dual", this._olderThanDays) );
            dr.Read();
            // A NULL server time becomes DateTime.MaxValue rather than failing the conversion.
            DateTime dtSystemTime = dr.IsDBNull(0) ? DateTime.MaxValue : Convert.ToDateTime(dr[0]);
            this._logger.LogInfo(this.GetType(), "Current system time from database server {0}", dtSystemTime.ToString());
            // ToUniversalTime converts from the agent machine's local zone when the value's Kind
            // is Local or Unspecified.
            dtSystemTime = dtSystemTime.ToUniversalTime();
            this._logger.LogInfo(this.GetType(), "Current system time from database server converted to UTC {0}", dtSystemTime.ToString());
            
            // The cutoff is olderThanDays before that time. With 30, rows whose dt_last_sess is
            // more than 30 days before the converted server time are deleted.
            DateTime dtWindowToPurge = dtSystemTime.AddDays((int)(this._olderThanDays * -1));
            dr.Close();
            
            this._logger.LogInfo(this.GetType(), "Deleting field details older than {0} days", this._olderThanDays.ToString());
            this._logger.LogInfo(this.GetType(), "Deleting field details older than {0}",  dtWindowToPurge.ToString());
            
            while (deleted > 0)
            {
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                // reason for using this construct is for granular commits
                this._whProvider.BeginWork();
                int rowsAffected = totalRowsDeleted;
                // {0} gets the batch size and {1} gets the provider's placeholder for the
                // dt_last_sess parameter, which carries the cutoff.
                int inserted = this._whProvider.ExecuteNonQuery(string.Format(deleteSql.ToString(), this._batchSize, this._whProvider.FormatParamPlaceHolder("dt_last_sess")),
                                                 new IDataParameter[] { this._whProvider.CreateParameter("dt_last_sess", dtWindowToPurge) });
                deleted = inserted;
                // totalRowsDeleted accumulates across batches, while deleted keeps only this
                // batch's count for the loop test and the log.
                totalRowsDeleted = rowsAffected + inserted;
                this._whProvider.CommitWork();
                this._logger.LogInfo(this.GetType(), "Purging old field data ... {0} records deleted ...", deleted.ToString());
            }

            this._logger.LogInfo(this.GetType(), "Purging old field data ... OK " + totalRowsDeleted.ToString());

            return totalRowsDeleted;
        }

        private string GetDeleteProcOracle()
        {
            return " delete from field_accum_fact where dt_last_sess < {1} and rownum < {0}";
        }

        private static string GetDeleteProcMSSQL()
        {
            StringBuilder sb = new StringBuilder();
            // SQL Server limits each batch with TOP, and the parentheses let {0} take the batch
            // size as a number.
            sb.Append("    delete top ({0}) from ");
            sb.Append("    field_accum_fact ");
            sb.Append("    where ");
            sb.Append("    dt_last_sess < {1}");

            return sb.ToString();
        }
        
        #endregion
    }
}
