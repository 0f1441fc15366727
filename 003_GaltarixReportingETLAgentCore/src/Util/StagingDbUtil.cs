/*
 * Forces dates into the range 1753-01-01 to 9999-12-31 23:59:59 for staging tables, raising
 * earlier dates to the lower bound and lowering later ones to the upper bound.
 */
using System;

namespace Galtarix.Reporting.ETLAgent.Core.Util
{
  /// <summary>
  /// Database data utility for staging tables.
  /// </summary>
  internal class StagingDbUtil : Util.IUtil
  {
    public DateTime GetDBValidDate(DateTime date)
    {
      DateTime validDate = date;
      if (validDate < new DateTime(1753, 1, 1, 0, 0, 0))
      {
        validDate = new DateTime(1753, 1, 1, 0, 0, 0);
      }
      if (validDate > new DateTime(9999, 12, 31, 23, 59, 59))
      {
        validDate = new DateTime(9999, 12, 31, 23, 59, 59);
      }
      return validDate;
    }
  }
}
