/*
 * Turns document action audit rows into three outputs: one document dimension row per document id
 * in result[0], one audit fact row per source row in result[2], and one document export fact row
 * per export action in result[1]. For each row, the action time gives date and time keys and
 * GetKeysForRecord resolves the session keys, which fill both a DocDim and an ObjectAuditFact. The
 * action type code decides whether the row counts as a creation, adds an export fact, or sets a
 * reject note key. Repeated document ids update the existing dimension row and OR their
 * DocumentAction flag into its action_type column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
    internal class TransformChangeDetailDocAction : ITransformDataTask2
    {
        #region DocumentAction

        /// <summary>
        /// Flag values are powers of two so several actions can be OR-ed into one action_type
        /// value; DocFromStatusSession is 0 and so adds no bit. This class assigns only NoAction
        /// and Create.
        /// </summary>
        [Flags]
        public enum DocumentAction
        {
            DocFromStatusSession = 0, // not the transform logic
            NoAction = 1,
            Delete = 2,
            Create = 4,
            Reject = 8
        }

        #endregion DocumentAction

        #region Instance Variables

        /// <summary>
        /// Starts at -1 but is replaced by the only constructor; every dimension and fact built
        /// here is stamped with it.
        /// </summary>
        private int _etlJobKey = -1;
        private DBDataUtil _dbUtil = new DBDataUtil();
        private ILogger _logger = LogRegistry.LoggerInstance;
        private IDBMSProvider _dbProvider;

        #endregion

        #region Constructors

        public TransformChangeDetailDocAction(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        #endregion

        #region ITransformDataTask2 Members
        
        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            // These lookups are created once and reused for every row of the reader.
            LookupDateKey lookupDateKey = new LookupDateKey();
            LookupTimeKey lookupTimeKey = new LookupTimeKey();
            LookupOrInsertDimKey lookupDimKey = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);
            LookupProductDimKey lookupProductDimKey = new LookupProductDimKey();

            // expected attributes in doc dimension api
            DocDim docDim = new DocDim();
            docDim.CreateTableSchema(result[0]);
            DataTableEx dataTableDocDim = result[0];
            // action_type collects the OR of the DocumentAction flags seen for a document, and key
            // holds the doc id so Rows.Find can locate it; key is dropped before returning.
            dataTableDocDim.Columns.Add("action_type", typeof(Int32));
            dataTableDocDim.Columns.Add("session_type", typeof(Int32));
            dataTableDocDim.Columns.Add("key", typeof(string));
            dataTableDocDim.PrimaryKey = new DataColumn[] { dataTableDocDim.Columns["key"] };

            // The DataSet lets EnforceConstraints be switched off around each insert; the table is
            // removed from it at the end.
            DataSet ds = new DataSet();
            ds.Tables.Add(dataTableDocDim);

            // Marks doc ids that already have a row in the document dimension table.
            IDictionary<string, string> updateList = new Dictionary<string, string>();
            // Holds the earliest creation time seen so far for each doc id, so the creation keys
            // reflect the earliest create action whatever order the rows arrive in.
            IDictionary<string, DateTime> docCreateIdList = new Dictionary<string, DateTime>();

            // to be inserted into the audit fact
            BatchDim batchDim = new BatchDim();
            ObjectAuditFact objAuditFact = new ObjectAuditFact();
            objAuditFact.CreateTableSchema(result[2]);
            DataTableEx dataTableAudit = result[2];
            // The audit table gets both doc and batch name columns so each audit row carries the
            // raw ids.
            dataTableAudit.Columns.Add(new DocDim().GetNameColumnName(), typeof(string));
            dataTableAudit.Columns.Add(new BatchDim().GetNameColumnName(), typeof(string));

            //
            // options specified for this fact, not the data
            //
            DocExportFact docExportFact = new DocExportFact();
            docExportFact.CreateTableSchema(result[1]);

            DataTableEx dataTableDocExport = result[1];
            // Each export fact row carries the raw doc id in the doc name column.
            dataTableDocExport.Columns.Add(new DocDim().GetNameColumnName(), typeof(string));
            
            dataTableDocDim.BeginLoadData();
            dataTableAudit.BeginLoadData();
            dataTableDocExport.BeginLoadData();
            long startTick = Environment.TickCount;
            int i = 0;
            while (sourceData.Read())
            {
                DateTime actionDateTime = _dbUtil.GetDateOrDef(sourceData["action_datetime"]);

                int dateKey = lookupDateKey.SetValue(actionDateTime).LookupInt();
                int timeKey = lookupTimeKey.SetValue(actionDateTime).LookupInt();
                int actionTypeKey = _dbUtil.GetIntOrDef(sourceData["action_type"]);

                // Any row not switched to Create below stays NoAction, which contributes bit 1 to
                // action_type.
                DocumentAction documentAction = DocumentAction.NoAction;

                int modKey, stationKey, userKey, machineKey, productKey;
                GetKeysForRecord(actionDateTime, sourceData, lookupDimKey, lookupProductDimKey,
                    out modKey, out stationKey, out userKey, out machineKey, out productKey);

                //
                // Document Dimension columns population to replicate InfoCap2_Staging
                //
                docDim = new DocDim();
                docDim.EtlJobKey = _etlJobKey;
                docDim.DocId = _dbUtil.GetStringOrDef(sourceData["doc_id"]);
                docDim.LastProcDateKey = dateKey;
                docDim.LastProcStationKey = stationKey;
                docDim.LastProcTimeKey = timeKey;
                docDim.LastProcUserKey = userKey;
                docDim.DtLastProcDatetime = actionDateTime;

                // The doc id alone is the dimension key, so all actions on one document fold into
                // one row.
                string DocumentKey = docDim.DocId;
                
                objAuditFact = new ObjectAuditFact();
                objAuditFact.EtlJobKey = _etlJobKey;
                objAuditFact.DateKey = dateKey;
                objAuditFact.TimeKey = timeKey;
                objAuditFact.UserKey = userKey;
                objAuditFact.MachineKey = machineKey;
                objAuditFact.ModKey = modKey;
                objAuditFact.StationKey = stationKey;
                objAuditFact.ObjectActionKey = actionTypeKey;
                objAuditFact.IsInteractive = _dbUtil.GetBoolOrDef(sourceData["is_interactive"]);
                objAuditFact.SequenceNum = _dbUtil.GetIntOrDef(sourceData["sequence_num"]);
                objAuditFact.Comments = _dbUtil.GetStringOrDef(sourceData["comments"]);

                // Only the cases below add anything beyond the shared docDim and audit fields;
                // other codes only record the audit row and the NoAction flag.
                switch (actionTypeKey)
                {
                    case 20001: // doc new/open
                    case 20005: // cpr new
                    case 20013: // cpr split new
                    case 20016: // cpr split
                        documentAction = DocumentAction.Create;
                        // Example: a create at 10:05 is stored first; a later create row at 10:00
                        // replaces the creation keys and the stored time, while one at 10:10
                        // leaves the creation fields unset on this docDim.
                        if (docCreateIdList.ContainsKey(DocumentKey))
                        {
                            DateTime existingCreationDateTime = docCreateIdList[DocumentKey]; 
                            if (actionDateTime < existingCreationDateTime) // doc were created in actual creation order
                            { 
                                docDim.CreateDateKey = dateKey;
                                docDim.CreateTimeKey = timeKey;
                                docDim.DtCreateDatetime = actionDateTime;
                                docDim.ProductKey = productKey;
                                docCreateIdList[DocumentKey] = actionDateTime;
                            }
                        }
                        else
                        {
                            // The first create seen for a doc always sets the creation fields and
                            // records its time.
                            docCreateIdList.Add(DocumentKey, actionDateTime);
                                docDim.CreateDateKey = dateKey;
                                docDim.CreateTimeKey = timeKey;
                                docDim.DtCreateDatetime = actionDateTime;
                                docDim.ProductKey = productKey;
                        }
                        break;
                    case 20004: // doc export
                        {
                            // The export connector value is used as both the module id and the
                            // module name with the export type, and the resulting key goes to both
                            // the audit row and the export fact.
                            int exportModKey =
                                lookupDimKey.SetValue(
                                    new ModDim
                                        {
                                            ModId = _dbUtil.GetStringOrDef(sourceData["export_connector"]),
                                            ModName = _dbUtil.GetStringOrDef(sourceData["export_connector"]),
                                            ModType = _dbUtil.MOD_TYPE_EXPORT,
                                            DtLastChange = actionDateTime,
                                            EtlJobKey = _etlJobKey,
                                            ProductKey = productKey
                                        }.ComposeKey(_dbProvider))
                                    .LookupInt();

                            objAuditFact.ExportModKey = exportModKey;

                            docExportFact = new DocExportFact();
                            // ExportDocId is always -1 here; the raw doc id is written to the doc
                            // name column of the same row.
                            docExportFact.ExportDocId = -1;
                            docExportFact.ExportModKey = exportModKey;
                            docExportFact.ExportStationKey = stationKey;
                            docExportFact.ExportTimeKey = timeKey;
                            docExportFact.ExportDateKey = dateKey;
                            docExportFact.EtlJobKey = _etlJobKey;
                            
                            DataRow drDocExport = docExportFact.MapNewDataRow(dataTableDocExport);
                            drDocExport[docDim.GetNameColumnName()] = docDim.DocId;
                        }
                        break;
                    case 20007: // cpr doc reject
                        // A reject resolves the reject note text to a key, and an un-reject sets
                        // the key to -1.
                        objAuditFact.RejectNoteKey =
                            lookupDimKey.SetValue(
                                new RejectNoteDim
                                    {
                                        RejectNote = _dbUtil.GetStringOrDef(sourceData["reject_note"]),
                                        EtlJobKey = _etlJobKey
                                    })
                            .LookupInt();
                        break;
                    case 20008: // cpr doc un-reject
                        objAuditFact.RejectNoteKey = -1;
                        break; 
                }

                if (updateList.ContainsKey(DocumentKey))
                {
                    // ds.Tables[0] is dataTableDocDim, the only table the DataSet holds.
                    DataRow dr = ds.Tables[0].Rows.Find(DocumentKey);
                    // Example: a document first added by a create row has action_type 4; a later
                    // export row (NoAction, 1) makes it 4 | 1 = 5.
                    dr["action_type"] = _dbUtil.GetIntOrDef(dr["action_type"]) | (int)documentAction;
                    docDim.MapUpdateDataRow(dr);
                }
                else
                {
                    ds.EnforceConstraints = false;

                    DataRow dr = docDim.MapNewDataRow(ds.Tables[0]);
                    dr["action_type"] = (int)documentAction;
                    dr["key"] = DocumentKey;
                    updateList.Add(DocumentKey,DocumentKey);

                    // Re-enabling EnforceConstraints after the insert makes ADO.NET check the
                    // constraints again and throw ConstraintException if the new row breaks one.
                    ds.EnforceConstraints = true;
                }

                // use it to bulk copy in rest of warehouse
                DataRow r = objAuditFact.MapNewDataRow(dataTableAudit);
                // Every source row adds one audit row, whether or not the document was seen
                // before.
                r[batchDim.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
                r[docDim.GetNameColumnName()] = docDim.DocId;
               
                // The pre-increment makes the progress log fire at 10000, 20000 and so on.
                if (++i % 10000 == 0)
                {
                    _logger.LogInfo(GetType(), "Transformed {0} records ... ", i.ToString());
                }
            }

            // The tables are completed only after the reader is exhausted, and AcceptChanges runs
            // on each before EndLoadData.
            dataTableDocDim.AcceptChanges(true);
            dataTableAudit.AcceptChanges(true);
            dataTableDocExport.AcceptChanges(true);
            dataTableDocDim.EndLoadData();
            dataTableAudit.EndLoadData();
            dataTableDocExport.EndLoadData();

            // as we are putting one row back for update, BulkDataLoader will not complain about duplicates
            dataTableDocDim.PrimaryKey = null; 
            // Dropping the key column leaves result[0] with the DocDim schema plus action_type and
            // session_type.
            dataTableDocDim.Columns.Remove("key");

            // Removing the table from the local DataSet lets the caller place it in another, since
            // a DataTable can belong to only one DataSet.
            ds.Tables.Remove(dataTableDocDim);

            // Elapsed milliseconds divided by 1000 as an integer, so 2500 ms logs as 2 seconds.
            _logger.LogInfo(GetType(), "Time " + 
                (Environment.TickCount - startTick)/1000L + " seconds, Total transformed records = " + i);
        }

        #endregion
 
        #region Instance Methods

        /// <summary>
        /// Product is resolved first so the module's ProductKey is known; module, station and user
        /// pass through ComposeKey before lookup.
        /// </summary>
        private void GetKeysForRecord(DateTime actionDateTime, IDataReader sourceData, 
            LookupOrInsertDimKey dimLookupIns, LookupProductDimKey lookupDimKey,
            out int moduleKey, out int stationKey, out int userKey, out int machineKey, out int productKey)
        {
            // The machine key comes from the machine name alone, without ComposeKey.
            machineKey =
                dimLookupIns.SetValue(
                     new MachineDim
                         {
                             MachineName = _dbUtil.GetStringOrDef(sourceData["session_machine_name"]),
                             EtlJobKey = _etlJobKey
                         })
                .LookupInt();

            // The product key comes from the integer session product id through its own lookup.
            productKey = lookupDimKey.SetValue(
                            _dbUtil.GetIntOrDef(sourceData["session_product_id"]))
                        .LookupInt();

            // Session modules are always given the standard type here; export modules are resolved
            // separately in the 20004 case.
            moduleKey =
                dimLookupIns.SetValue(
                     new ModDim
                         {
                             ModId = _dbUtil.GetStringOrDef(sourceData["session_module_id"]),
                             ModName = _dbUtil.GetStringOrDef(sourceData["session_module"]),
                             ModType = _dbUtil.MOD_TYPE_STANDARD,
                             DtLastChange = actionDateTime,
                             EtlJobKey = _etlJobKey,
                             ProductKey = productKey
                         }.ComposeKey(_dbProvider))
                .LookupInt();
           
            // The station is identified by site id, site name and station id taken from the
            // session columns.
            stationKey =
                dimLookupIns.SetValue(
                     new StationDim
                         {
                             SiteId = _dbUtil.GetKeyOrDef(sourceData["session_site_id"]),
                             SiteName = _dbUtil.GetStringOrDef(sourceData["session_site_name"]),
                             StationName = _dbUtil.GetStringOrDef(sourceData["session_station_id"]),
                             DtLastChange = actionDateTime,
                             EtlJobKey = _etlJobKey
                         }.ComposeKey(_dbProvider))
                .LookupInt();

            // The user type is read as an integer together with the logon and full names.
            userKey =
                dimLookupIns.SetValue(
                     new UserDim
                         {
                             UserLogonName = _dbUtil.GetStringOrDef(sourceData["session_kc_user"]),
                             UserFullname = _dbUtil.GetStringOrDef(sourceData["session_kc_user_fullname"]),
                             DtLastChange = actionDateTime,
                             EtlJobKey = _etlJobKey,
                             UserType = _dbUtil.GetIntOrDef(sourceData["session_user_type"])
                         }.ComposeKey(_dbProvider))
                .LookupInt();
        }

        #endregion
    }
}
