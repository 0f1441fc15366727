using System.Runtime.Serialization;

namespace Galtarix.SAL.Inf
{
	/// <summary>
	/// Server error as the WCF service sends it, in a reply parameter or as fault detail.
	/// </summary>
	[DataContract(Namespace = "http://knowntypes.sal.example/KnownTypes/1.0")]
	public class SALicSrvExceptionWcf
	{
		[DataMember]
		public string Source { get; set; }

		[DataMember]
		public int Error { get; set; }

		[DataMember]
		public SALicClientErrResponseEnum ClientResponse { get; set; }

		[DataMember]
		public string Message { get; set; }
	}
}
