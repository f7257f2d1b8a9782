using System;
using System.Linq;
using System.Globalization;
using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;
using System.Windows.Data;

namespace MIREVEX.BaseModule.Panels
{
	[ValueConversion(typeof(Int32), typeof(String))]
	public class SpectralFilterNameConverter : IValueConverter
	{
		/// <summary>
		/// Translates an integer to a FilterID name. This method presents the names excluding the first two characters.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Int32 index = (Int32)value + 2;
			String name = ((Enumerations.FilterIDs)index).ToString();

			// remove underlines with the decimal seperators as specified in the users locale settings
			String unit = "Hz";
			String buffer = String.Empty;
			if (name.Contains("Hz"))
			{
				NumberFormatInfo format = NumberFormatInfo.CurrentInfo;

				name = name.Substring(2);
				name = name.Replace("_", format.NumberDecimalSeparator);
			}

			name = name.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

			Double temp = System.Convert.ToDouble(name);
			if (temp / 1000.0 >= 1)
			{
				buffer = "k";
				name = (temp / 1000.0).ToString();
			}

			name = name + " " + buffer + unit;

			return name;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
