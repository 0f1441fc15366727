/*
 * Resolves batch keys in a staged batch session snapshot table, then copies the staged rows into
 * the fact table. PerformUpdates works on _tempTable and _tableName from LoadDataTaskBase, so
 * BulkLoad must have filled the staging table first. When no rows were recorded as inserted, it
 * does nothing and returns 0. Before each of its two statements it checks the service stop flag
 * and throws ServiceStoppingException, and it returns the sum of the row counts the two statements
 * report.
 */
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
	/// <summary>
	/// Summary description for LoadBatchSessionSnapshot.
	/// </summary>
	internal class LoadBatchSessionSnapshot : LoadDataTaskBase, ILoadDataTask
	{
		public LoadBatchSessionSnapshot(DataTable tBatchSessionSnapshot, IDBMSProvider dbProvider)
			: base(tBatchSessionSnapshot, dbProvider)
		{ }

		public override void CleanupTempData()
		{
			base.CleanupTempData();
		}

		public override void DisposeData()
		{
			base.DisposeData();
		}

		public override int BulkLoad()
		{
			return base.BulkLoad();
		}

		/// <summary>
		/// Returns the affected-row total of both statements. For example, 12 staged rows updated
		/// plus 12 rows inserted gives 24.
		/// </summary>
		public  int PerformUpdates()
		{
			int retVal = 0;

			if (GetInsertedRowCount() > 0)
			{
				int affectedRows = 0;

				// update the batch keys
				_logger.LogInfo(this.GetType(), "Updating batch keys ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				// The exists clause limits the update to staged rows whose batch_id is in
				// batch_dim. Rows with no match keep their current batch_key instead of having the
				// scalar subquery set it to null.
				retVal += affectedRows = _dbProvider.ExecuteNonQuery(
					string.Format("update {0} set {0}.batch_key = (select batch_dim.batch_key from batch_dim where {0}.batch_id = batch_dim.batch_id) " +
					"where exists(select 1 from batch_dim where {0}.batch_id = batch_dim.batch_id) ", _tempTable));
				
				_logger.LogInfo(GetType(), "{0} rows affected ", affectedRows.ToString());

				// now update facts
				_logger.LogInfo(this.GetType(), "Updating batch session snapshot facts ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				StringBuilder stmt = new StringBuilder();
				// In the Format call below, placeholder {0} becomes _tableName and {1} becomes
				// _tempTable.
				stmt.Append("insert into {0} (");

				// Only for OracleDataProvider is the surrogate key column listed and filled from
				// batch_sess_snapshot_fact_seq.nextval. For other providers the column is left out
				// of both lists.
				if (_dbProvider is OracleDataProvider)
				{
					stmt.Append("batch_sess_snapshot_key,");
				}

				stmt.Append(" batch_sess_id, mod_key, station_key, user_key, batch_key, start_date_key, start_time_key, end_date_key, end_time_key, dt_end_datetime, session_type, is_attended_sess, batch_state, sess_duration_sec, docs_created_num, docs_deleted_num, docs_compl_num, pages_scanned_num, pages_replaced_num, pages_deleted_num, form_types_changed_num, key_strok_num, conf_classes_changed_num, sugg_classes_accepted_num, sugg_classes_changed_num, corr_split_points_num, wrong_split_points_num, missed_split_points_num, folders_split_num, folders_merged_num, folders_created_num, folders_deleted_num, docs_unclassified_num, batch_rule_failure_num, batch_rule_problem_num, doc_rule_failure_num, doc_rule_problem_num, folder_rule_failure_num, folder_rule_problem_num, docs_num, pages_num, ms_in_class_sep, etl_job_key, pages_added_num, docs_added_num, ta_job_id, ta_node_id, ta_embedded_process_count, ta_classification_group_key ");

				stmt.Append(" )");
				stmt.Append("select ");

				if (_dbProvider is OracleDataProvider)
				{
					stmt.Append("batch_sess_snapshot_fact_seq.nextval,");
				}
				
				// The insert maps columns by position, so this select list must keep the same
				// columns in the same order as the insert list above.
				stmt.Append("batch_sess_id, mod_key, station_key, user_key, batch_key, start_date_key, start_time_key, end_date_key, end_time_key, dt_end_datetime, session_type, is_attended_sess, batch_state, sess_duration_sec, docs_created_num, docs_deleted_num, docs_compl_num, pages_scanned_num, pages_replaced_num, pages_deleted_num, form_types_changed_num, key_strok_num, conf_classes_changed_num, sugg_classes_accepted_num, sugg_classes_changed_num, corr_split_points_num, wrong_split_points_num, missed_split_points_num, folders_split_num, folders_merged_num, folders_created_num, folders_deleted_num, docs_unclassified_num, batch_rule_failure_num, batch_rule_problem_num, doc_rule_failure_num, doc_rule_problem_num, folder_rule_failure_num, folder_rule_problem_num, docs_num, pages_num, ms_in_class_sep, etl_job_key, pages_added_num, docs_added_num, ta_job_id, ta_node_id, ta_embedded_process_count, ta_classification_group_key");

				stmt.Append(" from {1} ");


				retVal += affectedRows = _dbProvider.ExecuteMergeQuery(
					string.Format(stmt.ToString(), _tableName, _tempTable));


				_logger.LogInfo(GetType(), "{0} rows affected ", affectedRows.ToString());
			}

			return retVal;
		}
	}
}
