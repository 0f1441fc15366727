/*
 * Stages document-field rows in two steps. LoadData creates a temp table shaped like the DataTable
 * and bulk-copies the rows into it. UpdateData then moves those rows into the table named by
 * table.TableName with one insert-select. Both methods derive the temp table name from
 * table.TableName, so LoadData must run first for the same DataTable.
 */
using System;
using System.Data;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    internal class LoadStatusKcDocField : ILoadDataTask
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
            // The key column is added and filled from a sequence only on OracleDataProvider. For a
            // table named status_kc_doc_field, the insert lists status_kc_doc_field_key and the
            // select supplies status_kc_doc_field_seq.nextval. On other providers both strings
            // stay empty and the key column is not named in the insert.
            if (dataProvider is OracleDataProvider)
            {
                keyString = table.TableName + "_key,";
                seqString = table.TableName + "_seq.nextval,";
            }
            #region Insert new records

            totalCount = 0;
            // Slots are {0} temp table, {1} target, and {2} and {3} the optional key column and
            // its value. The count returned is the insert's rows-affected count.
            count = dataProvider.ExecuteNonQuery(String.Format("insert into {1} ({2}status_kc_doc_key" +
                    ", parent_alt_key, field_name, field_column_name, field_value, row_num, recog_conf_perc" +
                    ", conf_char_num, tsf_corr_conf_char_num, tsf_corr_inconf_char_num, tsf_incorr_conf_char_num" +
                    ", tsf_incorr_inconf_char_num, tsf_is_orig_valid, tsf_is_changed, key_strokes_num, is_deleted) " +
                    "select {3}status_kc_doc_key" +
                    ", parent_alt_key, field_name, field_column_name, field_value, row_num, recog_conf_perc" +
                    ", conf_char_num, tsf_corr_conf_char_num, tsf_corr_inconf_char_num, tsf_incorr_conf_char_num" +
                    ", tsf_incorr_inconf_char_num, tsf_is_orig_valid, tsf_is_changed, key_strokes_num, is_deleted " +
                    "from {0}", tempTable, originalTable, keyString, seqString));

            totalCount += count;
            _logger.LogInfo(GetType(), "{0} records affected ...", totalCount.ToString());

            #endregion

            return totalCount;
        }

        #endregion
    }
}
