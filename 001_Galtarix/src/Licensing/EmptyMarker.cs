using Galtarix.SAL.Client;

namespace Galtarix.Licensing
{
    /// <summary>
    /// Creates the license client behind a connection.
    /// </summary>
    internal static class EmptyMarker
    {
        /// <summary>
        /// The client talks to the given servers, or to the configured ones when the list is null.
        /// </summary>
        internal static ILicenseClient Create(string hostKey, SALicServerInfoArray serverList)
        {
            return new LicenseClient(hostKey, serverList);
        }
    }
}
