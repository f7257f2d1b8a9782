/*
 * Maps a grid row to an icon: study rows get none, and session rows get one of two images chosen
 * by their NDX file type, with any other type also getting none. ConverterHelper loads the image
 * from the Images folder of the assembly named by the converter's namespace. Conversion runs one
 * way only, since ConvertBack always returns null.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using MIREVEX.BaseDAL;

namespace SessionFinderControl
{
    /// <summary>
    /// Converts an NDX file type to an icon for the Recording tab in session finder.
    /// </summary>
    [ValueConversion(typeof(FMColumn), typeof(ImageSource))]
    public class NDXFileTypeToIcon : IValueConverter
    {
        #region IValueConverter

        public object Convert(Object value,
            Type targetType,
            Object parameter,
            CultureInfo culture)
        {
            var col = (FMColumn)value;
            ImageSource retVal = null;

            if (!col.IsStudy)
            {
                NDXFileType fileType = col.FileType;

                switch (fileType)
                {
                    case NDXFileType.Combined:
                        // The namespace string is passed as the assembly name in the pack URI, so
                        // the image resolves only while the assembly name matches the namespace.
                        retVal = ConverterHelper.GetImage(this.GetType().Namespace, "find.png");
                        break;
                    case NDXFileType.Recording:
                        retVal = ConverterHelper.GetImage(this.GetType().Namespace, "scroll_add.png");
                        break;

                    default:
                        retVal = null;
                        break;
                }
            }


            return retVal;


        }

        public object ConvertBack(Object value,
            Type targetType,
            Object parameter,
            CultureInfo culture)
        {
            return null;
        }
        #endregion // IValueConverter
    }

    
    /// <summary>
    /// Helper class for various image converters
    /// </summary>
    internal class ConverterHelper
    {
        public static System.Windows.Media.Imaging.BitmapImage GetImage(String moduleName, String iconName)
        {
            String iconFolder = "/Images/";
            // With moduleName "SessionFinderControl" and iconName "find.png", this points at
            // component/Images/find.png inside the SessionFinderControl assembly.
            string uri = String.Format("pack://application:,,,/{0};component/{1}", moduleName, iconFolder + iconName);

            var bitmap = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                bitmap.BeginInit();
                // OnLoad decodes the whole image during EndInit. IgnoreImageCache makes each call
                // load afresh instead of reusing a cached image for the same URI.
                bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(uri);
                bitmap.EndInit();

            }
            catch (Exception e)
            {
                // Load errors are only traced, and the bitmap is still returned rather than null,
                // so the caller may get an image without a picture.
                Trace.WriteLine(e.ToString());

            }
            return bitmap;

        }
    }
}
