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

        [Fact]
        public void InitWithoutConfiguredServerRefuses()
        {
            using (var client = new SALicClientSimple())
            {
                var ex = Assert.Throws<SALicClientException>(() => client.Init(new SALicClientOptions { DebugName = "Galtarix Reporting" }));
                Assert.Equal((int)SALicErrorCodes.ClientNoServerConfig, ex.Error);
                Assert.Throws<SALicClientException>(() => client.CheckFeatureLicense((int)SALicenseIds.GaltarixReporting));
            }
        }
    }
}
