namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    using System;
    using System.Data.SqlClient;
    using System.Text;
    using BatchActions;
    using Daldevel.Utils;

    /// <summary>
    /// A data source on a Microsoft SQL Server database, through System.Data.SqlClient.
    /// </summary>
    public partial class SQLServerConnectionDataSource
    {
        public override string ConnectionString => new SqlConnectionStringBuilder
        {
            DataSource = this.Server ?? string.Empty,
            InitialCatalog = this.Database ?? string.Empty,
            IntegratedSecurity = this.IntegratedSecurity,
            UserID = this.IntegratedSecurity ? string.Empty : this.UserName ?? string.Empty,
            Password = this.IntegratedSecurity ? string.Empty : this.Password ?? string.Empty
        }.ConnectionString;

        public string Database { get; set; }

        public override DataSourceType DataSourceType => DataSourceType.SQLServer;

        public bool IntegratedSecurity { get; set; }

        public string Password { get; set; }

        public string Server { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// Decrypts a base-64 value with the old key and encrypts it again with the new one.
        /// </summary>
        internal string ReencryptString(string value, string oldKey, string newKey)
        {
            byte[] plain = CryptoUtils.Decrypt(Convert.FromBase64String(value), Encoding.UTF8.GetBytes(oldKey));
            return Convert.ToBase64String(CryptoUtils.Encrypt(plain, Encoding.UTF8.GetBytes(newKey)));
        }
    }
}
