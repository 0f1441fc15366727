/*
 * Holds one row of the date_dim dimension table. It turns that row into provider-built SQL
 * parameters, insert and update statements, and DataTable rows and schemas. Each column sits
 * behind a setter that also raises its Is...Specified flag, and only flagged columns reach an
 * update or MapUpdateDataRow. The DateKey column is both inserted and, because its name equals
 * GetKeyColumnName, used as the update's where clause. The private Key set by SetKeyValue is read
 * only by GetKey and never reaches SQL or rows. This table has no name column, so the name-column
 * members throw NotSupportedException.
 */
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    internal abstract partial class DateDimBase : IDimension
    {
        /// <summary>
        /// Backing fields for the column properties; assigning them directly would skip the
        /// Specified flags that updates depend on.
        /// </summary>
        private int _dateKey;
        private System.DateTime _fullDate;
        private int _calendarYear;
        private int _monthNumberOfYear;
        private string _ym;
        private int _dayNumberOfMonth;
        private int _etlJobKey;

        /// <summary>
        /// Assigns defaults through the setters (a fixed default date, zeros, "Not set" and -1),
        /// then clears each flag, so a new instance reports nothing as specified. Key has no
        /// setter-driven flag, and IsKeySpecified keeps its default false.
        /// </summary>
        public DateDimBase()
        {
            DateKey = -1;
            IsDateKeySpecified = false;
            FullDate = new DateTime(1753, 1, 1, 0, 0, 0);
            IsFullDateSpecified = false;
            CalendarYear = 0;
            IsCalendarYearSpecified = false;
            MonthNumberOfYear = 0;
            IsMonthNumberOfYearSpecified = false;
            Ym = "Not set";
            IsYmSpecified = false;
            DayNumberOfMonth = 0;
            IsDayNumberOfMonthSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
            Key = -1;
        }

        /// <summary>
        /// Separate from DateKey: only GetKey reads it, while inserts, updates and DataRows all use
        /// DateKey.
        /// </summary>
        int Key { get; set; }

        public bool IsKeySpecified
        {
            get;
            set;
        }

        public bool IsDateKeySpecified
        {
            get;
            set;
        }
        
        /// <summary>
        /// Assigning DateKey flags it. Because date_key is also the key column name,
        /// GetUpdateString turns its parameter into the where clause instead of a set clause.
        /// </summary>
        public int DateKey 
        {
            get { return _dateKey; }
            set { _dateKey = value; IsDateKeySpecified = true; }
        }

        public bool IsFullDateSpecified
        {
            get;
            set;
        }
        
        /// <summary>
        /// Inserts and new rows ignore the flags, so if FullDate is never assigned they carry the
        /// constructor's default date.
        /// </summary>
        public System.DateTime FullDate 
        {
            get { return _fullDate; }
            set { _fullDate = value; IsFullDateSpecified = true; }
        }

        public bool IsCalendarYearSpecified
        {
            get;
            set;
        }
        
        /// <summary>
        /// Stored exactly as given; nothing here derives it from FullDate or checks it against
        /// FullDate.
        /// </summary>
        public int CalendarYear 
        {
            get { return _calendarYear; }
            set { _calendarYear = value; IsCalendarYearSpecified = true; }
        }

        public bool IsMonthNumberOfYearSpecified
        {
            get;
            set;
        }
        
        public int MonthNumberOfYear 
        {
            get { return _monthNumberOfYear; }
            set { _monthNumberOfYear = value; IsMonthNumberOfYearSpecified = true; }
        }

        public bool IsYmSpecified
        {
            get;
            set;
        }
        
        /// <summary>
        /// Free text column. The "Not set" default is what inserts and new rows carry when Ym is
        /// never assigned.
        /// </summary>
        public string Ym 
        {
            get { return _ym; }
            set { _ym = value; IsYmSpecified = true; }
        }

        public bool IsDayNumberOfMonthSpecified
        {
            get;
            set;
        }
        
        public int DayNumberOfMonth 
        {
            get { return _dayNumberOfMonth; }
            set { _dayNumberOfMonth = value; IsDayNumberOfMonthSpecified = true; }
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
            // Affects only GetKey; no update parameter or row column is built from Key.
            Key = key;
            IsKeySpecified = true;
        }

        /// <summary>
        /// Not supported: the date dimension has no name column.
        /// </summary>
        public string GetNameColumnValue()
        {
            // GetKey's registry fallback calls this, so it is reached whenever Key is -1.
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
            // Equals the name of the DateKey parameter, which is how GetUpdateString recognises
            // the where-clause parameter.
            return "date_key"; 	}

        public string GetTableName()
        {
            return "date_dim"; 	}

        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // Here date_key is a plain insert column, and the provider's value placeholders must
            // follow GetInsertParameters' seven-parameter order.
            return "insert into date_dim (date_key, full_date, calendar_year, month_number_of_year, ym, day_number_of_month, etl_job_key) values (" + provider.GetInsertParameterVarsString(paramList) + ") ";
        }

        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            // Always all seven columns in insert order, carrying the current values whether
            // flagged or not.
            return new List<IDataParameter>
            {
                provider.CreateParameter("date_key", DateKey),  
                provider.CreateParameter("full_date", FullDate),  
                provider.CreateParameter("calendar_year", CalendarYear),  
                provider.CreateParameter("month_number_of_year", MonthNumberOfYear),  
                provider.CreateParameter("ym", Ym),  
                provider.CreateParameter("day_number_of_month", DayNumberOfMonth),  
                provider.CreateParameter("etl_job_key", EtlJobKey)  
            }.ToArray();

        }

        /// <summary>
        /// Adds only flagged columns in schema order, with date_key first when DateKey was
        /// assigned; no parameter comes from Key. For example, assigning DateKey and Ym gives
        /// [date_key, ym].
        /// </summary>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
               List<IDataParameter> list = new List<IDataParameter>();

               if (IsDateKeySpecified)
               {
                   list.Add(provider.CreateParameter("date_key", DateKey));
               }
                  

               if (IsFullDateSpecified)
               {
                   list.Add(provider.CreateParameter("full_date", FullDate));
               }
                  

               if (IsCalendarYearSpecified)
               {
                   list.Add(provider.CreateParameter("calendar_year", CalendarYear));
               }
                  

               if (IsMonthNumberOfYearSpecified)
               {
                   list.Add(provider.CreateParameter("month_number_of_year", MonthNumberOfYear));
               }
                  

               if (IsYmSpecified)
               {
                   list.Add(provider.CreateParameter("ym", Ym));
               }
                  

               if (IsDayNumberOfMonthSpecified)
               {
                   list.Add(provider.CreateParameter("day_number_of_month", DayNumberOfMonth));
               }
                  

               if (IsEtlJobKeySpecified)
               {
                   list.Add(provider.CreateParameter("etl_job_key", EtlJobKey));
               }
                  


            return list.ToArray();
        }

        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            System.Text.StringBuilder sqlStmt = new System.Text.StringBuilder(string.Format("update {0} set ", GetTableName()));
            // Stays in place when DateKey was not flagged, so the resulting update matches no
            // rows.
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
            // Drops the trailing comma. For [date_key, ym] the result is "update date_dim set ym =
            // P where date_key = P ", with P standing for the provider's placeholder.
            return sqlStmt.ToString().Remove(sqlStmt.Length - 1) + whereStmt;
        }

        /// <summary>
        /// Returns Key when it is not -1, whether or not IsKeySpecified is set. Otherwise the
        /// registry test calls GetNameColumnValue, which throws NotSupportedException in this
        /// class, so with Key at -1 the method ends in that exception.
        /// </summary>
        public int GetKey()
        {
            //if the SetKeyValue was called, our key would not be -1
            if (Key != -1)
            {
                return Key;
            }
            //Oh boy, someone never supplied the key, let's try to look it up in the registry
            if (DimensionLookupRegistry.DateDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.DateDimRegistry[GetNameColumnValue()];
            }

            //we tried, but failed, return -1;
            return -1;
        }


        /// <summary>
        /// Writes all seven columns, using DateKey rather than Key, and adds the row to the table.
        /// The table must already have these columns, for example from CreateTableSchema.
        /// </summary>
        public DataRow MapNewDataRow(DataTable table)
        {
            DataRow row = table.NewRow();
            row["date_key"] = DateKey;
            row["full_date"] = FullDate;
            row["calendar_year"] = CalendarYear;
            row["month_number_of_year"] = MonthNumberOfYear;
            row["ym"] = Ym;
            row["day_number_of_month"] = DayNumberOfMonth;
            row["etl_job_key"] = EtlJobKey;
            table.Rows.Add(row);
            return row;
        }

        /// <summary>
        /// Copies only flagged columns. Since date_key is among them, assigning DateKey also
        /// rewrites the row's key value.
        /// </summary>
        public void MapUpdateDataRow(DataRow row)
        {
            
            if (IsDateKeySpecified)
            {
                row["date_key"] = DateKey;
            }

            if (IsFullDateSpecified)
            {
                row["full_date"] = FullDate;
            }

            if (IsCalendarYearSpecified)
            {
                row["calendar_year"] = CalendarYear;
            }

            if (IsMonthNumberOfYearSpecified)
            {
                row["month_number_of_year"] = MonthNumberOfYear;
            }

            if (IsYmSpecified)
            {
                row["ym"] = Ym;
            }

            if (IsDayNumberOfMonthSpecified)
            {
                row["day_number_of_month"] = DayNumberOfMonth;
            }

            if (IsEtlJobKeySpecified)
            {
                row["etl_job_key"] = EtlJobKey;
            }

        }


        public DataTable CreateTableSchema()
        {
            // Creates a table already named date_dim and lets the overload add the columns.
            DataTable dataTable = new DataTable(GetTableName());
            return CreateTableSchema(dataTable);
        }


        /// <summary>
        /// Used to create schema portion of the dataset
        /// </summary>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // Renames the passed table to date_dim and appends the seven columns. If the table
            // already has a column of the same name, Columns.Add throws DuplicateNameException.
            rv.TableName = GetTableName();
            rv.Columns.Add("date_key", typeof(System.Int32));
            rv.Columns.Add("full_date", typeof(System.DateTime));
            rv.Columns.Add("calendar_year", typeof(System.Int32));
            rv.Columns.Add("month_number_of_year", typeof(System.Int32));
            rv.Columns.Add("ym", typeof(System.String));
            rv.Columns.Add("day_number_of_month", typeof(System.Int32));
            rv.Columns.Add("etl_job_key", typeof(System.Int32));
            return rv;

        }

        /// <summary>
        /// Used to create schema portion of the dataset
        /// </summary>
        public DataTable CreateTableSchemaWithConstraints()
        {
            // Same seven columns as CreateTableSchema, each rejecting DBNull. MapNewDataRow fills
            // every one, including the default "Not set" in ym.
            DataTable dataTable = new DataTable(GetTableName());
            DataColumn column;
            column = dataTable.Columns.Add("date_key", typeof(System.Int32));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("full_date", typeof(System.DateTime));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("calendar_year", typeof(System.Int32));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("month_number_of_year", typeof(System.Int32));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("ym", typeof(System.String));
            column.AllowDBNull = false;
            column = dataTable.Columns.Add("day_number_of_month", typeof(System.Int32));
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
            // Shared dictionary of this dimension that GetKey would consult.
            return DimensionLookupRegistry.DateDimRegistry;
        }


    }
}
