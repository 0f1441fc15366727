/*
 * Loads document session snapshot rows into a fact table in two stages. The rows are first staged
 * into a temporary table through the base class's BulkLoad. PerformUpdates then fills in surrogate
 * keys on those staged rows by matching natural ids against doc_dim, batch_dim and
 * batch_sess_snapshot_fact. Finally it copies the staged rows into the destination table. Before
 * each statement it checks for a manual service stop and throws ServiceStoppingException, so a
 * stop partway leaves the earlier statements' changes in place.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;
using System.Text;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load;

/// <summary>
/// Loads data from a Doc Session Snapshot DataTable into a destination DBMS.
/// </summary>
internal class LoadDocSessionSnapshot : LoadDataTaskBase, ILoadDataTask
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="tDocSessionSnapshot">DataTable containing Doc_Sess_Snapshot values.</param>
    /// <param name="dbProvider">Database connection.</param>
    public LoadDocSessionSnapshot(DataTable tDocSessionSnapshot, IDBMSProvider dbProvider) : base(tDocSessionSnapshot, dbProvider)
    {        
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
        // Only delegates to the base class; this class adds no loading behaviour of its own.
        return base.BulkLoad();
    }

    /// <summary>
    /// Perform dimension updates.
    /// </summary>
    /// <returns>Number of updated rows.</returns>
    public int PerformUpdates()
    {
        // Accumulates the counts from all four statements, so it is not a count of distinct rows.
        // For example, 10 staged rows that all match in every step yield 10 + 10 + 10 + 10 = 40.
        int retVal = 0;

        // When nothing was staged, the method returns 0 without sending any statement to the
        // database.
        if (GetInsertedRowCount() > 0)
        {
            int rowsAffected = 0;

            // 1.) doc update
            _logger.LogInfo(GetType(), "Updating document keys ...");

            // Checking for a stop before every statement lets a stop request interrupt the
            // sequence between steps.
            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            // A correlated update that copies doc_key from doc_dim by doc_id. The exists clause
            // limits it to staged rows that have a match, so unmatched rows keep their current
            // doc_key rather than being set to NULL. The chained assignment records the step's
            // count and adds it to the total in one expression.
            retVal += rowsAffected = _dbProvider.ExecuteNonQuery(string.Format("update {0} set {0}.doc_key = "+
                                                        "(select doc_dim.doc_key " +
                                                        "from doc_dim " +
                                                        "where {0}.doc_id = doc_dim.doc_id)  " +
                                                        "where exists (select 1 from doc_dim where {0}.doc_id = doc_dim.doc_id)",
                                                        _tempTable));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());

            // 2.) batch update
            _logger.LogInfo(GetType(), "Updating batch keys ...");

            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            // Uses the same matched-only pattern as the document step, resolving batch_key by
            // batch_id.
            retVal += rowsAffected = _dbProvider.ExecuteNonQuery(string.Format("update {0} set {0}.batch_key = " +
                                                        "(select batch_dim.batch_key " +
                                                        "from batch_dim " +
                                                        "where {0}.batch_id = batch_dim.batch_id)  " +
                                                        "where exists (select 1 from batch_dim where {0}.batch_id = batch_dim.batch_id) ",
                                                        _tempTable));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());

            // 3.) batch session snapshot update
            _logger.LogInfo(GetType(), "Updating batch session snapshot keys ...");

            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            // Resolves batch_sess_snapshot_key by batch_sess_id. Staged rows with no matching
            // batch session keep their existing key value.
            retVal += rowsAffected = _dbProvider.ExecuteNonQuery(string.Format("update {0} set {0}.batch_sess_snapshot_key = " +
                                                        "(select batch_sess_snapshot_fact.batch_sess_snapshot_key " +
                                                        "from batch_sess_snapshot_fact " +
                                                        "where {0}.batch_sess_id = batch_sess_snapshot_fact.batch_sess_id)  " +
                                                        "where exists (select 1 from batch_sess_snapshot_fact where {0}.batch_sess_id = batch_sess_snapshot_fact.batch_sess_id) ",
                                                        _tempTable));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());


            // 4.) Lastly insert the doc session snapshot fact values
            _logger.LogInfo(GetType(), "Inserting document session snapshot facts ...");

            if (Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                throw new DorvolinException.ServiceStoppingException();

            // build insert statement depending on the underlying DBMS.
            StringBuilder insertStatement = new StringBuilder();

            // The {0} placeholder becomes the destination table and {1} becomes the temporary
            // table when string.Format runs before execution.
            insertStatement.Append("insert  into {0} (");

            /*
             * ORACLE
             * This should be the doc sess snapshot fact sequence.
             */
            if (_dbProvider is OracleDataProvider)
            {
                // On Oracle only, the key column is named here and its sequence value is selected
                // below, which keeps the two lists the same length. Other providers do not supply
                // this column.
                insertStatement.Append("doc_sess_snapshot_key,");
            }

            insertStatement.Append("batch_sess_snapshot_key, mod_key, station_key, user_key, batch_key, doc_key, end_date_key, " +
            "end_time_key, dt_end_datetime, session_type, key_strok_num, ms_in_ocr, ms_in_extr, ms_in_class, doc_sess_duration_ms, " + 
            "is_confly_classified, class_confidence_perc, page_num, field_num, etl_job_key ");
            insertStatement.Append(")");

            insertStatement.Append("select ");
            /*
             * ORACLE
             * This should be the doc sess snapshot fact sequence.
             */
            if (_dbProvider is OracleDataProvider)
            {
                insertStatement.Append("doc_sess_snapshot_fact_seq.nextval,");
            }

            // This select list must name the same columns in the same order as the insert list
            // above, because values are matched to columns by position.
            insertStatement.Append("batch_sess_snapshot_key, mod_key, station_key, user_key, batch_key, doc_key, end_date_key, end_time_key, " +
                "dt_end_datetime, session_type, key_strok_num, ms_in_ocr, ms_in_extr, ms_in_class, doc_sess_duration_ms, is_confly_classified, " +
                "class_confidence_perc, page_num, field_num, etl_job_key ");
            insertStatement.Append("from {1}");

            // Every staged row is inserted, whether or not its keys were resolved in the earlier
            // steps.
            retVal += rowsAffected = _dbProvider.ExecuteMergeQuery(string.Format(insertStatement.ToString(), _tableName, _tempTable));

            _logger.LogInfo(GetType(), "{0} rows affected ", rowsAffected.ToString());
        }
        return retVal;
    }
}
