/*
 * Adds a session type that opens a VMware remote console for a virtual machine found by ID or by
 * name. An entry's settings are an XML string: the Get and Set methods parse it with
 * VmrcConfiguration, read or change one field and, for setters, write it back out. ConnectExternal
 * asks for missing credentials, shows a wait screen, then on a background task makes a
 * VMwareClient, stores it in Client and starts the console, sending every dialog back through
 * DialogService.Invokable. It returns null on every path, so the caller gets no process to track.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;
using System.Xml.Serialization;


using RemoteDesktopManager.AddOn;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.VMware;
using Daldevel.RemoteDesktopManager;
using Daldevel.Native;
using System.Security.Principal;
using Daldevel.RemoteDesktopManager.Managers;

using Core.Graphics;
using BatchActions;

namespace RemoteDesktopManager.AddOn.VmrcAddon
{
	public class VMwareVmrcAddOn : BaseSessionAddOn4
	{
		public static string ADDON_ID = "58FEEC49-5E43-4B7F-A307-838561C5E0F7";
        public static string ADDON_NAME = "Services";

		public VMwareVmrcAddOn ()
		{
		}

		#region Configuration
        public static Daldevel.RemoteDesktopManager.VMWareConsoleType DefaultConsoleType
        {
            get
            {
                return Daldevel.RemoteDesktopManager.VMWareConsoleType.VMId;
            }
        }

        /// <summary>
        /// RemoteConsole is always listed and VMWarePlayer only on macOS, e.g. two elements on a
        /// Mac and one elsewhere; a new array is built on each read, so changing it affects no
        /// later read.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.VMWareConsoleType[] DeprecatedConsoleTypes
        {
			get
			{
                List<Daldevel.RemoteDesktopManager.VMWareConsoleType> consoleTypes = new List<Daldevel.RemoteDesktopManager.VMWareConsoleType>();
                consoleTypes.Add(Daldevel.RemoteDesktopManager.VMWareConsoleType.RemoteConsole);
                if (OsHelper.IsMac())
                {
                    consoleTypes.Add(Daldevel.RemoteDesktopManager.VMWareConsoleType.VMWarePlayer);
                }
				return consoleTypes.ToArray();
			}
        }

        /// <summary>
        /// Stays null: only this class can set it and none of its code does.
        /// </summary>
        public static Daldevel.RemoteDesktopManager.VMWareConsoleType[] HiddenConsoleTypes
        {
            get;
            private set;
        }
        
        public override string AddOnDescription
        {
            get
            {
                return Daldevel.RemoteDesktopManager.Properties.MsgResources.VMwareRemoteConsoleAddOnDescription;
            }
        }

        public override Guid AddOnID
        {
            get { return new Guid("9A3C912C-BD4B-4eac-B103-AE2335ABAD32"); }
        }

        public override string AddOnVersion
        {
            get
            {
                // Reports the version of the assembly that holds this class.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Replaced by every ConnectExternal from its background task; CallVMRCWithId and
        /// CallVMRCWithName read it, so they work only after it is set there.
        /// </summary>
        public VMwareClient Client
        {
            get;
            set;
        }

        public override SessionAddOnConnectionCategory ConnectionCategory
        {
            get
            {
                return SessionAddOnConnectionCategory.Virtualization;
            }
        }

        public override IImage LargeImage
        {
            get
            {
                return ImageResources.SessionVMwareVmrcConsoleLarge;
            }
        }

        public override string Name
        {
            get { return Daldevel.RemoteDesktopManager.Properties.MsgResources.VMwareRemoteConsoleAddOnName; }
        }

        public override IImage SmallImage
        {
            get
            {
                return ImageResources.SessionVMwareVmrcConsoleSmall;
            }
        }

        public override bool SupportCredentialRepository
        {
            get
            {
                return true;
            }
        }
        
        public override bool SupportCredentials
        {
            get
            {
                return true;
            }
        }

        public override bool SupportEmbedded
        {
            get
            {
                return true;
            }
        }

        public override bool SupportExternal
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
                return false;
            }
        }

        #endregion

		
		#region Connection
		
		/// <summary>
		/// Returns before the console opens; all the connecting happens on the task started below.
		/// </summary>
		public override  Process ConnectExternal(string parameters)
		{
            var configuration = VmrcConfiguration.FromXml(parameters);
            // Settings that do not parse end the call before any dialog is shown.
            if(configuration == null)
                return null;

            // The dialog appears when either field is empty and is pre-filled with what the
            // settings held.
            if (string.IsNullOrEmpty(configuration.UserName) || string.IsNullOrEmpty(configuration.Password))
            {
                var dlg = HostServices.DialogService.ShowPasswordDialog(configuration.UserName, configuration.Password,
                                              UIResources.FrmVMWareLogin_WizardTitle,
                                              ImageResources.SessionVMWareConsoleLarge);

                // && binds tighter than ||, so this stops when both fields came back empty or the
                // user cancelled; a user name with an empty password goes on.
                if (string.IsNullOrEmpty(dlg.UserName) && string.IsNullOrEmpty(dlg.Password) || dlg.Cancel)
                {
                    return null;
                }

                configuration.UserName = dlg.UserName;
                configuration.Password = dlg.Password;
            }
            

            // Shown on the calling thread before the work is handed to the background task.
            HostServices.ProgressPresenter.Wait(MsgResources.VMRC, MsgResources.LoadingVMRC,  Resources.VMRCTemplate);
            // Runs on the thread pool, so dialogs inside go through Invokable and ConnectExternal
            // does not wait for the result.
            System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Run(() =>
            {               
                // Uses the configuration's credentials, including any just typed into the dialog
                // above.
                Client = new VMwareClient(configuration.Hostname, configuration.UserName, configuration.Password);

                switch (configuration.VMWareConsole)
                {
                    case Daldevel.RemoteDesktopManager.VMWareConsoleType.VMRC:
                        // Prompts only when PromptForVMName is set; an empty or null answer ends
                        // the task with no message.
                        if (configuration.PromptForVMName)
                        {
                            string vmName = null;
                            HostServices.DialogService.Invokable(() =>
                            {
                                vmName = HostServices.DialogService.ShowInputDialog(UIResources.FrmEnterAVMName_Title, null, null);
                            });
                            if (string.IsNullOrEmpty(vmName))
                            {
                                return;
                            }
                            configuration.VMName = vmName;
                        }

                        // Null means the VM was not found, already reported inside the call; only
                        // a result with Success false shows its error.
                        VMwareCallResult result = CallVMRCWithName(configuration);

                        if (result != null)
                        {
                            if (!result.Success)
                            {
                                HostServices.DialogService.Invokable(() =>
                                {
                                    HostServices.DialogService.ShowMessage(result.Error.Message, false);
                                    HostServices.ErrorPresenter.ShowDetailed(result.Error);
                                });
                            }
                        }
                        break;

                    case Daldevel.RemoteDesktopManager.VMWareConsoleType.VMId:
                        // Same flow keyed by ID; when VMid ends up empty, CallVMRCWithId returns
                        // null and nothing is shown.
                        if (configuration.PromptForVMName)
                        {
                            string vmId = null;
                            HostServices.DialogService.Invokable(() =>
                            {
                                vmId = HostServices.DialogService.ShowInputDialog(UIResources.FrmEnterAVMId_Title, null, null);
                            });
                            if (string.IsNullOrEmpty(vmId))
                            {
                                return;
                            }
                            configuration.VMid = vmId;
                        }

                        VMwareCallResult idResult = CallVMRCWithId(configuration);

                        if (idResult != null)
                        {
                            if (!idResult.Success)
                            {
                                HostServices.DialogService.Invokable(() =>
                                {
                                    HostServices.DialogService.ShowMessage(idResult.Error.Message, false);
                                    HostServices.ErrorPresenter.ShowDetailed(idResult.Error);
                                });
                            }
                        }

                        break;
                    // This type and the next only show a message and start nothing.
                    case Daldevel.RemoteDesktopManager.VMWareConsoleType.RemoteConsole:
                        HostServices.DialogService.Invokable(() => HostServices.DialogService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.VMwareRemoteConsoleVersionNotSupportedAnymorePleaseChangeSettings,
                                                             false));
                        break;

                    case Daldevel.RemoteDesktopManager.VMWareConsoleType.VMWarePlayer:
                        HostServices.DialogService.Invokable(() => HostServices.DialogService.ShowMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.VMwarePlayerNotSupportedMac,
                                                             false));
                        break;

                    // These network types start nothing and show nothing.
                    case Daldevel.RemoteDesktopManager.VMWareConsoleType.NATSubNetwork:
                    case Daldevel.RemoteDesktopManager.VMWareConsoleType.BridgeSubNetwork:
                    case Daldevel.RemoteDesktopManager.VMWareConsoleType.PrivateSubNetwork:
                        break;


                    // Any other value ends the task without a message.
                    default:
                        return;
                }

            });
            // Runs only if the task throws, e.g. when making the client or a console call fails;
            // the first inner exception is shown briefly and in detail on the UI side.
            task.ContinueWith(failed => HostServices.DialogService.Invokable(() =>
            {
                HostServices.DialogService.ShowMessage(failed.Exception.InnerException.Message, false);
                HostServices.ErrorPresenter.ShowDetailed(failed.Exception.InnerException);
            }), System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);

            // The console, if any, is started by the task, so there is no process to hand back.
            return null;
		}

		
		#endregion


        #region UI

        public override ISessionEditorUserControl CreateEditor()
		{
			// Asking for an editor always throws.
			throw new PlatformNotSupportedException();
		}


        #endregion

		/// <summary>
		/// Each getter parses the whole settings string again and returns one field of it.
		/// </summary>
		public override string GetDomain(string param)
		{
			return VmrcConfiguration.FromXml(param).Domain;
		}
		
		public override string GetHost(string param)
		{
			return VmrcConfiguration.FromXml(param).Hostname;
		}
		
		public override string GetPassword(string param)
		{
			return VmrcConfiguration.FromXml(param).Password;
		}
		
		public override string GetUserName(string param)
		{
			return VmrcConfiguration.FromXml(param).UserName;
		}
		
		public override string SetDomain(string parameters, string domain)
		{
			// Setters parse the settings, change one field and serialize the result, which the
			// caller must keep in place of the old string.
			var configuration = VmrcConfiguration.FromXml(parameters);
			configuration.Domain = domain;
			return configuration.ToXml();
		}
		
		public override string SetHost(string parameters, string host)
		{
			var configuration = VmrcConfiguration.FromXml(parameters);
			configuration.Hostname = host;
			return configuration.ToXml();
		}
		
		public override string SetPassword(string parameters, string password)
		{
			var configuration = VmrcConfiguration.FromXml(parameters);
			configuration.Password = password;
			return configuration.ToXml();
		}

        public override string SetUserName(string parameters, string userName)
        {
            var configuration = VmrcConfiguration.FromXml(parameters);
            configuration.UserName = userName;
            return configuration.ToXml();
        }
        
        /// <summary>
        /// Returns null without a message when VMid is empty; when no VM has that ID it shows a
        /// not-found message naming the ID and returns null; otherwise it returns what StartVMRC
        /// gives.
        /// </summary>
        VMwareCallResult CallVMRCWithId(VmrcConfiguration configuration)
        {
            if (!string.IsNullOrEmpty(configuration.VMid))
            {
                var vm = Client.GetVM(configuration.VMid);
                if (vm != null)
                {
                    return Client.StartVMRC(vm);
                }
                else
                {
                    HostServices.DialogService.Invokable(()=>
					                     { HostServices.DialogService.ShowMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.VirtualMachineXCouldNotBeFound, configuration.VMid),
						                                             false); });
                }
            }
            return null;
        }

        VMwareCallResult CallVMRCWithName(VmrcConfiguration configuration)
        {
            // The name goes to GetVMFromName as it is; a null VM gives a not-found message naming
            // it and a null result.
            var vm = Client.GetVMFromName(configuration.VMName);

            if (vm != null)
            {
                return Client.StartVMRC(vm);
            }
            else
            {
                HostServices.DialogService.Invokable(()=>
				                     { HostServices.DialogService.ShowMessage(string.Format(Daldevel.RemoteDesktopManager.Properties.MsgResources.VirtualMachineXCouldNotBeFound, configuration.VMName),
					                                             false); });
                return null;
            }
        }
        
    }
}
