using System;
using System.IO;
using Galtarix.Reporting.Common.Logging;
using Galtarix.Reporting.ETLAgent.Core.Licensing;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;
using Xunit;

namespace Licensing.Tests
{
    public class LicenseClientTests
    {
        [Fact]
        public void CheckBeforeInitThrowsNotInit()
        {
            using (var client = new SALicClientSimple())
            {
                var ex = Assert.Throws<SALicClientException>(() => client.CheckFeatureLicense((int)SALicenseIds.GaltarixReporting));
                Assert.Equal((int)SALicErrorCodes.NotInit, ex.Error);
            }
        }

        /// <summary>
        /// No licence server is configured on a test machine: the real client refuses with its own
        /// error, and the pool answers false and logs it.
        /// </summary>
        [Fact]
        public void ReportingLicenceCheckRefusesWithoutLicenceServer()
        {
            var dir = Path.Combine(Path.GetTempPath(), "lictest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var config = Path.Combine(dir, "log4net.xml");
            var logFile = Path.Combine(dir, "agent.log");
            File.WriteAllText(config,
                "<log4net><appender name=\"RollingFileAppender\" type=\"log4net.Appender.FileAppender\"><file value=\"" + logFile + "\" />" +
                "<layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%level %message%newline\" /></layout>" +
                "</appender><root><level value=\"ALL\" /><appender-ref ref=\"RollingFileAppender\" /></root></log4net>");
            LogRegistry.ConfigureLogger(config, logFile);

            Assert.True(LicensePool.CheckLicense);
            Assert.False(LicensePool.IsLicenseOk());
            log4net.LogManager.Shutdown();

            var text = File.ReadAllText(logFile);
            Assert.Contains("ERROR License check caused an exception", text);
            Assert.Contains("(" + (int)SALicErrorCodes.ClientNoServerConfig + ")", text);
        }
    }
}
