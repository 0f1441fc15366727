using System;
using System.Data;
using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Fills a new datatable row according to the respective object.
	/// </summary>
	internal class MapWorkstationEx : IMapDataTask
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">The object to reflect.</param>
		public MapWorkstationEx(IWorkstation o, IUtil util)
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
			// Rows.Find needs the table's primary key to be the machine-name column; without a
			// primary key it throws.
			DataRow row = table.Rows.Find(_dataUtil.GetStringOrDef(_o.MachineName));

			// A workstation with such a name already exists
			// It is more recent? If so, overwrite with more recent values
			if (row != null)
			{
				DateTime softwareDate = _util.GetDBValidDate(_o.CallDate);
				// The stored date is clamped the same way as the new one, so both values are
				// compared in the same range.
				DateTime tableDate = _util.GetDBValidDate(Convert.ToDateTime(row["call_date"]));
				// Only a strictly later call date replaces the stored values; an equal date keeps
				// the row that was there first.
				if (softwareDate > tableDate)
				{
					// machine_name is not written, as it is the key the row was found by.
					row["workstation_key"] = _dataUtil.GetKeyOrDef(_o.WorkstationKey);
					row["site_name"] = _dataUtil.GetStringOrDef(_o.SiteName);
					row["call_date"] = _util.GetDBValidDate(_o.CallDate);
					row["call_info"] = _dataUtil.GetStringOrDef(_o.CallInfo);
				}
				return row;
			}

			// Fall back to default map method.
			var task = new MapWorkstation(_o, _util);
			// When no row has this machine name yet, a new row is added as MapWorkstation does.
			return task.MapDataRow(ref table);
		}

		private readonly DBDataUtil _dataUtil = new DBDataUtil();

		private readonly IWorkstation _o;

		private readonly IUtil _util;
	}
}
