/*
 * Static entry points of the license client. The obsolete GetServerInfo overloads fill the
 * caller's out parameters by forwarding to a fuller overload with default arguments. The client
 * API methods open short-lived stateless connections and turn any failure into a client exception
 * through CreateLicClientException. Volume usage with rollover first looks up a recorded
 * transaction for the given ID and only calls the server when none is found. It then records the
 * outcome and updates the caller's challenge.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;
using System.Security.Principal;
using System.Web;
using Galtarix.Licensing;
using Galtarix.SAL.Client.Constants;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;

namespace Galtarix.SAL.Client
{
    /// <summary>
    /// The entry point to the License Client API.
    /// Note that this type should not be explicitly instantiated.  Instead, the static methods should be called directly.
    /// </summary>
    public partial class SALicClientProxy {
        /// <summary>
        /// Returns the info about the license server.
        /// </summary>
        [Obsolete("This method is obsolete and should only be used by clients that do not support term licenses.", true)]
        public static void GetServerInfo(out ServerData<DateTime> serverDate, out ServerData<int> version,
                                         out ServerData<bool> isEvaluationMode,
                                         out ServerData<int> serialNumber, out ServerData<string> displaySerialNumber,
                                         out ServerData<string> realDisplaySerialNumber,
                                         out ServerData<string> machineId, out ServerData<string> productCode,
                                         out ServerData<int> activationChecksum, out ServerData<List<SALicClientInfo>> licensesInfos,
                                         out ServerData<Dictionary<int, string>> licenseNames, out Exception backgroundException,
                                         out ServerData<string> expireSoonWarning, out ServerData<int> lastUnlockCode, out ServerData<List<string>> hosts)
        {
            // Forwards with checkServerAvailability set to true; the attribute's error flag makes
            // every call to this overload a compile error.
            GetServerInfo(out serverDate, out version, out isEvaluationMode, out serialNumber, out displaySerialNumber,
                            out realDisplaySerialNumber, out machineId, out productCode, out activationChecksum,
                            out licensesInfos, out licenseNames, out backgroundException, out expireSoonWarning,
                            out lastUnlockCode, out hosts, true);
        }

        /// <summary>
        /// Returns the info about the license server.
        /// </summary>
        [Obsolete("This method is obsolete and should only be used by clients that do not support term licenses.", true)]
        public static void GetServerInfo(out ServerData<DateTime> serverDate, out ServerData<int> version,
                                         out ServerData<bool> isEvaluationMode,
                                         out ServerData<int> serialNumber, out ServerData<string> displaySerialNumber,
                                         out ServerData<string> realDisplaySerialNumber,
                                         out ServerData<string> machineId, out ServerData<string> productCode,
                                         out ServerData<int> activationChecksum, out ServerData<List<SALicClientInfo>> licensesInfos,
                                         out ServerData<Dictionary<int, string>> licenseNames, out Exception backgroundException,
                                         out ServerData<string> expireSoonWarning, out ServerData<int> lastUnlockCode, out ServerData<List<string>> hosts, bool checkServerAvailability)
        {
            // Receives an activation code version that this overload's signature does not expose,
            // and the value is discarded after the call.
            ServerData<string> fakeActivationCodeVersion;
            // Requests client info version two, the level these overloads are limited to.
            GetServerInfo(out serverDate, out version, out isEvaluationMode, out serialNumber,
                          out displaySerialNumber, out realDisplaySerialNumber, out machineId, out productCode,
                          out activationChecksum, out licensesInfos, out licenseNames, out backgroundException,
                          out expireSoonWarning, out lastUnlockCode, out hosts, out fakeActivationCodeVersion,
                          checkServerAvailability, (int)ClientInfoVersion.VersionTwo);
        }

        /// <summary>
        /// Returns the info about the license server.
        /// </summary>
        [Obsolete("This method is obsolete and should only be used by clients that do not support term licenses.", true)]
        public static void GetServerInfo(out ServerData<DateTime> serverDate, out ServerData<int> version,
            out ServerData<bool> isEvaluationMode,
            out ServerData<int> serialNumber, out ServerData<string> displaySerialNumber,
            out ServerData<string> realDisplaySerialNumber,
            out ServerData<string> machineId, out ServerData<string> productCode,
            out ServerData<int> activationChecksum, out ServerData<List<SALicClientInfo>> licensesInfos,
            out ServerData<Dictionary<int, string>> licenseNames, out Exception backgroundException,
            out ServerData<string> expireSoonWarning, out ServerData<int> lastUnlockCode, out ServerData<List<string>> hosts,
            out ServerData<string> activationCodeVersion, bool checkServerAvailability)
        {
            // Same forwarding as the overloads above, except that the activation code version is
            // passed through to the caller.
            GetServerInfo(out serverDate, out version, out isEvaluationMode, out serialNumber, out displaySerialNumber,
                          out realDisplaySerialNumber, out machineId, out productCode, out activationChecksum, 
                          out licensesInfos, out licenseNames, out backgroundException, out expireSoonWarning,
                          out lastUnlockCode, out hosts, out activationCodeVersion, checkServerAvailability,
                          (int)ClientInfoVersion.VersionTwo);
        }

        #region Client API

        /// <summary>
        /// Set the name of a license.
        /// </summary>
        public static void SetLicenseName(int id, string name)
        {
            try
            {
                // The connection is disposed when the call ends, even when SetLicenseName throws,
                // and the exception then reaches the catch below.
                using (var conn = CreateConnection(ClientInfoVersion.VersionThree))
                {
                    conn.SetLicenseName(id, name);
                }
            }
            catch (Exception exception)
            {
                // Every exception, including one raised while creating or disposing the
                // connection, is converted by CreateLicClientException with no source object.
                throw SALicClientException.CreateLicClientException(null, exception);
            }
        }

        /// <summary>
        /// Pings the license server for the given server key.
        /// </summary>
        public static void Ping(string host, string debugName, long licServerKey)
        {
            try
            {
                // A key of -1 is treated as no server key: nothing is sent and no error is raised.
                if (licServerKey != -1L)
                {
                    GetLicenseConnectionsDataAcess(host, debugName).Ping(ref licServerKey);
                }
            }
            catch (Exception exception)
            {
                throw SALicClientException.CreateLicClientException(null, exception);
            }
        }

        #endregion

        #region Private class static methods

        /// <summary>
        /// Combines a stored volume transaction with a challenge-response exchange. Because ref and
        /// out values are written before the method returns, callers see updated licServerKey,
        /// challenge and rollover data even on the early-return path.
        /// </summary>
        public static long UseVolumeLicenseWithRollover(string host, string debugName, int licenseId, long units, out int rolloverId, out long rolloverRemaining, ref int challenge, ref long licServerKey, long transactionId, ref string cachedVolumeData)
        {
            try
            {
                long? result;

                // When the data access layer already has a result for transactionId, it is
                // returned without contacting the server, and the rollover outs and challenge come
                // from the stored transaction.
                GetLicenseConnectionsDataAcess(host, debugName).FetchVolumeTransaction(ref licServerKey, transactionId, out result, ref challenge, out rolloverId, out rolloverRemaining);

                if (result != null)
                    return (long)result;

                // Connects to the shared host key rather than to the host argument, which is only
                // used for the transaction data access.
                using (ILicenseClient conn = CreateConnection(BuildSharedHostKey(), debugName, ClientInfoVersion.VersionThree))
                {
                    // The challenge object is seeded from the license ID and the caller's
                    // challenge. Its client challenge travels to the server in the ref argument
                    // named licServerVersion, and the server's reply replaces that value.
                    var volumeData = new LicenseChallenge(licenseId, challenge);
                    int licServerVersion = volumeData.GetClientChallenge();
                    long currentUsage = conn.UseVolumeLicenseWithRollover(licenseId, units, out rolloverId,
                        out rolloverRemaining, ref licServerVersion, true);

                    // The transaction is stored before VerifyResponse runs, so it stays recorded
                    // even if verification then throws.
                    GetLicenseConnectionsDataAcess(host, debugName).CreateVolumeTransaction(licServerKey, transactionId, currentUsage,
                        licServerVersion, rolloverId, rolloverRemaining);

                    // The caller's challenge is replaced with the value VerifyResponse derives
                    // from the server's reply, the requested units and the returned usage.
                    challenge = volumeData.VerifyResponse(licServerVersion, units, currentUsage);
                    return currentUsage;
                }
            }
            catch (Exception exception)
            {
                throw SALicClientException.CreateLicClientException(null, exception);
            }
        }

        /// <summary>
        /// Only LicenseClient instances are looked up. For those, a connection that HostKeyResolver
        /// returns for the same host key replaces the argument; any other ILicenseClient, or a key
        /// with no entry, returns the argument unchanged.
        /// </summary>
        private static ILicenseClient GetCachedConnection(ILicenseClient conn)
        {
            var connection = conn as LicenseClient;

            if (connection != null)
            {
                var cachedConnection = HostKeyResolver.TryGetValue(connection.GetHostKey());

                if (cachedConnection != null)
                    return cachedConnection;
            }

            return conn;
        }

        private static ILicenseClient CreateConnection(ClientInfoVersion clientInfoVersion = ClientInfoVersion.VersionThree)
        {
            // Uses the shared host key and a fixed debug name, so every default connection targets
            // the same host.
            return CreateConnection(BuildSharedHostKey(), StringDecoder.Decode("ᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝᒹᓛᓘᓡᓢ"), clientInfoVersion);
        }

        private static ILicenseClient CreateConnection(string hostKey, string debugName, ClientInfoVersion clientInfoVersion = ClientInfoVersion.VersionThree)
        {
            // The connection is created for the given host key and initialized as stateless with
            // the caller's debug name and client info version before it is returned, so callers
            // never see an uninitialized connection.
            ILicenseClient conn = EmptyMarker.Create(hostKey, null);
            conn.Init(new SALicClientOptions {DebugName = debugName, Stateless = true, ClientInfoVersion = clientInfoVersion});

            return conn;
        }

        #endregion
    }
}
