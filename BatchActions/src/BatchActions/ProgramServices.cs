using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Core.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace BatchActions
{
    /// <summary>
    /// The running program's version: the version of its business layer, this assembly.
    /// </summary>
    public class AppInfo : IAppInfo
    {
        public string PushedVersion => typeof(AppInfo).Assembly.GetName().Version.ToString();
    }

    /// <summary>
    /// Logs errors, and shows one in full through the dialog service.
    /// </summary>
    public class ErrorPresenter : IErrorPresenter
    {
        public void LogError(Exception exception)
        {
            ErrorLogger.LogError(exception, false);
        }

        public void ShowDetailed(Exception exception)
        {
            ErrorLogger.LogError(exception, false);
            HostServices.DialogService.ShowError(exception.ToString(), true);
        }
    }

    /// <summary>
    /// Finds applications through the application paths of the settings file:
    /// &lt;ApplicationPaths&gt;&lt;Application Name="…" Path="folder" /&gt;&lt;/ApplicationPaths&gt;.
    /// </summary>
    public class InstallLocator : IInstallLocator
    {
        [XmlArrayItem("Application")]
        public List<ApplicationPath> ApplicationPaths { get; set; } = new List<ApplicationPath>();

        public string GetFilePath(string applicationName)
        {
            return this.ApplicationPaths.FirstOrDefault(a => a.Name == applicationName)?.Path ?? string.Empty;
        }

        public class ApplicationPath
        {
            [XmlAttribute]
            public string Name { get; set; }

            [XmlAttribute]
            public string Path { get; set; }
        }
    }

    /// <summary>
    /// The update options of the settings file: elements AutoUpdate (Release, WithPrerelease or
    /// WithPrereleaseAndDev) and UsePrereleaseUpdates.
    /// </summary>
    public class Options : IOptions
    {
        public AutoUpdateType AutoUpdate { get; set; }

        public bool UsePrereleaseUpdates { get; set; }
    }

    public class PathHelper : IPathHelper
    {
        /// <summary>
        /// Turns a leading "~" into the user's home folder and a relative path into an absolute one.
        /// </summary>
        public string ExpandLeadingToAbsolutePath(string path)
        {
            if (path == "~" || path.StartsWith("~/"))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + path.Substring(1);
            }

            return Path.GetFullPath(path);
        }

        /// <summary>
        /// Expands the environment variables of a path, then its leading part.
        /// </summary>
        public string GetPath(string path)
        {
            return this.ExpandLeadingToAbsolutePath(Environment.ExpandEnvironmentVariables(path));
        }
    }

    /// <summary>
    /// Tells the main window, which shows it, that a long operation is running, and logs it.
    /// </summary>
    public class ProgressPresenter : IProgressPresenter
    {
        public event Action<string, string, IImage> WaitRequested;

        public void Wait(string title, string message, IImage image)
        {
            ErrorLogger.Log(title + ": " + message, DebugLevel.Info, false);
            this.WaitRequested?.Invoke(title, message, image);
        }
    }

    /// <summary>
    /// The licence state the program holds: no upgrade code has been registered, and this build
    /// is a release.
    /// </summary>
    public class License : ILicense
    {
        public bool IsBeta => false;

        public bool IsUpgradeCodeValid()
        {
            return false;
        }
    }

    /// <summary>
    /// Asks for the master key of the current SQLite data source.
    /// </summary>
    public class MasterKeyDialog : IMasterKeyDialog
    {
        public bool PromptMasterKey()
        {
            string key = HostServices.DialogService.ShowInputDialog(DataSourceCache.CurrentDataSource.Name, null, null);
            if (string.IsNullOrEmpty(key) || !(DataSourceCache.CurrentDataSource is SQLiteDataSource dataSource))
            {
                return false;
            }

            dataSource.MasterKeyDecrypted = key;
            return true;
        }
    }

    /// <summary>
    /// Asks for the user's credentials and keeps them for the data source's login.
    /// </summary>
    public class PasswordService : IPasswordService
    {
        public void OpenPasswordWindow(string title)
        {
            PasswordDialogResult result = HostServices.DialogService.ShowPasswordDialog(SecuritySettings.UserInformation.Username, null, title, null);
            if (!result.Cancel)
            {
                SecuritySettings.UserInformation.Username = result.UserName;
                SecuritySettings.UserInformation.Password = result.Password;
            }
        }
    }

    public class Tracer : ITracer
    {
        public void Log(string message, ProfilerLevel level)
        {
            ErrorLogger.Log(message, level == ProfilerLevel.Normal ? DebugLevel.Info : DebugLevel.Verbose, false);
        }
    }

    /// <summary>
    /// Asks for the value of each variable ($NAME$) of an entry's host and puts it in.
    /// </summary>
    public class ConnectionTerminalVariable : IConnectionTerminalVariable
    {
        public void Show(Connection connection)
        {
            connection.Host = CheckOutRules.TerminalVariables.Replace(connection.Host, m => HostServices.DialogService.ShowInputDialog(connection.Name, m.Groups[1].Value, null) ?? m.Value);
        }
    }

    public class ImageService : IImageService
    {
        public IImage FromStream(Stream stream) => StreamImageReader.FromStream(stream);

        public IImage Resize(IImage image, int width, int height) => PlatformImageFactory.Resize(image, width, height);
    }
}
