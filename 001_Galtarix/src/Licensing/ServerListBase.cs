/*
 * Reads and writes a list of licensing servers, plus its delay, timeout, proxy and remote-site
 * settings, in an XmlDocument. The most recently parsed list is kept in a static field that every
 * instance shares. ParseServerList reads the settings through the typed GetValue overloads and
 * builds one SALicServerInfo per server element through the Read*Attribute helpers. It forces
 * HTTPS on when a machine-wide registry value equals 1. WriteServerListToXml goes the other way:
 * it creates any missing container elements, writes the four settings, then writes or removes the
 * primary and backup server elements. Every XPath, element and attribute name is passed through
 * StringDecoder.Decode.
 */
using System;
using System.Xml;
using Microsoft.Win32;
using Galtarix.SAL.Client;

namespace Galtarix.Licensing
{
    internal class ServerListBase 
    {
        /// <summary>
        /// Static, so one parsed list is shared by every instance of every subclass in the process.
        /// ParseServerList and the subclass readers assign it, and HasCachedServerList only tests
        /// it for null.
        /// </summary>
        protected static SALicServerInfoArray  CachedServerList = null;
        /// <summary>
        /// Set by subclasses on each load: true when the shared cached list was returned instead of
        /// re-reading the file.
        /// </summary>
        internal bool  ServedFromCache;

        protected bool HasCachedServerList()
        {
            if (CachedServerList != null)
                return true;
            return false;
        }

        /// <summary>
        /// Parses the inner text of the first node matching xpath as Int32. A missing node, or text
        /// that is empty, non-numeric or outside the Int32 range, yields defaultValue.
        /// </summary>
        private static Int32 GetValue(XmlDocument doc, string xpath, Int32 defaultValue)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            Int32 result;
            if ((node != null) && (Int32.TryParse(node.InnerText, out result)))
                return result;
                        
            return defaultValue;
        }

        /// <summary>
        /// Returns the inner text unparsed, so a node that exists but is empty gives an empty
        /// string, not defaultValue.
        /// </summary>
        private String GetValue(XmlDocument doc, string xpath, String defaultValue)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node != null)
                return node.InnerText;

            return defaultValue;
        }
        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any letter case. Otherwise any integer is
        /// taken, with 0 as false and every other value as true, so "2" gives true. Any other text
        /// falls back to defaultValue.
        /// </summary>
        private static Boolean GetValue(XmlDocument doc, string xpath, Boolean defaultValue)
        {
            XmlNode node = doc.SelectSingleNode(xpath);
            if (node != null)
            {
                Boolean res;
                if (Boolean.TryParse(node.InnerText, out res))
                    return res;
                int intRes;
                if (int.TryParse(node.InnerText, out intRes))
                {
                    if (intRes == 0)
                        return false;
                    return true;
                }

            }
            return defaultValue;
        }


        /// <summary>
        /// A null node, a missing attribute or an unparsable value all give defaultValue. For
        /// example, port="abc" returns the caller's default.
        /// </summary>
        protected static Int32 ReadIntAttribute(XmlNode node, string attributeName, Int32 defaultValue)
        {
            if (node != null)
            {
                XmlAttribute attr = node.Attributes[attributeName];
                Int32 result;
                if ((attr != null) && (Int32.TryParse(attr.Value, out result)))
                    return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// Uses the same rules as the Boolean GetValue, but on an attribute: "0" gives false, "-1"
        /// gives true, and "yes" gives defaultValue.
        /// </summary>
        protected static Boolean ReadBoolAttribute(XmlNode node, string attributeName, Boolean defaultValue)
        {
            if (node != null)
            {
                XmlAttribute attr = node.Attributes[attributeName];
                if (attr != null)
                {
                    Boolean res;
                    if (Boolean.TryParse(attr.Value, out res))
                        return res;
                    int intRes;
                    if (int.TryParse(attr.Value, out intRes))
                    {
                        if (intRes == 0)
                            return false;
                        return true;
                    }
                }
            }
            return defaultValue;
        }
        /// <summary>
        /// A null node or a missing attribute gives defaultValue; an attribute that is present but
        /// empty gives an empty string.
        /// </summary>
        protected String ReadStringAttribute(XmlNode node, string attributeName, String defaultValue)
        {
            if (node != null)
            {
                XmlAttribute attr = node.Attributes[attributeName];
                if (attr != null)
                    return attr.Value;
            }
            return defaultValue;
        }

 

        /// <summary>
        /// Builds a new list from doc. Missing or unparsable settings fall back to 30 and 300
        /// seconds and false for both flags. Exceptions from XPath evaluation propagate to the
        /// caller.
        /// </summary>
        protected static SALicServerInfoArray ParseServerList(
            XmlDocument doc)
        {
            SALicServerInfoArray retVal = new SALicServerInfoArray()
            {
                DelaySeconds = GetValue(doc, StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜᒘᓍᓎᓕᓊᓢᒼᓎᓌᓘᓗᓍᓜ"), 30),
                
                TotalTimeoutSeconds = GetValue(doc, StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜᒘᓝᓘᓝᓊᓕᒽᓒᓖᓎᓘᓞᓝᒼᓎᓌᓘᓗᓍᓜ"), 300),
                
                UseDefaultWebProxy = GetValue(doc, StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜᒘᓞᓜᓎᒭᓎᓏᓊᓞᓕᓝᓀᓎᓋᒹᓛᓘᓡᓢ"), false),
                
                RemoteSite = GetValue(doc, StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜᒘᓛᓎᓖᓘᓝᓎᒼᓒᓝᓎ"), false)
            };

            // Read once before the loop, so the registry is queried once per parse rather than
            // once per server.
            Boolean bLegacy = IsAutoDetectLegacy();
            foreach (XmlNode server in doc.SelectNodes(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓜᓎᓛᓟᓎᓛᓜᒘᓜᓎᓛᓟᓎᓛ")))
            {
                // The server name is the element's text, so an empty element gives an empty name.
                string name = server.InnerText;
                // When the attribute is missing or unparsable, the port falls back to 3581.
                int portNumber = ReadIntAttribute(server, StringDecoder.Decode("ᓙᓘᓛᓝ"), 3581);
                bool enterprise = ReadBoolAttribute(server, StringDecoder.Decode("ᓒᓜᒮᓗᓝᓎᓛᓙᓛᓒᓜᓎ"), false);
                
                // Legacy will have this information in the client registry, but not the config file.
                bool enableHttps = ReadBoolAttribute(server, StringDecoder.Decode("ᒮᓗᓊᓋᓕᓎᒱᓝᓝᓙᓜ"), false) || bLegacy;
                // enableHttps is the attribute OR the legacy flag, so on such a machine it is true
                // even when the attribute says false.
                var serverInfo = new SALicServerInfo(name, portNumber, enterprise, enableHttps);
                retVal.Add(serverInfo);
            }
            // Assigned only after the loop finishes. A parse that throws leaves the previous cache
            // in place, while an empty result still replaces it.
            CachedServerList = retVal;
            return retVal;
        }

        /// <summary>
        /// Creates the attribute if it is absent and otherwise overwrites it, so repeated saves
        /// never duplicate it. node must not be null, or the Attributes access throws.
        /// </summary>
        protected static void SetIntAttribute(XmlDocument doc, XmlNode node, string attributeName, Int32 val)
        {
            if (node.Attributes[attributeName] == null)
            {
                XmlAttribute attr = doc.CreateAttribute(attributeName);
                attr.Value = String.Format(StringDecoder.Decode("ᓤᒙᓦ"), val);
                node.Attributes.Append(attr);
            }
            else
                node.Attributes[attributeName].Value = String.Format(StringDecoder.Decode("ᓤᒙᓦ"), val);
        }

        /// <summary>
        /// val.ToString() produces "True" or "False", which ReadBoolAttribute reads back through
        /// Boolean.TryParse.
        /// </summary>
        protected static void SetBoolAttribute(XmlDocument doc, XmlNode node, string attributeName, Boolean val)
        {
            if (node.Attributes[attributeName] == null)
            {
                XmlAttribute attr = doc.CreateAttribute(attributeName);
                attr.Value = String.Format(StringDecoder.Decode("ᓤᒙᓦ"), val.ToString());
                node.Attributes.Append(attr);
            }
            else
                node.Attributes[attributeName].Value = String.Format(StringDecoder.Decode("ᓤᒙᓦ"), val.ToString());
        }

        /// <summary>
        /// Works like SetIntAttribute but writes the string as given, with no formatting.
        /// </summary>
        private void SetValue(XmlDocument doc, XmlNode node, string attributeName, String val)
        {
            if (node.Attributes[attributeName] == null)
            {
                XmlAttribute attr = doc.CreateAttribute(attributeName);
                attr.Value = val;
                node.Attributes.Append(attr);
            }
            else
                node.Attributes[attributeName].Value = val;
        }

        /// <summary>
        /// Writes a single XmlElement for the given SALicServerInfo into the XmlDocument.
        /// </summary>
        /// <param name="doc">Document to work on</param>
        /// <param name="elementQueryString">XPath with position to write to.</param>
        /// <param name="info">SALicServerInfo to write</param>
        private static void WriteElementServer( XmlDocument doc, string elementQueryString, SALicServerInfo info)
        {
            // An existing element at the XPath is reused, so its attributes are overwritten in
            // place. A missing one is appended to the servers container, which must already exist;
            // WriteServerListToXml creates it before calling.
            var elemServer = doc.SelectSingleNode(elementQueryString); 
            if (elemServer == null)
            {
                elemServer = doc.CreateElement(StringDecoder.Decode("ᓜᓎᓛᓟᓎᓛ"));
                doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓜᓎᓛᓟᓎᓛᓜ")).AppendChild(elemServer);
            }
            // Written as inner text because ParseServerList reads the name from InnerText, not
            // from an attribute.
            elemServer.InnerText = info.Name;
            SetIntAttribute(doc, elemServer, StringDecoder.Decode("ᓙᓘᓛᓝ"), info.PortNumber);
            SetBoolAttribute(doc, elemServer, StringDecoder.Decode("ᓒᓜᒮᓗᓝᓎᓛᓙᓛᓒᓜᓎ"), info.Enterprise);
            SetBoolAttribute(doc, elemServer, StringDecoder.Decode("ᒮᓗᓊᓋᓕᓎᒱᓝᓝᓙᓜ"), info.EnableHttps);
        }

        /// <summary>
        /// Looks for nodeName under the settings container and appends a new element there if none
        /// exists. The container must already exist.
        /// </summary>
        private static void WriteInt(XmlDocument doc, string nodeName, int val)
        {
            var node = doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜᒘ") + nodeName);
            if (node == null)
            {
                node = doc.CreateElement(nodeName);
                doc.SelectSingleNode(
                    StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜ")).AppendChild(node);
            }
            node.InnerText = String.Format(StringDecoder.Decode("ᓤᒙᓦ"), val);
        }

        private static void WriteBool(XmlDocument doc, string nodeName, Boolean val)
        {
            var node = doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜᒘ") + nodeName);
            if (node == null)
            {
                node = doc.CreateElement(nodeName);
                doc.SelectSingleNode(
                    StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜ")).AppendChild(node);
            }
            // Writes "True" or "False", which the Boolean GetValue parses back.
            node.InnerText = val.ToString();
        }

        /// <summary>
        /// The three container checks must run in this order, because each later element and every
        /// WriteInt, WriteBool and WriteElementServer call appends to a node created here. The
        /// document is only changed in memory: the caller saves it, and CachedServerList is not
        /// updated.
        /// </summary>
        internal static void WriteServerListToXml(
            SALicServerInfoArray arr,
            XmlDocument doc)
        {

            // See if the ROOT Node is there. If not, create it.
            if (doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐ")) == null)
            {
                var elemRoot = doc.CreateElement(StringDecoder.Decode("ᓕᓒᓌᓎᓗᓜᓒᓗᓐ"));
                doc.AppendChild(elemRoot);
            }

            // Servers to communicate with
            // Creates the proper node if it does not exist already.
            if (doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓜᓎᓛᓟᓎᓛᓜ")) == null)
            {
                var elemServerSettings = doc.CreateElement(StringDecoder.Decode("ᓜᓎᓛᓟᓎᓛᓜ"));
                doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐ")).AppendChild(elemServerSettings);
            }
            // Server Settings
            // Creates the proper node if it does not exist already.
            if (doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓘᓙᓝᓜ")) == null)
            {
                var elemRootYE = doc.CreateElement(StringDecoder.Decode("ᓘᓙᓝᓜ"));
                doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐ")).AppendChild(elemRootYE);
            }

            WriteInt(
                doc, StringDecoder.Decode("ᓍᓎᓕᓊᓢᒼᓎᓌᓘᓗᓍᓜ"), 
                arr.DelaySeconds);
            WriteInt(
                doc, StringDecoder.Decode("ᓝᓘᓝᓊᓕᒽᓒᓖᓎᓘᓞᓝᒼᓎᓌᓘᓗᓍᓜ"), 
                arr.TotalTimeoutSeconds);
            WriteBool(
                doc, StringDecoder.Decode("ᓞᓜᓎᒭᓎᓏᓊᓞᓕᓝᓀᓎᓋᒹᓛᓘᓡᓢ"), 
                arr.UseDefaultWebProxy);
            WriteBool(
                doc, StringDecoder.Decode("ᓛᓎᓖᓘᓝᓎᒼᓒᓝᓎ"), 
                arr.RemoteSite);

            // Write the Server List to file
            if (arr.GetPrimaryServer().Name.Length > 0)
            {
                WriteElementServer(
                    doc, 
                    StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓜᓎᓛᓟᓎᓛᓜᒘᓜᓎᓛᓟᓎᓛᓄᒚᓆ"), 
                    arr.GetPrimaryServer());
                // A backup is only written when a primary exists.
                if (arr.GetBackupServer().Name.Length > 0)
                {
                    WriteElementServer(
                        doc, 
                        StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓜᓎᓛᓟᓎᓛᓜᒘᓜᓎᓛᓟᓎᓛᓄᒛᓆ"), 
                        arr.GetBackupServer());
                }
                else
                {
                    // We had no backup server; if there is one in the file, delete it!!
                    var node = doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓜᓎᓛᓟᓎᓛᓜᒘᓜᓎᓛᓟᓎᓛᓄᒛᓆ"));
                    if (node != null)
                        node.ParentNode.RemoveChild(node);
                }
            }
            else
            {
                // No Primary does mean, there is no server at all!
                // So remove both entries!
                var node1 = doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓜᓎᓛᓟᓎᓛᓜᒘᓜᓎᓛᓟᓎᓛᓄᒚᓆ"));
                if (node1 != null)
                    node1.ParentNode.RemoveChild(node1);
                // Runs the same lookup again after the first removal, so it finds whichever node
                // matches that XPath now.
                node1 = doc.SelectSingleNode(StringDecoder.Decode("ᒘᓕᓒᓌᓎᓗᓜᓒᓗᓐᒘᓜᓎᓛᓟᓎᓛᓜᒘᓜᓎᓛᓟᓎᓛᓄᒚᓆ"));
                if (node1 != null)
                    node1.ParentNode.RemoveChild(node1);
            }
        }

        /// <summary>
        /// Writes a single service element for the given SALicServerInfo into the XmlDocument.
        /// </summary>
        /// <param name="doc">Document to work on</param>
        /// <param name="elementQueryString">XPath with position to write to.</param>
        /// <param name="info">SALicServerInfo to write</param>
        protected void WriteServerNode(XmlDocument doc, string elementQueryString, SALicServerInfo info)
        {
            // When the element already exists, only the host, port, enterprise and HTTPS
            // attributes are overwritten.
            var elemServer = doc.SelectSingleNode(elementQueryString);
            if (elemServer == null)
            {
                elemServer = doc.CreateElement(StringDecoder.Decode("ᒼᓎᓛᓟᓒᓌᓎ"));
                // The parent path must exist. WriteConfigFileFromGaltarixRegistry creates it before
                // calling.
                doc.SelectSingleNode(StringDecoder.Decode("ᒘᒪᒬᒬᓘᓗᓏᓒᓐᒘᒼᓎᓛᓟᓒᓌᓎᓜᒘᒵᓒᓌᓎᓗᓜᓒᓗᓐ")).AppendChild(elemServer);
                // These two fixed attributes are set only when the element is created; an existing
                // element keeps its current values.
                SetValue(doc, elemServer, StringDecoder.Decode("ᒴᓎᓢ"), StringDecoder.Decode("ᒵᓒᓌᓎᓗᓜᓒᓗᓐᓅᒵᓒᓌᓎᓗᓜᓒᓗᓐᒉᒼᓎᓛᓟᓒᓌᓎ"));
                SetValue(doc, elemServer, StringDecoder.Decode("ᒹᓛᓘᓝᓘᓌᓘᓕ"), StringDecoder.Decode("ᓑᓝᓝᓙ"));
            }
            SetValue(doc, elemServer, StringDecoder.Decode("ᒱᓘᓜᓝ"), info.Name);
            SetIntAttribute(doc, elemServer, StringDecoder.Decode("ᒹᓘᓛᓝ"), info.PortNumber);
            SetBoolAttribute(doc, elemServer, StringDecoder.Decode("ᒮᓗᓝᓎᓛᓙᓛᓒᓜᓎ"), info.Enterprise);
            SetBoolAttribute(doc, elemServer, StringDecoder.Decode("ᒮᓗᓊᓋᓕᓎᒱᓝᓝᓙᓜ"), info.EnableHttps);
        }


        /// <summary>
        /// The 64-bit registry view is tried first, and the 32-bit view only when it returns -1
        /// (key or value absent). Only the value 1 counts as legacy; 0 or any other number gives
        /// false.
        /// </summary>
        private static Boolean IsAutoDetectLegacy()
        {
            int autodetect = GetLicClientAutoDetect(RegistryView.Registry64);
            if (autodetect == -1)
                autodetect = GetLicClientAutoDetect(RegistryView.Registry32);
            return (autodetect == 1);
        }

        private static int GetLicClientAutoDetect(RegistryView view)
        {
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
		    {
		        using (RegistryKey onlineActivationState = baseKey.OpenSubKey(StringDecoder.Decode("ᒼᒸᒯᒽᓀᒪᒻᒮᓅᒴᓘᓏᓊᓡᓅᒼᒪᒵᓒᓌ"), false))
                {
                    // A missing key and a missing value both give -1. The cast to int assumes a
                    // DWORD value; any other stored type throws InvalidCastException.
                    return (onlineActivationState == null) ? -1 : (int)onlineActivationState.GetValue(StringDecoder.Decode("ᒮᓗᓊᓋᓕᓎᒱᓝᓝᓙᓜ"), -1);
                }
            }
        }

        /// <summary>
        /// Set to DateTime.Now by subclass methods that open the config file for enterprise flags.
        /// DateTime.MinValue means no such access has happened yet.
        /// </summary>
        protected DateTime LastAccessTime = DateTime.MinValue;
    }
}
