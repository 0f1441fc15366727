/*
 * Reads folder-level change detail rows of batch edits from staging, each joined to its batch_edit
 * header, and counts that same join. Both methods filter on etl_job_status through the provider's
 * placeholder and a parameter bound to STATUS_READY, so count and rows come from one rule. Reader
 * rows carry the edit's session columns followed by every change_details_folder_act column, sorted
 * by the detail's action time.
 */
using System;
using System.Linq;
using System.Text;

using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Common;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
    /// <summary>
    /// Extracts the folder change details of batch edits that are ready for loading from the staging area.
    /// </summary>
    internal class ExtractChangeDetailFolderAction: IExtractDataTask
    {
        #region Members
        /// <summary>
        /// Staging connection used by both queries; ownership stays with the caller and it is never
        /// disposed here.
        /// </summary>
        private IDBMSProvider _dbProvider;
        private ILogger _logger = LogRegistry.LoggerInstance;
        private int _etlJobKey = Constants.Number.INVALID;
        #endregion

        #region Methods

        public ExtractChangeDetailFolderAction(IDBMSProvider dbProvider, int etlJobKey)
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
            System.Text.StringBuilder selectBatchEdit = new System.Text.StringBuilder();
            // Nineteen batch_edit columns come before change_details_folder_act.*, so folder
            // detail columns start at reader ordinal 19.
            selectBatchEdit.Append("select batch_edit_id, etl_job_status, etl_job_key, session_machine_name, session_module, session_module_id, session_kc_user, ");
            // These names are unqualified, so each must exist in only one joined table, or the
            // query fails as ambiguous.
            selectBatchEdit.Append("session_kc_user_fullname, session_user_type, session_station_id, session_batch_name, session_batch_descr, session_batch_priority, ");
            selectBatchEdit.Append("session_kc_batch_id, session_batch_class, session_batch_class_descr, session_site_name, session_site_id, session_product_id, ");
            selectBatchEdit.Append("change_details_folder_act.* ");
            selectBatchEdit.Append("from batch_edit ");
            selectBatchEdit.Append("  inner join change_details_folder_act ");
            selectBatchEdit.Append("  on (batch_edit.batch_edit_key = change_details_folder_act.batch_edit_key) ");
            // Sorting on action_datetime delivers folder changes in the sequence they happened,
            // regardless of which edit they belong to.
            selectBatchEdit.Append("where etl_job_status = {0} order by change_details_folder_act.action_datetime");

            // The placeholder is formatted into the text, and the parameter binds STATUS_READY to
            // it. The caller owns the returned reader.
            return this._dbProvider.Select(string.Format(selectBatchEdit.ToString(),
                                                  _dbProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                      _dbProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, 
                                                                    (int)Constants.EnumETLJobStatus.STATUS_READY));
        }

        public int ExecuteInt()
        {
            System.Text.StringBuilder selectCountBatchEdit = new System.Text.StringBuilder();
            selectCountBatchEdit.Append("select count(*) ");
            selectCountBatchEdit.Append("from batch_edit ");
            selectCountBatchEdit.Append("  inner join change_details_folder_act ");
            selectCountBatchEdit.Append("  on (batch_edit.batch_edit_key = change_details_folder_act.batch_edit_key) ");
            // {0} takes the same provider placeholder as the reader's filter.
            selectCountBatchEdit.Append("where etl_job_status = {0}");
            // One count per folder detail row; the inner join excludes edits without folder
            // changes. For example, ready edits with 3 and 0 rows give 3.
            Int32 rTotal = this._dbProvider.ExecuteScalarInt(string.Format(selectCountBatchEdit.ToString(),
                                                this._dbProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                                    _dbProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, 
                                                                                (int)Constants.EnumETLJobStatus.STATUS_READY));
            // Logs the same value that is returned.
            _logger.LogDebug(this.GetType(), "{0} change_details_folder_act records found ... ...", rTotal.ToString());
            return rTotal;
        }

        #endregion
    }
}
