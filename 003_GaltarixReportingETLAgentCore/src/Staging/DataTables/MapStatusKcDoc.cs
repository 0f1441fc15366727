/*
 * Maps one document status object onto a new row of a staging DataTable as an IMapDataTask, in the
 * same way as the batch action mapper. The caller constructs it with the object and an IUtil, then
 * MapDataRow adds a row and fills it. All of its columns must exist in the target table.
 */
using System.Data;
using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Fills a new datatable row according to the respective object.
	/// </summary>
	internal class MapStatusKcDoc : IMapDataTask
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">The object to reflect.</param>
		public MapStatusKcDoc(IStatusKcDoc o, IUtil util)
		{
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
			// The row is added before it is filled, so a failure on any column leaves a partly
			// filled row in the table.
			DataRow row = table.NewRow();
			table.Rows.Add(row);

			// The row carries its own key, the parent alternate key as text and the batch action
			// key, each taken straight from the object.
			row["status_kc_doc_key"] = _dataUtil.GetKeyOrDef(_o.StatusKcDocKey);
			row["status_kc_doc_id"] = _dataUtil.GetStringOrDef(_o.StatusKcDocId);
			row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
			row["kc_batch_action_key"] = _dataUtil.GetKeyOrDef(_o.KcBatchActionKey);
			row["kc_doc_id"] = _dataUtil.GetStringOrDef(_o.KcDocId);
			row["class_tsf_group_value"] = _dataUtil.GetStringOrDef(_o.ClassTsfGroupValue);
			row["class_tsf_class"] = _dataUtil.GetStringOrDef(_o.ClassTsfClass);
			row["class_doc_class"] = _dataUtil.GetStringOrDef(_o.ClassDocClass);
			row["class_form_type"] = _dataUtil.GetStringOrDef(_o.ClassFormType);
			// Flags use GetBoolOrDef, while percentages, counts and millisecond timings use
			// GetIntOrDef, each matched to its column type.
			row["class_tsf_is_conf_class"] = _dataUtil.GetBoolOrDef(_o.ClassTsfIsConfClass);
			row["class_tsf_conf_perc"] = _dataUtil.GetIntOrDef(_o.ClassTsfConfPerc);
			row["is_exported_completely"] = _dataUtil.GetBoolOrDef(_o.IsExportedCompletely);
			row["is_completed"] = _dataUtil.GetBoolOrDef(_o.IsCompleted);
			row["fields_num"] = _dataUtil.GetIntOrDef(_o.FieldsNum);
			row["pages_num"] = _dataUtil.GetIntOrDef(_o.PagesNum);
			row["tsf_key_strokes_num"] = _dataUtil.GetIntOrDef(_o.TsfKeyStrokesNum);
			row["tsf_time_ocr_ms"] = _dataUtil.GetIntOrDef(_o.TsfTimeOcrMs);
			row["tsf_time_extr_ms"] = _dataUtil.GetIntOrDef(_o.TsfTimeExtrMs);
			row["tsf_time_spent_ms"] = _dataUtil.GetIntOrDef(_o.TsfTimeSpentMs);
			row["tsf_time_class_ms"] = _dataUtil.GetIntOrDef(_o.TsfTimeClassMs);
			row["original_doc_id"] = _dataUtil.GetStringOrDef(_o.OriginalDocId);
			// The ta_ columns read properties with different names, such as DocumentGroupName for
			// ta_document_group_name.
			row["ta_document_group_name"] = _dataUtil.GetStringOrDef(_o.DocumentGroupName);
			row["ta_document_group_version"] = _dataUtil.GetStringOrDef(_o.DocumentGroupVersion);
			row["ta_document_group_cat_name"] = _dataUtil.GetStringOrDef(_o.DocumentGroupCategoryName);
			row["ta_document_group_cat_id"] = _dataUtil.GetStringOrDef(_o.DocumentGroupCategoryId);
			row["ta_document_group_id"] = _dataUtil.GetStringOrDef(_o.DocumentGroupId);
			row["ta_document_type_id"] = _dataUtil.GetStringOrDef(_o.DocumentTypeId);

			return row;
		}

		/// <summary>
		/// Each mapper instance holds its own DBDataUtil, which is used for every column in this
		/// row.
		/// </summary>
		private readonly DBDataUtil _dataUtil = new DBDataUtil();

		private readonly IStatusKcDoc _o;

		private readonly IUtil _util;
	}
}
