/*
 * Supplies ribbon icons and 16 or 32 pixel images from one shared resource context that Initialize
 * must set before any getter is called. Each public getter checks initialization and then picks a
 * loader by runtime version. On major version 8 or later, PNG or ICO files are read through pack
 * URIs built from the context's prefix. On earlier runtimes, objects are read from the context's
 * ResourceManager, and bitmaps are stretched to a square, given a transparent background from
 * their corner pixel and re-encoded as PNG into a WPF BitmapImage.
 */
using LanvoNo.Objects;

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace LanvoNo.RibbonHelpers
{
    public static class RibbonImageProvider
    {
        /// <summary>
        /// Set together with the flag by Initialize; EnsureInitialized checks the flag, and calling
        /// Initialize again replaces the context.
        /// </summary>
        private static ResourceManagerContext _context;
        private static bool _isInitialized;

        public static void Initialize(ResourceManagerContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            _context = context;
            _isInitialized = true;
        }

        public static Icon GetIcon(string imageName)
        {
            EnsureInitialized();
            // Runtimes with major version 8 or later read .ico files through pack URIs, while
            // earlier ones, such as .NET Framework with major version 4, read Icon objects from
            // the resource manager.
            return IsNet8OrLater() ? LoadIconFromPackUri(imageName) : LoadIconFromLegacy(imageName);
        }

        public static System.Windows.Media.ImageSource Get16(string imageName)
        {
            EnsureInitialized();
            return IsNet8OrLater() ? LoadFromPackUri(imageName, 16) : LoadFromLegacy(imageName, 16);
        }

        public static System.Windows.Media.ImageSource Get32(string imageName)
        {
            EnsureInitialized();
            return IsNet8OrLater() ? LoadFromPackUri(imageName, 32) : LoadFromLegacy(imageName, 32);
        }

        private static System.Windows.Media.ImageSource LoadFromLegacy(string imageName, int decodeSize)
        {
            // GetObject returns null for an unknown name and the as cast yields null for any
            // non-Bitmap resource, so in either case null reaches the caller.
            var bitmap = _context.ResourceManager.GetObject(imageName) as Bitmap;
            if (bitmap == null) return null;

            if (decodeSize == 32)
                return GetBitmap32(bitmap);
            if (decodeSize == 16)
                return GetBitmap16(bitmap);

            // Any size other than 16 or 32 returns the bitmap at its own size, encoded as PNG.
            return GetBitmap(bitmap);
        }

        private static Icon LoadIconFromLegacy(string imageName)
        {
            return _context.ResourceManager.GetObject(imageName) as Icon;
        }

        private static System.Windows.Media.ImageSource LoadFromPackUri(string imageName, int decodeSize)
        {
            // For an image named Save, the URI is the context's prefix followed by Save.png.
            var uri = new Uri(_context.PackUriResourceBase + imageName + ".png", UriKind.Absolute);
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.UriSource = uri;
            // Setting both decode dimensions yields a square, for example 16 by 16, whatever the
            // file's aspect ratio.
            bitmap.DecodePixelWidth = decodeSize;
            bitmap.DecodePixelHeight = decodeSize;
            // OnLoad reads the whole image during EndInit, and Freeze makes the result immutable
            // so it can be used from threads other than the one that created it.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.EndInit();
            bitmap.Freeze();
            return bitmap;
        }

        private static Icon LoadIconFromPackUri(string imageName)
        {
            var uri = new Uri(_context.PackUriResourceBase + imageName + ".ico", UriKind.Absolute);
            Icon icon = null;

            // The stream is disposed as soon as the Icon has been constructed from it.
            using (var stream = System.Windows.Application.GetResourceStream(uri).Stream)
            {
                icon = new Icon(stream);
            }

            return icon;
        }

        private static void EnsureInitialized()
        {
            if (!_isInitialized)
                throw new InvalidOperationException("RibbonImageProvider.Initialize(...) must be called before use.");
        }

        private static bool IsNet8OrLater()
        {
            // Environment.Version reports the runtime that hosts the process, not the target
            // framework, so the branch follows the hosting runtime.
            return Environment.Version.Major >= 8;
        }

        /// <summary>
        /// Overloads the public GetIcon by parameter type; it encodes the bitmap into a memory
        /// stream in icon format and decodes that stream as a WPF image.
        /// </summary>
        private static BitmapImage GetIcon(Bitmap image)
        {
            var memory = new MemoryStream();
            image.Save(memory, System.Drawing.Imaging.ImageFormat.Icon);
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = memory;
            bitmap.EndInit();
            return bitmap;
        }

        private static BitmapImage GetBitmap(Bitmap image)
        {
            var memory = new MemoryStream();
            image.Save(memory, ImageFormat.Png);
            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = memory;
            bitmap.EndInit();
            return bitmap;
        }

        private static BitmapImage GetBitmap32(Bitmap image)
        {
            return ResizeBitmap(image, 32, 32);
        }

        private static BitmapImage GetBitmap16(Bitmap image)
        {
            return ResizeBitmap(image, 16, 16);
        }

        /// <summary>
        /// Builds a square image in three steps: FixedSize stretches the source, the top-left
        /// pixel's colour is made transparent wherever it occurs, and the result is PNG-encoded and
        /// decoded into a BitmapImage.
        /// </summary>
        private static BitmapImage ResizeBitmap(Bitmap image, int width, int height)
        {
            var fixedBitmap = FixedSize(image, width, height);
            var bitmap32 = (Bitmap)fixedBitmap;

            // The corner pixel is taken as background, so every pixel of exactly that colour
            // becomes transparent, including matching pixels inside the artwork.
            var bg = bitmap32.GetPixel(0, 0);
            bitmap32.MakeTransparent(bg);

            var memory = new MemoryStream();
            bitmap32.Save(memory, ImageFormat.Png);

            var bitmap = new BitmapImage();
            bitmap.BeginInit();
            // OnLoad decodes during EndInit, so the image no longer needs the stream afterwards.
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = memory;
            bitmap.EndInit();

            return bitmap;
        }

        private static Image FixedSize(Image imgPhoto, int width, int height)
        {
            // The 24-bit format has no alpha channel, so any transparency in the source is lost
            // here, and ResizeBitmap restores it from the corner colour.
            var bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            // Copying the source DPI keeps the new bitmap's resolution metadata equal to the
            // source's.
            bitmap.SetResolution(imgPhoto.HorizontalResolution, imgPhoto.VerticalResolution);

            using (var gr = Graphics.FromImage(bitmap))
            {
                gr.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                gr.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                gr.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                // The whole source rectangle is drawn into the whole target, so a 48 by 24 source
                // becomes 32 by 32 with its aspect ratio changed.
                gr.DrawImage(imgPhoto, new System.Drawing.Rectangle(0, 0, width, height),
                    new System.Drawing.Rectangle(0, 0, imgPhoto.Width, imgPhoto.Height), GraphicsUnit.Pixel);
            }

            return bitmap;
        }
    }
}
