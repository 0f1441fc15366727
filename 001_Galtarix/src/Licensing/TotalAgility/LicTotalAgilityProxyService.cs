using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using ACLicInf;

namespace Galtarix.Licensing.TotalAgility.Proxy
{
	/// <summary>
	/// Licensing through a Total Agility host: the calls go over .NET Remoting to the license
	/// interface the host publishes at its URL, each carrying the host's session id in the logical
	/// call context.
	/// </summary>
	internal class LicTotalAgilityProxyService
	{
		internal const string SessionIdSlot = "TotalAgilitySessionId";

		private readonly string _sessionId;
		private ILicInterface _service;

		public LicTotalAgilityProxyService(string uri, string sessionId, TimeSpan timeout)
		{
			_sessionId = sessionId;
			_service = (ILicInterface)RemotingServices.Connect(typeof(ILicInterface), uri.TrimEnd('/') + "/" + typeof(LicInterface).Name);
			if (timeout > TimeSpan.Zero)
				ChannelServices.GetChannelSinkProperties(_service)["timeout"] = (int)timeout.TotalMilliseconds;
		}

		public void Stop()
		{
			_service = null;
		}

		public Guid Ping()
		{
			return Service().Ping();
		}

		public byte[] GetLicSrvKey(string hostKey, string name, ref long key, ref Guid bootGuid)
		{
			return Service().GetLicSrvKey(hostKey, name, ref key, ref bootGuid);
		}

		public byte[] Execute(long key, Guid bootGuid, LicOperationEnum operation, object[] args, ref object returnObject, ref object[] refArgs)
		{
			return Service().Execute(key, bootGuid, operation, args, ref returnObject, ref refArgs);
		}

		private ILicInterface Service()
		{
			if (_service == null)
				throw new ObjectDisposedException(GetType().Name);
			CallContext.LogicalSetData(SessionIdSlot, _sessionId);
			return _service;
		}
	}
}
