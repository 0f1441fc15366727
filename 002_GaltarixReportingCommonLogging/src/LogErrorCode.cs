namespace Galtarix.Reporting.Common.Logging
{
    /// <summary>
    /// Enumeration for error codes written to the event log file.
    /// </summary>
    public enum LogErrorCode
    {
        /// <summary>No valid license</summary>
        ErrorNoLicense = 1,

        /// <summary>Error moving entries from Queue to Staging</summary>
        ErrorMq2Staging = 2,

        /// <summary>Error moving entries from Staging to Warehouse</summary>
        ErrorStaging2Warehouse = 3,

        /// <summary>Database access error</summary>
        ErrorDbacccessError = 5,

        /// <summary>Unable to confirm messages from Queue to Staging</summary>
        ErrorCouldNotConfirmMessages = 6,
        /// <summary>
        /// Codes below 100 are errors, 101 to 104 and 1101 to 1103 are warnings, and 1201 to 1203
        /// are info; the values are written into log text, so changing one breaks matching on older
        /// logs.
        /// </summary>
        ErrorServiceFailoverCheckFailed = 7,

        /// <summary>WSA exception</summary>
        ErrorWSAException = 8,

        /// <summary>MQ2Staging disabled</summary>
        WarningMq2StagingDisabled = 101,

        /// <summary>ETL disabled</summary>
        WarningETLDisabled = 102,

        /// <summary>Service has been manually shut down</summary>
        WarningManualShutdown = 103,

        /// <summary>Duplicates found within the same batch.</summary>
        WarningDuplicatesFoundInSameBatchMq2Staging = 104,

        /// <summary>
        /// The numbering jumps from 104 to 1101 here; new warnings go in the range that fits their
        /// group.
        /// </summary>
        WarningDuplicatesDiscarded = 1101,

        WarningDeletedMessagesFromRetryQueue = 1102,
        WarningTakingOverPrimaryRole = 1103,

        /// <summary>
        /// The Info prefix marks codes meant for the info-level overloads.
        /// </summary>
        InfoTakingOverPrimaryOk = 1201,

        /// <summary>Service has been started</summary>
        InfoServiceStart = 1202,

        /// <summary>Service has been stopped</summary>
        InfoServiceStop = 1203,
    }
}
