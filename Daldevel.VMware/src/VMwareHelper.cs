/*
 * Turns raw property-collector results into VMwareResult objects, and launches the VMware Remote
 * Console from a clone ticket on behalf of VMwareClient.
 */
using System.Diagnostics;
using System.Linq;

namespace Daldevel.VMware
{
    internal static class VMwareHelper
    {
        /// <summary>
        /// Property paths requested for each VM. ResultFromProperties reads these same five names,
        /// so a path added here needs a matching read there.
        /// </summary>
        public static readonly string[] VMProperties = new string[] {
            "summary.quickStats", "summary.config", "runtime.powerState", "summary.guest", "config.annotation"
        };

        /// <summary>
        /// Takes the first property with exactly this name and returns its value if that value is a
        /// T. Otherwise returns default(T): null for classes, zero for enums.
        /// </summary>
        public static T GetCastedProperty<T>(string name, VimApi.DynamicProperty[] properties)
        {
            VimApi.DynamicProperty property = properties.FirstOrDefault(x => x.name == name);

            if (property != null && property.val is T)
            {
                return (T)property.val;
            }

            return default(T);
        }

        public static VMwareResult ResultFromProperties(VimApi.ManagedObjectReference virtualMachineRef, VimApi.DynamicProperty[] properties)
        {
            var config = GetCastedProperty<VimApi.VirtualMachineConfigSummary>("summary.config", properties);
            var powerState = GetCastedProperty<VimApi.VirtualMachinePowerState>("runtime.powerState", properties);
            var quickStats = GetCastedProperty<VimApi.VirtualMachineQuickStats>("summary.quickStats", properties);
            var guest = GetCastedProperty<VimApi.VirtualMachineGuestSummary>("summary.guest", properties);
            var annotation = GetCastedProperty<string>("config.annotation", properties);

            // A missing or mistyped summary.config leaves config null, and config.name then throws
            // NullReferenceException.
            return new VMwareResult {
                Id = virtualMachineRef.Value,
                Note = annotation,
                Name = config.name,
                Status = powerState,
                ConfigSummary = config,
                QuickStats = quickStats,
                GuestSummary = guest
            };
        }

        public static Process StartVMRC(VMwareClient client, VMwareResult result)
        {
            string cloneTicket = client.AcquireCloneTicket();

            if (!string.IsNullOrEmpty(cloneTicket))
            {
                return Process.Start($"vmrc://clone:{cloneTicket}@{client.Server}/?moid={result.Id}");
            }

            return null;
        }
    }
}
