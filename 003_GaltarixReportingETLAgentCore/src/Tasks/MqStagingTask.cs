using System;
using System.Globalization;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Config;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Licensing;
using Galtarix.Reporting.ETLAgent.Core.Packgage;
using Galtarix.Reporting.ETLAgent.Core.Threading;

namespace Galtarix.Reporting.ETLAgent.Core.Tasks
{
  /// <summary>
  /// Service task for MQ => Staging.
  /// </summary>
  public class MqStagingTask : IServiceTask
  {
    /// <summary>
    /// Logger instance
    /// </summary>
    private readonly ILogger _logger = LogRegistry.LoggerInstance;

    private readonly IConfiguration _config;


    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="config">configuration object</param>
    public MqStagingTask(IConfiguration config)
    {
      _config = config;
    }


    /// <summary>
    /// Returns Retry when this agent is not primary or the warehouse load holds the shared lock, so
    /// the caller can try later.
    /// </summary>
    public TaskExitCode Execute()
    {
      if (Semaphore.GetInstance().IsManualServiceStopRequested())
      {
        return TaskExitCode.Stop;
      }
      if (!CanContinue())
      {
        return TaskExitCode.Retry;
      }
      try
      {
        int iterationNum = 0;
        // Starts at 1 so the loop runs at least once; a pass that moves no messages ends the loop
        // early.
        int totalCount = 1; // continue when messages processed
        // One position per broker URL, or one for the tenant's queue, all starting at 1; each pass
        // returns updated positions that feed the next pass.
        int brokers = string.IsNullOrEmpty(_config.TenantCode) ? _config.GetWSAUrl().Length : 1;
        int[] brokersIdx = new int[brokers];
        for (int idx = 0; idx < brokers; ++idx)
        {
          brokersIdx[idx] = 1;
        }
        // Stops after the configured iteration count or the first pass with zero messages,
        // whichever comes first.
        while (iterationNum++ < _config.GetMaxMQ2StagingIterationsNum() &&
               totalCount > 0)
        {
          _logger.LogInfo(GetType(),
                          "MQ2Staging iteration number {0} ...",
                          iterationNum.ToString(CultureInfo.InvariantCulture));
          PrepareStagingDataPackage prepareStagingPackage =
           new PrepareStagingDataPackage(_config, brokersIdx);
          totalCount = prepareStagingPackage.Execute();
          brokersIdx = (int[]) prepareStagingPackage.GetResult();
          _logger.LogInfo(GetType(),
                          "MQ2Staging done ... {0} messages processed.",
                          totalCount.ToString(
                            CultureInfo.InvariantCulture));
          if (Semaphore.GetInstance().IsManualServiceStopRequested())
          {
            break;
          }
        }
      }
      catch (ServiceStoppingException)
      {
        _logger.LogInfo(GetType(), "Stopping service ...");
        return TaskExitCode.Stop;
      }
      catch (Exception e)
      {
        _logger.LogError(GetType(),
                         "An exception occured in service thread ...", e);
      }
      finally
      {
        // Released however the run ends, so the warehouse load never waits for it forever.
        Semaphore.GetInstance().UnlockMq2Staging();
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
      // Drops the shared license pool when the task ends.
      LicensePool.DisposeInstance();
    }

    protected virtual bool CanContinue()
    {
      return Semaphore.GetInstance().IsMePrimary && Semaphore.GetInstance().Mq2StagingGetLock();
    }
  }
}
