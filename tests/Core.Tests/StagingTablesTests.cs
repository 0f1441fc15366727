namespace Galtarix.Reporting.Tests.Core
{
    using System;
    using System.Data;

    using Galtarix.Reporting.ETLAgent.Core.Staging.DataTables;
    using Galtarix.Reporting.ETLAgent.Core.Util;
    using Galtarix.Reporting.Integration.DTO;

    using Xunit;

    public class StagingTablesTests
    {
        [Fact]
        public void AMessageMapsIntoTheTableBuiltFromItsClass()
        {
            DataTable table = new DataTableFactory(null).CreateTable(typeof(KcBatchAction), "kc_batch_action");
            var message = new KcBatchAction { KcBatchActionId = "ba-1", SessionBatchName = "", SessionEndDatetime = DateTime.MinValue };

            DataRow row = new MapKcBatchAction(message, new StagingDbUtil()).MapDataRow(ref table);

            Assert.Equal("kc_batch_action", table.TableName);
            Assert.Equal("ba-1", row["kc_batch_action_id"]);
            Assert.Equal("Not set", row["session_batch_name"]);
            Assert.Equal(new DateTime(1753, 1, 1), row["session_end_datetime"]);
            Assert.Equal(false, row["is_dupl"]);
        }
    }
}
