namespace Galtarix.Reporting.Tests.Logging
{
    using System;
    using System.IO;

    using Galtarix.Reporting.Common.Logging;

    using Xunit;

    public class LogRegistryTests
    {
        [Fact]
        public void ErrorWithEventIdLandsInTheConfiguredLogFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), "logtest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var config = Path.Combine(dir, "log4net.xml");
            var logFile = Path.Combine(dir, "agent.log");
            File.WriteAllText(config,
                "<log4net><appender name=\"RollingFileAppender\" type=\"log4net.Appender.RollingFileAppender\">" +
                "<file value=\"elsewhere.log\" /><appendToFile value=\"true\" /><rollingStyle value=\"Size\" />" +
                "<maximumFileSize value=\"1MB\" /><layout type=\"log4net.Layout.PatternLayout\">" +
                "<conversionPattern value=\"%level %message%newline\" /></layout></appender>" +
                "<root><level value=\"ALL\" /><appender-ref ref=\"RollingFileAppender\" /></root></log4net>");

            LogRegistry.ConfigureLogger(config, logFile);
            LogRegistry.LoggerInstanceEx.LogError(typeof(LogRegistryTests), "staging failed", (int)LogErrorCode.ErrorMq2Staging);
            log4net.LogManager.Shutdown();

            var text = File.ReadAllText(logFile);
            Assert.Contains("ERROR staging failed EventID:2", text);
        }
    }
}
