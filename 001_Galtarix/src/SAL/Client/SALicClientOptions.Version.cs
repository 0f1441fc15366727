namespace Galtarix.SAL.Client
{
    public partial class SALicClientOptions
    {
        /// <summary>
        /// Version of the license information the client asks the server for; from 3 on the
        /// extended information with expirable volumes, reserves and terms.
        /// </summary>
        public int ClientInfoVersion;
    }
}
