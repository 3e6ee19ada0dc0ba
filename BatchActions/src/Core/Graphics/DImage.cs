using System.Drawing;
using AppKit;

namespace Core.Graphics
{
    /// <summary>
    /// The program's image over the platform image (AppKit.NSImage).
    /// </summary>
    public class DImage : NSImage, IImage
    {
        public DImage(Bitmap bitmap)
            : base(bitmap)
        {
        }

        public int Height => this.Bitmap.Height;

        public string ImageName { get; set; }

        public int Width => this.Bitmap.Width;

        /// <summary>
        /// A blank (transparent) image of the given size.
        /// </summary>
        public static DImage Blank(int width, int height)
        {
            return new DImage(new Bitmap(width, height));
        }

        public IImage Copy()
        {
            return new DImage(new Bitmap(this.Bitmap)) { ImageName = this.ImageName };
        }
    }
}
