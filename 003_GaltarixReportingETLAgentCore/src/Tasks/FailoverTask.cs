/*
 * Runs the failover check for one named service instance against the warehouse database. Each
 * Execute opens a connection and asks the shared Semaphore to claim or confirm the primary role,
 * which sets Semaphore.IsMePrimary; the other ETL tasks test that flag before working. A failure
 * other than ServiceStoppingException is logged and forces IsMePrimary to false, so those tasks
 * return Retry until a later check succeeds. FinalizeTask gives the role up in the database when
 * this instance holds it.
 */
using System;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Config;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;

namespace Galtarix.Reporting.ETLAgent.Core.Tasks
{
  /// <summary>
  /// Service task for DB failover.
  /// </summary>
  public class FailoverTask : IServiceTask
  {
    /// <summary>
    /// Logger instance
    /// </summary>
    private readonly ILogger _logger = LogRegistry.LoggerInstance;

    private readonly IConfiguration _config;
    /// <summary>
    /// Warehouse provider built once in the constructor and reused by every check and by
    /// FinalizeTask; a connection is opened and closed on each call.
    /// </summary>
    private readonly IDBMSProvider _whProvider;
    private readonly string _serviceName;

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="config">configuration object</param>
    /// <param name="serviceName">name of the running ETL service instance</param>
    public FailoverTask(IConfiguration config, string serviceName)
    {
      DBProviderFactory f = new DBProviderFactory(config);
      _whProvider = f.GetWHDatabaseProvider();
      _config = config;
      _serviceName = serviceName;
    }

    public TaskExitCode Execute()
    {
      _logger.LogDebug(GetType(), "manualStop = {0} ", Semaphore.GetInstance().IsManualServiceStopRequested().ToString());
      if (Semaphore.GetInstance().IsManualServiceStopRequested())
      {
        return TaskExitCode.Stop;
      }
      try
      {
        _logger.LogInfo(GetType(), "Checking failover ...");

        _whProvider.GetConnection();
        // The timeout is how many seconds another instance's last recorded activity may lie behind
        // the database clock before this instance takes over.
        Semaphore.GetInstance().CheckInDatabases(_serviceName, _whProvider, _config.GetFailoverTimeoutSeconds());
        _whProvider.CloseConnection();

        _logger.LogInfo(GetType(), "Checking failover Done ...");
      }
      catch (ServiceStoppingException)
      {
        _logger.LogInfo(GetType(), "Stopping service ...");
        return TaskExitCode.Stop;
      }
      catch (DataAccessException e)
      {
        ILogger fileLogger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
        fileLogger.LogError(GetType(), _config.GetWhDbSchema() + " database access error.", e, 5);
        fileLogger.LogError(GetType(), _config.GetWhDbSchema() + " inner exception", e.InnerException, 5);
        fileLogger.LogError(GetType(), "Service failover check failed. The ETL Agent is not working.", e, 7);
        // Demoting here makes the staging and warehouse tasks stop at their CanContinue check
        // instead of working while primary status is unknown.
        Semaphore.GetInstance().IsMePrimary = false;
      }
      catch (System.Data.SqlClient.SqlException e)
      {
        ILogger fileLogger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
        fileLogger.LogError(GetType(), _config.GetWhDbSchema() + " database access error.", e, 5);
        fileLogger.LogError(GetType(), "Service failover check failed. The ETL Agent is not working.", e, 7);
        Semaphore.GetInstance().IsMePrimary = false;
      }
      catch (Exception e)
      {
        _logger.LogError(GetType(), "An exception occured in service thread ...", e);
        ILogger fileEventLogger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
        fileEventLogger.LogError(GetType(), "Service failover check failed. The ETL Agent is not working.", e, 7);
        Semaphore.GetInstance().IsMePrimary = false;
      }

      if (Semaphore.GetInstance().IsManualServiceStopRequested())
      {
        return TaskExitCode.Stop;
      }
      else
      {
        return TaskExitCode.Success;
      }
    }

    /// <summary>
    /// finalize ETL task
    /// </summary>
    public void FinalizeTask()
    {
      // Checking out writes the unset marker back, so a standby can claim the role on its next
      // check instead of waiting out the failover timeout.
      if (Semaphore.GetInstance().IsMePrimary)
      {
        _whProvider.GetConnection();
        Semaphore.GetInstance().CheckOutDatabases(_serviceName, _whProvider);
        _whProvider.CloseConnection();
      }
    }
  }
}
