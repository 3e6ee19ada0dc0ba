// Stand-in for the Mac platform binding's AppKit.NSImage: an image that keeps real pixels in a
// System.Drawing bitmap (Mono's, over libgdiplus), so decoding, size, resizing and PNG output are
// real.
using System.Drawing;
using System.IO;

namespace AppKit
{
    public class NSImage
    {
        public NSImage(string fileName)
        {
            using (var stream = File.OpenRead(fileName))
            {
                this.Bitmap = new Bitmap(new Bitmap(stream));
            }
        }

        public NSImage(Bitmap bitmap)
        {
            this.Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
