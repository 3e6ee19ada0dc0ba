/*
 * Gives the SQL-backed store its data plumbing: provider-neutral parameters and commands,
 * connections, and statement execution. Execute is the hub: it opens a fresh connection, attaches
 * parameters, runs one delegate and disposes everything. ExecuteCount, ExecuteNonQuery and
 * ExecuteReader wrap it for scalar, no-result and table results. The Append helpers grow a
 * command's WHERE clause through a shared ref word, which starts as WHERE and turns to AND after
 * the first condition. SaveDocument instead works inside a caller's transaction when one is given,
 * and leaves that connection open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace BatchActions
{
    /// <summary>
    /// The SQL side of a database data source: commands over an ADO.NET connection from the
    /// data source's provider, every value passed as a parameter. Entries are kept as XML in the
    /// Connections table, documents in the Documents table, both under SQLTablePrefix.
    /// </summary>
    public abstract partial class SqlStorageBase
    {
        /// <summary>
        /// The folder that holds the data source's tree of entries.
        /// </summary>
        public ConnectionFolder Parent { get; set; } = new ConnectionFolder();

        /// <summary>
        /// Concatenated straight into the SQL text, not passed as a parameter; with the default,
        /// the table names become dbo.Connections and dbo.Documents.
        /// </summary>
        public string SQLTablePrefix { get; set; } = "dbo.";

        /// <summary>
        /// Virtual so a derived store can create connections and parameters from another ADO.NET
        /// provider; every connection and parameter below comes from it.
        /// </summary>
        protected virtual DbProviderFactory ProviderFactory => SqlClientFactory.Instance;

        public override void SaveConnection(Connection connection)
        {
            string data = SerializationUtils.SaveObjectToString(connection);
            // Checks for an existing row by ID to choose between UPDATE and INSERT; the check and
            // the write each run on their own connection.
            bool stored = this.ExecuteCount("SELECT COUNT(*) FROM " + this.SQLTablePrefix + "Connections WHERE ID = @ID", new[] { this.CreateParameter("@ID", connection.ID) }) > 0;
            string sql = stored
                ? "UPDATE " + this.SQLTablePrefix + "Connections SET Data = @Data WHERE ID = @ID"
                : "INSERT INTO " + this.SQLTablePrefix + "Connections (ID, Data) VALUES (@ID, @Data)";
            this.ExecuteNonQuery(sql, new[] { this.CreateParameter("@ID", connection.ID), this.CreateParameter("@Data", data) });
        }

        protected internal IDbDataParameter CreateParameter(string name, object value)
        {
            DbParameter parameter = this.ProviderFactory.CreateParameter();
            parameter.ParameterName = name;
            // A null value becomes DBNull so the provider sends SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }

        /// <summary>
        /// Adds the repository condition to the command's text when conditions are allowed.
        /// </summary>
        protected void AppendConditions(IDbCommand command, ref string where, bool allowConditions, string prefix, bool isLog)
        {
            if (!allowConditions)
            {
                return;
            }

            string parameterName = isLog ? "@LogRepositoryID" : "@RepositoryID";
            // With where "WHERE", prefix "G." and isLog false, this appends " WHERE G.RepositoryID
            // = @RepositoryID". isLog picks a different parameter name so that a log condition and
            // a main condition can share one command.
            command.CommandText += " " + where + " " + prefix + "RepositoryID = " + parameterName;
            command.Parameters.Add(this.CreateParameter(parameterName, this.RepositoryId));
            where = "AND";
        }

        protected void AppendOwnerConditions(IDbCommand command, ref string where, Guid groupId)
        {
            command.CommandText += " " + where + " G.GroupID = @GroupID";
            command.Parameters.Add(this.CreateParameter("@GroupID", groupId));
            where = "AND";
        }

        protected void AppendOwnerConditions(IDbCommand command, ref string where, bool allowConditions)
        {
            if (!allowConditions)
            {
                return;
            }

            command.CommandText += " " + where + " G.OwnerID = @OwnerID";
            command.Parameters.Add(this.CreateParameter("@OwnerID", this.GetGuidForEncoding(SecuritySettings.UserInfoID, null)));
            where = "AND";
        }

        /// <summary>
        /// A LIKE pattern for the value, its wildcards escaped; a side that is not anchored gets %.
        /// </summary>
        protected string BuildLikeValue(string value, bool anchoredLeft, bool anchoredRight)
        {
            // The bracket is escaped first, because escaping it later would re-escape the brackets
            // just added for % and _. For example, "a_b%" becomes "a[_]b[%]", then "%a[_]b[%]%"
            // when neither side is anchored.
            string escaped = value.Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
            return (anchoredLeft ? string.Empty : "%") + escaped + (anchoredRight ? string.Empty : "%");
        }

        protected IDbCommand CreateCommand(string sql, IDbConnection connection)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        protected int ExecuteCount(string sql, IDbDataParameter[] parameters)
        {
            // Convert.ToInt32 turns a null scalar, as from a query with no rows, into 0.
            return Convert.ToInt32(this.Execute(sql, parameters, c => c.ExecuteScalar()));
        }

        protected void ExecuteNonQuery(string sql, IDbDataParameter[] parameters)
        {
            this.Execute(sql, parameters, c => c.ExecuteNonQuery());
        }

        protected DataTable ExecuteReader(string sql, IDbDataParameter[] parameters)
        {
            // The rows are loaded into the table inside the delegate, before Execute disposes the
            // reader's connection, so the table stays usable afterwards.
            return (DataTable)this.Execute(sql, parameters, c =>
            {
                var table = new DataTable();
                using (IDataReader reader = c.ExecuteReader())
                {
                    table.Load(reader);
                }

                return table;
            });
        }

        /// <summary>
        /// A new, closed connection to the database; a transaction's connection when one is given.
        /// </summary>
        protected IDbConnection GetConnection(IDbTransaction transaction, bool open)
        {
            // A transaction's connection is returned as is and the caller must not dispose it,
            // which is why SaveDocument only disposes connections it created.
            if (transaction != null)
            {
                return transaction.Connection;
            }

            DbConnection connection = this.ProviderFactory.CreateConnection();
            connection.ConnectionString = this.ConnectionString;
            if (open)
            {
                connection.Open();
            }

            return connection;
        }

        protected object GetGuidForEncoding(Guid id, string format)
        {
            // A null format keeps the Guid as a boxed value for the provider; otherwise it is
            // formatted as text, and "N", for example, gives 32 hex digits without dashes.
            return format == null ? (object)id : id.ToString(format);
        }

        protected void InitializeCommand(IDbCommand command)
        {
            command.CommandType = CommandType.Text;
            // Sixty seconds before the provider aborts the command.
            command.CommandTimeout = 60;
        }

        protected bool IsTrash(ConnectionNode node)
        {
            return node.InTrash;
        }

        protected string JoinConditions(List<string> conditions)
        {
            // Trims braces from both ends of each condition, wraps it in parentheses and joins the
            // results with AND. For example, "{a}" and "{b}" give "(a) AND (b)", and an empty list
            // gives an empty string.
            return string.Join(" AND ", conditions.Select(c => "(" + c.Trim('{', '}') + ")"));
        }

        protected void PerformCommandOrderBy(IDbCommand command)
        {
            // Adds ORDER BY 1, which sorts by the first selected column, only when the text has no
            // ORDER BY anywhere, matched without case.
            if (command.CommandText.IndexOf("ORDER BY", StringComparison.OrdinalIgnoreCase) < 0)
            {
                command.CommandText += " ORDER BY 1";
            }
        }

        protected void PrepareConnection(IDbConnection connection)
        {
            // Lets callers take an unopened connection from GetConnection and open it here; an
            // already open transaction connection is left as is.
            if (connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }

        protected override Connection[] ReadConnections()
        {
            DataTable table = this.ExecuteReader("SELECT Data FROM " + this.SQLTablePrefix + "Connections", new IDbDataParameter[0]);
            // Reads every row of the Connections table and deserializes each Data value back into
            // a Connection.
            return table.Rows.Cast<DataRow>().Select(r => SerializationUtils.LoadObjectFromString<Connection>(RowReader.GetString(r, "Data"), true)).ToArray();
        }

        /// <summary>
        /// Takes the search placeholders out of the command's text.
        /// </summary>
        protected void RemoveSearchFunctions(IDbCommand command, bool allowConditions)
        {
            foreach (string placeholder in new[] { "%SEARCHFUNCTION%", "%INNERSEARCHFUNCTION%", "%INNERLOGSEARCHFUNCTION%", "%INNERHISTORYSEARCHFUNCTION%" })
            {
                command.CommandText = command.CommandText.Replace(placeholder, string.Empty);
            }
        }

        protected void SaveDocument(Connection connection, IDbTransaction transaction, string groupId, bool isNew)
        {
            string sql = isNew
                ? "INSERT INTO " + this.SQLTablePrefix + "Documents (ID, GroupID, Data) VALUES (@ID, @GroupID, @Data)"
                : "UPDATE " + this.SQLTablePrefix + "Documents SET GroupID = @GroupID, Data = @Data WHERE ID = @ID";
            // Not opened here: PrepareConnection opens it only when it is not already open.
            IDbConnection database = this.GetConnection(transaction, false);
            try
            {
                this.PrepareConnection(database);
                using (IDbCommand command = this.CreateCommand(sql, database))
                {
                    // Null when there is no transaction; otherwise the statement takes part in the
                    // caller's transaction and commits or rolls back with it.
                    command.Transaction = transaction;
                    command.Parameters.Add(this.CreateParameter("@ID", connection.ID));
                    command.Parameters.Add(this.CreateParameter("@GroupID", groupId));
                    command.Parameters.Add(this.CreateParameter("@Data", SerializationUtils.SaveObjectToString(connection)));
                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                if (transaction == null)
                {
                    database.Dispose();
                }
            }
        }

        protected void ValidateIsNotDeleted(ConnectionNode node)
        {
            if (node.Connection == null)
            {
                throw new InvalidOperationException("The entry of this node has been deleted.");
            }
        }

        private object Execute(string sql, IDbDataParameter[] parameters, Func<IDbCommand, object> run)
        {
            // Each call gets its own opened connection, which is disposed after run returns, so
            // nothing run returns may depend on the connection staying open.
            using (IDbConnection database = this.GetConnection(null, true))
            using (IDbCommand command = this.CreateCommand(sql, database))
            {
                this.InitializeCommand(command);
                foreach (IDbDataParameter parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }

                return run(command);
            }
        }
    }
}
