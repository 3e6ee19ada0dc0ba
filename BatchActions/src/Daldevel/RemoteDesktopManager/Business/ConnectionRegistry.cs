using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using BatchActions;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The entries as stored, apart from the sorted ones the program shows.
    /// </summary>
    public static class ConnectionStore
    {
        public static ConnectionCollection Connections { get; } = new ConnectionCollection();
    }

    public class ConnectionCollection : Collection<Connection>
    {
        public void AddRange(IEnumerable<Connection> connections)
        {
            foreach (Connection connection in connections)
            {
                this.Add(connection);
            }
        }
    }

    /// <summary>
    /// Tells the rest of the program that entries changed.
    /// </summary>
    public static class ConnectionRegistry
    {
        public static event Action<IReadOnlyList<Connection>> ConnectionsUpdated;

        /// <summary>
        /// The entries written to their data source by the last synchronization.
        /// </summary>
        public static List<Connection> SyncConnections { get; } = new List<Connection>();

        public static void ConnectionsHasBeenUpdated(List<Connection> connections)
        {
            ConnectionsUpdated?.Invoke(connections);
        }
    }

    public static class DataSourceRegistry
    {
        public static event Action<ConnectionStoreBase> DataChanged;

        public static void OnDataChange(ConnectionStoreBase dataSource)
        {
            DataChanged?.Invoke(dataSource);
        }
    }

    /// <summary>
    /// The sessions open in the program.
    /// </summary>
    public static class ConnectionList
    {
        private static readonly List<Connection> openSessions = new List<Connection>();

        public static IEnumerable<Connection> OpenSessions => openSessions;

        public static void Add(Connection session)
        {
            openSessions.Add(session);
        }

        public static void Clear()
        {
            openSessions.Clear();
        }

        public static void RemoveAll(Predicate<Connection> match)
        {
            openSessions.RemoveAll(match);
        }
    }

    public static class ConnectionTracker
    {
        /// <summary>
        /// Stops tracking the open sessions whose entry is no longer loaded.
        /// </summary>
        public static void Refresh()
        {
            ConnectionList.RemoveAll(s => s.RepositoryID != ConnectionTypeSettings.SessionPlaceholder && DataSourceCache.GetConnectionByID(s.ID, null) == null);
        }
    }

    public static class SyncCache
    {
        public static Connection DefaultConnection { get; set; }

        public static void Clear()
        {
            DefaultConnection = null;
        }
    }

    /// <summary>
    /// Keeps the entries of the current repository.
    /// </summary>
    public static class ConnectionFilter
    {
        public static Connection[] FilterConnections(Connection[] connections)
        {
            string repositoryId = DataSourceCache.CurrentDataSource?.RepositoryId;
            return connections.Where(c => string.IsNullOrEmpty(c.RepositoryID) || c.RepositoryID == repositoryId || c.RepositoryID == ConnectionTypeSettings.SessionPlaceholder).ToArray();
        }
    }

    /// <summary>
    /// Failures that the load reports itself: the data source is offline, or access needs
    /// credentials (whose message is shown here).
    /// </summary>
    public static class ExceptionFilter
    {
        public static bool IsHandled(Exception exception)
        {
            if (exception is AccessRequiredException)
            {
                HostServices.DialogService.ShowError(exception.Message);
                return true;
            }

            return exception is OfflineDataSourceException;
        }
    }

    public static class CachedDelegates
    {
        public static class ConnectionHandlers
        {
            private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Connection));

            /// <summary>
            /// A copy of the entry through its XML form.
            /// </summary>
            public static Connection CreateCacheCopy(Connection connection)
            {
                using (var writer = new StringWriter())
                {
                    serializer.Serialize(writer, connection);
                    return (Connection)serializer.Deserialize(new StringReader(writer.ToString()));
                }
            }

            /// <summary>
            /// Entries that only stand for an open session are not cached.
            /// </summary>
            public static bool IsCacheable(Connection connection)
            {
                return connection.RepositoryID != ConnectionTypeSettings.SessionPlaceholder;
            }

            public static bool IsDefaultConnection(Connection connection)
            {
                return connection.IsDefault;
            }

            public static bool IsStoredConnection(Connection connection)
            {
                return connection.ID != Guid.Empty;
            }
        }
    }

    public static class SecurityContext
    {
        /// <summary>
        /// The identities whose rights apply to what the logged user does.
        /// </summary>
        public static string[] AccessControl { get; set; }
    }

    public static class DelayedUITask
    {
        /// <summary>
        /// Runs the action once, after the delay in milliseconds.
        /// </summary>
        public static void Start(Action action, int delay)
        {
            Timer timer = null;
            timer = new Timer(state =>
            {
                timer.Dispose();
                action();
            }, null, delay, Timeout.Infinite);
        }
    }

    /// <summary>
    /// Loads the data source again in another repository.
    /// </summary>
    public class RetryContext
    {
        public Guid DataSourceId { get; set; }

        public string RepositoryId { get; set; }

        public void Run()
        {
            ConnectionStoreBase dataSource = DataSourceCache.CurrentDataSource;
            if (dataSource == null || dataSource.ID != this.DataSourceId)
            {
                return;
            }

            dataSource.RepositoryId = this.RepositoryId;
            DataSourceCache.ResetCachedIds();
            DataSourceCache.LoadDataSource(dataSource);
        }
    }

    public static class ConnectionHelper
    {
        public static Connection GetResolvedConnection(Connection connection)
        {
            return DataSourceCache.ResolveConnection(connection);
        }
    }

    public static class ResolverFactory
    {
        /// <summary>
        /// The resolver of the entry type; null for a type that has none.
        /// </summary>
        public static ConnectionResolver GetManager(ConnectionType connectionType, string connectionSubType)
        {
            return ServiceLocator.Resolve<ImageRegistry<ConnectionType, ConnectionResolver>>().Find(connectionType, connectionSubType);
        }
    }
}
