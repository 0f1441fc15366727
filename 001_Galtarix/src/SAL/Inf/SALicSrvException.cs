using System;
using System.Runtime.Serialization;

namespace Galtarix.SAL.Inf
{
	/// <summary>
	/// An error reported by the license server, with the response it asks the client to take.
	/// </summary>
	[Serializable]
	public class SALicSrvException : SAException
	{
		private readonly SALicClientErrResponseEnum m_eClientResponse;

		/// <summary>A non-empty info string is appended to the message.</summary>
		public SALicSrvException(string strSource, int nError, SALicClientErrResponseEnum eResponse, string strMessage, string strInfo)
			: base(strSource, null, nError, string.IsNullOrEmpty(strInfo) ? strMessage : strMessage + "; " + strInfo)
		{
			m_eClientResponse = eResponse;
		}

		protected SALicSrvException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			m_eClientResponse = (SALicClientErrResponseEnum)info.GetInt32("ClientResponse");
		}

		public SALicClientErrResponseEnum ClientResponse
		{
			get { return m_eClientResponse; }
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("ClientResponse", (int)m_eClientResponse);
		}
	}
}
