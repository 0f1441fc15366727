using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
	/// <summary>
	/// Fills field_aggregate_fact from field_accum_fact: one row per field, batch, group value and
	/// field column, rebuilt for every batch that had a session in this job.
	/// </summary>
	internal class LoadAggregateFields : LoadDataTaskBase, ILoadDataTask
	{
		private int _etlJobKey = -1;

		public LoadAggregateFields(IDBMSProvider dbProvider, int etlJobKey)
			: base(null, dbProvider)
		{
			_etlJobKey = etlJobKey;
		}

		/// <summary>
		/// Runs after LoadFieldAccumFact and LoadDocAccumFact, whose rows it reads.
		/// </summary>
		public int PerformUpdates()
		{
			int retVal = 0;
			int affectedRows = 0;

			// 1) drop the aggregates of the batches this job touched
			_logger.LogInfo(this.GetType(), "delete field aggregates of this job's batches ...");
			if (Semaphore.GetInstance().IsManualServiceStopRequested())
			{
				throw new ServiceStoppingException();
			}
			retVal += affectedRows = _dbProvider.ExecuteNonQuery(string.Format(
				"delete from field_aggregate_fact where batch_key in (select batch_key from batch_sess_snapshot_fact where etl_job_key = {0})",
				_dbProvider.FormatParamPlaceHolder("etl_job_key")), _dbProvider.CreateParameter("etl_job_key", _etlJobKey));
			_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());

			// 2) aggregate every batch that has no aggregate rows
			_logger.LogInfo(this.GetType(), "insert field aggregates ...");
			if (Semaphore.GetInstance().IsManualServiceStopRequested())
			{
				throw new ServiceStoppingException();
			}
			StringBuilder stmt = new StringBuilder();
			stmt.Append("insert into field_aggregate_fact (field_key, batch_key, group_value_key, field_column_key, ");
			stmt.Append("total_docs_num, total_pages_num, total_fields_num, valid_corr_field_num, valid_incorr_field_num, ");
			stmt.Append("invalid_corr_field_num, invalid_incorr_field_num, total_chars_num, conf_corr_chars_num, ");
			stmt.Append("conf_incorr_chars_num, unconf_corr_chars_num, unconf_incorr_chars_num, etl_job_key) ");
			// The outer query counts each document once and takes its pages from doc_accum_fact.
			stmt.Append("select f.field_key, f.batch_key, f.group_value_key, f.field_column_key, ");
			stmt.Append("count(*), sum(coalesce(d.page_num, 0)), sum(f.fields_num), sum(f.valid_corr), sum(f.valid_incorr), ");
			stmt.Append("sum(f.invalid_corr), sum(f.invalid_incorr), sum(f.chars_num), sum(f.conf_corr), ");
			stmt.Append("sum(f.conf_incorr), sum(f.unconf_corr), sum(f.unconf_incorr), {0} ");
			// The inner query adds up the fields of each document (a table field has a row per
			// table row); the recognition status row says which of the four outcomes a field had.
			stmt.Append("from (select fa.field_key, fa.batch_key, fa.group_value_key, fa.field_column_key, fa.doc_key, ");
			stmt.Append("count(*) as fields_num, sum(coalesce(rs.valid_corr_num, 0)) as valid_corr, ");
			stmt.Append("sum(coalesce(rs.valid_incorr_num, 0)) as valid_incorr, sum(coalesce(rs.invalid_corr_num, 0)) as invalid_corr, ");
			stmt.Append("sum(coalesce(rs.invalid_incorr_num, 0)) as invalid_incorr, sum(fa.chars_recognized_num) as chars_num, ");
			stmt.Append("sum(fa.conf_corr_chars_num) as conf_corr, sum(fa.conf_incorr_chars_num) as conf_incorr, ");
			stmt.Append("sum(fa.unconf_corr_chars_num) as unconf_corr, sum(fa.unconf_incorr_chars_num) as unconf_incorr ");
			stmt.Append("from field_accum_fact fa left join field_recog_status_dim rs on rs.field_recog_status_key = fa.field_recog_status_key ");
			stmt.Append("where fa.is_deleted <> 1 and not exists (select 1 from field_aggregate_fact fg where fg.batch_key = fa.batch_key) ");
			stmt.Append("group by fa.field_key, fa.batch_key, fa.group_value_key, fa.field_column_key, fa.doc_key) f ");
			stmt.Append("left join doc_accum_fact d on d.doc_key = f.doc_key ");
			stmt.Append("group by f.field_key, f.batch_key, f.group_value_key, f.field_column_key");

			retVal += affectedRows = _dbProvider.ExecuteNonQuery(string.Format(stmt.ToString(),
				_dbProvider.FormatParamPlaceHolder("etl_job_key")), _dbProvider.CreateParameter("etl_job_key", _etlJobKey));
			_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());

			return retVal;
		}
	}
}
