/*
 * Moves data from a staging database into a data warehouse in one run, then optionally purges old
 * warehouse field data and processed staging rows. Execute opens the connections, logs both schema
 * versions and loads the dimension registry and date bounds. When staging is in use it then runs
 * three extract, transform and load loops in a fixed order: batch actions, batch edits, admin
 * actions. Each pass of a loop extracts a batch, wraps it in a new ETL job, streams readers
 * through transforms into four reused pooled tables, bulk-loads them, and commits warehouse then
 * staging work in LoadAndCommit. Connection transactions, the table pool and the current job key
 * are shared by all steps, and any exception rolls back both data connections.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Packgage
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Threading;
    using Galtarix.Reporting.Common.Logging;
    using Galtarix.Reporting.ETLAgent.Core.Config;
    using Galtarix.Reporting.ETLAgent.Core.DataAccess;
    using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
    using Galtarix.Reporting.ETLAgent.Core.Staging;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.ETLTask;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.Extract;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.Load;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform;
    using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;

    /// <summary>
    /// Implements IETLPackage, but only Execute does work: GetResult returns null and GetLastError
    /// throws. Execute returns 1 for a completed run and 0 when the run is interrupted, stopped or
    /// fails.
    /// </summary>
    internal class Staging2WhPackage : IETLPackage
    {
        /// <summary>
        /// Logger taken once from the shared registry; the catch blocks in Execute also write coded
        /// events through LogRegistry.LoggerInstanceEx.
        /// </summary>
        private ILogger _logger = LogRegistry.LoggerInstance;

        /// <summary>
        /// Supplies the database factory and every switch read during a run: staging use, index
        /// creation, purge interval, deletion age and batch sizes.
        /// </summary>
        private IConfiguration _config = null;

        public Staging2WhPackage(IConfiguration config)
        {
            // Stored as given with no null check; the first use is in Execute, where a null config
            // ends up in the general catch block.
            this._config = config;
        }

        /// <summary>
        /// Returns null; the outcome of a run is reported only by the value Execute returns.
        /// </summary>
        public object GetResult()
        {
            return null;
        }
        /// <summary>
        /// Four tables shared by every transform and bulk load. Transforms fill them and load tasks
        /// read them by index, so each index handed to a loader has to match the slot the preceding
        /// transform fills. Stays null until InitTablePool runs, and ClearPool checks for that.
        /// </summary>
        private DataTableEx[] TablePool;
        /// <summary>
        /// Creates the pool on the first call only, bound to the provider passed then; later calls
        /// keep the existing tables even if a different provider is passed.
        /// </summary>
        private void InitTablePool(IDBMSProvider provider)
        {
            if (TablePool == null)
            {
                // MinimumCapacity reserves room for 1,000,000 rows in each table up front, so
                // large batches do not make the tables grow step by step.
                TablePool = new DataTableEx[4];
                TablePool[0] = new DataTableEx(provider) { MinimumCapacity = 1000000 };
                TablePool[1] = new DataTableEx(provider) { MinimumCapacity = 1000000 };
                TablePool[2] = new DataTableEx(provider) { MinimumCapacity = 1000000 };
                TablePool[3] = new DataTableEx(provider) { MinimumCapacity = 1000000 };
            }
        }

        /// <summary>
        /// Runs the whole package. The order matters: the dimension registry and date bounds are
        /// loaded before any transform, ProcessData runs before processed staging rows are deleted,
        /// and the finally block clears the pool and closes the connections on every path.
        /// </summary>
        public int Execute()
        {
            // Declared outside the try so the catch and finally blocks can roll back and close
            // whatever was opened before an exception.
            IDBMSProvider whProvider = null;
            IDBMSProvider stagingProvider = null;
            IDBMSProvider etlDBProvider = null;
            IDBMSProvider bulkStagingProvider = null;
            ETLTaskHost etlHost = null;
            ReceiveWSADataTask receiveTask = null;
            ExtractDataTaskHost extractHost = null;
            DBProviderFactory dbFactory = null;
            try
            {
                // One extract runner shared by all loops; each step swaps its task with SetTask
                // and then reads the count with ExecuteInt and the rows with ExecuteReader.
                extractHost = new ExtractDataTaskHost(null);
                dbFactory = new DBProviderFactory(this._config);
                // The factory is built from the same configuration, so every provider below uses
                // the connection settings it reads from there.
                this._logger.LogInfo(this.GetType(), "Starting Staging2Wh data task ...");

                //Create database connections
                whProvider = dbFactory.GetWHDatabaseProvider();
                stagingProvider = dbFactory.GetStagingDatabaseProvider();
                // A second provider from the same warehouse factory method, with its own
                // GetConnection. ETL job creation, finalization and task logging go through it
                // rather than through whProvider, whose BeginWork and CommitWork bracket the data
                // loads.
                etlDBProvider = dbFactory.GetWHDatabaseProvider();
                whProvider.GetConnection(); 
                stagingProvider.GetConnection();
                etlDBProvider.GetConnection();
                
                //If staging database has support for transactional bulk insert use it instead of a separate connection
                if (stagingProvider.IsTransactionalBulkInsertSupported())
                {
                    // With transactional bulk insert, staging bulk work shares stagingProvider's
                    // connection and transaction; otherwise a separate staging connection is
                    // opened for it. bulkStagingProvider is handed to ExtractActionFactory and
                    // ProcessData.
                    bulkStagingProvider = stagingProvider;
                }
                else
                {
                    bulkStagingProvider = dbFactory.GetStagingDatabaseProvider();
                    bulkStagingProvider.GetConnection();
                }

                // Table pool, that are reused between RecordReader
                InitTablePool(whProvider);

                //version check
                IDataReader rs = stagingProvider.Select("select version, install_datetime from dorvolin_db_version");
                // Only the first row of the version table is read and logged; an empty table logs
                // nothing and does not stop the run.
                if (rs.Read())
                {
                    this._logger.LogInfo(this.GetType(), "Staging database version {0}", Convert.ToString(rs["version"]));
                    this._logger.LogInfo(this.GetType(), "Installed {0}", Convert.ToString(rs["install_datetime"]));
                }
                // The staging reader is closed before rs is reused for the warehouse query.
                rs.Close();

                // Same query against the warehouse, so both schema versions appear in the log
                // before any data moves.
                rs = whProvider.Select("select version, install_datetime from dorvolin_db_version");
                if (rs.Read())
                {
                    this._logger.LogInfo(this.GetType(), "Warehouse database version {0}", Convert.ToString(rs["version"]));
                    this._logger.LogInfo(this.GetType(), "Installed {0}", Convert.ToString(rs["install_datetime"]));
                }
                rs.Close();
                rs.Dispose();

                // Starts at -1 and changes only when a loop or a purge phase creates a job; after
                // each FinalizeEtlJob it takes whatever that task's Execute returns.
                int etlJobKey = -1;

                // Logging for task executions
                RecordETLTask taskLog = null;

                this._logger.LogInfo(this.GetType(), "Reloading dimension registry information ....");
                // Loaded once per run from the warehouse. The batch action loop later calls
                // PreLoadDimensions, and LoadAndCommit calls UpdateSCD, against this registry.
                DimensionLookupRegistry.Reloadregistry(whProvider);
                this._logger.LogInfo(this.GetType(), "Reloading dimension registry information OK");

                // Get min and max date values from warehouse database.
                // Date_dim table must have been populated, in order to make this statement work.
                this._logger.LogInfo(this.GetType(), "Looking up max/min date values from warehouse ...");
                // Static bounds on LookupDateKey, set before any transform runs. The minimum skips
                // key -1: with date_key values -1, 100 and 250 the bounds become 100 and 250, not
                // -1 and 250.
                LookupDateKey.MaxDateKey = whProvider.ExecuteScalarInt("select max(date_key) from date_dim");
                LookupDateKey.MinDateKey = whProvider.ExecuteScalarInt("select min(date_key) from date_dim where date_key != -1");
                this._logger.LogInfo(this.GetType(), "Max date = {0} ", LookupDateKey.MaxDateKey.ToString());
                this._logger.LogInfo(this.GetType(), "Min date = {0} ", LookupDateKey.MinDateKey.ToString());

                // Millisecond tick count used only for the elapsed-time log at the end.
                long start = Environment.TickCount;

                //Process data from staging database
                if (this._config.GetUseStagingDb())
                {
                    // Extract data from staging database
                    ExtractActionFactory taskFactory;


                    // An int is passed by value, so the factory receives the initial -1. Later job
                    // keys reach the extract tasks through extractHost.SetEtlJobKey inside the
                    // loops.
                    taskFactory = new ExtractActionFactory(stagingProvider,
                        whProvider,
                        bulkStagingProvider,
                        etlJobKey,
                        _config );

                    // etlHost, etlJobKey and taskLog are passed by ref, so the job created last
                    // inside the loops is still visible here when the purge phases start.
                    this.ProcessData(whProvider, stagingProvider, etlDBProvider, bulkStagingProvider,
                        ref etlHost, extractHost, ref etlJobKey, ref taskLog, taskFactory);
                }

                // Logs the key the last loop left behind; each purge phase below creates its own
                // job.
                this._logger.LogInfo(this.GetType(), "Starting new ETL Job ID for deleting old data = {0}", etlJobKey.ToString());

                // The purge host is replaced with a fresh LoadDataTaskHost inside each enabled
                // phase before any task is added.
                LoadDataTaskHost loadTaskPurge = new LoadDataTaskHost();
                loadTaskPurge = new LoadDataTaskHost();

                // Both purge tasks below record their runs through this taskLog, which is bound to
                // the job key held at this point.
                taskLog = new RecordETLTask(etlJobKey, etlDBProvider);


                // 1. Delete field data, optional
                if (this._config.GetPurgeIntervalForFieldData() > 0)
                {
                    // Runs only for a positive purge interval; zero or a negative value skips it.
                    // The purge gets its own ETL job, created before and finalized after
                    // PerformUpdates, and runs whether or not staging is used.
                    etlHost = new ETLTaskHost(new CreateEtlJob(etlDBProvider));
                    etlJobKey = etlHost.Execute();
                    
                    this._logger.LogInfo(this.GetType(), "Purging old field data ...");
                    loadTaskPurge = new LoadDataTaskHost();

                    // The interval and batch size are read from configuration and passed to
                    // PurgeFieldData along with whProvider.
                    loadTaskPurge.AddTask(new PurgeFieldData(this._config.GetPurgeIntervalForFieldData(), this._config.GetPurgeFieldDataBatchSize(), whProvider), taskLog);
                    // PerformUpdates runs the single queued purge task. Nothing here calls
                    // CommitWork on whProvider.
                    loadTaskPurge.PerformUpdates();
                    this._logger.LogInfo(this.GetType(), "Purging old field data ... OK ...");

                    this._logger.LogInfo(this.GetType(), "Finalizing ETL Job  ..... ");
                    // Finalizing replaces etlJobKey with the value returned by Execute, and the
                    // staging phase below starts from that value.
                    etlHost = new ETLTaskHost(new FinalizeEtlJob(etlDBProvider, etlJobKey));
                    etlJobKey = etlHost.Execute();
                }
                else
                {
                    this._logger.LogInfo(this.GetType(), "Purging old field data is disabled ...");
                }

                
                // 2. Delete data from staging db, optional
                if (this._config.GetUseStagingDb())
                {
                    // Runs only when staging is used and only after ProcessData has returned,
                    // under its own ETL job created and finalized around the delete.
                    etlHost = new ETLTaskHost(new CreateEtlJob(etlDBProvider));
                    etlJobKey = etlHost.Execute();
                    
                    this._logger.LogInfo(this.GetType(), "Deleting processed staging data ...");
                    loadTaskPurge = new LoadDataTaskHost();

                    // The age in days and the batch size come from configuration; the delete runs
                    // through stagingProvider, not through bulkStagingProvider.
                    loadTaskPurge.AddTask(new DeleteStagingData(this._config.GetDeleteStagingDataOlderThanDays(), this._config.GetDeleteStagingDataBatchSize(), stagingProvider), taskLog);
                    loadTaskPurge.PerformUpdates();

                    this._logger.LogInfo(this.GetType(), "Deleting processed staging data  ... OK ....");

                    this._logger.LogInfo(this.GetType(), "Finalizing ETL Job  ..... ");
                    etlHost = new ETLTaskHost(new FinalizeEtlJob(etlDBProvider, etlJobKey));
                    etlJobKey = etlHost.Execute();
                }

                // Integer division truncates the elapsed time. For example, 12,345 ms is logged as
                // 12 seconds.
                this._logger.LogInfo(this.GetType(), "Finished Staging2Wh data package execution ... in {0} seconds ",
                    ((Environment.TickCount - start) / 1000).ToString());

                return 1;
            }
            catch (ThreadInterruptedException)
            {
                // An interrupted thread ends the run as an informational event. Both data
                // connections are rolled back so uncommitted batch work is discarded, and 0 is
                // returned.
                LogRegistry.LoggerInstanceEx.LogInfo(this.GetType(), "Staging 2 warehouse package interrupted ...", 103);

                this._logger.LogInfo(this.GetType(), "Rolling back work ...");

                try
                {
                    // A failed rollback is only logged; it never replaces the return value of 0.
                    whProvider.RollbackWork();
                    stagingProvider.RollbackWork();

                    if (receiveTask != null)
                    {
                        receiveTask.DelayMessages(); 
                    }
                }
                catch (Exception ee2)
                {
                    this._logger.LogError(this.GetType(), "Could not rollback work ... ", ee2);
                }
                // Returning here still runs the finally block, so the pool is cleared and
                // connections are closed.
                return 0;
            }
            catch (ServiceStoppingException ess)
            {
                // This catch has to stay ahead of catch (Exception), which would otherwise treat
                // the stop request as a failure. The exception's own message is logged as an
                // informational event.
                LogRegistry.LoggerInstanceEx.LogInfo(this.GetType(), ess.Message, 103);

                this._logger.LogInfo(this.GetType(), "Rolling back work ...");

                try
                {
                    // Same rollback as for an interruption: warehouse first, then staging, with
                    // errors only logged.
                    whProvider.RollbackWork();
                    stagingProvider.RollbackWork();

                    if (receiveTask != null)
                    {
                        receiveTask.DelayMessages();
                    }
                }
                catch (Exception ee2)
                {
                    this._logger.LogError(this.GetType(), "Could not rollback work ... ", ee2);
                }
                // A stop request returns 0, the same value as a failure, so the caller cannot tell
                // them apart by the result.
                return 0;
            }
            catch (Exception ex)
            {
                // Any other failure is logged as a coded error, rolled back the same way, and then
                // falls through the finally block to the last return 0.
                LogRegistry.LoggerInstanceEx.LogError(this.GetType(), "Could not execute the Staging2Wh data task, because an exception has occured", ex, 3);
                this._logger.LogError(this.GetType(), "Rolling back work ...");

                try
                {
                    // The warehouse is rolled back before staging, the same order as in the other
                    // two catch blocks.
                    whProvider.RollbackWork();
                    stagingProvider.RollbackWork();

                    if (receiveTask != null)
                    {
                        receiveTask.DelayMessages();
                    }
                }
                catch (Exception ee2)
                {
                    this._logger.LogError(this.GetType(), "Could not rollback work ... ", ee2);
                }

                // The same message is written again to the plain logger with the full exception
                // after the rollback attempt.
                this._logger.LogError(this.GetType(), "Could not execute the Staging2Wh data task, because an exception has occured", ex);
            }
            finally
            {
                // clear the DataTable pool to release memory
                this.ClearPool();

                // Close WH database connections
                try
                {
                    // Each close pair has its own try, so a failure on the warehouse side still
                    // lets the staging connections close.
                    etlDBProvider.CloseConnection(); 
                    whProvider.CloseConnection();
                }
                catch (Exception ex)
                {
                    this._logger.LogError(this.GetType(), "Could not close connection to warehouse database", ex);
                }

                // Close Staging DB connections
                try
                {
                    // With transactional bulk insert, bulkStagingProvider and stagingProvider are
                    // the same object, so CloseConnection is called twice on it.
                    bulkStagingProvider.CloseConnection();
                    stagingProvider.CloseConnection();
                }
                catch (Exception ex)
                {
                    this._logger.LogError(this.GetType(), "Could not close connection to staging database", ex);
                }
            }

            // Reached only from the general catch; the success, interrupt and stop paths return
            // earlier.
            return 0;
        }

        /// <summary>
        /// Returns true as soon as any entry equals exactly 1. For example, {0, 2, 1} gives true,
        /// while {0, 2} and an empty array give false, because other counts are not treated as
        /// data.
        /// </summary>
        private bool ReceiversHaveData(int[] receiverLoad)
        {
            foreach (int counter in receiverLoad)
            {
                if (counter == 1)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the three loops in a fixed order, each to completion before the next starts. An
        /// exception in one loop skips the remaining loops and goes to Execute's catch blocks.
        /// </summary>
        private void ProcessData(IDBMSProvider whProvider, IDBMSProvider stagingProvider, IDBMSProvider etlDBProvider, IDBMSProvider bulkStagingProvider,
            ref ETLTaskHost etlHost, ExtractDataTaskHost extractHost, ref int etlJobKey, ref RecordETLTask taskLog,
            ExtractActionFactory extractFactory)
        {
            //If configured, index data on staging db before we actually start processing data
            if (this._config.GetDropIndexesOnMq2Staging())
            {
                // When the drop-indexes switch is set, the stored procedure sp_create_idx runs on
                // staging before the first extract.
                this._logger.LogInfo(this.GetType(), "Creating indexes ...");
                stagingProvider.ExecuteSP("sp_create_idx");
                this._logger.LogInfo(this.GetType(), "OK ...");
            }


            this._logger.LogInfo(this.GetType(), "Starting processing batch action data ...");
            // Batch actions run first, so the dimensions they load and preload are in the
            // warehouse before the edit and admin loops.
            this.ProcessKCBatchActions(whProvider, stagingProvider, etlDBProvider, bulkStagingProvider, ref etlHost,
                extractHost, ref etlJobKey, ref taskLog, extractFactory);
            this._logger.LogInfo(this.GetType(), "End processing batch action data ...");

            this._logger.LogInfo(this.GetType(), "Starting processing batch edit data ...");
            this.ProcessBatchEditActions(whProvider, stagingProvider, etlDBProvider, bulkStagingProvider, ref etlHost,
                extractHost, ref etlJobKey, ref taskLog, extractFactory);
            this._logger.LogInfo(this.GetType(), "End processing batch edit data ...");

            this._logger.LogInfo(this.GetType(), "Start processing admin action data ...");
            this.ProcessAdminActions(whProvider, stagingProvider, etlDBProvider, bulkStagingProvider, ref etlHost,
                extractHost, ref etlJobKey, ref taskLog, extractFactory);
            this._logger.LogInfo(this.GetType(), "End processing admin action data ...");
        }

        /// <summary>
        /// Returns the number of records received. It returns 0 when the receiver gives back null
        /// or an empty list, and also when it throws, in which case the exception is logged and not
        /// rethrown.
        /// </summary>
        private int ReceiveFromQueue(IDataReceiver receiver, out List<Object> data, out List<string> correlData)
        {
            // Both out parameters are assigned before the try so the method meets C# definite
            // assignment on the catch path.
            data = null;
            correlData = null;

            try
            {
                this._logger.LogInfo(this.GetType(), "Receiving data from queue ...");

                #region MemoryDebugging

                // Memory is logged around Receive so the cost of holding one received batch shows
                // in the log.
                this._logger.LogMemory(this.GetType(), "Before receive ... ");
                receiver.Receive(out data, out correlData);
                this._logger.LogMemory(this.GetType(), "After receive ... ");

                #endregion

                // Null and empty lists are handled the same way, so a caller only needs to check
                // for 0.
                if (data == null || data.Count == 0)
                {
                    this._logger.LogInfo(this.GetType(), "No records returned from WSA ...");
                    return 0;
                }

                // For example, a receiver that returns 250 items logs 250 and the method returns
                // 250.
                this._logger.LogInfo(this.GetType(), "{0} records returned from WSA ...", data.Count.ToString());

                return data.Count;
            }
            catch (Exception ex)
            {
                this._logger.LogError(this.GetType(), "Error while receiving data from queue", ex);
                return 0;
            }
        }

        /// <summary>
        /// Loop for admin action data. Each pass opens staging work, plus warehouse work when the
        /// warehouse supports transactional bulk insert, and asks the extract for a count. -2 rolls
        /// back warehouse work, commits staging and fetches again. -1 does the same and returns. A
        /// positive count is handled as one ETL job. 0 or any other negative value rolls back both
        /// and leaves the loop.
        /// </summary>
        private void ProcessAdminActions(IDBMSProvider whProvider, IDBMSProvider stagingProvider, IDBMSProvider etlDBProvider, IDBMSProvider bulkStagingProvider,
            ref ETLTaskHost etlHost, ExtractDataTaskHost extractHost, ref int etlJobKey, ref RecordETLTask taskLog,
            ExtractActionFactory extractFactory)
        {
            while (true)
            {
                // Opening the warehouse transaction here keeps the bulk loads below inside it.
                // Without transactional bulk insert, the warehouse transaction starts only in
                // LoadAndCommit, after the bulk loads have run.
                if (whProvider.IsTransactionalBulkInsertSupported())
                {
                    whProvider.BeginWork();
                }
                stagingProvider.BeginWork();
                // A new extract task is created on every pass, so each pass reads the next batch
                // through a fresh task from the factory.
                extractHost.SetTask(extractFactory.CreateExtractAdminAction());
                int res = extractHost.ExecuteInt();
                if (res == -2) //May happen if all records in current batch have been seen before, but more data may exist
                {
                    this._logger.LogInfo(this.GetType(), "All records in current batch were duplicate - checking other unprocessed batch actions/status data ...");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    // Staging is committed even though nothing was loaded, which keeps whatever
                    // the extract did on the staging connection before the next pass.
                    stagingProvider.CommitWork();
                    continue;
                }
                if (res == -1) //No more records exist!
                {
                    this._logger.LogInfo(this.GetType(), "Only duplicates found - no new admin actions data found ... ... ");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    // Ends this loop and lets ProcessData go on to the next one. Staging work is
                    // committed here, whereas the else branch below rolls it back.
                    stagingProvider.CommitWork();
                    return;
                }
                if (res > 0)
                {
                    // Each non-empty batch gets its own job. For example, three non-empty batches
                    // in one run create three jobs, each finalized with the admin_action label.
                    etlHost = new ETLTaskHost(new CreateEtlJob(etlDBProvider));
                    etlJobKey = etlHost.Execute();
                    this._logger.LogInfo(this.GetType(), "Starting new ETL Job ID for admin audit data = {0}", etlJobKey.ToString());

                    // Logging for task executions
                    taskLog = new RecordETLTask(etlJobKey, etlDBProvider);

                    // The extract host needs the new key and logger before ExecuteReader, because
                    // the rows read below belong to this job.
                    extractHost.SetEtlJobKey(etlJobKey);
                    extractHost.SetTaskLogger(taskLog);

                    // Created with null arguments; the task is given later through SetTask
                    // together with taskLog.
                    TransformDataTaskHost transHost2 = new TransformDataTaskHost(null, null);
                    LoadDataTaskHost loadTaskHost2;

                    //Clear the DataTable pool
                    this.ClearPool();

                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    // The reader comes from the task whose ExecuteInt just returned the count. It
                    // is closed and disposed as soon as the transform has copied its rows into the
                    // pool.
                    System.Data.IDataReader reader2 = extractHost.ExecuteReader();
                    transHost2.SetTask(new TransformAdminAction(whProvider, etlJobKey), taskLog);
                    // The transform writes into the pooled tables; the admin audit fact loader
                    // below reads slot 2.
                    transHost2.Transform(reader2, this.TablePool);
                    reader2.Close();
                    reader2.Dispose();

                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    loadTaskHost2 = new LoadDataTaskHost();
                    ILoadDataTask taskLoadFldPageFnd2 = new LoadAdminAuditFact(this.TablePool[2], whProvider);
                    loadTaskHost2.AddTask(taskLoadFldPageFnd2, taskLog);

                    // The bulk load runs at once while slot 2 is still filled. The task is also
                    // registered on loadTaskHost2 so that LoadAndCommit's PerformUpdates covers
                    // it.
                    loadTaskHost2.ExecBulkLoadTask(taskLoadFldPageFnd2);

                    #region MemoryDebugging

                    // The pool is emptied right after the bulk load, before the commit step runs.
                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");

                    #endregion

                    this._logger.LogInfo(this.GetType(), "Loading transformations for administrative action data  ..... Start");
                    //Whatever the outcome, we need to make sure data is properly saved to Data and Staging warehouse
                    this.LoadAndCommit(whProvider, stagingProvider, loadTaskHost2);

                    this._logger.LogInfo(this.GetType(), "Loading transformations for administrative action data   ..... OK");

                    this._logger.LogInfo(this.GetType(), "Finalizing ETL Job  ..... ");
                    // Finalization also receives the staging provider and this loop's label; the
                    // key it returns replaces etlJobKey.
                    etlHost = new ETLTaskHost(new FinalizeEtlJob(etlDBProvider, etlJobKey, stagingProvider, "admin_action"));
                    etlJobKey = etlHost.Execute();
                }
                else
                {
                    this._logger.LogInfo(this.GetType(), "No new admin actions data found ...");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    // Unlike the -1 and -2 cases, staging work is rolled back here before the loop
                    // ends.
                    stagingProvider.RollbackWork();
                    break;
                }
            }
        }

        /// <summary>
        /// Loop for batch edit data. It handles counts like the admin loop, but a positive count
        /// runs six extract, transform and load stages in turn: the edit itself, then change
        /// details for batches, documents, pages, folders and general actions. All six stages share
        /// one ETL job and one LoadDataTaskHost and are committed together by a single
        /// LoadAndCommit.
        /// </summary>
        private void ProcessBatchEditActions(IDBMSProvider whProvider, IDBMSProvider stagingProvider, IDBMSProvider etlDBProvider, IDBMSProvider bulkStagingProvider,
            ref ETLTaskHost etlHost, ExtractDataTaskHost extractHost, ref int etlJobKey, ref RecordETLTask taskLog,
            ExtractActionFactory extractFactory)
        {
            while (true)
            {
                // Same transaction setup as the other loops: warehouse work opens here only with
                // transactional bulk insert, staging work always.
                if (whProvider.IsTransactionalBulkInsertSupported())
                {
                    whProvider.BeginWork();
                }
                stagingProvider.BeginWork();
                extractHost.SetTask(extractFactory.CreateExtractBatchEdit());
                // Only this first count decides the loop's course. The later stages call
                // ExecuteInt, discard its result and always go on to ExecuteReader.
                int res = extractHost.ExecuteInt();
                if (res == -2) //May happen if all records in current batch have been seen before, but more data may exist
                {
                    this._logger.LogInfo(this.GetType(), "All records in current batch were duplicate - checking other unprocessed batch actions/status data ...");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    stagingProvider.CommitWork();
                    continue;
                }
                if (res == -1) //No more records exist!
                {
                    this._logger.LogInfo(this.GetType(), "Only duplicates found - no new change/edit actions data found ... ");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    stagingProvider.CommitWork();
                    return;
                }
                if (res > 0)
                {
                    etlHost = new ETLTaskHost(new CreateEtlJob(etlDBProvider));
                    etlJobKey = etlHost.Execute();
                    this._logger.LogInfo(this.GetType(), "Starting new ETL Job ID for change/edit actions data = {0}", etlJobKey.ToString());

                    // Logging for task executions
                    taskLog = new RecordETLTask(etlJobKey, etlDBProvider);
                    // The logger and key are set before the first ExecuteReader, so every stage of
                    // this pass runs under the new job.
                    extractHost.SetTaskLogger(taskLog);
                    extractHost.SetEtlJobKey(etlJobKey);
                    // Clearing before the first transform means no columns or primary key left by
                    // an earlier loop or pass affect this transform's tables.
                    this.ClearPool();

                    TransformDataTaskHost transHost2 = new TransformDataTaskHost(null, null);
                    LoadDataTaskHost loadTaskHost2;

                    //Locate the batch edit action record
                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader2 = extractHost.ExecuteReader();
                    // The transform is given the pool itself; the load tasks below pick their
                    // tables out of it by index.
                    transHost2.SetTask(new TransformBatchEdit(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader2, this.TablePool);
                    reader2.Close();
                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    loadTaskHost2 = new LoadDataTaskHost();
                    // The edit rows are read from slot 0.
                    ILoadDataTask taskLoadFldPageFnd2 = new LoadBatchEdit(this.TablePool[0], whProvider);
                    loadTaskHost2.AddTask(taskLoadFldPageFnd2, taskLog);

                    // Bulk load now; the task stays queued on loadTaskHost2 for PerformUpdates in
                    // LoadAndCommit.
                    loadTaskHost2.ExecBulkLoadTask(taskLoadFldPageFnd2);

                    #region MemoryDebugging

                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");

                    #endregion

                    //Locate the batch edit change detail batch action record
                    extractHost.SetTask(extractFactory.CreateExtractExtractChangeDetailBatchAction());
                    // The result is discarded; the stage reads its rows whatever the count.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader3 = extractHost.ExecuteReader();
                    // The same transform host is reused; SetTask switches it to the change-detail
                    // batch transform under the same job and taskLog.
                    transHost2.SetTask(new TransformChangeDetailBatchAction(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader3, this.TablePool);
                    reader3.Close();
                    reader3.Dispose();
                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    // The batch dimension comes from slot 0 and the batch audit fact from slot 2,
                    // and the dimension is bulk-loaded first.
                    ILoadDataTask taskLoadBatchDim = new LoadBatchDim(this.TablePool[0], whProvider);
                    ILoadDataTask taskLoadBatchDocPagedFact = new LoadBatchAuditFact(this.TablePool[2], whProvider);
                    loadTaskHost2.AddTask(taskLoadBatchDim, taskLog);
                    loadTaskHost2.AddTask(taskLoadBatchDocPagedFact, taskLog);

                    loadTaskHost2.ExecBulkLoadTask(taskLoadBatchDim);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadBatchDocPagedFact);

                    #region MemoryDebugging

                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");

                    #endregion

                    //Locate the batch edit change detail doc action record
                    extractHost.SetTask(extractFactory.CreateExtractExtractChangeDetailDocAction());
                    // Result discarded, as in the other follow-up stages.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader4 = extractHost.ExecuteReader();
                    // Document change details are transformed into the pool, filling the three
                    // slots that the loaders below read.
                    transHost2.SetTask(new TransformChangeDetailDocAction(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader4, this.TablePool);
                    reader4.Close();
                    reader4.Dispose();

                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    // The document stage reads three slots: document dimension from 0, document
                    // audit fact from 2 and document export fact from 1. LoadDocumentDim also
                    // takes the job key.
                    ILoadDataTask taskLoadDocDim = new LoadDocumentDim(this.TablePool[0], whProvider, etlJobKey);
                    ILoadDataTask taskLoadDocFact = new LoadDocAuditFact(this.TablePool[2], whProvider);
                    ILoadDataTask taskLoadDocFact2 = new LoadDocExportFact(this.TablePool[1], whProvider);
                    loadTaskHost2.AddTask(taskLoadDocDim, taskLog);
                    loadTaskHost2.AddTask(taskLoadDocFact, taskLog);
                    loadTaskHost2.AddTask(taskLoadDocFact2, taskLog);

                    // Bulk loads run in the order dimension, audit fact, export fact, matching the
                    // order in which the tasks were added.
                    loadTaskHost2.ExecBulkLoadTask(taskLoadDocDim);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadDocFact);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadDocFact2);

                    #region MemoryDebugging

                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");

                    #endregion

                    //Locate the batch edit change detail page action record
                    extractHost.SetTask(extractFactory.CreateExtractExtractChangeDetailPageAction());
                    // Result discarded before the page stage reads its rows.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader6 = extractHost.ExecuteReader();
                    transHost2.SetTask(new TransformChangeDetailPageAction(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader6, this.TablePool);
                    reader6.Close();
                    reader6.Dispose();

                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    // The page dimension is read from slot 1 here, while the batch action loop's
                    // page stage reads it from slot 2.
                    ILoadDataTask taskLoadPageDim = new LoadPageDim(this.TablePool[1], whProvider, etlJobKey);
                    ILoadDataTask taskLoadPageFact = new LoadPageAuditFact(this.TablePool[2], whProvider);
                    loadTaskHost2.AddTask(taskLoadPageDim, taskLog);
                    loadTaskHost2.AddTask(taskLoadPageFact, taskLog);

                    loadTaskHost2.ExecBulkLoadTask(taskLoadPageDim);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadPageFact);

                    #region MemoryDebugging

                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");

                    #endregion

                    //Locate the batch edit change detail folder action
                    extractHost.SetTask(extractFactory.CreateExtractExtractChangeDetailFolderAction());
                    // Result discarded before the folder stage reads its rows.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader8 = extractHost.ExecuteReader();
                    transHost2.SetTask(new TransformChangeDetailFolderAction(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader8, this.TablePool);
                    reader8.Close();
                    reader8.Dispose();

                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    // The folder audit fact is read from slot 0.
                    ILoadDataTask taskLoadFolderFact = new LoadFolderAuditFact(this.TablePool[0], whProvider);

                    loadTaskHost2.AddTask(taskLoadFolderFact, taskLog);

                    loadTaskHost2.ExecBulkLoadTask(taskLoadFolderFact);

                    #region MemoryDebugging

                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");

                    #endregion

                    //Locate the batch edit change detail gen action
                    extractHost.SetTask(extractFactory.CreateExtractExtractChangeDetailGenAction());
                    // Result discarded before the general action stage reads its rows.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader7 = extractHost.ExecuteReader();
                    transHost2.SetTask(new TransformChangeDetailGenAction(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader7, this.TablePool);
                    reader7.Close();
                    reader7.Dispose();

                    #region MemoryDebugging

                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    // The general action audit fact is read from slot 2.
                    ILoadDataTask taskLoadGenFact = new LoadGenAuditFact(this.TablePool[2], whProvider);

                    loadTaskHost2.AddTask(taskLoadGenFact, taskLog);

                    loadTaskHost2.ExecBulkLoadTask(taskLoadGenFact);

                    #region MemoryDebugging

                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");

                    #endregion

                    this._logger.LogInfo(this.GetType(), "Loading transformations for action data  ..... Start");
                    //Whatever the outcome, we need to make sure data is properly saved to Data and Staging warehouse
                    this.LoadAndCommit(whProvider, stagingProvider, loadTaskHost2);

                    this._logger.LogInfo(this.GetType(), "Loading transformations for action data  ..... OK");

                    // Disposed only after LoadAndCommit, which still calls PerformUpdates and
                    // CleanupTempData on this host.
                    loadTaskHost2.Dispose();
                    loadTaskHost2 = null; 

                    this._logger.LogInfo(this.GetType(), "Finalizing ETL Job  ..... ");
                    // Finalized with the batch_edit label, once per pass after all six stages are
                    // committed.
                    etlHost = new ETLTaskHost(new FinalizeEtlJob(etlDBProvider, etlJobKey, stagingProvider, "batch_edit"));
                    etlJobKey = etlHost.Execute();
                }
                else
                {
                    this._logger.LogInfo(this.GetType(), "No new change/edit actions data found ...");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    stagingProvider.RollbackWork();
                    // Leaves this loop when the count is 0 or an unexpected negative value, with
                    // both transactions rolled back.
                    break;
                }
            }
        }

        /// <summary>
        /// Loop for batch action and status data, the first loop ProcessData runs. A positive count
        /// preloads dimensions and then runs stages for batches, document status, document fields,
        /// document pages and batch fields. It ends with accumulated facts and aggregated fields.
        /// Row counts returned by earlier bulk loads are passed to later loaders in the same pass,
        /// so reordering stages means moving those counts as well.
        /// </summary>
        private void ProcessKCBatchActions(IDBMSProvider whProvider, IDBMSProvider stagingProvider, IDBMSProvider etlDBProvider, IDBMSProvider bulkStagingProvider,
            ref ETLTaskHost etlHost, ExtractDataTaskHost extractHost, ref int etlJobKey, ref RecordETLTask taskLog, ExtractActionFactory extractFactory)
        {
            while (true)
            {
                if (whProvider.IsTransactionalBulkInsertSupported())
                {
                    whProvider.BeginWork();
                }
                stagingProvider.BeginWork();
                extractHost.SetTask(extractFactory.CreateExtractKCBatchAction());
                // This count alone steers the loop; the status extracts that follow discard
                // theirs.
                int res = extractHost.ExecuteInt();
                if (res == -2) //May happen if all records in current batch have been seen before, but more data may exist
                {
                    this._logger.LogInfo(this.GetType(), "All records in current batch were duplicate - checking other unprocessed batch actions/status data ...");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    // Staging is committed and the loop goes around again for the next batch
                    // without creating a job.
                    stagingProvider.CommitWork();
                    continue;
                }
                if (res == -1) //No more records exist!
                {
                    this._logger.LogInfo(this.GetType(), "Only duplicates found - no new batch actions/status data found ...");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    stagingProvider.CommitWork();
                    return;
                }
                if (res > 0) //normal case!
                {
                    // The job is created on etlDBProvider, outside the warehouse transaction
                    // opened above.
                    etlHost = new ETLTaskHost(new CreateEtlJob(etlDBProvider));
                    etlJobKey = etlHost.Execute();
                    this._logger.LogInfo(this.GetType(), "Starting new ETL Job for status data ID = {0}", etlJobKey.ToString());

                    // Logging for task executions
                    taskLog = new RecordETLTask(etlJobKey, etlDBProvider);
                    // The key and logger are set on the extract host before PreLoadDimensions and
                    // before the first reader is opened.
                    extractHost.SetEtlJobKey(etlJobKey);
                    extractHost.SetTaskLogger(taskLog);

                    //preload dimensions
                    DimensionLookupRegistry.PreLoadDimensions(whProvider, stagingProvider, extractFactory.GetWSAReceiveTask(), etlJobKey);

                    // One transform host serves all five stages, switching tasks with SetTask. By
                    // this point PreLoadDimensions has already run for this job, using the receive
                    // task from the factory.
                    TransformDataTaskHost transHost2 = new TransformDataTaskHost(null, null);
                    LoadDataTaskHost loadTaskHost2;

                    //Clear the DataTable pool
                    this.ClearPool();

                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "Before KcBatchAction transformation ");
                    #endregion
                    System.Data.IDataReader reader2 = extractHost.ExecuteReader();
                    // The batch transform fills three slots, which the batch loaders below take
                    // apart.
                    transHost2.SetTask(new TransformKcBatchAction(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader2, this.TablePool);
                    reader2.Close();
                    reader2.Dispose();
                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "After KcBatchAction transformation ");
                    #endregion

                    loadTaskHost2 = new LoadDataTaskHost();
                    // The batch stage reads three slots: batch dimension from 0, batch audit fact
                    // from 2 and session snapshot from 1.
                    ILoadDataTask taskLoadFldPageData = new LoadBatchDim(this.TablePool[0], whProvider);
                    ILoadDataTask taskLoadPageFnd = new LoadBatchAuditFact(this.TablePool[2], whProvider);
                    ILoadDataTask taskLoadFldPageFnd = new LoadBatchSessionSnapshot(this.TablePool[1], whProvider);
                    loadTaskHost2.AddTask(taskLoadFldPageData, taskLog);
                    loadTaskHost2.AddTask(taskLoadPageFnd, taskLog);
                    loadTaskHost2.AddTask(taskLoadFldPageFnd, taskLog);

                    // readcount is the value returned by the batch dimension bulk load; it is
                    // passed later to LoadBatchFieldFact.
                    int readcount = loadTaskHost2.ExecBulkLoadTask(taskLoadFldPageData);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadPageFnd);
                    // batch_session_count is the value returned by the snapshot bulk load; it is
                    // passed later to LoadBatchAccumFact.
                    int batch_session_count = loadTaskHost2.ExecBulkLoadTask(taskLoadFldPageFnd);

                    #region MemoryDebugging
                    // ClearPool empties all four slots, including the snapshot table in slot 1;
                    // only the saved counts carry over into later stages.
                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and partial cleanup, batch_sess_snapshot_fact datat is still in memory ");
                    #endregion

                    //Prepare for load of document dimension.
                    extractHost.SetTask(extractFactory.CreateExtractStatusKcDoc());
                    // Result discarded; the document status rows are read next.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "Before StatusKcDoc transformation ");
                    #endregion

                    // transform document data, replace existing records since document status may have been changed
                    System.Data.IDataReader reader3 = extractHost.ExecuteReader();
                    // Document status rows are transformed under the same job.
                    transHost2.SetTask(new TransformStatusKcDoc(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader3, this.TablePool);
                    reader3.Close();
                    reader3.Dispose();
                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "After StatusKcDoc transformation ");
                    #endregion

                    // The document dimension comes from slot 0 and the document session snapshot
                    // from slot 2.
                    ILoadDataTask taskLoadDocData = new LoadDocumentDim(this.TablePool[0], whProvider, etlJobKey);
                    ILoadDataTask taskLoadDocFnd = new LoadDocSessionSnapshot(this.TablePool[2], whProvider);
                    loadTaskHost2.AddTask(taskLoadDocData, taskLog);
                    loadTaskHost2.AddTask(taskLoadDocFnd, taskLog);

                    loadTaskHost2.ExecBulkLoadTask(taskLoadDocData);
                    // docsess_readcount is the value returned by this bulk load; it is passed
                    // later to LoadDocAccumFact.
                    int docsess_readcount = loadTaskHost2.ExecBulkLoadTask(taskLoadDocFnd);

                    #region MemoryDebugging
                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");
                    #endregion

                    // transform field definition
                    extractHost.SetTask(extractFactory.CreateExtractStatusKcDocField());
                    // Result discarded; the field rows are read next.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader5 = extractHost.ExecuteReader();
                    transHost2.SetTask(new TransformStatusKcDocField(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader5, this.TablePool);
                    reader5.Close();
                    reader5.Dispose();

                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    // The field stage reads three slots: field dimension from 0, field column
                    // dimension from 1 and field accumulated fact from 2. The fact loader also
                    // takes the job key.
                    ILoadDataTask taskLoadFdrData = new LoadFieldDim(this.TablePool[0], whProvider);
                    ILoadDataTask taskLoadColData = new LoadFieldColumnDim(this.TablePool[1], whProvider);
                    ILoadDataTask taskLoadFldFnd = new LoadFieldAccumFact(this.TablePool[2], whProvider, etlJobKey);
                    loadTaskHost2.AddTask(taskLoadFdrData, taskLog);
                    loadTaskHost2.AddTask(taskLoadColData, taskLog);
                    loadTaskHost2.AddTask(taskLoadFldFnd, taskLog);

                    // Both field dimensions are bulk-loaded before the field fact.
                    loadTaskHost2.ExecBulkLoadTask(taskLoadFdrData);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadColData);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadFldFnd);

                    #region MemoryDebugging
                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");
                    #endregion

                    // transform page definition
                    extractHost.SetTask(extractFactory.CreateExtractStatusKcDocPage());
                    // Result discarded; the page rows are read next.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader4 = extractHost.ExecuteReader();
                    transHost2.SetTask(new TransformStatusKcDocPage(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader4, this.TablePool);
                    reader4.Close();
                    reader4.Dispose();

                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    // In this loop the page dimension is read from slot 2 and gets the job key.
                    ILoadDataTask taskLoadPgeData = new LoadPageDim(this.TablePool[2], whProvider, etlJobKey);
                    loadTaskHost2.AddTask(taskLoadPgeData, taskLog);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadPgeData);
                    
                    #region MemoryDebugging
                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");
                    #endregion

                    // transform field metadata
                    extractHost.SetTask(new ExtractBatchField(stagingProvider, etlJobKey));
                    // Unlike the other stages, this extract is built directly with stagingProvider
                    // and the current job key rather than through the factory, so it uses the key
                    // of this pass.
                    extractHost.ExecuteInt();
                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "Before transformation ");
                    #endregion

                    System.Data.IDataReader reader6 = extractHost.ExecuteReader();
                    transHost2.SetTask(new TransformBatchField(whProvider, etlJobKey), taskLog);
                    transHost2.Transform(reader6, this.TablePool);
                    reader6.Close();
                    reader6.Dispose();

                    #region MemoryDebugging
                    this._logger.LogMemory(this.GetType(), "After transformation ");
                    #endregion

                    // The last group joins the batch field fact from slot 2 with three loaders
                    // that take no pool table, only the provider, the job key and the counts saved
                    // earlier. For example, a snapshot load that returned 40 passes 40 to
                    // LoadBatchAccumFact.
                    ILoadDataTask taskLoadFldPage = new LoadBatchFieldFact(this.TablePool[2], readcount, whProvider);
                    ILoadDataTask taskLoadBatchAccumFact = new LoadBatchAccumFact(whProvider, etlJobKey, batch_session_count);
                    ILoadDataTask taskLoadDocAccumFact = new LoadDocAccumFact(whProvider, etlJobKey, docsess_readcount);
                    ILoadDataTask taskLoadAggregateFields = new LoadAggregateFields(whProvider, etlJobKey);
                    loadTaskHost2.AddTask(taskLoadFldPage, taskLog);
                    loadTaskHost2.AddTask(taskLoadBatchAccumFact, taskLog);
                    loadTaskHost2.AddTask(taskLoadDocAccumFact, taskLog);
                    loadTaskHost2.AddTask(taskLoadAggregateFields, taskLog);

                    // Loaded in the order the tasks were added; the aggregate step runs last,
                    // after both accumulated facts.
                    loadTaskHost2.ExecBulkLoadTask(taskLoadFldPage);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadBatchAccumFact);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadDocAccumFact);
                    loadTaskHost2.ExecBulkLoadTask(taskLoadAggregateFields);

                    #region MemoryDebugging
                    this.ClearPool();
                    this._logger.LogMemory(this.GetType(), "After bulk load and cleanup ");
                    #endregion 

                    this._logger.LogInfo(this.GetType(), "Loading transformations for status data  ..... Start");
                    //Whatever the outcome, we need to make sure data is properly saved to Data and Staging warehouse
                    this.LoadAndCommit(whProvider, stagingProvider, loadTaskHost2);
                    // Disposed only after LoadAndCommit has finished using it.
                    loadTaskHost2.Dispose();
                    loadTaskHost2 = null;

                    this._logger.LogInfo(this.GetType(), "Loading transformations for status data  ..... OK");

                    this._logger.LogInfo(this.GetType(), "Finalizing ETL Job  ..... ");
                    // Finalized with the kc_batch_action label after this pass is committed.
                    etlHost = new ETLTaskHost(new FinalizeEtlJob(etlDBProvider, etlJobKey, stagingProvider, "kc_batch_action"));
                    etlJobKey = etlHost.Execute();
                }
                else
                {
                    this._logger.LogInfo(this.GetType(), "No new batch actions/status data found ...");
                    if (whProvider.IsTransactionalBulkInsertSupported())
                    {
                        whProvider.RollbackWork();
                    }
                    // Staging work is rolled back before leaving the loop when the count is 0 or
                    // an unexpected value.
                    stagingProvider.RollbackWork();
                    break;
                }
            }
        }

        /// <summary>
        /// The primary key is cleared first because a DataTable will not remove columns that belong
        /// to its primary key. Rows are cleared next, then columns, leaving an empty schema for
        /// whatever shape the next transform builds.
        /// </summary>
        private void ClearPoolAt(int index)
        {
            this.TablePool[index].PrimaryKey = null;
            this.TablePool[index].Clear();
            this.TablePool[index].Columns.Clear();
        }

        /// <summary>
        /// Returns at once while the pool has not been created, for example when Execute fails
        /// before InitTablePool and reaches its finally block.
        /// </summary>
        private void ClearPool()
        {
            if (this.TablePool == null)
            {
                return;
            }

            // This dispose of extra used memory caused by possible very wide data tables due to many documents, pages and fields
            // This way we don't need to allocate memory again and again, and we won't run out of memory
            ClearPoolAt(0);
            // All four slots are emptied each time, even when a stage filled fewer of them.
            ClearPoolAt(1);
            ClearPoolAt(2);
            ClearPoolAt(3);

            // Forces a garbage collection so that the rows and columns just released are reclaimed
            // before the next transform allocates new ones.
            GC.Collect(3);
        }

        /// <summary>
        /// This method save data into both staging and datastore db
        /// It also handle changes to dimension registry
        /// </summary>
        /// <param name="whProvider"></param>
        /// <param name="stagingProvider"></param>
        /// <param name="loadHost"></param>
        private void LoadAndCommit(IDBMSProvider whProvider, IDBMSProvider stagingProvider, LoadDataTaskHost loadHost)
        {
            // The warehouse transaction starts here only when it was not already opened at the top
            // of the loop for transactional bulk insert, so either way one is open for CommitWork
            // below.
            if (!whProvider.IsTransactionalBulkInsertSupported())
            {
                whProvider.BeginWork();
            }

            // UpdateSCD runs on the dimension registry before the queued load updates, inside the
            // same warehouse transaction.
            DimensionLookupRegistry.UpdateSCD(whProvider);
            loadHost.PerformUpdates();

            try
            {
                // The warehouse commits before staging. If this commit fails, the exception is
                // rethrown with staging still uncommitted, and Execute's catch blocks roll staging
                // back.
                whProvider.CommitWork();
            }
            catch (Exception ee)
            {
                this._logger.LogError(this.GetType(), "Could not commit data warehouse work.", ee);
                throw;
            }

            try
            {
                // If this commit fails, the warehouse work is already committed and stays so; the
                // rethrow reaches Execute, whose rollback can then only affect staging.
                stagingProvider.CommitWork();
            }
            catch (Exception ee)
            {
                this._logger.LogError(this.GetType(), "Could not commit data staging data work.", ee);
                throw;
            }

            try
            {
                // Cleanup runs only after both commits have succeeded.
                loadHost.CleanupTempData();
            }
            catch (Exception ee)
            {
                // A cleanup failure is only a warning; the loop goes on to finalize the job and
                // fetch the next batch.
                this._logger.LogWarning(this.GetType(), "Could not clean up temporary data." + ee.ToString());
            }
        }

        /// <summary>
        /// Not implemented, do no use
        /// </summary>
        /// <returns></returns>
        public string GetLastError()
        {
            throw new NotImplementedException();
        }
    }
}
