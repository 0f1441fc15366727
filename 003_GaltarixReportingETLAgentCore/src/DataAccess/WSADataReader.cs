/*
 * Presents the rows of a DataTable as a forward-only IDataReader, in the order given by a sort
 * expression on the table's DefaultView. This lets in-memory data go to code that takes a reader,
 * such as the bulk copy that accepts an IDataReader. Read moves a cursor over the view. The typed
 * getters run the current row's value through Convert, and members that are not implemented throw
 * NotSupportedException.
 */
using System;
using System.Data;
using System.Linq;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    class WSADataReader : IDataReader 
    {    
        private DataView _data;
        private DataRowView _dataRecord;

        private ILogger _logger = LogRegistry.LoggerInstance;

        private int _currentIndex = -1;

        public WSADataReader(DataTable data, string sortExpression)
        {
            // DefaultView belongs to the table, so this sort also changes the order seen by any
            // other code using the table's DefaultView.
            _data = data.DefaultView;
            _data.Sort = sortExpression; 
        }

        #region IDataReader Members

        public void Close()
        {
            // This empties the underlying DataTable itself, so its rows are gone for every holder
            // of that table.
            _data.Table.Clear();
        }

        public int Depth
        {
            get { throw new NotSupportedException(); }
        }

        public DataTable GetSchemaTable()
        {
            throw new NotSupportedException();
        }

        public bool IsClosed
        {
            get { throw new NotSupportedException(); }
        }

        public bool NextResult()
        {
            throw new NotSupportedException();
        }

        public bool Read()
        {
            // At the end the cursor goes back to -1, so another Read starts over at the first row.
            // With 2 rows, Read returns true, true, false, then true again on row 0.
            if ((_currentIndex+1) >= _data.Count)
            {
                _currentIndex = -1;
                return false;
            }
            _currentIndex++;
            // Before the first Read, _dataRecord is null and the getters throw
            // NullReferenceException; after Read returns false, it still holds the last row.
            _dataRecord = _data[_currentIndex];
            return true;
        }

        public int RecordsAffected
        {
            // Reports the number of rows in the view, not a number of changed rows.
            get { return _data.Count;  }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // After this, _data is null and any member that uses it throws NullReferenceException.
            _data.Dispose();
            _data = null;
        }

        #endregion

        #region IDataRecord Members

        public int FieldCount
        {
            get { return _data.Table.Columns.Count; }
        }

        public bool GetBoolean(int i)
        {
            return Convert.ToBoolean(GetValue(i));
        }

        public byte GetByte(int i)
        {
            return Convert.ToByte(GetValue(i));
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public char GetChar(int i)
        {
            return Convert.ToChar(GetValue(i));
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new NotSupportedException();
        }

        public IDataReader GetData(int i)
        {
            throw new NotSupportedException();
        }

        public string GetDataTypeName(int i)
        {
            // Returns the CLR type name of the current value, such as "Int32", or "DBNull" for an
            // empty cell, not a SQL type name.
            return GetValue(i).GetType().Name;
        }

        public DateTime GetDateTime(int i)
        {
            return Convert.ToDateTime(GetValue(i));
        }

        public decimal GetDecimal(int i)
        {
            // As with the other Convert-based getters, a DBNull cell throws InvalidCastException,
            // while GetString returns an empty string for it.
            return Convert.ToDecimal(GetValue(i));
        }

        public double GetDouble(int i)
        {
            return Convert.ToDouble(GetValue(i));
        }

        public Type GetFieldType(int i)
        {
            throw new NotSupportedException();
        }

        public float GetFloat(int i)
        {
            return Convert.ToSingle(GetValue(i));
        }

        public Guid GetGuid(int i)
        {
            throw new NotSupportedException();
        }

        public short GetInt16(int i)
        {
            return Convert.ToInt16(GetValue(i));
        }

        public int GetInt32(int i)
        {
            return Convert.ToInt32(GetValue(i));
        }

        public long GetInt64(int i)
        {
            return Convert.ToInt64(GetValue(i));
        }

        public string GetName(int i)
        {
            return _data.Table.Columns[i].ColumnName;
        }

        public int GetOrdinal(string name)
        {
            // An unknown name makes the column lookup return null, so reading Ordinal throws
            // NullReferenceException.
            return _data.Table.Columns[name].Ordinal;
        }

        public string GetString(int i)
        {
            return Convert.ToString(GetValue(i));
        }

        public object GetValue(int i)
        {
            return _dataRecord[i];
        }

        public int GetValues(object[] values)
        {
            throw new NotSupportedException();
        }

        public bool IsDBNull(int i)
        {
            object value = GetValue(i);
            // Checks null as well as DBNull, so both count as a database null.
            return (value == null || value == DBNull.Value);
        }

        public object this[string name]
        {
            get { return _dataRecord[name]; }
        }

        public object this[int i]
        {
            get { return _dataRecord[i]; }
        }

        #endregion
    }
}
