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
    /// Base for one doc_export_fact row. It follows the same flagged partial-update pattern as the
    /// accumulated fact but has no nullable columns.
    /// </summary>
    internal abstract class DocExportFactBase : IFact
    {
        #region Attributes

        private int _docKey;

        private int _exportModKey;

        private int _exportDateKey;

        private int _exportTimeKey;

        private int _exportStationKey;

        private int _exportDocId;

        private int _etlJobKey;

        #endregion

        /// <summary>
        /// default constructor only pushes out all properties to their initial ("invalid") state.
        /// </summary>
        
        public DocExportFactBase()
        {
          // Every setter turns its flag on, so each flag is cleared after its assignment. Keep
          // each pair in this order.
          Key = -1;
          IsKeySpecified = false;

          DocKey = -1;
          IsDocKeySpecified = false;

          ExportModKey = -1;
          IsExportModKeySpecified = false;

          ExportDateKey = -1;
          IsExportDateKeySpecified = false;

          ExportTimeKey = -1;
          IsExportTimeKeySpecified = false;

          ExportStationKey = -1;
          IsExportStationKeySpecified = false;

          // export_doc_id starts at 0, while the key columns start at -1.
          ExportDocId = 0;
          IsExportDocIdSpecified = false;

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
          // Assigning any value marks the column for the next update, even if the value has not
          // changed.
          set { _docKey = value; IsDocKeySpecified = true; }
        }


        /// <summary>
        /// must be set to true if ExportModKey is used as a flag for null value in relation tables
        /// </summary>
        public bool IsExportModKeySpecified { get; set; }

        /// <summary>
        /// Gets and sets the property ExportModKey
        /// if set the flag IsExportModKeySpecified is set to true
        /// </summary>
        public int ExportModKey
        {
          get { return _exportModKey; }
          set { _exportModKey = value; IsExportModKeySpecified = true; }
        }


        /// <summary>
        /// must be set to true if ExportDateKey is used as a flag for null value in relation tables
        /// </summary>
        public bool IsExportDateKeySpecified { get; set; }

        /// <summary>
        /// Gets and sets the property ExportDateKey
        /// if set the flag IsExportDateKeySpecified is set to true
        /// </summary>
        public int ExportDateKey
        {
          get { return _exportDateKey; }
          set { _exportDateKey = value; IsExportDateKeySpecified = true; }
        }


        /// <summary>
        /// must be set to true if ExportTimeKey is used as a flag for null value in relation tables
        /// </summary>
        public bool IsExportTimeKeySpecified { get; set; }

        /// <summary>
        /// Gets and sets the property ExportTimeKey
        /// if set the flag IsExportTimeKeySpecified is set to true
        /// </summary>
        public int ExportTimeKey
        {
          get { return _exportTimeKey; }
          set { _exportTimeKey = value; IsExportTimeKeySpecified = true; }
        }


        /// <summary>
        /// must be set to true if ExportStationKey is used as a flag for null value in relation tables
        /// </summary>
        public bool IsExportStationKeySpecified { get; set; }

        /// <summary>
        /// Gets and sets the property ExportStationKey
        /// if set the flag IsExportStationKeySpecified is set to true
        /// </summary>
        public int ExportStationKey
        {
          get { return _exportStationKey; }
          set { _exportStationKey = value; IsExportStationKeySpecified = true; }
        }


        /// <summary>
        /// must be set to true if ExportDocId is used as a flag for null value in relation tables
        /// </summary>
        public bool IsExportDocIdSpecified { get; set; }

        /// <summary>
        /// Gets and sets the property ExportDocId
        /// if set the flag IsExportDocIdSpecified is set to true
        /// </summary>
        public int ExportDocId
        {
          get { return _exportDocId; }
          set { _exportDocId = value; IsExportDocIdSpecified = true; }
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
            // This is the only way to set the private Key. It must be called before building an
            // update so the where clause can target a row.
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// Not supported: the fact table has no name column.
        /// </summary>
        /// <returns></returns>
        public string GetNameColumnValue()
        {
            // Fact tables have no name column, so the name-column members of IFact always throw.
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
            return "doc_export_key";
        }

        /// <summary>
        /// returns the table name
        /// </summary>
        /// <returns></returns>
        public string GetTableName()
        {
            return "doc_export_fact";
        }

        /// <summary>
        /// returns the build INSERT statement for that fact table
        /// </summary>
        /// <returns></returns>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // This column order must match GetInsertParameters, because the values list is built
            // from the parameter array in order. doc_export_key is omitted so the database assigns
            // it.
            return "insert into doc_export_fact (doc_key, export_mod_key, export_date_key, export_time_key, export_station_key, export_doc_id, etl_job_key) " + 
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

            // All columns are sent regardless of flags. Columns that were never set are inserted
            // with their defaults, which are -1 for keys and 0 for export_doc_id.
            return new List<IDataParameter>() {
          provider.CreateParameter("doc_key", DocKey),
            provider.CreateParameter("export_mod_key", ExportModKey),
            provider.CreateParameter("export_date_key", ExportDateKey),
            provider.CreateParameter("export_time_key", ExportTimeKey),
            provider.CreateParameter("export_station_key", ExportStationKey),
            provider.CreateParameter("export_doc_id", ExportDocId),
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
            // Only flagged columns go into the set list. The key, when present, is added last.
            var paramList = new List<IDataParameter>();
            if (IsDocKeySpecified)
            paramList.Add(provider.CreateParameter("doc_key", DocKey));
            if (IsExportModKeySpecified)
            paramList.Add(provider.CreateParameter("export_mod_key", ExportModKey));
            if (IsExportDateKeySpecified)
            paramList.Add(provider.CreateParameter("export_date_key", ExportDateKey));
            if (IsExportTimeKeySpecified)
            paramList.Add(provider.CreateParameter("export_time_key", ExportTimeKey));
            if (IsExportStationKeySpecified)
            paramList.Add(provider.CreateParameter("export_station_key", ExportStationKey));
            if (IsExportDocIdSpecified)
            paramList.Add(provider.CreateParameter("export_doc_id", ExportDocId));
            if (IsEtlJobKeySpecified)
            paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));

            // The name must equal GetKeyColumnName so that GetUpdateString routes this parameter
            // to the where clause.
            if (IsKeySpecified) paramList.Add(provider.CreateParameter("doc_export_key", Key));

            return paramList.ToArray();
        }

        /// <summary>
        /// returns the build update statement for the doc_export_fact.
        /// Returned are the insert values are   doc_export_key,doc_key,export_mod_key,export_date_key,export_time_key,export_station_key,export_doc_id,etl_job_key,
        /// </summary>
        /// <returns></returns>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // Parameter names are used directly as column names in the set list.
            var builder = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Without a key parameter, "1 = 2" makes the update match no rows instead of every
            // row.
            var wherebuilder = string.Format(" where 1 = 2 ");

            foreach (IDataParameter item in paramList)
              if (item.ParameterName != GetKeyColumnName())
                builder.Append(item.ParameterName + " = " + provider.FormatParamPlaceHolder(item.ParameterName) + ",");
              else
                wherebuilder = string.Format(" where {0} = {1} ", item.ParameterName, provider.FormatParamPlaceHolder(item.ParameterName));


            // This trims the trailing comma from the last set entry.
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
            // The key is written even when unset, so a new row holds -1 until the database assigns
            // one.
            row["doc_export_key"] = Key;
            row["doc_key"] = DocKey;
            row["export_mod_key"] = ExportModKey;
            row["export_date_key"] = ExportDateKey;
            row["export_time_key"] = ExportTimeKey;
            row["export_station_key"] = ExportStationKey;
            row["export_doc_id"] = ExportDocId;
            row["etl_job_key"] = EtlJobKey;
            // Adding the row marks it as Added, so a later adapter update will insert it.
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// It is used when you want to update a datatable from the infrastructure.Caching framework.
        /// </summary>
        /// <param name="row"></param>
        public void MapUpdateDataRow(DataRow row)
        {
            // Only flagged columns are copied, which keeps the cached row in line with the partial
            // SQL update.
            if (IsKeySpecified) row["doc_export_key"] = Key;
            if (IsDocKeySpecified) row["doc_key"] = DocKey;
            if (IsExportModKeySpecified) row["export_mod_key"] = ExportModKey;
            if (IsExportDateKeySpecified) row["export_date_key"] = ExportDateKey;
            if (IsExportTimeKeySpecified) row["export_time_key"] = ExportTimeKey;
            if (IsExportStationKeySpecified) row["export_station_key"] = ExportStationKey;
            if (IsExportDocIdSpecified) row["export_doc_id"] = ExportDocId;
            if (IsEtlJobKeySpecified) row["etl_job_key"] = EtlJobKey;
        }

        /// <summary>
        /// Creates Schema for table adapter
        /// </summary>
        /// <returns></returns>
        public DataTable CreateTableSchema()
        {
            // The table takes the fact's table name so adapters and the SQL text line up.
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Creates Schema for table adapter
        /// </summary>
        /// <returns></returns>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // Columns are appended to the table passed in, so a table that already has them will
            // throw on a duplicate name.
            rv.TableName = GetTableName();
            rv.Columns.Add("doc_export_key", typeof(int));
            rv.Columns.Add("doc_key", typeof(int));
            rv.Columns.Add("export_mod_key", typeof(int));
            rv.Columns.Add("export_date_key", typeof(int));
            rv.Columns.Add("export_time_key", typeof(int));
            rv.Columns.Add("export_station_key", typeof(int));
            rv.Columns.Add("export_doc_id", typeof(int));
            rv.Columns.Add("etl_job_key", typeof(int));
            return rv;
        }

        /// <summary>
        /// Creates Schema for table adapter with NOT NULL constraints
        /// </summary>
        /// <returns></returns>
        public DataTable CreateTableSchemaWithConstraints()
        {
            // Every column here is int and NOT NULL, matching the non-nullable properties.
            var rv = new DataTable(GetTableName());
            var c0 = rv.Columns.Add("doc_export_key", typeof(int));
            // MapNewDataRow always fills doc_export_key, so this constraint holds even before the
            // database assigns the real key.
            c0.AllowDBNull = false;
            var c1 = rv.Columns.Add("doc_key", typeof(int));
            c1.AllowDBNull = false;
            var c2 = rv.Columns.Add("export_mod_key", typeof(int));
            c2.AllowDBNull = false;
            var c3 = rv.Columns.Add("export_date_key", typeof(int));
            c3.AllowDBNull = false;
            var c4 = rv.Columns.Add("export_time_key", typeof(int));
            c4.AllowDBNull = false;
            var c5 = rv.Columns.Add("export_station_key", typeof(int));
            c5.AllowDBNull = false;
            var c6 = rv.Columns.Add("export_doc_id", typeof(int));
            c6.AllowDBNull = false;
            var c7 = rv.Columns.Add("etl_job_key", typeof(int));
            c7.AllowDBNull = false;
            
            return rv;
        }
        #endregion
            
     }
    }
