using System;
using System.IO;
using System.Xml.Serialization;

namespace Daldevel.Utils
{
    /// <summary>
    /// Objects to and from XML text.
    /// </summary>
    public static class SerializationUtils
    {
        /// <summary>
        /// Reads an object from XML text; with throwOnError false, text that cannot be read gives
        /// default(T).
        /// </summary>
        public static T LoadObjectFromString<T>(string xml, bool throwOnError)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                }
            }
            catch (Exception) when (!throwOnError)
            {
                return default(T);
            }
        }

        public static string SaveObjectToString(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
