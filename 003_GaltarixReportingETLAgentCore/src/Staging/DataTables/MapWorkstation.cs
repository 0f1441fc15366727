using System.Data;
using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Fills a new datatable row according to the respective object.
	/// </summary>
	internal class MapWorkstation : IMapDataTask
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">The object to reflect.</param>
		public MapWorkstation(IWorkstation o, IUtil util)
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
			// The row is added first; a failing getter leaves a partly filled row in the table.
			DataRow row = table.NewRow();
			table.Rows.Add(row);

			row["workstation_key"] = _dataUtil.GetKeyOrDef(_o.WorkstationKey);
			row["machine_name"] = _dataUtil.GetStringOrDef(_o.MachineName);
			row["site_name"] = _dataUtil.GetStringOrDef(_o.SiteName);
			// The call date is made to fit the database range by IUtil.GetDBValidDate.
			row["call_date"] = _util.GetDBValidDate(_o.CallDate);
			row["call_info"] = _dataUtil.GetStringOrDef(_o.CallInfo);

			return row;
		}

		private readonly DBDataUtil _dataUtil = new DBDataUtil();

		private readonly IWorkstation _o;

		private readonly IUtil _util;
	}
}
