/*
 * Runs a list of load tasks as one unit, passing each lifecycle call to every task in the order
 * the tasks were added. AddTask collects the tasks. BulkLoad and PerformUpdates then loop over
 * them, recording each task's start and end through RecordETLTask and checking the service stop
 * flag before each task runs. A ServiceStoppingException is rethrown untouched; any other
 * exception is logged and rethrown, so a failure stops the loop at that task. Dispose empties the
 * list and drops it, after which the other methods can't be used.
 */
using System;
using System.Collections.Generic;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
	/// <summary>
	/// Host for loading data. Can be assembled with several 
	/// different data load tasks
	/// </summary>
	internal class LoadDataTaskHost : ILoadDataTask, IDisposable
	{
		private List<ILoadDataTask> _tasks = new List<ILoadDataTask>();
		private ILogger _logger = LogRegistry.LoggerInstance;
		/// <summary>
		/// Set by AddTask, and each call replaces it, so the host logs through the taskLog passed
		/// with the most recently added task. The load methods need at least one AddTask call
		/// before they run.
		/// </summary>
		private RecordETLTask _taskLog;

		public void AddTask(ILoadDataTask task, RecordETLTask taskLog)
		{
			_tasks.Add(task);
			_taskLog = taskLog;
		}

		public void CleanupTempData()
		{
			_logger.DebugEntry(this.GetType(), "CleanupTempData");

			// loop taks and let each do their cleanup logic
			for (int i = 0; i < _tasks.Count; i++)
			{
				_logger.LogDebug(this.GetType(), "Cleaning up ..." + _tasks[i].GetType().Name);
				_tasks[i].CleanupTempData();
			}

			_logger.DebugExit(this.GetType(), "CleanupTempData");
		}

		public void DisposeData()
		{
			_logger.DebugEntry(this.GetType(), "DisposeData");

			// loop taks and let each do their cleanup logic
			for (int i = 0; i < _tasks.Count; i++)
			{
				_logger.LogDebug(this.GetType(), "Disposing ..." + _tasks[i].GetType().Name);
				_tasks[i].DisposeData();
			}

			_logger.DebugExit(this.GetType(), "DisposeData");
		}

		/// <summary>
		/// Runs one task's BulkLoad with the same logging, stop check and task timing as the loop
		/// in BulkLoad. The task need not be one added through AddTask.
		/// </summary>
		public int ExecBulkLoadTask(ILoadDataTask task)
		{
			_logger.DebugEntry(this.GetType(), "ExecTask");

			int totalAffectedRows = 0;

			try
			{
				int statLoadId = _taskLog.ETLTaskStart(task.GetType().Name);
				_logger.LogInfo(this.GetType(),
					"Executing BulkLoad task {0} ", task.GetType().Name);

				if (Semaphore.GetInstance().IsManualServiceStopRequested())
				{
					throw new ServiceStoppingException();
				}

				totalAffectedRows = task.BulkLoad();
				_logger.LogInfo(this.GetType(),
					"Load OK ... {0} records affected ...", totalAffectedRows.ToString());

				// ETLTaskEnd is reached only after BulkLoad returns, so a task that throws leaves
				// its started entry without an end.
				_taskLog.ETLTaskEnd(statLoadId);

				_logger.DebugExit(this.GetType(), "ExecTask");
				return totalAffectedRows;

			}
			catch (ServiceStoppingException)
			{
				throw;
			}
			catch (Exception ex)
			{
				_logger.LogError(this.GetType(), "Error ExecBulkLoadTask task ", ex);
				throw;
			}

		}

		public int BulkLoad()
		{
			_logger.DebugEntry(this.GetType(), "BulkLoad");

			int totalAffectedRows = 0;
			int affectedRows = 0;

			try
			{
				// execute BulkLoad on all subtasks
				for (int i = 0; i < _tasks.Count; i++)
				{
					ILoadDataTask task = _tasks[i];

					int statLoadId = _taskLog.ETLTaskStart(task.GetType().Name);
					_logger.LogInfo(this.GetType(),
						"Executing BulkLoad task {0} ", task.GetType().Name);

					if (Semaphore.GetInstance().IsManualServiceStopRequested())
					{
						throw new ServiceStoppingException();
					}

					// totalAffectedRows sums every task's count, so tasks returning 5 and 7 give
					// 12. affectedRows keeps the current task's count for the log line.
					totalAffectedRows += affectedRows = task.BulkLoad();
					_logger.LogInfo(this.GetType(),
						"Load OK ... {0} records affected ...", affectedRows.ToString());

					_taskLog.ETLTaskEnd(statLoadId);
				}

				_logger.LogInfo(this.GetType(),
					"Total ... {0} records loaded ...", totalAffectedRows.ToString());

				_logger.DebugExit(this.GetType(), "BulkLoad");
				return totalAffectedRows;

			}
			catch (ServiceStoppingException)
			{
				throw;
			}
			catch (Exception ex)
			{
				_logger.LogError(this.GetType(), "Error BulkLoad task ", ex);
				throw;
			}

		}

		public int PerformUpdates()
		{
			_logger.DebugEntry(this.GetType(), "PerformUpdates");

			int totalAffectedRows = 0;
			int affectedRows = 0;

			try
			{
				// execute perform on all subtasks
				for (int i = 0; i < _tasks.Count; i++)
				{
					ILoadDataTask task = _tasks[i];

					int statLoadId = _taskLog.ETLTaskStart(task.GetType().Name);
					_logger.LogInfo(this.GetType(), "Executing PerformUpdates task {0} ", task.GetType().Name);
					
					if (Semaphore.GetInstance().IsManualServiceStopRequested())
					{
						throw new ServiceStoppingException();
					}

					totalAffectedRows += affectedRows = task.PerformUpdates();
					// This log line reports the running total so far, not the count of the task
					// just run.
					_logger.LogInfo(this.GetType(), "Updates OK ... Total {0} records affected ...", totalAffectedRows.ToString());

					_taskLog.ETLTaskEnd(statLoadId);
				}


				_logger.DebugExit(this.GetType(), "PerformUpdates");

				return totalAffectedRows;

			}
			catch (ServiceStoppingException)
			{
				throw;
			}
			catch (Exception ex)
			{
				_logger.LogError(this.GetType(), "Error PerformUpdates task ", ex);
				throw;
			}

		}

		public void Dispose()
		{
			_tasks.Clear();
			_tasks = null;
		}
	}
}
