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
    /// Responsible for loading data to the OBJECT_AUDIT_FACT table.
    /// </summary>
    internal class LoadGenAuditFact : LoadDataTaskBase, ILoadDataTask
    {
        #region ILoadDataTask Members
        /// <summary>
        /// Constructor that accepts the OBJECT_AUDIT_FACT structured table and
        /// a valid DBMS provider.
        /// </summary>
        public LoadGenAuditFact(DataTable tObjectAuditFact, IDBMSProvider dbProvider)
            : base(tObjectAuditFact, dbProvider)
		{
            this._tempTable = this._dbProvider.GetTempTableName("gen_" + this._tableName);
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
        /// If there are new records to load, then copies all rows from the temporary table 
        /// into the OBJECT_AUDIT_FACT warehouse table.
        /// 
        /// This method assumes that the database provider has been started or is in
        /// transaction state.
        /// </summary>
        /// <returns>Number of rows inserted into the OBJECT_AUDIT_FACT records.</returns>
        public int PerformUpdates()
        {
            int rowsAffected = 0;

            int inserted = 0;
            
            // Unlike the folder and page loaders, no key columns are filled here: the general
            // audit rows are copied with the keys they were staged with.
            if (this.GetInsertedRowCount() > 0)
            {


                // inserting of general audit facts
                this._logger.LogInfo(this.GetType(), "Inserting general audit facts ...");
                if (Core.Threading.Semaphore.GetInstance().IsManualServiceStopRequested())
                {
                    throw new ServiceStoppingException();
                }

                StringBuilder sb = new StringBuilder();                
                sb.Append("insert into object_audit_fact (");
                // The key column and the sequence value below are added under the same Oracle
                // test, so the insert and select lists stay the same length on both providers.
                if (this._dbProvider is OracleDataProvider)
                {
                    sb.Append("object_audit_key,");
                }

                sb.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, ");
                sb.Append("machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key ");
                sb.Append(")");
                sb.Append("select ");

                if (this._dbProvider is OracleDataProvider)
                {
                    sb.Append("object_audit_fact_seq.nextval,");
                }

                sb.Append("batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, station_key, machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive, sequence_num, comments, etl_job_key");
                sb.Append(" from {0} ");

                // The return value counts only the inserted rows, because no merge runs in this
                // loader.
                rowsAffected += inserted = this._dbProvider.ExecuteNonQuery(string.Format(sb.ToString(), this._tempTable));
                this._logger.LogInfo(this.GetType(), "{0} rows affected ", inserted.ToString());
            }

            return rowsAffected;
        }
        #endregion
    }
}
