using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.Common;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
    /// <summary>
    /// This class derived from transform data interface and its intention is to
    /// load the batch edit data received from the Export receiver in to the data warehouse
    /// </summary>
    internal class TransformBatchEdit: ITransformDataTask2
    {
        #region Private Members
        /// <summary>
        /// Database provider instance
        /// </summary>
        private IDBMSProvider _dbProvider;
        /// <summary>
        /// etl_job_key
        /// </summary>
        private int _etlJobKey = -1;
        /// <summary>
        /// Instance of DBDataUtil
        /// </summary>
        private DBDataUtil _dbUtil = new DBDataUtil();
        /// <summary>
        /// Logger instance
        /// </summary>
        private ILogger _logger = LogRegistry.LoggerInstance;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dbProvider">Database provider instance</param>
        /// <param name="etlJobKey">ETL job key</param>
        public TransformBatchEdit(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }
        #region ITransformDataTask2 Members

        /// <summary>
        /// This method implements interface and derived from the ITransformData Task2. This wraps up the data received into the ETL job structures and loads it into the data base.
        /// Thsi methos parses the row from data row and converts it to data table format.
        /// </summary>
        /// <param name="sourceData">Source data of the job</param>
        /// <param name="result">ETL Transform data table collection</param>
        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            // Tracks IDs already added in this run, so each batch edit ID gives only one fact row
            // even when it appears in several source rows.
            IDictionary<string, string> existingBatchEditIds = new Dictionary<string, string>();

            BatchEditFact beFact = new BatchEditFact();

            beFact.CreateTableSchema(result[(int)CORE_ETL_OUTPUT.BATCH_EDIT_FACT]);
            DataTableEx dtBatchEdit = result[(int)CORE_ETL_OUTPUT.BATCH_EDIT_FACT];
            // The primary key on batch_edit_id lets the table reject a second row with the same
            // ID.
            dtBatchEdit.PrimaryKey = new DataColumn[] { dtBatchEdit.Columns["batch_edit_id"] };

            dtBatchEdit.BeginLoadData();

            //STEP5: LOAD DATA
            int numProcessed = 0;
            long start = Environment.TickCount;

            LookupDateKey lookupDateKey = new LookupDateKey();
            while (sourceData.Read())
            {
                string batchEditId = _dbUtil.GetStringOrDef(sourceData["batch_edit_id"]);
                beFact.BatchEditId = batchEditId;
                DateTime batchEditDateTime = _dbUtil.GetDateOrDef(sourceData["action_datetime"]);
                // A missing or out-of-range date gives a date key of -1.
                int dateKey = lookupDateKey.SetValue(batchEditDateTime).LookupInt();
                beFact.DateKey = dateKey;

                if (!existingBatchEditIds.ContainsKey(batchEditId))
                {
                    // The result of Find is not used; duplicates are filtered by the dictionary
                    // check above.
                    dtBatchEdit.Rows.Find(batchEditId);
                    //Map the fact table to the data table, time to insert the rows in the fact table data table.
                    beFact.MapNewDataRow(dtBatchEdit);
                    // Only the first occurrence of an ID is stored, so later rows with the same ID
                    // do not update its date key.
                    existingBatchEditIds.Add(batchEditId, batchEditId);
                }
                if (++numProcessed % 10000 == 0)
                {
                    //This is the correct way to log to the LOGGER
                    //Due to technical constraints do not change this code, as it may impact the ETL performance
                    _logger.LogInfo(this.GetType(), "Transformed {0} records ... ", numProcessed.ToString());
                }
            }
            // Rows are accepted before load mode ends, which also checks the primary key again.
            dtBatchEdit.AcceptChanges(true);
            dtBatchEdit.EndLoadData();

            //This is the correct way to log to the LOGGER
            //Due to technical constraints do not change this code, as it may impact the ETL performance
            _logger.LogInfo(this.GetType(), "Time " + ((Environment.TickCount - start) / 1000) + " seconds, Total transformed records = " + numProcessed);
        }
        #endregion
    }

}
