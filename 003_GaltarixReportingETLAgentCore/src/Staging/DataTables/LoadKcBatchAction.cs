/*
 * Stages batch session rows, with their change, performance, status and classification counters,
 * and then copies them into the reporting table. LoadData creates a provider-named staging table
 * from the DataTable's schema and bulk-copies the rows into it. UpdateData later recomputes that
 * staging name from the same DataTable name. It then inserts every staging row whose is_dupl is 0
 * into the table named after the DataTable. The two calls share no state beyond that name, so they
 * must be called in that order with the same DataTable name.
 */
using System;
using System.Linq;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    class LoadKcBatchAction: ILoadDataTask
    {
        #region ILoadDataTableTask Members

        /// <summary>
        /// Staging name and destination name both come from TableName, so renaming the DataTable
        /// between LoadData and UpdateData would make UpdateData read a different staging table.
        /// </summary>
        public int LoadData(DataAccess.IDBMSProvider dataProvider, System.Data.DataTable table)
        {
            string tempTableName = dataProvider.GetTempTableName(table.TableName);
            dataProvider.CreateTempTable(tempTableName, table);
            dataProvider.ExecuteBulkCopyTask(tempTableName, table);
            // Returns the rows handed to the bulk copy, not a count the database confirmed.
            return table.Rows.Count;
        }

        public int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable)
        {
            string sourceTableName = dataProvider.GetTempTableName(table.TableName);
            string destTableName = table.TableName;
            int totalRecords = 0;
            string oracle_key = string.Empty;
            string oracle_pseq = string.Empty;

            // Neither prefix depends on the provider, and both end in _key. For a table named
            // kc_batch_action, the statement begins insert into kc_batch_action
            // (kc_batch_action_key, kc_batch_action_id, ... select kc_batch_action_key,
            // kc_batch_action_id. The key is therefore copied from the staging table.
            oracle_key = table.TableName + "_key,";
            oracle_pseq = table.TableName + "_key,";

            // The insert and select lists match column for column. Adding a column means adding it
            // at the same position in both lists, and the staging table must contain it. {2} and
            // {3} sit directly before the first column, which is why the prefixes carry a trailing
            // comma.
            const string INSERT_COMMAND = "insert into {1} ({2}kc_batch_action_id, etl_job_key, session_product_id, session_machine_name, session_event_type, session_module, session_module_id, session_kc_user, session_kc_user_fullname, session_user_type, session_station_id, session_batch_name, session_batch_descr, session_batch_priority, session_end_datetime, session_kc_batch_id, session_batch_class, session_batch_class_descr, session_site_name, session_site_id, ch_sum_ch_form_types_num, ch_sum_docs_created_num, ch_sum_docs_deleted_num, ch_sum_docs_completed_num, ch_sum_pages_deleted_num, ch_sum_pages_replaced_num, ch_sum_pages_scanned_total_num, ch_tsf_docs_unclassfied_num, ch_tsf_batch_rule_fail_num, ch_tsf_batch_problems_num, ch_tsf_folder_rule_fail_num, ch_tsf_folder_problems_num, ch_tsf_doc_rule_fail_num, ch_tsf_doc_problems_num, ch_tsf_folders_merged_num, ch_tsf_folders_split_num, ch_tsf_folders_created_num, ch_tsf_folders_deleted_num, ch_tsf_sep_correct_split_num, ch_tsf_sep_wrong_split_num, ch_tsf_sep_missing_split_num, ch_tsf_conf_classes_ch_num, ch_tsf_sugg_classes_ch_num, ch_tsf_sugg_classes_ac_num, perf_sum_session_dur_sec, perf_tsf_time_class_sep_ms, session_start_time, perf_sum_key_strokes_num, status_batch_creation_time, status_batch_creation_user, status_batch_creation_station, status_batch_state, status_loose_pages_num, status_documents_num, status_pages_num, status_next_module, status_next_module_id, s_type_is_recognition, s_type_is_validation, s_type_is_classification, s_type_is_correction, s_type_is_docreview, s_type_is_attended, pages_added_num, docs_added_num, ta_job_id, ta_node_id, ta_embedded_process_count, ta_classif_group_name, ta_classif_group_version, ta_classif_group_id, ta_classif_group_cat_name, ta_classif_group_cat_id ) select {3}kc_batch_action_id, etl_job_key, session_product_id, session_machine_name, session_event_type, session_module, session_module_id, session_kc_user, session_kc_user_fullname, session_user_type, session_station_id, session_batch_name, session_batch_descr, session_batch_priority, session_end_datetime, session_kc_batch_id, session_batch_class, session_batch_class_descr, session_site_name, session_site_id, ch_sum_ch_form_types_num, ch_sum_docs_created_num, ch_sum_docs_deleted_num, ch_sum_docs_completed_num, ch_sum_pages_deleted_num, ch_sum_pages_replaced_num, ch_sum_pages_scanned_total_num, ch_tsf_docs_unclassfied_num, ch_tsf_batch_rule_fail_num, ch_tsf_batch_problems_num, ch_tsf_folder_rule_fail_num, ch_tsf_folder_problems_num, ch_tsf_doc_rule_fail_num, ch_tsf_doc_problems_num, ch_tsf_folders_merged_num, ch_tsf_folders_split_num, ch_tsf_folders_created_num, ch_tsf_folders_deleted_num, ch_tsf_sep_correct_split_num, ch_tsf_sep_wrong_split_num, ch_tsf_sep_missing_split_num, ch_tsf_conf_classes_ch_num, ch_tsf_sugg_classes_ch_num, ch_tsf_sugg_classes_ac_num, perf_sum_session_dur_sec, perf_tsf_time_class_sep_ms, session_start_time, perf_sum_key_strokes_num, status_batch_creation_time, status_batch_creation_user, status_batch_creation_station, status_batch_state, status_loose_pages_num, status_documents_num, status_pages_num, status_next_module, status_next_module_id, s_type_is_recognition, s_type_is_validation, s_type_is_classification, s_type_is_correction, s_type_is_docreview, s_type_is_attended, pages_added_num, docs_added_num, ta_job_id, ta_node_id, ta_embedded_process_count, ta_classif_group_name, ta_classif_group_version, ta_classif_group_id, ta_classif_group_cat_name, ta_classif_group_cat_id from {0} where is_dupl = 0";

            // Returns whatever count ExecuteNonQuery reports for the insert. This can be lower
            // than LoadData's result when staging rows are marked as duplicates.
            totalRecords = dataProvider.ExecuteNonQuery(String.Format(INSERT_COMMAND,
                                           sourceTableName,
                                           table.TableName, oracle_key, oracle_pseq));
            
            return totalRecords;
        }
        #endregion
    }
}
