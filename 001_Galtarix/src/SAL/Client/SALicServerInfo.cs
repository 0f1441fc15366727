/*
 * Describes one licensing server by name, port, enterprise flag and HTTPS flag, all of which can
 * be changed after construction.
 */
using System;

namespace Galtarix.SAL.Client
{
    [Serializable()]
    public class SALicServerInfo
    {
        public bool EnableHttps { get; set; }

        public const int DEFAULT_PORT = 2424;
        public const int WCF_DEFAULT_PORT = 3581;
        public const int WCF_HTTPS_DEFAULT_PORT = 3582;

        private string m_strName;
        private int m_nPortNumber;

        private bool m_bIsEnterprise;

        public string Name
        {
            get { return m_strName; }
            set { m_strName = value; }
        }

        public int PortNumber
        {
            get { return m_nPortNumber; }
            set { m_nPortNumber = value; }
        }

        public bool Enterprise
        {
            get { return m_bIsEnterprise; }
            set { m_bIsEnterprise = value; }
        }

        /// <summary>
        /// Servers built with two arguments are non-enterprise; both shorter constructors leave
        /// EnableHttps false.
        /// </summary>
        public SALicServerInfo(string strName, int nPortNumber) : this(strName, nPortNumber, false)
        {
        }

        public SALicServerInfo(string strName, int nPortNumber, bool bIsEnterprise)
        {
            this.m_nPortNumber = nPortNumber;
            this.m_strName = strName;
            this.m_bIsEnterprise = bIsEnterprise;
        }

        public SALicServerInfo(string strName, int nPortNumber, bool bIsEnterprise, bool enableHttps)
        {
            this.m_nPortNumber = nPortNumber;
            this.m_strName = strName;
            this.m_bIsEnterprise = bIsEnterprise;
            this.EnableHttps = enableHttps;
        }

        public bool Matches(SALicServerInfo oToMatch)
        {
            // Servers match on name alone through String.CompareTo, which is culture-sensitive and
            // case-sensitive, so "Lic" and "lic" differ. Port and flags are ignored, and a null
            // argument never matches.
            return (oToMatch != null) && (Name.CompareTo(oToMatch.Name) == 0);
        }
    }
}
