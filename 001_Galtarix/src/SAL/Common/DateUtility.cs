using System;

namespace Galtarix.SAL.Common
{
	/// <summary>
	/// Date rules of term licenses. Dates are compared by calendar day: a license is usable on its
	/// end date and expired from the day after.
	/// </summary>
	public static class DateUtility
	{
		/// <summary>Marks a date the server did not set.</summary>
		public static readonly DateTime UninitializedDate = DateTime.MinValue;

		public static bool IsExpired(DateTime endDate, DateTime now)
		{
			return endDate != UninitializedDate && endDate.Date < now.Date;
		}

		/// <summary>Active from the start date through the end date, judged on today's UTC date.</summary>
		public static bool IsActive(DateTime startDate, DateTime endDate)
		{
			DateTime today = DateTime.UtcNow.Date;
			return startDate.Date <= today && !IsExpired(endDate, today);
		}
	}
}
