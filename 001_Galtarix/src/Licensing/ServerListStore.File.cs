using System.IO;
using System.Xml;

namespace Galtarix.Licensing
{
    internal partial class ServerListStore
    {
        /// <summary>
        /// Loads the configuration file; an empty file, as created for writing, gives an empty
        /// document.
        /// </summary>
        private XmlDocument OpenConfigFile(FileInfo file)
        {
            var doc = new XmlDocument { XmlResolver = null };
            file.Refresh();
            if (file.Exists && file.Length > 0)
                doc.Load(file.FullName);
            return doc;
        }
    }
}
