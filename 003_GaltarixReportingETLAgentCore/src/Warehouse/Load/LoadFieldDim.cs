/*
 * Adds new field names to field_dim: after the base class's bulk load, PerformUpdates inserts each
 * temp-table name the dimension lacks, with its etl_job_key, and returns the count. The fact
 * loader later resolves field_key from this table by field_name.
 */
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    //FIELD_DIM
    internal class LoadFieldDim : LoadDataTaskBase, ILoadDataTask
    {
        public LoadFieldDim(DataTable tFieldDim, IDBMSProvider dbProvider)
            : base(tFieldDim, dbProvider)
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
                // The correlated subquery returns only field_dim rows with the same name, so NOT
                // IN holds exactly when the name is absent; it sees only rows present before the
                // insert, so a name repeated in the temp table is inserted once per copy.
                totalUpdateCount += rowAffected = _dbProvider.ExecuteNonQuery(string.Format("insert into field_dim "
                    + "(field_name, etl_job_key) " + " select field_name, etl_job_key "
                    + " from {0} where field_name not in (select field_name from field_dim "
                    + "where field_dim.field_name={0}.field_name)", mergeTable));
                _logger.LogInfo(GetType(), "{0} rows affected ", rowAffected.ToString());
            }
            return totalUpdateCount;
        }
    }
}
