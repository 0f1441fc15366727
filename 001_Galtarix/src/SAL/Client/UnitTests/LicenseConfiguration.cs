/*
 * Builds the text of a license activation code for tests: a header line with the serial number, a
 * blank line, then one semicolon-separated line per license added. Lines pile up through the Add
 * methods and are read back through Lines and ActivationCode. CurrentConfig fills a new instance
 * from the licenses a live client connection reports.
 */
using System;
using System.Collections.Generic;

namespace Galtarix.SAL.Client.UnitTests
{
    class LicenseConfiguration
    {
        private string m_strSerialNumber;
        /// <summary>
        /// Protected so derived configurations can append their own lines; lines are output in the
        /// order they were added.
        /// </summary>
        protected List<string> licenseLines = new List<string>();

        public LicenseConfiguration( string strSerialNumber )
        {
            m_strSerialNumber = strSerialNumber; 
        }

        /// <summary>
        /// Each stored line is followed by Environment.NewLine, so an empty list gives an empty
        /// string.
        /// </summary>
        public string Lines 
        {
            get
            {
                string strRet = string.Empty;
                foreach ( string line in licenseLines )
                {
                    strRet += line + Environment.NewLine;
                }

                return strRet;
            }
        }

        public string ActivationCode 
        {
            get
            {
                string strRet = string.Empty;
                // The remote header holds the serial and two GUIDs in braced "B" format. The GUIDs
                // are made fresh on every read, so two reads of this property never match.
                if (IsRemote)
                {
                    strRet += "1;" + m_strSerialNumber + ";" + Guid.NewGuid().ToString("B") + ";" + Guid.NewGuid().ToString("B")  + Environment.NewLine;
                }
                else
                {
                    strRet += "2;" + m_strSerialNumber + Environment.NewLine;
                }

                // The extra newline leaves a blank line between the header and the license lines.
                return strRet + Environment.NewLine + Lines;
            }
        }

        public bool IsRemote 
        { 
            get; 
            set; 
        }

        public void AddSystemLicense(int licenseId)
        {
            string strRet;
            // Only ID 0 gets the long form, with an end date one month from now written as
            // yyyyMMdd; other IDs get a short three-field line.
            if (licenseId == 0) {
                strRet = string.Format("01;{0};0;0;0;{1};5;1000;0;0", licenseId, DateTime.Now.AddMonths(1).ToString("yyyyMMdd"));
            } else {
                strRet = string.Format("01;{0};0", licenseId);
            }
            licenseLines.Add(strRet);
        }

        public void AddStationLicense(int licenseId, int count)
        {
            string strRet = string.Format("01;{0};1;{1}", licenseId, count);
            licenseLines.Add(strRet);
        }

        private void AddVolumeLicense(int id, SALicClientInfo.LicensePeriods periodicVolumeTime, int periodicVolumeMax, int absoluteVolumeMax)
        {
            string strRet = string.Format("01;{0};0;0;0;{1};{2};{3};0;0", id, (int)periodicVolumeTime, periodicVolumeMax, absoluteVolumeMax);
            licenseLines.Add(strRet);
        }

        public static LicenseConfiguration CurrentConfig
        {
            get
            {
                // The using block disposes the connection once the lines are read, even if a call
                // throws.
                using ( SALicClientConnection c = new SALicClientConnection() )
                {
                    c.Init( new SALicClientOptions() );

                    string serialNumber = c.GetDisplayProductSerialNumber();

                    LicenseConfiguration config = new LicenseConfiguration( serialNumber );

                    // GetLicenseCount is queried again on each pass of the loop.
                    for ( int i = 0; i < c.GetLicenseCount(); ++i )
                    {
                        SALicClientInfo info = c.GetLicenseInfoFromIndex( i );

                        if ( info.IsFeatureLicense() )
                        {
                            config.AddSystemLicense( info.ID );
                        }
                        else if (info.IsFeatureLicense())
                        {
                            config.AddStationLicense( info.ID, (int)info.FeatureCountMax );
                        }
                        else
                        {
                            config.AddVolumeLicense( info.ID, info.PeriodicVolumeTime,
                                                     (int)info.PeriodicVolumeMax, (int)info.AbsoluteVolumeMax );
                        }
                    }
                    return config;
                }
            }
        }
    }
}
