/*
 * Produces a DataRow for a table passed by ref and exposes an object through GetObject.
 */
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	internal interface IMapDataTask
	{
		DataRow MapDataRow(ref DataTable table);
		object GetObject();
	}
}
