using System;
using System.Runtime.Serialization;

namespace Galtarix.SAL.Inf
{
	/// <summary>
	/// Base of the licensing exceptions: an error code with its message. The prefix names the
	/// module that raised it and becomes the exception's Source.
	/// </summary>
	[Serializable]
	public class SAException : Exception
	{
		private readonly int m_nError;

		/// <summary>Copies another exception, keeping its code, source and inner exception.</summary>
		public SAException(SAException oException)
			: base(oException.Message, oException.InnerException)
		{
			m_nError = oException.Error;
			Source = oException.Source;
		}

		public SAException(string strPrefix, object oSource, int nError, string strMessage)
			: base(strMessage)
		{
			m_nError = nError;
			Source = BuildSource(strPrefix, oSource);
		}

		/// <summary>The message is formatted with the arguments when there are any.</summary>
		public SAException(string strPrefix, int nError, string strMessage, object[] oArgs, Exception oInner)
			: base(oArgs == null || strMessage == null ? strMessage : string.Format(strMessage, oArgs), oInner)
		{
			m_nError = nError;
			Source = BuildSource(strPrefix, null);
		}

		protected SAException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			m_nError = info.GetInt32("Error");
		}

		/// <summary>The error code, one of SALicErrorCodes for the license client.</summary>
		public int Error
		{
			get { return m_nError; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("Error", m_nError);
		}

		private static string BuildSource(string strPrefix, object oSource)
		{
			string strType = oSource == null ? null : oSource.GetType().Name;
			if (string.IsNullOrEmpty(strPrefix))
				return strType;
			return strType == null ? strPrefix : strPrefix + "." + strType;
		}
	}
}
