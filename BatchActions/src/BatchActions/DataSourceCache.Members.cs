using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;

namespace BatchActions
{
    /// <summary>
    /// The state of the cache: the current data source, its settings and the cached entries.
    /// </summary>
    public static partial class DataSourceCache
    {
        private static readonly ConnectionCache connectionCache = new ConnectionCache();

        private static readonly List<ConnectionItem> pendingWrites = new List<ConnectionItem>();

        /// <summary>
        /// Checks for changes of the current data source while the main window's message loop runs.
        /// </summary>
        private static readonly System.Windows.Forms.Timer refreshTimer = CreateRefreshTimer();

        private static string cachedDataSourceId;

        private static string cachedConnectionString;

        private static DataSourceSettings dataSourceSettings;

        private static bool isLoading;

        private static object settings;

        /// <summary>
        /// The entries of the current data source, sorted, as the program shows them.
        /// </summary>
        public static IReadOnlyList<Connection> Connections => connectionCache.Connections;

        public static ConnectionStoreBase CurrentDataSource { get; private set; }

        public static DataSourceSettings DataSourceSettings => dataSourceSettings;

        public static bool IsReady { get; private set; }

        /// <summary>
        /// A new entry of the type; with addToCache it is also put among the cached entries.
        /// </summary>
        public static Connection BuildSession(ConnectionType connectionType, bool addToCache)
        {
            var connection = new Connection { ConnectionType = connectionType, RepositoryID = CurrentDataSource?.RepositoryId };
            if (addToCache)
            {
                connectionCache.AddOrReplace(connection);
            }

            return connection;
        }

        public static Connection FindConnectionByName(string name)
        {
            return connectionCache.Connections.FirstOrDefault(c => c.Name == name);
        }

        public static Connection GetConnectionByID(Guid id, string repositoryId)
        {
            return connectionCache.Connections.FirstOrDefault(c => c.ID == id && (repositoryId == null || c.RepositoryID == repositoryId));
        }

        public static Connection GetSession(string id)
        {
            return connectionCache.Connections.FirstOrDefault(c => string.Equals(c.ID.ToString(), id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Writes a new entry to the data source and the cache. In offline mode the write waits for
        /// the next online load of the data source.
        /// </summary>
        public static void SaveConnection(ConnectionStoreBase dataSource, Connection connection, object owner, ConnectionDataSourceDestination destination, bool refresh)
        {
            Store(dataSource, connection, refresh);
        }

        /// <summary>
        /// Writes a changed entry to the data source and the cache, as SaveConnection does.
        /// </summary>
        public static void UpdateConnection(ConnectionStoreBase dataSource, Connection connection, object owner, ConnectionDataSourceDestination destination, bool refresh)
        {
            Store(dataSource, connection, refresh);
        }

        private static void AddToUnsortedConnections(ConnectionStoreBase dataSource, Connection[] connections, bool replace)
        {
            if (replace)
            {
                connectionCache.Clear();
            }

            connectionCache.AddRange(BuildCacheItems(connections, false));
        }

        /// <summary>
        /// Adds the entries to the cache and writes them to the data source's offline file.
        /// </summary>
        private static void AddToUnsortedConnectionsAndJournal(ConnectionStoreBase dataSource, Connection[] connections)
        {
            AddToUnsortedConnections(dataSource, connections, true);
            DataSourceLookup.WriteOfflineConnections(dataSource, connections);
        }

        private static void BeginLoad()
        {
            isLoading = true;
        }

        private static CacheItem[] BuildCacheItems(Connection[] connections, bool offline)
        {
            return connections.Select(c => new CacheItem(c, offline)).ToArray();
        }

        private static System.Windows.Forms.Timer CreateRefreshTimer()
        {
            var timer = new System.Windows.Forms.Timer { Interval = 5 * 60 * 1000 };
            timer.Tick += (sender, e) =>
            {
                if (IsReady && IsReloadNeeded(CurrentDataSource))
                {
                    LoadDataSource(CurrentDataSource);
                }
            };
            return timer;
        }

        /// <summary>
        /// Forgets the entries synchronized by the last load, once the data source is ready.
        /// </summary>
        private static void EraseSynchronizationItem()
        {
            ConnectionRegistry.SyncConnections.Clear();
        }

        /// <summary>
        /// In offline mode only the entries read from the offline file and those of the current
        /// data source remain.
        /// </summary>
        private static Connection[] FilterConnections(CacheItem[] items, bool offlineMode)
        {
            return items.Where(i => !offlineMode || i.Offline || i.DataSourceId == CurrentDataSource?.ID).Select(i => i.Connection).ToArray();
        }

        private static string GetConnectionDescription()
        {
            return connectionCache.Count + " cached entries";
        }

        private static bool HasConnections(ConnectionStoreBase dataSource)
        {
            return connectionCache.Count > 0;
        }

        private static bool HasSecurityChanged(ConnectionStoreBase dataSource)
        {
            return dataSourceSettings != null && dataSourceSettings.SecurityProviderSettings != dataSource.SecurityProviderSettings;
        }

        /// <summary>
        /// A data source that its user cancelled stays blocked until it is selected anew.
        /// </summary>
        private static bool IsLoadBlocked(ConnectionStoreBase dataSource)
        {
            return dataSource.UserCancelled;
        }

        /// <summary>
        /// Needed when nothing is cached or the stored entries changed since they were read.
        /// </summary>
        private static bool IsReloadNeeded(ConnectionStoreBase dataSource)
        {
            byte[] signature = dataSource.ComputeSignature();
            return connectionCache.Count == 0 || signature == null || dataSource.CacheSignature == null || !signature.SequenceEqual(dataSource.CacheSignature);
        }

        /// <summary>
        /// Takes the writes made while the data source was offline, to be written now.
        /// </summary>
        private static List<ConnectionItem> LoadConnections(ConnectionStoreBase dataSource)
        {
            List<ConnectionItem> items = pendingWrites.Where(i => i.DataSourceId == dataSource.ID).ToList();
            pendingWrites.RemoveAll(items.Contains);
            return items;
        }

        private static bool PerformLoadRepository(ConnectionStoreBase dataSource)
        {
            RepositoryLabels.Load(dataSource.Security.Repositories.ToArray());
            return true;
        }

        private static Connection[] SortConnections(Connection[] connections)
        {
            return connections.OrderBy(c => c.Group, StringComparer.OrdinalIgnoreCase).ThenBy(c => c.Name, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        private static void Store(ConnectionStoreBase dataSource, Connection connection, bool refresh)
        {
            connection.ModifiedDate = DateTime.UtcNow;
            if (DataSourceLookup.IsOfflineMode)
            {
                pendingWrites.Add(new ConnectionItem(dataSource.ID, connection));
            }
            else
            {
                dataSource.SaveConnection(connection);
            }

            connectionCache.AddOrReplace(connection);
            if (!dataSource.CachingEnabled)
            {
                DataSourceLookup.WriteOfflineConnections(dataSource, connectionCache.GetConnections().Select(i => i.Connection).ToArray());
            }

            if (refresh)
            {
                ConnectionRegistry.ConnectionsHasBeenUpdated(connectionCache.Connections);
            }
        }

        /// <summary>
        /// Runs the load of the data source; false when it stopped before the data source was
        /// ready.
        /// </summary>
        private static bool SynchronizeDataSource(ConnectionStoreBase dataSource, bool securityChanged, bool reloadNeeded)
        {
            LoadDataSource(dataSource, securityChanged || reloadNeeded);
            refreshTimer.Enabled = IsReady;
            return IsReady;
        }

        /// <summary>
        /// Drops the sorted entries; with all, the cached entries too.
        /// </summary>
        private static void UndoAfterFailed(bool all)
        {
            connectionCache.Connections.Clear();
            if (all)
            {
                connectionCache.Clear();
            }
        }

        /// <summary>
        /// Sets the variables that the sessions started from the program inherit.
        /// </summary>
        private static void UpdateVariables()
        {
            Environment.SetEnvironmentVariable("DATASOURCE_NAME", CurrentDataSource?.Name);
            Environment.SetEnvironmentVariable("DATASOURCE_REPOSITORY", CurrentDataSource?.RepositoryId);
        }

        private sealed class CacheItem
        {
            public CacheItem(Connection connection, bool offline)
            {
                this.Connection = connection;
                this.Offline = offline;
                this.DataSourceId = CurrentDataSource?.ID;
            }

            public Connection Connection { get; set; }

            /// <summary>
            /// The data source that was current when the entry was cached.
            /// </summary>
            public Guid? DataSourceId { get; }

            public bool Offline { get; }
        }

        /// <summary>
        /// The cached entries in storage order, and the sorted list built from them.
        /// </summary>
        private sealed class ConnectionCache
        {
            private readonly List<CacheItem> items = new List<CacheItem>();

            public List<Connection> Connections { get; } = new List<Connection>();

            public int Count => this.items.Count;

            public void AddConnections(Connection[] connections)
            {
                this.Connections.AddRange(connections);
            }

            public void AddOrReplace(Connection connection)
            {
                CacheItem item = this.items.FirstOrDefault(i => i.Connection.ID == connection.ID);
                int index = this.Connections.FindIndex(c => c.ID == connection.ID);
                if (item == null)
                {
                    this.items.Add(new CacheItem(connection, false));
                    this.Connections.Add(connection);
                    return;
                }

                item.Connection = connection;
                if (index >= 0)
                {
                    this.Connections[index] = connection;
                }
            }

            public void AddRange(IEnumerable<CacheItem> cacheItems)
            {
                this.items.AddRange(cacheItems);
            }

            public void Clear()
            {
                this.items.Clear();
                this.Connections.Clear();
            }

            public CacheItem[] GetConnections()
            {
                return this.items.ToArray();
            }
        }
    }
}
