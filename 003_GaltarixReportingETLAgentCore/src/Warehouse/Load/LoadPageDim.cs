/*
 * Resolves surrogate keys in a bulk-loaded temporary page table and merges its rows into PAGE_DIM,
 * using SQL Server or Oracle statement text chosen by the provider's type. PerformUpdates runs a
 * fixed sequence. First, three MERGEs fill doc_key, batch_key and page_key in the temporary table
 * from doc_dim, batch_dim and page_dim. Next, one MERGE updates or inserts page_dim rows. Last,
 * three MERGEs refresh the review, classification and creation columns. The private builders
 * return text with placeholders that PerformUpdates fills through string.Format. The ETL job key
 * given to the constructor is stamped on the rows written, and nothing runs unless
 * GetInsertedRowCount reports rows.
 */
using System.Threading;
using System.Data;
using System.Xml.XPath;

using System.Text;
using System.Resources;

using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.Common;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;
using Galtarix.Reporting.ETLAgent.Core.Threading;


namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    /// <summary>
    /// Responsible for loading data to the PAGE_DIM table.
    /// </summary>
    internal class LoadPageDim : LoadDataTaskBase, ILoadDataTask
    {
        /// <summary>
        /// ETL job key written into etl_job_key of the page_dim rows this task inserts or updates.
        /// It is formatted straight into the SQL text rather than passed as a parameter.
        /// </summary>
        private int _etlJobKey;

		#region ILoadDataTask Members
        /// <summary>
        /// Constructor that accepts the PAGE_DIM structured table and
        /// a valid DBMS provider.
        /// </summary>
        public LoadPageDim(DataTable tPageDim, IDBMSProvider dbProvider, int etlJobKey)
            : base(tPageDim, dbProvider)
		{
            this._etlJobKey = etlJobKey;
		}
		
		/// <summary>
		/// Purges data in the temporary table created for loading.
		/// </summary>
		public override void CleanupTempData()
		{
			base.CleanupTempData();
		}
		
		/// <summary>
		/// Manually clears all record data released in the temporary table.
		/// </summary>
		public override void DisposeData()
		{
			base.DisposeData();
		}

		/// <summary>
		/// Creates the temporary table using the CreateTableStructure, then invokes the
		/// BulkCopy API.
		/// </summary>
		public override int BulkLoad()
		{
			return base.BulkLoad();
		}

        /// <summary>
        /// Adds additional information to the temporary table and updates its contents. 
        /// If there are new records to load, then merges all rows from the temporary table 
        /// into the PAGE_DIM warehouse table.
        /// 
        /// This method assumes that the database provider has been started or is in
        /// transaction state.
        /// </summary>
        /// <returns>Number of rows updated in the table.</returns>
        public int PerformUpdates()
        {
            // Sum of the counts from all seven statements, so a row is counted once for each
            // statement that touches it. If each key lookup reports 10 rows, the three lookups
            // alone add 30 before the page_dim merge is counted.
            int rowsAffected = 0;
            int inserted = 0;

            // With no rows loaded, no statement runs and 0 is returned.
            if (this.GetInsertedRowCount() > 0) // there are rows to load
            {
                string tempTable = this._tempTable;


                // update document key
                this._logger.LogInfo(this.GetType(), "Updating document keys  ... ");
                // Checked before every statement. The exception leaves the remaining statements
                // unrun, and what happens to work already done depends on the caller's
                // transaction.
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }
  
                StringBuilder sb1 = new StringBuilder();
                sb1.Append("merge into {0} tmp using ");
                sb1.Append("( ");
                sb1.Append("select doc_key, doc_id from doc_dim ");
                sb1.Append(") new on (tmp.doc_id = new.doc_id) ");
                sb1.Append("when matched then update set ");
                sb1.Append("tmp.doc_key = new.doc_key ");
                // The temporary table's doc_key is set from doc_dim by matching doc_id. Rows with
                // no matching document keep their current doc_key.
                rowsAffected += inserted = this._dbProvider.ExecuteMergeQuery(string.Format(sb1.ToString(), tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());


                // update batch key
                this._logger.LogInfo(this.GetType(), "Updating batch keys  ... ");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                StringBuilder sb2 = new StringBuilder();
                sb2.Append("merge into {0} tmp using ");
                sb2.Append("( ");
                sb2.Append("select batch_key, batch_id from batch_dim ");
                sb2.Append(") new on (tmp.batch_id = new.batch_id) ");
                sb2.Append("when matched then update set ");
                sb2.Append("tmp.batch_key = new.batch_key ");
                // Same lookup for batch_key through batch_id in batch_dim. Rows without a match
                // keep their batch_key.
                rowsAffected += inserted = this._dbProvider.ExecuteMergeQuery(string.Format(sb2.ToString(), tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());

                // update page key
                this._logger.LogInfo(this.GetType(), "Updating page keys ... ");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                StringBuilder sb3 = new StringBuilder();
                sb3.Append("merge into {0} tmp using ");
                sb3.Append("( ");
                sb3.Append("select page_key, page_id from page_dim ");
                sb3.Append(") new on (tmp.page_id = new.page_id) ");
                sb3.Append("when matched then update set ");
                sb3.Append("tmp.page_key = new.page_key ");
                // page_key must be resolved before the page_dim merge below, which matches on it.
                // A page_id not yet in page_dim leaves that row's page_key unchanged.
                rowsAffected += inserted = this._dbProvider.ExecuteMergeQuery(string.Format(sb3.ToString(), tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());

                // merge the two tables
                this._logger.LogInfo(this.GetType(), "Merging page_dim records  ... ");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }


                // SqlDataProvider gets the SQL Server text and every other provider gets the
                // Oracle text. The fragment is spliced in after 'when matched', so the SQL Server
                // version starts with extra match conditions and the Oracle version with 'then
                // update set'.
                StringBuilder updateSql = this._dbProvider is SqlDataProvider ? GetUpdateLastProcDataMSSQL() : GetUpdateLastProcDataOracle();
               
                StringBuilder sb4 = new StringBuilder();
                sb4.Append("merge into {0} using ");
                sb4.Append("( ");
                sb4.Append("select page_key, page_id, batch_key, doc_key, last_proc_date_key, last_proc_time_key, dt_last_proc_datetime,create_date_key,create_time_key,dt_create_datetime, ");
                sb4.Append("initial_tsf_class_key, tsf_class_key, is_exported, classified_date_key, classified_time_key, dt_last_class_datetime,reviewed_date_key,reviewed_time_key,review_user_key,dt_last_review_datetime, original_page_id, product_key ");
                sb4.Append("from {1} ");
                // page_dim rows with page_key -1 can never match. A temporary row whose page_key
                // is still -1 therefore falls to the insert branch, and an existing -1 row is
                // never updated by this merge.
                sb4.Append(") new on ({0}.page_key = new.page_key and {0}.page_key != -1) ");
                sb4.Append("when matched ");
                sb4.Append(updateSql.ToString());
                sb4.Append("when not matched then insert ");
                sb4.Append("( ");

                // On Oracle the new page_key comes from page_dim_seq. On other providers the
                // column is left out of the insert list.
                if (this._dbProvider is OracleDataProvider)
                {
                    sb4.Append("page_key,");
                }
                sb4.Append("page_id, batch_key, doc_key, last_proc_date_key, last_proc_time_key, dt_last_proc_datetime,create_date_key,create_time_key,dt_create_datetime, ");
                sb4.Append("initial_tsf_class_key, tsf_class_key, is_exported,classified_date_key,classified_time_key,dt_last_class_datetime,reviewed_date_key,reviewed_time_key,review_user_key,dt_last_review_datetime, etl_job_key, original_page_id, product_key ");
                sb4.Append(") ");
                sb4.Append("values ");
                sb4.Append("( ");

                if (this._dbProvider is OracleDataProvider)
                {
                    sb4.Append("page_dim_seq.nextval,");
                }
                sb4.Append("new.page_id, new.batch_key, new.doc_key, new.last_proc_date_key, new.last_proc_time_key, new.dt_last_proc_datetime,new.create_date_key,new.create_time_key,new.dt_create_datetime, ");
                // Only inserted rows take {2}, the ETL job key, since etl_job_key is not in the
                // source select.
                sb4.Append("new.initial_tsf_class_key, new.tsf_class_key, new.is_exported,new.classified_date_key,new.classified_time_key,new.dt_last_class_datetime,new.reviewed_date_key,new.reviewed_time_key,new.review_user_key,new.dt_last_review_datetime, {2}, new.original_page_id, new.product_key ");
                sb4.Append(") ");

                // {0} is the target table name, {1} the temporary table and {2} the ETL job key.
                // {2} also fills the placeholder inside the spliced update fragment, because that
                // fragment is appended before formatting.
                rowsAffected += inserted = this._dbProvider.ExecuteMergeQuery(string.Format(sb4.ToString(), this._tableName,tempTable, this._etlJobKey));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());


                // update the review data
                this._logger.LogInfo(this.GetType(), "Updating review data  ... ");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                // This statement and the next match on the temporary table's page_key as resolved
                // before the page_dim merge. That merge does not write page_key back, so rows it
                // just inserted take part only if their page_key was already other than -1.
                StringBuilder updateSql2 = this._dbProvider is SqlDataProvider ? GetUpdatePageReviewMSSQL() : GetUpdatePageReviewOracle();

                // The template's only placeholder is {1}, the temporary table. The job key is
                // already in the text from when the builder formatted it.
                rowsAffected += inserted = this._dbProvider.ExecuteMergeQuery(string.Format(updateSql2.ToString(), this._etlJobKey, tempTable ));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());

                // update the classification data
                this._logger.LogInfo(this.GetType(), "Updating classification data  ... ");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                StringBuilder updateSql3 = this._dbProvider is SqlDataProvider ? GetUpdatePageClassMSSQL() : GetUpdatePageClassOracle();
                
                rowsAffected += inserted = this._dbProvider.ExecuteMergeQuery(string.Format(updateSql3.ToString(), this._etlJobKey, tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());



                // update the created date
                this._logger.LogInfo(this.GetType(), "Updating page_dim date created data  ... ");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                StringBuilder updateSql4 = this._dbProvider is SqlDataProvider ? GetUpdatePageCreatedMSSQL() : GetUpdatePageCreatedOracle();
                // {0} is the temporary table and {1} is the numeric value of
                // EventActions.DOCUMENTPAGED, used as a bit flag tested against action_type.
                rowsAffected += inserted = this._dbProvider.ExecuteMergeQuery(string.Format(updateSql4.ToString(), tempTable, (int)EventActions.DOCUMENTPAGED));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());

            }

            // Returns the summed statement counts described above, not the number of distinct
            // pages.
            return rowsAffected;
        }


        //************************REVIEW**************************
        private StringBuilder GetUpdatePageReviewOracle()
        {
            // Oracle MERGE that copies review date, time and user onto page_dim. The condition
            // sits in the update's WHERE clause, so only a later dt_last_review_datetime replaces
            // the stored one.
            StringBuilder sb = new StringBuilder();
            sb.Append("merge into page_dim using ");
            // distinct drops identical duplicate rows, since both Oracle and SQL Server reject a
            // MERGE that updates the same target row from more than one source row.
            sb.Append("(select distinct ");
            sb.Append("page_key, ");
            sb.Append("reviewed_date_key, ");
            sb.Append("reviewed_time_key, ");
            sb.Append("review_user_key, ");
            sb.Append("dt_last_review_datetime ");
            sb.Append("from {1} where page_key != -1 ");
            sb.Append(") new on (new.page_key = page_dim.page_key and page_dim.page_key != -1) ");
            sb.Append("when matched ");
            sb.Append("then update set ");
            sb.Append("reviewed_date_key = new.reviewed_date_key, ");
            sb.Append("reviewed_time_key = new.reviewed_time_key, ");
            sb.Append("review_user_key = new.review_user_key, ");
            sb.Append("dt_last_review_datetime = new.dt_last_review_datetime, ");
            // The job key is formatted in here, so the returned text keeps only the {1}
            // placeholder for the temporary table.
            sb.Append(string.Format("page_dim.etl_job_key = {0} ", this._etlJobKey));
            sb.Append("where new.dt_last_review_datetime > page_dim.dt_last_review_datetime");

            return sb;
        }
        private StringBuilder GetUpdatePageReviewMSSQL()
        {
            // SQL Server form of the review update. The newer-date test moves into 'when matched
            // and', and the same columns are set.
            StringBuilder sb = new StringBuilder();
            sb.Append("merge into page_dim using ");
            sb.Append("(select distinct ");
            sb.Append("page_key, ");
            sb.Append("reviewed_date_key, ");
            sb.Append("reviewed_time_key, ");
            sb.Append("review_user_key, ");
            sb.Append("dt_last_review_datetime ");
            sb.Append("from {1} where page_key != -1 ");
            sb.Append(") new on (new.page_key = page_dim.page_key and page_dim.page_key != -1) ");
            sb.Append("when matched and new.dt_last_review_datetime > page_dim.dt_last_review_datetime ");
            sb.Append("then update set ");
            sb.Append("reviewed_date_key = new.reviewed_date_key, ");
            sb.Append("reviewed_time_key = new.reviewed_time_key, ");
            sb.Append("review_user_key = new.review_user_key, ");
            sb.Append("dt_last_review_datetime = new.dt_last_review_datetime, ");
            sb.Append(string.Format("page_dim.etl_job_key = {0} ", this._etlJobKey));
            return sb;
        }

        //************************CLASSIFICATION**************************
        private StringBuilder GetUpdatePageClassOracle()
        {
            // Oracle MERGE for the classification columns, including initial_tsf_class_key. It
            // applies only when the loaded dt_last_class_datetime is later than the stored one.
            StringBuilder sb = new StringBuilder();
            sb.Append("merge into page_dim using ");
            sb.Append("(select distinct ");
            sb.Append("page_key, ");
            sb.Append("initial_tsf_class_key, ");
            sb.Append("classified_date_key, ");
            sb.Append("classified_time_key, ");
            sb.Append("dt_last_class_datetime ");
            sb.Append("from {1} where page_key != -1 ");
            sb.Append(") new on (new.page_key = page_dim.page_key and page_dim.page_key != -1) ");
            sb.Append("when matched ");
            sb.Append("then update set ");
            sb.Append("initial_tsf_class_key = new.initial_tsf_class_key, ");
            sb.Append("classified_date_key = new.classified_date_key, ");
            sb.Append("classified_time_key = new.classified_time_key, ");
            sb.Append("dt_last_class_datetime = new.dt_last_class_datetime, ");
            sb.Append(string.Format("page_dim.etl_job_key = {0} ", this._etlJobKey));
            sb.Append("where new.dt_last_class_datetime > page_dim.dt_last_class_datetime");

            return sb;
        }
        private StringBuilder GetUpdatePageClassMSSQL()
        {
            // SQL Server form of the classification update, with the date test in 'when matched
            // and'.
            StringBuilder sb = new StringBuilder();
            sb.Append("merge into page_dim using ");
            sb.Append("(select distinct ");
            sb.Append("page_key, ");
            sb.Append("initial_tsf_class_key, ");
            sb.Append("classified_date_key, ");
            sb.Append("classified_time_key, ");
            sb.Append("dt_last_class_datetime ");
            sb.Append("from {1} where page_key != -1 ");
            sb.Append(") new on (new.page_key = page_dim.page_key and page_dim.page_key != -1) ");
            sb.Append("when matched and new.dt_last_class_datetime > page_dim.dt_last_class_datetime ");
            sb.Append("then update set ");
            sb.Append("initial_tsf_class_key = new.initial_tsf_class_key, ");
            sb.Append("classified_date_key = new.classified_date_key, ");
            sb.Append("classified_time_key = new.classified_time_key, ");
            sb.Append("dt_last_class_datetime = new.dt_last_class_datetime, ");
            sb.Append(string.Format("page_dim.etl_job_key = {0} ", this._etlJobKey));
            return sb;
        }

        //************************LAST PROCESSED**************************
        private static StringBuilder GetUpdateLastProcDataOracle()
        {
            // Oracle update branch spliced into the page_dim merge. Its {2} is filled with the ETL
            // job key by the caller's string.Format.
            StringBuilder sb = new StringBuilder();
            sb.Append(" then update set "); // insert extra space
            sb.Append("last_proc_date_key = new.last_proc_date_key, ");
            sb.Append("last_proc_time_key = new.last_proc_time_key, ");
            sb.Append("dt_last_proc_datetime = new.dt_last_proc_datetime, ");
            sb.Append("batch_key = new.batch_key, ");
            sb.Append("doc_key = new.doc_key, ");
            sb.Append("is_exported = new.is_exported, ");
            sb.Append("etl_job_key = {2}, ");
            // A -1 tsf_class_key in the load keeps the stored class. A new 7 over a stored 3 gives
            // 7, while a new -1 over a stored 3 keeps 3.
            sb.Append("tsf_class_key = CASE WHEN (new.tsf_class_key!= -1) THEN new.tsf_class_key ELSE page_dim.tsf_class_key END, ");
            // original_page_id is replaced unless the loaded value is the literal 'Not set'.
            sb.Append("original_page_id = CASE WHEN (new.original_page_id != 'Not set') THEN new.original_page_id ELSE page_dim.original_page_id END, ");
            // product_key is only filled in while page_dim still holds -1, so this merge never
            // changes a product_key that is already set.
            sb.Append("product_key = CASE WHEN (page_dim.product_key = -1) THEN new.product_key ELSE page_dim.product_key END ");
            // Only a strictly later dt_last_proc_datetime updates a row, so reloading older or
            // equal events leaves page_dim unchanged.
            sb.Append("where new.dt_last_proc_datetime > page_dim.dt_last_proc_datetime and page_dim.page_key != -1 ");

            return sb;
        }

        //************************LAST PROCESSED**************************
        private static StringBuilder GetUpdateLastProcDataMSSQL()
        {
            StringBuilder sb = new StringBuilder();
            // Begins with 'and' because it extends the 'when matched' predicate of the page_dim
            // merge. Its tests are the same as those in the Oracle WHERE clause.
            sb.Append(" and new.dt_last_proc_datetime > page_dim.dt_last_proc_datetime "); // insert extra space
            sb.Append(" and page_dim.page_key != -1 ");
            sb.Append("then update set ");

            sb.Append("last_proc_date_key = new.last_proc_date_key, ");
            sb.Append("last_proc_time_key = new.last_proc_time_key, ");
            sb.Append("dt_last_proc_datetime = new.dt_last_proc_datetime, ");
            sb.Append("batch_key = new.batch_key, ");
            sb.Append("is_exported = new.is_exported, ");
            sb.Append("tsf_class_key = CASE WHEN (new.tsf_class_key!= -1) THEN new.tsf_class_key ELSE page_dim.tsf_class_key END, ");
            sb.Append("doc_key = new.doc_key, ");
            sb.Append("etl_job_key = {2}, ");
            sb.Append("original_page_id = CASE WHEN (new.original_page_id != 'Not set') THEN new.original_page_id ELSE page_dim.original_page_id END, ");
            sb.Append("product_key = CASE WHEN (page_dim.product_key = -1) THEN new.product_key ELSE page_dim.product_key END ");
            return sb;
        }

        //************************PAGE CREATED**************************
        private static StringBuilder GetUpdatePageCreatedOracle()
        {
            // Oracle MERGE that sets creation date, time and product on page_dim from temporary
            // rows whose action_type has the {1} bit set.
            StringBuilder sb = new StringBuilder();
            sb.Append("merge into page_dim ");
            sb.Append("using ( ");
            sb.Append("select ");
            sb.Append("p.page_key, ");
            sb.Append("p.create_date_key, p.create_time_key, dt_create_datetime, p.product_key ");
            // bitand(action_type, {1}) = {1} picks rows that carry that flag. With a flag of 4,
            // action_type 6 gives 4 and is kept, while action_type 3 gives 0 and is skipped.
            sb.Append("from {0} p where bitand(action_type, {1}) = {1}) new ");
            sb.Append("on (page_dim.page_key = new.page_key and page_dim.page_key != -1) ");
            sb.Append("when matched then update set ");
            sb.Append("create_date_key = new.create_date_key, ");
            sb.Append("create_time_key = new.create_time_key, ");
            sb.Append("dt_create_datetime = new.dt_create_datetime, ");
            sb.Append("product_key = new.product_key ");
            // Keeps the earliest creation time. An existing date is only replaced by an earlier
            // one, or when create_date_key is still -1.
            sb.Append("where (new.dt_create_datetime < page_dim.dt_create_datetime or page_dim.create_date_key = -1) ");

            return sb;
        }
        private static StringBuilder GetUpdatePageCreatedMSSQL()
        {
            // SQL Server form: the bitwise & operator replaces bitand, and the date test moves
            // into 'when matched and'.
            StringBuilder sb = new StringBuilder();
            sb.Append("merge into page_dim ");
            sb.Append("using ( ");
            sb.Append("select ");
            sb.Append("p.page_key, ");
            sb.Append("p.create_date_key, p.create_time_key, dt_create_datetime, p.product_key ");
            sb.Append("from {0} p where (action_type & {1}) = {1} ) new ");
            sb.Append("on (page_dim.page_key = new.page_key and page_dim.page_key != -1) ");
            sb.Append("when matched and (new.dt_create_datetime < page_dim.dt_create_datetime or page_dim.create_date_key = -1) ");
            sb.Append("then update set ");
            sb.Append("create_date_key = new.create_date_key, ");
            sb.Append("create_time_key = new.create_time_key, ");
            sb.Append("dt_create_datetime = new.dt_create_datetime, ");
            sb.Append("product_key = new.product_key ");
            return sb;
        }
        #endregion
    }
}
