/*
 * Wraps a vSphere VimService SOAP endpoint so that each public operation runs as its own short
 * session: take serviceLock, log in, make one or a few calls, then log out in a finally block.
 * Login stores a fresh ServiceContent, and every later call in that session reads its
 * sessionManager and propertyCollector. Logout clears ServiceContent again, so server calls have
 * to happen between the two. Inventory reads go through three private property-collector helpers,
 * and VMwareHelper turns the raw property sets into VMwareResult objects. Power operations return
 * a server task reference, which UntilTaskComplete can poll on a background thread before it
 * invokes a callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.VMware
{
    public class VMwareClient
    {
        /// <summary>
        /// Path appended to the server name to form the SDK endpoint URL in the constructor.
        /// </summary>
        public static readonly string VIM_PATH = "/sdk";

        /// <summary>
        /// Shared by all instances. Each construction writes the same type and value into it, and
        /// login copies those two fields into a new reference instead of passing this object.
        /// </summary>
        private static readonly VimApi.ManagedObjectReference SVC_INST_REF = new VimApi.ManagedObjectReference();

        /// <summary>
        /// Serializes every login, call and logout sequence on this instance, because all of them
        /// share one Service and the single ServiceContent field.
        /// </summary>
        private readonly object serviceLock = new object();

        /// <summary>
        /// Nothing contacts the server here; the first network call is made at the first login.
        /// </summary>
        public VMwareClient(string server, string username, string password)
        {
            this.Server = server;
            this.Username = username;
            this.Password = password;

            // These writes go to the static reference, so every construction overwrites it with
            // the same two strings.
            SVC_INST_REF.type = "ServiceInstance";
            SVC_INST_REF.Value = "ServiceInstance";

            string url = "https://" + server + VIM_PATH;
            // The cookie container keeps the session cookie that Login sets, so later calls on
            // this Service run as the logged-in user.
            this.Service = new VimApi.VimService { Url = url, CookieContainer = new CookieContainer() };
        }

        public string Server { get; set; }

        /// <summary>
        /// Null outside a session. LoginByUsernameAndPassword sets it and Logout clears it.
        /// </summary>
        public VimApi.ServiceContent ServiceContent { get; private set; }

        private string Password { get; set; }

        private VimApi.VimService Service { get; set; }

        private string Username { get; set; }

        /// <summary>
        /// Takes no lock and does not log in, so ServiceContent must already be set. Otherwise
        /// reading sessionManager throws NullReferenceException. StartVMRC reaches this method
        /// through VMwareHelper while its own session is open.
        /// </summary>
        public string AcquireCloneTicket()
        {
            return this.Service.AcquireCloneTicket(this.ServiceContent.sessionManager);
        }

        /// <summary>
        /// Returns a webmks ticket for one VM. The ticket is obtained inside a short session, and
        /// that session is logged out before the caller receives the ticket.
        /// </summary>
        public VimApi.VirtualMachineTicket AcquireWebMksTicket(string virtualMachineId)
        {
            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    // The reference is built from the raw id string alone, so virtualMachineId
                    // must be the server's object id, not the display name.
                    VimApi.ManagedObjectReference virtualMachineRef = new VimApi.ManagedObjectReference { type = "VirtualMachine", Value = virtualMachineId };
                    VimApi.VirtualMachineTicket virtualMachineTicket = this.Service.AcquireTicket(virtualMachineRef, "webmks");

                    return virtualMachineTicket;
                }
                finally
                {
                    this.Logout();
                }
            }
        }

        /// <summary>
        /// Reads the VMProperties set of one VM by its object id. Returns null when the collector
        /// gives back no object or no properties.
        /// </summary>
        public VMwareResult GetVM(string virtualMachineId)
        {
            VimApi.ObjectContent virtualMachinePropertyObject = null;
            VimApi.ManagedObjectReference virtualMachineRef = new VimApi.ManagedObjectReference { type = "VirtualMachine", Value = virtualMachineId };

            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    // The conversion below runs after logout and outside the lock, because it only
                    // uses the data already fetched here.
                    virtualMachinePropertyObject = this.RetrieveNonTraversalProperty(virtualMachineRef, "VirtualMachine", VMwareHelper.VMProperties);
                }
                finally
                {
                    this.Logout();
                }
            }


            if (virtualMachinePropertyObject != null && virtualMachinePropertyObject.propSet != null)
            {
                return VMwareHelper.ResultFromProperties(virtualMachineRef, virtualMachinePropertyObject.propSet);
            }

            return null;
        }

        /// <summary>
        /// Walks the same inventory path as GetVMList but stops at the first VM whose configured
        /// name equals name. The comparison is exact and case-sensitive, and later datacenters are
        /// not read once a match is found. Returns null when nothing matches. Duplicate names
        /// resolve to whichever VM the server lists first.
        /// </summary>
        public VMwareResult GetVMFromName(string name)
        {
            VMwareResult foundVirtualMachine = null;

            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    // Get all datacenters.
                    var rootFolderDatacenterObjects = this.RetrieveFolderContents(ServiceContent.rootFolder, "Datacenter");

                    if (rootFolderDatacenterObjects.Length > 0)
                    {
                        foreach (VimApi.ObjectContent datacenterObject in rootFolderDatacenterObjects)
                        {
                            VimApi.ManagedObjectReference datacenterRef = datacenterObject.obj;

                            if (datacenterRef != null)
                            {
                                // Get all folders per datacenter
                                var vmFolder = this.RetrieveProperty(datacenterRef, "Datacenter", "Folder", "vmFolder");

                                if (vmFolder != null)
                                {
                                    VimApi.ManagedObjectReference vmFolderRef = vmFolder.obj;

                                    if (vmFolderRef != null)
                                    {
                                        // Get sub-folders and VMs.
                                        var vmFolderContents = this.RetrieveFolderContents(vmFolderRef, "VirtualMachine", VMwareHelper.VMProperties);

                                        // Only VirtualMachine objects come back, because the
                                        // property spec filters by that type; subfolders are
                                        // traversed but not returned.
                                        for (int i = 0; i < vmFolderContents.Length; i++)
                                        {
                                            VimApi.ManagedObjectReference virtualMachineRef = vmFolderContents[i].obj;
                                            VimApi.DynamicProperty[] properties = vmFolderContents[i].propSet;

                                            if (properties != null && virtualMachineRef != null)
                                            {
                                                VMwareResult virtualMachineResult = VMwareHelper.ResultFromProperties(virtualMachineRef, properties);

                                                if (virtualMachineResult != null)
                                                {
                                                    if (virtualMachineResult.Name == name)
                                                    {
                                                        foundVirtualMachine = virtualMachineResult;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        // The break above leaves only the VM loop, and this check
                                        // carries the exit out of the datacenter loop as well.
                                        if (foundVirtualMachine != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                finally
                {
                    this.Logout();
                }
            }

            return foundVirtualMachine;
        }

        /// <summary>
        /// Collects every VM that has both a reference and properties, across the VM folder tree of
        /// every datacenter, in the order the server returns them. Returns an empty list when there
        /// are none, never null. Each VM needs summary.config, otherwise ResultFromProperties
        /// throws and the whole call fails after logout.
        /// </summary>
        public List<VMwareResult> GetVMList()
        {
            List<VMwareResult> virtualMachines = new List<VMwareResult>();
            
            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    // Get all datacenters.
                    var rootFolderDatacenterObjects = this.RetrieveFolderContents(ServiceContent.rootFolder, "Datacenter");

                    if (rootFolderDatacenterObjects.Length > 0)
                    {
                        foreach (VimApi.ObjectContent datacenterObject in rootFolderDatacenterObjects)
                        {
                            VimApi.ManagedObjectReference datacenterRef = datacenterObject.obj;

                            if (datacenterRef != null)
                            {
                                // Get all folders per datacenter
                                var vmFolder = this.RetrieveProperty(datacenterRef, "Datacenter", "Folder", "vmFolder");

                                if (vmFolder != null)
                                {
                                    VimApi.ManagedObjectReference vmFolderRef = vmFolder.obj;

                                    if (vmFolderRef != null)
                                    {
                                        // Get sub-folders and VMs.
                                        var vmFolderContents = this.RetrieveFolderContents(vmFolderRef, "VirtualMachine", VMwareHelper.VMProperties);

                                        for (int i = 0; i < vmFolderContents.Length; i++)
                                        {
                                            VimApi.ManagedObjectReference virtualMachineRef = vmFolderContents[i].obj;
                                            VimApi.DynamicProperty[] properties = vmFolderContents[i].propSet;

                                            if (properties != null && virtualMachineRef != null)
                                            {
                                                VMwareResult virtualMachineResult = VMwareHelper.ResultFromProperties(virtualMachineRef, properties);

                                                if (virtualMachineResult != null)
                                                {
                                                    // Entries without obj or propSet are skipped
                                                    // silently rather than added as partial results.
                                                    virtualMachines.Add(virtualMachineResult);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
                finally
                {
                    this.Logout();
                }
            }

            return virtualMachines;
        }

        /// <summary>
        /// Fetches ServiceContent anew on every login because Logout discards it. The credentials
        /// then go to the session manager from that content. The method is public and takes no
        /// lock, so callers outside this class must keep the login, work, logout order themselves.
        /// </summary>
        public void LoginByUsernameAndPassword()
        {
            this.ServiceContent = this.Service.RetrieveServiceContent(new VimApi.ManagedObjectReference { type = SVC_INST_REF.type, Value = SVC_INST_REF.Value });
            this.Service.Login(this.ServiceContent.sessionManager, this.Username, this.Password, null);
        }

        /// <summary>
        /// Sends a logout only while ServiceContent is held, and always clears it afterwards.
        /// Calling it twice, or before any login, makes no server call.
        /// </summary>
        public void Logout()
        {
            if (this.ServiceContent != null)
            {
                this.Service.Logout(this.ServiceContent.sessionManager);
            }

            this.ServiceContent = null;
        }

        /// <summary>
        /// Starts a power-off task and returns its reference as soon as the server accepts it; the
        /// VM may still be running at that point. Pass the reference to UntilTaskComplete to wait.
        /// A null virtualMachine throws before any lock or login.
        /// </summary>
        public VimApi.ManagedObjectReference PowerOffVM(VMwareResult virtualMachine)
        {
            VimApi.ManagedObjectReference virtualMachineRef = new VimApi.ManagedObjectReference { type = "VirtualMachine", Value = virtualMachine.Id };
            VimApi.ManagedObjectReference task = null;

            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    task = this.Service.PowerOffVM_Task(virtualMachineRef);
                }
                finally
                {
                    this.Logout();
                }
            }

            return task;
        }

        /// <summary>
        /// Same pattern as PowerOffVM, with no target host passed in the second argument.
        /// </summary>
        public VimApi.ManagedObjectReference PowerOnVM(VMwareResult virtualMachine)
        {
            VimApi.ManagedObjectReference virtualMachineRef = new VimApi.ManagedObjectReference { type = "VirtualMachine", Value = virtualMachine.Id };
            VimApi.ManagedObjectReference task = null;

            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    task = this.Service.PowerOnVM_Task(virtualMachineRef, null);
                }
                finally
                {
                    this.Logout();
                }
            }

            return task;
        }

        /// <summary>
        /// Asks the guest to reboot and returns without a task reference, so UntilTaskComplete has
        /// nothing to poll.
        /// </summary>
        public void RestartGuest(VMwareResult virtualMachine)
        {
            VimApi.ManagedObjectReference virtualMachineRef = new VimApi.ManagedObjectReference { type = "VirtualMachine", Value = virtualMachine.Id };

            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    this.Service.RebootGuest(virtualMachineRef);
                }
                finally
                {
                    this.Logout();
                }
            }
        }

        /// <summary>
        /// Like RestartGuest, but requests a guest shutdown. Its completion cannot be tracked
        /// through this client.
        /// </summary>
        public void ShutdownGuest(VMwareResult virtualMachine)
        {
            VimApi.ManagedObjectReference virtualMachineRef = new VimApi.ManagedObjectReference { type = "VirtualMachine", Value = virtualMachine.Id };

            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    this.Service.ShutdownGuest(virtualMachineRef);
                }
                finally
                {
                    this.Logout();
                }
            }
        }

        /// <summary>
        /// Launches the remote console for result and reports the outcome instead of throwing. A
        /// failure during ticket acquisition or process start is caught into Error, with Success
        /// set to false. The lock is held for the full four-second wait, so other calls on this
        /// client block during it.
        /// </summary>
        public VMwareCallResult StartVMRC(VMwareResult result)
        {
            VMwareCallResult callResult = new VMwareCallResult();

            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    // Success only means that no exception occurred. Runtime stays null when
                    // VMwareHelper gets an empty clone ticket.
                    callResult.Runtime = VMwareHelper.StartVMRC(this, result);
                    callResult.Success = true;
                }
                catch (Exception ex)
                {
                    callResult.Success = false;
                    callResult.Error = ex;
                }

                // Let some times for the process to run.
                Thread.Sleep(4000);

                // Logout comes after the wait, so the session that issued the clone ticket stays
                // open while the console starts. It is not in a finally block, but the catch above
                // has already absorbed any launch error.
                this.Logout();
            }

            return callResult;
        }

        /// <summary>
        /// Starts a suspend task and returns its reference without waiting. Pair it with
        /// UntilTaskComplete, as with the power methods.
        /// </summary>
        public VimApi.ManagedObjectReference SuspendVM(VMwareResult virtualMachine)
        {
            VimApi.ManagedObjectReference virtualMachineRef = new VimApi.ManagedObjectReference { type = "VirtualMachine", Value = virtualMachine.Id };
            VimApi.ManagedObjectReference task = null;

            lock (this.serviceLock)
            {
                this.LoginByUsernameAndPassword();

                try
                {
                    task = this.Service.SuspendVM_Task(virtualMachineRef);
                }
                finally
                {
                    this.Logout();
                }
            }

            return task;
        }

        /// <summary>
        /// Returns at once. The polling runs on a thread-pool task that holds serviceLock, so other
        /// calls on this client wait until polling ends. The action runs on that background thread,
        /// not the caller's. Any polling exception stays in the discarded Task and never reaches
        /// the caller.
        /// </summary>
        public void UntilTaskComplete(VimApi.ManagedObjectReference task, Action action)
        {
            Task.Run(() =>
            {
                try
                {
                    lock (this.serviceLock)
                    {
                        this.LoginByUsernameAndPassword();

                        try
                        {
                            Stopwatch stopwatch = new Stopwatch();

                            stopwatch.Start();

                            bool taskRunning = true;

                            // The time check comes before each poll, and every poll is followed by
                            // a one-second sleep. A task that stays queued or running therefore
                            // gets about six polls before the loop gives up.
                            do
                            {
                                // Limiting to 6 seconds.
                                if (stopwatch.Elapsed > TimeSpan.FromMilliseconds(6 * 1000))
                                {
                                    break;
                                }

                                // Asks only for info.state of the task object. A null result means
                                // the collector returned nothing for the task, and polling stops.
                                var taskProperty = this.RetrieveNonTraversalProperty(task, "Task", new string[] { "info.state" });

                                if (taskProperty == null)
                                {
                                    break;
                                }

                                // GetCastedProperty returns the enum's default value, not null,
                                // when info.state is missing or has another type. The nullable
                                // here therefore always holds a value.
                                VimApi.TaskInfoState? state = VMwareHelper.GetCastedProperty<VimApi.TaskInfoState>("info.state", taskProperty.propSet);

                                // Any other state, such as success or error, ends the loop.
                                // Example: running on the first poll and success on the second
                                // gives two polls and about two seconds before logout.
                                taskRunning = state == VimApi.TaskInfoState.running || state == VimApi.TaskInfoState.queued;

                                // The sleep also follows the last poll, so finishing always costs
                                // one extra second before logout and the action.
                                Thread.Sleep(1000);
                            }
                            while (taskRunning);
                        }
                        finally
                        {
                            this.Logout();
                        }
                    }
                }
                finally
                {
                    // Runs after logout and outside the lock, whether the task succeeded, failed or
                    // timed out, or the polling itself failed.
                    action.Invoke();
                }
            });
        }

        /// <summary>
        /// Returns every object of childrenType found by walking Folder.childEntity recursively
        /// from objectReference. Each object comes with the properties named in additionalFields.
        /// For datacenters the callers pass no fields and use only obj.
        /// </summary>
        private VimApi.ObjectContent[] RetrieveFolderContents(VimApi.ManagedObjectReference objectReference, string childrenType, string[] additionalFields = null)
        {
            VimApi.PropertySpec pSpec = new VimApi.PropertySpec {
                type = childrenType,
                pathSet = additionalFields
            };

            // The selection spec names its own traversal, which then lists it in selectSet. The
            // collector therefore re-applies the traversal to each child Folder and reaches nested
            // folders at any depth.
            VimApi.SelectionSpec sSpec = new VimApi.SelectionSpec { name = "folder2childEntity" };

            VimApi.TraversalSpec fSpec = new VimApi.TraversalSpec {
                type = "Folder",
                path = "childEntity",
                name = sSpec.name,
                selectSet = new VimApi.SelectionSpec[] { sSpec }
            };

            // skip = true leaves the starting object out of the results. Non-Folder children such
            // as datacenters or VMs are returned when their type matches, but they are not
            // descended into.
            VimApi.ObjectSpec oSpec = new VimApi.ObjectSpec {
                obj = objectReference,
                skip = true,
                selectSet = new VimApi.SelectionSpec[] { fSpec }
            };

            VimApi.PropertyFilterSpec spec = new VimApi.PropertyFilterSpec {
                propSet = new VimApi.PropertySpec[] { pSpec },
                objectSet = new VimApi.ObjectSpec[] { oSpec }
            };

            // Needs an open session, because propertyCollector comes from ServiceContent.
            return this.Service.RetrieveProperties(this.ServiceContent.propertyCollector, new VimApi.PropertyFilterSpec[] { spec });
        }

        /// <summary>
        /// Reads the named properties of objectReference alone, with no traversal. Returns the
        /// first ObjectContent, or null when the result is empty.
        /// </summary>
        private VimApi.ObjectContent RetrieveNonTraversalProperty(VimApi.ManagedObjectReference objectReference, string parentType, string[] childName)
        {
            VimApi.PropertySpec pSpec = new VimApi.PropertySpec
            {
                type = parentType,
                pathSet = childName
            };

            VimApi.ObjectSpec oSpec = new VimApi.ObjectSpec
            {
                obj = objectReference,
            };

            VimApi.PropertyFilterSpec spec = new VimApi.PropertyFilterSpec
            {
                propSet = new VimApi.PropertySpec[] { pSpec },
                objectSet = new VimApi.ObjectSpec[] { oSpec }
            };
            VimApi.ObjectContent[] objContent = this.Service.RetrieveProperties(this.ServiceContent.propertyCollector, new VimApi.PropertyFilterSpec[] { spec });

            if (objContent.Length > 0)
            {
                return objContent[0];
            }

            return null;
        }

        /// <summary>
        /// Follows one property path from objectReference, for example Datacenter.vmFolder. Returns
        /// the first reached object of childType with no properties fetched, and callers use only
        /// its obj reference.
        /// </summary>
        private VimApi.ObjectContent RetrieveProperty(VimApi.ManagedObjectReference objectReference, string parentType, string childType, string childName)
        {
            VimApi.PropertySpec pSpec = new VimApi.PropertySpec
            {
                type = childType
            };

            // With no selectSet the traversal stops after one hop. The start object is not
            // skipped, but in the Datacenter-to-Folder call a datacenter is not a Folder, so only
            // the vmFolder matches.
            VimApi.TraversalSpec fSpec = new VimApi.TraversalSpec {
                type = parentType,
                path = childName
            };

            VimApi.ObjectSpec oSpec = new VimApi.ObjectSpec {
                obj = objectReference,
                selectSet = new VimApi.SelectionSpec[] { fSpec }
            };

            VimApi.PropertyFilterSpec spec = new VimApi.PropertyFilterSpec {
                propSet = new VimApi.PropertySpec[] { pSpec },
                objectSet = new VimApi.ObjectSpec[] { oSpec }
            };
            VimApi.ObjectContent[] objContent = this.Service.RetrieveProperties(this.ServiceContent.propertyCollector, new VimApi.PropertyFilterSpec[] { spec });

            if (objContent.Length > 0)
            {
                return objContent[0];
            }

            return null;
        }
    }
}
