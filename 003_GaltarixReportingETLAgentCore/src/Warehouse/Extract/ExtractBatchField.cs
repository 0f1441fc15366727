/*
 * Reads batch field rows joined to their parent batch action from the staging database, and counts
 * that same join. Both queries run through the injected IDBMSProvider and keep only actions marked
 * ready. ExecuteInt binds the status as a named parameter. ExecuteReader writes its filter value
 * straight into the SQL text. Rows come back ordered by session end time, so a consumer sees the
 * oldest sessions first.
 */
using System;
using System.Linq;
using System.Text;

using Galtarix.Reporting.Common.Logging;

using Galtarix.Reporting.ETLAgent.Core.Common;
using Galtarix.Reporting.ETLAgent.Core.Threading; 
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Load;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
    /// <summary>
    /// Extracts the batch fields of batch actions that are ready for loading from the staging area.
    /// </summary>
    internal class ExtractBatchField : IExtractDataTask
    {
        #region Members
        /// <summary>
        /// Staging connection used by both queries; this class never opens, closes or disposes it.
        /// </summary>
        private IDBMSProvider _dbProvider;
        private ILogger _logger = LogRegistry.LoggerInstance;
        private int _etlJobKey = Constants.Number.INVALID;
        #endregion

        #region Methods

        public ExtractBatchField(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        public void SetEtlJobKey(int etlJobKey)
        {
            _etlJobKey = etlJobKey;
        }

        public System.Data.IDataReader ExecuteReader()
        {

            System.Text.StringBuilder selectBatchField = new System.Text.StringBuilder();

            // Three batch action columns come first, so batch_field columns start at reader
            // ordinal 3. batch_field.* also brings in batch_field's own copy of
            // kc_batch_action_key.
            selectBatchField.Append("select session_kc_batch_id, kc_batch_action_id, session_end_datetime,  batch_field.* ");
            selectBatchField.Append("from kc_batch_action ");
            selectBatchField.Append("  inner join batch_field ");
            selectBatchField.Append("  on (kc_batch_action.kc_batch_action_key = batch_field.kc_batch_action_key) ");
            // The status value here is a literal in the SQL text, while ExecuteInt binds
            // STATUS_READY as a parameter. A change to one filter has to be mirrored in the other,
            // or the count will not match the rows read.
            selectBatchField.Append("where etl_job_status = 1 order by session_end_datetime"); 


            // The open IDataReader is handed to the caller, which has to read it to the end and
            // dispose it.
            return this._dbProvider.Select(selectBatchField.ToString());
        }

        public int ExecuteInt()
        {
            System.Text.StringBuilder selectCountBatchField = new System.Text.StringBuilder();

            selectCountBatchField.Append("select count(*) ");
            selectCountBatchField.Append("from kc_batch_action ");
            selectCountBatchField.Append("  inner join batch_field ");
            selectCountBatchField.Append("  on (kc_batch_action.kc_batch_action_key = batch_field.kc_batch_action_key) ");
            // {0} is replaced below by the provider's placeholder syntax for the etl_job_status
            // parameter.
            selectCountBatchField.Append("where etl_job_status = {0} ");

            // The inner join counts one row per batch field, not per batch action. An action with
            // 4 fields adds 4, and an action with no fields adds 0.
            Int32 rTotal = this._dbProvider.ExecuteScalarInt(string.Format(selectCountBatchField.ToString(),
                                                    this._dbProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                                        _dbProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, (int)Constants.EnumETLJobStatus.STATUS_READY));

            _logger.LogDebug(this.GetType(), "{0} batch_field records found ...", rTotal.ToString());
            return rTotal;
        }

        #endregion
    }
}
