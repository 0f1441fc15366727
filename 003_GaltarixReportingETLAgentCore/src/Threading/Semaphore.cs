/*
 * Process-wide singleton that coordinates the ETL tasks. It keeps in-memory flags so MQ-to-staging
 * and staging-to-warehouse runs do not overlap, a manual-stop flag the tasks poll, and
 * IsMePrimary, which reflects the last primary-role check. The role itself lives in the
 * etl_failover row with key 1 in the warehouse database. CheckInDatabases claims, confirms or
 * declines the role inside one transaction, and CheckOutDatabases releases it. LockDatabases and
 * UnlockDatabases separately reserve the etl_agent row of both the staging and warehouse databases
 * for this machine, passing a ts token between them through a two-element array.
 */
using System;
using System.Data;
using System.Net;
using System.Threading;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Config;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Threading
{
  /// <summary>
  /// Semaphore.
  /// 
  /// Manages ETL availability and failover.
  /// </summary>
  public class Semaphore
  {
    /// <summary>
    /// Created eagerly with the class, so GetInstance returns the same object every time without
    /// locking.
    /// </summary>
    private static Semaphore _instance = new Semaphore();

    /// <summary>
    /// Set by Mq2StagingGetLock and cleared by UnlockMq2Staging; WhETLGetLock waits for it to
    /// clear.
    /// </summary>
    private bool _isMq2StagingLocked;
    /// <summary>
    /// Set by WhETLGetLock and cleared by UnlockWhETL; while it is true, Mq2StagingGetLock refuses.
    /// </summary>
    private bool _isWhETLLocked;
    private bool _isManualServiceStopRequested;
    /// <summary>
    /// Monitor object taken by both lock methods so that their test-and-set steps do not
    /// interleave.
    /// </summary>
    private object _schlussel = new object();
    private ILogger _logger = LogRegistry.LoggerInstance;
    private DBDataUtil _dbUtil = new DBDataUtil();
    /// <summary>
    /// True after CheckInDatabases claims or confirms the role. False after it finds a live primary
    /// elsewhere, after CheckOutDatabases, or after a failed check in FailoverTask.
    /// </summary>
    public bool IsMePrimary;

    public static Semaphore GetInstance()
    {
      return _instance;
    }


    /// <summary>
    /// Private, so _instance is the only instance.
    /// </summary>
    Semaphore()
    {
    }

    public void SetManualServiceStopRequest()
    {
      _isManualServiceStopRequested = true;
    }

    public bool IsManualServiceStopRequested()
    {
      return _isManualServiceStopRequested;
    }

    public void CheckInDatabases(string instanceName, IDBMSProvider whProvider, int failOverTimeoutSec)
    {
      // Picks the database's current-time function, GETDATE() for SQL Server providers and
      // systimestamp for any other, so stored timestamps come from the database clock.
      string sysDateFunction = whProvider is SqlDataProvider ? "GETDATE()" : "systimestamp";
      // Host name plus instance name identifies this service; it is compared case-insensitively
      // with the stored etl_agent_id.
      string serviceId = System.Net.Dns.GetHostName() + "_" + instanceName;

      whProvider.BeginWork();
      _logger.LogInfo(GetType(), "Checking service role status ... ");
      // Writing to the row first, inside the transaction begun above, makes the database hold a
      // row lock. Check-ins from other instances then wait until this one commits or rolls back.
      whProvider.ExecuteNonQuery("update etl_failover set is_locked = 1");
      {
        _logger.LogDebug(GetType(), "Database locked ... ");
      }
      string primaryServiceId = _dbUtil.GetStringOrDef(whProvider.ExecuteScalarString("select etl_agent_id from etl_failover where etl_failover_key = 1"));
      _logger.LogInfo(GetType(), "This service ID: {0} ", serviceId);
      _logger.LogInfo(GetType(), "Current primary service ID: {0}", primaryServiceId);
      // The role is free when the stored id equals the default marker from DBDataUtil; a null or
      // empty column also reads as that marker. The role is kept when the id already names this
      // service. In both cases the id and activity time are rewritten and committed.
      if (DBDataUtil.GetDefaultValue() == primaryServiceId || primaryServiceId.ToLower() == serviceId.ToLower())
      {
        if (DBDataUtil.GetDefaultValue() == primaryServiceId)
        {
          _logger.LogInfo(GetType(), "This service will be set as current primary service ... ");
        }
        else
        {
          _logger.LogInfo(GetType(), "This service is the current primary service ... ");
        }
        whProvider.ExecuteNonQuery(string.Format("update etl_failover set etl_agent_id = '{0}'", serviceId.Replace("'", "''")));
        whProvider.ExecuteNonQuery(string.Format("update etl_failover set dt_last_activity = {0}", sysDateFunction));
        whProvider.ExecuteNonQuery("update etl_failover set is_locked = 0");
        whProvider.CommitWork();
        IsMePrimary = true;
      }
      else // fail over ... or standby...continue
      {
        _logger.LogInfo(GetType(), "Checking current primary service last activity ...");
        IDataReader dr = whProvider.Select(string.Format("select dt_last_activity, {0} as db_now from etl_failover where etl_failover_key = 1", sysDateFunction));
        // If no row is found, these defaults make the time difference negative, so no takeover
        // happens and the instance stays backup.
        DateTime lastActivity = DateTime.MaxValue;
        DateTime dbNow = DateTime.Now;
        if (dr.Read())
        {
          lastActivity = _dbUtil.GetDateOrDef(dr["dt_last_activity"]);
          dbNow = _dbUtil.GetDateOrDef(dr["db_now"]);
        }
        dr.Close();
        // The stored database time is compared with the database clock, so host clock skew does
        // not shift the takeover point.
        if ((dbNow - lastActivity).TotalSeconds > failOverTimeoutSec)
        {
          // Reached when the gap exceeds the timeout: a 60 s timeout, last activity at 10:00:00
          // and database time 10:01:30 give 90 > 60. A null dt_last_activity reads as 1753-01-01
          // and so triggers a takeover.
          ILogger fileLogger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
          fileLogger.LogWarning(GetType(),
                                string.Format("No activitiy from service {0} for {1} seconds ... Taking over role of primary service ...", primaryServiceId, failOverTimeoutSec),
                                (int)Galtarix.Reporting.Common.Logging.LogErrorCode.WarningTakingOverPrimaryRole);
          whProvider.ExecuteNonQuery(string.Format("update etl_failover set etl_agent_id = '{0}'", serviceId.Replace("'", "''")));
          whProvider.ExecuteNonQuery(string.Format("update etl_failover set dt_last_activity = {0}", sysDateFunction));
          whProvider.ExecuteNonQuery("update etl_failover set is_locked = 0");
          whProvider.CommitWork();
          IsMePrimary = true;
          fileLogger.LogInfo(GetType(),
                             "Take over role of primary service OK.",
                             (int)Galtarix.Reporting.Common.Logging.LogErrorCode.InfoTakingOverPrimaryOk);
        }
        else
        {
          _logger.LogInfo(GetType(), string.Format("Last primary service activity OK ... {0}", lastActivity.ToString()));
          _logger.LogInfo(GetType(), "This service status is a failover backup service ... ");
          // Only the lock flag is cleared; the other service's id and activity time are left as
          // they are.
          whProvider.ExecuteNonQuery("update etl_failover set is_locked = 0");
          whProvider.CommitWork();
          IsMePrimary = false;
        }
      }
    }

    public void CheckOutDatabases(string instanceName, IDBMSProvider whProvider)
    {
      // Cleared before touching the database, so the tasks stop acting as primary even if the
      // check-out below fails.
      IsMePrimary = false;
      string serviceId = System.Net.Dns.GetHostName() + "_" + instanceName;

      whProvider.BeginWork();
      _logger.LogInfo(GetType(), "Checking out service role status ... ");
      whProvider.ExecuteNonQuery("update etl_failover set is_locked = 1");
      string primaryServiceId = _dbUtil.GetStringOrDef(whProvider.ExecuteScalarString("select etl_agent_id from etl_failover where etl_failover_key = 1"));
      _logger.LogInfo(GetType(), "This service ID: {0} ", serviceId);
      _logger.LogInfo(GetType(), "Current primary service ID: {0}", primaryServiceId);
      if (primaryServiceId.ToLower() == serviceId.ToLower())
      {
        _logger.LogInfo(GetType(), "This service is the current primary service ... ");
        _logger.LogInfo(GetType(), "Unregistering ... ");
        // GetStringOrDef(null) yields the default marker, which CheckInDatabases treats as a free
        // role.
        whProvider.ExecuteNonQuery(string.Format("update etl_failover set etl_agent_id = '{0}'", _dbUtil.GetStringOrDef(null)));
        whProvider.ExecuteNonQuery("update etl_failover set is_locked = 0");
        whProvider.CommitWork();
      }
      else
      {
        _logger.LogInfo(GetType(), "Skipping check out ... ");
        // Rolling back also undoes the is_locked update, leaving the row as another instance wrote
        // it.
        whProvider.RollbackWork();
      }
    }

    /// <summary>
    /// Holds the monitor for the whole wait, polling once a second until the staging flag clears;
    /// UnlockMq2Staging does not take the monitor, so it can still clear the flag. _isWhETLLocked
    /// is set before the monitor is released, so a Mq2StagingGetLock waiting on the monitor sees it
    /// and refuses.
    /// </summary>
    public void WhETLGetLock()
    {
      _logger.DebugEntry(GetType(), "WhETLGetLock");

      _logger.LogInfo(GetType(), "Getting thread lock ...");
      bool lockTaken = false;
      try
      {
        Monitor.Enter(_schlussel, ref lockTaken);
        _logger.LogInfo(GetType(), "Thread lock OK ...");

        while (_isMq2StagingLocked)
        {
          _logger.LogDebug(GetType(), "MQ2Staging is busy ... waiting ... ");
          Thread.Sleep(1000);
        }
        _logger.LogDebug(GetType(), "MQ2Staging is free ...  ");

        _logger.LogInfo(GetType(), "ETL Lock OK ...  ");

        this._isWhETLLocked = true;
      }
      finally
      {
        if (lockTaken) Monitor.Exit(_schlussel);
      }

      _logger.DebugExit(GetType(), "WhETLGetLock");
    }

    /// <summary>
    /// Returns true only when it set the staging flag, which the caller must later clear with
    /// UnlockMq2Staging; MqStagingTask does so in a finally block.
    /// </summary>
    public bool Mq2StagingGetLock()
    {
      _logger.DebugEntry(GetType(), "Mq2StagingGetLock");

      bool retVal = false;
      // The warehouse flag is read outside the monitor and again inside it; the staging task gives
      // up instead of waiting and retries next run.
      if (IsWhETLLocked())
      {
        _logger.LogInfo(GetType(), "ETL is currently busy ... waiting for next iteration ...");
        retVal = false;
      }
      else
      {
        _logger.LogInfo(GetType(), "Getting thread lock ...");
        bool lockTaken = false;
        try
        {
          Monitor.Enter(_schlussel, ref lockTaken);
          _logger.LogInfo(GetType(), "Thread lock OK ...");

          // Read again under the monitor, since WhETLGetLock may have set the flag after the first
          // read.
          if (!IsWhETLLocked())
          {
            _logger.LogDebug(GetType(), "Mq2StagingGetLock lock OK ...");
            this._isMq2StagingLocked = true;
            retVal = true;
          }
        }
        finally
        {
          if (lockTaken) Monitor.Exit(_schlussel);
        }
      }

      _logger.DebugExit(GetType(), "Mq2StagingGetLock");
      return retVal;
    }

    /// <summary>
    /// Plain assignments without the monitor; WhETLGetLock relies on this to see the staging flag
    /// clear while it holds the monitor.
    /// </summary>
    public void UnlockMq2Staging()
    {
      this._isMq2StagingLocked = false;
    }

    public void UnlockWhETL()
    {
      this._isWhETLLocked = false;
    }

    public bool IsWhETLLocked()
    {
      return this._isWhETLLocked;
    }

    /// <summary>
    /// ts must hold the tokens from a successful LockDatabases: index 0 for staging, index 1 for
    /// warehouse.
    /// </summary>
    public void UnlockDatabases(IConfiguration conf, int[] ts)
    {
      var f = new DBProviderFactory(conf);
      var stagingProvider = f.GetStagingDatabaseProvider();
      var whProvider = f.GetWHDatabaseProvider();
      UnlockDatabase(stagingProvider, ts[0], conf.GetStagingDbSchema());
      UnlockDatabase(whProvider, ts[1], conf.GetWhDbSchema());
    }

    /// <summary>
    /// Reserves staging first, then warehouse. If the warehouse reservation fails, the staging one
    /// is undone so nothing stays held. On success it stores both tokens in ts and returns true; on
    /// failure ts is left unchanged.
    /// </summary>
    public bool LockDatabases(IConfiguration conf, int[] ts)
    {
      var f = new DBProviderFactory(conf);
      var stagingProvider = f.GetStagingDatabaseProvider();
      var whProvider = f.GetWHDatabaseProvider();

      int stagingTs = TryLockDatabase(stagingProvider, conf.GetStagingDbSchema());
      if (stagingTs != 0)
      {
        int whTs = TryLockDatabase(whProvider, conf.GetWhDbSchema());
        if (whTs != 0)
        {
          ts[0] = stagingTs;
          ts[1] = whTs;
          return true;
        }
        else
        {
          UnlockDatabase(stagingProvider, stagingTs, conf.GetStagingDbSchema());
        }
      }
      return false;
    }

    /// <summary>
    /// Clears in_use only on the row whose ts matches the token. Errors are logged and rolled back,
    /// not thrown, and the connection is closed either way.
    /// </summary>
    private void UnlockDatabase(IDBMSProvider provider, int ts, string dbName)
    {
      try
      {
        provider.GetConnection();
        provider.BeginWork();
        provider.ExecuteNonQuery(String.Format("update etl_agent set in_use = 0 where ts = {0}", ts));
        provider.CommitWork();
        _logger.LogInfo(GetType(), dbName + " Unlocked.");
      }
      catch (Exception e)
      {
        ILogger fileLogger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
        fileLogger.LogError(GetType(), dbName + " database access error.", e, 5);
        provider.RollbackWork();
      }
      finally
      {
        provider.CloseConnection();
      }
    }

    /// <summary>
    /// Returns the row's ts as the release token. It returns 0 when the row is already in use, when
    /// ts no longer matches at update time, or when any step fails.
    /// </summary>
    private int TryLockDatabase(IDBMSProvider provider, string dbName)
    {
      try
      {
        provider.GetConnection();
        provider.BeginWork();
        int inUse = provider.ExecuteScalarInt("select in_use from etl_agent");
        if (inUse == 1)
        {
          string etlAgent = provider.ExecuteScalarString("select etl_agent from etl_agent");
          _logger.LogInfo(GetType(), dbName + " database already in use by another ETL agent \"{0}\"", etlAgent);
          provider.RollbackWork();
          return 0;
        }
        // The ts read here is used as a match key: if the row no longer has this value when the
        // update runs, no row is affected and the reservation is abandoned.
        int ts = provider.ExecuteScalarInt("select ts from etl_agent");
        int rowAffected = provider.ExecuteNonQuery(
            String.Format("update etl_agent set etl_agent = '{0}' where ts = {1}", 
                          System.Environment.MachineName, ts));
        if (rowAffected == 0)
        {
          string etlAgent = provider.ExecuteScalarString("select etl_agent from etl_agent");
          provider.RollbackWork();
          _logger.LogInfo(GetType(), dbName + " database already in use by another ETL agent \"{0}\"", etlAgent);
          return 0;
        }
        else
        {
          // in_use is set only after the row is stamped with this machine's name, in the same
          // transaction, so both changes commit together.
          provider.ExecuteNonQuery(String.Format("update etl_agent set in_use = 1 where ts = {1}",
                      System.Environment.MachineName, ts));
          provider.CommitWork();
          _logger.LogInfo(GetType(), dbName + " Locked.");
          return ts;
        }
      }
      catch (Exception e)
      {
        ILogger fileLogger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstanceEx;
        fileLogger.LogError(GetType(), dbName + " database access error.", e, 5);
        provider.RollbackWork();
        return 0;
      }
      finally
      {
        provider.CloseConnection();
      }
    }

  }
}
