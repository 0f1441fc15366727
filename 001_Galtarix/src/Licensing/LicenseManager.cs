/*
 * Decides when the named-user license must be checked again with the license server, using a
 * per-user protected cache file and a grace-period start time kept in the machine-wide registry.
 * StartLicenseRefresh reads the cache and works out the days to the nearest system expiration and
 * the grace-period state. It then returns null when the cache is recent enough, runs the check
 * synchronously with retries forced on, or starts a task on a new client. Completion callbacks sit
 * in one multicast delegate that is updated without locks. The options passed to SetOptions drive
 * every period and license-ID test, so set them before the other calls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Galtarix.SAL.Common;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;

using Microsoft.Win32;

namespace Galtarix.Licensing
{
    internal partial class LicenseManager
    {
        /// <summary>
        /// Holds the defaults until SetOptions replaces the whole object; the periods, the
        /// grace-period license IDs and the registry value name all come from here.
        /// </summary>
        private Galtarix.SAL.Client.PPDFClientOptions _ppdfOptions = new Galtarix.SAL.Client.PPDFClientOptions();

        /// <summary>
        /// Cache file read by the static getters and by StartLicenseRefresh; it lives in the
        /// current user's profile folder, so each Windows user has a separate cache.
        /// </summary>
        private static string _flistFilePathAndName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".Kofaxk11");
        internal static TimeSpan DefaultConnectionGracePeriod = new TimeSpan(30, 0, 0, 0); // days spanned
        internal static TimeSpan DefaultConnectionCachePeriod = new TimeSpan(14, 0, 0, 0); // days spanned
        internal static TimeSpan DefaultRegistrationCachePeriod = new TimeSpan(30, 0, 0, 0); // days spanned
        /// <summary>
        /// PPDFClientOptions starts with a reference to this same set object, so adding an ID
        /// through any options object changes this default too.
        /// </summary>
        internal static HashSet<int> DefaultGracePeriodLicenceIds = new HashSet<int> { 4000, 4001 };
        /// <summary>
        /// MaxRetries value that RetryScope sets on a connection while a synchronous check runs.
        /// </summary>
        private static int _paralellTaskMaxRetries = 30;
        /// <summary>
        /// Subkey under HKEY_LOCAL_MACHINE, so the stored grace-period value is shared by all users
        /// of the machine, unlike the cache file.
        /// </summary>
        private static string _registryPath = @"SOFTWARE\Galtarix\k11\Grace Period";
        internal static string GracePeriodRegistryKey = "time";
        /// <summary>
        /// Entropy given to both Protect and Unprotect for the registry value; the two must match
        /// or Unprotect fails.
        /// </summary>
        private static readonly byte[] _dataProtectionAdditionalEntropy = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };
        /// <summary>
        /// Set by GetGracePeriodDaysLeft and StartLicenseRefresh and read by FindLocalLicenseInfo,
        /// so a lookup uses the ID from the most recent of those calls.
        /// </summary>
        private int _nLicenseID;
        internal int ScratchValue;

        /// <summary>
        /// Multicast delegate of completion callbacks; it is changed only through the
        /// CompareExchange loops below.
        /// </summary>
        private Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> LicenceSuccessfullyChecked;

        public LicenseManager()
        {
        }

        internal void SetOptions(Galtarix.SAL.Client.PPDFClientOptions options)
        {
            _ppdfOptions = options;
        }

        /// <summary>
        /// Returns a code or a count: -3 when the ID is not in the grace-period set, -2 on first
        /// entry after recording now as the start, -1 when the stored start is DateTime.MaxValue,
        /// and otherwise the whole days left, floored at 0. It also stores the ID in _nLicenseID.
        /// </summary>
        public int GetGracePeriodDaysLeft(int nLicenseID)
        {
            _nLicenseID = nLicenseID;

            // not needed to be in the grace period
            if (!_ppdfOptions.NamedUsersGracePeriodLicencesIds.Contains(nLicenseID))
            {
                return -3;
            }

            DateTime gracePeriodCreatedDate = GetGracePeriodStartDate();

            if (gracePeriodCreatedDate == DateTime.MinValue) // not been in the grace period
            {
                SetGracePeriodStartDate(DateTime.Now);
                return -2;
            }
            else if (gracePeriodCreatedDate == DateTime.MaxValue) // see SetGracePeriodStartDate
            {
                return -1;
            }

            // TimeSpan.Days truncates, so partial days don't count as elapsed; for example, a
            // 30-day period started 12 days and 5 hours ago gives 30 - 12 = 18.
            int daysRemained = _ppdfOptions.NamedUsersConnectionGracePeriod.Days - (DateTime.Now - gracePeriodCreatedDate).Days;

            if (daysRemained <= 0)
                return 0;

            return daysRemained;
        }

        /// <summary>
        /// Returns null when the list has no matching ID; it throws NoServerCacheData when the file
        /// is missing, unreadable or has no list.
        /// </summary>
        public static SALicClientInfo GetLocalLicenseInfo(int licenseId)
        {
            NamedUserLocalLicenseFile flist = NamedUserLocalLicenseFile.ReadFlistFile(_flistFilePathAndName);
            if (flist != null && flist.LocalSALClientInfoList != null)
            {
                return flist.LocalSALClientInfoList.Find(delegate(SALicClientInfo info)
                {
                    return info.ID == licenseId;
                });
            }
            throw new SALicClientException(SALicErrorCodes.NoServerCacheData, new Exception("No cached license data"));
        }

        public static DateTime GetServerDate()
        {
            NamedUserLocalLicenseFile flist = NamedUserLocalLicenseFile.ReadFlistFile(_flistFilePathAndName);
            // A ServerDate of DateTime.MinValue, the value when it was never set, counts as no
            // cached data.
            if (flist != null && flist.ServerDate != DateTime.MinValue)
            {
                return flist.ServerDate;
            }
            throw new SALicClientException(SALicErrorCodes.NoServerCacheData, new Exception("No cached license data"));
        }

        public static string GetDisplaySerialNumber()
        {
            NamedUserLocalLicenseFile flist = NamedUserLocalLicenseFile.ReadFlistFile(_flistFilePathAndName);
            if (flist != null && flist.DisplaySerialNumber != null)
            {
                return flist.DisplaySerialNumber;
            }
            throw new SALicClientException(SALicErrorCodes.NoServerCacheData, new Exception("No cached license data"));
        }

        /// <summary>
        /// Lock-free add: combine with a snapshot and publish only if the field still holds that
        /// snapshot; otherwise retry from the value another thread stored, so concurrent adds and
        /// removes are not lost.
        /// </summary>
        public void AddBackgroundCallback(Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> callback)
        {
            Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> current = LicenceSuccessfullyChecked;
            while (true)
            {
                Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> combined =
                    (Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments>)Delegate.Combine(current, callback);
                Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> seen =
                    Interlocked.CompareExchange(ref LicenceSuccessfullyChecked, combined, current);
                if (seen == current)
                    break;
                current = seen;
            }
        }

        /// <summary>
        /// Same loop using Delegate.Remove; removing a callback that isn't present leaves the list
        /// unchanged, and removing the last one sets the field to null.
        /// </summary>
        public void RemoveBackgroundCallback(Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> callback)
        {
            Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> current = LicenceSuccessfullyChecked;
            while (true)
            {
                Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> reduced =
                    (Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments>)Delegate.Remove(current, callback);
                Action<bool, string, Galtarix.SAL.Client.BackgroundCallbackArguments> seen =
                    Interlocked.CompareExchange(ref LicenceSuccessfullyChecked, reduced, current);
                if (seen == current)
                    break;
                current = seen;
            }
        }

        /// <summary>
        /// Returns null when no background work was started, either because the cache was fresh or
        /// because the check already ran synchronously; otherwise it returns the running Task, so
        /// callers must test for null before waiting.
        /// </summary>
        public Task StartLicenseRefresh(LicenseClient conn, int nLicenseID)
        {
            NamedUserLocalLicenseFile flist = NamedUserLocalLicenseFile.ReadFlistFile(_flistFilePathAndName);

            TimeSpan daysToSystemExpirationSpan = getDaysToSystemExpiration(flist);

            // Uses the shorter of the configured cache period and the days to expiration; for
            // example, a 14-day cache with expiry in 5 days gives 5 days, and an expired license
            // gives a negative span that never beats the age of the last success.
            TimeSpan cachePeriod = daysToSystemExpirationSpan < _ppdfOptions.NamedUsersConnectionCachePeriod ? daysToSystemExpirationSpan : _ppdfOptions.NamedUsersConnectionCachePeriod;

            _nLicenseID = nLicenseID;
            // The start date is read before GetGracePeriodDaysLeft, which may record a start on
            // first entry; that first entry is therefore detected through state -2, not through
            // this date.
            DateTime gracePeriodCreatedDate = GetGracePeriodStartDate();
            int gracePeriodState = GetGracePeriodDaysLeft(_nLicenseID);
            // Counts as grace period when this call just began it (-2), or when the state is not
            // negative and the start lies within the configured grace period; states -3 and -1
            // never count.
            bool isGracePeriod = gracePeriodState == -2 || (gracePeriodState >= 0 && gracePeriodCreatedDate > DateTime.Now - _ppdfOptions.NamedUsersConnectionGracePeriod);

            DateTime lastSuccess = DateTime.MinValue;

            // The cached entry is matched on the license ID and on the WSID derived from the
            // connection's host key.
            NamedUserLocalLicenseInfo info = FindLocalLicenseInfo(flist, new Galtarix.SAL.Common.SALicSession(conn.GetHostKey()).WSID);
            if (info != null)
            {
                lastSuccess = info.LastSuccessfulRequest;
                // Inside the expiration warning window the fresh-cache shortcut is skipped, so the
                // server is asked on every call.
                if (!IsGracePeriodUnlimited(daysToSystemExpirationSpan.Days, flist))
                {
                    // The last request was successful, recently and there is no expiration in the near future
                    if (cachePeriod > DateTime.Now - lastSuccess)
                    {
                        return null;
                    }
                }
            }

            // Days below zero means the nearest expiration passed at least one whole day ago; with
            // no cached expiration the span runs to DateTime.MaxValue and stays positive.
            bool systemLicenseExpired = daysToSystemExpirationSpan.Days < 0;

            // Checks synchronously when the license has expired, or when outside the grace period
            // the last success is older than the registration cache period; with no cached entry,
            // lastSuccess stays DateTime.MinValue and counts as older.
            if (systemLicenseExpired || (!isGracePeriod && lastSuccess < DateTime.Now - _ppdfOptions.NamedUsersRegistrationCachePeriod))
            {
                // The scope restores the caller's Retry and MaxRetries on dispose, even if the
                // check throws.
                using (new RetryScope(conn))
                {
                    do_CheckLicense(conn, systemLicenseExpired, isGracePeriod, gracePeriodState, lastSuccess);
                }
                return null;
            }

            // Otherwise the check runs in a task started by Task.Factory.StartNew, on a new client
            // built from the same host key and initialized with the current options; the task owns
            // and disposes that client and does not use the caller's conn.
            return Task.Factory.StartNew(() =>
            {
                using (LicenseClient conn2 = new LicenseClient(conn.GetHostKey(), (SALicServerInfoArray)null))
                {
                    conn2.Init(_ppdfOptions);
                    do_CheckLicense(conn2, systemLicenseExpired, isGracePeriod, gracePeriodState, lastSuccess);
                }
            });
        }

        /// <summary>
        /// True only when the option is on, a cache file exists, and the days to expiration are
        /// within the warning days cached for license 18, or for license 0 when 18 has none; zero
        /// or missing warning days give false. For example, 10 warning days with 7 days left gives
        /// true, and with 11 days left gives false.
        /// </summary>
        private bool IsGracePeriodUnlimited(int daysToSystemExpiration, NamedUserLocalLicenseFile flist)
        {
            bool ret = false;
            if (_ppdfOptions.UseWarningDaysForConnectionCachePeriod && flist != null)
            {
                int expireDaysBeforeNotify = 0;
                if (flist.ExpireWarningDays.ContainsKey(18))
                {
                    expireDaysBeforeNotify = flist.ExpireWarningDays[18];
                }
                else if (flist.ExpireWarningDays.ContainsKey(0))
                {
                    expireDaysBeforeNotify = flist.ExpireWarningDays[0];
                }
                ret = (expireDaysBeforeNotify > 0 && daysToSystemExpiration <= expireDaysBeforeNotify);
            }

            return ret;
        }


        /// <summary>
        /// Takes the earlier Expires of the cached entries with ID 18 and ID 0 and returns the
        /// whole days until then, with no hours. For example, an expiry in 3 days 20 hours gives 3
        /// days, and one 10 hours ago gives 0, not a negative span. With neither entry or no file,
        /// the span runs to DateTime.MaxValue.
        /// </summary>
        internal virtual TimeSpan getDaysToSystemExpiration(NamedUserLocalLicenseFile flist)
        {
            // Actually we need days to the nearest expiration date and the date of services expiration
            DateTime earliestLicenseExpirationDate = DateTime.MaxValue;
            if (flist != null && flist.LocalSALClientInfoList != null)
            {
                SALicClientInfo saLicClientInfo = flist.LocalSALClientInfoList.Find(delegate(SALicClientInfo clientInfo)
                {
                    return clientInfo.ID == 18;
                });
                SALicClientInfo serverLicClientInfo = flist.LocalSALClientInfoList.Find(delegate(SALicClientInfo clientInfo)
                {
                    return clientInfo.ID == 0;
                });

                if (saLicClientInfo != null)
                {
                    earliestLicenseExpirationDate = saLicClientInfo.Expires;
                }
                if (serverLicClientInfo != null && serverLicClientInfo.Expires < earliestLicenseExpirationDate)
                {
                    earliestLicenseExpirationDate = serverLicClientInfo.Expires;
                }
            }

            return new TimeSpan((earliestLicenseExpirationDate - DateTime.Now).Days, 0, 0, 0);
        }

        /// <summary>
        /// Asks the server once for each distinct license ID in the list; an ID whose call throws
        /// is left out of the result rather than failing the whole lookup.
        /// </summary>
        private Dictionary<int, int> GetWarningDaysFromServices(LicenseClient conn, List<SALicClientInfo> licenseInfos)
        {
            Dictionary<int, int> ret = new Dictionary<int, int>();

            licenseInfos.ForEach(delegate(SALicClientInfo lic)
            {
                if (!ret.ContainsKey(lic.ID))
                {
                    try
                    {
                        int warningDays = conn.GetExpireWarningDays(lic.ID);
                        ret.Add(lic.ID, warningDays);
                    }
                    catch
                    {
                        //Ignore any SALicServer exception
                    }
                }
            });

            return ret;
        }

        /// <summary>
        /// Matches on _nLicenseID, so that field must be set first, as StartLicenseRefresh does; a
        /// null file gives null.
        /// </summary>
        private NamedUserLocalLicenseInfo FindLocalLicenseInfo(NamedUserLocalLicenseFile flist, string wsid)
        {
            return flist == null
                ? null
                : flist.FindLicense(_nLicenseID, wsid);
        }

        private void SuccessfulRequestNotification(LicenseClient conn, bool systemLicenseExpired)
        {
            SuccessfulRequestNotification(conn, systemLicenseExpired, null);
        }

        /// <summary>
        /// Writes under HKEY_LOCAL_MACHINE in the given registry view. A positive value is stored
        /// as its decimal text, protected for the local machine and base64-encoded. Zero or a
        /// negative value is stored as an empty string, which GetRegistryPathKeyValue reads back as
        /// 0.
        /// </summary>
        private void SetRegistryPathKeyValue(RegistryView regview, long value)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regview))
            {
                using (RegistryKey key = baseKey.CreateSubKey(_registryPath))
                {
                    string valueToWrite = @"";
                    if (value > 0)
                        valueToWrite = Convert.ToBase64String(ProtectedData.Protect(new ASCIIEncoding().GetBytes(value.ToString()),
                                                                                    _dataProtectionAdditionalEntropy,
                                                                                    DataProtectionScope.LocalMachine));
                    key.SetValue(_ppdfOptions.NamedUsersGracePeriodRegistryKey, valueToWrite);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the subkey or the value is missing, or when the value is empty or "0".
        /// Otherwise it reverses the write: base64 decode, machine-scope Unprotect with the same
        /// entropy, then parse as Int64. Corrupt data throws instead of returning 0.
        /// </summary>
        private long GetRegistryPathKeyValue(RegistryView regview)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, regview))
            {
                using (RegistryKey key = baseKey.OpenSubKey(_registryPath))
                {
                    if (key == null)
                        return 0;

                    string stringValue = (string)key.GetValue(_ppdfOptions.NamedUsersGracePeriodRegistryKey, @"0");

                    if (stringValue == @"0" || string.IsNullOrEmpty(stringValue))
                        return 0;

                    byte[] bytes = ProtectedData.Unprotect(Convert.FromBase64String(stringValue),
                                                                 _dataProtectionAdditionalEntropy,
                                                                 DataProtectionScope.LocalMachine);
                    return Int64.Parse(new ASCIIEncoding().GetString(bytes));
                }
            }
        }

        /// <summary>
        /// File.Delete does nothing when the file is already gone; afterwards the reads return null
        /// and the static getters throw NoServerCacheData.
        /// </summary>
        internal static void DeleteLocalCache()
        {
            File.Delete(_flistFilePathAndName);
        }

        /// <summary>
        /// For the life of the scope, forces Retry on and MaxRetries to the shared limit after
        /// saving the old values; Dispose restores them once. A null connection makes both steps do
        /// nothing.
        /// </summary>
        internal class RetryScope : IDisposable
        {
            ILicenseClient _conn = null;

            bool isDisposed = false;
            bool savedRetry;
            int? savedMaxRetries = null;
            internal RetryScope(ILicenseClient conn)
            {
                if (conn != null)
                {
                    _conn = conn;
                    savedRetry = conn.Retry;
                    savedMaxRetries = conn.MaxRetries;
                    _conn.Retry = true;
                    _conn.MaxRetries = LicenseManager._paralellTaskMaxRetries;
                }
            }

            protected virtual void Dispose(bool disposing)
            {
                if (!this.isDisposed)
                {
                    if (disposing)
                    {
                        // Dispose managed resources.
                        if (_conn != null && savedMaxRetries != null)
                        {
                            _conn.Retry = savedRetry;
                            _conn.MaxRetries = savedMaxRetries.Value;
                        }
                    }

                    // Marks the scope as disposed, so a second Dispose leaves the connection
                    // alone.
                    isDisposed = true;
                }
            }

            #region IDisposable Members

            public void Dispose()
            {
                // Dispose of the managed and unmanaged resources.
                Dispose(true);

                // Tell the garbage collector that the object doesn't require any
                // cleanup when collected since Dispose was called explicitly.
                GC.SuppressFinalize(this);
            }
            #endregion
        }
    }
}
