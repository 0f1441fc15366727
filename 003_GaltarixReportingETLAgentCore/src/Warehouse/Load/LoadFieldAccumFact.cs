/*
 * Fills field_accum_fact from the inherited temp table through a fixed chain of MERGE statements
 * in PerformUpdates, which runs only when GetInsertedRowCount reports rows. The first four
 * statements copy surrogate keys from doc_dim, batch_dim, field_dim and field_column_dim into the
 * temp rows, matched by id or name. The fact table then gets a default row for each five-part key
 * it lacks, and field_accum_key is copied back into the temp rows. The remaining steps push
 * measures into field_accum_fact, each gated by a date or a session_type bit, with SQL Server or
 * Oracle text chosen by the provider's type.
 */
using System.Data;
using System.Text;
using System.Data.OleDb;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;


namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    //FIELD_ACCUM_FACT
    internal class LoadFieldAccumFact : LoadDataTaskBase, ILoadDataTask
    {
        /// <summary>
        /// Set once by the constructor and written as etl_job_key into each fact row that the
        /// new-record merge inserts.
        /// </summary>
        int _etlJobKey = -1;
        public LoadFieldAccumFact(DataTable tFieldAccumFact, IDBMSProvider dbProvider, int etlJobKey)
            : base(tFieldAccumFact, dbProvider)
        {
            _etlJobKey = etlJobKey;
        }

        public override void CleanupTempData()
		{
			base.CleanupTempData();
		}

		public override void DisposeData()
		{
			base.DisposeData();
		}

        /// <summary>
        /// Returns the base class count unchanged; this class adds no load logic of its own.
        /// </summary>
        public override int BulkLoad()
        {
            int totalBulkLoadCount = base.BulkLoad();
            return totalBulkLoadCount;
        }
        /// <summary>
        /// Returns the sum of rows affected across all statements, or 0 without running any when no
        /// rows were inserted. The order matters: finding or inserting fact rows needs the four
        /// dimension keys first, and every later step joins on field_accum_key, which the temp rows
        /// hold only after the copy-back step.
        /// </summary>
        public int PerformUpdates()
        {
            int totalUpdateCount = 0;
			int rowAffected = 0;
            // The temp table is the source of every step and also the target of the key-copying
            // merges, which write the resolved keys back into it.
            string mergeTable = _tempTable;
			
            if (GetInsertedRowCount() > 0)
            {
                _logger.LogInfo(GetType(), "Updating document keys ...");
                // A stop request is checked before each statement, so a requested stop ends the
                // chain at the next step boundary with ServiceStoppingException.
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();

                StringBuilder builder = new StringBuilder();
                // Copies doc_key from doc_dim into each temp row whose doc_id matches; with no
                // not-matched branch, a temp row whose doc_id is absent from doc_dim keeps
                // whatever doc_key it already had.
                builder.Append("merge into {0} tmp using ");
                builder.Append("( ");
                builder.Append("select doc_key, doc_id from doc_dim ");
                builder.Append(") new on (tmp.doc_id = new.doc_id) ");
                builder.Append("when matched then update set ");
                builder.Append("tmp.doc_key = new.doc_key ");
                // The chained assignment keeps this statement's count in rowAffected for the log
                // line and also adds it to the running total.
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());
                
                _logger.LogInfo(GetType(), "Updating batch keys ...");
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                builder = new StringBuilder();
                // Same lookup as for documents, resolving batch_key from batch_dim by batch_id.
                builder.Append("merge into {0} tmp using ");
                builder.Append("( ");
                builder.Append("select batch_key, batch_id from batch_dim ");
                builder.Append(") new on (tmp.batch_id = new.batch_id) ");
                builder.Append("when matched then update set ");
                builder.Append("tmp.batch_key = new.batch_key ");
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                _logger.LogInfo(GetType(), "Updating field keys ...");
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                builder = new StringBuilder();
                // Resolved by field_name rather than an id, so a temp row only gets a key if
                // field_dim already holds that exact name.
                builder.Append("merge into {0} tmp using ");
                builder.Append("( ");
                builder.Append("select field_key, field_name from field_dim ");
                builder.Append(") new on (tmp.field_name = new.field_name) ");
                builder.Append("when matched then update set ");
                builder.Append("tmp.field_key = new.field_key ");
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                _logger.LogInfo(GetType(), "Updating field column keys ...");
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                builder = new StringBuilder();
                // Resolved by field_column_name, so field_column_dim must already hold each name
                // in the temp table for its rows to get a key.
                builder.Append("merge into {0} tmp using ");
                builder.Append("( ");
                builder.Append("select field_column_key, field_column_name from field_column_dim ");
                builder.Append(") new on (tmp.field_column_name = new.field_column_name) ");
                builder.Append("when matched then update set ");
                builder.Append("tmp.field_column_key = new.field_column_key ");
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                _logger.LogInfo(GetType(), "Merging new records  ... ");
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                // The merge for SQL Server is okay, but it doesn't seem to work in Oracle, so use conditional query based on db provider.
                builder = _dbProvider is SqlDataProvider ? GetMergeExistingAndNewMSSQL() : GetMergeExistingAndNewOracle();
                // {0} is the fact table name from the base class, {1} the temp table and {2} the
                // job key stamped on inserted rows. Only missing five-part keys are inserted; temp
                // rows that match an existing fact row change nothing at this step.
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), _tableName, mergeTable, _etlJobKey));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                _logger.LogInfo(GetType(), "Updating new field accum fact keys ...");
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                builder = new StringBuilder();
                // Copies field_accum_key back into the temp rows by the same five-part key, so
                // rows inserted just now and rows that already existed both get their key before
                // the measure steps join on it.
                builder.Append("merge into {0} tmp using ");
                builder.Append("( ");
                builder.Append("select field_accum_key, batch_key, doc_key, field_key, field_column_key, field_tbl_index from field_accum_fact ");
                builder.Append(") new on (tmp.batch_key = new.batch_key and tmp.doc_key = new.doc_key and tmp.field_key = new.field_key and tmp.field_column_key = new.field_column_key and tmp.field_tbl_index = new.field_tbl_index) ");
                builder.Append("when matched then update set ");
                builder.Append("tmp.field_accum_key = new.field_accum_key ");
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                _logger.LogInfo(GetType(), "Update the additive/cumulative values ... ");
                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                // This step has no date check, so each run adds the temp table's key strokes onto
                // the stored totals.
                builder = _dbProvider is SqlDataProvider ? GetUpdateAdditiveAccumulativeValuesMSSQL() : GetUpdateAdditiveAccumulativeValuesOracle();
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                _logger.LogInfo(GetType(), "Update values that are always set/updated, regardless of session type ... ");
                // Every temp row takes part whatever its session_type; only a strictly later
                // dt_last_sess changes the fact row.
                builder = _dbProvider is SqlDataProvider ? GetUpdateAlwaysRegardlessOfSessionTypeMSSQL() : GetUpdateAlwaysRegardlessOfSessionTypeOracle();
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                _logger.LogInfo(GetType(), "Update recognition set/update values that are only set in the first recognition session ... ");
                // The 1 passed below is the session_type bit that source rows must carry; the
                // latest-recognition step selects rows by the same bit.
                builder = _dbProvider is SqlDataProvider ? GetUpdateRecognitionSetValuesFirstMSSQL() : GetUpdateRecognitionSetValuesFirstOracle();
                // This step runs before the latest-recognition step moves dt_last_recog forward,
                // so its "<=" test compares against the date of the recognition stored so far.
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable, 1));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                _logger.LogInfo(GetType(), "Update latest recognition set/update values ... ");
                builder = _dbProvider is SqlDataProvider ? GetUpdateRecognitionSetValuesLatestMSSQL() : GetUpdateRecognitionSetValuesLatestOracle();
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable, 1));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                _logger.LogInfo(GetType(), "Update correction set/update values ... ");
                builder = _dbProvider is SqlDataProvider ? GetUpdateCorrectionSetMSSQL() : GetUpdateCorrectionSetOracle();
                // Bit 8 of session_type selects the rows here; for example session_type 10 gives
                // 10 & 8 = 8 and takes part, while session_type 2 gives 0 and is skipped.
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable, 8));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());

                if (Semaphore.GetInstance().IsManualServiceStopRequested())
                    throw new ServiceStoppingException();
                _logger.LogInfo(GetType(), "Update validation set/update values  ... ");
                builder = _dbProvider is SqlDataProvider ? GetUpdateValidationSetMSSQL() : GetUpdateValidationSetOracle();
                // Bit 2 selects the rows here, so a session_type of 10 (8 + 2) feeds both this
                // step and the correction step.
                totalUpdateCount += rowAffected = _dbProvider.ExecuteMergeQuery(string.Format(builder.ToString(), mergeTable, 2));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());
            }
            // A row touched by several steps is counted once per step, and the key-copying steps
            // count temp rows rather than fact rows.
            return totalUpdateCount;
        }

        #region private helper methods
        /// <summary>
        /// Oracle form of the validation update; {0} is the temp table and {1} a session_type bit,
        /// tested with bitand because Oracle SQL has no &amp; operator. The date test sits in the
        /// update's WHERE clause and is strict, so a source row dated the same as the stored
        /// dt_last_valid changes nothing, while a fact row still holding the 1753-01-01 default
        /// date takes any real validation date.
        /// </summary>
        private StringBuilder GetUpdateValidationSetOracle()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("MERGE INTO field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("chars_validated_num, ");
            builder.Append("field_recog_status_key, ");
            builder.Append("session_type, ");
            builder.Append("dt_last_valid ");
            builder.Append("from {0} where bitand(session_type, {1}) = {1} ) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append("field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched ");
            builder.Append("then update set ");
            builder.Append("chars_validated_num = new.chars_validated_num, ");
            builder.Append("field_recog_status_key = new.field_recog_status_key, ");
            builder.Append("dt_last_valid = new.dt_last_valid ");            
            builder.Append("where new.dt_last_valid > field_accum_fact.dt_last_valid ");
            return builder;
        }

        /// <summary>
        /// SQL Server form of the validation update: &amp; does the bit test, and the same strict
        /// dt_last_valid test is written as an extra WHEN MATCHED condition.
        /// </summary>
        private StringBuilder GetUpdateValidationSetMSSQL()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("merge into field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("chars_validated_num, ");
            builder.Append("field_recog_status_key, ");
            builder.Append("session_type, ");
            builder.Append("dt_last_valid ");
            builder.Append("from {0} where session_type & {1} = {1} ) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append("field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched and new.dt_last_valid > field_accum_fact.dt_last_valid ");
            builder.Append("then update set ");
            builder.Append("chars_validated_num = new.chars_validated_num, ");
            builder.Append("field_recog_status_key = new.field_recog_status_key, ");
            builder.Append("dt_last_valid = new.dt_last_valid; ");
            return builder;
        }

        /// <summary>
        /// Oracle form of the correction update; the four *_chars_num counters replace the stored
        /// ones rather than adding to them, and only a strictly later dt_last_correc applies, so an
        /// older or equally dated correction session leaves the row untouched.
        /// </summary>
        private StringBuilder GetUpdateCorrectionSetOracle()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("MERGE INTO field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("conf_corr_chars_num, ");
            builder.Append("conf_incorr_chars_num, ");
            builder.Append("unconf_corr_chars_num, ");
            builder.Append("unconf_incorr_chars_num, ");            
            builder.Append("session_type, ");
            builder.Append("dt_last_correc ");
            builder.Append("from {0} where bitand(session_type, {1}) = {1} ) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append("field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched ");
            builder.Append("then update set ");
            builder.Append("conf_corr_chars_num = new.conf_corr_chars_num, ");
            builder.Append("conf_incorr_chars_num = new.conf_incorr_chars_num, ");
            builder.Append("unconf_corr_chars_num = new.unconf_corr_chars_num, ");
            builder.Append("unconf_incorr_chars_num = new.unconf_incorr_chars_num, ");
            builder.Append("dt_last_correc = new.dt_last_correc ");
            builder.Append("where new.dt_last_correc > field_accum_fact.dt_last_correc ");
            return builder;
        }

        /// <summary>
        /// SQL Server form of the correction update, with the strict dt_last_correc test as a WHEN
        /// MATCHED condition and &amp; for the session_type bit test.
        /// </summary>
        private StringBuilder GetUpdateCorrectionSetMSSQL()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("merge into field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("conf_corr_chars_num, ");
            builder.Append("conf_incorr_chars_num, ");
            builder.Append("unconf_corr_chars_num, ");
            builder.Append("unconf_incorr_chars_num, ");
            builder.Append("session_type, ");
            builder.Append("dt_last_correc ");
            builder.Append("from {0} where session_type & {1} = {1} ) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append("field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched and new.dt_last_correc > field_accum_fact.dt_last_correc ");
            builder.Append("then update set ");
            builder.Append("conf_corr_chars_num = new.conf_corr_chars_num, ");
            builder.Append("conf_incorr_chars_num = new.conf_incorr_chars_num, ");
            builder.Append("unconf_corr_chars_num = new.unconf_corr_chars_num, ");
            builder.Append("unconf_incorr_chars_num = new.unconf_incorr_chars_num, ");
            builder.Append("dt_last_correc = new.dt_last_correc; ");
            return builder;
        }

        /// <summary>
        /// Oracle form of the first-recognition update; it writes original_value,
        /// field_confidence_perc, chars_recognized_num and conf_chars_num but not dt_last_recog. It
        /// fires when the source date is not after the stored one or the stored date is still the
        /// 1753-01-01 default from the insert step. Example: a new fact row holds 1753-01-01, so
        /// its first session's values are written; once the latest step stores that session's date,
        /// a later session fails the &lt;= test and these columns keep their values, while an
        /// earlier-dated session passes it.
        /// </summary>
        private StringBuilder GetUpdateRecognitionSetValuesFirstOracle()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("MERGE INTO field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("original_value, ");
            builder.Append("field_confidence_perc, ");
            builder.Append("chars_recognized_num, ");
            builder.Append("conf_chars_num, ");
            builder.Append("session_type, ");
            builder.Append("dt_last_recog ");
            builder.Append("from {0} where bitand(session_type, {1}) = {1} ) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append(" field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched ");
            builder.Append("then update set ");
            builder.Append("original_value = new.original_value, ");
            builder.Append("field_confidence_perc = new.field_confidence_perc, ");
            builder.Append("chars_recognized_num = new.chars_recognized_num, ");
            builder.Append("conf_chars_num = new.conf_chars_num ");

            builder.Append("where (new.dt_last_recog <= field_accum_fact.dt_last_recog ");
            builder.Append(" or field_accum_fact.dt_last_recog = to_date('1753-01-01 00:00:00', 'YYYY-MM-DD HH24:MI:SS')) ");
            return builder;
        }

        /// <summary>
        /// SQL Server form of the first-recognition update, with the default date given as a string
        /// literal that the server converts when comparing it with dt_last_recog.
        /// </summary>
        private StringBuilder GetUpdateRecognitionSetValuesFirstMSSQL()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("merge into field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("original_value, ");
            builder.Append("field_confidence_perc, ");
            builder.Append("chars_recognized_num, ");
            builder.Append("conf_chars_num, ");
            builder.Append("session_type, ");
            builder.Append("dt_last_recog ");
            builder.Append("from {0} where session_type & {1} = {1} ) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append(" field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched and (new.dt_last_recog <= field_accum_fact.dt_last_recog ");
            builder.Append(" or field_accum_fact.dt_last_recog = '1753-01-01 00:00:00') ");
            builder.Append("then update set ");
            builder.Append("original_value = new.original_value, ");
            builder.Append("field_confidence_perc = new.field_confidence_perc, ");
            builder.Append("chars_recognized_num = new.chars_recognized_num, ");
            builder.Append("conf_chars_num = new.conf_chars_num; ");
            return builder;
        }

        /// <summary>
        /// Oracle form of the latest-recognition update. original_value is also written by the
        /// first-recognition step, so it ends up from whichever of the two steps last fired for the
        /// row: a later session's value via this step, an earlier-dated one via the other.
        /// </summary>
        private StringBuilder GetUpdateRecognitionSetValuesLatestOracle()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("MERGE INTO field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("original_value, ");
            builder.Append("field_recog_status_key, ");
            builder.Append("session_type, ");
            builder.Append("dt_last_recog ");
            builder.Append("from {0} where bitand(session_type, {1}) = {1}) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append(" field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched ");
            builder.Append("then update set ");
            builder.Append("original_value = new.original_value, ");
            builder.Append("field_recog_status_key = new.field_recog_status_key, ");
            builder.Append("dt_last_recog = new.dt_last_recog ");
            // Strictly newer recognition only; it also moves dt_last_recog, which the
            // first-recognition step has read before.
            builder.Append("where new.dt_last_recog > field_accum_fact.dt_last_recog ");
            return builder;
        }

        /// <summary>
        /// SQL Server form of the latest-recognition update, with the strict dt_last_recog test as
        /// a WHEN MATCHED condition.
        /// </summary>
        private StringBuilder GetUpdateRecognitionSetValuesLatestMSSQL()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("merge into field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("original_value, ");
            builder.Append("field_recog_status_key, ");
            builder.Append("session_type, ");
            builder.Append("dt_last_recog ");
            builder.Append("from {0} where session_type & {1} = {1} ) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append(" field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched and new.dt_last_recog > field_accum_fact.dt_last_recog ");
            builder.Append("then update set ");
            builder.Append("original_value = new.original_value, ");
            builder.Append("field_recog_status_key = new.field_recog_status_key, ");
            builder.Append("dt_last_recog = new.dt_last_recog; ");
            return builder;
        }

        /// <summary>
        /// Oracle form of the update applied whatever the session type: every temp row is read, and
        /// only a strictly later dt_last_sess changes the fact row. field_value and dt_last_sess
        /// are overwritten; group_value_key keeps its stored value when the source holds -1, and
        /// is_deleted can be raised to 1 here but never cleared. Example: stored group_value_key 7
        /// and is_deleted 1, source -1 and 0 with a later date: the row keeps 7 and 1 while
        /// field_value changes.
        /// </summary>
        private static StringBuilder GetUpdateAlwaysRegardlessOfSessionTypeOracle()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("MERGE INTO field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("field_value, ");
            builder.Append("group_value_key, ");
            builder.Append("dt_last_sess, ");
            builder.Append("is_deleted ");
            builder.Append("from {0}) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append(" field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched ");
            builder.Append("then update set ");
            builder.Append("field_value = new.field_value, ");
            builder.Append("group_value_key = CASE WHEN (new.group_value_key!= -1) THEN new.group_value_key ELSE field_accum_fact.group_value_key END, ");
            builder.Append("dt_last_sess = new.dt_last_sess, ");
            builder.Append("is_deleted = CASE WHEN (new.is_deleted = 1) THEN new.is_deleted ELSE field_accum_fact.is_deleted END ");
            builder.Append("where new.dt_last_sess > field_accum_fact.dt_last_sess ");
            return builder;
        }

        /// <summary>
        /// SQL Server form of the same update, with the dt_last_sess test as a WHEN MATCHED
        /// condition and the same CASE rules for group_value_key and is_deleted.
        /// </summary>
        private static StringBuilder GetUpdateAlwaysRegardlessOfSessionTypeMSSQL()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("merge into field_accum_fact ");
            builder.Append("using ");
            builder.Append("( ");
            builder.Append("select ");
            builder.Append("field_accum_key, ");
            builder.Append("field_value, ");
            builder.Append("group_value_key, ");
            builder.Append("dt_last_sess, ");
            builder.Append("is_deleted ");
            builder.Append("from {0}) new ");
            builder.Append("on ");
            builder.Append("( ");
            builder.Append(" field_accum_fact.field_accum_key = new.field_accum_key ");
            builder.Append(") ");
            builder.Append("when matched and new.dt_last_sess > field_accum_fact.dt_last_sess ");
            builder.Append("then update set ");
            builder.Append("field_value = new.field_value, ");
            builder.Append("group_value_key = CASE WHEN (new.group_value_key!= -1) THEN new.group_value_key ELSE field_accum_fact.group_value_key END, ");
            builder.Append("dt_last_sess = new.dt_last_sess, ");
            builder.Append("is_deleted = CASE WHEN (new.is_deleted = 1) THEN new.is_deleted ELSE field_accum_fact.is_deleted END; ");
            return builder;
        }

        /// <summary>
        /// Oracle form: sums key_strok_num per field_accum_key over the temp table, counting NULL
        /// as 0, and adds the sum to the stored value. Grouping leaves one source row per key,
        /// which MERGE needs because it may update a target row only once per statement. Example:
        /// temp rows 3, NULL and 5 for one key add 8, taking a stored 10 to 18; groups summing to 0
        /// or keyed -1 are skipped.
        /// </summary>
        private static StringBuilder GetUpdateAdditiveAccumulativeValuesOracle()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("MERGE INTO field_accum_fact ");
            builder.Append("USING (select field_accum_key, sum(NVL(key_strok_num, 0)) as key_strok_num ");
            builder.Append("from {0} group by field_accum_key) new ");
            builder.Append("on (field_accum_fact.field_accum_key = new.field_accum_key) ");
            builder.Append("WHEN MATCHED THEN ");
            builder.Append("UPDATE SET key_strok_num = field_accum_fact.key_strok_num + new.key_strok_num ");
            builder.Append("where new.key_strok_num > 0 and new.field_accum_key != -1 ");
            return builder;
        }

        /// <summary>
        /// SQL Server form; the filters on positive sums and key -1 appear in both the ON and WHEN
        /// MATCHED clauses, so groups failing them never match and are left out.
        /// </summary>
        private static StringBuilder GetUpdateAdditiveAccumulativeValuesMSSQL()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("MERGE INTO field_accum_fact ");
            builder.Append("USING (select field_accum_key, sum(ISNULL(key_strok_num, 0)) as key_strok_num ");
            builder.Append("from {0} group by field_accum_key) new ");
            builder.Append("on (field_accum_fact.field_accum_key = new.field_accum_key and new.key_strok_num > 0 and new.field_accum_key != -1) ");
            builder.Append("WHEN MATCHED and new.key_strok_num > 0 and new.field_accum_key != -1 ");
            builder.Append("THEN UPDATE SET key_strok_num = field_accum_fact.key_strok_num + new.key_strok_num; ");
            return builder;
        }

        /// <summary>
        /// Oracle form: inserts one default fact row for each key of batch, doc, field, field
        /// column and field_tbl_index that table {0} does not hold, drawing field_accum_key from
        /// field_accum_fact_seq. group_value_key -1 and the 1753-01-01 dates are the values that
        /// the later CASE rules and strict date tests let the first real session replace.
        /// </summary>
        private static StringBuilder GetMergeExistingAndNewOracle()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("merge into {0} tbl using ");
            builder.Append("( ");
            builder.Append("select field_accum_key, batch_key, doc_key, field_key, field_column_key, field_tbl_index, is_deleted from {1} ");
            builder.Append(") new on (tbl.batch_key = new.batch_key and tbl.doc_key = new.doc_key and tbl.field_key = new.field_key and tbl.field_column_key = new.field_column_key and tbl.field_tbl_index = new.field_tbl_index) ");
            builder.Append("when not matched then insert ");
            builder.Append("(");
            builder.Append("field_accum_key,");
            builder.Append("tbl.batch_key, tbl.doc_key, tbl.field_key, tbl.field_column_key, tbl.group_value_key, tbl.dt_last_recog, tbl.dt_last_valid, ");
            builder.Append("tbl.dt_last_correc, tbl.dt_last_review, tbl.dt_last_class, tbl.dt_last_sess, tbl.field_tbl_index, ");
            builder.Append("tbl.field_recog_status_key, tbl.key_strok_num, tbl.conf_corr_chars_num, tbl.conf_incorr_chars_num, ");
            builder.Append("tbl.unconf_corr_chars_num, tbl.unconf_incorr_chars_num, tbl.field_value, tbl.original_value, tbl.field_confidence_perc, ");
            builder.Append("tbl.chars_recognized_num, tbl.conf_chars_num, tbl.chars_validated_num, tbl.etl_job_key, tbl.is_deleted) ");
            builder.Append("values (");
            builder.Append("field_accum_fact_seq.nextval,");
            builder.Append("new.batch_key, new.doc_key, new.field_key, new.field_column_key, -1, to_date('1753-01-01','yyyy-mm-dd'), to_date('1753-01-01','yyyy-mm-dd'), ");
            builder.Append("to_date('1753-01-01','yyyy-mm-dd'), to_date('1753-01-01','yyyy-mm-dd'), to_date('1753-01-01','yyyy-mm-dd'), to_date('1753-01-01','yyyy-mm-dd'), ");
            // Values follow the column list: field_tbl_index, 5 for field_recog_status_key, 0 for
            // key_strok_num and the four correction counters, 'Not set' for field_value and
            // original_value, 0 for confidence and the three character counts, {2} for
            // etl_job_key, then the source is_deleted.
            builder.Append("new.field_tbl_index, 5, 0, 0, 0, 0, 0, 'Not set', 'Not set', 0, 0, 0, 0, {2}, new.is_deleted) ");
            return builder;
        }

        /// <summary>
        /// SQL Server form; field_accum_key is left out of the column list, so the table itself
        /// must supply it, and the default dates are string literals converted to the column type.
        /// </summary>
        private static StringBuilder GetMergeExistingAndNewMSSQL()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("merge into {0} tbl using ");
            builder.Append("( ");
            builder.Append("select field_accum_key, batch_key, doc_key, field_key, field_column_key, field_tbl_index, is_deleted from {1} ");
            builder.Append(") new on (tbl.batch_key = new.batch_key and tbl.doc_key = new.doc_key and tbl.field_key = new.field_key and tbl.field_column_key = new.field_column_key and tbl.field_tbl_index = new.field_tbl_index) ");
            builder.Append("when not matched ");
            builder.Append("then insert ");
            builder.Append("(batch_key,doc_key,field_key,field_column_key,group_value_key,dt_last_recog,dt_last_valid, ");
            builder.Append("dt_last_correc,dt_last_review,dt_last_class,dt_last_sess,field_tbl_index, ");
            builder.Append("field_recog_status_key,key_strok_num,conf_corr_chars_num,conf_incorr_chars_num, ");
            builder.Append("unconf_corr_chars_num,unconf_incorr_chars_num,field_value,original_value,field_confidence_perc, ");
            builder.Append("chars_recognized_num,conf_chars_num,chars_validated_num,etl_job_key,is_deleted) ");
            builder.Append("values (new.batch_key, new.doc_key, new.field_key, new.field_column_key, -1, '1753-01-01 00:00:00', ");
            builder.Append("'1753-01-01 00:00:00', '1753-01-01 00:00:00', '1753-01-01 00:00:00', '1753-01-01 00:00:00', '1753-01-01 00:00:00', ");
            builder.Append("new.field_tbl_index, 5, 0, 0, 0, 0, 0, 'Not set', 'Not set', 0, 0, 0, 0, {2}, new.is_deleted) ");
            return builder;
        }

        #endregion
    }
}
