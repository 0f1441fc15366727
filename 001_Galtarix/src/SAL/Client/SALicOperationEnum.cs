namespace Galtarix.SAL.Client.Constants
{
	/// <summary>
	/// Operation type internally used between client and server.
	/// </summary>
	public enum SALicOperationEnum
	{
		/// <summary>
		/// Initialization operation.
		/// </summary>
		Init = 0x00,

		/// <summary>
		/// Verify the validity of the object ID.
		/// </summary>
		Ping = 0x64,

		/// <summary>
		/// Return the current system date reported by the server.
		/// </summary>
		GetServerDate = 0x65,

		/// <summary>
		/// Return the host server version.
		/// </summary>
		GetVersion = 0x66,

		/// <summary>
		/// Return the host server serial number.
		/// </summary>
		GetAscentSerialNumber = 0x67,

		/// <summary>
		/// Return the host server serial number in display format.
		/// </summary>
		GetDisplayAscentSerialNumber = 0x68,

		/// <summary>
		/// Get if the server is running under evaluation mode.
		/// </summary>
		IsEvaluationMode = 0x69,

		/// <summary>
		/// Request a feature license.
		/// </summary>
		RequestFeatureLicense = 0x6A,

		/// <summary>
		/// Check if a feature is available for usage.
		/// </summary>
		CheckFeatureLicense = 0x6B,

		/// <summary>
		/// Check in the request feature license.
		/// </summary>
		ReleaseFeatureLicense = 0x6C,

		/// <summary>
		/// Use volume license.
		/// </summary>
		UseVolumeLicense = 0x6D,

		/// <summary>
		/// Activate a given license.
		/// </summary>
		Activate = 0x6E,

		/// <summary>
		/// Get the available count of license files in current server.
		/// </summary>
		GetLicenseCount = 0x6F,

		/// <summary>
		/// Get a license information specified by its identification.
		/// </summary>
		GetLicenseInfoFromID = 0x70,

		/// <summary>
		/// Get a license information specified by its index.
		/// </summary>
		GetLicenseInfoFromIndex = 0x71,

		/// <summary>
		/// Set the user-friendly name of a license.
		/// </summary>
		SetLicenseName = 0x72,

		/// <summary>
		/// Check if the backgound thread has thrown any exception.
		/// </summary>
		CheckForBackgroundException = 0x73,

		/// <summary>
		/// Get the warning date for expiration.
		/// </summary>
		GetExpireSoonWarning = 0x74,

		/// <summary>
		/// Return the real host server serial number in display format.
		/// </summary>
		GetRealDisplayAscentSerialNumber = 0x75,

		/// <summary>
		/// Get the checksum value output of an activation string.
		/// </summary>
		GetActivationChecksum = 0x76,

		/// <summary>
		/// Test if the activation code given is expired and, if not, use a volume of a given license.
		/// </summary>
		UseVolumeLicenseWithRollover = 0x77,

		/// <summary>
		/// Get the license name for the system - used with NH style dates.
		/// </summary>
		GetSystemLicenseName = 0x78,

		/// <summary>
		/// Determines if the server has a license with the specified serial number.
		/// </summary>
		HasLicense = 0x79,

		/// <summary>
		/// Use volume license additive version which accepts multiple activation codes.
		/// </summary>
		UseVolumeLicense2 = 0x7a,

		/// <summary>
		/// Use volume license with rollover additive version which accepts multiple activation codes.
		/// </summary>
		UseVolumeLicenseWithRollover2 = 0x7b,

		/// <summary>
		/// Returns the machine ID of the dongle or nodelock key that is protecting the
		/// request software license.
		/// </summary>
		GetMachineID = 0x7c,

		/// <summary>
		/// Returns the product code of the dongle or nodelock key that is protecting the
		/// request software license.
		/// </summary>
		GetProductCode = 0x7d,

		/// <summary>
		/// KeyStation suuport: request clustered feature licenses, when all of tge clients in the cluster are free format.
		/// </summary>
		RequestClusteredFeatureLicenses = 0x007E,

		/// <summary>
		/// KeyStation support: request clustered equivelent feature licenses.
		/// </summary>
		RequestClusteredEquivalentFeatureLicenses = 0x007F,

		/// <summary>
		/// Support for the license filtering in .NET interop.
		/// </summary>
		GetLicenseInfoExtFromID = 0x0080,

		/// <summary>
		/// Support for the license filtering in .NET interop.
		/// </summary>
		GetLicenseInfoExtFromIndex = 0x0081,

		/// <summary>
		/// Shared feature support.
		/// </summary>
		RequestSharedFeatureLicenses = 0x0082,

		/// <summary>
		/// Get the number of warning days before expiration.
		/// </summary>
		GetExpireWarningDays = 0x0083,

		/// <summary>
		/// GetMachineIds
		/// </summary>
		GetMachineIds = 0x352,

		/// <summary>
		/// Dispose operation
		/// </summary>
		Dispose = 0xC7,

		/// <summary>
		/// Remote check out a feature license, operation at server side for CheckOutFeature,
		/// no need to define in IAscentInterface.
		/// </summary>
		RemoteCheckOutFeature = 0xC8,

		/// <summary>
		/// Remote check in a feature license, operation at server side for CheckInFeatures,
		/// no need to define in IAscentInterface.
		/// </summary>
		RemoteCheckInFeatures = 0xC9,

		/// <summary>
		/// Get the remote activation code, operation at server side for GetRemoteActivationCode,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetRemoteActivationCode = 0xCA,

		/// <summary>
		/// Set the remote activation code, operation at server side for SetRemoteActivationCode,
		/// no need to define in IAscentInterface.
		/// </summary>
		SetRemoteActivationCode = 0xCB,

		/// <summary>
		/// Set the remote client info, operation at server side for SetRemoteClientInfo,
		/// no need to define in IAscentInterface.
		/// </summary>
		SetRemoteClientInfo = 0xCC,

		/// <summary>
		/// Get the remote client count, operation at server side for GetRemoteClientCount,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetRemoteClientCount = 0xCD,

		/// <summary>
		/// Get the remote client info, operation at server side for GetRemoteClientInfo,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetRemoteClientInfo = 0xCE,

		/// <summary>
		/// Get the remote client version, operation at server side for GetRemoteClientVersion,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetRemoteClientVersion = 0xCF,

		/// <summary>
		/// Get the remote client feature count, operation at server side for GetRemoteClientFeatureCount,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetRemoteClientFeatureCount = 0xD0,

		/// <summary>
		/// Get the remote client feature, operation at server side for GetRemoteClientFeature,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetRemoteClientFeature = 0xD1,

		/// <summary>
		/// Get the current volume activation, operation at server side for GetCurrentVolumeActivation,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetCurrentVolumeActivation = 0xD2,

		/// <summary>
		/// Set the volume activation, operation at server side for SetVolumeActivation,
		/// no need to define in IAscentInterface.
		/// </summary>
		SetVolumeActivation = 0xD3,

		/// <summary>
		/// Get the last volume activation, operation at server side for GetLastVolumeActivation,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetLastVolumeActivation = 0xD4,

		/// <summary>
		/// Use the volume activations, operation at server side for UseVolumeActivations,
		/// no need to define in IAscentInterface.
		/// </summary>
		UseVolumeActivations = 0xD5,

		/// <summary>
		/// Get the current remote site guid, operation at server side for GetCurrentRemoteSiteGuid,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetCurrentRemoteSiteGuid = 0xD6,

		/// <summary>
		/// Get the current central site guid, operation at server side for GetCurrentCentralSiteGuid,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetCurrentCentralSiteGuid = 0xD7,

		/// <summary>
		/// Get the last unlock code, operation at server side for GetLastUnlockCode,
		/// no need to define in IAscentInterface.
		/// </summary>
		GetLastUnlockCode = 0xD8,

		/// <summary>
		/// Set all remote site features, operation at server side for SetAllRemoteSitesFeatures,
		/// no need to define in IAscentInterface.
		/// </summary>
		SetAllRemoteSitesFeatures = 0xD9,

		/// <summary>
		/// Set the volume limits, operation at server side for SetVolumeLimits,
		/// no need to define in IAscentInterface.
		/// </summary>
		SetVolumeLimits = 0xDA,

		/// <summary>
		/// Returns the machine IDs for the licenses in the database.
		/// </summary>
		GetLicHosts = 0xDB,

		/// <summary>
		/// Set the remote backup activation code.
		/// </summary>
		SetRemoteBackupActivationCode = 0xDC,

		/// <summary>
		/// Reset remote backup expiration
		/// </summary>
		ResetRemoteBackupExpiration = 0xDD,

		/// <summary>
		/// Get the license activation codes for any currently connected piggyback stations.
		/// </summary>
		GetConnectedStationLicenses = 0xDE,

		/// <summary>
		/// Return all the licenses names in the server
		/// </summary>
		GetLicenseNames = 0xDF,

		/// <summary>
		/// Return the server information.
		/// </summary>
		GetServerInfo = 0xE0,
	}
}
