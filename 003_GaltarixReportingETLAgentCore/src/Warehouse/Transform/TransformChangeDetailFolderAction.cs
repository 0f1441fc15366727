/*
 * Turns change-detail records into audit fact rows in result[0], one row per record read. For each
 * record, date and time keys come from the action datetime, and the machine, product, module,
 * station and user keys come from GetKeysForRecord through lookup objects shared across the run.
 * The audit table gets an extra batch name column, filled from session_kc_batch_id. After the loop
 * the table's changes are accepted and load mode ends, and the elapsed time and record count are
 * logged.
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
    class TransformChangeDetailFolderAction : ITransformDataTask2
    {
        IDBMSProvider _dbProvider;
        int _etlJobKey = -1;
        DBDataUtil _dbUtil = new DBDataUtil();
        ILogger _logger = LogRegistry.LoggerInstance;

        public TransformChangeDetailFolderAction(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            LookupDateKey lookupDateKey = new LookupDateKey();
            LookupTimeKey lookupTimeKey = new LookupTimeKey();
            // One instance serves every record. It resolves the machine, module, station and user
            // keys in GetKeysForRecord.
            LookupOrInsertDimKey dimLookupIns = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);
            LookupProductDimKey lookupDimKey = new LookupProductDimKey();

            BatchDim dimBatchNameCol = new BatchDim();

            IDictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
            IDictionary<string, DateTime> createDatetimeDictionary = new System.Collections.Generic.Dictionary<string, DateTime>();

            ObjectAuditFact factBatchRowAudit = new ObjectAuditFact();
            // Only result[0] is used here. It receives the audit fact schema plus one string
            // column named by the batch dimension.
            factBatchRowAudit.CreateTableSchema(result[0]);
            DataTableEx tblObjAudit = result[0];
            tblObjAudit.Columns.Add(dimBatchNameCol.GetNameColumnName(), typeof(String));

            // The table stays in load mode until the loop ends and AcceptChanges has run.
            tblObjAudit.BeginLoadData();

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
                // The product key is used only inside GetKeysForRecord, to build the module lookup
                // value.
                GetKeysForRecord(dtActionDatetime, sourceData, dimLookupIns, lookupDimKey,
                                    out nModKey, out nStationKey, out nUserKey, out nMachineKey, out nProductKey);


                // A fresh fact object per record keeps values from one record from leaking into
                // the next row.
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

                // Each record adds exactly one audit row. The batch name is set on that row
                // directly, after MapNewDataRow.
                DataRow factNewRow = factBatchRowAudit.MapNewDataRow(tblObjAudit);
                factNewRow[dimBatchNameCol.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]); // need to set batch_name column

                // Logs progress once for every 10000 records transformed.
                if (++iTrans % 10000 == 0)
                {
                    _logger.LogInfo(GetType(), "Transformed {0} records ... ", iTrans.ToString());
                }
            }

            // AcceptChanges runs before EndLoadData, in the same order as the other transforms in
            // this folder.
            tblObjAudit.AcceptChanges(true);

            tblObjAudit.EndLoadData();

            // The duration is whole seconds from integer division of elapsed milliseconds. For
            // example, 2,999 ms is logged as 2.
            _logger.LogInfo(GetType(), "Time " + ((Environment.TickCount - watch) / 1000).ToString() + " seconds, Total transformed records = " + iTrans);
        }

        /// <summary>
        /// Resolves the session dimension keys in a fixed order. The product key must come before
        /// the module key because ModDim carries ProductKey.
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

            // The site id is read with GetKeyOrDef rather than as a string, and the station name
            // comes from session_station_id.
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
