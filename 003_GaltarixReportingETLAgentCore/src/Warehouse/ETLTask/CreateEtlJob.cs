/*
 * Creates a new etl_job row and returns its generated key. The row gets status 0, a start time
 * taken from the database clock, no end time, and this machine's host name.
 */
using System;
using System.Linq;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using System.Net;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.ETLTask
{
    internal class CreateEtlJob : IETLTask
    {
        IDBMSProvider _whProvider;
        
        public CreateEtlJob(IDBMSProvider whProvider)
        {
            this._whProvider = whProvider;
        }

        public int Execute()
        {
            // GETDATE() is used only for SqlDataProvider. Every other provider gets systimestamp.
            string time = this._whProvider  is SqlDataProvider ? "GETDATE()"  : "systimestamp";   // no single solution, and Dims dont belong to a particular provider..
            EtlJob etlJob = new EtlJob();
            StringBuilder sb = new StringBuilder();

            sb.Append("insert into etl_job (etl_status, etl_start_time, etl_end_time, etl_server_name) ");
            sb.Append(" values (0, {0}, NULL, '{1}' ) ");

            // The key column name from EtlJob tells the provider which generated value to return.
            int newId = this._whProvider.InsertOneReturnId(etlJob.GetKeyColumnName(),
                                                           String.Format(sb.ToString(), time, Dns.GetHostName() ));


            return newId;
        }
    }
}
