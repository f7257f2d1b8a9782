using System.Windows.Media;

namespace MIREVEX.CommonClasses.Converters
{
    /// <summary>
    /// A light shade of an instrument family's colour (DeviceFamilyIDToBrushConverter), for areas drawn over data.
    /// </summary>
    public static class DeviceFamilyIDToLightBrushConverter
    {
        public static Brush ConvertFamilyNameToLightBrush(string familyName)
        {
            Color color = DeviceFamilyIDToBrushConverter.GetFamilyColor(familyName);
            return new SolidColorBrush(Color.FromArgb(0x60, color.R, color.G, color.B));
        }
    }
}
