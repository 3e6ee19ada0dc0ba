using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BatchActions;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The offline side of the data sources: whether the program runs offline, and the offline
    /// file of each data source (its entries as XML, written by the last successful load).
    /// </summary>
    public static class DataSourceLookup
    {
        private static readonly XmlSerializer offlineSerializer = new XmlSerializer(typeof(Connection[]));

        private static readonly Dictionary<string, int> aggregates = new Dictionary<string, int>();

        /// <summary>
        /// The number of stored entries per group, as counted by the last ReloadAggregates.
        /// </summary>
        public static IReadOnlyDictionary<string, int> Aggregates => aggregates;

        /// <summary>
        /// The offline mode the current data source allows: none without a data source.
        /// </summary>
        public static OfflineMode CurrentOfflineMode => DataSourceCache.CurrentDataSource?.OfflineMode ?? OfflineMode.Disabled;

        /// <summary>
        /// True when the security configuration of the data source could not be set up.
        /// </summary>
        public static bool DataSourceConfigurationAccessRefused { get; private set; }

        public static bool IsOffline => IsOfflineMode;

        /// <summary>
        /// True when the current data source cannot be reached and allows an offline mode.
        /// </summary>
        public static bool IsOfflineMode => CurrentOfflineMode != OfflineMode.Disabled && !ConnectionTypeSettings.IsOnline(DataSourceCache.CurrentDataSource);

        /// <summary>
        /// Deletes the offline file of the data source.
        /// </summary>
        public static void ClearCache(ConnectionStoreBase dataSource)
        {
            File.Delete(GetOfflineFilePath(dataSource));
        }

        public static IEnumerable<Connection> GetOfflineConnections(ConnectionStoreBase dataSource)
        {
            string path = GetOfflineFilePath(dataSource);
            if (!File.Exists(path))
            {
                return new Connection[0];
            }

            using (var stream = File.OpenRead(path))
            {
                return (Connection[])offlineSerializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// The root group of the current data source's entries: the group entry without a name.
        /// </summary>
        public static Connection GetRootGroup(ConnectionStoreBase dataSource)
        {
            return ConnectionQuery.GetConnectionEntryWithParents(new Connection(), false, true).FirstOrDefault();
        }

        public static string GetOfflineFilePath(ConnectionStoreBase dataSource)
        {
            return Path.Combine(ApplicationOptions.DataFolder, "Offline", dataSource.ID + ".xml");
        }

        /// <summary>
        /// Switches the program to the offline copy of the data source.
        /// </summary>
        public static void GetTempDataSource(ConnectionStoreBase dataSource, bool offline)
        {
            dataSource.OfflineMode = offline ? OfflineMode.ReadOnly : OfflineMode.Disabled;
        }

        public static bool IsOfflineModeAllowed(OfflineMode mode)
        {
            return CurrentOfflineMode >= mode;
        }

        /// <summary>
        /// True for a data source that has an offline copy to fall back on.
        /// </summary>
        public static bool IsTemporaryDataSource(ConnectionStoreBase dataSource)
        {
            return File.Exists(GetOfflineFilePath(dataSource));
        }

        public static DataSourceSettings LoadSettings(ConnectionStoreBase dataSource)
        {
            return dataSource.LoadSettings();
        }

        public static void RefreshSecurityConfiguration(ConnectionStoreBase dataSource)
        {
            DataSourceConfigurationAccessRefused = !SessionCleaner.Instance.Validate(dataSource, dataSource.SecurityProviderSettings);
        }

        public static void ReloadAggregates()
        {
            aggregates.Clear();
            foreach (var group in DataSourceCache.Connections.GroupBy(c => c.Group ?? string.Empty))
            {
                aggregates[group.Key] = group.Count();
            }
        }

        /// <summary>
        /// Writes the waiting entries to their data source; a data source that cannot be reached
        /// throws OfflineDataSourceException.
        /// </summary>
        public static bool SyncConnections(List<ConnectionItem> connections, bool notify)
        {
            foreach (ConnectionItem item in connections)
            {
                ConnectionStoreBase dataSource = DataSourceCache.CurrentDataSource;
                if (dataSource == null || dataSource.ID != item.DataSourceId || !ConnectionTypeSettings.IsOnline(dataSource))
                {
                    throw new OfflineDataSourceException();
                }

                dataSource.SaveConnection(item.Connection);
                ConnectionRegistry.SyncConnections.Add(item.Connection);
            }

            if (notify && connections.Count > 0)
            {
                ConnectionRegistry.ConnectionsHasBeenUpdated(ConnectionRegistry.SyncConnections);
            }

            return true;
        }

        /// <summary>
        /// Writes the entries as the data source's offline file.
        /// </summary>
        public static void WriteOfflineConnections(ConnectionStoreBase dataSource, Connection[] connections)
        {
            string path = GetOfflineFilePath(dataSource);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var stream = File.Create(path))
            {
                offlineSerializer.Serialize(stream, connections);
            }
        }
    }

    /// <summary>
    /// An entry waiting to be written to its data source.
    /// </summary>
    public class ConnectionItem
    {
        public ConnectionItem(Guid dataSourceId, Connection connection)
        {
            this.DataSourceId = dataSourceId;
            this.Connection = connection;
        }

        public Connection Connection { get; }

        public Guid DataSourceId { get; }
    }

    public enum ConnectionDataSourceDestination
    {
        Default
    }

    public class OfflineDataSourceException : Exception
    {
    }

    public class AccessRequiredException : Exception
    {
        public AccessRequiredException(string message)
            : base(message)
        {
        }
    }
}
