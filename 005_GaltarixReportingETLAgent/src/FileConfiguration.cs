using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using Galtarix.Reporting.ETLAgent.Core.Config;

namespace Galtarix.Reporting.ETLAgent
{
    /// <summary>
    /// The agent's settings, read from the appSettings of its settings file; each key is the getter's
    /// name without "Get". Relative paths are taken from the file's folder; the database passwords are
    /// stored encrypted with <see cref="Encryption"/>.
    /// </summary>
    public class FileConfiguration : IConfiguration
    {
        private readonly string _filePath;
        private readonly KeyValueConfigurationCollection _settings;
        private readonly Encryption _encryption = new Encryption();

        public FileConfiguration(string filePath)
        {
            _filePath = Path.GetFullPath(filePath);
            var map = new ExeConfigurationFileMap { ExeConfigFilename = _filePath };
            _settings = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).AppSettings.Settings;
        }

        public string TenantCode => Get("TenantCode");
        public string DeploymentType => Get("DeploymentType");
        public string StorageConnectionString => Get("StorageConnectionString");

        public string[] GetWSAUrl() => Get("WSAUrl").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        public int GetWSABatchSize() => GetInt("WSABatchSize");

        public string GetStagingDbConnString() => Get("StagingDbConnString");
        public string GetStagingDbServer() => Get("StagingDbServer");
        public string GetStagingDbUser() => Get("StagingDbUser");
        public string GetStagingDbPassword() => _encryption.DecryptString(Get("StagingDbPassword"));
        public string GetStagingDbSchema() => Get("StagingDbSchema");
        public string GetStagingDbSID() => Get("StagingDbSID");
        public string GetStagingOraConnectionType() => Get("StagingOraConnectionType");
        public int GetStagingDbPort() => GetInt("StagingDbPort");
        public int GetStagingDbType() => GetInt("StagingDbType");
        public bool GetIsStagingTrustedConnection() => GetBool("IsStagingTrustedConnection");

        public string GetWhDbConnString() => Get("WhDbConnString");
        public string GetWhDbServer() => Get("WhDbServer");
        public string GetWhDbUser() => Get("WhDbUser");
        public string GetWhDbPassword() => _encryption.DecryptString(Get("WhDbPassword"));
        public string GetWhDbSchema() => Get("WhDbSchema");
        public string GetWhDbSID() => Get("WhDbSID");
        public string GetWhOraConnectionType() => Get("WhOraConnectionType");
        public int GetWhDbPort() => GetInt("WhDbPort");
        public int GetWhDbType() => GetInt("WhDbType");
        public bool GetIsWhTrustedConnection() => GetBool("IsWhTrustedConnection");

        /// <summary>Only the time of day counts: the setting is a time such as 22:00:00.</summary>
        public DateTime GetOperatingTimeStart() => GetTime("OperatingTimeStart");
        public DateTime GetOperatingTimeEnd() => GetTime("OperatingTimeEnd");
        public int GetWaitTimeBetweenJobsSec() => GetInt("WaitTimeBetweenJobsSec");
        public int GetMQ2StagingPollIntervalSec() => GetInt("MQ2StagingPollIntervalSec");
        public int GetMaxMQ2StagingIterationsNum() => GetInt("MaxMQ2StagingIterationsNum");
        public int GetDeleteStagingDataOlderThanDays() => GetInt("DeleteStagingDataOlderThanDays");
        public int GetDeleteStagingDataBatchSize() => GetInt("DeleteStagingDataBatchSize");
        public int GetPurgeIntervalForFieldData() => GetInt("PurgeIntervalForFieldData");
        public int GetPurgeFieldDataBatchSize() => GetInt("PurgeFieldDataBatchSize");
        public int GetConfirmRetryIntervalMinutes() => GetInt("ConfirmRetryIntervalMinutes");
        public int GetMaxConfirmRetries() => GetInt("MaxConfirmRetries");
        public int GetDatabaseCommandTimeoutSeconds() => GetInt("DatabaseCommandTimeoutSeconds");
        public int GetFailoverTimeoutSeconds() => GetInt("FailoverTimeoutSeconds");
        public int GetETLBatchSize() => GetInt("ETLBatchSize");
        public bool GetUseStagingDb() => GetBool("UseStagingDb");
        public bool GetDropIndexesOnMq2Staging() => GetBool("DropIndexesOnMq2Staging");
        public bool GetMQ2StagingServiceEnabled() => GetBool("MQ2StagingServiceEnabled");
        public bool GetETLServiceEnabled() => GetBool("ETLServiceEnabled");

        public string GetLogFilePath() => Path.Combine(GetConfigurationPath(), Get("LogFilePath"));
        public string GetLogConfigPath() => Path.Combine(GetConfigurationPath(), Get("LogConfigPath"));
        public string GetConfigurationFilePath() => _filePath;
        public string GetConfigurationPath() => Path.GetDirectoryName(_filePath);

        private string Get(string key)
        {
            var setting = _settings[key];
            if (setting == null)
            {
                throw new ConfigurationErrorsException("The setting " + key + " is missing.", _filePath, 0);
            }
            return setting.Value;
        }

        private int GetInt(string key) => int.Parse(Get(key), CultureInfo.InvariantCulture);
        private bool GetBool(string key) => bool.Parse(Get(key));
        private DateTime GetTime(string key) => DateTime.Today + TimeSpan.Parse(Get(key), CultureInfo.InvariantCulture);
    }
}
