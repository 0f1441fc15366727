// Stand-in for Oracle.DataAccess.Client (ODP.NET), which no registry serves: bulk copy, done as a
// PostgreSQL COPY in text form through Npgsql, so PostgreSQL converts each value to its column.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Oracle.DataAccess.Client
{
    public enum OracleBulkCopyOptions
    {
        Default = 0,
        UseInternalTransaction = 1
    }

    /// <summary>Pairs a source column with a destination column, by name.</summary>
    public class OracleBulkCopyColumnMapping
    {
        public OracleBulkCopyColumnMapping(string sourceColumn, string destinationColumn)
        {
            this.SourceColumn = sourceColumn;
            this.DestinationColumn = destinationColumn;
        }

        public string SourceColumn { get; private set; }

        public string DestinationColumn { get; private set; }
    }

    /// <summary>
    /// Copies rows into a table with one COPY ... FROM STDIN. A COPY is atomic on its own, so the
    /// options change nothing; batch size and timeout are not needed either.
    /// </summary>
    public class OracleBulkCopy : IDisposable
    {
        private readonly OracleConnection _connection;

        public OracleBulkCopy(OracleConnection connection, OracleBulkCopyOptions options)
        {
            _connection = connection;
            this.ColumnMappings = new List<OracleBulkCopyColumnMapping>();
        }

        public string DestinationTableName { get; set; }

        public int BatchSize { get; set; }

        public int BulkCopyTimeout { get; set; }

        public List<OracleBulkCopyColumnMapping> ColumnMappings { get; private set; }

        public void WriteToServer(DataTable table)
        {
            int[] source = this.ColumnMappings.Select(m => table.Columns.IndexOf(m.SourceColumn)).ToArray();
            Copy(table.Rows.Cast<DataRow>().Where(row => row.RowState != DataRowState.Deleted).Select(row => source.Select(i => row[i]).ToArray()));
        }

        /// <summary>Reads the source only through FieldCount, GetName, Read and GetValue.</summary>
        public void WriteToServer(IDataReader reader)
        {
            List<string> names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
            int[] source = this.ColumnMappings.Select(m => names.FindIndex(n => string.Equals(n, m.SourceColumn, StringComparison.OrdinalIgnoreCase))).ToArray();
            Copy(Rows(reader, source));
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        private static IEnumerable<object[]> Rows(IDataReader reader, int[] source)
        {
            while (reader.Read())
            {
                yield return source.Select(reader.GetValue).ToArray();
            }
        }

        private void Copy(IEnumerable<object[]> rows)
        {
            string columns = string.Join(", ", this.ColumnMappings.Select(m => m.DestinationColumn));
            string copy = string.Format("COPY {0} ({1}) FROM STDIN", this.DestinationTableName, columns);
            OracleException.Run(() =>
            {
                using (TextWriter writer = _connection.Npgsql.BeginTextImport(copy))
                {
                    foreach (object[] row in rows)
                    {
                        writer.Write(string.Join("\t", row.Select(ToCopyText)));
                        writer.Write('\n');
                    }
                }
                return 0;
            });
        }

        /// <summary>
        /// One value in COPY's text form. As in Oracle, an empty string is NULL; a flag is 1 or 0.
        /// </summary>
        private static string ToCopyText(object value)
        {
            string text;
            if (value == null || value == DBNull.Value || (value is string && ((string)value).Length == 0))
            {
                return "\\N";
            }
            else if (value is bool)
            {
                text = (bool)value ? "1" : "0";
            }
            else if (value is DateTime)
            {
                text = ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture);
            }
            else if (value is byte[])
            {
                text = "\\x" + BitConverter.ToString((byte[])value).Replace("-", string.Empty);
            }
            else
            {
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            StringBuilder escaped = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\\\"); break;
                    case '\t': escaped.Append("\\t"); break;
                    case '\n': escaped.Append("\\n"); break;
                    case '\r': escaped.Append("\\r"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }
    }
}
