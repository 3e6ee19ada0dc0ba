/*
 * Exercises DataSourceCache.LoadDataSource against SQLite sources that NewDataSource writes to
 * fresh temporary files, and against a SQL Server source that is never reached. Each load runs
 * inside a ScriptedDialogService scope, which gives prompts scripted answers and records the calls
 * made. The test then reads the static state the load leaves behind in DataSourceCache,
 * ConnectionList, SyncCache and DataSourceLookup. Because that state is shared, each assertion
 * depends on the order of loads, file deletions and ResetCachedIds calls within the test. The
 * conversion tests run ConvertSshToITermAction on a cached entry, then read the file through a
 * second SQLiteDataSource to see what was actually saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Security;
using BatchActions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Xunit;

namespace Tests.BatchActions
{
    /// <summary>
    /// Loading data sources into the cache, the terminal conversion, and SQL Server registration.
    /// </summary>
    public class DataSourceTests
    {
        /// <summary>
        /// A SQLite data source in a new file holding the entries, the first of them the default.
        /// </summary>
        public static SQLiteDataSource NewDataSource(params Connection[] entries)
        {
            // A new Guid in the file name gives every call its own database file, so no test sees
            // another's entries.
            var dataSource = new SQLiteDataSource { Name = "Local", Path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db"), OfflineMode = OfflineMode.ReadOnly };
            foreach (Connection entry in entries)
            {
                // Each entry is saved straight into the file before any load, so the cache only
                // learns of the entries through LoadDataSource.
                dataSource.SaveConnection(entry);
            }

            return dataSource;
        }

        public static Connection Entry(string name, ConnectionType type = ConnectionType.SSHShell, string group = "Servers")
        {
            // The host is derived from the name, so "web" gets "web.example.org", and the port is
            // fixed at 2222; the conversion test checks that both survive the change of type.
            return new Connection { Name = name, ConnectionType = type, Group = group, Host = name + ".example.org", HostPort = 2222 };
        }

        [Fact]
        public void LoadsADataSourceIntoTheCacheSorted()
        {
            // The expected order is zeta, db, web: "zeta" is in group "A" while the others are in
            // "Servers", so the cache orders by group before name.
            var dataSource = NewDataSource(Entry("web"), Entry("db"), Entry("zeta", group: "A"));

            // Disposing the scope ends the scripted dialogs before the cache state is checked.
            using (new ScriptedDialogService())
            {
                Assert.True(DataSourceCache.LoadDataSource(dataSource));
            }

            Assert.True(DataSourceCache.IsReady);
            Assert.Same(dataSource, DataSourceCache.CurrentDataSource);
            Assert.Equal(new[] { "zeta", "db", "web" }, DataSourceCache.Connections.Select(c => c.Name).ToArray());
        }

        [Fact]
        public void TheSameDataSourceIsNotReadAgainUnlessItChangedOrTheIdsWereReset()
        {
            var dataSource = NewDataSource(Entry("web"));
            using (new ScriptedDialogService())
            {
                DataSourceCache.LoadDataSource(dataSource);
                Connection cached = DataSourceCache.Connections.Single();
                // Registering the cached entry as an open session lets the test see whether a
                // later load closes sessions.
                ConnectionList.Add(cached);

                // Loading the unchanged source again still returns true, but it keeps the same
                // entry object and the open session, so nothing was read.
                Assert.True(DataSourceCache.LoadDataSource(dataSource));
                Assert.Same(cached, DataSourceCache.Connections.Single());
                Assert.Single(ConnectionList.OpenSessions);

                // After ResetCachedIds the same source is read again: a new entry object replaces
                // the cached one, the open sessions are cleared and HasPromptedForMasterKey goes
                // back to false, which is why the flag is raised first.
                DataSourceCache.ResetCachedIds();
                dataSource.HasPromptedForMasterKey = true;
                Assert.True(DataSourceCache.LoadDataSource(dataSource));
                Assert.NotSame(cached, DataSourceCache.Connections.Single());
                Assert.Empty(ConnectionList.OpenSessions);
                Assert.False(dataSource.HasPromptedForMasterKey);
            }
        }

        [Fact]
        public void AnEntryWrittenElsewhereIsReadOnTheNextLoad()
        {
            var dataSource = NewDataSource(Entry("web"));
            using (new ScriptedDialogService())
            {
                DataSourceCache.LoadDataSource(dataSource);
                // Waiting over a second before writing makes the file's change time differ from
                // the first load's by at least one whole second.
                System.Threading.Thread.Sleep(1100);
                // A separate SQLiteDataSource on the same path writes the entry, so the cached
                // instance is never told of it and only the file has changed.
                new SQLiteDataSource { Path = dataSource.Path }.SaveConnection(Entry("added"));

                Assert.True(DataSourceCache.LoadDataSource(dataSource));
            }

            // Both entries are in group "Servers", so they are ordered by name.
            Assert.Equal(new[] { "added", "web" }, DataSourceCache.Connections.Select(c => c.Name).ToArray());
        }

        [Fact]
        public void AnUnreachableDataSourceKeepsItsEntriesAndLoadsItsOfflineFile()
        {
            Connection main = Entry("main");
            // The entry is marked default explicitly so the offline load can be checked for
            // keeping it as SyncCache.DefaultConnection.
            main.IsDefault = true;
            var dataSource = NewDataSource(main, Entry("other"));
            // This source's file is deleted before the source is ever loaded, so it has no cached
            // entries to fall back on.
            var neverLoaded = NewDataSource(Entry("lost"));
            using (new ScriptedDialogService())
            {
                DataSourceCache.LoadDataSource(dataSource);
                File.Delete(dataSource.Path);
                File.Delete(neverLoaded.Path);

                // With its file gone the load returns false, yet the entries from the last
                // successful load stay in the cache and can still be found by name.
                Assert.False(DataSourceCache.LoadDataSource(dataSource));
                Assert.Equal(new[] { "main", "other" }, DataSourceCache.Connections.Select(c => c.Name).ToArray());
                Assert.NotNull(DataSourceCache.FindConnectionByName("other"));

                DataSourceCache.ResetCachedIds();

                // Once the cached ids are reset, the load succeeds in offline mode with the same
                // entries and the same default as the first load.
                Assert.True(DataSourceCache.LoadDataSource(dataSource));
                Assert.True(DataSourceLookup.IsOfflineMode);
                Assert.Equal(new[] { "main", "other" }, DataSourceCache.Connections.Select(c => c.Name).ToArray());
                Assert.Equal("main", SyncCache.DefaultConnection.Name);

                // A source that was never loaded has nothing offline, so the load fails and the
                // cache is left empty.
                Assert.False(DataSourceCache.LoadDataSource(neverLoaded));
                Assert.Empty(DataSourceCache.Connections);
            }
        }

        [Fact]
        public void IntegratedSecurityOnSqlServerGoesOnWithContinueAndEndsTheLoadOtherwise()
        {
            var dataSource = new SQLServerConnectionDataSource { Name = "sql", Server = "sql.test", IntegratedSecurity = true };

            // The scripted answer No is given to the question the load asks.
            using (var dialogs = new ScriptedDialogService(System.Windows.Forms.DialogResult.No))
            {
                Assert.False(DataSourceCache.LoadDataSource(dataSource));

                // Both expected texts come from StringTable lookups, so the test compares against
                // whatever the table holds. The question comes first, and after No the password
                // dialog follows; the load then ends with the cache not ready and UserCancelled
                // set.
                Assert.Equal(new[] { "Question: " + StringTable.GetString(900823), "ShowPasswordDialog: " + StringTable.GetString(900928) }, dialogs.Calls);
            }

            Assert.False(DataSourceCache.IsReady);
            Assert.True(dataSource.UserCancelled);

            var continued = new SQLServerConnectionDataSource { Name = "sql", Server = "sql.test", IntegratedSecurity = true };
            // Answering Yes to the same question goes on without the password dialog and leaves
            // UserCancelled false.
            using (var dialogs = new ScriptedDialogService(System.Windows.Forms.DialogResult.Yes))
            {
                DataSourceCache.LoadDataSource(continued);

                Assert.Equal("Question: " + StringTable.GetString(900823), dialogs.Calls.First());
                Assert.DoesNotContain("ShowPasswordDialog: " + StringTable.GetString(900928), dialogs.Calls);
            }

            Assert.False(continued.UserCancelled);
        }

        [Fact]
        public void AStoredMasterKeyIsDecryptedAndAMissingOneIsAskedFor()
        {
            var stored = NewDataSource(Entry("web"));
            // The stored master key is filled one character at a time, because SecureString is
            // built from characters rather than from a string.
            stored.MasterKey = new SecureString();
            foreach (char c in "s3cret")
            {
                stored.MasterKey.AppendChar(c);
            }

            var prompted = NewDataSource(Entry("web"));
            // This source has no stored key and asks for one, so the scripted text "typed" is what
            // the password prompt returns.
            prompted.PromptForMasterKeyPassword = true;

            using (var dialogs = new ScriptedDialogService("typed"))
            {
                DataSourceCache.LoadDataSource(stored);
                // Loading turns the stored key back into its plain text and marks the source as
                // prompted.
                Assert.Equal("s3cret", stored.MasterKeyDecrypted);
                Assert.True(stored.HasPromptedForMasterKey);

                DataSourceCache.LoadDataSource(prompted);
                Assert.Equal("typed", prompted.MasterKeyDecrypted);
                Assert.True(prompted.HasPromptedForMasterKey);
            }
        }

        [Fact]
        public void ConvertsTerminalEntriesToITermKeepingHostAndPort()
        {
            // The Document entry is the case the action must refuse.
            var dataSource = NewDataSource(Entry("web"), Entry("doc", ConnectionType.Document));
            var action = new ConvertSshToITermAction();
            using (var dialogs = new ScriptedDialogService())
            {
                DataSourceCache.LoadDataSource(dataSource);
                Connection web = DataSourceCache.FindConnectionByName("web");

                Assert.False(action.IsApplicableTo(DataSourceCache.FindConnectionByName("doc"), new BatchActionContext()));
                // SSHShell, Telnet, Rlogin and Putty are all accepted, and a null context is
                // allowed here.
                Assert.All(new[] { ConnectionType.SSHShell, ConnectionType.Telnet, ConnectionType.Rlogin, ConnectionType.Putty }, t => Assert.True(action.IsApplicableTo(new Connection { ConnectionType = t }, null)));
                // Executing on the cached entry returns a Completed result carrying the entry's ID
                // and asks for a refresh, which the scope records as "RefreshContent".
                BatchActionResult result = action.Execute(web, new BatchActionContext());

                Assert.Equal(BatchActionResultStatus.Completed, result.Status);
                Assert.Equal(web.ID, result.ConnectionId);
                Assert.Contains("RefreshContent", dialogs.Calls);
            }

            // A new SQLiteDataSource reads the file, so the assertions check what was saved rather
            // than the cached object.
            Connection stored = new SQLiteDataSource { Path = dataSource.Path }.GetUnsortedConnectionItems().Single(c => c.Name == "web");
            Assert.Equal(ConnectionType.ITerm, stored.ConnectionType);
            Assert.Equal("web.example.org", stored.Host);
            Assert.Equal(2222, stored.HostPort);
        }

        [Fact]
        public void AFailedConversionIsNotReportedAsDoneAndTheDataSourceIsResumed()
        {
            var dataSource = NewDataSource(Entry("web"));
            using (var dialogs = new ScriptedDialogService())
            {
                DataSourceCache.LoadDataSource(dataSource);
                // Disabling offline mode and pointing the path into a missing directory makes the
                // save inside the action fail.
                dataSource.OfflineMode = OfflineMode.Disabled;
                dataSource.Path = Path.Combine(Path.GetTempPath(), "missing", "gone.db");

                Assert.ThrowsAny<Exception>(() => new ConvertSshToITermAction().Execute(DataSourceCache.FindConnectionByName("web"), null));

                // A SuspendDepth of zero shows the action resumed the source even though it threw,
                // and no refresh was requested.
                Assert.Equal(0, dataSource.SuspendDepth);
                Assert.DoesNotContain("RefreshContent", dialogs.Calls);
            }
        }

        [Fact]
        public void ASqlServerDataSourceRegistersItsSettingsAndDefaultItemsInOrder()
        {
            var dataSource = new SQLServerConnectionDataSource();

            // The counts and the first and last names are compared through StringTable lookups, so
            // the test fixes the order in which columns and default items are registered rather
            // than their text.
            Assert.Equal(25, dataSource.Columns.Count);
            Assert.Equal(StringTable.GetString(821650), dataSource.Columns[0].Name);
            Assert.Equal(524, dataSource.DefaultItems.Count);
            Assert.Equal(StringTable.GetString(421596), dataSource.DefaultItems.First().Name);
            Assert.Equal(StringTable.GetString(858064), dataSource.DefaultItems.Last().Name);
            Assert.True(dataSource.DefaultItemsComplete);
        }
    }
}
