/*
 * Holds the values of one page_dim row in memory and turns them into SQL parameters, insert and
 * update statements, and DataTable rows for the warehouse load. Each column property has a backing
 * field and an Is...Specified flag that the setter raises. Insert paths (GetInsertParameters,
 * GetInsertString, MapNewDataRow) write every column whatever its flag. Update paths
 * (GetUpdateParameters, MapUpdateDataRow) write only flagged columns. GetUpdateString expects the
 * array from GetUpdateParameters and turns its page_key parameter into the WHERE clause. GetKey
 * uses the explicit key when one was set and otherwise looks page_id up in the shared
 * DimensionLookupRegistry.PageDimRegistry.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
	/// <summary>
	/// IDimension implementation for the page_dim table. The hard-coded strings "page_dim",
	/// "page_key" and the column names recur in the SQL text, parameter lists, row mapping and
	/// schema methods, so a column rename has to be made in every one of them.
	/// </summary>
	internal abstract class PageDimBase : IDimension
	{
		#region Member objects

		/// <summary>
		/// Backing fields for the column properties. In the code below they are assigned only
		/// inside their property setters, so every write also raises the matching Is...Specified
		/// flag.
		/// </summary>
		private string _pageId;
        private int _docKey;
        private int _batchKey;
        /// <summary>
        /// The DateTime fields start at 1753-01-01 00:00:00 from the constructor rather than at
        /// DateTime.MinValue, so an unset date still carries that value into inserts and new rows.
        /// </summary>
        private DateTime _dtLastProcDatetime;
        private int _lastProcDateKey;
        private int _lastProcTimeKey;
        private DateTime _dtCreateDatetime;
        private int _createDateKey;
        private int _createTimeKey;
        private int _initialTsfClassKey;
        private int _tsfClassKey;
        private int _classifiedDateKey;
        private int _classifiedTimeKey;
        private DateTime _dtLastClassDatetime;
        private int _reviewedDateKey;
        private int _reviewedTimeKey;
        private int _reviewUserKey;
        private DateTime _dtLastReviewDatetime;
        /// <summary>
        /// A bool has no out-of-range default, so only IsIsExportedSpecified tells an explicit
        /// false apart from the constructor default.
        /// </summary>
        private bool _isExported;
        private int _etlJobKey;
        private string _originalPageId;
        private int _productKey;        

        #endregion

		#region Constructor
        /// <summary>
        /// Default Constructor.
        /// </summary>
        public PageDimBase()
		{
            // Each pair below assigns a default through the setter, which raises the flag, and
            // then clears that flag. Swapping the two lines would leave every flag true, so an
            // update built from a fresh object would overwrite every column with these defaults.
            Key = -1;
            IsKeySpecified = false;

            // If PageId keeps this text and no key is set, GetKey looks "Not set" up in the
            // registry.
            PageId = "Not set";
            IsPageIdSpecified = false;

            DocKey = -1;
            IsDocKeySpecified = false;

            BatchKey = -1;
            IsBatchKeySpecified = false;

            DtLastProcDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
            IsDtLastProcDatetimeSpecified = false;

            LastProcDateKey = -1;
            IsLastProcDateKeySpecified = false;

            LastProcTimeKey = -1;
            IsLastProcTimeKeySpecified = false;

            DtCreateDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
            IsDtCreateDatetimeSpecified = false;

            CreateDateKey = -1;
            IsCreateDateKeySpecified = false;

            CreateTimeKey = -1;
            IsCreateTimeKeySpecified = false;

            InitialTsfClassKey = -1;
            IsInitialTsfClassKeySpecified = false;

            TsfClassKey = -1;
            IsTsfClassKeySpecified = false;

            ClassifiedDateKey = -1;
            IsClassifiedDateKeySpecified = false;

            ClassifiedTimeKey = -1;
            IsClassifiedTimeKeySpecified = false;

            DtLastClassDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
            IsDtLastClassDatetimeSpecified = false;

            ReviewedDateKey = -1;
            IsReviewedDateKeySpecified = false;

            ReviewedTimeKey = -1;
            IsReviewedTimeKeySpecified = false;

            ReviewUserKey = -1;
            IsReviewUserKeySpecified = false;

            DtLastReviewDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
            IsDtLastReviewDatetimeSpecified = false;

            // The value is already false; the assignment runs only so the flag sequence matches
            // the other columns.
            IsExported = false;
            IsIsExportedSpecified = false;

            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;

            OriginalPageId = "Not set";
            IsOriginalPageIdSpecified = false;

            ProductKey = -1;
            IsProductKeySpecified = false;

		}
		#endregion

		#region Public properties

        /// <summary>
        /// Private, so outside the constructor only SetKeyValue writes it. GetKey and MapNewDataRow
        /// read it directly, and GetKey treats -1 as "no key".
        /// </summary>
        private int Key { get; set; }
        /// <summary>
        /// Decides whether page_key goes into the update parameters and MapUpdateDataRow. It is
        /// publicly settable apart from Key, so it can be true while Key still holds -1.
        /// </summary>
        public bool IsKeySpecified { get; set; }

        /// <summary>
        /// Every Is...Specified flag follows this pattern: the value setter raises it, and only a
        /// direct assignment to the flag lowers it, as the constructor does.
        /// </summary>
        public bool IsPageIdSpecified { get; set; }
        /// <summary>
        /// A setter raises the flag even when it assigns the same value again, so any later update
        /// includes this column.
        /// </summary>
        public string PageId { 
            get { return _pageId; } 
            set {
                _pageId = value;
                IsPageIdSpecified = true;
            } 
        }
        public bool IsDocKeySpecified { get; set; }
        public int DocKey { 
            get { return _docKey; } 
            set {
                _docKey = value;
                IsDocKeySpecified = true;
            } 
        }
        public bool IsBatchKeySpecified { get; set; }
        public int BatchKey { 
            get { return _batchKey; } 
            set {
                _batchKey = value;
                IsBatchKeySpecified = true;
            } 
        }
        public bool IsDtLastProcDatetimeSpecified { get; set; }
        public DateTime DtLastProcDatetime { 
            get { return _dtLastProcDatetime; } 
            set {
                _dtLastProcDatetime = value;
                IsDtLastProcDatetimeSpecified = true;
            } 
        }
        public bool IsLastProcDateKeySpecified { get; set; }
        public int LastProcDateKey { 
            get { return _lastProcDateKey; } 
            set {
                _lastProcDateKey = value;
                IsLastProcDateKeySpecified = true;
            } 
        }
        public bool IsLastProcTimeKeySpecified { get; set; }
        public int LastProcTimeKey { 
            get { return _lastProcTimeKey; } 
            set {
                _lastProcTimeKey = value;
                IsLastProcTimeKeySpecified = true;
            } 
        }
        public bool IsDtCreateDatetimeSpecified { get; set; }
        public DateTime DtCreateDatetime { 
            get { return _dtCreateDatetime; } 
            set {
                _dtCreateDatetime = value;
                IsDtCreateDatetimeSpecified = true;
            } 
        }
        public bool IsCreateDateKeySpecified { get; set; }
        public int CreateDateKey { 
            get { return _createDateKey; } 
            set {
                _createDateKey = value;
                IsCreateDateKeySpecified = true;
            } 
        }
        public bool IsCreateTimeKeySpecified { get; set; }
        public int CreateTimeKey { 
            get { return _createTimeKey; } 
            set {
                _createTimeKey = value;
                IsCreateTimeKeySpecified = true;
            } 
        }
        public bool IsInitialTsfClassKeySpecified { get; set; }
        public int InitialTsfClassKey { 
            get { return _initialTsfClassKey; } 
            set {
                _initialTsfClassKey = value;
                IsInitialTsfClassKeySpecified = true;
            } 
        }
        public bool IsTsfClassKeySpecified { get; set; }
        public int TsfClassKey { 
            get { return _tsfClassKey; } 
            set {
                _tsfClassKey = value;
                IsTsfClassKeySpecified = true;
            } 
        }
        public bool IsClassifiedDateKeySpecified { get; set; }
        public int ClassifiedDateKey { 
            get { return _classifiedDateKey; } 
            set {
                _classifiedDateKey = value;
                IsClassifiedDateKeySpecified = true;
            } 
        }
        public bool IsClassifiedTimeKeySpecified { get; set; }
        public int ClassifiedTimeKey { 
            get { return _classifiedTimeKey; } 
            set {
                _classifiedTimeKey = value;
                IsClassifiedTimeKeySpecified = true;
            } 
        }
        public bool IsDtLastClassDatetimeSpecified { get; set; }
        public DateTime DtLastClassDatetime { 
            get { return _dtLastClassDatetime; } 
            set {
                _dtLastClassDatetime = value;
                IsDtLastClassDatetimeSpecified = true;
            } 
        }
        public bool IsReviewedDateKeySpecified { get; set; }
        public int ReviewedDateKey { 
            get { return _reviewedDateKey; } 
            set {
                _reviewedDateKey = value;
                IsReviewedDateKeySpecified = true;
            } 
        }
        public bool IsReviewedTimeKeySpecified { get; set; }
        public int ReviewedTimeKey { 
            get { return _reviewedTimeKey; } 
            set {
                _reviewedTimeKey = value;
                IsReviewedTimeKeySpecified = true;
            } 
        }
        public bool IsReviewUserKeySpecified { get; set; }
        public int ReviewUserKey { 
            get { return _reviewUserKey; } 
            set {
                _reviewUserKey = value;
                IsReviewUserKeySpecified = true;
            } 
        }
        public bool IsDtLastReviewDatetimeSpecified { get; set; }
        public DateTime DtLastReviewDatetime { 
            get { return _dtLastReviewDatetime; } 
            set {
                _dtLastReviewDatetime = value;
                IsDtLastReviewDatetimeSpecified = true;
            } 
        }
        public bool IsIsExportedSpecified { get; set; }
        public bool IsExported { 
            get { return _isExported; } 
            set {
                _isExported = value;
                IsIsExportedSpecified = true;
            } 
        }
        public bool IsEtlJobKeySpecified { get; set; }
        public int EtlJobKey { 
            get { return _etlJobKey; } 
            set {
                _etlJobKey = value;
                IsEtlJobKeySpecified = true;
            } 
        }
        public bool IsOriginalPageIdSpecified { get; set; }
        public string OriginalPageId { 
            get { return _originalPageId; } 
            set {
                _originalPageId = value;
                IsOriginalPageIdSpecified = true;
            } 
        }
        public bool IsProductKeySpecified { get; set; }
        public int ProductKey { 
            get { return _productKey; } 
            set {
                _productKey = value;
                IsProductKeySpecified = true;
            } 
        }

		#endregion

        /// <summary>
        /// Sets the surrogate key and marks it specified. After this call GetKey returns the key
        /// without a registry lookup, and GetUpdateParameters adds a page_key parameter for the
        /// WHERE clause.
        /// </summary>
        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// The name column is page_id. This method, SetNameColumnValue and GetNameColumnName let
        /// generic dimension code treat page_id as the natural key that the registry is indexed by.
        /// </summary>
        public string GetNameColumnValue()
        {
            return PageId;
        }

        /// <summary>
        /// Goes through the PageId setter, so IsPageIdSpecified becomes true and an update then
        /// writes page_id.
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            PageId = s;
        }

        public string GetNameColumnName()
        {
            return "page_id";
        }

        /// <summary>
        /// GetUpdateString finds the WHERE parameter by comparing against this exact name, so it
        /// must match the "page_key" literal used in GetUpdateParameters.
        /// </summary>
        public string GetKeyColumnName()
        {
            return "page_key";
        }

        public string GetTableName()
        {
            return "page_dim";
        }

        /// <summary>
        /// Builds the INSERT text. The values clause comes from the provider, which formats the
        /// supplied parameter array; this method itself only reads paramList through that call.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The column list has 22 entries in the same order as the parameters built by
            // GetInsertParameters. Keep the two lists the same in order and length so each value
            // lines up with its column. page_key is not in the list.
            return "insert into page_dim (page_id, doc_key, batch_key, " +
                    "dt_last_proc_datetime, last_proc_date_key, " +
                    "last_proc_time_key, dt_create_datetime, " +
                    "create_date_key, create_time_key, " +
                    "initial_tsf_class_key, tsf_class_key, " +
                    "classified_date_key, classified_time_key, " +
                    "dt_last_class_datetime, reviewed_date_key, " +
                    "reviewed_time_key, review_user_key, " +
                    "dt_last_review_datetime, is_exported, " +
                    "etl_job_key, original_page_id, product_key) " +
                    "values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
        }

        /// <summary>
        /// Creates a parameter for every column, flagged or not, so unset columns are inserted with
        /// their constructor defaults. For example, a fresh object given only PageId "P1" inserts
        /// doc_key -1 and dt_create_datetime 1753-01-01. Pass the result to GetInsertString.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            var paramList = new List<IDataParameter>
                { 
                    provider.CreateParameter("page_id", PageId),
                    provider.CreateParameter("doc_key", DocKey),
                    provider.CreateParameter("batch_key", BatchKey),
                    provider.CreateParameter("dt_last_proc_datetime", DtLastProcDatetime),
                    provider.CreateParameter("last_proc_date_key", LastProcDateKey),
                    provider.CreateParameter("last_proc_time_key", LastProcTimeKey),
                    provider.CreateParameter("dt_create_datetime", DtCreateDatetime),
                    provider.CreateParameter("create_date_key", CreateDateKey),
                    provider.CreateParameter("create_time_key", CreateTimeKey),
                    provider.CreateParameter("initial_tsf_class_key", InitialTsfClassKey),
                    provider.CreateParameter("tsf_class_key", TsfClassKey),
                    provider.CreateParameter("classified_date_key", ClassifiedDateKey),
                    provider.CreateParameter("classified_time_key", ClassifiedTimeKey),
                    provider.CreateParameter("dt_last_class_datetime", DtLastClassDatetime),
                    provider.CreateParameter("reviewed_date_key", ReviewedDateKey),
                    provider.CreateParameter("reviewed_time_key", ReviewedTimeKey),
                    provider.CreateParameter("review_user_key", ReviewUserKey),
                    provider.CreateParameter("dt_last_review_datetime", DtLastReviewDatetime),
                    provider.CreateParameter("is_exported", IsExported),
                    provider.CreateParameter("etl_job_key", EtlJobKey),
                    provider.CreateParameter("original_page_id", OriginalPageId),
                    provider.CreateParameter("product_key", ProductKey)
                };
            return paramList.ToArray();
        }

        /// <summary>
        /// Builds parameters only for flagged columns, so a freshly constructed object returns an
        /// empty array. For example, setting DocKey = 7 and calling SetKeyValue(42) yields two
        /// parameters, doc_key then page_key.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            var paramList = new List<IDataParameter>();
            if (IsPageIdSpecified) 
                paramList.Add(provider.CreateParameter("page_id", PageId));
            if (IsDocKeySpecified) 
                paramList.Add(provider.CreateParameter("doc_key", DocKey));
            if (IsBatchKeySpecified) 
                paramList.Add(provider.CreateParameter("batch_key", BatchKey));
            if (IsDtLastProcDatetimeSpecified) 
                paramList.Add(provider.CreateParameter("dt_last_proc_datetime", DtLastProcDatetime));
            if (IsLastProcDateKeySpecified) 
                paramList.Add(provider.CreateParameter("last_proc_date_key", LastProcDateKey));
            if (IsLastProcTimeKeySpecified) 
                paramList.Add(provider.CreateParameter("last_proc_time_key", LastProcTimeKey));
            if (IsDtCreateDatetimeSpecified) 
                paramList.Add(provider.CreateParameter("dt_create_datetime", DtCreateDatetime));
            if (IsCreateDateKeySpecified) 
                paramList.Add(provider.CreateParameter("create_date_key", CreateDateKey));
            if (IsCreateTimeKeySpecified) 
                paramList.Add(provider.CreateParameter("create_time_key", CreateTimeKey));
            if (IsInitialTsfClassKeySpecified) 
                paramList.Add(provider.CreateParameter("initial_tsf_class_key", InitialTsfClassKey));
            if (IsTsfClassKeySpecified) 
                paramList.Add(provider.CreateParameter("tsf_class_key", TsfClassKey));
            if (IsClassifiedDateKeySpecified) 
                paramList.Add(provider.CreateParameter("classified_date_key", ClassifiedDateKey));
            if (IsClassifiedTimeKeySpecified) 
                paramList.Add(provider.CreateParameter("classified_time_key", ClassifiedTimeKey));
            if (IsDtLastClassDatetimeSpecified) 
                paramList.Add(provider.CreateParameter("dt_last_class_datetime", DtLastClassDatetime));
            if (IsReviewedDateKeySpecified) 
                paramList.Add(provider.CreateParameter("reviewed_date_key", ReviewedDateKey));
            if (IsReviewedTimeKeySpecified) 
                paramList.Add(provider.CreateParameter("reviewed_time_key", ReviewedTimeKey));
            if (IsReviewUserKeySpecified) 
                paramList.Add(provider.CreateParameter("review_user_key", ReviewUserKey));
            if (IsDtLastReviewDatetimeSpecified) 
                paramList.Add(provider.CreateParameter("dt_last_review_datetime", DtLastReviewDatetime));
            if (IsIsExportedSpecified) 
                paramList.Add(provider.CreateParameter("is_exported", IsExported));
            if (IsEtlJobKeySpecified) 
                paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            if (IsOriginalPageIdSpecified) 
                paramList.Add(provider.CreateParameter("original_page_id", OriginalPageId));
            if (IsProductKeySpecified) 
                paramList.Add(provider.CreateParameter("product_key", ProductKey));

            // The key parameter goes last, but its position does not matter: GetUpdateString picks
            // it out by name, not by index.
            if (IsKeySpecified) 
                paramList.Add(provider.CreateParameter(
                    "page_key", Key));
            return paramList.ToArray();
        }

        /// <summary>
        /// Emits "col = placeholder," for each non-key parameter and uses the page_key parameter
        /// for the WHERE clause. With [doc_key, page_key] the result is "update page_dim set
        /// doc_key = &lt;placeholder&gt;" followed by " where page_key = &lt;placeholder&gt; ",
        /// where the placeholder text comes from provider.FormatParamPlaceHolder.
        /// </summary>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            var sb = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Default WHERE clause for an array with no page_key parameter. 1 = 2 is never true,
            // so such an update matches no rows instead of every row.
            string where = string.Format(" where 1 = 2 ");
            foreach (IDataParameter p in paramList)
            {
                // An exact, case-sensitive string comparison, so only a parameter named exactly
                // "page_key" becomes the WHERE clause.
                if (p.ParameterName != GetKeyColumnName())
                    sb.Append(p.ParameterName + " = " + provider.FormatParamPlaceHolder(p.ParameterName) + ",");
                else
                    where = string.Format(" where {0} = {1} ", p.ParameterName,
                                         provider.FormatParamPlaceHolder(
                                            p.ParameterName));
            }
            // Removes the last character of the SET list, which is the trailing comma after the
            // final column, and then appends the WHERE clause.
            return sb.ToString().Remove(sb.Length - 1) + where;
        }

        /// <summary>
        /// Returns Key when it is not -1. Otherwise it looks PageId up in the shared registry and
        /// returns -1 when there is no entry. IsKeySpecified is not consulted. For example, with
        /// Key unset, PageId "P1" and a registry entry P1 → 42, the result is 42.
        /// </summary>
        public int GetKey()
        {
            if (Key != -1)
            {
                return Key;
            }
            // ContainsKey is checked first so a missing page_id returns -1 instead of the indexer
            // throwing KeyNotFoundException. GetNameColumnValue is evaluated twice, once for the
            // check and once for the read.
            return DimensionLookupRegistry.PageDimRegistry.ContainsKey(GetNameColumnValue()) ?
                DimensionLookupRegistry.PageDimRegistry[GetNameColumnValue()] : -1;
        }

        /// <summary>
        /// Creates a row with every column filled whatever its flag, adds it to table.Rows and
        /// returns it. The table needs the columns from CreateTableSchema; an unknown column name
        /// makes DataRow throw.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            var row = table.NewRow();

            // Key is written as is, so a row for an object without SetKeyValue gets page_key -1.
            row["page_key"] = Key;
            row["page_id"] = PageId;
            row["doc_key"] = DocKey;
            row["batch_key"] = BatchKey;
            row["dt_last_proc_datetime"] = DtLastProcDatetime;
            row["last_proc_date_key"] = LastProcDateKey;
            row["last_proc_time_key"] = LastProcTimeKey;
            row["dt_create_datetime"] = DtCreateDatetime;
            row["create_date_key"] = CreateDateKey;
            row["create_time_key"] = CreateTimeKey;
            row["initial_tsf_class_key"] = InitialTsfClassKey;
            row["tsf_class_key"] = TsfClassKey;
            row["classified_date_key"] = ClassifiedDateKey;
            row["classified_time_key"] = ClassifiedTimeKey;
            row["dt_last_class_datetime"] = DtLastClassDatetime;
            row["reviewed_date_key"] = ReviewedDateKey;
            row["reviewed_time_key"] = ReviewedTimeKey;
            row["review_user_key"] = ReviewUserKey;
            row["dt_last_review_datetime"] = DtLastReviewDatetime;
            row["is_exported"] = IsExported;
            row["etl_job_key"] = EtlJobKey;
            row["original_page_id"] = OriginalPageId;
            row["product_key"] = ProductKey;
            // After this call the returned row already belongs to the table's Rows collection, so
            // callers must not add it a second time.
            table.Rows.Add(row);

            return row;
        }

        /// <summary>
        /// Copies only flagged values into an existing row and leaves its other columns unchanged.
        /// This is the in-memory counterpart of GetUpdateParameters, and unlike that method it
        /// writes page_key first when it is specified.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            if (IsKeySpecified) 
                row["page_key"] = Key;
            if (IsPageIdSpecified) 
                row["page_id"] = PageId;
            if (IsDocKeySpecified) 
                row["doc_key"] = DocKey;
            if (IsBatchKeySpecified) 
                row["batch_key"] = BatchKey;
            if (IsDtLastProcDatetimeSpecified) 
                row["dt_last_proc_datetime"] = DtLastProcDatetime;
            if (IsLastProcDateKeySpecified) 
                row["last_proc_date_key"] = LastProcDateKey;
            if (IsLastProcTimeKeySpecified) 
                row["last_proc_time_key"] = LastProcTimeKey;
            if (IsDtCreateDatetimeSpecified) 
                row["dt_create_datetime"] = DtCreateDatetime;
            if (IsCreateDateKeySpecified) 
                row["create_date_key"] = CreateDateKey;
            if (IsCreateTimeKeySpecified) 
                row["create_time_key"] = CreateTimeKey;
            if (IsInitialTsfClassKeySpecified) 
                row["initial_tsf_class_key"] = InitialTsfClassKey;
            if (IsTsfClassKeySpecified) 
                row["tsf_class_key"] = TsfClassKey;
            if (IsClassifiedDateKeySpecified) 
                row["classified_date_key"] = ClassifiedDateKey;
            if (IsClassifiedTimeKeySpecified) 
                row["classified_time_key"] = ClassifiedTimeKey;
            if (IsDtLastClassDatetimeSpecified) 
                row["dt_last_class_datetime"] = DtLastClassDatetime;
            if (IsReviewedDateKeySpecified) 
                row["reviewed_date_key"] = ReviewedDateKey;
            if (IsReviewedTimeKeySpecified) 
                row["reviewed_time_key"] = ReviewedTimeKey;
            if (IsReviewUserKeySpecified) 
                row["review_user_key"] = ReviewUserKey;
            if (IsDtLastReviewDatetimeSpecified) 
                row["dt_last_review_datetime"] = DtLastReviewDatetime;
            if (IsIsExportedSpecified) 
                row["is_exported"] = IsExported;
            if (IsEtlJobKeySpecified) 
                row["etl_job_key"] = EtlJobKey;
            if (IsOriginalPageIdSpecified) 
                row["original_page_id"] = OriginalPageId;
            if (IsProductKeySpecified) 
                row["product_key"] = ProductKey;
        }

        /// <summary>
        /// Returns a new, unconstrained page_dim table with the same columns as the overload below,
        /// in the order MapNewDataRow and the insert list use.
        /// </summary>
        public DataTable CreateTableSchema()
        {
            DataTable t = new DataTable(GetTableName());
            return CreateTableSchema(t);
        }

        /// <summary>
        /// Renames the given table to page_dim and adds the 23 columns to it. A table that already
        /// has any of these column names makes Columns.Add throw DuplicateNameException, so pass a
        /// table without them.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();

            // The column names and types here must match the keys that MapNewDataRow and
            // MapUpdateDataRow write and the types of the properties they read.
            rv.Columns.Add("page_key", typeof(int));
            rv.Columns.Add("page_id", typeof(string));
            rv.Columns.Add("doc_key", typeof(int));
            rv.Columns.Add("batch_key", typeof(int));
            rv.Columns.Add("dt_last_proc_datetime", typeof(DateTime));
            rv.Columns.Add("last_proc_date_key", typeof(int));
            rv.Columns.Add("last_proc_time_key", typeof(int));
            rv.Columns.Add("dt_create_datetime", typeof(DateTime));
            rv.Columns.Add("create_date_key", typeof(int));
            rv.Columns.Add("create_time_key", typeof(int));
            rv.Columns.Add("initial_tsf_class_key", typeof(int));
            rv.Columns.Add("tsf_class_key", typeof(int));
            rv.Columns.Add("classified_date_key", typeof(int));
            rv.Columns.Add("classified_time_key", typeof(int));
            rv.Columns.Add("dt_last_class_datetime", typeof(DateTime));
            rv.Columns.Add("reviewed_date_key", typeof(int));
            rv.Columns.Add("reviewed_time_key", typeof(int));
            rv.Columns.Add("review_user_key", typeof(int));
            rv.Columns.Add("dt_last_review_datetime", typeof(DateTime));
            rv.Columns.Add("is_exported", typeof(bool));
            rv.Columns.Add("etl_job_key", typeof(int));
            rv.Columns.Add("original_page_id", typeof(string));
            rv.Columns.Add("product_key", typeof(int));

            return rv;
        }

        /// <summary>
        /// Same columns as CreateTableSchema but each with AllowDBNull = false. Rows from
        /// MapNewDataRow fill every column, so with non-null strings they meet this constraint.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            DataTable t = new DataTable(GetTableName());

            // Unlike the CreateTableSchema overloads, this builds its own table and does not share
            // their column code, so any column change must be made here too.
            DataColumn col0 = t.Columns.Add("page_key", typeof(int));
            col0.AllowDBNull = false;
            DataColumn col1 = t.Columns.Add("page_id", typeof(string));
            col1.AllowDBNull = false;
            DataColumn col2 = t.Columns.Add("doc_key", typeof(int));
            col2.AllowDBNull = false;
            DataColumn col3 = t.Columns.Add("batch_key", typeof(int));
            col3.AllowDBNull = false;
            DataColumn col4 = t.Columns.Add("dt_last_proc_datetime", typeof(DateTime));
            col4.AllowDBNull = false;
            DataColumn col5 = t.Columns.Add("last_proc_date_key", typeof(int));
            col5.AllowDBNull = false;
            DataColumn col6 = t.Columns.Add("last_proc_time_key", typeof(int));
            col6.AllowDBNull = false;
            DataColumn col7 = t.Columns.Add("dt_create_datetime", typeof(DateTime));
            col7.AllowDBNull = false;
            DataColumn col8 = t.Columns.Add("create_date_key", typeof(int));
            col8.AllowDBNull = false;
            DataColumn col9 = t.Columns.Add("create_time_key", typeof(int));
            col9.AllowDBNull = false;
            DataColumn col10 = t.Columns.Add("initial_tsf_class_key", typeof(int));
            col10.AllowDBNull = false;
            DataColumn col11 = t.Columns.Add("tsf_class_key", typeof(int));
            col11.AllowDBNull = false;
            DataColumn col12 = t.Columns.Add("classified_date_key", typeof(int));
            col12.AllowDBNull = false;
            DataColumn col13 = t.Columns.Add("classified_time_key", typeof(int));
            col13.AllowDBNull = false;
            DataColumn col14 = t.Columns.Add("dt_last_class_datetime", typeof(DateTime));
            col14.AllowDBNull = false;
            DataColumn col15 = t.Columns.Add("reviewed_date_key", typeof(int));
            col15.AllowDBNull = false;
            DataColumn col16 = t.Columns.Add("reviewed_time_key", typeof(int));
            col16.AllowDBNull = false;
            DataColumn col17 = t.Columns.Add("review_user_key", typeof(int));
            col17.AllowDBNull = false;
            DataColumn col18 = t.Columns.Add("dt_last_review_datetime", typeof(DateTime));
            col18.AllowDBNull = false;
            DataColumn col19 = t.Columns.Add("is_exported", typeof(bool));
            col19.AllowDBNull = false;
            DataColumn col20 = t.Columns.Add("etl_job_key", typeof(int));
            col20.AllowDBNull = false;
            DataColumn col21 = t.Columns.Add("original_page_id", typeof(string));
            col21.AllowDBNull = false;
            DataColumn col22 = t.Columns.Add("product_key", typeof(int));
            col22.AllowDBNull = false;

            return t;

        }

        /// <summary>
        /// Returns the shared registry object itself rather than a copy, so entries added through
        /// it are seen by later GetKey calls on any page dimension.
        /// </summary>
        public IDictionary<string, int> GetRegistry()
        {
            return DimensionLookupRegistry.PageDimRegistry;
        }

	}
}
