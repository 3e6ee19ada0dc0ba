/*
 * Exercises the HTML sections that report on server and online data sources. InfoFile writes an
 * XML document to a temporary file whose path becomes the data source's Server, and loading the
 * source reads its info from there. Report loads the source through DataSourceCache, attaches the
 * section through Parent and has it write into a StringBuilder. The tests then look for exact
 * table rows built by Row. The private static helpers that name subscriptions and format usage are
 * reached through reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using BatchActions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Xunit;

namespace Tests.BatchActions
{
    /// <summary>
    /// The data source information reports, from info files that the client stand-in reads.
    /// </summary>
    public class InfoReportTests
    {
        /// <summary>
        /// With 5 of 10 sessions and 512 of 1024 Kbytes of attachments, this info gives the 50
        /// percent usage rows checked below, and its expiration and trial flag drive the
        /// subscription rows.
        /// </summary>
        private const string Info = "<DataSourceInfo><AllowAttachments>true</AllowAttachments><AttachmentSize>512</AttachmentSize><ConnectionCount>5</ConnectionCount>"
            + "<Description>Team vault</Description><ID>6f1c1c2e-0000-4000-8000-000000000001</ID><IsEnabled>true</IsEnabled><IsTrial>true</IsTrial><License>SER-1</License>"
            + "<LicenseExpiration>2027-03-01T10:00:00</LicenseExpiration><MaxAttachmentSize>1024</MaxAttachmentSize><MaxConnectionCount>10</MaxConnectionCount>"
            + "<MaxUserCount>4</MaxUserCount><Name>Team</Name><SubscriptionType>Professional</SubscriptionType><UserCount>1</UserCount></DataSourceInfo>";

        /// <summary>
        /// The login block supplies the server and database versions and the login type; reports
        /// built without it leave those rows out.
        /// </summary>
        private const string Login = "<LoginInfo><DatabaseVersion>12</DatabaseVersion><ServerVersion>2.5</ServerVersion><User><UserSecurity><ServerUserTypeString>Domain user</ServerUserTypeString></UserSecurity></User></LoginInfo>";

        private static string InfoFile(string content)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // Both blocks are wrapped in one DataSourceService root element.
            File.WriteAllText(path, "<DataSourceService>" + content + "</DataSourceService>");
            return path;
        }

        /// <summary>
        /// Loads the data source as the program does before it reports on it, then writes the report.
        /// </summary>
        private static string Report(DataSourceInfoSectionBase section, ConnectionStoreBase dataSource)
        {
            using (new ScriptedDialogService())
            {
                // The section reads the info that loading produced, so the load must come before
                // Write.
                DataSourceCache.LoadDataSource(dataSource);
            }

            section.Parent = dataSource;
            var info = new StringBuilder();
            // The policy file name passed here reappears as a link in the report.
            section.Write(info, OfflineMode.ReadOnly, "policy.xml", null);
            return info.ToString();
        }

        /// <summary>
        /// Rows are matched as exact HTML, so the label and value must sit in adjacent cells with
        /// no spacing between them.
        /// </summary>
        private static string Row(string label, string value) => "<tr><td>" + label + "</td><td>" + value + "</td></tr>";

        [Fact]
        public void TheServerReportShowsItsRowsAndTheLoginRowsOnlyWithLoginInformation()
        {
            var server = new RDMSConnectionDataSource { Name = "srv", Server = InfoFile(Info + Login), DBID = "db-7" };
            string report = Report(new RdmsDataSourceInfoSection(), server);

            // The heading id is the menu text with an asterisk in front.
            Assert.StartsWith("<h2 id=\"*" + UIResources.mnuMyDataSourceInfo + "\">", report);
            Assert.Contains(Row(UIResources.lblDescription, "Team vault"), report);
            Assert.Contains(Row(UIResources.gbDataSourceType, "Self hosted server"), report);
            // The DBID "db-7" is shown upper-cased; the server version appears as given and the
            // database version with a "v" in front.
            Assert.Contains(Row(UIResources.lblDatabaseID, "DB-7"), report);
            Assert.Contains(Row(UIResources.lblServer, "2.5"), report);
            Assert.Contains(Row(UIResources.lblDatabase, "v12"), report);
            Assert.Contains(Row(UIResources.lblLoginType, "Domain user"), report);
            Assert.Contains("<a href=\"policy.xml\">", report);
            // The report ends with the closing table tag and a newline.
            Assert.EndsWith("</table>" + Environment.NewLine, report);

            string withoutLogin = Report(new RdmsDataSourceInfoSection(), new RDMSConnectionDataSource { Name = "srv", Server = InfoFile(Info) });
            Assert.DoesNotContain("<td>" + UIResources.lblServer + "</td>", withoutLogin);
            Assert.DoesNotContain("<td>" + UIResources.lblLoginType + "</td>", withoutLogin);
        }

        [Fact]
        public void TheOnlineReportShowsRightsUsageAndSubscription()
        {
            // IsOwner is set in the detail block, while IsAdministrator is absent and is reported
            // as False.
            string report = Report(new RdmoDataSourceInfoSection(), new RDMOConnectionDataSource { Name = "online", Server = InfoFile(Info + "<DataSourceDetailInfo><IsOwner>true</IsOwner></DataSourceDetailInfo>") });

            Assert.Contains(Row(UIResources.lblIsOwner, "True"), report);
            Assert.Contains(Row(UIResources.lblIsAdministrator, "False"), report);
            // 5 of 10 sessions gives a progress bar at 50 and the counts as [5/10]; 512 of 1024
            // Kbytes gives 50 percent, with 1024 Kbytes shown as 1 Mbytes.
            Assert.Contains("<td>" + UIResources.lblSessions + "</td><td><progress max=\"100\" value=\"50\"></progress> [5/10]</td>", report);
            Assert.Contains("[50%] - [512 Kbytes/1 Mbytes]</td>", report);
            // A Professional subscription with IsTrial true carries the trial marker right after
            // its name.
            Assert.Contains(Row(UIResources.lblSubscription, UIResources.lblProfessionalSubscription + "[" + UIResources.lblTrial + "]"), report);
            Assert.Contains(Row(UIResources.lblExpiration, new DateTime(2027, 3, 1, 10, 0, 0).ToString(DisplayFormats.GetDateShortTimeLongFormat(false))), report);

            // Removing the expiration element leaves the expiration row with an empty value.
            string noDate = Report(new RdmoDataSourceInfoSection(), new RDMOConnectionDataSource { Name = "online", Server = InfoFile(Info.Replace("<LicenseExpiration>2027-03-01T10:00:00</LicenseExpiration>", string.Empty) + "<DataSourceDetailInfo/>") });
            Assert.Contains(Row(UIResources.lblExpiration, string.Empty), noDate);
        }

        [Fact]
        public void OnlyPaidTiersCarryTheTrialMarker()
        {
            MethodInfo subscription = typeof(RdmoDataSourceInfoSection).GetMethod("GetSubscriptionProductType", BindingFlags.NonPublic | BindingFlags.Static);

            // Basic on trial carries the marker, Enterprise off trial does not, and Free never
            // does, even when trial is true.
            Assert.Equal(UIResources.lblBasicSubscription + "[" + UIResources.lblTrial + "]", subscription.Invoke(null, new object[] { SubscriptionProductType.Basic, true }));
            Assert.Equal(UIResources.lblEnterpriseSubscription, subscription.Invoke(null, new object[] { SubscriptionProductType.Enterprise, false }));
            Assert.Equal(UIResources.lblFreeSubscription, subscription.Invoke(null, new object[] { SubscriptionProductType.Free, true }));
        }

        /// <summary>
        /// A maximum of 0 gives 0 percent rather than failing; 1000 Kbytes stays in Kbytes while
        /// 1024 becomes 1 Mbytes.
        /// </summary>
        [Theory]
        [InlineData(5, 10, DataSourceInfoUnitDisplayType.Value, "[5/10]")]
        [InlineData(250, 1000, DataSourceInfoUnitDisplayType.Percentage, "[25%]")]
        [InlineData(250, 0, DataSourceInfoUnitDisplayType.Percentage, "[0%]")]
        [InlineData(0, 1000, DataSourceInfoUnitDisplayType.Size, "[0 Kbytes/1000 Kbytes]")]
        [InlineData(512, 1024, DataSourceInfoUnitDisplayType.Both, "[50%] - [512 Kbytes/1 Mbytes]")]
        [InlineData(2000000000, 0, DataSourceInfoUnitDisplayType.Free, "[2 GB Free]")]
        public void FormatsUsageForEachDisplayType(int size, int maxSize, DataSourceInfoUnitDisplayType displayType, string expected)
        {
            // FormatUsage is private and static, so it is invoked with null as the target.
            MethodInfo formatUsage = typeof(RdmoDataSourceInfoSection).GetMethod("FormatUsage", BindingFlags.NonPublic | BindingFlags.Static);

            Assert.Equal(expected, formatUsage.Invoke(null, new object[] { size, maxSize, displayType }));
        }

        [Fact]
        public void NothingIsWrittenAboutAnotherKindOfDataSource()
        {
            // A local SQLite source with no entries is neither kind, so both sections write an
            // empty string.
            var local = DataSourceTests.NewDataSource();

            Assert.Equal(string.Empty, Report(new RdmsDataSourceInfoSection(), local));
            Assert.Equal(string.Empty, Report(new RdmoDataSourceInfoSection(), local));
        }
    }
}
