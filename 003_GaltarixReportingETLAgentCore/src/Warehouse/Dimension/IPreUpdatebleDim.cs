/*
 * Dimension fed per ETL job key: supplies a staging query, a warehouse merge query, an in-memory
 * table built from a ReceiveWSADataTask, source column names and column mappings.
 */
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Staging;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
	internal interface IPreUpdatebleDim
	{
		string GetStagingQuery(int etlJobKey);
		string GetMergeQuery(IDBMSProvider whProvider, int etlJobKey);
		DataTable GetMemoryTable(ReceiveWSADataTask wsaTask);
		string[] GetSourceColumnNames();
		Dictionary<string, string> GetColumnMappings();
	}
}
