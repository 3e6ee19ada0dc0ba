using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using BatchActions;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ConnectionStatusBehavior
    {
        None,
        Disabled,
        Lock,
        OpenWithConfirmation,
        InformationOnly,
        Expired
    }

    /// <summary>
    /// How an entry is checked out of the data source: never, automatically when it opens, or
    /// only by hand before it may open.
    /// </summary>
    public enum CheckOutMode
    {
        None,
        Automatic,
        Required
    }

    public class ConnectionStatusSource
    {
        public ConnectionStatusBehavior Behavior { get; set; }
    }

    /// <summary>
    /// A status that can be given to entries; its ID is what the entries keep.
    /// </summary>
    public class StatusTargetEntity : ConnectionStatusSource
    {
        public string ID { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// The statuses of entries and what each allows.
    /// </summary>
    public static class ConnectionRules
    {
        /// <summary>
        /// The built-in statuses; the last one clears an entry's status.
        /// </summary>
        public static readonly StatusTargetEntity[] Statuses =
        {
            new StatusTargetEntity { ID = "Disabled", Name = "Disabled", Behavior = ConnectionStatusBehavior.Disabled },
            new StatusTargetEntity { ID = "Locked", Name = "Locked", Behavior = ConnectionStatusBehavior.Lock },
            new StatusTargetEntity { ID = "Warning", Name = "Warning", Behavior = ConnectionStatusBehavior.OpenWithConfirmation },
            new StatusTargetEntity { ID = "Information", Name = "Information", Behavior = ConnectionStatusBehavior.InformationOnly },
            new StatusTargetEntity { ID = "Expired", Name = "Expired", Behavior = ConnectionStatusBehavior.Expired },
            new StatusTargetEntity { ID = StringTable.GetString(972066), Name = StringTable.GetString(972066), Behavior = ConnectionStatusBehavior.None }
        };

        public static bool AllowsOpenWithConfirmation(Connection connection) => BehaviorOf(connection) == ConnectionStatusBehavior.OpenWithConfirmation;

        /// <summary>
        /// The name of the status; an unknown status is named by its id.
        /// </summary>
        public static string GetLocalizedName(string status)
        {
            return Statuses.FirstOrDefault(s => s.ID == status)?.Name ?? status;
        }

        public static string GetLocalizedSpecialStatusName(string status) => GetLocalizedName(status);

        public static bool IsDisabled(Connection connection) => BehaviorOf(connection) == ConnectionStatusBehavior.Disabled;

        public static bool IsExpired(Connection connection) => BehaviorOf(connection) == ConnectionStatusBehavior.Expired;

        public static bool IsInformationOnly(Connection connection) => BehaviorOf(connection) == ConnectionStatusBehavior.InformationOnly;

        public static bool IsLocked(Connection connection) => BehaviorOf(connection) == ConnectionStatusBehavior.Lock;

        /// <summary>
        /// Locked for the user unless he holds the lock or is an administrator.
        /// </summary>
        public static bool IsLocked(Connection connection, string userName, bool isAdministrator)
        {
            return IsLocked(connection) && connection.StatusLockedBy != userName && !isAdministrator;
        }

        private static ConnectionStatusBehavior BehaviorOf(Connection connection)
        {
            return Statuses.FirstOrDefault(s => s.ID == connection.Status)?.Behavior ?? ConnectionStatusBehavior.None;
        }
    }

    public static class CheckOutRules
    {
        public static bool CanOpenWithoutCheckOut(Connection connection) => connection.CheckOutMode != CheckOutMode.Required;

        /// <summary>
        /// True when the host holds variables, written $NAME$, to be asked for before it opens.
        /// </summary>
        public static bool HasTerminalVariables(Connection connection) => TerminalVariables.Matches(connection.Host ?? string.Empty).Count > 0;

        /// <summary>
        /// True when another user holds a check-out of the entry; the logged user's own does not
        /// count.
        /// </summary>
        public static bool IsCheckedOutByAnySession(ConnectionStateInformationDetail state) => state != null && state.IsCheckedOut && state.CreationLoggedUserName != SecuritySettings.LoggedUserName;

        public static bool IsDatabaseCheckOutRequired(Connection connection) => connection.CheckOutMode == CheckOutMode.Required;

        /// <summary>
        /// An automatic check-out checks the entry out for the logged user on the connected data
        /// source; it fails offline or when another user holds the entry. The other modes need
        /// nothing here.
        /// </summary>
        public static bool TryDatabaseCheckOut(Connection connection)
        {
            if (connection.CheckOutMode != CheckOutMode.Automatic)
            {
                return true;
            }

            if (!ConnectionTypeSettings.IsOnline(DataSourceCache.CurrentDataSource)
                || IsCheckedOutByAnySession(DataSourceCache.CurrentDataSource.State.GetConnectionState(connection.ID.ToString(), true)))
            {
                return false;
            }

            DataSourceCache.CurrentDataSource.State.CheckOut(connection.ID.ToString(), SecuritySettings.LoggedUserName);
            return true;
        }

        internal static readonly Regex TerminalVariables = new Regex(@"\$([A-Z_]+)\$");
    }

    /// <summary>
    /// A record of the data source about an entry: checked out, or only opened, by a user.
    /// </summary>
    public class ConnectionStateInformationDetail
    {
        public string CreationLoggedUserName { get; set; }

        public bool IsCheckedOut { get; set; }
    }

    /// <summary>
    /// What a data source records about its entries while the program is connected to it.
    /// </summary>
    public class DataSourceState
    {
        private readonly ConnectionStoreBase dataSource;

        private readonly Dictionary<string, ConnectionStateInformationDetail> states = new Dictionary<string, ConnectionStateInformationDetail>(StringComparer.OrdinalIgnoreCase);

        public DataSourceState(ConnectionStoreBase dataSource)
        {
            this.dataSource = dataSource;
        }

        public bool IsConnected => this.dataSource.IsOnline;

        /// <summary>
        /// Records that the user checked the entry out.
        /// </summary>
        public void CheckOut(string id, string userName)
        {
            this.states[id] = new ConnectionStateInformationDetail { CreationLoggedUserName = userName, IsCheckedOut = true };
        }

        /// <summary>
        /// The record of the entry; null when there is none.
        /// </summary>
        public ConnectionStateInformationDetail GetConnectionState(string id, bool refresh)
        {
            return this.states.TryGetValue(id, out ConnectionStateInformationDetail state) ? state : null;
        }
    }

    public static class ConnectionQuery
    {
        /// <summary>
        /// The groups that hold the entry, outermost first, then the entry itself when asked for.
        /// A group is an entry of type Group whose path (its group, then its name) the entry's
        /// group starts with; the root is the group entry without a name, which holds them all.
        /// </summary>
        public static Connection[] GetConnectionEntryWithParents(Connection connection, bool includeEntry, bool includeRoot)
        {
            string[] parts = (connection.Group ?? string.Empty).Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            var paths = Enumerable.Range(1, parts.Length).Select(i => string.Join("\\", parts.Take(i))).ToList();
            if (includeRoot)
            {
                paths.Insert(0, string.Empty);
            }

            var result = paths
                .Select(path => DataSourceCache.Connections.FirstOrDefault(c => c.ConnectionType == ConnectionType.Group && GroupPath(c) == path))
                .Where(group => group != null)
                .ToList();
            if (includeEntry)
            {
                result.Add(connection);
            }

            return result.ToArray();
        }

        private static string GroupPath(Connection group)
        {
            return string.IsNullOrEmpty(group.Group) ? group.Name ?? string.Empty : group.Group + "\\" + group.Name;
        }
    }

    public static class NameFormatter
    {
        /// <summary>
        /// The name as a menu shows it: cut to maxLength characters (0 for no limit), with its
        /// ampersands doubled when they must not mark a shortcut key.
        /// </summary>
        public static string GetMenuItemName(string name, Connection connection, int maxLength, bool escapeAmpersands)
        {
            string text = name ?? connection?.Name ?? string.Empty;
            if (maxLength > 0 && text.Length > maxLength)
            {
                text = text.Substring(0, maxLength) + "...";
            }

            return escapeAmpersands ? text.Replace("&", "&&") : text;
        }
    }
}
