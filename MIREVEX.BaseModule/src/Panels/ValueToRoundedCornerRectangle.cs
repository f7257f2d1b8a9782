/*
 * Builds the CornerRadius of a bar chart segment and returns it as a string, so that only one end
 * of the bar is rounded. Segments whose Origin is zero or above get rounded top corners, and
 * negative ones get rounded bottom corners. Invalid segments stay square.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;

namespace MIREVEX.BaseModule.Panels
{
	[ValueConversion(typeof(BarChartSegment), typeof(String))]
	public class ValueToRoundedCornerRectangle : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A parameter of 3 rounds the chosen corners by 3; with no parameter the radius falls
			// back to 5.
			Double rounded = (parameter != null) ? System.Convert.ToDouble(parameter) : 5.0;
			CornerRadius radius = new CornerRadius(0.0);

			BarChartSegment segment = (BarChartSegment)value;
			if (segment == null)
				return null;
			if (!segment.IsInvalid)
			{
				if (segment.Origin >= 0)
				{
					radius.TopLeft = rounded;
					radius.TopRight = rounded;
				}
				else
				{
					radius.BottomLeft = rounded;
					radius.BottomRight = rounded;
				}
			}

			return radius.ToString();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
