/*
 * Carries one batch dimension member between typed properties, parameterised SQL for the batch_dim
 * table and ADO.NET DataTable rows. Every data property has a companion Specified flag that its
 * setter raises and that the constructor clears after loading defaults. The insert paths
 * (GetInsertParameters, GetInsertString, MapNewDataRow) write every column. The update paths
 * (GetUpdateParameters, MapUpdateDataRow) write only flagged columns. GetUpdateString takes a
 * parameter list like the one from GetUpdateParameters and turns its batch_key entry into the
 * WHERE clause. Primary key lookup tries the private Key first, then the shared
 * DimensionLookupRegistry.BatchDimRegistry keyed by BatchId.
 */
namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using Galtarix.Reporting.ETLAgent.Core.DataAccess;

    /// <summary>
    /// Abstract IDimension base for the batch_dim table that holds every column name, the column
    /// order and the default values. A new column needs matching edits in the fields, properties,
    /// constructor, both parameter builders, the insert string, both row mappers and both schema
    /// builders.
    /// </summary>
    internal abstract class BatchDimBase : IDimension
    {
        #region Field Variables
        /// <summary>
        /// Backing fields are written only through the properties below, so every assignment made
        /// inside the class also raises the matching Specified flag.
        /// </summary>
        private string _batchName;
        private string _batchId;
        private int _createDateKey;
        private int _createTimeKey;
        private int _exportDateKey;
        private int _exportTimeKey;
        private int _deleteDateKey;
        private int _deleteTimeKey;
        private int _lastProcDateKey;
        private int _lastProcTimeKey;
        private int _createStationKey;
        private int _createUserKey;
        private int _lastProcStationKey;
        private int _lastProcUserKey;
        private int _lastProcModKey;
        private DateTime _dtLastProcDatetime;
        private int _nextModKey;
        private int _batchState;
        private int _batchClassKey;
        private int _batchPriority;
        private string _batchDescr;
        private bool _isExported;
        private bool _isDeleted;
        private int _etlJobKey;
        private int _productKey;
        #endregion

        #region Properties
        /// <summary>
        /// Private surrogate key. Only the constructor and SetKeyValue assign it, and -1 means no
        /// key is held, which makes GetKey fall back to the registry lookup by BatchId.
        /// </summary>
        private int Key { get; set; }
        /// <summary>
        /// Raised by SetKeyValue and decides whether batch_key goes into update parameters and
        /// update rows. Because it has a public setter, it can be changed without touching Key.
        /// </summary>
        public bool IsKeySpecified { get; set; }

        public bool IsBatchNameSpecified { get; set; }
        /// <summary>
        /// Every data property below follows this pattern: the setter stores the value and raises
        /// its flag, so assigning even an unchanged value marks the column for update. Callers can
        /// clear a flag afterwards to keep that column out of an update.
        /// </summary>
        public string BatchName
        {
            get { return _batchName; }
            set { _batchName = value; IsBatchNameSpecified = true; }
        }

        public bool IsBatchIdSpecified { get; set; }
        public string BatchId
        {
            get { return _batchId; }
            set { _batchId = value; IsBatchIdSpecified = true; }
        }

        public bool IsCreateDateKeySpecified { get; set; }
        public int CreateDateKey
        {
            get { return _createDateKey; }
            set { _createDateKey = value; IsCreateDateKeySpecified = true; }
        }

        public bool IsCreateTimeKeySpecified { get; set; }
        public int CreateTimeKey
        {
            get { return _createTimeKey; }
            set { _createTimeKey = value; IsCreateTimeKeySpecified = true; }
        }

        public bool IsExportDateKeySpecified { get; set; }
        public int ExportDateKey
        {
            get { return _exportDateKey; }
            set { _exportDateKey = value; IsExportDateKeySpecified = true; }
        }

        public bool IsExportTimeKeySpecified { get; set; }
        public int ExportTimeKey
        {
            get { return _exportTimeKey; }
            set { _exportTimeKey = value; IsExportTimeKeySpecified = true; }
        }

        public bool IsDeleteDateKeySpecified { get; set; }
        public int DeleteDateKey
        {
            get { return _deleteDateKey; }
            set { _deleteDateKey = value; IsDeleteDateKeySpecified = true; }
        }

        public bool IsDeleteTimeKeySpecified { get; set; }
        public int DeleteTimeKey
        {
            get { return _deleteTimeKey; }
            set { _deleteTimeKey = value; IsDeleteTimeKeySpecified = true; }
        }

        public bool IsLastProcDateKeySpecified { get; set; }
        public int LastProcDateKey
        {
            get { return _lastProcDateKey; }
            set { _lastProcDateKey = value; IsLastProcDateKeySpecified = true; }
        }

        public bool IsLastProcTimeKeySpecified { get; set; }
        public int LastProcTimeKey
        {
            get { return _lastProcTimeKey; }
            set { _lastProcTimeKey = value; IsLastProcTimeKeySpecified = true; }
        }

        public bool IsCreateStationKeySpecified { get; set; }
        public int CreateStationKey
        {
            get { return _createStationKey; }
            set { _createStationKey = value; IsCreateStationKeySpecified = true; }
        }

        public bool IsCreateUserKeySpecified { get; set; }
        public int CreateUserKey
        {
            get { return _createUserKey; }
            set { _createUserKey = value; IsCreateUserKeySpecified = true; }
        }

        public bool IsLastProcStationKeySpecified { get; set; }
        public int LastProcStationKey
        {
            get { return _lastProcStationKey; }
            set { _lastProcStationKey = value; IsLastProcStationKeySpecified = true; }
        }

        public bool IsLastProcUserKeySpecified { get; set; }
        public int LastProcUserKey
        {
            get { return _lastProcUserKey; }
            set { _lastProcUserKey = value; IsLastProcUserKeySpecified = true; }
        }

        public bool IsLastProcModKeySpecified { get; set; }
        public int LastProcModKey
        {
            get { return _lastProcModKey; }
            set { _lastProcModKey = value; IsLastProcModKeySpecified = true; }
        }

        public bool IsDtLastProcDatetimeSpecified { get; set; }
        /// <summary>
        /// Unlike the other properties, this DateTime has its non-null default set explicitly in
        /// the constructor, so unset instances still insert a real date value.
        /// </summary>
        public DateTime DtLastProcDatetime
        {
            get { return _dtLastProcDatetime; }
            set { _dtLastProcDatetime = value; IsDtLastProcDatetimeSpecified = true; }
        }

        public bool IsNextModKeySpecified { get; set; }
        public int NextModKey
        {
            get { return _nextModKey; }
            set { _nextModKey = value; IsNextModKeySpecified = true; }
        }

        public bool IsBatchStateSpecified { get; set; }
        public int BatchState
        {
            get { return _batchState; }
            set { _batchState = value; IsBatchStateSpecified = true; }
        }

        public bool IsBatchClassKeySpecified { get; set; }
        public int BatchClassKey
        {
            get { return _batchClassKey; }
            set { _batchClassKey = value; IsBatchClassKeySpecified = true; }
        }

        public bool IsBatchPrioritySpecified { get; set; }
        public int BatchPriority
        {
            get { return _batchPriority; }
            set { _batchPriority = value; IsBatchPrioritySpecified = true; }
        }

        public bool IsBatchDescrSpecified { get; set; }
        public string BatchDescr
        {
            get { return _batchDescr; }
            set { _batchDescr = value; IsBatchDescrSpecified = true; }
        }

        public bool IsIsExportedSpecified { get; set; }
        public bool IsExported
        {
            get { return _isExported; }
            set { _isExported = value; IsIsExportedSpecified = true; }
        }

        public bool IsIsDeletedSpecified { get; set; }
        /// <summary>
        /// Like IsExported, this bool starts false, so an instance that never sets it inserts false
        /// rather than leaving the column empty.
        /// </summary>
        public bool IsDeleted
        {
            get { return _isDeleted; }
            set { _isDeleted = value; IsIsDeletedSpecified = true; }
        }

        public bool IsEtlJobKeySpecified { get; set; }
        public int EtlJobKey
        {
            get { return _etlJobKey; }
            set { _etlJobKey = value; IsEtlJobKeySpecified = true; }
        }

        public bool IsProductKeySpecified { get; set; }
        public int ProductKey
        {
            get { return _productKey; }
            set { _productKey = value; IsProductKeySpecified = true; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Loads a default into every column so that insert parameters and new rows never carry an
        /// unassigned value, then leaves every flag cleared so a fresh instance contributes nothing
        /// to an update.
        /// </summary>
        public BatchDimBase()
        {
            // Key is assigned directly, not through SetKeyValue, so the key flag is not raised
            // here and the following line only restates false.
            Key = -1;
            IsKeySpecified = false;

            // The default goes through the property setter, which raises the flag, and the next
            // line clears it again. Swapping the two lines would leave every column flagged and
            // push defaults into every update.
            BatchName = "Not set";
            IsBatchNameSpecified = false;

            BatchId = "Not set";
            IsBatchIdSpecified = false;

            // Integer key columns default to -1, the same value Key uses to mean no key is held.
            CreateDateKey = -1;
            IsCreateDateKeySpecified = false;

            CreateTimeKey = -1;
            IsCreateTimeKeySpecified = false;

            ExportDateKey = -1;
            IsExportDateKeySpecified = false;

            ExportTimeKey = -1;
            IsExportTimeKeySpecified = false;

            DeleteDateKey = -1;
            IsDeleteDateKeySpecified = false;

            DeleteTimeKey = -1;
            IsDeleteTimeKeySpecified = false;

            LastProcDateKey = -1;
            IsLastProcDateKeySpecified = false;

            LastProcTimeKey = -1;
            IsLastProcTimeKeySpecified = false;

            CreateStationKey = -1;
            IsCreateStationKeySpecified = false;

            CreateUserKey = -1;
            IsCreateUserKeySpecified = false;

            LastProcStationKey = -1;
            IsLastProcStationKeySpecified = false;

            LastProcUserKey = -1;
            IsLastProcUserKeySpecified = false;

            LastProcModKey = -1;
            IsLastProcModKeySpecified = false;

            // Default date used by inserts and new rows when DtLastProcDatetime is never set.
            DtLastProcDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
            IsDtLastProcDatetimeSpecified = false;

            NextModKey = -1;
            IsNextModKeySpecified = false;

            // BatchState and BatchPriority default to 0, not -1 like the key columns.
            BatchState = 0;
            IsBatchStateSpecified = false;

            BatchClassKey = -1;
            IsBatchClassKeySpecified = false;

            BatchPriority = 0;
            IsBatchPrioritySpecified = false;

            BatchDescr = "Not set";
            IsBatchDescrSpecified = false;

            // IsExported and IsDeleted start false, so an insert writes false for both unless they
            // are set.
            IsExported = false;
            IsIsExportedSpecified = false;

            IsDeleted = false;
            IsIsDeletedSpecified = false;

            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;

            ProductKey = -1;
            IsProductKeySpecified = false;

        }
        #endregion

        #region Interface Methods
        /// <summary>
        /// Sets the primary key for an IDimension instance
        /// </summary>
        /// <param name="key">
        /// An integer with the primary key value
        /// to be set
        /// </param>
        public void SetKeyValue(int key)
        {
            // Once this is called with a value other than -1, GetKey returns that value and skips
            // the registry. GetUpdateParameters and MapUpdateDataRow also start including
            // batch_key.
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// Method returns the string value in the IDimension
        /// instance that is the natural key of the dimension.
        /// </summary>
        /// <returns>String value of the dimension's natural key</returns>
        public string GetNameColumnValue()
        {
            // The natural key is BatchId, so this value is the lookup key GetKey uses in the
            // registry.
            return BatchId;
        }

        /// <summary>
        /// Method sets the string value that is the natural key into
        /// the IDimension instance.
        /// </summary>
        /// <param name="s">
        /// The value of the natural key
        /// </param>
        public void SetNameColumnValue(string s)
        {
            // Goes through the BatchId setter, so batch_id also becomes flagged for update.
            BatchId = s;
        }

        /// <summary>
        /// Gets string value that is the column name of the dimension's
        /// natural key.
        /// </summary>
        /// <returns>String value</returns>
        public string GetNameColumnName()
        {
            // Must match the column that GetNameColumnValue reads and that the parameter builders
            // use for BatchId.
            return "batch_id";
        }

        /// <summary>
        /// Gets string value that is the column name of the dimension's
        /// primary key.
        /// </summary>
        /// <returns>String value</returns>
        public string GetKeyColumnName()
        {
            // GetUpdateString compares parameter names against this value to find the WHERE
            // column, so it must equal the name GetUpdateParameters gives the key parameter.
            return "batch_key";
        }

        /// <summary>
        /// Method returns the name of the table that the dimension
        /// is a copy of.
        /// </summary>
        /// <returns>String value</returns>
        public string GetTableName()
        {
            // Used as the DataTable name by both schema builders and as the target of the update
            // statement.
            return "batch_dim";
        }

        /// <summary>
        /// Method returns a string that is the same as the one returned
        /// by IDataMarshal.GetInsertString
        /// </summary>
        /// <param name="provider">The current IDBMSProvider instance</param>
        /// <param name="paramList">Array of parameter IDataParameters</param>
        /// <returns>String value</returns>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {

            // The VALUES part comes from provider.GetInsertParameterVarsString over paramList, so
            // this column list must stay in the same order as the list from GetInsertParameters.
            // Otherwise values land in the wrong columns. batch_key appears in neither list.
            string rv = "insert into " + "batch_dim" +
                " (" +
				"batch_name" + ", " +
				"batch_id" + ", " +
				"create_date_key" + ", " +
				"create_time_key" + ", " +
				"export_date_key" + ", " +
				"export_time_key" + ", " +
				"delete_date_key" + ", " +
				"delete_time_key" + ", " +
				"last_proc_date_key" + ", " +
				"last_proc_time_key" + ", " +
				"create_station_key" + ", " +
				"create_user_key" + ", " +
				"last_proc_station_key" + ", " +
				"last_proc_user_key" + ", " +
				"last_proc_mod_key" + ", " +
				"dt_last_proc_datetime" + ", " +
				"next_mod_key" + ", " +
				"batch_state" + ", " +
				"batch_class_key" + ", " +
				"batch_priority" + ", " +
				"batch_descr" + ", " +
				"is_exported" + ", " +
				"is_deleted" + ", " +
				"etl_job_key" + ", " +
				"product_key" + 
                ") values (" +
                provider.GetInsertParameterVarsString(paramList) +
                ") ";
            // The statement ends with a space after the closing parenthesis; nothing else is
            // appended here.
            return rv;
        }

        /// <summary>
        /// Method returns an array of IDataParameters that store the
        /// name of the parameter and value to be used when inserting
        /// a new dimension member into its table.
        /// </summary>
        /// <param name="provider">IDBMSProvider instance</param>
        /// <returns>Array of IDataParameters</returns>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            List<IDataParameter> rv;

            // All 25 non-key columns are sent whatever their flags say, so unset ones carry
            // constructor defaults. For example, a new instance with only BatchId = "B7" set
            // inserts batch_name "Not set", create_date_key -1, batch_state 0 and is_exported
            // false. The order here must match the column list in GetInsertString.
            rv = new List<IDataParameter> { 
				provider.CreateParameter("batch_name", BatchName),
				provider.CreateParameter("batch_id", BatchId),
				provider.CreateParameter("create_date_key", CreateDateKey),
				provider.CreateParameter("create_time_key", CreateTimeKey),
				provider.CreateParameter("export_date_key", ExportDateKey),
				provider.CreateParameter("export_time_key", ExportTimeKey),
				provider.CreateParameter("delete_date_key", DeleteDateKey),
				provider.CreateParameter("delete_time_key", DeleteTimeKey),
				provider.CreateParameter("last_proc_date_key", LastProcDateKey),
				provider.CreateParameter("last_proc_time_key", LastProcTimeKey),
				provider.CreateParameter("create_station_key", CreateStationKey),
				provider.CreateParameter("create_user_key", CreateUserKey),
				provider.CreateParameter("last_proc_station_key", LastProcStationKey),
				provider.CreateParameter("last_proc_user_key", LastProcUserKey),
				provider.CreateParameter("last_proc_mod_key", LastProcModKey),
				provider.CreateParameter("dt_last_proc_datetime", DtLastProcDatetime),
				provider.CreateParameter("next_mod_key", NextModKey),
				provider.CreateParameter("batch_state", BatchState),
				provider.CreateParameter("batch_class_key", BatchClassKey),
				provider.CreateParameter("batch_priority", BatchPriority),
				provider.CreateParameter("batch_descr", BatchDescr),
				provider.CreateParameter("is_exported", IsExported),
				provider.CreateParameter("is_deleted", IsDeleted),
				provider.CreateParameter("etl_job_key", EtlJobKey),
				provider.CreateParameter("product_key", ProductKey)
			};


            // Returns a fresh array, so changes to it do not affect this instance.
            return rv.ToArray();
        }

        /// <summary>
        /// Method returns an array of IDataParameters that store the
        /// name of the parameter and value to be used when updating
        /// a dimension member into its table. Only properties whose
        /// value have been specified will be included in the parmeter
        /// array.
        /// </summary>
        /// <param name="provider">IDBMSProvider instance</param>
        /// <returns>Array of IDataParameters</returns>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            // Parameters follow the insert column order, with batch_key appended last when
            // flagged.
            List<IDataParameter> rv = new List<IDataParameter>();

			// For example, after construction, setting only BatchState = 3 and calling
			// SetKeyValue(42) yields two parameters: batch_state = 3 and then batch_key = 42.
			if (IsBatchNameSpecified)
            {
				rv.Add(provider.CreateParameter("batch_name", BatchName));
			}
			if (IsBatchIdSpecified)
            {
				rv.Add(provider.CreateParameter("batch_id", BatchId));
			}
			if (IsCreateDateKeySpecified)
            {
				rv.Add(provider.CreateParameter("create_date_key", CreateDateKey));
			}
			if (IsCreateTimeKeySpecified)
            {
				rv.Add(provider.CreateParameter("create_time_key", CreateTimeKey));
			}
			if (IsExportDateKeySpecified)
            {
				rv.Add(provider.CreateParameter("export_date_key", ExportDateKey));
			}
			if (IsExportTimeKeySpecified)
            {
				rv.Add(provider.CreateParameter("export_time_key", ExportTimeKey));
			}
			if (IsDeleteDateKeySpecified)
            {
				rv.Add(provider.CreateParameter("delete_date_key", DeleteDateKey));
			}
			if (IsDeleteTimeKeySpecified)
            {
				rv.Add(provider.CreateParameter("delete_time_key", DeleteTimeKey));
			}
			if (IsLastProcDateKeySpecified)
            {
				rv.Add(provider.CreateParameter("last_proc_date_key", LastProcDateKey));
			}
			if (IsLastProcTimeKeySpecified)
            {
				rv.Add(provider.CreateParameter("last_proc_time_key", LastProcTimeKey));
			}
			if (IsCreateStationKeySpecified)
            {
				rv.Add(provider.CreateParameter("create_station_key", CreateStationKey));
			}
			if (IsCreateUserKeySpecified)
            {
				rv.Add(provider.CreateParameter("create_user_key", CreateUserKey));
			}
			if (IsLastProcStationKeySpecified)
            {
				rv.Add(provider.CreateParameter("last_proc_station_key", LastProcStationKey));
			}
			if (IsLastProcUserKeySpecified)
            {
				rv.Add(provider.CreateParameter("last_proc_user_key", LastProcUserKey));
			}
			if (IsLastProcModKeySpecified)
            {
				rv.Add(provider.CreateParameter("last_proc_mod_key", LastProcModKey));
			}
			if (IsDtLastProcDatetimeSpecified)
            {
				rv.Add(provider.CreateParameter("dt_last_proc_datetime", DtLastProcDatetime));
			}
			if (IsNextModKeySpecified)
            {
				rv.Add(provider.CreateParameter("next_mod_key", NextModKey));
			}
			if (IsBatchStateSpecified)
            {
				rv.Add(provider.CreateParameter("batch_state", BatchState));
			}
			if (IsBatchClassKeySpecified)
            {
				rv.Add(provider.CreateParameter("batch_class_key", BatchClassKey));
			}
			if (IsBatchPrioritySpecified)
            {
				rv.Add(provider.CreateParameter("batch_priority", BatchPriority));
			}
			if (IsBatchDescrSpecified)
            {
				rv.Add(provider.CreateParameter("batch_descr", BatchDescr));
			}
			if (IsIsExportedSpecified)
            {
				rv.Add(provider.CreateParameter("is_exported", IsExported));
			}
			if (IsIsDeletedSpecified)
            {
				rv.Add(provider.CreateParameter("is_deleted", IsDeleted));
			}
			if (IsEtlJobKeySpecified)
            {
				rv.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			}
			if (IsProductKeySpecified)
            {
				rv.Add(provider.CreateParameter("product_key", ProductKey));
			}
            // The key goes last, but GetUpdateString scans every parameter, so its position does
            // not matter there.
            if (IsKeySpecified)
            {
                rv.Add(provider.CreateParameter("batch_key", Key));
            }

            return rv.ToArray();
        }

        /// <summary>
        /// Method returns a string that is the same as the one returned
        /// by IDataMarshal.UpdateInsertString
        /// </summary>
        /// <param name="provider">The current IDBMSProvider instance</param>
        /// <param name="paramList">Array of parameter IDataParameters</param>
        /// <returns>String value</returns>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // Starts the statement as "update batch_dim set ", and the loop below appends the
            // assignments.
            StringBuilder rv = new StringBuilder(string.Format("update {0} set ", GetTableName()));

            // Default WHERE clause that no row satisfies, so a parameter list with no batch_key
            // entry produces a statement that matches no rows rather than every row.
            string key = string.Format(" where 1 = 2 ");
            // Each non-key parameter becomes "name = placeholder," and a batch_key parameter
            // replaces the WHERE clause instead. If several key parameters appear, the last one
            // wins.
            foreach (IDataParameter parameter in paramList)
            {
                if (parameter.ParameterName != GetKeyColumnName())
                {
                    rv.Append(parameter.ParameterName + " = " +
                        provider.FormatParamPlaceHolder(parameter.ParameterName) + ",");
                }
                else
                {
                    key = string.Format(" where {0} = {1} ", parameter.ParameterName,
                        provider.FormatParamPlaceHolder(parameter.ParameterName));
                }
            }
            // Remove cuts the final character, the comma after the last assignment, before the
            // WHERE clause is appended. For example, the list batch_state, batch_key gives "update
            // batch_dim set batch_state = P where batch_key = K ", where P and K are whatever
            // provider.FormatParamPlaceHolder returns for each name.
            return rv.ToString().Remove(rv.Length - 1) + key;
        }
        /// <summary>
        /// Method returns the primary key for a dimension member in
        /// the dimension table.
        /// </summary>
        /// <returns>Primary key</returns>
        public int GetKey()
        {
            // A held key wins over the registry, even if the registry maps BatchId to a different
            // value.
            if (this.Key != -1)
            {
                return this.Key;
            }
            // Looks up the current BatchId. A hit is returned but not stored in Key, so every call
            // repeats the lookup.
            if (DimensionLookupRegistry.BatchDimRegistry.ContainsKey(
                this.GetNameColumnValue()))
            {
                return DimensionLookupRegistry.BatchDimRegistry[this.
                    GetNameColumnValue()];
            }
            else
            {
                // -1 means no key is held and BatchId is not registered, the same sentinel Key
                // uses.
                return -1;
            }
        }
        /// <summary>
        /// Method creates a new, empty DataRow that is added to the table
        /// and maps the IDimension instance into it.
        /// </summary>
        /// <param name="table">DataTable instance</param>
        /// <returns>DataRow instance</returns>
        public DataRow MapNewDataRow(DataTable table)
        {
            // NewRow gives the row the table's columns. The table must already have every column
            // written below, as CreateTableSchema and CreateTableSchemaWithConstraints provide, or
            // the indexer throws ArgumentException for the missing name.
            DataRow row = table.NewRow();

            // Map our dimension fields into the data row	
            row["batch_key"] = Key;

            // The key is written before this line even when unset, so a row for an unkeyed
            // instance holds -1 in batch_key.
            row["batch_name"] = BatchName;

            row["batch_id"] = BatchId;

            row["create_date_key"] = CreateDateKey;

            row["create_time_key"] = CreateTimeKey;

            row["export_date_key"] = ExportDateKey;

            row["export_time_key"] = ExportTimeKey;

            row["delete_date_key"] = DeleteDateKey;

            row["delete_time_key"] = DeleteTimeKey;

            row["last_proc_date_key"] = LastProcDateKey;

            row["last_proc_time_key"] = LastProcTimeKey;

            row["create_station_key"] = CreateStationKey;

            row["create_user_key"] = CreateUserKey;

            row["last_proc_station_key"] = LastProcStationKey;

            row["last_proc_user_key"] = LastProcUserKey;

            row["last_proc_mod_key"] = LastProcModKey;

            row["dt_last_proc_datetime"] = DtLastProcDatetime;

            row["next_mod_key"] = NextModKey;

            row["batch_state"] = BatchState;

            row["batch_class_key"] = BatchClassKey;

            row["batch_priority"] = BatchPriority;

            row["batch_descr"] = BatchDescr;

            row["is_exported"] = IsExported;

            row["is_deleted"] = IsDeleted;

            row["etl_job_key"] = EtlJobKey;

            row["product_key"] = ProductKey;


            // The row is already in table.Rows when returned, so callers must not add it again;
            // DataRowCollection.Add throws ArgumentException for a row that already belongs to the
            // table.
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Method maps the dimension fields from the IDimension
        /// instance into an existing DataRow that has been 
        /// retreived from the database. Only fields whose new
        /// value has been specified will be mapped.
        /// </summary>
        /// <param name="row">DataRow instance</param>
        public void MapUpdateDataRow(DataRow row)
        {
            // Only supply update parameters to row if they've been specified
			if (IsKeySpecified)
            {
				// Only flagged columns are written, starting with the key. Every other column
				// keeps the value the row already held, which is how partial updates leave
				// existing data alone.
				row["batch_key"] = Key;
			}
			if (IsBatchNameSpecified)
            {
				row["batch_name"] = BatchName;
			}
			if (IsBatchIdSpecified)
            {
				row["batch_id"] = BatchId;
			}
			if (IsCreateDateKeySpecified)
            {
				row["create_date_key"] = CreateDateKey;
			}
			if (IsCreateTimeKeySpecified)
            {
				row["create_time_key"] = CreateTimeKey;
			}
			if (IsExportDateKeySpecified)
            {
				row["export_date_key"] = ExportDateKey;
			}
			if (IsExportTimeKeySpecified)
            {
				row["export_time_key"] = ExportTimeKey;
			}
			if (IsDeleteDateKeySpecified)
            {
				row["delete_date_key"] = DeleteDateKey;
			}
			if (IsDeleteTimeKeySpecified)
            {
				row["delete_time_key"] = DeleteTimeKey;
			}
			if (IsLastProcDateKeySpecified)
            {
				row["last_proc_date_key"] = LastProcDateKey;
			}
			if (IsLastProcTimeKeySpecified)
            {
				row["last_proc_time_key"] = LastProcTimeKey;
			}
			if (IsCreateStationKeySpecified)
            {
				row["create_station_key"] = CreateStationKey;
			}
			if (IsCreateUserKeySpecified)
            {
				row["create_user_key"] = CreateUserKey;
			}
			if (IsLastProcStationKeySpecified)
            {
				row["last_proc_station_key"] = LastProcStationKey;
			}
			if (IsLastProcUserKeySpecified)
            {
				row["last_proc_user_key"] = LastProcUserKey;
			}
			if (IsLastProcModKeySpecified)
            {
				row["last_proc_mod_key"] = LastProcModKey;
			}
			if (IsDtLastProcDatetimeSpecified)
            {
				row["dt_last_proc_datetime"] = DtLastProcDatetime;
			}
			if (IsNextModKeySpecified)
            {
				row["next_mod_key"] = NextModKey;
			}
			if (IsBatchStateSpecified)
            {
				row["batch_state"] = BatchState;
			}
			if (IsBatchClassKeySpecified)
            {
				row["batch_class_key"] = BatchClassKey;
			}
			if (IsBatchPrioritySpecified)
            {
				row["batch_priority"] = BatchPriority;
			}
			if (IsBatchDescrSpecified)
            {
				row["batch_descr"] = BatchDescr;
			}
			if (IsIsExportedSpecified)
            {
				row["is_exported"] = IsExported;
			}
			if (IsIsDeletedSpecified)
            {
				row["is_deleted"] = IsDeleted;
			}
			if (IsEtlJobKeySpecified)
            {
				row["etl_job_key"] = EtlJobKey;
			}
			if (IsProductKeySpecified)
            {
				// Last flagged column; no key or registry check happens here, so the row is not
				// validated against GetKey.
				row["product_key"] = ProductKey;
			}
        }

        /// <summary>
        /// Method creates a new DataTable instance with the appropriate
        /// column definition to render the IDimension.
        /// </summary>
        /// <returns>DataTable instance</returns>
        public DataTable CreateTableSchema()
        {

            // Create a new table
            DataTable rv = new DataTable(GetTableName());

            // Delegates to the overload so both entry points share one column list.
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Method creates a new DataTable instance with the appropriate
        /// column definition to render the IDimension.
        /// </summary>
        /// <returns>DataTable instance</returns>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // Renames the caller's table. Because columns are added rather than merged, a table
            // that already has any of these names makes Columns.Add throw DuplicateNameException.
            rv.TableName = GetTableName();

            // Column order matches MapNewDataRow: batch_key first, then the insert columns in the
            // same order as GetInsertParameters.
            rv.Columns.Add("batch_key", typeof(int));

            rv.Columns.Add("batch_name", typeof(string));

            rv.Columns.Add("batch_id", typeof(string));

            rv.Columns.Add("create_date_key", typeof(int));

            rv.Columns.Add("create_time_key", typeof(int));

            rv.Columns.Add("export_date_key", typeof(int));

            rv.Columns.Add("export_time_key", typeof(int));

            rv.Columns.Add("delete_date_key", typeof(int));

            rv.Columns.Add("delete_time_key", typeof(int));

            rv.Columns.Add("last_proc_date_key", typeof(int));

            rv.Columns.Add("last_proc_time_key", typeof(int));

            rv.Columns.Add("create_station_key", typeof(int));

            rv.Columns.Add("create_user_key", typeof(int));

            rv.Columns.Add("last_proc_station_key", typeof(int));

            rv.Columns.Add("last_proc_user_key", typeof(int));

            rv.Columns.Add("last_proc_mod_key", typeof(int));

            rv.Columns.Add("dt_last_proc_datetime", typeof(DateTime));

            rv.Columns.Add("next_mod_key", typeof(int));

            rv.Columns.Add("batch_state", typeof(int));

            rv.Columns.Add("batch_class_key", typeof(int));

            rv.Columns.Add("batch_priority", typeof(int));

            rv.Columns.Add("batch_descr", typeof(string));

            rv.Columns.Add("is_exported", typeof(bool));

            rv.Columns.Add("is_deleted", typeof(bool));

            rv.Columns.Add("etl_job_key", typeof(int));

            rv.Columns.Add("product_key", typeof(int));


            // Returns the same instance that was passed in.
            return rv;
        }

        /// <summary>
        /// Method creates a new DataTable instance with the appropriate
        /// column definition to render the IDimension and sets the 
        /// column constraints appropriately for bulk insertion. i.e.
        /// no nulls allowed.
        /// </summary>
        /// <returns></returns>
        public DataTable CreateTableSchemaWithConstraints()
        {

            // Create a new table
            DataTable rv = new DataTable(GetTableName());

            // This section sets the columns and sets constraints where
            // appropriate such as not null.

			DataColumn batch_key = rv.Columns.Add("batch_key", typeof(int));
			// Same columns and order as CreateTableSchema, built separately rather than by calling
			// it, with nulls refused on every column. A new column must be added here as well.
			batch_key.AllowDBNull = false;

			DataColumn batch_name = rv.Columns.Add("batch_name", typeof(string));
			// With nulls refused, a value is needed for every column, and the constructor defaults
			// supply one for each property.
			batch_name.AllowDBNull = false;
			
			DataColumn batch_id = rv.Columns.Add("batch_id", typeof(string));
			batch_id.AllowDBNull = false;
			
			DataColumn create_date_key = rv.Columns.Add("create_date_key", typeof(int));
			create_date_key.AllowDBNull = false;

			
			DataColumn create_time_key = rv.Columns.Add("create_time_key", typeof(int));
			create_time_key.AllowDBNull = false;

			
			DataColumn export_date_key = rv.Columns.Add("export_date_key", typeof(int));
			export_date_key.AllowDBNull = false;

			
			DataColumn export_time_key = rv.Columns.Add("export_time_key", typeof(int));
			export_time_key.AllowDBNull = false;

			
			DataColumn delete_date_key = rv.Columns.Add("delete_date_key", typeof(int));
			delete_date_key.AllowDBNull = false;

			
			DataColumn delete_time_key = rv.Columns.Add("delete_time_key", typeof(int));
			delete_time_key.AllowDBNull = false;

			
			DataColumn last_proc_date_key = rv.Columns.Add("last_proc_date_key", typeof(int));
			last_proc_date_key.AllowDBNull = false;

			
			DataColumn last_proc_time_key = rv.Columns.Add("last_proc_time_key", typeof(int));
			last_proc_time_key.AllowDBNull = false;

			
			DataColumn create_station_key = rv.Columns.Add("create_station_key", typeof(int));
			create_station_key.AllowDBNull = false;

			
			DataColumn create_user_key = rv.Columns.Add("create_user_key", typeof(int));
			create_user_key.AllowDBNull = false;

			
			DataColumn last_proc_station_key = rv.Columns.Add("last_proc_station_key", typeof(int));
			last_proc_station_key.AllowDBNull = false;

			
			DataColumn last_proc_user_key = rv.Columns.Add("last_proc_user_key", typeof(int));
			last_proc_user_key.AllowDBNull = false;

			
			DataColumn last_proc_mod_key = rv.Columns.Add("last_proc_mod_key", typeof(int));
			last_proc_mod_key.AllowDBNull = false;

			
			DataColumn dt_last_proc_datetime = rv.Columns.Add("dt_last_proc_datetime", typeof(DateTime));
			// The date column refuses nulls too, which is one reason the constructor gives
			// DtLastProcDatetime a concrete default.
			dt_last_proc_datetime.AllowDBNull = false;

			
			DataColumn next_mod_key = rv.Columns.Add("next_mod_key", typeof(int));
			next_mod_key.AllowDBNull = false;

			
			DataColumn batch_state = rv.Columns.Add("batch_state", typeof(int));
			batch_state.AllowDBNull = false;

			
			DataColumn batch_class_key = rv.Columns.Add("batch_class_key", typeof(int));
			batch_class_key.AllowDBNull = false;

			
			DataColumn batch_priority = rv.Columns.Add("batch_priority", typeof(int));
			batch_priority.AllowDBNull = false;

			
			DataColumn batch_descr = rv.Columns.Add("batch_descr", typeof(string));
			batch_descr.AllowDBNull = false;

			
			DataColumn is_exported = rv.Columns.Add("is_exported", typeof(bool));
			is_exported.AllowDBNull = false;

			
			DataColumn is_deleted = rv.Columns.Add("is_deleted", typeof(bool));
			is_deleted.AllowDBNull = false;

			
			DataColumn etl_job_key = rv.Columns.Add("etl_job_key", typeof(int));
			etl_job_key.AllowDBNull = false;

			
			DataColumn product_key = rv.Columns.Add("product_key", typeof(int));
			// Last column; this method sets no primary key or unique constraint, only the not-null
			// rule.
			product_key.AllowDBNull = false;






            // The table is returned empty; MapNewDataRow fills it one row at a time.
            return rv;
        }

        /// <summary>
        /// Method returns the global dimension cache that stores the 
        /// natural key and primary key for the dimension.
        /// Column must be unique.
        /// </summary>
        /// <returns>IDictionary interface instance that contains
        /// a string representing the natural key as the dictionary key
        /// and the primary key of the dimension as the int value associated
        /// with the key</returns>
        public IDictionary<string, int> GetRegistry()
        {
            // Returns the same shared dictionary GetKey reads, so an entry added through it is
            // visible to every instance's GetKey, keyed by BatchId.
            return DimensionLookupRegistry.BatchDimRegistry;
        }
        #endregion
    }
}
