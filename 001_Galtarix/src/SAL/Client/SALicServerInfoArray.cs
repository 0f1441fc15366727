/*
 * Holds a list of servers together with shared timing, proxy and remote-site settings; index 0 is
 * the primary server and index 1 the backup.
 */
using System.Collections.Generic;

namespace Galtarix.SAL.Client
{
    public class SALicServerInfoArray : List<SALicServerInfo>
    {
        public const int DELAY_SECONDS_DEFAULT = 30;

        public const int TOTAL_TIMEOUT_SECONDS_DEFAULT = 300;

        public const bool USE_DEFAULT_WEB_PROXY_DEFAULT = false;

        public const bool REMOTE_SITE_DEFAULT = false;

        private bool m_bIsLegacy;

        public int DelaySeconds;
        public int TotalTimeoutSeconds;
        public bool UseDefaultWebProxy;
        public bool RemoteSite;

        /// <summary>
        /// The parameterless form uses a 30-second delay, a 300-second total timeout, no default
        /// web proxy and a non-remote site.
        /// </summary>
        public SALicServerInfoArray() : this(DELAY_SECONDS_DEFAULT, TOTAL_TIMEOUT_SECONDS_DEFAULT,
            USE_DEFAULT_WEB_PROXY_DEFAULT)
        {
        }

        public SALicServerInfoArray(int delaySeconds, int totalTimeoutSeconds, bool useDefaultWebProxy,
            bool remoteSite)
        {
            this.DelaySeconds = delaySeconds;
            this.TotalTimeoutSeconds = totalTimeoutSeconds;
            this.UseDefaultWebProxy = useDefaultWebProxy;
            this.RemoteSite = remoteSite;
        }

        public SALicServerInfoArray(int delaySeconds, int totalTimeoutSeconds, bool useDefaultWebProxy) : this(
            delaySeconds, totalTimeoutSeconds, useDefaultWebProxy, REMOTE_SITE_DEFAULT)
        {
        }

        public bool IsLegacy
        {
            get { return m_bIsLegacy; }
        }

        /// <summary>
        /// Only code in the same assembly can change the legacy flag, which stays false unless set.
        /// </summary>
        internal void SetIsLegacy(bool isLegacy)
        {
            m_bIsLegacy = isLegacy;
        }

        public void SetPrimaryServer(SALicServerInfo info)
        {
            // Adds the server when the list is empty; otherwise replaces index 0.
            if (Count == 0)
            {
                Add(info);
            }
            else
            {
                base[0] = info;
            }
        }

        public SALicServerInfo GetPrimaryServer()
        {
            if (Count == 0)
            {
                // A missing primary yields a new placeholder with an empty name and the WCF
                // default port; it is not added to the list.
                return new SALicServerInfo("", SALicServerInfo.WCF_DEFAULT_PORT);
            }

            return base[0];
        }

        public void SetBackupServer(SALicServerInfo info)
        {
            // Appends only when exactly one entry is present; otherwise index 1 is replaced, which
            // needs at least two entries, so on an empty list the List indexer throws
            // ArgumentOutOfRangeException.
            if (Count == 1)
            {
                Add(info);
            }
            else
            {
                base[1] = info;
            }
        }

        public SALicServerInfo GetBackupServer()
        {
            // Fewer than two entries yield the same kind of unsaved placeholder as a missing
            // primary.
            if (Count < 2)
            {
                return new SALicServerInfo("", SALicServerInfo.WCF_DEFAULT_PORT);
            }

            return base[1];
        }
    }
}
