using System.Data;

using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

using System.Text;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.ETLTask
{
    /// <summary>
    /// This task checks the data warehouse to find rows that already exist for the particular admin action records 
    /// being processed by the current ETL job and stores the id values for these records in a temporary staging
    /// database table.
    /// </summary>
    internal class GetExistingAdminAudits : IETLTask
    {
        private ILogger _logger = LogRegistry.LoggerInstance;
        private IDBMSProvider _whProvider;

        private IDBMSProvider _stagingProvider;
        private IDBMSProvider _bulkStagingProvider;

        // constructor
        public GetExistingAdminAudits(IDBMSProvider whProvider, IDBMSProvider stagingProvider, IDBMSProvider bulkStagingProvider)
        {
            _whProvider = whProvider;
            _stagingProvider = stagingProvider;
            _bulkStagingProvider = bulkStagingProvider;
        }

        // execute this task
        public int Execute()
        {
            _logger.LogInfo(this.GetType(), "Truncating existing id values table in warehouse DB ... ");

            // need to do this because EBS appears to just drop the contents of the temporary table
            // when the WH connection is closed and we will get an error when adding new rows
            _whProvider.TruncateTable("existing_id_values");

            _logger.LogInfo(this.GetType(), "Getting ID values for processing staging records ... ");

            // get list of admin action id values from staging DB, adding them to a datatable
            IDataReader reader = _stagingProvider.Select(
                "select distinct admin_action_id " +
                "from admin_action " + 
                "where etl_job_status = 1");
            // The table has one string column named to match the existing_id_values column that
            // the bulk copy fills.
            DataTable stagingValues = new DataTable();
            stagingValues.Columns.Add("existing_record_id", typeof(string));

            _logger.LogInfo(this.GetType(), "Loading ... ");
            stagingValues.BeginLoadData();

            DataRow row;
            while (reader.Read())
            {
                row = stagingValues.NewRow();
                // GetString assumes the id column is non-null text; a null id would throw here.
                row["existing_record_id"] = reader.GetString(0);
                stagingValues.Rows.Add(row);
            }
            reader.Close();
            reader.Dispose();
            stagingValues.EndLoadData();

            // bulk copy the datatable to the temporary table
            _whProvider.ExecuteBulkCopyTask("existing_id_values", stagingValues);
            stagingValues.Dispose();

            _logger.LogInfo(this.GetType(), "Joining ID values for processing staging records with processed warehouse records ... ");

            // join the table with the temporary copy of staging records in the WH DB to get the
            // corresponding key values of any staging records that already exist in the WH
            StringBuilder Sql = new StringBuilder();
            // The join returns warehouse ids that are also staging ids, and those are the records
            // that are reported as duplicates.
            Sql.Append("select distinct admin_audit_id ");
            Sql.Append("from admin_audit_fact, existing_id_values ");
            Sql.Append("where admin_audit_id = existing_record_id");

            // now we need to create a new trample table in the staging DB in order to copy the 
            // resulting table of matches back to it

            // need to do this because our EBS temporary tables are ON COMMIT DELETE ROWS
            // and we will get an error when adding new rows
            _logger.LogInfo(this.GetType(), "Truncating existing id values table in staging DB ... ");
            // Emptied before any warehouse rows are read, so the count at the end covers only
            // matches from this run.
            _bulkStagingProvider.TruncateTable("existing_id_values");

            // get list of admin_audit_id values from WH DB, adding them to a datatable
            _logger.LogInfo(this.GetType(), "Getting existing admin actions from warehouse ... ");
            reader = _whProvider.Select(Sql.ToString());

            DataTable wh_values = new DataTable();
            wh_values.Columns.Add("existing_record_id", typeof(string));

            _logger.LogInfo(this.GetType(), "Loading ... ");
            // Counts rows read so far; it is never reset, so flushes happen at 100000, 200000 and
            // so on.
            int count = 0;

            wh_values.BeginLoadData();
            while (reader.Read())
            {
                row = wh_values.NewRow();
                row["existing_record_id"] = reader.GetString(0);
                wh_values.Rows.Add(row);

                // flush to temp table if every 100,000 rows
                count++;
                // Flushing and clearing the table caps memory at 100000 rows. For example, 250000
                // matches go out as 100000, 100000, and then 50000 in the final copy.
                if (count % 100000 == 0)
                {
                    _logger.LogInfo(this.GetType(), "Adding existing admin actions from warehouse to temporary staging table ... ");
                    _bulkStagingProvider.ExecuteBulkCopyTask("existing_id_values", wh_values);
                    wh_values.Rows.Clear();
                }
            }
            reader.Close();
            reader.Dispose();
            wh_values.EndLoadData();

            // bulk copy the datatable to the temporary table
            _logger.LogInfo(this.GetType(), "Adding existing admin actions from warehouse to temporary staging table ... ");
            // Sends whatever is left after the last flush. When the total is an exact multiple of
            // 100000, or there are no matches, this copies an empty table.
            _bulkStagingProvider.ExecuteBulkCopyTask("existing_id_values", wh_values);
            wh_values.Dispose();

            // get a count of how many rows were inserted
            int rowsInserted = _stagingProvider.ExecuteScalarInt("select count(*) from existing_id_values");
            _logger.LogInfo(this.GetType(), "{0} rows affected ", rowsInserted.ToString());
            return rowsInserted;
        }
    }
}
