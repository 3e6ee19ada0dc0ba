/*
 * Exercises VMwareClient end to end: listing and finding machines, rejecting a bad login, power
 * tasks, guest restart and shutdown, console tickets and the VMRC launch. The constructor points
 * VIMAPI_INVENTORY at a private copy of the sample inventory before building the client. Power
 * changes are asynchronous: each call returns a task reference, and the tests block on a
 * ManualResetEventSlim that UntilTaskComplete's callback sets.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Daldevel.VMware;
using Xunit;

namespace Tests.VMware
{
    /// <summary>
    /// VMwareClient against the VimApi stand-in, each test on its own copy of the sample
    /// inventory (stubs/vsphere/inventory.xml).
    /// </summary>
    public class VMwareClientTests
    {
        public const string User = "administrator@vsphere.local";

        public const string Password = "Secret-123";

        private readonly VMwareClient client;

        public VMwareClientTests()
        {
            UseFreshInventory();
            this.client = new VMwareClient("vcenter.test", User, Password);
        }

        /// <summary>
        /// Points the stand-in at a new copy of the sample inventory, so power changes stay in
        /// one test.
        /// </summary>
        internal static void UseFreshInventory()
        {
            // Climbs four directories from the test binaries' directory to reach the repository's
            // stubs folder, so it relies on that build output depth.
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "vsphere", "inventory.xml");
            // A new file name each time gives a new path, and Inventory.Get keys its process-wide
            // state by path, so power states and tasks from earlier tests are not seen.
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.Copy(sample, copy);
            Environment.SetEnvironmentVariable("VIMAPI_INVENTORY", copy);
        }

        [Fact]
        public void ListsTheMachinesOfEveryDatacenterAndFolder()
        {
            var machines = this.client.GetVMList();

            // Sorted before comparing, so the order in which datacenters and folders are walked
            // does not matter.
            Assert.Equal(new[] { "db-01", "lab-build-01", "lab-test-01", "mail-01", "web-01" }, machines.Select(m => m.Name).OrderBy(n => n).ToArray());
            var web = machines.Single(m => m.Name == "web-01");
            Assert.Equal("vm-101", web.Id);
            Assert.Equal("Public web front end", web.Note);
            Assert.Equal(VimApi.VirtualMachinePowerState.poweredOn, web.Status);
        }

        [Fact]
        public void FindsAMachineByIdOrByNameAndNothingForUnknownOnes()
        {
            Assert.Equal("db-01", this.client.GetVM("vm-102").Name);
            // An unknown id yields null rather than an exception.
            Assert.Null(this.client.GetVM("vm-999"));

            // A machine in a sub-folder of the second datacenter's VM folder.
            Assert.Equal("vm-302", this.client.GetVMFromName("lab-test-01").Id);
            Assert.Null(this.client.GetVMFromName("nowhere"));
        }

        [Fact]
        public void AWrongPasswordFailsTheCall()
        {
            var intruder = new VMwareClient("vcenter.test", User, "wrong");

            // Any exception passes; Inventory.CheckUser needs both name and password to match a
            // user element exactly.
            Assert.ThrowsAny<Exception>(() => intruder.GetVMList());
        }

        [Fact]
        public void PowerChangesActOnceWhenTheirTaskEnds()
        {
            VMwareResult db = this.client.GetVM("vm-102");
            int actions = 0;
            var done = new ManualResetEventSlim();

            // The task only ends after Inventory.TaskDuration (1.5 seconds), so the callback runs
            // later, not during this call.
            this.client.UntilTaskComplete(this.client.PowerOnVM(db), () => { actions++; done.Set(); });

            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
            // Leaves time for a second callback to show up, which would make actions 2.
            Thread.Sleep(500);
            Assert.Equal(1, actions);
            Assert.Equal(VimApi.VirtualMachinePowerState.poweredOn, this.client.GetVM("vm-102").Status);

            // Inventory.CanChange allows this order: suspended only from poweredOn, poweredOff
            // from any state but poweredOff.
            WaitFor(this.client.SuspendVM(db));
            Assert.Equal(VimApi.VirtualMachinePowerState.suspended, this.client.GetVM("vm-102").Status);
            WaitFor(this.client.PowerOffVM(db));
            Assert.Equal(VimApi.VirtualMachinePowerState.poweredOff, this.client.GetVM("vm-102").Status);
        }

        [Fact]
        public void RestartsAndShutsDownAGuest()
        {
            VMwareResult web = this.client.GetVM("vm-101");

            this.client.RestartGuest(web);
            // The restart has run before the call returns: the guest's uptime starts again.
            Assert.Equal(VimApi.VirtualMachinePowerState.poweredOn, this.client.GetVM("vm-101").Status);
            // Inventory.SetPowerState zeroes uptime only on a change to or from poweredOff, so
            // resuming from suspended would keep it.
            Assert.Equal(0, this.client.GetVM("vm-101").QuickStats.uptimeSeconds);
            this.client.ShutdownGuest(web);
            Assert.Equal(VimApi.VirtualMachinePowerState.poweredOff, this.client.GetVM("vm-101").Status);

            // A guest without running tools cannot be restarted.
            Assert.ThrowsAny<Exception>(() => this.client.RestartGuest(this.client.GetVM("vm-302")));
        }

        [Fact]
        public void WebConsoleTicketsAreFresh()
        {
            VimApi.VirtualMachineTicket first = this.client.AcquireWebMksTicket("vm-101");
            VimApi.VirtualMachineTicket second = this.client.AcquireWebMksTicket("vm-101");

            Assert.False(string.IsNullOrEmpty(first.ticket));
            // Two tickets for the same machine must differ.
            Assert.NotEqual(first.ticket, second.ticket);
        }

        [Fact]
        public void StartVMRCReportsAConsoleThatCannotBeStarted()
        {
            // Debian's Mono hands no URL to the system's opener, so Process.Start of the vmrc:
            // URL fails here; the client reports it and still logs out.
            VMwareCallResult result = this.client.StartVMRC(this.client.GetVM("vm-101"));

            Assert.False(result.Success);
            Assert.IsType<System.ComponentModel.Win32Exception>(result.Error);
            Assert.Null(this.client.ServiceContent);
        }

        private void WaitFor(VimApi.ManagedObjectReference task)
        {
            var done = new ManualResetEventSlim();
            this.client.UntilTaskComplete(task, done.Set);
            // Twenty seconds leaves wide room over the 1.5-second task duration.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
        }
    }
}
