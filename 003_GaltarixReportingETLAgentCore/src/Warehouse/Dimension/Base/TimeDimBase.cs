/*
 * Describes one row of the time_dim warehouse table and turns it into SQL text, parameter lists
 * and DataTable rows for loading. Each column lives in a backing field behind a property whose
 * setter also turns on a matching Is…Specified flag. Full inserts and new rows use every column,
 * while updates and row changes use only the flagged ones. Update SQL is built in two steps:
 * GetUpdateParameters collects the flagged parameters, and GetUpdateString turns that list into
 * SET assignments plus a WHERE on time_key. Key lookups fall back to the static TimeDimRegistry
 * dictionary, which GetRegistry also hands out.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension.Base
{
    /// <summary>
    /// Abstract, so rows are built through a derived type; every member shown here has a body and
    /// implements IDimension directly.
    /// </summary>
    internal abstract class TimeDimBase : IDimension
    {
        /// <summary>
        /// The backing fields are written only through the property setters, which is what keeps
        /// each Is…Specified flag in step with its value.
        /// </summary>
        private int _timeKey;

        private int _hourOfDay;

        private int _minOfHour;

        private int _secondOfMin;

        private string _hhMmSs;

        private DateTime _fullTime;

        private int _etlJobKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeDimBase" /> class.
        /// </summary>
        public TimeDimBase()
        {
            // Each default goes through its property setter, which turns the flag on, so the flag
            // must be cleared on the next line; swapping any pair would leave that column marked
            // as specified and pull it into updates.
            TimeKey = -1;
            IsTimeKeySpecified = false;
            HourOfDay = 0;
            IsHourOfDaySpecified = false;
            MinOfHour = 0;
            IsMinOfHourSpecified = false;
            SecondOfMin = 0;
            IsSecondOfMinSpecified = false;
            HhMmSs = null;
            IsHhMmSsSpecified = false;
            FullTime = new System.DateTime(1753, 1, 1, 0, 0, 0);
            IsFullTimeSpecified = false;
            EtlJobKey = -1;
            IsEtlJobKeySpecified = false;
            Key = -1;
            IsKeySpecified = false;
        }

        #region Properties

        /// <summary>
        /// Apart from its -1 default, this is set only by SetKeyValue. Inserts, row mapping and update parameters all use
        /// TimeKey instead.
        /// </summary>
        private int Key { get; set; }

        /// <summary>
        /// Set only together with Key in SetKeyValue; nothing in this class reads it, so
        /// GetUpdateParameters and MapUpdateDataRow ignore it.
        /// </summary>
        public bool IsKeySpecified { get; set; }

        /// <summary>
        /// . Populate data warehouse with 24*60*60 possible values.  min(time_key) = 86400.  max (time_key) = 182399
        /// </summary>
        public bool IsTimeKeySpecified { get; set; }

        /// <summary>
        /// Its name equals GetKeyColumnName, so assigning it is what gives GetUpdateString a real
        /// WHERE clause instead of the no-match default.
        /// </summary>
        public int TimeKey
        {
            get
            {
                return _timeKey;
            }
            set
            {
                _timeKey = value;
                // The flag goes on for any assignment, even one equal to the current value, so
                // reassigning a default still counts as a change for updates.
                IsTimeKeySpecified = true;
            }
        }

        /// <summary>
        /// . 0 is hour ending at 1am local.
        /// </summary>
        public bool IsHourOfDaySpecified { get; set; }

        public int HourOfDay
        {
            get
            {
                return _hourOfDay;
            }
            set
            {
                _hourOfDay = value;
                IsHourOfDaySpecified = true;
            }
        }

        public bool IsMinOfHourSpecified { get; set; }

        public int MinOfHour
        {
            get
            {
                return _minOfHour;
            }
            set
            {
                _minOfHour = value;
                IsMinOfHourSpecified = true;
            }
        }

        public bool IsSecondOfMinSpecified { get; set; }

        public int SecondOfMin
        {
            get
            {
                return _secondOfMin;
            }
            set
            {
                _secondOfMin = value;
                IsSecondOfMinSpecified = true;
            }
        }

        public bool IsHhMmSsSpecified { get; set; }

        /// <summary>
        /// May stay null; this is the only column the constrained schema lets hold DBNull.
        /// </summary>
        public string HhMmSs
        {
            get
            {
                return _hhMmSs;
            }
            set
            {
                _hhMmSs = value;
                IsHhMmSsSpecified = true;
            }
        }

        public bool IsFullTimeSpecified { get; set; }

        public DateTime FullTime
        {
            get
            {
                return _fullTime;
            }
            set
            {
                _fullTime = value;
                IsFullTimeSpecified = true;
            }
        }

        /// <summary>
        /// . Key to the ETL job that created or last updated this row.
        /// </summary>
        public bool IsEtlJobKeySpecified { get; set; }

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
        #endregion

        #region Methods

        /// <summary>
        /// To be called during extract setting.
        /// </summary>
        /// <param name="key"></param>
        public void SetKeyValue(int key)
        {
            // After this call GetKey returns the given value directly, unless that value is -1, in
            // which case GetKey still takes the registry path.
            Key = key;
            IsKeySpecified = true;
        }

        public string GetNameColumnValue()
        {
            // time_dim exposes no name column, so this member and the two after it throw
            // NotSupportedException for any caller that resolves rows by name.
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
            return "time_key";
        }

        public string GetTableName()
        {
            return "time_dim";
        }

        /// <summary>
        /// Sample insert SQL String.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public string GetInsertString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            // SQL insert matches values to columns by position, so the placeholders from
            // GetInsertParameterVarsString must come in the same order as this column list, which
            // GetInsertParameters follows.
            return string.Format("insert into time_dim (" +
                                     "time_key, " +
                                     "hour_of_day, " +
                                     "min_of_hour, " +
                                     "second_of_min, " +
                                     "hh_mm_ss, " +
                                     "full_time, " +
                                     "etl_job_key" +
                           ") values ({0}) ", provider.GetInsertParameterVarsString(paramList));
        }

        /// <summary>
        /// Retrieves params for the inserts
        /// </summary>
        /// <param name="provider"></param>
        /// <returns></returns>
        public IDataParameter[] GetInsertParameters(IDBMSProvider provider)
        {
            // Includes every column whatever its flag, so unset ones are inserted with constructor
            // defaults, for example TimeKey -1 and FullTime 1753-01-01 00:00:00.
            return new List<IDataParameter>{provider.CreateParameter( "time_key", TimeKey),
            provider.CreateParameter( "hour_of_day", HourOfDay),
            provider.CreateParameter( "min_of_hour", MinOfHour),
            provider.CreateParameter( "second_of_min", SecondOfMin),
            provider.CreateParameter( "hh_mm_ss", HhMmSs),
            provider.CreateParameter( "full_time", FullTime),
            provider.CreateParameter( "etl_job_key", EtlJobKey)
            }.ToArray();
        }

        /// <summary>
        /// Retrieves all specified params.
        /// </summary>
        /// <param name="provider"></param>

        /// <returns></returns>
        public IDataParameter[] GetUpdateParameters(IDBMSProvider provider)
        {
            // Only flagged columns are added; time_key, when flagged, goes into the same list so
            // that GetUpdateString can lift it into the WHERE clause.
            var rv = new List<IDataParameter>();
            if (IsTimeKeySpecified)
            {
                rv.Add(provider.CreateParameter( "time_key", TimeKey));
            }
            if (IsHourOfDaySpecified)
            {
                rv.Add(provider.CreateParameter( "hour_of_day", HourOfDay));
            }
            if (IsMinOfHourSpecified)
            {
                rv.Add(provider.CreateParameter( "min_of_hour", MinOfHour));
            }
            if (IsSecondOfMinSpecified)
            {
                rv.Add(provider.CreateParameter( "second_of_min", SecondOfMin));
            }
            if (IsHhMmSsSpecified)
            {
                rv.Add(provider.CreateParameter( "hh_mm_ss", HhMmSs));
            }
            if (IsFullTimeSpecified)
            {
                rv.Add(provider.CreateParameter( "full_time", FullTime));
            }
            if (IsEtlJobKeySpecified)
            {
                rv.Add(provider.CreateParameter( "etl_job_key", EtlJobKey));
            }

            return rv.ToArray();
        }

        /// <summary>
        /// Sample update string.
        /// </summary>
        /// <param name="provider"></param>
        /// <param name="paramList"></param>
        /// <returns></returns>
        public string GetUpdateString(IDBMSProvider provider, IDataParameter[] paramList)
        {
            var rv = new System.Text.StringBuilder(string.Format("update {0} set ", this.GetTableName()));
            // A condition that matches no row; it stays in place whenever paramList holds no
            // time_key parameter, so such an update changes nothing.
            var whereClause = string.Format(" where 1 = 2 ");

            foreach (var param in paramList)
            {
                // Parameters are told apart by an exact, case-sensitive match against the key
                // column name, time_key.
                if (param.ParameterName != this.GetKeyColumnName())
                {
                    rv.Append(param.ParameterName + " = " + provider.FormatParamPlaceHolder(param.ParameterName) + ",");
                }
                else
                {
                    // If time_key appears more than once, the last occurrence wins, since each
                    // match overwrites the clause.
                    whereClause = string.Format(
                        " where {0} = {1} ",
                        param.ParameterName,
                        provider.FormatParamPlaceHolder(param.ParameterName));
                }
            }

            // Removes the final character, the comma after the last assignment. Example:
            // hour_of_day and time_key give "update time_dim set hour_of_day = " plus the
            // provider's hour_of_day placeholder, then " where time_key = " plus the time_key
            // placeholder.
            return rv.ToString().Remove(rv.Length - 1) + whereClause;
        }

        public int GetKey()
        {
            // -1 doubles as the unset marker, so a key of -1 passed to SetKeyValue is not returned
            // here.
            if (Key != -1)
            {
                return Key;
            }
            // The lookup string comes from GetNameColumnValue, which throws NotSupportedException
            // in this class, so this branch ends in that exception rather than in a registry hit.
            if (DimensionLookupRegistry.TimeDimRegistry.ContainsKey(GetNameColumnValue()))
            {
                return DimensionLookupRegistry.TimeDimRegistry[GetNameColumnValue()];
            }
            return -1;
        }

        /// <summary>
        /// Attaches new data row.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public DataRow MapNewDataRow(DataTable table)
        {
            // Every column is written regardless of its flag, and the row is added to table before
            // it is returned, so the caller gets a row already in table.Rows.
            var rv = table.NewRow();
            rv["time_key"] = TimeKey;
            rv["hour_of_day"] = HourOfDay;
            rv["min_of_hour"] = MinOfHour;
            rv["second_of_min"] = SecondOfMin;
            rv["hh_mm_ss"] = HhMmSs;
            rv["full_time"] = FullTime;
            rv["etl_job_key"] = EtlJobKey;
            table.Rows.Add(rv);
            return rv;
        }

        /// <summary>
        ///  Modifies an existing row.
        /// </summary>
        /// <param name="row"></param>
        public void MapUpdateDataRow(DataRow row)
        {
            // Only flagged columns are copied, leaving the row's other values unchanged; Key is
            // not mapped here.
            if (IsTimeKeySpecified)
            {
                row["time_key"] = TimeKey;
            }
            if (IsHourOfDaySpecified)
            {
                row["hour_of_day"] = HourOfDay;
            }
            if (IsMinOfHourSpecified)
            {
                row["min_of_hour"] = MinOfHour;
            }
            if (IsSecondOfMinSpecified)
            {
                row["second_of_min"] = SecondOfMin;
            }
            if (IsHhMmSsSpecified)
            {
                row["hh_mm_ss"] = HhMmSs;
            }
            if (IsFullTimeSpecified)
            {
                row["full_time"] = FullTime;
            }
            if (IsEtlJobKeySpecified)
            {
                row["etl_job_key"] = EtlJobKey;
            }
        }

        /// <summary>
        /// Creates a new <see cref="DataTable"/> with this table's columns.
        /// </summary>
        /// <returns>
        /// The <see cref="DataTable"/>.
        /// </returns>
        public DataTable CreateTableSchema()
        {
            // Delegates to the overload below so both produce the same columns.
            var rv = new DataTable(GetTableName());
            return CreateTableSchema(rv);
        }

        /// <summary>
        /// Initializes the specified data table with relevant columns.
        /// </summary>
        /// <param name="rv">
        /// The data table to initialize.
        /// </param>
        /// <returns>
        /// The <see cref="DataTable"/>.
        /// </returns>
        public DataTable CreateTableSchema(DataTable rv)
        {
            // Renames the passed table and appends the columns; calling it on a table that already
            // has any of these names makes Columns.Add throw DuplicateNameException.
            rv.TableName = this.GetTableName();
            rv.Columns.Add("time_key", typeof(int));
            rv.Columns.Add("hour_of_day", typeof(int));
            rv.Columns.Add("min_of_hour", typeof(int));
            rv.Columns.Add("second_of_min", typeof(int));
            rv.Columns.Add("hh_mm_ss", typeof(string));
            rv.Columns.Add("full_time", typeof(DateTime));
            rv.Columns.Add("etl_job_key", typeof(int));

            return rv;
        }

        /// <summary>
        /// Creates a new <see cref="DataTable"/> with this table's columns, where the columns
        /// have constraints on them that mimic those of the analytic warehouse database.  To
        /// aid with debugging this will cause an <see cref="InvalidConstraintException"/> to be
        /// thrown if the constraint is violated, as opposed to a
        /// <see cref="T:System.Data.SqlClient.SqlException"/>.
        /// </summary>
        /// <returns>
        /// The <see cref="DataTable"/>.
        /// </returns>
        /// <exception cref="InvalidConstraintException">
        /// Thrown if the constraint is violated.
        /// </exception>
        public DataTable CreateTableSchemaWithConstraints()
        {
            // Builds its columns itself rather than through CreateTableSchema, so names, types and
            // order here must be kept in step with that method by hand.
            var rv = new DataTable(GetTableName());

            var time_key = rv.Columns.Add("time_key", typeof(int));
            time_key.AllowDBNull = false;

            var hour_of_day = rv.Columns.Add("hour_of_day", typeof(int));
            hour_of_day.AllowDBNull = false;

            var min_of_hour = rv.Columns.Add("min_of_hour", typeof(int));
            min_of_hour.AllowDBNull = false;

            var second_of_min = rv.Columns.Add("second_of_min", typeof(int));
            second_of_min.AllowDBNull = false;

            var hh_mm_ss = rv.Columns.Add("hh_mm_ss", typeof(string));
            hh_mm_ss.AllowDBNull = true;

            var full_time = rv.Columns.Add("full_time", typeof(DateTime));
            full_time.AllowDBNull = false;

            var etl_job_key = rv.Columns.Add("etl_job_key", typeof(int));
            etl_job_key.AllowDBNull = false;

            return rv;
        }

        /// <summary>
        /// Returns the lookup registry for this dimension.
        /// </summary>
        /// <returns>
        /// The <see cref="IDictionary{TKey, TValue}"/>.
        /// </returns>
        public IDictionary<string, int> GetRegistry()
        {
            // Hands out the same TimeDimRegistry that GetKey consults.
            return DimensionLookupRegistry.TimeDimRegistry;
        }
        #endregion
    }
}
