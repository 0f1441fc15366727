#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

#endregion

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact.Base
{
    /// <summary>
    /// Base for one doc_accum_fact row. Each column has an Is...Specified flag, and update paths
    /// write only the flagged columns.
    /// </summary>
    internal abstract class DocAccumFactBase : IFact
    {
        #region Attributes

        private int _batchKey;

        private int _docKey;

        private int _classAccurKey;

        private int? _msInOcr;

        private int? _msInExtr;

        private int? _msInClass;

        private int _keyStrokNum;

        private int _pageNum;

        private int _fieldNum;

        private bool? _isConflyClassified;

        private int? _classConfidencePerc;

        private int _etlJobKey;

        #endregion

        /// <summary>
        /// default constructor only pushes out all properties to their initial ("invalid") state.
        /// </summary>
        
        public DocAccumFactBase()
        {
          // Each setter below turns its flag on, so every flag is cleared right after its
          // assignment. Swapping a pair would leave the column marked as specified.
          Key = -1;
          IsKeySpecified = false;

          BatchKey = -1;
          IsBatchKeySpecified = false;

          DocKey = -1;
          IsDocKeySpecified = false;

          ClassAccurKey = -1;
          IsClassAccurKeySpecified = false;

          // The nullable columns start as null, so a new row gets DBNull for them. Counts start at
          // 0 and keys start at -1.
          MsInOcr = null;
          IsMsInOcrSpecified = false;

          MsInExtr = null;
          IsMsInExtrSpecified = false;

          MsInClass = null;
          IsMsInClassSpecified = false;

          KeyStrokNum = 0;
          IsKeyStrokNumSpecified = false;

          PageNum = 0;
          IsPageNumSpecified = false;

          FieldNum = 0;
          IsFieldNumSpecified = false;

          IsConflyClassified = null;
          IsIsConflyClassifiedSpecified = false;

          ClassConfidencePerc = null;
          IsClassConfidencePercSpecified = false;

          EtlJobKey = -1;
          IsEtlJobKeySpecified = false;

        }

        #region Properties

        /// <summary>
        /// Gets and sets the property Key
        /// if set the flag IsKeySpecified is set to true
        /// </summary>
        private int Key { get; set; }

        /// <summary>
        /// must be set to true if Key is use in a where clause for an update or a delete action 
        /// </summary>
        public bool IsKeySpecified { get; set; }


        /// <summary>
        /// must be set to true if BatchKey is used as a flag for null value in relation tables
        /// </summary>
        public bool IsBatchKeySpecified { get; set; }

        /// <summary>
        /// Gets and sets the property BatchKey
        /// if set the flag IsBatchKeySpecified is set to true
        /// </summary>
        public int BatchKey
        {
          get { return _batchKey; }
          // Assigning any value, even the same one, marks the column for the next update.
          set { _batchKey = value; IsBatchKeySpecified = true; }
        }


        /// <summary>
        /// must be set to true if DocKey is used as a flag for null value in relation tables
        /// </summary>
        public bool IsDocKeySpecified { get; set; }

        /// <summary>
        /// Gets and sets the property DocKey
        /// if set the flag IsDocKeySpecified is set to true
        /// </summary>
        public int DocKey
        {
          get { return _docKey; }
          set { _docKey = value; IsDocKeySpecified = true; }
        }


        /// <summary>
        /// must be set to true if ClassAccurKey is used as a flag for null value in relation tables
        /// </summary>
        public bool IsClassAccurKeySpecified { get; set; }

        /// <summary>
        /// Gets and sets the property ClassAccurKey
        /// if set the flag IsClassAccurKeySpecified is set to true
        /// </summary>
        public int ClassAccurKey
        {
          get { return _classAccurKey; }
          set { _classAccurKey = value; IsClassAccurKeySpecified = true; }
        }


        /// <summary>
        /// must be set to true if MsInOcr is used as a flag for null value in relation tables
        /// </summary>
        public bool IsMsInOcrSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property MsInOcr
        /// if set the flag IsMsInOcrSpecified is set to true
        /// </summary>
        public int? MsInOcr
        {
          get { return _msInOcr; }
          // Setting null still marks the column, so an update writes NULL instead of skipping it.
          set { _msInOcr = value; IsMsInOcrSpecified = true; }
        }


        /// <summary>
        /// must be set to true if MsInExtr is used as a flag for null value in relation tables
        /// </summary>
        public bool IsMsInExtrSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property MsInExtr
        /// if set the flag IsMsInExtrSpecified is set to true
        /// </summary>
        public int? MsInExtr
        {
          get { return _msInExtr; }
          set { _msInExtr = value; IsMsInExtrSpecified = true; }
        }


        /// <summary>
        /// must be set to true if MsInClass is used as a flag for null value in relation tables
        /// </summary>
        public bool IsMsInClassSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property MsInClass
        /// if set the flag IsMsInClassSpecified is set to true
        /// </summary>
        public int? MsInClass
        {
          get { return _msInClass; }
          set { _msInClass = value; IsMsInClassSpecified = true; }
        }


        /// <summary>
        /// must be set to true if KeyStrokNum is used as a flag for null value in relation tables
        /// </summary>
        public bool IsKeyStrokNumSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property KeyStrokNum
        /// if set the flag IsKeyStrokNumSpecified is set to true
        /// </summary>
        public int KeyStrokNum
        {
          get { return _keyStrokNum; }
          set { _keyStrokNum = value; IsKeyStrokNumSpecified = true; }
        }


        /// <summary>
        /// must be set to true if PageNum is used as a flag for null value in relation tables
        /// </summary>
        public bool IsPageNumSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property PageNum
        /// if set the flag IsPageNumSpecified is set to true
        /// </summary>
        public int PageNum
        {
          get { return _pageNum; }
          set { _pageNum = value; IsPageNumSpecified = true; }
        }


        /// <summary>
        /// must be set to true if FieldNum is used as a flag for null value in relation tables
        /// </summary>
        public bool IsFieldNumSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property FieldNum
        /// if set the flag IsFieldNumSpecified is set to true
        /// </summary>
        public int FieldNum
        {
          get { return _fieldNum; }
          set { _fieldNum = value; IsFieldNumSpecified = true; }
        }


        /// <summary>
        /// must be set to true if IsConflyClassified is used as a flag for null value in relation tables
        /// </summary>
        public bool IsIsConflyClassifiedSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property IsConflyClassified
        /// if set the flag IsIsConflyClassifiedSpecified is set to true
        /// </summary>
        public bool? IsConflyClassified
        {
          get { return _isConflyClassified; }
          set { _isConflyClassified = value; IsIsConflyClassifiedSpecified = true; }
        }


        /// <summary>
        /// must be set to true if ClassConfidencePerc is used as a flag for null value in relation tables
        /// </summary>
        public bool IsClassConfidencePercSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property ClassConfidencePerc
        /// if set the flag IsClassConfidencePercSpecified is set to true
        /// </summary>
        public int? ClassConfidencePerc
        {
          get { return _classConfidencePerc; }
          set { _classConfidencePerc = value; IsClassConfidencePercSpecified = true; }
        }


        /// <summary>
        /// must be set to true if EtlJobKey is used as a flag for null value in relation tables
        /// </summary>
        public bool IsEtlJobKeySpecified { get; set; }

        /// <summary>
        /// Gets and sets the property EtlJobKey
        /// if set the flag IsEtlJobKeySpecified is set to true
        /// </summary>
        public int EtlJobKey
        {
          get { return _etlJobKey; }
          set { _etlJobKey = value; IsEtlJobKeySpecified = true; }
        }

        #endregion Properties

        #region IFact interface implementation 

        /// <summary>
        /// Sets a key value for the fact. You need this for updating the Fact.
        /// The value will also automatically set the IsKeySpecified flag to true.
        /// this is used when building the sql update statement.
        /// </summary>
        /// <param name="key"></param>
        public void SetKeyValue(int key)
        {
            // Key has no public setter, so this method is the only way to give an update its
            // where-clause key.
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// Not supported: the fact table has no name column.
        /// </summary>
        /// <returns></returns>
        public string GetNameColumnValue()
        {
            // Fact tables have no name column, so every name-column member of IFact throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported: the fact table has no name column.
        /// </summary>
        /// <param name="s"></param>
        public void SetNameColumnValue(string s)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Not supported: the fact table has no name column.
        /// </summary>
        /// <returns></returns>
        public string GetNameColumnName()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the key column name.
        /// </summary>
        /// <returns></returns>
        public string GetKeyColumnName()
        {
            return "doc_accum_key";
        }

        /// <summary>
        /// returns the table name
        /// </summary>
        /// <returns></returns>
        public string GetTableName()
        {
            return "doc_accum_fact";
        }

        /// <summary>
        /// returns the build INSERT statement for that fact table
        /// </summary>
        /// <returns></returns>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The column list and the order in GetInsertParameters must match one to one, because
            // the provider turns the parameters into the values list in array order. doc_accum_key
            // is left out so the database assigns it.
            return "insert into doc_accum_fact (batch_key, doc_key, ms_in_ocr, ms_in_extr, ms_in_class, key_strok_num, page_num, field_num, is_confly_classified, class_confidence_perc, etl_job_key) " + 
                   "values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
        }


        /// <summary>
        /// returns a IDataParameter[] which could be used as an input array for ExecuteNonQuery or other query methods.
        /// Please ensure with the returned paramList []  which is used for the Insert to the database that you first do 
        /// a call to  DBProvider.AddParameter for all parameters like:
        /// 
        /// foreach (IDataParameter item in paramList) {
        ///       DBProvider.AddParameter(item);
        /// }
        /// </summary>
        /// <returns></returns>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {

            // Every column is sent whatever its flag says, so unset columns go in as their
            // constructor defaults. For example, key_strok_num becomes 0 and batch_key becomes -1.
            return new List<IDataParameter>() {
          provider.CreateParameter("batch_key", BatchKey),
            provider.CreateParameter("doc_key", DocKey),
            provider.CreateParameter("ms_in_ocr", MsInOcr),
            provider.CreateParameter("ms_in_extr", MsInExtr),
            provider.CreateParameter("ms_in_class", MsInClass),
            provider.CreateParameter("key_strok_num", KeyStrokNum),
            provider.CreateParameter("page_num", PageNum),
            provider.CreateParameter("field_num", FieldNum),
            provider.CreateParameter("is_confly_classified", IsConflyClassified),
            provider.CreateParameter("class_confidence_perc", ClassConfidencePerc),
            provider.CreateParameter("etl_job_key", EtlJobKey),
              }.ToArray();
        }


        /// <summary> 
        /// returns a IDataParameter[] which could be used as an input array for ExecuteNonQuery or other query methods.
        /// This Method is used when the properties *IsSpecified are used to build the update sql statement.
        /// </summary>
        /// <returns></returns>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            // Only flagged columns are included, which gives a partial update. A fact made in the
            // constructor and left untouched yields no set columns.
            var paramList = new List<IDataParameter>();
            if (IsBatchKeySpecified)
            paramList.Add(provider.CreateParameter("batch_key", BatchKey));
            if (IsDocKeySpecified)
            paramList.Add(provider.CreateParameter("doc_key", DocKey));
            if (IsMsInOcrSpecified)
            paramList.Add(provider.CreateParameter("ms_in_ocr", MsInOcr));
            if (IsMsInExtrSpecified)
            paramList.Add(provider.CreateParameter("ms_in_extr", MsInExtr));
            if (IsMsInClassSpecified)
            paramList.Add(provider.CreateParameter("ms_in_class", MsInClass));
            if (IsKeyStrokNumSpecified)
            paramList.Add(provider.CreateParameter("key_strok_num", KeyStrokNum));
            if (IsPageNumSpecified)
            paramList.Add(provider.CreateParameter("page_num", PageNum));
            if (IsFieldNumSpecified)
            paramList.Add(provider.CreateParameter("field_num", FieldNum));
            if (IsIsConflyClassifiedSpecified)
            paramList.Add(provider.CreateParameter("is_confly_classified", IsConflyClassified));
            if (IsClassConfidencePercSpecified)
            paramList.Add(provider.CreateParameter("class_confidence_perc", ClassConfidencePerc));
            if (IsEtlJobKeySpecified)
            paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));

            // The key parameter must be named exactly as GetKeyColumnName returns. GetUpdateString
            // uses that name to move it into the where clause instead of the set list.
            if (IsKeySpecified) paramList.Add(provider.CreateParameter("doc_accum_key", Key));

            return paramList.ToArray();
        }

        /// <summary>
        /// returns the build update statement for the doc_accum_fact.
        /// Returned are the insert values are   doc_accum_key,batch_key,doc_key,ms_in_ocr,ms_in_extr,ms_in_class,key_strok_num,page_num,field_num,
        ///  is_confly_classified,class_confidence_perc,etl_job_key,
        /// </summary>
        /// <returns></returns>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // Parameter names double as column names, so each name must match a column in
            // doc_accum_fact.
            var builder = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // If no key parameter is present, "1 = 2" keeps the update from matching any row
            // rather than changing the whole table.
            var wherebuilder = string.Format(" where 1 = 2 ");

            foreach (IDataParameter item in paramList)
              if (item.ParameterName != GetKeyColumnName())
                builder.Append(item.ParameterName + " = " + provider.FormatParamPlaceHolder(item.ParameterName) + ",");
              else
                wherebuilder = string.Format(" where {0} = {1} ", item.ParameterName, provider.FormatParamPlaceHolder(item.ParameterName));


            // This removes the trailing comma of the last set entry before the where clause is
            // appended.
            return builder.ToString().Remove(builder.Length - 1) + wherebuilder;
        }

      
       
        /// <summary>
        /// retreives the Key column value for the fact record.
        /// </summary>
        /// <returns></returns>
        public int GetKey()
        {
            // This returns -1 until SetKeyValue has been called.
            return Key;
        }

        /// <summary>
        /// Maps this fact object to a new dataRow entry in a given datatable.
        /// It is the responsibility of the caller to perform a DataTable.Update() after this calls.
        /// </summary>
        /// <param name="table">empty table with just columns defined, see CreateTableSchema(). Please remeber to close the table if not used anymore</param>
        ///<returns>Returns the new mapped data row</returns>
        public DataRow MapNewDataRow(DataTable table)
        {
            var row = table.NewRow();
            // The key is written even when it is unset, so a new row carries -1 until the database
            // assigns a real key.
            row["doc_accum_key"] = Key;
            row["batch_key"] = BatchKey;
            row["doc_key"] = DocKey;
            // Casting to object lets null fall through to DBNull.Value. DataRow rejects a plain
            // null for a typed column.
            row["ms_in_ocr"] = (object)MsInOcr ?? DBNull.Value;
            row["ms_in_extr"] = (object)MsInExtr ?? DBNull.Value;
            row["ms_in_class"] = (object)MsInClass ?? DBNull.Value;
            row["key_strok_num"] = KeyStrokNum;
            row["page_num"] = PageNum;
            row["field_num"] = FieldNum;
            row["is_confly_classified"] = (object)IsConflyClassified ?? DBNull.Value;
            row["class_confidence_perc"] = (object)ClassConfidencePerc ?? DBNull.Value;
            row["etl_job_key"] = EtlJobKey;
            // The row is added in the Added state, so a later adapter update will insert it.
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// It is used when you want to update a datatable from the infrastructure.Caching framework.
        /// </summary>
        /// <param name="row"></param>
        public void MapUpdateDataRow(DataRow row)
        {
            // Unflagged columns keep the row's current values, which mirrors GetUpdateParameters.
            if (IsKeySpecified) row["doc_accum_key"] = Key;
            if (IsBatchKeySpecified) row["batch_key"] = BatchKey;
            if (IsDocKeySpecified) row["doc_key"] = DocKey;
            // A flagged null becomes DBNull so the cached row matches the database after the
            // update.
            if (IsMsInOcrSpecified) row["ms_in_ocr"] = (object)MsInOcr ?? DBNull.Value;
            if (IsMsInExtrSpecified) row["ms_in_extr"] = (object)MsInExtr ?? DBNull.Value;
            if (IsMsInClassSpecified) row["ms_in_class"] = (object)MsInClass ?? DBNull.Value;
            if (IsKeyStrokNumSpecified) row["key_strok_num"] = KeyStrokNum;
            if (IsPageNumSpecified) row["page_num"] = PageNum;
            if (IsFieldNumSpecified) row["field_num"] = FieldNum;
            if (IsIsConflyClassifiedSpecified) row["is_confly_classified"] = (object)IsConflyClassified ?? DBNull.Value;
            if (IsClassConfidencePercSpecified) row["class_confidence_perc"] = (object)ClassConfidencePerc ?? DBNull.Value;
            if (IsEtlJobKeySpecified) row["etl_job_key"] = EtlJobKey;
        }

        /// <summary>
        /// Creates Schema for table adapter
        /// </summary>
        /// <returns></returns>
        public DataTable CreateTableSchema()
        {
            // The new table takes the fact's table name so adapters and the SQL statements refer
            // to the same table.
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Creates Schema for table adapter
        /// </summary>
        /// <returns></returns>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // The given table is renamed and columns are appended to it. Calling this on a table
            // that already has these columns throws a DuplicateNameException.
            rv.TableName = GetTableName();
            rv.Columns.Add("doc_accum_key", typeof(int));
            rv.Columns.Add("batch_key", typeof(int));
            rv.Columns.Add("doc_key", typeof(int));
            rv.Columns.Add("ms_in_ocr", typeof(int));
            rv.Columns.Add("ms_in_extr", typeof(int));
            rv.Columns.Add("ms_in_class", typeof(int));
            rv.Columns.Add("key_strok_num", typeof(int));
            rv.Columns.Add("page_num", typeof(int));
            rv.Columns.Add("field_num", typeof(int));
            // is_confly_classified is the only bool column, and it matches the bool? property.
            rv.Columns.Add("is_confly_classified", typeof(bool));
            rv.Columns.Add("class_confidence_perc", typeof(int));
            rv.Columns.Add("etl_job_key", typeof(int));
            return rv;
        }

        /// <summary>
        /// Creates Schema for table adapter with NOT NULL constraints
        /// </summary>
        /// <returns></returns>
        public DataTable CreateTableSchemaWithConstraints()
        {
            // This builds the same columns as CreateTableSchema, with nullability matching the
            // property types. Plain int properties are NOT NULL, and nullable properties allow
            // DBNull.
            var rv = new DataTable(GetTableName());
            var c0 = rv.Columns.Add("doc_accum_key", typeof(int));
            // doc_accum_key is NOT NULL too, so MapNewDataRow must always fill it, and it does so
            // with -1 before the key is assigned.
            c0.AllowDBNull = false;
            var c1 = rv.Columns.Add("batch_key", typeof(int));
            c1.AllowDBNull = false;
            var c2 = rv.Columns.Add("doc_key", typeof(int));
            c2.AllowDBNull = false;
            var c3 = rv.Columns.Add("ms_in_ocr", typeof(int));
            c3.AllowDBNull = true;
            var c4 = rv.Columns.Add("ms_in_extr", typeof(int));
            c4.AllowDBNull = true;
            var c5 = rv.Columns.Add("ms_in_class", typeof(int));
            c5.AllowDBNull = true;
            var c6 = rv.Columns.Add("key_strok_num", typeof(int));
            c6.AllowDBNull = false;
            var c7 = rv.Columns.Add("page_num", typeof(int));
            c7.AllowDBNull = false;
            var c8 = rv.Columns.Add("field_num", typeof(int));
            c8.AllowDBNull = false;
            var c9 = rv.Columns.Add("is_confly_classified", typeof(bool));
            c9.AllowDBNull = true;
            var c10 = rv.Columns.Add("class_confidence_perc", typeof(int));
            c10.AllowDBNull = true;
            var c11 = rv.Columns.Add("etl_job_key", typeof(int));
            c11.AllowDBNull = false;
            
            return rv;
        }
        #endregion
            
     }
    }
