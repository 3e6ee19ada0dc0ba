/*
 * Describes the kinds of entries the program knows and the small and large images shown for each.
 * ImageProvider holds one pair of images and hands it back whatever sub type is asked for, and
 * ImageEntry adds a type key and an optional sub type, with a Registry helper that builds an
 * ImageRegistry keyed by both. The static registries are set up when each class is first used: the
 * contact and session tool ones hold no entries, while the document and VPN ones are filled from
 * the add-ons that AddOnRegistry lists.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Managers;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum ContactConnectionType
    {
        Person
    }

    public enum CredentialResolverConnectionType
    {
        Default
    }

    public enum DocumentConnectionType
    {
        /// <summary>
        /// AddOn is the value the document registry gives every add-on's entry, with the add-on's
        /// ID as its sub type.
        /// </summary>
        Custom,
        AddOn
    }

    public enum GroupConnectionType
    {
        Folder
    }

    public enum SessionToolConnectionType
    {
        MacroScript
    }

    public enum ApplicationToolConnectionType
    {
        Default
    }

    public enum SyncConnectionType
    {
        Default
    }

    public enum VPNApplication
    {
        Custom,
        AddOn
    }

    public enum DataEntryConnectionType
    {
        Account
    }

    /// <summary>
    /// Lookup by sub type; ImageProvider answers every lookup with its default pair.
    /// </summary>
    public interface IImageLookup
    {
        IImage GetLargeImage(string subType);

        IImage GetSmallImage(string subType);
    }

    public interface IImageProvider : IImageLookup
    {
        /// <summary>
        /// ImageEntry gives one element for a non-null sub type and none for null.
        /// </summary>
        IEnumerable<string> AllowedSubTypes { get; }

        IImage DefaultLargeImage { get; }

        IImage DefaultSmallImage { get; }
    }

    /// <summary>
    /// The images of a kind of entry: one pair, the same for each of its sub types.
    /// </summary>
    public abstract class ImageProvider : IImageProvider
    {
        /// <summary>
        /// The subTypes array is stored as passed; with no sub types the params array is empty,
        /// never null.
        /// </summary>
        protected ImageProvider(IImage smallImage, IImage largeImage, params string[] subTypes)
        {
            this.DefaultSmallImage = smallImage;
            this.DefaultLargeImage = largeImage;
            this.AllowedSubTypes = subTypes;
        }

        public IEnumerable<string> AllowedSubTypes { get; }

        public IImage DefaultLargeImage { get; }

        public IImage DefaultSmallImage { get; }

        /// <summary>
        /// The sub type is ignored, so any value, even null or one not in AllowedSubTypes, gets the
        /// default image.
        /// </summary>
        public IImage GetLargeImage(string subType) => this.DefaultLargeImage;

        public IImage GetSmallImage(string subType) => this.DefaultSmallImage;
    }

    /// <summary>
    /// An entry of an image registry: a type, and a sub type for an add-on's own kind.
    /// </summary>
    public class ImageEntry<TKey> : ImageProvider
    {
        /// <summary>
        /// A null subType gives an empty AllowedSubTypes instead of a list holding null, while
        /// SubType keeps the null; e.g. GroupTypeEntry passes null and ends up with zero allowed
        /// sub types.
        /// </summary>
        public ImageEntry(TKey entryType, string subType, IImage smallImage, IImage largeImage)
            : base(smallImage, largeImage, subType == null ? new string[0] : new[] { subType })
        {
            this.EntryType = entryType;
            this.SubType = subType;
        }

        public TKey EntryType { get; }

        public string SubType { get; }

        /// <summary>
        /// Keys each entry by EntryType and SubType, so add-on entries are told apart by their ID
        /// text while built-in ones carry a null sub type.
        /// </summary>
        internal static ImageRegistry<TKey, ImageEntry<TKey>> Registry(IEnumerable<ImageEntry<TKey>> entries)
        {
            return new ImageRegistry<TKey, ImageEntry<TKey>>(entries, e => e.EntryType, e => e.SubType);
        }
    }

    public class GroupTypeEntry : ImageEntry<GroupConnectionType>
    {
        /// <summary>
        /// Group types have no sub type, so null is passed down.
        /// </summary>
        public GroupTypeEntry(GroupConnectionType entryType, IImage smallImage, IImage largeImage)
            : base(entryType, null, smallImage, largeImage)
        {
        }
    }

    /// <summary>
    /// No sub types are passed, so AllowedSubTypes is empty and both lookups return the given pair.
    /// </summary>
    public class DataEntryConnectionTypeDescriptor : ImageProvider
    {
        public DataEntryConnectionTypeDescriptor(DataEntryConnectionType connectionType, IImage smallImage, IImage largeImage)
            : base(smallImage, largeImage)
        {
            this.ConnectionType = connectionType;
        }

        public DataEntryConnectionType ConnectionType { get; }
    }

    /// <summary>
    /// Does not derive from ImageProvider; it only carries the application, its sub type and
    /// images, which VpnImageRegistry keys by Application and ApplicationSubType.
    /// </summary>
    public class VpnApplicationEntry
    {
        public VpnApplicationEntry(VPNApplication application, string applicationSubType, IImage smallImage, IImage largeImage)
        {
            this.Application = application;
            this.ApplicationSubType = applicationSubType;
            this.SmallImage = smallImage;
            this.LargeImage = largeImage;
        }

        public VPNApplication Application { get; }

        public string ApplicationSubType { get; }

        public IImage LargeImage { get; }

        public IImage SmallImage { get; }
    }

    /// <summary>
    /// The contact kinds that the program defines: none of its own.
    /// </summary>
    public static class ContactImageRegistry
    {
        /// <summary>
        /// Built from an empty array, so the registry starts with no contact entries.
        /// </summary>
        private static readonly ImageRegistry<ContactConnectionType, ImageEntry<ContactConnectionType>> registry = ImageEntry<ContactConnectionType>.Registry(new ImageEntry<ContactConnectionType>[0]);

        public static IEnumerable<ImageEntry<ContactConnectionType>> ObjectsCollection => registry.ObjectsCollection;

        public static ImageEntry<ContactConnectionType> Find(ContactConnectionType type, string subType) => registry.Find(type, subType);
    }

    /// <summary>
    /// The document kinds that the program defines: those of its document add-ons.
    /// </summary>
    public static class DocumentImageRegistry
    {
        /// <summary>
        /// Keeps only BaseSessionAddOn3 add-ons whose category is Documents and keys each as
        /// DocumentConnectionType.AddOn with its AddOnID as text; an add-on in Virtualization, as
        /// the VMRC add-on reports, is left out. AddOnRegistry.AddOns is fetched when this class is
        /// first initialized.
        /// </summary>
        private static readonly ImageRegistry<DocumentConnectionType, ImageEntry<DocumentConnectionType>> registry = ImageEntry<DocumentConnectionType>.Registry(
            AddOnRegistry.AddOns.OfType<BaseSessionAddOn3>().Where(a => a.ConnectionCategory == SessionAddOnConnectionCategory.Documents)
                .Select(a => new ImageEntry<DocumentConnectionType>(DocumentConnectionType.AddOn, a.AddOnID.ToString(), a.SmallImage, a.LargeImage)));

        public static IEnumerable<ImageEntry<DocumentConnectionType>> ObjectsCollection => registry.ObjectsCollection;

        public static ImageEntry<DocumentConnectionType> Find(DocumentConnectionType type, string subType) => registry.Find(type, subType);
    }

    /// <summary>
    /// The session tools that the program defines: none of its own.
    /// </summary>
    public static class SessionToolImageRegistry
    {
        /// <summary>
        /// Built from an empty array, so the registry starts with no session tool entries.
        /// </summary>
        private static readonly ImageRegistry<SessionToolConnectionType, ImageEntry<SessionToolConnectionType>> registry = ImageEntry<SessionToolConnectionType>.Registry(new ImageEntry<SessionToolConnectionType>[0]);

        public static IEnumerable<ImageEntry<SessionToolConnectionType>> ObjectsCollection => registry.ObjectsCollection;

        public static ImageEntry<SessionToolConnectionType> Find(SessionToolConnectionType type, string subType) => registry.Find(type, subType);
    }

    /// <summary>
    /// The VPN applications that the program defines: those of its VPN add-ons.
    /// </summary>
    public static class VpnImageRegistry
    {
        /// <summary>
        /// Every BaseVPNAddOn3 add-on becomes an entry, with no category filter, keyed as
        /// VPNApplication.AddOn plus its AddOnID text; the field is internal, whereas the other
        /// registries keep theirs private behind Find.
        /// </summary>
        internal static readonly ImageRegistry<VPNApplication, VpnApplicationEntry> Registry = new ImageRegistry<VPNApplication, VpnApplicationEntry>(
            AddOnRegistry.AddOns.OfType<BaseVPNAddOn3>().Select(a => new VpnApplicationEntry(VPNApplication.AddOn, a.AddOnID.ToString(), a.SmallImage, a.LargeImage)),
            e => e.Application,
            e => e.ApplicationSubType);

        public static IEnumerable<VpnApplicationEntry> ObjectsCollection => Registry.ObjectsCollection;
    }
}
