/*
 * Picks the next batch of admin action rows in staging for an ETL job, drops those the warehouse
 * already holds, and later reads the rest out. ExecuteInt moves up to the batch size of status-0
 * rows to status 1. It then runs GetExistingAdminAudits to fill existing_id_values with the ids
 * already in the warehouse, and moves the matching status-1 rows to status 3. ExecuteReader stamps
 * the job key on the status-1 rows and returns them, so the status column is the state both
 * methods share and ExecuteReader only sees a batch after ExecuteInt has marked it.
 */
using System;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
    internal class ExtractAdminAction : IExtractDataTask
    {
        
        private ILogger _logger = LogRegistry.LoggerInstance;
        // private member variables
        private IDBMSProvider _stagingProvider = null;
        /// <summary>
        /// The warehouse and bulk staging providers are used only to build GetExistingAdminAudits.
        /// </summary>
        private IDBMSProvider _whProvider = null;
        private IDBMSProvider _bulkStagingProvider = null;

        private Int32 _etlJobKey = -1;
        /// <summary>
        /// Both -1 defaults are replaced by the constructor; the batch size caps how many rows one
        /// ExecuteInt call marks.
        /// </summary>
        private Int32 _batchSize = -1;

        // constructor
        public ExtractAdminAction(IDBMSProvider stagingProvider, IDBMSProvider whProvider, IDBMSProvider bulkStagingProvider,
            Int32 etlJobKey, Int32 batchSize)
        {
            _etlJobKey = etlJobKey;
            _stagingProvider = stagingProvider;
            _whProvider = whProvider;
            _bulkStagingProvider = bulkStagingProvider;
            _batchSize = batchSize;
        }

        // set ETL job key value
        public void SetEtlJobKey(Int32 etlJobKey)
        {
            _etlJobKey = etlJobKey;
        }

        // execute a datareader request
        public IDataReader ExecuteReader()
        {
            _logger.LogDebug(this.GetType(), "Updating etl job ...");
            // Stamps the key on every row at status 1, not only on those marked by the latest
            // ExecuteInt call.
            _stagingProvider.ExecuteNonQuery(
                String.Format("update admin_action " +
                    "set etl_job_key = {0} " +
                    "where etl_job_status = {1}",
                    _stagingProvider.FormatParamPlaceHolder("etl_job_key"),
                    _stagingProvider.FormatParamPlaceHolder("etl_job_status")),
                    _stagingProvider.CreateParameter("etl_job_key", _etlJobKey),
                    _stagingProvider.CreateParameter("etl_job_status", 1));

            _logger.LogDebug(this.GetType(), "Extracting data ...");
            // Returns all columns of the status-1 rows in action_datetime order; the caller owns
            // the returned reader.
            return _stagingProvider.Select(
                string.Format("select * from admin_action where etl_job_status = 1 order by action_datetime",
                 _stagingProvider.FormatParamPlaceHolder("etl_job_key")),
                _stagingProvider.CreateParameter("etl_job_key", _etlJobKey));
        }

        // execute a task which returns an integer
        public Int32 ExecuteInt()
        {
            // first get records to process
            String table = "admin_action";

            // SQL Server gets a top N query and any other provider gets a rownum filter inside a
            // subquery; either way at most _batchSize keys with status 0 are chosen.
            String getTop = _stagingProvider is SqlDataProvider ?
                string.Format("select top {0} admin_action_key from admin_action " +
                    "where etl_job_status = 0 " +
                    "order by admin_action_key", 
                _batchSize) : string.Format("select admin_action_key from " +
                "(select admin_action_key from admin_action where etl_job_status = 0 and rownum <= {0} " +
                "order by admin_action_key)", _batchSize);

            // iRows is the count of rows this update moved from 0 to 1, for example 1000 when the
            // batch size is 1000 and enough rows are waiting.
            Int32 iRows = _stagingProvider.ExecuteNonQuery(
                string.Format(@"update {0} " +
                    "set etl_job_status = {1} " +
                    "where admin_action_key in ({2})", table,
                    _stagingProvider.FormatParamPlaceHolder("etl_job_status"), 
                    getTop),
                _stagingProvider.CreateParameter("etl_job_status", 1));

            // get existing key values from WH and update staging records
            ETLTask.GetExistingAdminAudits existingTask =
                new ETLTask.GetExistingAdminAudits(_whProvider, _stagingProvider, _bulkStagingProvider);

            // Must run after the marking update, because it reads the ids of status-1 rows and
            // leaves the warehouse matches in staging's existing_id_values for the update below.
            existingTask.Execute();

            // copy the key value from the matching WH records to staging,
            // and set the status to "3" in order to effectively remove them from further processing
            Int32 iDups = _stagingProvider.ExecuteNonQuery(
                string.Format("update {0} " +
                    "set etl_job_key = {1}, " +
                    "etl_job_status = {2} " +      // remove records from further processing
                    "where etl_job_status = 1 " +         // only affect the records we have selected for processing
                    "and admin_action_id in " +      // only affect records where there is a corresponding...
                    " (select admin_action_id from existing_id_values " +                    // ... matching entry in the WH!
                    "where existing_id_values.existing_record_id = {0}.admin_action_id)", 
                    table,
                    _stagingProvider.FormatParamPlaceHolder("etl_job_key_neg"),
                    _stagingProvider.FormatParamPlaceHolder("etl_job_status")),
                _stagingProvider.CreateParameter("etl_job_key_neg", -2),
                _stagingProvider.CreateParameter("etl_job_status", 3));

            // With 1000 marked and 40 found in the warehouse, iRows becomes 960 new rows for this
            // job.
            iRows -= iDups;

            _logger.LogDebug(this.GetType(), "{0} admin action records found ...", iRows.ToString());

            // always report remaining rows
            Int32 iRemainingRows = _stagingProvider.ExecuteScalarInt(
                string.Format("select count(*) from {0} where etl_job_status = 0", table));

            _logger.LogDebug(this.GetType(), "{0} admin action records remaining ...", iRemainingRows.ToString());

            // report duplicates
            if (iDups > 0)
            {
                // Duplicates are also sent to the second logger as a warning carrying the number
                // 1101.
                ILogger eventLogger = LogRegistry.LoggerInstanceEx;
                eventLogger.LogWarning(this.GetType(), "{0} duplicate admin actions discarded ...", iDups.ToString(),
                    1101);

                _logger.LogInfo(this.GetType(), "Duplicate etl_job_status set to 3 ...");
            }

            // return more records or no more records
            if (iRows > 0) return iRows;
            // With no new rows the result is -2 if status-0 rows still wait, for example an
            // all-duplicate batch with 500 left; -1 if duplicates were found and none remain; and
            // 0 if nothing was marked or found.
            return iRemainingRows > 0 ? -2 : iDups > 0 ? -1 : 0;
        }
    }
}
