using System;
using System.Globalization;
using System.Windows.Data;

namespace MIREVEX.CommonClasses.Converters
{
    /// <summary>
    /// Shows a bound value through the composite format given as the converter parameter (e.g. "{0:n1}"); without
    /// one, as the value's text.
    /// </summary>
    public class FormatterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string format = parameter as string;
            if (String.IsNullOrEmpty(format))
                format = "{0}";
            return String.Format(culture, format, value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
