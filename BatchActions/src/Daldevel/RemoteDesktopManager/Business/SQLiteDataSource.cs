/*
 * Stores entries in a local SQLite file: each Connection is serialized to a string and kept in the
 * Connections table under its ID. Every operation opens its own connection through Open, which
 * first creates the table if it is missing, so a new or empty file needs no setup step. Reads
 * return entries in rowid order, and ComputeSignature lets callers tell whether the file changed
 * without opening it.
 */
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Daldevel.Utils;
using Mono.Data.Sqlite;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// A local data source: a SQLite file whose Connections table holds each entry as XML.
    /// </summary>
    public class SQLiteDataSource : ConnectionStoreBase
    {
        /// <summary>
        /// IF NOT EXISTS lets this run on every open without error once the table is there.
        /// </summary>
        private const string CreateTable = "CREATE TABLE IF NOT EXISTS Connections (ID TEXT PRIMARY KEY, Data TEXT NOT NULL)";

        public SQLiteDataSource()
        {
            this.SupportIntelligentCaching = true;
            this.SupportMasterKey = true;
            this.SupportOfflineMode = true;
        }

        public override string ConnectionString => "Data Source=" + this.Path;

        public override DataSourceType DataSourceType => DataSourceType.SQLite;

        /// <summary>
        /// Online only means the file is present; nothing here opens it.
        /// </summary>
        public override bool IsOnline => File.Exists(this.Path);

        public SecureString MasterKey { get; set; }

        public string MasterKeyDecrypted { get; set; }

        public string Path { get; set; }

        public bool PromptForMasterKeyPassword { get; set; }

        /// <summary>
        /// The file's size and time of last change.
        /// </summary>
        public override byte[] ComputeSignature()
        {
            // Null when the file is missing; otherwise it hashes text made of the length, a slash
            // and the UTC write ticks, e.g. a 4096-byte file gives "4096/" then the tick count, so
            // any change of size or write time gives a new value while the contents are never
            // read.
            var file = new FileInfo(this.Path);
            if (!file.Exists)
            {
                return null;
            }

            using (var sha = SHA1.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(file.Length + "/" + file.LastWriteTimeUtc.Ticks));
            }
        }

        public override void SaveConnection(Connection connection)
        {
            using (SqliteConnection database = this.Open())
            using (var command = new SqliteCommand("INSERT OR REPLACE INTO Connections (ID, Data) VALUES (@ID, @Data)", database))
            {
                command.Parameters.AddWithValue("@ID", connection.ID.ToString());
                command.Parameters.AddWithValue("@Data", SerializationUtils.SaveObjectToString(connection));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Valid when the file exists or its folder does, so that it can be made.
        /// </summary>
        public override bool Validate()
        {
            // GetFullPath resolves a relative Path against the current directory before its folder
            // is checked.
            return base.Validate() && !string.IsNullOrEmpty(this.Path) && Directory.Exists(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(this.Path)));
        }

        protected override Connection[] ReadConnections()
        {
            var connections = new List<Connection>();
            using (SqliteConnection database = this.Open())
            using (var command = new SqliteCommand("SELECT Data FROM Connections ORDER BY rowid", database))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    connections.Add(SerializationUtils.LoadObjectFromString<Connection>(reader.GetString(0), true));
                }
            }

            return connections.ToArray();
        }

        /// <summary>
        /// The caller owns the returned open connection and must dispose it, as SaveConnection and
        /// ReadConnections do with using.
        /// </summary>
        private SqliteConnection Open()
        {
            var database = new SqliteConnection(this.ConnectionString);
            database.Open();
            using (var command = new SqliteCommand(CreateTable, database))
            {
                command.ExecuteNonQuery();
            }

            return database;
        }
    }
}
