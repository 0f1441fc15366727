/*
 * Shared base for load tasks. It holds the source DataTable and provider; BulkLoad creates a
 * temporary table named by the provider and bulk-copies the rows into it, and subclasses then work
 * against _tempTable. CleanupTempData drops that table and DisposeData releases the DataTable.
 */
using System;
using System.Linq;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Load
{
    class LoadDataTaskBase
    {
        protected DataTable _tDataTable;
        protected IDBMSProvider _dbProvider;
        protected int _insertedRowCount;
        protected string _tempTable = string.Empty;
        protected ILogger _logger = LogRegistry.LoggerInstance;
        protected string _tableName = string.Empty;

        protected LoadDataTaskBase(DataTable tDataTable, IDBMSProvider dbProvider)
        {
            _tDataTable = tDataTable;
            _dbProvider = dbProvider;
            // With a null table both names stay empty, so BulkLoad does nothing and
            // CleanupTempData skips the drop.
            if (_tDataTable != null)
            {
                _tableName = _tDataTable.TableName;
                if (_dbProvider != null)
                    _tempTable = _dbProvider.GetTempTableName(_tDataTable.TableName);
            }
        }
        
        /// <summary>
        /// Any failure of the drop, such as a missing index, is swallowed.
        /// </summary>
        protected void DropIndex(string name)
        {
            try
            {
                _dbProvider.ExecuteNonQuery("drop index " + name);
            }
            catch { }
        }

        public virtual void CleanupTempData()
        {
            if (!string.IsNullOrEmpty(_tempTable))
                _dbProvider.DropTempTable(_tempTable);
        }
        
        protected void SetInsertedRowCount(int count) { _insertedRowCount = count; }

        public int GetInsertedRowCount() { return _insertedRowCount; }


        public virtual int BulkLoad()
        {
            if (_tDataTable != null && _tDataTable.Rows.Count > 0)
            {
                _tDataTable.AcceptChanges();
                _dbProvider.CreateTempTable(_tempTable, _tDataTable);
                _dbProvider.ExecuteBulkCopyTask(_tempTable, _tDataTable);
                // The count is set only when rows exist; otherwise the previous count, initially
                // 0, is returned.
                SetInsertedRowCount(_tDataTable.Rows.Count);
            }
            return GetInsertedRowCount();
        }

        public virtual void DisposeData()
        {
            if (_tDataTable != null)
            {
                _tDataTable.Clear();
                _tDataTable.Dispose();
                // With the field null, a later BulkLoad does nothing and returns the earlier
                // count.
                _tDataTable = null;
            }
        }
    }
}
