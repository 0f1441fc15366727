using System;
using System.Diagnostics;

namespace Galtarix.SAL.Common
{
	/// <summary>
	/// Writes licensing events to the system event log. Where the event log cannot be written, for
	/// example without rights to create the source, the entry goes to Trace instead.
	/// </summary>
	public static class SAEventLogger
	{
		private const string EventSource = "Galtarix SAL Client";

		public static void WriteToEventLog(string strMessage, EventLogEntryType eType)
		{
			try
			{
				EventLog.WriteEntry(EventSource, strMessage, eType);
			}
			catch (Exception)
			{
				Trace.WriteLine(eType + ": " + strMessage, EventSource);
			}
		}

		public static void WriteErrorToEventLog(string strMessage)
		{
			WriteToEventLog(strMessage, EventLogEntryType.Error);
		}
	}
}
