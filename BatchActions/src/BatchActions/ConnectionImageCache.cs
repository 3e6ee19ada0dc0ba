/*
 * Maps connection entries to icons, both as image objects and as positions in shared small and
 * large image lists. RebuildImageLists clears and refills private parallel lists and a
 * key-to-position dictionary from the image registries and from custom connection images, then
 * copies them into SmallImageList and LargeImageList. ComputeImageIndex builds an upper-cased key
 * from a connection's type and subtype and resolves it through that dictionary, so positions hold
 * only from one rebuild to the next. The Get*Image methods skip the lists, ask the registries
 * directly and fall back to built-in resources. Site icons and per-extension shell icons are
 * fetched and cached separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using AppKit;
using CoreGraphics;
using Core.Graphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace BatchActions
{
    public static class ConnectionImageCache
    {
        /// <summary>
        /// GetIndexForKey and the add-on lookup return these as the not-found position, the
        /// transformed one when a faded icon was asked for. RebuildImageLists first adds the group,
        /// connected-status and session add-on pairs, each with a faded copy, at positions 0 to 5.
        /// So 4 and 5 hold the add-on icon and its faded copy, but only when all six images were
        /// non-null and their keys were distinct.
        /// </summary>
        private const int AddOnMissingIndex = 4;
        private const int AddOnMissingTransformedIndex = 5;

        public static int CacheSlotOne;
        public static int CacheSlotTwo;
        public static int CacheSlotThree;
        public static int CacheSlotFour;
        public static int CacheSlotFive;
        public static int CacheSlotSix;
        public static int CacheSlotSeven;
        public static int CacheSlotEight;

        /// <summary>
        /// Holds one callback per position, kept aligned with _iconsSmall and _iconsLarge: null for
        /// plain images and TransformationCallbackSmall for faded copies. RebuildImageLists hands
        /// this array to the displayed lists along with the icons.
        /// </summary>
        private static readonly List<Func<IImage, IImage>> _transformationCallbacks = new List<Func<IImage, IImage>>();
        /// <summary>
        /// Maps an upper-cased key to its position in the three parallel lists; only
        /// ClearImageCache empties it.
        /// </summary>
        private static readonly Dictionary<string, int> _imageIndex = new Dictionary<string, int>();
        private static readonly List<IImage> _iconsLarge = new List<IImage>();
        private static readonly List<IImage> _iconsSmall = new List<IImage>();
        /// <summary>
        /// These registries are resolved once, during static initialization, through
        /// ServiceLocator, and the lookups and RebuildImageLists share them.
        /// </summary>
        private static readonly ImageRegistry<ConnectionType, ConnectionResolver> _connectionTypes =
            ServiceLocator.Resolve<ImageRegistry<ConnectionType, ConnectionResolver>>();
        private static readonly ImageRegistry<DataEntryConnectionType, DataEntryConnectionTypeDescriptor> _dataEntryTypeDescriptors =
            ServiceLocator.Resolve<ImageRegistry<DataEntryConnectionType, DataEntryConnectionTypeDescriptor>>();

        /// <summary>
        /// Holds the site icons fetched by LoadRemoteImage, keyed by the rewritten icon URL.
        /// Nothing here clears it, so a fallback stored after a failure stays for the life of the
        /// process.
        /// </summary>
        private static readonly Dictionary<string, IImage> Cache = new Dictionary<string, IImage>();

        private static readonly ImageRegistry<GroupConnectionType, GroupTypeEntry> _groupTypes =
            ServiceLocator.Resolve<ImageRegistry<GroupConnectionType, GroupTypeEntry>>();

        /// <summary>
        /// The same delegate instance is attached to every faded copy: in _transformationCallbacks,
        /// and wherever an image is appended straight to a displayed list.
        /// </summary>
        private static readonly Func<IImage, IImage> TransformationCallbackSmall = (img) =>
        {
            return PlatformImageFactory.TransformImage(img, null, 1f, null);
        };

        /// <summary>
        /// Renders SVG text into a square image, size by size, through
        /// PlatformImageFactory.FromSvg. The work goes through MainThreadDispatcher.Invoke, and the
        /// result is read from the captured local after that call returns, then cast to DImage.
        /// </summary>
        public sealed class SvgConverter : ISvgConverterService
        {
            public DImage Convert(string svgText, string name, int size)
            {
                NSImage svgImage = null;
                MainThreadDispatcher.Invoke(() =>
                {
                    svgImage = PlatformImageFactory.FromSvg(svgText, name, new CGSize(size, size));
                }, false);
                return (DImage)svgImage;
            }
        }

        /// <summary>
        /// Resolves the current data source's three-state setting. Default defers to
        /// AllowCustomImageDefaultValue; otherwise only True allows custom images. Example: an
        /// AllowCustomImage of False gives false whatever the default value is.
        /// </summary>
        public static bool CustomImagesAllowed
        {
            get
            {
                if (DataSourceCache.CurrentDataSource.AllowCustomImage == DefaultBoolean.Default)
                    return DataSourceCache.CurrentDataSource.AllowCustomImageDefaultValue;

                return DataSourceCache.CurrentDataSource.AllowCustomImage == DefaultBoolean.True;
            }
        }

        public static IImage CustomImageFallback => FeedUrls.Default.CustomImageFallback;
        public static IImage UnknownImage => FeedUrls.Default.UnknownImage;
        public static IImage PlaceholderImage => FeedUrls.Default.PlaceholderImage;

        public static IImage GroupLarge { get; private set; }
        public static IImage GroupSmall { get; private set; }


        public static SizedImageList LargeImageList { get; private set; }
        public static SizedImageList ShellLargeImageList { get; private set; }
        public static SizedImageList ShellSmallImageList { get; private set; }
        public static SizedImageList SmallImageList { get; private set; }

        /// <summary>
        /// Takes the group icons from ImageResources and starts the four lists empty. The key
        /// dictionary stays empty until RebuildImageLists or one of the incremental add paths runs,
        /// so lookups before that return the not-found positions.
        /// </summary>
        static ConnectionImageCache()
        {
            GroupSmall = ImageResources.GroupFolderSmall;
            GroupLarge = ImageResources.GroupFolderLarge;

            LargeImageList = new SizedImageList();
            SmallImageList = new SizedImageList();

            ShellLargeImageList = new SizedImageList();
            ShellSmallImageList = new SizedImageList();
        }

        /// <summary>
        /// Gives the list position for an add-on connection's icon and registers the icon on first
        /// use. An empty subtype, or an add-on lacking either image, yields the not-found position:
        /// 5 when a transformed icon is requested, else 4. A subtype that is not a GUID string
        /// makes new Guid throw, and nothing here catches it.
        /// </summary>
        public static int GetAddOnImageIndex(string connectionSubType, bool addoniconNeedTransform)
        {
            if (string.IsNullOrEmpty(connectionSubType))
            {
                if (addoniconNeedTransform)
                    return AddOnMissingTransformedIndex;

                return AddOnMissingIndex;
            }

            // The key joins the add-on connection type, string-table entry 25953 and the subtype.
            // The faded form appends entry 924197, the same suffix that AddImage and
            // GetIndexForKey use.
            var key = ConnectionType.RemoteDesktopManagerAddOn + StringTable.GetString(25953) + connectionSubType;

            if (addoniconNeedTransform)
                key += StringTable.GetString(924197);

            key = key.ToUpper();

            // An add-on registered by an earlier call returns its stored position without touching
            // the add-on registry.
            if (_imageIndex.ContainsKey(key))
                return _imageIndex[key];

            var info = AddOnRegistry.GetAddOnInformation(new Guid(connectionSubType));

            if (info == null || info.ImageLarge == null || info.ImageSmall == null)
            {
                if (addoniconNeedTransform)
                    return AddOnMissingTransformedIndex;

                return AddOnMissingIndex;
            }

            // Transformed requests take copies, so the faded entry shares no image instances with
            // the add-on information object, which the plain request stores directly.
            var bigIcon = addoniconNeedTransform ?
                info.ImageLarge.Copy() :
                info.ImageLarge;

            var smallIcon = addoniconNeedTransform ?
                info.ImageSmall.Copy() :
                info.ImageSmall;

            // AddImage is called without transparency because the key already carries the suffix;
            // it appends one entry and records its position. The two displayed lists are then
            // appended by hand with the matching callback, keeping their positions in step with
            // _imageIndex.
            AddImage(smallIcon, bigIcon, key, false);

            SmallImageList.Images.Add(smallIcon, addoniconNeedTransform ? TransformationCallbackSmall : null);
            LargeImageList.Images.Add(bigIcon, addoniconNeedTransform ? TransformationCallbackSmall : null);

            // The key is surely present, because both images were checked for null above, and that
            // is AddImage's only reason to skip.
            return _imageIndex[key];
        }

        /// <summary>
        /// Each Get*LargeImage and Get*SmallImage method looks up the type and subtype in a
        /// registry and asks the descriptor for that subtype's image. When no descriptor matches,
        /// it returns a built-in resource. None of them touch the indexed lists.
        /// </summary>
        public static IImage GetContactLargeImage(ContactConnectionType connectionType, string connectionSubType)
        {
            var descriptor = ContactImageRegistry.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return ImageResources.ContactDefaultLarge;

            return descriptor.GetLargeImage(connectionSubType);
        }

        public static IImage GetDataEntryLargeImage(DataEntryConnectionType connectionType, string connectionSubType)
        {
            var descriptor = _dataEntryTypeDescriptors.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return ImageResources.DataEntryAccountLarge;

            return descriptor.GetLargeImage(connectionSubType);
        }

        /// <summary>
        /// Groups short-circuit to GroupLarge without a lookup. An add-on type with no descriptor
        /// uses the add-on's own large image, or the add-on-missing resource, and its subtype must
        /// parse as a GUID. Any other miss gives the ribbon-template image for RibbonTemplate and
        /// the dashboard-session image for every other type.
        /// </summary>
        public static IImage GetConnectionLargeImage(ConnectionType connectionType, string connectionSubType)
        {
            if (connectionType == ConnectionType.Group)
                return GroupLarge;

            var descriptor = _connectionTypes.Find(connectionType, connectionSubType);
            if (descriptor == null && connectionType == ConnectionType.RemoteDesktopManagerAddOn)
            {
                var info = AddOnRegistry.GetAddOnInformation(new Guid(connectionSubType));
                if (info != null && info.ImageLarge != null)
                    return info.ImageLarge;
                else
                    return Daldevel.RemoteDesktopManager.Properties.Resources.AddOnMissingLarge;
            }

            if (descriptor == null)
            {
                if (connectionType == ConnectionType.RibbonTemplate)
                    return ImageResources.RibbonTemplateGroupLarge;
                return ImageResources.DashboardSessionLarge;
            }

            return descriptor.GetLargeImage(connectionSubType);
        }

        /// <summary>
        /// When no session-tool descriptor matches, the macro-script tool image stands in as the
        /// default.
        /// </summary>
        public static IImage GetSessionToolLargeImage(SessionToolConnectionType connectionType, string connectionSubType)
        {
            var sessionTool = SessionToolImageRegistry.Find(connectionType, connectionSubType);

            if (sessionTool == null)
                return ImageResources.MacroScriptSessionToolLarge;

            return sessionTool.GetLargeImage(connectionSubType);
        }

        /// <summary>
        /// Always throws, so GetLargeImageForConnection throws for an ApplicationTool connection
        /// that has no named or embedded image.
        /// </summary>
        public static IImage GetApplicationToolLargeImage(ApplicationToolConnectionType connectionType, string connectionSubType)
        {
            throw new PlatformNotSupportedException();
        }

        /// <summary>
        /// A null entry, no types or more than one type all fall back to the Account image with an
        /// empty subtype. With exactly one type, the descriptor's default large image comes back,
        /// not a subtype-specific one, even though the subtype took part in finding the descriptor.
        /// </summary>
        public static IImage GetDataEntryConnectionLargeImage(DataEntryConnection dataEntry)
        {
            if (dataEntry == null || dataEntry.ConnectionTypes.Count == 0)
                return GetDataEntryLargeImage(DataEntryConnectionType.Account, string.Empty);

            if (dataEntry.ConnectionTypes.Count > 1)
                return GetDataEntryLargeImage(DataEntryConnectionType.Account, string.Empty);

            var descriptor = _dataEntryTypeDescriptors.Find(dataEntry.ConnectionTypes[0].DataEntryConnectionType,
                                                         dataEntry.ConnectionTypes[0].SubConnectionType);
            if (descriptor == null)
                return ImageResources.DataEntryAccountLarge;

            return descriptor.DefaultLargeImage;
        }

        public static IImage GetCredentialLargeImage(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            var descriptor = CredentialImageRegistry.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return ImageResources.CredentialDefaultLarge;

            return descriptor.GetLargeImage(connectionSubType);
        }

        public static IImage GetDocumentLargeImage(DocumentConnectionType connectionType, string connectionSubType)
        {
            var descriptor = DocumentImageRegistry.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return ImageResources.DocumentDefaultLarge;

            return descriptor.GetLargeImage(connectionSubType);
        }

        /// <summary>
        /// The fallback comes from Properties.Resources, unlike GroupLarge, which the constructor
        /// takes from ImageResources.
        /// </summary>
        public static IImage GetGroupLargeImage(GroupConnectionType connectionType, string connectionSubType)
        {
            var descriptor = _groupTypes.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return Daldevel.RemoteDesktopManager.Properties.Resources.GroupLarge;

            return descriptor.GetLargeImage(connectionSubType);
        }

        /// <summary>
        /// VPN applications are found through HostServices.VpnApplications rather than a registry
        /// held here. The matching application exposes its images directly instead of by subtype.
        /// </summary>
        public static IImage GetVpnLargeImage(VPNApplication connectionType, string connectionSubType)
        {
            var application = HostServices.VpnApplications.Find(connectionType, connectionSubType);

            if (application == null)
                return ImageResources.VPNCustomLarge;

            return application.LargeImage;
        }

        public static IImage GetVpnSmallImage(VPNApplication connectionType, string connectionSubType)
        {
            var application = HostServices.VpnApplications.Find(connectionType, connectionSubType);

            if (application == null)
                return ImageResources.VPNCustomSmall;

            return application.SmallImage;
        }

        public static IImage GetContactSmallImage(ContactConnectionType connectionType, string connectionSubType)
        {
            var descriptor = ContactImageRegistry.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return ImageResources.ContactDefaultSmall;

            return descriptor.GetSmallImage(connectionSubType);
        }

        public static IImage GetDocumentSmallImage(DocumentConnectionType connectionType, string connectionSubType)
        {
            var descriptor = DocumentImageRegistry.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return ImageResources.DocumentDefaultSmall;

            return descriptor.GetSmallImage(connectionSubType);
        }

        public static IImage GetGroupSmallImage(GroupConnectionType connectionType, string connectionSubType)
        {
            var descriptor = _groupTypes.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return Daldevel.RemoteDesktopManager.Properties.Resources.GroupSmall;

            return descriptor.GetSmallImage(connectionSubType);
        }
        public static IImage GetDataEntrySmallImage(DataEntryConnectionType connectionType, string connectionSubType)
        {
            var descriptor = _dataEntryTypeDescriptors.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return ImageResources.DataEntryAccountSmall;

            return descriptor.GetSmallImage(connectionSubType);
        }
        /// <summary>
        /// Makes the same choice as GetDataEntryConnectionLargeImage. The difference is that a
        /// single type with no descriptor falls back to the DataEntrySmall resource rather than the
        /// Account image.
        /// </summary>
        public static IImage GetDataEntryConnectionSmallImage(DataEntryConnection dataEntry)
        {
            if (dataEntry == null || dataEntry.ConnectionTypes.Count == 0)
                return GetDataEntrySmallImage(DataEntryConnectionType.Account, string.Empty);

            if (dataEntry.ConnectionTypes.Count > 1)
                return GetDataEntrySmallImage(DataEntryConnectionType.Account, string.Empty);

            var descriptor = _dataEntryTypeDescriptors.Find(dataEntry.ConnectionTypes[0].DataEntryConnectionType,
                                                         dataEntry.ConnectionTypes[0].SubConnectionType);
            if (descriptor == null)
                return Daldevel.RemoteDesktopManager.Properties.Resources.DataEntrySmall;

            return descriptor.DefaultSmallImage;
        }
        /// <summary>
        /// Mirrors GetConnectionLargeImage with the small resources, including the GUID parse for
        /// add-ons that have no descriptor.
        /// </summary>
        public static IImage GetConnectionSmallImage(ConnectionType connectionType, string connectionSubType)
        {
            if (connectionType == ConnectionType.Group)
                return GroupSmall;

            var descriptor = _connectionTypes.Find(connectionType, connectionSubType);

            if (descriptor == null && connectionType == ConnectionType.RemoteDesktopManagerAddOn)
            {

                var info = AddOnRegistry.GetAddOnInformation(new Guid(connectionSubType));
                if (info != null && info.ImageSmall != null)
                    return info.ImageSmall;
                else
                    return Daldevel.RemoteDesktopManager.Properties.Resources.AddOnMissingSmall;
            }

            if (descriptor == null)
            {
                if (connectionType == ConnectionType.RibbonTemplate)
                    return ImageResources.RibbonTemplateGroupSmall;
                return ImageResources.DashboardSessionSmall;
            }

            return descriptor.GetSmallImage(connectionSubType);
        }
        public static IImage GetSessionToolSmallImage(SessionToolConnectionType connectionType, string connectionSubType)
        {
            var tool = SessionToolImageRegistry.Find(connectionType, connectionSubType);
            if (tool == null)
                return ImageResources.MacroScriptSessionToolSmall;

            return tool.GetSmallImage(connectionSubType);
        }
        /// <summary>
        /// Always throws, so GetSmallImageForConnection throws for an ApplicationTool connection
        /// without a named or embedded image.
        /// </summary>
        public static IImage GetApplicationToolSmallImage(ApplicationToolConnectionType connectionType, string connectionSubType)
        {
            throw new PlatformNotSupportedException();
        }
        public static IImage GetCredentialSmallImage(CredentialResolverConnectionType connectionType, string connectionSubType)
        {
            var descriptor = CredentialImageRegistry.Find(connectionType, connectionSubType);
            if (descriptor == null)
                return ImageResources.CredentialDefaultSmall;

            return descriptor.GetSmallImage(connectionSubType);
        }

        /// <summary>
        /// Fetches a site icon for the host in url, always at a fixed path, and caches the result
        /// per resulting URL. Successes and failures are both cached, so each URL is fetched at most
        /// once per process. timeout is the request timeout in milliseconds.
        /// </summary>
        public static IImage LoadRemoteImage(string url, IImage fallbackIcon, int timeout = 2000)
        {
            // Stays empty until the icon URL is built, which tells the catch block whether there
            // is a key to store the fallback under.
            string iconUrl = string.Empty;
            // A url equal to this string-table entry returns fallbackIcon at once, with no request
            // and nothing cached.
            if (url == StringTable.GetString(924216))
            {
                return fallbackIcon;
            }
            try
            {
                // A value that is not an absolute URI throws here and falls to the catch, which
                // returns fallbackIcon without caching, because iconUrl is still empty.
                if (string.IsNullOrEmpty(new Uri(url).ToString()))
                    return null;

                // Only the path is replaced, so the scheme, host, port, query and fragment of url
                // carry into iconUrl and the cache key. Example: two page URLs on one host and
                // port, with no query, map to one entry and cause only one request.
                var uri = new UriBuilder(url) { Path = StringTable.GetString(924239) }.Uri;

                iconUrl = uri.ToString();

                IImage icon;
                if (Cache.TryGetValue(iconUrl, out icon))
                    return icon;

                // The timeout is set on the request. A timeout, an HTTP error status or a failed
                // connection surfaces as an exception from GetResponse and lands in the catch with
                // iconUrl already set.
                var client = WebRequest.Create(iconUrl);
                client.Timeout = timeout;
                using (var stream = client.GetResponse().GetResponseStream())
                {
                    if (stream == null)
                    {
                        Cache.Add(iconUrl, fallbackIcon);
                        return fallbackIcon;
                    }

                    // Bytes that cannot be read as an image throw into the catch, which stores
                    // fallbackIcon under this iconUrl.
                    icon = StreamImageReader.FromStream(stream);

                    Cache.Add(iconUrl, icon);
                    return icon;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex, false);

                if (!string.IsNullOrEmpty(iconUrl))
                    Cache.Add(iconUrl, fallbackIcon);

                return fallbackIcon;
            }
        }

        /// <summary>
        /// Gets a type icon from AppKit's shared workspace. With an extension, or when
        /// isDoNotUseCache is set, it uses an empty file in the temporary directory, named from
        /// string-table entry 924262 plus the extension. Otherwise it returns the temporary
        /// directory's own icon. Any failure is logged and gives null.
        /// </summary>
        public static IImage GetShellFileIcon(string extension, bool size16, bool isDoNotUseCache = false)
        {
            try
            {
                string filepath;
                if (isDoNotUseCache || !string.IsNullOrEmpty(extension))
                {
                    filepath = Path.Combine(AppDirectories.TemporaryDirectory, StringTable.GetString(924262) + extension);
                    // The file is created only when absent, so repeated calls for one extension
                    // reuse the same empty file.
                    if (!File.Exists(filepath))
                    {
                        File.WriteAllText(filepath, string.Empty);
                    }

                }
                else
                {
                    filepath = AppDirectories.TemporaryDirectory;
                }

                return NativeImageConverter.ToImage(NSWorkspace.SharedWorkspace.IconForFile(filepath));
            }
            catch (Exception exception)
            {
                ErrorLogger.Log(exception);
                return null;
            }
        }

        /// <summary>
        /// Returns the resized image for a supported file. Returns null when the path is empty,
        /// does not exist after resolution, or has any other extension.
        /// </summary>
        public static IImage LoadImageFromFile(string input, int size)
        {
            var result = LoadImageFileInternal(input, size);

            if (result != null)
                return result;

            return null;
        }

        /// <summary>
        /// Looks up the connection by name in the cached data source and returns its small image.
        /// When no connection has that name, UnknownImage comes back; a found connection whose
        /// small image resolves to null returns null instead.
        /// </summary>
        public static IImage GetConnectionImageByName(string connectionName)
        {
            var connection = DataSourceCache.FindConnectionByName(connectionName);
            if (connection != null)
                return GetSmallImageForConnection(connection);

            return UnknownImage;
        }

        /// <summary>
        /// Returns a position in the small/large lists, or -1 for a null connection. A custom image
        /// is tried first unless custom images are disabled. It is accepted unless the lookup
        /// returned one of the two add-on-missing positions. Otherwise the position comes from the
        /// connection's type and subtype.
        /// </summary>
        public static int ComputeImageIndex(Connection connection, bool needTransparency = false)
        {
            // Null gives -1, which GetSmallImageByIndex and GetLargeImageByIndex turn into null.
            if (connection == null)
                return -1;

            if (!ApplicationOptions.UpdaterPreferences.DisableCustomImages)
            {
                if (connection.HasImage || !string.IsNullOrEmpty(connection.ImageName))
                {
                    // Custom images are keyed by ImageMD5. The faded variant is requested only for
                    // a named image that is not embedded, because custom images get faded copies
                    // only when named. Example: an embedded image with needTransparency true looks
                    // up the plain MD5 key.
                    var index = GetIndexForKey(connection.ImageMD5, !connection.HasImage && needTransparency);

                    if (index != AddOnMissingIndex && index != AddOnMissingTransformedIndex)
                        return index;
                }
            }

            // Each connection kind reads its type and subtype from its own details object. That
            // object must be non-null for the matching kind, or the member access throws.
            switch (connection.ConnectionType)
            {
                case ConnectionType.Group:
                    return ComputeImageIndex(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType, needTransparency);

                case ConnectionType.Sync:
                    return ComputeImageIndex(connection.Sync.SyncType, connection.Sync.ConnectionSubType, needTransparency);

                case ConnectionType.Document:
                    return ComputeImageIndex(connection.Document.DocumentType, connection.Document.ConnectionSubType, needTransparency);

                case ConnectionType.Contact:
                    return ComputeImageIndex(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType, needTransparency);

                case ConnectionType.SessionTool:
                    return ComputeImageIndex(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType, needTransparency);

                case ConnectionType.ApplicationTool:
                    return ComputeImageIndex(connection.Tools.ApplicationToolConnectionType, connection.Tools.ConnectionSubType, needTransparency);

                case ConnectionType.DataEntry:
                    return ComputeImageIndex(connection.DataEntry, needTransparency);

                case ConnectionType.CredentialResolver:
                    return ComputeImageIndex(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType, needTransparency);

                case ConnectionType.VPN:
                    return ComputeImageIndex(connection.VPN.Application, connection.VPN.ApplicationSubType, needTransparency);

                // Add-ons go through GetAddOnImageIndex, which can register the icon on first use
                // rather than only look it up.
                case ConnectionType.RemoteDesktopManagerAddOn:
                    return GetAddOnImageIndex(connection.ConnectionSubType, needTransparency);

                default:
                    return ComputeImageIndex(connection.ConnectionType, connection.ConnectionSubType, needTransparency);
            }
        }

        /// <summary>
        /// The key is the session-tool prefix plus the type name, then entry 25953 and the subtype
        /// when there is one. Unlike most of the overloads below, a miss is not retried with a base
        /// key, so it returns the not-found position directly.
        /// </summary>
        public static int ComputeImageIndex(SessionToolConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924271) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;
            return GetIndexForKey(key, needTransparency);
        }

        /// <summary>
        /// Uses the same key shape with the application-tool prefix and, likewise, no retry on a
        /// miss.
        /// </summary>
        public static int ComputeImageIndex(ApplicationToolConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924296) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;
            return GetIndexForKey(key, needTransparency);
        }

        /// <summary>
        /// VPN keys follow the shape RebuildImageLists gives VpnImageRegistry items. A miss,
        /// including a known application with an unregistered subtype, retries with the plain VPN
        /// connection-type name, the same form of key the connection-type loop builds.
        /// </summary>
        public static int ComputeImageIndex(VPNApplication connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924329) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;

            var index = GetIndexForKey(key, needTransparency);
            if (index == AddOnMissingIndex || index == AddOnMissingTransformedIndex)
                return GetIndexForKey(ConnectionType.VPN.ToString(), needTransparency);

            return index;
        }

        /// <summary>
        /// A miss retries with the CredentialResolver connection-type name. The document, contact,
        /// sync, group and data-entry overloads below follow the same pattern, each with its own
        /// prefix and base type.
        /// </summary>
        public static int ComputeImageIndex(CredentialResolverConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924338) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;

            var index = GetIndexForKey(key, needTransparency);
            if (index == AddOnMissingIndex || index == AddOnMissingTransformedIndex)
                return GetIndexForKey(ConnectionType.CredentialResolver.ToString(), needTransparency);

            return index;
        }

        public static int ComputeImageIndex(DocumentConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924377) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;

            var index = GetIndexForKey(key, needTransparency);
            if (index == AddOnMissingIndex || index == AddOnMissingTransformedIndex)
                return GetIndexForKey(ConnectionType.Document.ToString(), needTransparency);

            return index;
        }

        public static int ComputeImageIndex(ContactConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924386) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;

            var index = GetIndexForKey(key, needTransparency);
            if (index == AddOnMissingIndex || index == AddOnMissingTransformedIndex)
                return GetIndexForKey(ConnectionType.Contact.ToString(), needTransparency);

            return index;
        }

        /// <summary>
        /// No loop in RebuildImageLists builds keys from string entry 924403, so after a rebuild
        /// the retry with the plain Sync name is what usually decides.
        /// </summary>
        public static int ComputeImageIndex(SyncConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924403) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;

            var index = GetIndexForKey(key, needTransparency);
            if (index == AddOnMissingIndex || index == AddOnMissingTransformedIndex)
                return GetIndexForKey(ConnectionType.Sync.ToString(), needTransparency);

            return index;
        }

        public static int ComputeImageIndex(GroupConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924414) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;

            var index = GetIndexForKey(key, needTransparency);
            if (index == AddOnMissingIndex || index == AddOnMissingTransformedIndex)
                return GetIndexForKey(ConnectionType.Group.ToString(), needTransparency);

            return index;
        }

        /// <summary>
        /// Makes the same choice as GetDataEntryConnectionLargeImage: null, no types or several
        /// types use the Account key without a subtype, and one type uses its own type and optional
        /// subtype. Any miss retries with the plain DataEntry connection-type name.
        /// </summary>
        public static int ComputeImageIndex(DataEntryConnection dataEntry, bool needTransparency)
        {
            string key;

            if (dataEntry == null || dataEntry.ConnectionTypes.Count == 0)
                key = StringTable.GetString(924427) + DataEntryConnectionType.Account;
            else
            {
                if (dataEntry.ConnectionTypes.Count > 1)
                    key = StringTable.GetString(924427) + DataEntryConnectionType.Account;
                else
                {
                    var type = dataEntry.ConnectionTypes[0].DataEntryConnectionType;
                    var subType = dataEntry.ConnectionTypes[0].SubConnectionType;

                    key = StringTable.GetString(924427) + type;
                    if (!string.IsNullOrEmpty(subType))
                        key += StringTable.GetString(25953) + subType;
                }
            }

            var index = GetIndexForKey(key, needTransparency);
            if (index == AddOnMissingIndex || index == AddOnMissingTransformedIndex)
                return GetIndexForKey(ConnectionType.DataEntry.ToString(), needTransparency);

            return index;
        }

        public static int ComputeImageIndex(DataEntryConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = StringTable.GetString(924427) + connectionType;
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;

            var index = GetIndexForKey(key, needTransparency);
            if (index == AddOnMissingIndex || index == AddOnMissingTransformedIndex)
                return GetIndexForKey(ConnectionType.DataEntry.ToString(), needTransparency);

            return index;
        }

        /// <summary>
        /// Plain connection types use the bare enum name with no prefix, matching the names
        /// RebuildImageLists registers from the connection-type registry.
        /// </summary>
        public static int ComputeImageIndex(ConnectionType connectionType, string connectionSubType, bool needTransparency)
        {
            var key = connectionType.ToString();
            if (!string.IsNullOrEmpty(connectionSubType))
                key += StringTable.GetString(25953) + connectionSubType;
            return GetIndexForKey(key, needTransparency);
        }

        /// <summary>
        /// Tries a named image that loads first, then the type-based image when there are no
        /// embedded bytes, then the embedded bytes. An embedded image wider or taller than 32 is
        /// decoded again from a fresh stream and passed to Resize with 32 by 32. Example: 48 by 24
        /// is resized; 32 by 16 is returned as decoded.
        /// </summary>
        public static IImage GetLargeImageForConnection(Connection connection)
        {
            if (connection == null)
                return null;

            if (!string.IsNullOrEmpty(connection.ImageName))
            {
                var namedImage = NamedImageLoader.LoadLarge(connection.ImageName);
                if (namedImage != null)
                    return namedImage;
            }

            if (connection.Image == null || connection.Image.Length == 0)
            {
                switch (connection.ConnectionType)
                {
                    case ConnectionType.CredentialResolver:
                        return GetCredentialLargeImage(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);

                    case ConnectionType.VPN:
                        return GetVpnLargeImage(connection.VPN.Application, connection.VPN.ApplicationSubType);

                    case ConnectionType.Contact:
                        return GetContactLargeImage(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);

                    case ConnectionType.Document:
                        return GetDocumentLargeImage(connection.Document.DocumentType, connection.Document.ConnectionSubType);

                    case ConnectionType.SessionTool:
                        return GetSessionToolLargeImage(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);

                    case ConnectionType.Group:
                        return GetGroupLargeImage(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);

                    case ConnectionType.DataEntry:
                        return GetDataEntryConnectionLargeImage(connection.DataEntry);

                    case ConnectionType.ApplicationTool:
                        return GetApplicationToolLargeImage(connection.Tools.ApplicationToolConnectionType, connection.ConnectionSubType);

                    default:
                        return GetConnectionLargeImage(connection.ConnectionType, connection.ConnectionSubType);
                }
            }

            var imageService = HostServices.ImageService;
            var image = imageService.FromStream(new MemoryStream(connection.Image));
            if (image.Width > 32 || image.Height > 32)
                return imageService.Resize(imageService.FromStream(new MemoryStream(connection.Image)), 32, 32);

            return image;
        }

        /// <summary>
        /// Reads the private list, which matches LargeImageList only between rebuilds. A -1 from
        /// ComputeImageIndex, or any position past the end, gives null.
        /// </summary>
        public static IImage GetLargeImageByIndex(int index)
        {
            if (index < 0 || _iconsLarge.Count <= index)
                return null;

            return _iconsLarge[index];
        }

        /// <summary>
        /// Both shell index methods share one position, because GetShellImageIndex appends to the
        /// small and large shell lists together.
        /// </summary>
        public static int GetShellLargeImageIndex(string fileName)
        {
            return GetShellImageIndex(fileName);
        }

        public static int GetShellSmallImageIndex(string fileName)
        {
            return GetShellImageIndex(fileName);
        }

        public static IImage GetSmallImageByIndex(int index)
        {
            if (index < 0 || _iconsSmall.Count <= index)
                return null;

            return _iconsSmall[index];
        }

        /// <summary>
        /// Uses the same order as the large version, but any embedded image that is not exactly 16
        /// by 16 goes to Resize. So an 8 by 8 image is resized as well as a 32 by 32 one.
        /// </summary>
        public static IImage GetSmallImageForConnection(Connection connection)
        {
            if (connection == null)
                return null;

            if (!string.IsNullOrEmpty(connection.ImageName))
            {
                var namedImage = NamedImageLoader.LoadSmall(connection.ImageName);
                if (namedImage != null)
                    return namedImage;
            }

            if (connection.Image == null || connection.Image.Length == 0)
            {
                switch (connection.ConnectionType)
                {
                    case ConnectionType.Contact:
                        return GetContactSmallImage(connection.MetaInformation.ContactType, connection.MetaInformation.ConnectionSubType);

                    case ConnectionType.CredentialResolver:
                        return GetCredentialSmallImage(connection.Credentials.CredentialType, connection.Credentials.ConnectionSubType);

                    case ConnectionType.VPN:
                        return GetVpnSmallImage(connection.VPN.Application, connection.VPN.ApplicationSubType);

                    case ConnectionType.Document:
                        return GetDocumentSmallImage(connection.Document.DocumentType, connection.Document.ConnectionSubType);

                    case ConnectionType.Group:
                        return GetGroupSmallImage(connection.GroupDetails.GroupType, connection.GroupDetails.ConnectionSubType);

                    case ConnectionType.SessionTool:
                        return GetSessionToolSmallImage(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);

                    case ConnectionType.DataEntry:
                        return GetDataEntryConnectionSmallImage(connection.DataEntry);

                    case ConnectionType.ApplicationTool:
                        return GetApplicationToolSmallImage(connection.Tools.ApplicationToolConnectionType, connection.ConnectionSubType);

                    default:
                        return GetConnectionSmallImage(connection.ConnectionType, connection.ConnectionSubType);
                }
            }

            var imageService = HostServices.ImageService;
            var image = imageService.FromStream(new MemoryStream(connection.Image));
            if (image.Width != 16 || image.Height != 16)
                return imageService.Resize(imageService.FromStream(new MemoryStream(connection.Image)), 16, 16);

            return image;
        }

        /// <summary>
        /// Finds the image by name, then its position. A null collection, an empty name or an
        /// unknown name gives -1.
        /// </summary>
        public static int FindImageIndex(ImageCollection images, string imageName)
        {
            if (images == null || string.IsNullOrEmpty(imageName))
                return -1;

            var image = images[imageName];
            if (image == null)
                return -1;

            return images.IndexOf(image);
        }

        /// <summary>
        /// Uses == on interface-typed values, which compares references, so an equal-looking copy
        /// does not match. Returns true as soon as any lookup returns this exact instance for key.
        /// </summary>
        public static bool ContainsLargeImage(IImage image, string key, IImageLookup[] collectionConnectionImages)
        {
            if (collectionConnectionImages == null || image == null)
                return false;

            foreach (var item in collectionConnectionImages)
            {
                if (item.GetLargeImage(key) == image)
                    return true;
            }

            return false;
        }

        public static bool ContainsSmallImage(IImage image, string key, ConnectionResolver[] collectionConnectionImages)
        {
            if (collectionConnectionImages == null || image == null)
                return false;

            foreach (var item in collectionConnectionImages)
            {
                if (item.GetSmallImage(key) == image)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The order of additions decides positions. The four fixed pairs come first, then each
        /// registry in the order shown, then custom images, and each transparent add puts the plain
        /// and faded entries next to each other. A duplicate key keeps its first position. The
        /// displayed lists are cleared at the start and refilled only at the end, with one AddRange
        /// each.
        /// </summary>
        public static void RebuildImageLists(Connection[] connections)
        {
            ClearImageCache();

            // These pairs go first, so their positions do not depend on what the registries
            // contain.
            AddImage(GroupSmall, GroupLarge, StringTable.GetString(924448), true);
            AddImage(ImageResources.StatusConnectedSmall, ImageResources.StatusConnectedLarge, StringTable.GetString(924461), true);
            AddImage(ImageResources.SessionAddOnSmall, ImageResources.SessionAddOnLarge, StringTable.GetString(924478), true);
            AddImage(ImageResources.GroupRootSmall, ImageResources.GroupRootLarge, StringTable.GetString(924497), true);

            // Each registry item adds its default pair under the base key, found by passing a null
            // subtype. It then adds one pair per allowed subtype, keyed by the base key plus entry
            // 25953 and the subtype.
            foreach (var item in _connectionTypes.ObjectsCollection)
            {
                var name = item.ConnectionType.ToString();
                AddImage(item.GetSmallImage(null), item.GetLargeImage(null), name, true);
                AddSubTypeImages(name, item, item.AllowedSubTypes);
            }

            foreach (var item in SessionToolImageRegistry.ObjectsCollection)
            {
                var name = StringTable.GetString(924271) + item.EntryType;
                AddImage(item.GetSmallImage(null), item.GetLargeImage(null), name, true);
                AddSubTypeImages(name, item, item.AllowedSubTypes);
            }

            foreach (var item in CredentialImageRegistry.ObjectsCollection)
            {
                var name = StringTable.GetString(924338) + item.EntryType;
                AddImage(item.GetSmallImage(null), item.GetLargeImage(null), name, true);
                AddSubTypeImages(name, item, item.AllowedSubTypes);
            }

            // VPN items carry their own subtype and have no AllowedSubTypes loop, so each item
            // adds one pair under a key that already includes its subtype.
            foreach (var item in VpnImageRegistry.ObjectsCollection)
            {
                var name = StringTable.GetString(924329) + item.Application;
                if (!string.IsNullOrEmpty(item.ApplicationSubType))
                    name += StringTable.GetString(25953) + item.ApplicationSubType;
                AddImage(item.SmallImage, item.LargeImage, name, true);
            }

            foreach (var item in _dataEntryTypeDescriptors.ObjectsCollection)
            {
                var name = StringTable.GetString(924427) + item.ConnectionType;
                AddImage(item.GetSmallImage(null), item.GetLargeImage(null), name, true);
                AddSubTypeImages(name, item, item.AllowedSubTypes);
            }

            foreach (var item in _groupTypes.ObjectsCollection)
            {
                var name = StringTable.GetString(924414) + item.EntryType;
                AddImage(item.GetSmallImage(null), item.GetLargeImage(null), name, true);
                AddSubTypeImages(name, item, item.AllowedSubTypes);
            }

            foreach (var item in DocumentImageRegistry.ObjectsCollection)
            {
                var name = StringTable.GetString(924377) + item.EntryType;
                AddImage(item.GetSmallImage(null), item.GetLargeImage(null), name, true);
                AddSubTypeImages(name, item, item.AllowedSubTypes);
            }

            foreach (var item in ContactImageRegistry.ObjectsCollection)
            {
                var name = StringTable.GetString(924386) + item.EntryType;
                AddImage(item.GetSmallImage(null), item.GetLargeImage(null), name, true);
                AddSubTypeImages(name, item, item.AllowedSubTypes);
            }

            if (connections != null)
            {
                // Flattens one level: each top-level connection and its direct Children. Deeper
                // descendants are not visited here.
                var allConnections = new List<Connection>();

                foreach (var connection in connections)
                {
                    allConnections.Add(connection);
                    foreach (var child in connection.Children)
                    {
                        allConnections.Add(child);
                    }
                }

                foreach (var connection in allConnections)
                {
                    // The option is read once per connection; when it is set, the loop ends and no
                    // further custom images are added.
                    if (ApplicationOptions.UpdaterPreferences.DisableCustomImages)
                        break;

                    if (connection.HasImage || !string.IsNullOrEmpty(connection.ImageName))
                    {
                        // Embedded bytes are checked before the name here. The decoded image
                        // serves as both small and large under the connection's ImageMD5 and gets
                        // no faded copy, while named images do get one.
                        if (connection.HasImage)
                        {
                            using (var stream = new MemoryStream(connection.Image))
                            {
                                var image = HostServices.ImageService.FromStream(stream);
                                AddImage(image, image, connection.ImageMD5, false);
                            }
                        }
                        else if (!string.IsNullOrEmpty(connection.ImageName))
                        {
                            var smallImage = NamedImageLoader.LoadSmall(connection.ImageName);
                            var largeImage = NamedImageLoader.LoadLarge(connection.ImageName);
                            AddImage(smallImage, largeImage, connection.ImageMD5, true);
                        }
                    }
                }
            }

            // The callbacks array has the same length and order as the icon lists, so each image
            // is paired with its own callback.
            var transformationCallbacks = _transformationCallbacks.ToArray();

            SmallImageList.Images.AddRange(_iconsSmall.ToArray(), transformationCallbacks);
            LargeImageList.Images.AddRange(_iconsLarge.ToArray(), transformationCallbacks);
        }

        /// <summary>
        /// Adds custom images to an existing set without clearing it, appending straight to the
        /// displayed lists through AddImageToLists so existing positions stay valid. It flattens
        /// connections one level, like RebuildImageLists, and uses the same MD5 keys; images
        /// already registered are skipped.
        /// </summary>
        public static void CacheCustomImages(Connection[] connections)
        {
            if (connections != null)
            {
                var allConnections = new List<Connection>();

                foreach (var connection in connections)
                {
                    allConnections.Add(connection);
                    foreach (var child in connection.Children)
                    {
                        allConnections.Add(child);
                    }
                }

                foreach (var connection in allConnections)
                {
                    // Returning here has the same effect as the break in RebuildImageLists, since
                    // nothing follows the loop.
                    if (ApplicationOptions.UpdaterPreferences.DisableCustomImages)
                        return;

                    if (connection.HasImage || !string.IsNullOrEmpty(connection.ImageName))
                    {
                        if (connection.HasImage)
                        {
                            var img = HostServices.ImageService.FromStream(new MemoryStream(connection.Image));
                            AddImageToLists(img, img, connection.ImageMD5, false);

                            continue;
                        }

                        if (!string.IsNullOrEmpty(connection.ImageName))
                        {
                            var smallImage = NamedImageLoader.LoadSmall(connection.ImageName);
                            var largeImage = NamedImageLoader.LoadLarge(connection.ImageName);
                            AddImageToLists(smallImage, largeImage, connection.ImageMD5, true);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registers a small/large pair under an upper-cased key and appends it at the same
        /// position in _iconsSmall, _iconsLarge and _transformationCallbacks. Those three lists
        /// must stay the same length, because one index addresses all of them. The pair is skipped
        /// entirely if either image is null, so nothing is half-added. A duplicate key keeps the
        /// first pair and does not add another.
        /// </summary>
        private static void AddImage(IImage smallIcon, IImage bigIcon, string key, bool addTransparency = false)
        {
            if (smallIcon == null || bigIcon == null)
                return;

            // GetIndexForKey upper-cases its keys too, so a type or subtype that differs only in
            // letter case maps to the same entry.
            key = key.ToUpper();

            if (!_imageIndex.ContainsKey(key))
            {
                _iconsSmall.Add(smallIcon);
                _iconsLarge.Add(bigIcon);
                _transformationCallbacks.Add(null);
                // The new entry's position is the list length minus one. With an empty cache, the
                // first pair gets 0 and, with transparency, its faded copy gets 1.
                _imageIndex.Add(key, _iconsSmall.Count - 1);
            }

            // The faded copy is still added when the plain key already existed, as long as the
            // faded key is new.
            if (addTransparency)
            {
                key += StringTable.GetString(924197);
                if (!_imageIndex.ContainsKey(key))
                {
                    // Copies give the faded entry its own instances, so the callback attached to
                    // it is not tied to the plain entry's images.
                    var fadedSmallIcon = smallIcon.Copy();
                    var fadedBigIcon = bigIcon.Copy();
                    _iconsSmall.Add(fadedSmallIcon);
                    _iconsLarge.Add(fadedBigIcon);
                    _transformationCallbacks.Add(TransformationCallbackSmall);
                    _imageIndex.Add(key, _iconsSmall.Count - 1);
                }
            }
        }

        /// <summary>
        /// Same bookkeeping as AddImage, but it also appends straight to SmallImageList and
        /// LargeImageList. This keeps their positions aligned with _imageIndex without a full
        /// rebuild. An existing key returns before anything is added, including the faded variant,
        /// and like AddImage a pair with a null image is skipped.
        /// </summary>
        private static void AddImageToLists(IImage smallIcon, IImage bigIcon, string key, bool addTransparency = false)
        {
            if (smallIcon == null || bigIcon == null)
                return;

            key = key.ToUpper();
            if (_imageIndex.ContainsKey(key))
                return;

            _iconsSmall.Add(smallIcon);
            _iconsLarge.Add(bigIcon);
            _transformationCallbacks.Add(null);
            _imageIndex.Add(key, _iconsSmall.Count - 1);
            // Appended with a null callback, matching the null stored in _transformationCallbacks
            // at this position.
            SmallImageList.Images.Add(smallIcon, null);
            LargeImageList.Images.Add(bigIcon, null);

            if (addTransparency)
            {
                key += StringTable.GetString(924197);
                if (!_imageIndex.ContainsKey(key))
                {
                    var fadedSmallIcon = smallIcon.Copy();
                    var fadedBigIcon = bigIcon.Copy();
                    _iconsSmall.Add(fadedSmallIcon);
                    _iconsLarge.Add(fadedBigIcon);
                    _transformationCallbacks.Add(TransformationCallbackSmall);
                    _imageIndex.Add(key, _iconsSmall.Count - 1);
                    SmallImageList.Images.Add(fadedSmallIcon, TransformationCallbackSmall);
                    LargeImageList.Images.Add(fadedBigIcon, TransformationCallbackSmall);
                }
            }
        }

        /// <summary>
        /// Empties the displayed lists and all private bookkeeping together, so positions restart
        /// at 0. The shell lists and the site-icon Cache are left untouched.
        /// </summary>
        private static void ClearImageCache()
        {
            LargeImageList.Images.Clear();
            SmallImageList.Images.Clear();

            _iconsSmall.Clear();
            _iconsLarge.Clear();
            _transformationCallbacks.Clear();
            _imageIndex.Clear();
        }

        /// <summary>
        /// Resolves the path through HostServices.PathHelper and accepts four lower-cased
        /// extensions from the string table. The image is resized to iconSize through an NSImage,
        /// encoded as PNG and read back as an IImage. A missing file or any other extension gives
        /// null.
        /// </summary>
        private static IImage LoadImageFileInternal(string path, int iconSize)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            path = HostServices.PathHelper.GetPath(path);

            if (!File.Exists(path))
                return null;

            var extension = StringUtils.NullToEmpty(Path.GetExtension(path)).ToLower();

            if (extension == StringTable.GetString(924537) || extension == StringTable.GetString(924546) || extension == StringTable.GetString(924555) || extension == StringTable.GetString(924564))
            {
                var resized = PlatformImageFactory.Resize(new NSImage(path), iconSize);
                return StreamImageReader.FromStream(new MemoryStream(NativeImageConverter.ToPngData(resized).ToArray()));
            }

            return null;
        }

        /// <summary>
        /// Adds the faded suffix when asked and resolves the key. On a miss it returns the
        /// not-found position for that variant: 5 if needTransparency, else 4. Callers tell these
        /// apart from real hits by comparing against the two constants.
        /// </summary>
        private static int GetIndexForKey(string key, bool needTransparency)
        {
            if (needTransparency)
                key += StringTable.GetString(924197);

            key = key.ToUpper();

            if (!_imageIndex.ContainsKey(key))
            {
                if (needTransparency)
                    return AddOnMissingTransformedIndex;

                return AddOnMissingIndex;
            }

            return _imageIndex[key];
        }

        /// <summary>
        /// The extension, including its leading dot, is the key in the shell lists; a name without
        /// an extension uses an empty key. The first request for a key fetches the small and large
        /// icons and appends both under that name.
        /// </summary>
        private static int GetShellImageIndex(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return -1;

            var extension = Path.GetExtension(fileName);
            var key = extension;

            if (!ShellSmallImageList.Images.ContainsKey(key))
            {
                var smallIcon = GetShellFileIcon(extension, true, true);
                var largeIcon = GetShellFileIcon(extension, false, true);

                if (smallIcon != null && largeIcon != null)
                {
                    smallIcon.ImageName = key;
                    largeIcon.ImageName = key;
                    ShellSmallImageList.Images.Add(smallIcon, null);
                    ShellLargeImageList.Images.Add(largeIcon, null);
                }
                else
                {
                    // If either icon is null, nothing is added, so the next call for this
                    // extension tries the workspace again.
                    return -1;
                }
            }

            // The position comes from the small shell list, which stays aligned with the large one
            // because both are appended only together, just above.
            return ShellSmallImageList.Images.IndexOfKey(key);
        }

        /// <summary>
        /// Each allowed subtype gets a plain and faded pair, keyed by key plus entry 25953 and the
        /// subtype. A subtype whose lookup returns a null image is skipped by AddImage.
        /// </summary>
        private static void AddSubTypeImages(string key, IImageLookup lookup, IEnumerable<string> subTypes)
        {
            foreach (var subType in subTypes)
            {
                var subKey = key + StringTable.GetString(25953) + subType;
                AddImage(lookup.GetSmallImage(subType), lookup.GetLargeImage(subType), subKey, true);
            }
        }
    }
}
