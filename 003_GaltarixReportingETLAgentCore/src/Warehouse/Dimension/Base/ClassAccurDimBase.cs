/*
 * Holds one row of the class_accur_dim dimension table. Through the IDimension methods it turns
 * that row into provider-built SQL parameters, insert and update statements, and DataTable rows
 * and schemas. Each column value sits behind a property whose setter also raises a matching
 * Is...Specified flag, and the update paths (GetUpdateParameters, MapUpdateDataRow) emit only the
 * flagged columns. The surrogate key is kept apart from the columns: SetKeyValue stores it,
 * GetUpdateParameters appends it last, and GetUpdateString turns it into the where clause. This
 * table has no name column, so the three name-column members throw NotSupportedException.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    internal abstract partial class ClassAccurDimBase : IDimension
    {
        /// <summary>
        /// Backing fields for the column properties; assigning them directly would skip the
        /// Specified flags that the update paths depend on.
        /// </summary>
        private bool _isConf;
        private bool _isCorr;
        private bool _isReviewed;
        private int _etlJobKey;

        /// <summary>
        /// Assigns the defaults through the property setters, which flag each column as specified,
        /// and then clears every flag. A new instance therefore reports nothing as specified, and
        /// an update built from it sets no columns.
        /// </summary>
        public ClassAccurDimBase()
        {
            Key = -1;
            IsKeySpecified = false;
            IsConf = false;
            IsIsConfSpecified = false;
            IsCorr = false;
            IsIsCorrSpecified = false;
            IsReviewed = false;
            IsIsReviewedSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
        }

        /// <summary>
        /// Private surrogate key, -1 until SetKeyValue is called. It is not one of the insert
        /// columns; in SQL it appears only as the where-clause parameter of an update.
        /// </summary>
        int Key { get; set; }

        public bool IsKeySpecified
        {
            get;
            set;
        }

        public bool IsIsConfSpecified
        {
            get;
            set;
        }
        
        /// <summary>
        /// Assigning any column property, even to its current value, marks that column as
        /// specified, so it is included in updates and in MapUpdateDataRow.
        /// </summary>
        public bool IsConf 
        {
            get { return _isConf; }
            set { _isConf = value; IsIsConfSpecified = true; }
        }

        public bool IsIsCorrSpecified
        {
            get;
            set;
        }
        
        public bool IsCorr 
        {
            get { return _isCorr; }
            set { _isCorr = value; IsIsCorrSpecified = true; }
        }

        public bool IsIsReviewedSpecified
        {
            get;
            set;
        }
        
        public bool IsReviewed 
        {
            get { return _isReviewed; }
            set { _isReviewed = value; IsIsReviewedSpecified = true; }
        }

        public bool IsEtlJobKeySpecified
        {
            get;
            set;
        }
        
        public int EtlJobKey 
        {
            get { return _etlJobKey; }
            set { _etlJobKey = value; IsEtlJobKeySpecified = true; }
        }


        /// <summary>
        /// Set the key value.
        /// </summary>
        /// <param name="key">the key</param>
        public void SetKeyValue(int key)
        {
            // Raising the flag is what makes GetUpdateParameters add the key as the where-clause
            // parameter and MapUpdateDataRow copy it.
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// Not supported: the accuracy dimension has no name column.
        /// </summary>
        public string GetNameColumnValue()
        {
            // GetKey's registry fallback calls this, so it is reached whenever Key is still -1.
            throw new NotSupportedException();
        }

        public void SetNameColumnValue(string s)
        {
            throw new NotSupportedException();
        }

        public string GetNameColumnName()
        {
            throw new NotSupportedException();
        }

        public string GetKeyColumnName()
        {
            // GetUpdateString compares parameter names against this value to pick the where-clause
            // parameter, so it must match the name used in GetUpdateParameters.
            return "class_accur_key"; 	}

        public string GetTableName()
        {
            return "class_accur_dim"; 	}

        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The key column is absent from the column list, and the provider's value placeholders
            // must match GetInsertParameters in count and order.
            return "insert into class_accur_dim (is_conf, is_corr, is_reviewed, etl_job_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
        }

        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            // Always four parameters in insert-column order, carrying the current values whether
            // or not each column was flagged.
            return new List<IDataParameter>
            {
                provider.CreateParameter("is_conf", IsConf),  
                provider.CreateParameter("is_corr", IsCorr),  
                provider.CreateParameter("is_reviewed", IsReviewed),  
                provider.CreateParameter("etl_job_key", EtlJobKey)  
            }.ToArray();

        }

        /// <summary>
        /// Collects only the flagged columns in schema order, then the key last if SetKeyValue was
        /// called. For example, setting IsConf = true and calling SetKeyValue(7) gives [is_conf,
        /// class_accur_key].
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
               List<IDataParameter> list = new List<IDataParameter>();

               if (IsIsConfSpecified)
               {
                   list.Add(provider.CreateParameter("is_conf", IsConf));
               }
                  

               if (IsIsCorrSpecified)
               {
                   list.Add(provider.CreateParameter("is_corr", IsCorr));
               }
                  

               if (IsIsReviewedSpecified)
               {
                   list.Add(provider.CreateParameter("is_reviewed", IsReviewed));
               }
                  

               if (IsEtlJobKeySpecified)
               {
                   list.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
               }
                  

            //key goes into where
            if (IsKeySpecified)
            {
                list.Add(provider.CreateParameter("class_accur_key", Key));
            }

            return list.ToArray();
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            System.Text.StringBuilder sqlStmt = new System.Text.StringBuilder(string.Format("update {0} set ", GetTableName()));
            // This default filter matches no rows, so a parameter list without class_accur_key
            // yields an update that changes nothing rather than every row.
            string whereStmt = string.Format(" where 1 = 2 ");
            foreach (IDataParameter param in paramList)
            {
                if (param.ParameterName != GetKeyColumnName())
                {
                    // Each non-key parameter becomes "name = placeholder," and the placeholder
                    // text comes from the provider.
                    sqlStmt.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    whereStmt = string.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Drops the trailing comma. For [is_conf, class_accur_key] the result is "update
            // class_accur_dim set is_conf = P where class_accur_key = P ", with P standing for the
            // provider's placeholder.
            return sqlStmt.ToString().Remove(sqlStmt.Length - 1) + whereStmt;
        }

        /// <summary>
        /// Tests the value, not IsKeySpecified, so SetKeyValue(-1) still counts as unset. When Key
        /// is -1, the registry test calls GetNameColumnValue, which throws NotSupportedException in
        /// this class, so with no key the method ends in that exception.
        /// </summary>
        public int GetKey()
        {
            //if the SetKeyValue was called, our key would not be -1
            if (Key != -1)
            {
                return Key;
            }
            //Oh boy, someone never supplied the key, let's try to look it up in the registry
            if (DimensionLookupRegistry.ClassAccurDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.ClassAccurDimRegistry[GetNameColumnValue()];
            }

            //we tried, but failed, return -1;
            return -1;
        }


        /// <summary>
        /// Writes every column, including Key even while it is -1, and adds the row to the table.
        /// The table needs the columns created by CreateTableSchema or
        /// CreateTableSchemaWithConstraints.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow row = table.NewRow();
            row["class_accur_key"] = Key;
            row["is_conf"] = IsConf;
            row["is_corr"] = IsCorr;
            row["is_reviewed"] = IsReviewed;
            row["etl_job_key"] = EtlJobKey;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Copies only flagged columns onto an existing row and leaves the others untouched; the
        /// key is written only after SetKeyValue.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            
            if (IsKeySpecified)
            {
                row["class_accur_key"] = Key;
            }

            if (IsIsConfSpecified)
            {
                row["is_conf"] = IsConf;
            }

            if (IsIsCorrSpecified)
            {
                row["is_corr"] = IsCorr;
            }

            if (IsIsReviewedSpecified)
            {
                row["is_reviewed"] = IsReviewed;
            }

            if (IsEtlJobKeySpecified)
            {
                row["etl_job_key"] = EtlJobKey;
            }

        }


        public DataTable CreateTableSchema()
        {
            DataTable dataTable = new DataTable(GetTableName());
            // Creates a table already named class_accur_dim and lets the overload add the columns.
            return CreateTableSchema(dataTable);
        }


        /// <summary>
        /// Used to create schema portion of the dataset
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // Renames the passed table and appends the five columns. If the table already has any
            // of these column names, Columns.Add throws DuplicateNameException.
            rv.TableName = GetTableName();
            rv.Columns.Add("class_accur_key", typeof(System.Int32));
            rv.Columns.Add("is_conf", typeof(System.Boolean));
            rv.Columns.Add("is_corr", typeof(System.Boolean));
            rv.Columns.Add("is_reviewed", typeof(System.Boolean));
            rv.Columns.Add("etl_job_key", typeof(System.Int32));
            return rv;

        }

        /// <summary>
        /// Used to create schema portion of the dataset
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            // Same five columns as CreateTableSchema, but each one rejects DBNull, so a row
            // missing any value is refused when added. MapNewDataRow fills every column.
            DataTable dataTable = new DataTable(GetTableName());
            DataColumn column;
            column = dataTable.Columns.Add("class_accur_key", typeof(System.Int32));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("is_conf", typeof(System.Boolean));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("is_corr", typeof(System.Boolean));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("is_reviewed", typeof(System.Boolean));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("etl_job_key", typeof(System.Int32));
            column.AllowDBNull = false;
            return dataTable;
        }

        /// <summary>
        /// Gets the appropriate cached registry from DimensionLookupRegistry
        /// </summary>
        /// <returns>Appropriate IDictionary</returns>
        public IDictionary<string,int> GetRegistry()
        {
            // Shared name-to-key dictionary for this dimension, the same one GetKey consults.
            return DimensionLookupRegistry.ClassAccurDimRegistry;
        }


    }
}
