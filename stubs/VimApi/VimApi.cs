// Stand-in for the VMware vSphere web-service proxy (VimApi), reading an inventory XML file named
// by the environment variable VIMAPI_INVENTORY. This file holds the data objects, the enums and the
// faults; VimService.cs holds the service and Inventory.cs the inventory it serves.
using System;

namespace VimApi
{
    public enum VirtualMachinePowerState
    {
        poweredOff,
        poweredOn,
        suspended
    }

    public enum TaskInfoState
    {
        queued,
        running,
        success,
        error
    }

    /// <summary>
    /// Names one server-side object: type is its kind ("VirtualMachine", "Folder", "Task"...),
    /// Value its id ("vm-101", "group-d1", "task-1").
    /// </summary>
    public class ManagedObjectReference
    {
        public string type { get; set; }

        public string Value { get; set; }
    }

    public class ServiceContent
    {
        public ManagedObjectReference propertyCollector { get; set; }

        public ManagedObjectReference rootFolder { get; set; }

        public ManagedObjectReference sessionManager { get; set; }
    }

    public class DynamicProperty
    {
        public string name { get; set; }

        public object val { get; set; }
    }

    /// <summary>
    /// One object found by RetrieveProperties; propSet is null when no property was asked for.
    /// </summary>
    public class ObjectContent
    {
        public ManagedObjectReference obj { get; set; }

        public DynamicProperty[] propSet { get; set; }
    }

    /// <summary>
    /// Objects of this type are reported, with the properties named in pathSet (none when null).
    /// </summary>
    public class PropertySpec
    {
        public string type { get; set; }

        public string[] pathSet { get; set; }
    }

    /// <summary>
    /// A plain SelectionSpec names a TraversalSpec of the same filter spec, which lets a traversal
    /// refer to itself (nested folders).
    /// </summary>
    public class SelectionSpec
    {
        public string name { get; set; }
    }

    /// <summary>
    /// Applies to objects of the given type: follows their property path, reports the objects
    /// reached and applies selectSet to them.
    /// </summary>
    public class TraversalSpec : SelectionSpec
    {
        public string type { get; set; }

        public string path { get; set; }

        public SelectionSpec[] selectSet { get; set; }
    }

    public class ObjectSpec
    {
        public ManagedObjectReference obj { get; set; }

        /// <summary>
        /// True leaves obj itself out of the result; the traversals still start from it.
        /// </summary>
        public bool skip { get; set; }

        public SelectionSpec[] selectSet { get; set; }
    }

    public class PropertyFilterSpec
    {
        public PropertySpec[] propSet { get; set; }

        public ObjectSpec[] objectSet { get; set; }
    }

    public class VirtualMachineTicket
    {
        public string ticket { get; set; }
    }

    public class VirtualMachineConfigSummary
    {
        public string name { get; set; }

        public string guestFullName { get; set; }

        public int memorySizeMB { get; set; }

        public int numCpu { get; set; }
    }

    public class VirtualMachineQuickStats
    {
        public int overallCpuUsage { get; set; }

        public int guestMemoryUsage { get; set; }

        public int uptimeSeconds { get; set; }
    }

    /// <summary>
    /// toolsRunningStatus is "guestToolsRunning" or "guestToolsNotRunning".
    /// </summary>
    public class VirtualMachineGuestSummary
    {
        public string hostName { get; set; }

        public string ipAddress { get; set; }

        public string toolsRunningStatus { get; set; }
    }

    /// <summary>
    /// Base of the faults the service throws; FaultName is the vSphere fault it stands for.
    /// </summary>
    public class VimFaultException : Exception
    {
        public VimFaultException(string faultName, string message)
            : base(message)
        {
            this.FaultName = faultName;
        }

        public string FaultName { get; private set; }
    }

    public class InvalidLoginException : VimFaultException
    {
        public InvalidLoginException()
            : base("InvalidLogin", "Cannot complete login due to an incorrect user name or password.")
        {
        }
    }

    public class NotAuthenticatedException : VimFaultException
    {
        public NotAuthenticatedException()
            : base("NotAuthenticated", "The session is not authenticated.")
        {
        }
    }

    public class ManagedObjectNotFoundException : VimFaultException
    {
        public ManagedObjectNotFoundException(ManagedObjectReference reference)
            : base("ManagedObjectNotFound", "The object '" + Describe(reference) + "' has already been deleted or has not been completely created.")
        {
            this.Reference = reference;
        }

        public ManagedObjectReference Reference { get; private set; }

        private static string Describe(ManagedObjectReference reference)
        {
            return reference == null ? "(null)" : "vim." + reference.type + ":" + reference.Value;
        }
    }

    public class InvalidPowerStateException : VimFaultException
    {
        public InvalidPowerStateException(VirtualMachinePowerState existingState)
            : base("InvalidPowerState", "The attempted operation cannot be performed in the current state (" + existingState + ").")
        {
            this.ExistingState = existingState;
        }

        public VirtualMachinePowerState ExistingState { get; private set; }
    }

    public class ToolsUnavailableException : VimFaultException
    {
        public ToolsUnavailableException()
            : base("ToolsUnavailable", "Cannot complete operation because VMware Tools is not running in this virtual machine.")
        {
        }
    }

    public class InvalidPropertyException : VimFaultException
    {
        public InvalidPropertyException(string type, string path)
            : base("InvalidProperty", "Property '" + path + "' is not valid for type '" + type + "'.")
        {
        }
    }

    public class InvalidArgumentException : VimFaultException
    {
        public InvalidArgumentException(string message)
            : base("InvalidArgument", message)
        {
        }
    }
}
