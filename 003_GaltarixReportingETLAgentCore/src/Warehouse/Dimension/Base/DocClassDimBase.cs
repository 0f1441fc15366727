/*
 * Holds one row of the doc_class_dim dimension table. It turns that row into provider-built SQL
 * parameters, insert and update statements, and DataTable rows and schemas. Each column sits
 * behind a setter that also raises its Is...Specified flag, and only flagged columns reach an
 * update or MapUpdateDataRow. DocClass serves as the name column, so when no key was supplied
 * through SetKeyValue, GetKey can fall back to looking up the doc class text in the shared
 * registry. The key itself is left out of inserts and appears in SQL only in the update's where
 * clause.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    internal abstract class DocClassDimBase : IDimension
    {
        /// <summary>
        /// Backing fields for the column properties; assigning them directly would skip the
        /// Specified flags that the update paths depend on.
        /// </summary>
        private string _docClass;
        private int _etlJobKey;
        private int _productKey;

        /// <summary>
        /// Assigns defaults through the setters, then clears every flag, so a new instance reports
        /// nothing as specified. Its DocClass of "Not set" is still what GetKey would look up.
        /// </summary>
        public DocClassDimBase()
        {
            Key = -1;
            IsKeySpecified = false;
            DocClass = "Not set";
            IsDocClassSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
            ProductKey = -1;
            IsProductKeySpecified = false;
        }

        /// <summary>
        /// Private surrogate key, -1 until SetKeyValue is called; GetKey, the update where clause
        /// and the DataRow methods read it.
        /// </summary>
        int Key { get; set; }

        public bool IsKeySpecified
        {
            get;
            set;
        }

        public bool IsDocClassSpecified
        {
            get;
            set;
        }
        
        /// <summary>
        /// Assigning DocClass, directly or through SetNameColumnValue, flags it for updates and
        /// changes the text GetKey looks up.
        /// </summary>
        public string DocClass 
        {
            get { return _docClass; }
            set { _docClass = value; IsDocClassSpecified = true; }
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

        public bool IsProductKeySpecified
        {
            get;
            set;
        }
        
        public int ProductKey 
        {
            get { return _productKey; }
            set { _productKey = value; IsProductKeySpecified = true; }
        }


        /// <summary>
        /// Set the key value.
        /// </summary>
        /// <param name="key">the key</param>
        public void SetKeyValue(int key)
        {
            // Raising the flag is what makes GetUpdateParameters append the key and
            // MapUpdateDataRow copy it.
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// Gets the unique value of name column
        /// </summary>
        /// <returns></returns>
        public string GetNameColumnValue()
        {
            // The returned text is the lookup key into DocClassDimRegistry when GetKey has no
            // stored key.
            return DocClass; 	}

        /// <summary>
        /// Sets the unique value of name column
        /// </summary>
        public void SetNameColumnValue(string s)
        {
            // Goes through the DocClass setter, so it also marks the column as specified.
            DocClass = s; 	}


        /// <summary>
        /// Gets the name of name column
        /// </summary>
        /// <returns></returns>
        public string GetNameColumnName()
        {
            return "doc_class"; 	}

        public string GetKeyColumnName()
        {
            // GetUpdateString compares parameter names against this value, so it must match the
            // name used in GetUpdateParameters.
            return "doc_class_key"; 	}

        public string GetTableName()
        {
            return "doc_class_dim"; 	}

        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // The key column is absent here, and the provider's value placeholders must match
            // GetInsertParameters in count and order.
            return "insert into doc_class_dim (doc_class, etl_job_key, product_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
        }

        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            // Always three parameters in insert-column order, carrying the current values whether
            // flagged or not.
            return new List<IDataParameter>
            {
                provider.CreateParameter("doc_class", DocClass),  
                provider.CreateParameter("etl_job_key", EtlJobKey),  
                provider.CreateParameter("product_key", ProductKey)  
            }.ToArray();

        }

        /// <summary>
        /// Collects flagged columns in schema order, then the key last if SetKeyValue was called.
        /// For example, SetNameColumnValue("A") plus SetKeyValue(4) gives [doc_class,
        /// doc_class_key].
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
               List<IDataParameter> list = new List<IDataParameter>();

               if (IsDocClassSpecified)
               {
                   list.Add(provider.CreateParameter("doc_class", DocClass));
               }
                  

               if (IsEtlJobKeySpecified)
               {
                   list.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
               }
                  

               if (IsProductKeySpecified)
               {
                   list.Add(provider.CreateParameter("product_key", ProductKey));
               }
                  

            //key goes into where
            if (IsKeySpecified)
            {
                list.Add(provider.CreateParameter("doc_class_key", Key));
            }

            return list.ToArray();
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            System.Text.StringBuilder sqlStmt = new System.Text.StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Stays in place when no doc_class_key parameter is present, so the update then
            // matches no rows.
            string whereStmt = string.Format(" where 1 = 2 ");
            foreach (IDataParameter param in paramList)
            {
                if (param.ParameterName != GetKeyColumnName())
                {
                    sqlStmt.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    whereStmt = string.Format(" where {0} = {1} ", param.ParameterName, provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }
            // Drops the trailing comma. For [doc_class, doc_class_key] the result is "update
            // doc_class_dim set doc_class = P where doc_class_key = P ", with P standing for the
            // provider's placeholder.
            return sqlStmt.ToString().Remove(sqlStmt.Length - 1) + whereStmt;
        }

        /// <summary>
        /// Uses the stored key unless it is -1, even if IsKeySpecified is set. Otherwise it looks
        /// up DocClass in the registry, returning -1 when the text is absent. For example, with Key
        /// -1 and the registry mapping "A" to 9, an instance whose DocClass is "A" returns 9.
        /// </summary>
        public int GetKey()
        {
            //if the SetKeyValue was called, our key would not be -1
            if (Key != -1)
            {
                return Key;
            }
            //Oh boy, someone never supplied the key, let's try to look it up in the registry
            if (DimensionLookupRegistry.DocClassDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.DocClassDimRegistry[GetNameColumnValue()];
            }

            //we tried, but failed, return -1;
            return -1;
        }


        /// <summary>
        /// Writes every column, including Key even while it is -1, and adds the row to the table,
        /// which must already have these columns.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow row = table.NewRow();
            row["doc_class_key"] = Key;
            row["doc_class"] = DocClass;
            row["etl_job_key"] = EtlJobKey;
            row["product_key"] = ProductKey;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Copies only flagged columns onto an existing row; the key is written only after
        /// SetKeyValue.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            
            if (IsKeySpecified)
            {
                row["doc_class_key"] = Key;
            }

            if (IsDocClassSpecified)
            {
                row["doc_class"] = DocClass;
            }

            if (IsEtlJobKeySpecified)
            {
                row["etl_job_key"] = EtlJobKey;
            }

            if (IsProductKeySpecified)
            {
                row["product_key"] = ProductKey;
            }

        }


        public DataTable CreateTableSchema()
        {
            // Creates a table already named doc_class_dim and lets the overload add the columns.
            DataTable dataTable = new DataTable(GetTableName());
            return CreateTableSchema(dataTable);
        }


        /// <summary>
        /// Used to create schema portion of the dataset
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // Renames the passed table and appends the four columns. If the table already has one
            // of these column names, Columns.Add throws DuplicateNameException.
            rv.TableName = GetTableName();
            rv.Columns.Add("doc_class_key", typeof(System.Int32));
            rv.Columns.Add("doc_class", typeof(System.String));
            rv.Columns.Add("etl_job_key", typeof(System.Int32));
            rv.Columns.Add("product_key", typeof(System.Int32));
            return rv;

        }

        /// <summary>
        /// Used to create schema portion of the dataset
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            // Same four columns as CreateTableSchema, each rejecting DBNull, so a row with a null
            // DocClass would be refused when added.
            DataTable dataTable = new DataTable(GetTableName());
            DataColumn column;
            column = dataTable.Columns.Add("doc_class_key", typeof(System.Int32));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("doc_class", typeof(System.String));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("etl_job_key", typeof(System.Int32));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("product_key", typeof(System.Int32));
            column.AllowDBNull = false;
            return dataTable;
        }

        /// <summary>
        /// Gets the appropriate cached registry from DimensionLookupRegistry
        /// </summary>
        /// <returns>Appropriate IDictionary</returns>
        public IDictionary<string,int> GetRegistry()
        {
            // Shared name-to-key dictionary, the same one GetKey consults by DocClass.
            return DimensionLookupRegistry.DocClassDimRegistry;
        }


    }
}
