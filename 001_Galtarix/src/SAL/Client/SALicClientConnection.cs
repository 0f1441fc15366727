using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Net.Security;

using Galtarix.Licensing;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;

namespace Galtarix.SAL.Client
{
	/// <summary>
	/// This class is a managed wrapper to connect to for license check.<br/>
	/// Standard dispose pattern applies.  Use either a using statement block or call Dispose explicitly.<br/><br/>
	/// </summary>
	public partial class SALicClientConnection : IDisposable
	{
		#region Constructors

		/// <summary>
		/// Connects to the License Manager running on the default instance of the local machine<p/>
		/// </summary>
		public SALicClientConnection(SALicServerInfoArray serverInfos)
			: this(Common.SALicSession.BuildHostKey(), serverInfos) { }

		///<summary>
		/// Connects to the license server
		/// Will try to connect to last succeded connection or local by default
		///</summary>
		public SALicClientConnection()
			: this(Common.SALicSession.BuildHostKey(), null) { }

		private readonly ILicenseClient _client;
		private readonly IRemoteLicenseOperations _legacyClient;
		/// <summary>
		/// Resolved HostKey String used to connect to server.
		/// </summary>
		protected string HostKey;
		private PPDFClientOptions PPDFOption;

		private readonly SALicServerInfoArray _serverList;
		private bool _disposed;

		internal SALicClientConnection(string hostKey)
			: this(hostKey, null) { }

		#endregion

		/// <summary>
		/// Provides backwards-compatability to clients of version 1.3.5.1610 or earlier
		/// </summary>
		public virtual void OnRetry(SARetryCallbackArgs args)
		{
		}

		/// <summary>
		/// Occurs when a background license request has been completed
		/// </summary>
		public event Action<bool, string, BackgroundCallbackArguments> OnBackGroundRequestDone;

		/// <summary>
		/// Initializes the client with the given options
		/// </summary>
		public virtual void Init(SALicClientOptions opts)
		{
			// The options are handed to the underlying client first; PPDF options are also kept
			// here, and from then on their presence routes GetServerDate,
			// GetDisplayProductSerialNumber, GetLicenseInfoFromID and RequestFeatureLicense
			// through LicenseManager instead of the client.
			Client.Init(opts);
			if (opts is PPDFClientOptions)
			{
				// Once set, this field is never cleared here, so a later Init with non-PPDF
				// options leaves the earlier PPDF options in effect.
				PPDFOption = opts as PPDFClientOptions;
			}
		}

		#region Public Client properties

		/// <summary>
		/// Easier to read representation of client instance than the hash code
		/// Identifies host and instance id, so can be used to troubleshoot multiple clients per process
		/// </summary>
		public string DebugName
		{
			get { return Client.DebugName; }
		}

		internal ILicenseClient Client
		{
			get { return _client; }
		}

		internal IRemoteLicenseOperations LegacyClient
		{
			get { return _legacyClient; }
		}

		/// <summary>
		/// This is a string representation of the server license server. This can be 
		/// equal to "LOCAL" if the Client is running on the same host as the License Server
		/// </summary>
		public string ServerName
		{
			get { return Client.ServerName; }
		}

		/// <summary>
		/// returns a SALicServerInfo object which describes the server we are currently connected to
		/// </summary>
		public SALicServerInfo Server
		{
			get { return Client.Server; }
		}

		/// <summary>
		/// Reads or Sets the instance ID we are currently connected to.
		/// </summary>
		public virtual int InstanceID
		{
			get { return Client.InstanceID; }
			set { Client.InstanceID = value; }
		}

		/// <summary>
		/// Read the Server boot up guid
		/// Server creates new guid every time service restarted - can be used to detect server fail-over 
		/// </summary>
		public string ServerBootGuid
		{
			get { return Client.ServerBootGuid; }
		}

		/// <summary>
		/// Read/write maximum retry attempts passed to server (filtered for max and min)
		/// </summary>
		public int MaxRetries
		{
			get { return Client.MaxRetries; }
			set { Client.MaxRetries = value; }
		}

		/// <summary>
		/// Read/write retry option passed to server (default is true)
		/// </summary>
		public bool Retry
		{
			get { return Client.Retry; }
			set { Client.Retry = value; }
		}

		/// <summary>
		/// This is a string representation of the last connected server license server.
		/// This value will be different from ConnectedServerName after successful fail-over
		/// </summary>
		public string LastServerName
		{
			get { return Client.LastServerName; }
		}

		/// <summary>
		/// Checks the server's availability (raises an exception if the server is unavailable)
		/// </summary>
		public void CheckServerAvailability()
		{
			_legacyClient.CheckServerAvailability();
		}

		/// <summary>
		/// Indicates whether the client is connected to the server
		/// </summary>
		public bool IsConnected
		{
			get { return Client.IsConnected; }
		}

		#endregion

		#region Manual Server Configuration

		/// <summary>
		/// Similar to the Init function, but does not read from the default-server-names
		/// configuration string.  This method is provided in case you only have one license
		/// server and don't want to worry about configuration info being stored somewhere.<p/>
		///
		/// Passing a Null server name is equal to setting the client to and work with a remote server.<p/>
		/// Passing a "LOCAL" server name is equal to setting the client to work with the local server.
		/// </summary>
		public void SetExplicitServerName(string strServerName)
		{
			Client.SetExplicitServerName(strServerName);
		}

		/// <summary>
		/// Similar to the Init function but explicitly passing server location parameters instead
		/// of reading from registry/config file.<p/>
		///
		/// Passing a Null server info value is equal to setting up the client to work with the remote server.<p/>
		/// Passing a 'localhost' host name is equal to setting the client to work with the local server.
		/// </summary>
		public void SetExplicitServerInfo(SALicServerInfo serverInfo)
		{
			_legacyClient.SetExplicitServerInfo(serverInfo);
		}
		#endregion

		#region Dispose pattern

		/// <summary>
		/// Disposing Client and unregistering it from the list of active clients<br/>
		/// To be called by client test tearDawn methods to ensure clean state between them
		/// </summary>
		public void ClientDispose()
		{
			Client.ClientDispose();
		}

		/// <summary>Standard Dispose pattern implementation</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Called by Dispose() or, if Dispose() is not explicitly called, by the destructor
		/// Calling Unregister is also handled in this method.
		/// If overriden, must call the base method
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Non-short-circuit '&' evaluates both operands, which has no effect here because both
			// are plain fields. The client is disposed only on the first explicit Dispose; a
			// finalizer-style call (disposing false) or a repeated call only marks the object as
			// disposed.
			if (!_disposed & disposing)
			{
				Client.Dispose();
			}
			// Set unconditionally so a second Dispose call never disposes the client again.
			_disposed = true;
		}
		#endregion

		/// <summary>
		/// Class implements parameters when the license needs to be retried
		/// </summary>
		public class SARetryCallbackArgs
		{
			private readonly Exception _exception;
			private readonly int _response;

			/// <summary>Constructor</summary>
			public SARetryCallbackArgs(Exception oException, SALicClientErrResponseEnum eResponse)
			{
				_exception = oException;
				// Stored as the numeric value of the enum so callers can compare it directly with
				// the opcode they expected.
				_response = (int)eResponse;
			}

			/// <summary>
			/// Exception associated with the call
			/// </summary>
			public Exception RetryException { get { return _exception; } }

			/// <summary>
			/// Allows the client to pass back to the server the opcode it was expecting.
			/// This value is required to be compared to the retryArgs.ExpectedResponse value.
			/// </summary>
			public int ExpectedResponse { get { return _response; } }
		}

		/// <summary>
		/// Get the current date of the system on which the License Manager server is running.
		/// </summary>
		/// <returns>Date of the server</returns>
		public DateTime GetServerDate()
		{
			// With PPDF options the date comes from the static LicenseManager rather than a server
			// round trip through the client.
			return (PPDFOption != null) ? LicenseManager.GetServerDate() :  Client.GetServerDate();
		}

		/// <summary>
		/// Tests a connection to the server
		/// </summary>
		public void Ping()
		{
			Client.Ping();
		}

		/// <summary>
		/// Returns the running version of the server
		/// </summary>
		public int GetVersion()
		{
			return Client.GetVersion();
		}

		/// <summary>
		/// Gets the version of the activation code currently in use by the server license store 
		/// and known by the client.
		/// </summary>
		public string GetActivationCodeVersion()
		{
			return Client.ActivationCodeVersion;
		}

		/// <summary>
		/// Gets the activation checksum value of the product activation code
		/// </summary>
		/// <returns>Returns the current activation checksum value</returns>
		public int GetActivationChecksum()
		{
			return Client.GetActivationChecksum();
		}

		/// <summary>
		/// Return a product serial number computed from the product activation code
		/// </summary>
		public int GetProductSerialNumber()
		{
			return Client.GetProductSerialNumber();
		}

		/// <summary>
		/// Return a string serial number computed from the product activation code
		/// </summary>
		public string GetDisplayProductSerialNumber()
		{
			return (PPDFOption != null) ? LicenseManager.GetDisplaySerialNumber() :  Client.GetDisplayProductSerialNumber();
		}

		/// <summary>
		/// Return a string serial number computed from the product activation code
		/// </summary>
		public string GetRealDisplayProductSerialNumber()
		{
			return Client.GetRealDisplayProductSerialNumber();
		}

		/// <summary>
		/// Indicates whether the product activation code is a permanently activated code or an evaluation code
		/// </summary>
		public bool IsEvaluationMode()
		{
			return Client.IsEvaluationMode();
		}

		/// <summary>
		/// Determines whether a feature or group license with the given identifier is for named user access
		/// </summary>
		/// <param name="nLicenseID">
		/// The identifier of the license. If the license identifier represents a feature, then the client gets
		/// information about this feature's license. If the license identifier represents a licensed group, the
		/// client gets information about features within this group.
		/// </param>
		public bool IsNamedUserLicense(int nLicenseID)
		{
			return Client.IsNamedUserLicense(nLicenseID);
		}

		/// <summary>Reserves a feature license unit in the License Manager</summary>
		public void RequestFeatureLicense(int nLicenseID, ref int nChallenge)
		{
			// The caller's challenge is wrapped so the server only ever sees a client challenge
			// derived from it; the caller's ref value is replaced by the resolved response at the
			// end.
			LicenseChallenge wrapedChallenge = new LicenseChallenge(nLicenseID, nChallenge);
			int dummy = wrapedChallenge.GetClientChallenge();
            if (PPDFOption == null)
            {
                LegacyClient.RequestFeatureLicense(nLicenseID, ref dummy);
            }
            else
            {
                // In PPDF mode the request is handed to a new LicenseManager carrying the derived
                // challenge as its scratch value; completion is reported through
                // OnPPDFRequestDone.
                var ppdfClient = new LicenseManager { ScratchValue = dummy };
                ppdfClient.AddBackgroundCallback(OnPPDFRequestDone);
                ppdfClient.SetOptions(PPDFOption);
                // The cast yields null when LegacyClient is not a LicenseClient.
                ppdfClient.StartLicenseRefresh(LegacyClient as LicenseClient, nLicenseID);
            }
            // In the PPDF branch nothing writes back to dummy, so the response is resolved from
            // the unchanged client challenge.
            nChallenge = wrapedChallenge.ResolveChallenge(dummy);
		}

		/// <summary>Gets the grace period count down of the given License</summary>
		public int GetGracePeriodDays(int nLicenseID)
		{
            // A fresh manager is built per call; PPDFOption may be null here if Init was never
            // given PPDF options.
            LicenseManager PPDFClient = new LicenseManager();
            PPDFClient.SetOptions(PPDFOption);
            return PPDFClient.GetGracePeriodDaysLeft(nLicenseID);
		}

		/// <summary>
		/// Gets the available count from a feature license.
		/// If the license is evaluation license returns -1
		/// </summary>
		/// <param name="licenseId">The id of the feature license for which usable</param>
		/// <param name="challenge">Challenge value</param>
		/// <param name="reserveId">Id of reserve or license if no reserve</param>
		/// <param name="reserveUnitsRemaining">Units left in the reserve</param>
		/// <returns>The amount of units available from the given license</returns>
		public long CheckSharedFeatureLicense(int licenseId, ref int challenge, out int reserveId, out long reserveUnitsRemaining)
		{
			// Defaults of -1 mean no separate reserve was found; they stay -1 when the license has
			// no reserve, the reserve is the license itself, or the host lacks the reserve
			// license.
			reserveId = -1;
			reserveUnitsRemaining = -1;
			SALicClientInfo info;
			try
			{
				info = Client.GetLicenseInfoFromID(licenseId);
			}
			catch (SALicClientException)
			{
				// A lookup failure is reported as -1 only in evaluation mode; otherwise the
				// original exception is rethrown with its stack intact.
				if (Client.IsEvaluationMode())
				{
					return -1;
				}
				throw;
			}

			if (!info.IsFeatureLicense())
				throw new ArgumentException(string.Format(Galtarix.Licensing.SharedData.Properties.Resources.InvalidLicenseTypeForCheckSharedFeatureLicense, licenseId), "licenseId");

			// A reserve id of 0 or below, or one equal to the license's own id, means there is no
			// separate reserve to report.
			if ((info.ReserveId > 0) && (info.ReserveId != info.ID)) 
			{
				reserveId = info.ReserveId;
				if (Client.HasLicense(reserveId))
				{
					SALicClientInfo reserveInfo = Client.GetLicenseInfoFromID(info.ReserveId);
					// Remaining reserve units start at the reserve maximum and each reserve
					// feature's current count is subtracted, e.g. max 100 with features using 30
					// and 25 leaves 45; the result can go negative if usage exceeds the maximum.
					reserveUnitsRemaining = reserveInfo.FeatureCountMax;
					if (reserveInfo.ReserveFeatures.Count > 0)
					{
						reserveUnitsRemaining = reserveInfo.ReserveFeatures.Aggregate(reserveUnitsRemaining, (e, n) => e - n.FeatureCountCurrent);
					}
				}
			}

			// Units available on the license itself, independent of the reserve: e.g. max 10,
			// current 4 returns 6.
			return info.FeatureCountMax - info.FeatureCountCurrent;
		}

		/// <summary>
		/// Checks whether there is usable feature license available - raises an exception if not - returns if okay
		/// </summary>
		public void CheckFeatureLicense(int nLicenseID, ref int nChallenge)
		{
			LicenseChallenge wrapedChallenge = new LicenseChallenge(nLicenseID, nChallenge);
			int dummy = wrapedChallenge.GetClientChallenge();
			Client.CheckFeatureLicense(nLicenseID, ref dummy);
			nChallenge = wrapedChallenge.ResolveChallenge(dummy);
		}

		/// <summary>
		/// Checks whether a usable feature license is available
		/// </summary>
		/// <returns>
		/// Returns true if a usable license is available, otherwise false
		/// Also returns false on background communication failure, in this case, exception will be populated
		/// </returns>
		public bool IsFeatureLicenseAvailable(int nLicenseID, ref int nChallenge, ref Exception exception)
		{
			LicenseChallenge wrapedChallenge = new LicenseChallenge(nLicenseID, nChallenge);
			int dummy = wrapedChallenge.GetClientChallenge();
			// The challenge is only resolved when no background exception was reported; on failure
			// the caller's nChallenge is left untouched.
			bool result = Client.IsFeatureLicenseAvailable(nLicenseID, ref dummy, out exception);
			if (exception == null)
				nChallenge = wrapedChallenge.ResolveChallenge(dummy);
			return result;
		}

		/// <summary>Releases a given license</summary>
		public void ReleaseFeatureLicense(int nLicenseID)
		{
			_legacyClient.ReleaseFeatureLicense(nLicenseID);
		}

		/// <summary>Determines whether the client's Host has a license of specified type</summary>
		/// <param name="nLicenseID">
		/// The identifier of the license. If the license identifier is a feature, then the client gets
		/// information about this feature's license. If the license identifier is a group, the client
		/// gets information about features within this group.
		/// </param>
		public bool HasFeatureLicense(int nLicenseID)
		{
			return _legacyClient.HasFeatureLicense(nLicenseID);
		}

		/// <summary>
		/// Uses a volume from the given license unit count from the License Manager 
		/// </summary>
		/// <param name="nLicenseID">Identifier of the volume license</param>
		/// <param name="nUnits">Number of units</param>
		/// <param name="nChallenge">Challenge of the license</param>
		/// <returns>Number of units successfully used by the server</returns>
		public long UseVolumeLicense(int nLicenseID, long nUnits, ref int nChallenge)
		{
			// Negative requests are clamped to zero so the server is never asked for negative
			// units; the clamped value is also what VerifyResponse checks against.
			if (nUnits < 0)
				nUnits = 0;
			LicenseChallenge wrapedChallenge = new LicenseChallenge(nLicenseID, nChallenge);
			int dummy = wrapedChallenge.GetClientChallenge();
			long nUsedUnits = Client.UseVolumeLicense(nLicenseID, nUnits, ref dummy);
			// The response is verified against both the requested and the used unit counts, so a
			// reply that does not match what was asked and granted will not yield a valid
			// challenge.
			nChallenge = wrapedChallenge.VerifyResponse(dummy, nUnits, nUsedUnits);
			return nUsedUnits;
		}

		/// <summary>
		/// Uses a volume from the given license unit count from the License Manager
		/// If the given volume license is already used up, attempt to look for its rollover
		/// license and continue to use from there.
		/// </summary>
		[Obsolete("Use UseVolumeLicenseWithRollover2 which also checks for background exceptions.")]
		public long UseVolumeLicenseWithRollover([SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")] int nLicenseID, long nUnits, out int nRolloverID, out long nRolloverUnits, ref int nChallenge)
		{
			LicenseChallenge wrappedChallenge = new LicenseChallenge(nLicenseID, nChallenge);
			int dummy = wrappedChallenge.GetClientChallenge();
            // The final false disables the background-exception check that
            // UseVolumeLicenseWithRollover2 enables by passing true.
            long nUsedUnits = Client.UseVolumeLicenseWithRollover(nLicenseID, nUnits, out nRolloverID, out nRolloverUnits, ref dummy, false);
			nChallenge = wrappedChallenge.VerifyResponse(dummy, nUnits, nUsedUnits);
            return nUsedUnits;
		}

		/// <summary>
		/// Uses a volume from the given license unit count from the License Manager
		/// If the given volume license is already used up, attempt to look for its rollover
		/// license and continue to use from there.
		/// </summary>
		public long UseVolumeLicenseWithRollover2([SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")] int nLicenseID, long nUnits, out int nRolloverID, out long nRolloverUnits, ref int nChallenge)
		{
			LicenseChallenge wrappedChallenge = new LicenseChallenge(nLicenseID, nChallenge);
			int dummy = wrappedChallenge.GetClientChallenge();
            long nUsedUnits = Client.UseVolumeLicenseWithRollover(nLicenseID, nUnits, out nRolloverID, out nRolloverUnits, ref dummy, true);
			nChallenge = wrappedChallenge.VerifyResponse(dummy, nUnits, nUsedUnits);
            return nUsedUnits;
		}

		/// <summary>
		/// Activates the product by adding an activation code to the License Manager store
		/// </summary>
		/// <remarks>
		/// This method will also refreshes all license info in the client
		/// </remarks>
		public virtual void Activate(string strCode)
		{
			Client.Activate(strCode);
		}

		/// <summary>
		/// Gets the number of licenses found in the current activation code
		/// </summary>
		public int GetLicenseCount()
		{
			return Client.GetLicenseCount();
		}

		/// <summary>
		/// Retrieves a license information struct based on a license identifier.
		/// </summary>
		/// <exception cref="SALicClientException">When information isn't found</exception>
		public SALicClientInfo GetLicenseInfoFromID(int nLicenseID)
		{
            // In PPDF mode license info comes from LicenseManager's local copy rather than the
            // server.
            return (PPDFOption != null) ? LicenseManager.GetLocalLicenseInfo(nLicenseID) :  Client.GetLicenseInfoFromID(nLicenseID);
		}

		/// <summary>
		/// Retrieves a license information struct based on a license index.
		/// </summary>
		/// <exception cref="SALicClientException">When an index is out of range of the
		/// available licenses</exception>
		public SALicClientInfo GetLicenseInfoFromIndex(int nIndex)
		{
			return Client.GetLicenseInfoFromIndex(nIndex);
		}

		/// <summary>
		/// Sets the component licensing name of the given license
		/// </summary>
		public void SetLicenseName(int nLicenseID, string strName)
		{
			Client.SetLicenseName(nLicenseID, strName);
		}

		/// <summary>
		/// Meant for exposing background communication exceptions to the applications polling GetServerInfo.
		/// </summary>
		public void CheckForBackgroundException()
		{
			Client.CheckForBackgroundException();
		}

		// Expire soon methods to be exposed through client

		/// <summary>
		/// Requests a message to be displayed to user.
		/// Internally this method queries the server asynchronously and current reply from the server may be for different license application/feature request or it might be also an empty string.
		/// Most applications will need to request the message before they perform the actual feature request and then call the method GetExpireSoonWarning() in the background to check if the message is ready.
		/// </summary>
		/// <returns>
		/// Message that is ready to be displayed to the user.
		/// Empty string if the message is not available yet or no license expires soon.
		/// </returns>
		public string GetExpireSoonWarning()
		{
			return Client.GetExpireSoonWarning();
		}

		// Edge Mode License Transfer methods to be exposed through Client

		/// <summary>
		/// Retrieves a Feature License from central store into in memory remote site objects.
		/// On license check, remote site will be checked first.
		/// The retrieved License will disappear from memory when it has been used up or expired.
		/// </summary>
		/// <param name="strClientSiteGuid">Guid of Remote Site.</param>
		/// <param name="strCentralSiteGuid">Guid of Central Site.</param>
		/// <param name="nLicenseID">ID of the Feature License to be retrieved.</param>
		/// <param name="nUnits">How many units of the Feature License to be retrieved.</param>
		/// <param name="nChallenge">The challenge and response value.</param>
		public void RemoteCheckOutFeature(string strClientSiteGuid, string strCentralSiteGuid, int nLicenseID, long nUnits, ref int nChallenge)
		{
			LegacyClient.RemoteCheckOutFeature(strClientSiteGuid, strCentralSiteGuid, nLicenseID, nUnits, ref nChallenge);
		}

		/// <summary>
		/// Creates and stores an in memory remote site activation code based on the activation code issues by Central Site for this specific Remote Site.
		/// </summary>
		/// <param name="strClientSiteGuid">Guid of the remote site.</param>
		/// <param name="strCentralSiteGuid">Guid of the central site.</param>
		public void RemoteCheckInFeatures(string strClientSiteGuid, string strCentralSiteGuid)
		{
			LegacyClient.RemoteCheckInFeatures(strClientSiteGuid, strCentralSiteGuid);
		}

		/// <summary>
		/// Gets the remote site activation code for a remote site by specifying the site GUIDs.
		/// </summary>
		/// <param name="strClientSiteGuid">Guid of Remote Site.</param>
		/// <param name="strCentralSiteGuid">Guid of Central Site.</param>
		/// <param name="nChallenge">The challenge and response value.</param>
		/// <returns>Remote Site Activation Code.</returns>
		public string GetRemoteActivationCode(string strClientSiteGuid, string strCentralSiteGuid, ref int nChallenge)
		{
			return LegacyClient.GetRemoteActivationCode(strClientSiteGuid, strCentralSiteGuid, ref nChallenge);
		}

		/// <summary>
		/// Installs a remote site activation code in the server license store.
		/// </summary>
		public virtual void SetRemoteActivationCode(string strCode, int nClientChallenge, int nClientResponse)
		{
			LegacyClient.SetRemoteActivationCode(strCode, nClientChallenge, nClientResponse);
		}

		/// <summary>
		/// Sets remote site client information to the server license store.
		/// </summary>
		/// <param name="strClientSiteGuid">Guid of client site.</param>
		/// <param name="strClientSiteName">Name of client site.</param>
		/// <param name="strCentralSiteGuid">Guid of central site.</param>
		public void SetRemoteClientInfo(string strClientSiteGuid, string strClientSiteName, string strCentralSiteGuid)
		{
			LegacyClient.SetRemoteClientInfo(strClientSiteGuid, strClientSiteName, strCentralSiteGuid);
		}

		/// <summary>
		/// Gets the number of remote site clients on this server host.
		/// </summary>
		public long GetRemoteClientCount()
		{
			return LegacyClient.GetRemoteClientCount();
		}

		//nClientIndex: number from 0 to total number of remote clients in this host.

		/// <summary>
		/// Gets the client information at the specified index.
		/// </summary>
		public void GetRemoteClientInfo(long nClientIndex, ref string strClientSiteGuid, ref string strClientSiteName, ref string strCentralSiteGuid)
		{
			LegacyClient.GetRemoteClientInfo(nClientIndex, ref strClientSiteGuid, ref strClientSiteName, ref strCentralSiteGuid);
		}

		/// <summary>
		/// Get the client version.
		/// </summary>
		public int GetRemoteClientVersion(string strClientSiteGuid, string strCentralSiteGuid)
		{
			return LegacyClient.GetRemoteClientVersion(strClientSiteGuid, strCentralSiteGuid);
		}

		/// <summary>
		/// Gets the number of features of the specified remote site.
		/// </summary>
		public long GetRemoteClientFeatureCount(string strClientSiteGuid, string strCentralSiteGuid)
		{
			return LegacyClient.GetRemoteClientFeatureCount(strClientSiteGuid, strCentralSiteGuid);
		}

		//nFeatureIndex: number from 0 to GetRemoteClientFeatureCount().

		/// <summary>
		/// Gets the feature (licenseID and units) at the specified index.
		/// </summary>
		public void GetRemoteClientFeature(string strClientSiteGuid, string strCentralSiteGuid, long nFeatureIndex, ref int nLicenseID, ref long nUnits)
		{
			LegacyClient.GetRemoteClientFeature(strClientSiteGuid, strCentralSiteGuid, nFeatureIndex, ref nLicenseID, ref nUnits);
		}

		//Client can check local server to see if it has Reserve License. If it does, it retrieves the volume activation code, and sends it to the central server where the individual 
		//remote sites can use the remote site volume license. 

		/// <summary>
		/// Returns remote site volume activation code of the specified local client's volume license and increase the version number of it.
		/// </summary>
		public string GetCurrentVolumeActivation(ref int nChallenge)
		{
			return LegacyClient.GetCurrentVolumeActivation(ref nChallenge);
		}

		/// <summary>
		/// Installs volume activation code in the server license store.
		/// </summary>
		public void SetVolumeActivation(string strCode, int nClientChallenge, int nClientResponse)
		{
			LegacyClient.SetVolumeActivation(strCode, nClientChallenge, nClientResponse);
		}

		/// <summary>
		/// Returns last stored volume activation code in central store.
		/// </summary>
		public string GetLastVolumeActivation()
		{
			return LegacyClient.GetLastVolumeActivation();
		}

		/// <summary>
		/// Uses volume features from two activation codes and stores the result as the new licensed features.
		/// This method is used by central server to get the total volume features from another central server before activate enterprise edition.
		/// </summary>
		public string UseVolumeActivations(string strOldCode, string strNewCode, ref int nChallenge)
		{
			return LegacyClient.UseVolumeActivations(strOldCode, strNewCode, ref nChallenge);
		}

		/// <summary>
		/// Get remote site guid for the Reserver License that belongs to this Central Server Instance.
		/// </summary>
		public string GetCurrentRemoteSiteGuid(ref int nChallenge)
		{
			return LegacyClient.GetCurrentRemoteSiteGuid(ref nChallenge);
		}

		/// <summary>
		/// Get central site guid for the Reserver License that belongs to this Central Server Instance.
		/// </summary>
		public string GetCurrentCentralSiteGuid(ref int nChallenge)
		{
			return LegacyClient.GetCurrentCentralSiteGuid(ref nChallenge);
		}

		/// <summary>
		/// Sets download volume limits to the server license store.
		/// </summary>
		public void SetVolumeLimits(string strCentralSiteGuid, string strRemoteSiteGuid, string strLimits)
		{
			LegacyClient.SetVolumeLimits(strCentralSiteGuid, strRemoteSiteGuid, strLimits);
		}

		/// <summary>
		/// Gets latest unlock code.
		/// </summary>
		public int GetLastUnlockCode()
		{
			return Client.GetLastUnlockCode();
		}

		/// <summary>
		/// Sets all remote sites' features for licensed.
		/// </summary>
		public void SetAllRemoteSitesFeatures(string strCentralSiteGuid, string strFeatures, ref string strFirstFailedRemoteSiteGuid, ref int lChallenge)
		{
			LegacyClient.SetAllRemoteSitesFeatures(strCentralSiteGuid, strFeatures, ref strFirstFailedRemoteSiteGuid, ref lChallenge);
		}

		/// <summary>
		/// Gets the name of the specified license
		/// </summary>
		public string GetSystemLicenseName(int nLicenseID)
		{
			return Client.GetSystemLicenseName(nLicenseID);
		}

		/// <summary>
		/// Returns true if the licensee has a given feature or group of features,
		/// otherwise false without throwing an exception
		/// </summary>
		public bool HasLicense(int nLicenseID)
		{
			return Client.HasLicense(nLicenseID);
		}

		/// <summary>
		/// Reads the SafeNet Application ID from the client machine
		/// </summary>
		public string GetMachineID()
		{
			return Client.GetMachineID();
		}

		/// <summary>
		/// Reads all the Hardware IDs valid for this machine and returns them.
		/// </summary>
		/// <returns>
		/// Returns the hardware IDs as an array of strings
		/// </returns>
		public string[] GetMachineIDs()
		{
			return Client.GetMachineIDs();
		}

		/// <summary>
		/// Returns product code defined in the current certificate.
		/// </summary>
		public string GetProductCode()
		{
			return Client.GetProductCode();
		}

		/// <summary>
		/// Enumerate all the people connected to the server
		/// </summary>
		public string[] GetHosts()
		{
			return _legacyClient.GetHosts();
		}

		/// <summary>
		/// Enumerates all the connected stations to the server
		/// </summary>
		/// <returns>
		/// Returns the connected stations as an array of LicConnectedStationLicense
		/// </returns>
		public ACLicInf.IConnectedStationLicense[] GetConnectedStations()
		{
			return _legacyClient.GetConnectedStations();
		}

		/// <summary>
		/// Reads list of servers from the local registry or config file
		/// </summary>
		public SALicServerInfoArray LoadServerInfoList()
		{
			return Client.LoadServerInfoList();
		}

		/// <summary>
		/// Stores information about the given server infos, so that we may recall it later on,
		/// wherever this client lands on the network. This method is static and is intended for
		/// an outside source to set up the registry-resident information early on, without actually
		/// instantiating a client.
		/// </summary>
		public void SaveServerInfoList(SALicServerInfoArray arr)
		{
			Client.SaveServerInfoList(arr);
		}

		/// <summary>
		/// Returns the list of component names defined in the current certificate.
		/// </summary>
		/// <returns>Dictionary of license ids and component names</returns>
		public IDictionary<int, string> GetLicenseNames()
		{
			return Client.GetLicenseNames();
		}

		/// <summary>
		/// Retrieves all general information from the server.
		/// </summary>
		/// <remarks>
		/// 
		/// This method is designed to eliminate roundtrips between client and server by
		/// performing all the retrievable actions in a single server call.
		/// 
		/// This call cannot be made if there is no connection to the server.
		/// 
		/// The following actions are taken on the server:
		///   1) GetDate checked for failed opcode status
		///   2) In case of a failed opcode status, a failed ServerData instance
		///      is returned and the attempt is terminated
		///   3) GetVersion checked for failed opcode status
		///      if failed, warning is logged
		///   4) IsEvaluation checked for failed opcode status
		///      if failed, warning is logged
		///   5) GetSerialNumber checked for failed opcode status
		///      if failed, warning is logged
		///   6) GetDisplaySerialNumber checked for failed opcode status 
		///      if failed, warning is logged
		///   7) GetLicenseInfoFromIndex checked for failed opcode status
		///      if failed, warning is logged
		///      
		/// </remarks>
		public void GetServerInfo(out ServerData<DateTime> serverDate
			, out ServerData<int> version
			, out ServerData<bool> isEvaluationMode
			, out ServerData<int> serialNumber
			, out ServerData<string> displaySerialNumber
			, out ServerData<string> realDisplaySerialNumber
			, out ServerData<string> machineId
			, out ServerData<string> productCode
			, out ServerData<int> activationChecksum
			, out ServerData<List<SALicClientInfo>> licensesInfos
			, out ServerData<Dictionary<int, string>> licenseNames
			, out Exception backgroundException
			, out ServerData<string> expireSoonWarning
			, out ServerData<int> lastUnlockCode
			, out ServerData<List<string>> hosts)
		{
			Client.GetServerInfo(out serverDate, out version, out isEvaluationMode, out serialNumber, out displaySerialNumber, out realDisplaySerialNumber, out machineId, out productCode, out activationChecksum, out licensesInfos, out licenseNames, out backgroundException, out expireSoonWarning, out lastUnlockCode, out hosts);
		}

		/// <summary>
		/// Retrieves all licenses that are expired or about to expire starting from server date
		/// </summary>
		/// <param name="daysUntilExpiration">Number of days until expiration</param>
		/// <returns>Array of expiration data sets or empty array if nothing is expired or close to expiration</returns>
		/// <exception cref="SALicClientException">If an error occurs on the server while retrieving license data.</exception>
		public ExpiryInfo[] GetExpiryLicenses(int daysUntilExpiration)
		{
			// These initial values are overwritten before use; the server date comes from
			// GetServerInfo.
			var serverDate = new DateTime();
			var dtServerDate = new DateTime();
			var dtExpiration = new DateTime();
			var infos = new List<ExpiryInfo>();
			var infoList = GetSaLicClientInfos(out serverDate);
			dtServerDate = serverDate;
			// Window end, e.g. server date March 1 with 30 days gives March 31; both ends are
			// inclusive.
			dtExpiration = dtServerDate.AddDays((double)daysUntilExpiration);
			infoList.ForEach(delegate(SALicClientInfo e)
			{
				if (e.IsVolumeLicense())
				{
					// Only volume entries not yet used up and expiring within the window are
					// reported, with the remaining units as max minus current.
					e.ExpirableVolumes.Where(v => v.Expires >= dtServerDate && v.VolumeCurrent < v.VolumeMax && v.Expires <= dtExpiration).ToList().ForEach(v => infos.Add(new ExpiryInfo(e.ID, e.Name, v.Expires, v.VolumeMax - v.VolumeCurrent, v.VolumeMax)));
				}
				else if (e.IsFeatureLicense())
				{
					// Reserve features report remaining units against the license's overall
					// maximum, not a per-feature maximum.
					e.ReserveFeatures.Where(f => f.Expires >= dtServerDate && f.Expires <= dtExpiration).ToList().ForEach(f => infos.Add(new ExpiryInfo(e.ID, e.Name, f.Expires, e.FeatureCountMax - f.FeatureCountCurrent, e.FeatureCountMax)));
				}
				else if (e.Expires >= dtServerDate && e.Expires <= dtExpiration)
				{
					// Licenses without volume or reserve data report -1 for both unit counts.
					infos.Add(new ExpiryInfo(e.ID, e.Name, e.Expires, -1, -1));
				}
				// Expiry terms are added for every license, in addition to whatever the branches
				// above added.
				infos.AddRange(e.GetExpiryTerms(daysUntilExpiration, dtServerDate));
			});
			return infos.ToArray();
		}

		private List<SALicClientInfo> GetSaLicClientInfos(out DateTime serverDate)
		{
			ServerData<DateTime> sdServerDate;
			ServerData<int> sdVersion;
			ServerData<bool> sdIsEvaluationMode;
			ServerData<int> sdSerialNumber;
			ServerData<string> sdDisplaySerialNumber;
			ServerData<string> sdRealDisplaySerialNumber;
			ServerData<string> sdMachineId;
			ServerData<string> sdProductCode;
			ServerData<int> sdActivationChecksum;
			Exception dummy;
			ServerData<Dictionary<int, string>> sdLicenseNames;
			ServerData<string> sdExpireSoonWarning;
			ServerData<int> sdLastUnlockCode;
			ServerData<List<string>> sdHosts;
			ServerData<List<SALicClientInfo>> sdLicensesInfos;


			GetServerInfo(out sdServerDate, out sdVersion, out sdIsEvaluationMode, out sdSerialNumber,
				out sdDisplaySerialNumber, out sdRealDisplaySerialNumber, out sdMachineId, out sdProductCode, out sdActivationChecksum,
				out sdLicensesInfos, out sdLicenseNames, out dummy, out sdExpireSoonWarning, out sdLastUnlockCode, out sdHosts);

			// Only the date and license list are used; all other server data from the single round
			// trip is discarded.
			serverDate = sdServerDate.Data;
			return sdLicensesInfos.Data;
		}
	}
}
