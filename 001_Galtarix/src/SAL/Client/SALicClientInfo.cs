/*
 * Builds a serializable snapshot of a license from either of two license-info interfaces, copying
 * counts, volumes, dates and flags and turning each term into a client term license. Optional
 * extension interfaces on the source decide whether warning days, term-only status, non-expirable
 * volume, term lists and reserve features are filled; otherwise defaults remain. Outside the
 * assembly the object is read-only, and totals and expiry reports are computed on demand from
 * TermLicenses. ExpiryInfo holds one expiry report entry and compares by value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACLicInf;
using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Common;

namespace Galtarix.SAL.Client
{
    [Serializable()]
    public class SALicClientInfo
    {
        private readonly bool _volumeLicense;
        private readonly bool _featureLicense;
        private readonly bool _systemLicense;
        private readonly long _availableVolume;

        /// <summary>
        /// Stays at 7 unless the source exposes a V3 interface with its own value.
        /// </summary>
        public int ExpireWarningDays { get; private set; } = 7;

        public enum LicensePeriods
        {
            None = -1,
            Invalid = 0,
            Reserved1 = 1,
            Monthly = 2,
            Yearly = 3
        }

        internal SALicClientInfo(ILicenseInfo licenseInfo)
        {
            ID = licenseInfo.ID;
            Name = licenseInfo.Name;
            FeatureCountMax = licenseInfo.FeatureCountMax;

            // The raw integer is cast without a range check, so values outside the enum are kept
            // as they are.
            PeriodicVolumeTime = (SALicClientInfo.LicensePeriods) licenseInfo.PeriodicVolumeTime;
            PeriodicVolumeMax = licenseInfo.PeriodicVolumeMax;

            AbsoluteVolumeMax = licenseInfo.AbsoluteVolumeMax;

            Expires = licenseInfo.Expires;

            FeatureCountCurrent = licenseInfo.FeatureCountCurrent;

            PeriodicVolumeCurrent = licenseInfo.PeriodicVolumeCurrent;
            PeriodStart = licenseInfo.PeriodStart;

            AbsoluteVolumeCurrent = licenseInfo.AbsoluteVolumeCurrent;

            _volumeLicense = licenseInfo.IsVolumeLicense();
            _featureLicense = licenseInfo.IsFeatureLicense();
            _systemLicense = licenseInfo.IsSystemLicense();
            _availableVolume = licenseInfo.GetAvailableVolume();

            if (licenseInfo is ILicenseInfoExtV3 v3)
            {
                ExpireWarningDays = v3.ExpireWarningDays;
                TermOnly = v3.TermOnly;
            }

            // TermLicenses is filled here for every source, so the totals and expiry methods can
            // rely on it not being null.
            AddTerms(licenseInfo);
            // ReserveId defaults to the license ID and the reserve list to empty, so both are set
            // even when no V2 data follows.
            ReserveId = licenseInfo.ID;
            ReserveFeatures = new List<SALicClientReserveFeature>();

            if (licenseInfo is ILicenseInfoExt info)
            {
                NonExpirableAbsoluteVolumeMax = info.NonExpirableAbsoluteVolumeMax;
                NonExpirableAbsoluteVolumeCurrent = info.NonExpirableAbsoluteVolumeCurrent;

                try
                {
                    // The V2 check sits in its own method because the runtime resolves a method's
                    // types when compiling it. A TypeLoadException from an interface type that
                    // cannot be loaded therefore surfaces here and is ignored, leaving the
                    // defaults above.
                    InitializeReserveFeautres(licenseInfo);
                }
                catch (TypeLoadException)
                {
                }
            }
        }

        private void InitializeReserveFeautres(ILicenseInfo licenseInfo)
        {
            if (licenseInfo is ILicenseInfoExtV2 li)
            {
                ReserveId = li.ReserveId;
                var reserveFeatures = li.ReserveFeatures;
                foreach (IReserveFeature rf in reserveFeatures)
                {
                    ReserveFeatures.Add(new SALicClientReserveFeature(rf));
                }
            }
        }

        /// <summary>
        /// Produces the same snapshot as the other constructor, but an ILicenseInfo2 source always
        /// supplies non-expirable volume, reserve features and reserve ID, so no fallbacks are
        /// needed.
        /// </summary>
        internal SALicClientInfo(ILicenseInfo2 licenseInfo)
        {
            ID = licenseInfo.ID;
            Name = licenseInfo.Name;
            FeatureCountMax = licenseInfo.FeatureCountMax;

            PeriodicVolumeTime = (LicensePeriods) licenseInfo.PeriodicVolumeTime;
            PeriodicVolumeMax = licenseInfo.PeriodicVolumeMax;

            AbsoluteVolumeMax = licenseInfo.AbsoluteVolumeMax;

            Expires = licenseInfo.Expires;

            FeatureCountCurrent = licenseInfo.FeatureCountCurrent;

            PeriodicVolumeCurrent = licenseInfo.PeriodicVolumeCurrent;
            PeriodStart = licenseInfo.PeriodStart;

            AbsoluteVolumeCurrent = licenseInfo.AbsoluteVolumeCurrent;

            _volumeLicense = licenseInfo.IsVolumeLicense();
            _featureLicense = licenseInfo.IsFeatureLicense();
            _systemLicense = licenseInfo.IsSystemLicense();
            _availableVolume = licenseInfo.GetAvailableVolume();
            NonExpirableAbsoluteVolumeMax = licenseInfo.NonExpirableAbsoluteVolumeMax;
            NonExpirableAbsoluteVolumeCurrent = licenseInfo.NonExpirableAbsoluteVolumeCurrent;
            AddTerms(licenseInfo);

            if (licenseInfo is ILicenseInfo3 v3)
            {
                ExpireWarningDays = v3.ExpireWarningDays;
                TermOnly = v3.TermOnly;
            }

            ReserveFeatures = new List<SALicClientReserveFeature>();
            var reserveFeatures = licenseInfo.ReserveFeatures;
            foreach (IReserveFeature rf in reserveFeatures)
            {
                ReserveFeatures.Add(new SALicClientReserveFeature(rf));
            }

            ReserveId = licenseInfo.ReserveId;
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        public long FeatureCountMax { get; internal set; }

        public SALicClientInfo.LicensePeriods PeriodicVolumeTime { get; private set; }
        public long PeriodicVolumeMax { get; private set; }
        public long AbsoluteVolumeMax { get; private set; }

        public DateTime Expires { get; private set; }

        public long FeatureCountCurrent { get; private set; }

        public long TotalFeatureCountMax
        {
            get
            {
                if (!IsFeatureLicense())
                {
                    return -1;
                }

                // Returns -1 for non-feature licenses. Otherwise it adds the base maximum, floored
                // at zero, to the Units of each active term, counting negative units as zero. A
                // base of 10 with active terms of 5 and -2 and an inactive term of 3 gives 15.
                return TermLicenses.Aggregate(seed: Math.Max(0, FeatureCountMax),
                    func: (current, license) =>
                        current + (license.IsActive ? Math.Max(0, license.Units) : 0));
            }
        }

        public long TotalFeatureCountCurrent
        {
            get
            {
                if (!IsFeatureLicense())
                {
                    return -1;
                }

                // Same rule applied to Usages: a base of 4 with an active term using 2 and an
                // inactive term using 6 gives 6.
                return TermLicenses.Aggregate(seed: Math.Max(0, FeatureCountCurrent),
                    func: (current, license) =>
                        current + (license.IsActive ? Math.Max(0, license.Usages) : 0));
            }
        }

        public long PeriodicVolumeCurrent { get; private set; }
        public DateTime PeriodStart { get; private set; }

        public long AbsoluteVolumeCurrent { get; private set; }

        public bool IsVolumeLicense()
        {
            return _volumeLicense;
        }

        public bool IsFeatureLicense()
        {
            return _featureLicense;
        }

        public long GetAvailableVolume()
        {
            return _availableVolume;
        }

        public bool IsSystemLicense()
        {
            return _systemLicense;
        }

        public bool TermOnly { get; }

        public IEnumerable<ExpiryInfo> GetExpiryTerms(int daysUntilExpiration, DateTime serverDate)
        {
            // Terms ending by serverDate plus daysUntilExpiration are reported; with 30 days, the
            // window ends 30 days after serverDate.
            var expireDate = serverDate.AddDays(daysUntilExpiration);

            // Terms that have already expired are ignored; if none remain, the result is empty.
            var expirableLicensesForClient = TermLicenses.Where(l => !l.IsExpired).ToList();
            if (!expirableLicensesForClient.Any())
            {
                return new ExpiryInfo[0];
            }

            // When every remaining term falls in the window, a single entry is built from the last
            // term in TermLicenses, which may itself be expired, with remaining units equal to
            // Units minus Usages.
            if (expirableLicensesForClient.All(
                l => DateUtility.IsExpired(l.EndDate, expireDate)))
            {
                var lastLicense = TermLicenses.Last();
                return new[]
                {
                    new ExpiryInfo(
                        ID,
                        Name,
                        lastLicense.EndDate,
                        lastLicense.Units - lastLicense.Usages,
                        lastLicense.Units)
                };
            }

            // Otherwise each term in the window is reported unless some other term starts no later
            // than the day after it ends. A term ending on day 10 is dropped if another starts on
            // day 11 and kept if the next one starts on day 12. The filter runs once through
            // ToList, while new ExpiryInfo objects are created each time the result is enumerated.
            return
                expirableLicensesForClient.Where(l => DateUtility.IsExpired(l.EndDate, expireDate) &&
                                                      !TermLicenses.Any(o => o != l && l.EndDate.AddDays(1).Date >=
                                                          o.StartDate.Date)).ToList().Select(t =>
                    new ExpiryInfo(
                        ID,
                        Name,
                        t.EndDate,
                        t.Units - t.Usages,
                        t.Units));
        }

        private void AddTerms(ILicenseInfo info)
        {
            // The V3 term list is checked before the older expirable-volume list, so a source
            // offering both uses the V3 terms; with neither, the list is empty instead of null.
            if (info is ILicenseInfoExtV3 v3)
            {
                TermLicenses = v3.TermLicenses.Select(CreateTermLicense).ToList();
                return;
            }

            if (info is ILicenseInfoExt ext)
            {
                TermLicenses = ext.ExpirableVolumes.Select(e => new SALicClientExpirableVolume(e)).ToList<ISALicClientTermLicense>();
                return;
            }

            TermLicenses = new List<ISALicClientTermLicense>();
        }

        private void AddTerms(ILicenseInfo2 info)
        {
            // Only IExpirableVolume2 terms become expirable volumes, and they carry the license's
            // warning days. All other terms become generic term licenses and so do not appear in
            // ExpirableVolumes.
            if (info is ILicenseInfo3 v3)
            {
                TermLicenses = new List<ISALicClientTermLicense>();

                foreach (var term in v3.TermLicenses)
                {
                    if (term is IExpirableVolume2 ev2)
                    {
                        TermLicenses.Add(new SALicClientExpirableVolume(ev2) {WarningDays = v3.ExpireWarningDays});
                    }
                    else
                    {
                        TermLicenses.Add(new SALicClientTermLicense(term));
                    }
                }

                return;
            }

            // Without ILicenseInfo3, every entry of ExpirableVolumes is wrapped as an expirable
            // volume.
            TermLicenses = info.ExpirableVolumes.Select(e => new SALicClientExpirableVolume(e)).ToList<ISALicClientTermLicense>();
        }

        private ISALicClientTermLicense CreateTermLicense(ITermLicense term)
        {
            // IExpirableVolume is tested first, so a term implementing both interfaces goes
            // through that constructor.
            if (term is IExpirableVolume v1)
            {
                return new SALicClientExpirableVolume(v1);
            }

            if (term is IExpirableVolume2 v2)
            {
                return new SALicClientExpirableVolume(v2);
            }

            return new SALicClientTermLicense(term);
        }

        public long NonExpirableAbsoluteVolumeMax { get; private set; }
        public long NonExpirableAbsoluteVolumeCurrent { get; private set; }

        /// <summary>
        /// Filters TermLicenses into a new list on each access; editing the returned list does not
        /// change TermLicenses.
        /// </summary>
        public List<SALicClientExpirableVolume> ExpirableVolumes => TermLicenses.OfType<SALicClientExpirableVolume>().ToList();
        public List<ISALicClientTermLicense> TermLicenses { get; private set; }
        public List<SALicClientReserveFeature> ReserveFeatures { get; private set; }
        public int ReserveId { get; private set; }
    }

    public class ExpiryInfo
    {
        internal ExpiryInfo(long id, string name, DateTime expires, long unitsExpiring, long totalUnits)
        {
            this.Id = id;
            this.Name = name;
            this.Expires = expires;
            this.UnitsExpiring = unitsExpiring;
            this.TotalUnits = totalUnits;
        }

        public long Id { get; }
        public string Name { get; }
        public DateTime Expires { get; }
        public long UnitsExpiring { get; }
        public long TotalUnits { get; }

        public override bool Equals(object obj)
        {
            if ((obj == null) || GetType() != obj.GetType())
            {
                return false;
            }

            ExpiryInfo o = (ExpiryInfo) obj;
            // Equal only to another ExpiryInfo of the exact same runtime type with all five values
            // matching.
            return Id == o.Id
                   && Name == o.Name
                   && Expires == o.Expires
                   && UnitsExpiring == o.UnitsExpiring
                   && TotalUnits == o.TotalUnits;
        }

        public override int GetHashCode()
        {
            // Hashing on Id alone stays consistent with Equals, since equal entries always share
            // an Id.
            return Id.GetHashCode();
        }
    }
}
