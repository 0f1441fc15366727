/*
 * Combines two license backends behind one ILicenseClient: LocalLicense, built from the connection
 * string, tenant code and deployment type, and ServerLicense, built from a shared host key derived
 * from the deployment type and connection string. Connection, server-selection and retry members
 * go to ServerLicense, while product, serial, evaluation and license-metadata queries go to
 * LocalLicense. Checks that grant access call both backends, and a license counts as held only
 * when both agree. Volume consumption sends a challenge through each backend in turn, local first,
 * and the server's result decides which verified response goes back. Activation members always
 * throw NotSupportedException.
 */
namespace Galtarix.Licensing
{
    using Galtarix.SAL.Client;
    using Galtarix.SAL.Common;
    using Galtarix.SAL.Inf;
    using System;
    using System.Collections.Generic;
    using System.Threading;

    internal partial class CompositeLicenseClient : LicenseClientBase, ILicenseClient, IDisposable
    {
        /// <summary>
        /// Set by the constructor through SetConnectionString and also folded into the shared host
        /// key, so changing it later through the setter rebuilds neither that key nor either
        /// backend.
        /// </summary>
        private string m_connectionString;
        private string m_tenantCode;
        private string m_deploymentType;
        /// <summary>
        /// Derived once in the constructor; ServerLicense is keyed by this value, not by the raw
        /// connection string.
        /// </summary>
        private string m_sharedHostKey;
        /// <summary>
        /// Readonly and assigned once in the constructor; answers product, serial, evaluation,
        /// license-info and license-name queries.
        /// </summary>
        internal readonly LicenseClient2 LocalLicense;
        /// <summary>
        /// Readonly; answers connection state, server selection, retry settings, machine IDs and
        /// the last unlock code.
        /// </summary>
        internal readonly LicenseClient ServerLicense;
        /// <summary>
        /// Backing delegate for the OnRetry event, changed only by the compare-and-swap loops in
        /// the event accessors.
        /// </summary>
        private Action<SALicClientConnection.SARetryCallbackArgs> m_OnRetry;

        internal string GetConnectionString()
        {
            return this.m_connectionString;
        }

        internal void SetConnectionString(string value)
        {
            this.m_connectionString = value;
        }

        private string GetTenantCode()
        {
            return this.m_tenantCode;
        }

        private void SetTenantCode(string value)
        {
            this.m_tenantCode = value;
        }

        internal string GetDeploymentType()
        {
            return this.m_deploymentType;
        }

        internal void SetDeploymentType(string value)
        {
            this.m_deploymentType = value;
        }

        internal string GetSharedHostKey()
        {
            return this.m_sharedHostKey;
        }

        internal void SetSharedHostKey(string value)
        {
            this.m_sharedHostKey = value;
        }

        /// <summary>
        /// Each argument is tested with IsNullOrEmpty, so an empty string is rejected with
        /// ArgumentNullException exactly like null.
        /// </summary>
        internal CompositeLicenseClient(string connectionString, string tenantCode, string deploymentType)
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentNullException(StringDecoder.Decode("ᓌᓘᓗᓗᓎᓌᓝᓒᓘᓗᒼᓝᓛᓒᓗᓐ"));
            }
            if (string.IsNullOrEmpty(tenantCode))
            {
                throw new ArgumentNullException(StringDecoder.Decode("ᓝᓎᓗᓊᓗᓝᒬᓘᓍᓎ"));
            }
            if (string.IsNullOrEmpty(deploymentType))
            {
                throw new ArgumentNullException(StringDecoder.Decode("ᓍᓎᓙᓕᓘᓢᓖᓎᓗᓝᒽᓢᓙᓎ"));
            }
            this.SetConnectionString(connectionString);
            this.SetTenantCode(tenantCode);
            this.SetDeploymentType(deploymentType);
            // The key joins the deployment type, a separator string and the connection string in
            // that order; it has to be stored before ServerLicense is created below, because that
            // construction reads it through GetSharedHostKey.
            this.SetSharedHostKey(SALicSession.BuildSharedHostKey(deploymentType + StringDecoder.Decode("ᒤ") + this.GetConnectionString()));
            this.LocalLicense = new LicenseClient2(this.GetConnectionString(), this.GetTenantCode(), this.GetDeploymentType());
            this.ServerLicense = new LicenseClient(this.GetSharedHostKey(), (SALicServerInfoArray)null);
            this.LocalLicense.OnRetry += this.m_OnRetry;
            this.ServerLicense.OnRetry += this.m_OnRetry;
        }

        /// <summary>
        /// Local is initialised first, then server, with the same options object; if the local Init
        /// throws, the server backend is never initialised.
        /// </summary>
        public void Init(SALicClientOptions opts)
        {
            this.LocalLicense.Init(opts);
            this.ServerLicense.Init(opts);
        }

        public string ServerName
        {
            get
            {
                return this.ServerLicense.ServerName;
            }
        }

        public SALicServerInfo Server
        {
            get
            {
                return this.ServerLicense.Server;
            }
        }

        public string LastServerName
        {
            get
            {
                return this.ServerLicense.LastServerName;
            }
        }

        public bool IsConnected
        {
            get
            {
                return this.ServerLicense.IsConnected;
            }
        }

        public string ServerBootGuid
        {
            get
            {
                return this.ServerLicense.ServerBootGuid;
            }
        }

        public DateTime GetServerDate()
        {
            return this.ServerLicense.GetServerDate();
        }

        /// <summary>
        /// Retry and MaxRetries read and write only ServerLicense, so LocalLicense keeps whatever
        /// retry settings it has.
        /// </summary>
        public bool Retry
        {
            get
            {
                return this.ServerLicense.Retry;
            }
            set
            {
                this.ServerLicense.Retry = value;
            }
        }

        public int MaxRetries
        {
            get
            {
                return this.ServerLicense.MaxRetries;
            }
            set
            {
                this.ServerLicense.MaxRetries = value;
            }
        }

        public void Ping()
        {
            this.ServerLicense.Ping();
        }

        public SALicServerInfoArray LoadServerInfoList()
        {
            return this.ServerLicense.LoadServerInfoList();
        }

        public void SaveServerInfoList(SALicServerInfoArray arr)
        {
            this.ServerLicense.SaveServerInfoList(arr);
        }

        public override void SetExplicitServerName(string strServerName)
        {
            this.ServerLicense.SetExplicitServerName(strServerName);
        }

        public int GetVersion()
        {
            return this.LocalLicense.GetVersion();
        }

        public int GetActivationChecksum()
        {
            return this.LocalLicense.GetActivationChecksum();
        }

        public int GetProductSerialNumber()
        {
            return this.LocalLicense.GetProductSerialNumber();
        }

        public string GetDisplayProductSerialNumber()
        {
            return this.LocalLicense.GetDisplayProductSerialNumber();
        }

        public string GetRealDisplayProductSerialNumber()
        {
            return this.LocalLicense.GetRealDisplayProductSerialNumber();
        }

        public bool IsEvaluationMode()
        {
            return this.LocalLicense.IsEvaluationMode();
        }

        public string GetExpireSoonWarning()
        {
            return this.LocalLicense.GetExpireSoonWarning();
        }

        /// <summary>
        /// Unlike the neighbouring license queries, the last unlock code is taken from the server
        /// backend.
        /// </summary>
        public int GetLastUnlockCode()
        {
            return this.ServerLicense.GetLastUnlockCode();
        }

        public string GetSystemLicenseName(int licenseId)
        {
            return this.LocalLicense.GetSystemLicenseName(licenseId);
        }

        /// <summary>
        /// Both backends must report the license; because of the short-circuit, ServerLicense is
        /// not asked when LocalLicense already says no.
        /// </summary>
        public bool HasLicense(int licenseId)
        {
            return this.LocalLicense.HasLicense(licenseId) && this.ServerLicense.HasLicense(licenseId);
        }

        public string GetMachineID()
        {
            return this.ServerLicense.GetMachineID();
        }

        public string[] GetMachineIDs()
        {
            return this.ServerLicense.GetMachineIDs();
        }

        public string GetProductCode()
        {
            return this.LocalLicense.GetProductCode();
        }

        public int GetLicenseCount()
        {
            return this.LocalLicense.GetLicenseCount();
        }

        public int InstanceID
        {
            get
            {
                return this.LocalLicense.InstanceID;
            }
            set
            {
                this.LocalLicense.InstanceID = value;
            }
        }

        /// <summary>
        /// The challenge is copied first because the local call rewrites it by ref; the server then
        /// receives the original value. Only the local response reaches the caller, and the
        /// server's rewritten copy is discarded.
        /// </summary>
        public void CheckFeatureLicense(int licenseId, ref int challenge)
        {
            int remoteChallenge = challenge;
            this.LocalLicense.CheckFeatureLicense(licenseId, ref challenge);
            this.ServerLicense.CheckFeatureLicense(licenseId, ref remoteChallenge);
        }

        /// <summary>
        /// Each backend gets the original challenge and the caller sees the local response. The
        /// server is asked only when the local check returns true, and in that case its exception
        /// out value replaces the local one.
        /// </summary>
        public bool IsFeatureLicenseAvailable(int licenseId, ref int challenge, out Exception exception)
        {
            int remoteChallenge = challenge;
            return this.LocalLicense.IsFeatureLicenseAvailable(licenseId, ref challenge, out exception) && this.ServerLicense.IsFeatureLicenseAvailable(licenseId, ref remoteChallenge, out exception);
        }

        /// <summary>
        /// Activation is not offered through the composite; this and CompareActivationCodes always
        /// throw.
        /// </summary>
        public void Activate(string code)
        {
            throw new NotSupportedException();
        }

        public int CompareActivationCodes(string code, string otherCode)
        {
            throw new NotSupportedException();
        }

        public SALicClientInfo GetLicenseInfoFromID(int licenseId)
        {
            return this.LocalLicense.GetLicenseInfoFromID(licenseId);
        }

        public SALicClientInfo GetLicenseInfoFromIndex(int index)
        {
            return this.LocalLicense.GetLicenseInfoFromIndex(index);
        }

        /// <summary>
        /// Server first, then local: if the server call throws, the local name stays unchanged.
        /// </summary>
        public void SetLicenseName(int licenseId, string name)
        {
            this.ServerLicense.SetLicenseName(licenseId, name);
            this.LocalLicense.SetLicenseName(licenseId, name);
        }

        /// <summary>
        /// Server first; if that call throws, the local backend is not checked.
        /// </summary>
        public void CheckForBackgroundException()
        {
            this.ServerLicense.CheckForBackgroundException();
            this.LocalLicense.CheckForBackgroundException();
        }

        /// <summary>
        /// Both backends are always called, local then server, each with a fresh client challenge
        /// from the same LicenseChallenge, and each reply is passed through VerifyResponse with the
        /// requested and returned units. The server's count decides: if positive, the caller gets
        /// the local count and local verified response, otherwise the server's count and response.
        /// Example: local 10, server 10 returns 10; local 10, server 0 returns 0 with the server's
        /// response.
        /// </summary>
        public long UseVolumeLicense(int licenseId, long units, ref int challenge)
        {
            LicenseChallenge useContext = new LicenseChallenge(licenseId, challenge);
            int remoteChallenge = useContext.GetClientChallenge();
            long num = this.LocalLicense.UseVolumeLicense(licenseId, units, ref remoteChallenge);
            remoteChallenge = useContext.VerifyResponse(remoteChallenge, units, num);
            int num3 = useContext.GetClientChallenge();
            long num2 = this.ServerLicense.UseVolumeLicense(licenseId, units, ref num3);
            num3 = useContext.VerifyResponse(num3, units, num2);
            if (num2 > 0L)
            {
                challenge = remoteChallenge;
                return num;
            }
            challenge = num3;
            return num2;
        }

        /// <summary>
        /// Same local-then-server pattern as UseVolumeLicense, but a local rollover id other than
        /// -1 throws NotImplementedException, and only after both backends have been called. The
        /// caller always receives -1 for both rollover outputs, whatever either backend reported.
        /// </summary>
        public long UseVolumeLicenseWithRollover(int licenseId, long units, out int rolloverId, out long rolloverUnits, ref int challenge, bool checkForBackgroundException)
        {
            LicenseChallenge useContext = new LicenseChallenge(licenseId, challenge);
            int remoteChallenge = useContext.GetClientChallenge();
            long num;
            int num2;
            long num3 = this.LocalLicense.UseVolumeLicenseWithRollover(licenseId, units, out num2, out num, ref remoteChallenge, checkForBackgroundException);
            remoteChallenge = useContext.VerifyResponse(remoteChallenge, units, num3);
            int num5 = useContext.GetClientChallenge();
            long serverRolloverUnits;
            int serverRolloverId;
            long num4 = this.ServerLicense.UseVolumeLicenseWithRollover(licenseId, units, out serverRolloverId, out serverRolloverUnits, ref num5, checkForBackgroundException);
            num5 = useContext.VerifyResponse(num5, units, num4);
            if (num2 != -1)
            {
                throw new NotImplementedException(StringDecoder.Decode("ᒪᓕᓕᓘᓌᓊᓝᓒᓘᓗᒉᓘᓏᒉᓛᓘᓕᓕᓘᓟᓎᓛᒉᓟᓘᓕᓞᓖᓎᒉᓝᓘᒉᓝᓎᓗᓊᓗᓝᓜᒉᓒᓜᒉᓗᓘᓝᒉᓜᓞᓙᓙᓘᓛᓝᓎᓍ"));
            }
            rolloverId = -1;
            rolloverUnits = -1L;
            // The local count is returned when the server granted units or reported rollover
            // units. Example: server 0 with rollover units 3 still returns the local count; server
            // 0 with rollover units 0 returns 0 and the server's verified response.
            if ((num4 != 0L) || (serverRolloverUnits > 0L))
            {
                challenge = remoteChallenge;
                return num3;
            }
            challenge = num5;
            return 0L;
        }

        /// <summary>
        /// This and the next method make the same shared-license request and drop its two out
        /// values, so the clustered and clustered-equivalent variants behave identically here.
        /// </summary>
        public void RequestClusteredFeatureLicenses(int licenseId, long unitsRequested, ref int challenge)
        {
            int num;
            long num2;
            this.RequestSharedFeatureLicenses(licenseId, unitsRequested, ref challenge, out num, out num2);
        }

        public void RequestClusteredEquivalentFeatureLicenses(int licenseId, long unitsRequested, ref int challenge)
        {
            int num;
            long num2;
            this.RequestSharedFeatureLicenses(licenseId, unitsRequested, ref challenge, out num, out num2);
        }

        public IDictionary<int, string> GetLicenseNames()
        {
            return this.LocalLicense.GetLicenseNames();
        }

        /// <summary>
        /// Every value is filled by LocalLicense in one call, then machineId is replaced with
        /// ServerLicense's machine ID so it matches what GetMachineID returns.
        /// </summary>
        public void GetServerInfo(out ServerData<DateTime> serverDate, out ServerData<int> version, out ServerData<bool> isEvaluationMode, out ServerData<int> serialNumber, out ServerData<string> displaySerialNumber, out ServerData<string> realDisplaySerialNumber, out ServerData<string> machineId, out ServerData<string> productCode, out ServerData<int> activationChecksum, out ServerData<List<SALicClientInfo>> licensesInfos, out ServerData<Dictionary<int, string>> licenseNames, out Exception backgroundException, out ServerData<string> expireSoonWarning, out ServerData<int> lastUnlockCode, out ServerData<List<string>> hosts)
        {
            this.LocalLicense.GetServerInfo(out serverDate, out version, out isEvaluationMode, out serialNumber, out displaySerialNumber, out realDisplaySerialNumber, out machineId, out productCode, out activationChecksum, out licensesInfos, out licenseNames, out backgroundException, out expireSoonWarning, out lastUnlockCode, out hosts);
            machineId = new ServerData<string>(this.GetMachineID());
        }

        /// <summary>
        /// Lock-free add: the handler is combined with a snapshot of the field and the loop retries
        /// until CompareExchange finds the field unchanged, so concurrent subscriptions are not
        /// lost.
        /// </summary>
        public event Action<SALicClientConnection.SARetryCallbackArgs> OnRetry
        {
            add
            {
                Action<SALicClientConnection.SARetryCallbackArgs> onRetry = m_OnRetry;
                Action<SALicClientConnection.SARetryCallbackArgs> handler;
                do
                {
                    handler = onRetry;
                    Action<SALicClientConnection.SARetryCallbackArgs> action3 = (Action<SALicClientConnection.SARetryCallbackArgs>)Delegate.Combine(handler, value);
                    onRetry = Interlocked.CompareExchange<Action<SALicClientConnection.SARetryCallbackArgs>>(ref m_OnRetry, action3, handler);
                }
                while (onRetry != handler);
            }
            // Removal uses the same retry loop with Delegate.Remove in place of Delegate.Combine.
            remove
            {
                Action<SALicClientConnection.SARetryCallbackArgs> onRetry = m_OnRetry;
                Action<SALicClientConnection.SARetryCallbackArgs> handler;
                do
                {
                    handler = onRetry;
                    Action<SALicClientConnection.SARetryCallbackArgs> action3 = (Action<SALicClientConnection.SARetryCallbackArgs>)Delegate.Remove(handler, value);
                    onRetry = Interlocked.CompareExchange<Action<SALicClientConnection.SARetryCallbackArgs>>(ref m_OnRetry, action3, handler);
                }
                while (onRetry != handler);
            }
        }

        /// <summary>
        /// Local is released before server in both ClientDispose and Dispose; if the local call
        /// throws, the server backend is not released.
        /// </summary>
        public void ClientDispose()
        {
            this.LocalLicense.ClientDispose();
            this.ServerLicense.ClientDispose();
        }

        public void Dispose()
        {
            this.LocalLicense.Dispose();
            this.ServerLicense.Dispose();
        }

        public string DebugName
        {
            get
            {
                return this.LocalLicense.DebugName;
            }
        }

        public string ActivationCodeVersion
        {
            get
            {
                return this.LocalLicense.ActivationCodeVersion;
            }
        }
    }
}
