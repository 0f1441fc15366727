/*
 * Wraps another extract task so that each call is logged and checked for a manual service stop,
 * and each reader extraction is recorded as an ETL task run. Callers set it up through the
 * constructor, SetTask and SetTaskLogger, then call ExecuteInt to size the work and ExecuteReader
 * to fetch rows. SetEtlJobKey is forwarded to the wrapped task. The two negative constants are the
 * duplicate-only results that ExtractKCBatchAction.ExecuteInt returns through this host.
 */
using System;

using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Common;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Load;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract
{
    /// <summary>
    /// Hosts an <see cref="IExtractDataTask"/>, logging its execution and stopping when a manual
    /// service stop was requested through the <see cref="Semaphore"/>.
    /// </summary>
    internal class ExtractDataTaskHost : IExtractDataTask
    {
        // new int define to -1 since 0 will be for less than batch size extract
        public const int RESULT_ONLY_DUPLICATES_NO_REMAINING_FOUND = -1;
        /// <summary>
        /// Means the newly marked batch actions were all duplicates, but rows still wait at status
        /// 0, so there is more to extract. The -1 code means duplicates only, with nothing
        /// remaining.
        /// </summary>
        public const int RESULT_ONLY_DUPLICATES_WITH_REMAINING_FOUND = -2;
        #region Members
        /// <summary>
        /// The wrapped task. SetTask swaps it, and the next call uses the new one.
        /// </summary>
        private IExtractDataTask _task;
        private ILogger _logger = LogRegistry.LoggerInstance;
        /// <summary>
        /// Must be set through SetTaskLogger before ExecuteReader, which calls it without a null
        /// check. ExecuteInt does not use it.
        /// </summary>
        private RecordETLTask _taskLog;
        #endregion

        #region Methods

        public ExtractDataTaskHost(IExtractDataTask task)
        {
            _task = task;
        }

        public void SetTask(IExtractDataTask task)
        {
            _task = task;
        }

        public void SetTaskLogger(RecordETLTask taskLog)
        {
            _taskLog = taskLog;
        }

        public void SetEtlJobKey(int etlJobKey)
        {
            // The key goes only to the task held right now. A task set afterwards through SetTask
            // does not receive it.
            _task.SetEtlJobKey(etlJobKey);
        }

        public System.Data.IDataReader ExecuteReader()
        {

            _logger.DebugEntry(this.GetType(), "ExecuteReader");

            try
            {
                // The task run is registered before the stop check, so a stop request still leaves
                // a started entry in the task log.
                int taskKey = _taskLog.ETLTaskStart(_task.GetType().Name);
                _logger.LogInfo(this.GetType(), "Extracting data as IDataReader for task {0} ", _task.GetType().Name); 
                // Checked once, before the inner call. A stop requested while the inner query is
                // running is not detected here.
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }
                System.Data.IDataReader result = _task.ExecuteReader();
                _logger.LogInfo(this.GetType(), "IDataReader ready ... ");
                _logger.DebugExit(this.GetType(), "ExecuteReader");
                // ETLTaskEnd runs only on this success path; both catch blocks rethrow without
                // calling it.
                _taskLog.ETLTaskEnd(taskKey);
                return result;
            }
            catch (ServiceStoppingException)
            {
                // This catch comes before the general one, so a requested stop propagates without
                // being logged as an error.
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(), "Error extract IDataReader task {0} ", _task.GetType().Name, ex);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        public int ExecuteInt()
        {

            _logger.DebugEntry(this.GetType(), "ExecuteInt");
            try
            {
                _logger.LogInfo(this.GetType(), "Counting records to extract - task {0} ", _task.GetType().Name);
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }
                int result = _task.ExecuteInt();
                // Negative results, such as the duplicate-only codes -1 and -2, are logged as 0
                // but returned unchanged.
                _logger.LogInfo(this.GetType(), "{0} records to extract found ... ", (result > 0 ? result.ToString() : "0"));
                _logger.DebugExit(this.GetType(), "ExecuteInt");
                return result;
            }
            catch (ServiceStoppingException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(), "Error extract int data task {0}", _task.GetType().Name, ex);
                throw;
            }
        }



        #endregion
    }
}
