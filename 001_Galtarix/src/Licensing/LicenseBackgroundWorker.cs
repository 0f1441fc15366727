/*
 * Provides one lazily created, process-wide background worker for the license client, with a
 * two-minute interval passed to the base worker. HandleException discards every exception given to
 * it, and the worker thread gets a fixed name.
 */
using System;
using Galtarix.SAL.Client;
using Galtarix.SAL.Common;

namespace Galtarix.Licensing
{
    /// <summary>
    /// Shared background worker of the license client, running every two minutes.
    /// </summary>
    internal class LicenseBackgroundWorker : SABackgroundWorker
    {
        /// <summary>
        /// Lazy&lt;T&gt; with its default mode is thread-safe, so concurrent first calls to
        /// GetInstance still build only one worker.
        /// </summary>
        private static volatile Lazy<LicenseBackgroundWorker> instance = new Lazy<LicenseBackgroundWorker>(() => new LicenseBackgroundWorker());

        private LicenseBackgroundWorker() : base(TimeSpan.FromMinutes(2d))
        {
        }

        public static LicenseBackgroundWorker GetInstance()
        {
            return instance.Value;
        }

        protected override void HandleException(Exception exception)
        {
        }

        protected override string GetBackgroundThreadName()
        {
            return StringDecoder.Decode("ᒵᓒᓌᓎᓗᓜᓎᒉᒫᓊᓌᓔᓐᓛᓘᓞᓗᓍᒉᒱᓘᓜᓝᒉᒬᓕᓎᓊᓗᓞᓙ");
        }
    }
}
