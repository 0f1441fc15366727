/*
 * Represents one row of the batch_class_dim table. Each column value sits next to a flag that
 * records whether it was assigned. The class turns these values into insert and update SQL,
 * ADO.NET parameters, and DataRow and DataTable shapes. GetUpdateParameters decides which columns
 * reach GetUpdateString, and the key parameter there becomes the WHERE clause. GetKey returns a
 * key set through SetKeyValue, or else looks up the batch_class value in
 * DimensionLookupRegistry.BatchClassDimRegistry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System.Data.Common;
using System.Text;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    internal abstract class BatchClassDimBase : IDimension
	{
    	private string _batchClass;
    	private string _batchClassDescr;
    	private DateTime _dtLastChange;
    	private int _etlJobKey;
    	private int _productKey;

    	public BatchClassDimBase ( )
		{
    		// -1 is the value GetKey treats as no cached key, so it falls through to the registry
    		// lookup.
    		Key = -1;
    		IsKeySpecified = false;
    		// Each property setter raises its flag, so every flag must be reset after the
    		// assignment that precedes it; otherwise the defaults would count as specified in
    		// updates.
    		BatchClass = "Not set";
    		IsBatchClassSpecified = false;
    		BatchClassDescr = null;
    		IsBatchClassDescrSpecified = false;
    		// GetInsertParameters ignores the flags, so this default date is written on insert
    		// whenever DtLastChange is never assigned.
    		DtLastChange = new DateTime ( 1753 , 1 , 1 , 0 , 0 , 0 );
    		IsDtLastChangeSpecified = false;
    		EtlJobKey = -1;
    		IsEtlJobKeySpecified = false;
    		ProductKey = -1;
    		IsProductKeySpecified = false;
            }

    	/// <summary>
    	/// Key is set only through SetKeyValue, which also raises IsKeySpecified.
    	/// </summary>
    	private int Key { get; set; }

    	public bool IsKeySpecified { get; set; }

    	public bool IsBatchClassSpecified { get; set; }

    	/// <summary>
    	/// Assigning any value, including null or the current value, marks the column as specified
    	/// for updates and row mapping.
    	/// </summary>
    	public string BatchClass
    	{
    		get { return _batchClass; }
    		set
    		{
    			_batchClass = value;
                IsBatchClassSpecified = true;
            }
    	}

    	public bool IsBatchClassDescrSpecified { get; set; }

    	public string BatchClassDescr
    	{
    		get { return _batchClassDescr; }
    		set
    		{
    			_batchClassDescr = value;
                IsBatchClassDescrSpecified = true;
            }
    	}

    	public bool IsDtLastChangeSpecified { get; set; }

    	public DateTime DtLastChange
    	{
    		get { return _dtLastChange; }
    		set
    		{
    			_dtLastChange = value;
                IsDtLastChangeSpecified = true;
            }
    	}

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


        ///<summary>
        /// Sets the primary key.
        ///</summary>
        public void SetKeyValue(int key)
		{
			Key = key;
            IsKeySpecified = true;
        }


		/// <summary>
		///  Return name column value.
		/// </summary>
		public string GetNameColumnValue()
		{
			return BatchClass;
		}

		        /// <summary>
        ///  Set name column value.
        /// </summary>
        public void SetNameColumnValue(string s)
		{
			BatchClass = s;
		}

        /// <summary>
        /// Gets the name column.
        /// </summary>
        public string GetNameColumnName()
		{
			return "batch_class";
		}
		
		/// <summary>
		/// Returns the key column name.
		/// </summary>
		public string GetKeyColumnName()
        {
            return "batch_class_key";
        }

        /// <summary>
        /// Returns the table name.
        /// </summary>
        public string GetTableName()
        {
            return "batch_class_dim";
        }

        /// <summary>
        /// The key column is left out of the insert. The placeholders come from paramList in its
        /// order, which must match this column list; GetInsertParameters builds it in that order.
        /// </summary>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            string sql = "insert into batch_class_dim (batch_class, batch_class_descr, dt_last_change, etl_job_key, product_key) values (" +
                provider.GetInsertParameterVarsString(paramList) + ") ";
            return sql;
        }
        
        /// <summary>
        /// All five columns are sent whatever their flags, so unset ones carry constructor defaults
        /// such as -1 for ProductKey and EtlJobKey.
        /// </summary>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
			return new List<IDataParameter>() 
            { 
				provider.CreateParameter("batch_class", BatchClass),
				provider.CreateParameter("batch_class_descr", BatchClassDescr),
				provider.CreateParameter("dt_last_change", DtLastChange),
				provider.CreateParameter("etl_job_key", EtlJobKey),
				provider.CreateParameter("product_key", ProductKey),
} .ToArray();
        }
        
        /// <summary>
        /// Only flagged columns are included, and the key is added last. With nothing flagged, the
        /// result is empty.
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            List<IDataParameter> paramList = new List<IDataParameter>();
            if (IsBatchClassSpecified) {paramList.Add(provider.CreateParameter("batch_class", BatchClass));}
   			if (IsBatchClassDescrSpecified) {paramList.Add(provider.CreateParameter("batch_class_descr", BatchClassDescr));}
   			if (IsDtLastChangeSpecified) {paramList.Add(provider.CreateParameter("dt_last_change", DtLastChange));}
   			if (IsEtlJobKeySpecified) {paramList.Add(provider.CreateParameter("etl_job_key", EtlJobKey));}
   			if (IsProductKeySpecified) {paramList.Add(provider.CreateParameter("product_key", ProductKey));}
   			if (IsKeySpecified) {paramList.Add(provider.CreateParameter("batch_class_key", Key));}
return paramList.ToArray();
        }


        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            StringBuilder setClause = new StringBuilder(string.Format("update {0} set ",GetTableName()));
            // If paramList holds no batch_class_key parameter, this clause stays in place and the
            // update matches no rows.
            string whereClause = string.Format(" where 1 = 2 ");
            foreach (IDataParameter param in paramList)
            {
                // Look for the table pk to construct the where clause and exclude it from the
                // the set clause (since it never changes).
                if (param.ParameterName != GetKeyColumnName())
                {
                    // Each non-key parameter adds "name = placeholder," with the placeholder
                    // format chosen by the provider.
                    setClause.Append(param.ParameterName +
                        " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    whereClause = string.Format(" where {0} = {1} ", param.ParameterName,
                        provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Removing the last character drops the trailing comma. For example, with batch_class
            // and batch_class_key you get "update batch_class_dim set batch_class = <ph> where
            // batch_class_key = <ph> ".
            return setClause.ToString().Remove(setClause.Length - 1) + whereClause;
        }

        /// <summary>
        /// Return the dimension's key value either by querying the registry service or
        /// returning the key cached with the dimension instance.
        /// </summary>
        public int GetKey()
		{
			// Calling SetKeyValue(-1) leaves this check false, so the registry is consulted as if
			// no key were set.
			if (Key != -1)
			{
				return Key;
			}
			else
			{
				// Look for this value in the registry
				if (DimensionLookupRegistry.BatchClassDimRegistry.ContainsKey(GetNameColumnValue()))
				{
					// Found the dimension Id in the registry.
					return DimensionLookupRegistry.BatchClassDimRegistry[GetNameColumnValue()];
				}
			}
			// -1 means the key is neither cached nor registered.
			return -1;
		}

		/// <summary>
		/// Every column is written regardless of flags, including Key as -1 if it was never set.
		/// The table needs the columns from CreateTableSchema, and the row is already added to it
		/// when returned.
		/// </summary>
		public DataRow MapNewDataRow(DataTable table)
        {
         	DataRow row = table.NewRow();
  			row["batch_class_key"] = Key;
					row["batch_class"] = BatchClass;
					row["batch_class_descr"] = BatchClassDescr;
					row["dt_last_change"] = DtLastChange;
					row["etl_job_key"] = EtlJobKey;
					row["product_key"] = ProductKey;
				table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Only flagged columns are overwritten, so the row keeps its existing values for the rest.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
			if (IsKeySpecified)  { row["batch_class_key"] = Key;}
            if (IsBatchClassSpecified)  { row["batch_class"] = BatchClass;}
   			if (IsBatchClassDescrSpecified)  { row["batch_class_descr"] = BatchClassDescr;}
   			if (IsDtLastChangeSpecified)  { row["dt_last_change"] = DtLastChange;}
   			if (IsEtlJobKeySpecified)  { row["etl_job_key"] = EtlJobKey;}
   			if (IsProductKeySpecified)  { row["product_key"] = ProductKey;}
        }
        /// <summary>
        /// Creates a datatable with the same schema as the table that this dimension represents.
        /// </summary>
        public DataTable CreateTableSchema()
		{
			DataTable table = new DataTable(GetTableName());
			return CreateTableSchema(table);
		}
    	/// <summary>
    	/// The given table is renamed and extended. Adding these columns fails if the table already
    	/// has a column with one of these names.
    	/// </summary>
    	public DataTable CreateTableSchema(DataTable rv)
    	{
			rv.TableName = GetTableName();
			rv.Columns.Add("batch_class_key", typeof(int));
			rv.Columns.Add("batch_class", typeof(string));
			rv.Columns.Add("batch_class_descr", typeof(string));
			rv.Columns.Add("dt_last_change", typeof(DateTime));
			rv.Columns.Add("etl_job_key", typeof(int));
			rv.Columns.Add("product_key", typeof(int));
			return rv;
    	}
        
		/// <summary>
		/// Of these six columns, batch_class_descr is the only one that accepts DBNull; the others
		/// reject null values on rows added to this table.
		/// </summary>
		public DataTable CreateTableSchemaWithConstraints()
		{
			DataTable table = new DataTable(GetTableName());
			DataColumn batchClassKey = table.Columns.Add("batch_class_key", typeof(int));
			batchClassKey.AllowDBNull = false; 
				
			DataColumn batchClass = table.Columns.Add("batch_class", typeof(string));
			batchClass.AllowDBNull = false; 
				
			DataColumn batchClassDescr = table.Columns.Add("batch_class_descr", typeof(string));
			batchClassDescr.AllowDBNull = true; 
				
			DataColumn dtLastChange = table.Columns.Add("dt_last_change", typeof(DateTime));
			dtLastChange.AllowDBNull = false; 
				
			DataColumn etlJobKey = table.Columns.Add("etl_job_key", typeof(int));
			etlJobKey.AllowDBNull = false; 
				
			DataColumn productKey = table.Columns.Add("product_key", typeof(int));
			productKey.AllowDBNull = false; 
				
			return table;
		}
	    
        public IDictionary<string, int> GetRegistry()
        {
            // This is the same registry GetKey reads, so entries added through it change what
            // GetKey returns for every instance.
            return DimensionLookupRegistry.BatchClassDimRegistry;
        }

 	}

  }
