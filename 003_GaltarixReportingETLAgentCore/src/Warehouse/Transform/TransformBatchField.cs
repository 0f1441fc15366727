/*
 * Turns source rows of field names and values into batch field fact rows in result[2], keeping one
 * row per field and batch pair. A single lookup object, created once per call, resolves each field
 * name to a field key. That key joined with the session batch id forms a temporary primary key. A
 * dictionary records which keys already have a row, so a repeat is found with Rows.Find and passed
 * to MapUpdateDataRow instead of being added. The temporary key column, the primary key and the
 * holding DataSet are all removed before returning.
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
    internal class TransformBatchField : ITransformDataTask2
    {
        #region Instance Variables

        private int _etlJobKey = -1;
        private DBDataUtil _dbUtil = new DBDataUtil();
        private ILogger _logger = LogRegistry.LoggerInstance;
        private IDBMSProvider _dbProvider;

        #endregion

        #region Constructors

        public TransformBatchField(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }

        #endregion

        #region ITransformDataTask2 Members
        
        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            LookupOrInsertDimKey lookupDimKey = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);

            // index at 2 should be the batch field fact table
            BatchFieldFact newRecord = new BatchFieldFact();
            newRecord.CreateTableSchema(result[2]);

            DataTableEx dataTableBatchField = result[2];
            // Holds the raw batch id, which is written only when a row is first added.
            dataTableBatchField.Columns.Add(new BatchDim().GetNameColumnName(), typeof(string));
            
            BatchDim bDim = new BatchDim();
            // The key column exists only during the loop so Rows.Find can locate a field and batch
            // pair; it is dropped before returning.
            dataTableBatchField.Columns.Add("key", typeof(string));
            dataTableBatchField.Columns.Add("dt_last_proc_datetime", typeof(DateTime));
            dataTableBatchField.PrimaryKey = new DataColumn[] { dataTableBatchField.Columns["key"] };

            DataSet ds = new DataSet();
            // Holding the table in a DataSet lets the loop switch EnforceConstraints off around
            // each insert.
            ds.Tables.Add(dataTableBatchField);

            dataTableBatchField.BeginLoadData();

            long startTick = Environment.TickCount;
            IDictionary<string, string> batchDict = new Dictionary<string, string>();
            
            int i = 0;
            while (sourceData.Read())
            {
                newRecord = new BatchFieldFact();
                newRecord.EtlJobKey = _etlJobKey;

                FieldDim fieldDim = new FieldDim();
                fieldDim.FieldName = _dbUtil.GetStringOrDef(sourceData["field_name"]);
                fieldDim.EtlJobKey = _etlJobKey;
                newRecord.FieldKey = lookupDimKey.SetValue(fieldDim).LookupInt();

                newRecord.FieldValue = _dbUtil.GetStringOrDef(sourceData["field_value"]);

                // Example: field key 12 and batch id B7 give the key "12_B7".
                string batchFieldKey = newRecord.FieldKey + "_" + _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);

                if (batchDict.ContainsKey(batchFieldKey))
                {
                    DataRow dataRow = dataTableBatchField.Rows.Find(batchFieldKey);
                    newRecord.MapUpdateDataRow(dataRow);
                }
                else
                {
                    ds.EnforceConstraints = false;

                    DataRow dataRow = newRecord.MapNewDataRow(dataTableBatchField);
                    dataRow[bDim.GetNameColumnName()] = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
                    dataRow["key"] = batchFieldKey;
                    // Only the first row seen for a key stores its session end time here.
                    dataRow["dt_last_proc_datetime"] = _dbUtil.GetDateOrDef(sourceData["session_end_datetime"]);
                    batchDict.Add(batchFieldKey, batchFieldKey);
                    
                    // Setting EnforceConstraints back to true makes ADO.NET check the constraints
                    // again and throw ConstraintException if the new row breaks one.
                    ds.EnforceConstraints = true;
                }
                // The pre-increment makes the log fire at 10000, 20000 and so on.
                if (++i % 10000 == 0)
                {
                    _logger.LogInfo(GetType(), "Transformed {0} records ... ", i.ToString());
                }
            }

            dataTableBatchField.AcceptChanges(true);
            dataTableBatchField.EndLoadData();
            dataTableBatchField.PrimaryKey = null;
            dataTableBatchField.Columns.Remove("key");

            // Removing the table frees it from the local DataSet, since a DataTable can belong to
            // only one DataSet.
            ds.Tables.Remove(dataTableBatchField);
            
            // TickCount is in milliseconds and integer division drops the fraction, so 2500 ms
            // logs as 2 seconds.
            _logger.LogInfo(GetType(), "Time " + 
                (Environment.TickCount - startTick)/1000L + " seconds, Total transformed records = " + i);
        }

        #endregion
    }
}
