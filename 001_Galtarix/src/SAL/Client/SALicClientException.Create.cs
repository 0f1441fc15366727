using System;
using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Inf;

namespace Galtarix.SAL.Client
{
	public partial class SALicClientException
	{
		/// <summary>
		/// Turns any exception into a license client exception: a client exception is returned as
		/// it is, another licensing exception keeps its code, anything else becomes ClientUnknown
		/// with the original as inner exception.
		/// </summary>
		public static SALicClientException CreateLicClientException(object oSource, Exception oException)
		{
			if (oException is SALicClientException clientException)
				return clientException;

			if (oException is SAException saException)
				return new SALicClientException(saException);

			return new SALicClientException(SALicErrorCodes.ClientUnknown, oException);
		}
	}
}
