/*
 * Stores named string values as child elements under one root element of an XML file in the common
 * application data folder, and deletes that file on request. Every read, write and delete runs
 * inside a FileStoreLock, a machine-wide named semaphore with one slot, so threads and processes
 * take turns on the file. A write loads the whole existing document, adds or updates one child and
 * saves everything back.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Xml;
using Galtarix.SAL.Client;
using Galtarix.SAL.Client.Constants;

namespace Galtarix.Licensing
{
    /// <summary>
    /// Reads and writes values of a local XML data file, guarded by an inter-process lock.
    /// </summary>
    internal class LicenseFileStore
    {
        /// <summary>
        /// The path is rebuilt on every access from three fixed segments, and its folders may not
        /// exist until WriteValue creates them.
        /// </summary>
        private static string FilePath
        {
            get
            {
                return Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), StringDecoder.Decode("ᒴᓘᓏᓊᓡ")), StringDecoder.Decode("ᒿᓛᓜ")), StringDecoder.Decode("ᒭᓎᓏᓊᓞᓕᓝᒉᒵᓘᓐᒗᓌᓙᓜ"));
            }
        }

        internal static string ReadValue(string name)
        {
            using (new FileStoreLock())
            {
                // A missing file returns null. An existing file that lacks the element or fails to
                // load falls through to the decoded string returned after the catch, which is a
                // separate result.
                if (!File.Exists(FilePath))
                {
                    return null;
                }

                try
                {
                    using (var reader = new XmlTextReader(FilePath) { DtdProcessing = DtdProcessing.Prohibit })
                    {
                        // Overrides the Prohibit set in the initializer, so Ignore is the setting
                        // in effect when Load reads the file.
                        reader.DtdProcessing = DtdProcessing.Ignore;
                        var document = new XmlDocument { XmlResolver = null };
                        document.Load(reader);
                        // The name is appended to an XPath prefix, so it must form a valid path
                        // step; an exception from loading or from the lookup is swallowed by the
                        // empty catch.
                        XmlNode node = document.SelectSingleNode(StringDecoder.Decode("ᒘᓍᓊᓝᓊᒘ") + name);
                        if (node != null)
                        {
                            return node.InnerText;
                        }
                    }
                }
                catch (Exception)
                {
                }

                return StringDecoder.Decode("");
            }
        }

        internal static void WriteValue(string name, string value)
        {
            using (new FileStoreLock())
            {
                try
                {
                    var document = new XmlDocument();
                    document.XmlResolver = null;

                    if (File.Exists(FilePath))
                    {
                        using (var reader = new XmlTextReader(FilePath))
                        {
                            reader.DtdProcessing = DtdProcessing.Ignore;
                            try
                            {
                                document.Load(reader);
                            }
                            catch (XmlException)
                            {
                                // An existing file that is not well-formed XML ends the write
                                // silently and leaves the file as it was; other exceptions become
                                // the WriteFile client exception below.
                                return;
                            }
                        }
                    }

                    // Creates the root element for a new, empty document; the lookup and append
                    // that follow expect that root to exist.
                    if (document.SelectSingleNode(StringDecoder.Decode("ᒘᓍᓊᓝᓊ")) == null)
                    {
                        XmlNode root = document.CreateElement(StringDecoder.Decode("ᓍᓊᓝᓊ"));
                        document.AppendChild(root);
                    }

                    XmlNode node = document.SelectSingleNode(StringDecoder.Decode("ᒘᓍᓊᓝᓊᒘ") + name);
                    if (node == null)
                    {
                        node = document.CreateElement(name);
                        document.SelectSingleNode(StringDecoder.Decode("ᒘᓍᓊᓝᓊ")).AppendChild(node);
                    }

                    node.InnerText = value;

                    var fileInfo = new FileInfo(FilePath);
                    if (!fileInfo.Directory.Exists)
                    {
                        Directory.CreateDirectory(fileInfo.Directory.FullName);
                    }

                    // StreamWriter replaces the whole file, which is why the existing document is
                    // loaded first: the saved document carries every earlier value plus this one.
                    using (var writer = new StreamWriter(FilePath))
                    {
                        document.Save(writer);
                    }
                }
                catch (Exception)
                {
                    throw new SALicClientException(null, SALicErrorCodes.WriteFile);
                }
            }
        }

        public static void DeleteStoredFile()
        {
            using (new FileStoreLock())
            {
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
            }
        }

        /// <summary>
        /// Inter-process lock around the data file; dispose to release it.
        /// </summary>
        internal class FileStoreLock : IDisposable
        {
            private readonly Semaphore semaphore;
            private static TimeSpan lockTimeout;

            static FileStoreLock()
            {
                SetLockTimeout(TimeSpan.FromSeconds(30d));
            }

            /// <summary>
            /// Opens or creates a named semaphore with one slot and grants full control to the
            /// world SID, so processes under other accounts can share it. It then waits up to the
            /// static timeout, which is 30 seconds unless changed. On timeout the constructor
            /// throws, so no Dispose runs for a slot that was never taken.
            /// </summary>
            internal FileStoreLock()
            {
                bool createdNew;
                var security = new SemaphoreSecurity();
                var rule = new SemaphoreAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), SemaphoreRights.FullControl, AccessControlType.Allow);
                security.AddAccessRule(rule);
                semaphore = new Semaphore(1, 1, StringDecoder.Decode("ᒰᓕᓘᓋᓊᓕᓅᒴᓘᓏᓊᓡᒗᒵᓒᓌᓎᓗᓜᓒᓗᓐᒗᒬᓕᓒᓎᓗᓝᒭᓊᓝᓊ"), out createdNew, security);
                if (!semaphore.WaitOne(GetLockTimeout()))
                {
                    throw new InvalidOperationException(StringDecoder.Decode("ᒬᓘᓞᓕᓍᒉᓗᓘᓝᒉᓛᓎᓊᓍᒉᓌᓕᓒᓎᓗᓝᒉᓍᓊᓝᓊᒗᒉᒼᓎᓖᓊᓙᓑᓘᓛᓎᒉᓝᓒᓖᓎᓍᒉᓘᓞᓝᒗ"));
                }
            }

            public static TimeSpan GetLockTimeout()
            {
                return lockTimeout;
            }

            /// <summary>
            /// The timeout is static, so a new value applies to every lock created later in the
            /// process.
            /// </summary>
            public static void SetLockTimeout(TimeSpan timeout)
            {
                lockTimeout = timeout;
            }

            public void Dispose()
            {
                // Frees the one slot taken in the constructor; disposing the same instance twice
                // would exceed the semaphore's maximum count of one and throw.
                semaphore.Release();
            }
        }
    }
}
