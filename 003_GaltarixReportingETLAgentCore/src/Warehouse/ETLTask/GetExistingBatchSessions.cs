using System.Data;

using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

using System.Text;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.ETLTask
{
    /// <summary>
    /// This task checks the data warehouse to find rows that already exist for the particular batch session records 
    /// being processed by the current ETL job and stores the id values for these records in a temporary staging
    /// database table.
    /// </summary>
    internal class GetExistingBatchSessions : IETLTask
    {
        private ILogger _logger = LogRegistry.LoggerInstance;
        private IDBMSProvider _whProvider;

        private IDBMSProvider _stagingProvider;
        private IDBMSProvider _bulkStagingProvider;

        // constructor
        public GetExistingBatchSessions(IDBMSProvider whProvider, IDBMSProvider stagingProvider, IDBMSProvider bulkStagingProvider)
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

            // get list of batch action id values from staging DB, adding them to a datatable
            _logger.LogInfo(this.GetType(), "Getting ID values for processing staging records ... ");
            IDataReader reader = _stagingProvider.Select(
                "select distinct kc_batch_action_id " +
                "from kc_batch_action " +
                "where etl_job_status = 1");
            DataTable stagingValues = new DataTable();
            stagingValues.Columns.Add("existing_record_id", typeof(string));

            _logger.LogInfo(this.GetType(), "Loading ... ");
            stagingValues.BeginLoadData();
            DataRow row;
            while (reader.Read())
            {
                row = stagingValues.NewRow();
                // The reader must return kc_batch_action_id as non-null text, or GetString throws.
                row["existing_record_id"] = reader.GetString(0);
                stagingValues.Rows.Add(row);
            }
            reader.Close();
            reader.Dispose();
            stagingValues.EndLoadData();

            // bulk copy the datatable to the temporary table
            _whProvider.ExecuteBulkCopyTask("existing_id_values", stagingValues);
            stagingValues.Dispose();

            // join the table with the temporary copy of staging records in the WH DB to get the
            // corresponding key values of any staging records that already exist in the WH
            _logger.LogInfo(this.GetType(), "Joining ID values for processing staging records with processed warehouse records ... ");

            StringBuilder Sql = new StringBuilder();
            // Staging kc_batch_action ids are matched against batch_sess_id in the snapshot fact
            // table.
            Sql.Append("select distinct batch_sess_id ");
            Sql.Append("from batch_sess_snapshot_fact, existing_id_values ");
            Sql.Append("where batch_sess_id = existing_record_id");

            // need to do this because our temporary tables are ON COMMIT DELETE ROWS
            // and we will get an error when adding new rows
            _logger.LogInfo(this.GetType(), "Truncating existing id values table in staging DB ... ");
            // Emptied first so that the flushes and the final copy leave only this run's matches.
            _bulkStagingProvider.TruncateTable("existing_id_values");

            // now we need to create a new trample table in the staging DB in order to copy the 
            // resulting table of matches back to it

            // get list of batch session id values from WH DB, adding them to a datatable
            _logger.LogInfo(this.GetType(), "Getting existing batch sessions from warehouse ... ");
            reader = _whProvider.Select(Sql.ToString());

            DataTable wh_values = new DataTable();
            wh_values.Columns.Add("existing_record_id", typeof(string));

            _logger.LogInfo(this.GetType(), "Loading ... ");
            int count = 0;

            wh_values.BeginLoadData();
            while (reader.Read())
            {
                row = wh_values.NewRow();
                row["existing_record_id"] = reader.GetString(0);
                wh_values.Rows.Add(row);

                // flush to temp table if every 100,000 rows
                count++;
                // Keeps at most 100000 rows in memory. For example, 100001 matches go out as
                // 100000 in the loop and 1 in the final copy.
                if (count % 100000 == 0)
                {
                    _logger.LogInfo(this.GetType(), "Adding existing batch sessions from warehouse to temporary staging table ... ");
                    _bulkStagingProvider.ExecuteBulkCopyTask("existing_id_values", wh_values);
                    wh_values.Rows.Clear();
                }
            }
            reader.Close();
            reader.Dispose();
            wh_values.EndLoadData();

            // bulk copy the datatable to the temporary table
            _logger.LogInfo(this.GetType(), "Adding existing batch sessions from warehouse to temporary staging table ... ");
            // Sends the rows left after the last flush; this may be none.
            _bulkStagingProvider.ExecuteBulkCopyTask("existing_id_values", wh_values);
            wh_values.Dispose();

            // get a count of how many rows were inserted
            int rowsInserted = _stagingProvider.ExecuteScalarInt("select count(*) from existing_id_values");
            _logger.LogInfo(this.GetType(), "{0} rows affected ", rowsInserted.ToString());
            return rowsInserted;
        }
    }
}
