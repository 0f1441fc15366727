using System.Data;
using System.Linq;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    /// <summary>
    /// Reads a pre-updatable dimension's source rows from an in-memory table in the shape of its
    /// staging query: the distinct values of the source columns the table holds, the key column as
    /// -1 and etl_job_key as the given job. It is a bulk-copy source over its own copy of the rows.
    /// </summary>
    class SimpleDimensionReader : WSADataReader
    {
        public SimpleDimensionReader(DataTable table, string[] sourceColumnNames, int etlJobKey)
            : base(Shape(table, sourceColumnNames, etlJobKey), string.Empty)
        {
        }

        private static DataTable Shape(DataTable table, string[] sourceColumnNames, int etlJobKey)
        {
            string[] valueColumns = sourceColumnNames.Where(c => c != "etl_job_key" && table.Columns.Contains(c)).ToArray();
            DataTable shaped = table.DefaultView.ToTable(true, valueColumns);
            foreach (string name in sourceColumnNames.Except(valueColumns))
            {
                // The default fills the rows that are already there.
                shaped.Columns.Add(new DataColumn(name, typeof(int)) { DefaultValue = name == "etl_job_key" ? etlJobKey : -1 });
                shaped.Columns[name].SetOrdinal(System.Array.IndexOf(sourceColumnNames, name));
            }
            return shaped;
        }
    }
}
