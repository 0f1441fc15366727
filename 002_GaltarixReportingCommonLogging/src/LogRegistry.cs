/*
 * Holds process-wide logger instances so callers can swap the implementation: a base logger, which
 * starts as the log4net-backed Logger, and a composite LoggerEx that is built around it the first
 * time it is read. Set LoggerInstance before LoggerInstanceEx is first read. The composite
 * captures the base logger current at that moment, and later changes to the base logger do not
 * reach it. ConfigureLogger loads log4net settings from an XML file and redirects the rolling file
 * appender to a chosen path.
 */
namespace Galtarix.Reporting.Common.Logging
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using log4net.Appender;
    using log4net.Config;

    /// <summary>Log registry to support dependency injection of the actual logger</summary>
    public static class LogRegistry
    {
        /// <summary>Sync object</summary>
        private static readonly object Sync = new object();

        /// <summary>
        /// Guards writes to the base logger; the composite uses Sync instead.
        /// </summary>
        private static readonly object Logsync = new object();

        /// <summary>Base logger instance</summary>
        private static ILogger _baseLogger = new Logger();

        /// <summary>Composite logger instance</summary>
        private static volatile ILogger _loggerEx = null;

        /// <summary>Gets or sets the base logger instance</summary>
        public static ILogger LoggerInstance
        {
            get
            {
                return _baseLogger;
            }

            set
            {
                lock (Logsync)
                {
                    _baseLogger = value;
                }
            }
        }

        public static ILogger LoggerInstanceEx
        {
            get
            {
                if (_loggerEx == null)              // try to avoid the expensive lock whenever possible
                {
                    lock (Sync)
                    {
                        if (_loggerEx == null)          // make sure the instance has not been set
                        {
                            // The list starts with only the base logger, so until replaced the
                            // composite forwards each call to that one logger.
                            var loggerList = new List<ILogger>();
                            loggerList.Add(_baseLogger);
                            _loggerEx = new LoggerEx(loggerList);
                        }
                    }
                }

                return _loggerEx;
            }

            set
            {
                lock (Sync)
                {
                    // Assigning null makes the next read rebuild the composite from whatever base
                    // logger is current then.
                    _loggerEx = value;
                }
            }
        }

        public static void ConfigureLogger(string logConfigFilePath, string logFilePath)
        {
            var file = new FileInfo(logConfigFilePath);
            XmlConfigurator.Configure(file);

            var repo = log4net.LogManager.GetRepository();

            // Only appenders named exactly RollingFileAppender (ordinal, case-sensitive) that are
            // FileAppenders get the new path, and ActivateOptions makes the changed File setting
            // take effect.
            foreach (FileAppender app in repo.GetAppenders().Where((iApp) => string.Compare(iApp.Name, "RollingFileAppender", StringComparison.Ordinal) == 0 && iApp is FileAppender).Cast<FileAppender>())
            {
                app.File = logFilePath;
                app.ActivateOptions();
            }
        }
    }
}
