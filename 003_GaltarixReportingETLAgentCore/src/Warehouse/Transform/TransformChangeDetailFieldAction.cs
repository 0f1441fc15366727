/*
 * Turns a stream of change-detail records into three in-memory tables: one row per document in
 * result[0], one audit row per record in result[2], and one export row in result[1] for each
 * record with action type 20004. Each record first has its date and time keys and its machine,
 * product, module, station and user keys resolved through lookup objects that are shared for the
 * whole run. The doc table carries a temporary "key" primary key so a later record for the same
 * doc id updates the existing row instead of adding a new one. After the loop the tables are
 * finalised and the helper key column and DataSet are removed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
using Galtarix.Reporting.ETLAgent.Core.Util;
using System.Collections;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
    class TransformChangeDetailFieldAction : ITransformDataTask2
    {
        IDBMSProvider _dbProvider;
        /// <summary>
        /// Stays -1 until the constructor runs; after that it is stamped onto every dimension
        /// lookup value and fact row built here.
        /// </summary>
        int _etlJobKey = -1;
        DBDataUtil _dbUtil = new DBDataUtil();
        ILogger _logger = LogRegistry.LoggerInstance;

        public TransformChangeDetailFieldAction(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            LookupDateKey lookupDateKey = new LookupDateKey();
            LookupTimeKey lookupTimeKey = new LookupTimeKey();
            // Created once per Transform call and reused for every record, both by
            // GetKeysForRecord and by the export-module and reject-note lookups in the switch
            // below.
            LookupOrInsertDimKey dimLookupIns = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);
            LookupProductDimKey lookupDimKey = new LookupProductDimKey();

            DocDim dimDoc = new DocDim();
            // The caller's result array must hold at least three tables: index 0 gets the doc
            // dimension schema, index 1 the export fact schema and index 2 the audit fact schema.
            dimDoc.CreateTableSchema(result[0]);
            DataTableEx tblDimDoc = result[0];
            tblDimDoc.Columns.Add("action_type", typeof(Int32));
            tblDimDoc.Columns.Add("session_type", typeof(Int32));
            tblDimDoc.Columns.Add("key", typeof(String));
            // The "key" column holds the doc id and becomes the primary key, so Rows.Find(sDocId)
            // can locate a document's row. It is dropped again after the loop.
            tblDimDoc.PrimaryKey = new DataColumn[] { tblDimDoc.Columns["key"] };

            // This DataSet exists only so EnforceConstraints can be switched around row inserts.
            // The table is removed from it at the end.
            DataSet tblDimDocDataSet = new DataSet();
            tblDimDocDataSet.Tables.Add(tblDimDoc);

            // Serves as a set of doc ids that already have a row in tblDimDoc. Only the keys are
            // used.
            IDictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
            // Holds, per doc id, the latest action datetime seen among action types 20001, 20005,
            // 20013 and 20016.
            IDictionary<string, DateTime> createDatetimeDictionary = new System.Collections.Generic.Dictionary<string, DateTime>();

            BatchDim dimBatchNameCol = new BatchDim();

            ObjectAuditFact factBatchRowAudit = new ObjectAuditFact();
            factBatchRowAudit.CreateTableSchema(result[2]);
            DataTableEx tblObjAudit = result[2];
            // The audit rows get two extra string columns, named by the doc and batch dimensions.
            // Each record fills them with its doc id and its session_kc_batch_id.
            tblObjAudit.Columns.Add(dimDoc.GetNameColumnName(), typeof(String));
            tblObjAudit.Columns.Add(dimBatchNameCol.GetNameColumnName(), typeof(String));

            DocExportFact factDocExport = new DocExportFact();
            factDocExport.CreateTableSchema(result[1]);
            DataTableEx tblDocExport = result[1];
            tblDocExport.Columns.Add(dimDoc.GetNameColumnName(), typeof(String));

            // All three tables stay in load mode for the whole loop and leave it together after
            // AcceptChanges.
            tblDimDoc.BeginLoadData();
            tblObjAudit.BeginLoadData();
            tblDocExport.BeginLoadData();

            // records count
            long watch = Environment.TickCount;
            int iTrans = 0;

            while (sourceData.Read())
            {
                DateTime dtActionDatetime = _dbUtil.GetDateOrDef(sourceData["action_datetime"]);
                int nDateKey = lookupDateKey.SetValue(dtActionDatetime).LookupInt();
                int nTimeKey = lookupTimeKey.SetValue(dtActionDatetime).LookupInt();

                int nActionType = _dbUtil.GetIntOrDef(sourceData["action_type"]);

                int nModKey, nStationKey, nUserKey, nMachineKey, nProductKey;
                // The machine, product, module, station and user keys depend only on the current
                // reader row and its action datetime.
                GetKeysForRecord(dtActionDatetime, sourceData, dimLookupIns, lookupDimKey,
                                    out nModKey, out nStationKey, out nUserKey, out nMachineKey, out nProductKey);
                
                // A new DocDim is built for every record, so its last-processed date, time,
                // station and user always come from the current record.
                dimDoc = new DocDim();
                dimDoc.EtlJobKey = _etlJobKey;
                dimDoc.DocId = _dbUtil.GetStringOrDef(sourceData["doc_id"]);
                dimDoc.LastProcDateKey = nDateKey;
                dimDoc.LastProcStationKey = nStationKey;
                dimDoc.LastProcTimeKey = nTimeKey;
                dimDoc.LastProcUserKey = nUserKey;
                dimDoc.DtLastProcDatetime = dtActionDatetime;

                string sDocId = dimDoc.DocId;

                // The instance created above was only used for the schema. Each record gets a
                // fresh fact object, so fields set in one switch branch do not carry over to the
                // next record.
                factBatchRowAudit = new ObjectAuditFact();
                factBatchRowAudit.EtlJobKey = _etlJobKey;
                factBatchRowAudit.DateKey = nDateKey;
                factBatchRowAudit.TimeKey = nTimeKey;
                factBatchRowAudit.UserKey = nUserKey;
                factBatchRowAudit.MachineKey = nMachineKey;
                factBatchRowAudit.ModKey = nModKey;
                factBatchRowAudit.StationKey = nStationKey;
                factBatchRowAudit.ObjectActionKey = nActionType;
                factBatchRowAudit.IsInteractive = _dbUtil.GetBoolOrDef(sourceData["is_interactive"]);
                factBatchRowAudit.SequenceNum = _dbUtil.GetIntOrDef(sourceData["sequence_num"]);
                factBatchRowAudit.Comments = _dbUtil.GetStringOrDef(sourceData["comments"]);

                switch (nActionType)
                {
                    case 20001:
                    case 20005:
                    case 20013:
                    case 20016:
                        // For example, doc A at 10:00 is stored and its create keys are set. A
                        // later record for A at 09:00 leaves the stored 10:00 and leaves the
                        // create fields unset on this record's DocDim. A record at 11:00 replaces
                        // the stored value and sets the create fields again.
                        if (createDatetimeDictionary.ContainsKey(sDocId))
                        {
                            DateTime dtStored = createDatetimeDictionary[sDocId];
                            if (dtStored < dtActionDatetime)
                            {
                                dimDoc.CreateDateKey = nDateKey;
                                dimDoc.CreateTimeKey = nTimeKey;
                                dimDoc.DtCreateDatetime = dtActionDatetime;
                                createDatetimeDictionary[sDocId] = dtActionDatetime;
                            }
                        }
                        else
                        {
                            createDatetimeDictionary.Add(sDocId, dtActionDatetime);
                            dimDoc.CreateDateKey = nDateKey;
                            dimDoc.CreateTimeKey = nTimeKey;
                            dimDoc.DtCreateDatetime = dtActionDatetime;
                        }
                        break;

                    case 20004:
                        // The export module is resolved like the session module, but it is typed
                        // MOD_TYPE_EXPORT, it takes export_connector as both id and name, and it
                        // keeps the session's product key.
                        int nExportModKey = dimLookupIns.SetValue(new ModDim()
                                            {
                                                ModId = _dbUtil.GetStringOrDef(sourceData["export_connector"]),
                                                ModName = _dbUtil.GetStringOrDef(sourceData["export_connector"]),
                                                ModType = _dbUtil.MOD_TYPE_EXPORT,
                                                DtLastChange = dtActionDatetime,
                                                EtlJobKey = _etlJobKey,
                                                ProductKey = nProductKey
                                            }.ComposeKey(_dbProvider)).LookupInt();

                        factBatchRowAudit.ExportModKey = nExportModKey;
                        
                        // ExportDocId is fixed at -1. The document is instead identified through
                        // the doc name column, which is filled with the doc id.
                        factDocExport = new DocExportFact();
                        factDocExport.ExportDocId = -1;
                        factDocExport.ExportModKey = nExportModKey;
                        factDocExport.ExportStationKey = nStationKey;
                        factDocExport.ExportTimeKey = nTimeKey;
                        factDocExport.ExportDateKey = nDateKey;
                        factDocExport.EtlJobKey = _etlJobKey;

                        DataRow factDocExportNewRow = factDocExport.MapNewDataRow(tblDocExport);
                        factDocExportNewRow[dimDoc.GetNameColumnName()] = dimDoc.DocId;

                        break;
                    case 20007:
                        // The reject note text is passed to SetValue as the RejectNoteDim itself,
                        // without a ComposeKey call, and the returned key goes onto the audit row.
                        int nRejectNoteKey = dimLookupIns.SetValue(new RejectNoteDim()
                        {
                            RejectNote = _dbUtil.GetStringOrDef(sourceData["reject_note"]),
                            EtlJobKey = _etlJobKey
                        }).LookupInt();

                        factBatchRowAudit.RejectNoteKey = nRejectNoteKey;
                        break;
                    case 20008:
                        // For action type 20008 the reject note key is set to -1. Other action
                        // types leave it as the fact object sets it.
                        factBatchRowAudit.RejectNoteKey = -1;
                        break;
                }

                // A doc id already seen means a row exists. Find uses the "key" primary key to
                // fetch it, and the current DocDim values are written over it.
                if (dictionary.ContainsKey(sDocId))
                {
                    DataRow rowExist = tblDimDoc.Rows.Find(sDocId);
                    // The value read from action_type is written back, so the row keeps the action
                    // type of the first record seen for this doc.
                    rowExist["action_type"] = _dbUtil.GetIntOrDef(rowExist["action_type"]);
                    dimDoc.MapUpdateDataRow(rowExist);
                }
                else
                {
                    // Constraints are off while the row is created, because its primary key column
                    // is filled only after MapNewDataRow returns. Setting EnforceConstraints back
                    // to true re-checks the DataSet's constraints.
                    tblDimDocDataSet.EnforceConstraints = false;
                    DataRow newRow = dimDoc.MapNewDataRow(tblDimDoc);
                    newRow["action_type"] = nActionType;
                    newRow["key"] = sDocId;
                    dictionary.Add(sDocId, sDocId);
                    tblDimDocDataSet.EnforceConstraints = true;
                }

                // Every record yields exactly one audit row, whichever switch branch ran.
                DataRow factNewRow = factBatchRowAudit.MapNewDataRow(tblObjAudit);
                factNewRow[dimBatchNameCol.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]); // need to set batch_name column
                factNewRow[dimDoc.GetNameColumnName()] = dimDoc.DocId;
                
                // Logs progress once for every 10000 records transformed.
                if (++iTrans % 10000 == 0)
                {
                    _logger.LogInfo(GetType(), "Transformed {0} records ... ", iTrans.ToString());
                }
            }

            // Finalisation runs in the same order for all three tables: accept changes, then end
            // load mode.
            tblDimDoc.AcceptChanges(true);
            tblObjAudit.AcceptChanges(true);
            tblDocExport.AcceptChanges(true);

            tblDimDoc.EndLoadData();
            tblObjAudit.EndLoadData();
            tblDocExport.EndLoadData();

            // The primary key must be cleared before its column can be removed. Removing the table
            // from the helper DataSet lets the caller add it to another DataSet, because a table
            // can belong to only one.
            tblDimDoc.PrimaryKey = null;
            tblDimDoc.Columns.Remove("key");
            tblDimDocDataSet.Tables.Remove(tblDimDoc);

            // The elapsed time uses integer division, so 12,345 ticks of Environment.TickCount
            // (milliseconds) is logged as 12 seconds.
            _logger.LogInfo(GetType(), "Time " + ((Environment.TickCount - watch) / 1000).ToString() + " seconds, Total transformed records = " + iTrans);
        }

        /// <summary>
        /// Resolves the session dimension keys for the current reader row. Product is resolved
        /// before module because the ModDim value needs productKey.
        /// </summary>
        private void GetKeysForRecord(DateTime actionDateTime, IDataReader sourceData,
                                      LookupOrInsertDimKey dimLookupIns, LookupProductDimKey lookupDimKey,
                                      out int moduleKey, out int stationKey,
                                      out int userKey, out int machineKey, out int productKey)
        {
            machineKey = dimLookupIns.SetValue(new MachineDim()
            {
                MachineName = _dbUtil.GetStringOrDef(sourceData["session_machine_name"]),
                EtlJobKey = _etlJobKey
            }).LookupInt();

            productKey = lookupDimKey.SetValue(_dbUtil.GetIntOrDef(sourceData["session_product_id"])).LookupInt();

            moduleKey = dimLookupIns.SetValue(new ModDim()
                        {
                            ModId = _dbUtil.GetStringOrDef(sourceData["session_module_id"]),
                            ModName = _dbUtil.GetStringOrDef(sourceData["session_module"]),
                            ModType = _dbUtil.MOD_TYPE_STANDARD,
                            DtLastChange = actionDateTime,
                            EtlJobKey = _etlJobKey,
                            ProductKey = productKey
                        }.ComposeKey(_dbProvider)).LookupInt();

            // The site id is read with GetKeyOrDef, while the station name is taken from the
            // session_station_id column.
            stationKey = dimLookupIns.SetValue(new StationDim()
                        {
                            SiteId = _dbUtil.GetKeyOrDef(sourceData["session_site_id"]),
                            SiteName = _dbUtil.GetStringOrDef(sourceData["session_site_name"]),
                            StationName = _dbUtil.GetStringOrDef(sourceData["session_station_id"]),
                            DtLastChange = actionDateTime,
                            EtlJobKey = _etlJobKey
                        }.ComposeKey(_dbProvider)).LookupInt();

            userKey = dimLookupIns.SetValue(new UserDim()
                        {
                            UserLogonName = _dbUtil.GetStringOrDef(sourceData["session_kc_user"]),
                            UserFullname = _dbUtil.GetStringOrDef(sourceData["session_kc_user_fullname"]),
                            DtLastChange = actionDateTime,
                            EtlJobKey = _etlJobKey,
                            UserType = _dbUtil.GetIntOrDef(sourceData["session_user_type"])
                        }.ComposeKey(_dbProvider)).LookupInt();
        }
    }
}
