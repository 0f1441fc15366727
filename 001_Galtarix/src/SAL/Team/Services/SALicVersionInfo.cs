namespace Galtarix.SAL.Team.Services
{
	/// <summary>
	/// Versions of the license service.
	/// </summary>
	public static class SALicVersionInfo
	{
		/// <summary>Version assumed for a server that does not report its own.</summary>
		public const string SERVICE_MAJOR_VERSION_FOR_V2_SERVICE = "2.0";
	}
}
