using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credential kinds that the program defines (none of its own), and the credential
    /// entries that entries use.
    /// </summary>
    public static class CredentialImageRegistry
    {
        private static readonly ImageRegistry<CredentialResolverConnectionType, ImageEntry<CredentialResolverConnectionType>> registry = ImageEntry<CredentialResolverConnectionType>.Registry(new ImageEntry<CredentialResolverConnectionType>[0]);

        public static IEnumerable<ImageEntry<CredentialResolverConnectionType>> ObjectsCollection => registry.ObjectsCollection;

        public static ImageEntry<CredentialResolverConnectionType> Find(CredentialResolverConnectionType type, string subType) => registry.Find(type, subType);

        /// <summary>
        /// The loaded credential entry that the entry uses; null when it uses none.
        /// </summary>
        public static Connection GetConnectionCredentialEntry(Connection connection)
        {
            return connection.CredentialConnectionID == Guid.Empty ? null : BatchActions.DataSourceCache.GetConnectionByID(connection.CredentialConnectionID, null);
        }
    }
}
