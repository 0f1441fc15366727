/*
 * Holds one ta_categories_dim row and renders it as SQL statements, parameters and DataTable rows.
 * The row is a category id and name with a last-change date and an ETL job key. Setters raise
 * per-field Specified flags, so inserts send every non-key field while updates carry only the
 * assigned ones. CategoryName is the name column and, unlike CategoryId, starts as null; the
 * constrained schema lets that column be DBNull. GetKey falls back to a name-to-key registry when
 * no key has been set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
	internal abstract class TaCategoriesDimBase : IDimension
	{
        #region Attributes, accessors

		private string _categoryId;
		private string _categoryName;
		private DateTime _dtLastChange;
		private int _etlJobKey;

        /// <summary>
        /// Stays -1 until SetKeyValue runs, and GetKey treats -1 as no key.
        /// </summary>
        private int Key { get; set; }

		public bool IsKeySpecified { get; set; }

		public bool IsCategoryIdSpecified { get; set; }

		public string CategoryId
		{
			get
			{
                return _categoryId;
			}
			set
			{					
				_categoryId  = value;
				IsCategoryIdSpecified = true;
			}
		}

		public bool IsCategoryNameSpecified { get; set; }

		public string CategoryName
		{
			get
			{
                return _categoryName;
			}
			set
			{					
				_categoryName  = value;
				IsCategoryNameSpecified = true;
			}
		}

		public bool IsDtLastChangeSpecified { get; set; }

		public DateTime DtLastChange
		{
			get
			{
                return _dtLastChange;
			}
			set
			{					
				_dtLastChange  = value;
				IsDtLastChangeSpecified = true;
			}
		}

		public bool IsEtlJobKeySpecified { get; set; }

		public int EtlJobKey
		{
			get
			{
                return _etlJobKey;
			}
			set
			{					
				_etlJobKey  = value;
				IsEtlJobKeySpecified = true;
			}
		}

		#endregion

		public TaCategoriesDimBase()
		{
            // Setter calls flag their fields, so each flag is cleared straight after. CategoryName
            // stays null until it is assigned.
            Key = -1;
			IsKeySpecified = false;
            CategoryId = "Not set";
            IsCategoryIdSpecified = false;
            CategoryName = null; 
			IsCategoryNameSpecified = false;
            DtLastChange = new DateTime(1753, 1, 1); 
			IsDtLastChangeSpecified = false;
            EtlJobKey = -1;
			IsEtlJobKeySpecified = false;
		}

        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

        #region IDimension Members

        public string GetNameColumnValue()
        {
            return CategoryName;
        }
        
        public void SetNameColumnValue(string s)
        {
            CategoryName = s;
        }

        public string GetNameColumnName()
        {
            return "category_name";
        }
        

        public string GetKeyColumnName()
		{
			return "category_key";
		}

        public string GetTableName()
		{
			return "ta_categories_dim";
		}

        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
		{
            // category_key is not inserted. paramList must follow this four-column order, as
            // GetInsertParameters produces it.
            return "insert into " + GetTableName() + " (category_id, category_name, dt_last_change, etl_job_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
		}	
		
		public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
		    // Every field is sent whether assigned or not, including a CategoryName that is still
		    // null.
		    var rv = new List<IDataParameter>
		        {
		            provider.CreateParameter("category_id", CategoryId),
		            provider.CreateParameter("category_name", CategoryName),
		            provider.CreateParameter("dt_last_change", DtLastChange),
		            provider.CreateParameter("etl_job_key", EtlJobKey)
		        };
		    return rv.ToArray();
		}

		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
		{
		    var rv = new List<IDataParameter>();
			
			if (IsCategoryIdSpecified)
			{
			    rv.Add(provider.CreateParameter("category_id", CategoryId));
			}
			
			if (IsCategoryNameSpecified)
			{
			    rv.Add(provider.CreateParameter("category_name", CategoryName));
			}
			
			if (IsDtLastChangeSpecified)
			{
			    rv.Add(provider.CreateParameter("dt_last_change", DtLastChange));
			}
			
			if (IsEtlJobKeySpecified)
			{
			    rv.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
			}
			
			// category_key comes last, and only after SetKeyValue. GetUpdateString makes it the
			// where clause; otherwise the update matches no row.
			if (IsKeySpecified)
			{
			    rv.Add(provider.CreateParameter("category_key", Key));
			}

			return rv.ToArray();
        }
		
		
		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
		{
            var sb = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            string where = string.Format(" where 1 = 2 ");
            foreach (IDataParameter param in paramList)
            {
                // Non-key parameters become comma-terminated assignments. The key, found by name
                // anywhere in the list, replaces the where 1 = 2 default.
                if (param.ParameterName != GetKeyColumnName())
                {
                    sb.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    where = string.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Example: category_name and category_key give "update ta_categories_dim set
            // category_name = {p1} where category_key = {p2} " after Remove drops the final comma.
            string rv = sb.ToString().Remove(sb.Length - 1) + where;
        	    return rv;
        	}

        /// <summary>
        /// Example: a Key of 5 returns 5 whatever the name is. With Key at -1 and the registry
        /// mapping the current CategoryName to 9, it returns 9.
        /// </summary>
        public int GetKey()
        {
            // While the key is unset, this relies on CategoryName. With the default null name,
            // it returns -1.
            return Key != -1 ? Key : GetNameColumnValue() != null && DimensionLookupRegistry.TaCategoriesDimRegistry.ContainsKey(GetNameColumnValue()) ? DimensionLookupRegistry.TaCategoriesDimRegistry[GetNameColumnValue()] : -1;
        }

		public DataRow MapNewDataRow(DataTable table)
		{
            var dr = table.NewRow();
			// Writes every field, assigned or not, so an untouched instance gives category_key -1
			// and the null name. The table needs the columns from CreateTableSchema.
			dr["category_key"]  = Key;
			dr["category_id"]  = CategoryId;
			dr["category_name"]  = CategoryName;
			dr["dt_last_change"]  = DtLastChange;
			dr["etl_job_key"]  = EtlJobKey;
            table.Rows.Add(dr);
			return dr;
		}

        public void MapUpdateDataRow(DataRow row)
        {
			// Only fields assigned since construction, or the key set by SetKeyValue, overwrite
			// the row.
			if (IsKeySpecified)
			{
                row["category_key"] = Key;
			}

			if (IsCategoryIdSpecified)
			{
                row["category_id"] = CategoryId;
			}

			if (IsCategoryNameSpecified)
			{
                row["category_name"] = CategoryName;
			}

			if (IsDtLastChangeSpecified)
			{
                row["dt_last_change"] = DtLastChange;
			}

			if (IsEtlJobKeySpecified)
			{
                row["etl_job_key"] = EtlJobKey;
			}
        }

        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }
        
        /// <summary>
        /// Renames the given table and appends five columns. A table that already holds one of
        /// these names throws on Add.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("category_key", typeof (Int32));
            rv.Columns.Add("category_id", typeof (String));
            rv.Columns.Add("category_name", typeof (String));
            rv.Columns.Add("dt_last_change", typeof (DateTime));
            rv.Columns.Add("etl_job_key", typeof (Int32));
			
            return rv;
        }
		
		/// <summary>
		/// category_name alone accepts DBNull; every other column must have a value in the
		/// DataTable.
		/// </summary>
		public DataTable CreateTableSchemaWithConstraints()
		{
            var rv = new DataTable(GetTableName());

            DataColumn dimensionKey = rv.Columns.Add("category_key", typeof(Int32));
			dimensionKey.AllowDBNull = false;
            DataColumn categoryId = rv.Columns.Add("category_id", typeof(String));
            categoryId.AllowDBNull = false;
            DataColumn categoryName = rv.Columns.Add("category_name", typeof(String));
			categoryName.AllowDBNull = true;
            DataColumn dtLastChange = rv.Columns.Add("dt_last_change", typeof(DateTime));
            dtLastChange.AllowDBNull = false;
            DataColumn etlJobKey = rv.Columns.Add("etl_job_key", typeof(Int32));
            etlJobKey.AllowDBNull = false;           

            return rv;
		}
		#endregion
		
        public IDictionary<string, int> GetRegistry()
        {
            // Returns the registry that GetKey consults.
            return DimensionLookupRegistry.TaCategoriesDimRegistry;
        }
	}
}
