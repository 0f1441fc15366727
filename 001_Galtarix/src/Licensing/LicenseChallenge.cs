/*
 * Wraps a ChallengeResponse for one license: it hands out the client challenge, records a license
 * use, and then checks the server's reply against the expected response. When the challenge given
 * at construction is zero, both ResolveChallenge and a successful VerifyResponse return zero;
 * otherwise they pass the server value straight through.
 */
using Galtarix.SAL.Common;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;

namespace Galtarix.Licensing
{
    internal class LicenseChallenge
    {
        private readonly int nLicenseID;          // License ID
        private readonly int clientChallenge;     // Challenge to client
        private readonly ChallengeResponse samChallenge;

        internal LicenseChallenge(int licenseId, int challenge)
        {
            nLicenseID = licenseId;
            clientChallenge = challenge;
            // A zero challenge builds a ChallengeResponse with no argument; any other value is
            // passed on to it.
            samChallenge = (challenge == 0) ? new ChallengeResponse() : new ChallengeResponse(challenge);
        }

        internal int GetClientChallenge()
        {
            return samChallenge.ClientChallenge;
        }

        public int ResolveChallenge(int ps)
        {
            if (clientChallenge == 0)
                return clientChallenge;

            return ps;
        }

        public int VerifyResponse(int ps, long i, long m)
        {
            // A count i of zero or less is recorded as 0, and the use is recorded before
            // ServerResponse is compared.
            samChallenge.UseLicense(nLicenseID, i > 0 ? i : 0, m);

            if (ps != samChallenge.ServerResponse)
            {
                ChallengeResponse.DebugLog(string.Format("Debug Mode - Wrong server response. Configured server response {0}; Actual server response {1}", samChallenge.ServerResponse, ps));
                // On a mismatch, both values are logged first and then this throws, so the method
                // returns nothing.
                throw new SALicClientException(this, SALicErrorCodes.ClientChallenge);
            }

            ChallengeResponse.DebugLog(string.Format("Debug Mode - Correct server response. Configured server response {0}", ps));

            if (clientChallenge == 0)
                return clientChallenge;

            return ps;
        }
    }
}
