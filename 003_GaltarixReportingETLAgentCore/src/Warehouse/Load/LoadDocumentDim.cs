using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using System.Data;
using System.Text;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load;

/// <summary>
/// Loads data from a Document DataTable into a destination DBMS.
/// </summary>
internal class LoadDocumentDim : LoadDataTaskBase, ILoadDataTask
{
    // ETL_JOB column for dimensions
    private int _etlJobKey;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="tDocDim">DataTable containing Doc values.</param>
    /// <param name="dbProvider">Database connection.</param>
    /// <param name="etlJobKey">ETL Job</param>
    public LoadDocumentDim(DataTable tDocDim, IDBMSProvider dbProvider, int etlJobKey) : base(tDocDim, dbProvider)
    {
        _etlJobKey = etlJobKey;
    }

    /// <summary>
    /// Cleans up the temporary data.
    /// </summary>
    public override void CleanupTempData()
    {
        base.CleanupTempData();
    }

    /// <summary>
    /// Cleans up the load datatable.
    /// </summary>
    public override void DisposeData()
    {
        base.DisposeData();
    }

    /// <summary>
    /// Perform bulk load
    /// </summary>
    /// <returns>Number of bulk loaded rows.</returns>
    public override int BulkLoad()
    {
        return base.BulkLoad();
    }

    /// <summary>
    /// Perform dimension updates.
    /// </summary>
    /// <returns>Number of updated rows.</returns>
    public int PerformUpdates()
    {
        int retVal = 0;
        if (GetInsertedRowCount() > 0)
        {
            int rowsAffected = 0;

            // 1.) doc update
            _logger.LogInfo(GetType(), "Updating document keys ...");

            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            StringBuilder MergeQuery = new StringBuilder();
            // Fills doc_key in the temp table for documents that already exist in doc_dim. Temp
            // rows with no match keep their staged doc_key, so the merge in the next step routes
            // them to its insert branch.
            MergeQuery.Append("merge into {0} tmp using ");

            MergeQuery.Append("( ");
            MergeQuery.Append("select doc_key, doc_id from doc_dim ");
            MergeQuery.Append(") new on (tmp.doc_id = new.doc_id) ");
            MergeQuery.Append("when matched then update set ");
            MergeQuery.Append("tmp.doc_key = new.doc_key ");

            retVal += rowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(MergeQuery.ToString(), _tempTable));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());

            // 2.) doc dim values upsert
            _logger.LogInfo(GetType(), "Merging documents ...");

            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            // Each fragment is appended right after "when matched ". The Oracle one starts with
            // "then" and ends with a where filter. The SQL Server one puts the same filter into
            // the "when matched and" condition.
            var strOperation = (_dbProvider is SqlDataProvider) ? GetUpdateRegardlessOfSessionTypeMSSQL() : GetUpdateRegardlessOfSessionTypeOracle();

            MergeQuery = new StringBuilder();

            MergeQuery.Append("merge into {0} using ");
            MergeQuery.Append("( ");
            MergeQuery.Append("select doc_key, doc_id, initial_doc_class_key, doc_class_key, initial_tsf_class_key, tsf_class_key, " +
            "form_type_key, is_exported, is_aggr, group_value_key, create_date_key, create_time_key, dt_create_datetime, " +
            "export_date_key, export_time_key, last_proc_date_key, last_proc_time_key, dt_last_proc_datetime, " +
            "last_proc_station_key, last_proc_user_key, classified_date_key, classified_time_key, dt_last_class_datetime, " +
            "reviewed_date_key, reviewed_time_key, dt_last_review_datetime, review_user_key, action_type, original_doc_id, product_key ");
            MergeQuery.Append("from {1} ");
            // Target rows with doc_key -1 can never match. A staged row whose doc_key is -1
            // therefore always takes the insert branch.
            MergeQuery.Append(") new on ({0}.doc_key = new.doc_key and {0}.doc_key != -1) ");
            MergeQuery.Append("when matched ");
            // The fragment refers to {2}, so it has to be appended before the Format call that
            // supplies the ETL job key.
            MergeQuery.Append(strOperation.ToString());

            // same as results history, insert if doesn't exists
            MergeQuery.Append("when not matched then insert ");
            MergeQuery.Append("( ");

            // this should be the doc dim seq
            if (_dbProvider is OracleDataProvider)
            {
                // On Oracle the new key comes from doc_dim_seq. This entry must sit first so that
                // it lines up with the sequence value in the values list.
                MergeQuery.Append("doc_key,");
            }

            // Column order here must match the values list below one to one. etl_job_key sits
            // between review_user_key and original_doc_id in both lists.
            MergeQuery.Append(" doc_id, initial_doc_class_key, doc_class_key, initial_tsf_class_key, tsf_class_key, form_type_key, is_exported, is_aggr, " +
                " group_value_key, create_date_key, create_time_key, dt_create_datetime, export_date_key, export_time_key, last_proc_date_key, " +
                "last_proc_time_key, dt_last_proc_datetime, last_proc_station_key, last_proc_user_key, classified_date_key, classified_time_key, " +
                "dt_last_class_datetime, reviewed_date_key, reviewed_time_key, dt_last_review_datetime, review_user_key, etl_job_key, original_doc_id, product_key ");
            MergeQuery.Append(") ");
            MergeQuery.Append("values ");
            MergeQuery.Append("( ");

            // this should be the doc dim seq
            if (_dbProvider is OracleDataProvider)
            {
                MergeQuery.Append("doc_dim_seq.nextval,");
            }

            MergeQuery.Append("new.doc_id, new.initial_doc_class_key, new.doc_class_key, new.initial_tsf_class_key, new.tsf_class_key, new.form_type_key, new.is_exported, new.is_aggr, " +
                "new.group_value_key, new.create_date_key, new.create_time_key, new.dt_create_datetime, new.export_date_key, new.export_time_key, new.last_proc_date_key, " +
                "new.last_proc_time_key, new.dt_last_proc_datetime, new.last_proc_station_key, new.last_proc_user_key, new.classified_date_key, new.classified_time_key, " +
                "new.dt_last_class_datetime, new.reviewed_date_key, new.reviewed_time_key, new.dt_last_review_datetime, new.review_user_key, {2}, new.original_doc_id, new.product_key ");
            MergeQuery.Append(") ");

            // {0} is doc_dim, {1} is the temp table, {2} is the job key. The update fragment
            // relies on the same {2}.
            retVal += rowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(MergeQuery.ToString(), _tableName, _tempTable, _etlJobKey));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());

            // 3.) classification set/updates values             
            _logger.LogInfo(GetType(), "Update classification set/update values  ...");

            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            strOperation = (_dbProvider is SqlDataProvider) ? GetUpdateClassificationSetMSSQL() : GetUpdateClassificationSetOracle();

            retVal += rowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(strOperation.ToString(), _tempTable, 4));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());

            // 4.) review set/updates values
            _logger.LogInfo(GetType(), "Update doc_review set/update values  ...");

            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            strOperation = (_dbProvider is SqlDataProvider) ? GetUpdateReviewMSSQL() : GetUpdateReviewOracle();

            retVal += rowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(strOperation.ToString(), _tempTable, 16));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());

            // 5.) create document set/updates values
            _logger.LogInfo(GetType(), "Update create doc action  ...");

            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            strOperation = (_dbProvider is SqlDataProvider) ? GetUpdateDocCreateActionMSSQL() : GetUpdateDocCreateActionOracle();

            // Here {1} is a bit mask, and only rows whose action_type has that bit set take part.
            // For example, action_type 5 (binary 101) & 4 gives 4 and is included, while
            // action_type 1 & 4 gives 0 and is skipped.
            retVal += rowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(strOperation.ToString(), _tempTable, 4));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());
        }
        return retVal;
    }

    /// <summary>
    /// Returns an Oracle merge that fills the creation fields of doc_dim. {0} is the temp table and
    /// {1} is the action_type bit to test. bitand is used because Oracle has no &amp; operator.
    /// </summary>
    private static StringBuilder GetUpdateDocCreateActionOracle()
    {
        StringBuilder MergeQuery = new();
        MergeQuery.Append("merge into doc_dim using ");
        MergeQuery.Append("( ");
        MergeQuery.Append("select doc_key, " +
                                "create_date_key, " +
                                "create_time_key, " +
                                "dt_create_datetime, " +
                                "product_key, " +
                                "etl_job_key ");
        MergeQuery.Append("from {0} where bitand(action_type, {1}) = {1} ");
        MergeQuery.Append(") new on (doc_dim.doc_key = new.doc_key and doc_dim.doc_key != -1 ) ");
        MergeQuery.Append("when matched then update set ");
        MergeQuery.Append("create_date_key = new.create_date_key, " +
                            "create_time_key = new.create_time_key, " +
                            "dt_create_datetime = new.dt_create_datetime, " +
                            "product_key = new.product_key, " +
                            "etl_job_key = new.etl_job_key ");
        // Only writes when no creation date is set yet (-1) or when the staged creation time is
        // earlier. The row therefore keeps the earliest creation seen, and an older load cannot
        // push it later.
        MergeQuery.Append("where (doc_dim.create_date_key = -1 or new.dt_create_datetime < doc_dim.dt_create_datetime) ");

        return MergeQuery;
    }

    /// <summary>
    /// This is the SQL Server form of the Oracle creation merge. The bit test uses &amp;, and the
    /// earliest-creation filter moves into the "when matched and" condition.
    /// </summary>
    private static StringBuilder GetUpdateDocCreateActionMSSQL()
    {
        StringBuilder MergeQuery = new();
        MergeQuery.Append("merge into doc_dim using ");
        MergeQuery.Append("( ");
        MergeQuery.Append("select doc_key, " +
                                "create_date_key, " +
                                "create_time_key, " +
                                "dt_create_datetime, " +
                                "product_key, " +
                                "etl_job_key ");
        MergeQuery.Append("from {0} where (action_type & {1}) = {1} ");
        MergeQuery.Append(") new on (doc_dim.doc_key = new.doc_key and doc_dim.doc_key != -1) ");
        MergeQuery.Append("when matched " +
                            "and (doc_dim.create_date_key = -1 or new.dt_create_datetime < doc_dim.dt_create_datetime) " +
                            "then update set " +
                            "create_date_key = new.create_date_key, " +
                            "create_time_key = new.create_time_key, " +
                            "dt_create_datetime = new.dt_create_datetime, " +
                            "product_key = new.product_key, " +
                            "etl_job_key = new.etl_job_key ");

        return MergeQuery;
    }

    /// <summary>
    /// Returns an Oracle merge for the review fields, covering only staged rows with action_type 0
    /// and a resolved doc_key. {0} is the temp table.
    /// </summary>
    private static StringBuilder GetUpdateReviewOracle()
    {
        StringBuilder MergeQuery = new();
        MergeQuery.Append("merge into doc_dim using ");
        MergeQuery.Append("( ");
        MergeQuery.Append("select doc_key, " +
                            "reviewed_date_key, " +
                            "reviewed_time_key, " +
                            "review_user_key, " +
                            "dt_last_review_datetime, " +
                            "etl_job_key ");
        MergeQuery.Append("from {0} where action_type = 0 and doc_key != -1 ");
        MergeQuery.Append(") new on (doc_dim.doc_key = new.doc_key and doc_dim.doc_key != -1) ");
        MergeQuery.Append("when matched then update set " +
                            "reviewed_date_key = new.reviewed_date_key, " +
                            "reviewed_time_key = new.reviewed_time_key, " +
                            "review_user_key = new.review_user_key, " +
                            "dt_last_review_datetime = new.dt_last_review_datetime, " +
                            "etl_job_key = new.etl_job_key ");
        // The comparison is strict, so a review with the same timestamp as the stored one changes
        // nothing. Reloading the same data leaves the row as it is.
        MergeQuery.Append("where new.dt_last_review_datetime > doc_dim.dt_last_review_datetime ");

        return MergeQuery;
    }

    /// <summary>
    /// This is the SQL Server form of the review merge. Its newer-review filter sits in the "when
    /// matched and" condition.
    /// </summary>
    private static StringBuilder GetUpdateReviewMSSQL()
    {
        StringBuilder MergeQuery = new();
        MergeQuery.Append("merge into doc_dim using ");
        MergeQuery.Append("( ");
        MergeQuery.Append("select doc_key, " +
                            "reviewed_date_key, " +
                            "reviewed_time_key, " +
                            "review_user_key, " +
                            "dt_last_review_datetime, " +
                            "etl_job_key ");
        MergeQuery.Append("from {0} where action_type = 0 and doc_key != -1 ");
        MergeQuery.Append(") new on (doc_dim.doc_key = new.doc_key and doc_dim.doc_key != -1) ");
        MergeQuery.Append("when matched " +
                            "and new.dt_last_review_datetime > doc_dim.dt_last_review_datetime " +
                            "then update set " +
                            "reviewed_date_key = new.reviewed_date_key, " +
                            "reviewed_time_key = new.reviewed_time_key, " +
                            "review_user_key = new.review_user_key, " +
                            "dt_last_review_datetime = new.dt_last_review_datetime, " +
                            "etl_job_key = new.etl_job_key ");

        return MergeQuery;
    }

    /// <summary>
    /// Returns an Oracle merge for the classification fields, covering only rows with action_type 0
    /// and a resolved doc_key. {0} is the temp table.
    /// </summary>
    private static StringBuilder GetUpdateClassificationSetOracle()
    {
        StringBuilder MergeQuery = new();
        MergeQuery.Append("merge into doc_dim using ");
        MergeQuery.Append("( ");
        MergeQuery.Append("select doc_key, " +
                            "initial_tsf_class_key, " +
                            "initial_doc_class_key, " +
                            "classified_date_key, " +
                            "classified_time_key, " +
                            "dt_last_class_datetime, " +
                            "etl_job_key ");
        MergeQuery.Append("from {0} where action_type = 0 and doc_key != -1 ");
        MergeQuery.Append(") new on (doc_dim.doc_key = new.doc_key and doc_dim.doc_key != -1) ");
        // initial_doc_class_key keeps its stored value when the staged value is -1.
        // initial_tsf_class_key and the date fields are overwritten whenever the timestamp filter
        // passes.
        MergeQuery.Append("when matched then update set " +
                            "initial_tsf_class_key = new.initial_tsf_class_key, " +
                            "initial_doc_class_key = CASE WHEN (new.initial_doc_class_key != -1) THEN new.initial_doc_class_key ELSE doc_dim.initial_doc_class_key END, " +
                            "classified_date_key = new.classified_date_key, " +
                            "classified_time_key = new.classified_time_key, " +
                            "dt_last_class_datetime = new.dt_last_class_datetime, " +
                            "etl_job_key = new.etl_job_key ");
        // Only a strictly newer classification time replaces the stored classification data.
        MergeQuery.Append("where new.dt_last_class_datetime > doc_dim.dt_last_class_datetime ");

        return MergeQuery;
    }

    /// <summary>
    /// This is the SQL Server form of the classification merge. The timestamp filter sits in the
    /// "when matched and" condition.
    /// </summary>
    private static StringBuilder GetUpdateClassificationSetMSSQL()
    {
        StringBuilder MergeQuery = new();
        MergeQuery.Append("merge into doc_dim using ");
        MergeQuery.Append("( ");
        MergeQuery.Append("select doc_key, " +
                            "initial_tsf_class_key, " +
                            "initial_doc_class_key, " +
                            "classified_date_key, " +
                            "classified_time_key, " +
                            "dt_last_class_datetime, " +
                            "etl_job_key ");
        MergeQuery.Append("from {0} where action_type = 0 and doc_key != -1");
        MergeQuery.Append(") new on (doc_dim.doc_key = new.doc_key and doc_dim.doc_key != -1) ");
        MergeQuery.Append("when matched " +
                            "and new.dt_last_class_datetime > doc_dim.dt_last_class_datetime " +
                            "then update set " +
                            "initial_tsf_class_key = new.initial_tsf_class_key, " +
                            "initial_doc_class_key = CASE WHEN (new.initial_doc_class_key != -1) THEN new.initial_doc_class_key ELSE doc_dim.initial_doc_class_key END, " +
                            "classified_date_key = new.classified_date_key, " +
                            "classified_time_key = new.classified_time_key, " +
                            "dt_last_class_datetime = new.dt_last_class_datetime, " +
                            "etl_job_key = new.etl_job_key ");

        return MergeQuery;
    }

    /// <summary>
    /// Builds the Oracle matched-update for the merge in step 2. A value of -1 in a key, or 'Not
    /// set' in original_doc_id, means "no value" and keeps the stored one. The update applies only
    /// to rows with action_type 0 that were processed more recently than the stored time.
    /// </summary>
    private static StringBuilder GetUpdateRegardlessOfSessionTypeOracle()
    {
        #region ORACLE

        StringBuilder MergeQuery = new();

        // On Oracle, product_key takes any staged value other than -1, as on SQL Server.
        MergeQuery.Append(" then update set " +
            // doc_dim.tsf_class_key Name of the most recent TSF class Autoclass/Review sessions Update in this dimension only. Select * from tsf_class_dim where tsf_class_id = x
            "doc_dim.tsf_class_key = CASE WHEN (new.tsf_class_key != -1) THEN new.tsf_class_key ELSE doc_dim.tsf_class_key END, " +
            // doc_dim.form_type_key Form type of the most recent TSF class Autoclass/Review sessions Update in this dimension only. Select * from form_type_dim where form_type_id = x
            "doc_dim.form_type_key = CASE WHEN (new.form_type_key != -1) THEN new.form_type_key ELSE doc_dim.form_type_key END, " +
            // doc_dim.doc_class_key Name of the most recent Doc class Autoclass/Review sessions Update in this dimension only. Select * from doc_class_dim where doc_class_id = x
            "doc_dim.doc_class_key = CASE WHEN (new.doc_class_key != -1) THEN new.doc_class_key ELSE doc_dim.doc_class_key END, " +
            // doc_dim.last_proc_date_key Date of last processing Autoclass/Review sessions Update in this dimension only.
            "doc_dim.last_proc_date_key = new.last_proc_date_key, " +
            // doc_dim.last_proc_time_key Time of last processiong Autoclass/Review sessions Update in this dimension only.
            "doc_dim.last_proc_time_key = new.last_proc_time_key, " +
            // doc_dim.dt_last_proc_datetime Date and Time of last processing Autoclass/Review sessions Update in this dimension only.
            "doc_dim.dt_last_proc_datetime = new.dt_last_proc_datetime, " +
            // doc_dim.last_proc_user_key User who processed the document last Autoclass/Review sessions Update in this dimension only.
            "doc_dim.last_proc_user_key = new.last_proc_user_key, " +
            // doc_dim.last_proc_station_key Station where the last processing took place Autoclass/Review sessions Update in this dimension only.
            "doc_dim.last_proc_station_key = new.last_proc_station_key, " +
            // doc_dim.is_exported Indicates if the document has been exported Autoclass/Review sessions Update in this dimension only.
            "doc_dim.is_exported = new.is_exported, " +
            // doc_dim.export_date_key Date of last export Autoclass/Review sessions Update in this dimension only.
            "doc_dim.export_date_key = new.export_date_key, " +
            // doc_dim.export_time_key Time of last export Autoclass/Review sessions Update in this dimension only.
            "doc_dim.export_time_key = new.export_time_key, " +
            // doc_dim.group_value_key group_value Autoclass/Review sessions Update in this dimension only.
            "doc_dim.group_value_key = CASE WHEN (new.group_value_key != -1) THEN new.group_value_key ELSE doc_dim.group_value_key END, " +
            "doc_dim.original_doc_id = CASE WHEN (new.original_doc_id !='Not set') THEN new.original_doc_id ELSE doc_dim.original_doc_id END, " +
            "doc_dim.product_key = CASE WHEN (new.product_key != -1) THEN new.product_key ELSE doc_dim.product_key END, " +
            "doc_dim.etl_job_key = {2} " +
            // note: this is common for all review/autoclass/
            "where new.dt_last_proc_datetime > doc_dim.dt_last_proc_datetime and new.action_type = 0 ");

        #endregion

        return MergeQuery;
    }

    /// <summary>
    /// Builds the SQL Server matched-update for step 2. The filter is placed before "then update
    /// set" so that the text fits right after "when matched ".
    /// </summary>
    private static StringBuilder GetUpdateRegardlessOfSessionTypeMSSQL()
    {
        #region MSSQL

        StringBuilder MergeQuery = new();

        // On SQL Server, product_key takes any staged value other than -1. The sentinel rules for
        // the other keys are the same as in the Oracle fragment.
        MergeQuery.Append(" and new.dt_last_proc_datetime > doc_dim.dt_last_proc_datetime and new.action_type = 0 " +
        "then update set " +
            // doc_dim.tsf_class_key Name of the most recent TSF class Autoclass/Review sessions Update in this dimension only. Select * from tsf_class_dim where tsf_class_id = x
            "doc_dim.tsf_class_key = CASE WHEN (new.tsf_class_key != -1) THEN new.tsf_class_key ELSE doc_dim.tsf_class_key END, " +
            // doc_dim.form_type_key Form type of the most recent TSF class Autoclass/Review sessions Update in this dimension only. Select * from form_type_dim where form_type_id = x
            "doc_dim.form_type_key = CASE WHEN (new.form_type_key != -1) THEN new.form_type_key ELSE doc_dim.form_type_key END, " +
            // doc_dim.doc_class_key Name of the most recent Doc class Autoclass/Review sessions Update in this dimension only. Select * from doc_class_dim where doc_class_id = x
            "doc_dim.doc_class_key = CASE WHEN (new.doc_class_key != -1) THEN new.doc_class_key ELSE doc_dim.doc_class_key END, " +
            // doc_dim.last_proc_date_key Date of last processing Autoclass/Review sessions Update in this dimension only.
            "doc_dim.last_proc_date_key = new.last_proc_date_key, " +
            // doc_dim.last_proc_time_key Time of last processiong Autoclass/Review sessions Update in this dimension only.
            "doc_dim.last_proc_time_key = new.last_proc_time_key, " +
            // doc_dim.dt_last_proc_datetime Date and Time of last processing Autoclass/Review sessions Update in this dimension only.
            "doc_dim.dt_last_proc_datetime = new.dt_last_proc_datetime, " +
            // doc_dim.last_proc_user_key User who processed the document last Autoclass/Review sessions Update in this dimension only.
            "doc_dim.last_proc_user_key = new.last_proc_user_key, " +
            // doc_dim.last_proc_station_key Station where the last processing took place Autoclass/Review sessions Update in this dimension only.
            "doc_dim.last_proc_station_key = new.last_proc_station_key, " +
            // doc_dim.is_exported Indicates if the document has been exported Autoclass/Review sessions Update in this dimension only.
            "doc_dim.is_exported = new.is_exported, " +
            // doc_dim.export_date_key Date of last export Autoclass/Review sessions Update in this dimension only.
            "doc_dim.export_date_key = new.export_date_key, " +
            // doc_dim.export_time_key Time of last export Autoclass/Review sessions Update in this dimension only.
            "doc_dim.export_time_key = new.export_time_key, " +
            // doc_dim.group_value_key group_value Autoclass/Review sessions Update in this dimension only.
            "doc_dim.group_value_key = CASE WHEN (new.group_value_key != -1) THEN new.group_value_key ELSE doc_dim.group_value_key END, " +
            "doc_dim.original_doc_id = CASE WHEN (new.original_doc_id !='Not set') THEN new.original_doc_id ELSE doc_dim.original_doc_id END, " +
            "doc_dim.product_key = CASE WHEN (new.product_key != -1) THEN new.product_key ELSE doc_dim.product_key END, " +
            "doc_dim.etl_job_key = {2} ");
        // note: this is common for all review/autoclass/
        #endregion

        return MergeQuery;
    }
}
