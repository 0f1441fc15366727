/*
 * Stages status_kc_doc rows in two steps. LoadData creates a temp table shaped like the DataTable
 * and bulk-copies the rows into it. UpdateData then copies every temp row into the table named by
 * the DataTable's TableName with one insert-select. UpdateData derives the temp table name from
 * table.TableName again, so LoadData must run first with the same DataTable. On every provider,
 * the key column is listed and its value is copied from the temp table.
 */
using System;
using System.Data;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    internal class LoadStatusKcDoc : ILoadDataTask
    {
        private ILogger _logger = LogRegistry.LoggerInstance;

        #region ILoadDataTask Members

        /// <summary>
        /// The temp table is created before the bulk copy that fills it. The returned count is the
        /// DataTable's in-memory row count, not a count reported by the copy.
        /// </summary>
        public int LoadData(IDBMSProvider dataProvider, DataTable table)
        {
            string tempTable = dataProvider.GetTempTableName(table.TableName);
            string originalTable = table.TableName;

            dataProvider.CreateTempTable(tempTable, table);
            dataProvider.ExecuteBulkCopyTask(tempTable, table);

            return table.Rows.Count;
        }

        /// <summary>
        /// Returns the rows-affected count of the single insert; totalCount only mirrors it.
        /// </summary>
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

            #region Insert new records

            keyString = table.TableName + "_key,";
            seqString = table.TableName + "_key,";
            

            totalCount = 0;
            // Slots are {0} temp table, {1} target, {2} column list prefix and {3} select list
            // prefix. Both prefixes are the key column with a trailing comma. For a table named
            // status_kc_doc, the statement starts insert into status_kc_doc
            // (status_kc_doc_key,status_kc_doc_id and select status_kc_doc_key,status_kc_doc_id.
            count = dataProvider.ExecuteNonQuery(String.Format("insert into {1} ({2}status_kc_doc_id" +
                    ", parent_alt_key, kc_batch_action_key, kc_doc_id, class_tsf_group_value " +
                    ", class_tsf_class, class_doc_class, class_form_type, class_tsf_is_conf_class " +
                    ", class_tsf_conf_perc, is_exported_completely, is_completed, fields_num, pages_num " +
                    ", tsf_key_strokes_num, tsf_time_ocr_ms, tsf_time_extr_ms, tsf_time_spent_ms, tsf_time_class_ms " +
                    ", original_doc_id, ta_document_group_name, ta_document_group_version, ta_document_group_cat_name " +
                    ", ta_document_group_cat_id, ta_document_group_id, ta_document_type_id) " +
                    "select {3}status_kc_doc_id" +
                    ", parent_alt_key, kc_batch_action_key, kc_doc_id, class_tsf_group_value " +
                    ", class_tsf_class, class_doc_class, class_form_type, class_tsf_is_conf_class " +
                    ", class_tsf_conf_perc, is_exported_completely, is_completed, fields_num, pages_num " +
                    ", tsf_key_strokes_num, tsf_time_ocr_ms, tsf_time_extr_ms, tsf_time_spent_ms, tsf_time_class_ms " +
                    ", original_doc_id, ta_document_group_name, ta_document_group_version, ta_document_group_cat_name " +
                    ", ta_document_group_cat_id, ta_document_group_id, ta_document_type_id " +
                    "from {0}", tempTable, originalTable, keyString, seqString));

            totalCount += count;
            _logger.LogInfo(GetType(), "{0} records affected ...", totalCount.ToString());

            #endregion

            return totalCount;
        }

        #endregion
    }
}
