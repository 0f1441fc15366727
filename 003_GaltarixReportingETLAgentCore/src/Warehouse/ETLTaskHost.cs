/*
 * Wraps another ETL task so that each run is logged by task type name, before and after. The
 * wrapped task's return value is passed through unchanged.
 */
using System;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse
{
    internal class ETLTaskHost : IETLTask
    {
        
        IETLTask _etlTask;
        ILogger _logger = LogRegistry.LoggerInstance;

        public ETLTaskHost(IETLTask etlTask)
        {
            _etlTask = etlTask;
        }
        

        public int Execute()
        {
            int rv = 0;
            try
            {
                _logger.LogInfo(this.GetType(), "Executing ETL task {0}", this._etlTask.GetType().Name);
                rv = _etlTask.Execute();
                // rv is logged together with the task name, so counts such as rows affected appear
                // in the log.
                _logger.LogInfo(this.GetType(), String.Format("ETL task {0} done. rv = {1} ", this._etlTask.GetType().Name, rv));

                return rv;
            }
            catch (Exception e)
            {
                this._logger.LogError(this.GetType(), "The execution of the ETL task failed", e);
                // The failure is logged and then rethrown, so callers still see the original
                // exception.
                throw;
            }
        }
    }
}
