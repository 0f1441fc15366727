using System;
using ACLicInf;


namespace Galtarix.SAL.Client
{
    /// <summary>
    /// Represents a reserve feature retrieved from the server.
    /// </summary>
    [Serializable]
    public class SALicClientReserveFeature
    {
        #region Public properties

        /// <summary>
        /// The reserve feature expiration date.
        /// </summary>
        public DateTime Expires { get; private set; }

        /// <summary>
        /// The remaining usages available on the reserve feature.
        /// </summary>
        public long FeatureCountCurrent { get; private set; }

        #endregion

        #region Public constructor

        /// <summary>
        /// Constructor.  Converts ACLicInf.IReserveFeature to a public SAL type.
        /// </summary>
        internal SALicClientReserveFeature(IReserveFeature reserveFeature)
        {
            // Values are copied once; the instance never changes after construction.
            Expires = reserveFeature.Expires;
            FeatureCountCurrent = reserveFeature.FeatureCountCurrent;
        }

        #endregion
    }
}
