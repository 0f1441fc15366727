/*
 * Exposes license checks, volume use, activation and stored machine/license data by forwarding
 * each call to the object returned by imp(). Public operations route failures through the same
 * wrapper, which lets an SALicClientException pass through unchanged and converts any other
 * exception with SALicClientException.CreateLicClientException. Init stores the options and,
 * unless DelayConnection is set, builds the Server info once through InitEager. Dispose only
 * raises a flag that IsConnected reads. The private getters each read one value from
 * GetStoredUtilsData().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACLicInf;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Inf;

namespace Galtarix.Licensing
{
    internal partial class LicenseClient2 : LicenseClientBase, ILicenseClient, IDisposable
    {
        private readonly String m_connectionString;
        private readonly String m_tenantCode;
        private readonly String m_deploymentType;
        /// <summary>
        /// Set on the first entry to InitEager so that later calls return at once and the server
        /// info is built at most one time.
        /// </summary>
        private Boolean m_lazyDone = false;
        private Boolean m_disposed = false;
        private SALicServerInfo m_server;
        /// <summary>
        /// Starts as a fresh options object so DebugName has a value before Init runs; Init
        /// replaces it with the caller's object.
        /// </summary>
        private SALicClientOptions m_options = new SALicClientOptions();

        /// <summary>
        /// Empty strings are rejected as well as nulls, and both cases throw ArgumentNullException.
        /// </summary>
        internal LicenseClient2(String connectionString, String tenantCode, String deploymentType)
        {
            if (String.IsNullOrEmpty(connectionString))
                throw new ArgumentNullException("connectionString");

            if (String.IsNullOrEmpty(tenantCode))
                throw new ArgumentNullException("tenantCode");

            if (String.IsNullOrEmpty(deploymentType))
                throw new ArgumentNullException("deploymentType");

            m_connectionString = connectionString;
            m_tenantCode = tenantCode;
            m_deploymentType = deploymentType;
        }

        /// <summary>
        /// With DelayConnection set, the eager step is skipped and Server keeps returning null
        /// until InitEager runs.
        /// </summary>
        public void Init(SALicClientOptions opts)
        {
            this.m_options = opts;
            if (!opts.DelayConnection)
                this.InitEager();
        }

        private void InitEager()
        {
            if (m_lazyDone)
                return;
            m_lazyDone = true;
            // The server info is built from ServerName, a port of 0, and whether the Enterprise
            // license is currently held.
            m_server = new SALicServerInfo(ServerName, 0, this.HasLicense((int)SALicenseIds.Enterprise));
        }

        #region ILicenseClient

        public SALicServerInfo Server
        {
            get
            {
                return m_server;
            }
        }

        public Int32 InstanceID { get; set; }
        public Int32 MaxRetries { get; set; }
        public Boolean Retry { get; set; }

        public String LastServerName
        {
            get { return this.ServerName; }
        }

        public Boolean IsConnected
        {
            get
            {
                // No server is contacted here: the result depends only on the dispose flag and on
                // ClientInfoVersion.IsSupported().
                return !m_disposed && ClientInfoVersion.IsSupported();
            }
        }

        public String DebugName
        {
            get
            {
                return m_options == null ? "" : m_options.DebugName;
            }
        }

        public void ClientDispose()
        {
            this.Dispose();
        }
        public void Dispose()
        {
            // Only the flag changes; nothing is released or closed by this call.
            m_disposed = true;
        }

        public Boolean IsEvaluationMode()
        {
            return this.HasLicense((int)SALicenseIds.Evaluate);
        }

        public void CheckFeatureLicense(Int32 nLicenseID, ref Int32 nChallenge)
        {
            Exception oException;
            // The exception thrown here is the wrapped one that IsFeatureLicenseAvailable produced
            // on a false result.
            if (!this.IsFeatureLicenseAvailable(nLicenseID, ref nChallenge, out oException))
                throw oException;
        }

        public Boolean IsFeatureLicenseAvailable(Int32 nLicenseID, ref Int32 nChallenge, out Exception exception)
        {
            // nChallenge is passed by reference, so the caller receives whatever value the inner
            // check writes back; the exception is wrapped only when the check returns false.
            var ret = imp().CheckFeatureLicense(nLicenseID, ref nChallenge, out exception);
            if (!ret)
                exception = SALicClientException.CreateLicClientException(this, exception);
            return ret;
        }

        public Int64 UseVolumeLicense(Int32 nLicenseID, Int64 nUnits, ref Int32 nChallenge)
        {
            try
            {
                return imp().UseVolumeLicense(nLicenseID, nUnits, ref nChallenge);
            }
            catch (Exception e)
            {
                // Ensure no double wrapping
                if (e is SALicClientException)
                    throw;
                throw SALicClientException.CreateLicClientException(this, e);
            }
        }

        public Int64 UseVolumeLicenseWithRollover(Int32 nLicenseID, Int64 nUnits, out Int32 nRolloverID, out Int64 nRolloverUnits, ref Int32 nChallenge, Boolean bCheckForBackgroundException)
        {
            Int64 ret;
            try
            {
                ret = imp().UseVolumeLicenseWithRollover(nLicenseID, nUnits, out nRolloverID, out nRolloverUnits,
                                                         ref nChallenge);
            }
            catch (Exception e)
            {
                // Ensure no double wrapping
                if (e is SALicClientException)
                    throw;
                throw SALicClientException.CreateLicClientException(this, e);
            }

            // The background check runs only after the volume use succeeded, and its failures
            // arrive wrapped by ExecuteAction.
            if (bCheckForBackgroundException)
                this.CheckForBackgroundException();

            return ret;
        }

        public void Activate(string strCode)
        {
            ExecuteAction(() =>
                imp().ActivateLicense(strCode));
        }

        public void SetLicenseName(Int32 nLicenseID, String strName)
        {
            ExecuteAction(() =>
                imp().StoredDataManager.SetLicenseName(nLicenseID, strName));
        }

        public void CheckForBackgroundException()
        {
            // EnforceSilentExceptions runs inside ExecuteAction, so any error it raises reaches
            // the caller as an SALicClientException.
            ExecuteAction(
                new Action(BackgroundException));
        }

        public String[] GetMachineIDs()
        {
            // Always returns a one-element array that holds the single stored machine ID.
            return new[] { this.GetMachineID() };
        }

        public SALicServerInfoArray LoadServerInfoList()
        {
            // Every call throws, so callers get no server list from this client.
            throw new NotSupportedException("LoadServerInfoList is no longer supported as g_ServerList has been merged into GetLicServerList output. This method exists but is not expected to be used by any supported callers.");
        }

        public void SaveServerInfoList(SALicServerInfoArray arr)
        {
            throw new NotSupportedException("SaveServerInfoList is no longer supported as g_ServerList has been merged into server list and SetLicServerList now handles it. This method exists but is not expected to be used by any supported callers.");
        }

        /// <summary>
        /// Virtual so a subclass can replace the shared-license request; both clustered request
        /// methods below go through it.
        /// </summary>
        public virtual Int64 RequestSharedFeatureLicenses(int licenseId,
            Int64 unitsRequested, ref Int32 challenge, out Int32 reserveId,
            out Int64 reserveUnitsRemaining)
        {
            try
            {
                return imp().RequestSharedFeatureLicenses(licenseId, unitsRequested, ref challenge,
                    out reserveId, out reserveUnitsRemaining);
            }
            catch (Exception e)
            {
                // Ensure no double wrapping
                if (e is SALicClientException)
                    throw;
                throw SALicClientException.CreateLicClientException(this, e);
            }
        }
        #endregion

        public event Action<SALicClientConnection.SARetryCallbackArgs> OnRetry
        {
            // Handlers are discarded and not stored, so this class never raises OnRetry.
            add { }
            remove { }
        }

        #region error-handling wrappers & adaptation

        /// <summary>
        /// Same wrapping rule as ExecuteAction, but returns the function's result.
        /// </summary>
        public T ExecuteWithResult<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                // Ensure no double wrapping
                if (e is SALicClientException)
                    throw;
                throw SALicClientException.CreateLicClientException(this, e);
            }
        }

        public void ExecuteAction(Action func)
        {
            try
            {
                func();
            }
            catch (Exception e)
            {
                // Ensure no double wrapping
                if (e is SALicClientException)
                    throw;
                throw SALicClientException.CreateLicClientException(this, e);
            }
        }

        public void RequestClusteredFeatureLicenses(int licenseId,
            Int64 nUnitsRequested, ref Int32 nChallenge)
        {
            // The reserve ID and remaining units are discarded; only the challenge value reaches
            // the caller.
            this.RequestSharedFeatureLicenses(
                licenseId, nUnitsRequested, ref nChallenge, out _, out _);
        }

        public void RequestClusteredEquivalentFeatureLicenses(int licenseId,
            Int64 nUnitsRequested, ref Int32 nChallenge)
        {
            // Forwards identically to RequestClusteredFeatureLicenses, with the same discarded
            // outputs.
            this.RequestSharedFeatureLicenses(
                licenseId, nUnitsRequested, ref nChallenge, out _, out _);
        }

        #endregion

        #region internals

        /// <summary>
        /// Never throws: on failure it returns default(T) and keeps the exception on the
        /// ServerData, so the caller must check that Exception property.
        /// </summary>
        private ServerData<T> Get<T>(Func<T> proc)
        {
            try
            {
                return new ServerData<T>(proc());
            }
            catch (Exception e)
            {
                return new ServerData<T>(default(T)) {Exception = e};
            }
        }

        private String GetMachineID()
        {
            return imp().GetStoredUtilsData().MachineId;
        }
        private String GetSecureMachId()
        {
            return imp().GetStoredUtilsData().SecureMachId.ToString();
        }

        private System.DateTime GetServerUnexpiredTime()
        {
            // The server time is stored in UTC and converted to the local time zone here.
            return imp().GetStoredUtilsData().ServerUTCTime.ToLocalTime();
        }

        private Int32 GetState()
        {
            return imp().GetStoredUtilsData().State;
        }

        private Int32 getStateErrCode()
        {
            return imp().GetStoredUtilsData().StateErr.Code;
        }

        private Int32 getLicenseState()
        {
            return imp().GetStoredUtilsData().LicenseState;
        }

        private String getStateString()
        {
            return imp().GetStoredUtilsData().StateErr.Message;
        }

        private String getStateMessage()
        {
            return imp().GetStoredUtilsData().StateErr.Message;
        }

        private Int32 getActLicCount()
        {
            // A zero TimeSpan is passed to GetLicenses, and only the number of licenses returned
            // is kept.
            return imp().GetStoredUtilsData().GetLicenses(new TimeSpan(0)).Count();
        }

        private ILicenseInfo3[] getLicenseInfos()
        {
            return imp().GetStoredUtilsData().GetLicenses().ToArray();
        }

        private ILicenseInfo3[] getAllLicenseInfosForMachine()
        {
            return imp().GetStoredUtilsData().GetLicenses().ToArray();
        }

        private void BackgroundException()
        {
            imp().EnforceSilentExceptions();
        }

        private String getLicenseServerIp()
        {
            return imp().GetStoredUtilsData().LicenseServerIp;
        }

        private Int32 getLicenseServerPort()
        {
            return imp().GetStoredUtilsData().LicenseServerPort;
        }

        private String getLicenseFXType()
        {
            return imp().GetStoredUtilsData().LicenseFXType;
        }

        private String getSecureStoragePath()
        {
            return imp().GetStoredUtilsData().SecureStoragePath;
        }

        private IDictionary<Int32, String> getLicenseNames()
        {
            return imp().GetStoredUtilsData().GetLicenseNames();
        }

        #endregion
    }
}
