// Stand-in for the WSA message service, the separate program the agent receives its messages from;
// it can't be had here. It serves the HTTP protocol of Galtarix.Reporting.Integration's WSA receiver
// from a folder: each *.xml file dropped there is one queued message, its file name (less .xml) the
// correlation id. Write a file under another name and rename it, so no half-written file is handed out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace WsaService
{
    /// <summary>
    /// Hands out the queued messages (GET {prefix}messages?max=N) and removes, re-queues or
    /// quarantines them (POST {prefix}confirm). Requests are served one at a time on one thread.
    /// </summary>
    public class WsaMessageService
    {
        public const string DefaultPrefix = "http://127.0.0.1:8765/wsa/";

        private readonly string _prefix;
        private readonly string _folder;
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<string> _queue = new List<string>();
        private readonly HashSet<string> _handedOut = new HashSet<string>();
        private Thread _thread;

        public WsaMessageService(string prefix, string folder)
        {
            _prefix = prefix;
            _folder = folder;
            _listener.Prefixes.Add(prefix);
        }

        /// <summary>The folder quarantined messages are moved to.</summary>
        public string QuarantineFolder
        {
            get { return Path.Combine(_folder, "quarantine"); }
        }

        public void Start()
        {
            Directory.CreateDirectory(_folder);
            _listener.Start();
            _thread = new Thread(this.Serve) { IsBackground = true, Name = "WSA stand-in" };
            _thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
            _thread.Join();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                try
                {
                    string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                    string answer;
                    if (context.Request.HttpMethod == "GET" && path.EndsWith("/messages"))
                        answer = this.HandOut(int.Parse(context.Request.QueryString["max"] ?? "100"));
                    else if (context.Request.HttpMethod == "POST" && path.EndsWith("/confirm"))
                        answer = this.Confirm(XDocument.Load(context.Request.InputStream).Root);
                    else
                        answer = null;
                    Reply(context, answer == null ? 404 : 200, answer ?? "<error>unknown request</error>");
                }
                catch (Exception ex)
                {
                    Reply(context, 500, new XElement("error", ex.Message).ToString());
                }
            }
        }

        private static void Reply(HttpListenerContext context, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Hands out up to max queued messages, oldest first; they stay handed out until confirmed.
        /// </summary>
        private string HandOut(int max)
        {
            // Files dropped since the last call join the end of the queue.
            var newIds = new DirectoryInfo(_folder).GetFiles("*.xml")
                .OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name, StringComparer.Ordinal)
                .Select(f => Path.GetFileNameWithoutExtension(f.Name))
                .Where(id => !_queue.Contains(id) && !_handedOut.Contains(id));
            _queue.AddRange(newIds.ToList());

            var messages = new XElement("messages");
            while (_queue.Count > 0 && messages.Elements().Count() < max)
            {
                string id = _queue[0];
                _queue.RemoveAt(0);
                if (!File.Exists(this.FileOf(id)))
                    continue;
                _handedOut.Add(id);
                messages.Add(new XElement("message", new XAttribute("id", id), File.ReadAllText(this.FileOf(id))));
            }
            return messages.ToString();
        }

        /// <summary>
        /// Confirm deletes the messages, Delay puts them back at the end of the queue, Quarantine
        /// moves them to the quarantine folder. Ids of messages that are gone are passed over.
        /// </summary>
        private string Confirm(XElement request)
        {
            string action = (string)request.Attribute("action");
            int count = 0;
            foreach (string id in request.Elements("id").Select(e => e.Value))
            {
                string file = this.FileOf(id);
                _handedOut.Remove(id);
                _queue.Remove(id);
                if (!File.Exists(file))
                    continue;
                if (action == "Confirm")
                    File.Delete(file);
                else if (action == "Delay")
                    _queue.Add(id);
                else if (action == "Quarantine")
                {
                    Directory.CreateDirectory(this.QuarantineFolder);
                    File.Copy(file, Path.Combine(this.QuarantineFolder, id + ".xml"), true);
                    File.Delete(file);
                }
                else
                    throw new ArgumentException("Unknown action " + action);
                count++;
            }
            return new XElement("confirmed", new XAttribute("count", count)).ToString();
        }

        private string FileOf(string id)
        {
            return Path.Combine(_folder, id + ".xml");
        }
    }
}
