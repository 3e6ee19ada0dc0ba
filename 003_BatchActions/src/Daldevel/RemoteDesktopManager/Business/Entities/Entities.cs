namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A repository of a data source: a separate set of entries.
    /// </summary>
    public class RepositoryEntity
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The logged user as the data source knows it.
    /// </summary>
    public class UserEntity
    {
        public string Name { get; set; }

        public bool IsAdministrator { get; set; }
    }

    /// <summary>
    /// The token of an online data source session; its session key is kept encrypted, as hex.
    /// </summary>
    public class RDMOTokenInfoEntity
    {
        public string SafeSessionKey { get; set; }
    }
}
