using System;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
	/// <summary>
	/// Light weight invoker class to run a datatable task.
	/// </summary>
    internal class MapDataTaskInvoker
    {
		private ILogger _logger = LogRegistry.LoggerInstance;

		/// <summary>
		/// Executes a task.
		/// </summary>
		/// <param name="task">The task to execute.</param>
		/// <param name="table">The datatable to manipulate.</param>
		public void Execute(IMapDataTask task, DataTable table)
	    {
		    try
		    {
			    task.MapDataRow(ref table);
		    }
		    catch (Exception e)
		    {
			    // The error and the object being mapped are logged, then the exception is rethrown
			    // so the caller still sees the failure.
			    _logger.LogError(GetType(), "Error mapping data row {0} ", task.GetType().Name, e);
			    _logger.DumpSerializable(GetType(), task.GetObject(), task.GetObject().GetType(), "");
			    throw;
		    }
	    }
    }
}
