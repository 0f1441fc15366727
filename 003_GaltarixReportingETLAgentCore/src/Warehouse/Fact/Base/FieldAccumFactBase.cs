/*
 * Represents one row of the field_accum_fact table and turns it into parameterised SQL or
 * DataTable rows. Each column has a value property and a public "specified" flag; the value setter
 * raises the flag, and the constructor lowers it again after seeding defaults. Inserts always send
 * every column except the key. Updates, through GetUpdateParameters and MapUpdateDataRow, send
 * only flagged columns. GetUpdateParameters adds the key parameter last, and GetUpdateString
 * detects it by name to build the where clause. The parameter array from GetInsertParameters or
 * GetUpdateParameters is meant to be passed to the matching Get...String method, so the SQL text
 * and the bound parameters come from the same list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
    /// <summary>
    /// Every member here is concrete, so a derived class inherits the whole column mapping, SQL
    /// text and DataTable schema for field_accum_fact unchanged.
    /// </summary>
    internal abstract class FieldAccumFactBase : IFact
    {
        /// <summary>
        /// Each default is assigned through its property setter, which sets the matching flag to
        /// true, and the next line clears that flag. The two lines must stay in this order: if they
        /// were swapped, a fresh object would report every column as specified, and an update would
        /// overwrite stored values with these defaults.
        /// </summary>
        public FieldAccumFactBase()
        {

            // Key is a plain private auto-property without flag logic, so its flag is cleared
            // separately; -1 marks "no row key yet".
            Key = -1;
            IsKeySpecified = false;

            // Foreign-key style columns (batch, doc, field, group value, recognition status, ETL
            // job, field column) all start at -1, while counters start at 0.
            BatchKey = -1;
            IsBatchKeySpecified = false;

            DocKey = -1;
            IsDocKeySpecified = false;

            FieldKey = -1;
            IsFieldKeySpecified = false;

            GroupValueKey = -1;
            IsGroupValueKeySpecified = false;

            // All six date columns start at the same fixed midnight value. An insert of an object
            // whose dates were never set writes this value, because GetInsertParameters ignores
            // the flags.
            DtLastRecog = new DateTime(1753,1,1,0,0,0);
            IsDtLastRecogSpecified = false;

            DtLastValid = new DateTime(1753,1,1,0,0,0);
            IsDtLastValidSpecified = false;

            DtLastCorrec = new DateTime(1753,1,1,0,0,0);
            IsDtLastCorrecSpecified = false;

            DtLastReview = new DateTime(1753,1,1,0,0,0);
            IsDtLastReviewSpecified = false;

            DtLastClass = new DateTime(1753,1,1,0,0,0);
            IsDtLastClassSpecified = false;

            DtLastSess = new DateTime(1753,1,1,0,0,0);
            IsDtLastSessSpecified = false;

            // Counters and indexes default to 0. Only the flags tell a real zero apart from an
            // untouched field.
            FieldTblIndex = 0;
            IsFieldTblIndexSpecified = false;

            FieldRecogStatusKey = -1;
            IsFieldRecogStatusKeySpecified = false;

            KeyStrokNum = 0;
            IsKeyStrokNumSpecified = false;

            ConfCorrCharsNum = 0;
            IsConfCorrCharsNumSpecified = false;

            ConfIncorrCharsNum = 0;
            IsConfIncorrCharsNumSpecified = false;

            UnconfCorrCharsNum = 0;
            IsUnconfCorrCharsNumSpecified = false;

            UnconfIncorrCharsNum = 0;
            IsUnconfIncorrCharsNumSpecified = false;

            // The literal text "Not set" is what an insert stores in field_value and
            // original_value if the caller never assigns them.
            FieldValue = "Not set";
            IsFieldValueSpecified = false;

            OriginalValue = "Not set";
            IsOriginalValueSpecified = false;

            FieldConfidencePerc = 0;
            IsFieldConfidencePercSpecified = false;

            CharsRecognizedNum = 0;
            IsCharsRecognizedNumSpecified = false;

            ConfCharsNum = 0;
            IsConfCharsNumSpecified = false;

            CharsValidatedNum = 0;
            IsCharsValidatedNumSpecified = false;

            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;

            FieldColumnKey = -1;
            IsFieldColumnKeySpecified = false;

            // IsDeleted is assigned through its setter like the rest, so IsIsDeletedSpecified must
            // be cleared afterwards as well.
            IsDeleted = false;
            IsIsDeletedSpecified = false;

        }

        /// <summary>
        /// Private, so outside the constructor it is written only by SetKeyValue and read only by
        /// GetKey and the mapping methods; it holds the field_accum_key value.
        /// </summary>
        int Key { get; set; }

		/// <summary>
		/// Clearing this flag removes the key parameter from GetUpdateParameters, which leaves
		/// GetUpdateString with its where clause that matches no rows.
		/// </summary>
		public bool IsKeySpecified { get; set; }
		
		/// <summary>
		/// The flags have public setters, so a caller can exclude a column from updates by clearing
		/// its flag without touching the stored value.
		/// </summary>
		public bool IsBatchKeySpecified { get; set; }

		int _batchKey;
		/// <summary>
		/// Every setter stores the value and marks it specified, even when the value equals the
		/// default. For example, setting BatchKey = -1 still sends batch_key = -1 on the next
		/// update.
		/// </summary>
		public int BatchKey
		{
			get { return _batchKey; }
			set
			{
				_batchKey = value; IsBatchKeySpecified = true;
			}
		}
		public bool IsDocKeySpecified { get; set; }

		int _docKey;
		public int DocKey
		{
			get { return _docKey; }
			set
			{
				_docKey = value; IsDocKeySpecified = true;
			}
		}
		public bool IsFieldKeySpecified { get; set; }

		int _fieldKey;
		public int FieldKey
		{
			get { return _fieldKey; }
			set
			{
				_fieldKey = value; IsFieldKeySpecified = true;
			}
		}
		public bool IsGroupValueKeySpecified { get; set; }

		int _groupValueKey;
		public int GroupValueKey
		{
			get { return _groupValueKey; }
			set
			{
				_groupValueKey = value; IsGroupValueKeySpecified = true;
			}
		}
		/// <summary>
		/// The date flags follow the same rule: any assignment, including the default date itself,
		/// makes the column part of an update.
		/// </summary>
		public bool IsDtLastRecogSpecified { get; set; }

		DateTime _dtLastRecog;
		public DateTime DtLastRecog
		{
			get { return _dtLastRecog; }
			set
			{
				_dtLastRecog = value; IsDtLastRecogSpecified = true;
			}
		}
		public bool IsDtLastValidSpecified { get; set; }

		DateTime _dtLastValid;
		public DateTime DtLastValid
		{
			get { return _dtLastValid; }
			set
			{
				_dtLastValid = value; IsDtLastValidSpecified = true;
			}
		}
		public bool IsDtLastCorrecSpecified { get; set; }

		DateTime _dtLastCorrec;
		public DateTime DtLastCorrec
		{
			get { return _dtLastCorrec; }
			set
			{
				_dtLastCorrec = value; IsDtLastCorrecSpecified = true;
			}
		}
		public bool IsDtLastReviewSpecified { get; set; }

		DateTime _dtLastReview;
		public DateTime DtLastReview
		{
			get { return _dtLastReview; }
			set
			{
				_dtLastReview = value; IsDtLastReviewSpecified = true;
			}
		}
		public bool IsDtLastClassSpecified { get; set; }

		DateTime _dtLastClass;
		public DateTime DtLastClass
		{
			get { return _dtLastClass; }
			set
			{
				_dtLastClass = value; IsDtLastClassSpecified = true;
			}
		}
		public bool IsDtLastSessSpecified { get; set; }

		DateTime _dtLastSess;
		public DateTime DtLastSess
		{
			get { return _dtLastSess; }
			set
			{
				_dtLastSess = value; IsDtLastSessSpecified = true;
			}
		}
		/// <summary>
		/// FieldTblIndex has no range check; whatever int is assigned is sent as is.
		/// </summary>
		public bool IsFieldTblIndexSpecified { get; set; }

		int _fieldTblIndex;
		public int FieldTblIndex
		{
			get { return _fieldTblIndex; }
			set
			{
				_fieldTblIndex = value; IsFieldTblIndexSpecified = true;
			}
		}
		public bool IsFieldRecogStatusKeySpecified { get; set; }

		int _fieldRecogStatusKey;
		public int FieldRecogStatusKey
		{
			get { return _fieldRecogStatusKey; }
			set
			{
				_fieldRecogStatusKey = value; IsFieldRecogStatusKeySpecified = true;
			}
		}
		public bool IsKeyStrokNumSpecified { get; set; }

		int _keyStrokNum;
		public int KeyStrokNum
		{
			get { return _keyStrokNum; }
			set
			{
				_keyStrokNum = value; IsKeyStrokNumSpecified = true;
			}
		}
		public bool IsConfCorrCharsNumSpecified { get; set; }

		int _confCorrCharsNum;
		public int ConfCorrCharsNum
		{
			get { return _confCorrCharsNum; }
			set
			{
				_confCorrCharsNum = value; IsConfCorrCharsNumSpecified = true;
			}
		}
		public bool IsConfIncorrCharsNumSpecified { get; set; }

		int _confIncorrCharsNum;
		public int ConfIncorrCharsNum
		{
			get { return _confIncorrCharsNum; }
			set
			{
				_confIncorrCharsNum = value; IsConfIncorrCharsNumSpecified = true;
			}
		}
		public bool IsUnconfCorrCharsNumSpecified { get; set; }

		int _unconfCorrCharsNum;
		public int UnconfCorrCharsNum
		{
			get { return _unconfCorrCharsNum; }
			set
			{
				_unconfCorrCharsNum = value; IsUnconfCorrCharsNumSpecified = true;
			}
		}
		public bool IsUnconfIncorrCharsNumSpecified { get; set; }

		int _unconfIncorrCharsNum;
		public int UnconfIncorrCharsNum
		{
			get { return _unconfIncorrCharsNum; }
			set
			{
				_unconfIncorrCharsNum = value; IsUnconfIncorrCharsNumSpecified = true;
			}
		}
		/// <summary>
		/// A null string is stored and flagged like any other value, and it is passed unchanged to
		/// CreateParameter and to the DataRow.
		/// </summary>
		public bool IsFieldValueSpecified { get; set; }

		string _fieldValue;
		public string FieldValue
		{
			get { return _fieldValue; }
			set
			{
				_fieldValue = value; IsFieldValueSpecified = true;
			}
		}
		public bool IsOriginalValueSpecified { get; set; }

		string _originalValue;
		public string OriginalValue
		{
			get { return _originalValue; }
			set
			{
				_originalValue = value; IsOriginalValueSpecified = true;
			}
		}
		/// <summary>
		/// The name suggests a percentage, but no bounds are enforced here; values outside 0 to 100
		/// pass through.
		/// </summary>
		public bool IsFieldConfidencePercSpecified { get; set; }

		int _fieldConfidencePerc;
		public int FieldConfidencePerc
		{
			get { return _fieldConfidencePerc; }
			set
			{
				_fieldConfidencePerc = value; IsFieldConfidencePercSpecified = true;
			}
		}
		public bool IsCharsRecognizedNumSpecified { get; set; }

		int _charsRecognizedNum;
		public int CharsRecognizedNum
		{
			get { return _charsRecognizedNum; }
			set
			{
				_charsRecognizedNum = value; IsCharsRecognizedNumSpecified = true;
			}
		}
		public bool IsConfCharsNumSpecified { get; set; }

		int _confCharsNum;
		public int ConfCharsNum
		{
			get { return _confCharsNum; }
			set
			{
				_confCharsNum = value; IsConfCharsNumSpecified = true;
			}
		}
		public bool IsCharsValidatedNumSpecified { get; set; }

		int _charsValidatedNum;
		public int CharsValidatedNum
		{
			get { return _charsValidatedNum; }
			set
			{
				_charsValidatedNum = value; IsCharsValidatedNumSpecified = true;
			}
		}
		/// <summary>
		/// EtlJobKey starts at -1 with its flag cleared. Insert still sends -1 unless a caller
		/// assigns it.
		/// </summary>
		public bool IsEtlJobKeySpecified { get; set; }

		int _etlJobKey;
		public int EtlJobKey
		{
			get { return _etlJobKey; }
			set
			{
				_etlJobKey = value; IsEtlJobKeySpecified = true;
			}
		}
		public bool IsFieldColumnKeySpecified { get; set; }

		int _fieldColumnKey;
		public int FieldColumnKey
		{
			get { return _fieldColumnKey; }
			set
			{
				_fieldColumnKey = value; IsFieldColumnKeySpecified = true;
			}
		}
		/// <summary>
		/// This is the specified-flag for the IsDeleted column; the doubled prefix comes from
		/// applying the Is...Specified naming pattern to a property already named IsDeleted.
		/// </summary>
		public bool IsIsDeletedSpecified { get; set; }

		bool _isDeleted;
		public bool IsDeleted
		{
			get { return _isDeleted; }
			set
			{
				_isDeleted = value; IsIsDeletedSpecified = true;
			}
		}

        /// <summary>
        /// This is the only way to set the key from outside. It also raises IsKeySpecified, so
        /// later update calls target this row.
        /// </summary>
        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }
        
        /// <summary>
        /// These three name-column methods throw NotImplementedException for this fact type, so
        /// nothing that handles this object may call them.
        /// </summary>
        public string GetNameColumnValue()
        {
            throw new NotImplementedException();
        }
        
        public void SetNameColumnValue(string s)
        {
            throw new NotImplementedException();
        }
        
        public string GetNameColumnName()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// GetUpdateString compares each parameter name against this string to decide which
        /// parameter forms the where clause rather than a set item.
        /// </summary>
        public string GetKeyColumnName()
        {
            return "field_accum_key";
        }

        public string GetTableName()
        {
            return "field_accum_fact";
        }

        /// <summary>
        /// The column list is written in the same order that GetInsertParameters builds its list,
        /// and the provider turns paramList into the values placeholders. Adding, removing or
        /// reordering a column requires changing both methods together. field_accum_key is not in
        /// the list.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            return "insert into field_accum_fact (batch_key, doc_key, field_key, group_value_key, dt_last_recog, dt_last_valid, dt_last_correc, dt_last_review, dt_last_class, dt_last_sess, field_tbl_index, field_recog_status_key, key_strok_num, conf_corr_chars_num, conf_incorr_chars_num, unconf_corr_chars_num, unconf_incorr_chars_num, field_value, original_value, field_confidence_perc, chars_recognized_num, conf_chars_num, chars_validated_num, etl_job_key, field_column_key, is_deleted) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
        }
        
        /// <summary>
        /// All 26 non-key columns are sent whatever their flags say, so unset fields go in with
        /// their constructor defaults: -1 keys, 0 counters, the fixed date and "Not set".
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            var rv = new List<IDataParameter>{
	        provider.CreateParameter("batch_key",BatchKey)
	        , provider.CreateParameter("doc_key",DocKey)
	        , provider.CreateParameter("field_key",FieldKey)
	        , provider.CreateParameter("group_value_key",GroupValueKey)
            , provider.CreateParameter("dt_last_recog", DtLastRecog)
            , provider.CreateParameter("dt_last_valid", DtLastValid)
            , provider.CreateParameter("dt_last_correc", DtLastCorrec)
            , provider.CreateParameter("dt_last_review", DtLastReview)
            , provider.CreateParameter("dt_last_class", DtLastClass)
            , provider.CreateParameter("dt_last_sess", DtLastSess)
	        , provider.CreateParameter("field_tbl_index",FieldTblIndex)
	        , provider.CreateParameter("field_recog_status_key",FieldRecogStatusKey)
	        , provider.CreateParameter("key_strok_num",KeyStrokNum)
	        , provider.CreateParameter("conf_corr_chars_num",ConfCorrCharsNum)
	        , provider.CreateParameter("conf_incorr_chars_num",ConfIncorrCharsNum)
	        , provider.CreateParameter("unconf_corr_chars_num",UnconfCorrCharsNum)
	        , provider.CreateParameter("unconf_incorr_chars_num",UnconfIncorrCharsNum)
            , provider.CreateParameter("field_value", FieldValue)
            , provider.CreateParameter("original_value", OriginalValue)
	        , provider.CreateParameter("field_confidence_perc",FieldConfidencePerc)
	        , provider.CreateParameter("chars_recognized_num",CharsRecognizedNum)
	        , provider.CreateParameter("conf_chars_num",ConfCharsNum)
	        , provider.CreateParameter("chars_validated_num",CharsValidatedNum)
	        , provider.CreateParameter("etl_job_key",EtlJobKey)
	        , provider.CreateParameter("field_column_key",FieldColumnKey)
	        , provider.CreateParameter("is_deleted",IsDeleted)
            };
            return rv.ToArray();
        }
        
        /// <summary>
        /// Only flagged columns become parameters, in a fixed order. For example, after DocKey = 7
        /// and SetKeyValue(42) the result is [doc_key = 7, field_accum_key = 42].
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            var rv = new List<IDataParameter>();

            if (IsBatchKeySpecified)
            {
                rv.Add(provider.CreateParameter("batch_key", BatchKey));
            }

            if (IsDocKeySpecified)
            {
                rv.Add(provider.CreateParameter("doc_key", DocKey));
            }

            if (IsFieldKeySpecified)
            {
                rv.Add(provider.CreateParameter("field_key", FieldKey));
            }

            if (IsGroupValueKeySpecified)
            {
                rv.Add(provider.CreateParameter("group_value_key", GroupValueKey));
            }

            if (IsDtLastRecogSpecified)
            {
                rv.Add(provider.CreateParameter("dt_last_recog", DtLastRecog));
            }

            if (IsDtLastValidSpecified)
            {
                rv.Add(provider.CreateParameter("dt_last_valid", DtLastValid));
            }

            if (IsDtLastCorrecSpecified)
            {
                rv.Add(provider.CreateParameter("dt_last_correc", DtLastCorrec));
            }

            if (IsDtLastReviewSpecified)
            {
                rv.Add(provider.CreateParameter("dt_last_review", DtLastReview));
            }

            if (IsDtLastClassSpecified)
            {
                rv.Add(provider.CreateParameter("dt_last_class", DtLastClass));
            }

            if (IsDtLastSessSpecified)
            {
                rv.Add(provider.CreateParameter("dt_last_sess", DtLastSess));
            }

            if (IsFieldTblIndexSpecified)
            {
                rv.Add(provider.CreateParameter("field_tbl_index", FieldTblIndex));
            }

            if (IsFieldRecogStatusKeySpecified)
            {
                rv.Add(provider.CreateParameter("field_recog_status_key", FieldRecogStatusKey));
            }

            if (IsKeyStrokNumSpecified)
            {
                rv.Add(provider.CreateParameter("key_strok_num", KeyStrokNum));
            }

            if (IsConfCorrCharsNumSpecified)
            {
                rv.Add(provider.CreateParameter("conf_corr_chars_num", ConfCorrCharsNum));
            }

            if (IsConfIncorrCharsNumSpecified)
            {
                rv.Add(provider.CreateParameter("conf_incorr_chars_num", ConfIncorrCharsNum));
            }

            if (IsUnconfCorrCharsNumSpecified)
            {
                rv.Add(provider.CreateParameter("unconf_corr_chars_num", UnconfCorrCharsNum));
            }

            if (IsUnconfIncorrCharsNumSpecified)
            {
                rv.Add(provider.CreateParameter("unconf_incorr_chars_num", UnconfIncorrCharsNum));
            }

            if (IsFieldValueSpecified)
            {
                rv.Add(provider.CreateParameter("field_value", FieldValue));
            }

            if (IsOriginalValueSpecified)
            {
                rv.Add(provider.CreateParameter("original_value", OriginalValue));
            }

            if (IsFieldConfidencePercSpecified)
            {
                rv.Add(provider.CreateParameter("field_confidence_perc", FieldConfidencePerc));
            }

            if (IsCharsRecognizedNumSpecified)
            {
                rv.Add(provider.CreateParameter("chars_recognized_num", CharsRecognizedNum));
            }

            if (IsConfCharsNumSpecified)
            {
                rv.Add(provider.CreateParameter("conf_chars_num", ConfCharsNum));
            }

            if (IsCharsValidatedNumSpecified)
            {
                rv.Add(provider.CreateParameter("chars_validated_num", CharsValidatedNum));
            }

            if (IsEtlJobKeySpecified)
            {
                rv.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
            }

            if (IsFieldColumnKeySpecified)
            {
                rv.Add(provider.CreateParameter("field_column_key", FieldColumnKey));
            }

            if (IsIsDeletedSpecified)
            {
                rv.Add(provider.CreateParameter("is_deleted", IsDeleted));
            }


            // The key goes last and only when it was set through SetKeyValue. GetUpdateString
            // finds it by name rather than by position.
            if (IsKeySpecified)
            {
                rv.Add(provider.CreateParameter("field_accum_key", Key));
            }
            return rv.ToArray();
        }

        /// <summary>
        /// Builds "update field_accum_fact set a = p, b = q where key = k" from the given
        /// parameters. Each placeholder comes from provider.FormatParamPlaceHolder, so the text
        /// follows the provider's parameter syntax.
        /// </summary>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            //update MyTable set Comment=@Comment where MyID=@MyID
            var builder = new StringBuilder($"update {GetTableName()} set ");
            string keyClause = $" where 1 = 2 "; // ugly, but it'll prevent erroneous statements in cases of errors here
            // Example trace with [doc_key, field_accum_key]: the builder gains "doc_key =
            // <placeholder>," and the key replaces keyClause with " where field_accum_key =
            // <placeholder> ".
            foreach (var sp in paramList)
            {
                // This relies on each ParameterName being exactly the name passed to
                // CreateParameter. A key parameter whose name differed would be treated as an
                // ordinary set item.
                if (sp.ParameterName != GetKeyColumnName())
                {
                    builder.Append(sp.ParameterName + " = " + provider.FormatParamPlaceHolder(sp.ParameterName) + ",");
                }
                else
                {
                    keyClause = $" where {sp.ParameterName} = { provider.FormatParamPlaceHolder(sp.ParameterName)} ";
                }
            }
            // Removing the last character drops the trailing comma after the final set item before
            // the where clause is appended.
            return builder.ToString().Remove(builder.Length - 1) + keyClause;
        }

        /// <summary>
        /// Returns -1 until SetKeyValue has been called.
        /// </summary>
        public int GetKey()
        {
            return Key;
        }

        /// <summary>
        /// Writes every column, including the key (-1 if never set), into a new row, adds the row
        /// to the table and returns it. The table needs the columns created by CreateTableSchema.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow newRow = table.NewRow();
            // The key is copied regardless of IsKeySpecified, unlike in MapUpdateDataRow.
            newRow["field_accum_key"] = this.Key;
            newRow["batch_key"] = this.BatchKey;
            newRow["doc_key"] = this.DocKey;
            newRow["field_key"] = this.FieldKey;
            newRow["group_value_key"] = this.GroupValueKey;
            newRow["dt_last_recog"] = this.DtLastRecog;
            newRow["dt_last_valid"] = this.DtLastValid;
            newRow["dt_last_correc"] = this.DtLastCorrec;
            newRow["dt_last_review"] = this.DtLastReview;
            newRow["dt_last_class"] = this.DtLastClass;
            newRow["dt_last_sess"] = this.DtLastSess;
            newRow["field_tbl_index"] = this.FieldTblIndex;
            newRow["field_recog_status_key"] = this.FieldRecogStatusKey;
            newRow["key_strok_num"] = this.KeyStrokNum;
            newRow["conf_corr_chars_num"] = this.ConfCorrCharsNum;
            newRow["conf_incorr_chars_num"] = this.ConfIncorrCharsNum;
            newRow["unconf_corr_chars_num"] = this.UnconfCorrCharsNum;
            newRow["unconf_incorr_chars_num"] = this.UnconfIncorrCharsNum;
            newRow["field_value"] = this.FieldValue;
            newRow["original_value"] = this.OriginalValue;
            newRow["field_confidence_perc"] = this.FieldConfidencePerc;
            newRow["chars_recognized_num"] = this.CharsRecognizedNum;
            newRow["conf_chars_num"] = this.ConfCharsNum;
            newRow["chars_validated_num"] = this.CharsValidatedNum;
            newRow["etl_job_key"] = this.EtlJobKey;
            newRow["field_column_key"] = this.FieldColumnKey;
            newRow["is_deleted"] = this.IsDeleted;
            // The row is already part of table.Rows when it is returned, so the caller must not
            // add it a second time.
            table.Rows.Add(newRow);
            return newRow;
        }
        
        /// <summary>
        /// Copies only the flagged values onto an existing row and leaves the other columns
        /// unchanged, which mirrors GetUpdateParameters for in-memory tables.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            // Overwriting the key column is possible here when the key was set, whereas in SQL
            // updates the key only selects the row.
            if (this.IsKeySpecified)
            {
                row["field_accum_key"] = this.Key;
            }

        if (this.IsBatchKeySpecified)
        {
            row["batch_key"] = this.BatchKey;
        }

        if (this.IsDocKeySpecified)
        {
            row["doc_key"] = this.DocKey;
        }

        if (this.IsFieldKeySpecified)
        {
            row["field_key"] = this.FieldKey;
        }

	        if (this.IsGroupValueKeySpecified)
	        {
		        // This is the one column with a sentinel check: a flagged GroupValueKey of -1
		        // keeps the row's current value. For example, a row holding 15 stays 15 when
		        // GroupValueKey = -1, and becomes 20 when GroupValueKey = 20.
		        row["group_value_key"] = this.GroupValueKey == -1 ? row["group_value_key"] : this.GroupValueKey;
	        }

        if (this.IsDtLastRecogSpecified)
        {
            row["dt_last_recog"] = this.DtLastRecog;
        }

        if (this.IsDtLastValidSpecified)
        {
            row["dt_last_valid"] = this.DtLastValid;
        }

        if (this.IsDtLastCorrecSpecified)
        {
            row["dt_last_correc"] = this.DtLastCorrec;
        }

        if (this.IsDtLastReviewSpecified)
        {
            row["dt_last_review"] = this.DtLastReview;
        }

        if (this.IsDtLastClassSpecified)
        {
            row["dt_last_class"] = this.DtLastClass;
        }

        if (this.IsDtLastSessSpecified)
        {
            row["dt_last_sess"] = this.DtLastSess;
        }

        if (this.IsFieldTblIndexSpecified)
        {
            row["field_tbl_index"] = this.FieldTblIndex;
        }

        if (this.IsFieldRecogStatusKeySpecified)
        {
            row["field_recog_status_key"] = this.FieldRecogStatusKey;
        }

        if (this.IsKeyStrokNumSpecified)
        {
            row["key_strok_num"] = this.KeyStrokNum;
        }

        if (this.IsConfCorrCharsNumSpecified)
        {
            row["conf_corr_chars_num"] = this.ConfCorrCharsNum;
        }

        if (this.IsConfIncorrCharsNumSpecified)
        {
            row["conf_incorr_chars_num"] = this.ConfIncorrCharsNum;
        }

        if (this.IsUnconfCorrCharsNumSpecified)
        {
            row["unconf_corr_chars_num"] = this.UnconfCorrCharsNum;
        }

        if (this.IsUnconfIncorrCharsNumSpecified)
        {
            row["unconf_incorr_chars_num"] = this.UnconfIncorrCharsNum;
        }

        // FieldValue is copied as assigned, with no -1-style sentinel, so a flagged "Not set"
        // overwrites the stored text.
        if (this.IsFieldValueSpecified)
        {
            row["field_value"] = this.FieldValue;
        }

        if (this.IsOriginalValueSpecified)
        {
            row["original_value"] = this.OriginalValue;
        }

        if (this.IsFieldConfidencePercSpecified)
        {
            row["field_confidence_perc"] = this.FieldConfidencePerc;
        }

        if (this.IsCharsRecognizedNumSpecified)
        {
            row["chars_recognized_num"] = this.CharsRecognizedNum;
        }

        if (this.IsConfCharsNumSpecified)
        {
            row["conf_chars_num"] = this.ConfCharsNum;
        }

        if (this.IsCharsValidatedNumSpecified)
        {
            row["chars_validated_num"] = this.CharsValidatedNum;
        }

        if (this.IsEtlJobKeySpecified)
        {
            row["etl_job_key"] = this.EtlJobKey;
        }

        if (this.IsFieldColumnKeySpecified)
        {
            row["field_column_key"] = this.FieldColumnKey;
        }

        // Because IsDeleted is a bool, a flagged false writes false; there is no value that means
        // "keep current".
        if (this.IsIsDeletedSpecified)
        {
            row["is_deleted"] = this.IsDeleted;
        }
        }

        /// <summary>
        /// Creates a table named after field_accum_fact and delegates to the overload, so both
        /// paths share one column list.
        /// </summary>
        public DataTable CreateTableSchema()
        {
            var table = new DataTable(this.GetTableName());
            return CreateTableSchema(table);
        }

        /// <summary>
        /// The passed table is renamed and has every column appended. Passing a table that already
        /// holds any of these column names makes Columns.Add throw a DuplicateNameException.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = this.GetTableName();
            // The column names and types must match the keys used in MapNewDataRow and
            // MapUpdateDataRow, or the row indexers there throw.
            rv.Columns.Add("field_accum_key", typeof(int));
            rv.Columns.Add("batch_key", typeof(int));
            rv.Columns.Add("doc_key", typeof(int));
            rv.Columns.Add("field_key", typeof(int));
            rv.Columns.Add("group_value_key", typeof(int));
            rv.Columns.Add("dt_last_recog", typeof(DateTime));
            rv.Columns.Add("dt_last_valid", typeof(DateTime));
            rv.Columns.Add("dt_last_correc", typeof(DateTime));
            rv.Columns.Add("dt_last_review", typeof(DateTime));
            rv.Columns.Add("dt_last_class", typeof(DateTime));
            rv.Columns.Add("dt_last_sess", typeof(DateTime));
            rv.Columns.Add("field_tbl_index", typeof(int));
            rv.Columns.Add("field_recog_status_key", typeof(int));
            rv.Columns.Add("key_strok_num", typeof(int));
            rv.Columns.Add("conf_corr_chars_num", typeof(int));
            rv.Columns.Add("conf_incorr_chars_num", typeof(int));
            rv.Columns.Add("unconf_corr_chars_num", typeof(int));
            rv.Columns.Add("unconf_incorr_chars_num", typeof(int));
            rv.Columns.Add("field_value", typeof(string));
            rv.Columns.Add("original_value", typeof(string));
            rv.Columns.Add("field_confidence_perc", typeof(int));
            rv.Columns.Add("chars_recognized_num", typeof(int));
            rv.Columns.Add("conf_chars_num", typeof(int));
            rv.Columns.Add("chars_validated_num", typeof(int));
            rv.Columns.Add("etl_job_key", typeof(int));
            rv.Columns.Add("field_column_key", typeof(int));
            rv.Columns.Add("is_deleted", typeof(bool));
            return rv;
        }

        /// <summary>
        /// Builds the same 27 columns separately instead of calling CreateTableSchema, and marks
        /// each one AllowDBNull = false. A column change must be made here and in the overload.
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            var table = new DataTable(this.GetTableName());
            DataColumn dc;
            // Each Add returns the new column, and the column is then made non-nullable, so DBNull
            // in any column is rejected for rows in this table.
            dc = table.Columns.Add("field_accum_key", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("batch_key", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("doc_key", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("field_key", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("group_value_key", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("dt_last_recog", typeof(DateTime));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("dt_last_valid", typeof(DateTime));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("dt_last_correc", typeof(DateTime));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("dt_last_review", typeof(DateTime));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("dt_last_class", typeof(DateTime));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("dt_last_sess", typeof(DateTime));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("field_tbl_index", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("field_recog_status_key", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("key_strok_num", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("conf_corr_chars_num", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("conf_incorr_chars_num", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("unconf_corr_chars_num", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("unconf_incorr_chars_num", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("field_value", typeof(string));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("original_value", typeof(string));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("field_confidence_perc", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("chars_recognized_num", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("conf_chars_num", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("chars_validated_num", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("etl_job_key", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("field_column_key", typeof(int));
            dc.AllowDBNull = false;
            dc = table.Columns.Add("is_deleted", typeof(bool));
            dc.AllowDBNull = false;

            // No primary key or unique constraint is set, only the non-null rule, so duplicate
            // field_accum_key values are still accepted.
            return table;

        }

    }
}
