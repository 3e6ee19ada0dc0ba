/*
 * Drives the add-ons as the host program would, in order. ConsoleDialogs is installed first
 * because every later step reports through HostServices.DialogService. A temporary SQLite data
 * source is filled and loaded into DataSourceCache, whose entries the conversion action and the
 * access check then read. The VMware console step finishes in the background, so Main waits on the
 * dialog count until that work reports back.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BatchActions;
using Core.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Sparkle;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn.VmrcAddon;

namespace Example
{
    /// <summary>
    /// Does the host program's part: runs the startup update check, creates and loads a data
    /// source, converts its terminal entries, checks one entry before it opens and opens a VMware
    /// remote console session.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var dialogs = new ConsoleDialogs();
            // Installing the dialogs before anything else runs means no step can raise a dialog
            // before the console handler is in place.
            HostServices.DialogService = dialogs;

            // The program's start runs the update check when the settings ask for it.
            if (ApplicationOptions.UpdaterPreferences.CheckForUpdateAtStartup)
            {
                // UpdaterPreferences defaults CheckForUpdateAtStartup to true, so the check runs
                // unless the settings file turns it off.
                UpdateChecker.ConfigureAndCheckForUpdates();
                Console.WriteLine("Update check: " + string.Join("; ", SUUpdater.SharedUpdater.Checks));
            }

            // A new Guid in the file name gives each run a database file of its own in the temp
            // folder.
            var dataSource = new SQLiteDataSource { Name = "Example", Path = Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid() + ".db") };
            // The three entries have different connection types, so the conversion loop below
            // meets more than one type.
            dataSource.SaveConnection(new Connection { Name = "web", ConnectionType = ConnectionType.SSHShell, Group = "Servers", Host = "web.example.org", HostPort = 22 });
            dataSource.SaveConnection(new Connection { Name = "router", ConnectionType = ConnectionType.Telnet, Group = "Network", Host = "router.example.org", HostPort = 23 });
            dataSource.SaveConnection(new Connection { Name = "runbook", ConnectionType = ConnectionType.Document, Group = "Docs" });
            Console.WriteLine("LoadDataSource: " + DataSourceCache.LoadDataSource(dataSource));

            var action = new ConvertSshToITermAction();
            // ToArray loops over a copy, so the live collection is not enumerated while the action
            // changes entries.
            foreach (Connection entry in DataSourceCache.Connections.ToArray())
            {
                bool applies = action.IsApplicableTo(entry, new BatchActionContext());
                // Execute runs only on applicable entries; the type, host and port are printed
                // after it ran, to show what the action changed.
                string result = applies ? action.Execute(entry, new BatchActionContext()).Status + ", now " + entry.ConnectionType + " " + entry.Host + ":" + entry.HostPort : "not applicable";
                Console.WriteLine("ConvertSshToITermAction " + entry.Name + ": " + result);
            }

            Console.WriteLine("CanOpenConnection web: " + ConnectionAccessValidator.CanOpenConnection(DataSourceCache.FindConnectionByName("web")));

            // The add-on receives only this configuration's XML text from ToXml, not the object
            // itself.
            var console = new VmrcConfiguration { Hostname = "vcenter.example.org", UserName = "administrator@vsphere.local", Password = "Secret-123", VMWareConsole = VMWareConsoleType.VMRC, VMName = "web-01" };
            var addOn = new VMwareVmrcAddOn();
            // The count is taken before connecting, so the loop below can notice the first dialog
            // that the background work raises.
            int messages = dialogs.Messages;
            Console.WriteLine("VMwareVmrcAddOn.ConnectExternal: " + (addOn.ConnectExternal(console.ToXml())?.ToString() ?? "null (the console opens in the background)"));
            // Polls every 100 ms for at most 150 rounds (about 15 seconds), stopping as soon as
            // any counted dialog is printed.
            for (int i = 0; i < 150 && dialogs.Messages == messages; i++)
            {
                Thread.Sleep(100);
            }

            // This runs after the wait, when the console's background work has reported or the
            // time has run out.
            Console.WriteLine("Virtual machine web-01 found: " + (addOn.Client.GetVMFromName("web-01") != null));
        }

        /// <summary>
        /// The host's dialogs on the console: messages are printed, questions get their first
        /// answer, and prompts get no text.
        /// </summary>
        private sealed class ConsoleDialogs : IDialogService
        {
            /// <summary>
            /// It is raised with Interlocked.Increment, so dialogs raised from other threads each
            /// count once.
            /// </summary>
            public int Messages;

            public bool Caution(string message, bool showCancel) => this.Print(message, true);

            /// <summary>
            /// Runs the action at once on the calling thread.
            /// </summary>
            public void Invokable(Action action) => action();

            public DialogResult Question(IWin32Window owner, string message, string yesText, string noText, string caption) => this.Print(message, DialogResult.Yes);

            public DialogResult Question(string message) => this.Print(message, DialogResult.Yes);

            public void RefreshContent(bool reloadImages) => Console.WriteLine("  (the window refreshes its content)");

            public DialogResult Show(string message, bool showCancel) => this.Print(message, DialogResult.OK);

            /// <summary>
            /// Only the first line of a multi-line error is printed.
            /// </summary>
            public void ShowError(string message, bool showDetails = false) => this.Print(message.Split('\n')[0], true);

            /// <summary>
            /// Answers with the caller's default value.
            /// </summary>
            public string ShowInputDialog(string title, string label, string defaultValue) => this.Print(title, defaultValue);

            public bool ShowMessage(string message, bool showCancel) => this.Print(message, true);

            public void ShowMessageBox(string message, bool showCancel) => this.Print(message, true);

            public void ShowMessageBoxOutOfSync(string message, bool showCancel) => this.Print(message, true);

            public bool ShowMessageBoxOutOfSyncConfirm(string message) => this.Print(message, true);

            public DialogResult ShowMessageBoxOutOfSyncOkCancel(string message) => this.Print(message, DialogResult.OK);

            /// <summary>
            /// Both prompts answer as cancelled, so nothing proceeds on a password or status the
            /// console cannot supply.
            /// </summary>
            public PasswordDialogResult ShowPasswordDialog(string userName, string password, string title, IImage image) => this.Print(title, new PasswordDialogResult { Cancel = true });

            public StatusUpdateResult ShowStatusUpdateMessageBox(Connection connection, string statusName) => this.Print(statusName, new StatusUpdateResult { Canceled = true });

            /// <summary>
            /// Runs the work synchronously, then the completion callback if there is one; nothing
            /// here is counted as a message.
            /// </summary>
            public void ShowWaitProgress(string message, Action action, Action completed)
            {
                Console.WriteLine("  (wait) " + message);
                action();
                completed?.Invoke();
            }

            public void ShowWarning(string message) => this.Print(message, true);

            public bool ShowYesNo(string message, bool showCancel, MessageBoxIcon icon) => this.Print(message, true);

            public void UpdateMenuUIFromConnectionSelection() => Console.WriteLine("  (the window updates its menu)");

            /// <summary>
            /// Every answering method goes through Print and so counts as one message;
            /// RefreshContent, UpdateMenuUIFromConnectionSelection, Invokable and ShowWaitProgress
            /// bypass it and are not counted.
            /// </summary>
            private T Print<T>(string message, T answer)
            {
                Console.WriteLine("  (dialog) " + message);
                Interlocked.Increment(ref this.Messages);
                return answer;
            }
        }
    }
}
