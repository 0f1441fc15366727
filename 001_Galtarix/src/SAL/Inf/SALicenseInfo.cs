using System;
using System.Collections.Generic;
using ACLicInf;

namespace Galtarix.SAL.Inf
{
	/// <summary>
	/// License description serialized by the license server. The server fills the fields,
	/// including the license kind.
	/// </summary>
	[Serializable]
	public class SALicenseInfo : ILicenseInfo
	{
		public int ID { get; set; }
		public string Name { get; set; }
		public long FeatureCountMax { get; set; }
		public long FeatureCountCurrent { get; set; }
		public long PeriodicVolumeMax { get; set; }
		public long PeriodicVolumeCurrent { get; set; }
		public int PeriodicVolumeTime { get; set; }
		public DateTime PeriodStart { get; set; }
		public long AbsoluteVolumeMax { get; set; }
		public long AbsoluteVolumeCurrent { get; set; }
		public DateTime Expires { get; set; }
		public bool VolumeLicense { get; set; }
		public bool FeatureLicense { get; set; }
		public bool SystemLicense { get; set; }

		public bool IsVolumeLicense() { return VolumeLicense; }
		public bool IsFeatureLicense() { return FeatureLicense; }
		public bool IsSystemLicense() { return SystemLicense; }

		/// <summary>
		/// Units still usable: the smaller of what is left in the period and in the absolute
		/// volume, counting only the limits that are set.
		/// </summary>
		public virtual long GetAvailableVolume()
		{
			long available = long.MaxValue;
			if (PeriodicVolumeMax > 0)
				available = Math.Min(available, PeriodicVolumeMax - PeriodicVolumeCurrent);
			if (AbsoluteVolumeMax > 0)
				available = Math.Min(available, AbsoluteVolumeMax - AbsoluteVolumeCurrent);
			return available == long.MaxValue ? 0 : Math.Max(0, available);
		}
	}

	/// <summary>
	/// License description with the volume that never expires and the expirable volumes.
	/// </summary>
	[Serializable]
	public class SALicenseInfoExt : SALicenseInfo, ILicenseInfoExt
	{
		private List<SALicExpirableVolume> m_expirableVolumes = new List<SALicExpirableVolume>();

		public long NonExpirableAbsoluteVolumeMax { get; set; }
		public long NonExpirableAbsoluteVolumeCurrent { get; set; }

		public List<SALicExpirableVolume> ExpirableVolumeList
		{
			get { return m_expirableVolumes; }
			set { m_expirableVolumes = value ?? new List<SALicExpirableVolume>(); }
		}

		IEnumerable<IExpirableVolume> ILicenseInfoExt.ExpirableVolumes
		{
			get { return m_expirableVolumes; }
		}
	}

	/// <summary>
	/// A volume usable until its expiry date.
	/// </summary>
	[Serializable]
	public class SALicExpirableVolume : IExpirableVolume
	{
		public long VolumeMax { get; set; }
		public long VolumeCurrent { get; set; }
		public DateTime Expires { get; set; }
	}
}
