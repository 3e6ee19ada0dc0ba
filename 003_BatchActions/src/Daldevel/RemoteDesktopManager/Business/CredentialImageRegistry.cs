using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credential entries of the program.
    /// </summary>
    public static class CredentialImageRegistry
    {
        /// <summary>
        /// The loaded credential entry that the entry uses; null when it uses none.
        /// </summary>
        public static Connection GetConnectionCredentialEntry(Connection connection)
        {
            return connection.CredentialConnectionID == Guid.Empty ? null : BatchActions.DataSourceCache.GetConnectionByID(connection.CredentialConnectionID, null);
        }
    }
}
