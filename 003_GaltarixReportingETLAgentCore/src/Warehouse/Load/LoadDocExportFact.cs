/*
 * Copies staged document export rows into doc_export_fact after resolving each row's doc_key from
 * doc_dim by doc_id. PerformUpdates does nothing when no rows were recorded as inserted. It checks
 * the stop flag before each statement and returns the two statements' combined row count.
 */
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
	/// <summary>
	/// Summary description for LoadDocExportFact.
	/// </summary>
	internal class LoadDocExportFact : LoadDataTaskBase, ILoadDataTask
	{
		public LoadDocExportFact(DataTable tObjectAuditFact, IDBMSProvider dbProvider)
			: base(tObjectAuditFact, dbProvider)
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

		public int PerformUpdates()
		{
			int retVal = 0;

			if (GetInsertedRowCount() > 0)
			{
				int affectedRows = 0;

				// update the document keys
				_logger.LogInfo(this.GetType(), "Updating document keys ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				// The exists clause limits the update to rows with a matching doc_id. Unmatched
				// rows keep their doc_key instead of getting null from the subquery.
				retVal += affectedRows = _dbProvider.ExecuteNonQuery(
					string.Format(
					"update {0} set {0}.doc_key = (select doc_dim.doc_key from doc_dim where {0}.doc_id = doc_dim.doc_id) " +
					" where exists (select 1 from doc_dim where {0}.doc_id = doc_dim.doc_id) ", _tempTable));
				_logger.LogInfo(GetType(), "{0} rows affected ", affectedRows.ToString());

				// now insert into facts
				_logger.LogInfo(this.GetType(), "Inserting export document facts ...");
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				// Inserts every staged row, whether or not its doc_key was resolved above.
				retVal += affectedRows = _dbProvider.ExecuteNonQuery(
					"insert into doc_export_fact " +
					"(doc_key, export_mod_key, export_date_key, export_time_key, export_station_key, export_doc_id, etl_job_key) " +
					" select doc_key, export_mod_key, export_date_key, export_time_key, export_station_key, export_doc_id, etl_job_key " +
					" from " + _tempTable);
				_logger.LogInfo(GetType(), "{0} rows affected ", affectedRows.ToString());
			}

			return retVal;
		}
	}
}
