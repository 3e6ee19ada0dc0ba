/*
 * Takes the place of HostServices.DialogService for the life of a using block. The constructor
 * installs the instance, and Dispose puts back whatever service was there before. Every call is
 * recorded in Calls. Calls that return a value take the next queued answer, or a fixed fallback
 * once the queue is empty. Answers are shared by all members and served in call order, so a test
 * must queue them in the order the code under test will ask.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BatchActions;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;

namespace Tests
{
    /// <summary>
    /// The tests' dialog service: it records each call as "Member: text" and answers from a
    /// queue of scripted answers, or with the fallback given when the queue is empty.
    /// </summary>
    public sealed class ScriptedDialogService : IDialogService, IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this captures the old service
        /// before the constructor replaces it.
        /// </summary>
        private readonly IDialogService previous = HostServices.DialogService;

        public ScriptedDialogService(params object[] answers)
        {
            // With no arguments the queue is empty, so every call gets its fallback.
            this.Answers = new Queue<object>(answers);
            HostServices.DialogService = this;
        }

        public Queue<object> Answers { get; }

        public List<string> Calls { get; } = new List<string>();

        public void Dispose() => HostServices.DialogService = this.previous;

        public bool Caution(string message, bool showCancel) => this.Answer(nameof(this.Caution), message, true);

        /// <summary>
        /// Runs the action at once on the calling thread, so work handed to the UI still runs
        /// inside the test.
        /// </summary>
        public void Invokable(Action action) => action();

        public DialogResult Question(IWin32Window owner, string message, string yesText, string noText, string caption) => this.Answer(nameof(this.Question), message, DialogResult.Yes);

        public DialogResult Question(string message) => this.Answer(nameof(this.Question), message, DialogResult.Yes);

        public void RefreshContent(bool reloadImages) => this.Calls.Add(nameof(this.RefreshContent));

        public DialogResult Show(string message, bool showCancel) => this.Answer(nameof(this.Show), message, DialogResult.OK);

        public void ShowError(string message, bool showDetails = false) => this.Calls.Add(nameof(this.ShowError) + ": " + message);

        /// <summary>
        /// Records the title, not the label or the default value, and returns null when nothing is
        /// queued.
        /// </summary>
        public string ShowInputDialog(string title, string label, string defaultValue) => this.Answer(nameof(this.ShowInputDialog), title, (string)null);

        public bool ShowMessage(string message, bool showCancel) => this.Answer(nameof(this.ShowMessage), message, true);

        public void ShowMessageBox(string message, bool showCancel) => this.Calls.Add(nameof(this.ShowMessageBox) + ": " + message);

        public void ShowMessageBoxOutOfSync(string message, bool showCancel) => this.Calls.Add(nameof(this.ShowMessageBoxOutOfSync) + ": " + message);

        public bool ShowMessageBoxOutOfSyncConfirm(string message) => this.Answer(nameof(this.ShowMessageBoxOutOfSyncConfirm), message, true);

        public DialogResult ShowMessageBoxOutOfSyncOkCancel(string message) => this.Answer(nameof(this.ShowMessageBoxOutOfSyncOkCancel), message, DialogResult.OK);

        public PasswordDialogResult ShowPasswordDialog(string userName, string password, string title, IImage image) => this.Answer(nameof(this.ShowPasswordDialog), title, new PasswordDialogResult { Cancel = true });

        /// <summary>
        /// Records the connection's name, so a null connection throws here.
        /// </summary>
        public StatusUpdateResult ShowStatusUpdateMessageBox(Connection connection, string statusName) => this.Answer(nameof(this.ShowStatusUpdateMessageBox), connection.Name, new StatusUpdateResult { Canceled = true });

        public void ShowWaitProgress(string message, Action action, Action completed)
        {
            // The message is recorded before the action runs, so anything the action records comes
            // after it. Completed may be null.
            this.Calls.Add(nameof(this.ShowWaitProgress) + ": " + message);
            action();
            completed?.Invoke();
        }

        public void ShowWarning(string message) => this.Calls.Add(nameof(this.ShowWarning) + ": " + message);

        /// <summary>
        /// Unlike Caution and ShowMessage, the fallback here is false.
        /// </summary>
        public bool ShowYesNo(string message, bool showCancel, MessageBoxIcon icon) => this.Answer(nameof(this.ShowYesNo), message, false);

        public void UpdateMenuUIFromConnectionSelection() => this.Calls.Add(nameof(this.UpdateMenuUIFromConnectionSelection));

        private T Answer<T>(string member, string text, T fallback)
        {
            this.Calls.Add(member + ": " + text);
            // The cast throws InvalidCastException when a queued answer has the wrong type for the
            // member, e.g. a bool queued where Show expects a DialogResult.
            return this.Answers.Count > 0 ? (T)this.Answers.Dequeue() : fallback;
        }
    }
}
