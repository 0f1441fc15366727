/*
 * Loads staged batch field values into batch_field_fact and refreshes batch_dim. PerformUpdates
 * resolves each staged row's batch_key from batch_dim, inserts field facts whose batch and field
 * pair is new, then overwrites field values where the staged processing time is later than the one
 * held in batch_dim. A final step, run whenever the count passed to the constructor is positive,
 * updates batch_dim from the provider's temporary batch_dim table when the incoming processing
 * time is newer. The SQL Server and Oracle builders differ only in statement terminators and in
 * where the newer-time condition sits.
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
        class LoadBatchFieldFact : LoadDataTaskBase, ILoadDataTask
        {
            /// <summary>
            /// Count supplied by the caller; when above zero, PerformUpdates also runs the
            /// batch_dim refresh, even if this table staged no rows.
            /// </summary>
            private int _nBatchDimCount;

            public LoadBatchFieldFact(DataTable tBatchField, int nBatchDimCount, IDBMSProvider dbProvider)
                : 
                    base(tBatchField, dbProvider)
            {
                // Only this value decides whether the last step of PerformUpdates runs.
                _nBatchDimCount = nBatchDimCount;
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

            /// <summary>
            /// Updates the number of facts to add for an update operation existing facts.
            /// Updates the batch dim if there were newer values for batch dim fields.
            /// Returns the number of facts to add / update.
            /// </summary>
            /// <returns> Number of facts to add / update.</returns>
            public int PerformUpdates()
            {
                // nTotal sums the affected counts of up to four statements; with no staged rows
                // and a zero count it stays 0.
                int nTotal = 0;
                int nRowsAffected = 0;
                
                if (GetInsertedRowCount() > 0)
                {
                    _logger.LogInfo(GetType(), "Updating batch keys ...");
                    // The update that follows copies batch_key from batch_dim by batch_id. Its
                    // EXISTS clause leaves unmatched staged rows untouched, since the scalar
                    // subquery would otherwise set their key to NULL, and that subquery expects at
                    // most one batch_dim row per batch_id.
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    {
                        throw new ServiceStoppingException();
                    }

                    //Update the batch key
                    nTotal += nRowsAffected = _dbProvider.ExecuteNonQuery(string.Format("update {0} set {0}.batch_key = (select batch_dim.batch_key from batch_dim where {0}.batch_id = batch_dim.batch_id)" +
                        "where exists (select 1 from batch_dim where {0}.batch_id = batch_dim.batch_id)", _tempTable));
                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());

                    _logger.LogInfo(GetType(), "Inserting batch field facts ...");
                    // The insert that follows adds a staged row only when batch_field_fact has no
                    // row with the same field_key and batch_key, so pairs already present are left
                    // to the merge step.
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    {
                        throw new ServiceStoppingException();
                    }
                    nTotal += nRowsAffected = _dbProvider.ExecuteNonQuery(string.Format("insert into batch_field_fact (batch_key, field_key, field_value, etl_job_key) " +
                        " select batch_key, field_key, field_value, etl_job_key " +
                            " from {0} where not exists " +
                        " (select 1 from batch_field_fact where batch_field_fact.field_key={0}.field_key and batch_field_fact.batch_key = {0}.batch_key)", _tempTable));
                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());

                    _logger.LogInfo(GetType(), "Updating field values ...");
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    {
                        throw new ServiceStoppingException();
                    }

                    // This merge must run before the batch_dim refresh below: it compares the
                    // staged dt_last_proc_datetime with batch_dim's value, and once the refresh
                    // moves batch_dim to a time at or past the staged one the comparison fails.
                    // Example: batch_dim at 10:00 and a staged row at 10:05 updates the field
                    // value; with batch_dim already at 10:05 nothing changes.
                    StringBuilder sbMerge = _dbProvider is SqlDataProvider ? GetUpdateFieldValuesMSSQL() : GetUpdateFieldValuesOracle();

                    //Perform a merge to ensure that the latest values of the field are retained. Doing an update will not gurantee that the latest values are present
                    nTotal += nRowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(sbMerge.ToString(), _tempTable));
                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());                    
                }

                // Depends only on _nBatchDimCount, not on whether rows were staged here.
                if (_nBatchDimCount > 0)
                {
                    _logger.LogInfo(GetType(), "Update the set values in batch dim if there are newer values in the arrived data ...");
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    {
                        throw new ServiceStoppingException();
                    }

                    // SqlDataProvider gets the form with the time test inside WHEN MATCHED; other
                    // providers get it as a WHERE on the update.
                    StringBuilder sb = _dbProvider is SqlDataProvider ? GetUpdateValuesIfNewerArrivedMSSQL() : GetUpdateValuesIfNewerArrivedOracle();

                    // {0} is filled with the provider's temporary table name for "batch_dim", not
                    // with this task's _tempTable.
                    nTotal += nRowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(sb.ToString(), _dbProvider.GetTempTableName("batch_dim")));
                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());
                }

                return nTotal;
            }

            /// <summary>
            /// Source rows join staging to batch_dim on batch_key and keep only those processed
            /// later than batch_dim records. With only a matched branch, pairs missing from
            /// batch_field_fact are not added here, while pairs inserted by the previous step are
            /// matched and overwritten again when newer.
            /// </summary>
            private static StringBuilder GetUpdateFieldValuesOracle()
            {
                StringBuilder sbMerge = new StringBuilder();
                sbMerge.Append("merge into batch_field_fact ");
                sbMerge.Append("using ");
                sbMerge.Append("( ");
                sbMerge.Append("select distinct ");
                sbMerge.Append("b.batch_key, ");
                sbMerge.Append("t.field_key, ");
                sbMerge.Append("t.dt_last_proc_datetime, ");
                sbMerge.Append("t.field_value, ");
                sbMerge.Append("t.etl_job_key ");
                sbMerge.Append("from {0} t, batch_dim b where t.batch_key = b.batch_key ");
                sbMerge.Append("and t.dt_last_proc_datetime > b.dt_last_proc_datetime ");
                sbMerge.Append(") new on ");
                sbMerge.Append("( ");
                sbMerge.Append("batch_field_fact.batch_key = new.batch_key ");
                sbMerge.Append("and batch_field_fact.field_key = new.field_key ");
                sbMerge.Append(") ");
                sbMerge.Append("when matched then update set ");
                sbMerge.Append("batch_field_fact.field_value = new.field_value, ");
                sbMerge.Append("batch_field_fact.etl_job_key = new.etl_job_key ");
                return sbMerge;
            }

            /// <summary>
            /// Same statement as the Oracle form except for the closing semicolon, which SQL Server
            /// requires to end a MERGE.
            /// </summary>
            private static StringBuilder GetUpdateFieldValuesMSSQL()
            {
                StringBuilder sbMerge = new StringBuilder();
                sbMerge.Append("merge into batch_field_fact ");
                sbMerge.Append("using ");
                sbMerge.Append("( ");
                sbMerge.Append("select distinct ");
                sbMerge.Append("b.batch_key, ");
                sbMerge.Append("t.field_key, ");
                sbMerge.Append("t.dt_last_proc_datetime, ");
                sbMerge.Append("t.field_value, ");
                sbMerge.Append("t.etl_job_key ");
                sbMerge.Append("from {0} t, batch_dim b where t.batch_key = b.batch_key ");
                sbMerge.Append("and t.dt_last_proc_datetime > b.dt_last_proc_datetime ");
                sbMerge.Append(") new on ");
                sbMerge.Append("( ");
                sbMerge.Append("batch_field_fact.batch_key = new.batch_key ");
                sbMerge.Append("and batch_field_fact.field_key = new.field_key ");
                sbMerge.Append(") ");
                sbMerge.Append("when matched then update set ");
                sbMerge.Append("batch_field_fact.field_value = new.field_value, ");
                sbMerge.Append("batch_field_fact.etl_job_key = new.etl_job_key; ");
                return sbMerge;
            }

            /// <summary>
            /// Updates a matched batch_dim row only when the incoming dt_last_proc_datetime is
            /// later. batch_state, batch_priority, batch_name, batch_descr, batch_class_key,
            /// next_mod_key and etl_job_key are always replaced; the last-processed keys keep their
            /// stored value when the incoming one is -1. dt_last_proc_datetime follows the
            /// last_proc_date_key test, so an incoming row with a later time but last_proc_date_key
            /// -1 replaces the state columns yet leaves the stored time.
            /// </summary>
            private static StringBuilder GetUpdateValuesIfNewerArrivedOracle()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("merge into batch_dim ");
                sb.Append("using ");
                sb.Append("( ");
                sb.Append("select ");
                sb.Append("batch_key, ");
                sb.Append("batch_state, ");
                sb.Append("batch_priority, ");
                sb.Append("batch_name, ");
                sb.Append("batch_descr, ");
                sb.Append("last_proc_date_key, ");
                sb.Append("last_proc_time_key,");
                sb.Append("dt_last_proc_datetime, ");
                sb.Append("last_proc_station_key, ");
                sb.Append("last_proc_user_key, ");
                sb.Append("last_proc_mod_key, ");
                sb.Append("batch_class_key, ");
                sb.Append("next_mod_key, ");
                sb.Append("etl_job_key ");
                sb.Append("from {0} ");
                // An incoming key of -1 can never satisfy both tests, so such rows change nothing;
                // there is no insert branch.
                sb.Append(") new on (batch_dim.batch_key = new.batch_key and batch_dim.batch_key!= -1) ");
                sb.Append("when matched  "+
                    "then update set "+
                    "batch_dim.batch_state = new.batch_state, "+
                    "batch_dim.batch_priority = new.batch_priority, "+
                    "batch_dim.batch_name = new.batch_name, "+
                    "batch_dim.batch_descr = new.batch_descr, "+
                    "batch_dim.last_proc_date_key = CASE WHEN (new.last_proc_date_key != -1) THEN new.last_proc_date_key ELSE batch_dim.last_proc_date_key END, "+
                    "batch_dim.last_proc_time_key = CASE WHEN (new.last_proc_time_key != -1) THEN new.last_proc_time_key ELSE batch_dim.last_proc_time_key END, "+
                    "batch_dim.dt_last_proc_datetime = CASE WHEN (new.last_proc_date_key != -1) THEN new.dt_last_proc_datetime ELSE batch_dim.dt_last_proc_datetime END, "+
                    "batch_dim.last_proc_station_key = CASE WHEN (new.last_proc_station_key != -1) THEN new.last_proc_station_key ELSE batch_dim.last_proc_station_key END, "+
                    "batch_dim.last_proc_user_key = CASE WHEN (new.last_proc_user_key != -1) THEN new.last_proc_user_key ELSE batch_dim.last_proc_user_key END, "+
                    "batch_dim.last_proc_mod_key = CASE WHEN (new.last_proc_mod_key != -1) THEN new.last_proc_mod_key ELSE batch_dim.last_proc_mod_key END, "+
                    "batch_dim.batch_class_key = new.batch_class_key, "+
                    "batch_dim.next_mod_key = new.next_mod_key, "+
                    "batch_dim.etl_job_key = new.etl_job_key ");
                // Oracle places the newer-time condition as a WHERE on the update branch of the
                // MERGE.
                sb.Append("where new.dt_last_proc_datetime > batch_dim.dt_last_proc_datetime ");

                return sb;
            }

            /// <summary>
            /// Same rules as the Oracle form, with the time condition in WHEN MATCHED AND and the
            /// statement closed by the semicolon SQL Server requires.
            /// </summary>
            private static StringBuilder GetUpdateValuesIfNewerArrivedMSSQL()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("merge into batch_dim ");
                sb.Append("using ");
                sb.Append("( ");
                sb.Append("select ");
                sb.Append("batch_key, ");
                sb.Append("batch_state, ");
                sb.Append("batch_priority, ");
                sb.Append("batch_name, ");
                sb.Append("batch_descr, ");
                sb.Append("last_proc_date_key, ");
                sb.Append("last_proc_time_key,");
                sb.Append("dt_last_proc_datetime, ");
                sb.Append("last_proc_station_key, ");
                sb.Append("last_proc_user_key, ");
                sb.Append("last_proc_mod_key, ");
                sb.Append("batch_class_key, ");
                sb.Append("next_mod_key, ");
                sb.Append("etl_job_key ");
                sb.Append("from {0} ");
                sb.Append(") new on (batch_dim.batch_key = new.batch_key and batch_dim.batch_key!= -1) ");
                sb.Append("when matched and " +
                    "new.dt_last_proc_datetime > batch_dim.dt_last_proc_datetime " + 
                    "then update set " +
                    "batch_dim.batch_state = new.batch_state, " +
                    "batch_dim.batch_priority = new.batch_priority, " +
                    "batch_dim.batch_name = new.batch_name, " +
                    "batch_dim.batch_descr = new.batch_descr, " +
                    "batch_dim.last_proc_date_key = CASE WHEN (new.last_proc_date_key != -1) THEN new.last_proc_date_key ELSE batch_dim.last_proc_date_key END, " +
                    "batch_dim.last_proc_time_key = CASE WHEN (new.last_proc_time_key != -1) THEN new.last_proc_time_key ELSE batch_dim.last_proc_time_key END, " +
                    "batch_dim.dt_last_proc_datetime = CASE WHEN (new.last_proc_date_key != -1) THEN new.dt_last_proc_datetime ELSE batch_dim.dt_last_proc_datetime END, " +
                    "batch_dim.last_proc_station_key = CASE WHEN (new.last_proc_station_key != -1) THEN new.last_proc_station_key ELSE batch_dim.last_proc_station_key END, " +
                    "batch_dim.last_proc_user_key = CASE WHEN (new.last_proc_user_key != -1) THEN new.last_proc_user_key ELSE batch_dim.last_proc_user_key END, " +
                    "batch_dim.last_proc_mod_key = CASE WHEN (new.last_proc_mod_key != -1) THEN new.last_proc_mod_key ELSE batch_dim.last_proc_mod_key END, " +
                    "batch_dim.batch_class_key = new.batch_class_key, " +
                    "batch_dim.next_mod_key = new.next_mod_key, " +
                    "batch_dim.etl_job_key = new.etl_job_key; ");
                
                return sb;
            }

        }
    }
}
