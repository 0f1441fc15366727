/*
 * Moves admin action rows from a DataTable into the database in two steps. LoadData bulk-copies
 * them into a staging table whose name the provider derives from the DataTable's name. UpdateData
 * then inserts the staging rows not marked as duplicates into the table named after the DataTable,
 * so LoadData must run first for the same table.
 */
using System;
using System.Linq;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    class LoadAdminAction: ILoadDataTask
    {
        #region ILoadDataTableTask Members

        /// <summary>
        /// Returns the DataTable's own row count, not a count read back from the database.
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
            // Only Oracle gets a key column filled from a sequence. For a table named
            // admin_action, the insert list starts admin_action_key, and the select starts
            // admin_action_seq.nextval. With any other provider both prefixes stay empty and the
            // key column is left out.
            if (dataProvider is OracleDataProvider)
            {
                oracle_key = table.TableName + "_key,";
                oracle_pseq = table.TableName + "_seq.nextval,";
            }

            // {0} is the staging table, {1} the destination and {2}/{3} the prefixes, which carry
            // their own trailing commas. Rows whose is_dupl is not 0 are skipped.
            totalRecords = dataProvider.ExecuteNonQuery(String.Format("insert into {1} ({2}admin_action_id, etl_job_key, action_id, action_type_id, action_mod_name, action_mod_id, action_user, action_user_fullname, action_station_id, action_machine_name, action_product_id, action_site_id, action_site_name, action_datetime, context_id, sequence_num, p1_type, p1_value, p1_version, p2_type, p2_value, p2_version, p3_type, p3_value, p3_version, p4_type, p4_value, p4_version, p5_type, p5_value, p5_version, action_user_type) select {3}admin_action_id, etl_job_key, action_id, action_type_id, action_mod_name, action_mod_id, action_user, action_user_fullname, action_station_id, action_machine_name, action_product_id, action_site_id, action_site_name, action_datetime, context_id, sequence_num, p1_type, p1_value, p1_version, p2_type, p2_value, p2_version, p3_type, p3_value, p3_version, p4_type, p4_value, p4_version, p5_type, p5_value, p5_version, action_user_type from {0} where is_dupl = 0",
                                           sourceTableName,
                                           destTableName,oracle_key, oracle_pseq));
            
            return totalRecords;
        }
        #endregion
    }
}
