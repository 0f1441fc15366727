using System;
using System.Collections.Generic;
using System.Data;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.ETLAgent.Core.Util;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Dimension;
using Galtarix.Reporting.ETLAgent.Core.Warehouse.Fact;
using System.Collections.Concurrent;

namespace Galtarix.Reporting.ETLAgent.Core.Warehouse.Transform.Lookup
{
    /// <summary>
    /// It contains the code for looking up the non-DB lookup values.
    /// For DB lookups please refer the LookupDimKey class.
    /// </summary>
    internal class LookupDateKey : ILookupValue
    {
        private DateTime _date = DateTime.MinValue;

        // lets use date range for dateKey calculation for better performance
        public static int MaxDateKey = 20151231;
        public static int MinDateKey = 20090101;

        public LookupDateKey()
        {
            
        }

        public LookupDateKey(DateTime date)
        {
            _date = date;
        }

        /// <summary>
        /// Generate DateKey from the date value
        /// </summary>
        /// <returns></returns>
        /// <remarks>It might return -1, you need to check it and act accordingly.</remarks>
        public int LookupInt()
        {
            int toReturndateKey = -1;

            // DateTime.MinValue marks an unset date, both from the default field value and from
            // the constructor without arguments.
            if (_date == DateTime.MinValue)
            {
                return -1;
            }

            toReturndateKey = _date.Year
                             * 10000 + _date.Month
                             * 100 + _date.Day;

            // Dates before MinDateKey or after MaxDateKey are reported as -1, the same as a
            // missing date, so callers cannot tell the two apart.
            if (toReturndateKey < MinDateKey)
            {
                return -1;
            }
            if (toReturndateKey > MaxDateKey)
            {
                return -1;
            }
            return toReturndateKey;
        }

        public ILookupValue SetValue(object o)
        {
            _date = (DateTime)o;
            return this;
        }
    }

    /// <summary>
    /// Lookup the relative Dim key for the passed dimension and its default column values.
    /// For all none default values you need to specify them separately.
    /// </summary>
    internal class LookupDimKey : ILookupValue
    {
        private IDimension _dimension;
        private IDBMSProvider _provider;
        // we are using this dbutil only for getting DBNull or default for strings to compare them correctly
        // it is not really connected to the database specific behavior, so should always work fine
        private DBDataUtil _dbUtil = new DBDataUtil();

        public LookupDimKey(IDimension dimension, IDBMSProvider provider)
        {
            this._dimension = dimension;
            this._provider = provider;
        }

        /// <summary>
        /// A dimension argument replaces the dimension; any other value must be a string and only
        /// changes the name column of the current one, so a dimension must already be set.
        /// </summary>
        public ILookupValue SetValue(object o)
        {
            if (o is IDimension)
            {
                _dimension = (IDimension)o;
            } else
            {
                _dimension.SetNameColumnValue((string)o);
            }
            return this;
        }

        /// <summary>
        /// Lookup the Dim key 
        /// </summary>
        /// <returns>Dim key value, which is int. It returns -1 if not found</returns>
        public int LookupInt()
        {   
            // first look into registry, as it is more efficient
            int toReturn = _dimension.GetKey();
            // Even on a cache hit the SCD registry is refreshed, so it keeps the newest version of
            // the record for each name.
            if (toReturn > -1)
            {
                // common code (for all actual lookups)
                if (_dimension is ISCDim)
                {
                   _dimension.SetKeyValue(toReturn);
                    ISCDim sCDimRec = (ISCDim)_dimension;
                    var SCDRegistry = sCDimRec.GetSCDRegistry();

                   if (!SCDRegistry.ContainsKey(_dimension.GetNameColumnValue()))
                   {
                       SCDRegistry.Add(_dimension.GetNameColumnValue(), sCDimRec);
                   }
                   else if (sCDimRec.IsNewerThan(SCDRegistry[_dimension.GetNameColumnValue()]))
                   {
                       SCDRegistry[_dimension.GetNameColumnValue()] = sCDimRec;
                   }               
                }

                return toReturn;
            }
            // just for safety
            if (_dimension.GetNameColumnValue() == _dbUtil.GetStringOrDef(String.Empty))
            {
                return -1;
            }
            if (String.IsNullOrEmpty(_dimension.GetNameColumnValue()))
            {
                return -1;
            }
            // The name is passed as a bound parameter; only column and table names come from the
            // dimension and are placed into the SQL text.
            var parameters = _provider.CreateParameter(_dimension.GetNameColumnName(), _dimension.GetNameColumnValue());
            int? actionTypeId = _provider.ExecuteScalarIntNullable(
                String.Format("select {0} from {1} where {2} = {3}",
                _dimension.GetKeyColumnName(),
                _dimension.GetTableName(),
                _dimension.GetNameColumnName(),
                _provider.FormatParamPlaceHolder(_dimension.GetNameColumnName())),
                parameters);

            if (!actionTypeId.HasValue)
            {
                // important as we return the value from the method, so in this case using the "default" value
                toReturn = -1;
            }
            else
            {
                //put the values into the registry; _dimension is a reference, so it is not the same object from it we took it from database, therefore we need to update registry explicitly
                toReturn = actionTypeId.Value;

                _dimension.SetKeyValue(toReturn);

                var regRef = _dimension.GetRegistry();
                // The first key cached for a name is kept; later lookups of the same name do not
                // overwrite it.
                if (!regRef.ContainsKey(_dimension.GetNameColumnValue()))
                {
                    regRef.Add(_dimension.GetNameColumnValue(), toReturn);
                }

                // common code (for all actual lookups)                
                if (_dimension is ISCDim)
                {
                    ISCDim sCDimRec = (ISCDim)_dimension;
                    var SCDRegistry = sCDimRec.GetSCDRegistry();
                    // The full record is loaded from the database before the newer-than check, so
                    // the comparison uses stored values.
                    sCDimRec.LoadMe(_provider, _dimension.GetNameColumnValue());

                    if (!SCDRegistry.ContainsKey(_dimension.GetNameColumnValue()))
                    {
                        SCDRegistry.Add(_dimension.GetNameColumnValue(), sCDimRec);
                    }
                    else if (sCDimRec.IsNewerThan(SCDRegistry[_dimension.GetNameColumnValue()]))
                    {
                        SCDRegistry[_dimension.GetNameColumnValue()] = sCDimRec;
                    }
                }
                // common code ends
            }

            return toReturn;
        }
    }

    /// <summary>
    /// Lookup value to calculate the recognition status based on the given flags
    /// </summary>
    internal class LookupFieldRecogStatus : ILookupValue
    {
        private bool? _isOrigValid = false;
        private bool? _isChanged = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isOrigValid"></param>
        /// <param name="isChanged"></param>
        public LookupFieldRecogStatus(bool? isOrigValid, bool? isChanged)
        {
            _isOrigValid = isOrigValid;
            _isChanged = isChanged;
        }

        /// <summary>
        /// This method looks the value up based on the given input parameters
        /// </summary>
        /// <returns></returns>
        public int LookupInt()
        {
            // Any null flag gives status 5, the same value as the final fallback.
            if (_isOrigValid == null || _isChanged == null)
            {
                return 5;
            }

            bool isOrigValid = (bool)_isOrigValid;
            bool isChanged = (bool)_isChanged;

           
            // pure: the original recognition result is valid and it has not been changed
            if (isOrigValid == true && isChanged == false)
            {
                return 1;
            }

            // true positive: the original recognition result is valid and it has been changed by an operator
            if (isOrigValid == true && (isChanged == true))
            {
                return 2;
            }

            // true negative: the original recognition result is not valid and it has not been changed
            if (isOrigValid == false && isChanged == false)
            {
                return 3;
            }

            // false positive: the original recognition result is not valid and it has been changed by an operator
            if (isOrigValid == false && (isChanged == true))
            {
                return 4;
            }

            // not set
            return 5;
        }

        public ILookupValue SetValue(object o)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Lookup or insert the Dim key 
    /// </summary>
    /// <returns>Dim key value, which is int. </returns>
    internal class LookupOrInsertDimKey : ILookupValue
    {
        private IDimension _dimension;
        private IDBMSProvider _provider;
        private DBDataUtil _dbUtil = new DBDataUtil();
        private FieldsRestrictionsRegistry _restrictionsRegistry;
        private ILogger _logger = LogRegistry.LoggerInstance;

        private int _etlJobKey = -1;

        public LookupOrInsertDimKey(IDimension dimension, IDBMSProvider provider, int etlJobKey)
        {
            this._dimension = dimension;
            this._provider = provider;
            this._etlJobKey = etlJobKey;
            this._restrictionsRegistry = new FieldsRestrictionsRegistry(this._provider);
        }

        public ILookupValue SetValue(object o)
        {
            if (o is IDimension)
            {
                _dimension = (IDimension)o;
            }
            else if (_dimension != null)
            {
                _dimension.SetNameColumnValue((string)o);
            }
            return this;
        }

        /// <summary>
        /// Tries a plain lookup first and inserts a new dimension row only when that returns -1;
        /// empty names give -1 without inserting.
        /// </summary>
        public int LookupInt()
        {
            // just for safety
            if (_dimension.GetNameColumnValue() == _dbUtil.GetStringOrDef(String.Empty))
            {
                return -1;
            }
            if (String.IsNullOrEmpty(_dimension.GetNameColumnValue()))
            {
                return -1;
            }
            LookupDimKey lookupDimKey = new LookupDimKey(_dimension, _provider);
            int toReturn = lookupDimKey.LookupInt();
            if (toReturn == -1)
            {
                var parameters = _dimension.GetInsertParameters(_provider);
                var sql = _dimension.GetInsertString(_provider, parameters);

                // Column length limits for the table are used to cut string parameters that are
                // too long, so the insert is not rejected for length.
                Dictionary<string, int> tableFieldsLengths = _restrictionsRegistry.GetTextLimitationsForTable(_dimension.GetTableName());

                foreach(IDataParameter paramRec in parameters)
                {
                    var paramVal = paramRec.Value;
                    // Only string values are checked; a null parameter value would throw here
                    // because GetType is called on it.
                    if (paramVal.GetType() == typeof(string))
                    {
                        string paramValStr = (string)paramVal;
                        string paramCaption = paramRec.ParameterName;
                        // The limit is matched on the parameter name, so it only applies where the
                        // parameter name equals the key in the limits dictionary.
                        if (tableFieldsLengths.ContainsKey(paramCaption) && tableFieldsLengths[paramCaption] >= 0 && tableFieldsLengths[paramCaption] < paramValStr.Length)
                        {
                            _logger.LogWarning(GetType(),
                               String.Format(
                                                 "Table '{0}', field '{1}': value '{2}' will be truncated to {3} symbols.",
                                                 _dimension.GetTableName(),                                     
                                                 paramCaption,
                                                 paramValStr,
                                                 tableFieldsLengths[paramCaption]));
                            // Example: a limit of 50 and a 60-character value keeps the first 50
                            // characters, after a warning that logs the full value.
                            paramRec.Value = paramValStr.Substring(0,tableFieldsLengths[paramCaption]);
                        }
                    }
                }

                // The generated key is cached by name so later rows in the same run resolve
                // without another query.
                toReturn = this._provider.InsertOneReturnId(this._dimension.GetKeyColumnName(), sql, parameters);

                _dimension.SetKeyValue(toReturn);
                var regRef = _dimension.GetRegistry();
                if (!regRef.ContainsKey(_dimension.GetNameColumnValue()))
                {
                    regRef.Add(_dimension.GetNameColumnValue(), toReturn);
                }

                // common code (for all actual lookups)
                if (_dimension is ISCDim)
                {
                    _dimension.SetKeyValue(toReturn);
                    ISCDim sCDimRec = (ISCDim)_dimension;
                    var SCDRegistry = sCDimRec.GetSCDRegistry();

                    if (!SCDRegistry.ContainsKey(_dimension.GetNameColumnValue()))
                    {
                        SCDRegistry.Add(_dimension.GetNameColumnValue(), sCDimRec);
                    }
                    else if (sCDimRec.IsNewerThan(SCDRegistry[_dimension.GetNameColumnValue()]))
                    {
                        SCDRegistry[_dimension.GetNameColumnValue()] = sCDimRec;
                    }
                }
                // common code ends
            }
            return toReturn;
        }
    }

    /// <summary>
    /// Lookup the ProductDim Key 
    /// </summary>
    /// <returns>ProductDim key value, which is int. It returns 0 if the product is not found.</returns>
    /// <remarks> it is very important to use Key instead of ConfigId for lookup, as the name could change over the time, but the Key itself is configId+lastModifTime; so any change is traced</remarks>
    internal class LookupProductDimKey : ILookupValue
    {
        private int _productKey = -1;

        public LookupProductDimKey()
        {    
        }

        /// <summary>
        /// Non-int input is ignored and leaves the previous key in place, so an earlier row's key
        /// would be checked again.
        /// </summary>
        public ILookupValue SetValue(object o)
        {
            if (o is int)
            {   
                _productKey = Convert.ToInt32(o);
            }
            return this;
        }

        /// <summary>
        /// Lookup the ProductDim Key
        /// </summary>
        /// <returns>ProductDim key value, which is int. It returns 0 if the product is not found or its key is not set.</returns>
        public int LookupInt()
        {     
            ProductDim productDim =new ProductDim();
            var productRegistry = productDim.GetRegistry();

            //we are looking up values from registry directly instead of _productDim variable because we are caching all keys in productDim in the 1st place and values may not be always set.
            if (productRegistry.Values.Contains(_productKey))
            {  
                return _productKey;
            }

            // no need to look up in the database, return the default not found
            return 0;
        }
    }

    /// <summary>
    /// Calculates the session type for the given flags.
    /// </summary>
    internal class LookupSessionType : ILookupValue
    {
        [Flags]
        public enum SessionTypes
        {
            Unknown = 0,
            Recognition = 0x00000001,
            Validation = 0x00000002,
            Classification = 0x00000004,
            Correction = 0x00000008, //edit image
            DocReview = 0x00000010
        }

        private bool _isRecog;
        private bool _isValid;
        private bool _isClass;
        private bool _isCorr;
        private bool _isDocRev;
        private int _currentValue;

        public LookupSessionType(int currentValue,bool isRecog,bool isValid,bool isClass,bool isCorr, bool isDocRev)
        {
            this._isRecog = isRecog;
            this._isValid = isValid;
            this._isClass = isClass;
            this._isCorr = isCorr;
            this._isDocRev = isDocRev;
            this._currentValue = currentValue;
        }

        /// <summary>
        /// ORs the set flags onto the current value, e.g. 0 with recognition and validation gives
        /// 1|2 = 3; bits already set are never cleared.
        /// </summary>
        public int LookupInt()
        {
            int toReturn = _currentValue;

            if (this._isRecog)
            {
                toReturn = toReturn | (int)SessionTypes.Recognition;
            }
            if (this._isValid)
            {
                toReturn = toReturn | (int)SessionTypes.Validation;
            }
            if (this._isClass)
            {
                toReturn = toReturn | (int)SessionTypes.Classification;
            }
            if (this._isCorr)
            {
                toReturn = toReturn | (int)SessionTypes.Correction ;
            }
            if (this._isDocRev)
            {
                toReturn = toReturn | (int)SessionTypes.DocReview;
            }
                return toReturn;
        }
        public ILookupValue SetValue(object o)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Does lookup on the time dim key according to the input
    /// </summary>
    internal class LookupTimeKey : ILookupValue
    {   
        public static int MaxTimeKey = 235959;
        public static int MinTimeKey = 0;

        private DateTime _date = DateTime.MinValue;

        public LookupTimeKey()
        { 
        }

        public LookupTimeKey(DateTime date)
        {
            _date = date;
        }

        public ILookupValue SetValue(object o)
        {
            _date = (DateTime)o;
            return this;
        }

        /// <summary>
        /// Generate TimeKey from the date value
        /// </summary>
        /// <returns></returns>
        /// <remarks>If TimeKey is not generated, it returns -1, you need to check it and act accordingly.</remarks>
        public int LookupInt()
        {
            int toReturnTimekey = -1;
            toReturnTimekey = _date.Hour
                             * 10000 + _date.Minute
                             * 100 + _date.Second;

            if (toReturnTimekey < MinTimeKey)
            {
                return -1;
            }
            if (toReturnTimekey > MaxTimeKey)
            {
                return -1;
            }
            return toReturnTimekey;
        }
    }
}
