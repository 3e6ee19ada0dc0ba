using System;
using System.Linq;
using BatchActions;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum UserHasAccessMode
    {
        ReadOnly,
        ReadWrite
    }

    /// <summary>
    /// The program's own rules for data sources: the current one, its security configuration and
    /// the licence that loading needs.
    /// </summary>
    public static class ConnectionTypeSettings
    {
        /// <summary>
        /// The repository id of the entries that only stand for an open session.
        /// </summary>
        public static readonly string SessionPlaceholder = "{SESSION}";

        public static SystemSettings SystemSettings { get; } = new SystemSettings();

        public static ConnectionStoreBase CurrentDataSource => DataSourceCache.CurrentDataSource;

        /// <summary>
        /// Applies the data source's settings to the logged user's security; false when its
        /// security provider is not one the program has.
        /// </summary>
        public static bool InitializeSecurityConfiguration(DataSourceSettings settings)
        {
            if (settings == null || !SessionCleaner.Instance.Validate(CurrentDataSource, settings.SecurityProviderSettings))
            {
                return false;
            }

            SecuritySettings.CustomSecurity.OfflineMode = settings.OfflineMode;
            return true;
        }

        /// <summary>
        /// A local data source needs no licence; the others need a valid one.
        /// </summary>
        public static bool IsLicenseValid()
        {
            return CurrentDataSource == null || !CurrentDataSource.IsAdvancedDataSource || HostServices.License.IsUpgradeCodeValid();
        }

        public static bool IsOnline(ConnectionStoreBase dataSource)
        {
            return dataSource != null && dataSource.IsOnline;
        }
    }

    /// <summary>
    /// What needs no licence is granted; the rest needs a valid upgrade code, which the program
    /// only holds when one was registered.
    /// </summary>
    public static class EditionChecker
    {
        public static string FamilyName => "Enterprise";

        public static bool CanEditProRdmoDevlabsDataSource => HostServices.License.IsUpgradeCodeValid();

        /// <summary>
        /// Without a licence, the trial of the advanced data sources is over.
        /// </summary>
        public static bool IsTrialExpired => !HostServices.License.IsUpgradeCodeValid();

        /// <summary>
        /// Tells the user that the data source needs another edition; the edition is not granted.
        /// </summary>
        public static bool EditProRDMODatabaseNotEnterprise(string message)
        {
            HostServices.DialogService.ShowWarning(message);
            return false;
        }
    }

    /// <summary>
    /// The logged user and his rights. A local user logs in as himself, with every right.
    /// </summary>
    public static class SecuritySettings
    {
        private static UserEntity userEntity;

        public static CustomSecuritySettings CustomSecurity { get; } = new CustomSecuritySettings();

        public static bool IsAdministrator => RefreshUserEntity().IsAdministrator;

        public static string LoggedUserName => UserInformation.Username;

        public static Guid UserInfoID => new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(LoggedUserName)));

        public static UserInformationSettings UserInformation { get; } = new UserInformationSettings();

        public static string Username => LoggedUserName;

        /// <summary>
        /// Administrators may change any status; others those of entries that no one else locked.
        /// </summary>
        public static bool CanChangeStatus(Connection connection)
        {
            return IsAdministrator || string.IsNullOrEmpty(connection.StatusLockedBy) || connection.StatusLockedBy == LoggedUserName;
        }

        /// <summary>
        /// Forgets the user entity, so the next use reads it again.
        /// </summary>
        public static void Invalidate()
        {
            userEntity = null;
        }

        public static void OnDataSourceChanged()
        {
            Invalidate();
            CustomSecurity.OfflineMode = DataSourceCache.CurrentDataSource?.OfflineMode ?? OfflineMode.Disabled;
        }

        public static UserEntity RefreshUserEntity()
        {
            return userEntity ?? (userEntity = new UserEntity { Name = LoggedUserName, IsAdministrator = UserInformation.IsAdministrator });
        }

        public static bool UserHasAccessToDataSource(UserEntity user, UserHasAccessMode mode)
        {
            return user != null && user.Name == LoggedUserName;
        }

        /// <summary>
        /// A data source that asks for a login needs the user to have given a password.
        /// </summary>
        public static bool ValidatePassword(ConnectionStoreBase dataSource)
        {
            return !dataSource.LoginRequired || !string.IsNullOrEmpty(UserInformation.Password);
        }

        public class CustomSecuritySettings
        {
            public OfflineMode OfflineMode { get; set; }
        }

        public class UserInformationSettings
        {
            public bool IsAdministrator { get; set; } = true;

            public string Password { get; set; }

            public string Username { get; set; } = Environment.UserName;
        }
    }

    /// <summary>
    /// The session state of a data source, and its security provider's check.
    /// </summary>
    public class SessionCleaner
    {
        public static SessionCleaner Instance { get; } = new SessionCleaner();

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Drops the open sessions of the data source that is left.
        /// </summary>
        public static void Clear()
        {
            ConnectionList.Clear();
        }

        /// <summary>
        /// The program's only security provider is its default one, named by empty settings or
        /// "Default".
        /// </summary>
        public bool Validate(ISecuredDataSource dataSource, string securityProviderSettings)
        {
            bool valid = string.IsNullOrEmpty(securityProviderSettings) || securityProviderSettings == "Default";
            this.ErrorMessage = valid ? null : "Unknown security provider: " + securityProviderSettings;
            return valid;
        }
    }

    /// <summary>
    /// Asks for the user's credentials when a data source needs a login.
    /// </summary>
    public static class LoginHelper
    {
        public static bool PerformLogin()
        {
            PasswordDialogResult result = HostServices.DialogService.ShowPasswordDialog(SecuritySettings.UserInformation.Username, null, DataSourceCache.CurrentDataSource.Name, null);
            if (result.Cancel)
            {
                return false;
            }

            SecuritySettings.UserInformation.Username = result.UserName;
            SecuritySettings.UserInformation.Password = result.Password;
            SecuritySettings.Invalidate();
            return true;
        }
    }

    /// <summary>
    /// The repositories of the current data source.
    /// </summary>
    public static class RepositoryLabels
    {
        public static string LocalDB => "Local";

        public static RepositoryEntity[] Repositories { get; private set; } = new RepositoryEntity[0];

        public static RepositoryEntity Current { get; private set; }

        public static bool CheckInvariantCultureIgnoreCase(string first, string second)
        {
            return string.Equals(first, second, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// The default repository (an empty id) is always there.
        /// </summary>
        public static bool HasRepository(string id)
        {
            return string.IsNullOrEmpty(id) || Repositories.Any(r => r.ID == id);
        }

        public static void Load(RepositoryEntity[] repositories)
        {
            Repositories = repositories;
        }

        /// <summary>
        /// Makes the repository current; null stands for the current data source's own.
        /// </summary>
        public static void Update(RepositoryEntity repository)
        {
            string id = repository?.ID ?? DataSourceCache.CurrentDataSource?.RepositoryId;
            Current = repository ?? Repositories.FirstOrDefault(r => r.ID == id);
        }
    }
}
