using System;

namespace Galtarix.Reporting.ETLAgent.Core.Config
{
    /// <summary>
    /// Settings for the ETL agent: staging and warehouse database connections, schedule, batch
    /// sizes, purge and retry intervals, and service switches.
    /// </summary>
    public interface IConfiguration
    {
        string TenantCode { get; }

        string DeploymentType { get; }

        string StorageConnectionString { get; }

        /// <summary>
        /// Gets the WSA Url.
        /// </summary>
        /// <returns><c>string[]</c></returns>
        string[] GetWSAUrl();

        /// <summary>
        /// Gets the WSA Batch Size.
        /// </summary>
        /// <returns><c>int</c></returns>
        int GetWSABatchSize();
        
        /// <summary>
        /// Gets the Database connection string for the Staging .
        /// </summary>
        /// <returns><c>string</c></returns>
        string GetStagingDbConnString();

        /// <summary>
        /// Gets the staging database server.
        /// </summary>
        /// <returns></returns>
        string GetStagingDbServer();

        /// <summary>
        /// Gets the staging database user.
        /// </summary>
        /// <returns></returns>
        string GetStagingDbUser();

        /// <summary>
        /// Gets the staging database password.
        /// </summary>
        /// <returns></returns>
        string GetStagingDbPassword();

        /// <summary>
        /// Gets the Staging database schema.
        /// </summary>
        /// <returns></returns>
        string GetStagingDbSchema();

        /// <summary>
        /// Gets the Staging database Service Name.
        /// </summary>
        /// <returns></returns>
        string GetStagingDbSID();

        /// <summary>
        /// Gets the Staging Oracle database Connection Type
        /// </summary>
        /// <returns></returns>
        string GetStagingOraConnectionType();

        /// <summary>
        /// Gets the Staging database Port
        /// </summary>
        /// <returns></returns>
        int GetStagingDbPort();

        /// <summary>
        /// Gets the Staging database type
        /// </summary>
        /// <returns></returns>
        int GetStagingDbType();

        /// <summary>
        /// Gets the Staging database Trusted connection setting
        /// </summary>
        /// <returns></returns>
        bool GetIsStagingTrustedConnection();
        /// <summary>
        /// Gets the time when the Etl Agent can begin operating.
        /// </summary>
        DateTime GetOperatingTimeStart();
        /// <summary>
        /// Gets the time when the Etl Agent should stop operating.
        /// </summary>
        DateTime GetOperatingTimeEnd();

        /// <summary>
        /// Gets the wait time interval between jobs.
        /// </summary>
        int GetWaitTimeBetweenJobsSec();

        /// <summary>
        /// Gets the delete staging data older than days.
        /// </summary>
        /// <returns></returns>
        int GetDeleteStagingDataOlderThanDays();

        /// <summary>
        /// Gets the delete staging data batch size.
        /// </summary>
        /// <returns></returns>
        int GetDeleteStagingDataBatchSize();
        /// <summary>
        /// Gets the Purge field data batch size.
        /// </summary>
        /// <returns></returns>
        int GetPurgeFieldDataBatchSize();

        /// <summary>
        /// Gets the MQ to staging poll interval in seconds.
        /// </summary>
        /// <returns></returns>
        int GetMQ2StagingPollIntervalSec();

        /// <summary>
        /// Gets the max MQ to staging iterations num.
        /// </summary>
        /// <returns></returns>
        int GetMaxMQ2StagingIterationsNum();

        /// <summary>
        /// Gets the Database connection string for the Warehouse .
        /// </summary>
        /// <returns></returns>
        string GetWhDbConnString();

        /// <summary>
        /// Gets the Warehouse database server.
        /// </summary>
        /// <returns></returns>
        string GetWhDbServer();

        /// <summary>
        /// Gets the Warehouse database user.
        /// </summary>
        /// <returns></returns>
        string GetWhDbUser();

        /// <summary>
        /// Gets the Warehouse database password.
        /// </summary>
        /// <returns></returns>
        string GetWhDbPassword();

        /// <summary>
        /// Gets the Warehouse database schema.
        /// </summary>
        /// <returns></returns>
        string GetWhDbSchema();

        /// <summary>
        /// Gets the Warehouse database Service Name.
        /// </summary>
        /// <returns></returns>
        string GetWhDbSID();

        /// <summary>
        /// Gets the Warehouse database Port
        /// </summary>
        /// <returns></returns>
        int GetWhDbPort();

        /// <summary>
        /// Gets the Warehouse database type
        /// </summary>
        /// <returns></returns>
        int GetWhDbType();

        /// <summary>
        /// Gets the Warehouse Oracle database Connection Type
        /// </summary>
        /// <returns></returns>
        string GetWhOraConnectionType();

        /// <summary>
        /// Gets the Warehouse database Trusted connection setting
        /// </summary>
        /// <returns></returns>
        bool GetIsWhTrustedConnection();
        
        /// <summary>
        /// Gets the purge interval for field data.
        /// </summary>
        /// <returns></returns>
        int GetPurgeIntervalForFieldData();

        /// <summary>
        /// Gets the path the to log file.
        /// </summary>
        /// <returns></returns>
        string GetLogFilePath();

        /// <summary>
        /// Gets the path the to log configuration file.
        /// </summary>
        /// <returns></returns>
        string GetLogConfigPath();
        
        /// <summary>
        /// Gets the path to the configuration file.
        /// </summary>
        /// <returns></returns>
        string GetConfigurationFilePath();

        /// <summary>
        /// Gets the path to the configuration folder.
        /// </summary>
        /// <returns></returns>
        string GetConfigurationPath();

        /// <summary>
        /// Gets the Confirm retry interval.
        /// </summary>
        /// <returns></returns>
        int GetConfirmRetryIntervalMinutes();

        /// <summary>
        /// Gets the Max confirm retries number.
        /// </summary>
        /// <returns></returns>
        int GetMaxConfirmRetries();
                
        /// <summary>
        /// Gets the Database timeout.
        /// </summary>
        /// <returns>Timeout before cancelling any DB commands sent through this connection</returns>
        int GetDatabaseCommandTimeoutSeconds();

        /// <summary>
        /// Gets the Database failover timeout.
        /// </summary>
        /// <returns>Timeout for reestablishing a connection through database mirroring</returns>
        int GetFailoverTimeoutSeconds();

        /// <summary>
        /// Gets the ETL to Staging transform batch size.
        /// </summary>
        int GetETLBatchSize();

        /// <summary>
        /// Gets a value indicating if the staging database should be used.
        /// </summary>
        /// <returns><c>bool</c></returns>
        bool GetUseStagingDb();

        /// <summary>
        /// Gets a value indicating if the staging database should drop indexed before writing to them.
        /// </summary>
        /// <returns><c>bool</c></returns>
        bool GetDropIndexesOnMq2Staging();

        /// <summary>
        /// Gets a value indicating if the MQ2Staging service is enabled
        /// </summary>
        bool GetMQ2StagingServiceEnabled();

        /// <summary>
        /// Gets a value indicating if the ETL service is enabled.
        /// </summary>
        bool GetETLServiceEnabled();
    }
}
