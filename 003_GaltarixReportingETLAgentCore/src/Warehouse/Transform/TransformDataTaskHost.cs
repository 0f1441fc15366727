/*
 * Wraps another transform task and records its start and end in the task log. Before the wrapped
 * task runs, it checks whether a manual service stop was requested. A stop exception is rethrown
 * without being logged. Any other failure is logged as an error, the current reader row is dumped
 * when debug logging is on, and the exception is rethrown. SetTask lets one host run a different
 * task and log later.
 */
using System;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Load;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
	/// <summary>
	/// acts as a host for packages that are implementing ITransformDataTask interface
	/// - in charge of advance transformation logic only
	/// </summary>
	internal class TransformDataTaskHost : ITransformDataTask2
	{
		private ITransformDataTask2 _task;
		private RecordETLTask _taskLog;
		private ILogger _logger = LogRegistry.LoggerInstance;

		public TransformDataTaskHost(ITransformDataTask2 task, RecordETLTask taskLog)
		{
			_task = task;
			_taskLog = taskLog;
		}

		public void SetTask(ITransformDataTask2 task, RecordETLTask taskLog)
		{
			_task = task;
			_taskLog = taskLog;
		}

		/// <summary>
		/// Transforms data
		/// </summary>
		/// <param name="sourceData">
		/// The input data
		/// </param>
		/// <param name="result">
		/// The transformed data
		/// </param>
		public void Transform(IDataReader sourceData, DataTableEx[] result)
		{
			_logger.DebugEntry(GetType(), "Transform");

			try
			{
				// The id returned here is passed to ETLTaskEnd, which is reached only when the
				// task succeeds.
				int pid = _taskLog.ETLTaskStart((_task.GetType()).Name);

				_logger.LogInfo(GetType(), "Executing data transformation task {0} ", (_task.GetType()).Name);
				// The stop check runs after the start is recorded, so a stop leaves that entry
				// without an end.
				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}
				_task.Transform(sourceData, result);
				_logger.LogInfo(GetType(), "Transform OK ...");

				_logger.DebugExit(GetType(), "Transform");
				_taskLog.ETLTaskEnd(pid);
			}
			catch (ServiceStoppingException)
			{
				throw;
			}
			catch (Exception ex)
			{
				_logger.LogError(GetType(), "Error data transformation task {0} ", (_task.GetType()).Name, ex);

				if (_logger.IsDebugEnabled())
					TryDumpRow(sourceData);

				throw;
			}
		}

		/// <summary>
		/// Builds one text line per field of the current row. Its own errors are caught and logged
		/// at debug level, so the caller's rethrow of the original exception is not replaced.
		/// </summary>
		private void TryDumpRow(IDataReader sourceData)
		{
			try
			{
				string hdr = "Current row:\n";
				for (int i = 0; i < sourceData.FieldCount; i++)
					hdr += string.Format("{0}: {1}\n", sourceData.GetName(i), Convert.ToString(sourceData.GetValue(i)));

				_logger.LogDebug(GetType(), hdr);
			}
			catch(Exception ex)
			{
				_logger.LogDebug(GetType(), "Could not dump current row: " + ex.Message);
			}
		}
	}
}
