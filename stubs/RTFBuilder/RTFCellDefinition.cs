// Stand-in for the RTF builder source library (not served by any registry): the layout of a table cell.
using System.Drawing;
using System.Windows.Forms;

namespace RTF
{
    public class RTFCellDefinition
    {
        /// <summary>The width of the cell in percent of the page's text width.</summary>
        public int Width { get; private set; }
        public RTFAlignment Alignment { get; private set; }
        public RTFBorderSide BorderSide { get; private set; }
        /// <summary>The border width in twips.</summary>
        public int BorderWidth { get; private set; }
        public Color BorderColor { get; private set; }
        /// <summary>The padding of the cell in twips.</summary>
        public Padding Padding { get; private set; }

        public RTFCellDefinition(int width, RTFAlignment alignment, RTFBorderSide borderSide, int borderWidth, Color borderColor, Padding padding)
        {
            Width = width;
            Alignment = alignment;
            BorderSide = borderSide;
            BorderWidth = borderWidth;
            BorderColor = borderColor;
            Padding = padding;
        }
    }
}
