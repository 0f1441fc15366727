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

		/// <summary>
		/// Creates and initialises the shared-feature client of the host key's machine or cluster,
		/// unless it already has one.
		/// </summary>
		internal static void ᐁ(string hostKey, SALicClientOptions options)
		{
			string key = CreateKey(hostKey);
			_updateLock.EnterWriteLock();
			try
			{
				if (_clients.ContainsKey(key))
					return;
				ILicenseClient client = EmptyMarker.Create(hostKey, null);
				client.Init(options);
				_clients[key] = client;
			}
			finally
			{
				_updateLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Drops and disposes the shared-feature client of the host key, if there is one.
		/// </summary>
		internal static void ᐁ(string hostKey)
		{
			ILicenseClient client;
			_updateLock.EnterWriteLock();
			try
			{
				_clients.TryRemove(CreateKey(hostKey), out client);
			}
			finally
			{
				_updateLock.ExitWriteLock();
			}
			if (client != null)
				client.Dispose();
		}

		/// <summary>
		/// The shared-feature client of the host key, or null.
		/// </summary>
		internal static ILicenseClient jd(string hostKey)
		{
			ILicenseClient client;
			_updateLock.EnterReadLock();
			try
			{
				_clients.TryGetValue(CreateKey(hostKey), out client);
			}
			finally
			{
				_updateLock.ExitReadLock();
			}
			return client;
		}
	}
}
