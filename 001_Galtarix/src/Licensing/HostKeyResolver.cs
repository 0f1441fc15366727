using System.Collections.Concurrent;
using System.Threading;
using Galtarix.SAL.Client;
using Galtarix.SAL.Common;

namespace Galtarix.Licensing
{
	internal class HostKeyResolver
	{
		private static readonly ConcurrentDictionary<string, ILicenseClient> _clients = new ConcurrentDictionary<string, ILicenseClient>();
		private static readonly ReaderWriterLockSlim _updateLock = new ReaderWriterLockSlim();

		private static string CreateKey(string hostKey)
		{
            SALicSession session = new SALicSession(hostKey);
            // Without a cluster id clients are keyed by machine name, so host keys from the same
            // machine share one key; clustered hosts keep the full host key.
            if (string.IsNullOrEmpty(session.ClusterID))
                return session.MachineName;
            else
                return hostKey;
		}
	}
}
