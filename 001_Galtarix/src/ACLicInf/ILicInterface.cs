using System;

namespace ACLicInf
{
	/// <summary>
	/// Remoting interface of the license server. A non-null byte array returned by GetLicSrvKey or
	/// Execute is a serialized server exception.
	/// </summary>
	public interface ILicInterface
	{
		Guid Ping();
		byte[] GetLicSrvKey(string hostKey, string name, ref long key, ref Guid bootGuid);
		byte[] Execute(long key, Guid bootGuid, LicOperationEnum operation, object[] args, ref object returnObject, ref object[] refArgs);
	}

	/// <summary>
	/// The server object behind ILicInterface; its type name is the remoting object URI.
	/// </summary>
	public abstract class LicInterface : MarshalByRefObject
	{
	}
}
