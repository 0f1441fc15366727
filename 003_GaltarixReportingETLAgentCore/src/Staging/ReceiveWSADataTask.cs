/*
 * Pulls a batch of messages from an IDataReceiver and maps them into in-memory staging tables, one
 * DataTableEx per fact table, with their schemas built once in the constructor. Execute drives the
 * cycle: it processes the receiver's retry queues, receives objects and their correlation ids,
 * checks for a stop request, runs MapData, then loads and updates the workstation table through
 * the staging provider. MapData first asks the warehouse which message ids already exist, then
 * skips those and any repeats within the batch while filling the tables. _correlData carries the
 * received ids from Execute to ConfirmMessages or DelayMessages. Every failure path in Execute
 * calls DelayMessages before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.Integration.DTO;
using Galtarix.Reporting.Integration.DTO.Interfaces;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Staging.DataTables;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using System.Text;


namespace Galtarix.Reporting.ETLAgent.Core.Staging
{
    /// <summary>
    /// Holds the staging tables as public fields, so they can be read after Execute has filled
    /// them. Nothing in this class clears them between Execute calls.
    /// </summary>
    internal class ReceiveWSADataTask
    {
        /// <summary>
        /// Bound to the staging provider in the constructor; InitTables uses it to build every
        /// table schema and to copy parent columns into child tables.
        /// </summary>
        private DataTableFactory _dtFactory;
        /// <summary>
        /// Taken from LogRegistry when the instance is created. The catch blocks in Execute and the
        /// duplicate warnings in MapData use LogRegistry.LoggerInstanceEx instead, passing numeric
        /// codes.
        /// </summary>
        private ILogger _logger = LogRegistry.LoggerInstance;
        private IDataReceiver _receiver;
        /// <summary>
        /// Ids of the received messages in the external queue. Receive replaces this list through
        /// its out parameter, so the list that Confirm or Delay gets is the one the receiver
        /// returned.
        /// </summary>
        private List<string> _correlData = new List<string>();

        //create a DataTable for each ETL fact table ... 
        public DataTableEx
            t_kc_batch_action,
            t_batch_edit,
            t_batch_field,
            t_change_details_doc_act,
            t_change_details_page_act,
            t_status_kc_doc,
            t_status_kc_doc_page,
            t_status_kc_doc_field,
            t_change_details_batch_act,
            t_change_details_folder_act,
            t_change_details_field_act,
            t_change_details_general_act,
            t_folder,
            t_admin_action,
            t_workstations;

        /// <summary>
        /// The warehouse provider is used only in MapData and AddDuplicates, to find ids that
        /// already exist. The staging provider builds the schemas and receives the workstation
        /// load.
        /// </summary>
        private IDBMSProvider _whProvider;
        private IDBMSProvider _stagingProvider;

        /// <summary>
        /// The constructor builds every table through InitTables, so all table fields are set
        /// before Execute can run.
        /// </summary>
        public ReceiveWSADataTask(IDataReceiver receiver, IDBMSProvider whProvider,
            IDBMSProvider stagingProvider)
        {
            this._receiver = receiver;
            this._whProvider = whProvider;
            this._stagingProvider = stagingProvider;
            this._dtFactory = new DataTableFactory(this._stagingProvider);
            InitTables();
        }

        /// <summary>
        /// The order of calls matters here. AddColumns copies columns from an already created
        /// parent table, so the root tables come first. Also, status_kc_doc must receive its extra
        /// columns before status_kc_doc_page and status_kc_doc_field copy columns from it.
        /// </summary>
        public void InitTables()
        {
            // This is a root table, has no fk constraints
            t_kc_batch_action = this._dtFactory.CreateTable(typeof(KcBatchAction), "kc_batch_action");

            // This is a root table, has no fk constraints
            t_batch_edit = this._dtFactory.CreateTable(typeof(BatchEdit), "batch_edit");

            // This is a root table, has no fk constraints
            t_admin_action = this._dtFactory.CreateTable(typeof(AdminAction), "admin_action");

            // Add to parent table kc_batch_action
            t_batch_field = this._dtFactory.CreateTable(typeof(BatchField), "batch_field");
            // Add to parent table kc_batch_action the rest of the columns that we need
            this._dtFactory.AddColumns(t_batch_field, t_kc_batch_action,
                "session_kc_batch_id, kc_batch_action_id, session_end_datetime");

            // Add to parent table batch_edit
            t_change_details_doc_act = this._dtFactory.CreateTable(typeof(ChangeDetailsDocAct), "change_details_doc_act");
            // Add to parent table batch_edit the rest of the columns that we need
            this._dtFactory.AddColumns(t_change_details_doc_act, t_batch_edit);

            // Add to parent table batch_edit
            t_change_details_page_act = this._dtFactory.CreateTable(typeof(ChangeDetailsPageAct), "change_details_page_act");
            // Add to parent table batch_edit the rest of the columns that we need
            this._dtFactory.AddColumns(t_change_details_page_act, t_batch_edit);

            // Add to parent table batch_edit
            t_change_details_batch_act = this._dtFactory.CreateTable(typeof(ChangeDetailsBatchAct), "change_details_batch_act");
            // Add to parent table batch_edit the rest of the columns that we need
            this._dtFactory.AddColumns(t_change_details_batch_act, t_batch_edit);

            // Add to parent table batch_edit
            t_change_details_folder_act = this._dtFactory.CreateTable
                (typeof(ChangeDetailsFolderAct), "change_details_folder_act");
            // Add to parent table batch_edit the rest of the columns that we need
            this._dtFactory.AddColumns(t_change_details_folder_act, t_batch_edit);

            // Add to parent table batch_edit
            t_change_details_field_act = this._dtFactory.CreateTable(typeof(ChangeDetailsFieldAct), "change_details_field_act");
            // Add to parent table batch_edit the rest of the columns that we need
            this._dtFactory.AddColumns(t_change_details_field_act, t_batch_edit);

            // Add to parent table batch_edit
            t_change_details_general_act = this._dtFactory.CreateTable(typeof(ChangeDetailsGeneralAct), "change_details_general_act");
            // Add to parent table batch_edit the rest of the columns that we need
            this._dtFactory.AddColumns(t_change_details_general_act, t_batch_edit);

            // we have to propagate values of our default columns to the detail fact tables, so prepare the "create table" sql text fragment
            StringBuilder sb = new StringBuilder();
            sb.Append("session_kc_batch_id, kc_batch_action_id, session_module_id, session_module,");
            sb.Append("session_site_id, session_site_name, session_station_id, session_kc_user, session_kc_user_fullname,");
            sb.Append("session_event_type, session_end_datetime, s_type_is_recognition, s_type_is_validation, s_type_is_classification, ");
            // The last segment has no trailing comma, which keeps the joined string a plain
            // comma-separated list without an empty final entry.
            sb.Append("s_type_is_correction, s_type_is_docreview");

            // Created after the session column list is built but before AddColumns runs, because
            // AddColumns needs both the child table and the kc_batch_action parent to exist.
            t_status_kc_doc = this._dtFactory.CreateTable(typeof(StatusKcDoc), "status_kc_doc");

            // Add the rest of the columns we need for the status_kc_doc
            this._dtFactory.AddColumns(t_status_kc_doc, t_kc_batch_action, sb.ToString());

            // status_kc_doc_page takes columns from two parents: session and flag columns from
            // kc_batch_action, and document columns from status_kc_doc.
            t_status_kc_doc_page = this._dtFactory.CreateTable(typeof(StatusKcDocPage), "status_kc_doc_page");

            // A fresh StringBuilder is used for each list, so no columns from the previous list
            // leak into the next AddColumns call.
            sb = new StringBuilder();
            sb.Append("session_kc_batch_id, kc_batch_action_id, ");
            sb.Append("s_type_is_recognition, s_type_is_validation, s_type_is_classification, s_type_is_correction, s_type_is_docreview, session_end_datetime, session_kc_user_fullname ");

            // Add the rest of the columns we need for the status_kc_doc_page
            this._dtFactory.AddColumns(t_status_kc_doc_page, t_kc_batch_action, sb.ToString());

            sb = new StringBuilder();
            sb.Append("kc_doc_id, class_tsf_class, class_form_type, session_kc_user, is_exported_completely ");
            // Add the rest of the columns we need for the status_kc_doc_page
            this._dtFactory.AddColumns(t_status_kc_doc_page, t_status_kc_doc, sb.ToString());

            // status_kc_doc_field follows the same two-parent pattern as the page table, but takes
            // a shorter list of session columns.
            t_status_kc_doc_field = this._dtFactory.CreateTable(typeof(StatusKcDocField), "status_kc_doc_field");
            sb = new StringBuilder();
            sb.Append("session_kc_batch_id, kc_batch_action_id, ");
            sb.Append("s_type_is_recognition, s_type_is_validation, s_type_is_classification, s_type_is_correction, s_type_is_docreview, session_end_datetime ");
            // Add the rest of the columns we need for the status_kc_doc_field
            this._dtFactory.AddColumns(t_status_kc_doc_field, t_kc_batch_action, sb.ToString());

            sb = new StringBuilder();
            sb.Append("kc_doc_id, class_tsf_group_value");
            // Add the rest of the columns we need for the status_kc_doc_field
            this._dtFactory.AddColumns(t_status_kc_doc_field, t_status_kc_doc, sb.ToString());

            // folder gets no extra columns. MapData fills folder rows only through MapFolder.
            t_folder  = this._dtFactory.CreateTable(typeof(Folder), "folder");

            // The workstation table collects one entry per received action. Execute later passes
            // it to LoadDataTaskInvoker.Load and Update.
            t_workstations = this._dtFactory.CreateTable(typeof(Workstation), "workstation");
            // is_dupl is removed from the schema the factory produced, so the workstation rows
            // built here never carry that column.
            t_workstations.Columns.Remove("is_dupl");
            // machine_name is the primary key, so two rows with the same machine name break the
            // table's key constraint. MapData calls BeginLoadData before filling the table, so the
            // key is checked again when EndLoadData runs.
            t_workstations.PrimaryKey = (new DataColumn[] { t_workstations.Columns["machine_name"] });
        }

        /// <summary>
        /// Execute method for the import task
        /// </summary>
        /// <returns>Number of records processed</returns>
        public int Execute()
        {
            //first process the internal retry queues
            //if the maximum number of retries has been reached, then retries stop
            //and the messages will be handled by the receiver during the receive process
            _receiver.ProcessRetryQueues();

            //get data from the receiver - correlData contains the id of the messages in the external queue
            List<object> receivedData = null;
            // The list is emptied before each receive. Until Receive replaces it, a failure here
            // would give DelayMessages an empty list.
            _correlData.Clear();
            // count stays 0 unless data arrives. Only the success path returns it.
            int count = 0;

            try
            {
                #region Receive data

                // One StagingDbUtil instance is created per Execute call, and every mapper in
                // MapData shares it.
                IUtil util = new StagingDbUtil();
                try
                {
                    _logger.LogInfo(this.GetType(), "Receiving data from queue ...");
                    this._logger.LogMemory(this.GetType(), "Before receive ... ");

                    // receivedData and _correlData are both set here. The catch blocks below
                    // depend on _correlData to hand the ids back through DelayMessages.
                    _receiver.Receive(out receivedData, out _correlData);
                    _logger.LogMemory(this.GetType(), "After receive ... ");

                    // For null or empty data the method returns 0 from inside the try, so no catch
                    // block runs and DelayMessages is not called.
                    if (receivedData == null || receivedData.Count == 0)
                    {
                        _logger.LogInfo(this.GetType(), "No records returned from WSA ...");
                        return 0;
                    }
                    // count is the raw number of received objects. Duplicates and unknown types
                    // that MapData skips are still included, so 10 received with 3 duplicates
                    // still returns 10.
                    count = receivedData.Count;

                    _logger.LogInfo(this.GetType(), "{0} records returned from WSA ...", receivedData.Count.ToString());
                }
                catch (Exception ex)
                {
                    // Any receive error is wrapped here. The outer MQ2StagingException catch then
                    // logs it with its inner exception and delays the messages.
                    throw new MQ2StagingException("Error while receiving data from queue", ex);
                }
                #endregion

                // A stop request between receive and mapping aborts the cycle. The outer
                // ServiceStoppingException catch logs it as info and calls DelayMessages for the
                // received ids.
                if (Semaphore.GetInstance().IsManualServiceStopRequested() == true)
                {
                    throw new ServiceStoppingException();
                }

                try
                {
                    #region Map data
                    _logger.LogInfo(this.GetType(), "Mapping XML data to memory tables ...");
                    // MapData can also throw ServiceStoppingException, because it checks for a
                    // stop request before each object.
                    MapData(util, receivedData);
                    _logger.LogMemory(this.GetType(), "After data mapping ... ");
                    #endregion

                    #region Load
                    // Only the workstation table is loaded in this method. Load runs before
                    // Update, both against the staging provider, and Update is given an empty
                    // string as its last argument.
                    LoadDataTaskInvoker dataInvoker = new LoadDataTaskInvoker();
                    LoadWorkstationEx workstation = new LoadWorkstationEx(new LoadWorkstation());

                    dataInvoker.Load(workstation, this._stagingProvider, this.t_workstations);

                    dataInvoker.Update(workstation, this._stagingProvider, this.t_workstations, string.Empty);

                    // The reference to the received objects is dropped and a collection is forced,
                    // because the mapped tables now hold the data and the source list can be
                    // large.
                    receivedData = null;
                    GC.Collect();
                    #endregion
                }
                catch (ServiceStoppingException)
                {
                    // Stop requests are rethrown unwrapped so that the outer catch logs them as
                    // info instead of treating them as a mapping error.
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other mapping or load failure is wrapped here, including the empty-id
                    // exceptions that MapData throws.
                    throw new MQ2StagingException("Error while mapping XML data to staging database tables", ex);
                }

                // Reached only after mapping and the workstation load both succeed.
                return count;
            }
            #region Catch
            catch (System.Threading.ThreadInterruptedException)
            {
                // An interrupted thread is logged as info with code 103. The received ids are
                // delayed, and the exception is rethrown to the caller.
                LogRegistry.LoggerInstanceEx.LogInfo(this.GetType(), "MQ2Warehouse package interrupted ... ", 103);
                DelayMessages();
                throw;
            }
            catch (ServiceStoppingException ex)
            {
                // The stop path logs the exception message with code 103, the same code as an
                // interrupt.
                LogRegistry.LoggerInstanceEx.LogInfo(this.GetType(), ex.Message, 103);
                DelayMessages();
                throw;
            }
            catch (MQ2StagingException ex)
            {
                // The wrapped exception's message and its inner exception are logged with code 2.
                LogRegistry.LoggerInstanceEx.LogError(this.GetType(), ex.Message, ex.InnerException, 2);
                DelayMessages();
                throw;
            }
            catch (Exception ex)
            {
                // This catches anything the inner handlers did not wrap. It also delays the ids
                // and rethrows, so every failure path in Execute hands the messages back before
                // propagating.
                LogRegistry.LoggerInstanceEx.LogError(this.GetType(), "An exception occured in data task ... ", ex, 2);
                DelayMessages();
                throw;
            }
            #endregion
        }


        /// <summary>
        /// Acknowledges the ids held from the last Execute call.
        /// </summary>
        public void ConfirmMessages()
        {
            try
            {
                _logger.LogInfo(this.GetType(), "Confirming messages ...");
                // If Confirm succeeds, the list is cleared so that a later DelayMessages cannot
                // act on ids that were already confirmed.
                _receiver.Confirm(this._correlData);
                _correlData.Clear();
            }
            catch (Exception)
            {
                // Any confirm failure is handed to the receiver's retry setup. The list is still
                // cleared afterwards. If SetupConfirmRetry itself throws, the clear is skipped and
                // the exception escapes.
                _receiver.SetupConfirmRetry(this._correlData);
                _correlData.Clear();
            }
        }

        /// <summary>
        /// Execute calls this on every failure path. It mirrors ConfirmMessages, but asks the
        /// receiver to delay the ids instead of confirming them.
        /// </summary>
        public void DelayMessages()
        {
            try
            {
                _logger.LogInfo(this.GetType(), "Delaying all messages ...");
                // Whether Delay succeeds or SetupDelayRetry takes over, the list ends up empty, so
                // the same ids are not delayed twice.
                _receiver.Delay(this._correlData);
                _correlData.Clear();
            }
            catch (Exception)
            {
                _receiver.SetupDelayRetry(this._correlData);
                _correlData.Clear();
            }
        }

        /// <summary>
        /// This method works in two phases. First it collects ids that already exist in the
        /// warehouse; then it maps each received object into its tables, skipping ids seen before.
        /// </summary>
        private void MapData(IUtil util, List<object> receivedData)
        {
            MapDataTaskInvoker invoker = new MapDataTaskInvoker();
            // Counts objects that pass the duplicate checks, including those of unknown type. It
            // drives the progress log every 1000 objects.
            int count = 0;
            // Each set is seeded with warehouse ids. Each newly mapped id is then added to it, so
            // a second copy of the same message within this batch is also skipped.
            HashSet<string> existingKcBatchActions = new HashSet<string>();
            HashSet<string> existingBatchEdits = new HashSet<string>();
            HashSet<string> existingAdminActions = new HashSet<string>();

            // The session ids of the received objects are bulk-copied into existing_id_values, a
            // table that is truncated first. The three queries below join the warehouse fact
            // tables against it.
            SessionIdReader sessionIds = new SessionIdReader(receivedData);
            _logger.LogInfo(this.GetType(), "Truncating existing id values table in warehouse DB ... ");
            _whProvider.TruncateTable("existing_id_values");
            _whProvider.ExecuteBulkCopyTask("existing_id_values", sessionIds, null);
            // The reader is closed and disposed as soon as the bulk copy finishes.
            sessionIds.Close();
            sessionIds.Dispose();

            _logger.LogInfo(this.GetType(), "Getting existing records from warehouse ... ");
            // Each query returns the ids from the batch that already exist in one warehouse fact
            // table. AddDuplicates puts them into the matching set.
            string query = "select distinct existing_record_id from batch_sess_snapshot_fact, existing_id_values where batch_sess_id = existing_record_id";

            AddDuplicates(existingKcBatchActions, query);

            query = "select distinct existing_record_id from batch_edit_fact, existing_id_values where batch_edit_id = existing_record_id";
            AddDuplicates(existingBatchEdits, query);

            query = "select distinct existing_record_id from admin_audit_fact, existing_id_values where admin_audit_id = existing_record_id";
            AddDuplicates(existingAdminActions, query);

            // A single summary warning is logged if any set is non-empty. Each skipped record gets
            // its own warning later in the loop.
            if (existingKcBatchActions.Count > 0 || existingBatchEdits.Count > 0 || existingAdminActions.Count > 0)
            {
                _logger.LogWarning(this.GetType(), "Duplicate messages found. These messages will be discarded");
            }


            //prepare for memory table loading
            t_kc_batch_action.BeginLoadData();
            t_batch_edit.BeginLoadData();

            t_batch_field.BeginLoadData();
            t_change_details_doc_act.BeginLoadData();
            t_change_details_page_act.BeginLoadData();
            t_status_kc_doc.BeginLoadData();
            t_status_kc_doc_page.BeginLoadData();
            t_status_kc_doc_field.BeginLoadData();
            t_change_details_batch_act.BeginLoadData();
            t_change_details_folder_act.BeginLoadData();
            t_change_details_general_act.BeginLoadData();
            t_folder.BeginLoadData();
            t_admin_action.BeginLoadData();
            t_workstations.BeginLoadData();

            foreach (object data in receivedData)
            {
                // The stop check runs before each object, so a stop request aborts mapping between
                // objects and not in the middle of one.
                if (Semaphore.GetInstance().IsManualServiceStopRequested() == true)
                {
                    throw new ServiceStoppingException();
                }

                // Objects are dispatched by interface type: batch action, then batch edit, then
                // admin action. Anything else is logged and counted but not mapped.
                if (data is IKcBatchAction)
                {
                    IKcBatchAction batchAction = (IKcBatchAction)data;

                    // An empty or whitespace id throws. This aborts the whole batch, not just this
                    // record: Execute wraps the exception and delays every received message.
                    if (string.IsNullOrEmpty(batchAction.KcBatchActionId.Trim()))
                    {
                        throw new Exception("Cannot import data because the batch action Id is empty");
                    }
                    // Duplicates are skipped with continue, which also skips count++ at the end of
                    // the loop body.
                    if (existingKcBatchActions.Contains(batchAction.KcBatchActionId))
                    {
                        LogRegistry.LoggerInstanceEx.LogWarning(this.GetType(),
                            "Duplicate batch actions found. The records will be discarded.", 104);
                        this._logger.LogWarning(this.GetType(), "Duplicate batch action found id={0} ... The record will be discarded",
                            batchAction.KcBatchActionId);
                        continue;
                    }
                    // The id is recorded before mapping, so a later copy of it in the same batch
                    // takes the duplicate branch.
                    existingKcBatchActions.Add(batchAction.KcBatchActionId);

                    // Each batch action adds a workstation entry built from its session site,
                    // machine and end time.
                    Workstation wUpdater = new Workstation();
                    wUpdater.SiteName = batchAction.SessionSiteName;
                    wUpdater.MachineName = batchAction.SessionMachineName;
                    wUpdater.CallDate = batchAction.SessionEndDatetime;
                    wUpdater.CallInfo = "Batch action " + batchAction.KcBatchActionId;
                    invoker.Execute(new MapWorkstationEx(wUpdater, util), t_workstations);

                    invoker.Execute(new MapKcBatchAction(batchAction, util), t_kc_batch_action);

                    foreach (IBatchField item in batchAction.GetBatchFieldList())
                    {
                        // ParentAltKey links the child to its batch action id and must be set
                        // before the mapper runs.
                        item.ParentAltKey = batchAction.KcBatchActionId;
                        invoker.Execute(new MapBatchField(item, util), t_batch_field);
                        // The code reads the last row of the table, which relies on the mapper
                        // having just appended exactly one row there. It then fills the columns
                        // that InitTables copied from kc_batch_action.
                        DataRow row = t_batch_field.Rows[t_batch_field.Rows.Count - 1];
                        row["session_kc_batch_id"] = batchAction.SessionKcBatchId;
                        row["kc_batch_action_id"] = batchAction.KcBatchActionId;
                        row["session_end_datetime"] = batchAction.SessionEndDatetime;

                    }
                    foreach (IFolder item in batchAction.GetFolderList())
                    {
                        item.ParentAltKey = batchAction.KcBatchActionId;
                        invoker.Execute(new MapFolder(item, util), t_folder);
                    }
                    foreach (IStatusKcDoc item in batchAction.GetStatusKcDocList())
                    {
                        item.StatusKcDocId = Guid.NewGuid().ToString();
                        item.ParentAltKey = batchAction.KcBatchActionId;
                        invoker.Execute(new MapStatusKcDoc(item, util), t_status_kc_doc);
                        // As with batch fields, the newest row receives the session and flag
                        // columns copied from the batch action.
                        DataRow row = t_status_kc_doc.Rows[t_status_kc_doc.Rows.Count - 1];
                        row["session_kc_batch_id"] = batchAction.SessionKcBatchId;
                        row["kc_batch_action_id"] = batchAction.KcBatchActionId;
                        row["session_module_id"] = batchAction.SessionModuleId;
                        row["session_module"] = batchAction.SessionModule;
                        row["session_site_id"] = batchAction.SessionSiteId;
                        row["session_site_name"] = batchAction.SessionSiteName;
                        row["session_station_id"] = batchAction.SessionStationId;
                        row["session_kc_user"] = batchAction.SessionKcUser;
                        row["session_kc_user_fullname"] = batchAction.SessionKcUserFullname;
                        row["session_user_type"] = batchAction.SessionUserType;
                        row["session_event_type"] = batchAction.SessionEventType;
                        row["s_type_is_recognition"] = batchAction.STypeIsRecognition;
                        row["s_type_is_validation"] = batchAction.STypeIsValidation;
                        row["s_type_is_classification"] = batchAction.STypeIsClassification;
                        row["s_type_is_correction"] = batchAction.STypeIsCorrection;
                        row["s_type_is_docreview"] = batchAction.STypeIsDocreview;
                        row["session_end_datetime"] = batchAction.SessionEndDatetime;

                        // Field rows are linked to the document by its generated id, and they also
                        // carry batch-level columns so they can be read without joining through
                        // the document.
                        foreach (IStatusKcDocField it in item.GetStatusKcDocFieldList())
                        {
                            it.ParentAltKey = item.StatusKcDocId;
                            invoker.Execute(new MapStatusKcDocField(it, util), t_status_kc_doc_field);
                            DataRow r = t_status_kc_doc_field.Rows[t_status_kc_doc_field.Rows.Count - 1];
                            r["session_kc_batch_id"] = batchAction.SessionKcBatchId;
                            r["kc_batch_action_id"] = batchAction.KcBatchActionId;
                            r["kc_doc_id"] = item.KcDocId;
                            r["class_tsf_group_value"] = item.ClassTsfGroupValue;
                            r["s_type_is_recognition"] = batchAction.STypeIsRecognition;
                            r["s_type_is_validation"] = batchAction.STypeIsValidation;
                            r["s_type_is_classification"] = batchAction.STypeIsClassification;
                            r["s_type_is_correction"] = batchAction.STypeIsCorrection;
                            r["s_type_is_docreview"] = batchAction.STypeIsDocreview;
                            r["session_end_datetime"] = batchAction.SessionEndDatetime;
                        }
                        // Page rows receive the widest copy: batch session and flag values, plus
                        // document class, form type and export state.
                        foreach (IStatusKcDocPage it in item.GetStatusKcDocPageList())
                        {
                            it.ParentAltKey = item.StatusKcDocId;
                            invoker.Execute(new MapStatusKcDocPage(it, util), t_status_kc_doc_page);
                            DataRow r = t_status_kc_doc_page.Rows[t_status_kc_doc_page.Rows.Count - 1];
                            r["session_kc_batch_id"] = batchAction.SessionKcBatchId;
                            r["kc_batch_action_id"] = batchAction.KcBatchActionId;
                            r["kc_doc_id"] = item.KcDocId;
                            r["s_type_is_recognition"] = batchAction.STypeIsRecognition;
                            r["s_type_is_validation"] = batchAction.STypeIsValidation;
                            r["s_type_is_classification"] = batchAction.STypeIsClassification;
                            r["s_type_is_correction"] = batchAction.STypeIsCorrection;
                            r["s_type_is_docreview"] = batchAction.STypeIsDocreview;
                            r["class_tsf_class"] = item.ClassTsfClass;
                            r["class_form_type"] = item.ClassFormType;
                            r["session_kc_user"] = batchAction.SessionKcUser;
                            r["session_kc_user_fullname"] = batchAction.SessionKcUserFullname;
                            r["session_user_type"] = batchAction.SessionUserType;
                            r["session_end_datetime"] = batchAction.SessionEndDatetime;
                            r["is_exported_completely"] = item.IsExportedCompletely;
                        }
                    }
                }
                else
                    if (data is IBatchEdit)
                    {
                        // Batch edits follow the same steps as batch actions: validate the id,
                        // skip duplicates, record the id. Unlike batch actions, the batch_edit row
                        // is mapped after its child rows.
                        IBatchEdit batchEdit = (IBatchEdit)data;
                        if (string.IsNullOrEmpty(batchEdit.BatchEditId.Trim()))
                        {
                            throw new Exception("Cannot import data because the batch edit Id is empty");
                        }
                        if (existingBatchEdits.Contains(batchEdit.BatchEditId))
                        {
                            LogRegistry.LoggerInstanceEx.LogWarning(this.GetType(), "Duplicate batch edits found. The records will be discarded.", 104);
                            this._logger.LogWarning(this.GetType(), "Duplicate batch edit found id={0} ... The record will be discarded",
                                batchEdit.BatchEditId);
                            continue;
                        }
                        existingBatchEdits.Add(batchEdit.BatchEditId);
                       
                        // This starts as the current time and is overwritten by each child's
                        // ActionDatetime. It ends with the time of the last child visited in the
                        // order batch, doc, general, page, field, which is not necessarily the
                        // latest time. For example, a batch act at 10:05 followed by one field act
                        // at 10:00 leaves 10:00. With no children, it stays at DateTime.Now.
                        DateTime BatchEditDatetimeTemp = DateTime.Now;
                        //Change BatchAct
                        foreach (IChangeDetailsBatchAct item in batchEdit.GetChangeDetailsBatchActList())
                        {
                            BatchEditDatetimeTemp = item.ActionDatetime;
                            item.ParentAltKey = batchEdit.BatchEditId;
                            invoker.Execute(new MapChangeDetailsBatchAct(item, util), t_change_details_batch_act);
                            // Each change-detail row receives the same set of session and batch
                            // columns from the parent batch edit. The blocks for doc, general,
                            // page and field acts repeat this pattern.
                            DataRow row = t_change_details_batch_act.Rows[t_change_details_batch_act.Rows.Count - 1];
                            row["batch_edit_id"] = batchEdit.BatchEditId;
                            row["session_machine_name"] = batchEdit.SessionMachineName;
                            row["session_module"] = batchEdit.SessionModule;
                            row["session_module_id"] = batchEdit.SessionModuleId;
                            row["session_kc_user"] = batchEdit.SessionKcUser;
                            row["session_kc_user_fullname"] = batchEdit.SessionKcUserFullname;
                            row["session_user_type"] = batchEdit.SessionUserType;
                            row["session_station_id"] = batchEdit.SessionStationId;
                            row["session_batch_name"] = batchEdit.SessionBatchName;
                            row["session_batch_descr"] = batchEdit.SessionBatchDescr;
                            row["session_batch_priority"] = batchEdit.SessionBatchPriority;
                            row["session_kc_batch_id"] = batchEdit.SessionKcBatchId;
                            row["session_batch_class"] = batchEdit.SessionBatchClass;
                            row["session_batch_class_descr"] = batchEdit.SessionBatchClassDescr;
                            row["session_site_name"] = batchEdit.SessionSiteName;
                            row["session_site_id"] = batchEdit.SessionSiteId;
                        }

                        //Change DocAct
                        foreach (IChangeDetailsDocAct item in batchEdit.GetChangeDetailsDocActList())
                        {
                            BatchEditDatetimeTemp = item.ActionDatetime;
                            item.ParentAltKey = batchEdit.BatchEditId;
                            invoker.Execute(new MapChangeDetailsDocAct(item, util), t_change_details_doc_act);
                            // The columns are the same as for batch acts, written into the doc-act
                            // table's newest row.
                            DataRow row = t_change_details_doc_act.Rows[t_change_details_doc_act.Rows.Count - 1];
                            row["batch_edit_id"] = batchEdit.BatchEditId;
                            row["session_machine_name"] = batchEdit.SessionMachineName;
                            row["session_module"] = batchEdit.SessionModule;
                            row["session_module_id"] = batchEdit.SessionModuleId;
                            row["session_kc_user"] = batchEdit.SessionKcUser;
                            row["session_kc_user_fullname"] = batchEdit.SessionKcUserFullname;
                            row["session_user_type"] = batchEdit.SessionUserType;
                            row["session_station_id"] = batchEdit.SessionStationId;
                            row["session_batch_name"] = batchEdit.SessionBatchName;
                            row["session_batch_descr"] = batchEdit.SessionBatchDescr;
                            row["session_batch_priority"] = batchEdit.SessionBatchPriority;
                            row["session_kc_batch_id"] = batchEdit.SessionKcBatchId;
                            row["session_batch_class"] = batchEdit.SessionBatchClass;
                            row["session_batch_class_descr"] = batchEdit.SessionBatchClassDescr;
                            row["session_site_name"] = batchEdit.SessionSiteName;
                            row["session_site_id"] = batchEdit.SessionSiteId;
                        }
                        //Change GeneralAct
                        foreach (IChangeDetailsGeneralAct item in batchEdit.GetChangeDetailsGeneralActList())
                        {
                            BatchEditDatetimeTemp = item.ActionDatetime;
                            item.ParentAltKey = batchEdit.BatchEditId;
                            invoker.Execute(new MapChangeDetailsGeneralAct(item, util), t_change_details_general_act);
                            // The same copy is made into the general-act table.
                            DataRow row = t_change_details_general_act.Rows[t_change_details_general_act.Rows.Count - 1];
                            row["batch_edit_id"] = batchEdit.BatchEditId;
                            row["session_machine_name"] = batchEdit.SessionMachineName;
                            row["session_module"] = batchEdit.SessionModule;
                            row["session_module_id"] = batchEdit.SessionModuleId;
                            row["session_kc_user"] = batchEdit.SessionKcUser;
                            row["session_kc_user_fullname"] = batchEdit.SessionKcUserFullname;
                            row["session_user_type"] = batchEdit.SessionUserType;
                            row["session_station_id"] = batchEdit.SessionStationId;
                            row["session_batch_name"] = batchEdit.SessionBatchName;
                            row["session_batch_descr"] = batchEdit.SessionBatchDescr;
                            row["session_batch_priority"] = batchEdit.SessionBatchPriority;
                            row["session_kc_batch_id"] = batchEdit.SessionKcBatchId;
                            row["session_batch_class"] = batchEdit.SessionBatchClass;
                            row["session_batch_class_descr"] = batchEdit.SessionBatchClassDescr;
                            row["session_site_name"] = batchEdit.SessionSiteName;
                            row["session_site_id"] = batchEdit.SessionSiteId;
                        }

                        //Change PageAct
                        foreach (IChangeDetailsPageAct item in batchEdit.GetChangeDetailsPageActList())
                        {
                            BatchEditDatetimeTemp = item.ActionDatetime;
                            item.ParentAltKey = batchEdit.BatchEditId;
                            invoker.Execute(new MapChangeDetailsPageAct(item, util), t_change_details_page_act);
                            // The same copy is made into the page-act table.
                            DataRow row = t_change_details_page_act.Rows[t_change_details_page_act.Rows.Count - 1];
                            row["batch_edit_id"] = batchEdit.BatchEditId;
                            row["session_machine_name"] = batchEdit.SessionMachineName;
                            row["session_module"] = batchEdit.SessionModule;
                            row["session_module_id"] = batchEdit.SessionModuleId;
                            row["session_kc_user"] = batchEdit.SessionKcUser;
                            row["session_kc_user_fullname"] = batchEdit.SessionKcUserFullname;
                            row["session_user_type"] = batchEdit.SessionUserType;
                            row["session_station_id"] = batchEdit.SessionStationId;
                            row["session_batch_name"] = batchEdit.SessionBatchName;
                            row["session_batch_descr"] = batchEdit.SessionBatchDescr;
                            row["session_batch_priority"] = batchEdit.SessionBatchPriority;
                            row["session_kc_batch_id"] = batchEdit.SessionKcBatchId;
                            row["session_batch_class"] = batchEdit.SessionBatchClass;
                            row["session_batch_class_descr"] = batchEdit.SessionBatchClassDescr;
                            row["session_site_name"] = batchEdit.SessionSiteName;
                            row["session_site_id"] = batchEdit.SessionSiteId;
                        }

                        //Change FieldAct
                        foreach (IChangeDetailsFieldAct item in batchEdit.GetChangeDetailsFieldActList())
                        {
                            BatchEditDatetimeTemp = item.ActionDatetime;
                            item.ParentAltKey = batchEdit.BatchEditId;
                            invoker.Execute(new MapChangeDetailsFieldAct(item, util), t_change_details_field_act);
                            DataRow row = t_change_details_field_act.Rows[t_change_details_field_act.Rows.Count - 1];
                            row["batch_edit_id"] = batchEdit.BatchEditId;
                            row["session_machine_name"] = batchEdit.SessionMachineName;
                            row["session_module"] = batchEdit.SessionModule;
                            row["session_module_id"] = batchEdit.SessionModuleId;
                            row["session_kc_user"] = batchEdit.SessionKcUser;
                            row["session_kc_user_fullname"] = batchEdit.SessionKcUserFullname;
                            row["session_user_type"] = batchEdit.SessionUserType;
                            row["session_station_id"] = batchEdit.SessionStationId;
                            row["session_batch_name"] = batchEdit.SessionBatchName;
                            row["session_batch_descr"] = batchEdit.SessionBatchDescr;
                            row["session_batch_priority"] = batchEdit.SessionBatchPriority;
                            row["session_kc_batch_id"] = batchEdit.SessionKcBatchId;
                            row["session_batch_class"] = batchEdit.SessionBatchClass;
                            row["session_batch_class_descr"] = batchEdit.SessionBatchClassDescr;
                            row["session_site_name"] = batchEdit.SessionSiteName;
                            row["session_site_id"] = batchEdit.SessionSiteId;
                        }

                        // The derived time is written back onto the batch edit before MapBatchEdit
                        // runs, so the batch_edit row carries it.
                        batchEdit.ActionDatetime = BatchEditDatetimeTemp;
                        invoker.Execute(new MapBatchEdit(batchEdit, util), t_batch_edit);

                        // The workstation entry for a batch edit uses the derived child time as
                        // its call date, not a timestamp from the message itself.
                        Workstation wUpdater = new Workstation();
                        wUpdater.SiteName = batchEdit.SessionSiteName;
                        wUpdater.MachineName = batchEdit.SessionMachineName;
                        wUpdater.CallDate = BatchEditDatetimeTemp;
                        wUpdater.CallInfo = "Batch edit " + batchEdit.BatchEditId;
                        invoker.Execute(new MapWorkstationEx(wUpdater, util), t_workstations);

                   }
                       else
                        {
                            if (data is IAdminAction)
                            {
                                // Admin actions have no child lists. They produce one admin_action
                                // row and one workstation entry.
                                IAdminAction adminAction = (IAdminAction)data;
                                // As with the other types, a blank id aborts the whole batch.
                                if (string.IsNullOrEmpty(adminAction.AdminActionId.Trim()))
                                {
                                    throw new Exception("Cannot import data because the admin action Id is empty");
                                }
                                if (existingAdminActions.Contains(adminAction.AdminActionId))
                                {

                                    LogRegistry.LoggerInstanceEx.LogWarning(this.GetType(),
                                        "Duplicate admin actions found. The records will be discarded.", 104);
                                    _logger.LogWarning(this.GetType(), "Duplicate admin action found id={0} ... The record will be discarded",
                                        adminAction.AdminActionId);
                                    continue;
                                }
                                existingAdminActions.Add(adminAction.AdminActionId);

                                // The admin row is mapped before its workstation entry. The entry
                                // uses the action's own site, machine and time.
                                invoker.Execute(new MapAdminAction(adminAction, util), t_admin_action);

                                Workstation wUpdater = new Workstation();
                                wUpdater.SiteName = adminAction.ActionSiteName;
                                wUpdater.MachineName = adminAction.ActionMachineName;
                                wUpdater.CallDate = adminAction.ActionDatetime;
                                wUpdater.CallInfo = "Admin action " + adminAction.AdminActionId;
                                invoker.Execute(new MapWorkstationEx(wUpdater, util), t_workstations);
                            }
                            else
                            {
                                // An unknown object is logged and left unmapped, but it still
                                // reaches count++ below.
                                _logger.LogError(this.GetType(),
                                    "Unknown XML type {0} - ignoring record ...");
                            }

                        }
                // For example, 1500 objects containing 200 duplicates give a count of 1300, so
                // progress is logged once, at 1000.
                count++;
                if (count % 1000 == 0)
                {
                    // Every 1000 counted objects, AcceptChanges(true) is called on the mapped
                    // tables and progress is logged.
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

                    _logger.LogInfo(this.GetType(), "{0} messages mapped ...", count.ToString());
                }
            }

            //end loading data, let indices and constraints work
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

            this.t_admin_action.AcceptChanges(true);

            // EndLoadData follows the final AcceptChanges calls. For t_workstations it brings back
            // the machine_name key check set up in InitTables.
            t_kc_batch_action.EndLoadData();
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

            // The total excludes duplicates but includes unknown types. It can therefore be lower
            // than the count Execute returns.
            _logger.LogInfo(this.GetType(), "Total {0} messages mapped ...", count.ToString());
        }

        /// <summary>
        /// Reads every existing_record_id the query returns from the warehouse into the given set.
        /// Calling it three times with different queries fills the three duplicate sets in MapData.
        /// </summary>
        private void AddDuplicates(HashSet<string> mappedRecords, string query)
        {
            IDataReader reader = this._whProvider.Select(query);

            while (reader.Read())
            {
                // The column is looked up by name for each row and read as a string, so each query
                // must return existing_record_id.
                string duplicate = reader.GetString(reader.GetOrdinal("existing_record_id"));
                if (!mappedRecords.Contains(duplicate))
                {
                    mappedRecords.Add(duplicate);
                }
            }

            // The reader is closed and disposed once all rows are read, before the next
            // AddDuplicates query runs.
            reader.Close();
            reader.Dispose();
            reader = null;
        }
    }
}
