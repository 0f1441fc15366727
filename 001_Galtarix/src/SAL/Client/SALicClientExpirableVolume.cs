/*
 * Holds an expirable volume license's maximum volume, expiration date and current usage. The
 * values are copied once at construction from any of three sources and exposed under two sets of
 * names: the volume names and the term-license names EndDate, Units and Usages. Expiry is worked
 * out on every read against the current UTC time, so IsExpired and IsActive can change while no
 * field changes.
 */
using System;
using System.Collections.Generic;
using Galtarix.SAL.Common;



namespace Galtarix.SAL.Client
{
    #region ExpiredVolumen
    /// <summary>
    /// The class that represents an expirable volume license.
    /// </summary>
    [Serializable()]
    public class SALicClientExpirableVolume : ISALicClientTermLicense
    {
        private long _volumeMax;
        private DateTime _expirationDate;
        private long _volumeCurrent;

        /// <summary>
        /// Defaults to seven days and can be set by callers.
        /// </summary>
        private int _warningDays = 7;

        internal SALicClientExpirableVolume(ACLicInf.IExpirableVolume expirableVolume)
        {
            _volumeMax = expirableVolume.VolumeMax;
            _expirationDate = expirableVolume.Expires;
            _volumeCurrent = expirableVolume.VolumeCurrent;
        }

        internal SALicClientExpirableVolume(ACLicInf.IExpirableVolume2 expirableVolume)
        {
            _volumeMax = expirableVolume.VolumeMax;
            _expirationDate = expirableVolume.Expires;
            _volumeCurrent = expirableVolume.VolumeCurrent;
        }

        /// <summary>
        /// Maps Units to the maximum, EndDate to the expiry and Usages to the current volume, so
        /// values read through the term-license names come back unchanged.
        /// </summary>
        internal SALicClientExpirableVolume(ISALicClientTermLicense t)
        {
            _volumeMax = t.Units;
            _expirationDate = t.EndDate;
            _volumeCurrent = t.Usages;
        }

        public long VolumeMax { get { return _volumeMax; } private set { _volumeMax = value; } }
        public DateTime Expires { get { return _expirationDate; } private set { _expirationDate = value; } }

        public long VolumeCurrent { get { return _volumeCurrent; } private set { _volumeCurrent = value; } }


        /// <summary>
        /// Always the uninitialized date, because this license records no start.
        /// </summary>
        public DateTime StartDate { get { return DateUtility.UninitializedDate; } }

        public DateTime EndDate { get { return _expirationDate; } }

        public long Units { get { return _volumeMax; } }
        public long Usages { get { return _volumeCurrent; } }

        public int WarningDays { get { return _warningDays; } set { _warningDays = value  ; } }

        public bool IsExpired { get { return DateUtility.IsExpired(EndDate, DateTime.UtcNow); } }

        public bool IsActive { get { return !IsExpired; } }

        /// <summary>Gets the List of Reserved Features.</summary>
        public List<SALicClientReserveFeature> ReserveFeatures
        {
            get
            {
                // A new empty list on every read, so items a caller adds are not kept.
                return new List<SALicClientReserveFeature>();
            }
        }

    }
    #endregion
}
