/*
 * Converts SSH, Telnet, Rlogin and Putty connections into ITerm connections in place, as a batch
 * tool action. Execute copies host, port and ITerm settings from the resolved connection, replaces
 * the terminal settings and connection type, and saves the connection while the current data
 * source is suspended. It then refreshes the dialog content.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace BatchActions
{
    public sealed class ConvertSshToITermAction : BatchActionBase
    {
        public ConvertSshToITermAction()
        {
            small_icon = ImageResources.BatchActionConvertPuttyRebexToDaldevelTerminalSmall;
            big_icon = ImageResources.BatchActionConvertPuttyRebexToDaldevelTerminalLarge;
        }

        public override BatchActionCategory Category
        {
            get { return BatchActionCategory.Tools; }
        }

        public override string DisplayName
        {
            get { return UIResources.mnuConvertSshToITerm; }
        }

        public override bool IsApplicableTo(Connection connection, BatchActionContext context)
        {
            // Returns true only for these four connection types.
            return connection.ConnectionType == ConnectionType.SSHShell
                   || connection.ConnectionType == ConnectionType.Telnet
                   || connection.ConnectionType == ConnectionType.Rlogin
                   || connection.ConnectionType == ConnectionType.Putty;
        }

		public override BatchActionResult Execute(Connection connection, BatchActionContext context)
        {
            var result = new BatchActionResult();
            result.ConnectionId = connection.ID;
            result.Status = BatchActionResultStatus.NotProcessed;

            DataSourceCache.CurrentDataSource.SuspendDataSource();
            try {
                // Host, port and ITerm settings are read from the resolved connection before the
                // terminal and type are replaced, so these values carry over into the converted
                // connection.
                var host = ConnectionHelper.GetResolvedConnection(connection).Host;
                var port = ConnectionHelper.GetResolvedConnection(connection).HostPort;
                connection.ITerm = ConnectionHelper.GetResolvedConnection(connection).ITerm;

                connection.Terminal = new Daldevel.RemoteDesktopManager.Business.TerminalConnection();
                connection.ConnectionType = ConnectionType.ITerm;
                connection.Host = host;
                connection.HostPort = port;

                DataSourceCache.SaveConnection(DataSourceCache.CurrentDataSource, connection, null, ConnectionDataSourceDestination.Default, true);
                // Completed is set only after the save call returns.
                result.Status = BatchActionResultStatus.Completed;
            }
            finally {
                // Runs even when the conversion or the save throws, so the data source is always
                // resumed.
                DataSourceCache.CurrentDataSource.ResumeDataSource();
            }

            // Outside the try block, so the refresh runs only when the conversion succeeded.
            HostServices.DialogService.RefreshContent(false);
            return result;
        }
    }
}
