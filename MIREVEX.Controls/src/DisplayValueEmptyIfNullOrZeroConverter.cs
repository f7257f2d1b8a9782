using System;
using System.Globalization;
using System.Windows.Data;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Shows a value as it is, and nothing where it is missing or zero (e.g. the count columns of a list).
    /// </summary>
    public class DisplayValueEmptyIfNullOrZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value is DBNull)
                return String.Empty;
            if (value is IConvertible && !(value is string) && System.Convert.ToDouble(value, culture) == 0)
                return String.Empty;
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
