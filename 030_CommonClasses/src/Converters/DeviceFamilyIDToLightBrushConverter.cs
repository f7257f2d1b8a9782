using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MIREVEX.CommonClasses.Converters
{
    /// <summary>
    /// A light shade of an instrument family's colour (DeviceFamilyIDToBrushConverter), for areas drawn over data.
    /// </summary>
    public class DeviceFamilyIDToLightBrushConverter : IValueConverter
    {
        public static Brush ConvertFamilyNameToLightBrush(string familyName)
        {
            Color color = DeviceFamilyIDToBrushConverter.GetFamilyColor(familyName);
            return new SolidColorBrush(Color.FromArgb(0x60, color.R, color.G, color.B));
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertFamilyNameToLightBrush(System.Convert.ToString(value, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
