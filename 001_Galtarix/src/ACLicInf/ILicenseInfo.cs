using System;
using System.Collections.Generic;

namespace ACLicInf
{
	/// <summary>
	/// One license as the license server describes it.
	/// </summary>
	public interface ILicenseInfo
	{
		int ID { get; }
		string Name { get; }
		long FeatureCountMax { get; }
		long FeatureCountCurrent { get; }
		long PeriodicVolumeMax { get; }
		long PeriodicVolumeCurrent { get; }
		int PeriodicVolumeTime { get; }
		DateTime PeriodStart { get; }
		long AbsoluteVolumeMax { get; }
		long AbsoluteVolumeCurrent { get; }
		DateTime Expires { get; }
		bool IsVolumeLicense();
		bool IsFeatureLicense();
		bool IsSystemLicense();
		long GetAvailableVolume();
	}

	/// <summary>
	/// Adds the volume that never expires and the volumes that do.
	/// </summary>
	public interface ILicenseInfoExt : ILicenseInfo
	{
		long NonExpirableAbsoluteVolumeMax { get; }
		long NonExpirableAbsoluteVolumeCurrent { get; }
		IEnumerable<IExpirableVolume> ExpirableVolumes { get; }
	}

	/// <summary>
	/// Adds the reserve a feature license draws on.
	/// </summary>
	public interface ILicenseInfoExtV2
	{
		int ReserveId { get; }
		IEnumerable<IReserveFeature> ReserveFeatures { get; }
	}

	/// <summary>
	/// Adds the term licenses and the warning window before expiry.
	/// </summary>
	public interface ILicenseInfoExtV3
	{
		int ExpireWarningDays { get; }
		bool TermOnly { get; }
		IEnumerable<ITermLicense> TermLicenses { get; }
	}

	/// <summary>
	/// License description of the second info version: extended volumes and reserve in one type.
	/// </summary>
	public interface ILicenseInfo2 : ILicenseInfo
	{
		long NonExpirableAbsoluteVolumeMax { get; }
		long NonExpirableAbsoluteVolumeCurrent { get; }
		IEnumerable<IExpirableVolume> ExpirableVolumes { get; }
		int ReserveId { get; }
		IEnumerable<IReserveFeature> ReserveFeatures { get; }
	}

	/// <summary>
	/// License description of the third info version: adds the term licenses.
	/// </summary>
	public interface ILicenseInfo3 : ILicenseInfo2
	{
		int ExpireWarningDays { get; }
		bool TermOnly { get; }
		IEnumerable<ITermLicense> TermLicenses { get; }
	}

	/// <summary>
	/// Units reserved for a feature until a date.
	/// </summary>
	public interface IReserveFeature
	{
		DateTime Expires { get; }
		long FeatureCountCurrent { get; }
	}

	/// <summary>
	/// A volume that can be used up to its maximum until it expires.
	/// </summary>
	public interface IExpirableVolume
	{
		long VolumeMax { get; }
		long VolumeCurrent { get; }
		DateTime Expires { get; }
	}

	/// <summary>
	/// An expirable volume delivered as a term license.
	/// </summary>
	public interface IExpirableVolume2 : ITermLicense
	{
		long VolumeMax { get; }
		long VolumeCurrent { get; }
		DateTime Expires { get; }
	}

	/// <summary>
	/// Units that are licensed between a start and an end date.
	/// </summary>
	public interface ITermLicense
	{
		DateTime StartDate { get; }
		DateTime EndDate { get; }
		long Units { get; }
		long CurrentUsage { get; }
		int WarningDays { get; }
		IEnumerable<IReserveFeature> ReserveFeatures { get; }
	}

	/// <summary>
	/// A station that holds a license on the server.
	/// </summary>
	public interface IConnectedStationLicense
	{
	}
}
