/*
 * Moves staged audit rows into object_audit_fact. PerformUpdates first resolves each staged row's
 * batch_key from batch_dim by matching batch_id, then copies every staged row into the fact table
 * with one insert-select. The staging table is named in the constructor, and the SQL is built
 * against it with string.Format; loading, cleanup and disposal of that table stay with
 * LoadDataTaskBase. A manual service stop is checked before each statement and aborts the method
 * with ServiceStoppingException.
 */
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;

namespace Galtarix.Reporting.ETLAgent.Core
{
    namespace Warehouse.Load
    {
        class LoadBatchAuditFact : LoadDataTaskBase, ILoadDataTask
        {
            public LoadBatchAuditFact(DataTable tObjectAuditFact, IDBMSProvider dbProvider)
                :
                base(tObjectAuditFact, dbProvider)
            {
                // Runs after the base constructor, so _tableName is already set; the staged rows
                // are read from the provider's temporary table for "batch_" plus that name.
                _tempTable = _dbProvider.GetTempTableName("batch_"+_tableName);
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
                int nTotal = 0;
                // With no staged rows both statements are skipped and 0 is returned without
                // touching the database.
                if (GetInsertedRowCount() > 0)
                {
                    int nRowsAffected = 0;
                    _logger.LogInfo(GetType(), "Updating batch keys in temporary table ...");
                    // A stop request is honoured only between statements; a statement that has
                    // already run is not undone here.
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    {
                        throw new ServiceStoppingException();
                    }

                    // The {0} placeholder receives _tempTable, so any literal brace added to this
                    // SQL must be doubled for string.Format. A staged row whose batch_id has no
                    // batch_dim row is not matched and keeps the batch_key it was staged with.
                    StringBuilder sbBatchKey = new StringBuilder();
                    sbBatchKey.Append("merge into {0} tmp using ");
                    sbBatchKey.Append("( ");
                    sbBatchKey.Append("select batch_key, batch_id from batch_dim ");
                    sbBatchKey.Append(") new on (tmp.batch_id = new.batch_id) ");
                    sbBatchKey.Append("when matched then update set ");
                    sbBatchKey.Append("tmp.batch_key = new.batch_key ");
                    
                    // Keys must be resolved before the insert below, because that insert copies
                    // batch_key straight from the staging table.
                    nTotal += nRowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(sbBatchKey.ToString(), _tempTable));

                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());
                    _logger.LogInfo(GetType(), "Inserting batch audit facts ...");
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    {
                        throw new ServiceStoppingException();
                    }
                    StringBuilder sbInsertQuery = new StringBuilder();
                    sbInsertQuery.Append("insert into object_audit_fact (");
                    // On Oracle the surrogate key comes from object_audit_fact_seq.nextval, paired
                    // with the select item added below; on other providers the column is left out
                    // of the list and its value is left to the database.
                    if (_dbProvider is OracleDataProvider)
                    {
                        sbInsertQuery.Append("object_audit_key,");
                    }

                    sbInsertQuery.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key ");
                    sbInsertQuery.Append(")");
                    sbInsertQuery.Append("select ");
                    if (_dbProvider is OracleDataProvider)
                    {
                        sbInsertQuery.Append("object_audit_fact_seq.nextval,");
                    }
                    sbInsertQuery.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key");

                    sbInsertQuery.Append(" from {0} ");
                    // nTotal adds both counts, so 10 staged rows that all match batch_dim return
                    // 10 merged plus 10 inserted, 20.
                    nTotal += nRowsAffected = _dbProvider.ExecuteNonQuery(string.Format(sbInsertQuery.ToString(), _tempTable));
                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());
                }

                return nTotal;
            }
        }
    }
}
