using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
	/// <summary>
	/// Accumulates the batch session snapshots of this job into batch_accum_fact, one row per
	/// batch. The counts each session reports for itself are added onto the stored totals; the
	/// document and page counts come from the batch's latest session.
	/// </summary>
	internal class LoadBatchAccumFact : LoadDataTaskBase, ILoadDataTask
	{
		/// <summary>
		/// Snapshot columns that batch_accum_fact holds under the same name as a running total.
		/// </summary>
		private static readonly string[] SummedColumns =
		{
			"docs_created_num", "docs_deleted_num", "docs_compl_num", "pages_scanned_num", "pages_replaced_num",
			"pages_deleted_num", "form_types_changed_num", "key_strok_num", "conf_classes_changed_num",
			"sugg_classes_accepted_num", "sugg_classes_changed_num", "corr_split_points_num", "wrong_split_points_num",
			"missed_split_points_num", "folders_split_num", "folders_merged_num", "folders_created_num",
			"folders_deleted_num", "docs_unclassified_num", "batch_rule_failure_num", "batch_rule_problem_num",
			"doc_rule_failure_num", "doc_rule_problem_num", "folder_rule_failure_num", "folder_rule_problem_num"
		};

		/// <summary>
		/// There is no staged table here; the row count of the batch session snapshot decides
		/// whether PerformUpdates does any work.
		/// </summary>
		public LoadBatchAccumFact(IDBMSProvider dbProvider, int etlJobKey, int batchSessionCount)
			: base(null, dbProvider)
		{
			SetInsertedRowCount(batchSessionCount);
		}

		/// <summary>
		/// Merges the snapshot staging table, whose batch keys LoadBatchSessionSnapshot has
		/// resolved by now, into batch_accum_fact; a batch seen for the first time is inserted.
		/// </summary>
		public int PerformUpdates()
		{
			int retVal = 0;

			if (GetInsertedRowCount() > 0)
			{
				_logger.LogInfo(this.GetType(), "merge session sums into batch_accum_fact table ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				string batchSessSnapshotTempTable = _dbProvider.GetTempTableName(new BatchSessSnapshotFact().GetTableName());
				StringBuilder stmt = new StringBuilder();
				stmt.Append("merge into batch_accum_fact using ");
				stmt.Append("(select t.batch_key, sum(t.sess_duration_sec) as processing_sec_num, ");
				stmt.Append(string.Join("", SummedColumns.Select(c => "sum(t." + c + ") as " + c + ", ")));
				stmt.Append("max(case when t.dt_end_datetime = l.last_end then t.docs_num end) as docs_num, ");
				stmt.Append("max(case when t.dt_end_datetime = l.last_end then t.pages_num end) as pages_num, ");
				stmt.Append("max(t.etl_job_key) as etl_job_key ");
				stmt.Append("from {0} t inner join (select batch_key, max(dt_end_datetime) as last_end from {0} group by batch_key) l ");
				stmt.Append("on l.batch_key = t.batch_key group by t.batch_key) new ");
				stmt.Append("on (batch_accum_fact.batch_key = new.batch_key) ");
				stmt.Append("when matched then update set docs_num = new.docs_num, pages_num = new.pages_num, ");
				stmt.Append("processing_sec_num = batch_accum_fact.processing_sec_num + new.processing_sec_num, ");
				stmt.Append(string.Join("", SummedColumns.Select(c => c + " = batch_accum_fact." + c + " + new." + c + ", ")));
				stmt.Append("etl_job_key = new.etl_job_key ");
				// end_to_end_sec_num starts at 0: the snapshots carry no batch start time to measure from.
				stmt.Append("when not matched then insert (batch_key, docs_num, pages_num, end_to_end_sec_num, processing_sec_num, ");
				stmt.Append(string.Join(", ", SummedColumns) + ", etl_job_key) ");
				stmt.Append("values (new.batch_key, new.docs_num, new.pages_num, 0, new.processing_sec_num, ");
				stmt.Append(string.Join("", SummedColumns.Select(c => "new." + c + ", ")) + "new.etl_job_key)");

				int affectedRows;
				retVal += affectedRows = _dbProvider.ExecuteMergeQuery(string.Format(stmt.ToString(), batchSessSnapshotTempTable));
				_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());
			}

			return retVal;
		}
	}
}
