/*
 * Turns a reader of document session rows into two tables: result[0] keeps one document row per
 * distinct doc id, and result[2] gets one snapshot fact row for every input row. result[1] is not
 * touched. For each row, date, time and product keys are looked up, and local dimension keys come
 * from a single shared LookupOrInsertDimKey. A HashSet of doc Guids tracks which ids already have
 * a row, so a repeated id updates that row instead of adding one. The document row's session_type
 * builds up across its rows through LookupSessionType. After the loop the helper key column is
 * dropped, changes are accepted and load mode is ended.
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
    class TransformStatusKcDoc : ITransformDataTask2
    {
        #region Attributes
        private IDBMSProvider _dbProvider = null;
        /// <summary>
        /// Stays -1 until the constructor sets it. It is stamped as EtlJobKey on every dimension
        /// and fact object built in Transform, and it is also handed to the insert-capable lookup.
        /// </summary>
        private int _etlJobKey = -1;
        private DBDataUtil _dbUtil = new DBDataUtil();
        /// <summary>
        /// Used only for a progress line every 10000 rows and one timing line at the end.
        /// </summary>
        private ILogger _logger = LogRegistry.LoggerInstance;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TransformStatusKcDoc"/> class.
        /// </summary>
        /// <param name="dbProvider">The database provider.</param>
        /// <param name="etlJobKey">The ETL job key.</param>
        public TransformStatusKcDoc(IDBMSProvider dbProvider, int etlJobKey)
        {
            _dbProvider = dbProvider;
            _etlJobKey = etlJobKey;
        }
        #endregion

        #region ITransformDataTask Implementation

        /// <summary>
        /// Transformes the results of SP logic to DWH MD conceptual scheme - <see cref="DocDim"/>, <see cref="DocSessSnapshotFact"/>.
        /// </summary>
        /// <param name="sourceData">Results of the transformed SP source data.</param>
        /// <param name="result">Transformed dimension and fact tables.</param>
        public void Transform(IDataReader sourceData, DataTableEx[] result)
        {
            // --- Lookups of conformed and local dimension keys
            LookupDateKey luDate = new LookupDateKey();
            LookupTimeKey luTime = new LookupTimeKey();
            // One instance serves every local dimension in the loop. Each SetValue replaces the
            // value before LookupInt returns its key, so the calls must stay in
            // SetValue-then-LookupInt pairs.
            LookupOrInsertDimKey luOrInsKey = new LookupOrInsertDimKey(null, _dbProvider, _etlJobKey);
            LookupProductDimKey luProduct = new LookupProductDimKey();


            // --- Build table schema for DocDim and programmaticaly define primary keys
            DocDim docD = new DocDim();
            // This DocDim instance only supplies the schema and, later, the name column. A new
            // DocDim is built for each input row.
            docD.CreateTableSchema(result[0]);

            DataTableEx dtDoc = result[0];

            // Aux outersource column for DocDim fact merging
            dtDoc.Columns.Add("session_type", typeof(int));
            // session_type and action_type are extra columns kept alongside the DocDim schema.
            // session_type holds the running combined session type of the document.
            dtDoc.Columns.Add("action_type", typeof(int));
            dtDoc.Columns.Add("key", typeof(String));
            // A primary key on the helper key column lets Rows.Find locate a document's row by its
            // id. It is cleared and the column removed after the loop, so it never reaches the
            // caller.
            dtDoc.PrimaryKey = new DataColumn[1] { dtDoc.Columns["key"] };

            // cache docIds to speed up upsert from input data to table
            HashSet<Guid> docIdCache = new HashSet<Guid>();

            // --- Build table schema for DocSessSnapshot fact (no programmed primary keys)
            BatchSessSnapshotFact batchSessSnapshotFact = new BatchSessSnapshotFact();
            BatchDim batchDim = new BatchDim();
            DocSessSnapshotFact docSessSnapshotFact = new DocSessSnapshotFact();
            // The fact goes to result[2], so the caller must pass an array of at least three
            // tables.
            DataTableEx dtDocSnapshot = result[2];
            docSessSnapshotFact.CreateTableSchema(dtDocSnapshot);

            // BatchDim,ConsDocDim, BatchSessSnapshotFact not exported. Need for lookups
            dtDocSnapshot.Columns.Add(docD.GetNameColumnName(), typeof(string));
            // Three string name columns carry the doc id, the action id and the batch id of each
            // session. Keys of dimensions not built here can then be resolved when the facts are
            // merged.
            dtDocSnapshot.Columns.Add(batchSessSnapshotFact.GetNameColumnName(), typeof(string));
            dtDocSnapshot.Columns.Add(batchDim.GetNameColumnName(), typeof(string));

            // BeginLoadData suspends notifications, index upkeep and constraint checks while rows
            // are loaded. EndLoadData after the loop turns them back on.
            dtDoc.BeginLoadData();
            dtDocSnapshot.BeginLoadData();

            // --- Main transformation loop
            // performance stats
            long time = Environment.TickCount;
            // Counts processed input rows, for the periodic progress log and the final total.
            int counter = 0;

            // get data column values once per batch
            int odrEndDate = sourceData.GetOrdinal("session_end_datetime");

            // Ordinals are resolved once, before the loop. GetOrdinal throws if a column is
            // missing, so the reader must carry every column named here before any row is read.
            int odrTsfClass = sourceData.GetOrdinal("class_tsf_class");
            int odrDocClass = sourceData.GetOrdinal("class_doc_class");
            int odrFormType = sourceData.GetOrdinal("class_form_type");
            int odrTsfGroupValue = sourceData.GetOrdinal("class_tsf_group_value");
            int odrModId = sourceData.GetOrdinal("session_module_id");
            int odrMod = sourceData.GetOrdinal("session_module");
            int odrSiteId = sourceData.GetOrdinal("session_site_id");
            int odrSiteName = sourceData.GetOrdinal("session_site_name");
            int odrStationId = sourceData.GetOrdinal("session_station_id");
            int odrEventType = sourceData.GetOrdinal("session_event_type");
            int odrIsRecog = sourceData.GetOrdinal("s_type_is_recognition");
            int odrIsValid = sourceData.GetOrdinal("s_type_is_validation");
            int odrIsClass = sourceData.GetOrdinal("s_type_is_classification");
            int odrIsCorr = sourceData.GetOrdinal("s_type_is_correction");
            int odrIsReview = sourceData.GetOrdinal("s_type_is_docreview");
            int odrSsUserId = sourceData.GetOrdinal("session_kc_user");
            int odrSsUserFullname = sourceData.GetOrdinal("session_kc_user_fullname");
            int odrUserType = sourceData.GetOrdinal("session_user_type");
            int odrDocId = sourceData.GetOrdinal("kc_doc_id");
            int odrBatchId = sourceData.GetOrdinal("session_kc_batch_id");
            int odrActionId = sourceData.GetOrdinal("kc_batch_action_id");
            int odrIsCompExp = sourceData.GetOrdinal("is_exported_completely");
            int odrClassConfPerc = sourceData.GetOrdinal("class_tsf_conf_perc");
            int odrSessDuration = sourceData.GetOrdinal("tsf_time_spent_ms");
            int odrFieldNum = sourceData.GetOrdinal("fields_num");
            int odrConfClass = sourceData.GetOrdinal("class_tsf_is_conf_class");
            int odrKeyStroks = sourceData.GetOrdinal("tsf_key_strokes_num");
            int odrMsInClass = sourceData.GetOrdinal("tsf_time_class_ms");
            int odrMsInExtr = sourceData.GetOrdinal("tsf_time_extr_ms");
            int odrMsInOcr = sourceData.GetOrdinal("tsf_time_ocr_ms");
            int odrPageNum = sourceData.GetOrdinal("pages_num");
            int odrOriginalDocId = sourceData.GetOrdinal("original_doc_id");
            // TA values
            int odrTADocumentTypeId = sourceData.GetOrdinal("ta_document_type_id");
            int odrTADocumentGroupName = sourceData.GetOrdinal("ta_document_group_name");
            int odrTADocumentGroupVersion = sourceData.GetOrdinal("ta_document_group_version");
            int odrTADocumentGroupId = sourceData.GetOrdinal("ta_document_group_id");
            int odrTADocumentGroupCategoryId = sourceData.GetOrdinal("ta_document_group_cat_id");
            int odrTADocumentGroupCategoryName = sourceData.GetOrdinal("ta_document_group_cat_name");

            // Handles one session row per pass until the reader is exhausted. The reader is not
            // closed here.
            while (sourceData.Read())
            {
                // speed-up prep
                DateTime endDate = NullSafeGetter.GetDateOrDef(sourceData, odrEndDate);

                // Both the date key and the time key come from the session end datetime, which
                // also serves as DtLastChange on the dimensions below.
                int cDateLk = luDate.SetValue(endDate).LookupInt();
                int cTimeLk = luTime.SetValue(endDate).LookupInt();

                // The product key is read by column name on every row rather than through a cached
                // ordinal. It is then handed to the mod, doc class, form type and TSF class
                // dimensions.
                int cProdLk = luProduct.SetValue(_dbUtil.GetIntOrDef(sourceData["session_product_id"])).LookupInt();

                // The value passed to SetValue is the result of ComposeKey, not the ModDim itself.
                // The mod type is always the standard constant.
                int cModLk = luOrInsKey
                    .SetValue(new ModDim()
                    {
                        ModId = NullSafeGetter.GetStringOrDef(sourceData, odrModId),
                        ModName = NullSafeGetter.GetStringOrDef(sourceData, odrMod),
                        ModType = _dbUtil.MOD_TYPE_STANDARD,
                        DtLastChange = endDate,
                        EtlJobKey = _etlJobKey,
                        ProductKey = cProdLk
                    }
                    .ComposeKey(_dbProvider))
                    .LookupInt();

                // The station dimension takes its site id through GetKeyOrDef and its station name
                // from the session station id column.
                int cStationLk = luOrInsKey
                    .SetValue(new StationDim()
                    {
                        SiteId = NullSafeGetter.GetKeyOrDef(sourceData, odrSiteId),
                        SiteName = NullSafeGetter.GetStringOrDef(sourceData, odrSiteName),
                        StationName = NullSafeGetter.GetStringOrDef(sourceData, odrStationId),
                        DtLastChange = endDate,
                        EtlJobKey = _etlJobKey
                    }
                    .ComposeKey(_dbProvider))
                    .LookupInt();

                // The user type is read through _dbUtil by ordinal, while the other user values
                // use NullSafeGetter.
                int cUserLk = luOrInsKey
                    .SetValue(new UserDim()
                    {
                        UserLogonName = NullSafeGetter.GetStringOrDef(sourceData, odrSsUserId),
                        UserFullname = NullSafeGetter.GetStringOrDef(sourceData, odrSsUserFullname),
                        DtLastChange = endDate,
                        EtlJobKey = _etlJobKey,
                        UserType = _dbUtil.GetIntOrDef(sourceData[odrUserType])
                    }
                    .ComposeKey(_dbProvider))
                    .LookupInt();

                string taCategoryId = NullSafeGetter.GetStringOrDef(sourceData, odrTADocumentGroupCategoryId);
                string taCategoryName = NullSafeGetter.GetStringOrDef(sourceData, odrTADocumentGroupCategoryName);
                // The TA category key must be resolved before the TSF class, because TsfClassDim
                // carries it as TaDocumentGroupCategoryKey. Unlike mod, station, user and TSF
                // class, this value is passed to SetValue without ComposeKey.
                int cTACatLk = luOrInsKey.SetValue(new TaCategoriesDim()
                {
                    CategoryId = taCategoryId,
                    CategoryName = taCategoryName,
                    DtLastChange = endDate,
                    EtlJobKey = _etlJobKey
                }).LookupInt();

                int cEventType = NullSafeGetter.GetIntOrDef(sourceData, odrEventType);
                // These five session flags decide the session type through LookupSessionType. They
                // also select the classification and review branches below.
                bool cIsRecog = NullSafeGetter.GetBoolOrDef(sourceData, odrIsRecog);
                bool cIsValid = NullSafeGetter.GetBoolOrDef(sourceData, odrIsValid);
                bool cIsClass = NullSafeGetter.GetBoolOrDef(sourceData, odrIsClass);
                bool cIsCorr = NullSafeGetter.GetBoolOrDef(sourceData, odrIsCorr);
                bool cIsReview = NullSafeGetter.GetBoolOrDef(sourceData, odrIsReview);

                // A fresh DocDim for each row means no value set for an earlier row carries over
                // into this one.
                docD = new DocDim();
                docD.EtlJobKey = _etlJobKey;
                docD.DocClassKey = luOrInsKey
                    .SetValue(new DocClassDim()
                    {
                        DocClass = NullSafeGetter.GetStringOrDef(sourceData, odrDocClass),
                        EtlJobKey = _etlJobKey,
                        ProductKey = cProdLk
                    }).LookupInt();
                docD.DocId = NullSafeGetter.GetStringOrDef(sourceData, odrDocId);
                docD.FormTypeKey = luOrInsKey
                    .SetValue(new FormTypeDim()
                    {
                        FormType = NullSafeGetter.GetStringOrDef(sourceData, odrFormType),
                        EtlJobKey = _etlJobKey,
                        ProductKey = cProdLk
                    }).LookupInt();
                docD.GroupValueKey = luOrInsKey
                    .SetValue(new GroupValueDim()
                    {
                        GroupValue = NullSafeGetter.GetStringOrDef(sourceData, odrTsfGroupValue),
                        EtlJobKey = _etlJobKey
                    }).LookupInt();
                // TsfClassDim needs the product key and the TA category key resolved above. Its
                // key is kept in a local and then copied into docD.
                int cTsfClassLk = luOrInsKey
                    .SetValue(new TsfClassDim()
                    {
                        TsfClass = NullSafeGetter.GetStringOrDef(sourceData, odrTsfClass),
                        EtlJobKey = _etlJobKey,
                        ProductKey = cProdLk,
                        DtLastChange = endDate,
                        TaDocumentTypeId = NullSafeGetter.GetStringOrDef(sourceData, odrTADocumentTypeId),
                        TaDocumentGroupId = NullSafeGetter.GetStringOrDef(sourceData, odrTADocumentGroupId),
                        TaDocumentGroupVersion = NullSafeGetter.GetStringOrDef(sourceData, odrTADocumentGroupVersion),
                        TaDocumentGroupName = NullSafeGetter.GetStringOrDef(sourceData, odrTADocumentGroupName),
                        TaDocumentGroupCategoryKey = cTACatLk
                    }.ComposeKey(_dbProvider))
                    .LookupInt();
                docD.TsfClassKey = cTsfClassLk;
                docD.IsExported = NullSafeGetter.GetBoolOrDef(sourceData, odrIsCompExp);
                // Export date and time keys are -1 unless the row marks the document as completely
                // exported. For example, with IsExported false, both keys are -1 even though the
                // last-processing keys below still get cDateLk and cTimeLk.
                docD.ExportDateKey = docD.IsExported ? cDateLk : -1;
                docD.ExportTimeKey = docD.IsExported ? cTimeLk : -1;
                docD.LastProcDateKey = cDateLk;
                docD.LastProcTimeKey = cTimeLk;
                docD.LastProcStationKey = cStationLk;
                docD.LastProcUserKey = cUserLk;
                docD.DtLastProcDatetime = endDate;
                docD.OriginalDocId = NullSafeGetter.GetStringOrDef(sourceData, odrOriginalDocId);
                docD.ProductKey = cProdLk;

                // Only a classification session sets the initial class keys, copied from the
                // current class keys, and the classified date, time and datetime. For other
                // sessions these stay unset on this row's docD.
                if (cIsClass)
                {
                    docD.InitialDocClassKey = docD.DocClassKey;
                    docD.InitialTsfClassKey = docD.TsfClassKey;
                    docD.ClassifiedDateKey = cDateLk;
                    docD.ClassifiedTimeKey = cTimeLk;
                    docD.DtLastClassDatetime = endDate;
                }
                // Only a review session sets the review date, time and datetime, and the reviewer,
                // which is the session user.
                if (cIsReview)
                {
                    docD.ReviewedDateKey = cDateLk;
                    docD.ReviewedTimeKey = cTimeLk;
                    docD.ReviewUserKey = cUserLk;
                    docD.DtLastReviewDatetime = endDate;
                }

                // Guid.Parse throws FormatException when the doc id is not a valid Guid, and that
                // aborts the whole transform.
                Guid docId = Guid.Parse(docD.DocId);

                // -- prepare inserted rows in sqlcache-like tables 
                DataRow drDoc;
                int cSessTypeLk;

                // The Guid set answers first, so Rows.Find runs only for ids that already have a
                // row. The set and the table must stay in step, or Find returns null and the
                // indexing below throws.
                if (docIdCache.Contains(docId))
                {
                    // found
                    drDoc = dtDoc.Rows.Find(docId);
                    DateTime dtPrevDate = (DateTime)drDoc["dt_last_proc_datetime"];
                    // The session type already stored on the document row is combined with this
                    // row's flags, so the stored value builds up over all sessions of the
                    // document.
                    cSessTypeLk = new LookupSessionType(_dbUtil.GetIntOrDef(drDoc["session_type"]), cIsRecog, cIsValid, cIsClass, cIsCorr, cIsReview).LookupInt();

                    // upsert existing row sqlcache table
                    drDoc["session_type"] = cSessTypeLk;
                    // docD's values for this row are mapped onto the existing document row instead
                    // of adding a second row for the same id.
                    docD.MapUpdateDataRow(drDoc);
                }
                else
                {
                    // not found
                    drDoc = docD.MapNewDataRow(dtDoc);

                    // some initial values
                    cSessTypeLk = new LookupSessionType(0, cIsRecog, cIsValid, cIsClass, cIsCorr, cIsReview).LookupInt();
                    // A new document starts its running session type from 0 plus this row's flags.
                    drDoc["session_type"] = cSessTypeLk;
                    drDoc["action_type"] = 0;   // not used
                    // The Guid goes into the string key column and the set, and Rows.Find above
                    // relies on it on later rows.
                    drDoc["key"] = docId;   // uq key for lookup

                    docIdCache.Add(docId);
                }

                // -- prepare inserted rows in dw facts 
                docSessSnapshotFact = new DocSessSnapshotFact();
                docSessSnapshotFact.DtEndDatetime = endDate;
                docSessSnapshotFact.EtlJobKey = _etlJobKey;
                docSessSnapshotFact.ModKey = cModLk;
                docSessSnapshotFact.StationKey = cStationLk;
                docSessSnapshotFact.UserKey = cUserLk;

                docSessSnapshotFact.ClassConfidencePerc = NullSafeGetter.GetIntOrDef(sourceData, odrClassConfPerc);
                docSessSnapshotFact.DocSessDurationMs = NullSafeGetter.GetIntOrDef(sourceData, odrSessDuration);
                docSessSnapshotFact.FieldNum = NullSafeGetter.GetIntOrDef(sourceData, odrFieldNum);
                docSessSnapshotFact.IsConflyClassified = NullSafeGetter.GetBoolOrDef(sourceData, odrConfClass);
                docSessSnapshotFact.KeyStrokNum = NullSafeGetter.GetIntOrDef(sourceData, odrKeyStroks);
                docSessSnapshotFact.MsInClass = NullSafeGetter.GetIntOrDef(sourceData, odrMsInClass);
                docSessSnapshotFact.MsInExtr = NullSafeGetter.GetIntOrDef(sourceData, odrMsInExtr);
                docSessSnapshotFact.MsInOcr = NullSafeGetter.GetIntOrDef(sourceData, odrMsInOcr);
                docSessSnapshotFact.PageNum = NullSafeGetter.GetIntOrDef(sourceData, odrPageNum);

                docSessSnapshotFact.EndDateKey = cDateLk;
                docSessSnapshotFact.EndTimeKey = cTimeLk;

                // Unlike the document row, the fact records only this session's type, starting
                // from 0 each time.
                docSessSnapshotFact.SessionType = new LookupSessionType(0, cIsRecog, cIsValid, cIsClass, cIsCorr, cIsReview).LookupInt();

                // The new fact row is created in result[2] and then given the three lookup name
                // values.
                DataRow drDocSess = docSessSnapshotFact.MapNewDataRow(dtDocSnapshot);
                // lookups
                drDocSess[docD.GetNameColumnName()] = docD.DocId;
                // The action id and the batch id are stored as plain strings for later key
                // resolution.
                drDocSess[batchSessSnapshotFact.GetNameColumnName()] = NullSafeGetter.GetStringOrDef(sourceData, odrActionId);
                drDocSess[batchDim.GetNameColumnName()] = NullSafeGetter.GetStringOrDef(sourceData, odrBatchId);

                // performance counter
                if (++counter % 10000 == 0)
                {
                    // For example, 25000 input rows give progress lines at 10000 and 20000.
                    _logger.LogInfo(GetType(), "Transformed {0} records ... ", counter.ToString());
                }
            }// while

            // The primary key has to be cleared first, because a column that is part of the
            // primary key cannot be removed.
            dtDoc.PrimaryKey = null;
            dtDoc.Columns.Remove("key");

            // Both tables accept changes before EndLoadData restores constraint checking.
            dtDocSnapshot.AcceptChanges(true);
            dtDoc.AcceptChanges(true);

            // EndLoadData turns constraints back on. A row that breaks one raises a
            // ConstraintException here.
            dtDoc.EndLoadData();
            dtDocSnapshot.EndLoadData();

            // TickCount differences are in milliseconds, and integer division truncates them. For
            // example, 4500 ms is logged as 4 seconds.
            _logger.LogInfo(GetType(), "Time " + (Environment.TickCount - time) / 1000 + " seconds, Total transformed records = " + counter);
        }
        #endregion
    }
}
