/*
 * Copies staged batch edit rows into batch_edit_fact in one insert-select, taking only
 * batch_edit_id and date_key from the staging table. Staging, cleanup and disposal are left to
 * LoadDataTaskBase.
 */
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Galtarix.Reporting.ETLAgent.Core.Threading;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.DorvolinException;

namespace Galtarix.Reporting.ETLAgent.Core
{
    namespace Warehouse.Load
    {
        class LoadBatchEdit : LoadDataTaskBase, ILoadDataTask
        {
            public LoadBatchEdit(DataTable tBatchEditFact, IDBMSProvider dbProvider)
                :
                    base(tBatchEditFact, dbProvider)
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
                int nTotal = 0; 
               
                // Returns 0 without running a statement when nothing was staged.
                if (GetInsertedRowCount() > 0)
                {
                    int nRowsAffected = 0;
                    _logger.LogInfo(GetType(), "Inserting new records ...");
                    StringBuilder sb = new StringBuilder();
                    sb.Append("insert into batch_edit_fact (");
                    // On Oracle batch_edit_key is filled from batch_edit_fact_seq.nextval,
                    // matching the extra select item added below; the two Oracle checks must stay
                    // paired or the column and value lists differ in length.
                    if (_dbProvider is OracleDataProvider)
                    {
                        sb.Append("batch_edit_key,");
                    }
                    sb.Append(" batch_edit_id, date_key) ");
                    sb.Append(" select ");
                    if (_dbProvider is OracleDataProvider)
                    {
                        sb.Append("batch_edit_fact_seq.nextval,");
                    }
                    // Every staged row is inserted as is; this statement does not look in
                    // batch_edit_fact for rows already present.
                    sb.Append(" batch_edit_id, date_key from {0} ");
                    nTotal += nRowsAffected = _dbProvider.ExecuteNonQuery(string.Format(sb.ToString(), _tempTable));
                    _logger.LogInfo(GetType(), "{0} rows affected ", nRowsAffected.ToString());
                }

                return nTotal;
            }
        }
    }
}
