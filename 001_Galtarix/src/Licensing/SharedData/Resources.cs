namespace Galtarix.Licensing.SharedData.Properties
{
	/// <summary>
	/// Message texts of the licensing client.
	/// </summary>
	internal static class Resources
	{
		/// <summary>Format item {0} is the license id.</summary>
		internal static string InvalidLicenseTypeForCheckSharedFeatureLicense
		{
			get { return "License {0} is not a feature license; only feature licenses can be checked as shared features."; }
		}
	}
}
