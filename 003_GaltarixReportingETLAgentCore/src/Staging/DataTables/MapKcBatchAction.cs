/*
 * Turns one batch action object into a new row of a staging DataTable, one column per value, as an
 * IMapDataTask. The caller builds the mapper with the object and an IUtil, then passes the target
 * table to MapDataRow. MapDataTaskInvoker runs it, logs the object on failure and rethrows. Keys,
 * text, integers and flags go through a DBDataUtil owned by this instance, while the three date
 * columns go through the supplied IUtil. Every column name used here must already exist in the
 * table.
 */
using System.Data;
using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Fills a new datatable row according to the respective object.
	/// </summary>
	internal class MapKcBatchAction : IMapDataTask
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">The object to reflect.</param>
		public MapKcBatchAction(IKcBatchAction o, IUtil util)
		{
			// Both references are stored as given with no check, so a null object only fails
			// later, when MapDataRow reads its first property.
			_o = o;
			_util = util;
		}

		/// <summary>
		/// Returns the underlying object.
		/// </summary>
		/// <returns>The underlying object.</returns>
		public object GetObject() { return _o; }

		/// <summary>
		/// Expands the specified table object with a new row based on the object.
		/// </summary>
		/// <param name="table">The table.</param>
		/// <returns>The new row or null.</returns>
		public DataRow MapDataRow(ref DataTable table)
		{
			// NewRow gives a row with the table's schema, and it is added before any value is set.
			// If a later assignment throws, for example on an unknown column name or a value the
			// column type rejects, the partly filled row stays in the table.
			DataRow row = table.NewRow();
			table.Rows.Add(row);

			// Key columns use GetKeyOrDef, text uses GetStringOrDef, counters and codes use
			// GetIntOrDef and flags use GetBoolOrDef, so each column receives the helper result
			// that matches its data type.
			row["kc_batch_action_key"] = _dataUtil.GetKeyOrDef(_o.KcBatchActionKey);
			row["kc_batch_action_id"] = _dataUtil.GetStringOrDef(_o.KcBatchActionId);
			row["etl_job_key"] = _dataUtil.GetKeyOrDef(_o.EtlJobKey);
			row["session_product_id"] = _dataUtil.GetIntOrDef(_o.SessionProductId);
			row["session_machine_name"] = _dataUtil.GetStringOrDef(_o.SessionMachineName);
			row["session_event_type"] = _dataUtil.GetIntOrDef(_o.SessionEventType);
			row["session_module"] = _dataUtil.GetStringOrDef(_o.SessionModule);
			row["session_module_id"] = _dataUtil.GetStringOrDef(_o.SessionModuleId);
			row["session_kc_user"] = _dataUtil.GetStringOrDef(_o.SessionKcUser);
			row["session_kc_user_fullname"] = _dataUtil.GetStringOrDef(_o.SessionKcUserFullname);
			row["session_user_type"] = _dataUtil.GetStringOrDef(_o.SessionUserType);
			row["session_station_id"] = _dataUtil.GetStringOrDef(_o.SessionStationId);
			row["session_batch_name"] = _dataUtil.GetStringOrDef(_o.SessionBatchName);
			row["session_batch_descr"] = _dataUtil.GetStringOrDef(_o.SessionBatchDescr);
			row["session_batch_priority"] = _dataUtil.GetIntOrDef(_o.SessionBatchPriority);
			// Dates use IUtil.GetDBValidDate instead of DBDataUtil. The same call fills
			// session_start_time and status_batch_creation_time, so all three date columns are
			// treated alike.
			row["session_end_datetime"] = _util.GetDBValidDate(_o.SessionEndDatetime);
			row["session_kc_batch_id"] = _dataUtil.GetStringOrDef(_o.SessionKcBatchId);
			row["session_batch_class"] = _dataUtil.GetStringOrDef(_o.SessionBatchClass);
			row["session_batch_class_descr"] = _dataUtil.GetStringOrDef(_o.SessionBatchClassDescr);
			row["session_site_name"] = _dataUtil.GetStringOrDef(_o.SessionSiteName);
			row["session_site_id"] = _dataUtil.GetIntOrDef(_o.SessionSiteId);
			row["ch_sum_ch_form_types_num"] = _dataUtil.GetIntOrDef(_o.ChSumChFormTypesNum);
			row["ch_sum_docs_created_num"] = _dataUtil.GetIntOrDef(_o.ChSumDocsCreatedNum);
			row["ch_sum_docs_deleted_num"] = _dataUtil.GetIntOrDef(_o.ChSumDocsDeletedNum);
			row["ch_sum_docs_completed_num"] = _dataUtil.GetIntOrDef(_o.ChSumDocsCompletedNum);
			row["ch_sum_pages_deleted_num"] = _dataUtil.GetIntOrDef(_o.ChSumPagesDeletedNum);
			row["ch_sum_pages_replaced_num"] = _dataUtil.GetIntOrDef(_o.ChSumPagesReplacedNum);
			row["ch_sum_pages_scanned_total_num"] = _dataUtil.GetIntOrDef(_o.ChSumPagesScannedTotalNum);
			row["ch_tsf_docs_unclassfied_num"] = _dataUtil.GetIntOrDef(_o.ChTsfDocsUnclassfiedNum);
			row["ch_tsf_batch_rule_fail_num"] = _dataUtil.GetIntOrDef(_o.ChTsfBatchRuleFailNum);
			row["ch_tsf_batch_problems_num"] = _dataUtil.GetIntOrDef(_o.ChTsfBatchProblemsNum);
			row["ch_tsf_folder_rule_fail_num"] = _dataUtil.GetIntOrDef(_o.ChTsfFolderRuleFailNum);
			row["ch_tsf_folder_problems_num"] = _dataUtil.GetIntOrDef(_o.ChTsfFolderProblemsNum);
			row["ch_tsf_doc_rule_fail_num"] = _dataUtil.GetIntOrDef(_o.ChTsfDocRuleFailNum);
			row["ch_tsf_doc_problems_num"] = _dataUtil.GetIntOrDef(_o.ChTsfDocProblemsNum);
			row["ch_tsf_folders_merged_num"] = _dataUtil.GetIntOrDef(_o.ChTsfFoldersMergedNum);
			row["ch_tsf_folders_split_num"] = _dataUtil.GetIntOrDef(_o.ChTsfFoldersSplitNum);
			row["ch_tsf_folders_created_num"] = _dataUtil.GetIntOrDef(_o.ChTsfFoldersCreatedNum);
			row["ch_tsf_folders_deleted_num"] = _dataUtil.GetIntOrDef(_o.ChTsfFoldersDeletedNum);
			row["ch_tsf_sep_correct_split_num"] = _dataUtil.GetIntOrDef(_o.ChTsfSepCorrectSplitNum);
			row["ch_tsf_sep_wrong_split_num"] = _dataUtil.GetIntOrDef(_o.ChTsfSepWrongSplitNum);
			row["ch_tsf_sep_missing_split_num"] = _dataUtil.GetIntOrDef(_o.ChTsfSepMissingSplitNum);
			row["ch_tsf_conf_classes_ch_num"] = _dataUtil.GetIntOrDef(_o.ChTsfConfClassesChNum);
			row["ch_tsf_sugg_classes_ch_num"] = _dataUtil.GetIntOrDef(_o.ChTsfSuggClassesChNum);
			row["ch_tsf_sugg_classes_ac_num"] = _dataUtil.GetIntOrDef(_o.ChTsfSuggClassesAcNum);
			row["perf_sum_session_dur_sec"] = _dataUtil.GetIntOrDef(_o.PerfSumSessionDurSec);
			row["perf_tsf_time_class_sep_ms"] = _dataUtil.GetIntOrDef(_o.PerfTsfTimeClassSepMs);
			row["session_start_time"] = _util.GetDBValidDate(_o.SessionStartTime);
			row["perf_sum_key_strokes_num"] = _dataUtil.GetIntOrDef(_o.PerfSumKeyStrokesNum);
			row["status_batch_creation_time"] = _util.GetDBValidDate(_o.StatusBatchCreationTime);
			row["status_batch_creation_user"] = _dataUtil.GetStringOrDef(_o.StatusBatchCreationUser);
			row["status_batch_creation_station"] = _dataUtil.GetStringOrDef(_o.StatusBatchCreationStation);
			row["status_batch_state"] = _dataUtil.GetIntOrDef(_o.StatusBatchState);
			row["status_loose_pages_num"] = _dataUtil.GetIntOrDef(_o.StatusLoosePagesNum);
			row["status_documents_num"] = _dataUtil.GetIntOrDef(_o.StatusDocumentsNum);
			row["status_pages_num"] = _dataUtil.GetIntOrDef(_o.StatusPagesNum);
			row["status_next_module"] = _dataUtil.GetStringOrDef(_o.StatusNextModule);
			row["status_next_module_id"] = _dataUtil.GetStringOrDef(_o.StatusNextModuleId);
			row["s_type_is_recognition"] = _dataUtil.GetBoolOrDef(_o.STypeIsRecognition);
			row["s_type_is_validation"] = _dataUtil.GetBoolOrDef(_o.STypeIsValidation);
			row["s_type_is_classification"] = _dataUtil.GetBoolOrDef(_o.STypeIsClassification);
			row["s_type_is_correction"] = _dataUtil.GetBoolOrDef(_o.STypeIsCorrection);
			row["s_type_is_docreview"] = _dataUtil.GetBoolOrDef(_o.STypeIsDocreview);
			row["s_type_is_attended"] = _dataUtil.GetBoolOrDef(_o.STypeIsAttended);
			row["pages_added_num"] = _dataUtil.GetIntOrDef(_o.PagesAddedNum);
			row["docs_added_num"] = _dataUtil.GetIntOrDef(_o.DocsAddedNum);
			// The ta_ columns read properties whose names differ from the column names, such as
			// JobId for ta_job_id, so searching for a property by its column name will not find
			// it.
			row["ta_job_id"] = _dataUtil.GetStringOrDef(_o.JobId);
			// GetIntOrDef returns an int that is cast to short for these two columns. An int
			// outside -32768 to 32767 does not keep its value through the cast; for example, 40000
			// becomes -25536 in an unchecked context.
			row["ta_node_id"] = (short)_dataUtil.GetIntOrDef(_o.NodeId);
			row["ta_embedded_process_count"] = (short)_dataUtil.GetIntOrDef(_o.EmbeddedProcessCount);
			row["ta_classif_group_name"] = _dataUtil.GetStringOrDef(_o.ClassificationGroupName);
			row["ta_classif_group_version"] = _dataUtil.GetStringOrDef(_o.ClassificationGroupVersion);
			row["ta_classif_group_id"] = _dataUtil.GetStringOrDef(_o.ClassificationGroupId);
			row["ta_classif_group_cat_name"] = _dataUtil.GetStringOrDef(_o.ClassificationGroupCategoryName);
			row["ta_classif_group_cat_id"] = _dataUtil.GetStringOrDef(_o.ClassificationGroupCategoryId);

			// The returned row is the one already added to the table, so callers must not add it
			// again.
			return row;
		}

		/// <summary>
		/// Each mapper instance creates its own DBDataUtil and uses it for every column except the
		/// dates.
		/// </summary>
		private readonly DBDataUtil _dataUtil = new DBDataUtil();

		private readonly IKcBatchAction _o;

		/// <summary>
		/// Supplied by the caller; in this class it is used only for the three date columns.
		/// </summary>
		private readonly IUtil _util;
	}
}
