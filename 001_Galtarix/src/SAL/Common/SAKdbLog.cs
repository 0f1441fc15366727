using System;
using System.Diagnostics;

namespace Galtarix.SAL.Common
{
	/// <summary>
	/// Debug trace of one licensing call: entry, log lines, variables and the returned value go to
	/// System.Diagnostics.Trace under the "SAL" category; Dispose writes the exit line.
	/// </summary>
	public class SAKdbLog : IDisposable
	{
		private const string Category = "SAL";
		private readonly string m_strCaller;
		private object m_oReturn;
		private bool m_bHasReturn;

		public SAKdbLog()
		{
			var frame = new StackFrame(1, false);
			var method = frame.GetMethod();
			m_strCaller = method == null || method.DeclaringType == null ? "?" : method.DeclaringType.Name + "." + method.Name;
			Trace.WriteLine("> " + m_strCaller, Category);
		}

		public object Return
		{
			set
			{
				m_oReturn = value;
				m_bHasReturn = true;
			}
		}

		public void Log(string strMessage)
		{
			Trace.WriteLine(m_strCaller + ": " + strMessage, Category);
		}

		public void LogVariable(string strName, object oValue)
		{
			Log(strName + " = " + (oValue ?? "null"));
		}

		public void Dispose()
		{
			Trace.WriteLine("< " + m_strCaller + (m_bHasReturn ? " returns " + (m_oReturn ?? "null") : string.Empty), Category);
		}
	}
}
