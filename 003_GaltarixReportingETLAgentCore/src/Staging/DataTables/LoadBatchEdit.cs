/*
 * Stages batch edit rows and then copies them into their reporting table. LoadData bulk-copies the
 * DataTable into a staging table named by the provider. UpdateData inserts the rows of that
 * staging table whose is_dupl flag is 0 into the table named after the DataTable, so it depends on
 * LoadData having run first.
 */
using System;
using System.Linq;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    class LoadBatchEdit: ILoadDataTask
    {
        #region ILoadDataTableTask Members

        /// <summary>
        /// The returned count is the DataTable's row count, so it reads 0 for an empty table even
        /// though the staging table is still created.
        /// </summary>
        public int LoadData(DataAccess.IDBMSProvider dataProvider, System.Data.DataTable table)
        {
            string tempTableName = dataProvider.GetTempTableName(table.TableName);
            dataProvider.CreateTempTable(tempTableName, table);
            dataProvider.ExecuteBulkCopyTask(tempTableName, table);
            return table.Rows.Count;
        }

        public int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable)
        {
            string sourceTableName = dataProvider.GetTempTableName(table.TableName);
            string destTableName = table.TableName;
            int totalRecords = 0;
            string oracle_key = string.Empty;
            string oracle_pseq = string.Empty;

            // Both prefixes are set for every provider and both end in _key. For a table named
            // batch_edit, the insert names batch_edit_key and fills it from the staging table's
            // column of the same name. That column therefore has to exist in the staging table.
            oracle_key = table.TableName + "_key,";
            oracle_pseq = table.TableName + "_key,";
            

            // The two column lists must stay in the same order and length, because the select
            // feeds the insert by position.
            totalRecords = dataProvider.ExecuteNonQuery(String.Format("insert into {1} ({2}batch_edit_id, etl_job_key, session_product_id, session_machine_name, session_module, session_module_id, session_kc_user, session_kc_user_fullname, session_user_type, session_station_id, session_batch_name, session_batch_descr, session_batch_priority, session_kc_batch_id, session_batch_class, session_batch_class_descr, session_site_name, session_site_id, action_datetime) select {3}batch_edit_id, etl_job_key, session_product_id, session_machine_name, session_module, session_module_id, session_kc_user, session_kc_user_fullname, session_user_type, session_station_id, session_batch_name, session_batch_descr, session_batch_priority, session_kc_batch_id, session_batch_class, session_batch_class_descr, session_site_name, session_site_id, action_datetime from {0} where is_dupl = 0",
                                           sourceTableName,
                                           destTableName, oracle_key, oracle_pseq));
            
            return totalRecords;
        }
        #endregion
    }
}
