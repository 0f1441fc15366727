namespace Galtarix.Reporting.Tests.Core
{
    using System;

    using Galtarix.Reporting.ETLAgent.Core.Config;
    using Galtarix.Reporting.ETLAgent.Core.Util;

    using Xunit;

    public class UtilTests
    {
        [Fact]
        public void MissingDatabaseValuesGetTheWarehouseDefaults()
        {
            var util = new DBDataUtil();
            Assert.Equal("Not set", util.GetStringOrDef(DBNull.Value));
            Assert.Equal("Not set", util.GetStringOrDef(""));
            Assert.Equal(-1, util.GetKeyOrDef(DBNull.Value));
            Assert.Equal(-1, util.GetKeyOrDef("no key"));
            Assert.Equal(0, util.GetIntOrDef(DBNull.Value));
            Assert.Equal(new DateTime(1753, 1, 1), util.GetDateOrDef(DBNull.Value));
            Assert.Null(util.GetBoolOrNull(DBNull.Value));
        }

        [Fact]
        public void AnEncryptedPasswordDecryptsToItself()
        {
            var encryption = new Encryption();
            string cipher = encryption.EncryptString("pässwörd");
            Assert.NotEqual("pässwörd", cipher);
            Assert.Equal("pässwörd", encryption.DecryptString(cipher));
        }
    }
}
