/*
 * Sorts the licenses the license server reports into groups for tenant management, and exposes
 * machine and product identifiers read through the server connection. The license queries use
 * deferred LINQ over LicensesFromLicenseServer, and each identifier getter calls
 * ServerConnection() on every read. Dispose releases _licenseServerConnection only when it is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galtarix.Licensing;
using Galtarix.Licensing.Activation;
using Galtarix.Licensing.Activation.LicenseTypes;
using Galtarix.Licensing.SharedData;
using Galtarix.SAL.LicenseCommon;
using Galtarix.SAL.LicensingService;
using Galtarix.SAL.Trace.Client;
using Galtarix.Licensing.SharedData.Requests;
using Galtarix.Licensing.SharedData.Responses;

namespace Galtarix.SAL.Client
{
    internal partial class SALicClientTenantManagement : IDisposable
    {
        /// <summary>
        /// Connection released by Dispose, which skips it while null.
        /// </summary>
        private LicenseClient _licenseServerConnection;
        public IEnumerable<Galtarix.Licensing.Activation.LicenseTypes.LicenseType> GetAllocateableLicenses()
        {
            // Keeps only non-rollover volume or station licenses; the filter runs when the result
            // is enumerated, not when this method is called.
            return LicensesFromLicenseServer
                .Where(e => !e.IsRollover && (e is VolumeLicense || e is StationLicense));
        }
        public IEnumerable<Galtarix.Licensing.Activation.LicenseTypes.LicenseType> GetAllServerLicenses()
        {
            return LicensesFromLicenseServer;
        }
        internal IEnumerable<Galtarix.Licensing.Activation.LicenseTypes.LicenseType> GetCarriedOverLicenses()
        {
            // Rollover status is not checked here, unlike the allocatable filter.
            return LicensesFromLicenseServer
                .Where(e => e is SystemLicense || e is LicenseHeader || e is MachineIdLicense || e is Expiration);
        }
        public void Dispose()
        {
            // Dispose does nothing when no connection was ever assigned.
            if (_licenseServerConnection != null)
            {
                _licenseServerConnection.Dispose();
            }
        }
        public string MachineId
        {
            get
            {
                // Nothing is cached here, so each read asks the connection again.
                return ServerConnection().GetMachineID();
            }
        }
        public string SerialNumber
        {
            get
            {
                return ServerConnection().GetDisplayProductSerialNumber();
            }
        }
        public string ProductCode
        {
            get
            {
                return ServerConnection().GetProductCode();
            }
        }
    }
}
