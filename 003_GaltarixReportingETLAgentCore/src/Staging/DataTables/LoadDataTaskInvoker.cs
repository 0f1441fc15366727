/*
 * Runs the two phases of a load task with logging and stop checks. Load runs LoadData, then
 * empties the in-memory table and forces a collection. Update runs UpdateData on the staged data.
 * Each phase first asks the shared Semaphore whether a manual service stop was requested and
 * throws ServiceStoppingException if so. Errors are logged and rethrown.
 */
using System;
using Galtarix.Reporting.Common.Logging;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    class LoadDataTaskInvoker
    {
        private ILogger _logger = LogRegistry.LoggerInstance;
        public int Load(ILoadDataTask task, IDBMSProvider provider, DataTable table)
        {
            _logger.DebugEntry(GetType(), "Load");
            try
            {
                _logger.LogInfo(GetType(), "Bulk Load {0} ", task.GetType().Name);
                // The stop check comes before any database work, so a requested stop leaves
                // nothing half-done by this call.
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }
                int totalrecords = task.LoadData(provider, table);
                // The primary key is dropped before the columns are cleared, because columns held
                // by a primary key cannot be removed. Only TableName survives, and that is all the
                // shown UpdateData methods read from the table.
                table.PrimaryKey = null;
                table.Clear();
                table.Columns.Clear();
                GC.Collect(3);
                _logger.LogInfo(GetType(), "Load OK ... {0} records affected ", totalrecords.ToString());
                _logger.DebugExit(GetType(), "Load");
                return totalrecords;
            }
            catch (Exception ex)
            {
                _logger.LogError(GetType(), "Could not load data ", ex);
                // A ServiceStoppingException raised here is also logged as a load error, unlike in
                // Update. The bare throw keeps the original stack trace.
                throw;
            }        
        }

        /// <summary>
        /// parentTable defaults to null for tasks that ignore it. Tasks that build parent
        /// statements from it need a real name.
        /// </summary>
        public int Update(ILoadDataTask task, IDBMSProvider provider, DataTable table, string parentTable = null)
        {
            _logger.DebugEntry(GetType(), "Update");
            try
            {
                _logger.LogInfo(GetType(), "Updating {0} ", task.GetType().Name);
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }
                int totalrecords = task.UpdateData(provider, table,parentTable);
                _logger.LogInfo(GetType(), "Update OK ... {0} records affected ", totalrecords.ToString());
                _logger.DebugExit(GetType(), "Update");
                return totalrecords;
            }
            catch(ServiceStoppingException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogError(GetType(), "Could not update data ", ex);
                throw;
            }
        }
    }
}
