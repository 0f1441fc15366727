/*
 * Adds new field column names to field_column_dim: after the base class's bulk load,
 * PerformUpdates inserts each temp-table name the dimension lacks, with its etl_job_key, and
 * returns the count. The fact loader later resolves field_column_key from this table by
 * field_column_name.
 */
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    //FIELD_COLUMN_DIM
    internal class LoadFieldColumnDim : LoadDataTaskBase, ILoadDataTask
    {
        public LoadFieldColumnDim(DataTable tFieldColumnDim, IDBMSProvider dbProvider)
            : base(tFieldColumnDim, dbProvider)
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
            int totalBulkLoadCount = 0;

            totalBulkLoadCount = base.BulkLoad();

            return totalBulkLoadCount;
        }

        public int PerformUpdates()
        {
            int totalUpdateCount = 0;

            if (GetInsertedRowCount() > 0)
            {
                int rowAffected = 0;
                string mergeTable = _tempTable;

                _logger.LogInfo(GetType(), "Inserting all fields that have not been already inserted ...");
                // The correlated subquery returns only dimension rows with the same name, so NOT
                // IN holds exactly when the name is absent; it sees only rows present before the
                // insert, so a name repeated in the temp table is inserted once per copy.
                totalUpdateCount += rowAffected = _dbProvider.ExecuteNonQuery(string.Format("insert into field_column_dim "
                    + "(field_column_name, etl_job_key) " + " select field_column_name, etl_job_key "
                    + " from {0} where field_column_name not in (select field_column_name from field_column_dim "
                    + "where field_column_dim.field_column_name={0}.field_column_name)", mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());
            }
            return totalUpdateCount;
        }
    }
}
