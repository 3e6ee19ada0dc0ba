/*
 * Holds one VM as built by VMwareHelper.ResultFromProperties, which fills every member except
 * Datacenter.
 */
namespace Daldevel.VMware
{
    public class VMwareResult
    {
        public VimApi.VirtualMachineConfigSummary ConfigSummary { get; set; }

        public VimApi.ManagedObjectReference Datacenter { get; set; }

        public VimApi.VirtualMachineGuestSummary GuestSummary { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Note { get; set; }

        public VimApi.VirtualMachineQuickStats QuickStats { get; set; }

        /// <summary>
        /// Taken from runtime.powerState. A missing value gives the enum's default.
        /// </summary>
        public VimApi.VirtualMachinePowerState Status { get; set; }
    }
}
