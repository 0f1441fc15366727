/*
 * Moves admin audit rows into admin_audit_fact in two stages. The inherited BulkLoad copies the
 * DataTable into a provider-named temporary table, then PerformUpdates inserts all of those rows
 * with a single insert ... select from that table. The overrides only delegate to the base class.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    class LoadAdminAuditFact : LoadDataTaskBase, ILoadDataTask
    {
        public LoadAdminAuditFact(DataTable tAdminAuditFact, IDBMSProvider dbProvider)
            : base(tAdminAuditFact, dbProvider)
        {
        }

        public override void CleanupTempData()
        {
            base.CleanupTempData();
        }

        public override void DisposeData()
        {
            base.DisposeData();
        }

        public override int BulkLoad()
        {
            return base.BulkLoad();
        }

        public int PerformUpdates()
        {
            int result = 0;
            // Nothing is inserted when BulkLoad has loaded no rows, including when it was never
            // called, and the method then returns 0.
            if (GetInsertedRowCount() > 0)
            {
                int affected = 0;
                _logger.LogInfo(GetType(), "Inserting admin audit facts ....");
                StringBuilder updateString = new StringBuilder();
                updateString.Append("insert into admin_audit_fact ("); 
                // On Oracle the key column is added here and filled from
                // admin_audit_fact_seq.nextval in the select list, so the two Oracle branches must
                // stay paired for the column and select lists to line up.
                if (_dbProvider is OracleDataProvider) updateString.Append("admin_audit_key,");
                updateString.Append("admin_audit_id, action_id, action_type_id, date_key, time_key, " +
                "station_key, user_key, program_key, machine_key, context_id, sequence_num, param1_type, " +
                "param1_value_key, param1_version_key, param2_type, param2_value_key, param2_version_key, param3_type, " +
                "param3_value_key, param3_version_key, param4_type, param4_value_key, param4_version_key, param5_type, " +
                "param5_value_key, param5_version_key, etl_job_key, product_key ");
                updateString.Append(")");
                updateString.Append("select ");
                if (_dbProvider is OracleDataProvider) updateString.Append("admin_audit_fact_seq.nextval,");
                updateString.Append("admin_audit_id, action_id, action_type_id, date_key, time_key, " +
                  "station_key, user_key, program_key, machine_key, context_id, sequence_num, param1_type, " +
                  "param1_value_key, param1_version_key, param2_type, param2_value_key, param2_version_key, param3_type, " +
                  "param3_value_key, param3_version_key, param4_type, param4_value_key, param4_version_key, param5_type, " +
                  "param5_value_key, param5_version_key, etl_job_key, product_key");
                // String.Format below replaces {0} with the temporary table name, so the SQL text
                // must contain no other braces.
                updateString.Append(" from {0} ");
                // The provider's reported row count is both logged and returned.
                result += affected = _dbProvider.ExecuteMergeQuery(String.Format(updateString.ToString(), _tempTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", affected.ToString());
                
            }
            return result;
        }
    }
}
