/*
 * Closes an ETL job inside one warehouse transaction. It sets the job's end time from the database
 * clock and its status to 1. When a staging table and provider were given, it also moves that
 * table's rows from etl_job_status 1 to 2. Any exception rolls back the warehouse work and is
 * rethrown.
 */
using System;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.ETLTask
{
    internal class FinalizeEtlJob : IETLTask
    {
        IDBMSProvider _whProvider;
        IDBMSProvider _stagingProvider;
        /// <summary>
        /// Both constructors overwrite this default.
        /// </summary>
        int _etlJobKey = -1;
        string _stagingTable = String.Empty;

        /// <summary>
        /// Without a staging provider and table, the staging step is skipped.
        /// </summary>
        public FinalizeEtlJob( IDBMSProvider whProvider, int etlJobKey)
        {
            this._whProvider = whProvider;
            this._etlJobKey = etlJobKey;
        }

        public FinalizeEtlJob( IDBMSProvider whProvider, int etlJobKey, IDBMSProvider stagingProvider, string stagingTable)
        {
            this._whProvider = whProvider;
            this._etlJobKey = etlJobKey;
            this._stagingProvider = stagingProvider;
            this._stagingTable = stagingTable;
        }

        public int Execute()
        {
            string time = this._whProvider is SqlDataProvider ? "GETDATE()" : "systimestamp";

            try 
            {

                // Both etl_job updates sit between BeginWork and CommitWork, so they commit or
                // roll back together.
                this._whProvider.BeginWork();

                // update statement for the job
                StringBuilder sb = new StringBuilder();
                sb.Append("update etl_job set etl_end_time = {0} where etl_job_key = {1}");

                // The time function is inlined as SQL text, while the job key is bound as a
                // parameter.
                int rv =  this._whProvider.ExecuteNonQuery(String.Format(sb.ToString(), time, this._whProvider.FormatParamPlaceHolder("etl_job_key"))
                                                        ,this._whProvider.CreateParameter("etl_job_key", this._etlJobKey)
                        );

                // update statement for the status
                sb = new StringBuilder("update etl_job set etl_status = {0} where etl_job_key = {1}");
                
                // rv sums both updates, so it is 2 when the job row exists and 0 when no row has
                // that key.
                rv +=  this._whProvider.ExecuteNonQuery(String.Format(sb.ToString()
                                                                    , this._whProvider.FormatParamPlaceHolder("etl_status")
                                                                    , this._whProvider.FormatParamPlaceHolder("etl_job_key"))
                                                                        ,this._whProvider.CreateParameter("etl_status", 1)
                                                                        ,this._whProvider.CreateParameter("etl_job_key", this._etlJobKey)
                );

                // The staging update runs on a separate provider. Its count is not added to rv,
                // and RollbackWork on the warehouse provider does not cover it unless both
                // providers are the same object.
                if ( !String.IsNullOrEmpty(this._stagingTable)  && this._stagingProvider != null)
                {
                    //set the records with status 1 to status 2 in the staging table, if we have one...
                    this._stagingProvider.ExecuteNonQuery( String.Format("update {0} set etl_job_status = 2 where etl_job_status = 1"
                                                                        , this._stagingTable
                                                                        )
                                                                        );
                }
               
                this._whProvider.CommitWork();
                return rv;
            }
            catch (Exception)
            {
                // throw without an operand keeps the original stack trace.
                this._whProvider.RollbackWork();
                throw;
            }
        }
    }
}
