using System;
using System.Data;
using System.Text;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
    /// <summary>
    /// Same status flow as admin actions, but batches are picked in action_datetime order.
    /// </summary>
    internal class ExtractBatchEdit : IExtractDataTask
    {
        
        private ILogger _logger = LogRegistry.LoggerInstance;
        // private member variables
        private IDBMSProvider _stagingProvider = null;
        private IDBMSProvider _whProvider = null;
        private IDBMSProvider _bulkStagingProvider = null;

        private Int32 _etlJobKey = -1;
        private Int32 _batchSize = -1;

        // constructor
        public ExtractBatchEdit(IDBMSProvider stagingProvider, IDBMSProvider whProvider, IDBMSProvider bulkStagingProvider,Int32 etlJobKey, Int32 batchSize)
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
            // first update etl_job_key for records to be processed
            _logger.LogDebug(this.GetType(), "Updating etl job ...");
            // Labels the selected rows with the job key; the factory builds this extractor with
            // -1, so SetEtlJobKey must be called first to get a real key.
            _stagingProvider.ExecuteNonQuery(
                String.Format("update batch_edit " +
                    "set etl_job_key = {0} " +
                    "where etl_job_status = {1}",
                    _stagingProvider.FormatParamPlaceHolder("etl_job_key"),
                    _stagingProvider.FormatParamPlaceHolder("etl_job_status")),
                _stagingProvider.CreateParameter("etl_job_key", _etlJobKey),
                _stagingProvider.CreateParameter("etl_job_status", 1));

            // then extract the records for this etl job
            _logger.LogDebug(this.GetType(), "Extracting data ...");
            StringBuilder Sql = new StringBuilder();
            Sql.Append("select batch_edit_id, action_datetime ");
            Sql.Append("from batch_edit ");
            Sql.Append("where etl_job_status = 1 ");
            
            // Only the id and timestamp columns are returned, not whole rows.
            return _stagingProvider.Select(Sql.ToString());
        }

        // execute a task which returns an integer
        public Int32 ExecuteInt()
        {
            
            // first get records to process
            String table = "batch_edit";
            // start with selecting the top batch of records that will
            // be processed by this ETL job

            String getTop = _stagingProvider is SqlDataProvider
                ? string.Format("select top {0} batch_edit_key from batch_edit where " +
                                " etl_job_status = 0 order by action_datetime",
                                _batchSize)
                : string.Format("select batch_edit_key from (select batch_edit_key from batch_edit where etl_job_status = 0 and rownum <= {0} order by action_datetime)",_batchSize);

            Int32 iRows = _stagingProvider.ExecuteNonQuery(
                string.Format("update {0} " +
                    "set etl_job_status = {1} " +
                    "where batch_edit_key in ({2})", table,
                    _stagingProvider.FormatParamPlaceHolder("etl_job_status"), getTop),
                    _stagingProvider.CreateParameter("etl_job_status", 1));

            // get existing key values from WH and update staging records
            ETLTask.GetExistingBatchEdits existingTask =
                new ETLTask.GetExistingBatchEdits(_whProvider, _stagingProvider, _bulkStagingProvider);
            // Leaves existing_id_values in staging holding the batch_edit ids of this batch that
            // already exist in the warehouse.
            existingTask.Execute();

            // copy the key value from the matching WH records to staging,
            // and set the status to "3" in order to effectively remove them from further processing
            Int32 iDups = _stagingProvider.ExecuteNonQuery(
                string.Format("update {0} " +
                    "set etl_job_key = {1}, " +
                    "etl_job_status = {2} " +      // remove records from further processing
                    "where etl_job_status = 1 " +         // only affect the records we have selected for processing
                    "and batch_edit_id in " +      // only affect records where there is a corresponding...
                    " (select batch_edit_id from existing_id_values " +  // ... matching entry in the WH!
                    "where existing_id_values.existing_record_id = {0}.batch_edit_id)", 
                        table,
                    _stagingProvider.FormatParamPlaceHolder("etl_job_key_neg"),
                    _stagingProvider.FormatParamPlaceHolder("etl_job_status")),
                _stagingProvider.CreateParameter("etl_job_key_neg", -2),
                _stagingProvider.CreateParameter("etl_job_status", 3));

            // Duplicates were part of the batch, so they are removed from the count of rows to
            // process.
            iRows -= iDups;

            _logger.LogDebug(this.GetType(), "{0} batch_edit records found ...", iRows.ToString());

            // always report remaining rows
            Int32 iRemainingRows = _stagingProvider.ExecuteScalarInt(
                string.Format("select count(*) from {0} where etl_job_status = 0", table));

            _logger.LogDebug(this.GetType(), "{0} batch_edit records remaining ...", iRemainingRows.ToString());

            // report duplicates
            if (iDups > 0)
            {
                ILogger eventLogger = LogRegistry.LoggerInstanceEx;
                eventLogger.LogWarning(this.GetType(), "{0} duplicate batch edits discarded ...", iDups.ToString(),
                    1101);

                _logger.LogInfo(this.GetType(), "Duplicate etl_job_status set to 3 ...");
            }

            // return more records or no more records
            if (iRows > 0) return iRows;
            else if (iRemainingRows > 0) return -2;
            else if (iDups > 0) return -1;
            else return 0;
        }
    }
}
