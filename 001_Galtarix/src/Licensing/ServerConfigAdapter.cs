/*
 * Holds a server list in memory behind the license config store interface: each load returns the
 * list given to the constructor or the latest save, and enterprise attributes are neither stored
 * nor reported.
 */
using System;

using Galtarix.SAL.Client;

namespace Galtarix.Licensing
{
    class ServerConfigAdapter: ILicenseConfigStore
    {
        private SALicServerInfoArray serverList;

        public ServerConfigAdapter(SALicServerInfoArray arr)
        {
            this.serverList = arr;
        }

        bool ILicenseConfigStore.IsConfigLocationConfigured()
        {
            return false;
        }

        SALicServerInfoArray ILicenseConfigStore.LoadServerList(bool forceRead)
        {
            // forceRead has no effect; the stored array reference itself is returned.
            return this.serverList; 
        }

        void ILicenseConfigStore.SetEnterpriseAttribute(String strServerName, bool bEnterprise)
        {
        }

        bool ILicenseConfigStore.GetEnterpriseAttribute(string strServerName)
        {
            return false;
        }

        void ILicenseConfigStore.SaveServerList(SALicServerInfoArray arr)
        {
            this.serverList = arr;
        }
    }
}
