/*
 * Forwards each call one to one to a SALicClientSimple created with the wrapper. Exposing it
 * through ISALicClientSimpleWrapper lets ReportingLicenseProvider take any implementation of that
 * interface.
 */
using System;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;

namespace Galtarix.Reporting.ETLAgent.Core.Licensing
{
    internal class SALicClientSimpleWrapper : ISALicClientSimpleWrapper, IDisposable
    {
        /// <summary>
        /// Created with the wrapper and owned by it; Dispose releases it.
        /// </summary>
        private SALicClientSimple _licClientSimple = new SALicClientSimple();

        #region Public methods
        public void Init(SALicClientOptions opts)
        {
            _licClientSimple.Init(opts);
        }
        public void CheckForBackgroundException()
        {
            _licClientSimple.CheckForBackgroundException();
        }

        public string GetExpireSoonWarning()
        {
            return _licClientSimple.GetExpireSoonWarning();
        }

        public void CheckFeatureLicense(int licenseId)
        {
            _licClientSimple.CheckFeatureLicense(licenseId);
        }

        public void Dispose()
        {
            _licClientSimple.Dispose();
        }
        #endregion
    }

}
