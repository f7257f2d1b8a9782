using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// True when the bound collection holds at least one item (false for null or an empty one).
    /// </summary>
    public class ObservableCollectionIsNotEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ICollection collection = value as ICollection;
            return collection != null && collection.Count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
