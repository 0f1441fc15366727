using System;

namespace Galtarix.SAL.Inf
{
	/// <summary>
	/// One item of server information, or the exception that prevented reading it.
	/// </summary>
	[Serializable]
	public class ServerData
	{
		public Exception Exception { get; set; }
	}

	/// <summary>
	/// Typed item of server information.
	/// </summary>
	[Serializable]
	public class ServerData<T> : ServerData
	{
		public ServerData(T data)
		{
			Data = data;
		}

		public T Data { get; private set; }
	}
}
