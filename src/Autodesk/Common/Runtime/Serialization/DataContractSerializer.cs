using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace Autodesk.Common.Runtime.Serialization
{
    /// <summary>
    /// Utility methods that perform serialization and deserialization to and from XML using DataContract.
    /// </summary>
    public static class DataContractSerializer
    {
        /// <summary>
        /// CloseInput is false, so disposing the XmlReader does not close the StringReader. The
        /// outer using block disposes that reader.
        /// </summary>
        private static readonly XmlReaderSettings s_closeInputXmlReader = new XmlReaderSettings { CloseInput = false };

        /// <summary>
        /// Create an XML string representation of the input object, using DataContract serialization.
        /// </summary>
        /// <param name="value">An object you wish to serialize to an XML string.</param>
        /// <returns>A string containing the XML representation.</returns>
        public static string SerializeAsXmlString(object value, Type type)
        {
            // The given type is the root contract. A value of a derived type needs that type
            // registered as a known type.
            var serializer = new System.Runtime.Serialization.DataContractSerializer(type);

            var sb = new StringBuilder();
            using (var writer = XmlWriter.Create(sb))
            {
                serializer.WriteObject(writer, value);
                // The writer is flushed before reading the builder, otherwise buffered output
                // could be missing from the string.
                writer.Flush();

                return sb.ToString();
            }
        }

        /// <summary>
        /// Create an XML string representation of the input object, using DataContract serialization.
        /// </summary>
        /// <param name="value">An object you wish to serialize to an XML string.</param>
        /// <returns>A string containing the XML representation.</returns>
        public static string SerializeAsXmlString(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            // The runtime type is used instead of the static type, so derived objects serialize
            // with their own contract.
            var type = value.GetType();
            return SerializeAsXmlString(value, type);
        }

        /// <summary>
        /// Deserializes the supplied data from a string and returns a Type (T) object.
        /// </summary>
        /// <typeparam name="T">The expected type of the deserialized object.</typeparam>
        /// <param name="data">A string containing XML from which you wish to extract an object.</param>
        /// <returns>The deserialized object.</returns>
        /// <exception cref="ArgumentNullException">If data is a null reference (Nothing in Visual Basic) or an empty
        /// string.</exception>
        public static T DeserializeFromXmlString<T>(string data)
        {
            // Whitespace-only input is also rejected, and it is reported as ArgumentNullException.
            if (string.IsNullOrWhiteSpace(data))
            {
                throw new ArgumentNullException(nameof(data));
            }

            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));

            using (var sr = new StringReader(data))
            using (var xmlReader = XmlReader.Create(sr, s_closeInputXmlReader))
            {
                // The cast throws InvalidCastException if the XML yields an object that is not a
                // T.
                return (T)serializer.ReadObject(xmlReader);
            }
        }
    }
}
