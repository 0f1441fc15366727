/*
 * Runs licensing operations against a list of license servers and handles connecting, retrying and
 * moving between servers. Most public methods pack their arguments into an object array and pass
 * it to Invoke or InvokeWithOutput, which lead to TryInvokeOnServer. That method holds the
 * syncRoot lock, connects when needed, executes the operation, and asks GetErrorResponse whether
 * to retry, switch server or give up. Connect runs Initialize once, picks a server through
 * SelectServer, and builds a connection whose type depends on settings, port and server version.
 * Feature IDs requested through RequestFeatureLicense are recorded, requested again after each
 * reconnect and released on Dispose. Volume data and the last server name are persisted through
 * LicenseFileStore.
 */
using ACLicInf;
using Galtarix.Licensing.Activation;
using Galtarix.SAL.Client;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Security.Permissions;
using System.Threading;
using Constants = Galtarix.SAL.Client.Constants;

namespace Galtarix.Licensing
{
    internal partial class LicenseClient : ILicenseClient, IDisposable, IRemoteLicenseOperations, IServerChecker
    {
        /// <summary>
        /// Lock object shared by TryInvokeOnServer, Connect and the feature methods. Monitor locks
        /// are reentrant, so the nested path Connect, ReacquireFeatures, RequestFeatureLicense,
        /// Invoke on one thread does not deadlock.
        /// </summary>
        private object syncRoot;

        /// <summary>
        /// Live connection to currentServer. It is null before the first Connect and after
        /// Disconnect, and each Connect replaces it.
        /// </summary>
        private ILicenseConnection connection;

        /// <summary>
        /// Created after the first executed operation on a connection, and only when sessionTimeout
        /// is positive and the client is not stateless. Disconnect disposes it, so each new
        /// connection gets a new timer.
        /// </summary>
        private KeepAliveTimer keepAliveTimer;

        /// <summary>
        /// Defaults to nine minutes in the constructor. Initialize can replace it with a registry
        /// value read as seconds.
        /// </summary>
        private TimeSpan sessionTimeout;

        protected string hostKey;

        /// <summary>
        /// Servers whose file version is at or below this get the non-Ext operation codes through
        /// MapOperation. ToClientInfo also uses it to pick a deserializer. TryInvokeOnServer stores
        /// this version for a server that returns nothing for an Ext operation.
        /// </summary>
        internal static readonly Version ProtocolVersionLimit = new Version(StringDecoder.Decode("ᒚᒗᒜᒗᒙᒗᒞᒜ"));

        /// <summary>
        /// Servers below this version get the V1 WCF connection, and GetConnectedStations skips its
        /// server call for them.
        /// </summary>
        internal static readonly Version ConnectedStationsVersion = new Version(StringDecoder.Decode("ᒛᒗᒚ"));

        internal static readonly Version ActivationCodeVersionLimit = new Version(StringDecoder.Decode("ᒟᒗᒟ"));

        /// <summary>
        /// Static, so each of the two stateless warnings in CreateRemotingConnection is written at
        /// most once per process, across all instances.
        /// </summary>
        private static bool statelessWarningLogged = false;

        private bool retry;

        /// <summary>
        /// Number of server switches RetryLimitReached allows when Retry is true. The constructor
        /// sets 300, and the setter clamps negative values to 0.
        /// </summary>
        private int maxRetries;

        /// <summary>
        /// Source of NextRolloverId. It wraps to 0 once it passes 134217727.
        /// </summary>
        private int rolloverCounter;

        private ServerDirectory serverDirectory;

        private SALicServerInfo currentServer;

        /// <summary>
        /// Set by SaveServerInfoList and by CheckServerAvailability. It makes the next
        /// TryInvokeOnServer reconnect, and SelectServer clears it when it returns the primary
        /// server.
        /// </summary>
        private bool switchToPrimary;

        /// <summary>
        /// When set, SelectServer always returns it. In non-retry mode RetryLimitReached then
        /// allows no server switches.
        /// </summary>
        private SALicServerInfo explicitServer;

        /// <summary>
        /// Set by Dispose so that a failing call during release returns its error at once instead
        /// of entering the retry delays.
        /// </summary>
        private bool disposing;

        /// <summary>
        /// Last volume hash from the server. Each volume call sends it, and it is saved only when
        /// the server returns a different value.
        /// </summary>
        private string volumeData;

        /// <summary>
        /// True after a successful Connect. Disconnect clears it, and so does any failure that is
        /// not a server-reported SALicSrvException.
        /// </summary>
        private bool connected;

        private bool initialized;

        /// <summary>
        /// When true, RequestFeatureLicense and ReleaseFeatureLicense throw NotSupportedException
        /// and no keep-alive timer is created. CreateRemotingConnection clears it for connection
        /// types that do not pass it on.
        /// </summary>
        private bool stateless;

        /// <summary>
        /// Gates the HostKeyResolver calls in Initialize and ResetSharedFeatureConnection.
        /// </summary>
        private bool sharedFeaturesEnabled;

        /// <summary>
        /// Set by CheckServerAvailability and passed as the single argument of the serial-number
        /// and product-code operations. Each of those methods clears it after a successful call, so
        /// only the first such call after a check sends true.
        /// </summary>
        private bool refreshProductInfo;

        /// <summary>
        /// When non-empty, CreateRemotingConnection builds the connection type that takes this key
        /// and rParamsValue, whatever the port or version of the server.
        /// </summary>
        private string rParamsKey;

        private string rParamsValue;

        /// <summary>
        /// Static cache of server file versions keyed by server name and shared by every instance.
        /// GetServerFileVersion fills it, Connect updates it when the version changes during
        /// connect, and TryInvokeOnServer lowers it to ProtocolVersionLimit.
        /// </summary>
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, Version> serverVersions = new System.Collections.Concurrent.ConcurrentDictionary<string, Version>();

        private string debugName;

        private int instanceId;

        /// <summary>
        /// Feature license IDs held through RequestFeatureLicense, stored as keys. The stored value
        /// is always 1 and is never read.
        /// </summary>
        private Hashtable requestedFeatures;

        /// <summary>
        /// Incremented on each Connect and wrapped to 0 past 16777215. It goes into the keep-alive
        /// timer name.
        /// </summary>
        private int connectionNumber;

        /// <summary>
        /// Virtual so a subclass can change where volume data lives. Initialize reads it once,
        /// through LoadVolumeData, after the first connection.
        /// </summary>
        public virtual string OnVolumeDataLoad()
        {
            return LicenseFileStore.ReadValue(StringDecoder.Decode("ᒿᓘᓕᓞᓖᓎ"));
        }

        /// <summary>
        /// Called through SaveVolumeData only when a volume call returns a hash that differs from
        /// volumeData.
        /// </summary>
        public virtual void OnVolumeDataSave(string strVol)
        {
            try
            {
                LicenseFileStore.WriteValue(StringDecoder.Decode("ᒿᓘᓕᓞᓖᓎ"), strVol);
            }
            catch (SALicClientException e)
            {
                CreateClientException(e);
            }
        }

        /// <summary>
        /// Called by SelectServer and CheckServerAvailability to remember the server chosen, so a
        /// later instance can start from it.
        /// </summary>
        public virtual void OnLastServerSave(string strLastServer)
        {
            try
            {
                LicenseFileStore.WriteValue(StringDecoder.Decode("ᒵᓊᓜᓝᒼᓎᓛᓟᓎᓛ"), strLastServer);
            }
            catch (SALicClientException e)
            {
                CreateClientException(e);
            }
        }

        /// <summary>
        /// SelectServer reads this only when no server has been chosen yet. A null result, or a
        /// name no longer in the directory, makes it fall back to the primary server.
        /// </summary>
        public virtual string OnLastServerLoad()
        {
            return LicenseFileStore.ReadValue(StringDecoder.Decode("ᒵᓊᓜᓝᒼᓎᓛᓟᓎᓛ"));
        }

        public string ServerName
        {
            get
            {
                // Returns an empty string rather than null while no server is chosen or the server
                // has no name.
                if (currentServer == null || currentServer.Name == null) return string.Empty;

                return currentServer.Name;
            }
        }

        public SALicServerInfo Server
        {
            get { return currentServer; }
        }

        public virtual int InstanceID
        {
            get { return instanceId; }
            set { instanceId = value; }
        }

        public string ServerBootGuid
        {
            get
            {
                // Without a connection it reports the Guid.Empty string. RetryLimitReached and
                // ResetSharedFeatureConnection treat that value as "no boot id known".
                if (connection == null)
                    return Guid.Empty.ToString();

                return connection.ServerBootGuid;
            }
        }

        /// <summary>
        /// Uses a host key built by SALicSession and no initial server list, leaving the server
        /// directory to supply the servers.
        /// </summary>
        public LicenseClient()
            : this(SALicSession.BuildHostKey(), null)
        {
        }

        /// <summary>
        /// Narrows through ToLong, so boxed int, short and long values are all accepted. Any other
        /// boxed type fails inside ToLong.
        /// </summary>
        public static int ConvertToInt(object e)
        {
            return (int)ToLong(e);
        }

        /// <summary>
        /// Only sets defaults. Nothing connects here, because the first Invoke triggers Initialize
        /// and Connect.
        /// </summary>
        public LicenseClient(string strHostKey, SALicServerInfoArray serverList = null)
        {
            syncRoot = new object();
            sessionTimeout = TimeSpan.FromMinutes(9);
            requestedFeatures = new Hashtable(53);
            // Used only when Retry is true. Otherwise RetryLimitReached derives the budget from
            // the server count.
            maxRetries = 300;
            volumeData = StringDecoder.Decode("");
            bz = 3;
            debugName = GetHashCode().ToString();
            serverDirectory = new ServerDirectory(serverList);
            hostKey = strHostKey;
        }

        public string GetHostKey()
        {
            string result = hostKey;
            return result;
        }

        /// <summary>
        /// Reads one value under HKEY_LOCAL_MACHINE in the given registry view. It returns null
        /// when the subkey is missing, and also when the value is absent or not an int, because "as
        /// int?" yields null for any other type. Exceptions from opening the key reach the catch in
        /// Initialize.
        /// </summary>
        private int? ReadSessionTimeout(Microsoft.Win32.RegistryView view)
        {
            string name = StringDecoder.Decode("ᒼᒸᒯᒽᓀᒪᒻᒮᓅᒴᓘᓏᓊᓡᓅᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝ");
            string name2 = StringDecoder.Decode("ᒫᓊᓌᓔᓐᓛᓘᓞᓗᓍᒹᓒᓗᓐᓎᓛᒲᓗᓝᓎᓛᓟᓊᓕᒼᓎᓌ");
            using (Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.RegistryKey.OpenBaseKey(
                Microsoft.Win32.RegistryHive.LocalMachine, view))
            using (Microsoft.Win32.RegistryKey registryKey2 = registryKey.OpenSubKey(name, false))
            {
                if (registryKey2 == null)
                    return null;

                return registryKey2.GetValue(name2, null) as int?;
            }
        }

        public void SetExplicitServerName(string strServerName)
        {
            // A null or empty name clears the explicit server, and selection goes back to the
            // directory order.
            if (string.IsNullOrEmpty(strServerName))
                explicitServer = null;
            else
            {
                // Reloads the stored server list into the directory first, so a server saved since
                // this client was built can be found by name. A null load keeps the current
                // directory.
                SALicServerInfoArray sALicServerInfoArray = serverDirectory.LoadServerList();
                if (sALicServerInfoArray != null)
                    serverDirectory.ApplyServerArray(sALicServerInfoArray);

                explicitServer = serverDirectory.FindServerByName(strServerName);
                // An unknown name throws ClientNoExplicitServer, with the name formatted into the
                // message, and leaves explicitServer null.
                if (explicitServer == null)
                {
                    Constants.SALicErrorCodes sALicErrorCodes = Constants.SALicErrorCodes.ClientNoExplicitServer;
                    string message = new SALicClntRes().GetFormattedString((int)sALicErrorCodes, new object[]
					{
						strServerName
					});
                    throw CreateClientException(sALicErrorCodes, message);
                }
            }
        }

        /// <summary>
        /// Accepts the object as given, without a directory lookup. Null clears the explicit
        /// server.
        /// </summary>
        public void SetExplicitServerInfo(SALicServerInfo serverInfo)
        {
            explicitServer = serverInfo;
        }

        private void Initialize()
        {
            // Read the session timeout from the registry. Keep the default when it is
            // missing or not positive.
            try
            {
                // The 64-bit registry view is read first and the 32-bit view only when it yields
                // nothing. A value of 300 gives a five-minute timeout, while 0 or a negative value
                // keeps nine minutes.
                int? timeout = ReadSessionTimeout(Microsoft.Win32.RegistryView.Registry64);
                if (!timeout.HasValue)
                {
                    timeout = ReadSessionTimeout(Microsoft.Win32.RegistryView.Registry32);
                }

                if (timeout.HasValue && timeout.Value > 0)
                {
                    sessionTimeout = TimeSpan.FromSeconds(timeout.Value);
                }
            }
            catch
            {
                // Use default timeout
            }

            // Must be set before Invoke below. That Invoke goes through TryInvokeOnServer to
            // Connect, which would otherwise call Initialize again.
            initialized = true;
            disposing = false;
            // Clearing the server makes the Init call below run SelectServer, which opens the
            // first connection.
            currentServer = null;
            Invoke(Constants.SALicOperationEnum.Init, null);
            // Volume data is loaded after the first connection and then kept in memory. Only
            // changed hashes are written back.
            volumeData = LoadVolumeData();

            if (sharedFeaturesEnabled)
            {
                // Builds fixed options with persistence off and stateless false, then passes them
                // with hostKey to HostKeyResolver.
                var options = new SALicClientOptions()
                {
                    DebugName = debugName,
                    InstanceID = instanceId,
                    PersistSharedFeatures = PersistSharedFeaturesMode.Off,
                    Stateless = false
                };

                HostKeyResolver.ᐁ(hostKey, options);
            }
        }

        /// <summary>
        /// Unboxes long, int or short directly. Anything else goes through an unboxing cast to
        /// long, so a boxed type such as decimal throws InvalidCastException and null throws
        /// NullReferenceException.
        /// </summary>
        public static long ToLong(object e)
        {
            if (e is long longValue)
                return longValue;

            if (e is int intValue)
                return intValue;

            if (e is short shortValue)
                return shortValue;

            return (long)e;
        }

        /// <summary>
        /// Opens a new connection for currentServer and restores held features. Steps: run
        /// Initialize once, choose the server, close the old connection, acquire the remoting
        /// channel, build and connect the new connection, refresh the version cache, then
        /// re-request features. Callers are TryInvokeOnServer and Initialize through Invoke.
        /// </summary>
        private void Connect(bool selectServer, SALicServerInfo server)
        {
            using (SAKdbLog sAKdbLog = new SAKdbLog())
            {
                if (!initialized)
                    Initialize();

                lock (GetSyncRoot())
                {
                    // A caller-given server that differs from the current one takes over.
                    // Otherwise a new server is chosen only when a switch was asked for, a move to
                    // primary is pending, or no server is chosen yet.
                    if (server != null && !server.Matches(currentServer))
                        currentServer = server;
                    else if (selectServer || switchToPrimary || currentServer == null)
                    {
                        currentServer = SelectServer();
                        sAKdbLog.Log(StringDecoder.Decode("ᒷᓎᓡᓝᒉᓜᓎᓛᓟᓎᓛᒉᓒᓜᒉ") + currentServer.Name);
                    }
                    try
                    {
                        // Counts connections for the keep-alive timer name: 16777215 is the last
                        // value, and the next Connect sets 0.
                        connectionNumber++;
                        if (connectionNumber > 16777215)
                            connectionNumber = 0;

                        // Disconnect releases the remoting channel, and the AcquireChannel call
                        // below takes it again. Each connection therefore runs between one acquire
                        // and one release.
                        Disconnect();
                    }
                    catch (Exception e2)
                    {
                        throw CreateClientException(e2);
                    }

                    RemotingLicenseClient.AcquireChannel();

                    connection = CreateRemotingConnection(currentServer, debugName, InstanceID);
                    // The version is read before Connect and compared afterwards. The shared cache
                    // changes only when connecting reported a different version.
                    Version serverFileVersion = connection.ServerFileVersion;

                    // Delay seconds from the directory are converted to milliseconds, so 10
                    // seconds becomes 10000.
                    connection.ConnectionTimeoutMilliSeconds = 1000 * serverDirectory.GetDelaySeconds();
                    connection.UseDefaultWebProxy = serverDirectory.GetUseDefaultWebProxy();
                    connection.Connect();

                    if (serverFileVersion != connection.ServerFileVersion)
                        serverVersions[currentServer.Name] = connection.ServerFileVersion;

                    sAKdbLog.Log(StringDecoder.Decode("ᒬᓘᓗᓗᓎᓌᓝᓎᓍᒉᓝᓘᒉ") + currentServer.Name);
                    connected = true;
                    // Runs inside the lock on the new connection. Each recorded feature is
                    // requested again, and a failure here leaves Connect as an exception.
                    ReacquireFeatures();
                }
            }
        }

        /// <summary>
        /// Disposes the keep-alive timer, then the connection, then releases the channel. Errors
        /// from disposing the timer are swallowed so the connection is still disposed.
        /// </summary>
        private void Disconnect()
        {
            if (keepAliveTimer != null)
            {
                try
                {
                    keepAliveTimer.Dispose();
                }
                catch (Exception)
                {
                }

                keepAliveTimer = null;
            }

            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }

            RemotingLicenseClient.ReleaseChannel();
            connected = false;
        }

        public void ClientDispose()
        {
            Dispose();
        }

        private bool disposed = false;

        /// <summary>
        /// Runs only once. disposing is set before features are released, so a failed release
        /// returns its error at once instead of retrying. All exceptions are swallowed, and
        /// disposed is set even when release or disconnect failed.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                disposing = true;
                try
                {
                    ReleaseAllFeatures();
                    Disconnect();
                }
                catch
                {
                }
                disposed = true;
            }
        }

        public int MaxRetries
        {
            get { return maxRetries; }
            set
            {
                // Negative values are stored as 0.
                if (value < 0)
                    maxRetries = 0;
                else
                    maxRetries = value;
            }
        }

        public bool Retry
        {
            get { return retry; }
            set { retry = value; }
        }

        public DateTime GetServerDate()
        {
            // The cast throws when the server returns anything other than a DateTime.
            var execute = Invoke(Constants.SALicOperationEnum.GetServerDate, null);

            return (DateTime)execute;
        }

        public void Ping()
        {
            Invoke(Constants.SALicOperationEnum.Ping, null);
        }

        public int GetVersion()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetVersion, null);
            return ConvertToInt(execute);
        }

        public int GetActivationChecksum()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetActivationChecksum, null);

            return ConvertToInt(execute);
        }

        public int GetProductSerialNumber()
        {
            // The refresh flag is cleared only after the call succeeds. If the call throws, the
            // next product-information call still sends true.
            var execute = Invoke(Constants.SALicOperationEnum.GetAscentSerialNumber, new object[] { refreshProductInfo });
            int result = ConvertToInt(execute);
            refreshProductInfo = false;
            return result;
        }

        public string GetDisplayProductSerialNumber()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetDisplayAscentSerialNumber, new object[] { refreshProductInfo });
            refreshProductInfo = false;
            return (string)execute;
        }

        public string GetRealDisplayProductSerialNumber()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetRealDisplayAscentSerialNumber, new object[] { refreshProductInfo });
            refreshProductInfo = false;
            return (string)execute;
        }

        public bool IsEvaluationMode()
        {
            var execute = Invoke(Constants.SALicOperationEnum.IsEvaluationMode, null);

            return (bool)execute;
        }

        public bool IsNamedUserLicense(int nLicenseID)
        {
            // A local range check with no server call: 4000 and 4499 give true, and 4500 gives
            // false.
            return nLicenseID >= 4000 && nLicenseID <= 4499;
        }

        public void RequestFeatureLicense(int nLicenseID, ref int nChallenge)
        {
            // Feature requests are refused on a stateless connection, so no ID is ever recorded in
            // that mode.
            if (stateless)
            {
                string msg = StringDecoder.Decode("ᒽᓑᓒᓜᒉᓖᓎᓝᓑᓘᓍᒉᓒᓜᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓜᓝᓊᓝᓎᓕᓎᓜᓜᒉᓖᓘᓍᓎᒗ");
                throw new NotSupportedException(msg);
            }

            lock (GetSyncRoot())
            {
                // An ID already held is released and then requested again, so the server sees one
                // grant per ID from this client.
                if (requestedFeatures.Contains(nLicenseID))
                {
                    ReleaseFeature(nLicenseID);
                    requestedFeatures.Remove(nLicenseID);
                }

                RequestFeature(nLicenseID, ref nChallenge);
                // The ID is recorded only after RequestFeature returns. A request that throws
                // leaves it out of the table, so it is not requested again on reconnect.
                requestedFeatures.Add(nLicenseID, 1);
            }
        }

        public void CheckFeatureLicense(int nLicenseID, ref int nChallenge)
        {
            // The challenge goes in as input and is replaced by the first output value. Nothing is
            // recorded in requestedFeatures.
            object[] array = new object[] { nLicenseID, nChallenge };
            object[] nParams = null;
            InvokeWithOutput(Constants.SALicOperationEnum.CheckFeatureLicense, array, ref nParams);

            nChallenge = ConvertToInt(nParams[0]);
        }

        /// <summary>
        /// Runs the same check as CheckFeatureLicense through TryInvoke. A failure, after the usual
        /// retry handling, comes back through the exception out parameter instead of being thrown.
        /// The challenge is updated only on success.
        /// </summary>
        public bool IsFeatureLicenseAvailable(int nLicenseID, ref int nChallenge, out Exception exception)
        {
            object[] array = new object[] { nLicenseID, nChallenge };
            object[] nParams = null;
            exception = null;

            TryInvoke(Constants.SALicOperationEnum.CheckFeatureLicense, array, ref nParams, ref exception);

            if (exception == null)
            {
                nChallenge = ConvertToInt(nParams[0]);
                return true;
            }

            return false;
        }

        public void ReleaseFeatureLicense(int nLicenseID)
        {
            if (stateless)
            {
                string msg = StringDecoder.Decode("ᒽᓑᓒᓜᒉᓖᓎᓝᓑᓘᓍᒉᓒᓜᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒉᓒᓗᒉᓜᓝᓊᓝᓎᓕᓎᓜᓜᒉᓖᓘᓍᓎᒗ");
                throw new NotSupportedException(msg);
            }

            lock (GetSyncRoot())
            {
                // A negative ID releases every recorded feature. A non-negative ID that was never
                // requested is ignored without contacting the server.
                if (nLicenseID >= 0)
                {
                    if (requestedFeatures.Contains(nLicenseID))
                    {
                        // The ID is removed before the server release. If ReleaseFeature throws,
                        // the ID is already dropped locally and will not be requested again on
                        // reconnect.
                        requestedFeatures.Remove(nLicenseID);
                        ReleaseFeature(nLicenseID);
                    }
                }
                else
                {
                    ReleaseAllFeatures();
                }
            }
        }

        public long UseVolumeLicense(int nLicenseID, long nUnits, ref int nChallenge)
        {
            // Arguments are the license, the units narrowed to int, the stored hash, the challenge
            // and a new rollover id. Output slot 0 is the new hash and slot 1 the new challenge.
            // Units above int.MaxValue throw before any server call.
            string hash = volumeData;
            object[] array = new object[]
            {
                nLicenseID,
                ToChecked32(nUnits, StringDecoder.Decode("ᓗᒾᓗᓒᓝᓜ")),
                hash,
                nChallenge,
                NextRolloverId()
            };
            object[] nParams = null;
            var execute = InvokeWithOutput(Constants.SALicOperationEnum.UseVolumeLicense2, array, ref nParams);
            long result = ToLong(execute);
            hash = (string)nParams[0];
            nChallenge = ConvertToInt(nParams[1]);
            // The hash is written to storage only when it changed, so repeated calls with a stable
            // hash cause no writes.
            if (!hash.Equals(volumeData))
            {
                volumeData = hash;
                SaveVolumeData(volumeData);
            }

            return result;
        }

        public long UseVolumeLicenseWithRollover(int nLicenseID, long nUnits, out int nRolloverID, out long nRolloverUnits, ref int nChallenge, bool bCheckForBackgroundException)
        {
            return UseVolumeLicenseWithRolloverCore(nLicenseID, nUnits, out nRolloverID, out nRolloverUnits, ref nChallenge, bCheckForBackgroundException);
        }

        /// <summary>
        /// The request array carries -1 and 0 in its third and fourth slots. The outputs return in
        /// a separate array: rollover id, rollover units, hash, then challenge. The hash is then
        /// persisted just as in UseVolumeLicense.
        /// </summary>
        private long UseVolumeLicenseWithRolloverCore(int licenseId, long units, out int rolloverId, out long rolloverUnits, ref int challenge, bool checkForBackgroundException)
        {
            string hash = volumeData;
            object[] array = new object[] { licenseId, ToChecked32(units, StringDecoder.Decode("ᓗᒾᓗᓒᓝᓜ")), -1, 0, hash, challenge, NextRolloverId(), checkForBackgroundException };
            object[] nParams = null;
            var execute = InvokeWithOutput(Constants.SALicOperationEnum.UseVolumeLicenseWithRollover2, array, ref nParams);
            long result = ToLong(execute);
            rolloverId = ConvertToInt(ToLong(nParams[0]));
            rolloverUnits = ToLong(nParams[1]);
            hash = (string)nParams[2];
            challenge = ConvertToInt(ToLong(nParams[3]));
            if (!hash.Equals(volumeData))
            {
                volumeData = hash;
                SaveVolumeData(volumeData);
            }

            return result;
        }

        public SALicClientInfo GetLicenseInfoFromID(int nLicenseID)
        {
            // Passes both the Ext and the plain operation code for ID lookups.
            return ᐁ(nLicenseID, Constants.SALicOperationEnum.GetLicenseInfoExtFromID, Constants.SALicOperationEnum.GetLicenseInfoFromID);
        }

        public SALicClientInfo GetLicenseInfoFromIndex(int nIndex)
        {
            return ᐁ(nIndex, Constants.SALicOperationEnum.GetLicenseInfoExtFromIndex, Constants.SALicOperationEnum.GetLicenseInfoFromIndex);
        }

        /// <summary>
        /// Null bytes give null. Otherwise the current connection's version picks the deserializer:
        /// at or below ProtocolVersionLimit uses DeserializeClientInfo, and newer versions use
        /// DeserializeClientInfoLegacy. This needs a live connection.
        /// </summary>
        private SALicClientInfo ToClientInfo(byte[] e)
        {
            if (e != null)
            {
                if (connection.ServerFileVersion <= ProtocolVersionLimit)
                {
                    return DeserializeClientInfo(e);
                }

                return DeserializeClientInfoLegacy(e);
            }

            return null;
        }

        public static SALicClientInfo DeserializeClientInfo(byte[] e)
        {
            // Throws InvalidCastException when the payload does not deserialize to an
            // ILicenseInfo.
            var iLicenseInfo = (ILicenseInfo)LicensingDeserializationBinder.DeserializeObject(e);
            var result = new SALicClientInfo(iLicenseInfo);

            return result;
        }

        public static SALicClientInfo DeserializeClientInfoLegacy(byte[] e)
        {
            // Decodes the bytes as UTF-8 text and replaces two fixed substrings. It then
            // re-encodes the text and deserializes it as ILicenseInfoExt before wrapping it.
            string @string = System.Text.Encoding.UTF8.GetString(e);
            @string = @string.Replace(StringDecoder.Decode("ᒥᒵᓒᓌᓎᓗᓜᓎᒲᓗᓏᓘᓈᓡᒙᒙᒛᒫᓈ"), StringDecoder.Decode("ᒥᒼᒪᒵᓒᓌᓎᓗᓜᓎᒲᓗᓏᓘᓈᓡᒙᒙᒛᒫᓈ"));
            @string = @string.Replace(StringDecoder.Decode("ᒥᒘᒵᓒᓌᓎᓗᓜᓎᒲᓗᓏᓘᓈᓡᒙᒙᒛᒫᓈ"), StringDecoder.Decode("ᒥᒘᒼᒪᒵᓒᓌᓎᓗᓜᓎᒲᓗᓏᓘᓈᓡᒙᒙᒛᒫᓈ"));
            e = System.Text.Encoding.UTF8.GetBytes(@string);
            ILicenseInfoExt iLicenseInfoExt = (ILicenseInfoExt)LicensingDeserializationBinder.DeserializeObject(e);
            SALicClientInfo result = new SALicClientInfo((ILicenseInfo)iLicenseInfoExt);
            return result;
        }

        public void SetLicenseName(int nLicenseID, string strName)
        {
            Invoke(Constants.SALicOperationEnum.SetLicenseName, new object[]
			{
				nLicenseID,
				strName
			});
        }

        public void CheckForBackgroundException()
        {
            // A background error reported by the server surfaces here through the normal retry
            // handling and is then thrown.
            Invoke(Constants.SALicOperationEnum.CheckForBackgroundException, null);
        }

        public string GetExpireSoonWarning()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetExpireSoonWarning, null);

            return (string)execute;
        }

        public void RemoteCheckOutFeature(string strClientSiteGuid, string strCentralSiteGuid, int nLicenseID, long nUnits, ref int nChallenge)
        {
            // Units above int.MaxValue throw ArgumentException before the call. The server's
            // challenge comes back in output slot 0.
            object[] array = new object[]
            {
                strClientSiteGuid,
                strCentralSiteGuid,
                nLicenseID,
                ToChecked32(nUnits, StringDecoder.Decode("ᓗᒾᓗᓒᓝᓜ")),
                nChallenge
            };
            object[] nParams = null;
            InvokeWithOutput(Constants.SALicOperationEnum.RemoteCheckOutFeature, array, ref nParams);

            nChallenge = ConvertToInt(nParams[0]);
        }

        public void RemoteCheckInFeatures(string strClientSiteGuid, string strCentralSiteGuid)
        {
            Invoke(Constants.SALicOperationEnum.RemoteCheckInFeatures, new object[]
			{
				strClientSiteGuid,
				strCentralSiteGuid
			});
        }

        public string GetRemoteActivationCode(string strClientSiteGuid, string strCentralSiteGuid, ref int nChallenge)
        {
            object[] array = new object[]
            {
                strClientSiteGuid,
                strCentralSiteGuid,
                nChallenge
            };
            object[] nParams = null;
            var execute = InvokeWithOutput(Constants.SALicOperationEnum.GetRemoteActivationCode, array, ref nParams);

            nChallenge = ConvertToInt(nParams[0]);
            return (string)execute;
        }

        public virtual void SetRemoteActivationCode(string strCode, int nClientChallenge, int nClientResponse)
        {
            object[] array = new object[]
            {
                strCode,
                nClientChallenge,
                nClientResponse
            };
            // The code is always written to the primary server, whichever server this client is
            // using. InvokeOnPrimary also moves the main connection to the primary.
            InvokeOnPrimary(Constants.SALicOperationEnum.SetRemoteActivationCode, array);

            // The backup is updated only for a non-empty code, and only when the server reports
            // that license 531 is absent.
            if (!string.IsNullOrEmpty(strCode) && !HasLicense(531))
            {
                // Backup central server
                InvokeOnBackupServer(Constants.SALicOperationEnum.SetRemoteBackupActivationCode, array);
            }
        }

        public void SetRemoteClientInfo(string strClientSiteGuid, string strClientSiteName, string strCentralSiteGuid)
        {
            Invoke(Constants.SALicOperationEnum.SetRemoteClientInfo, new object[]
			{
				strClientSiteGuid,
				strClientSiteName,
				strCentralSiteGuid
			});
        }

        public long GetRemoteClientCount()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetRemoteClientCount, null);

            return ToLong(execute);
        }

        public void GetRemoteClientInfo(long nClientIndex, ref string strClientSiteGuid, ref string strClientSiteName, ref string strCentralSiteGuid)
        {
            // The index is narrowed to int. The three strings are sent as inputs, and output slots
            // 0 to 2 replace them.
            object[] array = new object[]
            {
                ToChecked32(nClientIndex, StringDecoder.Decode("ᓗᒬᓕᓒᓎᓗᓝᒲᓗᓍᓎᓡ")),
                strClientSiteGuid,
                strClientSiteName,
                strCentralSiteGuid
            };
            object[] nParams = null;
            InvokeWithOutput(Constants.SALicOperationEnum.GetRemoteClientInfo, array, ref nParams);

            strClientSiteGuid = (string)nParams[0];
            strClientSiteName = (string)nParams[1];
            strCentralSiteGuid = (string)nParams[2];
        }

        public int GetRemoteClientVersion(string strClientSiteGuid, string strCentralSiteGuid)
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetRemoteClientVersion, new object[]
			{
				strClientSiteGuid,
				strCentralSiteGuid
			});

            return ConvertToInt(execute);
        }

        public long GetRemoteClientFeatureCount(string strClientSiteGuid, string strCentralSiteGuid)
        {
            object execute = Invoke(Constants.SALicOperationEnum.GetRemoteClientFeatureCount, new object[]
			{
				strClientSiteGuid,
				strCentralSiteGuid
			});

            return ConvertToInt(execute);
        }

        public void GetRemoteClientFeature(string strClientSiteGuid, string strCentralSiteGuid, long nFeatureIndex, ref int nLicenseID, ref long nUnits)
        {
            // The feature index and units are narrowed to int on input. The license ID and units
            // come back in output slots 0 and 1.
            object[] array = new object[]
            {
                strClientSiteGuid,
                strCentralSiteGuid,
                ToChecked32(nFeatureIndex, StringDecoder.Decode("ᓗᒯᓎᓊᓝᓞᓛᓎᒲᓗᓍᓎᓡ")),
                nLicenseID,
                ToChecked32(nUnits, StringDecoder.Decode("ᓗᒾᓗᓒᓝᓜ"))
            };
            object[] nParams = null;
            InvokeWithOutput(Constants.SALicOperationEnum.GetRemoteClientFeature, array, ref nParams);

            nLicenseID = ConvertToInt(nParams[0]);
            nUnits = ConvertToInt(nParams[1]);
        }

        public string GetCurrentVolumeActivation(ref int nChallenge)
        {
            object[] array = new object[]
            {
                nChallenge
            };
            object[] nParams = null;
            // Always read from the primary server. The challenge is replaced from output slot 0.
            var execute = InvokeOnPrimary(Constants.SALicOperationEnum.GetCurrentVolumeActivation, array, ref nParams);

            nChallenge = ConvertToInt(nParams[0]);
            return (string)execute;
        }

        /// <summary>
        /// Does nothing when the directory has no backup server. Otherwise it first requires the
        /// primary to pass CheckEnterpriseLicense. It then opens a separate short-lived connection
        /// that leaves currentServer and connection untouched and does not retry. A failure is
        /// wrapped with the server name formatted into the message.
        /// </summary>
        private void InvokeOnBackupServer(Constants.SALicOperationEnum operation, object[] parameters)
        {
            SALicServerInfo sALicServerInfo = serverDirectory.GetBackupServer();
            if (sALicServerInfo != null)
            {
                CheckEnterpriseLicense();
                using (ILicenseConnection backupConnection = CreateRemotingConnection(sALicServerInfo, debugName, InstanceID))
                {
                    try
                    {
                        backupConnection.ConnectionTimeoutMilliSeconds = serverDirectory.GetDelaySeconds() * 1000;
                        backupConnection.Connect();
                        backupConnection.Execute(operation, parameters);
                    }
                    catch (Exception ex)
                    {
                        string message = string.Format(StringDecoder.Decode("ᓤᒙᓦᒉᒑᓤᒚᓦᒒ"), ex.Message, backupConnection.ServerName);
                        throw CreateClientException(new Exception(message, ex));
                    }
                }
            }
        }

        private object InvokeOnPrimary(Constants.SALicOperationEnum operation, object[] parameters)
        {
            object[] array = null;
            var execute = InvokeOnPrimary(operation, parameters, ref array);

            return execute;
        }

        private object InvokeOnPrimary(Constants.SALicOperationEnum operation, object[] parameters, ref object[] output)
        {
            // Passing the primary server makes TryInvokeOnServer reconnect the main connection to
            // it when needed. With a given server, the retry loop never moves to another server.
            var execute = InvokeOnServer(serverDirectory.GetPrimaryServer(), operation, parameters, ref output);

            return execute;
        }

        private void CheckEnterpriseLicense()
        {
            // Checks feature license 15 on the primary with a zero challenge. Any failure is
            // logged to the event log and turned into ClientRemoteBackupNoEnterprise.
            int nChallenge = 0;
            object[] nParams = new object[]
            {
                15,
                nChallenge
            };
            object[] tmp = null;
            try
            {
                InvokeOnPrimary(Constants.SALicOperationEnum.CheckFeatureLicense, nParams, ref tmp);
            }
            catch (Exception ex)
            {
                SAEventLogger.WriteErrorToEventLog(StringDecoder.Decode("ᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗᒮᓗᓝᓎᓛᓙᓛᓒᓜᓎᒬᓑᓎᓌᓔᒣᒉ") + ex.Message);
                throw CreateClientException(Constants.SALicErrorCodes.ClientRemoteBackupNoEnterprise);
            }
        }

        public void SetVolumeActivation(string strCode, int nClientChallenge, int nClientResponse)
        {
            // The activation is set on the primary first. The backup expiration reset then reuses
            // the same challenge and response, and is skipped when no backup server exists.
            InvokeOnPrimary(Constants.SALicOperationEnum.SetVolumeActivation, new object[]
			{
				strCode,
				nClientChallenge,
				nClientResponse
			});
            InvokeOnBackupServer(Constants.SALicOperationEnum.ResetRemoteBackupExpiration, new object[]
			{
				nClientChallenge,
				nClientResponse
			});
        }

        public string GetLastVolumeActivation()
        {
            var execute = InvokeOnPrimary(Constants.SALicOperationEnum.GetLastVolumeActivation, null);

            return (string)execute;
        }

        public string UseVolumeActivations(string strOldCode, string strNewCode, ref int nChallenge)
        {
            // Each call takes a new rollover id. The server's challenge comes back in output slot
            // 0.
            object[] array = new object[]
            {
                strOldCode,
                strNewCode,
                nChallenge,
                NextRolloverId()
            };
            object[] nParams = null;
            var execute = InvokeWithOutput(Constants.SALicOperationEnum.UseVolumeActivations, array, ref nParams);

            nChallenge = ConvertToInt(nParams[0]);
            return (string)execute;
        }

        /// <summary>
        /// Virtual, with a fixed order of checks. A non-empty rParamsKey wins, then port 2424 gives
        /// the remoting client, then a version below ConnectedStationsVersion gives the V1 WCF
        /// connection, and all other cases get V2 with the stateless flag. Each branch except V2
        /// clears stateless.
        /// </summary>
        protected virtual ILicenseConnection CreateRemotingConnection(SALicServerInfo serverInfo, string name, int instanceID)
        {
            // Looked up before any branch, so a port other than 2424 with no cached version causes
            // a version query to that server.
            Version serverFileVersion = GetServerFileVersion(serverInfo);
            if (!string.IsNullOrEmpty(rParamsKey))
            {
                stateless = false;
                return new TotalAgilityLicenseConnection(serverInfo, name, instanceID, hostKey, serverFileVersion, rParamsKey, rParamsValue);
            }
            if (serverInfo.PortNumber == 2424)
            {
                // A stateless request on this port is logged as a warning once per process and
                // then turned off.
                if (stateless && !statelessWarningLogged)
                {
                    SAEventLogger.WriteToEventLog(StringDecoder.Decode("ᒪᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗᒉᓛᓎᓚᓞᓎᓜᓝᓎᓍᒉᓜᓝᓊᓝᓎᓕᓎᓜᓜᒉᓕᓒᓌᓎᓗᓜᓒᓗᓐᒉᓖᓘᓍᓎᒉᓋᓞᓝᒉᓛᓎᓖᓘᓝᓒᓗᓐᒉᓖᓘᓍᓎᒉᓍᓘᓎᓜᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᒉᓒᓝᒗ"), EventLogEntryType.Warning);
                    statelessWarningLogged = true;
                }
                stateless = false;
                return new RemotingLicenseClient(serverInfo, name, instanceID, hostKey, serverFileVersion);
            }
            if (serverFileVersion < ConnectedStationsVersion)
            {
                if (stateless)
                {
                    if (!statelessWarningLogged)
                    {
                        SAEventLogger.WriteToEventLog(StringDecoder.Decode("ᒪᓙᓙᓕᓒᓌᓊᓝᓒᓘᓗᒉᓛᓎᓚᓞᓎᓜᓝᓎᓍᒉᓜᓝᓊᓝᓎᓕᓎᓜᓜᒉᓕᓒᓌᓎᓗᓜᓒᓗᓐᒉᓖᓘᓍᓎᒉᓋᓞᓝᒉᓜᓎᓛᓟᓎᓛᒉᓍᓘᓎᓜᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᒉᓒᓝᒗ"), EventLogEntryType.Warning);
                        statelessWarningLogged = true;
                    }
                    stateless = false;
                }
                return new SALicClientWcfConnV1(serverInfo, name, instanceID, hostKey, null);
            }
            return new SALicClientWcfConnV2(serverInfo, name, instanceID, hostKey, stateless, serverFileVersion);
        }

        /// <summary>
        /// Returns the cached version by server name. On a miss, port 2424 servers return null
        /// without a query. Other servers are asked for their version within the directory delay,
        /// and the answer is cached.
        /// </summary>
        private Version GetServerFileVersion(SALicServerInfo server)
        {
            serverVersions.TryGetValue(server.Name, out var version);
            if (version == null && server.PortNumber != 2424)
            {
                version = SALicClientWcfConnV2.GetServerFileVersion(server, serverDirectory.GetDelaySeconds());
                serverVersions[server.Name] = version;
            }

            return version;
        }

        protected object GetSyncRoot()
        {
            var result = syncRoot;
            return result;
        }

        /// <summary>
        /// A null server means whichever server is current, or the one SelectServer picks.
        /// </summary>
        public object Invoke(Constants.SALicOperationEnum operation, object[] parameters)
        {
            return InvokeOnServer(null, operation, parameters);
        }

        private object InvokeOnServer(SALicServerInfo server, Constants.SALicOperationEnum operation, object[] parameters)
        {
            object[] tmp = null;
            return InvokeOnServer(server, operation, parameters, ref tmp);
        }

        public object InvokeWithOutput(Constants.SALicOperationEnum operation, object[] parameters, ref object[] output)
        {
            return InvokeOnServer(null, operation, parameters, ref output);
        }

        private object TryInvoke(Constants.SALicOperationEnum operation, object[] parameters, ref object[] output, ref Exception error)
        {
            return TryInvokeOnServer(null, operation, parameters, ref output, ref error);
        }

        private object InvokeOnServer(SALicServerInfo server, Constants.SALicOperationEnum operation, object[] parameters, ref object[] output)
        {
            Exception error = null;
            object result = TryInvokeOnServer(server, operation, parameters, ref output, ref error);
            // Turns the error reported by TryInvokeOnServer into a throw. TryInvoke keeps it as an
            // out value instead.
            if (error != null)
                throw error;

            return result;
        }

        /// <summary>
        /// Runs one operation with retries. It reconnects when needed, executes, and on failure
        /// asks GetErrorResponse whether to reconnect, switch server, wait or stop. The server
        /// argument, when given, pins the call to that server. It returns the result, or null with
        /// error set.
        /// </summary>
        private object TryInvokeOnServer(SALicServerInfo server, Constants.SALicOperationEnum operation, object[] parameters, ref object[] output, ref Exception error)
        {
            using (SAKdbLog sAKdbLog = new SAKdbLog())
            {
                sAKdbLog.LogVariable(StringDecoder.Decode("ᓗᒸᓙᓎᓛᓊᓝᓒᓘᓗ"), operation);
                // The whole loop, including the one-second pauses, runs inside the lock. Calls
                // from other threads wait until this operation has succeeded or given up.
                lock (GetSyncRoot())
                {
                    bool switchServer = false;
                    bool reconnect = false;
                    // A reconnect is needed when a switch to primary is pending, no server is
                    // chosen, the connection is missing or invalid, or a given server differs from
                    // the current one.
                    if (switchToPrimary || currentServer == null)
                        reconnect = true;
                    else if (connection == null || connection.IsInvalid())
                        reconnect = true;
                    else if (server != null && !server.Matches(currentServer))
                        reconnect = true;

                    // Remembers the first server that failed. Rotation can then tell when
                    // SelectServer has come back around to it.
                    SALicServerInfo failedServer = null;
                    // start bounds the whole operation in RetryLimitReached, while serverStart
                    // bounds time on one server in ServerTimedOut.
                    DateTime start = DateTime.Now;
                    DateTime serverStart = start;
                    int serverCount = 0;
                    int attemptsOnServer = 0;
                    while (true)
                    {
                        Exception lastError = null;
                        try
                        {
                            if (switchServer)
                            {
                                serverStart = DateTime.Now;
                                attemptsOnServer = 0;
                                // serverCount counts server switches, and RetryLimitReached
                                // compares it against the switch budget.
                                serverCount++;
                                Connect(switchServer, server);
                            }
                            else if (reconnect)
                                Connect(switchServer, server);

                            object result = null;
                            // An operation whose enum value is 0 only makes sure a connection
                            // exists and returns null.
                            if (operation != 0)
                            {
                                if (connection == null)
                                    throw new NullReferenceException(StringDecoder.Decode("ᓖᓈᓘᒵᓒᓌᒬᓘᓗᓗᒉᓒᓜᒉᓗᓞᓕᓕ"));

                                if (connection.ServerFileVersion <= ProtocolVersionLimit)
                                    operation = MapOperation(operation);

                                result = connection.Execute(operation, parameters, ref output, ref lastError);
                                // A null result with null output from an Ext operation is treated
                                // as unsupported, and the call is repeated with the mapped plain
                                // operation. The connection and the shared cache are then set to
                                // ProtocolVersionLimit, so later calls map up front.
                                if (result == null && output == null)
                                {
                                    Constants.SALicOperationEnum mapped = MapOperation(operation);
                                    if (operation != mapped)
                                    {
                                        result = connection.Execute(mapped, parameters, ref output, ref lastError);
                                        connection.ServerFileVersion = ProtocolVersionLimit;
                                        serverVersions[connection.ServerName] = connection.ServerFileVersion;
                                    }
                                }
                            }

                            // The keep-alive timer is started only after an operation has executed
                            // on this connection. Its name is debugName, a separator and
                            // connectionNumber.
                            if (operation != 0 && keepAliveTimer == null && sessionTimeout > TimeSpan.Zero && !stateless)
                            {
                                try
                                {
                                    keepAliveTimer = new KeepAliveTimer(this, sessionTimeout, debugName + StringDecoder.Decode("ᒉ") + connectionNumber);
                                }
                                catch (Exception a2)
                                {
                                    throw CreateClientException(a2);
                                }
                            }

                            if (lastError == null)
                            {
                                // After every successful operation, the shared-feature state is
                                // checked against the server boot id before the result is
                                // returned.
                                ResetSharedFeatureConnection();

                                return result;
                            }
                        }
                        catch (Exception ex2)
                        {
                            lastError = ex2;
                        }

                        // A server-reported SALicSrvException means the link still works. Any
                        // other failure marks the client disconnected.
                        if (!(lastError is SALicSrvException))
                            connected = false;

                        if (disposing)
                        {
                            error = TranslateException(lastError);
                            return null;
                        }

                        // Keeps the first failing server across later switches.
                        if (failedServer == null)
                            failedServer = currentServer;

                        switchServer = false;
                        reconnect = false;
                        attemptsOnServer++;
                        bool wait = true;
                        SALicClientErrResponseEnum response = GetErrorResponse(lastError, start, serverCount, serverStart, attemptsOnServer);
                        sAKdbLog.Log(DateTime.Now.ToLongTimeString() + StringDecoder.Decode("ᒉᒮᓛᓛᓘᓛᒉᓎᓡᓎᓌᓞᓝᓒᓗᓐᒉ") + operation + StringDecoder.Decode("ᒉᓘᓗᒉᓜᓎᓛᓟᓎᓛᒉ") + ((currentServer == null) ? StringDecoder.Decode("ᒷᒾᒵᒵ") : currentServer.Name) + StringDecoder.Decode("ᒗᒉᒻᓎᓜᓙᓘᓗᓜᓎᒉᒦᒉ") + response.ToString() + StringDecoder.Decode("ᒗᒉ") + lastError.Message);
                        switch (response)
                        {
                            // Reconnects to the same server, because Connect is called with
                            // selectServer false.
                            case SALicClientErrResponseEnum.RetryOnce:
                                reconnect = true;
                                break;
                            // With no pinned server this switches to the next one. The pause is
                            // skipped unless the next server is the first one that failed, meaning
                            // a full lap of the list. With a pinned server, the same connection is
                            // tried again after the pause.
                            case SALicClientErrResponseEnum.RetryNoDelay:
                                if (server == null)
                                {
                                    switchServer = true;
                                    SALicServerInfo nextServer = SelectServer();
                                    wait = nextServer != null && nextServer.Matches(failedServer);
                                }
                                break;
                            // Switches server, but stops when the call is pinned, no next server
                            // exists, or the rotation is back at the first failed server. The cast
                            // holds because GetErrorResponse returns this value only from a
                            // SALicSrvException's ClientResponse.
                            case SALicClientErrResponseEnum.CreateRemotingConnection:
                                {
                                    switchServer = true;
                                    SALicServerInfo nextServer = SelectServer();
                                    if (server != null || nextServer == null || nextServer.Matches(failedServer))
                                    {
                                        sAKdbLog.Log(StringDecoder.Decode("ᒽᓛᓒᓎᓍᒉᓊᓕᓕᒉᓜᓎᓛᓟᓎᓛᓜᒕᒉᓓᓞᓜᓝᒉᓝᓑᓛᓘᓠᒗ"));
                                        error = CreateClientException((SALicSrvException)lastError);
                                        return null;
                                    }
                                }
                                break;
                            case SALicClientErrResponseEnum.LastServer:
                                error = TranslateException(lastError);
                                return null;
                            // Sets no flags, so the existing connection is tried again after the
                            // pause. GetErrorResponse escalates this after ten attempts on one
                            // server.
                            case SALicClientErrResponseEnum.MsgFreeExit:
                                break;
                        }

                        // Copied to a local so an unsubscribe on another thread cannot null the
                        // delegate between the check and the call. Subscribers hear about each
                        // failed attempt before the pause.
                        Action<SALicClientConnection.SARetryCallbackArgs> callback = OnRetry;
                        if (callback != null)
                            callback(new SALicClientConnection.SARetryCallbackArgs(lastError, response));

                        if (wait)
                            Thread.Sleep(1000);
                    }
                }
            }
        }

        /// <summary>
        /// Sends only the raw request and returns the new challenge from output slot 0.
        /// RequestFeatureLicense keeps the table.
        /// </summary>
        private void RequestFeature(int licenseId, ref int challenge)
        {
            object[] nParams = new object[]
            {
                licenseId,
                challenge
            };
            object[] nParams2 = null;
            InvokeWithOutput(Constants.SALicOperationEnum.RequestFeatureLicense, nParams, ref nParams2);

            challenge = ConvertToInt(nParams2[0]);
        }

        private void ReleaseFeature(int licenseId)
        {
            object[] nParams = new object[]
            {
                licenseId
            };
            Invoke(Constants.SALicOperationEnum.ReleaseFeatureLicense, nParams);
        }

        private void ReleaseAllFeatures()
        {
            lock (GetSyncRoot())
            {
                // Iterates over a clone because the loop removes keys from the live table. Each ID
                // is removed before its release, so a throwing release leaves the remaining IDs
                // recorded.
                foreach (int item in ((Hashtable)requestedFeatures.Clone()).Keys)
                {
                    requestedFeatures.Remove(item);
                    ReleaseFeature(item);
                }
            }
        }

        private void ReacquireFeatures()
        {
            int nChallenge = 0;
            // Copies and clears the table, then requests each ID through RequestFeatureLicense,
            // which records it again on success. One challenge variable, starting at 0, is reused
            // across the requests. IDs not yet re-requested when an exception leaves are no longer
            // in the table.
            Hashtable hashtable = (Hashtable)requestedFeatures.Clone();
            requestedFeatures.Clear();
            foreach (int item in hashtable.Keys)
            {
                RequestFeatureLicense(item, ref nChallenge);
            }
        }

        /// <summary>
        /// Decides in order. First, an exhausted overall budget gives LastServer. Next, the
        /// exception type sets a response. Then MsgFreeExit or RetryOnce becomes RetryNoDelay once
        /// this server's delay has passed. Last, MsgFreeExit on a server tried more than ten times
        /// becomes RetryOnce. For a 10-second delay, a WebException 12 seconds after serverStart
        /// gives RetryNoDelay.
        /// </summary>
        private SALicClientErrResponseEnum GetErrorResponse(Exception e, DateTime start, int serverCount, DateTime serverStart, int attemptsOnServer)
        {
            SALicClientErrResponseEnum sALicClientErrResponseEnum = SALicClientErrResponseEnum.MsgFreeExit;
            using (SAKdbLog sAKdbLog = new SAKdbLog())
            {
                if (RetryLimitReached(start, serverCount))
                {
                    sAKdbLog.Log(StringDecoder.Decode("ᒻᓎᓝᓛᓒᓎᓜᒉᓎᓡᓙᓒᓛᓎᓍᒉ") + serverCount.ToString() + StringDecoder.Decode("ᒉᓝᓛᓒᓎᓜᒕᒉᓜᓝᓊᓛᓝᓎᓍᒉ") + start.ToString() + StringDecoder.Decode("ᒉᓎᓗᓍᓒᓗᓐᒉ") + DateTime.Now.ToString());
                    sALicClientErrResponseEnum = SALicClientErrResponseEnum.LastServer;
                    sAKdbLog.Return = sALicClientErrResponseEnum;
                    return sALicClientErrResponseEnum;
                }

                if (e is SALicSrvException sALicSrvException)
                    sALicClientErrResponseEnum = sALicSrvException.ClientResponse;
                else if (e is SALicClientException)
                {
                    SALicClientException sALicClientException = (SALicClientException)e;
                    // Client error 9004 leads to one reconnect. Every other client-side error
                    // stops the retries.
                    if (9004 == sALicClientException.Error)
                        sALicClientErrResponseEnum = SALicClientErrResponseEnum.RetryOnce;
                    else
                        sALicClientErrResponseEnum = SALicClientErrResponseEnum.LastServer;
                }
                else if (e is RemotingException || e is WebException)
                {
                    sAKdbLog.Log(StringDecoder.Decode("ᒷᓎᓝᓠᓘᓛᓔᒉᓎᓛᓛᓘᓛᒉᓘᓗᒉᓝᓑᓎᒉᓌᓞᓛᓛᓎᓗᓝᒉᓜᓎᓛᓟᓎᓛᒉ") + ((currentServer != null) ? currentServer.Name : StringDecoder.Decode("ᒷᒾᒵᒵ")));
                    sALicClientErrResponseEnum = SALicClientErrResponseEnum.RetryOnce;
                }

                if (sALicClientErrResponseEnum == SALicClientErrResponseEnum.MsgFreeExit || sALicClientErrResponseEnum == SALicClientErrResponseEnum.RetryOnce)
                {
                    if (ServerTimedOut(serverStart))
                    {
                        sAKdbLog.Log(StringDecoder.Decode("ᒽᓛᓒᓎᓍᒉᓎᓗᓘᓞᓐᓑᒉᓘᓗᒉᓝᓑᓎᒉᓌᓞᓛᓛᓎᓗᓝᒉᓜᓎᓛᓟᓎᓛᒉ") + ((currentServer != null) ? currentServer.Name : StringDecoder.Decode("ᒷᒾᒵᒵ")) + StringDecoder.Decode("ᒗᒉᒼᓝᓊᓛᓝᓎᓍᒉ") + serverStart.ToString() + StringDecoder.Decode("ᒉᓎᓗᓍᓒᓗᓐᒉ") + DateTime.Now.ToString());
                        sALicClientErrResponseEnum = SALicClientErrResponseEnum.RetryNoDelay;
                    }
                }

                // Exception types without a mapping keep MsgFreeExit. On the eleventh attempt on
                // one server, if its delay has not run out, they become RetryOnce and force a
                // reconnect.
                if (sALicClientErrResponseEnum == SALicClientErrResponseEnum.MsgFreeExit && attemptsOnServer > 10)
                {
                    sAKdbLog.Log(StringDecoder.Decode("ᒽᓛᓒᓎᓍᒉ") + attemptsOnServer.ToString() + StringDecoder.Decode("ᒉᓝᓒᓖᓎᓜᒉᓘᓗᒉᓝᓑᓎᒉᓌᓞᓛᓛᓎᓗᓝᒉᓜᓎᓛᓟᓎᓛᒉ") + ((currentServer != null) ? currentServer.Name : StringDecoder.Decode("ᒷᒾᒵᒵ")));
                    sALicClientErrResponseEnum = SALicClientErrResponseEnum.RetryOnce;
                }
                sAKdbLog.Return = sALicClientErrResponseEnum;
                return sALicClientErrResponseEnum;
            }
        }

        /// <summary>
        /// Returns true once the number of server switches reaches the budget, or once the whole
        /// operation has run longer than the directory's total timeout. With three servers and
        /// Retry off, the budget is 2. After two switches, the next failure returns LastServer.
        /// </summary>
        private bool RetryLimitReached(DateTime start, int serverCount)
        {
            int num;
            if (retry) // Check depends on if caller wants to retry or not.
            {
                num = maxRetries;
            }
            else
            {
                // With no retry, the budget is one switch per remaining server, and 0 when a
                // server is pinned explicitly or the list is empty.
                num = ((explicitServer != null) ? 0 : (serverDirectory.GetServerCount() - 1));
                if (num < 0)
                    num = 0;
            }

            // A budget of 0 is raised to 1 when the connection reports a real boot id. A single
            // server can then still be reconnected once through a switch.
            if (num == 0 && connection != null && connection.ServerBootGuid != Guid.Empty.ToString())
            {
                num = 1;
            }

            if (serverCount >= num)
                return true;

            int num2 = serverDirectory.GetTotalTimeoutSeconds();
            TimeSpan timeSpan = DateTime.Now - start;
            if (timeSpan.TotalSeconds > (double)num2)
                return true;

            return false;
        }

        private bool ServerTimedOut(DateTime serverStart)
        {
            // Strictly greater than the delay, so exactly the delay in seconds still counts as
            // within time.
            if ((DateTime.Now - serverStart).TotalSeconds > serverDirectory.GetDelaySeconds())
                return true;

            return false;
        }

        private Exception TranslateException(Exception e)
        {
            // An InvalidCastException becomes ClientAsmNotFound with the original message. Every
            // other exception goes to SALicClientException.CreateLicClientException.
            if (e is InvalidCastException)
                return CreateClientException(Constants.SALicErrorCodes.ClientAsmNotFound, e.Message);

            return SALicClientException.CreateLicClientException(this, e);
        }

        protected int NextRolloverId()
        {
            // The first call returns 1. After 134217727 the counter resets and returns 0, then
            // counts up from 1 again.
            rolloverCounter++;
            if (rolloverCounter > 134217727)
                rolloverCounter = 0;

            return rolloverCounter;
        }

        /// <summary>
        /// Priority order: an explicit server, then the primary when switchToPrimary is set, then
        /// the saved last server on first use, then the server after the current one. When nothing
        /// is found, the primary is used. A call with switchToPrimary set clears that flag as a
        /// side effect.
        /// </summary>
        protected SALicServerInfo SelectServer()
        {
            if (explicitServer != null)
                return explicitServer;

            bool flag = true;
            SALicServerInfo sALicServerInfo = null;
            if (switchToPrimary)
            {
                sALicServerInfo = serverDirectory.GetPrimaryServer();
                switchToPrimary = false;
            }
            else
            {
                if (currentServer == null)
                {
                    string text = OnLastServerLoad();
                    if (text != null)
                    {
                        sALicServerInfo = serverDirectory.FindServerByName(text);
                        // A server found from the saved name is not written back, because storage
                        // already holds that name.
                        flag = false;
                    }
                }
                else
                {
                    sALicServerInfo = serverDirectory.GetServerAfter(currentServer);
                }

                if (sALicServerInfo == null)
                {
                    sALicServerInfo = serverDirectory.GetPrimaryServer();
                    flag = true;
                }
            }

            // The chosen name is saved for every choice except an explicit server or one taken
            // from storage.
            if (flag && sALicServerInfo != null)
                OnLastServerSave(sALicServerInfo.Name);

            return sALicServerInfo;
        }

        public string LastServerName
        {
            get { return OnLastServerLoad(); }
        }

        private string LoadVolumeData()
        {
            return OnVolumeDataLoad();
        }

        private void SaveVolumeData(string data)
        {
            OnVolumeDataSave(data);
        }

        public void CheckServerAvailability()
        {
            using (SAKdbLog sAKdbLog = new SAKdbLog())
            {
                // Set even when the method returns early, so the next product-information call
                // sends true.
                refreshProductInfo = true;
                if (currentServer == null)
                    return;

                sAKdbLog.Log(string.Format(string.Format(StringDecoder.Decode("ᒼᒪᒵᓒᓌᒱᓝᓝᓙᒬᓕᓒᓎᓗᓝᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗᒬᓑᓎᓌᓔᒼᓎᓛᓟᓎᓛᒪᓟᓊᓒᓕᓊᓋᓒᓕᓒᓝᓢᒑᒒᒉᓜᓝᓊᓛᓝᓎᓍᒣᒉᓖᓈᓋᒻᓎᓝᓛᓢᒯᓒᓛᓜᓝᒼᓎᓛᓟᓎᓛᒉᒦᒉᓤᒙᓦᒕᒉᓖᓈᓘᒬᓞᓛᓛᓎᓗᓝᒼᓎᓛᓟᓎᓛᒉᒦᒉᓤᒚᓦᒕᒉᓖᓈᓘᒵᓒᓌᒼᓎᓛᓟᓎᓛᒲᓗᓏᓘᒵᓒᓜᓝᒗᒯᓒᓛᓜᓝᒼᓎᓛᓟᓎᓛᒑᒒᒉᒦᒉᓤᒛᓦ"), switchToPrimary, currentServer.Name, serverDirectory.GetPrimaryServer().Name)));
                // No probing is needed when a move to primary is already pending, a server is
                // pinned explicitly, or the client is already on the primary.
                if (switchToPrimary || explicitServer != null || currentServer.Matches(serverDirectory.GetPrimaryServer()))
                {
                    sAKdbLog.Log(string.Format(StringDecoder.Decode("ᒼᒪᒵᓒᓌᒱᓝᓝᓙᒬᓕᓒᓎᓗᓝᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗᒬᓑᓎᓌᓔᒼᓎᓛᓟᓎᓛᒪᓟᓊᓒᓕᓊᓋᓒᓕᓒᓝᓢᒑᒒᒉᒻᒮᒽᒾᒻᒷᒣᒉᓗᓘᒉᓗᓎᓎᓍᒉᓝᓘᒉᓊᓝᓝᓎᓖᓙᓝᒉᓌᓘᓗᓗᓎᓌᓝᓒᓘᓗᓜᒉᓝᓘᒉᓘᓝᓑᓎᓛᒉᓜᓎᓛᓟᓎᓛᓜ")));
                    return;
                }
                sAKdbLog.Log(string.Format(StringDecoder.Decode("ᒼᒪᒵᓒᓌᒱᓝᓝᓙᒬᓕᓒᓎᓗᓝᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗᒬᓑᓎᓌᓔᒼᓎᓛᓟᓎᓛᒪᓟᓊᓒᓕᓊᓋᓒᓕᓒᓝᓢᒑᒒᒣᒉᓒᓝᓎᓛᓊᓝᓎᒉᓝᓑᓛᓘᓞᓐᓑᒉᓝᓑᓎᒉᓜᓎᓛᓟᓎᓛᒉᓕᓒᓜᓝ")));
                // Walks the directory from the start and stops on reaching the current server, so
                // only servers listed before it are probed.
                IEnumerator enumerator = serverDirectory.GetServerEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        SALicServerInfo sALicServerInfo = (SALicServerInfo)enumerator.Current;
                        sAKdbLog.Log(string.Format(StringDecoder.Decode("ᒼᒪᒵᓒᓌᒱᓝᓝᓙᒬᓕᓒᓎᓗᓝᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗᒬᓑᓎᓌᓔᒼᓎᓛᓟᓎᓛᒪᓟᓊᓒᓕᓊᓋᓒᓕᓒᓝᓢᒑᒒᒣᒉᓌᓑᓎᓌᓔᒉᓘᒼᓎᓛᓟᓎᓛᒲᓗᓏᓘᒗᒷᓊᓖᓎᒉᒦᒉ") + sALicServerInfo.Name));
                        if (currentServer.Matches(sALicServerInfo))
                        {
                            sAKdbLog.Log(string.Format(StringDecoder.Decode("ᒼᒪᒵᓒᓌᒱᓝᓝᓙᒬᓕᓒᓎᓗᓝᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗᒬᓑᓎᓌᓔᒼᓎᓛᓟᓎᓛᒪᓟᓊᓒᓕᓊᓋᓒᓕᓒᓝᓢᒑᒒᒣᒉᒫᒻᒮᒪᒴᒣᒉᓝᓑᓎᒉᓌᓞᓛᓛᓎᓗᓝᒉᓜᓎᓛᓟᓎᓛᒉᒖᒉ") + currentServer.Name + StringDecoder.Decode("ᒉᒖᒉᓒᓜᒉᓝᓑᓎᒉᓑᓒᓐᓑᓎᓜᓝᒉᓊᓟᓊᓒᓕᓊᓋᓕᓎ")));
                            break;
                        }

                        try
                        {
                            // Each candidate gets its own short-lived connection that is pinged,
                            // connected and asked for background errors. The first one that
                            // succeeds sets switchToPrimary and saves its name. On the next call
                            // SelectServer moves the main connection to the primary server.
                            using (ILicenseConnection candidateConnection = CreateRemotingConnection(sALicServerInfo, debugName, InstanceID))
                            {
                                candidateConnection.ConnectionTimeoutMilliSeconds = serverDirectory.GetDelaySeconds() * 1000;
                                candidateConnection.Ping();
                                candidateConnection.Connect();
                                candidateConnection.Execute(Constants.SALicOperationEnum.CheckForBackgroundException);
                                switchToPrimary = true;
                                sAKdbLog.Log(string.Format(string.Format(StringDecoder.Decode("ᒼᒪᒵᓒᓌᒱᓝᓝᓙᒬᓕᓒᓎᓗᓝᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗᒬᓑᓎᓌᓔᒼᓎᓛᓟᓎᓛᒪᓟᓊᓒᓕᓊᓋᓒᓕᓒᓝᓢᒑᒒᒣᒉᒪᒉᓑᓒᓐᓑᓎᓛᒉᓙᓛᓒᓘᓛᓒᓝᓢᒉᓜᓎᓛᓟᓎᓛᒉᒖᒉᓤᒙᓦᒉᒖᒉᓒᓜᒉᓊᓟᓊᓒᓕᓊᓋᓕᓎᒕᒉᓜᓘᒉᓋᓛᓎᓊᓔᒉᓘᓞᓝᒉᓘᓏᒉᓝᓑᓎᒉᓕᓘᓘᓙᒕᒉᓖᓈᓋᒻᓎᓝᓛᓢᒯᓒᓛᓜᓝᒼᓎᓛᓟᓎᓛᒉᒦᒉᓤᒚᓦ"), sALicServerInfo.Name, switchToPrimary)));
                                OnLastServerSave(sALicServerInfo.Name);
                                break;
                            }
                        }
                        catch (Exception)
                        {
                            // A failing candidate is only logged, and the walk continues with the
                            // next server.
                            sAKdbLog.Log(string.Format(StringDecoder.Decode("ᒼᒪᒵᓒᓌᒱᓝᓝᓙᒬᓕᓒᓎᓗᓝᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒗᒬᓑᓎᓌᓔᒼᓎᓛᓟᓎᓛᒪᓟᓊᓒᓕᓊᓋᓒᓕᓒᓝᓢᒑᒒᒣᒉᓜᓎᓛᓟᓎᓛᒉᒖᒉ") + sALicServerInfo.Name + StringDecoder.Decode("ᒉᒖᒉᓒᓜᒉᒷᒸᒽᒉᒸᒴᒕᒉᒭᓘᒉᓗᓘᓝᓑᓒᓗᓐᒕᒉᓓᓞᓜᓝᒉᓕᓘᓘᓙᒉᓝᓘᒉᓝᓑᓎᒉᓗᓎᓡᓝᒉᓜᓎᓛᓟᓎᓛᒉᓒᓗᒉᓝᓑᓎᒉᓕᓒᓜᓝᒗ")));
                        }
                    }
                }
                finally
                {
                    // Disposes the enumerator when it is disposable, as a foreach loop would.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
            }
        }

        public int GetLastUnlockCode()
        {
            object[] nParams = null;
            object[] array = null;
            var execute = InvokeWithOutput(Constants.SALicOperationEnum.GetLastUnlockCode, nParams, ref array);

            return ConvertToInt(execute);
        }

        public void SetAllRemoteSitesFeatures(string strCentralSiteGuid, string strFeatures, ref string strFirstFailedRemoteSiteGuid, ref int lChallenge)
        {
            object[] array = new object[]
            {
                strCentralSiteGuid,
                strFeatures,
                strFirstFailedRemoteSiteGuid,
                lChallenge
            };
            object[] nParams = null;
            InvokeWithOutput(Constants.SALicOperationEnum.SetAllRemoteSitesFeatures, array, ref nParams);

            strFirstFailedRemoteSiteGuid = (string)nParams[0];
            lChallenge = ConvertToInt(nParams[1]);
        }

        public bool HasFeatureLicense(int nLicenseID)
        {
            bool result = false;
            try
            {
                // Pings the current connection directly, without the lock or any retry, and then
                // checks only the local table. Any failure, including having no connection, gives
                // false.
                connection.Ping();
                result = requestedFeatures.ContainsKey(nLicenseID);
            }
            catch
            {
            }

            return result;
        }

        public string GetSystemLicenseName(int nLicenseID)
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetSystemLicenseName, new object[]
			{
				nLicenseID
			});

            return (string)execute;
        }

        public bool HasLicense(int nLicenseID)
        {
            var execute = Invoke(Constants.SALicOperationEnum.HasLicense, new object[]
			{
				nLicenseID
			});

            return (bool)execute;
        }

        public int GetExpireWarningDays(int e)
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetExpireWarningDays, new object[]
			{
				e
			});

            return (int)execute;
        }

        public string GetMachineID()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetMachineID, null);

            return (string)execute;
        }

        private string[] PutCurrentMachineFirst(string[] e)
        { // Reorder list to put current machine first
            string machineID = GetMachineID();

            // Swaps the current machine's ID into slot 0, changing the array in place. For
            // ["B","A","C"] with current "A", the result is ["A","B","C"]. An ID that is not in
            // the list leaves the order unchanged.
            if (e[0] != machineID)
            {
                for (int i = 1; i < e.Length; i++)
                {
                    if (e[i] == machineID)
                    {
                        e[i] = e[0];
                        e[0] = machineID;
                        break;
                    }
                }
            }

            return e;
        }

        public string[] GetMachineIDs()
        {
            object[] nParams = null;
            object[] array = (object[])InvokeWithOutput(Constants.SALicOperationEnum.GetMachineIds, null, ref nParams);

            // Each element is converted with ToString. A null server result falls back to a
            // one-element array holding this machine's ID.
            if (array != null)
            {
                return PutCurrentMachineFirst(array.Select(e => e.ToString()).ToArray());
            }

            return new string[] { GetMachineID() };
        }

        public string GetProductCode()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetProductCode, new object[]
			{
				refreshProductInfo
			});

            refreshProductInfo = false;
            return (string)execute;
        }

        public string[] GetHosts()
        {
            // A null result gives an empty array. Otherwise each element is converted with
            // ToString.
            object execute = Invoke(Constants.SALicOperationEnum.GetLicHosts, null);
            if (execute == null)
            {
                return new string[0];
            }

            return ((object[])execute).Select(e => e.ToString()).ToArray();
        }

        public string GetCurrentRemoteSiteGuid(ref int nChallenge)
        {
            object[] array = new object[]
            {
                nChallenge
            };
            object[] nParams = null;
            // Read from the primary server, while GetCurrentCentralSiteGuid below reads from the
            // current server.
            var execute = InvokeOnPrimary(Constants.SALicOperationEnum.GetCurrentRemoteSiteGuid, array, ref nParams);

            nChallenge = ConvertToInt(nParams[0]);
            return (string)execute;
        }

        public string GetCurrentCentralSiteGuid(ref int nChallenge)
        {
            object[] array = new object[]
            {
                nChallenge
            };
            object[] nParams = null;
            var execute = InvokeWithOutput(Constants.SALicOperationEnum.GetCurrentCentralSiteGuid, array, ref nParams);

            nChallenge = ConvertToInt(nParams[0]);
            return (string)execute;
        }

        public void SetVolumeLimits(string strCentralSiteGuid, string strRemoteSiteGuid, string strLimits)
        {
            object[] nParams = new object[]
            {
                strCentralSiteGuid,
                strRemoteSiteGuid,
                strLimits
            };
            Invoke(Constants.SALicOperationEnum.SetVolumeLimits, nParams);
        }

        public IConnectedStationLicense[] GetConnectedStations()
        {
            object execute = null;
            // Servers older than ConnectedStationsVersion are not asked, and the method returns
            // null. This needs a live connection to read the version.
            if (connection.ServerFileVersion >= ConnectedStationsVersion)
            {
                execute = Invoke(Constants.SALicOperationEnum.GetConnectedStationLicenses, null);
            }

            if (execute != null)
                return LicensingDeserializationBinder.DeserializeConnectedStations((byte[])execute);

            return null;
        }

        public bool IsConnected
        {
            get { return connected; }
        }

        public SALicServerInfoArray LoadServerInfoList()
        {
            return serverDirectory.LoadServerList();
        }

        public void SaveServerInfoList(SALicServerInfoArray arr)
        {
            try
            {
                // A failed save is wrapped and thrown before switchToPrimary is set.
                serverDirectory.SaveServerList(arr);
            }
            catch (Exception ex)
            {
                throw CreateClientException(ex);
            }

            // Makes the next operation reconnect through SelectServer to the primary of the newly
            // saved list.
            switchToPrimary = true;
        }

        private Exception CreateClientException(Constants.SALicErrorCodes code, string message)
        {
            // These helpers return the exception rather than throwing it, so call sites write
            // "throw CreateClientException(...)".
            return CreateClientException(new SALicClientException(this, code, message));
        }

        private Exception CreateClientException(Constants.SALicErrorCodes code)
        {
            return CreateClientException(new SALicClientException(this, code));
        }

        private Exception CreateClientException(Exception e)
        {
            return SALicClientException.CreateLicClientException(this, e);
        }

        public long RequestSharedFeatureLicenses(int licenseId, long unitsRequested, ref int challenge, out int reserveId, out long reserveUnitsRemaining)
        {
            lock (GetSyncRoot())
            {
                object[] array = new object[]
                {
                    licenseId,
                    ToChecked32(unitsRequested, StringDecoder.Decode("ᓞᓗᓒᓝᓜᒻᓎᓚᓞᓎᓜᓝᓎᓍ")),
                    challenge
                };
                object[] output = null;
                // The same argument array serves both the shared request and the clustered
                // fallback below.
                object execute = InvokeWithOutput(Constants.SALicOperationEnum.RequestSharedFeatureLicenses, array, ref output);

                // Catch the case where this query does not exist.  This will only
                // happen when the client connects to an older NetLic, in which case
                // we expect an exception.
                if (output == null)
                {
                    InvokeWithOutput(Constants.SALicOperationEnum.RequestClusteredFeatureLicenses, array, ref output);
                    try
                    {
                        // On the fallback path the return value is worked out locally from license
                        // information. It is -1 when that fails.
                        execute = GetTransferableUnits(licenseId);
                    }
                    catch
                    {
                        execute = -1;
                    }
                }

                // Missing output slots give -1. A clustered fallback that returns only a challenge
                // yields reserveId -1 and reserveUnitsRemaining -1.
                challenge = ConvertToInt(output[0]);
                reserveId = ((output.Length > 1) ? ConvertToInt(output[1]) : -1);
                reserveUnitsRemaining = ((output.Length > 2) ? ToLong(output[2]) : (-1L));

                return ToLong(execute);
            }
        }

        /// <summary>
        /// Gets the transferable images for a given license
        /// </summary>
        /// <param name="licenseId">License Id</param>
        /// <returns>Transferable images</returns>
        private int GetTransferableUnits(int licenseId) 
        {
            // The return depends on the equivalency id. -1 means a standalone license, giving its
            // maximum count minus its current count: 100 and 30 give 70. A positive id sums the
            // same difference over each equivalent license the server reports as held. Any other
            // value gives 0.
            long totalTransferableImages = 0;
            var equivalentLicenseId = LicStaticInfo.GetLicenseEquivalencyId(licenseId);

            // Check if this license is local license
            if (equivalentLicenseId == -1)
            {
                // For Local licenses total available is license max count - license current count
                var licenseInfo = GetLicenseInfoFromID(licenseId);
                totalTransferableImages = licenseInfo.FeatureCountMax - licenseInfo.FeatureCountCurrent;
            }
            else if (equivalentLicenseId > 0)
            {
                // Find equivalent licenses based on the equivalentLicenseId
                var equivalentLicenses = LicStaticInfo.GetLicenseEquivalencyLicenseIds(equivalentLicenseId);
                totalTransferableImages = equivalentLicenses.Where(e => HasLicense(e)).Select(e => GetLicenseInfoFromID(e)).Select(e => e.FeatureCountMax - e.FeatureCountCurrent).Sum();
            }
            return (int)totalTransferableImages;
        }

        public void RequestClusteredFeatureLicenses(int licenseId, long unitsRequested, ref int challenge)
        {
            lock (GetSyncRoot())
            {
                // Units above int.MaxValue throw before the call. The new challenge is read from
                // output slot 0.
                object[] array = new object[]
                {
                    licenseId,
                    ToChecked32(unitsRequested, StringDecoder.Decode("ᓞᓗᓒᓝᓜᒻᓎᓚᓞᓎᓜᓝᓎᓍ")),
                    challenge
                };
                object[] nParams = null;
                InvokeWithOutput(Constants.SALicOperationEnum.RequestClusteredFeatureLicenses, array, ref nParams);

                challenge = ConvertToInt(nParams[0]);
            }
        }

        public void RequestClusteredEquivalentFeatureLicenses(int licenseId, long unitsRequested, ref int challenge)
        {
            lock (GetSyncRoot())
            {
                // Follows the same pattern as RequestClusteredFeatureLicenses, with the
                // equivalent-license operation code.
                object[] array = new object[]
                {
                    licenseId,
                    ToChecked32(unitsRequested, StringDecoder.Decode("ᓞᓗᓒᓝᓜᒻᓎᓚᓞᓎᓜᓝᓎᓍ")),
                    challenge
                };
                object[] nParams = null;
                InvokeWithOutput(Constants.SALicOperationEnum.RequestClusteredEquivalentFeatureLicenses, array, ref nParams);

                challenge = ConvertToInt(nParams[0]);
            }
        }

        /// <summary>
        /// Raised by TryInvokeOnServer for each failed attempt, with the error and the response
        /// chosen for it.
        /// </summary>
        public event Action<SALicClientConnection.SARetryCallbackArgs> OnRetry;

        protected int ToChecked32(long value, string paramName)
        {
            // Only values above int.MaxValue are rejected, with an ArgumentException naming
            // paramName. 3000000000 throws, while 5 passes unchanged.
            if (value > int.MaxValue)
            {
                throw new ArgumentException(string.Format(StringDecoder.Decode("ᒿᓊᓕᓞᓎᒉᓘᓟᓎᓛᒉᓤᒙᓦᒉᓒᓜᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍᒗ"), int.MaxValue), paramName);
            }

            return (int)value;
        }

        internal static Constants.SALicOperationEnum MapOperation(Constants.SALicOperationEnum e)
        {
            Constants.SALicOperationEnum result = e;
            // Only the two Ext info lookups are mapped to their plain forms. Every other operation
            // is returned unchanged.
            switch (e)
            {
                case Constants.SALicOperationEnum.GetLicenseInfoExtFromID:
                    result = Constants.SALicOperationEnum.GetLicenseInfoFromID;
                    break;
                case Constants.SALicOperationEnum.GetLicenseInfoExtFromIndex:
                    result = Constants.SALicOperationEnum.GetLicenseInfoFromIndex;
                    break;
            }

            return result;
        }

        public IDictionary<int, string> GetLicenseNames()
        {
            object execute = Invoke(Constants.SALicOperationEnum.GetLicenseNames, null);
            if (execute != null)
            {
                // A null result gives an empty dictionary, and a non-null result of another type
                // gives null.
                return execute as Dictionary<int, string>;
            }

            return new Dictionary<int, string>();
        }

        public string DebugName
        {
            get { return debugName; }
        }

        public string ActivationCodeVersion
        {
            get
            {
                // Looks up the current server's version. A missing version, or one below
                // ActivationCodeVersionLimit, selects the first string, and any other selects the
                // second.
                if (!(GetServerFileVersion(currentServer) >= ActivationCodeVersionLimit))
                {
                    return StringDecoder.Decode("ᒚᒚᒗᒙ");
                }

                return StringDecoder.Decode("ᒚᒜᒗᒙ");
            }
        }

        public void CheckServer()
        {
            // The ping goes through the normal Invoke path, so it may reconnect before the
            // availability walk runs.
            Ping();
            CheckServerAvailability();
        }

        /// <summary>
        /// Checks to see if licensing service has been rebooted, if it has reset cached object to null
        /// so it can be recreated the next time a shared feature is requested
        /// </summary>
        private void ResetSharedFeatureConnection()
        {
            if (sharedFeaturesEnabled)
            {
                // A connection without a boot id reports the Guid.Empty string and cannot be
                // compared, so nothing is done. The comparison below ignores case.
                if (ServerBootGuid != Guid.Empty.ToString())
                {
                    ILicenseClient sharedConnection = HostKeyResolver.jd(hostKey);
                    if (sharedConnection != null && !this.ServerBootGuid.Equals(sharedConnection.ServerBootGuid, StringComparison.InvariantCultureIgnoreCase))
                    {
                        var options = new SALicClientOptions()
                        {
                            DebugName = debugName,
                            InstanceID = instanceId,
                            PersistSharedFeatures = PersistSharedFeaturesMode.Off,
                            Stateless = false
                        };
                        HostKeyResolver.ᐁ(hostKey);
                        HostKeyResolver.ᐁ(hostKey, options);
                    }
                }
            }
        }
    }
}
