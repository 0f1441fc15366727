using System.Data;
using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Fills a new datatable row according to the respective object.
	/// </summary>
	internal class MapStatusKcDocField : IMapDataTask
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">The object to reflect.</param>
		public MapStatusKcDocField(IStatusKcDocField o, IUtil util)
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
			// The row is added before it is filled; an exception while filling leaves a partial
			// row behind.
			DataRow row = table.NewRow();
			table.Rows.Add(row);
			
			row["status_kc_doc_field_key"] = _dataUtil.GetKeyOrDef(_o.StatusKcDocFieldKey);
			row["status_kc_doc_key"] = _dataUtil.GetKeyOrDef(_o.StatusKcDocKey);
			row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
			row["field_name"] = _dataUtil.GetStringOrDef(_o.FieldName);
			row["field_column_name"] = _dataUtil.GetStringOrDef(_o.FieldColumnName);

			// Truncate value down to 1024 char by default. 
			int max = 1024;
			// GetStringOrDef is relied on to return a non-null string here, since Length is read
			// from it directly.
			string value = _dataUtil.GetStringOrDef(_o.FieldValue);
			// Values are cut to at most 1024 characters; a 1500-character value keeps its first
			// 1024, and a 10-character value is kept whole.
			int length = value.Length <= max ? value.Length : max;
			row["field_value"] = value.Substring(0,length);
			
			row["row_num"] = _dataUtil.GetIntOrDef(_o.RowNum);
			row["recog_conf_perc"] = _dataUtil.GetIntOrDef(_o.RecogConfPerc);
			row["conf_char_num"] = _dataUtil.GetIntOrDef(_o.ConfCharNum);
			row["tsf_corr_conf_char_num"] = _dataUtil.GetIntOrDef(_o.TsfCorrConfCharNum);
			row["tsf_corr_inconf_char_num"] = _dataUtil.GetIntOrDef(_o.TsfCorrInconfCharNum);
			row["tsf_incorr_conf_char_num"] = _dataUtil.GetIntOrDef(_o.TsfIncorrConfCharNum);
			row["tsf_incorr_inconf_char_num"] = _dataUtil.GetIntOrDef(_o.TsfIncorrInconfCharNum);
			row["tsf_is_orig_valid"] = _dataUtil.GetBoolOrDef(_o.TsfIsOrigValid);
			row["tsf_is_changed"] = _dataUtil.GetBoolOrDef(_o.TsfIsChanged);
			row["key_strokes_num"] = _dataUtil.GetIntOrDef(_o.KeyStrokesNum);
			// is_deleted is written as an integer, not through GetBoolOrDef like the other flags.
			row["is_deleted"] = _dataUtil.GetIntOrDef(_o.IsDeleted);

			return row;

		}

		private readonly DBDataUtil _dataUtil = new DBDataUtil();

		private readonly IStatusKcDocField _o;

		private readonly IUtil _util;
	}
}
