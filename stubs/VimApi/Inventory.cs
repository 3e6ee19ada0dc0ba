// Stand-in for the VMware vSphere web-service proxy (VimApi), reading an inventory XML file named
// by the environment variable VIMAPI_INVENTORY. This file loads that inventory and keeps its state
// (power states, sessions, tasks), one state per inventory file path for the whole process.
//
// Inventory file:
//   <inventory>
//     <user name="..." password="..." />                      (one or more)
//     <datacenter id="datacenter-2" name="...">
//       <vmFolder id="group-v3">                              (name optional, "vm" by default)
//         <vm id="vm-101" name="..." powerState="poweredOn|poweredOff|suspended">
//           <config guestFullName="..." memorySizeMB="4096" numCpu="2" />
//           <guest hostName="..." ipAddress="..." toolsRunningStatus="guestToolsRunning" />
//           <quickStats overallCpuUsage="350" guestMemoryUsage="1200" uptimeSeconds="86400" />
//           <annotation>...</annotation>                      (optional)
//         </vm>
//         <folder id="group-v30" name="...">...vm and folder elements...</folder>
//       </vmFolder>
//     </datacenter>
//   </inventory>
// toolsRunningStatus tells whether the tools run while the machine is powered on; a machine that
// is not powered on always reports guestToolsNotRunning.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace VimApi
{
    internal class InventoryObject
    {
        public InventoryObject(string type, string id, string name)
        {
            this.Type = type;
            this.Id = id;
            this.Name = name;
            this.ChildEntity = new List<InventoryObject>();
        }

        public string Type { get; private set; }

        public string Id { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Folder.childEntity: the datacenters, folders and machines in a folder.
        /// </summary>
        public List<InventoryObject> ChildEntity { get; private set; }

        /// <summary>
        /// Datacenter.vmFolder.
        /// </summary>
        public InventoryObject VmFolder { get; set; }

        public MachineRecord Machine { get; set; }

        public TaskRecord Task { get; set; }

        public ManagedObjectReference ToReference()
        {
            return new ManagedObjectReference { type = this.Type, Value = this.Id };
        }
    }

    internal class MachineRecord
    {
        public string GuestFullName { get; set; }

        public int MemorySizeMB { get; set; }

        public int NumCpu { get; set; }

        public string HostName { get; set; }

        public string IpAddress { get; set; }

        /// <summary>
        /// Whether the tools run while the machine is powered on.
        /// </summary>
        public bool ToolsRun { get; set; }

        public int OverallCpuUsage { get; set; }

        public int GuestMemoryUsage { get; set; }

        public int UptimeSeconds { get; set; }

        public string Annotation { get; set; }

        public VirtualMachinePowerState PowerState { get; set; }

        public bool ToolsRunning
        {
            get { return this.PowerState == VirtualMachinePowerState.poweredOn && this.ToolsRun; }
        }
    }

    internal class TaskRecord
    {
        public InventoryObject Machine { get; set; }

        /// <summary>
        /// The power state the task moves the machine to.
        /// </summary>
        public VirtualMachinePowerState Target { get; set; }

        public DateTime DueUtc { get; set; }

        public long Sequence { get; set; }

        public TaskInfoState State { get; set; }
    }

    internal class Inventory
    {
        public const string RootFolderId = "group-d1";

        /// <summary>
        /// How long a power task runs before the machine's power state changes.
        /// </summary>
        public static readonly TimeSpan TaskDuration = TimeSpan.FromMilliseconds(1500);

        /// <summary>
        /// Guards every inventory state; each VimService call runs entirely under it.
        /// </summary>
        public static readonly object SyncRoot = new object();

        private static readonly Dictionary<string, Inventory> loaded = new Dictionary<string, Inventory>(StringComparer.Ordinal);

        private readonly Dictionary<string, InventoryObject> objects = new Dictionary<string, InventoryObject>(StringComparer.Ordinal);

        private readonly List<KeyValuePair<string, string>> users = new List<KeyValuePair<string, string>>();

        private long taskCount;

        private Inventory()
        {
            this.Sessions = new HashSet<string>(StringComparer.Ordinal);
        }

        public InventoryObject RootFolder { get; private set; }

        public HashSet<string> Sessions { get; private set; }

        /// <summary>
        /// Returns the state of the inventory file at path, loading it on first use; the caller
        /// holds SyncRoot.
        /// </summary>
        public static Inventory Get(string path)
        {
            Inventory inventory;

            if (!loaded.TryGetValue(path, out inventory))
            {
                inventory = Load(path);
                loaded.Add(path, inventory);
            }

            return inventory;
        }

        public bool CheckUser(string userName, string password)
        {
            return this.users.Any(x => x.Key == userName && x.Value == password);
        }

        /// <summary>
        /// The object named by reference, or null when there is none of that type and id.
        /// </summary>
        public InventoryObject Find(ManagedObjectReference reference)
        {
            InventoryObject found;

            if (reference != null && reference.Value != null && this.objects.TryGetValue(reference.Value, out found) && found.Type == reference.type)
            {
                return found;
            }

            return null;
        }

        public InventoryObject AddTask(InventoryObject machine, VirtualMachinePowerState target)
        {
            this.taskCount++;

            InventoryObject task = new InventoryObject("Task", "task-" + this.taskCount.ToString(CultureInfo.InvariantCulture), null);
            task.Task = new TaskRecord
            {
                Machine = machine,
                Target = target,
                DueUtc = DateTime.UtcNow + TaskDuration,
                Sequence = this.taskCount,
                State = TaskInfoState.running
            };
            this.objects.Add(task.Id, task);

            return task;
        }

        /// <summary>
        /// Finishes, in the order they fall due, the tasks whose time has come: each one changes
        /// the power state if the machine is in a state it can change from, and fails otherwise.
        /// </summary>
        public void CompleteDueTasks()
        {
            DateTime now = DateTime.UtcNow;
            List<TaskRecord> due = this.objects.Values
                .Where(x => x.Task != null && x.Task.State == TaskInfoState.running && x.Task.DueUtc <= now)
                .Select(x => x.Task)
                .OrderBy(x => x.DueUtc)
                .ThenBy(x => x.Sequence)
                .ToList();

            foreach (TaskRecord task in due)
            {
                MachineRecord machine = task.Machine.Machine;

                if (CanChange(machine.PowerState, task.Target))
                {
                    SetPowerState(machine, task.Target);
                    task.State = TaskInfoState.success;
                }
                else
                {
                    task.State = TaskInfoState.error;
                }
            }
        }

        public static bool CanChange(VirtualMachinePowerState from, VirtualMachinePowerState to)
        {
            switch (to)
            {
                case VirtualMachinePowerState.poweredOn:
                    return from != VirtualMachinePowerState.poweredOn;
                case VirtualMachinePowerState.poweredOff:
                    return from != VirtualMachinePowerState.poweredOff;
                default:
                    return from == VirtualMachinePowerState.poweredOn;
            }
        }

        /// <summary>
        /// A machine powered on from off starts with no uptime; one resumed keeps its uptime.
        /// </summary>
        public static void SetPowerState(MachineRecord machine, VirtualMachinePowerState state)
        {
            if (state == VirtualMachinePowerState.poweredOff || machine.PowerState == VirtualMachinePowerState.poweredOff)
            {
                machine.UptimeSeconds = 0;
            }

            machine.PowerState = state;
        }

        private static Inventory Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The inventory file named by VIMAPI_INVENTORY does not exist: " + path, path);
            }

            XElement root = XDocument.Load(path).Root;

            if (root == null || root.Name.LocalName != "inventory")
            {
                throw new InvalidDataException("The inventory file " + path + " has no <inventory> root element.");
            }

            Inventory inventory = new Inventory();

            foreach (XElement user in root.Elements("user"))
            {
                inventory.users.Add(new KeyValuePair<string, string>(Required(user, "name"), Required(user, "password")));
            }

            inventory.RootFolder = inventory.Add(new InventoryObject("Folder", RootFolderId, "Datacenters"));

            foreach (XElement datacenterElement in root.Elements("datacenter"))
            {
                InventoryObject datacenter = inventory.Add(new InventoryObject("Datacenter", Required(datacenterElement, "id"), Required(datacenterElement, "name")));
                inventory.RootFolder.ChildEntity.Add(datacenter);

                XElement vmFolderElement = datacenterElement.Element("vmFolder");

                if (vmFolderElement == null)
                {
                    throw new InvalidDataException("The datacenter " + datacenter.Id + " in " + path + " has no <vmFolder>.");
                }

                datacenter.VmFolder = inventory.LoadFolder(vmFolderElement, (string)vmFolderElement.Attribute("name") ?? "vm");
            }

            return inventory;
        }

        private static string Required(XElement element, string attribute)
        {
            string value = (string)element.Attribute(attribute);

            if (string.IsNullOrEmpty(value))
            {
                throw new InvalidDataException("The inventory element <" + element.Name.LocalName + "> has no " + attribute + " attribute.");
            }

            return value;
        }

        private static int Number(XElement element, string attribute)
        {
            string value = element == null ? null : (string)element.Attribute(attribute);

            return string.IsNullOrEmpty(value) ? 0 : int.Parse(value, CultureInfo.InvariantCulture);
        }

        private static string Text(XElement element, string attribute)
        {
            return element == null ? null : (string)element.Attribute(attribute);
        }

        private InventoryObject Add(InventoryObject item)
        {
            if (this.objects.ContainsKey(item.Id))
            {
                throw new InvalidDataException("The inventory id " + item.Id + " is used twice.");
            }

            this.objects.Add(item.Id, item);

            return item;
        }

        private InventoryObject LoadFolder(XElement folderElement, string name)
        {
            InventoryObject folder = this.Add(new InventoryObject("Folder", Required(folderElement, "id"), name));

            foreach (XElement child in folderElement.Elements())
            {
                if (child.Name.LocalName == "folder")
                {
                    folder.ChildEntity.Add(this.LoadFolder(child, Required(child, "name")));
                }
                else if (child.Name.LocalName == "vm")
                {
                    folder.ChildEntity.Add(this.LoadMachine(child));
                }
            }

            return folder;
        }

        private InventoryObject LoadMachine(XElement element)
        {
            InventoryObject machine = this.Add(new InventoryObject("VirtualMachine", Required(element, "id"), Required(element, "name")));
            XElement config = element.Element("config");
            XElement guest = element.Element("guest");
            XElement quickStats = element.Element("quickStats");
            string annotation = (string)element.Element("annotation");
            string powerStateText = Required(element, "powerState");

            if (!Enum.GetNames(typeof(VirtualMachinePowerState)).Contains(powerStateText))
            {
                throw new InvalidDataException("The machine " + machine.Id + " has an unknown powerState: " + powerStateText);
            }

            VirtualMachinePowerState powerState = (VirtualMachinePowerState)Enum.Parse(typeof(VirtualMachinePowerState), powerStateText);

            machine.Machine = new MachineRecord
            {
                GuestFullName = Text(config, "guestFullName"),
                MemorySizeMB = Number(config, "memorySizeMB"),
                NumCpu = Number(config, "numCpu"),
                HostName = Text(guest, "hostName"),
                IpAddress = Text(guest, "ipAddress"),
                ToolsRun = Text(guest, "toolsRunningStatus") == "guestToolsRunning",
                OverallCpuUsage = Number(quickStats, "overallCpuUsage"),
                GuestMemoryUsage = Number(quickStats, "guestMemoryUsage"),
                UptimeSeconds = Number(quickStats, "uptimeSeconds"),
                Annotation = annotation == null ? null : annotation.Trim(),
                PowerState = powerState
            };

            return machine;
        }
    }
}
