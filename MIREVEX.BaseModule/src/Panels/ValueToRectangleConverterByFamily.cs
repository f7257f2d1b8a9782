/*
 * Chooses a bar chart segment's fill brush from its device family. Invalid segments get the shared
 * invalid-segment brush, and valid ones get the brush that DeviceFamilyIDToBrushConverter gives
 * for the segment's FamilyType string. The binding parameter plays no part. A null segment yields
 * null, and converting back always returns null.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Converters;

namespace MIREVEX.BaseModule.Panels
{
	[ValueConversion(typeof(BarChartSegment), typeof(Brush))]
	public class ValueToRectangleConverterByFamily : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			BarChartSegment segment = (BarChartSegment)value;
			if (segment == null)
				return null;
			
			Brush brush = null;
			if (segment.IsInvalid)
			{
				brush = InvalidBarChartSegmentBrush.GetInvalidSegmentBrush();
			}
			else
			{
				BrushConverter converter = new BrushConverter();
				brush = DeviceFamilyIDToBrushConverter.ConvertFamilyNameToBrush(segment.FamilyType);
			}

			return brush;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
