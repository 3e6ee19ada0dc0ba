namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// A repository of a data source: a separate set of entries.
    /// </summary>
    public class RepositoryEntity
    {
        public string ID { get; set; }

        public bool IsAllowedOffline { get; set; } = true;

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

    public enum SubscriptionProductType
    {
        Free,
        Basic,
        Professional,
        Enterprise
    }

    /// <summary>
    /// What a server tells of its data source: its name, rights, usage and subscription.
    /// </summary>
    public class DataSourceInfoEntity
    {
        public bool AllowAttachments { get; set; }

        public bool AllowConnectionLogs { get; set; }

        public bool AllowSharing { get; set; }

        public int AttachmentSize { get; set; }

        public int ConnectionCount { get; set; }

        public string Description { get; set; }

        public System.Guid ID { get; set; }

        public bool IsEnabled { get; set; }

        public bool IsTrial { get; set; }

        public string License { get; set; }

        public System.DateTime? LicenseExpiration { get; set; }

        public int MaxAttachmentSize { get; set; }

        public int MaxConnectionCount { get; set; }

        public int MaxUserCount { get; set; }

        public string Name { get; set; }

        public SubscriptionProductType SubscriptionType { get; set; }

        public int UserCount { get; set; }
    }

    /// <summary>
    /// The logged user's place in an online data source.
    /// </summary>
    public class RDMODataSourceDetailInfo
    {
        public bool IsAdministrator { get; set; }

        public bool IsOwner { get; set; }
    }

    /// <summary>
    /// What a server tells of the login: its versions and the logged user.
    /// </summary>
    public class LoginInformation
    {
        public int DatabaseVersion { get; set; }

        public string ServerVersion { get; set; }

        public LoginUser User { get; set; }
    }

    public class LoginUser
    {
        public UserSecurityInformation UserSecurity { get; set; }
    }

    public class UserSecurityInformation
    {
        public string ServerUserTypeString { get; set; }
    }
}
