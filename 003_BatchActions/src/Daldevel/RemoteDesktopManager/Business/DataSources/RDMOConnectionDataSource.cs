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
    /// An online data source, kept by the maker's online service.
    /// </summary>
    public class RDMOConnectionDataSource : ConnectionStoreBase
    {
        public override DataSourceType DataSourceType => DataSourceType.DaldevelOnline;

        public RDMOSubscriptionType SubscriptionType { get; set; }
    }
}
