/*
 * Builds a set of integration messages from the XML files in a directory. Each file's root element
 * decides whether it becomes a BatchEdit, a KcBatchAction or an AdminAction, and the object is
 * stored under its own ID. Receive fills this dictionary on the first call and returns the same
 * one on every later call. Confirm and Reject do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Galtarix.Reporting.Integration.DTO;
using Galtarix.Reporting.Integration.DTO.Interfaces;

namespace Galtarix.Reporting.ETLAgent.Core.DataAccess
{
    class TestReceiver
    {
        private const string IntegrationNamespace = "www.galtarix.com/reporting/integration";

        private Dictionary<string, object> _rv;
        private string _dataPath = String.Empty;

        public TestReceiver(string dataPath)
        {
            _dataPath = dataPath;
        }

        public IDictionary<string,object> Receive()
        {
            if (_rv != null)
            {
                return _rv;
            }

            _rv = new Dictionary<string, object>();

            string[] files = Directory.GetFiles(_dataPath);
            // Every file is read in each of the 100 passes, so each message is stored 100 times
            // under distinct IDs produced by getId.
            for (int i = 0; i < 100; i++)
            {
                foreach (string file in files)
                {
                    // The ".xml" extension is matched without regard to case. Other files, and XML
                    // whose root matches none of the three prefixes, are skipped.
                    if (file.ToLower().EndsWith(".xml"))
                    {
                        string fileData = File.ReadAllText(file);
                        // The check runs on the trimmed text, so a file that begins with an XML
                        // declaration ("<?xml") matches no branch.
                        if (fileData.Trim().StartsWith("<bat_edi"))
                        {
                            var o = (IBatchEdit)Deserialize(fileData, typeof(BatchEdit), IntegrationNamespace);
                            o.BatchEditId = getId(_rv, o.BatchEditId);

                            _rv.Add(o.BatchEditId, o);
                        }
                        else if (fileData.Trim().StartsWith("<kc_bat_act"))
                        {
                            var o = (IKcBatchAction)Deserialize(fileData, typeof(KcBatchAction), IntegrationNamespace);
                            o.KcBatchActionId = getId(_rv, o.KcBatchActionId);

                            _rv.Add(o.KcBatchActionId, o);
                        }
                        else if (fileData.Trim().StartsWith("<adm_act"))
                        {
                            var o = (IAdminAction)Deserialize(fileData, typeof(AdminAction), IntegrationNamespace);
                            o.AdminActionId = getId(_rv, o.AdminActionId);

                            _rv.Add(o.AdminActionId, o);
                        }
                    }
                }
                Console.WriteLine("Receiving ... " + i);
            }

            return _rv;
        }

        private string getId(Dictionary<string, object> rv, string p)
        {
            // For an ID "A", the first pass keeps "A", the second gives "A_1", and the third tries
            // "A" then "A_1" and ends on "A_2". If the part after the first underscore is not a
            // number, as in "X_Y", int.Parse throws FormatException.
            string newId = p;
            while (rv.ContainsKey(newId))
            {
                if (newId.IndexOf("_") > -1)
                {
                    string[] tmp = newId.Split('_');
                    if (tmp.Length > 1)
                    {
                        int id = int.Parse(tmp[1]);
                        id++;
                        newId = tmp[0] + "_" + id;
                    }
                }
                else
                {
                    newId = p + "_" + "1";
                }
            }
            return newId;
        }

        public void Confirm(Dictionary<string, bool> response)
        {
            
        }

        public void Reject(Dictionary<string, bool> response)
        {

        }


        public object Deserialize(string xmlData, Type type, string nameSpace)
        {
            object returnMessage;
            var serializer = new XmlSerializer(type, nameSpace);
            var byteArray = Encoding.UTF8.GetBytes(xmlData);
            var strm = new MemoryStream(byteArray);
            var xmlReader = new XmlTextReader(new StreamReader(strm));
            // With no resolver, external resources named in the XML, such as DTDs, are not
            // fetched.
            xmlReader.XmlResolver = null;

            returnMessage = serializer.Deserialize(xmlReader);
            strm.Close();
            return returnMessage;
        }

    }
}
