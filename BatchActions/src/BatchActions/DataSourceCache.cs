/*
 * Switches the application's current data source and rebuilds the cached connection list it
 * serves. LoadDataSource is the main path. It checks the incoming data source against the stored
 * ID and connection string through IsCachedDataSource, clears session and settings state when they
 * differ, and handles the offline and integrated-security cases. It reloads connections when the
 * data source changed or a reload is due. Its finally block then stores the new cache keys,
 * rebuilds the filtered and sorted cache, writes back loaded connections through ApplyConnections
 * and notifies other components. The methods share the static fields cachedDataSourceId,
 * cachedConnectionString, IsReady, isLoading and connectionCache.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace BatchActions
{
    /// <summary>
    /// Static part of the DataSourceCache
    /// </summary>
    public static partial class DataSourceCache
    {
        /// <summary>
        /// Synchronize a list of connections that needs a write operation
        /// </summary>
        /// <param name="connections"></param>
        private static void ApplyConnections(List<ConnectionItem> connections)
        {
            // A null list means nothing was loaded, so nothing is written.
            if (connections == null)
            {
                return;
            }

            // Writes happen only while the cache is ready.
            if (IsReady)
            {
                try
                {
                    DataSourceLookup.SyncConnections(connections, true);
                }
                catch (OfflineDataSourceException)
                {
                    // On an offline failure the pending changes are rolled back and the cache is
                    // marked not ready. Clearing cachedDataSourceId makes IsCachedDataSource
                    // return false, so the next LoadDataSource treats the same data source as
                    // changed, even though the finally block of LoadDataSource had just stored its
                    // ID.
                    UndoAfterFailed(true);
                    IsReady = false;
                    cachedDataSourceId = null;
                }

            }

        }

        /// <summary>
        /// Resolves the connection through the resolver of its type, if there is one.
        /// </summary>
        /// <param name="connection">The connection to resolve</param>
        /// <returns>The resolved connection, or the given connection when no resolver exists</returns>
        internal static Connection ResolveConnection(Connection connection)
        {
            // The resolver is chosen by both the connection type and the subtype.
            ConnectionResolver resolver = ResolverFactory.GetManager(connection.ConnectionType, connection.ConnectionSubType);

            if (resolver == null)
            {
                // Without a resolver the same instance comes back unchanged.
                return connection;
            }
            else
            {
                return resolver.GetNonEmbedConnection(connection);
            }
        }

        /// <summary>
        /// Indicates whether the operation is allowed.
        /// </summary>
        /// <returns>Always true</returns>
        private static bool IsAllowed()
        {
            return true;
        }

        /// <summary>
        /// Verify the subscription of a data source.
        /// </summary>
        /// <param name="dataSource">The data source to verify.</param>
        /// <returns>True if the data source is an online data source whose subscription is supported by the current edition, otherwise false.</returns>
        private static bool CheckSubscription(ConnectionStoreBase dataSource)
        {
            // Any data source that is not an RDMOConnectionDataSource fails the check.
            RDMOConnectionDataSource dsRDMO = dataSource as RDMOConnectionDataSource;

            if (dsRDMO == null)
            {
                return false;
            }

            if (!EditionChecker.CanEditProRdmoDevlabsDataSource)
            {
                // Only the PRO_1YEAR and PRO_3YEAR subscription types are refused when the edition
                // cannot edit them. The user is shown a message naming the required edition before
                // false is returned.
                if (dsRDMO.SubscriptionType == RDMOSubscriptionType.PRO_1YEAR || dsRDMO.SubscriptionType == RDMOSubscriptionType.PRO_3YEAR)
                {
                    EditionChecker.EditProRDMODatabaseNotEnterprise(string.Format(MsgResources.EnterpriseAndProRDMODatabasesAreOnlySupportedInTheXEdition, EditionChecker.FamilyName));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Empty the saved data source ID and connection string.
        /// </summary>
        public static void ResetCachedIds()
        {
            // With empty keys IsCachedDataSource returns false, so the next load counts as a data
            // source change.
            cachedDataSourceId = String.Empty;
            cachedConnectionString = String.Empty;
        }

        /// <summary>
        /// Load a data source and make it the current data source.
        /// </summary>
        /// <param name="dataSource">The data source to load.</param>
        /// <returns>True if the data source was loaded.</returns>
        public static bool LoadDataSource(ConnectionStoreBase dataSource)
        {
            List<ConnectionItem> connections = null;
            bool dataSourceChanged = false;

            using (Profiler.Group(String.Format(StringTable.GetString(900762), dataSource, dataSource.TypeName, GetConnectionDescription()), true, ProfilerLevel.Normal))
            {
                // The refresh timer is switched off at the start of each load.
                refreshTimer.Enabled = false;

                try
                {
                    // The data source becomes current before any check, so it stays current even
                    // when the load is blocked, offline or fails.
                    CurrentDataSource = dataSource;

                    dataSourceChanged = !IsCachedDataSource(dataSource);

                    if (dataSourceChanged)
                    {
                        // A change of data source clears the sessions, the per-type settings and
                        // the cached settings object before anything is loaded.
                        SessionCleaner.Clear();
                        ConnectionTypeSettings.CurrentDataSource.Reset();
                        settings = null;
                    }

                    // A blocked load returns only whether the data source changed, but the finally
                    // block still runs.
                    if (IsLoadBlocked(dataSource))
                    {
                        return dataSourceChanged;
                    }

                    if (DataSourceLookup.IsOfflineMode)
                    {
                        // In offline mode the offline load runs if this is a changed data source
                        // outside an initial load, or if the cache is missing or empty. For
                        // example, on the same data source with 12 cached connections, this
                        // returns false without reloading.
                        if ((!isLoading && dataSourceChanged) || connectionCache == null || connectionCache.Count == 0)
                        {
                            UndoAfterFailed(true);
                            ResetCachedIds();
                            return TryLoadOffline(dataSource, true);
                        }
                        return false;
                    }

                    BeginLoad();

                    // The live store, the sync registry and the sync cache are emptied when the
                    // data source changed, when it lacks intelligent caching, or when its
                    // UserChanges cache constraint holds.
                    if (dataSourceChanged || !dataSource.SupportIntelligentCaching || dataSource.CacheConstraint(ConnectionStoreBase.UserChanges))
                    {
                        UndoAfterFailed(true);
                        ConnectionStore.Connections.Clear();
                        ConnectionRegistry.SyncConnections.Clear();
                        SyncCache.Clear();
                    }

                    // With integrated security, Continue goes on with the load. Answered No, the
                    // password window opens and the load ends: the data source is marked not
                    // ready and cancelled by the user, and the method returns false.
                    if (dataSource is SQLServerConnectionDataSource)
                    {
                        if (((SQLServerConnectionDataSource)dataSource).IntegratedSecurity)
                        {
                            if (HostServices.DialogService.Question(null, StringTable.GetString(900823), UIResources.butContinue, UIResources.butDetails, null) == DialogResult.No)
                            {
                                HostServices.PasswordService.OpenPasswordWindow(StringTable.GetString(900928));
                                IsReady = false;
                                CurrentDataSource.UserCancelled = true;
                                return false;
                            }
                        }
                    }

                    bool result = true;
                    bool hasConnections = false;

                    if (dataSource.EditLimited)
                    {
                        if (!EditionChecker.CanEditProRdmoDevlabsDataSource)
                        {
                            UndoAfterFailed(true);
                            return result || hasConnections;
                        }
                    }

                    // A security change alone is enough to force a reload.
                    bool securityChanged = HasSecurityChanged(dataSource);
                    bool reloadNeeded = IsReloadNeeded(dataSource) || securityChanged;

                    ErrorLogger.Debug(String.Format(StringTable.GetString(901164), dataSourceChanged, securityChanged, reloadNeeded), DebugLevel.Verbose, false);

                    if (dataSourceChanged || reloadNeeded)
                    {
                        connections = LoadConnections(dataSource);
                        hasConnections = !ArrayUtils.IsNullOrEmpty<ConnectionItem>(connections);

                        // Only advanced data sources drop their security settings and lookup cache
                        // on a security change.
                        if (securityChanged)
                        {
                            if (dataSource.IsAdvancedDataSource)
                            {
                                SecuritySettings.Invalidate();
                                DataSourceLookup.ClearCache(dataSource);
                                UndoAfterFailed(true);
                            }
                        }

                        bool cancelled = false;
                        Exception loadError = null;
                        // The lambda records cancellation and errors in captured locals instead of
                        // letting them escape. This lets the same code run either inside the
                        // wait-progress window or directly, and the error is thrown afterwards on
                        // this path so the outer catch handles it.
                        Action loadAction = () =>
                        {
                            try
                            {
                                cancelled = !SynchronizeDataSource(dataSource, securityChanged, reloadNeeded);
                            }
                            catch (Exception loadException)
                            {
                                loadError = loadException;
                            }
                        };

                        if (isLoading)
                        {
                            HostServices.DialogService.ShowWaitProgress(String.Format(MsgResources.LoadingSessionsFromDataSourceX, CurrentDataSource.Name), loadAction, null);
                        }
                        else
                        {
                            loadAction.Invoke();
                        }

                        if (loadError != null)
                        {
                            throw loadError;
                        }

                        if (cancelled)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Without a reload the result depends on ApplySecurityAndNotify, because
                        // hasConnections stays false.
                        result = false;
                    }

                    // Having connections with security applied makes the load count as successful.
                    if (ApplySecurityAndNotify(dataSource))
                    {
                        result = true;
                    }

                    return result || hasConnections;
                }
                catch (Exception ex)
                {
                    // Exceptions the filter does not handle are logged and reported as a failed
                    // load.
                    if (!ExceptionFilter.IsHandled(ex))
                    {
                        ErrorLogger.LogException(ex);
                        return false;
                    }

                    // A handled error on an unchanged, ready data source reports whether offline
                    // mode is active. Any other handled error reports true.
                    if (!dataSourceChanged && IsReady)
                    {
                        return DataSourceLookup.IsOfflineMode;
                    }
                    return true;
                }
                finally
                {
                    // Runs even on early returns and failures, so the next call compares against
                    // this data source. The connection string is stored lower-cased, and
                    // IsCachedDataSource compares it ignoring case.
                    cachedDataSourceId = dataSource.ID.ToString();
                    cachedConnectionString = dataSource.ConnectionString.ToLowerInvariant();

                    RepositoryLabels.Update(null);

                    if (connectionCache != null)
                    {
                        // The current cache contents are filtered for the offline state, passed
                        // through the connection filter and sorted. This happens before
                        // UndoAfterFailed(false) runs, and the result is added back only when it
                        // is not empty.
                        Connection[] sort = FilterConnections(connectionCache.GetConnections(), DataSourceLookup.IsOfflineMode);
                        sort = ConnectionFilter.FilterConnections(sort);
                        sort = SortConnections(sort);

                        UndoAfterFailed(false);

                        if (!ArrayUtils.IsNullOrEmpty(sort))
                        {
                            connectionCache.AddConnections(sort);
                        }

                        ConnectionRegistry.ConnectionsHasBeenUpdated(connectionCache.Connections);
                    }
                    // This runs after the cache keys are stored, so an offline failure inside it
                    // overrides the stored ID.
                    ApplyConnections(connections);

                    DataSourceRegistry.OnDataChange(dataSource);

                    UpdateVariables();
                    SecuritySettings.OnDataSourceChanged();

                    // isLoading is cleared after every call, so later loads run synchronization
                    // without the wait window.
                    isLoading = false;

                    ConnectionTracker.Refresh();

                    // Aggregates are reloaded and the synchronization item erased only when the
                    // cache is ready.
                    if (IsReady)
                    {
                        DataSourceLookup.ReloadAggregates();
                        EraseSynchronizationItem();
                    }
                }
            }
        }

        #region load sync
        private static bool IsCachedDataSource(ConnectionStoreBase dataSource)
        {
            if (dataSource == null)
            {
                return false;
            }

            // With no stored ID, no data source counts as cached.
            if (String.IsNullOrEmpty(cachedDataSourceId))
            {
                return false;
            }

            // Both the ID and the connection string must match, ignoring case. For example, a
            // stored ID "ab12" matches "AB12", but a different connection string still makes the
            // data source count as changed.
            if (!String.Equals(cachedDataSourceId, dataSource.ID.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (!String.Equals(cachedConnectionString, dataSource.ConnectionString, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }

        private static void EnsureOnline(ConnectionStoreBase dataSource)
        {
            if (dataSource == null)
            {
                return;
            }

            // Every failure here is reported by throwing OfflineDataSourceException rather than by
            // a return value.
            if (!ConnectionTypeSettings.IsOnline(dataSource))
            {
                if (DataSourceLookup.IsTemporaryDataSource(dataSource))
                {
                    // For a temporary data source, automatic offline mode or a Yes answer switches
                    // to the temporary copy. The cache is marked ready if offline mode took
                    // effect, and the method still throws so the online load stops. A No answer
                    // falls through to the caution message and the same exception.
                    if (dataSource.AutoGoOffline || HostServices.DialogService.Question(MsgResources.TheDataSourceIsOfflineDoYouWantToConnectInOfflineMode) == DialogResult.Yes)
                    {
                        dataSource.HasVerifiedPromptForOfflineMode = true;
                        DataSourceLookup.GetTempDataSource(dataSource, true);
                        if (DataSourceLookup.IsOfflineMode)
                        {
                            IsReady = true;
                        }

                        throw new OfflineDataSourceException();
                    }
                }
                HostServices.DialogService.Caution(MsgResources.TheDataSourceIsOffline, false);
                throw new OfflineDataSourceException();
            }

            // An online data source whose load is blocked is also treated as offline.
            if (IsLoadBlocked(dataSource))
            {
                throw new OfflineDataSourceException();
            }
        }


        private static bool ApplySecurityAndNotify(ConnectionStoreBase dataSource)
        {
            // Without connections nothing is applied, and LoadDataSource gets false.
            if (!HasConnections(dataSource))
            {
                return false;
            }

            using (Profiler.Group(StringTable.GetString(901267), true, ProfilerLevel.Normal))
            {
                // The identity access controls of the data source become the active access
                // control. The stopwatch of every cached connection is then reset.
                SecurityContext.AccessControl = dataSource.Security.GetIdentityAccessControls();

                connectionCache.Connections.ForEach(c => c.StopWatchReset());
            }
            return true;
        }
        #endregion
    }
}
