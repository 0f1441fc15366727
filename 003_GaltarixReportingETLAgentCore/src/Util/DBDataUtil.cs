/*
 * Converts raw database values into non-null defaults for the fact and dimension loads. DBNull,
 * null or empty strings become the marker from GetDefaultValue, missing keys become -1, missing
 * ints 0 and missing flags false. Dates are kept from falling below 1753-01-01.
 */
using System;

namespace Galtarix.Reporting.ETLAgent.Core.Util
{
  /// <summary>
  /// Database data utility.
  /// 
  /// Handle null and empty data as required by the database fact and dimension tables.
  /// </summary>
  internal class DBDataUtil : IUtil
  {

    public int MOD_TYPE_CUSTOM = 1;
    public int MOD_TYPE_EXPORT = 2;
    public int MOD_TYPE_QUEUE = 3;
    public int MOD_TYPE_STANDARD = 0;

    public int INP_TYPE_SHORTCUT = 1;
    public int INP_TYPE_PROFILE = 2;
    public int INP_TYPE_PERMISSION = 3;
    public int INP_TYPE_ACTIVITY = 4;
    public int INP_TYPE_FORMTYPE = 5;
    public int INP_TYPE_DEVICE = 6;

    public int SESSION_ACTION_UNKNOWN_KEY = -1;
    public int SESSION_OPEN_ATTENDED_KEY = 303;
    public int SESSION_OPEN_UNATTENDED_KEY = 308;
    public int SESSION_CLOSE_ATTENDED_KEY = 304;
    public int SESSION_CLOSE_UNATTENDED_KEY = 309;


    /// <summary>
    /// Dates before 1753-01-01 are raised to that date; for example, DateTime.MinValue becomes
    /// 1753-01-01 00:00:00.
    /// </summary>
    public DateTime GetDBValidDate(DateTime date)
    {
      DateTime validDate = date;
      if (validDate < new DateTime(1753, 1, 1, 0, 0, 0))
      {
        validDate = new DateTime(1753, 1, 1, 0, 0, 0);
      }
      if (validDate > new DateTime(9999, 12, 31, 23, 59, 59))
      {
        validDate = new DateTime(1753, 1, 1, 0, 0, 0);
      }
      return validDate;
    }

    /// <summary>
    /// Convert.ToString of a null object gives an empty string, so null maps to the marker just as
    /// DBNull and empty strings do. Semaphore relies on this marker to mean that no primary is
    /// registered.
    /// </summary>
    public string GetStringOrDef(object o)
    {
      if (o == DBNull.Value)
      {
        return DBDataUtil.GetDefaultValue();
      }
      string ret = Convert.ToString(o);
      if (string.IsNullOrEmpty(ret))
      {
        ret = DBDataUtil.GetDefaultValue();
      }
      return ret;
    }

    public static string GetDefaultValue()
    {
      return "Not set";
    }

    /// <summary>
    /// Returns -1 both for DBNull and for values Convert.ToInt32 rejects; GetIntOrDef instead lets
    /// conversion errors through.
    /// </summary>
    public int GetKeyOrDef(object o)
    {
      if (o == DBNull.Value)
      {
        return -1;
      }
      try
      {
        int retVal = Convert.ToInt32(o);
        return retVal;
      }
      catch (Exception)
      {
        return -1;
      }
    }

    public int GetIntOrDef(object o)
    {
      if (o == DBNull.Value)
      {
        return 0;
      }
      return Convert.ToInt32(o);
    }

    /// <summary>
    /// DBNull and unconvertible values both give 1753-01-01 through GetDBValidDate.
    /// </summary>
    public DateTime GetDateOrDef(object o)
    {
      if (o == DBNull.Value)
      {
        return GetDBValidDate(DateTime.MinValue);
      }
      try
      {
        return GetDBValidDate(Convert.ToDateTime(o));
      }
      catch (Exception)
      {
        return GetDBValidDate(DateTime.MinValue);
      }
    }

    public bool GetBoolOrDef(object o)
    {
      if (o == DBNull.Value)
      {
        return false;
      }
      return Convert.ToBoolean(o);
    }

    /// <summary>
    /// Unlike GetBoolOrDef, this keeps DBNull distinguishable by returning null.
    /// </summary>
    public bool? GetBoolOrNull(object o)
    {
      if (o == DBNull.Value)
      {
        return null;
      }
      else
      {
        return Convert.ToBoolean(o);
      }
    }
  }
}
