/*
 * Represents one licensing client session. It owns a keep-alive timer and, while a client ID is
 * held, pings the licensing server through SALicClientProxy and releases that client when
 * disposed. The timer receives this session as its IServerChecker at construction. Dispose stops
 * the timer before releasing the client.
 */
using System;
using System.Configuration;
using System.Net.Http;
using System.Threading;
using Galtarix.SAL.Client;

namespace Galtarix.Licensing
{
    internal class LicenseSession : IDisposable, IServerChecker
    {
        private readonly string host;
        private readonly string debugName;
        private readonly KeepAliveTimer keepAliveTimer;
        private bool disposed;

        /// <summary>
        /// The value -1 means no client ID is held; CheckServer and Dispose both skip their proxy
        /// calls while it stays at -1.
        /// </summary>
        private long clientId = -1;

        private readonly ReaderWriterLockSlim sessionLock = new ReaderWriterLockSlim();

        public LicenseSession(string host, string debugName)
        {
            this.debugName = debugName;
            this.host = host;

            // The timer gets this session as its IServerChecker, a fixed nine-minute interval and
            // the debug name.
            keepAliveTimer = new KeepAliveTimer(this, TimeSpan.FromMinutes(9), this.debugName);
        }

        public static bool IsLicensingAvailable()
        {
            var arePingSingletonsDisabled = false;
            var setting = ConfigurationManager.AppSettings[StringDecoder.Decode("ᒫᓢᓙᓊᓜᓜᒵᓒᓌᓎᓗᓜᓎᒬᓘᓗᓗᓎᓌᓝᓒᓘᓗᓜ")];
            // A missing or empty setting leaves licensing enabled. Otherwise the value is tried as
            // a boolean first, then as an integer where any non-zero number disables it. For
            // example "True" or "1" disables, "0" enables, and text that is neither, such as
            // "yes", enables.
            if (!string.IsNullOrEmpty(setting) && !bool.TryParse(setting, out arePingSingletonsDisabled))
            {
                if (!int.TryParse(setting, out var value))
                {
                    arePingSingletonsDisabled = false;
                }
                else
                {
                    arePingSingletonsDisabled = value != 0;
                }
            }

            // Even when the setting allows it, licensing counts as available only if
            // SALicClientProxy.IsSupported also returns true.
            return !arePingSingletonsDisabled && SALicClientProxy.IsSupported();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns repeat calls into no-ops, so the client is released at most
            // once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                if (keepAliveTimer != null)
                {
                    // Any exception from stopping the timer is swallowed so that the client
                    // release below still runs.
                    try
                    {
                        keepAliveTimer.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                }

                // Availability is checked again here, so if the setting disables licensing by
                // disposal time, the client is not released through the proxy.
                if (clientId != -1 && IsLicensingAvailable())
                {
                    SALicClientProxy.ClientDispose(host, debugName, clientId);
                }
            }

            disposed = true;
        }

        /// <summary>
        /// Pings the client's licensing server.
        /// </summary>
        public void CheckServer()
        {
            if (clientId != -1)
            {
                SALicClientProxy.Ping(host, debugName, clientId);
            }
        }
    }
}
