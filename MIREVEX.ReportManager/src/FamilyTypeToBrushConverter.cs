/*
 * Picks a text colour for a report entry: entries whose first bound value ends in ".xslt" get a
 * brush chosen from the family name in the second value, looked up among application resources.
 * Any other entry is drawn black, and a family that maps to no brush is drawn white.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using MIREVEX.CommonClasses.Enumerations;

namespace MIREVEX.ReportManager
{
    [ValueConversion(typeof(string),typeof(Brush))]
    public class FamilyTypeToBrushConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Brush result = null;

            String filename = values[0].ToString();
            // Only ".xslt" names are coloured by family; for example "a.txt" skips the lookup and
            // falls through to black.
            if (values[0].ToString().EndsWith(".xslt"))
            {
                filename = values[0].ToString().Replace(".xslt", "");
                result = ConvertFamilyNameToBrush((String)values[1]);                
            }

            return result ?? Brushes.Black;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns two zeros whatever the input.
            return (new object[] { 0, 0 });
        }

        #endregion

        #region private methods
        public static Brush ConvertFamilyNameToBrush(String familyName)
        {

            Brush result = null;

            try
            {
                // Names outside the enum, such as "Foo", make Enum.Parse throw; the empty catch
                // leaves result null, so white is returned.
                FamilyTypes e = (FamilyTypes)Enum.Parse(typeof(FamilyTypes), familyName);

                FamilyTypes tt = e;
                switch (tt)
                {
                    // Noise and Sound share the acoustic brush.
                    case FamilyTypes.Noise:
                    case FamilyTypes.Sound:
                        result = (Brush)Application.Current.TryFindResource("FamilyAcousticBrush");
                        break;
                    case FamilyTypes.HeatStress:
                        result = (Brush)Application.Current.TryFindResource("FamilyHeatStressBrush");
                        break;
                    case FamilyTypes.IAQ:
                        result = (Brush)Application.Current.TryFindResource("FamilyEnvAndIaqBrush");
                        break;
                    case FamilyTypes.None:
                        break;
                }
            }
            catch (Exception )
            {
           
            }

            // White also covers None, enum members without a case, and resource keys that
            // TryFindResource cannot find.
            return result ?? Brushes.White;
        }

        #endregion
    }
}
