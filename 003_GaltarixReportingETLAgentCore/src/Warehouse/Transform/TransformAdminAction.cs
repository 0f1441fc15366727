using System;
using System.Data;
using Galtarix.Reporting.Common;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
    internal class TransformAdminAction : ITransformDataTask2
    {
        #region Private Members

        /// <summary>
        /// The database provider instance
        /// </summary>
        private IDBMSProvider _dbProvider;

        /// <summary>
        /// etl_job_key value
        /// </summary>
        private int _etlJobKey = -1;

        /// <summary>
        /// Instance of DBDataUtil
        /// </summary>
        private DBDataUtil _dbUtil = new DBDataUtil();

        /// <summary>
        /// Instance of Logger
        /// </summary>
        private ILogger _logger = LogRegistry.LoggerInstance;

        #endregion

        #region ITransformDataTask2 Members

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dbProvider">The database provider instance</param>
        /// <param name="etlJobKey">etl_job_key value</param>
        public TransformAdminAction(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        /// <summary>
        /// Implementation for ITransformDataTask2
        /// It wraps up the data received into the ETL job structures and loads it into the database
        /// </summary>
        /// <param name="sourceData">Source data for the current batch job</param>
        /// <param name="result">The result dataset collection</param>
        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            DateTime datetime;

            long start = Environment.TickCount;
            int numProcessed = 0;

            AdminAuditFact adminAuditFact = new AdminAuditFact();
            adminAuditFact.CreateTableSchema(result[(int)CORE_ETL_OUTPUT.ADMIN_AUDIT_FACT]);
            DataTableEx dtAdminAction = result[(int)CORE_ETL_OUTPUT.ADMIN_AUDIT_FACT];
            LookupDateKey lookupDateKey = new LookupDateKey();
            LookupTimeKey lookupTimeKey = new LookupTimeKey();

            // One lookup instance is reused for every dimension; SetValue swaps in a new dimension
            // object before each LookupInt.
            LookupOrInsertDimKey _dim = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);

            LookupProductDimKey lookupProductDim = new LookupProductDimKey();

            // Load mode suspends index and constraint checks while rows are added; EndLoadData
            // restores them after the loop.
            dtAdminAction.BeginLoadData();
            while (sourceData.Read())
            {
                //reset adminAuditFact values
                //no point in clearing md5 ids, as md5ids work on primary key basis, so all unique
                adminAuditFact = new AdminAuditFact();
                datetime = _dbUtil.GetDateOrDef(sourceData["action_datetime"]);
                // The product key is resolved first because ModDim below needs it; unknown
                // products give 0.
                int productKey = lookupProductDim.SetValue(_dbUtil.GetIntOrDef(sourceData["action_product_id"])).LookupInt();

                adminAuditFact.EtlJobKey = _etlJobKey;

                adminAuditFact.AdminAuditId = _dbUtil.GetStringOrDef(sourceData["admin_action_id"]);
                adminAuditFact.SequenceNum = _dbUtil.GetIntOrDef(sourceData["sequence_num"]);

                // Both keys come from the same action time; a missing or out-of-range date gives a
                // date key of -1, while the time key can still be 0.
                adminAuditFact.DateKey = lookupDateKey.SetValue(datetime).LookupInt();
                adminAuditFact.TimeKey = lookupTimeKey.SetValue(datetime).LookupInt();

                adminAuditFact.ActionId = _dbUtil.GetKeyOrDef(sourceData["action_id"]);
                adminAuditFact.ActionTypeId = _dbUtil.GetKeyOrDef(sourceData["action_type_id"]);
                adminAuditFact.ContextId = _dbUtil.GetKeyOrDef(sourceData["context_id"]);

                adminAuditFact.ProductKey = productKey;

                adminAuditFact.Param1Type = _dbUtil.GetKeyOrDef(sourceData["p1_type"]);
                // Each parameter value and version is looked up or inserted in the shared value
                // dimension; empty values give -1 without inserting.
                adminAuditFact.Param1ValueKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p1_value"]) }).LookupInt();
                adminAuditFact.Param1VersionKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p1_version"]) }).LookupInt();

                adminAuditFact.Param2Type = _dbUtil.GetKeyOrDef(sourceData["p2_type"]);
                adminAuditFact.Param2ValueKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p2_value"]) }).LookupInt();
                adminAuditFact.Param2VersionKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p2_version"]) }).LookupInt();

                adminAuditFact.Param3Type = _dbUtil.GetKeyOrDef(sourceData["p3_type"]);
                adminAuditFact.Param3ValueKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p3_value"]) }).LookupInt();
                adminAuditFact.Param3VersionKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p3_version"]) }).LookupInt();

                adminAuditFact.Param4Type = _dbUtil.GetKeyOrDef(sourceData["p4_type"]);
                adminAuditFact.Param4ValueKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p4_value"]) }).LookupInt();
                adminAuditFact.Param4VersionKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p4_version"]) }).LookupInt();

                adminAuditFact.Param5Type = _dbUtil.GetKeyOrDef(sourceData["p5_type"]);
                adminAuditFact.Param5ValueKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p5_value"]) }).LookupInt();
                adminAuditFact.Param5VersionKey = _dim.SetValue(new AdminValueDim() { EtlJobKey = this._etlJobKey, AdminValue = _dbUtil.GetStringOrDef(sourceData["p5_version"]) }).LookupInt();

                //for modDim, find the product key; also it has 3 nullable fields
                adminAuditFact.ProgramKey = _dim.SetValue(new ModDim() { ModId = _dbUtil.GetStringOrDef(sourceData["action_mod_id"]), ModName = _dbUtil.GetStringOrDef(sourceData["action_mod_name"]), DtLastChange = datetime, ModType = _dbUtil.MOD_TYPE_STANDARD, EtlJobKey = _etlJobKey, ProductKey = productKey }.ComposeKey(_dbProvider)).LookupInt();
                adminAuditFact.StationKey = _dim.SetValue(new StationDim() { StationName = _dbUtil.GetStringOrDef(sourceData["action_station_id"]), SiteId = _dbUtil.GetIntOrDef(sourceData["action_site_id"]), SiteName = _dbUtil.GetStringOrDef(sourceData["action_site_name"]), DtLastChange = datetime, EtlJobKey = this._etlJobKey }.ComposeKey(_dbProvider)).LookupInt();
                adminAuditFact.MachineKey = _dim.SetValue(new MachineDim() { MachineName = _dbUtil.GetStringOrDef(sourceData["action_machine_name"]), EtlJobKey = this._etlJobKey }).LookupInt();
                adminAuditFact.UserKey = _dim.SetValue(new UserDim() { UserLogonName = _dbUtil.GetStringOrDef(sourceData["action_user"]), UserFullname = _dbUtil.GetStringOrDef(sourceData["action_user_fullname"]), DtLastChange = datetime, EtlJobKey = _etlJobKey, UserType = _dbUtil.GetIntOrDef(sourceData["action_user_type"])}.ComposeKey(_dbProvider)).LookupInt();
                //fill in the new data row
                //Map the fact table to the data table, time to insert the rows in the fact table data table.
                adminAuditFact.MapNewDataRow(dtAdminAction);

                // Progress is logged every 10,000 rows, e.g. at 10000, 20000 and so on.
                if (++numProcessed % 10000 == 0)
                {
                    //This is the correct way to log to the LOGGER
                    //Due to technical constraints do not change this code, as it may impact the ETL performance
                    _logger.LogInfo(this.GetType(), "Transformed {0} records ... ", numProcessed.ToString());
                }
            }
            // Rows are accepted before load mode ends, so they are marked unchanged in the
            // returned table.
            dtAdminAction.AcceptChanges(true);
            dtAdminAction.EndLoadData();

            //This is the correct way to log to the LOGGER
            //Due to technical constraints do not change this code, as it may impact the ETL performance
            _logger.LogInfo(this.GetType(), "Time " + ((Environment.TickCount - start) / 1000) + " seconds, Total transformed records = " + numProcessed);
        }
        #endregion
    }
}
