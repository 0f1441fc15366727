/*
 * Holds the ordered list of licensing servers together with its timing settings, filled from a
 * config store and refreshed once it is older than CacheSeconds. Public readers first call
 * EnsureServerList, which reloads a stale list through LoadServerList and ApplyServerArray. It
 * throws SALicClientException when no usable list results. The servers list object is also the
 * lock for replacing and walking the list; because Monitor locks are re-entrant, a reload
 * triggered on a thread that already holds that lock does not deadlock. The first entry serves as
 * primary and the second as backup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;

namespace Galtarix.Licensing
{
    internal class ServerDirectory
    {
        /// <summary>
        /// This list is only cleared and refilled, never replaced after construction, which is what
        /// lets it act as the lock object.
        /// </summary>
        private List<SALicServerInfo> servers = null;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first EnsureServerList call always loads.
        /// </summary>
        private DateTime lastLoaded;

        /// <summary>
        /// Set only from a list passed to the constructor; when true, more than two servers make
        /// EnsureServerList throw.
        /// </summary>
        private bool remoteSite = false;

        private ILicenseConfigStore configStore = null;

        protected int CacheSeconds;

        private int delaySeconds;
        private int totalTimeoutSeconds;

        private bool useDefaultWebProxy;

        /// <summary>
        /// A given list is kept in memory only; without one the list is read from the configured
        /// location and reloaded once a minute.
        /// </summary>
        public ServerDirectory(SALicServerInfoArray serverList)
        {
            servers = new List<SALicServerInfo>();
            if (serverList != null)
            {
                // A supplied list is wrapped in an adapter so the rest of the class reads it
                // through the same store interface as the configured location.
                configStore = new ServerConfigAdapter(serverList);
                remoteSite = serverList.RemoteSite;
            }
            else
                configStore = new ServerListStore();
            CacheSeconds = 60;
        }

        public void ApplyServerArray(SALicServerInfoArray serverArray)
        {
            if (serverArray != null)
            {
                lock (servers)
                {
                    servers.Clear();
                    foreach (var server in serverArray)
                    {
                        servers.Add(server);
                    }

                    delaySeconds = serverArray.DelaySeconds;
                    totalTimeoutSeconds = serverArray.TotalTimeoutSeconds;
                    useDefaultWebProxy = serverArray.UseDefaultWebProxy;

                    // Stamping the load time here resets the cache age on every path that applies
                    // an array, including saves.
                    lastLoaded = DateTime.Now;
                }
            }
        }

        public SALicServerInfo GetBackupServer()
        {
            EnsureServerList();

            SALicServerInfo backup;
            lock (servers)
            {
                // Index 1 is the backup; with a single server, null is returned instead of
                // throwing.
                backup = servers.Count > 1 ? servers[1] : null;
            }

            return backup;
        }

        public SALicServerInfo FindServerByName(string name)
        {
            // Any exception, including one from EnsureServerList when no servers exist, makes this
            // return null instead of propagating.
            try
            {
                lock (servers)
                {
                    var enumerator = GetServerEnumerator();
                    using (enumerator as IDisposable)
                    {
                        while (enumerator.MoveNext())
                        {
                            var server = (SALicServerInfo) enumerator.Current;
                            // Names are compared case-insensitively by upper-casing both sides.
                            if (server.Name.ToUpper().Equals(name.ToUpper()))
                            {
                                return server;
                            }
                        }
                    }
                }
            }
            catch
            {
            }

            return null;
        }

        public SALicServerInfo GetPrimaryServer()
        {
            EnsureServerList();

            return servers[0];
        }

        public SALicServerInfo GetServerAfter(SALicServerInfo current)
        {
            lock (servers)
            {
                var found = false;
                var enumerator = GetServerEnumerator();
                using (enumerator as IDisposable)
                {
                    while (enumerator.MoveNext())
                    {
                        var saLicServerInfo = (SALicServerInfo) enumerator.Current;
                        if (found)
                        {
                            return saLicServerInfo;
                        }

                        // Returns the entry right after the first one whose name matches current.
                        // For servers A, B, C with current B it returns C; with current C or an
                        // unknown name it returns null.
                        if (current.Matches(saLicServerInfo))
                        {
                            found = true;
                        }
                    }
                }

                return null;
            }
        }

        public IEnumerator GetServerEnumerator()
        {
            EnsureServerList();

            // The enumerator walks the live list, which is why callers hold the lock on it; a List
            // enumerator throws InvalidOperationException if the list changes during enumeration.
            return servers.GetEnumerator();
        }

        private void EnsureServerList()
        {
            var age = DateTime.Now.Subtract(lastLoaded);

            // With CacheSeconds at 60, a list loaded 61 seconds ago is reloaded and one loaded 30
            // seconds ago is reused.
            if (age.TotalSeconds > CacheSeconds)
            {
                var serverArray = LoadServerList();
                ApplyServerArray(serverArray);
            }

            if (servers.Count == 0)
            {
                // The error separates a store with no configured location from one that is
                // configured but yields no servers.
                if (!configStore.IsConfigLocationConfigured())
                {
                    throw new SALicClientException(this, Galtarix.SAL.Client.Constants.SALicErrorCodes.ClientNoServerConfig);
                }

                throw new SALicClientException(this, Galtarix.SAL.Client.Constants.SALicErrorCodes.ClientNoServer);
            }

            if (remoteSite && servers.Count > 2)
            {
                throw new SALicClientException(this, Galtarix.SAL.Client.Constants.SALicErrorCodes.ClientOneServerAtRemote);
            }
        }

        internal SALicServerInfoArray LoadServerListReportingLegacy(out bool servedFromCache)
        {
            var serverList = LoadServerList();
            // The cast requires the store to be a ServerListBase; otherwise an
            // InvalidCastException is thrown.
            var serverListBase = (ServerListBase)configStore;

            servedFromCache = serverListBase.ServedFromCache;
            return serverList;
        }

        public SALicServerInfoArray LoadServerList()
        {
            var serverArray = configStore.LoadServerList(false);
            ApplyServerArray(serverArray);

            return serverArray;
        }

        public void SetEnterpriseAttribute(string name, bool value)
        {
            configStore.SetEnterpriseAttribute(name, value);
        }

        public bool GetEnterpriseAttribute(string name)
        {
            return configStore.GetEnterpriseAttribute(name);
        }

        public void SaveServerList(SALicServerInfoArray serverArray)
        {
            // Saving also applies the array in memory, so readers see the new list without waiting
            // for the cache to age out.
            configStore.SaveServerList(serverArray);
            ApplyServerArray(serverArray);
        }

        public int GetServerCount()
        {
            EnsureServerList();

            return servers.Count;
        }

        /**
         * This can be accessed directly because it is guaranteed to be set with data.
         */
        public int GetDelaySeconds()
        {
            // Calling EnsureServerList first means the value comes from a loaded array; an empty
            // list throws instead of returning the field's zero default.
            EnsureServerList();

            return delaySeconds;
        }

        /**
         * This can be accessed directly because it is guaranteed to be set with data.
         */
        public int GetTotalTimeoutSeconds()
        {
            EnsureServerList();

            return totalTimeoutSeconds;
        }

        /**
         * This can be accessed directly because it is guaranteed to be set with data.
         */
        public bool GetUseDefaultWebProxy()
        {
            EnsureServerList();

            return useDefaultWebProxy;
        }
    }
}
