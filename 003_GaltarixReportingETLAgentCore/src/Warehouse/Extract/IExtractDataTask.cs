/*
 * Extraction step scoped by an ETL job key, yielding either a data reader or an int.
 */
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
	internal interface IExtractDataTask
	{
		IDataReader ExecuteReader();
		int ExecuteInt();
		void SetEtlJobKey(int etlJobKey);
	}
}
