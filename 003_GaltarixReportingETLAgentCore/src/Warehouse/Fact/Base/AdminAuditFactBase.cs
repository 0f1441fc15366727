/*
 * Maps one row of the admin_audit_fact table between typed properties, ADO.NET parameters for
 * parameterized insert and update SQL, and DataRow/DataTable shapes. Every column has a backing
 * field and an Is...Specified flag that its setter turns on, which allows partial updates.
 * GetUpdateParameters and MapUpdateDataRow touch only flagged columns, while GetInsertParameters
 * and MapNewDataRow write every column. The surrogate key is private and is set only through
 * SetKeyValue, which also flags it so that the update path turns it into the WHERE condition.
 * GetInsertString and GetUpdateString take the array produced by the matching Get...Parameters
 * method, so each pair must be used together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
    /// <summary>
    /// Abstract base holding all the column logic for the fact. IFact is the contract through which
    /// the loading code drives inserts, updates and DataTable mapping without knowing the concrete
    /// fact.
    /// </summary>
    internal abstract class AdminAuditFactBase : IFact
    {
        /// <summary>
        /// Backing fields for the column properties. Each one is written only through its property
        /// setter, so every write also raises the matching specified flag.
        /// </summary>
        private string _adminAuditId;
        private int _actionId;
        private int _actionTypeId;
        private int _dateKey;
        private int _timeKey;
        private int _stationKey;
        private int _userKey;
        private int _programKey;
        private int _machineKey;
        private int _contextId;
        private int _sequenceNum;
        private int _param1Type;
        private int _param1ValueKey;
        private int _param1VersionKey;
        private int _param2Type;
        private int _param2ValueKey;
        private int _param2VersionKey;
        private int _param3Type;
        private int _param3ValueKey;
        private int _param3VersionKey;
        private int _param4Type;
        private int _param4ValueKey;
        private int _param4VersionKey;
        private int _param5Type;
        private int _param5ValueKey;
        private int _param5VersionKey;
        /// <summary>
        /// The ETL job and product keys sit after the five parameter slots, matching their position
        /// in every column list below.
        /// </summary>
        private int _etlJobKey;
        private int _productKey;

        /// <summary>
        /// Puts every column in a known default with its flag cleared. A fresh instance therefore
        /// yields an empty update parameter list until the caller assigns something.
        /// </summary>
        public AdminAuditFactBase()
        {
            // -1 marks the key as unassigned; GetKey returns it as-is until SetKeyValue runs.
            Key = -1;
            IsKeySpecified = false;

            // Each setter raises its flag, so the flag has to be cleared after the assignment.
            // Swapping these two lines would leave every column marked specified, and the first
            // update would overwrite all columns with these defaults.
            AdminAuditId = "Not set";
            IsAdminAuditIdSpecified = false;
            // Id, type and sequence columns default to 0, while the ...Key columns default to -1.
            // Insert and new-row mapping write these defaults unchanged for any column the caller
            // never sets.
            ActionId = 0;
            IsActionIdSpecified = false;
            ActionTypeId = 0;
            IsActionTypeIdSpecified = false;
            DateKey = -1;
            IsDateKeySpecified = false;
            TimeKey = -1;
            IsTimeKeySpecified = false;
            StationKey = -1;
            IsStationKeySpecified = false;
            UserKey = -1;
            IsUserKeySpecified = false;
            ProgramKey = -1;
            IsProgramKeySpecified = false;
            MachineKey = -1;
            IsMachineKeySpecified = false;
            ContextId = 0;
            IsContextIdSpecified = false;
            SequenceNum = 0;
            IsSequenceNumSpecified = false;
            // Each parameter slot starts as type 0 with value and version keys at -1. The same
            // three-line pattern repeats for slots 2 to 5.
            Param1Type = 0;
            IsParam1TypeSpecified = false;
            Param1ValueKey = -1;
            IsParam1ValueKeySpecified = false;
            Param1VersionKey = -1;
            IsParam1VersionKeySpecified = false;
            Param2Type = 0;
            IsParam2TypeSpecified = false;
            Param2ValueKey = -1;
            IsParam2ValueKeySpecified = false;
            Param2VersionKey = -1;
            IsParam2VersionKeySpecified = false;
            Param3Type = 0;
            IsParam3TypeSpecified = false;
            Param3ValueKey = -1;
            IsParam3ValueKeySpecified = false;
            Param3VersionKey = -1;
            IsParam3VersionKeySpecified = false;
            Param4Type = 0;
            IsParam4TypeSpecified = false;
            Param4ValueKey = -1;
            IsParam4ValueKeySpecified = false;
            Param4VersionKey = -1;
            IsParam4VersionKeySpecified = false;
            Param5Type = 0;
            IsParam5TypeSpecified = false;
            Param5ValueKey = -1;
            IsParam5ValueKeySpecified = false;
            Param5VersionKey = -1;
            IsParam5VersionKeySpecified = false;
            // The last two keys follow the -1 convention used for the other ...Key columns.
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
            ProductKey = -1;
            IsProductKeySpecified = false;
        }

        /// <summary>
        /// Surrogate key of the fact row, kept private. Outside code reads it through GetKey and
        /// writes it through SetKeyValue.
        /// </summary>
        private int Key { get; set; }

        /// <summary>
        /// The public setter lets a caller clear the flag again. Doing so drops the key from
        /// GetUpdateParameters and MapUpdateDataRow, and GetUpdateString then falls back to its
        /// no-match WHERE clause.
        /// </summary>
        public bool IsKeySpecified { get; set; }

        #region Properties

        /// <summary>
        /// The specified flags are plain auto-properties. They can be changed without touching the
        /// value, and nothing here clears them after an update has been built, so a reused instance
        /// keeps sending earlier columns.
        /// </summary>
        public bool IsAdminAuditIdSpecified { get; set; }
        /// <summary>
        /// Also serves as the name column through GetNameColumnValue and SetNameColumnValue. It
        /// holds the text "Not set" until assigned; assigning null is stored as-is and would
        /// violate the non-null column built by CreateTableSchemaWithConstraints.
        /// </summary>
        public string AdminAuditId
        {
            get { return _adminAuditId; }
            set
            {
                _adminAuditId = value;
                IsAdminAuditIdSpecified = true;
            }
        }

        public bool IsActionIdSpecified { get; set; }
        /// <summary>
        /// The int properties below all share this shape: the getter returns the field, and the
        /// setter stores the value and raises the flag.
        /// </summary>
        public int ActionId
        {
            get { return _actionId; }
            set
            {
                _actionId = value;
                IsActionIdSpecified = true;
            }
        }

        public bool IsActionTypeIdSpecified { get; set; }
        public int ActionTypeId
        {
            get { return _actionTypeId; }
            set
            {
                _actionTypeId = value;
                IsActionTypeIdSpecified = true;
            }
        }

        /// <summary>
        /// Assigning any value, including the -1 default, marks the column specified and includes
        /// it in the next update. The flag tracks whether a value was assigned, not whether the
        /// value changed.
        /// </summary>
        public bool IsDateKeySpecified { get; set; }
        public int DateKey
        {
            get { return _dateKey; }
            set
            {
                _dateKey = value;
                IsDateKeySpecified = true;
            }
        }

        public bool IsTimeKeySpecified { get; set; }
        public int TimeKey
        {
            get { return _timeKey; }
            set
            {
                _timeKey = value;
                IsTimeKeySpecified = true;
            }
        }

        public bool IsStationKeySpecified { get; set; }
        public int StationKey
        {
            get { return _stationKey; }
            set
            {
                _stationKey = value;
                IsStationKeySpecified = true;
            }
        }

        public bool IsUserKeySpecified { get; set; }
        public int UserKey
        {
            get { return _userKey; }
            set
            {
                _userKey = value;
                IsUserKeySpecified = true;
            }
        }

        public bool IsProgramKeySpecified { get; set; }
        public int ProgramKey
        {
            get { return _programKey; }
            set
            {
                _programKey = value;
                IsProgramKeySpecified = true;
            }
        }

        public bool IsMachineKeySpecified { get; set; }
        public int MachineKey
        {
            get { return _machineKey; }
            set
            {
                _machineKey = value;
                IsMachineKeySpecified = true;
            }
        }

        public bool IsContextIdSpecified { get; set; }
        public int ContextId
        {
            get { return _contextId; }
            set
            {
                _contextId = value;
                IsContextIdSpecified = true;
            }
        }

        public bool IsSequenceNumSpecified { get; set; }
        public int SequenceNum
        {
            get { return _sequenceNum; }
            set
            {
                _sequenceNum = value;
                IsSequenceNumSpecified = true;
            }
        }

        /// <summary>
        /// Each of the five parameter slots holds three columns: type, value key and version key,
        /// all with the same flag handling. Adding a sixth slot needs matching edits in the
        /// constructor, both parameter builders, both row mappers, the insert column list and both
        /// schema methods.
        /// </summary>
        public bool IsParam1TypeSpecified { get; set; }
        public int Param1Type
        {
            get { return _param1Type; }
            set
            {
                _param1Type = value;
                IsParam1TypeSpecified = true;
            }
        }

        public bool IsParam1ValueKeySpecified { get; set; }
        public int Param1ValueKey
        {
            get { return _param1ValueKey; }
            set
            {
                _param1ValueKey = value;
                IsParam1ValueKeySpecified = true;
            }
        }

        public bool IsParam1VersionKeySpecified { get; set; }
        public int Param1VersionKey
        {
            get { return _param1VersionKey; }
            set
            {
                _param1VersionKey = value;
                IsParam1VersionKeySpecified = true;
            }
        }

        public bool IsParam2TypeSpecified { get; set; }
        public int Param2Type
        {
            get { return _param2Type; }
            set
            {
                _param2Type = value;
                IsParam2TypeSpecified = true;
            }
        }

        public bool IsParam2ValueKeySpecified { get; set; }
        public int Param2ValueKey
        {
            get { return _param2ValueKey; }
            set
            {
                _param2ValueKey = value;
                IsParam2ValueKeySpecified = true;
            }
        }

        public bool IsParam2VersionKeySpecified { get; set; }
        public int Param2VersionKey
        {
            get { return _param2VersionKey; }
            set
            {
                _param2VersionKey = value;
                IsParam2VersionKeySpecified = true;
            }
        }

        public bool IsParam3TypeSpecified { get; set; }
        public int Param3Type
        {
            get { return _param3Type; }
            set
            {
                _param3Type = value;
                IsParam3TypeSpecified = true;
            }
        }

        public bool IsParam3ValueKeySpecified { get; set; }
        public int Param3ValueKey
        {
            get { return _param3ValueKey; }
            set
            {
                _param3ValueKey = value;
                IsParam3ValueKeySpecified = true;
            }
        }

        public bool IsParam3VersionKeySpecified { get; set; }
        public int Param3VersionKey
        {
            get { return _param3VersionKey; }
            set
            {
                _param3VersionKey = value;
                IsParam3VersionKeySpecified = true;
            }
        }

        public bool IsParam4TypeSpecified { get; set; }
        public int Param4Type
        {
            get { return _param4Type; }
            set
            {
                _param4Type = value;
                IsParam4TypeSpecified = true;
            }
        }

        public bool IsParam4ValueKeySpecified { get; set; }
        public int Param4ValueKey
        {
            get { return _param4ValueKey; }
            set
            {
                _param4ValueKey = value;
                IsParam4ValueKeySpecified = true;
            }
        }

        public bool IsParam4VersionKeySpecified { get; set; }
        public int Param4VersionKey
        {
            get { return _param4VersionKey; }
            set
            {
                _param4VersionKey = value;
                IsParam4VersionKeySpecified = true;
            }
        }

        public bool IsParam5TypeSpecified { get; set; }
        public int Param5Type
        {
            get { return _param5Type; }
            set
            {
                _param5Type = value;
                IsParam5TypeSpecified = true;
            }
        }

        public bool IsParam5ValueKeySpecified { get; set; }
        public int Param5ValueKey
        {
            get { return _param5ValueKey; }
            set
            {
                _param5ValueKey = value;
                IsParam5ValueKeySpecified = true;
            }
        }

        public bool IsParam5VersionKeySpecified { get; set; }
        public int Param5VersionKey
        {
            get { return _param5VersionKey; }
            set
            {
                _param5VersionKey = value;
                IsParam5VersionKeySpecified = true;
            }
        }

        /// <summary>
        /// EtlJobKey and ProductKey close the column list. Their order mirrors the insert column
        /// list and the schema methods.
        /// </summary>
        public bool IsEtlJobKeySpecified { get; set; }
        public int EtlJobKey
        {
            get { return _etlJobKey; }
            set
            {
                _etlJobKey = value;
                IsEtlJobKeySpecified = true;
            }
        }

        public bool IsProductKeySpecified { get; set; }
        public int ProductKey
        {
            get { return _productKey; }
            set
            {
                _productKey = value;
                IsProductKeySpecified = true;
            }
        }

        #endregion


        #region Implementation of IFact

        /// <summary>
        /// Stores the key and flags it. The flag makes GetUpdateParameters append an
        /// admin_audit_key parameter, which GetUpdateString turns into the WHERE clause.
        /// </summary>
        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// Returns AdminAuditId, the value of the column named by GetNameColumnName.
        /// </summary>
        public string GetNameColumnValue()
        {
            return AdminAuditId;
        }

        /// <summary>
        /// Goes through the AdminAuditId setter, so the name column is also marked specified for
        /// the next update.
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            AdminAuditId = s;
        }

        /// <summary>
        /// The names returned by these methods must match the literals used in the parameter lists,
        /// row mappers and schema methods. GetUpdateString compares each parameter name with
        /// GetKeyColumnName by exact, case-sensitive string equality.
        /// </summary>
        public string GetNameColumnName()
        {
            return "admin_audit_id";
        }

        public string GetKeyColumnName()
        {
            return "admin_audit_key";
        }

        public string GetTableName()
        {
            return "admin_audit_fact";
        }

        /// <summary>
        /// The column list is fixed text, and only the values part comes from the provider for the
        /// given parameters. paramList must be the array from GetInsertParameters, with the same 28
        /// entries in the same order, or values land in the wrong columns. The key column is
        /// omitted, so its value is left to the database.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return "insert into admin_audit_fact (admin_audit_id, action_id, action_type_id, date_key, time_key, station_key, user_key, program_key, machine_key, context_id, sequence_num, param1_type, param1_value_key, param1_version_key, param2_type, param2_value_key, param2_version_key, param3_type, param3_value_key, param3_version_key, param4_type, param4_value_key, param4_version_key, param5_type, param5_value_key, param5_version_key, etl_job_key, product_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
        }

        /// <summary>
        /// Builds one parameter for every non-key column, ignoring the specified flags, in the same
        /// order as the column list in GetInsertString. Columns the caller never set are sent with
        /// their constructor defaults.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            // The list form is used only for the initializer syntax; the caller receives a plain
            // array.
            return new List<IDataParameter>
            {
                provider.CreateParameter("admin_audit_id", AdminAuditId),
                provider.CreateParameter("action_id", ActionId),
                provider.CreateParameter("action_type_id", ActionTypeId),
                provider.CreateParameter("date_key", DateKey),
                provider.CreateParameter("time_key", TimeKey),
                provider.CreateParameter("station_key", StationKey),
                provider.CreateParameter("user_key", UserKey),
                provider.CreateParameter("program_key", ProgramKey),
                provider.CreateParameter("machine_key", MachineKey),
                provider.CreateParameter("context_id", ContextId),
                provider.CreateParameter("sequence_num", SequenceNum),
                provider.CreateParameter("param1_type", Param1Type),
                provider.CreateParameter("param1_value_key", Param1ValueKey),
                provider.CreateParameter("param1_version_key", Param1VersionKey),
                provider.CreateParameter("param2_type", Param2Type),
                provider.CreateParameter("param2_value_key", Param2ValueKey),
                provider.CreateParameter("param2_version_key", Param2VersionKey),
                provider.CreateParameter("param3_type", Param3Type),
                provider.CreateParameter("param3_value_key", Param3ValueKey),
                provider.CreateParameter("param3_version_key", Param3VersionKey),
                provider.CreateParameter("param4_type", Param4Type),
                provider.CreateParameter("param4_value_key", Param4ValueKey),
                provider.CreateParameter("param4_version_key", Param4VersionKey),
                provider.CreateParameter("param5_type", Param5Type),
                provider.CreateParameter("param5_value_key", Param5ValueKey),
                provider.CreateParameter("param5_version_key", Param5VersionKey),
                provider.CreateParameter("etl_job_key", EtlJobKey),
                provider.CreateParameter("product_key", ProductKey)
            }.ToArray();
        }

        /// <summary>
        /// Collects parameters only for flagged columns, in declaration order. The result may hold
        /// anywhere from zero entries up to all 28 columns plus the key.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            // An empty list is a valid result when nothing has been assigned since construction.
            var paramList = new List<IDataParameter>();

            // Each check reads the flag rather than comparing the value to its default. A column
            // explicitly set to -1 or 0 is therefore still sent.
            if (IsAdminAuditIdSpecified)
            {
                paramList.Add(provider.CreateParameter("admin_audit_id", AdminAuditId));
            }
            if (IsActionIdSpecified)
            {
                paramList.Add(provider.CreateParameter("action_id", ActionId));
            }
            if (IsActionTypeIdSpecified)
            {
                paramList.Add(provider.CreateParameter("action_type_id", ActionTypeId));
            }
            if (IsDateKeySpecified)
            {
                paramList.Add(provider.CreateParameter("date_key", DateKey));
            }
            if (IsTimeKeySpecified)
            {
                paramList.Add(provider.CreateParameter("time_key", TimeKey));
            }
            if (IsStationKeySpecified)
            {
                paramList.Add(provider.CreateParameter("station_key", StationKey));
            }
            if (IsUserKeySpecified)
            {
                paramList.Add(provider.CreateParameter("user_key", UserKey));
            }
            if (IsProgramKeySpecified)
            {
                paramList.Add(provider.CreateParameter("program_key", ProgramKey));
            }
            if (IsMachineKeySpecified)
            {
                paramList.Add(provider.CreateParameter("machine_key", MachineKey));
            }
            if (IsContextIdSpecified)
            {
                paramList.Add(provider.CreateParameter("context_id", ContextId));
            }
            if (IsSequenceNumSpecified)
            {
                paramList.Add(provider.CreateParameter("sequence_num", SequenceNum));
            }
            if (IsParam1TypeSpecified)
            {
                paramList.Add(provider.CreateParameter("param1_type", Param1Type));
            }
            if (IsParam1ValueKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param1_value_key", Param1ValueKey));
            }
            if (IsParam1VersionKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param1_version_key", Param1VersionKey));
            }
            if (IsParam2TypeSpecified)
            {
                paramList.Add(provider.CreateParameter("param2_type", Param2Type));
            }
            if (IsParam2ValueKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param2_value_key", Param2ValueKey));
            }
            if (IsParam2VersionKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param2_version_key", Param2VersionKey));
            }
            if (IsParam3TypeSpecified)
            {
                paramList.Add(provider.CreateParameter("param3_type", Param3Type));
            }
            if (IsParam3ValueKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param3_value_key", Param3ValueKey));
            }
            if (IsParam3VersionKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param3_version_key", Param3VersionKey));
            }
            if (IsParam4TypeSpecified)
            {
                paramList.Add(provider.CreateParameter("param4_type", Param4Type));
            }
            if (IsParam4ValueKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param4_value_key", Param4ValueKey));
            }
            if (IsParam4VersionKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param4_version_key", Param4VersionKey));
            }
            if (IsParam5TypeSpecified)
            {
                paramList.Add(provider.CreateParameter("param5_type", Param5Type));
            }
            if (IsParam5ValueKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param5_value_key", Param5ValueKey));
            }
            if (IsParam5VersionKeySpecified)
            {
                paramList.Add(provider.CreateParameter("param5_version_key", Param5VersionKey));
            }
            if (IsEtlJobKeySpecified)
            {
                paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            }
            if (IsProductKeySpecified)
            {
                paramList.Add(provider.CreateParameter("product_key", ProductKey));
            }
            // The key goes last and under the name returned by GetKeyColumnName. That match is
            // what lets GetUpdateString recognise it and move it out of the SET list.
            if (IsKeySpecified)
            {
                paramList.Add(provider.CreateParameter("admin_audit_key", Key));
            }

            // The order of the array only affects the SET list order, because GetUpdateString
            // builds placeholders by name.
            return paramList.ToArray();
        }

        /// <summary>
        /// Turns every parameter into "name = placeholder," except the one named after the key
        /// column, which becomes the WHERE condition. Placeholder syntax comes from
        /// provider.FormatParamPlaceHolder. Example: with only DateKey set and key 7 given through
        /// SetKeyValue, the parameters are date_key and admin_audit_key. The result is "update
        /// admin_audit_fact set date_key = &lt;placeholder&gt; where admin_audit_key =
        /// &lt;placeholder&gt; ".
        /// </summary>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            var buffer = new System.Text.StringBuilder(String.Format("update {0} set ", GetTableName()));
            // This default WHERE clause matches no rows. If the key is not among the parameters,
            // the statement updates nothing rather than every row.
            var whereClause = String.Format(" where 1 = 2 ");

            foreach (var param in paramList)
            {
                // Names are compared exactly, so only a parameter named "admin_audit_key" is
                // treated as the key.
                if (param.ParameterName != GetKeyColumnName())
                {
                    buffer.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    // Each match replaces the whole clause, so if several parameters carried the
                    // key name, the last one would decide the condition.
                    whereClause = String.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }

            // Removes the comma appended after the last SET assignment before attaching the WHERE
            // clause.
            return buffer.ToString().Remove(buffer.Length - 1)
                   + whereClause;
        }

        /// <summary>
        /// Returns -1 until SetKeyValue has been called, because of the constructor default.
        /// </summary>
        public int GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Creates a row in the given table, fills every column including the key regardless of
        /// flags, and adds the row to the table before returning it. The table needs columns with
        /// these names, such as one from CreateTableSchema, or the DataRow indexers throw.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            var newRow = table.NewRow();
            // The key is written even when it was never set, so a new row created before
            // SetKeyValue carries -1 here.
            newRow["admin_audit_key"] = Key;
            newRow["admin_audit_id"] = AdminAuditId;
            newRow["action_id"] = ActionId;
            newRow["action_type_id"] = ActionTypeId;
            newRow["date_key"] = DateKey;
            newRow["time_key"] = TimeKey;
            newRow["station_key"] = StationKey;
            newRow["user_key"] = UserKey;
            newRow["program_key"] = ProgramKey;
            newRow["machine_key"] = MachineKey;
            newRow["context_id"] = ContextId;
            newRow["sequence_num"] = SequenceNum;
            newRow["param1_type"] = Param1Type;
            newRow["param1_value_key"] = Param1ValueKey;
            newRow["param1_version_key"] = Param1VersionKey;
            newRow["param2_type"] = Param2Type;
            newRow["param2_value_key"] = Param2ValueKey;
            newRow["param2_version_key"] = Param2VersionKey;
            newRow["param3_type"] = Param3Type;
            newRow["param3_value_key"] = Param3ValueKey;
            newRow["param3_version_key"] = Param3VersionKey;
            newRow["param4_type"] = Param4Type;
            newRow["param4_value_key"] = Param4ValueKey;
            newRow["param4_version_key"] = Param4VersionKey;
            newRow["param5_type"] = Param5Type;
            newRow["param5_value_key"] = Param5ValueKey;
            newRow["param5_version_key"] = Param5VersionKey;
            newRow["etl_job_key"] = EtlJobKey;
            newRow["product_key"] = ProductKey;
            // The row is already attached here. Adding the returned row to the same table again
            // would make DataRowCollection.Add throw.
            table.Rows.Add(newRow);

            return newRow;
        }

        /// <summary>
        /// Copies only flagged columns onto an existing row and leaves the others untouched. Unlike
        /// GetUpdateParameters, it handles the key first, but the order has no effect on row
        /// assignment.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            // The key is copied only once it is flagged, so a row keyed elsewhere is not
            // overwritten with the -1 default.
            if (IsKeySpecified)
            {
                row["admin_audit_key"] = Key;
            }
            if (IsAdminAuditIdSpecified)
            {
                row["admin_audit_id"] = AdminAuditId;
            }
            if (IsActionIdSpecified)
            {
                row["action_id"] = ActionId;
            }
            if (IsActionTypeIdSpecified)
            {
                row["action_type_id"] = ActionTypeId;
            }
            if (IsDateKeySpecified)
            {
                row["date_key"] = DateKey;
            }
            if (IsTimeKeySpecified)
            {
                row["time_key"] = TimeKey;
            }
            if (IsStationKeySpecified)
            {
                row["station_key"] = StationKey;
            }
            if (IsUserKeySpecified)
            {
                row["user_key"] = UserKey;
            }
            if (IsProgramKeySpecified)
            {
                row["program_key"] = ProgramKey;
            }
            if (IsMachineKeySpecified)
            {
                row["machine_key"] = MachineKey;
            }
            if (IsContextIdSpecified)
            {
                row["context_id"] = ContextId;
            }
            if (IsSequenceNumSpecified)
            {
                row["sequence_num"] = SequenceNum;
            }
            // The parameter slots repeat the flag-guarded copy for type, value key and version
            // key.
            if (IsParam1TypeSpecified)
            {
                row["param1_type"] = Param1Type;
            }
            if (IsParam1ValueKeySpecified)
            {
                row["param1_value_key"] = Param1ValueKey;
            }
            if (IsParam1VersionKeySpecified)
            {
                row["param1_version_key"] = Param1VersionKey;
            }
            if (IsParam2TypeSpecified)
            {
                row["param2_type"] = Param2Type;
            }
            if (IsParam2ValueKeySpecified)
            {
                row["param2_value_key"] = Param2ValueKey;
            }
            if (IsParam2VersionKeySpecified)
            {
                row["param2_version_key"] = Param2VersionKey;
            }
            if (IsParam3TypeSpecified)
            {
                row["param3_type"] = Param3Type;
            }
            if (IsParam3ValueKeySpecified)
            {
                row["param3_value_key"] = Param3ValueKey;
            }
            if (IsParam3VersionKeySpecified)
            {
                row["param3_version_key"] = Param3VersionKey;
            }
            if (IsParam4TypeSpecified)
            {
                row["param4_type"] = Param4Type;
            }
            if (IsParam4ValueKeySpecified)
            {
                row["param4_value_key"] = Param4ValueKey;
            }
            if (IsParam4VersionKeySpecified)
            {
                row["param4_version_key"] = Param4VersionKey;
            }
            if (IsParam5TypeSpecified)
            {
                row["param5_type"] = Param5Type;
            }
            if (IsParam5ValueKeySpecified)
            {
                row["param5_value_key"] = Param5ValueKey;
            }
            if (IsParam5VersionKeySpecified)
            {
                row["param5_version_key"] = Param5VersionKey;
            }
            if (IsEtlJobKeySpecified)
            {
                row["etl_job_key"] = EtlJobKey;
            }
            // Product key is the last guarded column. The method returns nothing, and the caller's
            // row is changed in place.
            if (IsProductKeySpecified)
            {
                row["product_key"] = ProductKey;
            }
        }

        /// <summary>
        /// Creates a new table named after GetTableName and leaves column creation to the overload.
        /// </summary>
        public DataTable CreateTableSchema()
        {
            var schema = new DataTable(GetTableName());
            return CreateTableSchema(schema);
        }

        /// <summary>
        /// Renames the passed table and appends 29 typed columns to it in place, returning the same
        /// instance. If the table already has a column with any of these names,
        /// DataColumnCollection.Add throws. No constraints are set, so null values are allowed.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            // The key column comes first, followed by the remaining columns in the same order as
            // the insert column list.
            rv.Columns.Add("admin_audit_key", typeof (int));
            rv.Columns.Add("admin_audit_id", typeof (string));
            rv.Columns.Add("action_id", typeof (int));
            rv.Columns.Add("action_type_id", typeof (int));
            rv.Columns.Add("date_key", typeof (int));
            rv.Columns.Add("time_key", typeof (int));
            rv.Columns.Add("station_key", typeof (int));
            rv.Columns.Add("user_key", typeof (int));
            rv.Columns.Add("program_key", typeof (int));
            rv.Columns.Add("machine_key", typeof (int));
            rv.Columns.Add("context_id", typeof (int));
            rv.Columns.Add("sequence_num", typeof (int));
            rv.Columns.Add("param1_type", typeof (int));
            rv.Columns.Add("param1_value_key", typeof (int));
            rv.Columns.Add("param1_version_key", typeof (int));
            rv.Columns.Add("param2_type", typeof (int));
            rv.Columns.Add("param2_value_key", typeof (int));
            rv.Columns.Add("param2_version_key", typeof (int));
            rv.Columns.Add("param3_type", typeof (int));
            rv.Columns.Add("param3_value_key", typeof (int));
            rv.Columns.Add("param3_version_key", typeof (int));
            rv.Columns.Add("param4_type", typeof (int));
            rv.Columns.Add("param4_value_key", typeof (int));
            rv.Columns.Add("param4_version_key", typeof (int));
            rv.Columns.Add("param5_type", typeof (int));
            rv.Columns.Add("param5_value_key", typeof (int));
            rv.Columns.Add("param5_version_key", typeof (int));
            rv.Columns.Add("etl_job_key", typeof (int));
            rv.Columns.Add("product_key", typeof (int));

            return rv;
        }

        /// <summary>
        /// Builds the same 29 columns as CreateTableSchema on a new table, but marks every column
        /// non-nullable. Adding a row that leaves any column empty throws when it is added. Rows
        /// from MapNewDataRow pass, because it fills every column. No primary key or uniqueness
        /// constraint is defined.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            var schema = new DataTable(GetTableName());

            // The local variables exist only so that AllowDBNull can be set on each new column.
            var admin_audit_key = schema.Columns.Add("admin_audit_key", typeof (int));
            admin_audit_key.AllowDBNull = false;
            var admin_audit_id = schema.Columns.Add("admin_audit_id", typeof (string));
            admin_audit_id.AllowDBNull = false;
            var action_id = schema.Columns.Add("action_id", typeof (int));
            action_id.AllowDBNull = false;
            var action_type_id = schema.Columns.Add("action_type_id", typeof (int));
            action_type_id.AllowDBNull = false;
            var date_key = schema.Columns.Add("date_key", typeof (int));
            date_key.AllowDBNull = false;
            var time_key = schema.Columns.Add("time_key", typeof (int));
            time_key.AllowDBNull = false;
            var station_key = schema.Columns.Add("station_key", typeof (int));
            station_key.AllowDBNull = false;
            var user_key = schema.Columns.Add("user_key", typeof (int));
            user_key.AllowDBNull = false;
            var program_key = schema.Columns.Add("program_key", typeof (int));
            program_key.AllowDBNull = false;
            var machine_key = schema.Columns.Add("machine_key", typeof (int));
            machine_key.AllowDBNull = false;
            var context_id = schema.Columns.Add("context_id", typeof (int));
            context_id.AllowDBNull = false;
            var sequence_num = schema.Columns.Add("sequence_num", typeof (int));
            sequence_num.AllowDBNull = false;
            var param1_type = schema.Columns.Add("param1_type", typeof (int));
            param1_type.AllowDBNull = false;
            var param1_value_key = schema.Columns.Add("param1_value_key", typeof (int));
            param1_value_key.AllowDBNull = false;
            var param1_version_key = schema.Columns.Add("param1_version_key", typeof (int));
            param1_version_key.AllowDBNull = false;
            var param2_type = schema.Columns.Add("param2_type", typeof (int));
            param2_type.AllowDBNull = false;
            var param2_value_key = schema.Columns.Add("param2_value_key", typeof (int));
            param2_value_key.AllowDBNull = false;
            var param2_version_key = schema.Columns.Add("param2_version_key", typeof (int));
            param2_version_key.AllowDBNull = false;
            var param3_type = schema.Columns.Add("param3_type", typeof (int));
            param3_type.AllowDBNull = false;
            var param3_value_key = schema.Columns.Add("param3_value_key", typeof (int));
            param3_value_key.AllowDBNull = false;
            var param3_version_key = schema.Columns.Add("param3_version_key", typeof (int));
            param3_version_key.AllowDBNull = false;
            var param4_type = schema.Columns.Add("param4_type", typeof (int));
            param4_type.AllowDBNull = false;
            var param4_value_key = schema.Columns.Add("param4_value_key", typeof (int));
            param4_value_key.AllowDBNull = false;
            var param4_version_key = schema.Columns.Add("param4_version_key", typeof (int));
            param4_version_key.AllowDBNull = false;
            var param5_type = schema.Columns.Add("param5_type", typeof (int));
            param5_type.AllowDBNull = false;
            var param5_value_key = schema.Columns.Add("param5_value_key", typeof (int));
            param5_value_key.AllowDBNull = false;
            var param5_version_key = schema.Columns.Add("param5_version_key", typeof (int));
            param5_version_key.AllowDBNull = false;
            var etl_job_key = schema.Columns.Add("etl_job_key", typeof (int));
            etl_job_key.AllowDBNull = false;
            var product_key = schema.Columns.Add("product_key", typeof (int));
            product_key.AllowDBNull = false;

            // Unlike the other overload, this method always builds a new table and cannot fill one
            // supplied by the caller.
            return schema;
        }

        #endregion

    }
}
