using System;
using System.Diagnostics;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionType
    {
        Group,
        SSHShell,
        Telnet,
        Rlogin,
        Putty,
        ITerm,
        Document,
        Contact,
        CredentialResolver,
        DataEntry,
        SessionTool,
        ApplicationTool,
        Sync,
        VPN,
        RemoteDesktopManagerAddOn,
        RibbonTemplate
    }

    /// <summary>
    /// An entry of a data source: a session, group, credential, document or other kind. Entries
    /// are kept as XML.
    /// </summary>
    public class Connection
    {
        private readonly Stopwatch stopWatch = Stopwatch.StartNew();

        public CheckOutMode CheckOutMode { get; set; }

        public string ConnectionSubType { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// The credential entry whose credentials the entry uses; empty for none.
        /// </summary>
        public Guid CredentialConnectionID { get; set; }

        public string Description { get; set; }

        public string Group { get; set; }

        public string Host { get; set; }

        public int HostPort { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();

        public bool IsDefault { get; set; }

        public TerminalConnection ITerm { get; set; }

        public ConnectionMetaInformation MetaInformation { get; set; } = new ConnectionMetaInformation();

        public DateTime ModifiedDate { get; set; } = DateTime.UtcNow;

        public string Name { get; set; }

        public string RepositoryID { get; set; }

        public ConnectionSecurity Security { get; set; } = new ConnectionSecurity();

        public string Status { get; set; }

        public string StatusLockedBy { get; set; }

        public string StatusMessage { get; set; }

        /// <summary>
        /// How long since the entry was loaded, or since its access was last checked.
        /// </summary>
        [XmlIgnore]
        public TimeSpan StopWatchElapsed => this.stopWatch.Elapsed;

        public TerminalConnection Terminal { get; set; }

        public void StopWatchReset()
        {
            this.stopWatch.Restart();
        }
    }

    public class ConnectionMetaInformation
    {
        public string Keywords { get; set; } = string.Empty;
    }

    /// <summary>
    /// The terminal settings of a terminal entry.
    /// </summary>
    public class TerminalConnection
    {
    }
}
