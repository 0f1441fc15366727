using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using ACLicInf;
using Galtarix.SAL.Common;
using Galtarix.SAL.Client;

namespace Galtarix.Licensing
{
    internal class RemotingLicenseClient : LicenseConnectionBase
	{
		static bool _haveRemotingClientChannel = false;

		// global Iremoting channel to clean up the type lib loading problem
		static System.Runtime.Remoting.Channels.IChannel _globalChannelallocation = null;
		// lock on this object access to the MT Global remoting channel variables
		static object _lockGlobalConnection = new Object();
		static int _connections = 0;

		public RemotingLicenseClient(SALicServerInfo oServer, string strName, int nInstanceID, string strHostKey, System.Version oServerFileVersion)
		{
			// A null server file version defaults to 2.0.
			ServerFileVersion = oServerFileVersion ?? new System.Version(2, 0); // for backwards compatibility
			Init(oServer, strName, nInstanceID, strHostKey);
		}

		public RemotingLicenseClient(SALicServerInfo oServer, string strName, int nInstanceID)
		{
			Init(oServer, strName, nInstanceID, SALicSession.BuildHostKey());
		}

		public static void AcquireChannel()
		{
			lock (_lockGlobalConnection)
			{
				// Reference count of connections: only the first acquirer looks up or creates the
				// process-wide http channel.
				if (_connections++ == 0)
				{
					_globalChannelallocation = (System.Runtime.Remoting.Channels.Http.HttpChannel)System.Runtime.Remoting.Channels.ChannelServices.GetChannel("http");
					// Records whether an http channel was already registered by someone else, so
					// ReleaseChannel never unregisters a channel this class did not create.
					_haveRemotingClientChannel = (_globalChannelallocation != null);
					if (_globalChannelallocation == null)
					{
						_globalChannelallocation = new System.Runtime.Remoting.Channels.Http.HttpChannel(null, new ChannelSinkSelector(), null);
						System.Runtime.Remoting.Channels.ChannelServices.RegisterChannel(_globalChannelallocation, false);
					}
				}
			}

		}

		public static void ReleaseChannel()
		{
			lock (_lockGlobalConnection)
			{
				// Unregisters only when the last connection is released and the channel was
				// created here; the count is reset to zero to tolerate extra releases, such as the
				// release before the first acquire.
				if (--_connections <= 0 && _haveRemotingClientChannel == false)
				{
					if (_globalChannelallocation != null)
						System.Runtime.Remoting.Channels.ChannelServices.UnregisterChannel(_globalChannelallocation);
					_globalChannelallocation = null;
					_connections = 0;
				}
			}
		}

		private ACLicInf.ILicInterface _licInterface;

		/// <summary>
		/// Internal interface reference.
		/// </summary>
		protected override void CreateImplementation()
		{
			string strServerUrl = string.Format("http://{0}:{1}/", serverInfo.Name, serverInfo.PortNumber) + typeof(LicInterface).Name;
			_licInterface = (ILicInterface)System.Runtime.Remoting.RemotingServices.Connect(typeof(ILicInterface), strServerUrl);

			try
			{
				// The connection timeout is applied to this proxy's channel sink; any failure is
				// rethrown as a client license exception.
				System.Runtime.Remoting.Channels.ChannelServices.GetChannelSinkProperties(_licInterface)["connectionTimeout"] = ConnectionTimeoutMilliSeconds;
			}
			catch (Exception e)
			{
				SALicClientException.ThrowLicClientException(this, e);
			}
		}

		//at the moment does not really need to differentiate between close and
		//cleanup at the implementation level because remoting object is self-contained
		/// <summary>
		/// Cleaning up the remote interface reference
		/// </summary>
		protected override void CleanupImplementation()
		{
			_licInterface = null;
		}

		/// <summary>
		/// Remote pinger
		/// </summary>
		protected override System.Guid PingImplementation()
		{
			return _licInterface.Ping();
		}

		/// <summary>
		/// Remote method to get license server public key and Guid, i.e. ILicenseInterface.GetLicSrvKey
		/// </summary>
		protected override byte[] GetLicSrvKeyImplementation(string hostKey, string name, ref long serverKey, ref System.Guid serverBootGuid)
		{
			return _licInterface.GetLicSrvKey(hostKey, name, ref serverKey, ref serverBootGuid);
		}

		/// <summary>
		///  Remote implementation to exchange encrypted args and returnObj with server
		/// </summary>
		protected override byte[] ExecuteImplementation(long serverKey, System.Guid serverBootGuid, LicOperationEnum operation, object[] argArray, ref object returnObject, ref object[] refArgArray)
		{
			return _licInterface.Execute(serverKey, serverBootGuid, operation, argArray, ref returnObject, ref refArgArray);
		}
	}
}
