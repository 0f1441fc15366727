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
    /// Responsible for loading folder audit data to the OBJECT_AUDIT_FACT table.
    /// </summary>
    internal class LoadFolderAuditFact : LoadDataTaskBase, ILoadDataTask
    {
		#region ILoadDataTask Members
        /// <summary>
        /// Constructor that accepts the folder audit structured table and
        /// a valid DBMS provider.
        /// </summary>
        public LoadFolderAuditFact(DataTable tObjectAuditFact, IDBMSProvider dbProvider)
            : base(tObjectAuditFact, dbProvider)
		{
            // Each audit loader gets its own temp table name prefix ("folder_", "gen_", "page_")
            // so the three loaders that feed OBJECT_AUDIT_FACT do not share one staging table.
            this._tempTable = this._dbProvider.GetTempTableName("folder_" + this._tableName);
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
            
            // With no staged rows the whole method is skipped and returns 0, so no merge or insert
            // runs against an empty temp table.
            if (this.GetInsertedRowCount() > 0)
            {

                // updating of batch keys
                this._logger.LogInfo(this.GetType(), "Updating batch keys ...");
                // A stop request is checked before each statement, so a stop throws
                // ServiceStoppingException between steps and never in the middle of one.
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                StringBuilder sb = new StringBuilder();
                // The merge only updates matched rows: a temp row whose batch_id has no batch_dim
                // entry keeps the batch_key it was bulk loaded with.
                sb.Append("merge /*+ FIRST_ROWS*/ into {0} tmp using ");
                sb.Append("( ");
                sb.Append("select batch_key, batch_id from batch_dim ");
                sb.Append(") new on (tmp.batch_id = new.batch_id) ");
                sb.Append("when matched then update set ");
                sb.Append("tmp.batch_key = new.batch_key ");

                inserted = this._dbProvider.ExecuteMergeQuery(string.Format(sb.ToString(), this._tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());

                // update folder key
                this._logger.LogInfo(this.GetType(), "Updating folder keys ...");
                // This step only logs and checks for a stop. No folder key merge runs, so
                // folder_key goes into the fact table exactly as it was staged.
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                // inserting of folder audit facts
                this._logger.LogInfo(this.GetType(), "Inserting folder audit facts ...");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                sb = new StringBuilder();
                sb.Append("insert /*+ APPEND */ into object_audit_fact (");
                // On Oracle the surrogate key comes from object_audit_fact_seq, so the column is
                // named here. On SQL Server it is left out of the column list and the database
                // supplies it.
                if (this._dbProvider is OracleDataProvider)
                {
                    sb.Append("object_audit_key,");
                }

                sb.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, ");
                sb.Append("machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key ");
                sb.Append(")");
                sb.Append("select ");

                // This must follow the same provider test as the column list above, or the select
                // list gets out of step with the insert columns.
                if (this._dbProvider is OracleDataProvider)
                {
                    sb.Append("object_audit_fact_seq.nextval,");
                }

                sb.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key");
                sb.Append(" from {0} ");

                inserted = this._dbProvider.ExecuteNonQuery(string.Format(sb.ToString(), this._tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());
            }


            return inserted;
        }
        #endregion
    }
}
