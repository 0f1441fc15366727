/*
 * Extension methods that read an IDataRecord column by ordinal or by name and substitute a default
 * when the column is DBNull. The name overloads resolve the ordinal with GetOrdinal and delegate
 * to the ordinal versions. Unlike in DBDataUtil, non-null values are converted directly, so an
 * unconvertible value throws.
 */
using System;
using System.Data;

namespace Galtarix.Reporting.ETLAgent.Core.Util
{
  /// <summary>
  /// Data record extension methods to handle empty and null.
  /// </summary>
  public static class NullSafeGetter
  {
    private static DBDataUtil _util = new DBDataUtil();

    /// <summary>
    /// An empty, non-null string is returned as is, whereas DBDataUtil.GetStringOrDef turns it into
    /// the marker.
    /// </summary>
    public static string GetStringOrDef(this IDataRecord row, int ordinal)
    {
      if (!row.IsDBNull(ordinal))
      {
        return Convert.ToString(row[ordinal]);
      }
      return GetDefaultValue();
    }

    public static string GetDefaultValue()
    {
      return DBDataUtil.GetDefaultValue();
    }

    public static bool GetBoolOrDef(this IDataRecord row, int ordinal)
    {
      if (!row.IsDBNull(ordinal))
      {
        return Convert.ToBoolean(row[ordinal]);
      }
      return false;
    }

    public static int GetIntOrDef(this IDataRecord row, int ordinal)
    {
      if (!row.IsDBNull(ordinal))
      {
        return Convert.ToInt32(row[ordinal]);
      }
      return 0;
    }

    /// <summary>
    /// Returns -1 for DBNull, matching DBDataUtil.GetKeyOrDef, but a value that Convert.ToInt32
    /// rejects throws here.
    /// </summary>
    public static int GetKeyOrDef(this IDataRecord row, int ordinal)
    {
      if (!row.IsDBNull(ordinal))
      {
        return Convert.ToInt32(row[ordinal]);
      }
      return -1;
    }

    /// <summary>
    /// Non-null dates pass through GetDBValidDate, so values before 1753-01-01 come back as
    /// 1753-01-01.
    /// </summary>
    public static DateTime GetDateOrDef(this IDataRecord row, int ordinal)
    {
      if (!row.IsDBNull(ordinal))
      {
        return _util.GetDBValidDate(Convert.ToDateTime(row[ordinal]));
      }
      return _util.GetDBValidDate(DateTime.MinValue);
    }

    public static string GetStringOrDef(this IDataRecord row, string field)
    {
      int ordinal = row.GetOrdinal(field);
      return GetStringOrDef(row, ordinal);
    }

    public static bool GetBoolOrDef(this IDataRecord row , string field)
    {
      int ordinal = row.GetOrdinal(field);
      return GetBoolOrDef(row, ordinal);
    }

    public static int GetIntOrDef(this IDataRecord row , string field)
    {
      int ordinal = row.GetOrdinal(field);
      return GetIntOrDef(row, ordinal);
    }

    public static int GetKeyOrDef(this IDataRecord row , string field)
    {
      int ordinal = row.GetOrdinal(field);
      return GetKeyOrDef(row, ordinal);
    }

    public static DateTime GetDateOrDef(this IDataRecord row , string field)
    {
      int ordinal = row.GetOrdinal(field);
      return GetDateOrDef(row, ordinal);
    }

    public static T GetValueOrDefault<T>(this IDataRecord row, string fieldName)
    {
      int fieldOrdinal = row.GetOrdinal(fieldName);
      return row.GetValueOrDefault<T>(fieldOrdinal);
    }

    /// <summary>
    /// The value is unboxed with a plain cast, so T must match the column's runtime type; for
    /// example, an int column read as long throws InvalidCastException. DBNull gives default(T).
    /// </summary>
    public static T GetValueOrDefault<T>(this IDataRecord row, int ordinal)
    {
      return row.IsDBNull(ordinal) ? default(T) : (T)row.GetValue(ordinal);
    }
  }
}
