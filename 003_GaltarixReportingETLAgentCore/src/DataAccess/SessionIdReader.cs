/*
 * Presents a list of batch-action, batch-edit and admin-action objects as a one-column IDataReader
 * of their ID strings, so the list can go where a reader is expected, such as a bulk copy. Read
 * walks the list and skips any ID already returned, so each distinct ID comes out once. Each value
 * accessor returns the current ID whatever column it is asked for. Most typed getters throw
 * NotImplementedException.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    class SessionIdReader : IDataReader
    {
        List<object> _wsaData;
        int _currentIndex = -1;
        string _currentVal = string.Empty;
        /// <summary>
        /// Every ID returned so far; Read checks it to skip repeats.
        /// </summary>
        HashSet<string> _readValues = new HashSet<string>();

        public SessionIdReader(List<object> wsaData)
        {
            _wsaData = wsaData;
        }
        #region IDataReader Members

        public void Close()
        {
            _wsaData = null;
            _readValues.Clear();
            _readValues = null;
        }

        public int Depth
        {
            get { return 1; }
        }

        public DataTable GetSchemaTable()
        {
            return null;
        }

        public bool IsClosed
        {
            get { return false; }
        }

        public bool NextResult()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Advances to the next ID not yet returned: IDs A, B, A, C read as A, B, C. Running past
        /// the end in the first step resets the index to -1; running out while skipping repeats
        /// leaves it past the end, and later calls still return false.
        /// </summary>
        public bool Read()
        {
            _currentIndex++;
            if (_currentIndex >= _wsaData.Count)
            {
                _currentIndex = -1;
                return false;
            }

            GetObject();
            while (_readValues.Contains(_currentVal))
            {
                _currentIndex++;
                if (_currentIndex >= _wsaData.Count)
                {
                    return false;
                }
                GetObject();
            }
            _readValues.Add(_currentVal);
            return true;
        }

        /// <summary>
        /// Takes the ID from whichever of the three interfaces the item implements; for any other
        /// item, _currentVal keeps its previous value.
        /// </summary>
        private void GetObject()
        {
            object obj = _wsaData[_currentIndex];
            if (obj is IKcBatchAction)
            {
                IKcBatchAction action = (IKcBatchAction)obj;
                _currentVal = action.KcBatchActionId;
            }
            else if (obj is IBatchEdit)
            {
                IBatchEdit edit = (IBatchEdit)obj;
                _currentVal = edit.BatchEditId;
            }
            else if (obj is IAdminAction)
            {
                IAdminAction action = (IAdminAction)obj;
                _currentVal = action.AdminActionId;
            }
        }

        /// <summary>
        /// Counts the raw list, repeats included: 5 items with 3 distinct IDs give 5, not the
        /// number of rows Read returns.
        /// </summary>
        public int RecordsAffected
        {
            get { return _wsaData.Count; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            _wsaData = null;
        }

        #endregion


        #region IDataRecord Members

        public int FieldCount
        {
            get { return 1; }
        }

        public bool GetBoolean(int i)
        {
            throw new NotImplementedException();
        }

        public byte GetByte(int i)
        {
            throw new NotImplementedException();
        }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            throw new NotImplementedException();
        }

        public char GetChar(int i)
        {
            throw new NotImplementedException();
        }

        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns this same reader instead of a nested one.
        /// </summary>
        public IDataReader GetData(int i)
        {
            return this;
        }

        public string GetDataTypeName(int i)
        {
            return typeof(string).Name;
        }

        public DateTime GetDateTime(int i)
        {
            throw new NotImplementedException();
        }

        public decimal GetDecimal(int i)
        {
            throw new NotImplementedException();
        }

        public double GetDouble(int i)
        {
            throw new NotImplementedException();
        }

        public Type GetFieldType(int i)
        {
            return typeof(string);
        }

        public float GetFloat(int i)
        {
            throw new NotImplementedException();
        }

        public Guid GetGuid(int i)
        {
            throw new NotImplementedException();
        }

        public short GetInt16(int i)
        {
            throw new NotImplementedException();
        }

        public int GetInt32(int i)
        {
            throw new NotImplementedException();
        }

        public long GetInt64(int i)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The single column is named existing_record_id for any index, and GetOrdinal returns 0
        /// for any name.
        /// </summary>
        public string GetName(int i)
        {
            return "existing_record_id";
        }

        public int GetOrdinal(string name)
        {
            return 0;
        }

        public string GetString(int i)
        {
            return _currentVal;
        }

        public object GetValue(int i)
        {
            return _currentVal;
        }

        /// <summary>
        /// Copies the one value into values[0]; values needs at least one slot.
        /// </summary>
        public int GetValues(object[] values)
        {
            Array.Copy(new object[] { _currentVal }, values, 1);
            return 1;
        }

        /// <summary>
        /// Always false, whatever the current ID holds.
        /// </summary>
        public bool IsDBNull(int i)
        {
            return false;
        }

        public object this[string name]
        {
            get { return _currentVal; }
        }

        public object this[int i]
        {
            get { return _currentVal; }
        }

        #endregion
    }
}
