/*
 * Loads a data source into the static cache and decides whether it may be used. LoadDataSource
 * runs a chain of gates in a fixed order: permission, security settings, login, trial,
 * subscription, validation, licence, password, session provider, user access and repository
 * access. A failing gate either returns early or throws OfflineDataSourceException, and only a
 * full pass fills connection state and sets IsReady. The static field dataSourceSettings is shared
 * by every method here: ApplySecurityProvider or SetSecurityProvider write it, and the load, the
 * session check and the logging helpers read it. TryLoadOffline is a separate path that fills
 * connectionCache and ConnectionStore.Connections from the offline file of a data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;

namespace BatchActions
{
    public static partial class DataSourceCache
    {
        /// <summary>
        /// When p_initSecurity is true, settings are reloaded through ApplySecurityProvider and
        /// connections are fetched and cached at the end. When it is false, the existing
        /// dataSourceSettings are reused, loaded only if null, and the method just sets IsReady.
        /// </summary>
        private static void LoadDataSource(ConnectionStoreBase p_dataSourceToLoad, bool p_initSecurity)
        {
            using (Profiler.StartNew(StringTable.GetString(901322), true, ProfilerLevel.Normal))
            {
                // Clearing IsReady first means every early return or exception below leaves the
                // cache marked as not ready.
                IsReady = false;
                if (!IsAllowed())
                    return;

                if (p_initSecurity)
                {
                    using (Profiler.StartNew(StringTable.GetString(901381), true, ProfilerLevel.Normal))
                    {
                        ApplySecurityProvider(p_dataSourceToLoad);
                    }

                    // ApplySecurityProvider refreshes the security configuration, and a refusal
                    // recorded by that refresh stops the load here without an error.
                    if (DataSourceLookup.DataSourceConfigurationAccessRefused)
                        return;

                    if (!PerformLoadRepository(p_dataSourceToLoad))
                        return;
                }
                else
                {
                    using (Profiler.StartNew(StringTable.GetString(901454), true, ProfilerLevel.Normal))
                    {
                        if (dataSourceSettings == null)
                        {
                            // Settings are loaded only when no earlier call has set them;
                            // otherwise the existing object is used unchanged.
                            dataSourceSettings = p_dataSourceToLoad.LoadSettings();
                        }
                    }

                    // A failed security initialisation throws rather than returning, the same
                    // outcome as in ApplySecurityProvider.
                    if (!ConnectionTypeSettings.InitializeSecurityConfiguration(dataSourceSettings))
                    {
                        throw new OfflineDataSourceException();
                    }
                }

                if (p_dataSourceToLoad.LoginRequired)
                {
                    if (!LoginHelper.PerformLogin())
                        return;
                }

                if (p_dataSourceToLoad.IsAdvancedDataSource)
                {
                    // The trial check applies only to advanced data sources; other types pass even
                    // with an expired trial.
                    if (EditionChecker.IsTrialExpired)
                    {
                        HostServices.DialogService.ShowWarning(string.Format(MsgResources.TheDataSourceXCantBeLoadedWithAnExpiredTrial, p_dataSourceToLoad.Name));
                        return;
                    }
                }

                if (p_dataSourceToLoad.DataSourceType == DataSourceType.DaldevelServer)
                {
                    // The subscription check is made only for the DaldevelServer data source type.
                    if (!CheckSubscription(p_dataSourceToLoad))
                    {
                        return;
                    }
                }

                if (!p_dataSourceToLoad.Validate())
                    return;

                if (!ConnectionTypeSettings.IsLicenseValid())
                {
                    return;
                }

                // A password failure is raised as an exception whose message carries the current
                // username, not as a silent return.
                if (!SecuritySettings.ValidatePassword(p_dataSourceToLoad))
                    throw new AccessRequiredException(
                        string.Format(MsgResources.InvalidUserNameOrPasswordPleaseVerifyYourCredentials + StringTable.GetString(901519),
                            UIResources.lblUserName + StringTable.GetString(901534) + SecuritySettings.UserInformation.Username));

                // The session provider check is skipped when dataSourceSettings is null, since its
                // provider settings come from that object.
                if (dataSourceSettings != null)
                {
                    if (!SessionCleaner.Instance.Validate(p_dataSourceToLoad, dataSourceSettings.SecurityProviderSettings))
                    {
                        ErrorLogger.Log(MsgResources.UnableToInitializeTheSecurityProvider + StringTable.GetString(47267) + SessionCleaner.Instance.ErrorMessage, DebugLevel.Error, false);
                        return;
                    }
                }

                LogOfflineModeInfo();
                // The user entity is refreshed just before the access check so that the check uses
                // current rights.
                UserEntity userEntity = SecuritySettings.RefreshUserEntity();

                if (!SecuritySettings.UserHasAccessToDataSource(userEntity, UserHasAccessMode.ReadOnly))
                {
                    HostServices.DialogService.ShowError(MsgResources.AccessToTheDataSourceRefusedPleaseContactYourAdministrator);
                    return;
                }

                // If the current repository is not among the granted ones, this load is always
                // aborted with OfflineDataSourceException. With no granted repositories, the user
                // is told which repository was refused. Otherwise a retry for another repository
                // is scheduled first.
                if (!RepositoryLabels.HasRepository(CurrentDataSource.RepositoryId))
                {
                    RetryContext retryContext = new RetryContext();
                    RepositoryEntity[] repositories = RepositoryLabels.Repositories;

                    if (ArrayUtils.IsNullOrEmpty(repositories))
                    {
                        RepositoryEntity defaultRepo = CurrentDataSource.Security.GetRepositoryEntityById(CurrentDataSource.RepositoryId);

                        // The name shown is the entity name when the lookup finds one. Failing
                        // that, it is the default label when RepositoryId is empty, and another
                        // table text otherwise.
                        string repositoryName = defaultRepo != null ? defaultRepo.Name : string.IsNullOrEmpty(CurrentDataSource.RepositoryId) ? UIResources.lblDefault : StringTable.GetString(32362);
                        string message = String.Format(MsgResources.UserXHasNotBeenGrantedAccessRightsToRepositoryYPleaseContactYourSystemAdministrator, SecuritySettings.Username, repositoryName);
                        HostServices.DialogService.ShowMessage(message, false);
                        throw new OfflineDataSourceException();
                    }

                    // The first repository by name is chosen; for example, granted repositories
                    // "Beta" and "Alpha" give "Alpha".
                    RepositoryEntity repositoryEntity = repositories.OrderBy(m => m.Name).First();

                    retryContext.RepositoryId = repositoryEntity.ID;
                    retryContext.DataSourceId = p_dataSourceToLoad.ID;

                    // The retry runs later through DelayedUITask, with 100 as its delay argument,
                    // after this call has thrown and unwound.
                    DelayedUITask.Start(new Action(retryContext.Run), 100);
                    throw new OfflineDataSourceException();
                }

                if (p_initSecurity)
                {
                    Connection[] connections;
                    using (Profiler.StartNew(StringTable.GetString(901539), true, ProfilerLevel.Normal))
                    {
                        connections = p_dataSourceToLoad.GetUnsortedConnectionItems();

                        // The master key is handled once per data source, because
                        // HasPromptedForMasterKey stops later loads from repeating it. A stored
                        // key is decrypted directly. Without one, the dialog is shown only when
                        // prompting is enabled and no decrypted key exists yet, and the flag
                        // records the dialog result.
                        if (!CurrentDataSource.HasPromptedForMasterKey && CurrentDataSource.SupportMasterKey)
                        {
                            SQLiteDataSource sqliteDataSource = CurrentDataSource as SQLiteDataSource;
                            if (sqliteDataSource != null)
                            {
                                if (StringUtils.IsNullOrEmpty(sqliteDataSource.MasterKey))
                                {
                                    if (sqliteDataSource.PromptForMasterKeyPassword)
                                    {
                                        if (string.IsNullOrWhiteSpace(sqliteDataSource.MasterKeyDecrypted))
                                        {
                                            ConnectionTypeSettings.CurrentDataSource.HasPromptedForMasterKey = HostServices.MasterKeyDialog.PromptMasterKey();
                                        }
                                    }
                                }
                                else
                                {
                                    sqliteDataSource.MasterKeyDecrypted = StringUtils.FromSecureString(sqliteDataSource.MasterKey);
                                    ConnectionTypeSettings.CurrentDataSource.HasPromptedForMasterKey = true;
                                }
                            }
                        }

                        // SyncCache.DefaultConnection is only overwritten when a default
                        // connection exists, so an earlier value is kept otherwise.
                        Connection defaultConnection = connections.FirstOrDefault(c => c.IsDefault);
                        if (defaultConnection != null)
                        {
                            SyncCache.DefaultConnection = defaultConnection;
                        }
                    }

                    // IsReady is set before the connections are added to the cache.
                    IsReady = true;

                    // With caching enabled, connections go to the unsorted list with true as the
                    // third argument; without it, they are added together with the journal.
                    if (p_dataSourceToLoad.CachingEnabled)
                    {
                        using (Profiler.StartNew(StringTable.GetString(901568), true, ProfilerLevel.Normal))
                        {
                            AddToUnsortedConnections(p_dataSourceToLoad, connections, true);
                        }
                    }
                    else
                    {
                        using (Profiler.StartNew(StringTable.GetString(901605), true, ProfilerLevel.Normal))
                        {
                            AddToUnsortedConnectionsAndJournal(p_dataSourceToLoad, connections);
                        }
                    }
                }
                else
                {
                    IsReady = true;
                }

                // The security configuration is refreshed at the end of every successful load,
                // whatever p_initSecurity was.
                DataSourceLookup.RefreshSecurityConfiguration(p_dataSourceToLoad);
            }
        }

        /// <summary>
        /// Logs at verbose level the offline mode as seen by the lookup, the data source, the
        /// loaded settings and the custom security, so that the four values can be compared. It is
        /// skipped entirely for data sources without offline support, and null settings are logged
        /// as an empty string.
        /// </summary>
        private static void LogOfflineModeInfo()
        {
            if (CurrentDataSource.SupportOfflineMode)
            {
                ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(901638), DataSourceLookup.CurrentOfflineMode), DebugLevel.Verbose, false);
                ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(901709), CurrentDataSource.OfflineMode), DebugLevel.Verbose, false);
                ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(901808), dataSourceSettings == null ? string.Empty : dataSourceSettings.OfflineMode.ToString()), DebugLevel.Verbose, false);
                ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(901923), SecuritySettings.CustomSecurity.OfflineMode), DebugLevel.Verbose, false);
            }
        }

        /// <summary>
        /// Returns true both after loading and when there is nothing to do: already cached without
        /// a forced reload, no offline file and no offline support, or read-only offline mode not
        /// allowed. It returns false only when the offline connections contain no default
        /// connection. A missing file with offline support still goes on to read connections.
        /// </summary>
        private static bool TryLoadOffline(ConnectionStoreBase p_dataSource, bool p_forceReload = false)
        {
            // The settings are loaded through DataSourceLookup without initialising the security
            // configuration, unlike ApplySecurityProvider.
            SetSecurityProvider(p_dataSource);
            if (!p_forceReload)
            {
                if (IsCachedDataSource(p_dataSource))
                    return true;
            }

            if (!File.Exists(DataSourceLookup.GetOfflineFilePath(p_dataSource)))
            {
                if (!p_dataSource.SupportOfflineMode)
                    return true;
            }

            if (!DataSourceLookup.IsOfflineModeAllowed(OfflineMode.ReadOnly))
                return true;

            using (Profiler.StartNew(StringTable.GetString(902026), true, ProfilerLevel.Normal))
            {
                HostServices.Tracer.Log(string.Concat(StringTable.GetString(902087), ApplicationOptions.UpdaterPreferences.OfflineEngineType), ProfilerLevel.Normal);
                // The list is materialised once because it is filtered three times below.
                // Cacheable items become cache copies in connectionCache, and stored connections
                // replace the contents of ConnectionStore.Connections.
                List<Connection> offlineConnections = DataSourceLookup.GetOfflineConnections(p_dataSource).ToList();
                Connection[] cachedConnections = offlineConnections
                    .Where(CachedDelegates.ConnectionHandlers.IsCacheable)
                    .Select(CachedDelegates.ConnectionHandlers.CreateCacheCopy)
                    .ToArray();

                // Only a forced reload clears connectionCache first; otherwise the new items are
                // appended to whatever it already holds.
                if (p_forceReload)
                {
                    connectionCache.Clear();
                }

                connectionCache.AddRange(BuildCacheItems(cachedConnections, true));
                ConnectionStore.Connections.Clear();
                ConnectionStore.Connections.AddRange(offlineConnections.Where(CachedDelegates.ConnectionHandlers.IsStoredConnection));

                Connection defaultConnection = offlineConnections.FirstOrDefault(CachedDelegates.ConnectionHandlers.IsDefaultConnection);
                // Both collections have already been filled at this point; false only reports that
                // no default connection was found.
                if (defaultConnection == null)
                    return false;

                SyncCache.DefaultConnection = defaultConnection;
                ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(902120), connectionCache.Count), DebugLevel.Info, false);
                if (p_dataSource.CachingEnabled)
                {
                    // The cache signature bytes are logged as a hex string.
                    ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(902149), StringUtils.ByteArrayToHexString(p_dataSource.CacheSignature)), DebugLevel.Info, false);
                }
            }

            return true;
        }

        /// <summary>
        /// Logs the current offline mode and cache mode at Info level, plus the cache signature in
        /// hex when caching is enabled.
        /// </summary>
        private static void LogCacheInfo(ConnectionStoreBase p_dataSource)
        {
            ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(902206), DataSourceLookup.CurrentOfflineMode), DebugLevel.Info, false);
            ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(902243), p_dataSource.CacheMode), DebugLevel.Info, false);
            if (p_dataSource.CachingEnabled)
            {
                ErrorLogger.Log(Profiler.FormatMessage(StringTable.GetString(902280), StringUtils.ByteArrayToHexString(p_dataSource.CacheSignature)), DebugLevel.Info, false);
            }
        }

        /// <summary>
        /// A null data source clears dataSourceSettings and skips everything else. Otherwise,
        /// settings are loaded, the lookup security configuration is refreshed from the data
        /// source, and security is initialised from the new settings, throwing
        /// OfflineDataSourceException if that fails.
        /// </summary>
        private static void ApplySecurityProvider(ConnectionStoreBase p_dataSource)
        {
            if (p_dataSource == null)
            {
                dataSourceSettings = null;
                return;
            }

            using (Profiler.StartNew(StringTable.GetString(902337), true, ProfilerLevel.Normal))
            {
                dataSourceSettings = p_dataSource.LoadSettings();
            }

            DataSourceLookup.RefreshSecurityConfiguration(p_dataSource);
            if (!ConnectionTypeSettings.InitializeSecurityConfiguration(dataSourceSettings))
            {
                throw new OfflineDataSourceException();
            }
        }

        /// <summary>
        /// Shares the null handling of ApplySecurityProvider but only loads settings through
        /// DataSourceLookup, with no refresh or security initialisation.
        /// </summary>
        private static void SetSecurityProvider(ConnectionStoreBase p_dataSource)
        {
            if (p_dataSource == null)
            {
                dataSourceSettings = null;
                return;
            }

            dataSourceSettings = DataSourceLookup.LoadSettings(p_dataSource);
        }
    }
}
