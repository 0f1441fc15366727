/*
 * Builds a test activation code that always carries system license 515, plus a line tagging it
 * with this machine's network hardware address.
 */
using System;
using System.Net.NetworkInformation;

namespace Galtarix.SAL.Client.UnitTests
{
    class SoftwareLicenseConfiguration : LicenseConfiguration
    {
        public SoftwareLicenseConfiguration( string strSerialNumber )
            : base( strSerialNumber ) 
        {
            AddSystemLicense( 515 );
            licenseLines.Add( "MAC:" + GetMacAddress() );
        }

        /// <summary>
        /// Takes the first interface that is up and has a non-empty physical address, and writes
        /// its bytes as two-digit hex joined by hyphens, so bytes 0x0A and 0x1B give "0A-1B".
        /// </summary>
        private static string GetMacAddress()
        {
            foreach ( NetworkInterface nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces() )
            {
                if ( nic.OperationalStatus == OperationalStatus.Up &&
                     !String.IsNullOrEmpty( nic.GetPhysicalAddress().ToString() ) )
                {
                    byte[] macAddr = nic.GetPhysicalAddress().GetAddressBytes();
                    string retVal = String.Empty;

                    for ( int i = 0; i < macAddr.Length; ++i )
                    {
                        retVal += String.Format( "{0:X2}", macAddr[ i ] );
                        if ( i != macAddr.Length - 1 )
                        {
                            retVal += "-";
                        }
                    }
                    return retVal.ToUpper();
                }
            }
            // With no such interface, the line added is just "MAC:".
            return string.Empty;
        }

    }
}
