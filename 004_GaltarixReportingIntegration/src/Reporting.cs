using System;
using System.Collections.Generic;
using Microsoft.Practices.TransientFaultHandling;

namespace Galtarix.Reporting.Integration
{
    /// <summary>
    /// Sets up the tenants whose messages are received from Azure storage.
    /// </summary>
    public static class Reporting
    {
        private static readonly Dictionary<string, TenantSettings> Tenants = new Dictionary<string, TenantSettings>();

        /// <summary>
        /// Keeps the tenant's storage settings for its receiver; calling it again replaces them.
        /// </summary>
        public static void InitializeTenant(string tenantCode, string deploymentType, string storageConnectionString, RetryPolicy retryPolicy)
        {
            lock (Tenants)
            {
                Tenants[tenantCode] = new TenantSettings
                {
                    DeploymentType = deploymentType,
                    StorageConnectionString = storageConnectionString,
                    RetryPolicy = retryPolicy
                };
            }
        }

        /// <summary>
        /// The tenant's settings, or null when it is not initialized.
        /// </summary>
        internal static TenantSettings GetTenant(string tenantCode)
        {
            lock (Tenants)
            {
                TenantSettings settings;
                return tenantCode != null && Tenants.TryGetValue(tenantCode, out settings) ? settings : null;
            }
        }

        internal class TenantSettings
        {
            public string DeploymentType;
            public string StorageConnectionString;
            public RetryPolicy RetryPolicy;
        }
    }
}
