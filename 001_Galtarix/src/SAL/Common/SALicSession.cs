using System;

namespace Galtarix.SAL.Common
{
	/// <summary>
	/// The identity a client presents to the license server. A host key is
	/// "machine|workstation id|cluster id"; the cluster id is empty for an unclustered client.
	/// </summary>
	public class SALicSession
	{
		private const char Separator = '|';

		public SALicSession(string hostKey)
		{
			string[] parts = (hostKey ?? string.Empty).Split(Separator);
			MachineName = parts[0];
			WSID = parts.Length > 1 ? parts[1] : string.Empty;
			ClusterID = parts.Length > 2 ? parts[2] : string.Empty;
		}

		public string MachineName { get; private set; }

		/// <summary>The user on the machine, as domain\user.</summary>
		public string WSID { get; private set; }

		public string ClusterID { get; private set; }

		/// <summary>Host key of the current user on this machine, without a cluster.</summary>
		public static string BuildHostKey()
		{
			return Environment.MachineName + Separator + Environment.UserDomainName + "\\" + Environment.UserName + Separator;
		}
	}
}
