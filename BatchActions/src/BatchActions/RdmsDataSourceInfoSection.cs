/*
 * Writes the data-source information section of a report into a StringBuilder for a data source on
 * a server of the user's own, and writes nothing when the parent is any other kind. WriteDetails
 * reads the summary once through the source's Client. It then writes identity rows, server and
 * login rows, the offline-mode rows and two repository rows in one table, opened by AddTableHeader
 * and closed by EndTable.
 */
using System;
using System.Globalization;
using System.Text;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;


namespace BatchActions
{
    public sealed class RdmsDataSourceInfoSection : DataSourceInfoSectionBase
    {
        public RdmsDataSourceInfoSection()
        {
        }

        protected override void WriteDetails(StringBuilder info, OfflineMode offlineMode, string policyFilePath, string customSecurityFilePath)
        {
            var ds = base.Parent as RDMSConnectionDataSource;
            if (ds == null)
                return;

            DataSourceInfoEntity dsInfo = ds.Client.GetDataSourceInfo();

            ReportWriter.AddTitle(info, UIResources.mnuMyDataSourceInfo, StringUtils.Indent("*" + UIResources.mnuMyDataSourceInfo));

            ReportWriter.AddTableHeader(info, null, "*" + UIResources.lblName, dsInfo.Name, null);
            ReportWriter.AddItem(info, UIResources.lblName, dsInfo.Name, null, null, null);
            ReportWriter.AddItem(info, UIResources.lblDescription, dsInfo.Description, null, null, null);
            ReportWriter.AddItem(info, UIResources.lblServerUrl, ds.Server, null, null, null);
            ReportWriter.AddItem(info, UIResources.gbDataSourceType, EnumText.ToString<DataSourceType>(ConnectionTypeSettings.CurrentDataSource.DataSourceType), null, null, null);
            // Both ids are upper-cased with the invariant culture, so they read the same in every
            // locale; DBID starts as an empty string, which prints as an empty value.
            ReportWriter.AddItem(info, UIResources.lblDataSourceID, ds.ID.ToString().ToUpperInvariant(), null, null, null);
            ReportWriter.AddItem(info, UIResources.lblDatabaseID, ds.DBID.ToUpperInvariant(), null, null, null);
            ReportWriter.AddItem(info, UIResources.lblServiceType, "Remote Desktop Manager", null, null, null);

            // LoginInfo is read from the server through a new client on each access, and each of
            // these rows is skipped while that read returns null.
            if (ds.LoginInfo != null)
                ReportWriter.AddItem(info, UIResources.lblServer, ds.LoginInfo.ServerVersion, null, null, null);

            // The version is formatted with the invariant culture, so it does not change with the
            // user's locale, and is then prefixed with v.
            if (ds.LoginInfo != null)
                ReportWriter.AddItem(info, UIResources.lblDatabase, "v" + ds.LoginInfo.DatabaseVersion.ToString(CultureInfo.InvariantCulture), null, null, null);

            if (ds.LoginInfo != null)
            {
                // The login type also needs the user, so it is written only when both LoginInfo
                // and its User are present.
                if (ds.LoginInfo.User != null)
                    ReportWriter.AddItem(info, UIResources.lblLoginType, ds.LoginInfo.User.UserSecurity.ServerUserTypeString, null, null, null);
            }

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
                string repository;
                // The repository row reads Disabled only when the current data source has a
                // repository and that repository disallows offline use. With no repository, or one
                // that allows offline use, it shows the allow-offline label.
                if (DataSourceCache.CurrentDataSource.Repository != null && !DataSourceCache.CurrentDataSource.Repository.IsAllowedOffline)
                {
                    repository = BusinessResources.OfflineMode_Disabled;
                }
                else
                {
                    repository = UIResources.lblAllowOffline;
                }
                ReportWriter.AddItem(info, prefix + UIResources.lblRepository, prefix + repository, null, null, null);
                // A second repository row, without the indented prefix, always shows the local
                // database label.
                ReportWriter.AddItem(info, UIResources.lblRepository, RepositoryLabels.LocalDB, null, null, null);
            }

            ReportWriter.EndTable(info);
        }
    }
}
