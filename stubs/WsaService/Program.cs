// Stand-in for the WSA message service (see WsaMessageService.cs): the console program.
using System;
using System.Threading;

namespace WsaService
{
    /// <summary>
    /// WsaService.exe [queue folder] [prefix]: serves the messages dropped in the folder (default
    /// ./wsa-queue) on the prefix (default http://127.0.0.1:8765/wsa/) until Ctrl-C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : "wsa-queue";
            string prefix = args.Length > 1 ? args[1] : WsaMessageService.DefaultPrefix;
            var service = new WsaMessageService(prefix, folder);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };

            service.Start();
            Console.WriteLine("WSA stand-in on {0}, queue folder {1}; Ctrl-C stops it.", prefix, folder);
            stop.WaitOne();
            service.Stop();
        }
    }
}
