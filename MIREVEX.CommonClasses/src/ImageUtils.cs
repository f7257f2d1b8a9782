using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace MIREVEX.CommonClasses
{
    public static class ImageUtils
    {
        #region Public Members

        /// <summary>
        /// Loads an image that the assembly <paramref name="assemblyNamespace"/> holds as a resource.
        /// </summary>
        /// <param name="assemblyNamespace">Name of the assembly (its root namespace).</param>
        /// <param name="file">Path of the image within the assembly, e.g. "Images/Toolbar/Zoom.png".</param>
        public static Image LoadImage(string assemblyNamespace, string file)
        {
            Uri uri = new Uri(String.Format("pack://application:,,,/{0};component/{1}", assemblyNamespace, file), UriKind.Absolute);
            return new Image { Source = new BitmapImage(uri) };
        }

        /// <summary>
        /// Loads an image from its URI (a pack URI or a file).
        /// </summary>
        public static Image LoadImage(string uri)
        {
            return new Image { Source = GetBitmapImage(uri) };
        }

        /// <summary>
        /// Loads a bitmap from its URI (a pack URI or a file), read at once.
        /// </summary>
        public static BitmapImage GetBitmapImage(string uri)
        {
            return GetBitmapImage(uri, 0);
        }

        /// <summary>
        /// Loads a bitmap from its URI (a pack URI or a file), read at once and decoded to the given width in pixels
        /// (0: its own width).
        /// </summary>
        public static BitmapImage GetBitmapImage(string uri, int decodePixelWidth)
        {
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.UriSource = new Uri(uri, UriKind.RelativeOrAbsolute);
            image.DecodePixelWidth = decodePixelWidth;
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();
            return image;
        }

        /// <summary>
        /// Encodes a bitmap with the given encoder (e.g. JPEG) into a new stream, positioned at its start.
        /// </summary>
        public static MemoryStream WriteTransformedBitmapToStream<T>(BitmapSource source) where T : BitmapEncoder, new()
        {
            T encoder = new T();
            encoder.Frames.Add(BitmapFrame.Create(source));
            MemoryStream stream = new MemoryStream();
            encoder.Save(stream);
            stream.Position = 0;
            return stream;
        }

        #endregion
    }
}
