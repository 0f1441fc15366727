/*
 * Builds the data-access providers for the staging and warehouse databases, and the data
 * receivers, from values read off the injected configuration. The two provider methods mirror each
 * other: one reads the staging settings and the other the warehouse settings, and each picks a
 * provider class by matching a numeric database type code. An Oracle, SQL Server or Azure SQL
 * provider is returned for the matching code, and null for any other code. GetWSAReceiver either
 * initializes a tenant and returns a single receiver, or returns one receiver for each configured
 * URL.
 */
using System.Collections.Generic;
using System.Linq;
using Galtarix.Reporting.ETLAgent.Core.DataAccess;
using Galtarix.Reporting.Integration;
using Microsoft.Practices.TransientFaultHandling;

namespace Galtarix.Reporting.ETLAgent.Core.Config
{
    public class DBProviderFactory
    {
        /// <summary>
        /// Numeric database type codes compared with GetStagingDbType and GetWhDbType; for example,
        /// a configured value of 1 selects SqlDataProvider.
        /// </summary>
        private const int SqlServer = 1;
        private const int Oracle = 2;

        private const int AzureSql = 3;

        private readonly IConfiguration _config;

        public DBProviderFactory(IConfiguration config)
        {
            _config = config;
        }

        public IDBMSProvider GetStagingDatabaseProvider()
        {
            // Stays null when the configured type matches none of the three codes, so callers get
            // null rather than an exception.
            IDBMSProvider provider = null;

            switch (_config.GetStagingDbType())
            {
                case Oracle:
                    // The value "tns", in any letter case because of ToLower, selects the
                    // constructor that takes only the SID and credentials. A null, empty or other
                    // value selects the server/port form instead.
                    var stgConType = _config.GetStagingOraConnectionType();
                    if (!string.IsNullOrEmpty(stgConType) && stgConType.ToLower() == "tns")
                    {
                        provider = new OracleDataProvider(_config.GetStagingDbSID(), 
                                                          _config.GetStagingDbUser(), 
                                                          _config.GetStagingDbPassword(), 
                                                          _config.GetStagingDbSchema(),
                                                          _config.GetDatabaseCommandTimeoutSeconds());
                    }
                    else
                    {
                        provider = new OracleDataProvider(_config.GetStagingDbServer(), 
                                                          _config.GetStagingDbPort(), 
                                                          _config.GetStagingDbSID(),
                                                          _config.GetStagingDbUser(),
                                                          _config.GetStagingDbPassword(),
                                                          _config.GetStagingDbSchema(),
                                                          _config.GetDatabaseCommandTimeoutSeconds());
                    }
                    break;
                case SqlServer:
                    // A trusted connection uses the constructor without user and password;
                    // otherwise the credentials are passed along with the server, schema and port.
                    provider = _config.GetIsStagingTrustedConnection() ?
                                        new SqlDataProvider(_config.GetStagingDbServer(), 
                                                            _config.GetStagingDbSchema(), 
                                                            _config.GetStagingDbPort(),
                                                            _config.GetDatabaseCommandTimeoutSeconds()) :
                                        new SqlDataProvider(_config.GetStagingDbServer(), 
                                                            _config.GetStagingDbSchema(), 
                                                            _config.GetStagingDbUser(),
                                                            _config.GetStagingDbPassword(), 
                                                            _config.GetStagingDbPort(),
                                                            _config.GetDatabaseCommandTimeoutSeconds());
                    break;
                case AzureSql:
                    // A non-empty connection string takes precedence and is passed with only the
                    // timeout. An empty string falls back to building the connection from server,
                    // schema, credentials and port.
                    provider = _config.GetStagingDbConnString().Length == 0 ? new SqlAzureDataProvider(_config.GetStagingDbServer(),
                                                                                                      _config.GetStagingDbSchema(),
                                                                                                      _config.GetStagingDbUser(),
                                                                                                      _config.GetStagingDbPassword(),
                                                                                                      _config.GetStagingDbPort(),
                                                                                                      _config.GetDatabaseCommandTimeoutSeconds()) : new SqlAzureDataProvider(_config.GetStagingDbConnString(),
                                                                                                                                                                                              _config.GetDatabaseCommandTimeoutSeconds());
                    break;
           
            }

            return provider;
        }

        public IDBMSProvider GetWHDatabaseProvider()
        {
            IDBMSProvider provider = null;

            // Same selection as the staging method but driven by the Wh settings; changes to one
            // method usually need the same change in the other.
            switch (_config.GetWhDbType())
            {
                case Oracle:
                    var whConType = _config.GetWhOraConnectionType();
                    if (!string.IsNullOrEmpty(whConType) && whConType.ToLower() == "tns")
                    {
                        provider = new OracleDataProvider(_config.GetWhDbSID(), 
                                                          _config.GetWhDbUser(),
                                                          _config.GetWhDbPassword(),
                                                          _config.GetWhDbSchema(),
                                                          _config.GetDatabaseCommandTimeoutSeconds());
                    }
                    else
                    {
                        provider = new OracleDataProvider(_config.GetWhDbServer(), 
                                                          _config.GetWhDbPort(), 
                                                          _config.GetWhDbSID(),
                                                          _config.GetWhDbUser(), 
                                                          _config.GetWhDbPassword(), 
                                                          _config.GetWhDbSchema(),
                                                          _config.GetDatabaseCommandTimeoutSeconds());
                    }
                    break;
                case SqlServer:
                    provider = _config.GetIsWhTrustedConnection() ?
                                        new SqlDataProvider(_config.GetWhDbServer(), 
                                                            _config.GetWhDbSchema(), 
                                                            _config.GetWhDbPort(),
                                                            _config.GetDatabaseCommandTimeoutSeconds()) :
                                        new SqlDataProvider(_config.GetWhDbServer(), 
                                                            _config.GetWhDbSchema(), 
                                                            _config.GetWhDbUser(),
                                                            _config.GetWhDbPassword(), 
                                                            _config.GetWhDbPort(), 
                                                            _config.GetDatabaseCommandTimeoutSeconds());
                    break;
                case AzureSql:
                    provider = _config.GetWhDbConnString().Length == 0 ? new SqlAzureDataProvider(_config.GetWhDbServer(),
                                                                                                  _config.GetWhDbSchema(),
                                                                                                  _config.GetWhDbUser(),
                                                                                                  _config.GetWhDbPassword(),
                                                                                                  _config.GetWhDbPort(),
                                                                                                  _config.GetDatabaseCommandTimeoutSeconds()) : 
                                                                                 new SqlAzureDataProvider(_config.GetWhDbConnString(),_config.GetDatabaseCommandTimeoutSeconds());
                    break;
            }

            return provider;
        }

        public IDataReceiver[] GetWSAReceiver()
        {
            var receivers = new List<IDataReceiver>();
            
            // A non-empty tenant code switches to tenant mode, which yields exactly one receiver.
            if (!string.IsNullOrEmpty(_config.TenantCode))
            {
                // Tenant initialization runs before the receiver is created, using the tenant
                // code, deployment type, storage connection string and the fixed default retry
                // policy.
                Integration.Reporting.InitializeTenant(_config.TenantCode, _config.DeploymentType, _config.StorageConnectionString, RetryPolicy.DefaultFixed);
                receivers.Add(CreateDataReceiver(_config));
            }
            else
            {
                // One DataReceiver for each configured URL. This branch constructs receivers
                // directly, so it bypasses CreateDataReceiver, and an empty URL list yields an
                // empty array.
                receivers.AddRange(_config.GetWSAUrl().Select(wsa => new DataReceiver(_config, wsa)));
            }

            return receivers.ToArray();
        }

        /// <summary>
        /// Overridable factory for the single receiver in tenant mode; subclasses can substitute
        /// their own IDataReceiver here.
        /// </summary>
        protected virtual IDataReceiver CreateDataReceiver(IConfiguration config)
        {
            return new DataReceiver(config);
        }
    }
}
