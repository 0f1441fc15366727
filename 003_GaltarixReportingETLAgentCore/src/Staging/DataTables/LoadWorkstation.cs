/*
 * Stages workstation rows in two steps. LoadData bulk-copies the DataTable into a temp table.
 * UpdateData inserts every temp row into the table named by table.TableName. Each temp row becomes
 * a new target row; nothing here is matched against rows already stored.
 */
using System;

using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Staging.DataTables
{
    internal class LoadWorkstation : ILoadDataTask
    {
        public int LoadData(IDBMSProvider dataProvider, DataTable table)
        {
            string tempTable = dataProvider.GetTempTableName(table.TableName);

            dataProvider.CreateTempTable(tempTable, table);
            dataProvider.ExecuteBulkCopyTask(tempTable, table);

            return table.Rows.Count;
        }

        public int UpdateData(IDBMSProvider dataProvider, DataTable table, string parentTable)
        {
            string tempTable = dataProvider.GetTempTableName(table.TableName);
            string originalTable = table.TableName;

            int count = 0;

            string keyString = string.Empty;
            string seqString = string.Empty;
            if (dataProvider is OracleDataProvider)
            {
                keyString = table.TableName + "_key,";
                seqString = table.TableName + "_seq.nextval,";
            }
            #region Insert new records

            // Slots are {0} temp table, {1} target, {2} Oracle key column and {3} its sequence
            // value. Both key parts are empty on other providers. Returns rows affected.
            count = dataProvider.ExecuteNonQuery(String.Format("insert into {1} ({2}machine_name, " +
                "site_name, call_date, call_info) " +
                "select {3}machine_name, " +
                "site_name, call_date, call_info from {0}",
                tempTable, table.TableName, keyString, seqString));

            #endregion

            return count;
        }
    }
}
