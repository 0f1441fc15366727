using System;
using System.ServiceModel;
using Galtarix.Licensing;
using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;

namespace Galtarix.SAL.Client
{
    /// <summary>
    /// This class represents the connection as well as operations on the shared/cluster connection. 
    /// It extends the <see cref="Galtarix.SAL.Client.SALicClientConnection"/> class.   
    /// A shared/cluster connection connects to one of the Secure Announce License Server. The other Secure Announce License Servers are used as a fallback.
    /// </summary>
    public class SALicClientSharedConnection : SALicClientConnection
    {

        readonly string _tenantCode;
        readonly string _deploymentType;


        // Build Host key from clusterid.
        // clusterId naming convention rules: clusterId(hostname) = 15 characters, can't be empty, unique amongst all cluster names in network and need to match License Server target's machine name. 
        private static string BuildHostKey(string clusterId)
        {

            // Only null, empty or a dash is rejected here; length and uniqueness are not checked.
            // The parameter name in the exception is "licClusterId", not "clusterId".
            if ((string.IsNullOrEmpty(clusterId) == true) || (clusterId.Contains("-") == true))
            {
                throw new ArgumentException("Cluster id don't match clusterId(hostname) naming convention rules.", "licClusterId");
            }

            // The cluster id goes through the same name resolution as the local machine, so the
            // local cluster and this host produce the same shared host key.
            return SALicSession.BuildSharedHostKey(getFullyQuailfiedDomainName(clusterId));
        }


        private LicenseSession ProxyHandle
        {
            get
            {
                // Resolved through the connection cache on every access, so callers always get a
                // session that is valid for this tenant, deployment type and host key, rebuilt if
                // needed.
                return ConnectionCache.ValidateOrCreateInstance(_tenantCode, _deploymentType, HostKey);
            }
        }

        /// <summary>
        /// Request shared feature license along with a given number of units from one of the License Servers in a cluster
        /// </summary>
        /// <param name="licenseId">The identifier of the feature license to request</param>
        /// <param name="unitsRequested">The number of units requested for metered licenses</param>
        /// <param name="challenge">A one-shot one-shot challenge that must match from the get and the release
        /// operations, something that couples these two operations</param>
        /// <param name="reserveId">On return, the internal ID for this specific reservation</param>
        /// <param name="reserveUnitsRemaining">On return, the number of units remaining on the report file, minus 
        /// this reservation</param>
        /// <returns> Returns the number of available units requested with a reservation</returns>        
        public long RequestSharedFeatureLicenses( int licenseId, long unitsRequested, ref int challenge, out int reserveId, out long reserveUnitsRemaining)
        {
            using( var kdbLog = new SAKdbLog())
            {                
            kdbLog.LogVariable("licenseId", licenseId );
            kdbLog.LogVariable("unitsRequested", unitsRequested);
            kdbLog.LogVariable("challenge", challenge);

                   
                // The local session path handles the challenge itself and returns the caller's
                // challenge untouched by this class.
                if (LicenseSession.IsLicensingAvailable())
                {
                    //When the licensing core is a remote proxy, we should just send the commands to the remote proxy because the remote proxy will do all of the calculation to handle the challenges
                    return ProxyHandle.CheckOutFloatingLicense(licenseId, unitsRequested, ref challenge, out reserveId, out reserveUnitsRemaining);
                }
                else
                {
                    //We are trying to run into a old remote proxy. Then we need to ensure the old remote proxy is still enforcing the super-protection algorithm.

                    //Only the getter part is used here. It will calculate the challenge corresponding to the remote proxy
                    LicenseChallenge mgr = new LicenseChallenge(licenseId, challenge);
                    // The old service expects the derived client challenge, not the caller's
                    // value, so it is derived from the license id and the incoming challenge.
                    int superprotection = mgr.GetClientChallenge();

                    long result = Client.RequestSharedFeatureLicenses(licenseId, unitsRequested, ref superprotection , out  reserveId, out  reserveUnitsRemaining);
                    // The server's reply is resolved back into the caller's challenge form so that
                    // a later release can be matched to this request.
                    challenge = mgr.ResolveChallenge(superprotection);
                    return result;

                }
            }
        }

        /// <summary>
        /// Model After SALicClientConnection.getFullyQuailfiedDomainName()
        /// </summary>
        /// <param name="clusterId"></param>
        /// <returns></returns>
        internal static string getFullyQuailfiedDomainName(string clusterId)
        {
            string fullQuailfiedDomainName ;   
            
            // Only the local machine name is expanded through DNS; any other cluster id is used as
            // given.
            if(clusterId.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {     
               try
               {
                fullQuailfiedDomainName = System.Net.Dns.GetHostEntry( clusterId ).HostName;  
               }
               catch( Exception )
               {
                // When DNS lookup fails, the short name is used rather than failing, so the host
                // key is still built.
                fullQuailfiedDomainName = clusterId;
               } 
            }
            else
            {
               return clusterId;
            }
            return fullQuailfiedDomainName;
        }

    } // end of class SALicClientSharedConnection

} // end of namespace Galtarix.SAL.Client
