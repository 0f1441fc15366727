/*
 * Extends DataTable so that, on request, string values longer than the database column's maximum
 * length are truncated before changes are accepted. Limits come from FieldsRestrictionsRegistry,
 * which asks the provider for a table's schema once and caches the result in a static dictionary
 * keyed by table name. When AcceptChanges or EndLoadData fails, the whole table is written to the
 * debug log and the exception is rethrown unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    internal class DataTableEx : DataTable
    {
        private ILogger _logger = LogRegistry.LoggerInstance;
        private FieldsRestrictionsRegistry _restrictionsRegistry;
                
        public DataTableEx(IDBMSProvider provider) : base()
        {
            _restrictionsRegistry = new FieldsRestrictionsRegistry(provider);
        }

        public DataTableEx(string tableName, IDBMSProvider provider) : base(tableName)
        {
            _restrictionsRegistry = new FieldsRestrictionsRegistry(provider);
        }

        public void AcceptChanges(bool normalizeTextData)
        {
            if (normalizeTextData)
            {
                foreach (DataRow row in this.Rows)
                {
                    // Deleted rows are skipped because reading their current values throws.
                    if (row.RowState == DataRowState.Deleted) continue;
                    // Called for every row, but only the first call for a table name reaches the
                    // provider; later calls hit the cache.
                    var textFieldsLimitations = _restrictionsRegistry.GetTextLimitationsForTable(TableName);
                    foreach (KeyValuePair<string, int> kv in textFieldsLimitations)
                    {
                        // The type check skips DBNull and non-string values, and limits for
                        // columns this table lacks are ignored.
                        if (Columns.Contains(kv.Key) && row[kv.Key].GetType() == typeof(string))
                        {
                            string rowValue = (string)row[kv.Key];
                            // A negative limit means no maximum and is skipped. With a limit of
                            // 10, a 14-character value keeps its first 10 characters, and the
                            // warning logs the full original value.
                            if (kv.Value >= 0 && rowValue.Length > kv.Value)
                            {
                                _logger.LogWarning(this.GetType(),
                                                   String.Format("Table '{0}', field '{1}': value '{2}' will be truncated to {3} symbols.", TableName, kv.Key, rowValue, kv.Value));
                                // The truncated value is written before base.AcceptChanges, so it
                                // becomes the row's accepted value.
                                row[kv.Key] = rowValue.Substring(0, kv.Value);
                            }
                        }
                    }
                }
            }

            // now calling normal accept changes
            try
            {
                base.AcceptChanges();
            }
            catch (Exception ex)
            {
                _logger.LogError(this.GetType(),
                                 String.Format("Error during accepting changes for {0}", TableName), ex);

                _logger.LogDebug(this.GetType(),
                                 String.Format("Dumping the content of {0}", TableName));
                LogTableContent();

                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Declared with new rather than override, so the logging applies only when the call is
        /// made through a DataTableEx reference, not through a DataTable reference.
        /// </summary>
        public new void EndLoadData()
        {
            try
            {
                base.EndLoadData();
            }catch(Exception ex)
            {
                _logger.LogError(this.GetType(),
                                 String.Format("Error during EndLoadData for {0}", TableName), ex);

                _logger.LogDebug(this.GetType(),
                                 String.Format("Dumping the content of {0}", TableName));
                LogTableContent();

                throw;
            }
        }

        /// <summary>
        /// Writes one header line of column names, then one line per row, with every value followed
        /// by " | ".
        /// </summary>
        public void LogTableContent()
        {
            var headerStr = new StringBuilder();
            foreach (DataColumn column in Columns)
            {
                headerStr.Append(column.ColumnName);
                headerStr.Append(" | ");
            }
            _logger.LogDebug(this.GetType(), headerStr.ToString());

            foreach (DataRow row in  Rows)
            {
                var rowStr = new StringBuilder();
                foreach (DataColumn column in Columns)
                {
                    rowStr.Append(row[column]);
                    rowStr.Append(" | ");
                }
                _logger.LogDebug(this.GetType(), rowStr.ToString());
            }
        }
    }

    /// <summary>
    /// Finds data restrictions for fields and stores these limitations for future requests
    /// </summary>
    internal class FieldsRestrictionsRegistry
    {
        public FieldsRestrictionsRegistry(IDBMSProvider provider)
        {
            _provider = provider;
        }

        // <summary>
        // Returns dictionary: Field Name -> Text Value Limit
        // </summary>
        public Dictionary<string, int> GetTextLimitationsForTable(string tableName)
        {
            // On a cache miss, the provider's schema for the table supplies the MaxLength of each
            // string column.
            if (!_textFieldsLimitations.ContainsKey(tableName))
            {
                var dictionary = new Dictionary<string, int>();
                DataTable schema = _provider.GetTableSchema(tableName);
                foreach (DataColumn column in schema.Columns)
                {
                    if (column.DataType == typeof(string))
                    {
                        dictionary[column.ColumnName] = column.MaxLength;
                    }
                }
                _textFieldsLimitations[tableName] = dictionary;
            }
            return _textFieldsLimitations[tableName];
        }

        /// <summary>
        /// Static, so it is shared by every registry regardless of provider; whichever call first
        /// loads a table name fixes its limits for the rest of the process.
        /// </summary>
        static Dictionary<string, Dictionary<string, int>> _textFieldsLimitations = new Dictionary<string, Dictionary<string, int>>();
        IDBMSProvider _provider;
    }

}
