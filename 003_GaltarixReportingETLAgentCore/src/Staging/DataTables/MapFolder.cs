using System.Data;
using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Fills a new datatable row according to the respective object.
	/// </summary>
	internal class MapFolder : IMapDataTask
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">The object to reflect.</param>
		public MapFolder(IFolder o, IUtil util)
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
			// The row joins the table before its columns are filled, so if a getter throws, the
			// row stays in the table only partly filled.
			DataRow row = table.NewRow();
			table.Rows.Add(row);

			// Null values are replaced by the defaults of DBDataUtil, so the columns get a default
			// rather than DBNull.
			row["folder_key"] = _dataUtil.GetKeyOrDef(_o.FolderKey);
			row["kc_batch_action_key"] = _dataUtil.GetKeyOrDef(_o.KcBatchActionKey);
			row["parent_alt_key"] = _dataUtil.GetStringOrDef(_o.ParentAltKey);
			row["folder_id"] = _dataUtil.GetStringOrDef(_o.FolderId);
			row["folder_name"] = _dataUtil.GetStringOrDef(_o.FolderName);

			return row;
		}

		private readonly DBDataUtil _dataUtil = new DBDataUtil();

		private readonly IFolder _o;

		private readonly IUtil _util;
	}
}
