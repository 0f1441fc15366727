/*
 * Stages field-level change detail rows and drops those whose parent was already processed.
 * LoadData creates a provider-named temp table and bulk-copies the in-memory rows into it.
 * UpdateData copies the parent key into each temp row and marks rows whose parent temp row has
 * is_dupl = 1. It then inserts only unmarked rows into the destination. The parent's temp table
 * must still exist and must already be flagged, so the parent's update has to run first.
 */
using System;
using System.Linq;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    class LoadChangeDetailsFieldAct : ILoadDataTask
    {
        private ILogger _logger = LogRegistry.LoggerInstance;
        /// <summary>
        /// Creates the temp table that UpdateData later reads, shaped like the in-memory table
        /// including is_dupl.
        /// </summary>
        public int LoadData(IDBMSProvider dataProvider, System.Data.DataTable table)
        {
            string tempTableName = dataProvider.GetTempTableName(table.TableName);
            string destTableName = table.TableName;
            dataProvider.CreateTempTable(tempTableName, table);
            dataProvider.ExecuteBulkCopyTask(tempTableName, table);
            return table.Rows.Count;
        }

        public int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable)
        {
            string sourceTableName = dataProvider.GetTempTableName(table.TableName);
            string parentTableName = dataProvider.GetTempTableName(parentTable);
            string destTableName = table.TableName;
            int totalRecords = 0;

            int nrecords = 0;

            _logger.LogInfo(GetType(), "Update parent keys in temporary table ...");
            // With parentTable "batch_edit" and temp table S, this becomes "update S set
            // S.batch_edit_key = (select batch_edit.batch_edit_key from batch_edit where
            // batch_edit.batch_edit_id=S.parent_alt_key)". It fills the batch_edit_key that the
            // insert later copies. A row with no matching parent gets NULL from the subquery. More
            // than one match makes the statement fail.
            totalRecords += nrecords = dataProvider.ExecuteNonQuery(String.Format("update {0} set {0}.{1}_key = (select {1}.{1}_key from {1} where {1}.{1}_id={0}.parent_alt_key)",
                sourceTableName, parentTable));
            _logger.LogInfo(GetType(), "{0} records affected ...", nrecords.ToString());
             
            _logger.LogInfo(GetType(), "Checking temporary table for records that have already been processed ...");
            // Matches parent_alt_key against {parentTable}_id in the parent's temp table, not the
            // permanent one, and picks up only parent rows flagged is_dupl = 1. The same count is
            // logged twice, as checked and as discarded.
            totalRecords += nrecords = dataProvider.ExecuteMergeQuery(String.Format("merge into {0} using (select {2}_id, 1 as is_dupl from {1} where is_dupl=1) new on ({2}_id = parent_alt_key) when matched then update set is_dupl = 1",
                sourceTableName, parentTableName, parentTable));
                _logger.LogInfo(GetType(), "{0} records checked ...", nrecords.ToString());
                _logger.LogInfo(GetType(), "{0} already processed records found. These records will be discarded ...", nrecords.ToString());

            _logger.LogInfo(GetType(), "Adding new records to staging database ...");
            string oracle_key = string.Empty;
            string oracle_pseq = string.Empty;
            // On Oracle, for a table named T, the key column T_key and T_seq.nextval are
            // prepended, each with its trailing comma. Elsewhere they are empty.
            if (dataProvider is OracleDataProvider)
            {
                oracle_key = table.TableName + "_key,";
                oracle_pseq = table.TableName + "_seq.nextval,";
            }
            // Only rows still at is_dupl = 0 are inserted. The return value is this insert's
            // count, not the sum of all three steps.
            totalRecords += nrecords = dataProvider.ExecuteNonQuery(String.Format("insert into {1} ({2}batch_edit_key, parent_alt_key, doc_id, action_type, action_datetime, field_name, field_column_name, row_id, is_interactive, sequence_num, comments) select {3}batch_edit_key, parent_alt_key, doc_id, action_type, action_datetime, field_name, field_column_name, row_id, is_interactive, sequence_num, comments from {0} where is_dupl = 0",
                                           sourceTableName,
                                           destTableName,
                                           oracle_key,
                                           oracle_pseq));
            _logger.LogInfo(GetType(), "{0} records affected ...", nrecords.ToString());

            return nrecords;
        }
    }
}
