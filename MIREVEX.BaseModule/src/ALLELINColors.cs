/*
 * Supplies a fixed palette of ten colors, plus white for an empty slot, with a lookup that wraps
 * around so any index maps to a palette color.
 */
using System.Windows.Media;

namespace MIREVEX.BaseModule
{
    public static class ALLELINColors
    {
        public static Color Empty = Colors.White;
        public static Color[] DefaultColors =
        {
            Colors.Blue,
            Colors.Green,
            Colors.Chartreuse,
            Colors.Gold,
            Colors.Magenta,
            Colors.Red,
            Colors.Purple,
            Colors.Orange,
            Colors.Violet,
            Colors.Maroon
        };

        public static Color ColorAtIndex(int index)
        {
            // The modulo wraps indices past the end: index 12 gives 12 % 10 = 2, which is
            // Chartreuse. The index must be non-negative, because C# % keeps the sign of the left
            // operand.
            index = index % DefaultColors.Length;
            return DefaultColors[index];
        }
    }
}
