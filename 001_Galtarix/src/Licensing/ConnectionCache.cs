/*
 * Holds one process-wide, thread-safe dictionary from string keys to license sessions, and a
 * static reader-writer lock created with it when the class is first used.
 */
using Galtarix.Licensing.SharedData;


namespace Galtarix.Licensing
{
    /// <summary>
    /// Holds license sessions by key.
    /// </summary>
    internal class ConnectionCache
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, LicenseSession> sessions = new System.Collections.Concurrent.ConcurrentDictionary<string, LicenseSession>();
        private static readonly System.Threading.ReaderWriterLockSlim sessionsLock = new System.Threading.ReaderWriterLockSlim();
    }
}
