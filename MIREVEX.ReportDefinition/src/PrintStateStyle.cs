namespace MIREVEX.ReportDefinition
{
    /// <summary>
    /// Defines a set of style values.  These determine the default FlowDocument column header and cell styles when exporting data for printing
    /// </summary>
    public class PrintStateStyle
    {
        public string Style = string.Empty;
        public string ColumnSpan = string.Empty;
        public string TextAlignment = string.Empty;
        public string Padding = string.Empty;
        public PrintStateStyle() {}
        /// <summary>
        /// Initializes a new instance of a print style.
        /// </summary>
        /// <param name="style">the style name that will be associated with the print state</param>
        /// <param name="columnSpan">number of columns of text that will be spanned by the grid cell</param>
        /// <param name="textAlignment">the text alignment</param>
        public PrintStateStyle(string style, string columnSpan, string textAlignment)
        {
            Style = style;
            ColumnSpan = columnSpan;
            TextAlignment = textAlignment;
        }
        public PrintStateStyle(string style, string columnSpan, string textAlignment, string padding)
        {
            Style = style;
            ColumnSpan = columnSpan;
            TextAlignment = textAlignment;
            Padding = padding;
        }
    }
}
