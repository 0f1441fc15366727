using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Galtarix.Reporting.Integration
{
    /// <summary>
    /// Talks to the WSA message service over HTTP. GET {url}messages?max=N answers
    /// &lt;messages&gt;&lt;message id="…"&gt;message XML as text&lt;/message&gt;…&lt;/messages&gt; and hands those
    /// messages to no one else until they are confirmed or delayed; POST {url}confirm with
    /// &lt;confirm action="Confirm|Delay|Quarantine"&gt;&lt;id&gt;…&lt;/id&gt;…&lt;/confirm&gt; removes, re-queues or
    /// quarantines them. Any other answer than 2xx is an error.
    /// </summary>
    internal class WsaReceiver : Receiver
    {
        private readonly Uri _url;

        public WsaReceiver(string wsaUrl)
        {
            _url = new Uri(wsaUrl.EndsWith("/") ? wsaUrl : wsaUrl + "/");
        }

        public override void ReceiveBulkData(int batchSize, out List<object> data, out List<string> correlationIds)
        {
            string answer;
            using (WebClient client = CreateClient())
            {
                answer = client.DownloadString(new Uri(_url, "messages?max=" + batchSize));
            }

            data = new List<object>();
            correlationIds = new List<string>();
            foreach (XElement message in XDocument.Parse(answer).Root.Elements("message"))
            {
                correlationIds.Add((string)message.Attribute("id"));
                data.Add(ReadMessage(message.Value));
            }
        }

        public override bool ConfirmMessages(List<string> correlationIds, ConfirmActions action)
        {
            if (correlationIds == null || correlationIds.Count == 0)
                return true;

            var request = new XElement("confirm", new XAttribute("action", action), correlationIds.Select(id => new XElement("id", id)));
            using (WebClient client = CreateClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/xml";
                client.UploadString(new Uri(_url, "confirm"), request.ToString());
            }
            return true;
        }

        private static WebClient CreateClient()
        {
            return new WebClient { Encoding = Encoding.UTF8 };
        }
    }
}
