/*
 * Reuses a wrapped LoadWorkstation for the bulk-copy step but replaces its insert with a merge
 * into workstation keyed on machine_name. On SQL Server and Oracle providers, an existing machine
 * gets its call_date, site_name and call_info overwritten only when the incoming call_date is
 * later. A machine with no stored row is inserted.
 */
using System;
using System.Text;

using System.Data;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    internal class LoadWorkstationEx : ILoadDataTask
    {
        private LoadWorkstation _lwks;

        public LoadWorkstationEx(LoadWorkstation lwks)
        {
            _lwks = lwks;
        }
        #region ILoadDataTask implementation

        public int LoadData(IDBMSProvider dataProvider, DataTable table)
        {
            return _lwks.LoadData(dataProvider, table);
        }

        public int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable)
        {
            string tempTable = dataProvider.GetTempTableName(table.TableName);
            string originalTable = table.TableName;

            int totalCount = 0;

            #region Update the workstation table

            StringBuilder query = new StringBuilder();

            query.Append("merge into workstation w using ");
            query.Append("( ");
            query.Append(" select machine_name, site_name, call_date, call_info from {0} ");
            query.Append(") new ");

            query.Append(" on (w.machine_name = new.machine_name) ");
            query.Append(" when matched  ");
            // The later-date guard goes into the matched clause on SqlDataProvider, and into a
            // where after the update set on OracleDataProvider. For any other provider, neither
            // guard is added and every matched row is updated. Example: a stored call_date of
            // 10:00 and an incoming 09:00 leave the stored row unchanged.
            if (dataProvider is SqlDataProvider)
            {
                query.Append(" and new.call_date > w.call_date ");
            }
            query.Append(" then update set ");
            query.Append(" call_date = new.call_date, ");
            query.Append(" site_name = new.site_name, ");
            query.Append(" call_info = new.call_info ");
            if (dataProvider is OracleDataProvider)
            {
                query.Append(" where new.call_date > w.call_date ");
            }
            // On Oracle the new row's key comes from the table's sequence, as in LoadWorkstation.
            string keyString = string.Empty;
            string seqString = string.Empty;
            if (dataProvider is OracleDataProvider)
            {
                keyString = table.TableName + "_key, ";
                seqString = table.TableName + "_seq.nextval, ";
            }
            query.Append(" when not matched then insert ");
            query.Append(" ({1}machine_name, call_date, site_name, call_info) ");
            query.Append(" values ");
            query.Append(" ({2}new.machine_name, new.call_date, new.site_name, new.call_info) ");

            // Slots are {0} temp table, {1} key column prefix and {2} sequence value prefix. The
            // merge target is the fixed name workstation, while the key names come from
            // table.TableName. The result is whatever ExecuteMergeQuery returns.
            totalCount += dataProvider.ExecuteMergeQuery(String.Format(query.ToString(), tempTable, keyString, seqString));
            #endregion

            return totalCount;
        }

        #endregion
    }
}
