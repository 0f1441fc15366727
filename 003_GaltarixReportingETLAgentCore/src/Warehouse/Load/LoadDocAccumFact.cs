/*
 * Maintains doc_accum_fact, which holds one accumulated row per document, from the document
 * session snapshot data of the current job. BulkLoad creates a temp table shaped like DocAccumFact
 * before the base load. PerformUpdates then runs six statements in a fixed order: seed missing
 * documents with zeroed rows, total the staged session values per document into the temp table,
 * add those totals to doc_accum_fact, then overwrite page count, field count and classification.
 * The later statements only update rows that already exist, which is why seeding must come first.
 * Any provider other than SqlDataProvider gets the merge-into form instead of the update-from
 * form.
 */
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
	/// <summary>
	/// Summary description for LoadDocAccumFact.
	/// </summary>
	internal class LoadDocAccumFact : LoadDataTaskBase, ILoadDataTask
	{
		/// <summary>
		/// Job key written into the etl_job_key column of every row the update statements touch. It
		/// is -1 until the constructor sets it.
		/// </summary>
		private int _etlJobKey = -1;
		/// <summary>
		/// Name of the temp table created in BulkLoad. Steps 2 and 3 of PerformUpdates read it, so
		/// BulkLoad must run first.
		/// </summary>
		private string _docAccumFactTempTable = string.Empty;

		/// <summary>
		/// No DataTable is passed to the base. The inserted-row count comes from
		/// docSnapshotRecCount, so PerformUpdates does its work only when that count is above zero.
		/// </summary>
		public LoadDocAccumFact(IDBMSProvider dbProvider, int etlJobKey, int docSnapshotRecCount)
			: base(null, dbProvider)
		{
			_etlJobKey = etlJobKey;
			SetInsertedRowCount(docSnapshotRecCount);
		}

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
			// setup fact table temp
			DocAccumFact docAccumFact = new DocAccumFact();
			DataTable tDocAccumFact = docAccumFact.CreateTableSchema();
			// The temp name comes from the provider, based on the schema's table name, and is kept
			// for the later statements.
			_docAccumFactTempTable = _dbProvider.GetTempTableName(tDocAccumFact.TableName);
			_dbProvider.CreateTempTable(_docAccumFactTempTable, tDocAccumFact);

			return base.BulkLoad();
		}

		public int PerformUpdates()
		{
			int retVal = 0;

			if (GetInsertedRowCount() > 0)
			{
				int affectedRows = 0;

				DocSessSnapshotFact docSessSnapshotFact = new DocSessSnapshotFact();
				// Builds the name of the document session snapshot staging table with the same
				// provider call. Steps 2, 4, 5 and 6 pass this name, and steps 2, 4 and 6 read the
				// rows staged under it.
				string docSessSnapshotTempTable = _dbProvider.GetTempTableName(docSessSnapshotFact.GetTableName());

				// *****************************************
				// Use same insert for all
				// *****************************************

				// 1) insert records not yet in doc_accum_fact

				_logger.LogInfo(this.GetType(), "insert not existing records into doc_accum_fact table ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}
				StringBuilder stmt = new StringBuilder();
				stmt.Append("insert into doc_accum_fact ");
				stmt.Append("(batch_key, doc_key, ms_in_ocr, ms_in_extr, ms_in_class, key_strok_num, ");
				stmt.Append("page_num, field_num, is_confly_classified, class_confidence_perc, etl_job_key) ");
				// Seeds one zeroed row, with etl_job_key -1, for each distinct batch_key and
				// doc_key pair whose doc_key is not yet in doc_accum_fact. The sums added in step
				// 3 start from these zeros. This reads the stored doc_sess_snapshot_fact, not the
				// staging table.
				stmt.Append("select distinct batch_key, doc_key, 0, 0, 0, 0, 0, 0 , 0, 0, -1 ");
				stmt.Append("from doc_sess_snapshot_fact where not exists ");
				stmt.Append("(");
				stmt.Append(" select 1 from doc_accum_fact where doc_accum_fact.doc_key = doc_sess_snapshot_fact.doc_key");
				stmt.Append(")");

				retVal += affectedRows = _dbProvider.ExecuteNonQuery(stmt.ToString());
				_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());


				// 2) insert sums from temp session into temporary accum table
				_logger.LogInfo(this.GetType(), "insert sums from temp session into temporary accum table ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				StringBuilder stmt2 = new StringBuilder();
				stmt2.Append("insert into {0} ");
				stmt2.Append("(batch_key, doc_key, ms_in_ocr, ms_in_extr, ms_in_class, key_strok_num, ");
				stmt2.Append("page_num, field_num, is_confly_classified, class_confidence_perc, etl_job_key) ");
				stmt2.Append("select ");
				stmt2.Append("batch_key, ");
				stmt2.Append("doc_key, ");
				stmt2.Append("sum(ms_in_ocr), ");
				stmt2.Append("sum(ms_in_extr), ");
				stmt2.Append("sum(ms_in_class), ");
				stmt2.Append("sum(key_strok_num), ");
				// default values for the rest
				stmt2.Append("0,0,0,0,{2} ");
				stmt2.Append("from {1} ");
				// Grouping gives one row per batch_key and doc_key pair. For example, two staged
				// sessions with ms_in_ocr 30 and 20 for one document become a single row with 50.
				stmt2.Append("group by batch_key, doc_key ");

				retVal += affectedRows = _dbProvider.ExecuteNonQuery(
					string.Format(stmt2.ToString(), _docAccumFactTempTable, docSessSnapshotTempTable, _etlJobKey));
				_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());


				// 3) update sums in doc_accum_fact table by adding the ones from the temp table
				_logger.LogInfo(this.GetType(), "update sums in doc_accum_fact table by adding the ones from the temp table ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				// Any provider that is not SqlDataProvider gets the Oracle merge statement.
				StringBuilder stmt3 = _dbProvider is SqlDataProvider ?
					GetUpdateSumsByAddNewValuesMSSQL() :
					GetUpdateSumsByAddNewValuesOracle();

				// Adds the per-document totals onto the stored values: a stored ms_in_ocr of 100
				// plus a staged total of 50 becomes 150. The step is additive, so running it twice
				// on the same staged data adds the totals twice.
				retVal += affectedRows =
					_dbProvider.ExecuteMergeQuery(string.Format(stmt3.ToString(),
					_docAccumFactTempTable, _etlJobKey));
				_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());


				// 4) and update others in doc_accum_fact table by adding the ones from the snapshot table
				_logger.LogInfo(this.GetType(), "update latest values from session snapshot ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				StringBuilder stmt4 = _dbProvider is SqlDataProvider ?
					GetUpdateLatestFromSessionSnapshotMSSQL() :
					GetUpdateLatestFromSessionSnapshotOracle();

				// Step 4 passes {0} as the job key and {1} as the staging table, a different
				// placeholder order from step 3.
				retVal += affectedRows =
					_dbProvider.ExecuteMergeQuery(string.Format(
					stmt4.ToString(), _etlJobKey, docSessSnapshotTempTable));
				_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());

				// 5) update field numbers
				_logger.LogInfo(this.GetType(), "update latest field number from session snapshot ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}
				// Step 5 counts fields over every document in field_accum_fact, not only the
				// staged ones, so field_num is refreshed for every matching doc_key found there.
				StringBuilder stmt5 = _dbProvider is SqlDataProvider ?
					GetUpdateFieldsFromSessionSnapshotMSSQL() :
					GetUpdateFieldsFromSessionSnapshotOracle();

				retVal += affectedRows =
					_dbProvider.ExecuteMergeQuery(string.Format(
					stmt5.ToString(), _etlJobKey, docSessSnapshotTempTable));
				_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());

				// 6) update document classification
				_logger.LogInfo(this.GetType(), "update classification from session snapshot ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				StringBuilder stmt6 =
					_dbProvider is SqlDataProvider ?
					GetUpdateClassificationFromSessionSnapshotMSSQL() :
					GetUpdateClassificationFromSessionSnapshotOracle();

				// The value 4 fills {0}, the bit pattern tested against session_type; {1} is the
				// job key and {2} is the staging table.
				retVal += affectedRows =
					_dbProvider.ExecuteMergeQuery(
					string.Format(stmt6.ToString(), 4, _etlJobKey, docSessSnapshotTempTable));

				_logger.LogInfo(this.GetType(), "{0} rows affected ", affectedRows.ToString());


			}

			// done
			return retVal;
		}

		/// <summary>
		/// For each staged document, takes the stored session with the latest dt_end_datetime among
		/// those whose session_type has all bits of {0} set, and copies its classification flag and
		/// confidence. With 4, a session_type of 6 qualifies because 6 &amp; 4 = 4, and 3 does not.
		/// Documents without such a session keep their values.
		/// </summary>
		private static StringBuilder GetUpdateClassificationFromSessionSnapshotOracle()
		{
			StringBuilder stmt6 = new StringBuilder();
			stmt6.Append("merge into doc_accum_fact using ");
			stmt6.Append("( ");
			stmt6.Append("select ");
			stmt6.Append("ds_max.doc_key, ");
			stmt6.Append("is_confly_classified, ");
			stmt6.Append("class_confidence_perc, ");
			stmt6.Append("{1} as etl_job_key ");
			stmt6.Append("from doc_sess_snapshot_fact ds, ");
			stmt6.Append("( ");
			stmt6.Append("select doc_key, ");
			stmt6.Append("max(dt_end_datetime) as maxTime ");
			stmt6.Append("from doc_sess_snapshot_fact ");
			stmt6.Append("where exists (select 1 from {2} tmp where tmp.doc_key = doc_sess_snapshot_fact.doc_key) ");
			stmt6.Append("and bitand(session_type, {0}) = {0} ");
			stmt6.Append("group by doc_key ");
			stmt6.Append(") ds_max ");
			stmt6.Append("where ");
			stmt6.Append("ds.doc_key = ds_max.doc_key ");
			stmt6.Append("and ds_max.maxTime = ds.dt_end_datetime ");
			stmt6.Append("and bitand(ds.session_type, {0}) = {0} ");
			stmt6.Append(") new on (doc_accum_fact.doc_key = new.doc_key) ");
			stmt6.Append("when matched then update set ");
			stmt6.Append("is_confly_classified = new.is_confly_classified, ");
			stmt6.Append("class_confidence_perc = new.class_confidence_perc, ");
			stmt6.Append("etl_job_key = new.etl_job_key ");
			return stmt6;
		}

		/// <summary>
		/// Uses the same selection as the Oracle form, with T-SQL's &amp; operator. ISNULL turns a
		/// null flag or confidence from the chosen session into 0, which the Oracle form does not
		/// do.
		/// </summary>
		private static StringBuilder GetUpdateClassificationFromSessionSnapshotMSSQL()
		{
			StringBuilder stmt6 = new StringBuilder();
			stmt6.Append("update doc_accum_fact set ");
			stmt6.Append("is_confly_classified = ISNULL(ds.is_confly_classified,0), ");
			stmt6.Append("class_confidence_perc = ISNULL(ds.class_confidence_perc,0), ");
			stmt6.Append("etl_job_key = {1} ");

			stmt6.Append("from doc_sess_snapshot_fact ds, ");
			stmt6.Append("(");
			stmt6.Append("   select doc_key, ");
			stmt6.Append("   max(dt_end_datetime) as maxTime ");
			stmt6.Append("   from doc_sess_snapshot_fact ");
			stmt6.Append("   where exists (select 1 from {2} tmp where tmp.doc_key = doc_sess_snapshot_fact.doc_key) ");
			stmt6.Append("   and session_type & {0} = {0} ");
			stmt6.Append("   group by doc_key ");
			stmt6.Append(") ds_max ");
			stmt6.Append("where doc_accum_fact.doc_key = ds_max.doc_key ");
			stmt6.Append("and doc_accum_fact.doc_key = ds.doc_key ");
			stmt6.Append("and ds_max.maxTime = ds.dt_end_datetime ");
			stmt6.Append("and ds.session_type & {0} = {0} ");
			return stmt6;
		}

		/// <summary>
		/// For each document present in the staging table, finds the stored snapshot row with the
		/// latest dt_end_datetime across all of that document's sessions and copies its page_num.
		/// page_num is overwritten, not summed.
		/// </summary>
		private StringBuilder GetUpdateLatestFromSessionSnapshotOracle()
		{
			StringBuilder stmt4 = new StringBuilder();

			stmt4.Append("merge into doc_accum_fact ");
			stmt4.Append("using ");
			stmt4.Append("( ");
			stmt4.Append("select ");
			stmt4.Append("ds.doc_key, ");
			stmt4.Append("ds.page_num, {0} as etl_job_key ");
			stmt4.Append("from doc_sess_snapshot_fact ds, ");
			stmt4.Append("( ");
			stmt4.Append("select doc_key, max(dt_end_datetime) as maxTime ");
			stmt4.Append("from doc_sess_snapshot_fact ");
			stmt4.Append("where exists (select 1 from {1} tmp ");
			stmt4.Append("where tmp.doc_key = doc_sess_snapshot_fact.doc_key) ");
			stmt4.Append("group by doc_key ");
			stmt4.Append(") ds_max ");
			stmt4.Append("where ds.doc_key = ds_max.doc_key ");
			stmt4.Append("and ds.dt_end_datetime = ds_max.maxTime ");
			stmt4.Append(") new on (doc_accum_fact.doc_key = new.doc_key) ");
			stmt4.Append("when matched then update set ");
			stmt4.Append("page_num = new.page_num, ");
			stmt4.Append("etl_job_key = new.etl_job_key ");
			return stmt4;
		}

		/// <summary>
		/// T-SQL counterpart of the Oracle statement above. It joins doc_accum_fact, the
		/// latest-time subquery and the snapshot rows in one update-from.
		/// </summary>
		private StringBuilder GetUpdateLatestFromSessionSnapshotMSSQL()
		{
			StringBuilder stmt4 = new StringBuilder();
			stmt4.Append("update doc_accum_fact set ");
			stmt4.Append("page_num = ds.page_num, ");
			stmt4.Append("etl_job_key = {0}");
			stmt4.Append("from doc_sess_snapshot_fact ds, ");
			stmt4.Append("(");
			stmt4.Append("  select distinct doc_key, ");
			stmt4.Append("  max(dt_end_datetime) as maxTime ");
			stmt4.Append("  from doc_sess_snapshot_fact ");
			stmt4.Append("  where exists (select 1 from {1} tmp where tmp.doc_key = doc_sess_snapshot_fact.doc_key) ");
			stmt4.Append("  group by doc_key ");
			stmt4.Append(") ds_max ");
			stmt4.Append("where doc_accum_fact.doc_key = ds_max.doc_key ");
			stmt4.Append("and doc_accum_fact.doc_key = ds.doc_key ");
			stmt4.Append("and ds_max.maxTime = ds.dt_end_datetime ");
			return stmt4;
		}

		/// <summary>
		/// Counts field_accum_fact rows with is_deleted not equal to 1 for each doc_key and writes
		/// the count to field_num on matching documents. Documents with no such fields are not
		/// touched.
		/// </summary>
		private StringBuilder GetUpdateFieldsFromSessionSnapshotOracle()
		{
			StringBuilder stmt5 = new StringBuilder();
			stmt5.Append("merge into doc_accum_fact using ");
			stmt5.Append("( ");
			stmt5.Append("select ");
			stmt5.Append("faf.doc_key, ");
			stmt5.Append("faf.doc_field_num, ");
			stmt5.Append("{0} as etl_job_key ");
			stmt5.Append("from ");
			stmt5.Append("( ");
			stmt5.Append("select doc_key, ");
			stmt5.Append("count(field_accum_key) as doc_field_num ");
			stmt5.Append("from field_accum_fact ");
			stmt5.Append("where is_deleted <> 1 ");
			stmt5.Append("group by doc_key ");
			stmt5.Append(") faf ");
			stmt5.Append(") new on (doc_accum_fact.doc_key = new.doc_key) ");
			stmt5.Append("when matched then update set ");
			stmt5.Append("field_num = new.doc_field_num, ");
			stmt5.Append("etl_job_key = new.etl_job_key ");
			return stmt5;
		}

		/// <summary>
		/// T-SQL counterpart of the field count merge, with the same is_deleted filter.
		/// </summary>
		private StringBuilder GetUpdateFieldsFromSessionSnapshotMSSQL()
		{
			StringBuilder stmt5 = new StringBuilder();
			stmt5.Append("update doc_accum_fact set ");
			stmt5.Append("field_num = faf.doc_field_num, ");
			stmt5.Append("etl_job_key = {0} ");
			stmt5.Append("from ");
			stmt5.Append("(");
			stmt5.Append("  select doc_key, ");
			stmt5.Append("  count(field_accum_key) as doc_field_num  ");
			stmt5.Append("  from field_accum_fact ");
			stmt5.Append("  where is_deleted <> 1 ");
			stmt5.Append("  group by doc_key ");
			stmt5.Append(") faf ");
			stmt5.Append("where doc_accum_fact.doc_key = faf.doc_key ");
			return stmt5;
		}

		/// <summary>
		/// Merges the per-document totals from the temp table ({0}) into doc_accum_fact. Only
		/// matched rows are updated, so a document without a seeded row from step 1 gets no sums.
		/// </summary>
		private static StringBuilder GetUpdateSumsByAddNewValuesOracle()
		{
			StringBuilder stmt3 = new StringBuilder();
			stmt3.Append("merge into doc_accum_fact using ");
			stmt3.Append("( ");
			stmt3.Append("select ");
			stmt3.Append("doc_key, ");
			stmt3.Append("ms_in_ocr, ");
			stmt3.Append("ms_in_extr, ");
			stmt3.Append("ms_in_class, ");
			stmt3.Append("key_strok_num, ");
			stmt3.Append("{1} as etl_job_key ");
			stmt3.Append("from {0} ");

			stmt3.Append(") new on (doc_accum_fact.doc_key = new.doc_key) ");
			stmt3.Append("when matched then update set ");
			stmt3.Append("ms_in_ocr = doc_accum_fact.ms_in_ocr + new.ms_in_ocr, ");
			stmt3.Append("ms_in_extr = doc_accum_fact.ms_in_extr + new.ms_in_extr, ");
			stmt3.Append("ms_in_class = doc_accum_fact.ms_in_class + new.ms_in_class, ");
			stmt3.Append("key_strok_num = doc_accum_fact.key_strok_num + new.key_strok_num, ");
			stmt3.Append("etl_job_key = new.etl_job_key ");
			return stmt3;
		}

		/// <summary>
		/// T-SQL form of the additive update, with the temp table aliased df and joined on doc_key.
		/// </summary>
		private static StringBuilder GetUpdateSumsByAddNewValuesMSSQL()
		{
			StringBuilder stmt3 = new StringBuilder();
			stmt3.Append("update doc_accum_fact set ");
			stmt3.Append("ms_in_ocr = doc_accum_fact.ms_in_ocr + df.ms_in_ocr, ");
			stmt3.Append("ms_in_extr = doc_accum_fact.ms_in_extr + df.ms_in_extr, ");
			stmt3.Append("ms_in_class = doc_accum_fact.ms_in_class + df.ms_in_class, ");
			stmt3.Append("key_strok_num = doc_accum_fact.key_strok_num + df.key_strok_num, ");
			stmt3.Append("etl_job_key = {1} ");
			stmt3.Append("from {0} df ");
			stmt3.Append("where df.doc_key = doc_accum_fact.doc_key ");
			return stmt3;
		}
	}
}
