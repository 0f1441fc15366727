using System;
using System.Linq;
using Galtarix.SAL.Client;
using Galtarix.SAL.Common;
using Microsoft.Win32;

namespace Galtarix.Licensing
{
    internal partial class LicenseManager
    {
        /// <summary>
        /// Start of the grace period from the registry (64-bit view first), DateTime.MinValue when
        /// none has started.
        /// </summary>
        internal DateTime GetGracePeriodStartDate()
        {
            long ticks = GetRegistryPathKeyValue(RegistryView.Registry64);
            if (ticks == 0)
                ticks = GetRegistryPathKeyValue(RegistryView.Registry32);

            return ticks == 0 ? DateTime.MinValue : new DateTime(ticks);
        }

        /// <summary>
        /// Stores the start of the grace period; DateTime.MinValue clears it.
        /// </summary>
        internal void SetGracePeriodStartDate(DateTime startDate)
        {
            SetRegistryPathKeyValue(RegistryView.Registry64, startDate == DateTime.MinValue ? 0 : startDate.Ticks);
        }

        /// <summary>
        /// Requests the named-user license from the server. A refusal is reported to the callbacks
        /// and thrown; a grant refreshes the local cache and is reported.
        /// </summary>
        private void do_CheckLicense(LicenseClient conn, bool systemLicenseExpired, bool isGracePeriod, int gracePeriodState, DateTime lastSuccess)
        {
            using (SAKdbLog log = new SAKdbLog())
            {
                log.Log(string.Format("License {0}: system expired {1}, grace period {2} ({3}), last success {4}",
                    _nLicenseID, systemLicenseExpired, isGracePeriod, gracePeriodState, lastSuccess));
                int challenge = ScratchValue;
                try
                {
                    conn.RequestFeatureLicense(_nLicenseID, ref challenge);
                }
                catch (Exception ex)
                {
                    Notify(false, ex.Message, null);
                    throw;
                }
                SuccessfulRequestNotification(conn, systemLicenseExpired);
            }
        }

        /// <summary>
        /// Records a granted request: the server's license data and this user's success time go
        /// to the cache file, then the callbacks get the data and the expire-soon warning.
        /// </summary>
        private void SuccessfulRequestNotification(LicenseClient conn, bool systemLicenseExpired, BackgroundCallbackArguments args)
        {
            if (args == null)
            {
                var licenseInfos = Enumerable.Range(0, conn.GetLicenseCount()).Select(conn.GetLicenseInfoFromIndex).ToList();
                args = new BackgroundCallbackArguments
                {
                    LicenseInfos = licenseInfos,
                    SerialNumber = conn.GetDisplayProductSerialNumber(),
                    ServerDate = conn.GetServerDate(),
                    ExpireSoonWarning = conn.GetExpireSoonWarning(),
                    ExpireWarningDays = GetWarningDaysFromServices(conn, licenseInfos)
                };
            }

            NamedUserLocalLicenseFile flist = NamedUserLocalLicenseFile.ReadFlistFile(_flistFilePathAndName) ?? new NamedUserLocalLicenseFile();
            flist.LocalSALClientInfoList = args.LicenseInfos;
            flist.DisplaySerialNumber = args.SerialNumber;
            flist.ServerDate = args.ServerDate;
            flist.ExpireWarningDays = args.ExpireWarningDays;
            NamedUserLocalLicenseInfo info = FindLocalLicenseInfo(flist, new SALicSession(conn.GetHostKey()).WSID);
            if (info == null)
            {
                info = new NamedUserLocalLicenseInfo { LicenseID = _nLicenseID, Name = conn.GetHostKey() };
                flist.AddLicense(info);
            }
            info.LastSuccessfulRequest = DateTime.Now;
            flist.WriteFlistFile(_flistFilePathAndName);

            Notify(true, args.ExpireSoonWarning, args);
        }

        private void Notify(bool success, string message, BackgroundCallbackArguments args)
        {
            var callback = LicenceSuccessfullyChecked;
            if (callback != null)
                callback(success, message, args);
        }
    }
}
