/*
 * Implements ILicenseConfigStore by finding a client configuration file through a machine-wide
 * registry value, then reading or writing the server list in one of two XML layouts.
 * GetConfigLocation picks the layout. If the first file name exists it is used with fromRegistry
 * set, which routes to the Galtarix read and write methods (the old structure). Otherwise the
 * second name is used, and write calls create it empty when absent. LoadServerList compares the
 * file's last write time with the one seen on the previous call. It serves ServerListBase's static
 * cache only when the file is unchanged, no read is forced and a cache exists. Read errors are
 * swallowed and defaults returned, while write errors propagate to the caller.
 */
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;

namespace Galtarix.Licensing
{
    internal partial class ServerListStore : ServerListBase, ILicenseConfigStore
    {
        /// <summary>
        /// Per instance, unlike the static cache. It starts at MinValue, so the first load of an
        /// existing file always sees a different write time and re-reads.
        /// </summary>
        private DateTime m_lastTimeSinceRead = DateTime.MinValue;
        #region PrivateMethods
        /// <summary>
        /// Location of the client configuration file
        /// </summary>
        private FileInfo GetConfigLocation(Boolean createIfMissing, out Boolean fromRegistry)
        {
            // The out parameter is assigned before any return, so every path leaves it false
            // unless the first file is found.
            fromRegistry = false;
            // The 64-bit view is tried first; the 32-bit view is used only when it gives null or
            // an empty string.
            string locationFromRegistry = GetConfigLocationFromRegistry(RegistryView.Registry64);
            if (string.IsNullOrEmpty(locationFromRegistry))
                locationFromRegistry = GetConfigLocationFromRegistry(RegistryView.Registry32);
            // With no registry location the result is null even when createIfMissing is true,
            // which makes SaveServerList and SetEnterpriseAttribute throw ClientNoServer.
            if (string.IsNullOrEmpty(locationFromRegistry))
                return null;
            // The registry value is concatenated directly with the decoded file name, with no path
            // combining.
            var regNew = new FileInfo(locationFromRegistry + StringDecoder.Decode("ᒘᒪᓌᒬᓘᓗᓏᓒᓐᒗᓁᒶᒵ"));
            // This file takes precedence over the second name whenever both exist.
            if (regNew.Exists)
            {
                fromRegistry = true;
                return regNew;
            }
            var regFromRegistry = new FileInfo(locationFromRegistry + StringDecoder.Decode("ᒘᒼᓊᓕᒬᓘᓗᓏᓒᓐᒗᓁᒶᒵ"));
            if (regFromRegistry.Exists)
                return regFromRegistry;

            // Only the second name is ever created. The FileStream from Create is disposed at
            // once, leaving a zero-length file.
            if (createIfMissing)
            {
                // Create the config file!
                using (regFromRegistry.Create())
                {
                } // Create the file. We want to have it closed, afterwards...
                return regFromRegistry;
            }
            // Can not find the file. Return null.
            return null;
        }

		/// <summary>
		/// Returns null when the key is missing, when the value is missing, or when the value is
		/// not a string.
		/// </summary>
		private static string GetConfigLocationFromRegistry(RegistryView view)
		{
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
			{
				using (RegistryKey onlineActivationState = baseKey.OpenSubKey(StringDecoder.Decode("ᒼᒸᒯᒽᓀᒪᒻᒮᓅᒴᓘᓏᓊᓡᓅᒼᒪᒵᓒᓌᒬᓕᓒᓎᓗᓝ"), false))
				{
					if (onlineActivationState == null)
						return null;

					var result = onlineActivationState.GetValue(StringDecoder.Decode("ᒼᓑᓊᓛᓎᓍᒵᓒᓌᓎᓗᓜᓎᒼᓎᓛᓟᓎᓛᒯᓒᓕᓎᒾᓗᓌ"), null) as string;
					if (result == null)
						return null;
					return result;
				}
			}
        }


        #endregion PrivateMethods

        #region Interface ILicenseConfigStore Members

        /// <summary>
        /// Checks, whether there is a 
        /// configuration file in the location where it should be.
        /// </summary>
        /// <returns>true, if the file exists; false otherwise</returns>
        public bool IsConfigLocationConfigured()
        {
            // Any exception, such as a denied registry read, is reported as not configured.
            try
            {
                Boolean fromRegistry = false;
                // Passes createIfMissing false, so this check never creates a file.
                return (GetConfigLocation(false, out fromRegistry) != null);
            }
            catch (Exception)
            {
                return false;
            }
        }

        // We will read the list almost every time, we need it:
        // At application startup, and at login time.
        // However, we provide a parameter to decide
        // if we should actually read the configuration file
        // or if we could access the values, we read, at startup!
        public SALicServerInfoArray LoadServerList(Boolean forceRead)
        {
             Boolean fromRegistry = false;
            var app_Config_File = GetConfigLocation(false, out fromRegistry);
            if (app_Config_File != null)
            {
                app_Config_File.Refresh(); // this call is required to have the LastWriteTimeUtc field filled
                DateTime lastWriteTimeUtc = app_Config_File.LastWriteTimeUtc;
                // Example: on the first call the stored time is MinValue and differs from the
                // file's time, so the read is forced and the time stored. On a second call with
                // the file unchanged and forceRead false, the cached list is returned.
                if (m_lastTimeSinceRead != lastWriteTimeUtc)
                {
                    forceRead = true;
                    m_lastTimeSinceRead = lastWriteTimeUtc;
                }
                // Even without forceRead, the file is read when nothing has been cached yet.
                if ((!forceRead) && (base.HasCachedServerList()))
                {
                    ServedFromCache = true;
                    return ServerListBase.CachedServerList;
                }
                ServedFromCache = false;
                // Both readers assign the static cache when they succeed.
                if (fromRegistry)
                    return ReadFromGaltarixFile(app_Config_File);
                return ReadConfigFileNew(app_Config_File);
            }
            // With no config file, fresh defaults are returned (30, 300, false, false). They are
            // not cached, and ServedFromCache is left unchanged.
            return new SALicServerInfoArray(
                30, 
                300,
                false,
                false);
        }
 
        /// <summary>
        /// Only the old-structure file is modified. For the other layout the call only updates
        /// LastAccessTime, and createIfMissing may still have created an empty file.
        /// </summary>
        public void SetEnterpriseAttribute(string strServerName, Boolean bEnterprise)
        {
            Boolean fromRegistry = false;
            var app_Config_File = GetConfigLocation(true, out fromRegistry);
            if (app_Config_File != null)
            {
                LastAccessTime = DateTime.Now;
                if (fromRegistry)
                {

                    XmlDocument doc = OpenConfigFile(app_Config_File);
                    // Try to find a matching Server Name already in the list
                    String query = String.Format(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐᒘᒼᓎᓛᓟᓒᓌᓎᓄᒩᒱᓘᓜᓝᒦᒐᓤᒙᓦᒐᓆ"),
                        strServerName);

                    var node = doc.SelectSingleNode(query);
                    // Stored as the integer 1 or 0, which ReadBoolAttribute accepts as true and
                    // false.
                    SetIntAttribute(doc, node, StringDecoder.Decode("ᒮᓗᓝᓎᓛᓙᓛᓒᓜᓎ"), (bEnterprise ? 1 : 0));
                    // Saved at once. The cache is not touched, but the changed write time makes
                    // the next LoadServerList re-read the file.
                    doc.Save(app_Config_File.FullName);
                }
            }
            else
            {
                throw new SALicClientException(this, SALicErrorCodes.ClientNoServer);
            }
        }

        /// <summary>
        /// Returns false when there is no file, the layout is not the old structure, no element
        /// matches, or the attribute is missing or unparsable. Passing createIfMissing true can
        /// create an empty file.
        /// </summary>
        public Boolean GetEnterpriseAttribute(string strServerName)
        {
            Boolean result = false;
            Boolean fromRegistry = false;
            var app_Config_File = GetConfigLocation(true, out fromRegistry);
            if (app_Config_File != null)
            {
                LastAccessTime = DateTime.Now;
                if (fromRegistry)
                {
                    XmlDocument doc = OpenConfigFile(app_Config_File);

                    // Try to find a matching Server Name already in the list
                    String query = String.Format(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐᒘᒼᓎᓛᓟᓒᓌᓎᓄᒩᒱᓘᓜᓝᒦᒐᓤᒙᓦᒐᓆ"),
                        strServerName);

                    var node = doc.SelectSingleNode(query);
                    result = ReadBoolAttribute(node, StringDecoder.Decode("ᒮᓗᓝᓎᓛᓙᓛᓒᓜᓎ"), false);
                }
            }
            return result;
        }


        /// <summary>
        /// Chooses the writer that matches the layout. Neither writer updates the cache, but the
        /// file's new write time forces the next LoadServerList to re-read.
        /// </summary>
        public void SaveServerList(SALicServerInfoArray arr)
        {
            Boolean fromRegistry = false;
            var app_Config_File = GetConfigLocation(true, out fromRegistry);
            if (app_Config_File != null)
            {
                if (fromRegistry)
                    WriteConfigFileFromGaltarixRegistry(app_Config_File, arr);
                else
                    WriteToConfigFileNew(app_Config_File, arr);
            }
            else
            {
                throw new SALicClientException(this, SALicErrorCodes.ClientNoServer);
            }
        }
        #endregion Interface ILicenseConfigStore Members

       

        /// <summary>
        /// Retrieves the server list from a file in old structure
        /// </summary>
        /// <param name="file">Client API .config file to read</param>
        private SALicServerInfoArray ReadFromGaltarixFile(FileInfo file)
        {
            // Starts from the same defaults LoadServerList uses and marks the list legacy. Because
            // any exception is caught below, a partly filled list is still returned and cached.
            SALicServerInfoArray retVal = new SALicServerInfoArray(
                30, 
                300,
                false,
                false);
            retVal.SetIsLegacy(true);
            try
            {
                XmlDocument doc = OpenConfigFile(file);

                // Read Server Settings
                var elemServerSettings = doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐ"));
                if (elemServerSettings != null)
                {
                    // In this layout the settings are attributes on one container element, not
                    // separate child elements.
                    retVal.DelaySeconds = ReadIntAttribute(elemServerSettings, StringDecoder.Decode("ᒼᓎᓛᓟᓎᓛᒽᓒᓖᓎᓘᓞᓝ"), 30);
                    retVal.TotalTimeoutSeconds = ReadIntAttribute(elemServerSettings, StringDecoder.Decode("ᒽᓘᓝᓊᓕᒽᓒᓖᓎᓘᓞᓝᒼᓎᓌᓘᓗᓍᓜ"), 300);
                    retVal.UseDefaultWebProxy = ReadBoolAttribute(elemServerSettings, StringDecoder.Decode("ᒾᓜᓎᒭᓎᓏᓊᓞᓕᓝᓀᓎᓋᒹᓛᓘᓡᓢ"), false);
                }
                var elemLicenseSrv = doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒪᒬᒲᒼᓎᓛᓟᓎᓛ"));
                // Reset before the optional element, so a file without that element gives false.
                retVal.RemoteSite = false;
                if (elemLicenseSrv != null)
                { 
                    retVal.RemoteSite = ReadBoolAttribute(elemLicenseSrv, StringDecoder.Decode("ᒻᓎᓖᓘᓝᓎᒼᓒᓝᓎ"), false);
                }

                foreach (XmlNode server in doc.SelectNodes(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐᒘᒼᓎᓛᓟᓒᓌᓎ")))
                {
                    // The name comes from an attribute here, not from inner text, and the port
                    // falls back to 2424 rather than the 3581 used by ParseServerList.
                    string name = ReadStringAttribute(server, StringDecoder.Decode("ᒱᓘᓜᓝ"), String.Empty);
                    int portNumber = ReadIntAttribute(server, StringDecoder.Decode("ᒹᓘᓛᓝ"), 2424);
                    bool enterprise = ReadBoolAttribute(server, StringDecoder.Decode("ᒮᓗᓝᓎᓛᓙᓛᓒᓜᓎ"), false);
                    bool enableHttps = ReadBoolAttribute(server, StringDecoder.Decode("ᒮᓗᓊᓋᓕᓎᒱᓝᓝᓙᓜ"), false);
                    var serverInfo = new SALicServerInfo(name, portNumber, enterprise, enableHttps);
                    retVal.Add(serverInfo);
                }
            }
            catch (Exception)
            {
            }
            // Cached even when reading failed, so a broken file replaces the cache with defaults.
            CachedServerList = retVal;
            return retVal;
        }

        /// <summary>
        /// Reads the Server list from the config file.
        /// </summary>
        private SALicServerInfoArray ReadConfigFileNew(FileInfo file)
        {
            // On any failure a default-constructed list is returned and the cache is left as it
            // was, because ParseServerList only assigns the cache after a full parse.
            try
            {
                var doc = OpenConfigFile(file);
                return ParseServerList(doc);
            }
            catch (Exception)
            {
            }
            return new SALicServerInfoArray();
        }

        /// <summary>
        /// Writes the SALicServerInfoArray into the document.
        /// </summary>
        private void WriteToConfigFileNew(FileInfo file, SALicServerInfoArray arr)
        {

            try
            {
                var doc = OpenConfigFile(file);
                // The document is saved only if every write step succeeded, so a failure leaves
                // the file unchanged.
                WriteServerListToXml(arr, doc);
                doc.Save(file.FullName);
            }
            catch (Exception)
            {
                throw;
            }
        }



        private void WriteConfigFileFromGaltarixRegistry(FileInfo file, SALicServerInfoArray arr)
        {
            try
            {
                // Root, services and licensing containers are created in this order, because each
                // appends to the previous one and WriteServerNode appends service elements to the
                // last.
                var doc = OpenConfigFile(file);
                // Set the Root element, if not already there!.
                if (doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐ")) == null)
                {
                    var elemRoot = doc.CreateElement(StringDecoder.Decode("ᒪᒬᒬᓘᓗᓏᓒᓐ"));
                    doc.AppendChild(elemRoot);
                }
                // Service Settings
                if (doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜ")) == null)
                {
                    var elemServerSettings = doc.CreateElement(StringDecoder.Decode("ᒼᓎᓛᓟᓒᓌᓎᓜ"));
                    doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐ")).AppendChild(elemServerSettings);
                }
                // Licensing Settings (Servers to communicate with)
                if (doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐ")) == null)
                {
                    var elemRootYE = doc.CreateElement(StringDecoder.Decode("ᒵᓒᓌᓎᓗᓜᓒᓗᓐ"));
                    doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜ")).AppendChild(elemRootYE);
                }
                XmlNode elemServerSetting = doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐ"));
                if (elemServerSetting != null)
                {
                    // Write the Server Settings to file
                    SetIntAttribute(doc, elemServerSetting, StringDecoder.Decode("ᒼᓎᓛᓟᓎᓛᒽᓒᓖᓎᓘᓞᓝ"), arr.DelaySeconds);
                    SetIntAttribute(doc, elemServerSetting, StringDecoder.Decode("ᒽᓘᓝᓊᓕᒽᓒᓖᓎᓘᓞᓝᒼᓎᓌᓘᓗᓍᓜ"), arr.TotalTimeoutSeconds);
                    SetBoolAttribute(doc, elemServerSetting, StringDecoder.Decode("ᒾᓜᓎᒭᓎᓏᓊᓞᓕᓝᓀᓎᓋᒹᓛᓘᓡᓢ"), arr.UseDefaultWebProxy);
                }

                // The server-info element, created under the root when missing, holds only the
                // remote-site flag.
                var elemServerInfo = doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒪᒬᒲᒼᓎᓛᓟᓎᓛ"));
                if (elemServerInfo == null)
                {
                    elemServerInfo = doc.CreateElement(StringDecoder.Decode("ᒪᒬᒲᒼᓎᓛᓟᓎᓛ"));
                    doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐ")).AppendChild(elemServerInfo);
                }

                // Write the Server List to file
                SetBoolAttribute(doc, elemServerInfo, StringDecoder.Decode("ᒻᓎᓖᓘᓝᓎᒼᓒᓝᓎ"), arr.RemoteSite);

                // Uses the same primary and backup rules as WriteServerListToXml, applied to
                // service elements.
                if (arr.GetPrimaryServer().Name.Length > 0)
                {
                    WriteServerNode(doc, StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐᒘᒼᓎᓛᓟᓒᓌᓎᓄᒚᓆ"), arr.GetPrimaryServer());

                    if (arr.GetBackupServer().Name.Length > 0)
                    {
                        WriteServerNode(doc, StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐᒘᒼᓎᓛᓟᓒᓌᓎᓄᒛᓆ"), arr.GetBackupServer());
                    }
                    else
                    {
                        // We had no backup server; if there is one in the file, delete it!!
                        var node = doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐᒘᒼᓎᓛᓟᓒᓌᓎᓄᒛᓆ"));
                        if (node != null)
                            node.ParentNode.RemoveChild(node);
                    }
                }
                else
                {
                    // No Primary does mean, there is no server at all!
                    // So remove both entries!
                    var node1 = doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐᒘᒼᓎᓛᓟᓒᓌᓎᓄᒚᓆ"));
                    if (node1 != null)
                        node1.ParentNode.RemoveChild(node1);
                    // Runs the same lookup again after the first removal, so it finds whichever
                    // node matches that XPath now.
                    node1 = doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐᒘᒼᓎᓛᓟᓒᓌᓎᓄᒚᓆ"));
                    if (node1 != null)
                        node1.ParentNode.RemoveChild(node1);
                }
                // The file is written once, after every change has been made to the document.
                doc.Save(file.FullName);
            }
            catch (Exception)
            {
                throw;
            }
        }


    }
}
