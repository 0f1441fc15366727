using System.Runtime.Serialization;

namespace Galtarix.SAL.Inf
{
	/// <summary>
	/// What the client does after a failed call. The wire names are the server's.
	/// </summary>
	[DataContract]
	public enum SALicClientErrResponseEnum
	{
		/// <summary>Stay on the current server and retry after a pause.</summary>
		[EnumMember(Value = "Retry")]
		MsgFreeExit,

		/// <summary>Reconnect to the current server.</summary>
		[EnumMember(Value = "Reconnect")]
		RetryOnce,

		/// <summary>Move on to the next server at once.</summary>
		[EnumMember(Value = "RetryNextServer")]
		RetryNoDelay,

		/// <summary>Move on to the next server; give up when none is left.</summary>
		[EnumMember(Value = "ThrowIfNoAvailableServers")]
		CreateRemotingConnection,

		/// <summary>Give up and throw.</summary>
		[EnumMember(Value = "Throw")]
		LastServer
	}
}
