/*
 * Turns batch action audit rows into two outputs: one audit fact row per source row in result[2],
 * and one batch dimension row per batch id in result[0]. For each row, the action time gives date
 * and time keys, and GetKeysForRecord resolves the machine, product, module, station and user
 * keys; these keys fill both a BatchDim and an ObjectAuditFact. The action type code decides
 * whether creation, deletion or export fields are also set on the batch. A dictionary of batch ids
 * seen so far decides whether the batch row is added or located with Rows.Find and updated through
 * MapUpdateDataRow.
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
    internal class TransformChangeDetailBatchAction : ITransformDataTask2
    {
        #region Instance Variables

        /// <summary>
        /// Starts at -1 but is replaced by the only constructor; every dimension and fact built
        /// here is stamped with it.
        /// </summary>
        private int _etlJobKey = -1;
        /// <summary>
        /// Used for every typed read of a reader column in this class.
        /// </summary>
        private DBDataUtil _dbUtil = new DBDataUtil();
        private ILogger _logger = LogRegistry.LoggerInstance;
        private IDBMSProvider _dbProvider;

        #endregion

        #region Constructors

        public TransformChangeDetailBatchAction(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        #endregion

        #region ITransformDataTask2 Members
        
        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            // Keyed by batch id; a key being present means the batch already has a row in
            // dataTableBatchDim, which later rows update.
            IDictionary<string, string> updateList = new Dictionary<string, string>();

            // expected attributes in batch dimension api
            BatchDim batchDim = new BatchDim();
            batchDim.CreateTableSchema(result[0]);

            DataTableEx dataTableBatchDim = result[0];
            // Rows.Find searches this primary key on the batch name column when a batch id
            // repeats; the key is still set when the method returns.
            dataTableBatchDim.PrimaryKey = new DataColumn[] { dataTableBatchDim.Columns[batchDim.GetNameColumnName()] };

            ObjectAuditFact objAuditFact = new ObjectAuditFact();
            objAuditFact.CreateTableSchema(result[2]);

            DataTableEx dataTableAudit = result[2];
            // Adds the batch name column so each audit row can carry the raw batch id next to its
            // resolved keys.
            dataTableAudit.Columns.Add(new BatchDim().GetNameColumnName(), typeof(string));

            dataTableBatchDim.BeginLoadData();
            dataTableAudit.BeginLoadData();
            long startTick = Environment.TickCount;
            int i = 0;
            while (sourceData.Read())
            {
                // The lookups are created anew for every source row, so no instance state on them
                // carries from one row to the next.
                LookupDateKey lookupDateKey = new LookupDateKey();
                LookupTimeKey lookupTimeKey = new LookupTimeKey();
                LookupOrInsertDimKey lookupDimKey = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);
                LookupProductDimKey lookupProductDimKey = new LookupProductDimKey();

                DateTime actionDateTime = _dbUtil.GetDateOrDef(sourceData["action_datetime"]);

                int dateKey = lookupDateKey.SetValue(actionDateTime).LookupInt();
                int timeKey = lookupTimeKey.SetValue(actionDateTime).LookupInt();
                // The raw action type serves both as the audit row's action key and as the code
                // tested below.
                int actionTypeKey = _dbUtil.GetIntOrDef(sourceData["action_type"]);

                int modKey, stationKey, userKey, machineKey, productKey;
                GetKeysForRecord(actionDateTime, sourceData, lookupDimKey, lookupProductDimKey,
                                out modKey, out stationKey, out userKey, out machineKey, out productKey);

                //
                // Batch Dimension columns population to replicate InfoCap2_Staging
                //
                batchDim = new BatchDim();
                batchDim.EtlJobKey = _etlJobKey;

                // The batch class is resolved through the same lookup as the other dimensions and
                // uses productKey from GetKeysForRecord, so that call has to run first.
                batchDim.BatchClassKey = lookupDimKey.SetValue(new BatchClassDim
                                                                   {
                                                                       BatchClass = _dbUtil.GetStringOrDef(sourceData["session_batch_class"]),
                                                                       BatchClassDescr = _dbUtil.GetStringOrDef(sourceData["session_batch_class_descr"]),
                                                                       DtLastChange = actionDateTime,
                                                                       EtlJobKey = _etlJobKey,
                                                                       ProductKey = productKey
                                                                   }).LookupInt();

                batchDim.BatchDescr = _dbUtil.GetStringOrDef(sourceData["session_batch_descr"]);
                batchDim.BatchId = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
                batchDim.BatchName = _dbUtil.GetStringOrDef(sourceData["session_batch_name"]);
                batchDim.BatchPriority =  _dbUtil.GetIntOrDef(sourceData["session_batch_priority"]);
                batchDim.ProductKey = productKey;
                batchDim.LastProcDateKey = dateKey;
                batchDim.LastProcTimeKey = timeKey;
                batchDim.LastProcStationKey = stationKey;
                batchDim.LastProcModKey = modKey;
                batchDim.LastProcUserKey = userKey;
                
                //
                // Audit Fact columns population to replicate InfoCap2_Staging
                //
                objAuditFact = new ObjectAuditFact();
                objAuditFact.EtlJobKey = _etlJobKey;
                objAuditFact.DateKey = dateKey;
                objAuditFact.TimeKey = timeKey;
                objAuditFact.UserKey = userKey;
                objAuditFact.StationKey = stationKey;
                objAuditFact.ModKey = modKey;
                objAuditFact.MachineKey = machineKey;
                objAuditFact.ObjectActionKey = actionTypeKey;
                objAuditFact.IsInteractive = _dbUtil.GetBoolOrDef(sourceData["is_interactive"]);
                objAuditFact.SequenceNum = _dbUtil.GetIntOrDef(sourceData["sequence_num"]);
                objAuditFact.Comments = _dbUtil.GetStringOrDef(sourceData["comments"]);

                // Only these three codes add lifecycle fields. For example, a 30002 row sets the
                // delete keys and IsDeleted, while any other code leaves the create, delete and
                // export fields unset on this fresh BatchDim.
                if (actionTypeKey == 30001) // batch new
                {
                    batchDim.CreateDateKey = dateKey;
                    batchDim.CreateTimeKey = timeKey;
                    batchDim.CreateUserKey = userKey;
                    batchDim.CreateStationKey = stationKey;
                }
                else if (actionTypeKey == 30002) // batch delete
                {
                    batchDim.DeleteDateKey = dateKey;
                    batchDim.DeleteTimeKey = timeKey;
                    batchDim.IsDeleted = true;
                }
                else if (actionTypeKey == 30007) // batch export
                {
                    batchDim.ExportDateKey = dateKey;
                    batchDim.ExportTimeKey = timeKey;
                    batchDim.IsExported = true;
                }

                // use it to bulk copy in rest of warehouse
                DataRow r = objAuditFact.MapNewDataRow(dataTableAudit);
                // Every source row adds an audit row, even when its batch id was seen before.
                r["batch_id"] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);

                // The first row for a batch id adds a dimension row; later rows look it up by
                // primary key, so a match depends on that column holding the same value as
                // BatchId.
                if (!updateList.ContainsKey(batchDim.BatchId))
                {
                    DataRow dr = batchDim.MapNewDataRow(dataTableBatchDim);
                    dr["batch_id"] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
                    updateList.Add(batchDim.BatchId, batchDim.BatchId);
                }
                else
                {
                    // For a repeated batch id, the BatchDim built from this row is applied to the
                    // existing row through MapUpdateDataRow instead of being added.
                    DataRow dataRow = dataTableBatchDim.Rows.Find(batchDim.BatchId);
                    batchDim.MapUpdateDataRow(dataRow);
                }

                // The pre-increment makes the progress log fire at 10000, 20000 and so on.
                if (++i % 10000 == 0)
                {
                    _logger.LogInfo(GetType(), "Transformed {0} records ... ", i.ToString());
                }
            }

            // Both tables are completed only after the reader is exhausted; no rows are handed on
            // during the loop.
            dataTableBatchDim.AcceptChanges(true);
            dataTableAudit.AcceptChanges(true);
            dataTableBatchDim.EndLoadData();
            dataTableAudit.EndLoadData();

            // Elapsed milliseconds divided by 1000 as an integer, so 2500 ms logs as 2 seconds.
            _logger.LogInfo(GetType(), "Time " + 
                (Environment.TickCount - startTick)/1000L + " seconds, Total transformed records = " + i);
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Resolves the five per-row keys; productKey is looked up before moduleKey because the
        /// ModDim carries it.
        /// </summary>
        private void GetKeysForRecord(DateTime actionDateTime, IDataReader sourceData, 
            LookupOrInsertDimKey dimLookupIns, LookupProductDimKey dimLookup,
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

            // Product uses its own lookup, keyed by the integer session product id, instead of the
            // lookup-or-insert object.
            productKey =
                dimLookup.SetValue(
                     _dbUtil.GetIntOrDef(sourceData["session_product_id"]))
                .LookupInt();

            // Module, station and user dimensions go through ComposeKey with the provider before
            // lookup, and the module is always given the standard type here.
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

            // The user type is read as an integer from the session row along with the logon and
            // full names.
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
