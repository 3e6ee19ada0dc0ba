/*
 * Writes the data-source information section of a report into a StringBuilder for an online data
 * source, and writes nothing when the parent is any other kind. WriteDetails reads a summary and a
 * detail record through the source's Client, then calls ReportWriter in a fixed order: title,
 * table header, identity rows, offline-mode rows, permission flags, three usage bars, subscription
 * rows, then EndTable. FormatUsage builds the bracketed text shown beside each bar from a used and
 * a maximum value. GetSubscriptionProductType turns the subscription kind and the trial flag into
 * the label for the subscription row.
 */
using System;
using System.Text;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;


namespace BatchActions
{
    public sealed class RdmoDataSourceInfoSection : DataSourceInfoSectionBase
    {
        public RdmoDataSourceInfoSection()
        {
        }

        /// <summary>
        /// Builds bracketed text for a used/maximum pair, with the display type choosing the parts.
        /// Percentage and Both start with the percentage, and Size and Both append the size pair.
        /// Value and Free replace whatever was built, and a type that no branch matches returns an
        /// empty string.
        /// </summary>
        protected static string FormatUsage(int size, int maxsize, DataSourceInfoUnitDisplayType displayType)
        {
            string ret = string.Empty;

            if (displayType == DataSourceInfoUnitDisplayType.Percentage || displayType == DataSourceInfoUnitDisplayType.Both)
            {
                // A maximum of zero or less would divide by zero, so the percentage is shown as 0.
                // Otherwise decimal division keeps the fraction and {0:0} rounds it to a whole
                // number, so 1 of 3 gives 33.33 and prints [33%].
                if (maxsize <= 0)
                    ret = String.Format("[{0}%]", 0);
                else
                    ret = String.Format("[{0:0}%]", ((decimal)size / (decimal)maxsize) * 100);

                // With Both, the percentage and size parts are joined by " - ", so 512 of 1024
                // reads as "[50%] - [512 Kbytes/1 Mbytes]".
                if (displayType == DataSourceInfoUnitDisplayType.Both)
                    ret += " - ";
            }

            if (displayType == DataSourceInfoUnitDisplayType.Size || displayType == DataSourceInfoUnitDisplayType.Both)
            {
                // A size of zero or below is written as the literal 0 Kbytes rather than passed to
                // the formatter; the maximum always goes through the formatter.
                ret += String.Format("[{0}/{1}]", (size <= 0 ? "0 Kbytes" : StringUtils.FormatKiloByteToString(size)), StringUtils.FormatKiloByteToString(maxsize));
            }
            else if (displayType == DataSourceInfoUnitDisplayType.Value)
            {
                // Raw counts with no units, so 12 of 50 reads [12/50].
                ret = String.Format("[{0}/{1}]", size, maxsize);
            }
            else if (displayType == DataSourceInfoUnitDisplayType.Free)
            {
                // Each comma ending the 0,,, pattern divides by 1000, so the three together divide
                // by one billion: 5,000,000,000 prints [5 GB Free].
                ret = String.Format("[{0:0,,,} GB Free]", size);
            }

            return ret;
        }

        protected override void WriteDetails(StringBuilder info, OfflineMode offlineMode, string policyFilePath, string customSecurityFilePath)
        {
            // Any other kind of parent gets no section at all, not even the title.
            var ds = base.Parent as RDMOConnectionDataSource;
            if (ds == null)
                return;

            // Client builds a new service client for Server on each access, so these two reads
            // each go through their own client.
            DataSourceInfoEntity dsInfo = ds.Client.GetDataSourceInfo();
            RDMODataSourceDetailInfo detailInfo = ds.Client.GetDataSourceDetailInfo();

            ReportWriter.AddTitle(info, UIResources.mnuMyDataSourceInfo, StringUtils.Indent("*" + UIResources.mnuMyDataSourceInfo));

            ReportWriter.AddTableHeader(info, null, "*" + UIResources.lblName, dsInfo.Name, null);
            ReportWriter.AddItem(info, UIResources.lblName, dsInfo.Name, null, null, null);
            ReportWriter.AddItem(info, UIResources.gbDataSourceType, EnumText.ToString<DataSourceType>(ConnectionTypeSettings.CurrentDataSource.DataSourceType), null, null, null);
            ReportWriter.AddItem(info, UIResources.lblDescription, dsInfo.Description, null, null, null);
            // This row shows the offline mode passed in, with the group-policy image and the
            // policy file path beside it; the indented rows after it show each setting that feeds
            // that mode.
            ReportWriter.AddItem(info, UIResources.lblOfflineMode, EnumText.ToString<OfflineMode>(offlineMode), DisplayFormats.GetGroupPolicyImageInfo(DataSourceLookup.GetRootGroup(base.Parent)), policyFilePath, null);

            {
                string prefix = StringUtils.Indent(UIResources.mnuGroupPolicy + ">>");
                ReportWriter.AddItem(info, prefix + UIResources.lblGroupPolicySettings, prefix + EnumText.ToString<OfflineMode>(GroupPolicies.Policy.OfflineMode), null, null, null);
                ReportWriter.AddItem(info, prefix + UIResources.lblDataSourceSettings, prefix + EnumText.ToString<OfflineMode>(DataSourceCache.DataSourceSettings.OfflineMode), null, null, null);
                ReportWriter.AddItem(info, prefix + UIResources.lblUserSettings, prefix + EnumText.ToString<OfflineMode>(SecuritySettings.CustomSecurity.OfflineMode), null, null, null);
                // For Cached or Disabled the data-source row shows the session-caching setting
                // instead of repeating the mode; any other mode is shown as it is.
                if (base.Parent.OfflineMode == OfflineMode.Cached || base.Parent.OfflineMode == OfflineMode.Disabled)
                {
                    ReportWriter.AddItem(info, prefix + UIResources.lblDataSourceConfig, prefix + EnumText.ToString<SessionCachingType>(base.Parent.SessionCaching), null, null, null);
                }
                else
                {
                    ReportWriter.AddItem(info, prefix + UIResources.lblDataSourceConfig, prefix + EnumText.ToString<OfflineMode>(base.Parent.OfflineMode), null, null, null);
                }
            }

            ReportWriter.AddItem(info, 3);

            ReportWriter.AddItem(info, UIResources.lblIsEnabled, dsInfo.IsEnabled, null);
            ReportWriter.AddItem(info, UIResources.lblIsOwner, detailInfo.IsOwner, null);
            ReportWriter.AddItem(info, UIResources.lblIsAdministrator, detailInfo.IsAdministrator, null);
            ReportWriter.AddItem(info, UIResources.lblAllowSharing, dsInfo.AllowSharing, null);
            ReportWriter.AddItem(info, UIResources.lblAllowAttachments, dsInfo.AllowAttachments, null);
            ReportWriter.AddItem(info, UIResources.lblAllowConnectionsLogs, dsInfo.AllowConnectionLogs, null);

            ReportWriter.AddItem(info, 3);

            // Percentage for the bar, computed as a double, so 12 sessions of 50 gives 24.0, while
            // the text beside the bar is the raw pair [12/50].
            double percentage = (((double)dsInfo.ConnectionCount) * 100) / dsInfo.MaxConnectionCount;
            string detailText = FormatUsage(dsInfo.ConnectionCount, dsInfo.MaxConnectionCount, DataSourceInfoUnitDisplayType.Value);
            ReportWriter.AddItemProgressionBar(info, UIResources.lblSessions, percentage, detailText);

            percentage = ((double)dsInfo.UserCount * 100) / dsInfo.MaxUserCount;
            detailText = FormatUsage(dsInfo.UserCount, dsInfo.MaxUserCount, DataSourceInfoUnitDisplayType.Value);
            ReportWriter.AddItemProgressionBar(info, UIResources.lblUsers, percentage, detailText);

            percentage = ((double)dsInfo.AttachmentSize * 100) / dsInfo.MaxAttachmentSize;
            // Attachments use Both, so the bar text carries the percentage and the two sizes
            // together.
            detailText = FormatUsage(dsInfo.AttachmentSize, dsInfo.MaxAttachmentSize, DataSourceInfoUnitDisplayType.Both);
            ReportWriter.AddItemProgressionBar(info, UIResources.lblAttachmentsSize, percentage, detailText);

            ReportWriter.AddItem(info, 3);

            // Paid kinds get a bracketed trial tag when the subscription is a trial; the free
            // label never carries one.
            ReportWriter.AddItem(info, UIResources.lblSubscription, GetSubscriptionProductType(dsInfo.SubscriptionType, dsInfo.IsTrial), null, null, null);
            ReportWriter.AddItem(info, UIResources.lblSerial, dsInfo.License, null, null, null);

            // Without an expiration the row is still written, with an empty value.
            if (dsInfo.LicenseExpiration.HasValue)
                ReportWriter.AddItem(info, UIResources.lblExpiration, dsInfo.LicenseExpiration.Value.ToString(DisplayFormats.GetDateShortTimeLongFormat(false)), null, null, null);
            else
                ReportWriter.AddItem(info, UIResources.lblExpiration, string.Empty, null, null, null);

            ReportWriter.AddItem(info, UIResources.lblDataSourceID, dsInfo.ID.ToString(), null, null, null);

            // Closes the table that AddTableHeader opened near the top of the method.
            ReportWriter.EndTable(info);
        }

        /// <summary>
        /// Maps the kind to its label and appends the bracketed trial label when isTrial is set, so
        /// Professional on trial gives the professional label followed by [trial label]. The
        /// default case covers free and any unlisted kind and ignores isTrial.
        /// </summary>
        private static string GetSubscriptionProductType(SubscriptionProductType productType, bool isTrial)
        {
            string trial = string.Empty;

            if (isTrial)
                trial = string.Format("[{0}]", UIResources.lblTrial);

            switch (productType)
            {
                case SubscriptionProductType.Basic:
                    return UIResources.lblBasicSubscription + trial;
                case SubscriptionProductType.Professional:
                    return UIResources.lblProfessionalSubscription + trial;
                case SubscriptionProductType.Enterprise:
                    return UIResources.lblEnterpriseSubscription + trial;
                default:
                    return UIResources.lblFreeSubscription;
            }
        }
    }
}
