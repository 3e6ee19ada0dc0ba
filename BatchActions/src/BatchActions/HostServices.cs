/*
 * Gathers the program's services as static, replaceable properties, each starting with a default
 * implementation. It also declares the interfaces those services satisfy, along with two small
 * result types for dialogs. Callers reach services through these properties, so assigning a
 * property swaps the implementation for every later caller. The defaults are built when the class
 * is initialized, so any failure while loading InstallLocator or Options surfaces on the first use
 * of HostServices.
 */
using System;
using System.Windows.Forms;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;

namespace BatchActions
{
    /// <summary>
    /// The services that the program hosts for its parts. Each holds the program's own
    /// implementation until something sets another one.
    /// </summary>
    public static class HostServices
    {
        public static IAppInfo AppInfo { get; set; } = new AppInfo();

        /// <summary>
        /// The default DialogService raises ContentRefreshRequested and MenuUpdateRequested;
        /// handlers attached to it stop being reached through this property once another service is
        /// assigned.
        /// </summary>
        public static IDialogService DialogService { get; set; } = new DialogService();

        public static IErrorPresenter ErrorPresenter { get; set; } = new ErrorPresenter();

        /// <summary>
        /// Options and InstallLocator come from ApplicationOptions.Load rather than a constructor,
        /// unlike the other defaults.
        /// </summary>
        public static IInstallLocator InstallLocator { get; set; } = Daldevel.Utils.ApplicationOptions.Load<InstallLocator>();

        public static IPathHelper PathHelper { get; set; } = new PathHelper();

        public static IProgressPresenter ProgressPresenter { get; set; } = new ProgressPresenter();

        public static ILicense License { get; set; } = new License();

        public static IOptions Options { get; set; } = Daldevel.Utils.ApplicationOptions.Load<Options>();

        public static IMasterKeyDialog MasterKeyDialog { get; set; } = new MasterKeyDialog();

        public static IPasswordService PasswordService { get; set; } = new PasswordService();

        public static ITracer Tracer { get; set; } = new Tracer();

        public static IConnectionTerminalVariable ConnectionTerminalVariable { get; set; } = new ConnectionTerminalVariable();

        public static IImageService ImageService { get; set; } = new ImageService();

        /// <summary>
        /// Read-only and computed on each access, so it always reflects VpnImageRegistry.Registry
        /// and cannot be replaced through this class.
        /// </summary>
        public static ImageRegistry<VPNApplication, VpnApplicationEntry> VpnApplications => VpnImageRegistry.Registry;
    }

    public interface IImageService
    {
        IImage FromStream(System.IO.Stream stream);

        IImage Resize(IImage image, int width, int height);
    }

    public interface IAppInfo
    {
        /// <summary>
        /// The version of the running program, as text (major.minor.build.revision).
        /// </summary>
        string PushedVersion { get; }
    }

    public interface IConnectionTerminalVariable
    {
        void Show(Connection connection);
    }

    public interface ILicense
    {
        bool IsBeta { get; }

        bool IsUpgradeCodeValid();
    }

    public interface IMasterKeyDialog
    {
        bool PromptMasterKey();
    }

    public interface IOptions
    {
        Daldevel.RemoteDesktopManager.AutoUpdateType AutoUpdate { get; }

        bool UsePrereleaseUpdates { get; }
    }

    public interface IPasswordService
    {
        void OpenPasswordWindow(string title);
    }

    public interface ITracer
    {
        void Log(string message, ProfilerLevel level);
    }

    public interface IErrorPresenter
    {
        void LogError(Exception exception);

        void ShowDetailed(Exception exception);
    }

    public interface IInstallLocator
    {
        /// <summary>
        /// The folder that holds the application's executable; empty when it is not known.
        /// </summary>
        string GetFilePath(string applicationName);
    }

    public interface IPathHelper
    {
        string ExpandLeadingToAbsolutePath(string path);

        string GetPath(string path);
    }

    public interface IProgressPresenter
    {
        void Wait(string title, string message, IImage image);
    }

    /// <summary>
    /// The program's dialogs, and the calls that tell its main window to update.
    /// </summary>
    public interface IDialogService
    {
        bool Caution(string message, bool showCancel);

        void Invokable(Action action);

        /// <summary>
        /// The answer is only ever Yes or No. In DialogService the first button counts as Yes and
        /// every other way out counts as No.
        /// </summary>
        DialogResult Question(IWin32Window owner, string message, string yesText, string noText, string caption);

        DialogResult Question(string message);

        /// <summary>
        /// RefreshContent and UpdateMenuUIFromConnectionSelection ask the main window to update
        /// rather than show anything; in DialogService they only raise events.
        /// </summary>
        void RefreshContent(bool reloadImages);

        DialogResult Show(string message, bool showCancel);

        void ShowError(string message, bool showDetails = false);

        string ShowInputDialog(string title, string label, string defaultValue);

        bool ShowMessage(string message, bool showCancel);

        void ShowMessageBox(string message, bool showCancel);

        void ShowMessageBoxOutOfSync(string message, bool showCancel);

        bool ShowMessageBoxOutOfSyncConfirm(string message);

        DialogResult ShowMessageBoxOutOfSyncOkCancel(string message);

        /// <summary>
        /// Returns a result with Cancel set, rather than null, when the user backs out.
        /// </summary>
        PasswordDialogResult ShowPasswordDialog(string userName, string password, string title, IImage image);

        StatusUpdateResult ShowStatusUpdateMessageBox(Connection connection, string statusName);

        void ShowWaitProgress(string message, Action action, Action completed);

        void ShowWarning(string message);

        bool ShowYesNo(string message, bool showCancel, MessageBoxIcon icon);

        void UpdateMenuUIFromConnectionSelection();
    }

    /// <summary>
    /// When Cancel is true, DialogService leaves UserName and Password null.
    /// </summary>
    public class PasswordDialogResult
    {
        public bool Cancel { get; set; }

        public string Password { get; set; }

        public string UserName { get; set; }
    }

    /// <summary>
    /// When Canceled is true, DialogService leaves Message null.
    /// </summary>
    public class StatusUpdateResult
    {
        public bool Canceled { get; set; }

        public string Message { get; set; }
    }
}
