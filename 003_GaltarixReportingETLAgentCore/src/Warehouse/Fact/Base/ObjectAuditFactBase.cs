/*
 * Represents one row of the object_audit_fact warehouse table and turns it into SQL statements and
 * ADO.NET data rows. Every column property has a paired Is…Specified flag that its setter turns
 * on, and the constructor fills defaults while leaving all flags off. Inserts send every column
 * except object_audit_key, while updates send only the flagged columns plus the key, and
 * GetUpdateString turns that parameter array into a set list and a where clause. MapNewDataRow
 * fills every column of a new row in a table built by CreateTableSchema, while MapUpdateDataRow
 * copies only flagged values into an existing row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
    abstract partial class ObjectAuditFactBase : IFact
    {        
        /// <summary>
        /// Backing fields for the column properties below; they are written only through the
        /// property setters, which also raise the matching Is…Specified flag.
        /// </summary>
        int _batchKey;
        int _folderKey;
        int _docKey;
        int _pageKey;
        int _dateKey;
        int _timeKey;
        int _userKey;
        int _modKey;
        int _stationKey;
        int _machineKey;
        int _objectActionKey;
        int _rejectNoteKey;
        int _exportModKey;
        bool _isInteractive;
        int _sequenceNum;
        string _comments;
        int _etlJobKey;
        /// <summary>
        /// Every property gets a default and then its flag is reset to false. The order matters:
        /// assigning through a setter turns the flag on, so swapping the two statements would leave
        /// every column marked as specified and send all of them in updates.
        /// </summary>
        public ObjectAuditFactBase() { 
            
            // Key stays -1 until SetKeyValue is called, and without the flag no object_audit_key
            // parameter is produced for updates.
            Key = -1; IsKeySpecified = false; 
            
            
            BatchKey = -1; IsBatchKeySpecified = false; 
            
            FolderKey = -1; IsFolderKeySpecified = false; 
            
            DocKey = -1; IsDocKeySpecified = false; 
            
            PageKey = -1; IsPageKeySpecified = false; 
            
            DateKey = -1; IsDateKeySpecified = false; 
            
            TimeKey = -1; IsTimeKeySpecified = false; 
            
            UserKey = -1; IsUserKeySpecified = false; 
            
            ModKey = -1; IsModKeySpecified = false; 
            
            StationKey = -1; IsStationKeySpecified = false; 
            
            MachineKey = -1; IsMachineKeySpecified = false; 
            
            ObjectActionKey = -1; IsObjectActionKeySpecified = false; 
            
            RejectNoteKey = -1; IsRejectNoteKeySpecified = false; 
            
            ExportModKey = -1; IsExportModKeySpecified = false; 
            
            // Non-key columns get their own defaults: false here, 0 for SequenceNum and an empty
            // string for Comments, instead of the -1 used for every key.
            IsInteractive = false; IsIsInteractiveSpecified = false; 
            
            SequenceNum = 0; IsSequenceNumSpecified = false; 
            
            Comments = string.Empty; IsCommentsSpecified = false; 
            
            EtlJobKey = -1; IsEtlJobKeySpecified = false; 
            
        }
        /// <summary>
        /// Private auto-property with no flag logic of its own. The flag is raised only by
        /// SetKeyValue or by setting IsKeySpecified directly, and outside callers read the value
        /// through GetKey.
        /// </summary>
        int Key { get; set; }
        /// <summary>
        /// Public and settable, so a caller can mark or unmark the key independently of its value;
        /// GetUpdateParameters and MapUpdateDataRow both check it.
        /// </summary>
        public Boolean IsKeySpecified { get; set; }
        
        
        /// <summary>
        /// Flags like this one have public setters, so a caller can clear one after assigning a
        /// value. That keeps the column out of GetUpdateParameters and MapUpdateDataRow without
        /// changing the stored value.
        /// </summary>
        public Boolean IsBatchKeySpecified { get; set; }
        /// <summary>
        /// Every column property follows this pattern: the setter stores the value and raises the
        /// flag unconditionally, even when the new value equals the old one, so any assignment,
        /// including -1, counts as specified.
        /// </summary>
        public int BatchKey
        {
            get{
                return _batchKey; 
            }
            set {
                _batchKey =  value; 
                IsBatchKeySpecified = true; 
            } 
        }
        public Boolean IsFolderKeySpecified { get; set; }
        public int FolderKey
        {
            get{
                return _folderKey; 
            }
            set {
                _folderKey =  value; 
                IsFolderKeySpecified = true; 
            } 
        }
        public Boolean IsDocKeySpecified { get; set; }
        public int DocKey
        {
            get{
                return _docKey; 
            }
            set {
                _docKey =  value; 
                IsDocKeySpecified = true; 
            } 
        }
        public Boolean IsPageKeySpecified { get; set; }
        public int PageKey
        {
            get{
                return _pageKey; 
            }
            set {
                _pageKey =  value; 
                IsPageKeySpecified = true; 
            } 
        }
        public Boolean IsDateKeySpecified { get; set; }
        public int DateKey
        {
            get{
                return _dateKey; 
            }
            set {
                _dateKey =  value; 
                IsDateKeySpecified = true; 
            } 
        }
        public Boolean IsTimeKeySpecified { get; set; }
        public int TimeKey
        {
            get{
                return _timeKey; 
            }
            set {
                _timeKey =  value; 
                IsTimeKeySpecified = true; 
            } 
        }
        public Boolean IsUserKeySpecified { get; set; }
        public int UserKey
        {
            get{
                return _userKey; 
            }
            set {
                _userKey =  value; 
                IsUserKeySpecified = true; 
            } 
        }
        public Boolean IsModKeySpecified { get; set; }
        public int ModKey
        {
            get{
                return _modKey; 
            }
            set {
                _modKey =  value; 
                IsModKeySpecified = true; 
            } 
        }
        public Boolean IsStationKeySpecified { get; set; }
        public int StationKey
        {
            get{
                return _stationKey; 
            }
            set {
                _stationKey =  value; 
                IsStationKeySpecified = true; 
            } 
        }
        public Boolean IsMachineKeySpecified { get; set; }
        public int MachineKey
        {
            get{
                return _machineKey; 
            }
            set {
                _machineKey =  value; 
                IsMachineKeySpecified = true; 
            } 
        }
        public Boolean IsObjectActionKeySpecified { get; set; }
        public int ObjectActionKey
        {
            get{
                return _objectActionKey; 
            }
            set {
                _objectActionKey =  value; 
                IsObjectActionKeySpecified = true; 
            } 
        }
        public Boolean IsRejectNoteKeySpecified { get; set; }
        public int RejectNoteKey
        {
            get{
                return _rejectNoteKey; 
            }
            set {
                _rejectNoteKey =  value; 
                IsRejectNoteKeySpecified = true; 
            } 
        }
        public Boolean IsExportModKeySpecified { get; set; }
        public int ExportModKey
        {
            get{
                return _exportModKey; 
            }
            set {
                _exportModKey =  value; 
                IsExportModKeySpecified = true; 
            } 
        }
        /// <summary>
        /// The doubled Is in this flag name comes from prefixing Is to the IsInteractive property
        /// name; the update methods check this flag for is_interactive.
        /// </summary>
        public Boolean IsIsInteractiveSpecified { get; set; }
        public bool IsInteractive
        {
            get{
                return _isInteractive; 
            }
            set {
                _isInteractive =  value; 
                IsIsInteractiveSpecified = true; 
            } 
        }
        public Boolean IsSequenceNumSpecified { get; set; }
        public int SequenceNum
        {
            get{
                return _sequenceNum; 
            }
            set {
                _sequenceNum =  value; 
                IsSequenceNumSpecified = true; 
            } 
        }
        public Boolean IsCommentsSpecified { get; set; }
        /// <summary>
        /// A null assigned here is stored as is and still marks the column specified.
        /// </summary>
        public string Comments
        {
            get{
                return _comments; 
            }
            set {
                _comments =  value; 
                IsCommentsSpecified = true; 
            } 
        }
        public Boolean IsEtlJobKeySpecified { get; set; }
        public int EtlJobKey
        {
            get{
                return _etlJobKey; 
            }
            set {
                _etlJobKey =  value; 
                IsEtlJobKeySpecified = true; 
            } 
        }
        /// <summary>
        /// Sets the key and marks it specified, which makes GetUpdateParameters append
        /// object_audit_key and lets GetUpdateString build a where clause that matches a row.
        /// </summary>
        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }
        
        /// <summary>
        /// Not supported: the fact table has no name column.
        /// </summary>
        public string GetNameColumnValue()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Like the other name-column members, this throws NotSupportedException for every argument
        /// and never stores the value.
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws as well, so any code that asks an IFact for its name column must not be given
        /// this fact.
        /// </summary>
        public string GetNameColumnName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// GetUpdateString compares parameter names with this value to decide which parameter goes
        /// into the where clause, so it must match the key name used in GetUpdateParameters.
        /// </summary>
        public string GetKeyColumnName()
        {
            return "object_audit_key";
        }
        
        /// <summary>
        /// Used as the update target and as the DataTable name in both schema builders.
        /// </summary>
        public string GetTableName()
        {
            return "object_audit_fact";
        }
        
        /// <summary>
        /// The column list omits object_audit_key, so inserts never send the key. paramList is
        /// expected to come from GetInsertParameters, whose seventeen parameters are in the same
        /// order as these seventeen columns; the provider renders them into the values list.
        /// </summary>
        public string GetInsertString(Galtarix.Reporting.ETLAgent.Core.DataAccess.IDBMSProvider provider, IDataParameter[] paramList)
        {
            return "insert into object_audit_fact" +
                " (batch_key, folder_key, doc_key, page_key, date_key, time_key, user_key, mod_key, " +
                "station_key, machine_key, object_action_key, reject_note_key, export_mod_key, is_interactive" +
                ", sequence_num, comments, etl_job_key) " +
                "values (" + provider.GetInsertParameterVarsString(paramList)  + ") ";
        }
        /// <summary>
        /// Sends every column regardless of its flag, so unset keys go in as -1, IsInteractive as
        /// false, SequenceNum as 0 and Comments as an empty string unless a null was assigned.
        /// </summary>
        public IDataParameter[] GetInsertParameters(Galtarix.Reporting.ETLAgent.Core.DataAccess.IDBMSProvider provider)
        {
            return new List<IDataParameter>{
                provider.CreateParameter("batch_key", BatchKey),
                provider.CreateParameter("folder_key", FolderKey),
                provider.CreateParameter("doc_key", DocKey),
                provider.CreateParameter("page_key", PageKey),
                provider.CreateParameter("date_key", DateKey),
                provider.CreateParameter("time_key", TimeKey),
                provider.CreateParameter("user_key", UserKey),
                provider.CreateParameter("mod_key", ModKey),
                provider.CreateParameter("station_key", StationKey),
                provider.CreateParameter("machine_key", MachineKey),
                provider.CreateParameter("object_action_key", ObjectActionKey),
                provider.CreateParameter("reject_note_key", RejectNoteKey),
                provider.CreateParameter("export_mod_key", ExportModKey),
                provider.CreateParameter("is_interactive", IsInteractive),
                provider.CreateParameter("sequence_num", SequenceNum),
                provider.CreateParameter("comments", Comments),
                provider.CreateParameter("etl_job_key", EtlJobKey)
                }.ToArray();
        }
        /// <summary>
        /// Collects a parameter only for columns whose flag is on, in column order, and adds the
        /// key last when it is specified. A freshly constructed fact with nothing assigned yields
        /// an empty array.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(Galtarix.Reporting.ETLAgent.Core.DataAccess.IDBMSProvider provider)
        {
            List<IDataParameter> list = new List<IDataParameter>();

            
            
            if (IsBatchKeySpecified) {
                list.Add(provider.CreateParameter("batch_key", BatchKey));
            }
            
            if (IsFolderKeySpecified) {
                list.Add(provider.CreateParameter("folder_key", FolderKey));
            }
            
            if (IsDocKeySpecified) {
                list.Add(provider.CreateParameter("doc_key", DocKey));
            }
            
            if (IsPageKeySpecified) {
                list.Add(provider.CreateParameter("page_key", PageKey));
            }
            
            if (IsDateKeySpecified) {
                list.Add(provider.CreateParameter("date_key", DateKey));
            }
            
            if (IsTimeKeySpecified) {
                list.Add(provider.CreateParameter("time_key", TimeKey));
            }
            
            if (IsUserKeySpecified) {
                list.Add(provider.CreateParameter("user_key", UserKey));
            }
            
            if (IsModKeySpecified) {
                list.Add(provider.CreateParameter("mod_key", ModKey));
            }
            
            if (IsStationKeySpecified) {
                list.Add(provider.CreateParameter("station_key", StationKey));
            }
            
            if (IsMachineKeySpecified) {
                list.Add(provider.CreateParameter("machine_key", MachineKey));
            }
            
            if (IsObjectActionKeySpecified) {
                list.Add(provider.CreateParameter("object_action_key", ObjectActionKey));
            }
            
            if (IsRejectNoteKeySpecified) {
                list.Add(provider.CreateParameter("reject_note_key", RejectNoteKey));
            }
            
            if (IsExportModKeySpecified) {
                list.Add(provider.CreateParameter("export_mod_key", ExportModKey));
            }
            
            if (IsIsInteractiveSpecified) {
                list.Add(provider.CreateParameter("is_interactive", IsInteractive));
            }
            
            if (IsSequenceNumSpecified) {
                list.Add(provider.CreateParameter("sequence_num", SequenceNum));
            }
            
            if (IsCommentsSpecified) {
                list.Add(provider.CreateParameter("comments", Comments));
            }
            
            if (IsEtlJobKeySpecified) {
                list.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            }
            
            // The key goes last and is the only parameter GetUpdateString moves into the where
            // clause; without it the update keeps the where 1 = 2 clause and changes no rows.
            if (IsKeySpecified)
            {
                list.Add(provider.CreateParameter("object_audit_key", Key));
            }
            
            return list.ToArray();
        }
        /// <summary>
        /// Builds the statement from paramList rather than from the flags, so it should receive the
        /// array from GetUpdateParameters. For example, after BatchKey = 5 and SetKeyValue(42) the
        /// array holds batch_key and object_audit_key. The result is then update object_audit_fact
        /// set batch_key = P where object_audit_key = Q, where P and Q are the placeholders the
        /// provider formats for each name.
        /// </summary>
        public string GetUpdateString(Galtarix.Reporting.ETLAgent.Core.DataAccess.IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder strSet = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Default where clause that no row satisfies, so an update built without a key
            // parameter changes nothing instead of every row.
            string strWhere = string.Format(" where 1 = 2 ");
            foreach (IDataParameter p in paramList)
            {
                // Each non-key parameter adds "name = placeholder," to the set list; the key
                // parameter replaces the default where clause.
                if (p.ParameterName != GetKeyColumnName())
                    strSet.Append(p.ParameterName + " = " + provider.FormatParamPlaceHolder(p.ParameterName) + ",");
                else
                    strWhere = string.Format(" where {0} = {1} ", p.ParameterName, provider.FormatParamPlaceHolder(p.ParameterName));
            }         
            // Removes the comma left after the last set entry before appending the where clause.
            return strSet.ToString().Remove(strSet.Length - 1) + strWhere;
        }
        /// <summary>
        /// Returns -1 until SetKeyValue is called.
        /// </summary>
        public int GetKey() { return Key; }
        /// <summary>
        /// Creates a row in table, writes the key and every column regardless of flags, and adds
        /// the row to table before returning it. table needs the columns that CreateTableSchema or
        /// CreateTableSchemaWithConstraints define, or the column indexer throws.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow row = table.NewRow();
            row["object_audit_key"] = Key;
            
            row["batch_key"] = BatchKey;
            
            row["folder_key"] = FolderKey;
            
            row["doc_key"] = DocKey;
            
            row["page_key"] = PageKey;
            
            row["date_key"] = DateKey;
            
            row["time_key"] = TimeKey;
            
            row["user_key"] = UserKey;
            
            row["mod_key"] = ModKey;
            
            row["station_key"] = StationKey;
            
            row["machine_key"] = MachineKey;
            
            row["object_action_key"] = ObjectActionKey;
            
            row["reject_note_key"] = RejectNoteKey;
            
            row["export_mod_key"] = ExportModKey;
            
            row["is_interactive"] = IsInteractive;
            
            row["sequence_num"] = SequenceNum;
            
            row["comments"] = Comments;
            
            row["etl_job_key"] = EtlJobKey;
            
            // The row is already part of table.Rows when returned, so callers must not add it
            // again.
            table.Rows.Add(row);
            return row;
        }
        /// <summary>
        /// Copies only flagged values into an existing row and leaves other columns untouched, so a
        /// partly filled fact can refresh a row without overwriting it with defaults.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified)
                row["object_audit_key"] = Key;
            
            if (IsBatchKeySpecified)
                row["batch_key"] = BatchKey;
            
            if (IsFolderKeySpecified)
                row["folder_key"] = FolderKey;
            
            if (IsDocKeySpecified)
                row["doc_key"] = DocKey;
            
            if (IsPageKeySpecified)
                row["page_key"] = PageKey;
            
            if (IsDateKeySpecified)
                row["date_key"] = DateKey;
            
            if (IsTimeKeySpecified)
                row["time_key"] = TimeKey;
            
            if (IsUserKeySpecified)
                row["user_key"] = UserKey;
            
            if (IsModKeySpecified)
                row["mod_key"] = ModKey;
            
            if (IsStationKeySpecified)
                row["station_key"] = StationKey;
            
            if (IsMachineKeySpecified)
                row["machine_key"] = MachineKey;
            
            if (IsObjectActionKeySpecified)
                row["object_action_key"] = ObjectActionKey;
            
            if (IsRejectNoteKeySpecified)
                row["reject_note_key"] = RejectNoteKey;
            
            if (IsExportModKeySpecified)
                row["export_mod_key"] = ExportModKey;
            
            if (IsIsInteractiveSpecified)
                row["is_interactive"] = IsInteractive;
            
            if (IsSequenceNumSpecified)
                row["sequence_num"] = SequenceNum;
            
            if (IsCommentsSpecified)
                row["comments"] = Comments;
            
            if (IsEtlJobKeySpecified)
                row["etl_job_key"] = EtlJobKey;
            
        }
        /// <summary>
        /// Builds an unconstrained table with the fact's columns; the overload sets the table name
        /// again.
        /// </summary>
        public DataTable CreateTableSchema()
        {
            DataTable table = new DataTable(GetTableName());
            return CreateTableSchema(table);
        }
        /// <summary>
        /// Renames the given table and appends the eighteen columns in the order MapNewDataRow
        /// writes them. Calling it on a table that already has any of these column names throws
        /// DuplicateNameException.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("object_audit_key", typeof(int));
            
            rv.Columns.Add("batch_key", typeof(int));
            
            rv.Columns.Add("folder_key", typeof(int));
            
            rv.Columns.Add("doc_key", typeof(int));
            
            rv.Columns.Add("page_key", typeof(int));
            
            rv.Columns.Add("date_key", typeof(int));
            
            rv.Columns.Add("time_key", typeof(int));
            
            rv.Columns.Add("user_key", typeof(int));
            
            rv.Columns.Add("mod_key", typeof(int));
            
            rv.Columns.Add("station_key", typeof(int));
            
            rv.Columns.Add("machine_key", typeof(int));
            
            rv.Columns.Add("object_action_key", typeof(int));
            
            rv.Columns.Add("reject_note_key", typeof(int));
            
            rv.Columns.Add("export_mod_key", typeof(int));
            
            rv.Columns.Add("is_interactive", typeof(System.Boolean));
            
            rv.Columns.Add("sequence_num", typeof(int));
            
            rv.Columns.Add("comments", typeof(string));
            
            rv.Columns.Add("etl_job_key", typeof(int));
            
            return rv;
        }

        /// <summary>
        /// Same eighteen columns and types as CreateTableSchema, with nulls disallowed on each.
        /// Unlike that overload, it always builds a new table and cannot extend an existing one.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable table = new DataTable(GetTableName());
            {
                DataColumn column = table.Columns.Add("object_audit_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("batch_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("folder_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("doc_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("page_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("date_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("time_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("user_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("mod_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("station_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("machine_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("object_action_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("reject_note_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("export_mod_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("is_interactive", typeof(System.Boolean));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("sequence_num", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("comments", typeof(System.String));
                column.AllowDBNull = false;
            }
            {
                DataColumn column = table.Columns.Add("etl_job_key", typeof(System.Int32));
                column.AllowDBNull = false;
            }
            
            return table;
        }
        
        
    }
}
