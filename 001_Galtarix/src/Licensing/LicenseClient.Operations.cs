using System;
using System.Collections.Generic;
using System.Linq;
using Galtarix.SAL.Client;
using Galtarix.SAL.Common;
using Galtarix.SAL.Inf;
using Constants = Galtarix.SAL.Client.Constants;

namespace Galtarix.Licensing
{
    internal partial class LicenseClient
    {
        /// <summary>
        /// Client info version from the options. From version 3 on, license info is asked for with
        /// the Ext operations.
        /// </summary>
        private int bz;

        /// <summary>
        /// Takes over the options and connects, unless the connection is delayed; a delayed client
        /// connects on its first call.
        /// </summary>
        public void Init(SALicClientOptions opts)
        {
            if (!string.IsNullOrEmpty(opts.DebugName))
                debugName = opts.DebugName;
            instanceId = opts.InstanceID;
            stateless = opts.Stateless;
            bz = opts.ClientInfoVersion;
            sessionTimeout = opts.BackgroundPingerInterval;
            rParamsKey = opts.TotalAgilityUrl;
            rParamsValue = opts.TotalAgilitySessionId;
            sharedFeaturesEnabled = opts.PersistSharedFeatures == PersistSharedFeaturesMode.On
                || (opts.PersistSharedFeatures == PersistSharedFeaturesMode.OnForTotalAgility && !string.IsNullOrEmpty(opts.TotalAgilityUrl));

            if (!opts.DelayConnection)
                Initialize();
        }

        public int GetLicenseCount()
        {
            var execute = Invoke(Constants.SALicOperationEnum.GetLicenseCount, null);

            return ConvertToInt(execute);
        }

        /// <summary>
        /// Installs an activation code; the product information is refreshed on the next query.
        /// </summary>
        public void Activate(string strCode)
        {
            Invoke(Constants.SALicOperationEnum.Activate, new object[] { strCode });
            refreshProductInfo = true;
        }

        private SALicClientInfo ᐁ(int e, Constants.SALicOperationEnum extOperation, Constants.SALicOperationEnum operation)
        {
            var execute = Invoke(bz >= 3 ? extOperation : operation, new object[] { e });

            return ToClientInfo((byte[])execute);
        }

        /// <summary>
        /// Reads every item on its own and keeps each failure in its item. When the server date
        /// cannot be read, every item carries that failure and nothing else is asked.
        /// </summary>
        public void GetServerInfo(out ServerData<DateTime> serverDate, out ServerData<int> version,
            out ServerData<bool> isEvaluationMode, out ServerData<int> serialNumber,
            out ServerData<string> displaySerialNumber, out ServerData<string> realDisplaySerialNumber,
            out ServerData<string> machineId, out ServerData<string> productCode,
            out ServerData<int> activationChecksum, out ServerData<List<SALicClientInfo>> licensesInfos,
            out ServerData<Dictionary<int, string>> licenseNames, out Exception backgroundException,
            out ServerData<string> expireSoonWarning, out ServerData<int> lastUnlockCode,
            out ServerData<List<string>> hosts)
        {
            serverDate = ReadServerData(GetServerDate);
            Exception failure = serverDate.Exception;
            version = ReadServerData(GetVersion, failure);
            isEvaluationMode = ReadServerData(IsEvaluationMode, failure);
            serialNumber = ReadServerData(GetProductSerialNumber, failure);
            displaySerialNumber = ReadServerData(GetDisplayProductSerialNumber, failure);
            realDisplaySerialNumber = ReadServerData(GetRealDisplayProductSerialNumber, failure);
            machineId = ReadServerData(GetMachineID, failure);
            productCode = ReadServerData(GetProductCode, failure);
            activationChecksum = ReadServerData(GetActivationChecksum, failure);
            licensesInfos = ReadServerData(() => Enumerable.Range(0, GetLicenseCount()).Select(GetLicenseInfoFromIndex).ToList(), failure);
            licenseNames = ReadServerData(() => new Dictionary<int, string>(GetLicenseNames()), failure);
            expireSoonWarning = ReadServerData(GetExpireSoonWarning, failure);
            lastUnlockCode = ReadServerData(GetLastUnlockCode, failure);
            hosts = ReadServerData(() => GetHosts().ToList(), failure);

            backgroundException = failure;
            if (failure == null)
            {
                try
                {
                    CheckForBackgroundException();
                }
                catch (Exception ex)
                {
                    backgroundException = ex;
                }
            }
        }

        private static ServerData<T> ReadServerData<T>(Func<T> read, Exception failure = null)
        {
            if (failure == null)
            {
                try
                {
                    return new ServerData<T>(read());
                }
                catch (Exception ex)
                {
                    using (SAKdbLog sAKdbLog = new SAKdbLog())
                        sAKdbLog.Log(ex.Message);
                    failure = ex;
                }
            }

            return new ServerData<T>(default(T)) { Exception = failure };
        }
    }
}
