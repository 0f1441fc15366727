/*
 * Turns a reader of field-level session rows into three tables: field dimensions in result[0],
 * keyed by field name; field column dimensions in result[1], keyed by column name; and accumulated
 * field facts in result[2]. Facts are keyed by batch, document, field, column and row number.
 * Three case-insensitive hash sets record which keys already have a row, so a repeated key updates
 * the row found through Rows.Find instead of inserting another. On fact rows, the session type and
 * the key stroke count build up across every input row with the same key. The fact table sits in a
 * temporary DataSet during the loop so constraint checks can be toggled. Afterwards the helper key
 * column and the DataSet link are removed.
 */
using System;
using System.Data;
using System.Collections.Generic;

using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform
{
    /// <summary>
    /// Transformer of source data into dimensions and fact
    /// </summary>
    class TransformStatusKcDocField : ITransformDataTask2
    {
        #region Attributes
        private IDBMSProvider _dbProvider = null;
        /// <summary>
        /// Stays -1 until the constructor sets it. It is stamped on every field, column and fact
        /// object and passed to the insert-capable lookup.
        /// </summary>
        private int _etlJobKey = -1;
        private DBDataUtil _dbUtil = new DBDataUtil();
        private ILogger _logger = LogRegistry.LoggerInstance;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TransformStatusKcDocField"/> class.
        /// </summary>
        /// <param name="dbProvider">The database provider.</param>
        /// <param name="etlJobKey">The ETL job key.</param>
        public TransformStatusKcDocField(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }
        #endregion

        #region ITransformDataTask Implementation

        /// <summary>
        /// Transforms the results of SP logic to DWH MD conceptual scheme - FieldDim, FieldColumnDim and FieldAccumFact.
        /// </summary>
        /// <param name="sourceData">Results of the transformed SP source data.</param>
        /// <param name="result">Transformed dimension and fact tables.</param>
        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            //  --- Lookups
            LookupDateKey luDate = new LookupDateKey();
            LookupTimeKey luTime = new LookupTimeKey();
            // Used only for the group value key inside the loop.
            LookupOrInsertDimKey luOrInsKey = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);


            // --- Build table schema for FieldDim and programmaticaly define primary keys
            FieldDim fieldD = new FieldDim();
            fieldD.CreateTableSchema(result[0]);

            DataTableEx dtField = result[0];
            // A field-name primary key lets Rows.Find return the existing field row when the same
            // name appears again.
            dtField.PrimaryKey = new DataColumn[1] { dtField.Columns[fieldD.GetNameColumnName()] };
            
            FieldColumnDim fieldColumnD = new FieldColumnDim();
            fieldColumnD.CreateTableSchema(result[1]);

            DataTableEx dtFieldColumn = result[1];
            // Same arrangement for field column names, so a repeated column name updates its row.
            dtFieldColumn.PrimaryKey = new DataColumn[1] { dtFieldColumn.Columns[fieldColumnD.GetNameColumnName()] };
            
            
            // --- Build table schema for FieldAccum fact, no program primary keys
            FieldAccumFact fieldAF = new FieldAccumFact();
            fieldAF.CreateTableSchema(result[2]);

            // The caller must pass at least three tables: fields, columns and facts, in that
            // order.
            DataTableEx dtFieldAccumFact = result[2];

            // out-source help columns needed for merge/lookups only
            DocDim docD = new DocDim();
            BatchDim batchD = new BatchDim();
            // Helper name columns carry the batch, document, field and column names, so the
            // accumulated facts can be merged and their keys resolved later.
            dtFieldAccumFact.Columns.Add(docD.GetNameColumnName(), typeof(string));
            dtFieldAccumFact.Columns.Add(batchD.GetNameColumnName(), typeof(string));

            dtFieldAccumFact.Columns.Add(fieldD.GetNameColumnName(), typeof(string));
            dtFieldAccumFact.Columns.Add(fieldColumnD.GetNameColumnName(), typeof(string));
            // session_type holds the running combined session type of each fact row. The key
            // column carries the composite lookup key and is the temporary primary key.
            dtFieldAccumFact.Columns.Add("session_type", typeof(int));
            dtFieldAccumFact.Columns.Add("key", typeof(string));
            dtFieldAccumFact.PrimaryKey = new DataColumn[1] { dtFieldAccumFact.Columns["key"] };

            DataSet aDs = new DataSet();
            // The fact table joins a DataSet only so EnforceConstraints can be switched off around
            // inserts. It is removed again after the loop.
            aDs.Tables.Add(dtFieldAccumFact);

            // BeginLoadData suspends notifications, index upkeep and constraint checks on all
            // three tables until EndLoadData at the end.
            dtField.BeginLoadData();
            dtFieldColumn.BeginLoadData();
            dtFieldAccumFact.BeginLoadData();

            // The sets compare with current-culture ignore-case, so keys that differ only in
            // letter case are treated as already present.
            HashSet<string> cacheField = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            HashSet<string> cacheFieldColumn = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            HashSet<string> cacheAF = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);

            // --- Main transformation loop
            // performance stats
            long time = Environment.TickCount;
            int counter = 0;

            while (sourceData.Read())
            {
                // speed-up prep
                DateTime evEndDate = _dbUtil.GetDateOrDef(sourceData["session_end_datetime"]);
                // Date and time keys are computed from the session end datetime.
                int cDateLk = luDate.SetValue(evEndDate).LookupInt();
                int cTimeLk = luTime.SetValue(evEndDate).LookupInt();

                bool cIsRecog = _dbUtil.GetBoolOrDef(sourceData["s_type_is_recognition"]);
                bool cIsValid = _dbUtil.GetBoolOrDef(sourceData["s_type_is_validation"]);
                bool cIsClass = _dbUtil.GetBoolOrDef(sourceData["s_type_is_classification"]);
                bool cIsCorr = _dbUtil.GetBoolOrDef(sourceData["s_type_is_correction"]);
                bool cIsReview = _dbUtil.GetBoolOrDef(sourceData["s_type_is_docreview"]);

                // These values are read once per row and used both for the dimensions and for the
                // composite fact key.
                string cBatchId = _dbUtil.GetStringOrDef(sourceData["session_kc_batch_id"]);
                string cDocId = _dbUtil.GetStringOrDef(sourceData["kc_doc_id"]);
                string cFieldName = _dbUtil.GetStringOrDef(sourceData["field_name"]);
                string cFieldColumnName = _dbUtil.GetStringOrDef(sourceData["field_column_name"]);
                int cRowNum = _dbUtil.GetIntOrDef(sourceData["row_num"]);
                bool cIsDeleted = _dbUtil.GetBoolOrDef(sourceData["is_deleted"]);

                // --- FieldDim
                //
                fieldD = new FieldDim();
                fieldD.EtlJobKey = _etlJobKey;
                fieldD.FieldName = _dbUtil.GetStringOrDef(sourceData["field_name"]);
                // A name seen before has its row updated in place. A new name gets a new row and
                // is then recorded in the set.
                if (cacheField.Contains(fieldD.FieldName))
                {
                    DataRow drField = dtField.Rows.Find(fieldD.FieldName);
                    fieldD.MapUpdateDataRow(drField);
                }
                else
                {
                    fieldD.MapNewDataRow(dtField);
                    cacheField.Add(fieldD.FieldName);
                }

                // --- FieldColumnDim
                //
                fieldColumnD = new FieldColumnDim();
                fieldColumnD.EtlJobKey = _etlJobKey;
                fieldColumnD.FieldColumnName = _dbUtil.GetStringOrDef(sourceData["field_column_name"]);
                // Same upsert pattern for the field column name.
                if (cacheFieldColumn.Contains(fieldColumnD.FieldColumnName))
                {
                    DataRow drFieldColumn = dtFieldColumn.Rows.Find(fieldColumnD.FieldColumnName);
                    fieldColumnD.MapUpdateDataRow(drFieldColumn);
                }
                else
                {
                    fieldColumnD.MapNewDataRow(dtFieldColumn);
                    cacheFieldColumn.Add(fieldColumnD.FieldColumnName);
                }

                // Field Value Group
                int groupValueKey = luOrInsKey.SetValue(new GroupValueDim()
                {
                    GroupValue = _dbUtil.GetStringOrDef(sourceData["class_tsf_group_value"]),
                    EtlJobKey = _etlJobKey
                }).LookupInt();

                // --- FieldAccumFact
                //
                fieldAF = new FieldAccumFact();
                fieldAF.EtlJobKey = _etlJobKey;
                fieldAF.FieldValue = _dbUtil.GetStringOrDef(sourceData["field_value"]);
                fieldAF.GroupValueKey = groupValueKey;

                //initial values mapping
                fieldAF.FieldTblIndex = cRowNum;
                // IsDeleted is assigned only when the row marks the field as deleted. Otherwise
                // the fact keeps its own initial value.
                if(cIsDeleted)
                {
                    fieldAF.IsDeleted = cIsDeleted;
                }

                // Every session updates DtLastSess, after passing through GetDBValidDate.
                fieldAF.DtLastSess = _dbUtil.GetDBValidDate(evEndDate);

                // Recog event only values
                if (cIsRecog)
                {
                    // Recognition rows set the status key to 5. If the same row is also a
                    // validation row, the block below overwrites it through
                    // LookupFieldRecogStatus, so the order of these blocks matters.
                    fieldAF.FieldRecogStatusKey = 5;
                    fieldAF.OriginalValue = _dbUtil.GetStringOrDef(sourceData["field_value"]);
                    fieldAF.DtLastRecog = _dbUtil.GetDBValidDate(evEndDate);
                }

                // Verification event only values
                if (cIsValid)
                {
                    // The nullable flags let LookupFieldRecogStatus tell a missing value apart
                    // from false.
                    bool? cTsfIsOrigValid = _dbUtil.GetBoolOrNull(sourceData["tsf_is_orig_valid"]);
                    bool? cTsfIsChanged = _dbUtil.GetBoolOrNull(sourceData["tsf_is_changed"]);
                    fieldAF.FieldRecogStatusKey = new LookupFieldRecogStatus(cTsfIsOrigValid, cTsfIsChanged).LookupInt();
                    // CharsValidatedNum is the length of the field value. For example, "12.50"
                    // gives 5.
                    fieldAF.CharsValidatedNum = _dbUtil.GetStringOrDef(sourceData["field_value"]).Length;
                    fieldAF.DtLastValid = _dbUtil.GetDBValidDate(evEndDate);
                }

                // Correction event only values
                if (cIsCorr)
                {
                    // Correction rows copy the four confident/unconfident, correct/incorrect
                    // character counts.
                    fieldAF.DtLastCorrec = _dbUtil.GetDBValidDate(evEndDate);
                    fieldAF.ConfCorrCharsNum = _dbUtil.GetIntOrDef(sourceData["tsf_corr_conf_char_num"]);
                    fieldAF.ConfIncorrCharsNum = _dbUtil.GetIntOrDef(sourceData["tsf_incorr_conf_char_num"]);
                    fieldAF.UnconfCorrCharsNum = _dbUtil.GetIntOrDef(sourceData["tsf_corr_inconf_char_num"]);
                    fieldAF.UnconfIncorrCharsNum = _dbUtil.GetIntOrDef(sourceData["tsf_incorr_inconf_char_num"]);
                }

                // Lookup in modified table - get if there was any modification to the particular aggregation part
                string cAFLookupKey = cBatchId + "_" + cDocId + "_" + cFieldName + "_" + cFieldColumnName + "_" + cRowNum.ToString();
                // The key joins the ids with underscores. For example, batch B1, doc D7, field
                // Amount, an empty column name and row 0 give "B1_D7_Amount__0".
                if (cacheAF.Contains(cAFLookupKey))
                {
                    // found
                    DataRow drAF = dtFieldAccumFact.Rows.Find(cAFLookupKey);
                    // The previous session type from the stored row is combined with this row's
                    // flags. The result is written back and then tested below.
                    int cSessTypePrev = _dbUtil.GetIntOrDef(drAF["session_type"]);
                    int cSessType = new LookupSessionType(cSessTypePrev, cIsRecog, cIsValid, cIsClass, cIsCorr, cIsReview).LookupInt();

                    // existing row session type
                    drAF["session_type"] = cSessType;

                    // KeyStrokeNum in union with current fact only, accuracy - click on haven't data about new deleted fields since last doc session
                    drAF["key_strok_num"] = AddIntegers(drAF["key_strok_num"], sourceData["key_strokes_num"]);

                    // in case of recog event, if event is not main one, update values in main event only  (assingment to prevent bugs with not copying to mapped row)
                    if (cIsRecog && ((cSessType & 1) == 0))
                    {
                        // Recognition metrics are filled only when bit 0 of the combined type is
                        // clear. For example, a combined type of 2 sets them, while 3 leaves them
                        // unset on fieldAF before the mapping.
                        fieldAF.FieldConfidencePerc = _dbUtil.GetIntOrDef(sourceData["recog_conf_perc"]);
                        fieldAF.ConfCharsNum = _dbUtil.GetIntOrDef(sourceData["conf_char_num"]);
                        fieldAF.CharsRecognizedNum = _dbUtil.GetStringOrDef(sourceData["field_value"]).Length;
                    }

                    // fieldAF is mapped onto the existing fact row instead of inserting a
                    // duplicate for the same key.
                    fieldAF.MapUpdateDataRow(drAF);
                }
                else
                {
                    // not found, create new
                    aDs.EnforceConstraints = false; // temp disable for own unique lookup key

                    // session events constraints
                    int cSessType = new LookupSessionType(0, cIsRecog, cIsValid, cIsClass, cIsCorr, cIsReview).LookupInt();

                    // KeyStrokeNum in union with current fact only
                    fieldAF.KeyStrokNum += _dbUtil.GetIntOrDef(sourceData["key_strokes_num"]);

                    // On the first occurrence of a key, recognition metrics are taken whenever the
                    // row is a recognition row. The character count is the length of the field
                    // value.
                    if (cIsRecog)
                    {
                        fieldAF.FieldConfidencePerc = _dbUtil.GetIntOrDef(sourceData["recog_conf_perc"]);
                        fieldAF.ConfCharsNum = _dbUtil.GetIntOrDef(sourceData["conf_char_num"]);
                        fieldAF.CharsRecognizedNum = _dbUtil.GetStringOrDef(sourceData["field_value"]).Length;
                    }

                    // insert to table
                    DataRow drAF = fieldAF.MapNewDataRow(dtFieldAccumFact);

                    // lookup columns as outer source data for fact merging
                    drAF[batchD.GetNameColumnName()] = cBatchId;
                    // These helper columns are filled only when the row is inserted. Later updates
                    // for the same key leave them as they are.
                    drAF[docD.GetNameColumnName()] = cDocId;
                    drAF[fieldD.GetNameColumnName()] = cFieldName;
                    drAF[fieldColumnD.GetNameColumnName()] = cFieldColumnName;
                    drAF["session_type"] = cSessType;
                    drAF["key"] = cAFLookupKey;
                    // The key is added to the set only after the row exists, so a later Rows.Find
                    // for it succeeds.
                    cacheAF.Add(cAFLookupKey);

                    // Setting EnforceConstraints back to true checks all constraints in the
                    // DataSet. It throws ConstraintException if any row breaks them.
                    aDs.EnforceConstraints = true;
                }

                // performance counter
                if (++counter % 10000 == 0)
                {
                    // Logs progress after each 10000 processed rows.
                    _logger.LogInfo(GetType(), "Transformed {0} records ... ", counter.ToString());
                }
            }// while

            // The primary key must be cleared before its column can be removed.
            dtFieldAccumFact.PrimaryKey = null;
            dtFieldAccumFact.Columns.Remove("key");
            // Detaching the table from the temporary DataSet hands it back to the caller on its
            // own.
            aDs.Tables.Remove(dtFieldAccumFact);

            // TickCount milliseconds are divided by 1000 with integer division. For example, 1999
            // ms is logged as 1 second.
            _logger.LogInfo(GetType(), "Time " + (Environment.TickCount - time) / 1000 + " seconds, Total transformed records = " + counter);

            dtFieldAccumFact.AcceptChanges(true);
            dtFieldColumn.AcceptChanges(true);
            dtField.AcceptChanges(true);

            // EndLoadData re-enables constraint checks on each table, and a violating row raises
            // an exception here.
            dtField.EndLoadData();
            dtFieldColumn.EndLoadData();
            dtFieldAccumFact.EndLoadData();
        }

        /// <summary>
        /// Adds the integers. If any value is null it returns 0.
        /// </summary>
        /// <param name="value1">The value1.</param>
        /// <param name="value2">The value2.</param>
        /// <returns>Sum of both values, 0 if any of the value is null.</returns>
        private int AddIntegers(object value1, object value2)
        {
            // Each argument is converted through GetIntOrDef before adding. For example, a stored
            // 12 and an incoming 3 give 15.
            return _dbUtil.GetIntOrDef(value1) + _dbUtil.GetIntOrDef(value2);
        }
        #endregion        
    }
}
