/*
 * Exercises ConnectionImageCache, a static cache that maps entries to positions in shared small
 * and large image lists. RebuildImageLists resets the lists to a fixed set of images and then adds
 * the type and custom images of the entries passed in. Most tests therefore call it first, and any
 * index they compute holds only until the next rebuild. The tests cover images by entry type,
 * add-on images, embedded and named custom images with their faded copies, resizing of embedded
 * images, images fetched from a local HttpListener, and shell icons kept per file extension.
 * Options changed here are restored in a finally block, because every test shares the cache and
 * the options.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BatchActions;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using RemoteDesktopManager.AddOn.VisioAddOn;
using Xunit;

namespace Tests.BatchActions
{
    /// <summary>
    /// Entry images and the image lists.
    /// </summary>
    public class ImageCacheTests
    {
        /// <summary>
        /// Encodes a blank square bitmap of the given side as PNG bytes, used as an entry's
        /// embedded image.
        /// </summary>
        private static byte[] Png(int size)
        {
            using (var bitmap = new Bitmap(size, size))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        private static Connection Entry(ConnectionType type, byte[] image = null, string imageName = null)
        {
            // The name is the type's name; image and imageName stay null unless given, so the
            // entry falls back to its type's image.
            return new Connection { Name = type.ToString(), ConnectionType = type, Image = image, ImageName = imageName };
        }

        [Fact]
        public void RebuiltListsGiveEachEntryTheIndexAndImageOfItsType()
        {
            var document = Entry(ConnectionType.Document);
            // Rebuilding with a Document entry and an SSHShell entry puts both types' images into
            // the lists.
            ConnectionImageCache.RebuildImageLists(new[] { document, Entry(ConnectionType.SSHShell) });

            int index = ConnectionImageCache.ComputeImageIndex(document);

            Assert.Same(ImageResources.DocumentDefaultSmall, ConnectionImageCache.GetSmallImageByIndex(index));
            Assert.Same(ImageResources.DocumentDefaultLarge, ConnectionImageCache.GetLargeImageForConnection(document));
            // An SSHShell entry created after the rebuild still gets the session image, since the
            // lookup goes by type.
            Assert.Same(ImageResources.DashboardSessionSmall, ConnectionImageCache.GetSmallImageForConnection(Entry(ConnectionType.SSHShell)));
            // A null entry has no position and gives -1.
            Assert.Equal(-1, ConnectionImageCache.ComputeImageIndex(null));
        }

        [Fact]
        public void TheFixedImagesTakeTheFirstEightPositionsAndMissesPointAtFourAndFive()
        {
            // Rebuilding with null leaves only the fixed images in the lists.
            ConnectionImageCache.RebuildImageLists(null);

            Assert.Same(ImageResources.GroupFolderSmall, ConnectionImageCache.GetSmallImageByIndex(0));
            Assert.Same(ImageResources.StatusConnectedSmall, ConnectionImageCache.GetSmallImageByIndex(2));
            Assert.Same(ImageResources.SessionAddOnSmall, ConnectionImageCache.GetSmallImageByIndex(4));
            Assert.Same(ImageResources.GroupRootLarge, ConnectionImageCache.GetLargeImageByIndex(6));
            Assert.NotSame(ImageResources.GroupRootLarge, ConnectionImageCache.GetLargeImageByIndex(7));
            // After that rebuild SSHShell has no image of its own, so it lands on position 4, the
            // add-on session image; the true flag moves it to the next position, 5, as it does for
            // the faded copies below.
            Assert.Equal(4, ConnectionImageCache.ComputeImageIndex(ConnectionType.SSHShell, null, false));
            Assert.Equal(5, ConnectionImageCache.ComputeImageIndex(ConnectionType.SSHShell, null, true));
        }

        [Fact]
        public void AnAddOnImageIsRegisteredOnce()
        {
            ConnectionImageCache.RebuildImageLists(null);
            // The size of the small list is taken before the add-on image is asked for.
            int count = ConnectionImageCache.SmallImageList.Images.Count;
            string visio = new VisioAddOn().AddOnID.ToString();

            int index = ConnectionImageCache.GetAddOnImageIndex(visio, false);

            // Asking again returns the same index, and the list grew by exactly one, so the image
            // was added only once.
            Assert.Equal(index, ConnectionImageCache.GetAddOnImageIndex(visio, false));
            Assert.Equal(count + 1, ConnectionImageCache.SmallImageList.Images.Count);
            Assert.Same(ImageResources.DocumentVisioSmall, ConnectionImageCache.GetSmallImageByIndex(index));
            // An add-on id with no image of its own falls back to position 4.
            Assert.Equal(4, ConnectionImageCache.GetAddOnImageIndex(Guid.NewGuid().ToString(), false));
        }

        [Fact]
        public void OnlyNamedCustomImagesGetAFadedCopyAndCustomImagesCanBeTurnedOff()
        {
            // One entry carries its own image bytes; the other names an image that is already in
            // the lists.
            var embedded = Entry(ConnectionType.Document, Png(16));
            var named = Entry(ConnectionType.Document, imageName: "StatusConnected");
            ConnectionImageCache.RebuildImageLists(new[] { embedded, named });
            int typeIndex = ConnectionImageCache.ComputeImageIndex(Entry(ConnectionType.Document));

            int embeddedIndex = ConnectionImageCache.ComputeImageIndex(embedded);
            int namedIndex = ConnectionImageCache.ComputeImageIndex(named);

            // The embedded image gets its own position, separate from the Document type's.
            Assert.NotEqual(typeIndex, embeddedIndex);
            // With the true flag an embedded image keeps the same index, because it has no faded
            // copy.
            Assert.Equal(embeddedIndex, ConnectionImageCache.ComputeImageIndex(embedded, true));
            // A named image with the true flag gives the position right after its own, where its
            // faded copy sits.
            Assert.Equal(namedIndex + 1, ConnectionImageCache.ComputeImageIndex(named, true));

            var unknown = Entry(ConnectionType.Document, imageName: "NoSuchImage");
            // An image name that matches nothing is cached after the rebuild, and the entry falls
            // back to its type's index.
            ConnectionImageCache.CacheCustomImages(new[] { unknown });
            Assert.Equal(typeIndex, ConnectionImageCache.ComputeImageIndex(unknown));

            // While this global option is set, even an entry with its own image gets its type's
            // index; it is cleared again in finally.
            ApplicationOptions.UpdaterPreferences.DisableCustomImages = true;
            try
            {
                Assert.Equal(typeIndex, ConnectionImageCache.ComputeImageIndex(embedded));
            }
            finally
            {
                ApplicationOptions.UpdaterPreferences.DisableCustomImages = false;
            }
        }

        [Fact]
        public void TypedLookupsFallBackToTheirTypeAndAddOnKindsHaveTheirImages()
        {
            ConnectionImageCache.RebuildImageLists(null);

            // A Custom document with an unknown subtype gives the same index as a plain Document.
            Assert.Equal(ConnectionImageCache.ComputeImageIndex(ConnectionType.Document, null, false), ConnectionImageCache.ComputeImageIndex(DocumentConnectionType.Custom, "unknown", false));
            // The add-on kind with an add-on id gives that add-on's image, while Custom with no
            // subtype gives the default document image.
            Assert.Same(ImageResources.DocumentVisioSmall, ConnectionImageCache.GetDocumentSmallImage(DocumentConnectionType.AddOn, new VisioAddOn().AddOnID.ToString()));
            Assert.Same(ImageResources.DocumentDefaultSmall, ConnectionImageCache.GetDocumentSmallImage(DocumentConnectionType.Custom, null));

            var visio = Entry(ConnectionType.Document);
            // A Document entry whose document is of the add-on kind, with the add-on id as its
            // subtype, gets its own position holding the add-on's image, and the lookup by entry
            // returns that same image.
            visio.Document.DocumentType = DocumentConnectionType.AddOn;
            visio.Document.ConnectionSubType = new VisioAddOn().AddOnID.ToString();
            int visioIndex = ConnectionImageCache.ComputeImageIndex(visio);
            Assert.NotEqual(ConnectionImageCache.ComputeImageIndex(ConnectionType.Document, null, false), visioIndex);
            Assert.Same(ImageResources.DocumentVisioSmall, ConnectionImageCache.GetSmallImageByIndex(visioIndex));
            Assert.Same(ConnectionImageCache.GetSmallImageForConnection(visio), ConnectionImageCache.GetSmallImageByIndex(visioIndex));
        }

        [Fact]
        public void EmbeddedImagesAreBroughtToSixteenAndAtMostThirtyTwoPixels()
        {
            // A 64 px input gives a large image cut to 32 px and a small one of 16 px. A 20 px
            // input keeps its large image at 20 px, so large images are only capped, while the
            // small one is still brought down to 16.
            var large = Entry(ConnectionType.SSHShell, Png(64));
            var small = Entry(ConnectionType.SSHShell, Png(20));

            Assert.Equal(32, ConnectionImageCache.GetLargeImageForConnection(large).Width);
            Assert.Equal(16, ConnectionImageCache.GetSmallImageForConnection(large).Height);
            Assert.Equal(20, ConnectionImageCache.GetLargeImageForConnection(small).Width);
            Assert.Equal(16, ConnectionImageCache.GetSmallImageForConnection(small).Width);
        }

        [Fact]
        public void RemoteImagesAreFetchedOncePerAddressWhetherTheyLoadOrNot()
        {
            // The fallback image, returned whenever no remote image can be read.
            IImage fallback = DImage.Blank(16, 16);
            int port = FreePort();
            int requests = 0;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // Serve is a local function that answers one request with a 16 px PNG, counts it,
                // and re-arms the listener for the next request.
                listener.BeginGetContext(Serve, null);
                void Serve(IAsyncResult result)
                {
                    HttpListenerContext context = listener.EndGetContext(result);
                    requests++;
                    byte[] png = Png(16);
                    context.Response.OutputStream.Write(png, 0, png.Length);
                    context.Response.Close();
                    listener.BeginGetContext(Serve, null);
                }

                // The two addresses differ only in their path, yet only one request is made and
                // both calls return the same image, so the path does not separate cached results.
                IImage first = ConnectionImageCache.LoadRemoteImage("http://127.0.0.1:" + port + "/page", fallback);
                IImage second = ConnectionImageCache.LoadRemoteImage("http://127.0.0.1:" + port + "/other", fallback);

                Assert.NotSame(fallback, first);
                Assert.Same(first, second);
                Assert.Equal(1, requests);
            }

            // The port is released again, so nothing listens there and the fetch fails.
            int closed = FreePort();
            Assert.Same(fallback, ConnectionImageCache.LoadRemoteImage("http://127.0.0.1:" + closed + "/", fallback));
            // A second call to the closed address with another fallback still returns the first
            // fallback, so a failed fetch is cached as well.
            Assert.Same(fallback, ConnectionImageCache.LoadRemoteImage("http://127.0.0.1:" + closed + "/", DImage.Blank(16, 16)));
            // A table string passed as the address argument also yields the fallback.
            Assert.Same(fallback, ConnectionImageCache.LoadRemoteImage(StringTable.GetString(924216), fallback));
        }

        [Fact]
        public void ShellIconsAreKeptPerExtensionAndImageFilesNeedAKnownExtension()
        {
            // Shell icon indexes are shared by extension, across small and large requests.
            int text = ConnectionImageCache.GetShellSmallImageIndex("notes.txt");

            Assert.Equal(text, ConnectionImageCache.GetShellLargeImageIndex("other.txt"));
            // The stored key is the extension with its leading dot.
            Assert.Equal(text, ConnectionImageCache.FindImageIndex(ConnectionImageCache.ShellSmallImageList.Images, ".txt"));
            // A different extension gets a different index, while an empty file name and an
            // unknown key both give -1.
            Assert.NotEqual(text, ConnectionImageCache.GetShellSmallImageIndex("data.log"));
            Assert.Equal(-1, ConnectionImageCache.GetShellSmallImageIndex(string.Empty));
            Assert.Equal(-1, ConnectionImageCache.FindImageIndex(ConnectionImageCache.ShellSmallImageList.Images, "missing"));

            // The accepted extensions are hidden strings, so no real file name carries one.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            File.WriteAllBytes(file, Png(16));
            // An existing .png file and a missing file both give null.
            Assert.Null(ConnectionImageCache.LoadImageFromFile(file, 16));
            Assert.Null(ConnectionImageCache.LoadImageFromFile(file + ".missing", 16));
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the system choose a free port, which is read back and then
            // released for the test to use.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
