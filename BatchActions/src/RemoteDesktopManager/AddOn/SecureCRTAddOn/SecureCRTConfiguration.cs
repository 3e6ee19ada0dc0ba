using Daldevel.Utils;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    /// <summary>
    /// The settings of a SecureCRT session, kept as XML.
    /// </summary>
    public class SecureCRTConfiguration
    {
        public bool NewTab { get; set; }

        public string OtherParameters { get; set; }

        public string Password { get; set; }

        public string SessionName { get; set; }

        public string SharedSessionsDirectory { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Null for empty text or text that is not such a configuration.
        /// </summary>
        public static SecureCRTConfiguration FromXml(string xml)
        {
            return string.IsNullOrEmpty(xml) ? null : SerializationUtils.LoadObjectFromString<SecureCRTConfiguration>(xml, false);
        }

        public string ToXml()
        {
            return SerializationUtils.SaveObjectToString(this);
        }
    }
}
