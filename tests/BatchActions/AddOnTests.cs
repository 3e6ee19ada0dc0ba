/*
 * Tests session add-ons: looking them up by ID in the registry, how the terminal add-on builds its
 * command line, finds its executable and reads hosts from session files, how credentials
 * round-trip through configuration XML, and how the remote console add-on works against a test
 * inventory. External programs are stubs under a folder above the test binaries. The terminal stub
 * writes its arguments to a log in the home folder, which the tests read back. Console work runs
 * in the background, so those tests poll the recorded dialog calls with Wait.Until before
 * asserting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BatchActions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;
using RemoteDesktopManager.AddOn.SecureCRTAddOn;
using RemoteDesktopManager.AddOn.TheGreenBowVPNAddOn;
using RemoteDesktopManager.AddOn.VisioAddOn;
using RemoteDesktopManager.AddOn.VmrcAddon;
using Tests.VMware;
using Xunit;

namespace Tests.BatchActions
{
    public class AddOnTests
    {
        /// <summary>
        /// Goes four levels up from the build output to reach the stubs folder.
        /// </summary>
        private static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs"));

        [Fact]
        public void DocumentAndVpnAddOnsDescribeThemselvesAndAreFoundByTheirId()
        {
            // The registry returns information whose AddOn is the registered instance, found
            // through the ID of a newly created one.
            var visio = (VisioAddOn)AddOnRegistry.GetAddOnInformation(new VisioAddOn().AddOnID).AddOn;
            AddOnInformation vpn = AddOnRegistry.GetAddOnInformation(new TheGreenBowVPNAddOn().AddOnID);

            Assert.Equal(MsgResources.VisioAddOnName, visio.Name);
            Assert.Equal(MsgResources.VisioAddOnDescription, visio.AddOnDescription);
            Assert.Equal(SessionAddOnConnectionCategory.Documents, visio.ConnectionCategory);
            Assert.Equal(new[] { "visio", "document" }, visio.Keywords);
            Assert.Equal(MsgResources.TheGreenBowVPNAddOnName, vpn.Name);
            Assert.Equal(32, vpn.ImageLarge.Width);
            Assert.Equal(16, vpn.ImageSmall.Width);
            // An unknown ID gives null.
            Assert.Null(AddOnRegistry.GetAddOnInformation(Guid.NewGuid()));
        }

        [Fact]
        public void SecureCRTStartsWithTheSwitchesOfItsSession()
        {
            string home = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string log = Path.Combine(home, "securecrt-args.log");
            // The locator maps the application name to the stub folder, so the add-on starts the
            // stub.
            HostServices.InstallLocator = new InstallLocator { ApplicationPaths = { new InstallLocator.ApplicationPath { Name = "SecureCRT", Path = Path.Combine(Stubs, "securecrt") } } };
            // The values test conversions: "~/crt\\" becomes the home folder plus "/crt", NewTab
            // adds /T, the quote in the password is passed as is, and OtherParameters comes last.
            var configuration = new SecureCRTConfiguration { NewTab = true, SharedSessionsDirectory = "~/crt\\", SessionName = "prod web", UserName = "ops", Password = "p\"w", OtherParameters = "/LOG x" };
            var addOn = new SecureCRTAddOn();

            Process process = addOn.ConnectExternal(configuration.ToXml());

            // The stub writes its log after it starts, so the test polls for the file.
            Assert.True(Wait.Until(() => File.Exists(log)));
            Assert.Equal("/T /CONFIG " + home + "/crt /S prod web /N ops /PASSWORD p\"w /LOG x", File.ReadAllLines(log).Last());
            // The started process is listed among the opened connections; it is killed at the end
            // so it does not outlive the test.
            Assert.Contains(addOn.GetOpenedConnections(), p => p.Id == process.Id);
            process.Kill();
        }

        [Fact]
        public void SecureCRTStopsWithAMessageWhenItsApplicationCannotBeFound()
        {
            string xml = new SecureCRTConfiguration { SessionName = "s" }.ToXml();
            using (var dialogs = new ScriptedDialogService())
            {
                // With no path registered, a message about installing the application is shown and
                // null is returned.
                HostServices.InstallLocator = new InstallLocator();
                Assert.Null(new SecureCRTAddOn().ConnectExternal(xml));

                // A registered folder that has no executable gives a different error instead.
                HostServices.InstallLocator = new InstallLocator { ApplicationPaths = { new InstallLocator.ApplicationPath { Name = "SecureCRT", Path = Stubs } } };
                Assert.Null(new SecureCRTAddOn().ConnectExternal(xml));

                Assert.Equal(new[] { "ShowMessage: " + string.Format(MsgResources.UnableToFindTheXApplicationMakeSureItSInstalled, "SecureCRT"), "ShowError: " + MsgResources.UnableToFindTheExecutable }, dialogs.Calls);
            }
        }

        [Fact]
        public void SecureCRTReadsTheHostFromTheSharedOrTheLocalSessionFile()
        {
            string shared = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string local = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The shared file uses the default host line and the local one a different key,
            // showing that both forms are read.
            WriteSession(shared, "web", "web01.example.org");
            WriteSession(local, "web", "local01.example.org", "S:\"Hostname\"=");
            string preferences = "/Users/" + Environment.UserName + "/Library/Preferences";
            // Remembers whether /Users existed, so the cleanup deletes only what this test
            // created.
            bool madeUsers = !Directory.Exists("/Users");
            Directory.CreateDirectory(preferences);
            // The preferences file points the default log-sessions path at the local folder; that
            // is how the add-on finds local sessions.
            File.WriteAllText(Path.Combine(preferences, "com.vandyke.SecureCRT.plist"), "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict><key>LogSessions Default Path</key><string>" + local + "</string></dict></plist>");
            try
            {
                var addOn = new SecureCRTAddOn();

                // When a shared directory is given, its session file is used.
                Assert.Equal("web01.example.org", addOn.GetHost(new SecureCRTConfiguration { SharedSessionsDirectory = shared, SessionName = "web" }.ToXml()));
                Assert.Equal("local01.example.org", addOn.GetHost(new SecureCRTConfiguration { SessionName = "web" }.ToXml()));
                // A session name with no file gives null.
                Assert.Null(addOn.GetHost(new SecureCRTConfiguration { SessionName = "other" }.ToXml()));

                // Without that key in the preferences file, no local folder is found and the host
                // is null.
                File.WriteAllText(Path.Combine(preferences, "com.vandyke.SecureCRT.plist"), "<?xml version=\"1.0\"?><plist version=\"1.0\"><dict><key>Other</key><string>x</string></dict></plist>");
                Assert.Null(addOn.GetHost(new SecureCRTConfiguration { SessionName = "web" }.ToXml()));
            }
            finally
            {
                Directory.Delete(madeUsers ? "/Users" : preferences, true);
            }
        }

        [Fact]
        public void CredentialsGoIntoTheSessionSettingsAndBack()
        {
            BaseSessionAddOn4[] addOns = { new SecureCRTAddOn(), new VMwareVmrcAddOn() };
            string[] empty = { new SecureCRTConfiguration().ToXml(), new VmrcConfiguration().ToXml() };

            for (int i = 0; i < addOns.Length; i++)
            {
                // The user name is set first and the password on its result; both read back
                // unchanged for each add-on.
                string xml = addOns[i].SetPassword(addOns[i].SetUserName(empty[i], "ops"), "secret");
                Assert.Equal("ops", addOns[i].GetUserName(xml));
                Assert.Equal("secret", addOns[i].GetPassword(xml));
            }

            var vmrc = new VMwareVmrcAddOn();
            string host = vmrc.SetDomain(vmrc.SetHost(empty[1], "vcenter.test"), "lab");
            Assert.Equal("vcenter.test", vmrc.GetHost(host));
            Assert.Equal("lab", vmrc.GetDomain(host));
            // Input that is not a configuration gives an empty user name.
            Assert.Equal(string.Empty, new SecureCRTAddOn().GetUserName("not a configuration"));
        }

        [Theory]
        [InlineData(VMWareConsoleType.VMRC)]
        [InlineData(VMWareConsoleType.VMId)]
        public void RemoteConsoleSessionsFindTheirMachineAndStartTheConsole(VMWareConsoleType console)
        {
            // Each console test starts from a fresh inventory.
            VMwareClientTests.UseFreshInventory();
            var addOn = new VMwareVmrcAddOn();
            var configuration = Vmrc(console);

            using (var dialogs = new ScriptedDialogService())
            {
                // ConnectExternal returns null at once and the work continues in the background,
                // hence the wait on the dialog count.
                Assert.Null(addOn.ConnectExternal(configuration.ToXml()));

                // The machine is found and the console started; under Mono the start fails with
                // the message of the vmrc: URL that it cannot open, shown in short and in full.
                Assert.True(Wait.Until(() => dialogs.Calls.Count == 2));
                Assert.Equal("ShowMessage: Cannot find the specified file", dialogs.Calls[0]);
                Assert.StartsWith("ShowError: System.ComponentModel.Win32Exception", dialogs.Calls[1]);
                // The client was created for the configured host name.
                Assert.Equal("vcenter.test", addOn.Client.Server);
            }
        }

        [Fact]
        public void AMachineThatIsNotFoundShowsItsMessage()
        {
            VMwareClientTests.UseFreshInventory();
            // Each call waits for its own message before the next starts, which fixes the order of
            // the two calls.
            var byId = Vmrc(VMWareConsoleType.VMId);
            byId.VMid = "vm-999";
            var byName = Vmrc(VMWareConsoleType.VMRC);
            byName.VMName = "nowhere";

            using (var dialogs = new ScriptedDialogService())
            {
                new VMwareVmrcAddOn().ConnectExternal(byId.ToXml());
                Assert.True(Wait.Until(() => dialogs.Calls.Count == 1));
                new VMwareVmrcAddOn().ConnectExternal(byName.ToXml());
                Assert.True(Wait.Until(() => dialogs.Calls.Count == 2));

                Assert.Equal("ShowMessage: " + string.Format(MsgResources.VirtualMachineXCouldNotBeFound, "vm-999"), dialogs.Calls[0]);
                Assert.Equal("ShowMessage: " + string.Format(MsgResources.VirtualMachineXCouldNotBeFound, "nowhere"), dialogs.Calls[1]);
            }
        }

        [Fact]
        public void MissingCredentialsAreAskedForAndACancelledDialogOpensNothing()
        {
            VMwareClientTests.UseFreshInventory();
            var configuration = Vmrc(VMWareConsoleType.VMId);
            configuration.VMid = "vm-999";
            configuration.Password = null;
            var addOn = new VMwareVmrcAddOn();

            // The first password dialog is canceled; the second supplies valid credentials.
            using (var dialogs = new ScriptedDialogService(new PasswordDialogResult { Cancel = true }, new PasswordDialogResult { UserName = VMwareClientTests.User, Password = VMwareClientTests.Password }))
            {
                Assert.Null(addOn.ConnectExternal(configuration.ToXml()));
                // After the cancel, no client was created.
                Assert.Null(addOn.Client);

                addOn.ConnectExternal(configuration.ToXml());
                // There is one password dialog per attempt, then the second attempt reaches the
                // inventory and reports the unknown machine.
                Assert.True(Wait.Until(() => dialogs.Calls.Count == 3));
                Assert.Equal(new[] { "ShowPasswordDialog: " + UIResources.FrmVMWareLogin_WizardTitle, "ShowPasswordDialog: " + UIResources.FrmVMWareLogin_WizardTitle, "ShowMessage: " + string.Format(MsgResources.VirtualMachineXCouldNotBeFound, "vm-999") }, dialogs.Calls);
            }
        }

        [Fact]
        public void AnEmptyPromptedNameOpensNothingAndOldConsoleTypesAndRejectedLoginsShowTheirMessage()
        {
            var prompted = Vmrc(VMWareConsoleType.VMRC);
            prompted.PromptForVMName = true;

            // The input dialog for the machine name is answered with an empty string.
            using (var dialogs = new ScriptedDialogService(string.Empty))
            {
                var addOn = new VMwareVmrcAddOn();
                addOn.ConnectExternal(prompted.ToXml());
                // The client exists and the prompt was shown, but nothing opens.
                Assert.True(Wait.Until(() => addOn.Client != null && dialogs.Calls.Count == 1));
                new VMwareVmrcAddOn().ConnectExternal(Vmrc(VMWareConsoleType.RemoteConsole).ToXml());
                new VMwareVmrcAddOn().ConnectExternal(Vmrc(VMWareConsoleType.VMWarePlayer).ToXml());
                Assert.True(Wait.Until(() => dialogs.Calls.Count == 3));
                // Waits a little longer so that any late extra call would appear in the
                // comparison.
                Thread.Sleep(300);

                Assert.Equal("ShowInputDialog: " + UIResources.FrmEnterAVMName_Title, dialogs.Calls[0]);
                // The two unsupported console types run at the same time, so their messages are
                // sorted before comparing.
                Assert.Equal(new[] { "ShowMessage: " + MsgResources.VMwarePlayerNotSupportedMac, "ShowMessage: " + MsgResources.VMwareRemoteConsoleVersionNotSupportedAnymorePleaseChangeSettings }, dialogs.Calls.Skip(1).OrderBy(c => c).ToArray());

                var rejected = Vmrc(VMWareConsoleType.VMId);
                // A wrong password is rejected at login, and the rejection is shown as a short
                // message and then as a full error.
                rejected.Password = "wrong";
                new VMwareVmrcAddOn().ConnectExternal(rejected.ToXml());
                Assert.True(Wait.Until(() => dialogs.Calls.Count == 5));
                Assert.Equal("ShowMessage: " + new VimApi.InvalidLoginException().Message, dialogs.Calls[3]);
                Assert.StartsWith("ShowError: " + typeof(VimApi.InvalidLoginException).FullName, dialogs.Calls[4]);
            }
        }

        private static VmrcConfiguration Vmrc(VMWareConsoleType console)
        {
            // The base configuration each console test starts from; tests change only the field
            // they need.
            return new VmrcConfiguration { Hostname = "vcenter.test", UserName = VMwareClientTests.User, Password = VMwareClientTests.Password, VMWareConsole = console, VMName = "lab-test-01", VMid = "vm-101" };
        }

        /// <summary>
        /// Writes a minimal Sessions/&lt;name&gt;.ini file with a protocol line and a host line;
        /// hostLine lets the caller choose which host key is used.
        /// </summary>
        private static void WriteSession(string folder, string name, string host, string hostLine = "S:\"Hostname (SERVERNAME)\"=$")
        {
            Directory.CreateDirectory(Path.Combine(folder, "Sessions"));
            File.WriteAllText(Path.Combine(folder, "Sessions", name + ".ini"), "S:\"Protocol Name\"=SSH2\n" + hostLine + host + "\n");
        }
    }
}
