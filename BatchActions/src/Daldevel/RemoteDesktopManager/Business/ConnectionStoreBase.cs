using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceType
    {
        SQLite,
        SQLServer,
        DaldevelServer,
        SelfHostedServer
    }

    public enum SessionCachingType
    {
        None,
        Full,
        Intelligent
    }

    public enum OfflineMode
    {
        Disabled,
        ReadOnly,
        Cached
    }

    public enum DefaultBoolean
    {
        Default,
        True,
        False
    }

    /// <summary>
    /// A data source whose access is secured by a security provider.
    /// </summary>
    public interface ISecuredDataSource
    {
    }

    /// <summary>
    /// The settings a data source keeps for itself: its offline mode and its security provider.
    /// </summary>
    public class DataSourceSettings
    {
        public OfflineMode OfflineMode { get; set; }

        public string SecurityProviderSettings { get; set; }
    }

    /// <summary>
    /// A setting (column) or default item that a data source registers when it is created.
    /// </summary>
    public class RegisteredItem
    {
        public RegisteredItem(string name, bool required, object defaultValue)
        {
            this.Name = name;
            this.Required = required;
            this.DefaultValue = defaultValue;
        }

        public object DefaultValue { get; }

        public string Name { get; }

        public bool Required { get; }
    }

    /// <summary>
    /// A store of entries: a database, a file or a server. Creating one registers its settings
    /// (RegisterColumns) and its default items (RegisterDefaultItems, closed by RegisterFinalItem).
    /// </summary>
    public abstract class ConnectionStoreBase : ISecuredDataSource
    {
        /// <summary>
        /// The cache constraint that applies when the entries were read for another user.
        /// </summary>
        public static readonly object UserChanges = new object();

        private readonly List<RegisteredItem> columns = new List<RegisteredItem>();

        private readonly List<RegisteredItem> defaultItems = new List<RegisteredItem>();

        private string cacheUser;

        protected ConnectionStoreBase()
        {
            this.State = new DataSourceState(this);
            this.RegisterColumns();
            this.RegisterDefaultItems();
        }

        public DefaultBoolean AllowCustomImage { get; set; }

        public bool AllowCustomImageDefaultValue { get; set; } = true;

        public bool AutoGoOffline { get; set; }

        /// <summary>
        /// A signature of the stored entries as they were when last read; null before that.
        /// </summary>
        public byte[] CacheSignature { get; protected set; }

        public string CacheMode => this.SessionCaching.ToString();

        public bool CachingEnabled { get; set; }

        public IReadOnlyList<RegisteredItem> Columns => this.columns;

        public virtual string ConnectionString { get; set; } = string.Empty;

        /// <summary>
        /// The time of the data source's clock: this machine's for a local data source.
        /// </summary>
        public virtual DateTime CurrentUtcTime => DateTime.UtcNow;

        public IReadOnlyList<RegisteredItem> DefaultItems => this.defaultItems;

        public bool DefaultItemsComplete { get; private set; }

        public string DefaultGroupID { get; set; } = string.Empty;

        public abstract DataSourceType DataSourceType { get; }

        public bool EditLimited { get; set; }

        public bool HasPromptedForMasterKey { get; set; }

        public bool HasVerifiedPromptForOfflineMode { get; set; }

        public Guid ID { get; set; } = Guid.NewGuid();

        public bool IsAdvancedDataSource => this.DataSourceType != DataSourceType.SQLite;

        /// <summary>
        /// Whether the data source can be reached now.
        /// </summary>
        public virtual bool IsOnline => true;

        public bool LoginRequired { get; set; }

        public string Name { get; set; }

        public OfflineMode OfflineMode { get; set; }

        /// <summary>
        /// How many callers have the data source suspended; changes are not watched for while it
        /// is above zero.
        /// </summary>
        public int SuspendDepth { get; private set; }

        /// <summary>
        /// The current repository; null for the default one.
        /// </summary>
        public Entities.RepositoryEntity Repository => this.Security.GetRepositoryEntityById(this.RepositoryId);

        public string RepositoryId { get; set; } = string.Empty;

        public DataSourceSecurity Security { get; } = new DataSourceSecurity();

        public string SecurityProviderSettings { get; set; } = string.Empty;

        public SessionCachingType SessionCaching => !this.CachingEnabled ? SessionCachingType.None : this.SupportIntelligentCaching ? SessionCachingType.Intelligent : SessionCachingType.Full;

        public DataSourceState State { get; }

        public bool SupportIntelligentCaching { get; set; }

        public bool SupportMasterKey { get; set; }

        public bool SupportOfflineMode { get; set; }

        public virtual string TypeName => this.DataSourceType.ToString();

        public bool UserCancelled { get; set; }

        /// <summary>
        /// True for the UserChanges constraint when the entries were last read for another user
        /// than the one logged in now.
        /// </summary>
        public bool CacheConstraint(object constraint)
        {
            return constraint == UserChanges && this.cacheUser != null && this.cacheUser != SecuritySettings.LoggedUserName;
        }

        /// <summary>
        /// Reads every entry of the data source, in storage order.
        /// </summary>
        public Connection[] GetUnsortedConnectionItems()
        {
            Connection[] connections = this.ReadConnections();
            this.cacheUser = SecuritySettings.LoggedUserName;
            this.CacheSignature = this.ComputeSignature();
            return connections;
        }

        /// <summary>
        /// A signature of what is stored now; a reload is needed when it differs from
        /// CacheSignature.
        /// </summary>
        public virtual byte[] ComputeSignature()
        {
            return null;
        }

        public DataSourceSettings LoadSettings()
        {
            return new DataSourceSettings { OfflineMode = this.OfflineMode, SecurityProviderSettings = this.SecurityProviderSettings };
        }

        public void SuspendDataSource()
        {
            this.SuspendDepth++;
        }

        /// <summary>
        /// Forgets what the program learnt of the data source in its last session.
        /// </summary>
        public void Reset()
        {
            this.HasPromptedForMasterKey = false;
            this.HasVerifiedPromptForOfflineMode = false;
            this.UserCancelled = false;
            this.CacheSignature = null;
            this.cacheUser = null;
        }

        public void ResumeDataSource()
        {
            this.SuspendDepth = Math.Max(0, this.SuspendDepth - 1);
        }

        /// <summary>
        /// Writes an entry, adding it or replacing the one with its ID.
        /// </summary>
        public virtual void SaveConnection(Connection connection)
        {
            throw new NotSupportedException(this.TypeName + " data sources keep no entries here.");
        }

        public override string ToString()
        {
            return this.Name;
        }

        public virtual bool Validate()
        {
            return !string.IsNullOrEmpty(this.Name);
        }

        protected void AddDataSourceParameter(string name, bool required, object defaultValue)
        {
            this.columns.Add(new RegisteredItem(name, required, defaultValue));
        }

        protected virtual Connection[] ReadConnections()
        {
            throw new NotSupportedException(this.TypeName + " data sources keep no entries here.");
        }

        protected virtual void RegisterColumns()
        {
        }

        protected virtual void RegisterDefaultItems()
        {
        }

        /// <summary>
        /// Registers the last default item, which completes them.
        /// </summary>
        protected void RegisterFinalItem(string name, bool required, object defaultValue)
        {
            this.RegisterItem(name, required, defaultValue);
            this.DefaultItemsComplete = true;
        }

        protected void RegisterItem(string name, bool required, object defaultValue)
        {
            this.defaultItems.Add(new RegisteredItem(name, required, defaultValue));
        }
    }

    /// <summary>
    /// The access controls and repositories of a data source.
    /// </summary>
    public class DataSourceSecurity
    {
        public List<Entities.RepositoryEntity> Repositories { get; } = new List<Entities.RepositoryEntity>();

        /// <summary>
        /// The rights of the logged user on this data source: a local data source grants all.
        /// </summary>
        public string[] GetIdentityAccessControls()
        {
            return new[] { SecuritySettings.LoggedUserName };
        }

        public Entities.RepositoryEntity GetRepositoryEntityById(string id)
        {
            return this.Repositories.FirstOrDefault(r => r.ID == id);
        }
    }
}
