/*
 * Reads page-level rows for the warehouse extract by joining kc_batch_action, status_kc_doc and
 * status_kc_doc_page, so each result row is one page row carrying its document and batch action
 * columns. ExecuteInt counts the rows the extract would return and logs that count. ExecuteReader
 * returns the same rows as an open reader, ordered by session_end_datetime. Both queries filter on
 * etl_job_status equal to 1 and use the same joins, so the count matches the reader's rows as long
 * as the tables don't change between the two calls. SQL text and parameters are built through the
 * injected IDBMSProvider, so the placeholder syntax follows that provider.
 */
using System.Text;
using System.Data;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
	internal class ExtractStatusKcDocPage : IExtractDataTask
	{
		#region Data

		private IDBMSProvider _dbProvider;
		private ILogger _logger = LogRegistry.LoggerInstance;
		private int _etlJobKey = -1;

		#endregion

		#region Constructors

		/// <summary>
		/// Both arguments are stored as given. A null provider is not checked here and would only
		/// fail with a null reference once a query is built.
		/// </summary>
		public ExtractStatusKcDocPage(IDBMSProvider dbProvider, int etlJobKey)
		{
			_dbProvider = dbProvider;
			_etlJobKey = etlJobKey;
		}

		#endregion

		#region IExtractDataTask implementation

		public void SetEtlJobKey(int etlJobKey) {
                    _etlJobKey = etlJobKey;
                }

		public IDataReader ExecuteReader()
		{
                    StringBuilder sbSelectCommand = new StringBuilder();

                    sbSelectCommand.Append("select session_kc_batch_id, kc_batch_action_id, kc_doc_id, ");
                    sbSelectCommand.Append("s_type_is_recognition, s_type_is_validation, s_type_is_classification, s_type_is_correction, s_type_is_docreview, ");
                    sbSelectCommand.Append("class_tsf_class, ta_document_type_id, ta_document_group_name, ta_document_group_version, ta_document_group_id, ta_document_group_cat_id, ta_document_group_cat_name, class_form_type, session_kc_user, session_kc_user_fullname, session_user_type,  session_end_datetime, is_exported_completely, page_id, original_page_id, session_product_id ");
                    sbSelectCommand.Append("from kc_batch_action ");
                    // The inner joins drop batch actions without documents and documents without
                    // page rows. For example, one batch action with one document of three pages
                    // yields three rows, while a document with no page rows yields none.
                    sbSelectCommand.Append("  inner join status_kc_doc ");
                    sbSelectCommand.Append("  on (kc_batch_action.kc_batch_action_key = status_kc_doc.kc_batch_action_key) ");
                    sbSelectCommand.Append("    inner join status_kc_doc_page ");
                    sbSelectCommand.Append("    on (status_kc_doc_page.status_kc_doc_key = status_kc_doc.status_kc_doc_key) ");
                    // {0} is replaced below by the provider's placeholder text. The ordering only
                    // affects the sequence in which the reader returns rows, not which rows it
                    // returns.
                    sbSelectCommand.Append("where etl_job_status = {0} order by session_end_datetime");

                    // Only the placeholder goes into the SQL text and the value travels as a
                    // parameter. The text holds no braces besides {0}, so string.Format has
                    // nothing else to parse.
                    string selectSQL = string.Format(sbSelectCommand.ToString(), _dbProvider.FormatParamPlaceHolder("etl_job_status"));

                    // The parameter name must match the one given to FormatParamPlaceHolder, so
                    // that the provider binds the value 1 to that placeholder.
                    IDataParameter[] parmsSelCmd = new IDataParameter[] { _dbProvider.CreateParameter("etl_job_status", new int?(1)) };

                    return _dbProvider.Select(selectSQL, parmsSelCmd);
		}

		public int ExecuteInt()
		{
                    StringBuilder sbSelectCommand = new StringBuilder();

                    sbSelectCommand.Append("select count(*) ");
                    sbSelectCommand.Append("from kc_batch_action ");
                    sbSelectCommand.Append("  inner join status_kc_doc ");
                    sbSelectCommand.Append("  on (kc_batch_action.kc_batch_action_key = status_kc_doc.kc_batch_action_key) ");
                    sbSelectCommand.Append("    inner join status_kc_doc_page ");
                    sbSelectCommand.Append("    on (status_kc_doc_page.status_kc_doc_key = status_kc_doc.status_kc_doc_key) ");
                    // These are the same joins and filter as in ExecuteReader, without the order
                    // by, since ordering cannot change a count.
                    sbSelectCommand.Append("where etl_job_status = {0}");

                    string selectSQL = string.Format(sbSelectCommand.ToString(), _dbProvider.FormatParamPlaceHolder("etl_job_status"));

                    IDataParameter[] parmsSelCmd = new IDataParameter[] { _dbProvider.CreateParameter("etl_job_status", new int?(1)) };

                    int recordCount = _dbProvider.ExecuteScalarInt(selectSQL, parmsSelCmd);
                    _logger.LogDebug(GetType(), "{0} status_kc_doc_page records found ...", recordCount.ToString());

                    return recordCount;
		}

		#endregion
	}
}
