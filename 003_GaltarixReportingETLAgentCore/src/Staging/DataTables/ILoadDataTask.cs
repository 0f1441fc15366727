/*
 * Loads or updates a DataTable's rows through a supplied IDBMSProvider; the update variant also
 * takes a parent table name.
 */
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	internal interface ILoadDataTask
	{
		int LoadData(IDBMSProvider dataProvider, DataTable table);

		int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable);
	}
}
