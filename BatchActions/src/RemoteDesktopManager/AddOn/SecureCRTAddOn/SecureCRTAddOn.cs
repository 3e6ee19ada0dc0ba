/*
 * Plugs SecureCRT into the session host as a remote-connection add-on. It launches the SecureCRT
 * executable with command-line switches built from a session's XML configuration, reads and
 * rewrites the user name and password in that XML, and looks up the host a SecureCRT session
 * points to. Every entry point that takes parameters first parses them with
 * SecureCRTConfiguration.FromXml, so the XML string is the only state passed between calls. Host
 * lookup reads a session's .ini file under a Sessions folder, taken from the configured shared
 * directory or, when that is empty, from the log path in the user's SecureCRT preferences plist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Sessions;
using RemoteDesktopManager.AddOn;
using Daldevel.Native;
using Foundation;
using Daldevel.RemoteDesktopManager.Configuration;
using System.Security.Principal;
using Daldevel.RemoteDesktopManager.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Core.Graphics;
using BatchActions;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
	public class SecureCRTAddOn : BaseSessionAddOn4
    {
        public static string ADDON_ID = "44F31D0F-B1AC-461E-A66A-B1632A330698";
        /// <summary>
        /// Used both as the process name searched by GetOpenedConnections and as the file name
        /// joined onto the located install folder in ConnectExternal.
        /// </summary>
        static string APPLICATION_EXECUTABLE = "SecureCRT";
        static string APPLICATION_NAME = "SecureCRT";
        static string DEFAULT_PATH = "/Applications/SecureCRT.app/Contents/MacOS";       
        
        /// <summary>
        /// Reads the current user's SecureCRT preferences plist, whose path is built from
        /// Environment.UserName, and returns its "LogSessions Default Path" value. A missing file
        /// or missing key yields an empty string, never null. Both GetHost methods use it as the
        /// session root when no shared directory is configured.
        /// </summary>
        public static string LocalSessionFolder
        {
            get
            {
                var defaults = NSDictionary.FromFile("/Users/"+Environment.UserName+"/Library/Preferences/com.vandyke.SecureCRT.plist");
                if (defaults != null)
                {
                    return defaults.ValueForKey((NSString)"LogSessions Default Path")?.ToString() ?? string.Empty;
                }

                return string.Empty;
            }
        }

        #region Configuration

        public override string AddOnDescription
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Properties.MsgResources.SecureCRTDescription;
            }
        }

        public override Guid AddOnID
        {
            get { return new Guid("6bc81e91-be01-4e8b-9cf7-6776552847cf"); }
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get
            {
                return SessionAddOnConnectionCategory.Remote;
            }
        }

        public override IImage LargeImage
        {
            get
            {
                return Resources.SecureCRTLarge;
            }
        }

        public override string Name
        {
            get { return Daldevel.RemoteDesktopManager.Properties.MsgResources.SecureCRTAddOn; }
        }

        public override IImage SmallImage
        {
            get
            {
                return Resources.SecureCRTSmall;
            }
        }

        public override bool SupportEmbedded
        {
            get
            {
                return true;
            }
        }

        public override bool SupportPreConnect
        {
            get
            {
                return true;
            }
        }
        
        /// <summary>
        /// Static lookup for callers without a configuration object; unlike the instance GetHost, a
        /// non-empty shared directory is passed to GetHostName as given, with no leading-path
        /// expansion.
        /// </summary>
        public static string GetHost(string sharedSessionsDirectory, string sessionName)
        {
			if (string.IsNullOrEmpty(sharedSessionsDirectory))
			{
                return GetHostName(LocalSessionFolder, sessionName);
			}
			else
			{
				return GetHostName(sharedSessionsDirectory, sessionName);
			}
        }

        #endregion
        
        #region Connection

        public override Process ConnectExternal(string parameters)
        {
			string securecrtPath = HostServices.InstallLocator.GetFilePath(APPLICATION_NAME);

            // A locator result containing "unable to find" is treated like an empty or blank one:
            // the user gets a message and the launch returns a null process.
            if (string.IsNullOrEmpty(securecrtPath) || securecrtPath.Trim().Length == 0 || securecrtPath.Contains("unable to find"))
			{
                HostServices.DialogService.ShowMessage(string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, APPLICATION_NAME),
				                      false);
                    
                return null;
			}
			
            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(parameters);
            ProcessArgumentBuilder builder = new ProcessArgumentBuilder("");
            
            // Switches are appended in a fixed order: /T for a new tab, /CONFIG, /S with the
            // session name, /N and /PASSWORD, each value quoted by QuoteString. /S is always
            // added, even when SessionName is empty.
            if (configuration.NewTab)
            {
                builder.AddSwitch("/T");
            }

            if (!string.IsNullOrEmpty(configuration.SharedSessionsDirectory))
            {
                // Only one trailing backslash is stripped, so "D:\Sessions\" becomes "D:\Sessions"
                // before expansion and quoting; the change is made on the parsed configuration,
                // not on the parameters string.
                if (configuration.SharedSessionsDirectory.EndsWith("\\"))
                {
                    configuration.SharedSessionsDirectory = configuration.SharedSessionsDirectory.Remove(configuration.SharedSessionsDirectory.Length - 1);
                }

                builder.AddSwitchAndValue("/CONFIG", ProcessArgumentBuilder.QuoteString(HostServices.PathHelper.ExpandLeadingToAbsolutePath(configuration.SharedSessionsDirectory)));
            }

            builder.AddSwitchAndValue("/S", ProcessArgumentBuilder.QuoteString(configuration.SessionName));
            
            if (!string.IsNullOrEmpty(configuration.UserName))
            {
                builder.AddSwitchAndValue("/N", ProcessArgumentBuilder.QuoteString(configuration.UserName));
            }

            if (!string.IsNullOrEmpty(configuration.Password))
            {
                builder.AddSwitchAndValue("/PASSWORD", ProcessArgumentBuilder.QuoteString(configuration.Password));
            }

			string exec = Path.Combine(securecrtPath, APPLICATION_EXECUTABLE);

            // Checking the file separately means a located folder without the executable shows an
            // error and returns null instead of reaching Process.Start.
            if (!File.Exists(exec))
			{
                HostServices.DialogService.ShowError(MsgResources.UnableToFindTheExecutable, false);
				return null;
			}

            // OtherParameters is appended verbatim after a space, so its text follows the built
            // switches and is not quoted.
            return Process.Start(exec, builder + " " + configuration.OtherParameters);
        }

        #endregion

        #region UI

        /// <summary>
        /// This add-on offers no session editor; every call throws PlatformNotSupportedException.
        /// </summary>
        public override ISessionEditorUserControl CreateEditor()
        {
            throw new PlatformNotSupportedException();
        }

        #endregion

        /// <summary>
        /// Makes the same folder choice as the static GetHost, but expands the shared directory
        /// with ExpandLeadingToAbsolutePath, the same expansion ConnectExternal uses for /CONFIG.
        /// </summary>
        public override string GetHost(string parameters)
        {
            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(parameters);

            if (string.IsNullOrEmpty(configuration.SharedSessionsDirectory))
            {
                return GetHostName(LocalSessionFolder, configuration.SessionName);
            }
            else
            {
                return GetHostName(HostServices.PathHelper.ExpandLeadingToAbsolutePath(configuration.SharedSessionsDirectory), configuration.SessionName);
            }
        }

        /// <summary>
        /// Returns every running process named "SecureCRT", not only those started by this add-on,
        /// and an empty array when none is running.
        /// </summary>
        public override Process[] GetOpenedConnections()
        {
			List<Process> result = new List<Process>();

			var list = Process.GetProcessesByName(APPLICATION_EXECUTABLE);

			if(list.Length > 0)
				result.AddRange(list);

			return result.ToArray();
        }

        public override string GetPassword(string parameters)
        {
            // A null parse result maps to an empty string rather than null; GetUserName below
            // follows the same rule.
            var configuration = SecureCRTConfiguration.FromXml(parameters);
            if (configuration == null)
                return string.Empty;
            return configuration.Password;
        }

        public override string GetUserName(string parameters)
        {
            var configuration = SecureCRTConfiguration.FromXml(parameters);
            if (configuration == null)
                return string.Empty;
            return configuration.UserName;
        }

        /// <summary>
        /// Parses the XML, changes one field and serializes it again, so the caller must keep the
        /// returned XML; SetUserName works the same way.
        /// </summary>
        public override string SetPassword(string parameters, string password)
        {
            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(parameters);
            configuration.Password = password;
            return configuration.ToXml();
        }
        
        public override string SetUserName(string parameters, string userName)
        {
            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(parameters);
            configuration.UserName = userName;
            return configuration.ToXml();
        }


        /// <summary>
        /// Finds the host inside &lt;profilePath&gt;/Sessions/&lt;profileName&gt;.ini. A missing
        /// input, folder or file, a file without a HOSTNAME line, an empty value or any exception
        /// all yield null, so callers get either a host or null. Only the first line containing
        /// HOSTNAME, compared in upper case, is used.
        /// </summary>
        private static string GetHostName(string profilePath, string profileName)
		{
            try
			{
                if (string.IsNullOrEmpty(profilePath))
				{
					return null;
				}

				if (string.IsNullOrEmpty(profileName))
				{
					return null;
				}

                profilePath = Path.Combine(profilePath, "Sessions");
                if (!Directory.Exists(profilePath))
				{
					return null;
				}

                string path = Path.Combine(profilePath, profileName + ".ini");
                if (!File.Exists(path))
				{
					return null;
				}

                foreach (string line in File.ReadAllLines(path))
				{
                    if (line.ToUpper().Contains("HOSTNAME"))
					{

                        // A line that also contains SERVERNAME takes the text after its first "$"
                        // instead of after "="; for "Hostname=$ServerName" that is "ServerName".
                        if (line.ToUpper().Contains("SERVERNAME"))
						{
						    string serverName = line.Substring(line.IndexOf("$") + 1).Trim();
						    if (string.IsNullOrEmpty(serverName))
							{
								return null;
							}
						
							return serverName;
						}

						// An ordinary host name line holds the host after "=".
						string hostName = line.Substring(line.IndexOf("=") + 1).Trim();
						return string.IsNullOrEmpty(hostName) ? null : hostName;
					}
				}
				
				return null;
			}
			catch
			{
				return null;
			}
		}
    }
}
