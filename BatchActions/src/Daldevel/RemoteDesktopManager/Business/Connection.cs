using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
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

        /// <summary>
        /// The entries nested in this one.
        /// </summary>
        public List<Connection> Children { get; set; } = new List<Connection>();

        public string ConnectionSubType { get; set; }

        public ConnectionType ConnectionType { get; set; }

        public DateTime CreationDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// The credential entry whose credentials the entry uses; empty for none.
        /// </summary>
        public Guid CredentialConnectionID { get; set; }

        public CredentialSettings Credentials { get; set; } = new CredentialSettings();

        public DataEntryConnection DataEntry { get; set; } = new DataEntryConnection();

        public string Description { get; set; }

        public DocumentSettings Document { get; set; } = new DocumentSettings();

        public string Group { get; set; }

        public GroupSettings GroupDetails { get; set; } = new GroupSettings();

        [XmlIgnore]
        public bool HasImage => this.Image != null && this.Image.Length > 0;

        public string Host { get; set; }

        public int HostPort { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();

        /// <summary>
        /// The entry's own image, embedded as the bytes of an image file.
        /// </summary>
        public byte[] Image { get; set; }

        /// <summary>
        /// The key of the entry's custom image: a hash of its embedded image, else of its image
        /// name; null without either.
        /// </summary>
        [XmlIgnore]
        public string ImageMD5
        {
            get
            {
                byte[] source = this.HasImage ? this.Image : this.ImageName == null ? null : Encoding.UTF8.GetBytes(this.ImageName);
                using (var md5 = MD5.Create())
                {
                    return source == null ? null : BitConverter.ToString(md5.ComputeHash(source)).Replace("-", string.Empty);
                }
            }
        }

        /// <summary>
        /// The name of one of the program's images, used as the entry's image.
        /// </summary>
        public string ImageName { get; set; }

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

        public SyncSettings Sync { get; set; } = new SyncSettings();

        public TerminalConnection Terminal { get; set; }

        public ToolSettings Tools { get; set; } = new ToolSettings();

        public VpnSettings VPN { get; set; } = new VpnSettings();

        public void StopWatchReset()
        {
            this.stopWatch.Restart();
        }
    }

    public class ConnectionMetaInformation
    {
        public string ConnectionSubType { get; set; }

        public ContactConnectionType ContactType { get; set; }

        public string Keywords { get; set; } = string.Empty;
    }

    public class CredentialSettings
    {
        public string ConnectionSubType { get; set; }

        public CredentialResolverConnectionType CredentialType { get; set; }
    }

    /// <summary>
    /// The kinds of data that a data entry holds.
    /// </summary>
    public class DataEntryConnection
    {
        public List<DataEntryTypeItem> ConnectionTypes { get; set; } = new List<DataEntryTypeItem>();
    }

    public class DataEntryTypeItem
    {
        public DataEntryConnectionType DataEntryConnectionType { get; set; }

        public string SubConnectionType { get; set; }
    }

    public class DocumentSettings
    {
        public string ConnectionSubType { get; set; }

        public DocumentConnectionType DocumentType { get; set; }
    }

    public class GroupSettings
    {
        public string ConnectionSubType { get; set; }

        public GroupConnectionType GroupType { get; set; }
    }

    public class SyncSettings
    {
        public string ConnectionSubType { get; set; }

        public SyncConnectionType SyncType { get; set; }
    }

    public class ToolSettings
    {
        public ApplicationToolConnectionType ApplicationToolConnectionType { get; set; }

        public string ConnectionSubType { get; set; }

        public SessionToolConnectionType ConnectionType { get; set; }
    }

    public class VpnSettings
    {
        public VPNApplication Application { get; set; }

        public string ApplicationSubType { get; set; }
    }

    /// <summary>
    /// The terminal settings of a terminal entry.
    /// </summary>
    public class TerminalConnection
    {
    }
}
