/*
 * Pulls a batch of received session messages, maps them into fifteen in-memory staging tables,
 * bulk-loads those tables into the staging database and then runs update steps before committing
 * and confirming the messages to the receiver. Execute drives the sequence: process retry queues,
 * open the connection, receive, optionally drop indexes, MapData, BulkLoad, UpdateTables, commit,
 * confirm. A failure at any later stage rolls back the database work, asks the receiver to delay
 * the same messages and rethrows. MapData continues surrogate keys from the current maxima in the
 * database and discards records whose ids already exist there or repeat within the batch. The
 * table fields are static, so every instance shares them and each constructor call replaces them.
 */
using Galtarix.Reporting.ETLAgent.Core.Config;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Staging.DataTables;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Semaphore = Galtarix.Reporting.ETLAgent.Core.Threading.Semaphore;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.Common.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.Integration.DTO;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.ETLAgent.Core.Staging
{
    /// <summary>
    /// This class implements the staging database data prepare task 
    /// using different threads to load the session messages and
    /// to process these messages mass loading the data into the staging
    /// tables.
    /// </summary>
    internal class PrepareStagingDataTask 
    {
        #region Private member variables
        /// <summary>
        /// The version flag is static and is set to true only in Execute, so the
        /// dorvolin_db_version query runs once for all instances of this class rather than once per
        /// run.
        /// </summary>
        private ILogger _logger = LogRegistry.LoggerInstance;
        private static bool _dbVersionLogged = false;

        /// <summary>
        /// Bound to the provider in the constructor; it builds each staging DataTableEx schema from
        /// a DTO type and a table name.
        /// </summary>
        DataTableFactory _dtFactory;

        /// <summary>
        /// The database management system provider
        /// </summary>
        IDBMSProvider _dataProvider;

        /// <summary>
        /// The <see cref="IDataReceiver"/> instance used to
        /// receive recording session messages
        /// </summary>
        IDataReceiver _receiver;

        /// <summary>
        /// Only read for the drop-indexes switch in Execute.
        /// </summary>
        IConfiguration _config;

        /// <summary>
        /// These tables are static: every construction overwrites all fifteen, so all instances
        /// work on the tables of the most recently constructed one. Rows stay in them after
        /// Execute; Cleanup is what empties them.
        /// </summary>
        static DataTableEx t_kc_batch_action;
        static DataTableEx t_batch_edit;
        static DataTableEx t_batch_field;
        static DataTableEx t_change_details_doc_act;
        static DataTableEx t_change_details_page_act;
        static DataTableEx t_status_kc_doc;
        static DataTableEx t_status_kc_doc_page;
        static DataTableEx t_status_kc_doc_field;
        static DataTableEx t_change_details_batch_act;
        static DataTableEx t_change_details_folder_act;
        static DataTableEx t_change_details_field_act;
        static DataTableEx t_change_details_general_act;
        static DataTableEx t_folder;
        static DataTableEx t_admin_action;
        static DataTableEx t_workstations;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PrepareStagingDataTask"/> class.
        /// </summary>
        /// <param name="dataProvider">The <see cref="IDBMSProvider"/> instance
        /// to be used as database management system provider.</param>
        /// <param name="receiver">The <see cref="IDataReceiver"/> to be
        /// used to receive session messages.</param>
        public PrepareStagingDataTask(IDBMSProvider dataProvider, IDataReceiver receiver, IConfiguration config)
        {
            // The fields are stored before the factory is created because the factory is built
            // from _dataProvider.
            _dataProvider = dataProvider;
            _receiver = receiver;
            _config = config;

            // Every table below is created by this factory, so they all share this provider's
            // column conventions.
            _dtFactory  = new DataTableFactory(_dataProvider);

            //create all data tables
            t_kc_batch_action           = _dtFactory.CreateTable(typeof(KcBatchAction), "kc_batch_action");
            // The second argument becomes TableName; UpdateTables passes these names to child
            // loaders as the parent table reference, so renaming one here changes what the update
            // steps join against.
            t_batch_edit                = _dtFactory.CreateTable(typeof(BatchEdit), "batch_edit");
            t_batch_field               = _dtFactory.CreateTable(typeof(BatchField), "batch_field");
            t_change_details_doc_act    = _dtFactory.CreateTable(typeof(ChangeDetailsDocAct), "change_details_doc_act");
            t_change_details_page_act   = _dtFactory.CreateTable(typeof(ChangeDetailsPageAct), "change_details_page_act");
            t_status_kc_doc             = _dtFactory.CreateTable(typeof(StatusKcDoc), "status_kc_doc");
            t_status_kc_doc_page        = _dtFactory.CreateTable(typeof(StatusKcDocPage), "status_kc_doc_page");
            t_status_kc_doc_field       = _dtFactory.CreateTable(typeof(StatusKcDocField), "status_kc_doc_field");
            t_change_details_batch_act  = _dtFactory.CreateTable(typeof(ChangeDetailsBatchAct), "change_details_batch_act");
            t_change_details_folder_act = _dtFactory.CreateTable(typeof(ChangeDetailsFolderAct), "change_details_folder_act");
            t_change_details_field_act  = _dtFactory.CreateTable(typeof(ChangeDetailsFieldAct), "change_details_field_act");
            t_change_details_general_act= _dtFactory.CreateTable(typeof(ChangeDetailsGeneralAct), "change_details_general_act");
            // Qualified with its namespace so the DTO Folder type is the one passed to the
            // factory.
            t_folder                    = _dtFactory.CreateTable(typeof(Galtarix.Reporting.Integration.DTO.Folder), "folder");
            t_admin_action              = _dtFactory.CreateTable(typeof(AdminAction), "admin_action");
            t_workstations              = _dtFactory.CreateTable(typeof(Workstation), "workstation");

            // With machine_name as primary key the table rejects two rows with the same machine
            // name and supports lookup by that name. Constraints are suspended between
            // BeginLoadData and EndLoadData, so a violation would surface at EndLoadData as a
            // ConstraintException.
            t_workstations.PrimaryKey = new DataColumn[] { t_workstations.Columns["machine_name"] };
            //this unbound column was added to support post update duplicated filtering
            t_workstations.Columns.Remove("is_dupl");
        }

        #region Public properties
        #endregion

        #region Public methods

        /// <summary>
        /// Executes the mq2staging data task
        /// </summary>
        /// <returns></returns>
        public int Execute()
        {
            // This call sits outside the try, so an exception here leaves Execute without
            // rollback, delay or the connection close in the finally block.
            _receiver.ProcessRetryQueues();
            // Declared outside the try so every catch handler can delay exactly the messages
            // received; if the failure happens before Receive, Delay is handed null.
            List<string> correlData = null;
            List<object> receivedData = null;

            // The return value is the number of received items, counted before duplicates or
            // unknown types are discarded; it stays 0 when nothing arrives.
            int res = 0;
            try
            {
                // One utility instance is handed to every mapper created in MapData.
                IUtil util = new StagingDbUtil();
                // Opened before any query; the finally block closes it on every path, including
                // the early return of 0.
                _dataProvider.GetConnection();

                if (!_dbVersionLogged)
                {
                    // Only the first row is read; if the table is empty nothing is logged but the
                    // flag is still set, so the query is not repeated.
                    IDataReader rdr = _dataProvider.Select("select version, install_datetime from dorvolin_db_version");
                    if (rdr.Read())
                    {
                        _logger.LogInfo(this.GetType(), "Staging database version {0}", Convert.ToString(rdr["version"]));
                        _logger.LogInfo(this.GetType(), "Installed {0}", Convert.ToString(rdr["install_datetime"]));
                    }
                    rdr.Close();
                    _dbVersionLogged = true;
                }

                //receive XML messages
                try
                {
                    _logger.LogInfo(this.GetType(), "Receiving data from queue ...");
                    _logger.LogMemory(this.GetType(), "Before receive ... ");
                    // Receive fills both lists through out parameters: the DTOs to map and the
                    // correlation data later used to confirm or delay those same messages.
                    _receiver.Receive(out receivedData, out correlData);
                    _logger.LogMemory(this.GetType(), "After receive ... ");

                    //check if any records received
                    if (receivedData == null || receivedData.Count == 0)
                    {
                        _logger.LogInfo(this.GetType(), "No records returned from WSA ...");
                        // Nothing has been mapped or started, so no transaction exists and no
                        // messages are confirmed or delayed; the finally block still closes the
                        // connection.
                        return 0;
                    }
                    else
                    {
                        res = receivedData.Count;
                        _logger.LogInfo(this.GetType(), "{0} records returned from WSA ...", receivedData.Count.ToString());
                    }

                    //drop indexes if possible.
                    if (_config.GetDropIndexesOnMq2Staging())
                    {
                        // The index drop runs before any BeginWork call, so it is not part of the
                        // explicit transaction that the catch handlers roll back.
                        _logger.LogInfo(this.GetType(), "Dropping indexes if existing ...");
                        _dataProvider.ExecuteSP("sp_drop_idx");
                        _logger.LogInfo(this.GetType(), "OK ...");
                    }

                }
                catch (Exception e)
                {
                    // Failures in receiving, counting or dropping indexes are wrapped so the outer
                    // MQ2StagingException handler logs them as errors with the original exception
                    // attached.
                    throw new MQ2StagingException("Error while receiving data from queue", e);
                }



                // Checked once between receiving and mapping; the thrown exception reaches the
                // outer stop handler, which rolls back and delays the received messages.
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                try
                {
                    // MapData fills the static tables and throws ServiceStoppingException if a
                    // stop is requested mid-batch.
                    _logger.LogInfo(this.GetType(), "Mapping XML data to staging database tables ...");
                    //map recieved data to the staging data tables 
                    MapData(util, receivedData);
                    _logger.LogMemory(this.GetType(), "After data mapping ... ");

                    // The DTO list is released once mapped, since the staging tables now hold the
                    // data; the correlation list is kept for confirm or delay.
                    receivedData = null;

                    GC.Collect();
                }
                catch (ServiceStoppingException) 
                { 
                    // Rethrown as is so a stop request is not wrapped as MQ2StagingException and
                    // reaches the handler that logs it as information instead of an error.
                    throw;
                }
                catch (Exception e)
                {
                    throw new MQ2StagingException("Error while mapping XML data to staging database tables", e);
                }

                // Two transaction layouts: with transactional bulk insert, one transaction covers
                // both bulk load and updates; without it, the bulk load runs before BeginWork and
                // only the updates run inside the explicit transaction.
                if (_dataProvider.IsTransactionalBulkInsertSupported())
                {
                    _logger.LogInfo(this.GetType(), "Transactional bulk load is supported ... creating new transaction for the insert and update taskes ...");
                    _dataProvider.BeginWork();
                }
                else
                {
                    _logger.LogInfo(this.GetType(), "Transactional bulk load is not supported ... performing bulk load without explicit transaction...");
                }

                //load mapped data to the staging database tables
                LoadDataTaskInvoker loadInvoker = new LoadDataTaskInvoker();
                try
                {
                    _logger.LogInfo(this.GetType(), "Starting bulk load ...");
                    // BulkLoad loads each mapped table in a fixed order with a fresh task object
                    // per table, sharing this invoker with UpdateTables.
                    BulkLoad(loadInvoker);
                }
                catch (ServiceStoppingException) 
                { 
                    throw; 
                }
                catch (Exception e)
                {
                    throw new MQ2StagingException("Error while bulk loading data ...", e);
                }

                // The complementary check: in either layout BeginWork is called exactly once
                // before UpdateTables.
                if (!_dataProvider.IsTransactionalBulkInsertSupported())
                {
                    _logger.LogInfo(this.GetType(), "Transactional bulk load not supported ... Creating new transaction for the update taskes ...");
                    _dataProvider.BeginWork();
                }

                //update and insert the new informations into the related staging database tables
                try
                {
                    _logger.LogInfo(this.GetType(), "Starting data update ...");
                    // Updates run only after every bulk load succeeded, since each update step
                    // works on data the bulk load has just written.
                    UpdateTables(loadInvoker);
                }
                catch (ServiceStoppingException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new MQ2StagingException("Error while performing update ...", e);
                }

                //all bulkcopy and update taskes succeded
                //so there are no errors - let's commit the work!
                try
                {
                    _logger.LogInfo(this.GetType(), "Committing transaction ...");
                    // Reached only when every bulk load and update step succeeded; a commit
                    // failure is wrapped so the outer handler rolls back and delays the messages.
                    _dataProvider.CommitWork();
                }
                catch (Exception e)
                {
                    throw new MQ2StagingException("Could not commit transaction ...", e);
                }

                //confirm all messages in queue                
                ConfirmMessages(correlData);

                // Messages are confirmed only after a successful commit; ConfirmMessages does not
                // rethrow, so res is returned even when confirmation falls back to the retry
                // setup.
                return res;
            }
            catch (ThreadInterruptedException)
            {
                // Each handler follows the same pattern: log, roll back, delay the received
                // messages, rethrow. Rollback is attempted even when no BeginWork ran yet, so
                // RollbackDatabaseWork has its own error handling.
                LogRegistry.LoggerInstanceEx.LogInfo(this.GetType(), "MQ2Warehouse package interrupted ... ", 103);
                RollbackDatabaseWork();
                DelayMessages(correlData);
                throw;
            }
            catch (ServiceStoppingException e)
            {
                // Stop requests are logged as information with the exception message rather than
                // as errors.
                LogRegistry.LoggerInstanceEx.LogInfo(this.GetType(), e.Message, 103);
                RollbackDatabaseWork();
                DelayMessages(correlData);
                throw;
            }
            catch (MQ2StagingException e)
            {
                // The wrapper message names the failing stage, and the inner exception carries the
                // original cause, so both are logged.
                LogRegistry.LoggerInstanceEx.LogError(this.GetType(), e.Message, e.InnerException, 2);
                RollbackDatabaseWork();
                DelayMessages(correlData);
                throw;
            }
            catch (Exception e)
            {
                // Catches failures outside the staged blocks, for example from GetConnection or
                // the version query, which are not wrapped.
                LogRegistry.LoggerInstanceEx.LogError(this.GetType(), "An exception occured in data task ... ", e, 2);
                RollbackDatabaseWork();
                DelayMessages(correlData);
                throw;
            }
            finally
            {
                // Close errors are logged and swallowed so they never replace the exception
                // already propagating from the catch handlers.
                try
                {
                    _logger.LogMemory(this.GetType(), "After preparing staging data task ... ");
                    _dataProvider.CloseConnection();
                }
                catch (Exception e)
                {
                    _logger.LogError(this.GetType(), "Could not close connection to staging database", e);
                }
            }
        }

        /// <summary>
        /// Rollback the current staging database work
        /// </summary>
        void RollbackDatabaseWork()
        {
            try
            {
                // Rollback failures are logged and not rethrown, so the catch handlers in Execute
                // still go on to delay the messages and rethrow the original exception.
                _dataProvider.RollbackWork();
            }
            catch (Exception e)
            {
                _logger.LogError(this.GetType(), "Could not rollback work ... ", e);
            }
        }

        /// <summary>
        ///  Confirms the messages on the WSA receiver
        /// </summary>
        /// <param name="correlData">List of correllation data</param>
        void ConfirmMessages(List<string> correlData)
        {
            try
            {
                _logger.LogInfo(this.GetType(), "Confirming messages ...");
                // Called only after CommitWork succeeded in Execute.
                _receiver.Confirm(correlData);
            }
            catch (Exception e)
            {
                // On failure the same correlation list goes to the receiver's confirm-retry setup
                // instead of throwing, so a committed run is not reported as failed.
                _receiver.SetupConfirmRetry(correlData);
            }
        }


        /// <summary>
        ///  Delay the messages on the WSA receiver
        /// </summary>
        /// <param name="correlData">List of correllation data</param>
        void DelayMessages(List<string> correlData)
        {
            try
            {
                _logger.LogInfo(this.GetType(), "Delaying all messages ...");
                // Called from every failure handler in Execute with the list filled by Receive,
                // which is null if Receive never ran.
                _receiver.Delay(correlData);
            }
            catch (Exception e)
            {
                // As with confirmation, a failed delay hands the list to the receiver's retry
                // setup instead of throwing, so the original exception keeps propagating.
                _receiver.SetupDelayRetry(correlData);
            }
        }

        /// <summary>
        /// Updates the related staging database tables
        /// </summary>
        /// <param name="loadInvoker">The task invoker to be used</param>
        void UpdateTables(LoadDataTaskInvoker loadInvoker)
        {
            // Parent tables are updated before their children; each child step receives its
            // parent's TableName, so status_kc_doc is updated before its field and page tables
            // that reference it.
            loadInvoker.Update(new LoadKcBatchAction(), _dataProvider, t_kc_batch_action);
            loadInvoker.Update(new LoadBatchField(), _dataProvider, t_batch_field, t_kc_batch_action.TableName);
            loadInvoker.Update(new LoadFolder(), _dataProvider, t_folder, t_kc_batch_action.TableName);
            loadInvoker.Update(new LoadStatusKcDoc(), _dataProvider, t_status_kc_doc, t_kc_batch_action.TableName);
            loadInvoker.Update(new LoadStatusKcDocField(), _dataProvider, t_status_kc_doc_field, t_status_kc_doc.TableName);
            loadInvoker.Update(new LoadStatusKcDocPage(), _dataProvider, t_status_kc_doc_page, t_status_kc_doc.TableName);

            // The batch edit group mirrors the batch action group: batch_edit first, then every
            // change_details table with batch_edit as parent.
            loadInvoker.Update(new LoadBatchEdit(), _dataProvider, t_batch_edit);
            loadInvoker.Update(new LoadChangeDetailsBatchAct(), _dataProvider, t_change_details_batch_act, t_batch_edit.TableName);
            loadInvoker.Update(new LoadChangeDetailsFolderAct(), _dataProvider, t_change_details_folder_act, t_batch_edit.TableName);
            loadInvoker.Update(new LoadChangeDetailsDocAct(), _dataProvider, t_change_details_doc_act, t_batch_edit.TableName);
            loadInvoker.Update(new LoadChangeDetailsPageAct(), _dataProvider, t_change_details_page_act, t_batch_edit.TableName);
            loadInvoker.Update(new LoadChangeDetailsFieldAct(), _dataProvider, t_change_details_field_act, t_batch_edit.TableName);
            loadInvoker.Update(new LoadChangeDetailsGeneralAct(), _dataProvider, t_change_details_general_act, t_batch_edit.TableName);          
            // Admin action and workstation are passed their own table name, and their plain
            // loaders are wrapped in Ex loaders for the update step.
            loadInvoker.Update(new LoadAdminActionEx(new LoadAdminAction()), _dataProvider, t_admin_action, t_admin_action.TableName);
            loadInvoker.Update(new LoadWorkstationEx(new LoadWorkstation()), _dataProvider, t_workstations, t_workstations.TableName);
        }

        /// <summary>
        /// Bulk loads the staging database tables
        /// </summary>
        /// <param name="loadInvoker"></param>
        void BulkLoad(LoadDataTaskInvoker loadInvoker)
        {
            // Same table order as UpdateTables. Here the admin action uses the plain
            // LoadAdminAction, while workstation uses the wrapped loader in both methods.
            loadInvoker.Load(new LoadKcBatchAction(), _dataProvider, t_kc_batch_action);
            loadInvoker.Load(new LoadBatchField(), _dataProvider, t_batch_field);
            loadInvoker.Load(new LoadFolder(), _dataProvider, t_folder);
            loadInvoker.Load(new LoadStatusKcDoc(), _dataProvider, t_status_kc_doc);
            loadInvoker.Load(new LoadStatusKcDocField(), _dataProvider, t_status_kc_doc_field);
            loadInvoker.Load(new LoadStatusKcDocPage(), _dataProvider, t_status_kc_doc_page);

            loadInvoker.Load(new LoadBatchEdit(), _dataProvider, t_batch_edit);
            loadInvoker.Load(new LoadChangeDetailsBatchAct(), _dataProvider, t_change_details_batch_act);
            loadInvoker.Load(new LoadChangeDetailsFolderAct(), _dataProvider, t_change_details_folder_act);
            loadInvoker.Load(new LoadChangeDetailsDocAct(), _dataProvider, t_change_details_doc_act);
            loadInvoker.Load(new LoadChangeDetailsPageAct(), _dataProvider, t_change_details_page_act);
            loadInvoker.Load(new LoadChangeDetailsFieldAct(), _dataProvider, t_change_details_field_act);
            loadInvoker.Load(new LoadChangeDetailsGeneralAct(), _dataProvider, t_change_details_general_act);
            loadInvoker.Load(new LoadAdminAction(), _dataProvider, t_admin_action);
            loadInvoker.Load(new LoadWorkstationEx(new LoadWorkstation()), _dataProvider, t_workstations);
        }

        /// <summary>
        /// Maps the XML data to the staging database tables
        /// </summary>
        /// <param name="util">The utility to be used</param>
        /// <param name="receivedData">The XML data to be mapped</param>
        void MapData(IUtil util, List<object> receivedData)
        {
            // Incremented only for items that reach the end of the loop body, so discarded
            // duplicates are not counted. Example: 2500 items with 3 duplicates give cnt 2497,
            // with intermediate AcceptChanges at 1000 and 2000.
            int cnt = 0;
            MapDataTaskInvoker mapInvoker = new MapDataTaskInvoker();

            // Each set is seeded with ids already in the database and then receives every accepted
            // id, so a repeat later in the same batch is discarded too: an id already stored is
            // dropped, and an id sent twice is mapped once.
            HashSet<string> duplicatedBatchActionRecords = new HashSet<string>();
            HashSet<string> duplicatedBatchEditRecords = new HashSet<string>(); 
            HashSet<string> duplicatedAdminActionRecords = new HashSet<string>();

            // SqlDataProvider gets ISNULL; every other provider gets NVL, so the key queries below
            // are valid on both dialects.
            string isnull = _dataProvider is SqlDataProvider ? "ISNULL" : "NVL";

            _logger.LogInfo(this.GetType(), "Getting keys ... ");
            // get last key values
            int curr_kc_batch_action_key = _dataProvider.ExecuteScalarInt(string.Format("select {0}(max(kc_batch_action_key),0) from kc_batch_action",isnull));
            // Keys continue from the current maxima, and the null function turns an empty table's
            // null max into 0. Example: if max(kc_batch_action_key) is 41, the next accepted batch
            // action gets 42; on an empty table it gets 1.
            int curr_status_kc_doc_key = _dataProvider.ExecuteScalarInt(string.Format("select {0}(max(status_kc_doc_key),0) from status_kc_doc",isnull));
            int curr_batch_edit_key = _dataProvider.ExecuteScalarInt(string.Format("select {0}(max(batch_edit_key),0) from batch_edit",isnull));
            
            _logger.LogInfo(this.GetType(), "Checking duplicates ... ");

            //check duplicates before mapping (more performant way) - in 2.3 this check was already done when checking the duplicates again in the staging database
            //load all domain id values into the staging database.
            SessionIdReader reader = new SessionIdReader(receivedData);

            _logger.LogInfo(this.GetType(), "Truncating existing id values table ... ");
            // The ids of all received messages are bulk copied into existing_id_values, and the
            // three joins below use them to find records already stored. Truncating first clears
            // anything left by an earlier run that failed before the second truncate.
            _dataProvider.TruncateTable("existing_id_values");
            // SessionIdReader streams the ids out of the received DTO list as the bulk copy
            // source.
            _dataProvider.ExecuteBulkCopyTask("existing_id_values", reader);
            reader.Close();
            reader.Dispose();

            //get all duplicated session id values for batch actions
            string query = @"
select distinct existing_record_id 
from kc_batch_action, existing_id_values 
where kc_batch_action_id = existing_record_id";
            // Any id found both in kc_batch_action and in the freshly copied ids goes into the
            // batch action discard set.
            AddDuplicates(duplicatedBatchActionRecords, query);

            //get all duplicated session id values for batch edits
            query = @"
select distinct existing_record_id 
from batch_edit, existing_id_values 
where batch_edit_id = existing_record_id";
            AddDuplicates(duplicatedBatchEditRecords, query);

            query = @"
select distinct existing_record_id 
from admin_action, existing_id_values 
where admin_action_id = existing_record_id";
            AddDuplicates(duplicatedAdminActionRecords, query);

            //truncate existing id values table
            _logger.LogInfo(this.GetType(), "Truncating existing id values table ... ");
            // Cleared again once the three lookups are done, so the id list is not left in the
            // staging database.
            _dataProvider.TruncateTable("existing_id_values");

            // One summary warning for the whole batch; each discarded record is also logged in the
            // loop below.
            if(duplicatedBatchActionRecords.Count>0 || duplicatedBatchEditRecords.Count>0 || duplicatedAdminActionRecords.Count>0)
            {
                LogRegistry.LoggerInstanceEx.LogWarning(this.GetType(), "Duplicate messages found. The records will be discarded.", 104);
            }

            //BEGIN LoadData
            t_kc_batch_action.BeginLoadData();
            // BeginLoadData suspends notifications, index maintenance and constraints while rows
            // are added; EndLoadData restores them and is where a constraint violation, such as a
            // duplicate machine_name, would be raised.
            t_batch_edit.BeginLoadData();
            t_batch_field.BeginLoadData();
            t_change_details_doc_act.BeginLoadData();
            t_change_details_page_act.BeginLoadData();
            t_change_details_field_act.BeginLoadData();
            t_status_kc_doc.BeginLoadData();
            t_status_kc_doc_page.BeginLoadData();
            t_status_kc_doc_field.BeginLoadData();
            t_change_details_batch_act.BeginLoadData();
            t_change_details_folder_act.BeginLoadData();
            t_change_details_general_act.BeginLoadData();
            t_folder.BeginLoadData();
            t_admin_action.BeginLoadData();
            t_workstations.BeginLoadData();

            foreach (object item in receivedData)
            {                
                // Checked before every item so a stop request ends mapping promptly; the exception
                // is rethrown unwrapped by Execute.
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                //BatchAction
                if (item is IKcBatchAction)
                {
                  
                    IKcBatchAction batchAction = (IKcBatchAction)item;

                    // An id that is empty or only whitespace aborts the whole batch: the exception
                    // is wrapped in Execute, and all messages are rolled back and delayed, not
                    // just this one.
                    if (string.IsNullOrEmpty(batchAction.KcBatchActionId.Trim()))
                        throw new Exception("Cannot import data because the batch action Id is empty");

                    //check duplicate messages
                    if (duplicatedBatchActionRecords.Contains(batchAction.KcBatchActionId))
                    {
                        // Membership is tested on the untrimmed id, the same form that was added
                        // to the set.
                        LogRegistry.LoggerInstanceEx.LogWarning(this.GetType(), "Duplicate batch actions found. The records will be discarded.", 104);
                        _logger.LogWarning(this.GetType(), "Duplicate batch action found id={0} ... The record will be discarded", batchAction.KcBatchActionId);
                        continue;
                    }
                    else
                    {
                        // A key is consumed only by accepted records, so discarded duplicates
                        // leave no gaps; child rows below reuse this just assigned value.
                        batchAction.KcBatchActionKey = ++curr_kc_batch_action_key;
                        duplicatedBatchActionRecords.Add(batchAction.KcBatchActionId);
                    }

                    // Every accepted batch action also feeds a workstation row built from its
                    // session site, machine and end time.
                    IWorkstation wstation = new Workstation();
                    wstation.SiteName = batchAction.SessionSiteName;
                    wstation.MachineName = batchAction.SessionMachineName;
                    wstation.CallDate = batchAction.SessionEndDatetime;
                    wstation.CallInfo = "Batch action " + batchAction.KcBatchActionId;
                    mapInvoker.Execute(new MapWorkstationEx(wstation, util), t_workstations);

                    //map batch action to kc_batch_action table
                    mapInvoker.Execute(new MapKcBatchAction(batchAction, util), t_kc_batch_action);

                    //map batch fields to batch_field table
                    foreach (IBatchField batchField in batchAction.GetBatchFieldList())
                    {
                        // Children carry both links to the parent: the string id as ParentAltKey
                        // and the numeric key just assigned.
                        batchField.ParentAltKey = batchAction.KcBatchActionId;
                        batchField.KcBatchActionKey = curr_kc_batch_action_key;
                        mapInvoker.Execute(new MapBatchField(batchField, util), t_batch_field);
                    }

                    //map folders to folder table
                    foreach (IFolder folder in batchAction.GetFolderList())
                    {
                        folder.ParentAltKey = batchAction.KcBatchActionId;
                        folder.KcBatchActionKey = curr_kc_batch_action_key;
                        mapInvoker.Execute(new MapFolder(folder, util), t_folder);
                    }

                    foreach (IStatusKcDoc statusKcDoc in batchAction.GetStatusKcDocList())
                    {
                        // Each status document gets a fresh GUID id and the next numeric key, and
                        // its field and page rows link to both. Example: with
                        // curr_status_kc_doc_key at 10, an action with two documents yields keys
                        // 11 and 12, and the first document's fields get 11.
                        statusKcDoc.StatusKcDocId = Guid.NewGuid().ToString();
                        statusKcDoc.ParentAltKey = batchAction.KcBatchActionId;
                        statusKcDoc.KcBatchActionKey = curr_kc_batch_action_key;
                        statusKcDoc.StatusKcDocKey = ++curr_status_kc_doc_key;

                        mapInvoker.Execute(new MapStatusKcDoc(statusKcDoc, util), t_status_kc_doc);

                        foreach (IStatusKcDocField statusKcDocField in statusKcDoc.GetStatusKcDocFieldList())
                        {
                            statusKcDocField.ParentAltKey = statusKcDoc.StatusKcDocId;
                            statusKcDocField.StatusKcDocKey = curr_status_kc_doc_key;
                            mapInvoker.Execute(new MapStatusKcDocField(statusKcDocField, util), t_status_kc_doc_field);
                        }
                        foreach (IStatusKcDocPage statusKcDocPage in statusKcDoc.GetStatusKcDocPageList())
                        {
                            statusKcDocPage.ParentAltKey = statusKcDoc.StatusKcDocId;
                            statusKcDocPage.StatusKcDocKey = curr_status_kc_doc_key;
                            mapInvoker.Execute(new MapStatusKcDocPage(statusKcDocPage, util), t_status_kc_doc_page);
                        }

                    }
                }
                //BatchEdit
                else if (item is IBatchEdit)
                {
                    //map batch edit, batch edit actions, batch edit details to batch_edit, change_details_X_act, change_details_X_act tables

                    IBatchEdit batchEdit = (IBatchEdit)item;

                    // Same empty-id rule as for batch actions: the whole batch is aborted.
                    if (string.IsNullOrEmpty(batchEdit.BatchEditId.Trim()))
                        throw new Exception("Cannot import data because the batch edit Id is empty");

                    //check duplicate messages
                    if (duplicatedBatchEditRecords.Contains(batchEdit.BatchEditId))
                    {
                        LogRegistry.LoggerInstanceEx.LogWarning(this.GetType(), "Duplicate batch edits found. The records will be discarded.", 104);
                        _logger.LogWarning(this.GetType(), "Duplicate batch edit found id={0} ... The record will be discarded", batchEdit.BatchEditId);
                        continue;
                    }
                    else
                    {
                        // Batch edit keys continue from max(batch_edit_key) in the same way as the
                        // batch action keys.
                        batchEdit.BatchEditKey = ++curr_batch_edit_key;
                        duplicatedBatchEditRecords.Add(batchEdit.BatchEditId);
                    }

                   
                    // If the batch edit has no change detail items, its date is the current time;
                    // otherwise it ends up as the ActionDatetime of the last item visited, in the
                    // order batch, folder, doc, field, general, page. Example: a batch edit with
                    // one doc item and one page item takes the page item's date.
                    DateTime actionDate = DateTime.Now;

                    //map batch edit batch details
                    foreach (IChangeDetailsBatchAct cdbItem in batchEdit.GetChangeDetailsBatchActList())
                    {
                        actionDate = cdbItem.ActionDatetime;
                        cdbItem.ParentAltKey = batchEdit.BatchEditId;
                        cdbItem.BatchEditKey = curr_batch_edit_key;
                        mapInvoker.Execute(new MapChangeDetailsBatchAct(cdbItem, util), t_change_details_batch_act);
                    }

                    //map batch edit folder details
                    foreach (IChangeDetailsFolderAct cdfItem in batchEdit.GetChangeDetailsFolderActList())
                    {
                        actionDate = cdfItem.ActionDatetime;
                        cdfItem.ParentAltKey = batchEdit.BatchEditId;
                        cdfItem.BatchEditKey = curr_batch_edit_key;
                        mapInvoker.Execute(new MapChangeDetailsFolderAct(cdfItem, util), t_change_details_folder_act);
                    }

                    //map batch edit doc details
                    foreach (IChangeDetailsDocAct cddItem in batchEdit.GetChangeDetailsDocActList())
                    {
                        actionDate = cddItem.ActionDatetime;
                        cddItem.ParentAltKey = batchEdit.BatchEditId;
                        cddItem.BatchEditKey = curr_batch_edit_key;
                        mapInvoker.Execute(new MapChangeDetailsDocAct(cddItem, util), t_change_details_doc_act);
                    }

                    //map batch edit field details
                    foreach (IChangeDetailsFieldAct cffItem in batchEdit.GetChangeDetailsFieldActList())
                    {
                        actionDate = cffItem.ActionDatetime;
                        cffItem.ParentAltKey = batchEdit.BatchEditId;
                        cffItem.BatchEditKey = curr_batch_edit_key;
                        mapInvoker.Execute(new MapChangeDetailsFieldAct(cffItem, util), t_change_details_field_act);
                    }

                    //map batch edit general details
                    foreach (IChangeDetailsGeneralAct cfgItem in batchEdit.GetChangeDetailsGeneralActList())
                    {
                        actionDate = cfgItem.ActionDatetime;
                        cfgItem.ParentAltKey = batchEdit.BatchEditId;
                        cfgItem.BatchEditKey = curr_batch_edit_key;
                        mapInvoker.Execute(new MapChangeDetailsGeneralAct(cfgItem, util), t_change_details_general_act);
                    }
                 
                    //map batch edit page details
                    foreach (IChangeDetailsPageAct cdpItem in batchEdit.GetChangeDetailsPageActList())
                    {
                        actionDate = cdpItem.ActionDatetime;
                        cdpItem.ParentAltKey = batchEdit.BatchEditId;
                        cdpItem.BatchEditKey = curr_batch_edit_key;
                        mapInvoker.Execute(new MapChangeDetailsPageAct(cdpItem, util), t_change_details_page_act);
                    }

                    // The batch edit row is mapped after its details because its ActionDatetime is
                    // derived from them; the workstation call date below uses the same value.
                    batchEdit.ActionDatetime = actionDate;
                    mapInvoker.Execute(new MapBatchEdit(batchEdit, util), t_batch_edit);

                    IWorkstation wstation = new Workstation();
                    wstation.SiteName = batchEdit.SessionSiteName;
                    wstation.MachineName = batchEdit.SessionMachineName;
                    wstation.CallDate = actionDate;
                    wstation.CallInfo = "Batch edit " + batchEdit.BatchEditId;
                    mapInvoker.Execute(new MapWorkstationEx(wstation, util), t_workstations);
                }
                else if (item is IAdminAction)
                {
                    // Admin actions are deduplicated by id but get no numeric key here.
                    IAdminAction adminAction = (IAdminAction)item;

                    if (string.IsNullOrEmpty(adminAction.AdminActionId.Trim()))
                        throw new Exception("Cannot import data because the admin action Id is empty");

                    //check duplicate messages
                    if (duplicatedAdminActionRecords.Contains(adminAction.AdminActionId))
                    {
                        LogRegistry.LoggerInstanceEx.LogWarning(this.GetType(), "Duplicate admin actions found. The records will be discarded.", 104);
                        _logger.LogWarning(this.GetType(), "Duplicate admin action found id={0} ... The record will be discarded", adminAction.AdminActionId);
                        continue;
                    }
                    else
                    {
                        duplicatedAdminActionRecords.Add(adminAction.AdminActionId);
                    }

                    mapInvoker.Execute(new MapAdminAction(adminAction, util), t_admin_action);

                    // The workstation row for an admin action uses the action's own site, machine
                    // and time.
                    IWorkstation wstation = new Workstation();
                    wstation.SiteName = adminAction.ActionSiteName;
                    wstation.MachineName = adminAction.ActionMachineName;
                    wstation.CallDate = adminAction.ActionDatetime;
                    wstation.CallInfo = "Admin action " + adminAction.AdminActionId;
                    mapInvoker.Execute(new MapWorkstationEx(wstation, util), t_workstations);
                }
                else 
                {
                    // Unknown or null items are logged and skipped without aborting the batch, and
                    // they still count toward cnt.
                    _logger.LogError(this.GetType(), "Unknown XML type {0} - ignoring record ...", item == null ? "null" : item.GetType().FullName);
                }

                // Intermediate AcceptChanges runs on every thousandth counted item; the same set
                // of tables is accepted again after the loop.
                if ((++cnt % 1000) == 0)
                {
                    //accept changes every 1000 entries
                    t_kc_batch_action.AcceptChanges(true);
                    t_batch_field.AcceptChanges(true);
                    t_folder.AcceptChanges(true);
                    t_status_kc_doc.AcceptChanges(true);
                    t_status_kc_doc_page.AcceptChanges(true);
                    t_status_kc_doc_field.AcceptChanges(true);
                    t_batch_edit.AcceptChanges(true);
                    t_change_details_batch_act.AcceptChanges(true);
                    t_change_details_folder_act.AcceptChanges(true);
                    t_change_details_doc_act.AcceptChanges(true);
                    t_change_details_page_act.AcceptChanges(true);
                    t_change_details_field_act.AcceptChanges(true);
                    t_workstations.AcceptChanges(true);
                    t_admin_action.AcceptChanges(true);
                    _logger.LogInfo(this.GetType(), "{0} messages mapped ...", cnt.ToString());
                }
            }


            //accept all changes in the dataset
            t_kc_batch_action.AcceptChanges(true);
            // The final pass accepts whatever rows were mapped after the last multiple of 1000.
            t_batch_field.AcceptChanges(true);
            t_folder.AcceptChanges(true);
            t_status_kc_doc.AcceptChanges(true);
            t_status_kc_doc_page.AcceptChanges(true);
            t_status_kc_doc_field.AcceptChanges(true);
            t_batch_edit.AcceptChanges(true);
            t_change_details_batch_act.AcceptChanges(true);
            t_change_details_folder_act.AcceptChanges(true);
            t_change_details_doc_act.AcceptChanges(true);
            t_change_details_page_act.AcceptChanges(true);
            t_change_details_field_act.AcceptChanges(true);
            t_workstations.AcceptChanges(true);
            t_admin_action.AcceptChanges(true);
           
            t_kc_batch_action.EndLoadData();
            // Constraints and indexes are restored here, after all rows are in, and
            // ConstraintException would be raised at this point.
            t_batch_field.EndLoadData();
            t_folder.EndLoadData();
            t_status_kc_doc.EndLoadData();
            t_status_kc_doc_page.EndLoadData();
            t_status_kc_doc_field.EndLoadData();
            t_batch_edit.EndLoadData();
            t_change_details_batch_act.EndLoadData();
            t_change_details_folder_act.EndLoadData();
            t_change_details_doc_act.EndLoadData();
            t_change_details_page_act.EndLoadData();
            t_change_details_field_act.EndLoadData();
            t_workstations.EndLoadData();
            t_admin_action.EndLoadData();
            //END LoadData

            _logger.LogInfo(this.GetType(), "Total {0} messages mapped ...", cnt.ToString());
        }

        /// <summary>
        /// Adds every id returned by the query to the set that MapData treats as the discard list;
        /// GetString expects existing_record_id to be a non-null string column.
        /// </summary>
        void AddDuplicates(HashSet<string> mappedRecords, string query)
        {
            IDataReader rdr = _dataProvider.Select(query);
            
            while(rdr.Read())
            {
                string id =  rdr.GetString(rdr.GetOrdinal("existing_record_id"));
                // HCSDK-355 : Duplicate check. Batch Edits - same session data is sent in two different batch edits for all update actions.
                // Cannot thow away duplicate batch edits - need to process session data from only one of the duplicate batch edits.
                // processing the session data from one of the duplicate batch edits ensures 1) clearing of records due to false positive duplicate session records
                // 2) processing duplicate batch edit sessions with only one set of session data.
                if (!mappedRecords.Contains(id))
                {
                    mappedRecords.Add(id);
                }
            }

            // Closed and disposed explicitly because the provider hands back a raw reader.
            rdr.Close();
            rdr.Dispose();
        }


        /// <summary>
        /// Cleanup all <see cref="DataTable"/>s.
        /// </summary>
        public void Cleanup()
        {
            // Empties every static table, so the rows are cleared for all instances at once, since
            // all of them share these tables.
            t_kc_batch_action.Clear();
            t_batch_field.Clear();
            t_folder.Clear();
            t_status_kc_doc.Clear();
            t_status_kc_doc_page.Clear();
            t_status_kc_doc_field.Clear();
            t_batch_edit.Clear();
            t_change_details_batch_act.Clear();
            t_change_details_folder_act.Clear();
            t_change_details_doc_act.Clear();
            t_change_details_page_act.Clear();
            t_change_details_field_act.Clear();
            t_change_details_general_act.Clear();
            t_workstations.Clear();
            t_admin_action.Clear();

            // Forces a garbage collection after the rows have been dropped.
            GC.Collect(3);
        }

      #endregion

   }
}
