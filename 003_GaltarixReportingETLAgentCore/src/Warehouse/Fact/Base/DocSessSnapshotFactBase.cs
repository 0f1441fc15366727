/*
 * Holds one row of the doc_sess_snapshot_fact table and turns it into a SQL insert statement, a
 * SQL update statement, their parameters, and ADO.NET DataRow and DataTable shapes. Each column
 * has a property whose setter also sets a matching Is...Specified flag. The constructor writes
 * default values and then clears every flag, so a new object starts with nothing marked. Inserts
 * and new rows write every column whatever the flags say, while update parameters and updated rows
 * use only flagged columns. GetUpdateParameters and GetUpdateString work as a pair: the first
 * picks the parameters and puts the key last, and the second reads their names to build the set
 * and where clauses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
    /// <summary>
    /// Abstract, so only derived classes are created from it; it implements IFact for the doc
    /// session snapshot table, with the key column doc_sess_snapshot_key and twenty data columns.
    /// </summary>
    internal abstract class DocSessSnapshotFactBase : IFact
    {
        /// <summary>
        /// Each assignment runs the property setter, which sets the flag to true, so each flag
        /// reset must come after its assignment. Swapping the two lines would leave every column
        /// flagged, and the first update would then write all the defaults, such as -1 keys and
        /// zero counts.
        /// </summary>
        public DocSessSnapshotFactBase()
            : base()
        {
            // Key's setter touches no flag, so here the flag line only restates false; -1 is what
            // GetKey returns until SetKeyValue runs.
            this.Key = -1;
            this.IsKeySpecified = false;
            this.BatchSessSnapshotKey = -1;
            this.IsBatchSessSnapshotKeySpecified = false;
            this.ModKey = -1;
            this.IsModKeySpecified = false;
            this.StationKey = -1;
            this.IsStationKeySpecified = false;
            this.UserKey = -1;
            this.IsUserKeySpecified = false;
            this.BatchKey = -1;
            this.IsBatchKeySpecified = false;
            this.DocKey = -1;
            this.IsDocKeySpecified = false;
            this.EndDateKey = -1;
            this.IsEndDateKeySpecified = false;
            this.EndTimeKey = -1;
            this.IsEndTimeKeySpecified = false;
            // A non-nullable DateTime needs some value; this fixed date is what MapNewDataRow and
            // GetInsertParameters write if DtEndDatetime is never set.
            this.DtEndDatetime = new System.DateTime(1753, 1, 1, 0, 0, 0);
            this.IsDtEndDatetimeSpecified = false;
            this.SessionType = 0;
            this.IsSessionTypeSpecified = false;
            this.KeyStrokNum = 0;
            this.IsKeyStrokNumSpecified = false;
            // Nullable columns start as null rather than a sentinel, so an unset one becomes
            // DBNull in MapNewDataRow, which matches the columns that
            // CreateTableSchemaWithConstraints lets be null.
            this.MsInOcr = new System.Nullable<int> ();
            this.IsMsInOcrSpecified = false;
            this.MsInExtr = new System.Nullable<int> ();
            this.IsMsInExtrSpecified = false;
            this.MsInClass = new System.Nullable<int> ();
            this.IsMsInClassSpecified = false;
            this.DocSessDurationMs = 0;
            this.IsDocSessDurationMsSpecified = false;
            this.IsConflyClassified = new System.Nullable<bool>();
            this.IsIsConflyClassifiedSpecified = false;
            this.ClassConfidencePerc = new System.Nullable<int> ();
            this.IsClassConfidencePercSpecified = false;
            this.PageNum = 0;
            this.IsPageNumSpecified = false;
            this.FieldNum = 0;
            this.IsFieldNumSpecified = false;
            this.EtlJobKey = -1;
            this.IsEtlJobKeySpecified = false;
        }

        /// <summary>
        /// Key has no access modifier and so is private; outside code sets it through SetKeyValue
        /// and reads it through GetKey. Its setter does not touch a flag, which is why SetKeyValue
        /// sets IsKeySpecified itself.
        /// </summary>
        int Key { get; set; }
        public bool IsKeySpecified { get; set; }

        /// <summary>
        /// Every column property below follows the same pattern: a public flag, a backing field,
        /// and a setter that stores the value and sets the flag. The flag can also be set or
        /// cleared directly, for example to drop a column from the next update without changing its
        /// value.
        /// </summary>
        public bool IsBatchSessSnapshotKeySpecified { get; set; }
        private int _batchSessSnapshotKey;
        public int BatchSessSnapshotKey
        {
             get
            {
                      return _batchSessSnapshotKey;
            }
            set
            {
                _batchSessSnapshotKey = value;
                // The flag is set even when the new value equals the old one, so any assignment,
                // not only a change, puts this column into the next update.
                IsBatchSessSnapshotKeySpecified = true;
            }
        }

        public bool IsModKeySpecified { get; set; }
        private int _modKey;
        public int ModKey
        {
             get
            {
                      return _modKey;
            }
            set
            {
                _modKey = value;
                IsModKeySpecified = true;
            }
        }

        public bool IsStationKeySpecified { get; set; }
        private int _stationKey;
        public int StationKey
        {
             get
            {
                      return _stationKey;
            }
            set
            {
                _stationKey = value;
                IsStationKeySpecified = true;
            }
        }

        public bool IsUserKeySpecified { get; set; }
        private int _userKey;
        public int UserKey
        {
             get
            {
                      return _userKey;
            }
            set
            {
                _userKey = value;
                IsUserKeySpecified = true;
            }
        }

        public bool IsBatchKeySpecified { get; set; }
        private int _batchKey;
        public int BatchKey
        {
             get
            {
                      return _batchKey;
            }
            set
            {
                _batchKey = value;
                IsBatchKeySpecified = true;
            }
        }

        public bool IsDocKeySpecified { get; set; }
        private int _docKey;
        public int DocKey
        {
             get
            {
                      return _docKey;
            }
            set
            {
                _docKey = value;
                IsDocKeySpecified = true;
            }
        }

        public bool IsEndDateKeySpecified { get; set; }
        private int _endDateKey;
        public int EndDateKey
        {
             get
            {
                      return _endDateKey;
            }
            set
            {
                _endDateKey = value;
                IsEndDateKeySpecified = true;
            }
        }

        public bool IsEndTimeKeySpecified { get; set; }
        private int _endTimeKey;
        public int EndTimeKey
        {
             get
            {
                      return _endTimeKey;
            }
            set
            {
                _endTimeKey = value;
                IsEndTimeKeySpecified = true;
            }
        }

        public bool IsDtEndDatetimeSpecified { get; set; }
        private System.DateTime _dtEndDatetime;
        /// <summary>
        /// The value is stored and later written exactly as given; nothing here converts its time
        /// zone or precision.
        /// </summary>
        public System.DateTime DtEndDatetime
        {
             get
            {
                      return _dtEndDatetime;
            }
            set
            {
                _dtEndDatetime = value;
                IsDtEndDatetimeSpecified = true;
            }
        }

        public bool IsSessionTypeSpecified { get; set; }
        private int _sessionType;
        public int SessionType
        {
             get
            {
                      return _sessionType;
            }
            set
            {
                _sessionType = value;
                IsSessionTypeSpecified = true;
            }
        }

        public bool IsKeyStrokNumSpecified { get; set; }
        private int _keyStrokNum;
        public int KeyStrokNum
        {
             get
            {
                      return _keyStrokNum;
            }
            set
            {
                _keyStrokNum = value;
                IsKeyStrokNumSpecified = true;
            }
        }

        public bool IsMsInOcrSpecified { get; set; }
        /// <summary>
        /// For the nullable properties a null assignment still sets the flag, so null counts as a
        /// deliberate value: MapUpdateDataRow then writes DBNull, which differs from leaving the
        /// column untouched.
        /// </summary>
        private System.Nullable<int> _msInOcr;
        public System.Nullable<int> MsInOcr
        {
             get
            {
                      return _msInOcr;
            }
            set
            {
                _msInOcr = value;
                IsMsInOcrSpecified = true;
            }
        }

        public bool IsMsInExtrSpecified { get; set; }
        private System.Nullable<int> _msInExtr;
        public System.Nullable<int> MsInExtr
        {
             get
            {
                      return _msInExtr;
            }
            set
            {
                _msInExtr = value;
                IsMsInExtrSpecified = true;
            }
        }

        public bool IsMsInClassSpecified { get; set; }
        private System.Nullable<int> _msInClass;
        public System.Nullable<int> MsInClass
        {
             get
            {
                      return _msInClass;
            }
            set
            {
                _msInClass = value;
                IsMsInClassSpecified = true;
            }
        }

        public bool IsDocSessDurationMsSpecified { get; set; }
        private int _docSessDurationMs;
        public int DocSessDurationMs
        {
             get
            {
                      return _docSessDurationMs;
            }
            set
            {
                _docSessDurationMs = value;
                IsDocSessDurationMsSpecified = true;
            }
        }

        public bool IsIsConflyClassifiedSpecified { get; set; }
        private System.Nullable<bool> _isConflyClassified;
        /// <summary>
        /// Because the property name already starts with Is, its flag carries the doubled prefix
        /// IsIsConflyClassifiedSpecified.
        /// </summary>
        public System.Nullable<bool> IsConflyClassified
        {
             get
            {
                      return _isConflyClassified;
            }
            set
            {
                _isConflyClassified = value;
                IsIsConflyClassifiedSpecified = true;
            }
        }

        public bool IsClassConfidencePercSpecified { get; set; }
        private System.Nullable<int> _classConfidencePerc;
        public System.Nullable<int> ClassConfidencePerc
        {
             get
            {
                      return _classConfidencePerc;
            }
            set
            {
                _classConfidencePerc = value;
                IsClassConfidencePercSpecified = true;
            }
        }

        public bool IsPageNumSpecified { get; set; }
        private int _pageNum;
        public int PageNum
        {
             get
            {
                      return _pageNum;
            }
            set
            {
                _pageNum = value;
                IsPageNumSpecified = true;
            }
        }

        public bool IsFieldNumSpecified { get; set; }
        private int _fieldNum;
        public int FieldNum
        {
             get
            {
                      return _fieldNum;
            }
            set
            {
                _fieldNum = value;
                IsFieldNumSpecified = true;
            }
        }

        public bool IsEtlJobKeySpecified { get; set; }
        private int _etlJobKey;
        public int EtlJobKey
        {
             get
            {
                      return _etlJobKey;
            }
            set
            {
                _etlJobKey = value;
                IsEtlJobKeySpecified = true;
            }
        }

        /// <summary>
        /// Sets Key and marks it specified in one call. GetUpdateParameters and MapUpdateDataRow
        /// include the key only after this runs, so an update built without SetKeyValue has no key
        /// condition.
        /// </summary>
        public void SetKeyValue(int key)
        {
            this.Key = key;
            this.IsKeySpecified = true;
        }

        /// <summary>
        /// Not supported: the fact table has no name column.
        /// </summary>
        public string GetNameColumnValue()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Like GetNameColumnValue, this throws for every input, including null, and leaves the
        /// object unchanged.
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Also throws, so lookups that depend on a name column cannot work with this fact.
        /// </summary>
        public string GetNameColumnName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This one string serves as the DataTable column name, the key's parameter name, and the
        /// name GetUpdateString tests to send the key parameter to the where clause.
        /// </summary>
        public string GetKeyColumnName()
        {
            return "doc_sess_snapshot_key";
        }

        /// <summary>
        /// GetUpdateString and both schema builders use this name, but the insert string repeats it
        /// literally, so a rename must change both places.
        /// </summary>
        public string GetTableName()
        {
            return "doc_sess_snapshot_fact";
        }

        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The column list leaves out doc_sess_snapshot_key and lists the twenty data columns
            // in the same order as GetInsertParameters. The provider builds the values part from
            // paramList, so the two orders must stay aligned for each value to land in its column.
            return "insert into doc_sess_snapshot_fact " +
                "(batch_sess_snapshot_key, mod_key, station_key, user_key, batch_key, doc_key, end_date_key, end_time_key, dt_end_datetime, session_type, key_strok_num, ms_in_ocr, ms_in_extr, ms_in_class, doc_sess_duration_ms, is_confly_classified, class_confidence_perc, page_num, field_num, etl_job_key) " +
                "values (" +       
                provider.GetInsertParameterVarsString(paramList) + ") ";         }

        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            // Every data column is included whatever its flag, so an unset property goes in with
            // its constructor default: -1 for keys and zero for counts. Nullable properties are
            // passed to CreateParameter as they are, and Key is not included at all.
            List<IDataParameter> parameters = new List<IDataParameter>() {  provider.CreateParameter("batch_sess_snapshot_key", this.BatchSessSnapshotKey),
                  provider.CreateParameter("mod_key", this.ModKey),
                  provider.CreateParameter("station_key", this.StationKey),
                  provider.CreateParameter("user_key", this.UserKey),
                  provider.CreateParameter("batch_key", this.BatchKey),
                  provider.CreateParameter("doc_key", this.DocKey),
                  provider.CreateParameter("end_date_key", this.EndDateKey),
                  provider.CreateParameter("end_time_key", this.EndTimeKey),
                  provider.CreateParameter("dt_end_datetime", this.DtEndDatetime),
                  provider.CreateParameter("session_type", this.SessionType),
                  provider.CreateParameter("key_strok_num", this.KeyStrokNum),
                  provider.CreateParameter("ms_in_ocr", this.MsInOcr),
                  provider.CreateParameter("ms_in_extr", this.MsInExtr),
                  provider.CreateParameter("ms_in_class", this.MsInClass),
                  provider.CreateParameter("doc_sess_duration_ms", this.DocSessDurationMs),
                  provider.CreateParameter("is_confly_classified", this.IsConflyClassified),
                  provider.CreateParameter("class_confidence_perc", this.ClassConfidencePerc),
                  provider.CreateParameter("page_num", this.PageNum),
                  provider.CreateParameter("field_num", this.FieldNum),
                  provider.CreateParameter("etl_job_key", this.EtlJobKey)
             };
            return parameters.ToArray();
        }

        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            // Builds parameters only for flagged columns, in the same column order as the insert
            // list. Example: on a new object, after ModKey = 5 and SetKeyValue(42), the result is
            // mod_key = 5 followed by doc_sess_snapshot_key = 42.
            List<IDataParameter> parameters = new List<IDataParameter>();
            if (IsBatchSessSnapshotKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("batch_sess_snapshot_key", this.BatchSessSnapshotKey));
             }
            if (IsModKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("mod_key", this.ModKey));
             }
            if (IsStationKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("station_key", this.StationKey));
             }
            if (IsUserKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("user_key", this.UserKey));
             }
            if (IsBatchKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("batch_key", this.BatchKey));
             }
            if (IsDocKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("doc_key", this.DocKey));
             }
            if (IsEndDateKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("end_date_key", this.EndDateKey));
             }
            if (IsEndTimeKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("end_time_key", this.EndTimeKey));
             }
            if (IsDtEndDatetimeSpecified)
            {
                 parameters.Add(provider.CreateParameter("dt_end_datetime", this.DtEndDatetime));
             }
            if (IsSessionTypeSpecified)
            {
                 parameters.Add(provider.CreateParameter("session_type", this.SessionType));
             }
            if (IsKeyStrokNumSpecified)
            {
                 parameters.Add(provider.CreateParameter("key_strok_num", this.KeyStrokNum));
             }
            if (IsMsInOcrSpecified)
            {
                 parameters.Add(provider.CreateParameter("ms_in_ocr", this.MsInOcr));
             }
            if (IsMsInExtrSpecified)
            {
                 parameters.Add(provider.CreateParameter("ms_in_extr", this.MsInExtr));
             }
            if (IsMsInClassSpecified)
            {
                 parameters.Add(provider.CreateParameter("ms_in_class", this.MsInClass));
             }
            if (IsDocSessDurationMsSpecified)
            {
                 parameters.Add(provider.CreateParameter("doc_sess_duration_ms", this.DocSessDurationMs));
             }
            if (IsIsConflyClassifiedSpecified)
            {
                 parameters.Add(provider.CreateParameter("is_confly_classified", this.IsConflyClassified));
             }
            if (IsClassConfidencePercSpecified)
            {
                 parameters.Add(provider.CreateParameter("class_confidence_perc", this.ClassConfidencePerc));
             }
            if (IsPageNumSpecified)
            {
                 parameters.Add(provider.CreateParameter("page_num", this.PageNum));
             }
            if (IsFieldNumSpecified)
            {
                 parameters.Add(provider.CreateParameter("field_num", this.FieldNum));
             }
            if (IsEtlJobKeySpecified)
            {
                 parameters.Add(provider.CreateParameter("etl_job_key", this.EtlJobKey));
             }
            //key specified parameter should be at the end of list
            if (IsKeySpecified)
            {
                // GetUpdateString finds this parameter by name, not by position, but putting it
                // last keeps the parameter order the same as the placeholder order in the finished
                // statement: set columns first, then the where column.
                parameters.Add(provider.CreateParameter("doc_sess_snapshot_key", this.Key));
            }
             return parameters.ToArray();
         }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The set clause comes from paramList, which normally comes from GetUpdateParameters,
            // so only flagged columns are updated.
            StringBuilder sqlString = new StringBuilder(String.Format("update {0} set ", this.GetTableName()));
            // If there is no key parameter, the where clause stays 1 = 2, which matches no row, so
            // the statement updates nothing rather than every row.
            String conditionString = String.Format(" where 1 = 2 ");
            
            foreach (IDataParameter param in paramList)
            {
                // Each non-key parameter adds name = placeholder followed by a comma, and the
                // provider supplies the placeholder text.
                if (param.ParameterName != this.GetKeyColumnName())
                {
                        sqlString.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }       
                else
                {
                        // A key parameter replaces the default condition; if paramList held it
                        // twice, the last one would win.
                        conditionString = String.Format(" where {0} = {1} ",
                        param.ParameterName,
                        provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Remove drops the final character, which is the comma after the last set column.
            // Example with mod_key and the key: update doc_sess_snapshot_fact set mod_key =
            // P(mod_key) where doc_sess_snapshot_key = P(doc_sess_snapshot_key), where P is the
            // provider's placeholder format.
            return sqlString.ToString().Remove(sqlString.Length - 1) + conditionString;
        }

        public int GetKey()
        {
            return this.Key;
        }

        public DataRow MapNewDataRow(DataTable table)
        {
            // The table must already have the columns from CreateTableSchema or
            // CreateTableSchemaWithConstraints, because each assignment below looks up its column
            // by name.
            DataRow row = table.NewRow();
            // Unlike the insert, the row carries the key, which is -1 unless SetKeyValue ran;
            // every column is written whatever the flags say.
            row["doc_sess_snapshot_key"] = this.Key;
            row["batch_sess_snapshot_key"] = this.BatchSessSnapshotKey;
            row["mod_key"] = this.ModKey;
            row["station_key"] = this.StationKey;
            row["user_key"] = this.UserKey;
            row["batch_key"] = this.BatchKey;
            row["doc_key"] = this.DocKey;
            row["end_date_key"] = this.EndDateKey;
            row["end_time_key"] = this.EndTimeKey;
            row["dt_end_datetime"] = this.DtEndDatetime;
            row["session_type"] = this.SessionType;
            row["key_strok_num"] = this.KeyStrokNum;
            // Casting to object boxes the nullable, and a nullable without a value boxes to null,
            // so ?? swaps in DBNull.Value, which DataRow uses for a missing field. Example: a null
            // MsInOcr gives DBNull, and an MsInOcr of 250 gives 250.
            row["ms_in_ocr"] = (object)this.MsInOcr ?? DBNull.Value;
            row["ms_in_extr"] = (object)this.MsInExtr ?? DBNull.Value;
            row["ms_in_class"] = (object)this.MsInClass ?? DBNull.Value;
            row["doc_sess_duration_ms"] = this.DocSessDurationMs;
            row["is_confly_classified"] = (object)this.IsConflyClassified ?? DBNull.Value;
            row["class_confidence_perc"] = (object)this.ClassConfidencePerc ?? DBNull.Value;
            row["page_num"] = this.PageNum;
            row["field_num"] = this.FieldNum;
            row["etl_job_key"] = this.EtlJobKey;
            // The row is added to the table before it is returned, so each call appends a new row;
            // calling this twice for one object gives two rows.
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Changes an existing row in place, writing only flagged columns and leaving the rest as
        /// they were. Unlike GetUpdateParameters it writes the key first; the order makes no
        /// difference to the result here.
        /// </summary>
        public void MapUpdateDataRow(DataRow row) 
        { 
            if (IsKeySpecified)
            {
                 row["doc_sess_snapshot_key"] = this.Key;
            }
            if (IsBatchSessSnapshotKeySpecified)
            {
                 row["batch_sess_snapshot_key"] = this.BatchSessSnapshotKey;
            }
            if (IsModKeySpecified)
            {
                 row["mod_key"] = this.ModKey;
            }
            if (IsStationKeySpecified)
            {
                 row["station_key"] = this.StationKey;
            }
            if (IsUserKeySpecified)
            {
                 row["user_key"] = this.UserKey;
            }
            if (IsBatchKeySpecified)
            {
                 row["batch_key"] = this.BatchKey;
            }
            if (IsDocKeySpecified)
            {
                 row["doc_key"] = this.DocKey;
            }
            if (IsEndDateKeySpecified)
            {
                 row["end_date_key"] = this.EndDateKey;
            }
            if (IsEndTimeKeySpecified)
            {
                 row["end_time_key"] = this.EndTimeKey;
            }
            if (IsDtEndDatetimeSpecified)
            {
                 row["dt_end_datetime"] = this.DtEndDatetime;
            }
            if (IsSessionTypeSpecified)
            {
                 row["session_type"] = this.SessionType;
            }
            if (IsKeyStrokNumSpecified)
            {
                 row["key_strok_num"] = this.KeyStrokNum;
            }
            if (IsMsInOcrSpecified)
            {
                 row["ms_in_ocr"] = (object)this.MsInOcr ?? DBNull.Value;
            }
            if (IsMsInExtrSpecified)
            {
                 row["ms_in_extr"] = (object)this.MsInExtr ?? DBNull.Value;
            }
            if (IsMsInClassSpecified)
            {
                 row["ms_in_class"] = (object)this.MsInClass ?? DBNull.Value;
            }
            if (IsDocSessDurationMsSpecified)
            {
                 row["doc_sess_duration_ms"] = this.DocSessDurationMs;
            }
            if (IsIsConflyClassifiedSpecified)
            {
                 row["is_confly_classified"] = (object)this.IsConflyClassified ?? DBNull.Value;
            }
            if (IsClassConfidencePercSpecified)
            {
                 row["class_confidence_perc"] = (object)this.ClassConfidencePerc ?? DBNull.Value;
            }
            if (IsPageNumSpecified)
            {
                 row["page_num"] = this.PageNum;
            }
            if (IsFieldNumSpecified)
            {
                 row["field_num"] = this.FieldNum;
            }
            if (IsEtlJobKeySpecified)
            {
                 row["etl_job_key"] = this.EtlJobKey;
            }
         }

        /// <summary>
        /// Creates an empty table named after the fact and adds the columns through the overload
        /// below.
        /// </summary>
        public DataTable CreateTableSchema()
        {
            DataTable table = new DataTable(this.GetTableName());
            return CreateTableSchema(table);
        }

        /// <summary>
        /// Renames the given table and appends all twenty-one columns in the order MapNewDataRow
        /// writes them, with no null rules. Columns.Add throws if the table already has a column
        /// with one of these names, so the table passed in must not contain them.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = this.GetTableName();
            rv.Columns.Add("doc_sess_snapshot_key", typeof(int));
            rv.Columns.Add("batch_sess_snapshot_key", typeof(int));
            rv.Columns.Add("mod_key", typeof(int));
            rv.Columns.Add("station_key", typeof(int));
            rv.Columns.Add("user_key", typeof(int));
            rv.Columns.Add("batch_key", typeof(int));
            rv.Columns.Add("doc_key", typeof(int));
            rv.Columns.Add("end_date_key", typeof(int));
            rv.Columns.Add("end_time_key", typeof(int));
            rv.Columns.Add("dt_end_datetime", typeof(System.DateTime));
            rv.Columns.Add("session_type", typeof(int));
            rv.Columns.Add("key_strok_num", typeof(int));
            rv.Columns.Add("ms_in_ocr", typeof(int));
            rv.Columns.Add("ms_in_extr", typeof(int));
            rv.Columns.Add("ms_in_class", typeof(int));
            rv.Columns.Add("doc_sess_duration_ms", typeof(int));
            rv.Columns.Add("is_confly_classified", typeof(bool));
            rv.Columns.Add("class_confidence_perc", typeof(int));
            rv.Columns.Add("page_num", typeof(int)); 
            rv.Columns.Add("field_num", typeof(int)); 
            rv.Columns.Add("etl_job_key", typeof(int));
             return rv;
        }

        /// <summary>
        /// Same columns and types as CreateTableSchema, plus AllowDBNull rules: only the five
        /// columns backed by nullable properties allow null.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable table = new DataTable(this.GetTableName());
            DataColumn column = table.Columns.Add("doc_sess_snapshot_key", typeof(int));
            // The non-nullable properties are value types, so rows from MapNewDataRow always meet
            // these rules. A row built another way that leaves one of these columns empty is
            // rejected when it is added to the table.
            column.AllowDBNull = false;
            column = table.Columns.Add("batch_sess_snapshot_key", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("mod_key", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("station_key", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("user_key", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("batch_key", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("doc_key", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("end_date_key", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("end_time_key", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("dt_end_datetime", typeof(System.DateTime));
            column.AllowDBNull = false;
            column = table.Columns.Add("session_type", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("key_strok_num", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("ms_in_ocr", typeof(int));
            // Setting true only restates the DataColumn default; it matches ms_in_ocr being
            // written as DBNull when MsInOcr is null.
            column.AllowDBNull = true; 
            column = table.Columns.Add("ms_in_extr", typeof(int));
            column.AllowDBNull = true; 
            column = table.Columns.Add("ms_in_class", typeof(int));
            column.AllowDBNull = true; 
            column = table.Columns.Add("doc_sess_duration_ms", typeof(int));
            column.AllowDBNull = false;
            column = table.Columns.Add("is_confly_classified", typeof(bool));
            column.AllowDBNull = true;
            column = table.Columns.Add("class_confidence_perc", typeof(int));
            column.AllowDBNull = true;
            column = table.Columns.Add("page_num", typeof(int)); 
            column.AllowDBNull = false;
            column = table.Columns.Add("field_num", typeof(int)); 
            column.AllowDBNull = false;
            column = table.Columns.Add("etl_job_key", typeof(int));
            column.AllowDBNull = false;
             return table;
        }
    }
}
