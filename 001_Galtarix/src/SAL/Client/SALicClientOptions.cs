using System;

namespace Galtarix.SAL.Client
{
    /// <summary>
    /// Options for controlling the behavior of the SAL license client.
    /// </summary>
    public partial class SALicClientOptions
    {
        /// <summary>
        /// The ID of this application instance, for license failover. This ID should not change upon application restart,
        /// but should be unique for each instance of the application in a cluster
        /// </summary>
        public int InstanceID;

        /// <summary>
        /// The debug name is used only for client ID display purposes.
        /// </summary>
        public string DebugName = "";

        /// <summary>
        /// Stateless clients will not maintain a local connection to the license
        /// server (via a persistent socket) unless required. This is used for
        /// shorter running processes where the opening and the closing of TCP/HTTP
        /// sockets introduces unnecessary overhead and unreliability.
        /// </summary>
        public bool Stateless;

        /// <summary>
        /// Controls when the license client registers itself as a Monitor service,
        /// for shared features. Monitor registration is a Total Agility only feature,
        /// so this controls whether shared features are enabled or not.
        /// </summary>
        public PersistSharedFeaturesMode PersistSharedFeatures = PersistSharedFeaturesMode.OnForTotalAgility;

        /// <summary>
        /// The location of Total Agility services. Setting this enables Monitor registration,
        /// by default. Set <c>PersistSharedFeatures</c> to <c>PersistSharedFeaturesMode.Off</c>
        /// to disable Monitor registration.
        /// </summary>
        public string TotalAgilityUrl;

        /// <summary>
        /// Session ID for the Total Agility host. This is the identity of this particular TA host.
        /// </summary>
        public string TotalAgilitySessionId;

        /// <summary>
        /// Used to bootstrap a TA container with licensing information.
        /// This will prevent licensing validation until the user configures a license server
        /// </summary>
        public bool DelayConnection;

        /// <summary>
        /// Gets or sets the interval at which the client will ping the server, to determine
        /// connection state.
        /// </summary>
        public TimeSpan BackgroundPingerInterval = TimeSpan.FromMinutes(9);

        /// <summary>
        /// Sets ClientInfoVersion to 3, and shared features stay on for Total Agility unless the
        /// caller changes them.
        /// </summary>
        public SALicClientOptions()
        {
            PersistSharedFeatures = PersistSharedFeaturesMode.OnForTotalAgility;
            ClientInfoVersion = 3;
        }
    }
}
