/*
 * Converts a stream of batch session events into rows for three in-memory tables: a batch
 * dimension, a batch session snapshot fact and an object audit fact. Transform reads each record
 * once, resolves date, time and dimension surrogate keys through shared lookup objects, and then
 * hands those keys to the helper methods that fill each table. The batch dimension keeps one row
 * per batch GUID: the first event for a batch adds a row and later events overwrite it. Snapshot
 * rows are produced only for close events, while every event yields one audit row.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
using Galtarix.Reporting.Integration;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
    /// <summary>
    /// Transform task for batch session events; each instance is bound to one ETL job key, which is
    /// stamped on every dimension and fact entity it builds.
    /// </summary>
    class TransformKcBatchAction : ITransformDataTask2
    {
        /// <summary>
        /// Database provider given to the insert-capable dimension lookup and to each ComposeKey
        /// call.
        /// </summary>
        private IDBMSProvider _dbProvider = null;
        /// <summary>
        /// Job key copied onto every dimension and fact entity built here; it stays -1 only until
        /// the constructor runs.
        /// </summary>
        private int _etlJobKey = -1;
        /// <summary>
        /// Helper that converts raw reader values with fallback defaults and supplies the session
        /// action key constants.
        /// </summary>
        private DBDataUtil _dbUtil = new DBDataUtil();
        private Galtarix.Reporting.Common.Logging.ILogger _logger = Galtarix.Reporting.Common.Logging.LogRegistry.LoggerInstance;

        public TransformKcBatchAction(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        /// <summary>
        /// Expects result to hold at least three tables, in this order: batch dimension, session
        /// snapshot fact and object audit fact. Their schemas are built here, so the tables should
        /// arrive empty of columns. Columns.Add throws DuplicateNameException if a column of that
        /// name already exists.
        /// </summary>
        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            // Lookups
            var dateLookup = new LookupDateKey();
            var timeLookup = new LookupTimeKey();
            // One instance serves every dimension lookup for every row, so any state it keeps is
            // shared across the whole run.
            var dimLookupIns = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);

            // Batch dimension table
            var batchDim = new BatchDim();
            batchDim.CreateTableSchema(result[0]);
            var tBatchDim = result[0];
            // Keys the batch table on its name column so that ProcessBatchDim can use Rows.Find to
            // locate a batch row that was already added.
            tBatchDim.PrimaryKey = new DataColumn[] { tBatchDim.Columns[batchDim.GetNameColumnName()] };

            // Batch session snapshot fact table
            var sessionSnapshot = new BatchSessSnapshotFact();
            sessionSnapshot.CreateTableSchema(result[1]);
            var tBatchSessionSnapshot = result[1];
            // Adds a string column named after the batch dimension's name column, on top of the
            // schema that CreateTableSchema builds.
            tBatchSessionSnapshot.Columns.Add(batchDim.GetNameColumnName(), typeof(string));

            // Object audit fact table
            var objAuditFct = new ObjectAuditFact();
            objAuditFct.CreateTableSchema(result[2]);
            var tObjectAudit = result[2];
            tObjectAudit.Columns.Add(batchDim.GetNameColumnName(), typeof(string));

            // Load
            tBatchDim.BeginLoadData();
            // BeginLoadData suspends notifications, index maintenance and constraint checking
            // while rows are added; EndLoadData below turns them back on.
            tBatchSessionSnapshot.BeginLoadData();
            tObjectAudit.BeginLoadData();

            // Environment.TickCount is in milliseconds; only the difference is used, for the
            // timing log at the end.
            long started = System.Environment.TickCount;

            // Transform rows & insert
            var inserted = new HashSet<Guid>();
            var rowsTransformed = 0;
            while (sourceData.Read())
            {
                // Event type code; it decides which time columns feed the audit and batch rows and
                // whether a snapshot row is written.
                var batchAction = _dbUtil.GetIntOrDef(sourceData["session_event_type"]);
                var sessionStartTime = _dbUtil.GetDateOrDef(sourceData["session_start_time"]);
                var sessionEndTime = _dbUtil.GetDateOrDef(sourceData["session_end_datetime"]);

                // Lookup for session start
                var sessionStartDateKey = dateLookup.SetValue(sessionStartTime).LookupInt();
                var sessionStartTimeKey = timeLookup.SetValue(sessionStartTime).LookupInt();

                // Lookups for session end
                var sessionEndDateKey = dateLookup.SetValue(sessionEndTime).LookupInt();
                var sessionEndTimeKey = timeLookup.SetValue(sessionEndTime).LookupInt();

                // Evaluate attended
                var isAttended = _dbUtil.GetBoolOrDef(sourceData["s_type_is_attended"]);

                var sessionDurationSeconds = 0;
                // Duration is measured only for close events. For example, a start of 10:00:00 and
                // an end of 10:02:30 give a TimeSpan whose TotalSeconds is 150.
                if (batchAction == (int)BatchEventTypes.Close)
                {
                    var time = sessionEndTime - sessionStartTime;
                    sessionDurationSeconds = _dbUtil.GetIntOrDef(time.TotalSeconds);
                }
                else
                {
                    sessionDurationSeconds = 0;
                }

                var moduleKey = 0;
                var moduleNextKey = 0;
                var stationKey = 0;
                var userKey = 0;
                var machineKey = 0;
                var productKey = 0;

                // Shared dimension keys are resolved once per row and then reused by the batch
                // dimension, audit and snapshot builders.
                this.GetKeysForRecord(sessionEndTime, sourceData, dimLookupIns, new LookupProductDimKey(), out moduleKey , out moduleNextKey, out stationKey, out userKey, out machineKey, out productKey);

                // Transform Batch Dim table
                batchDim = new BatchDim();
                ProcessBatchDim(sessionEndTime, sourceData, dimLookupIns, batchDim, tBatchDim, inserted, batchAction, 
                    sessionEndDateKey, sessionEndTimeKey, 
                    moduleKey, userKey, stationKey, 
                    moduleNextKey, 
                    sessionStartDateKey, sessionStartTimeKey, 
                    productKey);


                // Lookup for classification group
                objAuditFct = new ObjectAuditFact();
                var categoryID = _dbUtil.GetStringOrDef(sourceData["ta_classif_group_cat_id"]);
                var categoryName = _dbUtil.GetStringOrDef(sourceData["ta_classif_group_cat_name"]);
                // The category key is resolved first because the classification group entity below
                // stores it as ClassificationGroupCategoryKey.
                var classifGroupCategoryKey = dimLookupIns.SetValue(new TaCategoriesDim() { CategoryId = categoryID, CategoryName = categoryName, DtLastChange = sessionEndTime, EtlJobKey = _etlJobKey }).LookupInt();

                var classifGroupName = _dbUtil.GetStringOrDef(sourceData["ta_classif_group_name"]);
                var classifGroupId = _dbUtil.GetStringOrDef(sourceData["ta_classif_group_id"]);
                var classifGroupVersion = _dbUtil.GetStringOrDef(sourceData["ta_classif_group_version"]);

                // The group entity passes through ComposeKey before the lookup, as the module,
                // station and user entities do. Its key is computed for every row but is used only
                // by the close-only snapshot.
                var classifGroupKey = dimLookupIns.SetValue(new TaClassificationGroupDim()
                    {
                        ClassificationGroupName = classifGroupName,
                        ClassificationGroupId = classifGroupId,
                        ClassificationGroupVersion = classifGroupVersion,
                        ClassificationGroupCategoryKey = classifGroupCategoryKey,
                        DtLastChange = sessionEndTime,
                        EtlJobKey = _etlJobKey
                    }.ComposeKey(_dbProvider)).LookupInt();


                // Process Object Audit fact table
                ProcessObjectAudit(sourceData, dateLookup, timeLookup, dimLookupIns, tObjectAudit, objAuditFct,
                    isAttended, moduleKey, userKey, stationKey, machineKey, 
                    sessionStartDateKey, sessionStartTimeKey, sessionEndDateKey, sessionEndTimeKey,
                    batchAction);

                // Transform Batch Session Snapshot fact
                // We are only interested in generating snapshots on close batch action
                if (batchAction == (int)BatchEventTypes.Close)
                {
                    sessionSnapshot = new BatchSessSnapshotFact();
                    // Each call appends one snapshot row with the keys and duration computed
                    // above.
                    ProcessBatchSessionSnapshot(sourceData, sessionSnapshot, tBatchSessionSnapshot, 
                        sessionStartDateKey, sessionStartTimeKey, 
                        sessionEndDateKey, sessionEndTimeKey, 
                        classifGroupKey, isAttended, 
                        moduleKey, stationKey, userKey, moduleNextKey, 
                        sessionDurationSeconds);
                }

                // The counter is incremented before the modulo, so the 10,000th row, the 20,000th
                // row and so on write a progress line.
                if (((++rowsTransformed) % 10000) == 0)
                {
                    _logger.LogInfo(GetType(),"Transformed {0} records ... ", rowsTransformed.ToString());
                }
            }

            tBatchDim.AcceptChanges(true);
            tBatchSessionSnapshot.AcceptChanges(true);
            tObjectAudit.AcceptChanges(true);

            tBatchDim.EndLoadData();
            tBatchSessionSnapshot.EndLoadData();
            tObjectAudit.EndLoadData();

            // Integer division truncates the elapsed time to whole seconds; for example, 12,345 ms
            // is logged as 12.
            _logger.LogInfo(GetType(),"Time " + ((System.Environment.TickCount - started) / 1000) + " seconds, Total transformed records = " + rowsTransformed);
        }

        /// <summary>
        /// Resolves the machine, product, module, next-module, station and user keys for one
        /// record. The product key is looked up first because both module entities carry it. The
        /// machine entity goes to the lookup as is, and the other entities pass through ComposeKey
        /// first.
        /// </summary>
        private void GetKeysForRecord(DateTime sessionEndTime, IDataReader sourceData, LookupOrInsertDimKey dimLookupIns
            , LookupProductDimKey lookupDimKey 
            , out int moduleKey, 
            out int nextModuleKey, out int stationKey, out int userKey, out int machineKey, out int productKey)
        {
            machineKey = dimLookupIns.SetValue(new MachineDim() { MachineName = _dbUtil.GetStringOrDef(sourceData["session_machine_name"]), EtlJobKey = _etlJobKey }).LookupInt();
            // The product key comes from a separate product lookup that the caller creates for
            // each row. It takes the integer product id rather than a dimension entity.
            productKey = lookupDimKey.SetValue(_dbUtil.GetIntOrDef(sourceData["session_product_id"])).LookupInt();
            moduleKey = dimLookupIns.SetValue(new ModDim()
                {
                    ModId = _dbUtil.GetStringOrDef(sourceData["session_module_id"]),
                    ModName = _dbUtil.GetStringOrDef(sourceData["session_module"]),
                    ModType = _dbUtil.MOD_TYPE_STANDARD,
                    DtLastChange = sessionEndTime,
                    EtlJobKey = _etlJobKey,
                    ProductKey = productKey
                }.ComposeKey(_dbProvider)).LookupInt();
            // Same shape as the module entity above, built from the status_next_module columns;
            // only close events copy this key into the batch row.
            nextModuleKey = dimLookupIns.SetValue(new ModDim()
                {
                    ModId = _dbUtil.GetStringOrDef(sourceData["status_next_module_id"]),
                    ModName = _dbUtil.GetStringOrDef(sourceData["status_next_module"]),
                    ModType = _dbUtil.MOD_TYPE_STANDARD,
                    DtLastChange = sessionEndTime,
                    EtlJobKey = _etlJobKey,
                    ProductKey = productKey
                }.ComposeKey(_dbProvider)).LookupInt();
            // Site id is read with GetKeyOrDef, while the other station fields are read as
            // strings.
            stationKey = dimLookupIns.SetValue(new StationDim() 
                { 
                    SiteId = _dbUtil.GetKeyOrDef(sourceData["session_site_id"]),
                    SiteName = _dbUtil.GetStringOrDef(sourceData["session_site_name"]),
                    StationName = _dbUtil.GetStringOrDef(sourceData["session_station_id"]),
                    DtLastChange = sessionEndTime, 
                    EtlJobKey = _etlJobKey
                }.ComposeKey(_dbProvider)).LookupInt();
            // Besides logon and full name, the user entity carries an integer user type taken from
            // the source row.
            userKey = dimLookupIns.SetValue(new UserDim() { UserLogonName = _dbUtil.GetStringOrDef(sourceData["session_kc_user"]), UserFullname = _dbUtil.GetStringOrDef(sourceData["session_kc_user_fullname"]), DtLastChange = sessionEndTime, EtlJobKey = _etlJobKey,
                UserType = _dbUtil.GetIntOrDef(sourceData["session_user_type"])
            }.ComposeKey(_dbProvider)).LookupInt();
        }

        /// <summary>
        /// Copies one close event's counters, keys and duration into the snapshot entity and then
        /// appends it as a new row. Missing source values fall back to the defaults applied by the
        /// GetXOrDef helpers.
        /// </summary>
        private void ProcessBatchSessionSnapshot(IDataReader sourceData, BatchSessSnapshotFact sessionSnapshot,
            DataTable tBatchSessionSnapshot, 
            int sessionStartDateKey, int sessionStartTimeKey, 
            int sessionEndDateKey, int sessionEndTimeKey, 
            int classifGroupKey, bool isAttended, 
            int moduleKey, int stationKey, int userKey, int nextModuleKey,
            int sessionDurationSeconds)
        {
            // Reads session_end_datetime again from the reader; this is the same column that
            // Transform used to compute the end keys.
            sessionSnapshot.DtEndDatetime = _dbUtil.GetDateOrDef(sourceData["session_end_datetime"]);
            sessionSnapshot.StartDateKey = sessionStartDateKey;
            sessionSnapshot.StartTimeKey = sessionStartTimeKey;
            sessionSnapshot.EndDateKey = sessionEndDateKey;
            sessionSnapshot.EndTimeKey = sessionEndTimeKey;
            sessionSnapshot.EtlJobKey = _etlJobKey;
            sessionSnapshot.StationKey = stationKey;
            sessionSnapshot.ModKey = moduleKey;
            sessionSnapshot.UserKey = userKey;
            //transform session status
            sessionSnapshot.BatchRuleFailureNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_batch_rule_fail_num"]);
            sessionSnapshot.BatchRuleProblemNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_batch_problems_num"]);
            sessionSnapshot.BatchSessId = _dbUtil.GetStringOrDef(sourceData["kc_batch_action_id"]);
            sessionSnapshot.BatchState = _dbUtil.GetIntOrDef(sourceData["status_batch_state"]);
            sessionSnapshot.ConfClassesChangedNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_conf_classes_ch_num"]);
            sessionSnapshot.CorrSplitPointsNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_sep_correct_split_num"]);
            sessionSnapshot.DocRuleFailureNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_doc_rule_fail_num"]);
            sessionSnapshot.DocRuleProblemNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_doc_problems_num"]);
            sessionSnapshot.DocsComplNum = _dbUtil.GetIntOrDef(sourceData["ch_sum_docs_completed_num"]);
            sessionSnapshot.DocsCreatedNum = _dbUtil.GetIntOrDef(sourceData["ch_sum_docs_created_num"]);
            sessionSnapshot.DocsDeletedNum = _dbUtil.GetIntOrDef(sourceData["ch_sum_docs_deleted_num"]);
            sessionSnapshot.DocsNum = _dbUtil.GetIntOrDef(sourceData["status_documents_num"]);
            sessionSnapshot.DocsUnclassifiedNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_docs_unclassfied_num"]);
            sessionSnapshot.FolderRuleFailureNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_folder_rule_fail_num"]);
            sessionSnapshot.FolderRuleProblemNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_folder_problems_num"]);
            sessionSnapshot.FoldersCreatedNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_folders_created_num"]);
            sessionSnapshot.FoldersDeletedNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_folders_deleted_num"]);
            sessionSnapshot.FoldersMergedNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_folders_merged_num"]);
            sessionSnapshot.FoldersSplitNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_folders_split_num"]);
            sessionSnapshot.FormTypesChangedNum = _dbUtil.GetIntOrDef(sourceData["ch_sum_ch_form_types_num"]);
            sessionSnapshot.IsAttendedSess = isAttended;
            sessionSnapshot.KeyStrokNum = _dbUtil.GetIntOrDef(sourceData["perf_sum_key_strokes_num"]);
            sessionSnapshot.MissedSplitPointsNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_sep_missing_split_num"]);
            sessionSnapshot.PagesDeletedNum = _dbUtil.GetIntOrDef(sourceData["ch_sum_pages_deleted_num"]);
            sessionSnapshot.PagesNum = _dbUtil.GetIntOrDef(sourceData["status_pages_num"]);
            sessionSnapshot.PagesReplacedNum = _dbUtil.GetIntOrDef(sourceData["ch_sum_pages_replaced_num"]);
            sessionSnapshot.PagesScannedNum = _dbUtil.GetIntOrDef(sourceData["ch_sum_pages_scanned_total_num"]);
            sessionSnapshot.SessDurationSec = sessionDurationSeconds;
            sessionSnapshot.SuggClassesAcceptedNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_sugg_classes_ac_num"]);
            sessionSnapshot.SuggClassesChangedNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_sugg_classes_ch_num"]);
            sessionSnapshot.WrongSplitPointsNum = _dbUtil.GetIntOrDef(sourceData["ch_tsf_sep_wrong_split_num"]);
            //performance
            sessionSnapshot.MsInClassSep = _dbUtil.GetIntOrDef(sourceData["perf_tsf_time_class_sep_ms"]);
            // added pages/docs
            sessionSnapshot.PagesAddedNum = _dbUtil.GetIntOrDef(sourceData["pages_added_num"]);
            sessionSnapshot.DocsAddedNum = _dbUtil.GetIntOrDef(sourceData["docs_added_num"]);

            //ta dimensions
            sessionSnapshot.TaJobId = GuidStringToBytes(_dbUtil.GetStringOrDef(sourceData["ta_job_id"]));
            // The casts to short are unchecked, so values outside -32768 to 32767 wrap; for
            // example, 40000 becomes -25536.
            sessionSnapshot.TaNodeId = (short) _dbUtil.GetIntOrDef(sourceData["ta_node_id"]);
            sessionSnapshot.TaEmbeddedProcessCount = (short) _dbUtil.GetIntOrDef(sourceData["ta_embedded_process_count"]);
            sessionSnapshot.TaClassificationGroupKey = classifGroupKey;

            //trnansformed KCBatchAction
            var isRecognition = _dbUtil.GetBoolOrDef(sourceData["s_type_is_recognition"]);
            var isValidation = _dbUtil.GetBoolOrDef(sourceData["s_type_is_validation"]);
            var isClassification = _dbUtil.GetBoolOrDef(sourceData["s_type_is_classification"]);
            var isCorrection = _dbUtil.GetBoolOrDef(sourceData["s_type_is_correction"]);
            var isDocreview = _dbUtil.GetBoolOrDef(sourceData["s_type_is_docreview"]);
            // The five type flags are combined into one session type key by LookupSessionType.
            sessionSnapshot.SessionType = new LookupSessionType(0, isRecognition, isValidation, isClassification, isCorrection, isDocreview).LookupInt();
            //session snapshot
            var newRowSessionSnapshot = sessionSnapshot.MapNewDataRow(tBatchSessionSnapshot);
            newRowSessionSnapshot["batch_id"] = sourceData["session_kc_batch_id"];
        }

        /// <summary>
        /// Builds exactly one audit row per source event, whatever the event type. Shared dimension
        /// keys are set first, and the event-dependent date, time and action keys come from
        /// ResolveBatchAction.
        /// </summary>
        private void ProcessObjectAudit(IDataReader sourceData, LookupDateKey dateLookup, LookupTimeKey timeLookup,
            LookupOrInsertDimKey dimLookupIns, System.Data.DataTable tObjectAudit, 
            ObjectAuditFact objAuditFct, 
            bool isAttended, int modKey, int userKey, int stationKey, int machineKey,
            int sessionStartDateKey, int sessionStartTimeKey, 
            int sessionEndDateKey, int sessionEndTimeKey,
            int batchAction)
        {
            objAuditFct.EtlJobKey = _etlJobKey;
            objAuditFct.StationKey = stationKey;
            objAuditFct.ModKey = modKey;
            objAuditFct.UserKey = userKey;
            objAuditFct.MachineKey = machineKey;
            ResolveBatchAction(sourceData, objAuditFct, dateLookup, timeLookup,
                isAttended, sessionStartDateKey, sessionStartTimeKey, sessionEndDateKey, sessionEndTimeKey, batchAction);
            //object audit
            var newRowObjAudit = objAuditFct.MapNewDataRow(tObjectAudit);
            newRowObjAudit["batch_id"] = sourceData["session_kc_batch_id"];
            // Every audit row gets the fixed text "Not set" in its comments column.
            newRowObjAudit["comments"] = "Not set";
        }

        /// <summary>
        /// Open events take the session start date and time keys, and close events take the end
        /// keys. The action key depends on both the event type and whether the session is attended.
        /// Any other event type sets only the unknown action key and leaves DateKey and TimeKey
        /// untouched.
        /// </summary>
        private void ResolveBatchAction(IDataReader sourceData, ObjectAuditFact objAuditFct, ILookupValue dateLookup, ILookupValue timeLookup,
            bool isAttended, int sessionStartDateKey, int sessionStartTimeKey, int sessionEndDateKey, int sessionEndTimeKey, int batchAction)
        {
            // SequenceNum is set to the result of GetIntOrDef applied to the constant 0.
            objAuditFct.SequenceNum = _dbUtil.GetIntOrDef(0);
            // Convert.ToInt32 on the enum member gives the same integer as the (int) cast used in
            // Transform.
            if (batchAction == Convert.ToInt32(BatchEventTypes.Open))
            {
                objAuditFct.DateKey = sessionStartDateKey;
                objAuditFct.TimeKey = sessionStartTimeKey;
                if (isAttended)
                {
                    objAuditFct.ObjectActionKey = _dbUtil.SESSION_OPEN_ATTENDED_KEY;
                }
                else
                {
                    objAuditFct.ObjectActionKey = _dbUtil.SESSION_OPEN_UNATTENDED_KEY;
                }
            }
            else if (batchAction == Convert.ToInt32(BatchEventTypes.Close))
            {
                objAuditFct.DateKey = sessionEndDateKey;
                objAuditFct.TimeKey = sessionEndTimeKey;
                if (isAttended)
                {
                    objAuditFct.ObjectActionKey = 30004;
                }
                else
                {
                    objAuditFct.ObjectActionKey = 30009;
                }
            }
            else
            {
                objAuditFct.ObjectActionKey = _dbUtil.SESSION_ACTION_UNKNOWN_KEY;
            }
        }

        /// <summary>
        /// Fills the batch dimension entity for one event and then either adds a new row or
        /// overwrites the existing row for that batch. Because later events overwrite earlier ones,
        /// the final row reflects the last event the reader returned for that batch.
        /// </summary>
        private void ProcessBatchDim(DateTime sessionEndTime, IDataReader sourceData,
            LookupOrInsertDimKey dimLookupIns, BatchDim batchDim, DataTable tBatchDim, HashSet<Guid> inserted,
            int batchAction, 
            int sessionEndDateKey, int sessionEndTimeKey,
            int modKey, int userKey, int stationKey, int nextModKey,
            int sessionStartDateKey, int sessionStartTimeKey,
            int productKey
        )
        {
            // The batch class entity goes to the insert-capable lookup directly, carrying the
            // product key resolved in GetKeysForRecord.
            batchDim.BatchClassKey = dimLookupIns.SetValue(new BatchClassDim()
                {
                    BatchClass = _dbUtil.GetStringOrDef(sourceData["session_batch_class"]),
                    BatchClassDescr = _dbUtil.GetStringOrDef(sourceData["session_batch_class_descr"]),
                    DtLastChange = sessionEndTime,
                    EtlJobKey = _etlJobKey,
                    ProductKey = productKey
                }).LookupInt();
            batchDim.BatchDescr = _dbUtil.GetStringOrDef(sourceData["session_batch_descr"]);
            batchDim.BatchId = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
            batchDim.BatchName = _dbUtil.GetStringOrDef(sourceData["session_batch_name"]);
            batchDim.BatchPriority = _dbUtil.GetIntOrDef(sourceData["session_batch_priority"]);
            batchDim.BatchState = _dbUtil.GetIntOrDef(sourceData["status_batch_state"]);
            batchDim.EtlJobKey = _etlJobKey;
            batchDim.ProductKey = productKey;

            // For close events, the last-processed fields come from the session end, and the next
            // module is recorded.
            if (batchAction == Convert.ToInt32(BatchEventTypes.Close))
            {
                batchDim.LastProcDateKey = sessionEndDateKey;
                batchDim.LastProcModKey = modKey;
                batchDim.LastProcStationKey = stationKey;
                batchDim.LastProcTimeKey = sessionEndTimeKey;
                batchDim.LastProcUserKey = userKey;
                batchDim.NextModKey = nextModKey;
                batchDim.DtLastProcDatetime = _dbUtil.GetDateOrDef(sourceData["session_end_datetime"]);
                // A batch state equal to 0x100 (256) marks the batch deleted, with the session end
                // date and time keys as its delete keys.
                if (_dbUtil.GetIntOrDef(sourceData["status_batch_state"]) == 0X100)
                {
                    batchDim.IsDeleted = true;
                    batchDim.DeleteDateKey = sessionEndDateKey;
                    batchDim.DeleteTimeKey = sessionEndTimeKey;
                }

            }
            else
            {
                // For other events, the last-processed fields come from the session start, and
                // NextModKey keeps the default of the new entity.
                batchDim.LastProcDateKey = sessionStartDateKey;
                batchDim.LastProcModKey = modKey;
                batchDim.LastProcStationKey = stationKey;
                batchDim.LastProcTimeKey = sessionStartTimeKey;
                batchDim.LastProcUserKey = userKey;
                batchDim.DtLastProcDatetime = _dbUtil.GetDateOrDef(sourceData["session_start_time"]);
            }

            // Guid.Parse throws if the batch id is not a GUID string, which stops the whole
            // transform.
            var currBatchGuid = Guid.Parse(batchDim.BatchId);
            if (inserted.Contains(currBatchGuid))
            {
                // Rows.Find searches the primary key that Transform set on the name column, using
                // the batch id string.
                var row = tBatchDim.Rows.Find(batchDim.BatchId);
                batchDim.MapUpdateDataRow(row);
            }
            else
            {
                batchDim.MapNewDataRow(tBatchDim);
                inserted.Add(currBatchGuid);
            }
        }


        /// <summary>
        /// Turns a GUID string into 16 bytes in the same order as its printed hex digits. If
        /// TryParse fails, tempGuid holds Guid.Empty and its bytes are returned.
        /// </summary>
        static byte[] GuidStringToBytes(string guidString)
        {
            Guid tempGuid;
            Guid.TryParse(guidString, out tempGuid);

            // Format "N" prints 32 hex digits with no hyphens or braces.
            string hexPart = tempGuid.ToString("N");

            // Takes every even index from 0 to 30 and parses each two-digit pair in base 16. For
            // example, "00112233-4455-…" gives 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 and so on.
            // Guid.ToByteArray would instead reverse the first three groups, starting 0x33, 0x22,
            // 0x11, 0x00.
            byte[] bytes = 
                Enumerable.Range(0, hexPart.Length)
                           .Where(x => x % 2 == 0)
                           .Select(x => Convert.ToByte(hexPart.Substring(x, 2), 16))
                           .ToArray();

            return bytes;
        }
    }
}
