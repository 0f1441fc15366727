/*
 * A process-wide license gate. One ReportingLicenseProvider is created and initialized lazily on
 * the first IsLicenseOk call and is reused for every later check. When CheckLicense is false,
 * IsLicenseOk returns true and DisposeInstance does nothing, and neither touches the provider. Any
 * exception from the provider is logged and reported as a failed check.
 */
using System;
using System.Globalization;
using Galtarix.Reporting.Common.Logging;

namespace Galtarix.Reporting.ETLAgent.Core.Licensing
{
    public class LicensePool
    {
        public static bool CheckLicense { get; set; }

        static LicensePool()
        {
            CheckLicense = true;
        }
        /// <summary>
        /// Lazy's default mode is thread-safe and caches an exception thrown by the factory. A
        /// failed Initialize therefore makes every later check log the same error and return false.
        /// </summary>
        protected static Lazy<ILicenseProvider> LicenseProvider = new Lazy<ILicenseProvider>(() =>
        {
            var licenseProvider = new ReportingLicenseProvider();
            licenseProvider.Initialize();
            return licenseProvider;
        });

        public static void DisposeInstance()
        {
            if (!CheckLicense)
            {
                return;
            }
            try
            {
            // Checking IsValueCreated avoids creating and initializing a provider only to dispose
            // it.
            if (LicenseProvider.IsValueCreated)
                    ((IDisposable)LicenseProvider.Value).Dispose();
            }
            catch (Exception ex)
            {
                LogLicenseProblem(ex);
            }
        }

        public static bool IsLicenseOk() 
        {
            if (!CheckLicense)
            {
                return true;                
            }
            
            bool success = false;
            try
            {
                success = LicenseProvider.Value.IsLicenseOk();
            }
            catch (Exception ex)
            {
                LogLicenseProblem(ex);
            }

            // Stays false when the provider throws.
            return success;
        }

        private static void LogLicenseProblem(Exception ex)
        {
            var msg = string.Format(CultureInfo.InvariantCulture,
                "License check caused an exception. Check if Galtarix License Client Utility is installed! Exception details: {0}",
                ex);

            LogRegistry.LoggerInstance.LogError(typeof(LicensePool), msg);
        }
    }
}
