using Daldevel.RemoteDesktopManager.Business.Entities;
using RemoteDataSourceClients;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public enum RDMOSubscriptionType
    {
        Free,
        PRO_1YEAR,
        PRO_3YEAR,
        Enterprise
    }

    /// <summary>
    /// An online data source, kept by the maker's online service, reached through its Server
    /// address.
    /// </summary>
    public class RDMOConnectionDataSource : ConnectionStoreBase
    {
        public DataSourceServiceClient<DataSourceInfoEntity, RDMODataSourceDetailInfo> Client => new DataSourceServiceClient<DataSourceInfoEntity, RDMODataSourceDetailInfo>(this.Server);

        public override DataSourceType DataSourceType => DataSourceType.DaldevelServer;

        public string Server { get; set; }

        public RDMOSubscriptionType SubscriptionType { get; set; }
    }

    /// <summary>
    /// A data source on a server of the user's own, reached through its Server address.
    /// </summary>
    public class RDMSConnectionDataSource : ConnectionStoreBase
    {
        public DataSourceServiceClient<DataSourceInfoEntity, RDMODataSourceDetailInfo> Client => new DataSourceServiceClient<DataSourceInfoEntity, RDMODataSourceDetailInfo>(this.Server);

        public override DataSourceType DataSourceType => DataSourceType.SelfHostedServer;

        /// <summary>
        /// The id of the server's database.
        /// </summary>
        public string DBID { get; set; } = string.Empty;

        /// <summary>
        /// What the server told of the login; null when it told nothing.
        /// </summary>
        public LoginInformation LoginInfo => this.Client.Read<LoginInformation>("LoginInfo");

        public string Server { get; set; }
    }
}
