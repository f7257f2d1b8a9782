/*
 * Picks the fill brush for a bar chart segment in a WPF binding. Invalid segments get the shared
 * invalid-segment brush, and valid ones get a brush parsed from the converter parameter string. A
 * null segment yields null, and converting back always returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace MIREVEX.BaseModule.Panels
{
	[ValueConversion(typeof(BarChartSegment), typeof(Brush))]
	public class ValueToRectangleConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			BarChartSegment segment = (BarChartSegment)value;
			if (segment == null)
				return null;

			System.Windows.Media.Brush brush = null; ;

			if (segment.IsInvalid)
			{
				brush = InvalidBarChartSegmentBrush.GetInvalidSegmentBrush();
			}
			else
			{
				BrushConverter converter = new BrushConverter();
				// The parameter must be a string that BrushConverter can parse, such as "Red" or
				// "#FF0000".
				brush = (Brush)converter.ConvertFromString((String)parameter);
			}

			return brush;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
