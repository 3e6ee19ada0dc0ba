using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Daldevel.Resources
{
    /// <summary>
    /// The channel of a Sparkle appcast (an RSS feed): one item a published update, whose
    /// enclosure carries the update's version in the attribute sparkle:version.
    /// </summary>
    [XmlRoot("channel")]
    public class Appcast
    {
        private const string SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";

        /// <summary>
        /// The prefixes of the namespaces that an appcast uses.
        /// </summary>
        public static XmlSerializerNamespaces XmlSerializerNamespaces { get; set; }

        [XmlElement("item")]
        public List<UpdatePost> UpdatePosts { get; set; } = new List<UpdatePost>();

        public class UpdatePost
        {
            [XmlElement("enclosure")]
            public UpdateDetail Detail { get; set; }
        }

        public class UpdateDetail
        {
            [XmlAttribute("version", Namespace = SparkleNamespace)]
            public string VersionText { get; set; }

            /// <summary>
            /// The version of sparkle:version; a missing or malformed one throws.
            /// </summary>
            [XmlIgnore]
            public Version Version => new Version(this.VersionText);
        }
    }
}
