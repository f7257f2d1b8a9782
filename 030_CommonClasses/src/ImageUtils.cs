using System;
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

        #endregion
    }
}
