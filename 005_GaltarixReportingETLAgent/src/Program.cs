using System;
using System.IO;
using Mono.Unix;
using Mono.Unix.Native;

namespace Galtarix.Reporting.ETLAgent
{
    /// <summary>
    /// Starts the ETL agent and stops it on Ctrl-C or SIGTERM.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Arguments: the settings file (default ETLAgent.config beside the program) and the
        /// service name that tells this agent apart in the failover record (default ETLAgent).
        /// </summary>
        public static void Main(string[] args)
        {
            var configPath = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ETLAgent.config");
            var agent = new EtlAgent(new FileConfiguration(configPath), args.Length > 1 ? args[1] : "ETLAgent");
            // Under Mono, Console.CancelKeyPress sees no Ctrl-C without a terminal and nothing sees
            // SIGTERM, so both are caught as Unix signals; they are counted from here on.
            var signals = new[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) };
            agent.Start();
            UnixSignal.WaitAny(signals);
            agent.Stop();
        }
    }
}
