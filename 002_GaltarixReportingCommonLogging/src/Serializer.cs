namespace Galtarix.Reporting.Common.Logging
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>Endpoints for serializing and deserializing of XML</summary>
    public class Serializer
    {
        /// <summary>
        /// Desrializes a xml stream into an object using the specified settings
        /// </summary>
        /// <param name="xmlData">Xml data to be converted</param>
        /// <param name="type">Expected type of deserialized object</param>
        /// <param name="nameSpace">Namespace of the deserialized object</param>
        /// <returns>The actual, deserialized object</returns>
        public object Deserialize(string xmlData, Type type, string nameSpace)
        {
            object obj;

            XmlSerializer xmlSerializer = new XmlSerializer(type, nameSpace);
            // The text is encoded as UTF-8 and the reader decodes it again, so an encoding named
            // in the XML declaration does not change how it is read.
            byte[] buf = Encoding.UTF8.GetBytes(xmlData);
            MemoryStream stream = new MemoryStream(buf);
            XmlTextReader xmlReader = new XmlTextReader(new StreamReader(stream));
            // A null resolver stops external entities and DTD references in the data from being
            // fetched while reading.
            xmlReader.XmlResolver = null;

            obj = xmlSerializer.Deserialize(xmlReader);

            stream.Close();

            return obj;
        }

        /// <summary>
        /// Desrializes a xml stream into an object using the specified settings
        /// </summary>
        /// <param name="xmlData">Xml data to be converted</param>
        /// <param name="type">Expected type of deserialized object</param>
        /// <returns>The actual, deserialized object</returns>
        public object Deserialize(string xmlData, Type type)
        {
            object obj;

            XmlSerializer xmlSerializer = new XmlSerializer(type);
            byte[] buf = Encoding.UTF8.GetBytes(xmlData);
            MemoryStream stream = new MemoryStream(buf);
            XmlTextReader xmlReader = new XmlTextReader(new StreamReader(stream));
            xmlReader.XmlResolver = null;

            obj = xmlSerializer.Deserialize(xmlReader);

            stream.Close();

            return obj;
        }

        /// <summary>Serializes the given object into the passed stream using the specified settings</summary>
        /// <param name="stream">Stream to be used for the result</param>
        /// <param name="instance">Instance to serialize</param>
        /// <param name="type">Type of the instance</param>
        public void Serialize(Stream stream, object instance, Type type)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            // The writer is neither flushed nor closed, and the stream stays with the caller.
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);

            writer.Formatting = Formatting.Indented;
            writer.Indentation = 2;
            xmlSerializer.Serialize(writer, instance);
        }

        /// <summary>Serializes the given object into an XML string using the specified settings</summary>
        /// <param name="instance">Instance to serialize</param>
        /// <param name="type">Type of the instance</param>
        /// <returns>Serialized object as a string</returns>
        public string Serialize(object instance, Type type)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(type);
            MemoryStream stream = new MemoryStream();
            XmlTextWriter writer = new XmlTextWriter(stream, Encoding.UTF8);
            StreamReader reader;

            writer.Formatting = Formatting.Indented;
            writer.Indentation = 2;
            // Writing goes through the UTF-8 writer, and the reader later detects the byte order
            // mark so the text comes back intact.
            xmlSerializer.Serialize(writer, instance);

            // The stream must be rewound before reading, or ReadToEnd returns an empty string.
            stream.Position = 0;
            reader = new StreamReader(stream);

            string output = reader.ReadToEnd();

            // Closing the writer also closes the stream it writes to; the reader has already taken
            // all the text by then.
            writer.Close();
            reader.Close();
            stream.Close();

            return output;
        }
    }
}
