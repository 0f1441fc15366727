/*
 * Builds one object audit fact row in result[2] for every source record read. For each record,
 * date and time keys come from the action datetime, and the machine, product, module, station and
 * user keys come from GetKeysForRecord. The batch, doc and page keys are fixed at -1 because these
 * records carry no such objects. After the loop the table's changes are accepted, load mode ends,
 * and the elapsed time and record count are logged.
 */
using System;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
    class TransformChangeDetailGenAction : ITransformDataTask2
    {
        IDBMSProvider _dbProvider;
        int _etlJobKey = -1;
        DBDataUtil _dbUtil = new DBDataUtil();
        ILogger _logger = LogRegistry.LoggerInstance;

        public TransformChangeDetailGenAction(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            LookupDateKey lookupDateKey = new LookupDateKey();
            LookupTimeKey lookupTimeKey = new LookupTimeKey();
            // Shared by all records for machine, module, station and user key resolution.
            LookupOrInsertDimKey dimLookupIns = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);

            ObjectAuditFact factBatchRowAudit = new ObjectAuditFact();
            // The audit schema goes on result[2], and the table returned by CreateTableSchema is
            // the one rows are added to. Result entries 0 and 1 are not touched here.
            DataTable tblObjAudit = factBatchRowAudit.CreateTableSchema(result[2]);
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
                // A new LookupProductDimKey is created for every record, unlike the other lookups,
                // which are created once before the loop.
                GetKeysForRecord(dtActionDatetime, sourceData, dimLookupIns, new LookupProductDimKey(),
                                    out nModKey, out nStationKey, out nUserKey, out nMachineKey, out nProductKey);

                factBatchRowAudit = new ObjectAuditFact();

                // These rows are not tied to a batch, doc or page, so all three keys are set to
                // -1.
                factBatchRowAudit.BatchKey = -1;
                factBatchRowAudit.DocKey = -1;
                factBatchRowAudit.PageKey = -1;

                factBatchRowAudit.EtlJobKey = _etlJobKey;
                factBatchRowAudit.DateKey = nDateKey;
                factBatchRowAudit.MachineKey = nMachineKey;
                factBatchRowAudit.ModKey = nModKey;
                factBatchRowAudit.StationKey = nStationKey;
                factBatchRowAudit.UserKey = nUserKey;

                factBatchRowAudit.TimeKey = nTimeKey;
                factBatchRowAudit.ObjectActionKey = nActionType;
                factBatchRowAudit.IsInteractive = _dbUtil.GetBoolOrDef(sourceData["is_interactive"]);
                factBatchRowAudit.SequenceNum = _dbUtil.GetIntOrDef(sourceData["sequence_num"]);
                factBatchRowAudit.Comments = _dbUtil.GetStringOrDef(sourceData["comments"]);
                
                // Exactly one audit row is added per record. No extra name columns are filled
                // here.
                DataRow factNewRow = factBatchRowAudit.MapNewDataRow(tblObjAudit);

                // Logs progress once for every 10000 records transformed.
                if (++iTrans % 10000 == 0)
                {
                    _logger.LogInfo(GetType(), "Transformed {0} records ... ", iTrans.ToString());
                }
            }

            // This table calls the parameterless AcceptChanges, then leaves load mode.
            tblObjAudit.AcceptChanges();
            tblObjAudit.EndLoadData();

            // The elapsed milliseconds are divided by 1000 with integer division, so 61,500 ms is
            // logged as 61 seconds.
            _logger.LogInfo(GetType(), "Time " + ((Environment.TickCount - watch) / 1000).ToString() + " seconds, Total transformed records = " + iTrans);
        }

        /// <summary>
        /// Resolves the session dimension keys for the current reader row. The product key is
        /// resolved before the module key because ModDim needs ProductKey.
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

            // The site id uses GetKeyOrDef, while the site and station names are read as strings.
            stationKey = dimLookupIns.SetValue(new StationDim()
            {
                SiteId = _dbUtil.GetKeyOrDef(sourceData["session_site_id"]),
                SiteName = _dbUtil.GetStringOrDef(sourceData["session_site_name"]),
                StationName = _dbUtil.GetStringOrDef(sourceData["session_station_id"]),
                DtLastChange = actionDateTime,
                EtlJobKey = _etlJobKey
            }.ComposeKey(_dbProvider)).LookupInt();

            // The user lookup also carries the session user type, read as an int with its default
            // applied.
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
