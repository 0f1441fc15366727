using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;


namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    /// <summary>
    /// Holds one doc_dim row. Every public setter also raises its matching Is...Specified flag, so
    /// the flags record which fields a caller touched since construction. Update statements and
    /// update row mapping send only the flagged fields. Inserts and new rows always send every
    /// field.
    /// </summary>
    abstract class DocDimBase : IDimension
    {
        #region Schema Members

        /// <summary>
        /// Initializes a new instance of the <see cref="DocDimBase"/> class.
        /// </summary>
        public DocDimBase()
        {
            // Key is a private auto-property, so its flag is not raised by the setter and has to
            // be set on its own. SetKeyValue is the only public way to raise it.
            Key = -1;
            IsKeySpecified = false;

            // Each default goes through the public setter, which raises the flag. The flag is then
            // cleared on the next line, so each pair must stay in this order. Swapping a pair
            // would leave the field marked as specified, and the default would be written by
            // updates.
            DocId = "Not set";
            IsDocIdSpecified = false;

            InitialDocClassKey = -1;
            IsInitialDocClassKeySpecified = false;

            DocClassKey = -1;
            IsDocClassKeySpecified = false;

            InitialTsfClassKey = -1;
            IsInitialTsfClassKeySpecified = false;

            TsfClassKey = -1;
            IsTsfClassKeySpecified = false;

            FormTypeKey = -1;
            IsFormTypeKeySpecified = false;

            IsExported = false;
            IsIsExportedSpecified = false;

            IsAggr = false;
            IsIsAggrSpecified = false;

            GroupValueKey = -1;
            IsGroupValueKeySpecified = false;

            CreateDateKey = -1;
            IsCreateDateKeySpecified = false;

            CreateTimeKey = -1;
            IsCreateTimeKeySpecified = false;

            // 1753-01-01 00:00:00 is the "not set" date for the three date columns handled
            // alongside it. Inserts and new rows write it out as is, because they ignore the
            // flags.
            DtCreateDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
            IsDtCreateDatetimeSpecified = false;

            ExportDateKey = -1;
            IsExportDateKeySpecified = false;

            ExportTimeKey = -1;
            IsExportTimeKeySpecified = false;

            LastProcDateKey = -1;
            IsLastProcDateKeySpecified = false;

            LastProcTimeKey = -1;
            IsLastProcTimeKeySpecified = false;

            DtLastProcDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
            IsDtLastProcDatetimeSpecified = false;

            LastProcStationKey = -1;
            IsLastProcStationKeySpecified = false;

            LastProcUserKey = -1;
            IsLastProcUserKeySpecified = false;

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

            DtLastReviewDatetime = new DateTime(1753, 1, 1, 0, 0, 0);
            IsDtLastReviewDatetimeSpecified = false;

            ReviewUserKey = -1;
            IsReviewUserKeySpecified = false;

            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;

            // "Not set" is the placeholder for both string columns. Inserts and new rows store
            // this text literally when the caller never assigned a value.
            OriginalDocId = "Not set";
            IsOriginalDocIdSpecified = false;

            ProductKey = -1;
            IsProductKeySpecified = false;

        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        /// <value>The key.</value>
        private int Key { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsKeySpecified { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether this instance is doc id specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is doc id specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsDocIdSpecified { get; set; }
        private string _docId;
        /// <summary>
        /// Gets or sets the doc id.
        /// </summary>
        /// <value>The doc id.</value>
        public string DocId
        {
            get
            {
                return _docId;
            }
            set
            {
                _docId = value;
                // Any assignment raises the flag, null included. An unassigned doc_id keeps the
                // constructor's "Not set" text.
                IsDocIdSpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is initial doc class key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is initial doc class key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsInitialDocClassKeySpecified { get; set; }
        private int _initialDocClassKey;
        /// <summary>
        /// Gets or sets the initial doc class key.
        /// </summary>
        /// <value>The initial doc class key.</value>
        public int InitialDocClassKey
        {
            get
            {
                return _initialDocClassKey;
            }
            set
            {
                _initialDocClassKey = value;
                IsInitialDocClassKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is doc class key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is doc class key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsDocClassKeySpecified { get; set; }
        private int _docClassKey;
        /// <summary>
        /// Gets or sets the doc class key.
        /// </summary>
        /// <value>The doc class key.</value>
        public int DocClassKey
        {
            get
            {
                return _docClassKey;
            }
            set
            {
                _docClassKey = value;
                IsDocClassKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is initial tsf class key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is initial tsf class key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsInitialTsfClassKeySpecified { get; set; }
        private int _initialTsfClassKey;
        /// <summary>
        /// Gets or sets the initial tsf class key.
        /// </summary>
        /// <value>The initial tsf class key.</value>
        public int InitialTsfClassKey
        {
            get
            {
                return _initialTsfClassKey;
            }
            set
            {
                _initialTsfClassKey = value;
                IsInitialTsfClassKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is tsf class key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is tsf class key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsTsfClassKeySpecified { get; set; }
        private int _tsfClassKey;
        /// <summary>
        /// Gets or sets the tsf class key.
        /// </summary>
        /// <value>The tsf class key.</value>
        public int TsfClassKey
        {
            get
            {
                return _tsfClassKey;
            }
            set
            {
                _tsfClassKey = value;
                IsTsfClassKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is form type key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is form type key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsFormTypeKeySpecified { get; set; }
        private int _formTypeKey;
        /// <summary>
        /// Gets or sets the form type key.
        /// </summary>
        /// <value>The form type key.</value>
        public int FormTypeKey
        {
            get
            {
                return _formTypeKey;
            }
            set
            {
                _formTypeKey = value;
                IsFormTypeKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is is exported specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is is exported specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsIsExportedSpecified { get; set; }
        private bool _isExported;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is exported.
        /// </summary>
        /// <value><c>true</c> if this instance is exported; otherwise, <c>false</c>.</value>
        public bool IsExported
        {
            get
            {
                return _isExported;
            }
            set
            {
                _isExported = value;
                // The flag separates "set to false" from "never set". False is also the default,
                // so the value alone cannot tell the two apart.
                IsIsExportedSpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is is aggr specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is is aggr specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsIsAggrSpecified { get; set; }
        private bool _isAggr;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is aggr.
        /// </summary>
        /// <value><c>true</c> if this instance is aggr; otherwise, <c>false</c>.</value>
        public bool IsAggr
        {
            get
            {
                return _isAggr;
            }
            set
            {
                _isAggr = value;
                IsIsAggrSpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is group value key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is group value key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsGroupValueKeySpecified { get; set; }
        private int _groupValueKey;
        /// <summary>
        /// Gets or sets the group value key.
        /// </summary>
        /// <value>The group value key.</value>
        public int GroupValueKey
        {
            get
            {
                return _groupValueKey;
            }
            set
            {
                _groupValueKey = value;
                IsGroupValueKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is create date key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is create date key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsCreateDateKeySpecified { get; set; }
        private int _createDateKey;
        /// <summary>
        /// Gets or sets the create date key.
        /// </summary>
        /// <value>The create date key.</value>
        public int CreateDateKey
        {
            get
            {
                return _createDateKey;
            }
            set
            {
                _createDateKey = value;
                IsCreateDateKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is create time key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is create time key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsCreateTimeKeySpecified { get; set; }
        private int _createTimeKey;
        /// <summary>
        /// Gets or sets the create time key.
        /// </summary>
        /// <value>The create time key.</value>
        public int CreateTimeKey
        {
            get
            {
                return _createTimeKey;
            }
            set
            {
                _createTimeKey = value;
                IsCreateTimeKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dt create datetime specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is dt create datetime specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsDtCreateDatetimeSpecified { get; set; }
        private DateTime _dtCreateDatetime;
        /// <summary>
        /// Gets or sets the dt create datetime.
        /// </summary>
        /// <value>The dt create datetime.</value>
        public DateTime DtCreateDatetime
        {
            get
            {
                return _dtCreateDatetime;
            }
            set
            {
                _dtCreateDatetime = value;
                // Assigning any date marks it as specified, including 1753-01-01 itself. After
                // that, updates write the date even though it equals the "not set" value.
                IsDtCreateDatetimeSpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is export date key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is export date key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsExportDateKeySpecified { get; set; }
        private int _exportDateKey;
        /// <summary>
        /// Gets or sets the export date key.
        /// </summary>
        /// <value>The export date key.</value>
        public int ExportDateKey
        {
            get
            {
                return _exportDateKey;
            }
            set
            {
                _exportDateKey = value;
                IsExportDateKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is export time key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is export time key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsExportTimeKeySpecified { get; set; }
        private int _exportTimeKey;
        /// <summary>
        /// Gets or sets the export time key.
        /// </summary>
        /// <value>The export time key.</value>
        public int ExportTimeKey
        {
            get
            {
                return _exportTimeKey;
            }
            set
            {
                _exportTimeKey = value;
                IsExportTimeKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is last proc date key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is last proc date key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsLastProcDateKeySpecified { get; set; }
        private int _lastProcDateKey;
        /// <summary>
        /// Gets or sets the last proc date key.
        /// </summary>
        /// <value>The last proc date key.</value>
        public int LastProcDateKey
        {
            get
            {
                return _lastProcDateKey;
            }
            set
            {
                _lastProcDateKey = value;
                IsLastProcDateKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is last proc time key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is last proc time key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsLastProcTimeKeySpecified { get; set; }
        private int _lastProcTimeKey;
        /// <summary>
        /// Gets or sets the last proc time key.
        /// </summary>
        /// <value>The last proc time key.</value>
        public int LastProcTimeKey
        {
            get
            {
                return _lastProcTimeKey;
            }
            set
            {
                _lastProcTimeKey = value;
                IsLastProcTimeKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dt last proc datetime specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is dt last proc datetime specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsDtLastProcDatetimeSpecified { get; set; }
        private DateTime _dtLastProcDatetime;
        /// <summary>
        /// Gets or sets the dt last proc datetime.
        /// </summary>
        /// <value>The dt last proc datetime.</value>
        public DateTime DtLastProcDatetime
        {
            get
            {
                return _dtLastProcDatetime;
            }
            set
            {
                _dtLastProcDatetime = value;
                IsDtLastProcDatetimeSpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is last proc station key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is last proc station key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsLastProcStationKeySpecified { get; set; }
        private int _lastProcStationKey;
        /// <summary>
        /// Gets or sets the last proc station key.
        /// </summary>
        /// <value>The last proc station key.</value>
        public int LastProcStationKey
        {
            get
            {
                return _lastProcStationKey;
            }
            set
            {
                _lastProcStationKey = value;
                IsLastProcStationKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is last proc user key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is last proc user key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsLastProcUserKeySpecified { get; set; }
        private int _lastProcUserKey;
        /// <summary>
        /// Gets or sets the last proc user key.
        /// </summary>
        /// <value>The last proc user key.</value>
        public int LastProcUserKey
        {
            get
            {
                return _lastProcUserKey;
            }
            set
            {
                _lastProcUserKey = value;
                IsLastProcUserKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is classified date key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is classified date key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsClassifiedDateKeySpecified { get; set; }
        private int _classifiedDateKey;
        /// <summary>
        /// Gets or sets the classified date key.
        /// </summary>
        /// <value>The classified date key.</value>
        public int ClassifiedDateKey
        {
            get
            {
                return _classifiedDateKey;
            }
            set
            {
                _classifiedDateKey = value;
                IsClassifiedDateKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is classified time key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is classified time key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsClassifiedTimeKeySpecified { get; set; }
        private int _classifiedTimeKey;
        /// <summary>
        /// Gets or sets the classified time key.
        /// </summary>
        /// <value>The classified time key.</value>
        public int ClassifiedTimeKey
        {
            get
            {
                return _classifiedTimeKey;
            }
            set
            {
                _classifiedTimeKey = value;
                IsClassifiedTimeKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dt last class datetime specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is dt last class datetime specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsDtLastClassDatetimeSpecified { get; set; }
        private DateTime _dtLastClassDatetime;
        /// <summary>
        /// Gets or sets the dt last class datetime.
        /// </summary>
        /// <value>The dt last class datetime.</value>
        public DateTime DtLastClassDatetime
        {
            get
            {
                return _dtLastClassDatetime;
            }
            set
            {
                _dtLastClassDatetime = value;
                IsDtLastClassDatetimeSpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reviewed date key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is reviewed date key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsReviewedDateKeySpecified { get; set; }
        private int _reviewedDateKey;
        /// <summary>
        /// Gets or sets the reviewed date key.
        /// </summary>
        /// <value>The reviewed date key.</value>
        public int ReviewedDateKey
        {
            get
            {
                return _reviewedDateKey;
            }
            set
            {
                _reviewedDateKey = value;
                IsReviewedDateKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is reviewed time key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is reviewed time key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsReviewedTimeKeySpecified { get; set; }
        private int _reviewedTimeKey;
        /// <summary>
        /// Gets or sets the reviewed time key.
        /// </summary>
        /// <value>The reviewed time key.</value>
        public int ReviewedTimeKey
        {
            get
            {
                return _reviewedTimeKey;
            }
            set
            {
                _reviewedTimeKey = value;
                IsReviewedTimeKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dt last review datetime specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is dt last review datetime specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsDtLastReviewDatetimeSpecified { get; set; }
        private DateTime _dtLastReviewDatetime;
        /// <summary>
        /// Gets or sets the dt last review datetime.
        /// </summary>
        /// <value>The dt last review datetime.</value>
        public DateTime DtLastReviewDatetime
        {
            get
            {
                return _dtLastReviewDatetime;
            }
            set
            {
                _dtLastReviewDatetime = value;
                IsDtLastReviewDatetimeSpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is review user key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is review user key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsReviewUserKeySpecified { get; set; }
        private int _reviewUserKey;
        /// <summary>
        /// Gets or sets the review user key.
        /// </summary>
        /// <value>The review user key.</value>
        public int ReviewUserKey
        {
            get
            {
                return _reviewUserKey;
            }
            set
            {
                _reviewUserKey = value;
                IsReviewUserKeySpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is etl job key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is etl job key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsEtlJobKeySpecified { get; set; }
        private int _etlJobKey;
        /// <summary>
        /// Gets or sets the etl job key.
        /// </summary>
        /// <value>The etl job key.</value>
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
        /// Gets or sets a value indicating whether this instance is original doc id specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is original doc id specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsOriginalDocIdSpecified { get; set; }
        private string _originalDocId;
        /// <summary>
        /// Gets or sets the orginal doc id.
        /// </summary>
        /// <value>The orginal doc id.</value>
        public string OriginalDocId
        {
            get
            {
                return _originalDocId;
            }
            set
            {
                _originalDocId = value;
                // As with DocId, any assignment marks the column for updates, even one that leaves
                // the value unchanged.
                IsOriginalDocIdSpecified = true;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is product key specified.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is product key specified; otherwise, <c>false</c>.
        /// </value>
        public bool IsProductKeySpecified { get; set; }
        private int _productKey;
        /// <summary>
        /// Gets or sets the product key.
        /// </summary>
        /// <value>The product key.</value>
        public int ProductKey
        {
            get
            {
                return _productKey;
            }
            set
            {
                _productKey = value;
                IsProductKeySpecified = true;
            }
        }


        #endregion

        #region ModelBase Implementation

        /// <summary>
        /// Sets the key value.
        /// </summary>
        /// <param name="key">The key.</param>
        public void SetKeyValue(int key)
        {
            // After this call GetKey returns this value without consulting the registry, unless
            // the value is -1. GetUpdateParameters also gains the doc_key parameter used for the
            // WHERE clause.
            this.Key = key;
            this.IsKeySpecified = true;
        }

        /// <summary>
        /// Gets the name column value.
        /// </summary>
        /// <returns></returns>
        public string GetNameColumnValue()
        {
            // doc_id serves as the name column, and its value is the lookup key into the registry
            // used by GetKey.
            return DocId;
        }

        /// <summary>
        /// Sets the name column value.
        /// </summary>
        /// <param name="s">The s.</param>
        public void SetNameColumnValue(string s)
        {
            // This goes through the DocId setter, so the doc_id flag is raised, and the next
            // update will include doc_id.
            this.DocId = s;
        }

        /// <summary>
        /// Gets the name column.
        /// </summary>
        /// <returns></returns>
        public string GetNameColumnName()
        {
            // This must equal the doc_id column name used in the statements and schemas below.
            return "doc_id";
        }

        /// <summary>
        /// Gets the name of the key column.
        /// </summary>
        /// <returns></returns>
        public string GetKeyColumnName()
        {
            // GetUpdateString compares parameter names against this value to tell the WHERE key
            // apart from SET items. Renaming it in only one place would move doc_key into the SET
            // list.
            return "doc_key";
        }

        /// <summary>
        /// Gets the name of the table.
        /// </summary>
        /// <returns></returns>
        public string GetTableName()
        {
            // This name is used for the update statement and both table schemas, but the insert
            // statement spells doc_dim out literally.
            return "doc_dim";
        }

        /// <summary>
        /// Gets the insert string.
        /// </summary>
        /// <returns></returns>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The column list must stay in the same order and count as the parameters built in
            // GetInsertParameters. The placeholders are generated from that parameter list, so
            // they pair with columns by position. doc_key is not in this list.
            return "insert into doc_dim (" +
                    "doc_id, initial_doc_class_key, doc_class_key, initial_tsf_class_key, tsf_class_key, form_type_key, is_exported, is_aggr, group_value_key, create_date_key, create_time_key, dt_create_datetime, export_date_key, export_time_key, last_proc_date_key, last_proc_time_key, dt_last_proc_datetime, last_proc_station_key, last_proc_user_key, classified_date_key, classified_time_key, dt_last_class_datetime, reviewed_date_key, reviewed_time_key, dt_last_review_datetime, review_user_key, etl_job_key, original_doc_id, product_key) values (" +
                provider.GetInsertParameterVarsString(paramList) + ") ";
        }

        /// <summary>
        /// Gets the insert parameters.
        /// </summary>
        /// <returns></returns>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            // Every column except doc_key is sent regardless of its flag, so unset fields go in
            // with their defaults: -1, "Not set", false or 1753-01-01. Adding a column here
            // requires the same column in the same position in GetInsertString.
            List<IDataParameter> returnParams = new List<IDataParameter>();

            returnParams.Add(provider.CreateParameter("doc_id", DocId));
            returnParams.Add(provider.CreateParameter("initial_doc_class_key", InitialDocClassKey));
            returnParams.Add(provider.CreateParameter("doc_class_key", DocClassKey));
            returnParams.Add(provider.CreateParameter("initial_tsf_class_key", InitialTsfClassKey));
            returnParams.Add(provider.CreateParameter("tsf_class_key", TsfClassKey));
            returnParams.Add(provider.CreateParameter("form_type_key", FormTypeKey));
            returnParams.Add(provider.CreateParameter("is_exported", IsExported));
            returnParams.Add(provider.CreateParameter("is_aggr", IsAggr));
            returnParams.Add(provider.CreateParameter("group_value_key", GroupValueKey));
            returnParams.Add(provider.CreateParameter("create_date_key", CreateDateKey));
            returnParams.Add(provider.CreateParameter("create_time_key", CreateTimeKey));
            returnParams.Add(provider.CreateParameter("dt_create_datetime", DtCreateDatetime));
            returnParams.Add(provider.CreateParameter("export_date_key", ExportDateKey));
            returnParams.Add(provider.CreateParameter("export_time_key", ExportTimeKey));
            returnParams.Add(provider.CreateParameter("last_proc_date_key", LastProcDateKey));
            returnParams.Add(provider.CreateParameter("last_proc_time_key", LastProcTimeKey));
            returnParams.Add(provider.CreateParameter("dt_last_proc_datetime", DtLastProcDatetime));
            returnParams.Add(provider.CreateParameter("last_proc_station_key", LastProcStationKey));
            returnParams.Add(provider.CreateParameter("last_proc_user_key", LastProcUserKey));
            returnParams.Add(provider.CreateParameter("classified_date_key", ClassifiedDateKey));
            returnParams.Add(provider.CreateParameter("classified_time_key", ClassifiedTimeKey));
            returnParams.Add(provider.CreateParameter("dt_last_class_datetime", DtLastClassDatetime));
            returnParams.Add(provider.CreateParameter("reviewed_date_key", ReviewedDateKey));
            returnParams.Add(provider.CreateParameter("reviewed_time_key", ReviewedTimeKey));
            returnParams.Add(provider.CreateParameter("dt_last_review_datetime", DtLastReviewDatetime));
            returnParams.Add(provider.CreateParameter("review_user_key", ReviewUserKey));
            returnParams.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            returnParams.Add(provider.CreateParameter("original_doc_id", OriginalDocId));
            returnParams.Add(provider.CreateParameter("product_key", ProductKey));

            // The returned array's order is the positional order GetInsertString relies on.
            return returnParams.ToArray();
        }

        /// <summary>
        /// Gets the update parameters.
        /// </summary>
        /// <returns></returns>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> returnParams = new List<IDataParameter>();

            // Only fields whose flag is raised become parameters. Unset fields are therefore left
            // out of the SET list, and their database values stay as they are.
            if (IsDocIdSpecified)
                returnParams.Add(provider.CreateParameter("doc_id", DocId));
            if (IsInitialDocClassKeySpecified)
                returnParams.Add(provider.CreateParameter("initial_doc_class_key", InitialDocClassKey));
            if (IsDocClassKeySpecified)
                returnParams.Add(provider.CreateParameter("doc_class_key", DocClassKey));
            if (IsInitialTsfClassKeySpecified)
                returnParams.Add(provider.CreateParameter("initial_tsf_class_key", InitialTsfClassKey));
            if (IsTsfClassKeySpecified)
                returnParams.Add(provider.CreateParameter("tsf_class_key", TsfClassKey));
            if (IsFormTypeKeySpecified)
                returnParams.Add(provider.CreateParameter("form_type_key", FormTypeKey));
            if (IsIsExportedSpecified)
                returnParams.Add(provider.CreateParameter("is_exported", IsExported));
            if (IsIsAggrSpecified)
                returnParams.Add(provider.CreateParameter("is_aggr", IsAggr));
            if (IsGroupValueKeySpecified)
                returnParams.Add(provider.CreateParameter("group_value_key", GroupValueKey));
            if (IsCreateDateKeySpecified)
                returnParams.Add(provider.CreateParameter("create_date_key", CreateDateKey));
            if (IsCreateTimeKeySpecified)
                returnParams.Add(provider.CreateParameter("create_time_key", CreateTimeKey));
            if (IsDtCreateDatetimeSpecified)
                returnParams.Add(provider.CreateParameter("dt_create_datetime", DtCreateDatetime));
            if (IsExportDateKeySpecified)
                returnParams.Add(provider.CreateParameter("export_date_key", ExportDateKey));
            if (IsExportTimeKeySpecified)
                returnParams.Add(provider.CreateParameter("export_time_key", ExportTimeKey));
            if (IsLastProcDateKeySpecified)
                returnParams.Add(provider.CreateParameter("last_proc_date_key", LastProcDateKey));
            if (IsLastProcTimeKeySpecified)
                returnParams.Add(provider.CreateParameter("last_proc_time_key", LastProcTimeKey));
            if (IsDtLastProcDatetimeSpecified)
                returnParams.Add(provider.CreateParameter("dt_last_proc_datetime", DtLastProcDatetime));
            if (IsLastProcStationKeySpecified)
                returnParams.Add(provider.CreateParameter("last_proc_station_key", LastProcStationKey));
            if (IsLastProcUserKeySpecified)
                returnParams.Add(provider.CreateParameter("last_proc_user_key", LastProcUserKey));
            if (IsClassifiedDateKeySpecified)
                returnParams.Add(provider.CreateParameter("classified_date_key", ClassifiedDateKey));
            if (IsClassifiedTimeKeySpecified)
                returnParams.Add(provider.CreateParameter("classified_time_key", ClassifiedTimeKey));
            if (IsDtLastClassDatetimeSpecified)
                returnParams.Add(provider.CreateParameter("dt_last_class_datetime", DtLastClassDatetime));
            if (IsReviewedDateKeySpecified)
                returnParams.Add(provider.CreateParameter("reviewed_date_key", ReviewedDateKey));
            if (IsReviewedTimeKeySpecified)
                returnParams.Add(provider.CreateParameter("reviewed_time_key", ReviewedTimeKey));
            if (IsDtLastReviewDatetimeSpecified)
                returnParams.Add(provider.CreateParameter("dt_last_review_datetime", DtLastReviewDatetime));
            // Each flag check mirrors one column of the insert list. The update sends the same
            // columns as the insert, filtered by flag, with doc_key appended last.
            if (IsReviewUserKeySpecified)
                returnParams.Add(provider.CreateParameter("review_user_key", ReviewUserKey));
            if (IsEtlJobKeySpecified)
                returnParams.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            if (IsOriginalDocIdSpecified)
                returnParams.Add(provider.CreateParameter("original_doc_id", OriginalDocId));
            if (IsProductKeySpecified)
                returnParams.Add(provider.CreateParameter("product_key", ProductKey));
            // The key parameter is added last, and only when SetKeyValue has been called.
            // GetUpdateString turns it into the WHERE condition, so without it the statement
            // matches no rows.
            if (IsKeySpecified)
                returnParams.Add(provider.CreateParameter(GetKeyColumnName(), Key));

            // The array may be empty when no field was set. GetUpdateString then builds a
            // statement whose WHERE clause matches nothing.
            return returnParams.ToArray();
        }

        /// <summary>
        /// Gets the update string.
        /// </summary>
        /// <returns></returns>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The key parameter never becomes a SET item. When it is present, it replaces the
            // WHERE clause below.
            StringBuilder updateString = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // When paramList holds no doc_key parameter, " where 1 = 2 " stays in place. No row
            // can match it, so the statement changes nothing rather than updating the whole table.
            string whereClause = string.Format(" where 1 = 2 ");

            foreach (IDataParameter param in paramList)
            {
                // Parameter names double as column names here, so the names built in
                // GetUpdateParameters must match the table columns exactly. Example: a parameter
                // named "doc_class_key" yields "doc_class_key = <placeholder>," and the
                // placeholder form comes from the provider.
                if (param.ParameterName != GetKeyColumnName())
                    updateString.Append(string.Format("{0} = {1},",
                        param.ParameterName,
                        provider.FormatParamPlaceHolder(param.ParameterName)));
                else
                    whereClause = string.Format(" where {0} = {1} ",
                        param.ParameterName,
                        provider.FormatParamPlaceHolder(param.ParameterName));
            }

            // With no SET item, doc_id is assigned to itself so the statement stays valid.
            if (updateString[updateString.Length - 1] != ',')
                updateString.Append(string.Format("{0} = {0},", GetNameColumnName()));

            // This drops the final character, which is the trailing comma after the last SET item.
            // Example: "update doc_dim set doc_id = @doc_id," + " where doc_key = @doc_key "
            // becomes "update doc_dim set doc_id = @doc_id where doc_key = @doc_key ".
            return updateString.ToString().Remove(updateString.Length - 1) + whereClause;
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <returns></returns>
        public int GetKey()
        {
            // -1 is the "no key" value set by the constructor. A key given through SetKeyValue
            // wins over the registry lookup.
            if (Key != -1)
                return Key;

            // When no key has been set, the key is looked up in the shared registry by doc_id. Two
            // documents with the same doc_id resolve to the same key.
            if (DimensionLookupRegistry.DocDimRegistry.ContainsKey(GetNameColumnValue()))
                return DimensionLookupRegistry.DocDimRegistry[GetNameColumnValue()];

            // -1 means the key is neither set on this instance nor registered for its doc_id.
            return -1;
        }


        /// <summary>
        /// Maps the new data row.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <returns></returns>
        public System.Data.DataRow MapNewDataRow(System.Data.DataTable table)
        {
            // The row is filled from every field whatever its flag, so unset fields land with
            // their defaults. The table must already have these column names, as CreateTableSchema
            // builds them.
            System.Data.DataRow row = table.NewRow();

            // Until SetKeyValue is called, this writes -1 into doc_key.
            row["doc_key"] = this.Key;
            row["doc_id"] = this.DocId;
            row["initial_doc_class_key"] = this.InitialDocClassKey;
            row["doc_class_key"] = this.DocClassKey;
            row["initial_tsf_class_key"] = this.InitialTsfClassKey;
            row["tsf_class_key"] = this.TsfClassKey;
            row["form_type_key"] = this.FormTypeKey;
            row["is_exported"] = this.IsExported;
            row["is_aggr"] = this.IsAggr;
            row["group_value_key"] = this.GroupValueKey;
            row["create_date_key"] = this.CreateDateKey;
            row["create_time_key"] = this.CreateTimeKey;
            // The three other datetime columns below follow the same rule: if never set, they
            // receive 1753-01-01 in the new row.
            row["dt_create_datetime"] = this.DtCreateDatetime;
            row["export_date_key"] = this.ExportDateKey;
            row["export_time_key"] = this.ExportTimeKey;
            row["last_proc_date_key"] = this.LastProcDateKey;
            row["last_proc_time_key"] = this.LastProcTimeKey;
            row["dt_last_proc_datetime"] = this.DtLastProcDatetime;
            row["last_proc_station_key"] = this.LastProcStationKey;
            row["last_proc_user_key"] = this.LastProcUserKey;
            row["classified_date_key"] = this.ClassifiedDateKey;
            row["classified_time_key"] = this.ClassifiedTimeKey;
            row["dt_last_class_datetime"] = this.DtLastClassDatetime;
            row["reviewed_date_key"] = this.ReviewedDateKey;
            row["reviewed_time_key"] = this.ReviewedTimeKey;
            row["dt_last_review_datetime"] = this.DtLastReviewDatetime;
            row["review_user_key"] = this.ReviewUserKey;
            row["etl_job_key"] = this.EtlJobKey;
            // If never set, original_doc_id receives the "Not set" placeholder text, not DBNull.
            row["original_doc_id"] = this.OriginalDocId;
            row["product_key"] = this.ProductKey;

            // The new row is appended to the given table before being returned. The caller must
            // not add it again, because DataTable rejects a row that already belongs to a table.
            table.Rows.Add(row);

            return row;
        }

        /// <summary>
        /// Maps the update data row.
        /// </summary>
        /// <param name="row">The row.</param>
        public void MapUpdateDataRow(System.Data.DataRow row)
        {
            // Only flagged fields overwrite the existing row, so values already in the row survive
            // for fields this instance never set.
            if (IsKeySpecified)
                row["doc_key"] = this.Key;
            if (IsDocIdSpecified)
                row["doc_id"] = this.DocId;
            // For this column, -1 writes the row's current value back, so a -1 cannot overwrite a
            // value already in the row. Only doc_class_key, tsf_class_key and group_value_key
            // share this rule. Every other key column copies -1 straight into the row.
            if (IsInitialDocClassKeySpecified)
                row["initial_doc_class_key"] = this.InitialDocClassKey == -1 ? row["initial_doc_class_key"] : this.InitialDocClassKey;
            if (IsDocClassKeySpecified)
                row["doc_class_key"] = this.DocClassKey == -1 ? row["doc_class_key"] : this.DocClassKey;
            // Unlike initial_doc_class_key above, a -1 here replaces whatever the row held.
            if (IsInitialTsfClassKeySpecified)
                row["initial_tsf_class_key"] = this.InitialTsfClassKey;
            if (IsTsfClassKeySpecified)
                row["tsf_class_key"] = this.TsfClassKey == -1 ? row["tsf_class_key"] : this.TsfClassKey;
            if (IsFormTypeKeySpecified)
                row["form_type_key"] = this.FormTypeKey;
            if (IsIsExportedSpecified)
                row["is_exported"] = this.IsExported;
            if (IsIsAggrSpecified)
                row["is_aggr"] = this.IsAggr;
            // A -1 group value key leaves the row's existing value in place.
            if (IsGroupValueKeySpecified)
                row["group_value_key"] = this.GroupValueKey == -1 ? row["group_value_key"] : this.GroupValueKey;
            if (IsCreateDateKeySpecified)
                row["create_date_key"] = this.CreateDateKey;
            if (IsCreateTimeKeySpecified)
                row["create_time_key"] = this.CreateTimeKey;
            // Assigning any date in the setter raises this flag, including 1753-01-01. In that
            // case this copies that date over the row's existing value.
            if (IsDtCreateDatetimeSpecified)
                row["dt_create_datetime"] = this.DtCreateDatetime;
            if (IsExportDateKeySpecified)
                row["export_date_key"] = this.ExportDateKey;
            if (IsExportTimeKeySpecified)
                row["export_time_key"] = this.ExportTimeKey;
            if (IsLastProcDateKeySpecified)
                row["last_proc_date_key"] = this.LastProcDateKey;
            if (IsLastProcTimeKeySpecified)
                row["last_proc_time_key"] = this.LastProcTimeKey;
            if (IsDtLastProcDatetimeSpecified)
                row["dt_last_proc_datetime"] = this.DtLastProcDatetime;
            if (IsLastProcStationKeySpecified)
                row["last_proc_station_key"] = this.LastProcStationKey;
            if (IsLastProcUserKeySpecified)
                row["last_proc_user_key"] = this.LastProcUserKey;
            if (IsClassifiedDateKeySpecified)
                row["classified_date_key"] = this.ClassifiedDateKey;
            if (IsClassifiedTimeKeySpecified)
                row["classified_time_key"] = this.ClassifiedTimeKey;
            if (IsDtLastClassDatetimeSpecified)
                row["dt_last_class_datetime"] = this.DtLastClassDatetime;
            if (IsReviewedDateKeySpecified)
                row["reviewed_date_key"] = this.ReviewedDateKey;
            if (IsReviewedTimeKeySpecified)
                row["reviewed_time_key"] = this.ReviewedTimeKey;
            if (IsDtLastReviewDatetimeSpecified)
                row["dt_last_review_datetime"] = this.DtLastReviewDatetime;
            if (IsReviewUserKeySpecified)
                row["review_user_key"] = this.ReviewUserKey;
            // etl_job_key is copied as given when flagged, -1 included. There is no keep-existing
            // rule for this column.
            if (IsEtlJobKeySpecified)
                row["etl_job_key"] = this.EtlJobKey;
            if (IsOriginalDocIdSpecified)
                row["original_doc_id"] = this.OriginalDocId;
            // product_key follows the same plain-copy rule: a flagged -1 replaces the row's value.
            if (IsProductKeySpecified)
                row["product_key"] = this.ProductKey;
        }

        /// <summary>
        /// Creates the table schema.
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable CreateTableSchema()
        {
            // The new table is named doc_dim before the columns are added by the overload below.
            System.Data.DataTable table = new DataTable(GetTableName());

            return CreateTableSchema(table);
        }

        /// <summary>
        /// Creates the table schema.
        /// </summary>
        /// <param name="rv">The table.</param>
        /// <returns></returns>
        public System.Data.DataTable CreateTableSchema(System.Data.DataTable rv)
        {
            // The table passed in is renamed to doc_dim, and its column set is extended in place.
            // Passing a table that already has any of these columns makes Columns.Add throw
            // DuplicateNameException.
            rv.TableName = GetTableName();

            // Column names and types here must match the names used in MapNewDataRow and
            // MapUpdateDataRow. Key columns are Int32, the two flags are Boolean and the four
            // datetime columns are DateTime.
            rv.Columns.Add("doc_key", typeof(System.Int32));
            rv.Columns.Add("doc_id", typeof(System.String));
            rv.Columns.Add("initial_doc_class_key", typeof(System.Int32));
            rv.Columns.Add("doc_class_key", typeof(System.Int32));
            rv.Columns.Add("initial_tsf_class_key", typeof(System.Int32));
            rv.Columns.Add("tsf_class_key", typeof(System.Int32));
            rv.Columns.Add("form_type_key", typeof(System.Int32));
            rv.Columns.Add("is_exported", typeof(System.Boolean));
            rv.Columns.Add("is_aggr", typeof(System.Boolean));
            rv.Columns.Add("group_value_key", typeof(System.Int32));
            rv.Columns.Add("create_date_key", typeof(System.Int32));
            rv.Columns.Add("create_time_key", typeof(System.Int32));
            rv.Columns.Add("dt_create_datetime", typeof(System.DateTime));
            rv.Columns.Add("export_date_key", typeof(System.Int32));
            rv.Columns.Add("export_time_key", typeof(System.Int32));
            rv.Columns.Add("last_proc_date_key", typeof(System.Int32));
            rv.Columns.Add("last_proc_time_key", typeof(System.Int32));
            rv.Columns.Add("dt_last_proc_datetime", typeof(System.DateTime));
            rv.Columns.Add("last_proc_station_key", typeof(System.Int32));
            rv.Columns.Add("last_proc_user_key", typeof(System.Int32));
            rv.Columns.Add("classified_date_key", typeof(System.Int32));
            rv.Columns.Add("classified_time_key", typeof(System.Int32));
            rv.Columns.Add("dt_last_class_datetime", typeof(System.DateTime));
            rv.Columns.Add("reviewed_date_key", typeof(System.Int32));
            rv.Columns.Add("reviewed_time_key", typeof(System.Int32));
            rv.Columns.Add("dt_last_review_datetime", typeof(System.DateTime));
            rv.Columns.Add("review_user_key", typeof(System.Int32));
            rv.Columns.Add("etl_job_key", typeof(System.Int32));
            rv.Columns.Add("original_doc_id", typeof(System.String));
            rv.Columns.Add("product_key", typeof(System.Int32));

            return rv;
        }

        /// <summary>
        /// Creates the table schema with constraints.
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable CreateTableSchemaWithConstraints()
        {
            // Same columns as CreateTableSchema, but every column rejects DBNull. A row left with
            // any column unassigned therefore fails when it is added to this table.
            System.Data.DataTable table = new DataTable(GetTableName());

            System.Data.DataColumn idcolumn;
            System.Data.DataColumn col;

            // The doc_key column is held in its own variable, but no primary key or uniqueness is
            // declared on it here. Duplicate keys are accepted by this table.
            idcolumn = table.Columns.Add("doc_key", typeof(System.Int32));
            idcolumn.AllowDBNull = false;


            col = table.Columns.Add("doc_id", typeof(System.String));
            // doc_id always holds at least the constructor's "Not set" placeholder, so rows mapped
            // from this class do not trip this constraint unless DocId was assigned null.
            col.AllowDBNull = false;

            col = table.Columns.Add("initial_doc_class_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("doc_class_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("initial_tsf_class_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("tsf_class_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("form_type_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("is_exported", typeof(System.Boolean));
            col.AllowDBNull = false;

            col = table.Columns.Add("is_aggr", typeof(System.Boolean));
            col.AllowDBNull = false;

            col = table.Columns.Add("group_value_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("create_date_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("create_time_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("dt_create_datetime", typeof(System.DateTime));
            col.AllowDBNull = false;

            col = table.Columns.Add("export_date_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("export_time_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("last_proc_date_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("last_proc_time_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("dt_last_proc_datetime", typeof(System.DateTime));
            col.AllowDBNull = false;

            col = table.Columns.Add("last_proc_station_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("last_proc_user_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("classified_date_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("classified_time_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("dt_last_class_datetime", typeof(System.DateTime));
            col.AllowDBNull = false;

            col = table.Columns.Add("reviewed_date_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("reviewed_time_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("dt_last_review_datetime", typeof(System.DateTime));
            col.AllowDBNull = false;

            col = table.Columns.Add("review_user_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("etl_job_key", typeof(System.Int32));
            col.AllowDBNull = false;

            col = table.Columns.Add("original_doc_id", typeof(System.String));
            // original_doc_id behaves the same way: a null assignment makes the row fail when
            // added to this table.
            col.AllowDBNull = false;

            col = table.Columns.Add("product_key", typeof(System.Int32));
            col.AllowDBNull = false;

            return table;
        }

        /// <summary>
        /// Gets the registry.
        /// </summary>
        /// <value>The registry.</value>
        public IDictionary<string, int> GetRegistry()
        {
            // This returns the shared registry itself, not a copy. Entries added through it are
            // seen by GetKey on every doc_dim instance.
            return DimensionLookupRegistry.DocDimRegistry;
        }


        #endregion
    }
}
