using System.Data;
using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Fills a new datatable row according to the respective object.
	/// </summary>
	internal class MapStatusKcDocPage : IMapDataTask
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">The object to reflect.</param>
		public MapStatusKcDocPage(IStatusKcDocPage o, IUtil util)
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
			// The row is added before it is filled, so a failure below leaves a partial row in the
			// table.
			DataRow row = table.NewRow();
			table.Rows.Add(row);

			// Only keys and identifiers are copied; null values become defaults from DBDataUtil.
			row["status_kc_doc_page_key"] = _dataUtil.GetKeyOrDef(_o.StatusKcDocPageKey);
			row["status_kc_doc_key"] = _dataUtil.GetKeyOrDef(_o.StatusKcDocKey);
			row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
			row["page_id"] = _dataUtil.GetStringOrDef(_o.PageId);
			row["original_page_id"] = _dataUtil.GetStringOrDef(_o.OriginalPageId);

			return row;

		}

		private readonly DBDataUtil _dataUtil = new DBDataUtil();

		private readonly IStatusKcDocPage _o;

		private readonly IUtil _util;
	}
}
