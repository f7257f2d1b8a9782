using System;
using System.Windows.Media;
using MIREVEX.CommonClasses.Enumerations;

namespace MIREVEX.CommonClasses.Converters
{
    /// <summary>
    /// The colour of an instrument family (named as in FamilyTypes), with which its panels and charts are drawn.
    /// </summary>
    public static class DeviceFamilyIDToBrushConverter
    {
        /// <summary>
        /// The family's colour; grey for a name that is no family.
        /// </summary>
        public static Brush ConvertFamilyNameToBrush(string familyName)
        {
            return new SolidColorBrush(GetFamilyColor(familyName));
        }

        internal static Color GetFamilyColor(string familyName)
        {
            FamilyTypes family;
            if (!Enum.TryParse(familyName, true, out family))
                family = FamilyTypes.None;

            switch (family)
            {
                case FamilyTypes.Noise:
                    return Color.FromRgb(0x1F, 0x5F, 0xA8);
                case FamilyTypes.Sound:
                    return Color.FromRgb(0x2E, 0x8B, 0x3E);
                case FamilyTypes.HeatStress:
                    return Color.FromRgb(0xD0, 0x5A, 0x1E);
                case FamilyTypes.IAQ:
                    return Color.FromRgb(0x7A, 0x3F, 0x9D);
                default:
                    return Colors.Gray;
            }
        }
    }
}
