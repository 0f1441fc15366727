/*
 * Makes the group value dimension pre-updatable by supplying the source rows, column mappings and
 * merge statement. DimensionLookupRegistry.PreLoadDimensions uses these to add unseen group values
 * to the warehouse before the lookups are reloaded. Source rows come either from a staging query
 * or from the receive task's status table; both give the same three columns in the same order.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Staging;
using Galtarix.Reporting.ETLAgent.Core.Util;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension
{
    internal class GroupValueDim : Base.GroupValueDimBase, IPreUpdatebleDim
    {
        #region IPreUpdatebleDim
        
        public string GetStagingQuery(int etlJobKey)
        {
            StringBuilder querySB = new StringBuilder();
            // The key column is filled with -1 only to satisfy the temp-table schema; the merge
            // never copies it. Example: job key 42 gives '... 42 as etl_job_key ...'.
            querySB.Append("select distinct -1 as {0}, class_tsf_group_value, {1} as etl_job_key from kc_batch_action, status_kc_doc ");
            querySB.Append("where kc_batch_action.kc_batch_action_key = status_kc_doc.kc_batch_action_key ");
            querySB.Append("and etl_job_status = 1");

            return String.Format(querySB.ToString(), GetKeyColumnName(), etlJobKey);
        }

        public string GetMergeQuery(IDBMSProvider whProvider, int etlJobKey)
        {
            StringBuilder querySB = new StringBuilder();

            querySB.Append("merge into {0} ");
            // Distinct keeps one source row per value, so a value that appears in many staged rows
            // is inserted only once.
            querySB.Append("using (select distinct {1} from {2}) new ");
            querySB.Append("on ({0}.{1} = new.{1}) ");
            querySB.Append("when not matched then insert ");
            querySB.Append("({1}, etl_job_key) ");
            querySB.Append("values ");
            querySB.Append("(new.{1}, {3}) ");

            return String.Format(querySB.ToString(), GetTableName(), GetNameColumnName(), whProvider.GetTempTableName(GetTableName()), etlJobKey);
        }

        public DataTable GetMemoryTable(ReceiveWSADataTask wsaTask)
        {
            return wsaTask.t_status_kc_doc;
        }

        public String[] GetSourceColumnNames()
        {
            
            return new String[] { GetKeyColumnName(), "class_tsf_group_value", "etl_job_key" };
            
        }

        public Dictionary<String, String> GetColumnMappings()
        {
            Dictionary<String, String> mapping = new Dictionary<String, String>();
            mapping.Add(GetKeyColumnName(), GetKeyColumnName());
            // The temp table's group column must be the one GetNameColumnName returns, because the
            // merge reads that column.
            mapping.Add("class_tsf_group_value", "group_value");
            mapping.Add("etl_job_key", "etl_job_key");
            
            return mapping;
        }

        #endregion
    }
}
