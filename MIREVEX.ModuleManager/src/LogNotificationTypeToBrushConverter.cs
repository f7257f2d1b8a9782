/*
 * Maps a log notification type to the brush a WPF binding paints it with, so extract errors show
 * red and every other type, listed or not, shows black.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using MIREVEX.BaseDAL;

namespace MIREVEX.ModuleManager
{
    [ValueConversion(typeof(LogNotificationType), typeof(Brush))]
    public class LogNotificationTypeToBrushConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed LogNotificationType; a null or any other boxed type makes
            // this cast throw rather than fall through to the default brush.
            switch((LogNotificationType)value)
            {
                case LogNotificationType.ExtractError:
                        return Brushes.Red;
                
                case LogNotificationType.LoadMessage:
                case LogNotificationType.ExtractMessage:
                case LogNotificationType.ExtractComplete:
                default:
                    return Brushes.Black;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }

        #endregion
    }
}
