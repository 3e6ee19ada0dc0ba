/*
 * Tests the checks made before an entry opens, and the bulk status actions, against an SQLite data
 * source that is built fresh for each test and loaded into the shared cache. Each test fetches
 * entries from the cache by name and changes their status, check-out mode or security settings. It
 * then calls the validator and compares the result with the exact list of dialog calls that the
 * scripted dialog service recorded. Answers queued on that service decide, in order, what each
 * prompt returns. The constructor starts every test as a non-administrator with opening after
 * expiration disabled, and Dispose gives administrator rights back.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BatchActions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Xunit;

namespace Tests.BatchActions
{
    /// <summary>
    /// Checks before an entry opens, on entries of a loaded SQLite data source, and statuses.
    /// </summary>
    public sealed class AccessValidatorTests : IDisposable
    {
        /// <summary>
        /// Records each dialog call as a "Method: text" string in Calls and hands out the queued
        /// Answers in order, so the assertions check both which dialogs appeared and the order they
        /// appeared in.
        /// </summary>
        private readonly ScriptedDialogService dialogs = new ScriptedDialogService();

        private readonly SQLiteDataSource dataSource;

        public AccessValidatorTests()
        {
            // Builds five entries: two plain sessions, a credential entry, a group named Ops with
            // an empty group of its own, and a session placed inside Ops, which lets the
            // usage-window test check settings inherited from a group.
            this.dataSource = DataSourceTests.NewDataSource(
                DataSourceTests.Entry("web"), DataSourceTests.Entry("db"), DataSourceTests.Entry("cred", ConnectionType.CredentialResolver),
                DataSourceTests.Entry("Ops", ConnectionType.Group, string.Empty), DataSourceTests.Entry("ops-host", group: "Ops"));
            // The cache must hold the data source, because every lookup through Get searches it by
            // name.
            DataSourceCache.LoadDataSource(this.dataSource);
            // Clears anything recorded while the data source was built and loaded, so each test's
            // expected call list starts empty.
            this.dialogs.Calls.Clear();
            // Starts as a non-administrator, because the usage-window test shows that
            // administrators skip that check.
            SetAdministrator(false);
            // This is a shared system setting, so it is reset here; expired entries are refused
            // unless a test turns it on.
            ConnectionTypeSettings.SystemSettings.EnableConnectionAfterExpiration = false;
        }

        public void Dispose()
        {
            // The security settings are static, so the administrator flag is restored for whatever
            // runs after this test.
            SetAdministrator(true);
            this.dialogs.Dispose();
        }

        private static Connection Get(string name) => DataSourceCache.FindConnectionByName(name);

        private static void SetAdministrator(bool value)
        {
            SecuritySettings.UserInformation.IsAdministrator = value;
            // Invalidate always follows a change to the flag, in both directions, so the two steps
            // stay together.
            SecuritySettings.Invalidate();
        }

        /// <summary>
        /// Builds the expected refusal text by formatting a status name such as "Disabled" into the
        /// resource message.
        /// </summary>
        private static string StatusMessage(string status) => string.Format(MsgResources.ThisSessionCantBeOpenedWithTheStatus, status);

        [Fact]
        public void AnEntryWithoutStatusOpensAndADisabledOneIsRefused()
        {
            // An entry with no status opens and shows no dialog.
            Assert.True(ConnectionAccessValidator.CanOpenConnection(Get("web")));
            Assert.Empty(this.dialogs.Calls);

            Connection db = Get("db");
            db.Status = "Disabled";
            Assert.False(ConnectionAccessValidator.CanOpenConnection(db));
            // A refused status shows exactly one message box naming it. A null connection is then
            // refused too.
            Assert.Equal(new[] { "ShowMessageBox: " + StatusMessage("Disabled") }, this.dialogs.Calls);
            Assert.Contains("Disabled", this.dialogs.Calls.Single());
            Assert.False(ConnectionAccessValidator.CanOpenConnection(null));
        }

        [Fact]
        public void ALockRefusesOthersButNotItsHolder()
        {
            Connection web = Get("web");
            web.Status = "Locked";
            web.StatusLockedBy = "alice";

            Assert.False(ConnectionAccessValidator.CanOpenConnection(web));
            // The locked message is the status text, then a string-table line, then the LockedBy
            // label and the holder's name.
            Assert.Equal("ShowMessageBox: " + StatusMessage("Locked") + StringTable.GetString(47267) + MsgResources.LockedBy + "alice", this.dialogs.Calls.Single());

            // When the holder is the logged user the entry opens, and Assert.Single shows that no
            // second dialog appeared.
            web.StatusLockedBy = SecuritySettings.LoggedUserName;
            Assert.True(ConnectionAccessValidator.CanOpenConnection(web));
            Assert.Single(this.dialogs.Calls);
        }

        [Fact]
        public void ConfirmationAndInformationStatusesAsk()
        {
            Connection web = Get("web");
            web.Status = "Warning";
            web.StatusMessage = "maintenance";
            // The two answers are used in order: OK lets the first call open the entry and Cancel
            // refuses the second.
            this.dialogs.Answers.Enqueue(DialogResult.OK);
            this.dialogs.Answers.Enqueue(DialogResult.Cancel);
            Assert.True(ConnectionAccessValidator.CanOpenConnection(web));
            Assert.False(ConnectionAccessValidator.CanOpenConnection(web));

            web.Status = "Information";
            // The Information status asks through a confirm dialog that returns a bool, and false
            // refuses the entry.
            this.dialogs.Answers.Enqueue(false);
            Assert.False(ConnectionAccessValidator.CanOpenConnection(web));
            // With an empty message no dialog is shown and the entry opens, which is why the list
            // below has three calls, not four.
            web.StatusMessage = string.Empty;
            Assert.True(ConnectionAccessValidator.CanOpenConnection(web));

            Assert.Equal(new[] { "ShowMessageBoxOutOfSyncOkCancel: maintenance", "ShowMessageBoxOutOfSyncOkCancel: maintenance", "ShowMessageBoxOutOfSyncConfirm: maintenance" }, this.dialogs.Calls);
        }

        [Fact]
        public void AnExpiredEntryOpensOnlyWhenTheSettingsAllowIt()
        {
            Connection web = Get("web");
            // An Expired entry is refused with the status message while
            // EnableConnectionAfterExpiration is false.
            web.Status = "Expired";

            Assert.False(ConnectionAccessValidator.CanOpenConnection(web));
            Assert.Equal(new[] { "ShowMessageBox: " + StatusMessage("Expired") }, this.dialogs.Calls);

            // With the setting on, the same entry opens and Assert.Single shows no new dialog.
            ConnectionTypeSettings.SystemSettings.EnableConnectionAfterExpiration = true;
            Assert.True(ConnectionAccessValidator.CanOpenConnection(web));
            Assert.Single(this.dialogs.Calls);
        }

        [Fact]
        public void OfflineAFailedOrRequiredCheckOutRefusesTheEntryAndItsCredential()
        {
            Connection web = Get("web");
            Connection db = Get("db");
            db.CredentialConnectionID = Get("cred").ID;
            // Deleting the database file makes the lookup report offline mode; every check below
            // runs in that state.
            File.Delete(this.dataSource.Path);
            Assert.True(DataSourceLookup.IsOffline);

            // Automatic and Required modes give different offline messages. Each is tried on the
            // entry itself, and then through db on the credential it links to.
            web.CheckOutMode = CheckOutMode.Automatic;
            Assert.False(ConnectionAccessValidator.ValidateCheckOutState(web));
            web.CheckOutMode = CheckOutMode.Required;
            Assert.False(ConnectionAccessValidator.ValidateCheckOutState(web));
            Get("cred").CheckOutMode = CheckOutMode.Automatic;
            Assert.False(ConnectionAccessValidator.ValidateCheckOutState(db));
            Get("cred").CheckOutMode = CheckOutMode.Required;
            Assert.False(ConnectionAccessValidator.ValidateCheckOutState(db));

            // Expected names are built with the same NameFormatter call, so the messages match
            // however entries are displayed.
            string Name(string entry) => NameFormatter.GetMenuItemName(entry, null, 0, true);
            Assert.Equal(new[]
            {
                "ShowMessageBox: " + string.Format(MsgResources.CantDoTheSelectedActionOnXWhileInOfflineMode, Name("web")),
                "ShowMessageBox: " + string.Format(MsgResources.CantOpenXInOfflineModeWhenACheckOutIsRequired, Name("web")),
                "ShowMessageBox: " + string.Format(MsgResources.CantDoTheSelectedActionOnASessionLinkedToTheCredentialEntryXWhileInOfflineMode, Name("cred")),
                "ShowMessageBox: " + string.Format(MsgResources.CantOpenASessionUsingTheCredentialEntryXInOfflineModeWhenACheckOutIsRequired, Name("cred"))
            }, this.dialogs.Calls);
        }

        [Fact]
        public void AnEntryOrCredentialCheckedOutByAnotherSessionIsRefused()
        {
            Connection web = Get("web");
            Connection db = Get("db");
            db.CredentialConnectionID = Get("cred").ID;
            web.CheckOutMode = CheckOutMode.Automatic;
            // The entry and the credential are checked out by two other users, recorded in the
            // data source state under their IDs as strings.
            this.dataSource.State.CheckOut(web.ID.ToString(), "alice");
            this.dataSource.State.CheckOut(Get("cred").ID.ToString(), "bob");
            // ops-host requires a check-out but has none, which gives the third, different
            // message.
            Get("ops-host").CheckOutMode = CheckOutMode.Required;

            Assert.False(ConnectionAccessValidator.CanOpenConnection(web));
            Assert.False(ConnectionAccessValidator.CanOpenConnection(db));
            Assert.False(ConnectionAccessValidator.CanOpenConnection(Get("ops-host")));

            Assert.Equal(new[]
            {
                "ShowMessageBox: " + string.Format(MsgResources.TheSessionXIsCurrentlyCheckedOutByY, "web", "alice"),
                "ShowMessageBox: " + string.Format(MsgResources.TheCredentialEntryXIsCurrentlyCheckedOutByY, "cred", "bob"),
                "ShowMessageBox: " + string.Format(MsgResources.TheSessionXRequiresACheckOut, "ops-host")
            }, this.dialogs.Calls);
        }

        [Fact]
        public void TheLoggedUsersOwnCheckOutsLetHisEntriesOpenAndAutomaticOnesAreMade()
        {
            Connection web = Get("web");
            Connection db = Get("db");
            web.CheckOutMode = CheckOutMode.Automatic;
            db.CheckOutMode = CheckOutMode.Required;
            // The logged user holds db's required check-out, so db opens without a dialog.
            this.dataSource.State.CheckOut(db.ID.ToString(), SecuritySettings.LoggedUserName);

            Assert.True(ConnectionAccessValidator.CanOpenConnection(web));
            // The second call also opens, with the check-out made by the first call already in
            // place.
            Assert.True(ConnectionAccessValidator.CanOpenConnection(web));
            Assert.True(ConnectionAccessValidator.CanOpenConnection(db));

            Assert.Empty(this.dialogs.Calls);
            // Reading the state back proves that opening in Automatic mode created a check-out
            // owned by the logged user.
            ConnectionStateInformationDetail state = this.dataSource.State.GetConnectionState(web.ID.ToString(), false);
            Assert.True(state.IsCheckedOut);
            Assert.Equal(SecuritySettings.LoggedUserName, state.CreationLoggedUserName);
        }

        [Fact]
        public void UsageWindowsRefuseOutsideTheirHoursAlsoWhenInheritedButNotAdministrators()
        {
            DateTime now = DateTime.Now;
            // The window runs from one hour after now to two hours after now on all days, so the
            // current time is outside it.
            var closed = new TimeBasedUsageSettings { TimeBasedUsageDays = TimeBasedConnectionUsageDays.AllDays, TimeBasedUsageHours = TimeBasedConnectionUsageHours.Custom, TimeBasedUsageStartTime = now.AddHours(1), TimeBasedUsageEndTime = now.AddHours(2) };
            Get("web").Security.TimeBasedUsage = closed;
            // ops-host has no window of its own and is refused only through the one set on its
            // group Ops.
            Get("Ops").Security.TimeBasedUsage = closed;

            Assert.False(ConnectionAccessValidator.CanOpenConnection(Get("web")));
            Assert.False(ConnectionAccessValidator.CanOpenConnection(Get("ops-host")));
            // db has no window and opens.
            Assert.True(ConnectionAccessValidator.CanOpenConnection(Get("db")));
            // As administrator, web opens despite its closed window, and no dialog is added.
            SetAdministrator(true);
            Assert.True(ConnectionAccessValidator.CanOpenConnection(Get("web")));

            // Usage refusals use the OutOfSync message box, one for each refused entry.
            Assert.Equal(new[] { "ShowMessageBoxOutOfSync: " + string.Format(MsgResources.XCannotBeOpenedAtThisTime, "web"), "ShowMessageBoxOutOfSync: " + string.Format(MsgResources.XCannotBeOpenedAtThisTime, "ops-host") }, this.dialogs.Calls);
        }

        [Fact]
        public void SettingAStatusAsksOnceForAllEntriesAndSavesThem()
        {
            // The Locked status comes from the rules' own status list.
            var locked = ConnectionRules.Statuses.Single(s => s.ID == "Locked");
            Connection[] selection = { Get("web"), Get("Ops"), Get("db") };

            // A canceled prompt leaves every entry unchanged, so web still has no status.
            this.dialogs.Answers.Enqueue(new StatusUpdateResult { Canceled = true });
            ConnectionAccessValidator.SetConnectionsStatus(locked, selection);
            Assert.Null(Get("web").Status);

            // The message typed at the prompt becomes the StatusMessage of every entry that gets
            // the status.
            this.dialogs.Answers.Enqueue(new StatusUpdateResult { Message = "upgrade" });
            ConnectionAccessValidator.SetConnectionsStatus(locked, selection);

            // Two calls give exactly two prompts, one per call and not one per entry.
            Assert.Equal(2, this.dialogs.Calls.Count(c => c.StartsWith("ShowStatusUpdateMessageBox")));
            // The group keeps no status, even though it was part of the selection.
            Assert.Null(Get("Ops").Status);
            // A second data source reads the same file, proving that the status was saved and not
            // just set in memory.
            Connection stored = new SQLiteDataSource { Path = this.dataSource.Path }.GetUnsortedConnectionItems().Single(c => c.Name == "db");
            // Locking records the logged user as the holder.
            Assert.Equal(new[] { "Locked", "upgrade", SecuritySettings.LoggedUserName }, new[] { stored.Status, stored.StatusMessage, stored.StatusLockedBy });

            // Applying the last status in the list clears the status, the message and the lock
            // holder to empty strings.
            ConnectionAccessValidator.SetConnectionsStatus(ConnectionRules.Statuses.Last(), selection);
            Assert.Equal(new[] { string.Empty, string.Empty, string.Empty }, new[] { Get("db").Status, Get("db").StatusMessage, Get("db").StatusLockedBy });
            // The menu is refreshed for each applied call only; the canceled call added no
            // refresh.
            Assert.Equal(2, this.dialogs.Calls.Count(c => c.StartsWith("UpdateMenuUI")));
        }

        [Fact]
        public void RefreshingStatusMessagesAsksForEachPermittedEntry()
        {
            Connection web = Get("web");
            Connection db = Get("db");
            Connection lockedByOther = Get("ops-host");
            // ops-host is locked by another user, so it gets no prompt.
            lockedByOther.StatusLockedBy = "alice";
            this.dialogs.Answers.Enqueue(new StatusUpdateResult { Canceled = true });
            this.dialogs.Answers.Enqueue(new StatusUpdateResult { Message = "new text" });

            // The group entry is skipped as well. Only web and db are asked, and they receive the
            // two queued answers in that order.
            ConnectionAccessValidator.RefreshStatusMessages(new[] { web, Get("Ops"), lockedByOther, db });

            // web's canceled answer leaves its message untouched.
            Assert.Null(web.StatusMessage);
            Assert.Equal("new text", db.StatusMessage);
            // There is one prompt for each permitted entry and a single menu refresh at the end.
            Assert.Equal(new[] { "ShowStatusUpdateMessageBox: web", "ShowStatusUpdateMessageBox: db", "UpdateMenuUIFromConnectionSelection" }, this.dialogs.Calls);
        }
    }
}
