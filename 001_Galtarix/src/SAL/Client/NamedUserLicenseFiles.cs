/*
 * Defines the per-user license cache and its entries, plus the option and callback-argument types
 * of the license client. The cache serializes itself through ISerializable with BinaryFormatter,
 * protects the bytes with the Windows data protection API for the current user, and stores them as
 * base64 text. Reads and writes retry IO errors up to five times, one second apart. Each entry
 * ties a license ID to a user name whose WSID, derived on demand, is the lookup key together with
 * the ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

using Galtarix.SAL.Common;
using Galtarix.SAL.Client.Constants;

using Microsoft.Win32;

namespace Galtarix.SAL.Client
{
    /// <summary>
    /// Data contract used for serializing Local License Files of type Named Users
    /// </summary>
    [Serializable]
    internal class NamedUserLocalLicenseFile : ISerializable
    {
        /// <summary>
        /// AddLicense skips an ID and WSID pair that is already present, so entries added through
        /// it are unique and FindLicense finds the only one.
        /// </summary>
        private List<NamedUserLocalLicenseInfo> _localLicenseInfoList =
            new List<NamedUserLocalLicenseInfo>();
        /// <summary>
        /// Starts as null, unlike the other collections, so readers check it before use.
        /// </summary>
        private List<SALicClientInfo> _localSALClientInfoList;
        private string _displaySerialNumber;
        /// <summary>
        /// Stays DateTime.MinValue when never set; GetServerDate treats that as no data.
        /// </summary>
        private DateTime _serverDate;
        /// <summary>
        /// Maps license ID to warning days; LicenseManager looks up IDs 18 and 0.
        /// </summary>
        private Dictionary<int, int> _expireWarningDays = new Dictionary<int, int>();

        public string DisplaySerialNumber
        {
            get { return _displaySerialNumber; }
            set { _displaySerialNumber = value; }
        }

        public List<SALicClientInfo> LocalSALClientInfoList
        {
            get { return _localSALClientInfoList; }
            set { _localSALClientInfoList = value; }
        }

        public DateTime ServerDate
        {
            get { return _serverDate; }
            set { _serverDate = value; }
        }

        public Dictionary<int, int> ExpireWarningDays
        {
            get { return _expireWarningDays; }
            set { _expireWarningDays = value; }
        }

        internal NamedUserLocalLicenseFile()
        {
        }

        #region ISerializable Members
        /// <summary>
        /// Writes all five fields by name; the deserializing constructor below reads them back
        /// under the same names.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("LocalLicenseInfoList", _localLicenseInfoList,
                typeof(List<NamedUserLocalLicenseInfo>));
            info.AddValue("LocalSALClientInfoList", _localSALClientInfoList,
                typeof(List<SALicClientInfo>));
            info.AddValue("DisplaySerialNumber", _displaySerialNumber,
                typeof(string));
            info.AddValue("ServerDate", _serverDate,
                typeof(DateTime));
            info.AddValue("ExpireWarningDays", _expireWarningDays,
                typeof(Dictionary<int, int>));
        }

        /// <summary>
        /// Sets only the names it recognizes, so unknown names are ignored, and a missing name
        /// leaves that field at its initializer value: an empty list or dictionary, or null and
        /// MinValue for the others.
        /// </summary>
        internal NamedUserLocalLicenseFile(SerializationInfo info, StreamingContext context)
        {
            // Reset the property value using the GetValue method.
            foreach (SerializationEntry entry in info)
            {
                switch (entry.Name)
                {
                    case "LocalLicenseInfoList":
                        _localLicenseInfoList = (List<NamedUserLocalLicenseInfo>)info.GetValue("LocalLicenseInfoList", typeof(List<NamedUserLocalLicenseInfo>));
                        break;
                    case "LocalSALClientInfoList":
                        _localSALClientInfoList = (List<SALicClientInfo>)info.GetValue("LocalSALClientInfoList", typeof(List<SALicClientInfo>));
                        break;
                    case "DisplaySerialNumber":
                        _displaySerialNumber = info.GetString("DisplaySerialNumber");
                        break;
                    case "ServerDate":
                        _serverDate = info.GetDateTime("ServerDate");
                        break;
                    case "ExpireWarningDays":
                        _expireWarningDays = (Dictionary<int, int>)info.GetValue("ExpireWarningDays", typeof(Dictionary<int, int>));
                        break;
                }
            }
        }
        #endregion

        // Add some optional entropy.
        private static readonly byte[] _dataProtectionAdditionalEntropy = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        // Number of times to try to avoid File IO errors
        private const int FILE_RETRIES = 5;

        // Milliseconds to wait before retrying
        private const int FILE_RETRY_SLEEP = 1000;

        /// <summary>
        /// Retries only on IOException: the first four failures sleep and try again, and the fifth
        /// is rethrown. A missing file is retried as well, since FileNotFoundException derives from
        /// IOException. Other exceptions propagate at once.
        /// </summary>
        private static string LimitedFileRead(string filename)
        {
            string data;
            int file_tries = 0;
            while (true)
            {
                try
                {
                    data = File.ReadAllText(filename);
                    break;
                }
                catch (IOException)
                {
                    file_tries++;
                    if (file_tries >= FILE_RETRIES)
                        throw;
                    Sleep();
                }
            }
            return data;
        }

        /// <summary>
        /// FileMode.Create truncates or creates the file, and FileShare.None blocks other openers
        /// during the write. The count data.Length equals the ASCII byte count because ASCII gives
        /// one byte per character.
        /// </summary>
        private void LimitedFileWrite(string filename, string data)
        {
            int file_tries = 0;
            while (true)
            {
                try
                {
                    using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        fs.Write(Encoding.ASCII.GetBytes(data), 0, data.Length);
                    }
                    break;
                }
                catch (IOException)
                {
                    file_tries++;
                    if (file_tries >= FILE_RETRIES)
                        throw;
                    Sleep();
                }
            }
        }

        /// <summary>
        /// An interrupt only ends the wait early, and the retry loop carries on.
        /// </summary>
        private static void Sleep()
        {
            try
            {
                Thread.Sleep(FILE_RETRY_SLEEP);
            }
            catch (ThreadInterruptedException)
            {
            }
        }

        /// <summary>
        /// Reads the cache file; a missing or unreadable file gives null. The file holds the
        /// serialized cache, protected for the current user and base64 encoded.
        /// </summary>
        internal static NamedUserLocalLicenseFile ReadFlistFile(string filename)
        {
            // Checking existence first returns null for a missing file without going through the
            // retry delays.
            if (!File.Exists(filename))
                return null;
            try
            {
                byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(LimitedFileRead(filename)),
                    _dataProtectionAdditionalEntropy, DataProtectionScope.CurrentUser);
                using (var stream = new MemoryStream(data))
                {
                    return (NamedUserLocalLicenseFile)new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Mirrors ReadFlistFile: serialize, protect for the current user, encode as base64, then
        /// write with retries. Unlike the read, failures propagate to the caller.
        /// </summary>
        internal void WriteFlistFile(string filename)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, this);
                LimitedFileWrite(filename, Convert.ToBase64String(ProtectedData.Protect(stream.ToArray(),
                    _dataProtectionAdditionalEntropy, DataProtectionScope.CurrentUser)));
            }
        }

        /// <summary>
        /// Matches the ID exactly and the WSID ignoring case; GetWSid builds a new session from
        /// Name for each entry it examines.
        /// </summary>
        internal NamedUserLocalLicenseInfo FindLicense(int nLicenseID, string userWSid)
        {
            return _localLicenseInfoList.Find(delegate(NamedUserLocalLicenseInfo info)
            {
                return info.LicenseID == nLicenseID && info.GetWSid().Equals(userWSid, StringComparison.OrdinalIgnoreCase);
            });
        }

        /// <summary>
        /// An entry whose ID and WSID already exist is ignored rather than replaced, so the stored
        /// request times are kept.
        /// </summary>
        internal void AddLicense(NamedUserLocalLicenseInfo info)
        {
            NamedUserLocalLicenseInfo existingInfo = FindLicense(info.LicenseID, info.GetWSid());
            if (existingInfo == null)
            {
                _localLicenseInfoList.Add(info);
            }
        }
    }

    /// <summary>
    /// Data contract used for serializing information about a named user for a server id
    /// </summary>
    [Serializable]
    internal class NamedUserLocalLicenseInfo : ISerializable
    {
        public NamedUserLocalLicenseInfo()
        {
        }

        public int LicenseID { get; set; }
        public string Name { get; set; }
        public string GetWSid()
        {
            SALicSession session = new SALicSession(this.Name);
            return session.WSID;
        }

        public DateTime LastSuccessfulRequest { get; set; }
        public DateTime LastFailedRequest { get; set; }

        #region ISerializable Members
        /// <summary>
        /// Every field is written as a string, with the dates as tick counts; the constructor below
        /// parses them back and throws if any of the four names is missing.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("LicenseID", LicenseID.ToString(), typeof(string));
            info.AddValue("Name", Name, typeof(string));
            info.AddValue("LastSuccessfulRequest", LastSuccessfulRequest.Ticks.ToString(), typeof(string));
            info.AddValue("LastFailedRequest", LastFailedRequest.Ticks.ToString(), typeof(string));
        }

        public NamedUserLocalLicenseInfo(SerializationInfo info, StreamingContext context)
        {
            LicenseID = int.Parse((string)info.GetValue("LicenseID", typeof(string)));
            Name = (string)info.GetValue("Name", typeof(string));
            // Ticks restore the exact instant, but the result's DateTime.Kind is Unspecified.
            LastSuccessfulRequest = new DateTime(Int64.Parse((string)info.GetValue("LastSuccessfulRequest", typeof(string))));
            LastFailedRequest = new DateTime(Int64.Parse((string)info.GetValue("LastFailedRequest", typeof(string))));
        }
        #endregion
    }

    #region Classes
    /// <summary>
    /// Each field starts from LicenseManager's static defaults; the set field gets a reference to
    /// the shared default set, not a copy.
    /// </summary>
    public class PPDFClientOptions : SALicClientOptions
    {
        public TimeSpan NamedUsersConnectionGracePeriod = Galtarix.Licensing.LicenseManager.DefaultConnectionGracePeriod;
        public TimeSpan NamedUsersConnectionCachePeriod = Galtarix.Licensing.LicenseManager.DefaultConnectionCachePeriod;
        public TimeSpan NamedUsersRegistrationCachePeriod = Galtarix.Licensing.LicenseManager.DefaultRegistrationCachePeriod;
        public HashSet<int> NamedUsersGracePeriodLicencesIds = Galtarix.Licensing.LicenseManager.DefaultGracePeriodLicenceIds;
        public string NamedUsersGracePeriodRegistryKey = Galtarix.Licensing.LicenseManager.GracePeriodRegistryKey;
        /// <summary>
        /// When true, LicenseManager skips the fresh-cache shortcut once expiration falls inside
        /// the cached warning days.
        /// </summary>
        public bool UseWarningDaysForConnectionCachePeriod = true;
    }

    /// <summary>
    /// Type of the third argument that callbacks registered through
    /// LicenseManager.AddBackgroundCallback receive.
    /// </summary>
    public class BackgroundCallbackArguments
    {
        public List<SALicClientInfo> LicenseInfos { get; set; }
        public string SerialNumber { get; set; }
        public DateTime ServerDate { get; set; }
        public string ExpireSoonWarning { get; set; }
        public Dictionary<int, int> ExpireWarningDays { get; set; }
    }
    #endregion
}
