using System;
using System.Collections.Generic;
using ACLicInf;
using Galtarix.SAL.Common;


namespace Galtarix.SAL.Client
{
    /// <summary>
    /// Represents a term license retrieved from the server.
    /// </summary>
    [Serializable]
    public class SALicClientTermLicense : ISALicClientTermLicense
    {
        #region Public properties

        /// <summary>
        /// The start date of this term license.
        /// </summary>
        public DateTime StartDate { get; private set; }

        /// <summary>
        /// The end date of this term license.
        /// </summary>
        public DateTime EndDate { get; private set; }

        /// <summary>
        /// The number of units of this term license.
        /// </summary>
        public long Units { get; private set; }

        /// <summary>
        /// The current usage of this term license.
        /// </summary>
        public long Usages { get; private set; }

        /// <summary>
        /// The number of warning days of this term license.
        /// </summary>
        public int WarningDays { get; set; }

        /// <summary>
        /// A list of reserve features for this term license.
        /// </summary>
        public List<SALicClientReserveFeature> ReserveFeatures { get; private set; }

        /// <summary>
        /// Indicates whether this term license is active.
        /// </summary>
        public bool IsActive => DateUtility.IsActive(StartDate, EndDate);

        /// <summary>
        /// Indicates whether this term license is expired.
        /// </summary>
        public bool IsExpired => DateUtility.IsExpired(EndDate, DateTime.UtcNow);

        #endregion

        #region Public constructor

        /// <summary>
        /// Constructor.  Converts ACLicInf.ITermLicense to a public SAL type.
        /// </summary>
        internal SALicClientTermLicense(ITermLicense termLicense)
        {
            // Each value is copied once at construction, so a later change on the server is not
            // seen here until a new instance is built from a fresh ITermLicense.
            StartDate = termLicense.StartDate;
            EndDate = termLicense.EndDate;
            Units = termLicense.Units;
            // Usages comes from the server's CurrentUsage; it is read-only here and only
            // WarningDays can be changed after construction.
            Usages = termLicense.CurrentUsage;
            WarningDays = termLicense.WarningDays;

            // The list is always created, so ReserveFeatures is never null even when the source
            // license has no reserve features.
            ReserveFeatures = new List<SALicClientReserveFeature>();
            // Features are wrapped one by one, in source order, so the result holds public SAL
            // types and no reference to the source interface objects.
            foreach (IReserveFeature reserveFeature in termLicense.ReserveFeatures)
            {
                ReserveFeatures.Add(new SALicClientReserveFeature(reserveFeature));
            }
        }

        #endregion
    }
}
