/*
 * Holds one row of the product_dim table and turns it into SQL text, parameters and DataTable rows
 * for the ETL load. Each settable column has a matching Specified flag that its setter raises.
 * Inserts therefore send every column, while updates and row updates touch only the columns
 * assigned since construction. A caller builds an update by first asking for the parameters and
 * then passing that same array to the matching string builder. Key lookups fall back to a static
 * name-to-key registry that every instance reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
	internal class ProductDimBase : IDimension
	{
        #region Attributes, accessors

		/// <summary>
		/// Backing store for ProductKey, which is written to the product_key column. It is separate
		/// from the private Key that GetKey reads.
		/// </summary>
		private int _productKey;

        /// <summary>
        /// Set through SetKeyValue. A value of -1 means no key has been assigned, which sends
        /// GetKey to the registry.
        /// </summary>
        private int Key { get; set; }

		public bool IsKeySpecified { get; set; }

		public bool IsProductKeySpecified { get; set; }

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

		public bool IsProductTextSpecified { get; set; }

		public string ProductText
		{
			get
			{
                return _productText;
			}
			set
			{					
				_productText  = value;
				IsProductTextSpecified = true;
			}
		}

		public bool IsProductDescriptionSpecified { get; set; }

		public string ProductDescription
		{
			get
			{
                return _productDescription;
			}
			set
			{					
				_productDescription  = value;
				IsProductDescriptionSpecified = true;
			}
		}

		private string _productText;
		private string _productDescription;

		#endregion

		public ProductDimBase()
		{
            // Each property setter raises its Specified flag, so every assignment below is
            // followed by clearing that flag. Swapping the order would leave the defaults marked
            // as specified, and updates would then write them.
            Key = -1;
			IsKeySpecified = false;
		    ProductKey = -1;
		    IsProductKeySpecified = false;
		    ProductText = "Not set";
		    IsProductTextSpecified = false;
		    ProductDescription = "Not set";
		    IsProductDescriptionSpecified = false;
		}

        public void SetKeyValue(int key)
        {
            Key = key;
            IsKeySpecified = true;
        }

		#region IDimension Members

        public string GetNameColumnValue()
        {
            return ProductText;
        }

		public string GetKeyColumnName()
		{
			return "product_key";
		}

        public string GetNameColumnName()
        {
            return "product_text";
        }

        public void SetNameColumnValue(string s)
        {
            ProductText = s;
        }

        public string GetTableName()
		{
			return "product_dim";
		}

		public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
		{
            // The column list is fixed, so paramList must carry exactly three parameters in the
            // order product_key, product_text, product_descr. GetInsertParameters produces them in
            // that order.
            return "insert into " + GetTableName() + " (product_key, product_text, product_descr) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
		}	
		
		public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
		{
		    // All three columns are sent regardless of the Specified flags, so unassigned fields
		    // insert their defaults of -1 and "Not set".
		    var rv = new List<IDataParameter>
		        {
		            provider.CreateParameter("product_key", ProductKey),
		            provider.CreateParameter("product_text", ProductText),
		            provider.CreateParameter("product_descr", ProductDescription)
		        };
		    return rv.ToArray();
		}
		
        public int GetKey()
        {
            // An explicit Key wins; otherwise ProductText is looked up in the registry, and -1
            // means neither source knows the key. Example: with Key at -1 and the registry mapping
            // "Widget" to 7, a ProductText of "Widget" returns 7.
            return Key != -1 ? Key : DimensionLookupRegistry.ProductDimRegistry.ContainsKey(GetNameColumnValue()) ? DimensionLookupRegistry.ProductDimRegistry[GetNameColumnValue()] : -1;
        }

		public DataRow MapNewDataRow(DataTable table)
		{
            // The row is added to the table before it is returned. The table must already have the
            // three columns from CreateTableSchema, or the column indexers throw.
            var dr = table.NewRow();
			dr["product_key"]  = ProductKey;
			dr["product_text"]  = ProductText;
			dr["product_descr"]  = ProductDescription;
            table.Rows.Add(dr);
			return dr;
		}

        public void MapUpdateDataRow(DataRow row)
        {
			// Only columns assigned since construction overwrite the row; the others keep their
			// current values.
			if (IsProductKeySpecified)
			{
                row["product_key"] = ProductKey;
			}

			if (IsProductTextSpecified)
			{
                row["product_text"] = ProductText;
			}

			if (IsProductDescriptionSpecified)
			{
                row["product_descr"] = ProductDescription;
			}
        }

        public DataTable CreateTableSchema()
        {
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }
        
        /// <summary>
        /// Renames the supplied table and appends the three columns. A table that already has any
        /// of these column names throws on Add.
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            rv.TableName = GetTableName();
            rv.Columns.Add("product_key", typeof (Int32));
            rv.Columns.Add("product_text", typeof (String));
            rv.Columns.Add("product_descr", typeof (String));

            return rv;
        }
		
		/// <summary>
		/// Builds the same columns as CreateTableSchema, but each one rejects DBNull when rows are
		/// added or edited in the DataTable.
		/// </summary>
		public DataTable CreateTableSchemaWithConstraints()
		{
            var rv = new DataTable(GetTableName());

            DataColumn dimensionKey = rv.Columns.Add("product_key", typeof(Int32));
			dimensionKey.AllowDBNull = false;
            DataColumn productText = rv.Columns.Add("product_text", typeof(String));
            productText.AllowDBNull = false;
            DataColumn creator = rv.Columns.Add("product_descr", typeof(String));
            creator.AllowDBNull = false;           

            return rv;
		}

		public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
		{
            var rv = new List<IDataParameter>();

			// The key parameter is added last under the key column name. GetUpdateString
			// recognises it by that name and turns it into the where clause.
			if (IsProductTextSpecified)
			{
				rv.Add(provider.CreateParameter("product_text", ProductText));	
			}

			if (IsProductDescriptionSpecified)
			{
				rv.Add(provider.CreateParameter("product_descr", ProductDescription));	
			}

			if (IsProductKeySpecified)
			{
				rv.Add(provider.CreateParameter("product_key", ProductKey));	
			}

			return rv.ToArray();
        }
		
		public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
		{
            var sb = new StringBuilder(string.Format("update {0} set ", GetTableName()));
            // If the list holds no key parameter, the statement keeps this condition, which never
            // holds, so it matches no rows.
            string where = string.Format(" where 1 = 2 ");
            foreach (IDataParameter param in paramList)
            {
                if (param.ParameterName != GetKeyColumnName())
                {
                    // Every non-key parameter becomes an assignment with a trailing comma, and the
                    // final Remove drops the last one.
                    sb.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    where = string.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Example: the parameters product_text, product_descr and product_key give "update
            // product_dim set product_text = {p1},product_descr = {p2} where product_key = {p3} ",
            // where each {p} is the provider's placeholder.
            string rv = sb.ToString().Remove(sb.Length - 1) + where;
		    return rv;
		}
		#endregion

        public IDictionary<string, int> GetRegistry()
        {
            // Returns the same registry that GetKey consults.
            return DimensionLookupRegistry.ProductDimRegistry;
        }
	}
}
