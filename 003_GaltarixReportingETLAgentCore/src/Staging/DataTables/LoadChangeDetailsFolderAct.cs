/*
 * Stages folder-level change detail rows through a temp table. LoadData creates the temp table
 * from the in-memory schema and bulk-copies the rows. UpdateData inserts every temp row, with its
 * folder id and action details, into the same-named destination table and returns that count.
 */
using System;
using System.Linq;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    class LoadChangeDetailsFolderAct : ILoadDataTask
    {
        private ILogger _logger = LogRegistry.LoggerInstance;
        /// <summary>
        /// UpdateData depends on this call having run, since it selects from the temp table created
        /// here under the provider's name for TableName.
        /// </summary>
        public int LoadData(IDBMSProvider dataProvider, System.Data.DataTable table)
        {
            string tempTableName = dataProvider.GetTempTableName(table.TableName);
            string destTableName = table.TableName;
            dataProvider.CreateTempTable(tempTableName, table);
            dataProvider.ExecuteBulkCopyTask(tempTableName, table);
            // Reports the number of rows held in memory, which is what was handed to the bulk
            // copy.
            return table.Rows.Count;
        }

        public int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable)
        {
            string sourceTableName = dataProvider.GetTempTableName(table.TableName);
            string parentTableName = dataProvider.GetTempTableName(parentTable);
            string destTableName = table.TableName;
            int totalRecords = 0;

            int nrecords = 0;

            _logger.LogInfo(GetType(), "Adding new records to staging database ...");
            string oracle_key = string.Empty;
            string oracle_pseq = string.Empty;
            // Only Oracle gets the extra key column. For a table named T, "T_key," opens the
            // insert list and "T_seq.nextval," opens the select list, so the two lists stay
            // aligned by position.
            if (dataProvider is OracleDataProvider)
            {
                oracle_key = table.TableName + "_key,";
                oracle_pseq = table.TableName + "_seq.nextval,";
            }
            // Flagged and unflagged temp rows alike are copied, because the select has no where
            // clause.
            totalRecords += nrecords = dataProvider.ExecuteNonQuery(String.Format("insert into {1} ({2}batch_edit_key, parent_alt_key, folder_id, action_type, is_interactive, action_datetime, sequence_num, comments) select {3}batch_edit_key, parent_alt_key, folder_id, action_type, is_interactive, action_datetime, sequence_num, comments from {0}",
                                           sourceTableName,
                                           destTableName,
                                           oracle_key,
                                           oracle_pseq));
            _logger.LogInfo(GetType(), "{0} records affected ...", nrecords.ToString());

            return nrecords;
        }
    }
}
