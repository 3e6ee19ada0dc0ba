using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using BatchActions;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum DataSourceInfoUnitDisplayType
    {
        Value,
        Percentage,
        Size,
        Both,
        Free
    }

    /// <summary>
    /// A section of the data source information report, about its Parent data source.
    /// </summary>
    public abstract class DataSourceInfoSectionBase
    {
        public ConnectionStoreBase Parent { get; set; }

        /// <summary>
        /// Writes the section into the report.
        /// </summary>
        public void Write(StringBuilder info, OfflineMode offlineMode, string policyFilePath, string customSecurityFilePath)
        {
            this.WriteDetails(info, offlineMode, policyFilePath, customSecurityFilePath);
        }

        protected abstract void WriteDetails(StringBuilder info, OfflineMode offlineMode, string policyFilePath, string customSecurityFilePath);
    }

    /// <summary>
    /// Writes the report as HTML: a title, then a table of rows of a label and a value.
    /// </summary>
    public static class ReportWriter
    {
        /// <summary>
        /// An empty row across the given number of columns, between groups of rows.
        /// </summary>
        public static void AddItem(StringBuilder info, int columns)
        {
            info.AppendFormat("<tr><td colspan=\"{0}\"></td></tr>", columns).AppendLine();
        }

        public static void AddItem(StringBuilder info, string label, bool value, string link)
        {
            AddItem(info, label, value.ToString(), null, link, null);
        }

        /// <summary>
        /// A row; the image note and the link to a file follow the value when given.
        /// </summary>
        public static void AddItem(StringBuilder info, string label, string value, string imageInfo, string link, string style)
        {
            info.Append("<tr><td>").Append(Encode(label)).Append("</td><td>").Append(Encode(value));
            if (imageInfo != null)
            {
                info.Append(" <img alt=\"").Append(Encode(imageInfo)).Append("\"/>");
            }

            if (link != null)
            {
                info.Append(" <a href=\"").Append(Encode(link)).Append("\">").Append(Encode(link)).Append("</a>");
            }

            info.AppendLine("</td></tr>");
        }

        /// <summary>
        /// A row with a bar filled to the percentage (0 to 100) and its text.
        /// </summary>
        public static void AddItemProgressionBar(StringBuilder info, string label, double percentage, string text)
        {
            double value = double.IsNaN(percentage) ? 0 : Math.Max(0, Math.Min(100, percentage));
            info.AppendFormat(CultureInfo.InvariantCulture, "<tr><td>{0}</td><td><progress max=\"100\" value=\"{1:0}\"></progress> {2}</td></tr>", Encode(label), value, Encode(text)).AppendLine();
        }

        public static void AddTableHeader(StringBuilder info, string style, string caption, string value, string link)
        {
            info.Append("<table><tr><th>").Append(Encode(caption)).Append("</th><th>").Append(Encode(value)).AppendLine("</th></tr>");
        }

        public static void AddTitle(StringBuilder info, string title, string anchor)
        {
            info.Append("<h2 id=\"").Append(Encode(anchor.Trim())).Append("\">").Append(Encode(title)).AppendLine("</h2>");
        }

        public static void EndTable(StringBuilder info)
        {
            info.AppendLine("</table>");
        }

        private static string Encode(string text)
        {
            return WebUtility.HtmlEncode(text ?? string.Empty);
        }
    }

    public static class EnumText
    {
        /// <summary>
        /// The value's name as words: SelfHostedServer gives "Self hosted server".
        /// </summary>
        public static string ToString<T>(T value)
        {
            string[] words = Regex.Split(value.ToString(), "(?<=[a-z])(?=[A-Z])");
            return string.Join(" ", words.Select((w, i) => i == 0 ? w : w.ToLowerInvariant()));
        }
    }

    public static class DisplayFormats
    {
        public static string GetDateShortTimeLongFormat(bool withTimeZone)
        {
            DateTimeFormatInfo format = CultureInfo.CurrentCulture.DateTimeFormat;
            return format.ShortDatePattern + " " + format.LongTimePattern + (withTimeZone ? " zzz" : string.Empty);
        }

        /// <summary>
        /// The note of the image that marks a setting the group policy imposes through the data
        /// source's root group; null when it imposes none.
        /// </summary>
        public static string GetGroupPolicyImageInfo(Connection rootGroup)
        {
            return rootGroup != null && GroupPolicies.Policy.OfflineMode != OfflineMode.Disabled ? "GroupPolicy" : null;
        }
    }

    /// <summary>
    /// The policy that an administrator imposes on this machine, read from the settings file
    /// (element GroupPolicyOfflineMode).
    /// </summary>
    public static class GroupPolicies
    {
        public static GroupPolicy Policy { get; } = ApplicationOptions.Load<GroupPolicy>();

        public class GroupPolicy
        {
            [System.Xml.Serialization.XmlElement("GroupPolicyOfflineMode")]
            public OfflineMode OfflineMode { get; set; }
        }
    }
}
