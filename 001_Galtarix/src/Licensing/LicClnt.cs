/*
 * Defines the client side of a license server session and a base class that runs it. Connect
 * clears any earlier session, builds the transport through abstract hooks, gets a server key and
 * boot id, checks multi-instance entitlement, then compares the server's date with the local one.
 * Every operation goes through the four-argument Execute, which logs the call and turns a
 * serialized server error into an exception object. A proxy-service subclass fills in the hooks,
 * and a small helper turns the stored log texts back into strings. Further interfaces declare the
 * wider client, remote-operation, configuration-store and server-check surfaces.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Galtarix.SAL.Client;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;
using Galtarix.Licensing.TotalAgility.Proxy;
using Constants = Galtarix.SAL.Client.Constants;

namespace Galtarix.Licensing
{
	/// <summary>
	/// Contract for one session with one license server; Init must come before Connect or Execute,
	/// since both read the server info it stores.
	/// </summary>
	internal interface ILicenseConnection : IDisposable
	{
		void Init(SALicServerInfo oServer, string strName, int nInstanceID, string strHostKey);
		bool IsInvalid();
		string ServerBootGuid { get; }
		int ConnectionTimeoutMilliSeconds { get; set; }
		bool UseDefaultWebProxy { get; set; }
		Guid Ping();
		void Connect();
		string ServerName { get; }
		object Execute(Constants.SALicOperationEnum eOperation);
		object Execute(Constants.SALicOperationEnum eOperation, object[] oArgArray);
		object Execute(Constants.SALicOperationEnum eOperation, object[] oArgArray, ref object[] oRefArgArray);
		/// <summary>
		/// This overload reports a server-side failure through ex instead of throwing; the shorter
		/// overloads rethrow it.
		/// </summary>
		object Execute(Constants.SALicOperationEnum eOperation, object[] oArgArray, ref object[] oRefArgArray, ref Exception ex);
		string HostKey { get; }
		Version ServerFileVersion { get; set; }
	}

	/// <summary>
	/// A session is the pair of server key and boot id; -1 and Guid.Empty mean no session, and
	/// IsInvalid treats either as invalid.
	/// </summary>
	internal abstract class LicenseConnectionBase: ILicenseConnection, IDisposable
	{
		/// <summary>
		/// Boot id written by GetLicSrvKeyImplementation during Connect; Ping compares every later
		/// reply against it.
		/// </summary>
		private Guid m_id = Guid.Empty;
		/// <summary>
		/// Set only through GetLicSrvKeyImplementation; CleanupConnection sends the remote Dispose
		/// only when this is not -1.
		/// </summary>
		private long m_serverKey = -1;
		/// <summary>
		/// Read when the subclass builds its transport, so set it before Connect or the first Ping.
		/// </summary>
		private int m_nConnectionTimeoutMilliSeconds = -1;
		private bool m_bUseDefaultWebProxy = true;
		protected SALicServerInfo serverInfo;
		private string m_strName;
		private string m_strHostKey;
		private int m_nInstanceID;
		/// <summary>
		/// True once CreateImplementation has run since the last Dispose; Ping uses it to build the
		/// transport lazily.
		/// </summary>
		private bool m_bCreated;
		private Version m_ServerFileVersion;

#region IClientImplementation
		protected abstract void CreateImplementation();
		protected abstract void CleanupImplementation();
		protected abstract Guid PingImplementation();
		protected abstract byte[] GetLicSrvKeyImplementation(string hostKey,
			string name, ref long serverKey, ref Guid serverBootGuid);
		/// <summary>
		/// Returns null on success or a serialized server exception; the operation result comes
		/// back through returnObject.
		/// </summary>
		protected abstract byte[] ExecuteImplementation(long serverKey,
			Guid serverBootGuid, ACLicInf.LicOperationEnum operation,
			object[] argArray, ref object returnObject, ref object[] refArgArray);
#endregion IClientImplementation

		#region Helpers
		/// <summary>
		/// CleanupConnection must run first because it sends Dispose through the transport that
		/// CleanupImplementation then tears down; Connect also calls this with no session, which
		/// the -1 check tolerates.
		/// </summary>
		public void Dispose()
		{
			CleanupConnection();
			CleanupImplementation();
			m_bCreated = false;
		}

		protected virtual void CleanupConnection()
		{
			// Failures of the remote Dispose are swallowed so local state is always reset below.
			if (m_serverKey != -1)
			{
				try
				{
					Execute(Constants.SALicOperationEnum.Dispose);
				}
				catch (Exception)
				{ }
			}
			m_serverKey = -1;
			m_id = Guid.Empty;
		}

		public void Init(SALicServerInfo oServer, string strName, int nInstanceID, string strHostKey)
		{
			serverInfo = oServer;
			m_strName = strName;
			m_nInstanceID = nInstanceID;
			this.m_strHostKey = strHostKey;
		}

		/// <summary>
		/// For example, after a failed Connect the key is back at -1, so this returns true even
		/// though Dispose has run.
		/// </summary>
		public bool IsInvalid()
		{
			return !m_bCreated || m_serverKey == -1 || m_id.CompareTo(Guid.Empty) == 0;
		}

		public string ServerBootGuid
		{
			get { return m_id.ToString(); }
		}

		public int ConnectionTimeoutMilliSeconds
		{
			get { return m_nConnectionTimeoutMilliSeconds; }
			set { m_nConnectionTimeoutMilliSeconds = value; }
		}

		public bool UseDefaultWebProxy
		{
			get { return m_bUseDefaultWebProxy; }
			set { m_bUseDefaultWebProxy = value; }
		}

		/// <summary>
		/// Builds the transport if needed but does not get a server key, so Ping works before
		/// Connect.
		/// </summary>
		public Guid Ping()
		{
			if (!m_bCreated)
			{
				CreateImplementation();
				m_bCreated = true;
			}

			DateTime dt = DateTime.Now;
			try
			{
				Guid id = PingImplementation();
				// Before any session m_id is empty and any reply is accepted; once set, a
				// different id is reported as ServerInvalidConnection.
				if (m_id.CompareTo(Guid.Empty) != 0 && m_id.CompareTo(id) != 0)
				{
					// Inconsistent ServerID, return exception
					throw new SALicClientException(this,
						Constants.SALicErrorCodes.ServerInvalidConnection);
				}

				return id;
			}
			catch (Exception)
			{
				TimeSpan ts = DateTime.Now - dt;
				throw;
			}
		}

		/// <summary>
		/// Order matters: the key must exist before CheckLicenseID, because that call runs through
		/// Execute with the key just obtained.
		/// </summary>
		public void Connect()
		{
			// Close current connection
			Dispose();

			// Create a local object according to comm mode
			CreateImplementation();
			m_bCreated = true;

			// Any failure from here tears the session down again before rethrowing, so a failed
			// key request or entitlement check leaves no key behind.
			try
			{
				GetLicSrvKey();

				// Only a positive instance id triggers the enterprise check; zero or negative
				// skips it.
				if( this.m_nInstanceID > 0
					&& ! this.CheckLicenseID( Constants.SALicenseIds.Enterprise ) )
				{
					//if multi instances don't have enterprise license, not allow to logon in.
					throw new SALicClientException( this, Constants.SALicErrorCodes.ClientMultiInstancesNoEnterprise );
				}
			}
			catch
			{
				// Close connection
				Dispose();
				throw;
			}

			// Runs after the try block, so an exception from it propagates with the key and
			// transport still in place.
			ValidateConnection();
		}

		/// <summary>
		/// Fills m_serverKey and m_id by reference, logging before and after the call; the logged
		/// texts are decoded at run time.
		/// </summary>
		private void GetLicSrvKey()
		{
			using (SAKdbLog dbl = new SAKdbLog())
			{
				byte[] retval = null;
				DateTime dt = DateTime.Now;
				try
				{
					dbl.Log(StringDecoder.Decode("ᒬᓘᓗᓗᓎᓌᓝᓒᓗᓐᒉᓝᓘᒉ") + serverInfo.Name +
						StringDecoder.Decode("ᒉᓠᓒᓝᓑᒉᓝᓒᓖᓎᓘᓞᓝᒦ") + m_nConnectionTimeoutMilliSeconds.ToString() + StringDecoder.Decode("ᒉᓖᓜ"));

					retval = GetLicSrvKeyImplementation(this.HostKey, m_strName,
						ref m_serverKey, ref m_id);

					dbl.Log(StringDecoder.Decode("ᒬᓘᓗᓗᓎᓌᓝᓎᓍᒉᓝᓘᒉ") + serverInfo.Name +
						StringDecoder.Decode("ᒕᒉ") + m_id.ToString() + StringDecoder.Decode("ᓄ") + m_serverKey.ToString() + StringDecoder.Decode("ᓆ"));

					// A non-null array is a serialized server exception; it is thrown inside the
					// try so the catch logs it like a transport failure.
					if (retval != null)
					{
						// Error occurs
						throw LicensingDeserializationBinder.DeserializeServerException(retval);
					}
				}
				catch (Exception ex)
				{
					TimeSpan ts = DateTime.Now - dt;
					dbl.Log(StringDecoder.Decode("ᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒉᓝᓘᒉ") + serverInfo.Name +
						StringDecoder.Decode("ᒉᓏᓊᓒᓕᓎᓍᒗᒉ") + ex.Message);
					throw;
				}
			}
		}

		/// <summary>
		/// Returns true when the server accepts the check, false for either of the two server error
		/// codes below, and rethrows every other server exception.
		/// </summary>
		private bool CheckLicenseID(Constants.SALicenseIds nLicenseID)
		{
			try
			{
				int nChallenge = 0;
				//For the license compitable with Ver.2.0, we need convert it to integer
				int licenseId = (int)nLicenseID;

				// The enum is cast to int so the argument array carries a plain integer alongside
				// a zero challenge.
				object[] argArray = new object[] { licenseId, nChallenge };
				object[] refArgArray = null;
				Execute(Constants.SALicOperationEnum.CheckFeatureLicense, argArray, ref refArgArray);
				return true;
			}
			catch (SALicSrvException ex)
			{
				int err = ex.Error;
				if (err == 8010 ||
					err == 8034)
				{
					return false;
				}
				throw;
			}
		}

        /// <summary>
        /// Asks for the server date with an empty ref array; when the reply holds a first element
        /// it is read as a build number.
        /// </summary>
        protected virtual void ValidateConnection() {
			// Get server date and compare with current date
			object[] refArgArray = new object[0];
			DateTime dt = (DateTime)Execute(Constants.SALicOperationEnum.GetServerDate, null, ref refArgArray);
			if(refArgArray != null && refArgArray.Length > 0)
            {
                string buildNumber = refArgArray[0].ToString();
                Version serverVersion;
                // An unparsable build string leaves ServerFileVersion unchanged, for example at
                // the subclass default of 2.0.
                if(Version.TryParse(buildNumber,out serverVersion))
                    this.ServerFileVersion = serverVersion;
            }
            
			DateTime now = DateTime.Now;
			// Date only coparison
			DateTime dt2 = new DateTime(dt.Year, dt.Month, dt.Day);
			DateTime now2 = new DateTime(now.Year, now.Month, now.Day);
			TimeSpan ts = dt2 - now2;
			if (Math.Abs(ts.Days) > 2)
			{// Tolerance of 2 days
				throw new SALicClientException(this,
					Constants.SALicErrorCodes.ClientBadDate,
					dt.ToShortDateString() + StringDecoder.Decode("ᒉ") + now.ToShortDateString());
			}
		}
		#endregion

		#region ILicenseConnection Members


		public string ServerName
		{
			get { return serverInfo.Name; }
		}

		public object Execute(Constants.SALicOperationEnum eOperation)
		{
			return Execute(eOperation, null);
		}

		public object Execute(Constants.SALicOperationEnum eOperation, object[] oArgArray)
		{
			object[] refArgArray = null;
			return Execute(eOperation, oArgArray, ref refArgArray);
		}

		/// <summary>
		/// Throws the exception that the four-argument overload hands back, so callers of this one
		/// never see a null error result silently.
		/// </summary>
		public object Execute(Constants.SALicOperationEnum eOperation,
			object[] oArgArray, ref object[] oRefArgArray)
		{
			Exception ex = null;
			object result = Execute(eOperation, oArgArray, ref oRefArgArray, ref ex);
			if (ex != null)
				throw ex;
			return result;
		}


		/// <summary>
		/// Sends the current key and boot id with the operation; a server error is handed back
		/// through ex, while exceptions from the transport itself still propagate.
		/// </summary>
		public object Execute(Constants.SALicOperationEnum eOperation,
			object[] oArgArray, ref object[] oRefArgArray,
			ref Exception ex)
		{
			using (SAKdbLog dbl = new SAKdbLog())
			{
				dbl.Log(StringDecoder.Decode("ᒮᓡᓎᓌᓞᓝᓎᒉ") + eOperation.ToString() +
					StringDecoder.Decode("ᒉᓘᓗᒉᓜᓎᓛᓟᓎᓛᒉ") + serverInfo.Name);
				
				DateTime dt = DateTime.Now;
				object returnObject = null;
				// The enum cast keeps the numeric value, so both operation enums must keep the
				// same underlying values.
				byte[] retval = ExecuteImplementation(m_serverKey, m_id,
					(ACLicInf.LicOperationEnum)eOperation, oArgArray, ref returnObject, ref oRefArgArray);
				if (retval != null)
				{
					ex = LicensingDeserializationBinder.DeserializeServerException(retval);
					TimeSpan ts = DateTime.Now - dt;
					dbl.Log(StringDecoder.Decode("ᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᒉᓝᓘᒉ") + serverInfo.Name +
						StringDecoder.Decode("ᒉᓏᓊᓒᓕᓎᓍᒗᒉ") + ex.Message);
					// Null comes back together with ex, so callers of this overload must check ex
					// before using the result.
					return null;
				}
				return returnObject;
			}
		}

		/// <summary>
		/// GetLicSrvKey reads this property rather than the field, so an override changes the host
		/// key sent to the server.
		/// </summary>
		public virtual string HostKey { get { return m_strHostKey; } }

		public Version ServerFileVersion
		{
			get { return m_ServerFileVersion; }
			set { m_ServerFileVersion = value; }
		}
		#endregion
	}

	/// <summary>
	/// Session over a proxy service addressed by a URL and a session id given at construction.
	/// </summary>
	internal class TotalAgilityLicenseConnection : LicenseConnectionBase
	{
		private readonly string _uri;
		private readonly string _sessionId;
		LicTotalAgilityProxyService m_service = null;

		public TotalAgilityLicenseConnection(SALicServerInfo oServer, string strName, int nInstanceId, string strHostKey, Version oServerFileVersion, string totalAgilityUrl, string totalAgilitySessionId)
		{
			_uri = totalAgilityUrl;
			_sessionId = totalAgilitySessionId;
			// Falls back to 2.0 when no version is given; ValidateConnection may later replace it
			// with the server's build number.
			this.ServerFileVersion = oServerFileVersion ?? new Version(2,0);
			Init(oServer, strName, nInstanceId, strHostKey);
		}

		protected override void CreateImplementation()
		{
			// The timeout is read only here, so a new ConnectionTimeoutMilliSeconds value takes
			// effect at the next Connect or the first Ping after Dispose.
			m_service = new LicTotalAgilityProxyService(_uri, _sessionId, TimeSpan.FromMilliseconds(this.ConnectionTimeoutMilliSeconds));
		}

		protected override void CleanupImplementation()
		{
			// Stop runs only when a service exists, so a second Dispose, or one before any
			// creation, does nothing.
			if (m_service != null)
			{
				m_service.Stop();
			}
			m_service = null;
		}

		protected override Guid PingImplementation()
		{
			// Needs CreateImplementation to have run; the base Ping and Connect ensure that before
			// calling here.
			return m_service.Ping();
		}

		protected override byte[] GetLicSrvKeyImplementation(string hostKey,
			string name, ref long serverKey, ref Guid serverBootGuid)
		{
            byte[] retVal = null;
            retVal = m_service.GetLicSrvKey(hostKey, name, ref serverKey, ref serverBootGuid);
            return retVal;
		}

		protected override byte[] ExecuteImplementation(long serverKey, Guid serverBootGuid, ACLicInf.LicOperationEnum operation, object[] argArray, ref object returnObject, ref object[] refArgArray)
		{
			return m_service.Execute(serverKey, serverBootGuid, operation, argArray, ref returnObject, ref refArgArray);
		}
    }

	/// <summary>
	/// Subtracts 5225 from every character code and interns the result, so repeated decodes of the
	/// same text return one shared string instance.
	/// </summary>
	internal static class StringDecoder
	{
		internal static string Decode(string encoded)
		{
			char[] chars = encoded.ToCharArray();
			for (int i = chars.Length - 1; i >= 0; i--)
			{
				chars[i] = (char)(chars[i] - 5225);
			}
			return string.Intern(new string(chars));
		}
	}

	/// <summary>
	/// Wider client contract; GetServerInfo returns many values in one call, each wrapped in
	/// ServerData, plus any background exception.
	/// </summary>
	internal interface ILicenseClient : IDisposable
	{
		void Init(SALicClientOptions opts);
		string ServerName { get; }
		SALicServerInfo Server { get; }
		int InstanceID { get; set; }
		string ServerBootGuid { get; }
		int MaxRetries { get; set; }
		bool Retry { get; set; }
		string LastServerName { get; }
		bool IsConnected { get; }
		void ClientDispose();
		DateTime GetServerDate();
		void Ping();
		int GetVersion();
		int GetActivationChecksum();
		int GetProductSerialNumber();
		string GetDisplayProductSerialNumber();
		string GetRealDisplayProductSerialNumber();
		bool IsEvaluationMode();
		void CheckFeatureLicense(int nLicenseID, ref int nChallenge);
		bool IsFeatureLicenseAvailable(int nLicenseID, ref int nChallenge, out Exception exception);
		long UseVolumeLicense(int nLicenseID, long nUnits, ref int nChallenge);
		long UseVolumeLicenseWithRollover(int nLicenseID, long nUnits, out int nRolloverID, out long nRolloverUnits, ref int nChallenge, bool bCheckForBackgroundException);
		void Activate(string strCode);
		int GetLicenseCount();
		SALicClientInfo GetLicenseInfoFromID(int nLicenseID);
		SALicClientInfo GetLicenseInfoFromIndex(int nIndex);
		void SetLicenseName(int nLicenseID, string strName);
		void SetExplicitServerName(string strServerName);
		void CheckForBackgroundException();
		string GetExpireSoonWarning();
		int GetLastUnlockCode();
		string GetSystemLicenseName(int nLicenseID);
		bool HasLicense(int nLicenseID);
		string GetMachineID();
		string[] GetMachineIDs();
		string GetProductCode();
		SALicServerInfoArray LoadServerInfoList();
		void SaveServerInfoList(SALicServerInfoArray arr);
		long RequestSharedFeatureLicenses(int nLicenseID, long nUnitsRequested, ref int nChallenge, out int nReserveId, out long lReserveUnitsRemaining);
		void RequestClusteredFeatureLicenses(int licenseId, long unitsRequested, ref int challenge);
		event Action<SALicClientConnection.SARetryCallbackArgs> OnRetry;
		void RequestClusteredEquivalentFeatureLicenses(int licenseId, long unitsRequested, ref int challenge);
		IDictionary<int, string> GetLicenseNames();
		void GetServerInfo(out ServerData<DateTime> serverDate, out ServerData<int> version,
			out ServerData<bool> isEvaluationMode, out ServerData<int> serialNumber,
			out ServerData<string> displaySerialNumber, out ServerData<string> realDisplaySerialNumber,
			out ServerData<string> machineId, out ServerData<string> productCode,
			out ServerData<int> activationChecksum, out ServerData<List<SALicClientInfo>> licensesInfos,
			out ServerData<Dictionary<int, string>> licenseNames, out Exception backgroundException,
			out ServerData<string> expireSoonWarning, out ServerData<int> lastUnlockCode,
			out ServerData<List<string>> hosts);
		bool IsNamedUserLicense(int nLicenseID);
		string DebugName { get; }
		string ActivationCodeVersion { get; }
	}

	internal interface IRemoteLicenseOperations
	{
		void CheckServerAvailability();
		void SetExplicitServerInfo(SALicServerInfo serverInfo);
		void RequestFeatureLicense(int nLicenseID, ref int nChallenge);
		void ReleaseFeatureLicense(int nLicenseID);
		bool HasFeatureLicense(int nLicenseID);
		void RemoteCheckOutFeature(string strClientSiteGuid,
			string strCentralSiteGuid, int nLicenseID, long nUnits, ref int nChallenge);
		void RemoteCheckInFeatures(string strClientSiteGuid, string strCentralSiteGuid);
		string GetRemoteActivationCode(string strClientSiteGuid, string strCentralSiteGuid, ref int nChallenge);
		void SetRemoteActivationCode(string strCode, int nClientChallenge, int nClientResponse);
		void SetRemoteClientInfo(string strClientSiteGuid, string strClientSiteName, string strCentralSiteGuid);
		long GetRemoteClientCount();
		void GetRemoteClientInfo(long nClientIndex, ref string strClientSiteGuid, ref string strClientSiteName, ref string strCentralSiteGuid);
		int GetRemoteClientVersion(string strClientSiteGuid, string strCentralSiteGuid);
		long GetRemoteClientFeatureCount(string strClientSiteGuid, string strCentralSiteGuid);
		void GetRemoteClientFeature(string strClientSiteGuid, string strCentralSiteGuid,
			long nFeatureIndex, ref int nLicenseID, ref long nUnits);
		string GetCurrentVolumeActivation(ref int nChallenge);
		void SetVolumeActivation(string strCode, int nClientChallenge, int nClientResponse);
		string GetLastVolumeActivation();
		string UseVolumeActivations(string strOldCode, string strNewCode, ref int nChallenge);
		void SetAllRemoteSitesFeatures(string strCentralSiteGuid, string strFeatures, ref string strFirstFailedRemoteSiteGuid, ref int lChallenge);
		string[] GetHosts();
		string GetCurrentRemoteSiteGuid(ref int nChallenge);
		string GetCurrentCentralSiteGuid(ref int nChallenge);
		void SetVolumeLimits(string strCentralSiteGuid, string strRemoteSiteGuid, string strLimits);
		ACLicInf.IConnectedStationLicense[] GetConnectedStations();
		bool IsNamedUserLicense(int nLicenseID);
}

	/// <summary>
	/// Persists the server list and the enterprise flag, which is stored and read per server name.
	/// </summary>
	internal interface ILicenseConfigStore
	{
		bool IsConfigLocationConfigured();
		SALicServerInfoArray LoadServerList(bool forceRead);
		void SetEnterpriseAttribute(string strServerName, bool bEnterprise);
		bool GetEnterpriseAttribute(string strServerName);
		void SaveServerList(SALicServerInfoArray arr);
	}

	internal interface IServerChecker
	{
		void CheckServer();
    }
}
