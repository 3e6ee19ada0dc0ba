using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;

namespace Core.Graphics
{
    public interface ISvgConverterService
    {
        DImage Convert(string svgText, string name, int size);
    }

    /// <summary>
    /// Images kept with the transformation that draws them: an image added with a callback is
    /// kept as the callback's result. An image is found by its ImageName.
    /// </summary>
    public class ImageCollection
    {
        private readonly List<IImage> images = new List<IImage>();

        public int Count => this.images.Count;

        public IImage this[string name] => this.images.FirstOrDefault(i => i.ImageName == name);

        public void Add(IImage image, Func<IImage, IImage> transformation)
        {
            this.images.Add(transformation == null ? image : transformation(image));
        }

        public void AddRange(IImage[] images, Func<IImage, IImage>[] transformations)
        {
            for (int i = 0; i < images.Length; i++)
            {
                this.Add(images[i], transformations[i]);
            }
        }

        public void Clear()
        {
            this.images.Clear();
        }

        public bool ContainsKey(string name) => this.IndexOfKey(name) >= 0;

        public int IndexOf(IImage image) => this.images.IndexOf(image);

        public int IndexOfKey(string name) => this.images.FindIndex(i => i.ImageName == name);
    }

    /// <summary>
    /// The list of images that a view shows, by position.
    /// </summary>
    public class SizedImageList
    {
        public ImageCollection Images { get; } = new ImageCollection();
    }

    /// <summary>
    /// The program's named images: the image resources, found by name without the Small or
    /// Large ending; null for another name.
    /// </summary>
    public static class NamedImageLoader
    {
        public static IImage LoadLarge(string name) => Load(name + "Large");

        public static IImage LoadSmall(string name) => Load(name + "Small");

        private static IImage Load(string field)
        {
            return typeof(ImageResources).GetField(field, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as IImage;
        }
    }

    public static class StreamImageReader
    {
        public static IImage FromStream(Stream stream)
        {
            using (var decoded = new Bitmap(stream))
            {
                return new DImage(new Bitmap(decoded));
            }
        }
    }

    public static class NativeImageConverter
    {
        public static IImage ToImage(NSImage image) => new DImage(new Bitmap(image.Bitmap));

        public static MemoryStream ToPngData(NSImage image)
        {
            var png = new MemoryStream();
            image.Bitmap.Save(png, ImageFormat.Png);
            return png;
        }
    }

    public static class PlatformImageFactory
    {
        /// <summary>
        /// Drawing SVG is a renderer's work, which the program does not hold: the image is blank,
        /// of the asked size.
        /// </summary>
        public static NSImage FromSvg(string svgText, string name, CGSize size)
        {
            return new DImage(new Bitmap((int)size.Width, (int)size.Height)) { ImageName = name };
        }

        public static NSImage Resize(NSImage image, int size) => new DImage(Draw(image.Bitmap, size, size, 1f));

        public static IImage Resize(IImage image, int width, int height) => new DImage(Draw(((DImage)image).Bitmap, width, height, 1f));

        /// <summary>
        /// A faded (half transparent) copy, scaled by the factor, over the background and under
        /// the overlay when they are given.
        /// </summary>
        public static IImage TransformImage(IImage image, IImage overlay, float scale, IImage background)
        {
            var faded = Draw(((DImage)image).Bitmap, (int)(image.Width * scale), (int)(image.Height * scale), 0.5f);
            var result = background == null ? new Bitmap(faded.Width, faded.Height) : Draw(((DImage)background).Bitmap, faded.Width, faded.Height, 1f);
            using (var canvas = System.Drawing.Graphics.FromImage(result))
            {
                canvas.DrawImage(faded, 0, 0);
                if (overlay != null)
                {
                    canvas.DrawImage(((DImage)overlay).Bitmap, 0, 0, result.Width, result.Height);
                }
            }

            return new DImage(result) { ImageName = image.ImageName };
        }

        private static Bitmap Draw(Bitmap source, int width, int height, float opacity)
        {
            var result = new Bitmap(width, height);
            using (var canvas = System.Drawing.Graphics.FromImage(result))
            using (var attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(new ColorMatrix { Matrix33 = opacity });
                canvas.InterpolationMode = InterpolationMode.HighQualityBicubic;
                canvas.DrawImage(source, new Rectangle(0, 0, width, height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
            }

            return result;
        }
    }
}
