/*
 * Loads staged batch rows into batch_dim. PerformUpdates first copies existing batch_key values
 * from batch_dim into the staging table by batch_id, then merges the staging table into batch_dim
 * on batch_key, updating matched rows column by column and inserting the rest.
 * UpdateWithLatestValues applies the same column rules as that merge's update branch through a
 * provider-specific statement: GetUpdateStatusInfoMSSQL builds an UPDATE with a FROM join for SQL
 * Server, and GetUpdateStatusInfoOracle builds a MERGE for other providers. A batch_dim row keyed
 * -1 is never matched or changed. DumpTable writes a DataTable out as comma-separated text.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using System.IO;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;

namespace Galtarix.Reporting.ETLAgent.Core
{
    namespace Warehouse.Load
    {
        class LoadBatchDim : LoadDataTaskBase, ILoadDataTask
        {
            public LoadBatchDim(DataTable tBatchDim, IDBMSProvider dbProvider)
                : 
                    base(tBatchDim, dbProvider)
            {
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
               
                // Without staged rows nothing is sent to the database and 0 is returned.
                if (GetInsertedRowCount() > 0)
                {
                    int nRowsAffected = 0;
                    _logger.LogInfo(GetType(), "Update keys ...");
                    // A stop request is honoured only between statements; the key merge or the
                    // data merge that already ran is not undone here.
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    {
                        throw new ServiceStoppingException();
                    }
                    
                    // Matches staged rows to batch_dim by batch_id but skips batch_dim rows keyed
                    // -1, so a staged row only ever gains a real key. A row whose batch_id is
                    // unknown keeps its staged batch_key, and that value decides below whether it
                    // is updated or inserted.
                    StringBuilder sbBatchKey = new StringBuilder();
                    sbBatchKey.Append("merge into {0} tmp using ");
                    sbBatchKey.Append("( ");
                    sbBatchKey.Append("select batch_key, batch_id from batch_dim ");
                    sbBatchKey.Append(") new on (tmp.batch_id = new.batch_id and new.batch_key != -1) ");
                    sbBatchKey.Append("when matched then update set ");
                    sbBatchKey.Append("tmp.batch_key = new.batch_key ");

                    // This step must come first: the merge below joins on batch_key, so a staged
                    // row whose key was not resolved here would be treated as new and inserted.
                    nTotal += nRowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(sbBatchKey.ToString(), _tempTable));
                    
                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());
                    _logger.LogInfo(GetType(), "Merging batch data ...");
                    if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    {
                        throw new ServiceStoppingException();
                    }

                    // Example of the update rules: a staged row matched to key 42 with
                    // create_user_key -1, is_exported 0 and is_deleted 1 keeps the stored
                    // create_user_key and export columns, sets is_deleted to 1 with the staged
                    // delete date and time keys, and overwrites etl_job_key. Once is_exported or
                    // is_deleted is 1 in batch_dim, a later staged 0 never clears it.
                    StringBuilder sbMerge = new StringBuilder();
                    sbMerge.Append("merge into batch_dim using ");
                    sbMerge.Append("( ");
                    sbMerge.Append("select ");
                    sbMerge.Append("batch_key, batch_name, batch_id, create_date_key, create_time_key, export_date_key, export_time_key, delete_date_key, delete_time_key, last_proc_date_key, last_proc_time_key, create_station_key, create_user_key, last_proc_station_key, last_proc_user_key, last_proc_mod_key, dt_last_proc_datetime, next_mod_key, batch_state, batch_class_key, batch_priority, batch_descr, is_exported, is_deleted, etl_job_key, product_key ");
                    sbMerge.Append("from {0} ");
                    // Because of the batch_key != -1 test, a staged row carrying key -1, or any
                    // key not present in batch_dim, falls to the insert branch.
                    sbMerge.Append(") new on (batch_dim.batch_key = new.batch_key and batch_dim.batch_key != -1) ");
                    sbMerge.Append("when matched then update set ");
                    // On a match only the creation, export, deletion and etl_job_key columns are
                    // written; name, state, class, priority and last-processed columns keep their
                    // stored values.
                    sbMerge.Append("batch_dim.create_station_key = CASE WHEN (new.create_station_key <> -1) THEN new.create_station_key ELSE batch_dim.create_station_key END, ");
	                sbMerge.Append("batch_dim.create_user_key = CASE WHEN (new.create_user_key <> -1) THEN new.create_user_key ELSE batch_dim.create_user_key END, ");
	                sbMerge.Append("batch_dim.create_time_key = CASE WHEN (new.create_time_key <> -1) THEN new.create_time_key ELSE batch_dim.create_time_key END, ");
	                sbMerge.Append("batch_dim.create_date_key = CASE WHEN (new.create_date_key <> -1) THEN new.create_date_key ELSE batch_dim.create_date_key END, ");
	                sbMerge.Append("batch_dim.is_exported = CASE WHEN (new.is_exported = 1) THEN 1 ELSE batch_dim.is_exported END, ");
	                sbMerge.Append("batch_dim.export_time_key = CASE WHEN (new.is_exported = 1) THEN new.export_time_key ELSE batch_dim.export_time_key END, ");
	                sbMerge.Append("batch_dim.export_date_key = CASE WHEN (new.is_exported = 1) THEN new.export_date_key ELSE batch_dim.export_date_key END, ");
	                sbMerge.Append("batch_dim.is_deleted = CASE WHEN (new.is_deleted = 1) THEN 1 ELSE batch_dim.is_deleted END, ");
	                sbMerge.Append("batch_dim.delete_time_key = CASE WHEN (new.is_deleted = 1) THEN new.delete_time_key ELSE batch_dim.delete_time_key END, ");
	                sbMerge.Append("batch_dim.delete_date_key = CASE WHEN (new.is_deleted = 1) THEN new.delete_date_key ELSE batch_dim.delete_date_key END, ");
	                sbMerge.Append("batch_dim.etl_job_key = new.etl_job_key ");
                    // batch_key is not in the insert column list, so the staged key is never
                    // written and the new row's key is left to the database.
                    sbMerge.Append("when not matched then insert ");
                    sbMerge.Append(" (batch_name, batch_id, create_date_key, create_time_key, export_date_key, export_time_key, delete_date_key, delete_time_key, last_proc_date_key, last_proc_time_key, create_station_key, create_user_key, last_proc_station_key, last_proc_user_key, last_proc_mod_key, dt_last_proc_datetime, next_mod_key, batch_state, batch_class_key, batch_priority, batch_descr, is_exported, is_deleted, etl_job_key, product_key) ");
                    sbMerge.Append(" values ");
                    sbMerge.Append(" (new.batch_name, new.batch_id, new.create_date_key, new.create_time_key, new.export_date_key, new.export_time_key, new.delete_date_key, new.delete_time_key, new.last_proc_date_key, new.last_proc_time_key, new.create_station_key, new.create_user_key, new.last_proc_station_key, new.last_proc_user_key, new.last_proc_mod_key, new.dt_last_proc_datetime, new.next_mod_key, new.batch_state, new.batch_class_key, new.batch_priority, new.batch_descr, new.is_exported, new.is_deleted, new.etl_job_key, new.product_key) ");
                    
                    // This count covers both updated and inserted rows and is added to the
                    // key-merge count; 5 resolved keys and 8 merged rows return 13.
                    nTotal += nRowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(sbMerge.ToString(), _tempTable));
                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());
                }

                return nTotal;
            }

            /// <summary>
            /// Runs one statement that applies the creation, export, deletion and etl_job_key rules
            /// of PerformUpdates to batch_dim rows already keyed in the staging table, and returns
            /// the affected-row count from ExecuteMergeQuery.
            /// </summary>
            private int UpdateWithLatestValues()
            {
                StringBuilder sb = new StringBuilder();
                int t = 0;

                // SqlDataProvider gets the UPDATE-with-FROM form and every other provider gets the
                // MERGE form; both carry {0} for _tempTable.
                StringBuilder sbMerge = _dbProvider is SqlDataProvider ? GetUpdateStatusInfoMSSQL() : GetUpdateStatusInfoOracle();
                t += _dbProvider.ExecuteMergeQuery(string.Format(sbMerge.ToString(), _tempTable));

                return t;
            }

            /// <summary>
            /// MERGE with only a matched branch, so staged rows without a batch_dim match are
            /// ignored rather than inserted; the inner select lists just the columns the update
            /// reads.
            /// </summary>
            private static StringBuilder GetUpdateStatusInfoOracle()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("merge into batch_dim using ");
                sb.Append("( ");
                sb.Append("select ");
                sb.Append("batch_key, ");
                sb.Append("create_station_key , ");
                sb.Append("create_user_key , ");
                sb.Append("create_time_key , ");
                sb.Append("create_date_key, ");
                sb.Append("is_exported, ");
                sb.Append("export_time_key , ");
                sb.Append("export_date_key, ");
                sb.Append("is_deleted , ");
                sb.Append("delete_time_key, ");
                sb.Append("delete_date_key, ");
                sb.Append("etl_job_key ");
                sb.Append("from {0} ");
                sb.Append(") new on (batch_dim.batch_key = new.batch_key and batch_dim.batch_key != -1) ");
                sb.Append("when matched then update set ");
                sb.Append("batch_dim.create_station_key = CASE WHEN (new.create_station_key <> -1) THEN new.create_station_key ELSE batch_dim.create_station_key END, ");
                sb.Append("batch_dim.create_user_key = CASE WHEN (new.create_user_key <> -1) THEN new.create_user_key ELSE batch_dim.create_user_key END, ");
                sb.Append("batch_dim.create_time_key = CASE WHEN (new.create_time_key <> -1) THEN new.create_time_key ELSE batch_dim.create_time_key END, ");
                sb.Append("batch_dim.create_date_key = CASE WHEN (new.create_date_key <> -1) THEN new.create_date_key ELSE batch_dim.create_date_key END, ");
                sb.Append("batch_dim.is_exported = CASE WHEN (new.is_exported = 1) THEN 1 ELSE batch_dim.is_exported END, ");
                sb.Append("batch_dim.export_time_key = CASE WHEN (new.is_exported = 1) THEN new.export_time_key ELSE batch_dim.export_time_key END, ");
                sb.Append("batch_dim.export_date_key = CASE WHEN (new.is_exported = 1) THEN new.export_date_key ELSE batch_dim.export_date_key END, ");
                sb.Append("batch_dim.is_deleted = CASE WHEN (new.is_deleted = 1) THEN 1 ELSE batch_dim.is_deleted END, ");
                sb.Append("batch_dim.delete_time_key = CASE WHEN (new.is_deleted = 1) THEN new.delete_time_key ELSE batch_dim.delete_time_key END, ");
                sb.Append("batch_dim.delete_date_key = CASE WHEN (new.is_deleted = 1) THEN new.delete_date_key ELSE batch_dim.delete_date_key END, ");
                sb.Append("batch_dim.etl_job_key = new.etl_job_key ");
                return sb;
            }

            /// <summary>
            /// SQL Server form: an UPDATE joined to the staging table aliased b, with the same CASE
            /// rules as the Oracle form; its WHERE clause does the work of the MERGE condition,
            /// including the exclusion of key -1.
            /// </summary>
            private static StringBuilder GetUpdateStatusInfoMSSQL()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("update ");
                sb.Append("batch_dim ");
                sb.Append("set ");
                sb.Append("create_station_key = CASE WHEN (b.create_station_key <> -1) THEN b.create_station_key ELSE batch_dim.create_station_key END, ");
                sb.Append("create_user_key = CASE WHEN (b.create_user_key <> -1) THEN b.create_user_key ELSE batch_dim.create_user_key END, ");
                sb.Append("create_time_key = CASE WHEN (b.create_time_key <> -1) THEN b.create_time_key ELSE batch_dim.create_time_key END, ");
                sb.Append("create_date_key = CASE WHEN (b.create_date_key <> -1) THEN b.create_date_key ELSE batch_dim.create_date_key END, ");
                sb.Append("is_exported = CASE WHEN (b.is_exported = 1) THEN 1 ELSE  batch_dim.is_exported END, ");
                sb.Append("export_date_key = CASE WHEN (b.is_exported = 1) THEN b.export_date_key ELSE batch_dim.export_date_key END, ");
                sb.Append("export_time_key = CASE WHEN (b.is_exported = 1) THEN b.export_time_key ELSE batch_dim.export_time_key END, ");
                sb.Append("is_deleted =  CASE WHEN (b.is_deleted = 1) THEN 1 ELSE batch_dim.is_deleted END, ");
                sb.Append("delete_time_key = CASE WHEN (b.is_deleted = 1) THEN b.delete_time_key ELSE batch_dim.delete_time_key END, ");
                sb.Append("delete_date_key = CASE WHEN (b.is_deleted = 1) THEN b.delete_date_key ELSE batch_dim.delete_date_key END, ");
                sb.Append("etl_job_key = b.etl_job_key ");
                sb.Append("from {0} b ");
                sb.Append("where batch_dim.batch_key = b.batch_key and batch_dim.batch_key != -1 ");
                return sb;
            }

            /// <summary>
            /// Builds a header line of column names, then one line per row, each value preceded by
            /// a comma and a space, so every line starts with ", "; for columns A and B the header
            /// reads ", A, B".
            /// </summary>
            private void DumpTable(DataTable table)
            {
                string sRow = string.Empty;
                string sColumn = string.Empty;

                foreach (DataColumn dc in table.Columns)
                {
                    sColumn = sColumn + ", " + dc.ColumnName;
                }
                sRow = sRow + sColumn + Environment.NewLine;


                foreach (DataRow row in table.Rows)
                {
                    string sValue = string.Empty;

                    foreach (DataColumn dc in table.Columns)
                    {
                        // Values are looked up by column name and converted with ToString, so a
                        // DBNull value yields an empty field.
                        sValue = sValue + ", " + row[dc.ColumnName].ToString();
                    }
                    sRow = sRow + sValue + Environment.NewLine;
                }

                // Overwrites the same fixed local file on every call.
                File.WriteAllText(@"c:\temp\temp.csv", sRow);
            }
        }
    }
}
