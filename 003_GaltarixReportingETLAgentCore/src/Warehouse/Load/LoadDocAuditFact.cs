/*
 * Loads document audit rows, staged in their own temporary table, into object_audit_fact. The
 * constructor points _tempTable at a name built from "doc_" plus the table name, so BulkLoad and
 * PerformUpdates both use that staging table. PerformUpdates runs only when rows were inserted. It
 * fills batch_key and doc_key in the staged rows from batch_dim and doc_dim by id, then inserts
 * all staged rows. It checks the service stop flag before each of the three statements and returns
 * the sum of their affected-row counts.
 */
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
	/// <summary>
	/// Summary description for LoadDocAuditFact.
	/// </summary>
	internal class LoadDocAuditFact : LoadDataTaskBase, ILoadDataTask
	{
		public LoadDocAuditFact(DataTable tObjectAuditFact, IDBMSProvider dbProvider)
			: base(tObjectAuditFact, dbProvider)
		{
			// use a document specific staging table name
			_tempTable = _dbProvider.GetTempTableName("doc_" + _tableName);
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
			return base.BulkLoad();
		}

		public int PerformUpdates()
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
				StringBuilder stmt = new StringBuilder();
				// Only staged rows whose batch_id matches a batch_dim row are updated; the others
				// keep their batch_key.
				stmt.Append("merge into {0} tmp using ");
				stmt.Append("( ");
				stmt.Append("select batch_key, batch_id from batch_dim ");
				stmt.Append(") new on (tmp.batch_id = new.batch_id) ");
				stmt.Append("when matched then update set ");
				stmt.Append("tmp.batch_key = new.batch_key ");

				retVal += affectedRows = _dbProvider.ExecuteMergeQuery(
					string.Format(stmt.ToString(), _tempTable));
				_logger.LogInfo(GetType(), "{0} rows affected ", affectedRows.ToString());

				// update the document keys
				_logger.LogInfo(this.GetType(), "Updating document keys ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				StringBuilder stmt2 = new StringBuilder();
				// The same matched-only merge, this time setting doc_key from doc_dim by doc_id.
				stmt2.Append("merge into {0} tmp using ");
				stmt2.Append("( ");
				stmt2.Append("select doc_key, doc_id from doc_dim ");
				stmt2.Append(") new on (tmp.doc_id = new.doc_id) ");
				stmt2.Append("when matched then update set ");
				stmt2.Append("tmp.doc_key = new.doc_key ");

				retVal += affectedRows = _dbProvider.ExecuteMergeQuery(
					string.Format(
					stmt2.ToString(), _tempTable));
				_logger.LogInfo(GetType(), "{0} rows affected ", affectedRows.ToString());

				// now insert into facts
				_logger.LogInfo(this.GetType(), "Inserting document audit facts ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				StringBuilder stmt3 = new StringBuilder();
				// The target table is named here rather than taken from _tableName.
				stmt3.Append("insert into object_audit_fact (");

				// On OracleDataProvider, object_audit_key is filled from
				// object_audit_fact_seq.nextval; for other providers the column is absent from
				// both lists. The two column lists must stay in the same order because the insert
				// maps by position.
				if (_dbProvider is OracleDataProvider)
				{
					stmt3.Append("object_audit_key,");
				}

				stmt3.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key ");
				stmt3.Append(")");

				stmt3.Append("select ");

				if (_dbProvider is OracleDataProvider)
				{
					stmt3.Append("object_audit_fact_seq.nextval,");
				}

				stmt3.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key");

				stmt3.Append(" from {0} ");


				retVal += affectedRows = _dbProvider.ExecuteNonQuery(string.Format(stmt3.ToString(), _tempTable));
				_logger.LogInfo(GetType(), "{0} rows affected ", affectedRows.ToString());
			}

			return retVal;
		}
	}
}
