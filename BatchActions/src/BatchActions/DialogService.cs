/*
 * Implements the program's dialogs with Windows Forms message boxes and small forms built on the
 * fly. Most calls go straight to MessageBox with the product name as caption. The text-entry
 * dialogs (input, password, status and custom-button question) all share Prompt, which returns
 * null when cancelled and otherwise the text box values in order. RefreshContent and
 * UpdateMenuUIFromConnectionSelection only raise events, so nothing happens until a handler is
 * attached. ShowWaitProgress runs work off the UI thread behind a modal form.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;

namespace BatchActions
{
    /// <summary>
    /// The program's dialogs on Windows Forms. The main window handles ContentRefreshRequested
    /// and MenuUpdateRequested.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Raised by RefreshContent with its reloadImages flag; the null-conditional invoke makes a
        /// call without subscribers a no-op.
        /// </summary>
        public event Action<bool> ContentRefreshRequested;

        public event Action MenuUpdateRequested;

        /// <summary>
        /// Read on each dialog, so every box carries the application's product name as its title.
        /// </summary>
        private static string Caption => Application.ProductName;

        public bool Caution(string message, bool showCancel)
        {
            return MessageBox.Show(message, Caption, OkOrOkCancel(showCancel), MessageBoxIcon.Warning) == DialogResult.OK;
        }

        /// <summary>
        /// Runs the action at once on the calling thread; no marshalling to the UI thread is done
        /// here.
        /// </summary>
        public void Invokable(Action action)
        {
            action();
        }

        /// <summary>
        /// Builds a Prompt with no text boxes, so only the buttons matter: pressing the first
        /// (yesText) button gives Yes, while the second button, Escape or closing the form gives
        /// No. A null caption falls back to the product name.
        /// </summary>
        public DialogResult Question(IWin32Window owner, string message, string yesText, string noText, string caption)
        {
            string[] answers = Prompt(caption ?? Caption, message, null, yesText, noText);
            return answers == null ? DialogResult.No : DialogResult.Yes;
        }

        public DialogResult Question(string message)
        {
            return MessageBox.Show(message, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        public void RefreshContent(bool reloadImages)
        {
            this.ContentRefreshRequested?.Invoke(reloadImages);
        }

        public DialogResult Show(string message, bool showCancel)
        {
            return MessageBox.Show(message, Caption, OkOrOkCancel(showCancel), MessageBoxIcon.Information);
        }

        public void ShowError(string message, bool showDetails = false)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public string ShowInputDialog(string title, string label, string defaultValue)
        {
            // One text box seeded with defaultValue; returns its edited text, or null on cancel
            // through the null-conditional index.
            return Prompt(title, label, new[] { defaultValue }, null, null)?[0];
        }

        public bool ShowMessage(string message, bool showCancel)
        {
            return this.Show(message, showCancel) == DialogResult.OK;
        }

        public void ShowMessageBox(string message, bool showCancel)
        {
            this.Show(message, showCancel);
        }

        public void ShowMessageBoxOutOfSync(string message, bool showCancel)
        {
            MessageBox.Show(message, Caption, OkOrOkCancel(showCancel), MessageBoxIcon.Warning);
        }

        public bool ShowMessageBoxOutOfSyncConfirm(string message)
        {
            return this.Question(message) == DialogResult.Yes;
        }

        public DialogResult ShowMessageBoxOutOfSyncOkCancel(string message)
        {
            return MessageBox.Show(message, Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
        }

        public PasswordDialogResult ShowPasswordDialog(string userName, string password, string title, IImage image)
        {
            // Two boxes, user name then password, and Prompt masks the password because it is the
            // second box. On cancel only Cancel is set and both strings stay null.
            string[] answers = Prompt(title, null, new[] { userName, password }, null, null);
            return answers == null
                ? new PasswordDialogResult { Cancel = true }
                : new PasswordDialogResult { UserName = answers[0], Password = answers[1] };
        }

        public StatusUpdateResult ShowStatusUpdateMessageBox(Connection connection, string statusName)
        {
            // Uses the connection's name as title, the status name as label and its current status
            // message as the editable text.
            string[] answers = Prompt(connection.Name, statusName, new[] { connection.StatusMessage }, null, null);
            return answers == null ? new StatusUpdateResult { Canceled = true } : new StatusUpdateResult { Message = answers[0] };
        }

        public void ShowWaitProgress(string message, Action action, Action completed)
        {
            // The form is modal and has no control box, so the user cannot close it. It closes
            // itself once the action finishes on a thread-pool thread, which starts after the form
            // is shown. ShowDialog blocks until then, and completed runs afterwards on the calling
            // thread, after the form is disposed.
            using (var form = new Form { Text = Caption, Width = 360, Height = 100, StartPosition = FormStartPosition.CenterScreen, ControlBox = false })
            {
                form.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill });
                form.Shown += async (sender, e) =>
                {
                    await Task.Run(action);
                    form.Close();
                };
                form.ShowDialog();
            }

            completed?.Invoke();
        }

        public void ShowWarning(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public bool ShowYesNo(string message, bool showCancel, MessageBoxIcon icon)
        {
            // Cancel and No both give false, so callers cannot tell them apart.
            return MessageBox.Show(message, Caption, showCancel ? MessageBoxButtons.YesNoCancel : MessageBoxButtons.YesNo, icon) == DialogResult.Yes;
        }

        public void UpdateMenuUIFromConnectionSelection()
        {
            this.MenuUpdateRequested?.Invoke();
        }

        private static MessageBoxButtons OkOrOkCancel(bool showCancel)
        {
            return showCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
        }

        /// <summary>
        /// A small form with a message, one text box per value and two buttons; null when it is
        /// cancelled, else the texts of the boxes.
        /// </summary>
        private static string[] Prompt(string title, string message, string[] values, string okText, string cancelText)
        {
            // Width is fixed while AutoSize lets the form grow to fit the top-down panel of label,
            // boxes and buttons.
            using (var form = new Form { Text = title, Width = 400, StartPosition = FormStartPosition.CenterScreen, FormBorderStyle = FormBorderStyle.FixedDialog })
            {
                var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, AutoSize = true };
                panel.Controls.Add(new Label { Text = message, AutoSize = true, MaximumSize = new System.Drawing.Size(370, 0) });
                var boxes = Array.ConvertAll(values ?? new string[0], v => new TextBox { Text = v, Width = 360 });
                // With two or more values the second box hides its text, which is what the
                // password dialog relies on.
                if (boxes.Length > 1)
                {
                    boxes[1].UseSystemPasswordChar = true;
                }

                panel.Controls.AddRange(boxes);
                // The buttons' DialogResult values close the form and become ShowDialog's result;
                // AcceptButton and CancelButton map Enter and Escape to them.
                var ok = new Button { Text = okText ?? "OK", DialogResult = DialogResult.OK };
                var cancel = new Button { Text = cancelText ?? "Cancel", DialogResult = DialogResult.Cancel };
                panel.Controls.Add(ok);
                panel.Controls.Add(cancel);
                form.Controls.Add(panel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.AutoSize = true;
                // The box texts are read before the using block disposes the form.
                return form.ShowDialog() == DialogResult.OK ? Array.ConvertAll(boxes, b => b.Text) : null;
            }
        }
    }
}
