/*
 * Reads document status rows joined to their parent batch action in staging and counts that same
 * join. Only actions whose etl_job_status equals STATUS_READY are included. Both methods bind the
 * status through the provider's placeholder and a parameter, so the count and the reader select
 * the same rows. Reader rows pair each document status with its session, user, site and step-type
 * columns, ordered by session end time.
 */
using System.Linq;

using Galtarix.Reporting.Common.Logging;

using Galtarix.Reporting.ETLAgent.Core.Common;
using Galtarix.Reporting.ETLAgent.Core.Threading; 
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Load;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
    /// <summary>
    /// Extracts the document statuses of batch actions that are ready for loading from the staging area.
    /// </summary>
    internal class ExtractStatusKcDoc : IExtractDataTask
    {
        #region Members
        /// <summary>
        /// Staging connection used by both queries; this class never disposes it.
        /// </summary>
        private IDBMSProvider _dbProvider;
        private ILogger _logger = LogRegistry.LoggerInstance;
        private int _etlJobKey = Constants.Number.INVALID;
        #endregion

        #region Methods

        public ExtractStatusKcDoc(IDBMSProvider dbProvider, int etlJobKey)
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
            // Eighteen batch action columns come first, so status_kc_doc columns start at reader
            // ordinal 18, including its own kc_batch_action_key. The unqualified names must exist
            // only in kc_batch_action, or the database reports them as ambiguous. The caller owns
            // and disposes the returned reader.
            return _dbProvider.Select(string.Format("select session_kc_batch_id, kc_batch_action_id, session_module_id, session_module, session_site_id, session_site_name, session_station_id, session_kc_user, session_kc_user_fullname, session_user_type, " +
                                                    "session_event_type, session_end_datetime, s_type_is_recognition, s_type_is_validation, s_type_is_classification, s_type_is_correction, s_type_is_docreview, session_product_id, status_kc_doc.* " +
                                                    "from kc_batch_action inner join status_kc_doc on " +
                                                    " (kc_batch_action.kc_batch_action_key = status_kc_doc.kc_batch_action_key) " +
                                                    " where etl_job_status = {0} order by session_end_datetime",
                                                this._dbProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                                    _dbProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, 
                                                        (int)Constants.EnumETLJobStatus.STATUS_READY));
        }

        public int ExecuteInt()
        {
            // Counts one row per document status. A ready action with 3 documents adds 3, and one
            // with no documents adds 0 because of the inner join.
            int rTotal = this._dbProvider.ExecuteScalarInt(string.Format("select count(*) from kc_batch_action inner join status_kc_doc on " +
                                                " (kc_batch_action.kc_batch_action_key = status_kc_doc.kc_batch_action_key) " +
                                                "where etl_job_status = {0}",
                                                this._dbProvider.FormatParamPlaceHolder(Constants.TableColumnName.COL_ETL_JOB_STATUS)),
                                        _dbProvider.CreateParameter(Constants.TableColumnName.COL_ETL_JOB_STATUS, 
                                            (int)Constants.EnumETLJobStatus.STATUS_READY));
            // Logs the same value that is returned.
            _logger.LogDebug(this.GetType(), "{0} status_kc_doc records found ...", rTotal.ToString());
            return rTotal;
        }

        #endregion
    }
}
