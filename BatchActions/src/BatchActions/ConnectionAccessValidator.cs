/*
 * Decides whether a session entry may be opened, and updates the status fields of selected
 * entries. CanOpenConnection runs three gates in order: check-out state through
 * ValidateCheckOutState, the time-of-use window through CanOpenConnectionStatus, then the entry's
 * own status, which may block the open or ask for confirmation. The time window is resolved
 * through GetTimeBasedConnectionUsageSettings, which walks the entry and its parents when the
 * entry inherits. SetConnectionsStatus and RefreshStatusMessages write status changes back through
 * DataSourceCache.UpdateConnection and then refresh the menu UI. Each blocking outcome shows a
 * message box before returning false.
 */
using System;
using System.Windows.Forms;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace BatchActions
{
    public static class ConnectionAccessValidator
    {
        public static bool ValidateCheckOutState(Connection connection, bool showDialog = true)
        {
            // An entry the cache cannot find by ID passes without any check-out checks.
            if (DataSourceCache.GetConnectionByID(connection.ID, null) == null)
                return true;

            // At each stage below, the linked credential entry is checked before the session
            // itself, so a blocked credential is the one reported.
            Connection connectionCredential = CredentialImageRegistry.GetConnectionCredentialEntry(connection);

            if (connectionCredential != null)
            {
                // A failed check-out only blocks when offline; online, a failure falls through to
                // the later state checks.
                if (!CheckOutRules.TryDatabaseCheckOut(connectionCredential))
                {
                    if (DataSourceLookup.IsOffline)
                    {
                        HostServices.DialogService.ShowMessageBox(string.Format(MsgResources.CantDoTheSelectedActionOnASessionLinkedToTheCredentialEntryXWhileInOfflineMode,
                            NameFormatter.GetMenuItemName(connectionCredential.Name, connectionCredential, 0, true)), false);
                        return false;
                    }
                }
            }

            if (!CheckOutRules.TryDatabaseCheckOut(connection))
            {
                if (DataSourceLookup.IsOffline)
                {
                    HostServices.DialogService.ShowMessageBox(string.Format(MsgResources.CantDoTheSelectedActionOnXWhileInOfflineMode, NameFormatter.GetMenuItemName(connection.Name, connection, 0, true)), false);
                    return false;
                }
            }

            if (connectionCredential != null)
            {
                if (CheckOutRules.IsDatabaseCheckOutRequired(connectionCredential))
                {
                    if (DataSourceLookup.IsOffline)
                    {
                        HostServices.DialogService.ShowMessageBox(string.Format(MsgResources.CantOpenASessionUsingTheCredentialEntryXInOfflineModeWhenACheckOutIsRequired,
                            NameFormatter.GetMenuItemName(connectionCredential.Name, connectionCredential, 0, true)), false);
                        return false;
                    }
                }
            }

            if (CheckOutRules.IsDatabaseCheckOutRequired(connection))
            {
                if (DataSourceLookup.IsOffline)
                {
                    HostServices.DialogService.ShowMessageBox(string.Format(MsgResources.CantOpenXInOfflineModeWhenACheckOutIsRequired,
                            NameFormatter.GetMenuItemName(connection.Name, connection, 0, true)), false);
                    return false;
                }
            }

            // Without a live data-source connection there is no shared state to query, so the
            // "checked out by someone else" checks are skipped.
            if (!ConnectionTypeSettings.CurrentDataSource.State.IsConnected)
                return true;

            // Check if credential is checked out
            if (connectionCredential != null)
            {
                ConnectionStateInformationDetail info = DataSourceCache.CurrentDataSource.State.GetConnectionState(connectionCredential.ID.ToString(), true);

                // The credential's check-out by any session blocks the open, and the message names
                // the user who created that state.
                if (CheckOutRules.IsCheckedOutByAnySession(info))
                {
                    HostServices.DialogService.ShowMessageBox(string.Format(MsgResources.TheCredentialEntryXIsCurrentlyCheckedOutByY,
                        NameFormatter.GetMenuItemName(connectionCredential.Name, connectionCredential, 0, true), info.CreationLoggedUserName), false);
                    return false;
                }
            }

            ConnectionStateInformationDetail connectionState = DataSourceCache.CurrentDataSource.State.GetConnectionState(connection.ID.ToString(), true);

            if (CheckOutRules.IsCheckedOutByAnySession(connectionState))
            {
                HostServices.DialogService.ShowMessageBox(string.Format(MsgResources.TheSessionXIsCurrentlyCheckedOutByY,
                    NameFormatter.GetMenuItemName(connection.Name, connection, 0, true), connectionState.CreationLoggedUserName), false);
                return false;
            }

            // A null state means no one holds a check-out, so entries that require one are
            // rejected here.
            if (connectionState == null)
            {
                if (connectionCredential != null)
                {
                    if (!CheckOutRules.CanOpenWithoutCheckOut(connectionCredential))
                    {
                        HostServices.DialogService.ShowMessageBox(string.Format(MsgResources.TheCredentialEntryXRequiresACheckOut,
                            NameFormatter.GetMenuItemName(connectionCredential.Name, connectionCredential, 0, true)), false);
                        return false;
                    }
                }

                // The terminal-variable prompt appears only online and when the caller asked for
                // dialogs, and it runs before the session's own check-out requirement is tested.
                if (CheckOutRules.HasTerminalVariables(connection) && !DataSourceLookup.IsOffline && showDialog)
                {
                    HostServices.ConnectionTerminalVariable.Show(connection);
                }

                // Session Required a checkout?
                if (!CheckOutRules.CanOpenWithoutCheckOut(connection))
                {
                    HostServices.DialogService.ShowMessageBox(string.Format(MsgResources.TheSessionXRequiresACheckOut,
                       NameFormatter.GetMenuItemName(connection.Name, connection, 0, true)), false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true only if all three gates pass; a null entry returns false at once. Passing
        /// showDialog as false suppresses only the terminal-variable prompt; message boxes can
        /// still appear.
        /// </summary>
        public static bool CanOpenConnection(Connection connection, bool showDialog = true)
        {
            if (connection == null)
                return false;

            if (!ValidateCheckOutState(connection, showDialog))
                return false;

            if (!CanOpenConnectionStatus(connection))
                return false;

            // Shortcut: an expired entry with no other blocking status opens without any prompt
            // when the system settings allow entries to open after they expire.
            if (ConnectionTypeSettings.SystemSettings.EnableConnectionAfterExpiration
                && !ConnectionRules.IsDisabled(connection)
                && !ConnectionRules.IsLocked(connection, SecuritySettings.LoggedUserName, SecuritySettings.IsAdministrator)
                && !ConnectionRules.AllowsOpenWithConfirmation(connection)
                && ConnectionRules.IsExpired(connection)
                && !ConnectionRules.IsInformationOnly(connection))
                return true;

            // Any one of these conditions routes the entry to a status message. An
            // information-only status only counts here when it has a non-empty message.
            if (ConnectionRules.IsDisabled(connection)
                || ConnectionRules.IsLocked(connection, SecuritySettings.LoggedUserName, SecuritySettings.IsAdministrator)
                || ConnectionRules.AllowsOpenWithConfirmation(connection)
                || (ConnectionRules.IsExpired(connection) && !ConnectionTypeSettings.SystemSettings.EnableConnectionAfterExpiration)
                || (!string.IsNullOrEmpty(connection.StatusMessage) && ConnectionRules.IsInformationOnly(connection)))
            {
                string message = connection.StatusMessage;

                // With no custom message, a generic text naming the localized status is used.
                if (string.IsNullOrEmpty(message))
                {
                    message = string.Format(MsgResources.ThisSessionCantBeOpenedWithTheStatus, ConnectionRules.GetLocalizedName(connection.Status));
                }

                if (ConnectionRules.IsLocked(connection))
                {
                    // For locked entries, a string-table entry, the "locked by" text and the
                    // locking user are appended to the message.
                    message += StringTable.GetString(47267) + MsgResources.LockedBy + connection.StatusLockedBy;
                }

                if (ConnectionRules.IsInformationOnly(connection))
                {
                    // Information-only entries return the user's confirmation answer directly, so
                    // the confirm-on-open rule below is not reached for them.
                    return HostServices.DialogService.ShowMessageBoxOutOfSyncConfirm(message);
                }

                if (!ConnectionRules.AllowsOpenWithConfirmation(connection))
                {
                    HostServices.DialogService.ShowMessageBox(message, false);
                    return false;
                }

                // Confirm-on-open statuses open only when the user presses OK.
                return HostServices.DialogService.ShowMessageBoxOutOfSyncOkCancel(message) == DialogResult.OK;
            }

            return true;
        }

        /// <summary>
        /// Applies one status to every non-group entry in the array and saves each entry. Nothing
        /// happens for a null or empty array, a null status, or when the user cannot change the
        /// status of the first entry. That permission is checked on connections[0] only.
        /// </summary>
        public static void SetConnectionsStatus(ConnectionStatusSource connectionStatus, Connection[] connections)
        {
            if (ArrayUtils.IsNullOrEmpty(connections))
                return;

            if (!SecuritySettings.CanChangeStatus(connections[0]))
                return;

            if (connectionStatus == null)
                return;

            string message = null;

            foreach (var conn in connections)
            {
                if (conn.ConnectionType == ConnectionType.Group)
                    continue;

                // When the status ID equals this string-table entry, the status, message and lock
                // owner are cleared, and no prompt is shown.
                if (((StatusTargetEntity)connectionStatus).ID == StringTable.GetString(972066))
                {
                    conn.Status = string.Empty;
                    conn.StatusMessage = string.Empty;
                    conn.StatusLockedBy = string.Empty;
                }
                else
                {
                    // The user is asked for a message once, and that message is reused for every
                    // later entry. A cancel happens before any entry is saved and also skips the
                    // menu refresh.
                    if (message == null)
                    {
                        var result = HostServices.DialogService.ShowStatusUpdateMessageBox(conn, ConnectionRules.GetLocalizedSpecialStatusName(((StatusTargetEntity)connectionStatus).ID));

                        if (result.Canceled)
                            return;

                        message = result.Message;
                    }

                    conn.Status = ((StatusTargetEntity)connectionStatus).ID;
                    conn.StatusMessage = message;

                    // Only lock-behaviour statuses record the current user as the lock owner.
                    // Other statuses leave StatusLockedBy unchanged.
                    if (connectionStatus.Behavior == ConnectionStatusBehavior.Lock)
                    {
                        conn.StatusLockedBy = SecuritySettings.LoggedUserName;
                    }
                }

                DataSourceCache.UpdateConnection(DataSourceCache.CurrentDataSource, conn, null, default(ConnectionDataSourceDestination), true);
            }

            HostServices.DialogService.UpdateMenuUIFromConnectionSelection();
        }

        /// <summary>
        /// Unlike SetConnectionsStatus, this prompts once per entry and checks permission per
        /// entry. A cancel skips only that entry, and the menu is still refreshed at the end.
        /// </summary>
        public static void RefreshStatusMessages(Connection[] connections)
        {   
            if (ArrayUtils.IsNullOrEmpty(connections))
                return;

            foreach (var conn in connections)
            {
                if (conn.ConnectionType == ConnectionType.Group)
                    continue;

                // If we have the right to control the status, we can update its message
                if (!SecuritySettings.CanChangeStatus(conn))
                    continue;
               
                var result = HostServices.DialogService.ShowStatusUpdateMessageBox(conn, conn.StatusMessage);

                if (result.Canceled)
                    continue;

                conn.StatusMessage = result.Message;

                DataSourceCache.UpdateConnection(DataSourceCache.CurrentDataSource, conn, null, default(ConnectionDataSourceDestination), true);
            }

            HostServices.DialogService.UpdateMenuUIFromConnectionSelection();
        }

        /// <summary>
        /// Scans downward from index to 0 and returns the first non-null entry whose day rule is
        /// neither inherited nor "no restriction". It leaves index pointing at that entry, or at -1
        /// when none is found, so a caller can resume the scan below it.
        /// </summary>
        private static Connection GetMostImposingTimeBasedConnectionOrGroup(ref int index, Connection[] conns)
        {
            while (index > -1)
            {
                Connection conn = conns[index];

                if (conn != null)
                    if (conn.Security.TimeBasedUsageDays != TimeBasedConnectionUsageDays.Inherited &&
                        conn.Security.TimeBasedUsageDays != TimeBasedConnectionUsageDays.DontUseTimeRestriction)
                        return conn;

                index--;
            }
            return null;
        }

        /// <summary>
        /// Administrators bypass the time window, and no message is shown to them.
        /// </summary>
        private static bool CanOpenConnectionStatus(Connection connection)
        {
            if(connection == null)
                return false;

            if (SecuritySettings.IsAdministrator)
                return true;

            // Offline, the local UTC clock is used; online, the data source's current UTC time is
            // used.
            bool canOpen = UsageWindow.IsCurrentlyAvailable(GetTimeBasedConnectionUsageSettings(connection),
                ConnectionTypeSettings.SystemSettings.TimeBasedUsageSetting(),
                DataSourceLookup.IsOffline ? DateTime.UtcNow : ConnectionTypeSettings.CurrentDataSource.CurrentUtcTime,
                DataSourceLookup.IsOffline);

            if (!canOpen)
            {
                HostServices.DialogService.ShowMessageBoxOutOfSync(string.Format(MsgResources.XCannotBeOpenedAtThisTime, connection.Name), false);
            }

            return canOpen;
        }

        /// <summary>
        /// An entry with its own day rule uses its own settings unchanged. Otherwise the days and
        /// the hours can come from two different entries in the parent chain.
        /// </summary>
        private static TimeBasedUsageSettings GetTimeBasedConnectionUsageSettings(Connection connection)
        {
            if (connection.Security.TimeBasedUsageDays != TimeBasedConnectionUsageDays.Inherited)
                return connection.Security.TimeBasedUsageSetting();

            Connection[] connectionsAndGroups = ConnectionQuery.GetConnectionEntryWithParents(connection, true, false);

            var timeConfig = new TimeBasedUsageSettings();

            // The scan starts at the last element of the returned array and moves toward index 0.
            int index = connectionsAndGroups.Length - 1;

            Connection conn = GetMostImposingTimeBasedConnectionOrGroup(ref index, connectionsAndGroups);
            if (conn != null)
            {
                timeConfig = conn.Security.TimeBasedUsageSetting();
                // Stepping past the entry that supplied the days lets the hours search continue
                // below it. If nothing was found, index is already -1, and the next search returns
                // null at once.
                index--;
            }

            // Example: with three entries where element 2 inherits, element 1 sets days but
            // inherits hours, and element 0 sets both, the days come from element 1. The hours,
            // start time and end time then come from element 0.
            if (timeConfig.TimeBasedUsageHours == TimeBasedConnectionUsageHours.Inherited)
            {
                conn = GetMostImposingTimeBasedConnectionOrGroup(ref index, connectionsAndGroups);
                if (conn != null)
                {
                    TimeBasedUsageSettings timeConf = conn.Security.TimeBasedUsageSetting();

                    timeConfig.TimeBasedUsageHours = timeConf.TimeBasedUsageHours;
                    timeConfig.TimeBasedUsageStartTime = timeConf.TimeBasedUsageStartTime;
                    timeConfig.TimeBasedUsageEndTime = timeConf.TimeBasedUsageEndTime;
                }
            }

            return timeConfig;
        }
    }
}
