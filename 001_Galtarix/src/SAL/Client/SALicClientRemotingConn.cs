using System;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Services;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;

using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;

namespace Galtarix.SAL.Client
{
	/// <summary>
	/// A session is the pair of server key and boot guid returned by GetLicSrvKey. A server key of
	/// -1 and an empty boot guid mean no session is held.
	/// </summary>
	public class SALicClientRemotingConn : ISALClientConn, IDisposable
	{
		ACLicInf.ILicInterface m_oLicSrv = null;

		System.Guid m_oBootGuid = System.Guid.Empty;
		/// <summary>
		/// -1 marks "no session". Dispose only notifies the server when this is not -1.
		/// </summary>
		long m_lServerKey = -1;

		SALicServerInfo m_oServer = null;

		string m_strName = null;

        string m_strHostKey = null;

        int m_nInstanceID = 0;

		/// <summary>
		/// Written into the proxy's channel sink "timeout" property on every connect. The default
		/// of -1 is passed on unchanged.
		/// </summary>
		int m_nTimeoutMilliSeconds = -1;

        bool m_bUseDefaultProxy = true;

        /// <summary>
        /// Per-user sessions used by executeForUser, keyed by the user string.
        /// </summary>
        Dictionary<string, userinfo> impersonationMap = new Dictionary<string, userinfo>();
		
		
        public SALicClientRemotingConn(SALicServerInfo oServer, string strName, int nInstanceID, string strHostKey)
        {
			Init(oServer, strName, nInstanceID, strHostKey );
		}


        public SALicClientRemotingConn(SALicServerInfo oServer, string strName, int nInstanceID)
        {
            Init(oServer, strName, nInstanceID, GetHostKey());
        }


        /// <summary>
        /// Initializes all standard data members of the connection object but
        /// does not do anything actually.
        /// </summary>
        public void Init(SALicServerInfo oServer, string strName, int nInstanceID, string strHostKey)
        {
			m_oServer = oServer;
			m_strName = strName;
            m_nInstanceID = nInstanceID;
            m_strHostKey = strHostKey;
		}

        internal static string GetHostKey()
        {
            return BuildHostKey(string.Empty, string.Empty);
        }

        internal static string BuildHostKey(string clusterID, string strNodeID)
        {
            EventWaitHandle wh = new EventWaitHandle(false, EventResetMode.ManualReset);
            int sessionID = 0;
            // The session id is read on a pool thread. This thread blocks until the work item has
            // stored it and signalled.
            ThreadPool.QueueUserWorkItem((o) => { sessionID = Process.GetCurrentProcess().SessionId; wh.Set(); });
            wh.WaitOne();

            string strSessionize = "";
            if (UseLegacySessionizing())
            {
                strSessionize = "Sessionize=true;";
            }
            string strHostName = "";
            try
            {
                // Falls back to the plain host name if the host entry lookup fails.
                strHostName = System.Net.Dns.GetHostEntry("").HostName;
            }
            catch (Exception)
            {
                strHostName = System.Net.Dns.GetHostName();
            }

            // For example, host "ws1", session 2 on Windows NT 6 or later, with no cluster or node
            // gives "Host=ws1;Sid=2;Tid=0;Sessionize=true;ClusterID=;NodeID=". Tid is always 0.
            string strHostKey = string.Format("Host={0};Sid={1};Tid={2};{3}ClusterID={4};NodeID={5}", strHostName, sessionID, 0, strSessionize, clusterID, strNodeID);
            return strHostKey;
        }

        internal static string BuildHostKey(string strNodeID)
        {
            return BuildHostKey( string.Empty, strNodeID );
        }

        public static string BuildClusterHostKey( string strClusterID)
        {
            return BuildHostKey(strClusterID, string.Empty);
        }

		/// <summary>
		/// Closes the connection to the server.
		/// </summary>
		public void Dispose()
		{
			if ( m_lServerKey != -1 )
			{
				// Failures while ending the server session are written to stderr and swallowed.
				// Because of this, Dispose never throws from here, and the local state below is
				// always reset.
				try
				{
					Execute( SALicOperationEnum.Dispose );
				}
				catch (Exception ex)
				{
					System.Console.Error.WriteLine("WARNING in SALicClientRemotingConn.Dispose(): Execute( SALicOperationEnum.Dispose ) cought an exception '" + ex.Message);
				}
			}

			m_lServerKey = -1;
			m_oBootGuid = System.Guid.Empty;

			m_oLicSrv = null;
		}


        /// <summary>
		/// Checks if the current connection object is invalid. An invalid connection object cannot be used to call Execute since it does not
		/// represent a working connection.
		/// </summary>
		/// <remarks>Connect() invalidates the connection object it is called on if the connection object were usable before.
		/// However the returned object represents a working connection. In this case only Init() can be used to initialize
		/// the connection object again.</remarks>
		public bool IsInvalid()
		{
			return ( m_oLicSrv == null || m_lServerKey == -1 || m_oBootGuid.CompareTo( System.Guid.Empty ) == 0 );
		}


        public string ServerBootGuid
        {
            get
            {
                return m_oBootGuid.ToString();
            }
        }


        public int ConnectionTimeoutMilliSeconds
        {
            get
            {
                return m_nTimeoutMilliSeconds;
            }
            set
            {
                m_nTimeoutMilliSeconds = value;
            }
        }


        public bool UseDefaultWebProxy
        {
            get { return m_bUseDefaultProxy; }
            set { m_bUseDefaultProxy = value; }
        }


        /// <summary>
        /// Pings the remote server.
        /// </summary>
        /// <returns>If the server is a licensing server, the boot guid is returned, otherwise the return value
        /// is undefined.</returns>
        /// <exception cref="SALicClientException">Thrown on connection failure.</exception>
        public System.Guid Ping()
		{
			// Ping only creates the proxy. It does not open a session, so the server key stays -1.
			if ( m_oLicSrv == null )
			{
				WellKnownClientTypeConnect();
			}

			DateTime oTimeStart = System.DateTime.Now;

			try
			{
				System.Guid oPingBootGuid = m_oLicSrv.Ping();

				// Once a boot guid is known, a different guid from the server means this session
				// no longer matches the server. While no session is held, any guid is accepted.
				if ( m_oBootGuid.CompareTo( System.Guid.Empty ) != 0 && m_oBootGuid.CompareTo( oPingBootGuid ) != 0 )
				{
					throw new SALicClientException( this, SALicErrorCodes.ServerInvalidConnection );
				}

				return oPingBootGuid;
			}
			catch (Exception)
			{
				TimeSpan oTimeElapsed = DateTime.Now - oTimeStart;

				throw;
			}
		}


        /// <summary>
        /// Connects to the server.
        /// </summary>
        /// <exception cref="SALicClientException">Thrown on connection failure</exception>
        /// <exception cref="SALicSrvException">Thrown on licensing error.</exception>
        public void Connect()
		{
			// Ends any existing session first. Calling Connect on a working connection therefore
			// drops the previous server session.
			Dispose();

			WellKnownClientTypeConnect();

			try
			{
				ConnectLicSrv();

                // A non-zero instance id requires the Enterprise license. The check goes through
                // Execute, so it needs the session that ConnectLicSrv has just set up.
                if (m_nInstanceID > 0 && !IfLicenseActive(SALicenseIds.Enterprise))
                {
                    throw new SALicClientException(this, SALicErrorCodes.ClientMultiInstancesNoEnterprise);
                }
            }
			catch
			{
				// On any failure the object is left invalid rather than half connected.
				Dispose();
				throw;
			}
		}


		public string ServerName
		{
			get
			{
				return m_oServer.Name;
			}
		}


		public object Execute( SALicOperationEnum eOperation )
		{
			return Execute( eOperation, (object[]) null );
		}


		public object Execute( SALicOperationEnum eOperation,  object[] oArgArray )
		{
			object[] oRefArgArray = null;

			return Execute( eOperation, oArgArray, ref oRefArgArray );
		}


		/// <exception cref="ArgumentException">One of the arguments is invalid.</exception>
		/// <exception cref="SALicClientException">Cannot call Execute() on current connection object.</exception>
		/// <exception cref="SALicSrvException">Licensing error has occured.</exception>
		public object Execute( SALicOperationEnum eOperation,  object[] oArgArray, ref object[] oRefArgArray )
		{
			System.Exception oEx = null;

			// Server-side errors come back through ex instead of being thrown. This overload turns
			// them into exceptions.
			object oRet = Execute( eOperation, oArgArray, ref oRefArgArray, ref oEx );

			if ( oEx != null )
			{
				throw oEx;
			}

			return oRet;
		}


		/// <exception cref="ArgumentException">One of the arguments is invalid.</exception>
		/// <exception cref="SALicClientException">Cannot call Execute() on current connection object.</exception>
		/// <exception cref="SALicSrvException">Licensing error has occured.</exception>
		public object Execute( SALicOperationEnum eOperation, object[] oArgArray, ref object[] oRefArgArray, ref System.Exception ex )
		{
			using (SAKdbLog kdbLog = new SAKdbLog())
			{
				kdbLog.Log("Called Execute(\"" + eOperation.ToString() + "\") on server \"" + m_oServer.Name + "\"" );

				DateTime oTimeStart = System.DateTime.Now;

				object oRet = null;

				// Requires a prior Connect. With no proxy, m_oLicSrv is null here.
				byte[] byEx = m_oLicSrv.Execute(
					m_lServerKey,
					m_oBootGuid,
					eOperation,
					oArgArray,
					out oRet,
					ref oRefArgArray );

				if ( byEx != null )
				{
					// The server reports licensing errors as serialized bytes. The result is then
					// null, and only ex carries the error.
					ex = LicensingDeserializationBinder.DeserializeServerException( byEx );

					TimeSpan oTimeElapsed = DateTime.Now - oTimeStart;

                    kdbLog.Log("Call on server \"" + m_oServer.Name + "\" failed with Execption: " + ex.Message);
                    return null;
				}

				return oRet;
			}
		}

		public virtual string HostKey
		{
			get 
			{ return m_strHostKey; }
		}

		 
		/// <exception cref="SALicClientException">Thrown on connection failure.</exception>
		private void WellKnownClientTypeConnect()
		{
            if (!UseDefaultWebProxy)
            {
                // DefaultWebProxy is process-wide, so this affects every WebRequest in the
                // process.
                System.Net.WebRequest.DefaultWebProxy = null;
            }

			string strConnect= string.Format( "tcp://{0}:{1}/SBRM.rem", m_oServer.Name, m_oServer.PortNumber );

			// RemotingServices.Connect only builds a proxy. Connection errors surface on the first
			// remote call.
			m_oLicSrv = (ACLicInf.ILicInterface) RemotingServices.Connect( typeof( ACLicInf.ILicInterface ), strConnect );
			try
			{
				IDictionary osinks = ChannelServices.GetChannelSinkProperties( m_oLicSrv );
				osinks[ "timeout" ] = ConnectionTimeoutMilliSeconds;
				
			}
			catch (Exception aex)
			{
				SALicClientException.ThrowLicClientException( this, aex );
			}
		}

		/// <exception cref="SALicClientException">Thrown on connection failure</exception>
		/// <exception cref="SALicSrvException">Thrown on licensing error.</exception>
		private void ConnectLicSrv()
		{
			using (SAKdbLog kdbLog = new SAKdbLog())
			{
				byte[] byEx = null;
				DateTime oTimeStart = System.DateTime.Now;

				try
				{
					kdbLog.Log("Calling GetLicSrvKey() on licensing server \"" + m_oServer.Name + "\", timeout: " + ConnectionTimeoutMilliSeconds + " ms");

    				// The out parameters write straight into the session fields, even when the
    				// server returns an error.
    				byEx = m_oLicSrv.GetLicSrvKey(
                        HostKey,
                        m_strName, 
						out m_lServerKey,
						out m_oBootGuid );
					
					kdbLog.Log("GetLicSrvKey() DONE. Licensing server \"" + m_oServer.Name + "\" boot guid: " + m_oBootGuid.ToString() + ", server key: " + m_lServerKey + " OK");

					// The error is thrown here so the catch below logs it before it propagates.
					if ( byEx != null )
					{
						SALicSrvException ex = LicensingDeserializationBinder.DeserializeServerException( byEx );

						throw ex;
					}
				}
				catch (Exception ex)
				{
					TimeSpan oTimeElapsed = DateTime.Now - oTimeStart;

                    kdbLog.Log("GetLicSrvKey() on licensing server \"" + m_oServer.Name + "\" failed with Exception " + ex.Message);
					throw;
				}
			}
		}


		/// <exception cref="SALicSrvException">Licensing error has occured.</exception>
		private bool IfLicenseActive( SALicenseIds eLicId )
		{
			try
			{
				int ioIncRef = 0;
				int nLicenseId = (int) eLicId;

				// The license id is passed first and the second argument is always 0.
				object[] oArgArray = new object[] { nLicenseId, ioIncRef };
				object[] oRefArgArray = null;

				Execute( SALicOperationEnum.CheckFeatureLicense, oArgArray, ref oRefArgArray );
				
				return true;
			}
			catch ( SALicSrvException ex )
			{
				int nErr = ex.Error;
				// Only these two server error codes count as "license not active". Any other
				// licensing error propagates.
				if(	nErr == 8010 || nErr == 8034 )
				{
					return false;
				}
				else
				{
					throw;
				}
			}
		}

        /// <summary>
        ///    Check if we are on vista or later and we should be sessionizing
        /// </summary>
        private static bool UseLegacySessionizing()
        {
            // True on Windows NT with major version 6 or higher.
            return ( (Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version.Major >= 6) );  //vista or later
        }


		class userinfo
		{
			public long LSrvKey;
			public System.Guid OBootGuid;
		}

		/// <summary>
		/// The first call for a user opens a session with a host key whose NodeID is the user.
		/// Later calls reuse the cached session.
		/// </summary>
		userinfo checkTable( string user, string debugName  )
		{
			if ( impersonationMap.ContainsKey( user ) )
			{
				return impersonationMap[ user ];
			}

			userinfo u = new userinfo();
			((ACLicInf.ILicInterface)m_oLicSrv).GetLicSrvKey( BuildHostKey( user ), debugName, out u.LSrvKey, out u.OBootGuid );

			impersonationMap.Add( user, u );

			return u;
		}

        /// <summary>
        /// Executes a licensing operation and impersonates a given user
        /// </summary>
        /// <param name="user">user to impersonate</param>
        /// <param name="eOperation">Operation to execute</param>
        /// <param name="oArgArray">Input argumets</param>
        /// <param name="oRefArgArray">Output arguments</param>
        public object executeForUser(  string user,  string debugName, SALicOperationEnum eOperation,  object[] oArgArray, ref object[] oRefArgArray )
        {
			object oRet = null;

			userinfo u = checkTable( user, debugName );

			try
			{
				((ACLicInf.ILicInterface)m_oLicSrv).Execute( u.LSrvKey, u.OBootGuid, eOperation, oArgArray, out oRet, ref oRefArgArray );
			}
			catch (SALicSrvException ex)
			{
				// On this error code the cached session for the user is dropped and reopened, and
				// the operation is retried once. A second failure propagates.
				if (ex.Error == 9004)
				{
					impersonationMap.Remove( user );
					u = checkTable( user, debugName );
				    ((ACLicInf.ILicInterface)m_oLicSrv).Execute( u.LSrvKey, u.OBootGuid, eOperation, oArgArray, out oRet, ref oRefArgArray );
				}
				else
				{
					throw;
				}
			}

			return oRet;
		}
	}
}
