/*
 * Runs one staging-to-warehouse load per call, but only when three conditions hold: this instance
 * is primary, the current time lies in the configured operating window, and the configured wait
 * since the last successful load has passed. Before loading it takes the warehouse flag in the
 * shared Semaphore, which blocks until any MQ-to-staging pass has released its own flag. It clears
 * the flag in a finally block whatever the load does. Only a load reporting 1 restarts the wait
 * timer held in _lastRun. Errors other than ServiceStoppingException are logged, and the call
 * still reports Success unless a manual stop was requested.
 */
using System;
using System.Globalization;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Config;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Packgage;
using Galtarix.Reporting.ETLAgent.Core.Threading;

namespace Galtarix.Reporting.ETLAgent.Core.Tasks
{
  /// <summary>
  /// Service task for Staging => Warehouse.
  /// </summary>
  public class WarehouseEtlTask : IServiceTask
  {
    /// <summary>
    /// Logger instance
    /// </summary>
    private readonly ILogger _logger = LogRegistry.LoggerInstance;
    private readonly IConfiguration _config;
    /// <summary>
    /// Time of the last load that returned 1; it starts at DateTime.MinValue so the first wait
    /// check passes at once.
    /// </summary>
    private DateTime _lastRun;

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="config">configuration object</param>
    public WarehouseEtlTask(IConfiguration config)
    {
      _config = config;
      _lastRun = DateTime.MinValue;
    }

    /// <summary>
    /// Returns Stop on a manual stop request and Retry when this instance is not primary. Otherwise
    /// it returns Success, even when outside operating hours, still waiting, or after a logged
    /// error.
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
        if (IsOperatingTime())
        {
          long secTillNextJob;
          if (IsWaitTimeElapsed(out secTillNextJob))
          {
            // Blocks, polling every second, while an MQ-to-staging pass holds its flag, then marks
            // the warehouse load as running so a new staging pass backs off.
            Semaphore.GetInstance().WhETLGetLock();

            // Primary status is read again because the wait above can be long and IsMePrimary may
            // have changed during it.
            if (CanContinue())
            {
              int loaded;
              try
              {
                Staging2WhPackage etlPackage = new Staging2WhPackage(_config);
                loaded = etlPackage.Execute();
                GC.Collect(3);
              }
              finally
              {
                Semaphore.GetInstance().UnlockWhETL();
              }
              // Any other count leaves _lastRun unchanged, so the wait does not restart and the
              // next call inside operating time may load again at once.
              if (loaded == 1)
              {
                _lastRun = DateTime.Now;
              }
            }
          }
          else
          {
            _logger.LogInfo(GetType(),
                            "Waiting for wait time between jobs. Next ETL Job in {0} seconds",
                            secTillNextJob.ToString(CultureInfo.InvariantCulture));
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
    }


    /// <summary>
    /// When start is at or before end, the window is start to end inclusive: with 08:00-18:00,
    /// 12:00 is accepted and 19:00 rejected. Equal start and end accept only that exact instant.
    /// </summary>
    protected virtual bool IsOperatingTime()
    {
      bool inOprTime = false;
      DateTime dtNow = DateTime.Now;
      _logger.LogInfo(GetType(),
                      string.Format(
                        "Using operating time from {0} to {1}",
                        _config.GetOperatingTimeStart().ToString("HH:mm:ss"),
                        _config.GetOperatingTimeEnd().ToString("HH:mm:ss")));
      _logger.LogInfo(GetType(),
                      string.Format(
                        "Current time {0} ",
                        dtNow.ToString("HH:mm:ss")));
      if (dtNow.TimeOfDay >= _config.GetOperatingTimeStart().TimeOfDay)
      {
        if (dtNow.TimeOfDay <= _config.GetOperatingTimeEnd().TimeOfDay)
        {
          inOprTime = true;
        }
      }
      // A start later than end means a window across midnight, and this block replaces the result
      // above. With 22:00-06:00, 23:00 and 05:00 are inside and 12:00 is outside. In this case
      // both boundary instants count as outside.
      if (_config.GetOperatingTimeStart().TimeOfDay >
          _config.GetOperatingTimeEnd().TimeOfDay)
      {
        if (dtNow.TimeOfDay >= _config.GetOperatingTimeEnd().TimeOfDay)
        {
          if (dtNow.TimeOfDay <= _config.GetOperatingTimeStart().TimeOfDay)
          {
            inOprTime = false;
          }
          else
          {
            inOprTime = true;
          }
        }
        else
        {
          inOprTime = true;
        }
      }
      _logger.LogInfo(GetType(),
                      "In operating time .... {0}",
                      inOprTime.ToString());
      return inOprTime;
    }


    /// <summary>
    /// Sets seconds2Go to the configured wait minus the whole seconds since _lastRun, rounded to
    /// nearest. With a 300 s wait and the last load 120 s ago it reports 180 and returns false.
    /// Right after start-up _lastRun is DateTime.MinValue, so the elapsed time is huge and the
    /// result is true.
    /// </summary>
    protected virtual bool IsWaitTimeElapsed(out long seconds2Go)
    {
      var nowSpan = DateTime.Now - _lastRun;
      var elapsedSeconds = Convert.ToInt64(nowSpan.TotalSeconds);
      seconds2Go = _config.GetWaitTimeBetweenJobsSec() - elapsedSeconds;
      return (elapsedSeconds >= _config.GetWaitTimeBetweenJobsSec());
    }

    /// <summary>
    /// Only the primary instance loads; IsMePrimary is set by the failover check through Semaphore.
    /// </summary>
    protected virtual bool CanContinue()
    {
      return Semaphore.GetInstance().IsMePrimary;
    }
  }
}
