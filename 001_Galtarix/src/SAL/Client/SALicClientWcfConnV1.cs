/*
 * Maintains one connection to a license server over WCF and sends numbered operations to it. Init
 * records the server and tunes the shared ServicePoint for its URI; Connect discards prior state,
 * opens a channel (BasicHttpBinding for http, WSHttpBinding with transport security for https),
 * obtains a server key and boot GUID, checks the Enterprise license when the instance ID is above
 * zero, and then compares dates. Every Execute call sends the key and boot GUID. CleanupConnection
 * resets the channel, key and GUID together, and IsInvalid reports true while any of them is
 * missing.
 */
using System;
using System.Net;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Galtarix.SAL.Client.Constants;
using Galtarix.Licensing;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;
using ACLicInf;
using System.ServiceModel.Description;

namespace Galtarix.SAL.Client
{
	internal class SALicClientWcfConnV1 : MarshalByRefObject, ILicenseConnection, IDisposable
	{
		/// <summary>
		/// A value of -1 means "not set" both for the server key and for the connection timeout.
		/// </summary>
		private const int mc_nInvalidKey = -1;
		private string ConnectUri()
		{
            if (!IsEnableHttps())
                return string.Format(@"http://{0}:{1}/GaltarixED/EDLS_V1",
				    m_oServerInfo.Name, m_oServerInfo.PortNumber);
            else
                return string.Format(@"https://{0}:{1}/GaltarixED/EDLS_V1",
                    m_oServerInfo.Name, m_oServerInfo.PortNumber);
        }

        protected bool IsEnableHttps()
        {
            // The https scheme is chosen when EnableHttps is set or when the port is 3582; with no
            // server info the result is false.
            return m_oServerInfo != null && (m_oServerInfo.EnableHttps || m_oServerInfo.PortNumber == 3582);
        }

		protected LicenseServiceClient m_oWcf;
		protected SALicServerInfo m_oServerInfo;
		protected string m_strName;
		protected Guid m_oServerBootGuid = Guid.Empty;
		protected string m_strHostName;
		protected long m_lSrvKey = mc_nInvalidKey;
		private int m_nInstanceID;

		private int m_nConnectionTimeoutMilliSeconds = mc_nInvalidKey;
		private bool m_bUseDefaultWebProxy = true;

		public SALicClientWcfConnV1(SALicServerInfo oServer, string strName, int nInstanceID, string strHostName, Version oServerFileVersion)
		{
            // A null version defaults to 2.0.
            ServerFileVersion = oServerFileVersion ?? new Version(2, 0);
			Init(oServer, strName, nInstanceID, strHostName);
		}
		
		public void Init(SALicServerInfo oServer, string strName, 
				int nInstanceID, string strHostKey)
		{
			m_oServerInfo = oServer;
			m_strName = strName;
			m_nInstanceID = nInstanceID;
			m_strHostName = strHostKey;

			// The URI is computed from m_oServerInfo, so it must be assigned first. ServicePoint
			// settings are shared by all requests to the same scheme, host and port, so the
			// changes below reach those requests too.
			ServicePoint sd = ServicePointManager.FindServicePoint(new Uri(ConnectUri()));

            // Trying to prevent that Expect100Continue, this might affect performance and memory issues
		    sd.Expect100Continue = false;
		    // Caps concurrent connections to this endpoint at 10.
		    sd.ConnectionLimit = 10;
        }

		public virtual string HostKey
        {
			get { return m_strHostName; }
		}


	    public Version ServerFileVersion { get; set; }

        public virtual bool IsInvalid()
		{
			// True until Connect has produced a channel, a valid key and a non-empty boot GUID;
			// CleanupConnection makes it true again.
			return (m_oWcf == null || m_lSrvKey == mc_nInvalidKey
				|| m_oServerBootGuid.CompareTo(Guid.Empty) == 0);
		}

		public void Dispose()
		{
			CleanupConnection();
			// Disconnect ends remoting access to this MarshalByRefObject after the server handle
			// and channel have been released.
			RemotingServices.Disconnect(this);
		}
		
		/// <summary>Returns the server boot GUID.
		/// This value is obtained/checked when a connection is established/ongoing.</summary>
		public string ServerBootGuid
		{
			get {
				return m_oServerBootGuid.ToString();
			}
		}

		/// <summary>Time in milliseconds to try connecting to the server before giving
		/// up. Use -1 for default (no timeout)</summary>
		public int ConnectionTimeoutMilliSeconds
		{
			get { return m_nConnectionTimeoutMilliSeconds; }
			set { m_nConnectionTimeoutMilliSeconds = value; }
		}

		/// <summary>Instructs web connection code on whether to use the systems default proxy
		/// settings</summary>
		public bool UseDefaultWebProxy
		{
			get { return m_bUseDefaultWebProxy; }
			set { m_bUseDefaultWebProxy = value; }
		}

		/// <summary>Sends a Ping, 
		/// also initializes the initial BootGUID.</summary>
        public Guid Ping()
        {
            // Ping opens the channel if needed but obtains no server key.
            if (m_oWcf == null)
				ConnectToWcf();

			DateTime oStart = DateTime.Now;
			try 
			{
				Guid g = m_oWcf.Ping();
				// Once a boot GUID is recorded, a different GUID from the server raises
				// ServerInvalidConnection; while none is recorded, any GUID is accepted. The GUID
				// is only compared here, never assigned.
				if (m_oServerBootGuid.CompareTo(Guid.Empty) != 0
					&& m_oServerBootGuid.CompareTo(g) != 0)
					throw new SALicClientException(this, SALicErrorCodes.ServerInvalidConnection);

				return g;
			}
			catch (Exception)
			{
				TimeSpan ts = (DateTime.Now - oStart);
				throw;
			}
		}
		
		/// <summary>Tries to connect to the license server, if connection is already 
		/// established then it disconnects and reestablish.</summary>
		public void Connect()
		{
			// Cleanup runs first, so calling Connect again always starts from a fresh channel and
			// key.
			CleanupConnection();

			ConnectToWcf();
			try
			{
				GetLicServerConnHandle();

				// A positive instance ID requires the Enterprise license; a missing license raises
				// ClientMultiInstancesNoEnterprise and the catch below cleans up.
				if (m_nInstanceID > 0)
				{
					if (!CheckLicense(SALicenseIds.Enterprise))
						throw new SALicClientException(this, 
							SALicErrorCodes.ClientMultiInstancesNoEnterprise);
				}
			}
			catch
			{
				CleanupConnection();
				throw;
			}

			ValidateConnection();
		}

		protected virtual void ValidateConnection()
		{
            DateTime oSrvDate = (DateTime)Execute(SALicOperationEnum.GetServerDate);
            DateTime oClntDate = DateTime.Now;

            // Only the calendar dates are compared and the times are dropped: server on day 10 and
            // client on day 13 give -3, and 3 > 2 throws ClientBadDate; a two-day gap passes at
            // any time of day.
            var date1 = new DateTime(oSrvDate.Year, oSrvDate.Month, oSrvDate.Day); 
            var date2 = new DateTime(oClntDate.Year, oClntDate.Month, oClntDate.Day);
            var difference = (date1 - date2).Days;

            if (Math.Abs(difference) > 2)
                throw new SALicClientException(this, SALicErrorCodes.ClientBadDate, 
				oSrvDate.ToShortDateString() + "/" + oClntDate.ToShortDateString());
		}

		private void CleanupConnection()
		{
			// A held key is released on the server first, and any failure is ignored so that
			// cleanup always continues.
			if (m_lSrvKey != mc_nInvalidKey)
			{
				try
				{
					Execute(SALicOperationEnum.Dispose);
				}
				catch{}
			}
			if (m_oWcf != null)
			{
				try
				{
					m_oWcf.Close();
				}
				catch
				{
					// Close can throw on a faulted channel; Abort then tears it down without any
					// further exchange with the server.
					m_oWcf.Abort();
				}
			}
			// All three are reset together, so IsInvalid reports true afterwards.
			m_lSrvKey = mc_nInvalidKey;
			m_oServerBootGuid = Guid.Empty;
			m_oWcf = null;
		}
		
		public string ServerName
		{
			get { return m_oServerInfo.Name; }
		}

		/// <summary>Invokes a server side method. Operation is generally the constant value as defined
		/// in SALicOperationEnum. ArgArray should contain the parameters expected for the operation,
		/// and will in general contain the same command type as used in the operation argument.</summary>
		public object Execute(SALicOperationEnum eOperation)
		{
			return Execute(eOperation, null);
		}

		public object Execute(SALicOperationEnum eOperation, object[] oArgArray)
		{
			object[] oRefArgArray = null;
			
			return Execute(eOperation, oArgArray, ref oRefArgArray);
		}

		public object Execute(SALicOperationEnum eOperation, object[] oArgArray,
			ref object[] oRefArgArray)
		{
			Exception ex = null;
			// Unlike the four-argument overload, which hands the error back, this one throws it.
			object oRet = Execute(eOperation, oArgArray, ref oRefArgArray, ref ex);
			if (ex != null)
				throw ex;
			return oRet;
		}

		/// <summary>Derived classes should override this to implement their
		/// proxy layer call for executing an operation and handling any error.</summary>
		public virtual object Execute(SALicOperationEnum eOperation, object[] oArgArray,
			ref object[] oRefArgArray, ref Exception ex)
		{
			using (SAKdbLog oLog = new SAKdbLog())
			{
				oLog.Log("Sending command:" + eOperation.ToString() + " to:" + m_oServerInfo.Name);

				DateTime oStart = DateTime.Now;
				object oRet = null;
                SALicSrvExceptionWcf exW = null;
                // Server-side errors come back in exW rather than as a WCF fault; they are
                // converted into ex, and the method returns null.
                m_oWcf.ExecuteWithException(m_lSrvKey, 
					m_oServerBootGuid, (int)eOperation, 
					oArgArray, ref oRet, ref oRefArgArray, ref exW);
                if (exW != null)
                {
                    ex = new SALicSrvException(exW.Source, exW.Error, exW.ClientResponse, exW.Message, "");
                    TimeSpan ts = (DateTime.Now - oStart);
                    oLog.Log("Command to:" + m_oServerInfo.Name + " error:" + ex.Message);
                    return null;
                }

                // These two operations return their arrays through the reference arguments, so
                // that array becomes the result.
                if (eOperation == SALicOperationEnum.GetLicHosts ||
                    eOperation == SALicOperationEnum.GetMachineIds)//special handling for array data passed back as ref params
                    oRet = oRefArgArray;

                return oRet;
			}
		}

		public sealed override object InitializeLifetimeService()
		{
			// Returning null gives the remoting object no lease, so its lifetime is not limited by
			// one.
			return null;
		}

		private void ConnectToWcf()
		{
            if (!IsEnableHttps())
            {
                try
                {
                    // The largest possible message size is allowed; with a timeout of -1 the
                    // binding keeps its default OpenTimeout.
                    var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
                    if (ConnectionTimeoutMilliSeconds != mc_nInvalidKey) 
                        binding.OpenTimeout = TimeSpan.FromMilliseconds(ConnectionTimeoutMilliSeconds);
                    binding.UseDefaultWebProxy = UseDefaultWebProxy;
                    m_oWcf = new LicenseServiceClient(binding, new EndpointAddress(ConnectUri()));
                    m_oWcf.Open();
                }
                catch (Exception ex)
                {
                    // Any failure to build or open the channel is rethrown as an
                    // SALicClientException.
                    SALicClientException.ThrowLicClientException(this, ex);
                }
            }
            else
            {
                try
                {
                    WSHttpBinding binding = new WSHttpBinding { MaxReceivedMessageSize = int.MaxValue};
                    // Transport security encrypts the channel, and the client sends no credential.
                    binding.Security.Mode = SecurityMode.Transport;
                    binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;

                    if (ConnectionTimeoutMilliSeconds != mc_nInvalidKey)
                        binding.OpenTimeout = TimeSpan.FromMilliseconds(ConnectionTimeoutMilliSeconds);
                    binding.UseDefaultWebProxy = UseDefaultWebProxy;
                    m_oWcf = new LicenseServiceClient(binding, new EndpointAddress(ConnectUri()));
                    m_oWcf.Open();
                }
                catch (Exception ex)
                {
                    SALicClientException.ThrowLicClientException(this, ex);
                }

            }

        }


        // New logic for handling retrieval of license server handle.
        // Derived class can override to implement different strategies.
        protected virtual void GetLicServerConnHandle()
        {
            using (SAKdbLog oLog = new SAKdbLog())
            {
                DateTime oStart = DateTime.Now;

                try
                {
                    oLog.Log("Sending command:GetLP to:" + m_oServerInfo.Name +
                        " with timeout:" + m_nConnectionTimeoutMilliSeconds.ToString() + "ms");
                    SALicSrvExceptionWcf exW = null;

                    // The server writes the key and boot GUID into the fields by reference; the
                    // log records them before the error is checked.
                    m_oWcf.GetLicSrvKeyWithException(HostKey, m_strName, ref m_lSrvKey, 
                        ref m_oServerBootGuid, ref exW);
					
					oLog.Log("Resulting in LP:" + m_oServerInfo.Name + " BG:" + m_oServerBootGuid.ToString() + " Key:" + m_lSrvKey.ToString());
                    if (exW != null)
                    {
                        throw new SALicSrvException(exW.Source, exW.Error, exW.ClientResponse, exW.Message, "");
                    }
                }
                catch (Exception e)
                {
                    TimeSpan ts = (DateTime.Now - oStart);
                    oLog.Log("Command:GetLP to:" + m_oServerInfo.Name + " error:" + e.Message);
                    throw;
                }
            }
        }

        bool CheckLicense(SALicenseIds eLicense)
		{
			try
			{
                int nChallenge = 0;
                int nID = (int)eLicense;

                // The license ID is sent with a challenge of 0 as the operation's input arguments.
                Object[] oInArgArray = { nID, nChallenge };
				object[] oRefArrayArray = null;

                this.Execute(SALicOperationEnum.CheckFeatureLicense, oInArgArray, ref oRefArrayArray);

                return true;
			}
			catch (SALicSrvException e)
			{
				int nErr = e.Error;
				// Only NoLicense and LicNotFound mean false; any other server error, and any
				// exception of another type, reaches the caller.
				if (nErr == (int)SALicErrorCodes.NoLicense 
					|| nErr == (int)SALicErrorCodes.LicNotFound)
					return false;
				throw;
			}
		}
	}
}
