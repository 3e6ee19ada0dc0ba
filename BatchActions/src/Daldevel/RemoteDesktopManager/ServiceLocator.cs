/*
 * Keeps one lazily built object per registry type and hands it out by type. Resolve<T> looks T up
 * in the dictionary and returns the Lazy value cast to T, so the first call for a type builds its
 * registry and later calls get that same instance. Lazy's default mode builds each value once even
 * when threads ask at the same time, and asking for a type that has no key throws
 * KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The program's shared services, made once on first use: the registries of the entry
    /// types, data entry types and group types that the program defines.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Keys must be the exact type callers pass to Resolve, e.g.
        /// ImageRegistry&lt;GroupConnectionType, GroupTypeEntry&gt;; a base or interface type has
        /// no entry. Each sub type selector returns null, so entries are told apart by their main
        /// type alone.
        /// </summary>
        private static readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>
        {
            [typeof(ImageRegistry<ConnectionType, ConnectionResolver>)] = new Lazy<object>(() => new ImageRegistry<ConnectionType, ConnectionResolver>(
                new[]
                {
                    new ConnectionResolver(ConnectionType.Group, ImageResources.GroupFolderSmall, ImageResources.GroupFolderLarge),
                    new ConnectionResolver(ConnectionType.Document, ImageResources.DocumentDefaultSmall, ImageResources.DocumentDefaultLarge),
                    new ConnectionResolver(ConnectionType.Contact, ImageResources.ContactDefaultSmall, ImageResources.ContactDefaultLarge),
                    new ConnectionResolver(ConnectionType.CredentialResolver, ImageResources.CredentialDefaultSmall, ImageResources.CredentialDefaultLarge),
                    new ConnectionResolver(ConnectionType.DataEntry, ImageResources.DataEntryAccountSmall, ImageResources.DataEntryAccountLarge),
                    new ConnectionResolver(ConnectionType.SessionTool, ImageResources.MacroScriptSessionToolSmall, ImageResources.MacroScriptSessionToolLarge),
                    new ConnectionResolver(ConnectionType.VPN, ImageResources.VPNCustomSmall, ImageResources.VPNCustomLarge)
                },
                r => r.ConnectionType,
                r => null)),
            [typeof(ImageRegistry<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>)] = new Lazy<object>(() => new ImageRegistry<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>(
                new[] { new DataEntryConnectionTypeDescriptor(DataEntryConnectionType.Account, ImageResources.DataEntryAccountSmall, ImageResources.DataEntryAccountLarge) },
                d => d.ConnectionType,
                d => null)),
            [typeof(ImageRegistry<GroupConnectionType, GroupTypeEntry>)] = new Lazy<object>(() => new ImageRegistry<GroupConnectionType, GroupTypeEntry>(
                new[] { new GroupTypeEntry(GroupConnectionType.Folder, ImageResources.GroupFolderSmall, ImageResources.GroupFolderLarge) },
                g => g.EntryType,
                g => null))
        };

        /// <summary>
        /// The cast holds because each value is built as the same type as its key.
        /// </summary>
        public static T Resolve<T>()
        {
            return (T)services[typeof(T)].Value;
        }
    }
}
