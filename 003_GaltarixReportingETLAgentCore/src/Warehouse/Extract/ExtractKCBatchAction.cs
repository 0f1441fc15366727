using System.Linq;

using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Common;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.ETLTask;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
    /// <summary>
    /// Extracts the batch actions that are ready for loading from the staging area. The records are
    /// marked in chunks of the configured batch size and duplicates already in the warehouse are discarded.
    /// </summary>
    internal class ExtractKCBatchAction: IExtractDataTask
    {
        #region Members
        /// <summary>
        /// Staging connection: marks rows, counts them and reads them.
        /// </summary>
        private IDBMSProvider _stagingProvider;
        /// <summary>
        /// Warehouse connection, passed to the duplicate lookup.
        /// </summary>
        private IDBMSProvider _whProvider;
        private IDBMSProvider _bulkStagingProvider;
        private ILogger _logger = LogRegistry.LoggerInstance;
        private int _etlJobKey = Constants.Number.INVALID;
        /// <summary>
        /// Largest number of ready rows marked in one call, taken from the job configuration.
        /// </summary>
        private int _batchSize;
        #endregion

        #region Methods

        public ExtractKCBatchAction(IDBMSProvider stagingProvider, IDBMSProvider whProvider, IDBMSProvider bulkStagingProvider, int etlJobKey, int batchSize)
        {
            _etlJobKey = etlJobKey;
            _stagingProvider = stagingProvider;
            _whProvider = whProvider;
            _bulkStagingProvider = bulkStagingProvider;
            _batchSize = batchSize;
        }

        public void SetEtlJobKey(int etlJobKey)
        {
            _etlJobKey = etlJobKey;
        }

        /// <summary>
        /// Stamps every ready row with the current job key before reading, so later steps can tie
        /// the rows to this job. Rows marked as duplicates keep status 3 and job key -2, so they
        /// are neither stamped nor read.
        /// </summary>
        public System.Data.IDataReader ExecuteReader()
        {
            _logger.LogDebug(this.GetType(), "Updating etl job ...");

            _stagingProvider.ExecuteNonQuery(string.Format("update kc_batch_action set etl_job_key = {0} where etl_job_status = {1}",
                                                this._stagingProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_KEY),
                                                this._stagingProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                                    _stagingProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_KEY, _etlJobKey),
                                                    _stagingProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, 
                                                                           (int)Constants.EnumETLJobStatus.STATUS_READY));

            _logger.LogDebug(this.GetType(), "Extracting data ...");
         
            return this._stagingProvider.Select(string.Format("select * from kc_batch_action where etl_job_status = {0} order by session_end_datetime",
                                                this._stagingProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                      _stagingProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS,
                                                                (int)Constants.EnumETLJobStatus.STATUS_READY));
        }

        /// <summary>
        /// Marks up to _batchSize waiting rows (status 0) as ready, discards those already in the
        /// warehouse, and returns the count of new rows or a negative code. For example, with 100
        /// rows marked, 30 of them duplicates and 50 still waiting, it returns 70. With 100 marked,
        /// all duplicates and 50 waiting, it returns -2. With 100 marked, all duplicates and none
        /// waiting, it returns -1.
        /// </summary>
        public int ExecuteInt()
        {
            // Optimizing to records to an extract equal to batch size as now defined in the job config file section
            // This is intended to constrain WH resources and optimize staging and warehouse DBs resources
            string selectBatchSize;

            // The SQL Server provider limits rows with TOP; other providers limit them with
            // rownum.
            if (_stagingProvider is Galtarix.Reporting.ETLAgent.Core.DataAccess.SqlDataProvider)
            {
                selectBatchSize = string.Format("select top {0} kc_batch_action_key from kc_batch_action where etl_job_status = 0 order by session_start_time, session_end_datetime", _batchSize);
            }
            else
            {
                selectBatchSize = string.Format("select kc_batch_action_key from (select kc_batch_action_key from kc_batch_action where etl_job_status = 0 and rownum <= {0} order by session_end_datetime)", _batchSize);
            }

            int numExtracted = this._stagingProvider.ExecuteNonQuery(string.Format("update {0} set etl_job_status = 1 where kc_batch_action_key in ({2})",
                                                                    Constants.TableName.TABLE_KC_BATCH_ACTION,
                                                                    this._stagingProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS),
                                                                    selectBatchSize),
                                                this._stagingProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS,
                                                    (int)Constants.EnumETLJobStatus.STATUS_READY));

            // Looks up which marked rows the warehouse already holds. The results are read below
            // from existing_id_values, so this call must come before the duplicate update.
            Warehouse.ETLTask.GetExistingBatchSessions getExisting = new Warehouse.ETLTask.GetExistingBatchSessions(this._whProvider, _stagingProvider, _bulkStagingProvider);
            getExisting.Execute();
            // set the filtered etl job status so we don't lose the duplicate record count in loaded status
            // these are still existing data in the result table but not repeatedly loaded
            //  - if still exists in the result then doesn't matter - just update it, faster than do IO resources and insert
            int dupCount = this._stagingProvider.ExecuteNonQuery(string.Format("update {0} set etl_job_key = {1}, etl_job_status = {2} where etl_job_status = 1 and kc_batch_action_id in " +
                                                        " (select kc_batch_action_id from existing_id_values where existing_id_values.existing_record_id = {0}.kc_batch_action_id)",
                                                        Constants.TableName.TABLE_KC_BATCH_ACTION,
                                                        _stagingProvider.FormatParamPlaceHolder("etl_job_key_neg"), // if we set the etl_job_key to this value
                                                        // it will be filtered out in other steps - no load of status actions
                                                        _stagingProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                                    _stagingProvider.CreateParameter("etl_job_key_neg", -2),
                                                    _stagingProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, 3));

            // subtract the duplicates
            numExtracted = numExtracted - dupCount;
            _logger.LogDebug(this.GetType(), "{0} kc_batch_action records found ...", numExtracted.ToString());
            // get new count since it is possible all "work available" was actually duplicates
            // - don't keep spinning it up - put back to sleep

            /* no longer grab rows instead update then check for remaining to load so data can be pulled in bulk, returning all records
             * check at this point to see if any remain with etl_job_status = 0
             */
            int doneRow = this._stagingProvider.ExecuteScalarInt("select count(*) from kc_batch_action where etl_job_status = 0");
                                               
            _logger.LogDebug(this.GetType(), "{0} kc_batch_action records remaining ...", doneRow.ToString());

            if (dupCount > 0)
            {
                ILogger logErrorEx = LogRegistry.LoggerInstanceEx;
                logErrorEx.LogWarning(this.GetType(), "{0} duplicate batch actions discarded ...", dupCount.ToString(),
                                   1101);
                _logger.LogInfo(this.GetType(), "Duplicate etl_job_status set to 3 ...");
            }

            // New rows take priority over the codes for duplicates only; 0 means nothing was
            // marked and nothing is waiting.
            if (numExtracted > 0)
            {
                return numExtracted;
            }
            else if (doneRow > 0)
            {
                // we have only duplicates, but some data to load yet - so wake up job
                return ExtractDataTaskHost.RESULT_ONLY_DUPLICATES_WITH_REMAINING_FOUND;
            }
            else if (dupCount > 0)
            {
                return ExtractDataTaskHost.RESULT_ONLY_DUPLICATES_NO_REMAINING_FOUND;
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
