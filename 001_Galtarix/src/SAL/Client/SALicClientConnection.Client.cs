using Galtarix.Licensing;

namespace Galtarix.SAL.Client
{
	public partial class SALicClientConnection
	{
		/// <summary>
		/// Connects as the given host, to the given servers or, when the list is null, to the
		/// configured ones.
		/// </summary>
		internal SALicClientConnection(string hostKey, SALicServerInfoArray serverList)
		{
			HostKey = hostKey;
			_serverList = serverList;
			_client = EmptyMarker.Create(hostKey, serverList);
			_legacyClient = (IRemoteLicenseOperations)_client;
		}

		/// <summary>Hands the outcome of a PPDF background request on to OnBackGroundRequestDone.</summary>
		private void OnPPDFRequestDone(bool success, string message, BackgroundCallbackArguments args)
		{
			var handler = OnBackGroundRequestDone;
			if (handler != null)
				handler(success, message, args);
		}
	}
}
