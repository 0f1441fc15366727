/*
 * Stages document-page rows in two steps. LoadData creates a temp table from the DataTable and
 * bulk-fills it. UpdateData copies status_kc_doc_key, parent_alt_key, page_id and original_page_id
 * from that temp table into the table named by table.TableName. Both methods derive the temp name
 * from table.TableName, so LoadData runs first.
 */
using System;
using System.Data;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    internal class LoadStatusKcDocPage : ILoadDataTask
    {
        private ILogger _logger = LogRegistry.LoggerInstance;

        #region ILoadDataTask Members

        public int LoadData(IDBMSProvider dataProvider, DataTable table)
        {
            string tempTable = dataProvider.GetTempTableName(table.TableName);
            string originalTable = table.TableName;

            dataProvider.CreateTempTable(tempTable, table);
            dataProvider.ExecuteBulkCopyTask(tempTable, table);

            return table.Rows.Count;
        }

        public int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable)
        {
            string tempTable = dataProvider.GetTempTableName(table.TableName);
            string originalParentTable = dataProvider.GetTempTableName(parentTable);

            string originalTable = table.TableName;

            int totalCount = 0;
            int count = 0;

            _logger.LogInfo(GetType(), "Adding new records to staging database ...");

            string keyString = string.Empty;
            string seqString = string.Empty;
            // On Oracle, a key column named after the table is filled from the table's
            // _seq.nextval; elsewhere the key is not listed. With TableName status_kc_doc_page,
            // the Oracle insert begins (status_kc_doc_page_key,status_kc_doc_key and the select
            // begins status_kc_doc_page_seq.nextval,status_kc_doc_key.
            if (dataProvider is OracleDataProvider)
            {
                keyString = table.TableName + "_key,";
                seqString = table.TableName + "_seq.nextval,";
            }
            #region Insert new records

            totalCount = 0;
            count = dataProvider.ExecuteNonQuery(String.Format("insert into {1} ({2}status_kc_doc_key" +
                    ", parent_alt_key, page_id, original_page_id) " +
                    "select {3}status_kc_doc_key" +
                    ", parent_alt_key, page_id, original_page_id " +
                    "from {0}", tempTable, originalTable, keyString, seqString));

            totalCount += count;
            _logger.LogInfo(GetType(), "{0} records affected ...", totalCount.ToString());

            #endregion

            return totalCount;
        }

        #endregion
    }
}
