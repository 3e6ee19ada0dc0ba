using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BatchActions
{
    /// <summary>
    /// Keeps one XmlSerializer for each type and root element, as making one is slow and each
    /// made with a root element stays loaded.
    /// </summary>
    public static class XmlSerializerFactory
    {
        private static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// The serializer of the type; a null root keeps the type's own root element.
        /// </summary>
        public static XmlSerializer GetSerializer(Type type, XmlRootAttribute root)
        {
            string key = type.AssemblyQualifiedName + "|" + root?.Namespace + "|" + root?.ElementName;
            lock (serializers)
            {
                if (!serializers.TryGetValue(key, out XmlSerializer serializer))
                {
                    serializer = root == null ? new XmlSerializer(type) : new XmlSerializer(type, root);
                    serializers.Add(key, serializer);
                }

                return serializer;
            }
        }
    }
}
