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
    /// Responsible for loading page audit data to the OBJECT_AUDIT_FACT table.
    /// </summary>
    internal class LoadPageAuditFact : LoadDataTaskBase, ILoadDataTask
    {
		#region ILoadDataTask Members
        /// <summary>
        /// Constructor that accepts the page audit structured table and
        /// a valid DBMS provider.
        /// </summary>
        public LoadPageAuditFact(DataTable tObjectAuditFact, IDBMSProvider dbProvider)
            : base(tObjectAuditFact, dbProvider)
		{
            this._tempTable = this._dbProvider.GetTempTableName("page_" + this._tableName);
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
        /// If there are new records to load, then copies all rows from the temporary table 
        /// into the OBJECT_AUDIT_FACT warehouse table.
        /// 
        /// This method assumes that the database provider has been started or is in
        /// transaction state.
        /// </summary>
        /// <returns>Number of rows inserted into the OBJECT_AUDIT_FACT records.</returns>
        public int PerformUpdates()
        {
            int inserted = 0;
            
            // The batch, document and page keys are all filled before the insert below, because
            // the insert copies those columns straight from the temp table.
            if (this.GetInsertedRowCount() > 0)
            {

                this._logger.LogInfo(this.GetType(), "Updating batch keys ...");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                StringBuilder sb = new StringBuilder();
                // This statement has no FIRST_ROWS hint, unlike the folder loader's. The statement
                // is otherwise the same.
                sb.Append("merge into {0} tmp using ");
                sb.Append("( ");
                sb.Append("select batch_key, batch_id from batch_dim ");
                sb.Append(") new on (tmp.batch_id = new.batch_id) ");
                sb.Append("when matched then update set ");
                sb.Append("tmp.batch_key = new.batch_key ");
                // Matched rows get batch_dim's key. Unmatched rows keep their staged value.
                inserted = this._dbProvider.ExecuteMergeQuery(string.Format(sb.ToString(), this._tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());

                // update document key
                this._logger.LogInfo(this.GetType(), "Updating document keys ...");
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
                // Only temp rows whose doc_id is found in doc_dim get a new doc_key.
                inserted = this._dbProvider.ExecuteMergeQuery(string.Format(sb1.ToString(), this._tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());

                // update page key
                this._logger.LogInfo(this.GetType(), "Updating page keys ...");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                StringBuilder sb2 = new StringBuilder();
                sb2.Append("merge into {0} tmp using ");
                sb2.Append("( ");
                sb2.Append("select page_key, page_id from page_dim ");
                sb2.Append(") new on (tmp.page_id = new.page_id) ");
                sb2.Append("when matched then update set ");
                sb2.Append("tmp.page_key = new.page_key ");
                // If page_dim does not yet hold the page_id, page_key stays at its staged value
                // and is inserted into the fact as is.
                inserted = this._dbProvider.ExecuteMergeQuery(string.Format(sb2.ToString(), this._tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());


                // inserting of page audit facts
                this._logger.LogInfo(this.GetType(), "Inserting page audit facts ...");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                // A fresh builder is used for each statement, so no text from the merges carries
                // over into the insert.
                StringBuilder sb3 = new StringBuilder();
                sb3.Append("insert into object_audit_fact (");
                // The Oracle-only key column and its page_dim_seq-style sequence value must be
                // added under matching tests.
                if (this._dbProvider is OracleDataProvider)
                {
                    sb3.Append("object_audit_key,");
                }

                sb3.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, ");
                sb3.Append("machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key ");
                sb3.Append(")");
                sb3.Append("select ");

                if (this._dbProvider is OracleDataProvider)
                {
                    sb3.Append("object_audit_fact_seq.nextval,");
                }

                sb3.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key");
                sb3.Append(" from {0} ");

                inserted = this._dbProvider.ExecuteNonQuery(string.Format(sb3.ToString(), this._tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());
            }

            return inserted;
        }
        #endregion
    }
}
