using Daldevel.Utils;

namespace RemoteDesktopManager.AddOn.VmrcAddon
{
    /// <summary>
    /// The settings of a VMware remote console session, kept as XML.
    /// </summary>
    public class VmrcConfiguration
    {
        public string Domain { get; set; }

        public string Hostname { get; set; }

        public string Password { get; set; }

        public bool PromptForVMName { get; set; }

        public string UserName { get; set; }

        public string VMid { get; set; }

        public string VMName { get; set; }

        public Daldevel.RemoteDesktopManager.VMWareConsoleType VMWareConsole { get; set; } = VMwareVmrcAddOn.DefaultConsoleType;

        /// <summary>
        /// Null for empty text or text that is not such a configuration.
        /// </summary>
        public static VmrcConfiguration FromXml(string xml)
        {
            return string.IsNullOrEmpty(xml) ? null : SerializationUtils.LoadObjectFromString<VmrcConfiguration>(xml, false);
        }

        public string ToXml()
        {
            return SerializationUtils.SaveObjectToString(this);
        }
    }
}
