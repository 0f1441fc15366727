/*
 * Checks the Reporting feature license through a license client wrapper, which Initialize must set
 * and initialize before any check. Each IsLicenseOk call runs three checks under a lock: a
 * background-exception check, an expiry-warning check and the feature check. Any exception from
 * them means there is no license. A flag sends only the first failure in a row of consecutive
 * failures to the extended logger, until a successful check resets it.
 */
using System;
using Galtarix.Reporting.Common.Logging;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;

namespace Galtarix.Reporting.ETLAgent.Core.Licensing
{
    internal class ReportingLicenseProvider: ILicenseProvider, IDisposable
    {
        protected const SALicenseIds LicenseID = SALicenseIds.GaltarixReporting;
        /// <summary>
        /// Event ids that go to the logger with the license-error and expiry-warning entries.
        /// </summary>
        private const int TcmReportingLicenseError = 1;
        private const int TcmReportingLicenseExpiresSoonWarning = 2;
        /// <summary>
        /// Lock object that serializes license checks, so concurrent IsLicenseOk calls never use
        /// the client at the same time.
        /// </summary>
        private readonly object _schlussel = new Object();
        private readonly ILogger _logger = LogRegistry.LoggerInstance;
        private readonly ILogger _loggerEx = LogRegistry.LoggerInstanceEx;
        private ISALicClientSimpleWrapper _licClientWrapper;
        /// <summary>
        /// True once a failed check has been logged. It sends repeated failures to the plain
        /// logger, so the extended log gets one entry per run of failures.
        /// </summary>
        private bool _invalidLicenseLogged = false;

        #region Public methods

        /// <summary>
        /// Takes the wrapper as a parameter, so any ISALicClientSimpleWrapper can be supplied. Init
        /// is called with a debug name before the wrapper is used.
        /// </summary>
        public void Initialize(ISALicClientSimpleWrapper licClientWrapper)
        {
            _logger.DebugEntry(GetType(), "Initialize");

            SALicClientOptions opts = new SALicClientOptions()
                                          {
                                              DebugName = "Galtarix Reporting"
                                          };

            _logger.LogDebug(GetType(), "create SALicClientSimple");
            _licClientWrapper = licClientWrapper;

            _logger.LogDebug(GetType(), "call SALicClientSimple.Init");
            _licClientWrapper.Init(opts);
            _logger.DebugExit(GetType(), "Initialize");
        }

        public void Initialize()
        {
            Initialize((ISALicClientSimpleWrapper)new SALicClientSimpleWrapper());
        }

        public bool IsLicenseOk()
        {
            bool licensesAreOK = false;
            lock (_schlussel)
            {
                licensesAreOK = HasLicenses();
            }
            return licensesAreOK;
        }

        public void Dispose()
        {
            // The wrapper is null if Initialize never ran.
            if (_licClientWrapper != null)
                _licClientWrapper.Dispose();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Virtual so a subclass can replace the call. The base version forwards to the client, and
        /// an exception from it makes HasLicenses fail.
        /// </summary>
        protected virtual void CheckForBackgroundException()
        {
            _logger.LogDebug(this.GetType(), "call SALicClientSimple.CheckForBackgroundException");
            _licClientWrapper.CheckForBackgroundException();
        }

        protected virtual void CheckExpirationWarning()
        {
            _logger.LogDebug(this.GetType(), "call SALicClientSimple.GetExpireSoonWarning");
            string expireSoonWarning = _licClientWrapper.GetExpireSoonWarning();
            // A null or empty warning means nothing is logged.
            if (!String.IsNullOrEmpty(expireSoonWarning))
            {
                _loggerEx.LogWarning(this.GetType(), "Galtarix Reporting license expires soon." + expireSoonWarning,
                                   TcmReportingLicenseExpiresSoonWarning);
            }
        }

        private bool HasLicenses()
        {
            _logger.DebugEntry(this.GetType(), "HasLicenses");
            bool success = false;

            try
            {
                CheckForBackgroundException();
                CheckExpirationWarning();

                _logger.LogDebug(this.GetType(), "call SALicClientSimple.CheckFeatureLicense");
                _licClientWrapper.CheckFeatureLicense((int)LicenseID);

                success = true;

                // Exceptions are thrown from lower levels -> we can reach this
                // point only if license is available.

                _invalidLicenseLogged = false;
            }
            catch (Exception ex)
            {
                (_invalidLicenseLogged ? _logger : _loggerEx).LogError(this.GetType(), "License check error:", ex, TcmReportingLicenseError);
                // For example, the sequence fail, fail, pass, fail logs to the extended logger,
                // then the plain logger, then nothing as the pass resets the flag, then the
                // extended logger again.
                _invalidLicenseLogged = true;
            }

            _logger.DebugExit(this.GetType(), "HasLicenses");
            return success;
        }

        #endregion


    }
}
