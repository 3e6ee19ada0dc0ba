namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// An entry of a data source: a session, group, credential, document or other kind.
    /// </summary>
    public class Connection
    {
        public ConnectionMetaInformation MetaInformation { get; set; } = new ConnectionMetaInformation();

        public string Name { get; set; }

        public string StatusMessage { get; set; }
    }

    public class ConnectionMetaInformation
    {
        public string Keywords { get; set; } = string.Empty;
    }
}
