using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Web;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

#if MAC_FEATURE || XAMARIN_PCL || FRAMEWORK_20

using System.Data.Common;

#else

using System.Data.SqlClient;

#endif


namespace BatchActions
{
    public abstract partial class SqlStorageBase : ConnectionStoreBase
    {
        #region Params

        private IDbCommand GetRetrieveCommandWithOwner(IDbConnection connection, Guid groupId)
        {
            if (connection == null)
            {
                return null;
            }

            IDbCommand cmd = CreateCommand(StringTable.GetString(42253), connection);

            string where = "WHERE";

            InitializeCommand(cmd);
            AppendOwnerConditions(cmd, ref where, groupId);

            // Remove Search Function
            string searchCmd = cmd.CommandText.Replace("%SEARCHFUNCTION%", String.Empty);
            searchCmd = searchCmd.Replace("%INNERSEARCHFUNCTION%", String.Empty);
            searchCmd = searchCmd.Replace("%INNERLOGSEARCHFUNCTION%", String.Empty);
            searchCmd = searchCmd.Replace("%INNERHISTORYSEARCHFUNCTION%", String.Empty);
            searchCmd = searchCmd.Replace("%SQLTABLEPREFIX%", SQLTablePrefix);

            cmd.CommandText = searchCmd;

            PerformCommandOrderBy(cmd);

            return cmd;
        }

        private IDbCommand GetRetrieveCommand(IDbConnection connection, bool allowConditions = false)
        {
            if (connection == null)
            {
                return null;
            }

            IDbCommand cmd = CreateCommand(StringTable.GetString(42253), connection);

            string where = "WHERE";

            InitializeCommand(cmd);
            AppendConditions(cmd, ref where, allowConditions, "G.", false);
            AppendOwnerConditions(cmd, ref where, allowConditions);

            string searchCmd = "G.%INNERLOGSEARCHFUNCTION%";

            AppendConditions(cmd, ref searchCmd, allowConditions, "Log", true);

            // Remove Search Function
            RemoveSearchFunctions(cmd, allowConditions);

            cmd.CommandText = cmd.CommandText.Replace("%SQLTABLEPREFIX%", SQLTablePrefix);

            PerformCommandOrderBy(cmd);

            return cmd;
        }
        #endregion

        #region Functions

        private void AssignParentFolder(List<ConnectionNode> nodes, List<Connection> connectionsReturned)
        {
            var connections = ConnectionNode.GetConnectionByDataSource(this, nodes);

            //associate each node to the parent folder
            ConnectionFolder parent = Parent;

            foreach (var node in nodes)
            {
                ValidateIsNotDeleted(node);

                node.Parent = parent;

                if (IsTrash(node))
                {
                    if (node.Connection != null)
                    {
                        connectionsReturned.Add(node.Connection);
                    }
                }
            }
        }

        private void SetUserRoamingSettings(Guid ID, UserRoamingSettingType type)
        {
            using (var cnn = GetConnection(null, false))
            {
                PrepareConnection(cnn);

                string request = StringTable.GetString(42496);

                List<IDbDataParameter> list = new List<IDbDataParameter>();
                list.Add(CreateParameter("@UIID", GetGuidForEncoding(ID, null)));
                list.Add(CreateParameter("@UIUserRoamingSettingTypeConnections", (int)type));

                ExecuteNonQuery(request, list.ToArray());
            }
        }

        private void SaveDocumentConnection(Connection connection, IDbTransaction transaction, Guid? groupId, bool isNew)
        {
            if (connection == null)
            {
                return;
            }

            if (connection.ConnectionType != ConnectionType.Document)
            {
                return;
            }

            SaveDocument(connection, transaction, groupId.HasValue ? groupId.ToString() : base.DefaultGroupID, isNew);
        }

        private bool HasUserRoamingSettings(UserRoamingSettingType type)
        {
            using (var cnn = GetConnection(null, false))
            {
                PrepareConnection(cnn);

                List<IDbDataParameter> list = new List<IDbDataParameter>();
                list.Add(CreateParameter("@UIID", GetGuidForEncoding(SecuritySettings.UserInfoID, null)));
                list.Add(CreateParameter("@UIUserRoamingSettingTypeConnections", (int)type));

                return ExecuteCount(StringTable.GetString(42623), list.ToArray()) > 0;
            }
        }

        private Connection[] GetRetrieveBySearchItem(Guid[] searchCriteria, SearchQuery searchParameters)
        {
            List<Connection> connectionsReturned = new List<Connection>();

            using (Profiler.TraceBlock("Retrieve", true, ProfilerLevel.Advance))
            {
                string advanceSearchCriteria = string.Empty;

                if (searchCriteria != null && searchCriteria.Any())
                {
                    foreach (var criteria in searchCriteria)
                    {
                        if (String.IsNullOrWhiteSpace(advanceSearchCriteria))
                        {
                            advanceSearchCriteria = "(" + criteria + ")";
                        }
                        else
                        {
                            advanceSearchCriteria += " Or " + "(" + criteria + ")";
                        }
                    }
                }

                List<string> dynamicWhere = new List<string>();
                List<IDbDataParameter> dynamicParams = new List<IDbDataParameter>();

                int idCount = 0;

                foreach (var item in searchParameters.Data)
                {
                    string temporaryID = idCount.ToString();
                    switch (item.SearchItemType)
                    {
                        case SearchItemType.ConnectionType:
                            {
                                dynamicWhere.Add(String.Format("{{G.G{0}CPConnectionType=@EnumID{0} AND C.C{0}UIID IS NOT NULL}}", temporaryID));
                                dynamicParams.Add(CreateParameter("@EnumID" + temporaryID, (int)Enum.Parse(typeof(ConnectionType), item.Value)));
                            }
                            break;

                        case SearchItemType.DateModified:
                            {
                                dynamicWhere.Add(String.Format("{{G.G{0}CPLastModifiedDate>@BeginDate{0} AND G.G{0}CPLastModifiedDate< @EndDate{0} AND C.C{0}UIID IS NOT NULL}}", temporaryID));
                                dynamicParams.Add(CreateParameter("@BeginDate" + temporaryID, item.BeginDate));
                                dynamicParams.Add(CreateParameter("@EndDate" + temporaryID, item.EndDate));
                            }
                            break;

                        case SearchItemType.DateCreated:
                            {
                                dynamicWhere.Add(String.Format(StringTable.GetString(43290), temporaryID));
                                dynamicParams.Add(CreateParameter(StringTable.GetString(43428) + temporaryID, item.BeginDate));
                                dynamicParams.Add(CreateParameter(StringTable.GetString(43465) + temporaryID, item.EndDate));
                            }
                            break;

                        case SearchItemType.URL:
                            {
                                if (String.IsNullOrEmpty(item.Value))
                                    break;

                                if (item.ExpressionOption == SearchItemText.Regex)
                                {
                                    dynamicWhere.Add(String.Format(StringTable.GetString(43134), temporaryID));
                                    dynamicParams.Add(CreateParameter("@URL" + temporaryID, item.Value));
                                }
                                else
                                {
                                    bool leftSearch = item.ExpressionOption == SearchItemText.Starting || item.ExpressionOption == SearchItemText.Exact;
                                    bool rightSearch = item.ExpressionOption == SearchItemText.Exact || item.ExpressionOption == SearchItemText.Ending;

                                    dynamicWhere.Add(String.Format("{{C.C{0}UIHost LIKE @URL{0} AND C.C{0}UIID IS NOT NULL}}", temporaryID));
                                    dynamicParams.Add(CreateParameter("@URL" + temporaryID, BuildLikeValue(item.Value, leftSearch, rightSearch)));
                                }
                            }
                            break;
                        case SearchItemType.Name:
                            {
                                if (String.IsNullOrEmpty(item.Value))
                                    break;

                                if (item.ExpressionOption == SearchItemText.Regex)
                                {
                                    dynamicWhere.Add(String.Format(StringTable.GetString(43498), temporaryID));
                                    dynamicParams.Add(CreateParameter("@Name" + temporaryID, item.Value));
                                }
                                else
                                {
                                    bool leftSearch = item.ExpressionOption == SearchItemText.Starting || item.ExpressionOption == SearchItemText.Exact;
                                    bool rightSearch = item.ExpressionOption == SearchItemText.Exact || item.ExpressionOption == SearchItemText.Ending;

                                    dynamicWhere.Add(String.Format("{{G.G{0}CPConnectionName LIKE @Name{0} AND C.C{0}UIID IS NOT NULL}}", temporaryID));
                                    dynamicParams.Add(CreateParameter("@Name" + temporaryID, BuildLikeValue(item.Value, leftSearch, rightSearch)));
                                }
                            }
                            break;
                    }

                    idCount++;
                }

                DataTable dataTable;

                try
                {
                    if (dynamicWhere.Count < 1 || String.IsNullOrWhiteSpace(advanceSearchCriteria))
                    {
                        return new Connection[0];
                    }

                    var sql = string.Format("SELECT C.C{0}UIID, G.G{0}CPID, G.G{0}CPConnectionName, G.G{0}CPGroup, CD.CD{0}UIDescription FROM {0}CONNECTION as C INNER JOIN {0}GROUPS as G ON C.C{0}UIID = G.G{0}OUID INNER JOIN {0}CONNECTIONDESCRIPTION as CD ON C.C{0}UIID = CD.CD{0}UIID WHERE ({1}) And ({2})", SQLTablePrefix, advanceSearchCriteria, JoinConditions(dynamicWhere));
                    dataTable = ExecuteReader(sql, dynamicParams.ToArray());
                }
                catch (Exception ex)
                {
                    ErrorLogger.LogException(ex);

                    return new Connection[0];
                }

                if (dataTable == null)
                {
                    return new Connection[0];
                }

                foreach (DataRow r in dataTable.Rows)
                {
                    if (r != null)
                    {
                        string repositoryID = RowReader.GetString(r, StringTable.GetString(33804));
                        string id = RowReader.GetString(r, StringTable.GetString(32936));
                        Connection session;

                        if (RepositoryLabels.CheckInvariantCultureIgnoreCase(ConnectionTypeSettings.SessionPlaceholder, repositoryID))
                        {
                            session = DataSourceCache.GetSession(id);
                        }
                        else
                        {
                            session = DataSourceCache.BuildSession((ConnectionType)RowReader.GetValueOrDefault(r, StringTable.GetString(32616), 1), false);
                            session.ID = new Guid(id);
                            session.RepositoryID = repositoryID;
                            session.Name = RowReader.GetString(r, StringTable.GetString(1183));
                            session.Group = RowReader.GetString(r, StringTable.GetString(43951));
                            session.Description = RowReader.GetString(r, StringTable.GetString(809));
                        }

                        if (session != null)
                        {
                            connectionsReturned.Add(session);
                        }
                    }
                }

                return connectionsReturned.ToArray();
            }
        }

        private Connection[] GetXMLAdvanceSearchResults(SearchQuery searchParameters)
        {
            List<Connection> connectionsReturned = new List<Connection>();
            connectionsReturned.AddRange(ConnectionList.OpenSessions);

            int xmlIndex = 0;

            foreach (var item in searchParameters.Data)
            {
                FilterContext filter = new FilterContext {SearchItem = item};
                TypeFilter typeFilter = new TypeFilter();
                SearchItemText expressionOption = item.ExpressionOption;
                switch (item.SearchItemType)
                {
                    case SearchItemType.ConnectionType:
                        {
                            typeFilter.ConnectionType = (ConnectionType) Enum.Parse(typeof(ConnectionType), item.Value);
                            connectionsReturned = connectionsReturned.Where(typeFilter.IsMatch).ToList<Connection>();
                        }
                        break;
                    case SearchItemType.DateModified:
                        connectionsReturned = connectionsReturned.Where(filter.DateModified).ToList<Connection>();
                        break;
                    case SearchItemType.DateCreated:
                        connectionsReturned = connectionsReturned.Where(filter.DateCreated).ToList<Connection>();
                        break;
                    case SearchItemType.Name:
                        {
                            if (string.IsNullOrWhiteSpace(item.Value))
                            {
                                continue;
                            }
                            switch (expressionOption)
                            {
                                case SearchItemText.Exact:
                                    connectionsReturned = connectionsReturned.Where(filter.NameExact).ToList<Connection>();
                                    break;

                                case SearchItemText.Starting:
                                    connectionsReturned = connectionsReturned.Where(filter.NameStarting).ToList<Connection>();
                                    break;

                                case SearchItemText.Ending:
                                    connectionsReturned = connectionsReturned.Where(filter.NameEnding).ToList<Connection>();
                                    break;

                                case SearchItemText.Regex:
                                    connectionsReturned = connectionsReturned.Where(filter.NameRegex).ToList<Connection>();
                                    break;

                            }
                        }
                        break;
                    case SearchItemType.URL:
                        {
                            if (string.IsNullOrWhiteSpace(item.Value))
                            {
                                continue;
                            }
                            switch (expressionOption)
                            {
                                case SearchItemText.Exact:
                                    connectionsReturned = connectionsReturned.Where(filter.URLExact).ToList<Connection>();
                                    break;

                                case SearchItemText.Starting:
                                    connectionsReturned = connectionsReturned.Where(filter.URLStarting).ToList<Connection>();
                                    break;

                                case SearchItemText.Ending:
                                    connectionsReturned = connectionsReturned.Where(filter.URLEnding).ToList<Connection>();
                                    break;

                                case SearchItemText.Regex:
                                    connectionsReturned = connectionsReturned.Where(filter.URLRegex).ToList<Connection>();
                                    break;
                            }

                            break;
                        }
                }

                xmlIndex++;
            }
            if (xmlIndex <= 0)
            {
                return new Connection[0];
            }
            else
            {
                return connectionsReturned.ToArray();
            }
        }

        #endregion
    }
}
