namespace Galtarix.Reporting.Tests.Integration
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;

    using Galtarix.Reporting.Integration;
    using Galtarix.Reporting.Integration.DTO.Interfaces;
    using WsaService;

    using Xunit;

    public class ReceiverTests : IDisposable
    {
        private const string Ns = "www.galtarix.com/reporting/integration";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "wsatest_" + Guid.NewGuid().ToString("N"));
        private readonly WsaMessageService _service;
        private readonly Receiver _receiver;

        public ReceiverTests()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port + "/wsa/";
            port.Stop();
            _service = new WsaMessageService(prefix, _folder);
            _service.Start();
            _receiver = Receiver.CreateWsaReceiver(prefix, null);
        }

        public void Dispose()
        {
            _service.Stop();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void MessagesOfTwoKindsAreReceivedAndTheDelayedOneComesBack()
        {
            File.WriteAllText(Path.Combine(_folder, "m1.xml"),
                "<kc_bat_act xmlns=\"" + Ns + "\"><kc_bat_act_id>K1</kc_bat_act_id><ses_end_dat>2026-12-01T10:00:00</ses_end_dat>" +
                "<bat_fie><fie_nam>Total</fie_nam><fie_val>42</fie_val></bat_fie>" +
                "<sta_kc_doc><kc_doc_id>D1</kc_doc_id><sta_kc_doc_pag><pag_id>P1</pag_id></sta_kc_doc_pag></sta_kc_doc></kc_bat_act>");
            File.WriteAllText(Path.Combine(_folder, "m2.xml"),
                "<bat_edi xmlns=\"" + Ns + "\"><bat_edi_id>E1</bat_edi_id><cha_det_doc_act><doc_id>D1</doc_id><act_typ>3</act_typ></cha_det_doc_act></bat_edi>");

            List<object> data;
            List<string> ids;
            _receiver.ReceiveBulkData(10, out data, out ids);

            Assert.Equal(new[] { "m1", "m2" }, ids);
            var batchAction = Assert.IsAssignableFrom<IKcBatchAction>(data[0]);
            Assert.Equal("K1", batchAction.KcBatchActionId);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), batchAction.SessionEndDatetime);
            Assert.Equal("42", batchAction.GetBatchFieldList().Single().FieldValue);
            Assert.Equal("P1", batchAction.GetStatusKcDocList().Single().GetStatusKcDocPageList().Single().PageId);
            var batchEdit = Assert.IsAssignableFrom<IBatchEdit>(data[1]);
            Assert.Equal(3, batchEdit.GetChangeDetailsDocActList().Single().ActionType);

            Assert.True(_receiver.ConfirmMessages(new List<string> { "m1" }, ConfirmActions.Confirm));
            Assert.True(_receiver.ConfirmMessages(new List<string> { "m2" }, ConfirmActions.Delay));
            Assert.True(_receiver.ConfirmMessages(null, ConfirmActions.Delay));
            _receiver.ReceiveBulkData(10, out data, out ids);

            Assert.Equal(new[] { "m2" }, ids);
            Assert.Equal("E1", ((IBatchEdit)data.Single()).BatchEditId);
            Assert.False(File.Exists(Path.Combine(_folder, "m1.xml")));
        }

        [Fact]
        public void AMessageThatCannotBeReadComesBackAsItsTextAndCanBeQuarantined()
        {
            string text = "<kc_bat_act xmlns=\"" + Ns + "\"><ses_end_dat>yesterday</ses_end_dat></kc_bat_act>";
            File.WriteAllText(Path.Combine(_folder, "bad.xml"), text);

            List<object> data;
            List<string> ids;
            _receiver.ReceiveBulkData(10, out data, out ids);

            Assert.Equal("bad", ids.Single());
            Assert.Equal(text, data.Single());

            _receiver.ConfirmMessages(ids, ConfirmActions.Quarantine);
            _receiver.ReceiveBulkData(10, out data, out ids);

            Assert.Empty(ids);
            Assert.True(File.Exists(Path.Combine(_service.QuarantineFolder, "bad.xml")));
        }
    }
}
