/*
 * Defines what an advanced search can test and the predicates that test one entry against one
 * search item. FilterContext reads its SearchItem's Value or date range in every method, so
 * SearchItem must be set before any of them runs. TypeFilter compares entry types, RowReader turns
 * database nulls into null or a default, and ConnectionNode collects the entries of a node list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum SearchItemType
    {
        Name,
        URL,
        ConnectionType,
        DateCreated,
        DateModified
    }

    public enum SearchItemText
    {
        Exact,
        Starting,
        Ending,
        Regex
    }

    public enum UserRoamingSettingType
    {
        Connections
    }

    /// <summary>
    /// An advanced search: every item must match.
    /// </summary>
    public class SearchQuery
    {
        public List<SearchItem> Data { get; } = new List<SearchItem>();
    }

    public class SearchItem
    {
        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public SearchItemText ExpressionOption { get; set; }

        public SearchItemType SearchItemType { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// Matches entries against one search item: dates within its range, and names or hosts
    /// (URLs) against its value, ignoring case.
    /// </summary>
    public class FilterContext
    {
        public SearchItem SearchItem { get; set; }

        public bool DateCreated(Connection connection) => this.InRange(connection.CreationDate);

        public bool DateModified(Connection connection) => this.InRange(connection.ModifiedDate);

        /// <summary>
        /// A null name is treated as empty. A null Value makes EndsWith throw, so Value must be set
        /// for the ending and starting tests.
        /// </summary>
        public bool NameEnding(Connection connection) => (connection.Name ?? string.Empty).EndsWith(this.SearchItem.Value, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// A null name matches only a null Value, because string.Equals treats two nulls as equal.
        /// </summary>
        public bool NameExact(Connection connection) => string.Equals(connection.Name, this.SearchItem.Value, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Value is a regular expression, and an invalid pattern throws ArgumentException. An
        /// unanchored pattern matches anywhere in the name, so "srv" matches "MySrv01".
        /// </summary>
        public bool NameRegex(Connection connection) => Regex.IsMatch(connection.Name ?? string.Empty, this.SearchItem.Value, RegexOptions.IgnoreCase);

        public bool NameStarting(Connection connection) => (connection.Name ?? string.Empty).StartsWith(this.SearchItem.Value, StringComparison.OrdinalIgnoreCase);

        public bool URLEnding(Connection connection) => (connection.Host ?? string.Empty).EndsWith(this.SearchItem.Value, StringComparison.OrdinalIgnoreCase);

        public bool URLExact(Connection connection) => string.Equals(connection.Host, this.SearchItem.Value, StringComparison.OrdinalIgnoreCase);

        public bool URLRegex(Connection connection) => Regex.IsMatch(connection.Host ?? string.Empty, this.SearchItem.Value, RegexOptions.IgnoreCase);

        public bool URLStarting(Connection connection) => (connection.Host ?? string.Empty).StartsWith(this.SearchItem.Value, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Both bounds are exclusive, so an entry dated exactly at BeginDate or EndDate does not
        /// match.
        /// </summary>
        private bool InRange(DateTime date) => date > this.SearchItem.BeginDate && date < this.SearchItem.EndDate;
    }

    public class TypeFilter
    {
        public ConnectionType ConnectionType { get; set; }

        public bool IsMatch(Connection connection) => connection.ConnectionType == this.ConnectionType;
    }

    /// <summary>
    /// Values of a result row; a database null reads as null or the default.
    /// </summary>
    public static class RowReader
    {
        public static string GetString(DataRow row, string column)
        {
            // Unlike GetValueOrDefault, this does not check that the column exists, so an unknown
            // column name makes IsNull throw.
            return row.IsNull(column) ? null : row[column].ToString();
        }

        public static int GetValueOrDefault(DataRow row, string column, int defaultValue)
        {
            // A missing column or a database null gives defaultValue. Otherwise Convert.ToInt32
            // converts the value, so "42" becomes 42, while text that is not a number throws.
            return row.Table.Columns.Contains(column) && !row.IsNull(column) ? Convert.ToInt32(row[column]) : defaultValue;
        }
    }

    /// <summary>
    /// A folder of a data source's tree of entries.
    /// </summary>
    public class ConnectionFolder
    {
    }

    /// <summary>
    /// An entry in a data source's tree, in its folder; InTrash marks one in the recycle bin.
    /// </summary>
    public class ConnectionNode
    {
        public Connection Connection { get; set; }

        public bool InTrash { get; set; }

        public ConnectionFolder Parent { get; set; }

        public static Connection[] GetConnectionByDataSource(ConnectionStoreBase dataSource, List<ConnectionNode> nodes)
        {
            // Nodes without a Connection are dropped. Nodes in the trash are kept, and the list
            // order is preserved.
            return nodes.Where(n => n.Connection != null).Select(n => n.Connection).ToArray();
        }
    }
}
