/*
 * Reads document field status rows for batch actions whose etl_job_status equals STATUS_READY,
 * following two inner joins: batch action to document status, and document status to field status.
 * Each returned row pairs one field status with the session, document id and step-type flags it
 * belongs to, ordered by session end time. ExecuteInt counts the same two-join result with the
 * same bound status, so it matches the reader's row count at that moment.
 */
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
    /// Extracts the document field statuses of batch actions that are ready for loading from the staging area.
    /// </summary>
    internal class ExtractStatusKcDocField : IExtractDataTask
    {
        #region Members
        /// <summary>
        /// Staging connection shared by both queries; it is provided by the caller and not disposed
        /// here.
        /// </summary>
        private IDBMSProvider _dbProvider;
        private ILogger _logger = LogRegistry.LoggerInstance;
        private int _etlJobKey = Constants.Number.INVALID;
        #endregion

        #region Methods

        public ExtractStatusKcDocField(IDBMSProvider dbProvider, int etlJobKey)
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
            System.Text.StringBuilder selectSkdf = new System.Text.StringBuilder();
            // Ten columns come before status_kc_doc_field.*, so field status columns start at
            // reader ordinal 10. kc_doc_id and class_tsf_group_value come from the document level,
            // the rest from the batch action.
            selectSkdf.Append("select session_kc_batch_id, kc_batch_action_id, kc_doc_id, class_tsf_group_value, ");
            selectSkdf.Append("s_type_is_recognition, s_type_is_validation, s_type_is_classification, s_type_is_correction, s_type_is_docreview, ");
            selectSkdf.Append("session_end_datetime, status_kc_doc_field.* ");
            selectSkdf.Append("from kc_batch_action ");
            // Both joins are inner, so actions without documents and documents without field rows
            // yield nothing.
            selectSkdf.Append("  inner join status_kc_doc ");
            selectSkdf.Append("  on (kc_batch_action.kc_batch_action_key = status_kc_doc.kc_batch_action_key) ");
            selectSkdf.Append("    inner join status_kc_doc_field ");
            selectSkdf.Append("    on (status_kc_doc_field.status_kc_doc_key = status_kc_doc.status_kc_doc_key) ");
            // {0} becomes the provider's placeholder, and the parameter below binds STATUS_READY
            // to it.
            selectSkdf.Append("where etl_job_status = {0} order by session_end_datetime");

            // The open reader is returned to the caller, which has to dispose it.
            return _dbProvider.Select(string.Format(selectSkdf.ToString(),
                                                this._dbProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                                    _dbProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, 
                                                        (int)Constants.EnumETLJobStatus.STATUS_READY));
        }

        public int ExecuteInt()
        {

            // Mirrors the reader's joins and filter, so it counts one per field status row.
            System.Text.StringBuilder selectCountSkdf = new System.Text.StringBuilder();
            selectCountSkdf.Append("select count(*) ");
            selectCountSkdf.Append("from kc_batch_action ");
            selectCountSkdf.Append("  inner join status_kc_doc ");
            selectCountSkdf.Append("  on (kc_batch_action.kc_batch_action_key = status_kc_doc.kc_batch_action_key) ");
            selectCountSkdf.Append("    inner join status_kc_doc_field ");
            selectCountSkdf.Append("    on (status_kc_doc_field.status_kc_doc_key = status_kc_doc.status_kc_doc_key) ");
            selectCountSkdf.Append("where etl_job_status = {0}");


            // For example, a ready action with two documents holding 5 and 0 field rows
            // contributes 5. The second document drops out at the second inner join.
            int rTotal = this._dbProvider.ExecuteScalarInt(string.Format(selectCountSkdf.ToString(),
                                                    this._dbProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                                        _dbProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, 
                                                            (int)Constants.EnumETLJobStatus.STATUS_READY));
            // The logged figure is the value returned.
            _logger.LogDebug(this.GetType(), "{0} status_kc_doc_field records found ...", rTotal.ToString());
            return rTotal;
        }

        #endregion
    }
}
