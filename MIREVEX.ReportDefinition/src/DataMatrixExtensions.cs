/*
 * Converts a DataMatrix into XAML FlowDocument Table markup and writes it as text to a file.
 * CreateFlowDocumentTable writes the Table element and one TableColumn per matrix column, then
 * sends a one-row header built from the column names and then the matrix rows through the same
 * WriteTableRowGroup routine. Each cell takes its attributes from the PrintStateStyle that the
 * caller's mapping assigns to its position: header or body row, odd or even row, first or later
 * column. Header rows wider than ten cells are drawn as rotated text. When timestamps are handled,
 * first-column times that fall on the same day are shortened to the time alone, and each new day
 * is shown in full in a date-change style.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.DynamicListView;
using System.IO;

namespace MIREVEX.ReportDefinition
{
    /// <summary>
    /// Extension methods used for working with DataMatrix Objects
    /// </summary>
    public static class DataMatrixExtensions
    {
        /// <summary>
        /// Header rows with more than this many cells are rotated, so a header of exactly ten
        /// columns stays horizontal.
        /// </summary>
        const int MaximumUnrotatedColumns = 10;
        /// <summary>
        /// Angle for the header RotateTransform. In WPF a negative angle turns counter-clockwise,
        /// so rotated headers read from bottom to top.
        /// </summary>
        const string RotatedHeaderFlipDegree = "-90";

        #region string constants
        static readonly string StyleAttributeName = "Style";
        static readonly string ColumnSpanAttributeName = "ColumnSpan";
        static readonly string TextAlignmentAttributeName = "TextAlignment";
        static readonly string PaddingAttributeName = "Padding";

        static readonly string TableElementName = "Table";
        static readonly string TableCellSpacingAttrName = "CellSpacing";
        static readonly string DefaultCellSpacingText = "0";
        /// <summary>
        /// Declares the XAML namespace under the x prefix on the root Table element.
        /// </summary>
        static readonly string TableNamespaceAttrName = "xmlns:x";
        static readonly string TableNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly string TableColumnsHeaderElementName = "Table.Columns";
        static readonly string TableColumnsElementName = "TableColumn";

        static readonly string TableRowGroupElementName = "TableRowGroup";
        static readonly string TableRowElementName = "TableRow";
        static readonly string TableCellElementName = "TableCell";
        static readonly string ParagraphElementName = "Paragraph";

        static readonly string BlockUIContainerElementName = "BlockUIContainer";
        static readonly string TextBlockElementName = "TextBlock";
        static readonly string TextAttributeName = "Text";
        static readonly string HorizontalAlignmentAttributeName = "HorizontalAlignment";
        static readonly string TextBlockLayoutTransformElementName = "TextBlock.LayoutTransform";
        static readonly string RotateTransformElementName = "RotateTransform";
        static readonly string AngleAttributeName = "Angle";
        #endregion
        
        /// <summary>
        /// Converts an input Datamatrix into an XML FlowDocument table that can be imported into a RichTextBox
        /// </summary>
        /// <param name="dataMatrix">input DataMatrix to convert</param>
        public static void CreateFlowDocumentTable(this DataMatrix dataMatrix, Dictionary<PrintState, PrintStateStyle> printStateMapping, String fileName, Boolean handleTimestamps)
        {
            // With append set to false, any existing file at fileName is overwritten. Leaving the
            // using block flushes and closes the file.
            using (TextWriter writer = new StreamWriter(fileName, false))
            {
                writer.WriteStartElementStart(TableElementName);
                writer.WriteAttributeString(TableCellSpacingAttrName, DefaultCellSpacingText);
                writer.WriteAttributeString(TableNamespaceAttrName, TableNamespace);
                writer.WriteStartElementEnd();

                // The header is shaped like a one-row matrix so it can pass through the same
                // WriteTableRowGroup path as the data, with isHeader set to true.
                List<List<object>> header = new List<List<object>>();
                header.Add(new List<object>());

                writer.WriteStartElement(TableColumnsHeaderElementName);
                foreach (MatrixColumn column in dataMatrix.Columns)
                {
                    header[0].Add(column.Name);
                    // Writes one empty TableColumn for each matrix column, so the table has
                    // exactly as many columns as the matrix.
                    writer.WriteEmptyElement(TableColumnsElementName);
                }
                writer.WriteEndElement(TableColumnsHeaderElementName);

                // Timestamp handling is turned off for the header, so column names are never
                // parsed as dates.
                WriteTableRowGroup(writer, true, printStateMapping, header, false);

                // The cast succeeds only if Rows really is a List<List<object>> at run time.
                // Otherwise it throws InvalidCastException.
                WriteTableRowGroup(writer, false, printStateMapping, (List<List<object>>)dataMatrix.Rows, handleTimestamps);

                writer.WriteEndElement(TableElementName);
            }
        }

        /// <summary>
        /// Writes one TableRowGroup holding one TableRow per entry in rowData and one TableCell per
        /// object in that row. currentDate is local to this call, so date tracking starts over for
        /// each group.
        /// </summary>
        private static void WriteTableRowGroup(TextWriter writer, bool isHeader, Dictionary<PrintState, PrintStateStyle> printStateMapping, List<List<object>> rowData, bool handleTimestamps)
        {
            writer.WriteStartElement(TableRowGroupElementName);
            DateTime currentDate = DateTime.MinValue;

            // Seeds the running date with the first cell of the first row. As a result, the first
            // row is neither shortened to a time nor treated as a date change. If that cell does
            // not parse, TryParse leaves currentDate at DateTime.MinValue.
            if (rowData.Count != 0)
                DateTime.TryParse(Convert.ToString(rowData[0][0]), out currentDate);

            for (int rowIndex = 0; rowIndex < rowData.Count; ++rowIndex)
            {
                List<object> rowCollection = rowData[rowIndex];

                // Rotation is decided for each row from its own cell count, and only in the header
                // group. For example, a 12-column matrix rotates every header cell.
                bool rotatedHeaderNeeded = isHeader && rowCollection.Count > MaximumUnrotatedColumns;
                writer.WriteStartElement(TableRowElementName);
                for (int colIndex = 0; colIndex < rowCollection.Count; ++colIndex)
                {
                    object columnData = rowCollection[colIndex];

                    // The style depends on the header flag, the parity of the row and whether the
                    // cell is the first or the last in its row.
                    PrintStateStyle columnStyle = FindPrintState(printStateMapping, isHeader, rowIndex, rowData.Count, colIndex, rowCollection.Count);
                    PrintStateStyle rotatedHeaderStyle;
                    printStateMapping.TryGetValue(PrintState.headerRotatedStyle, out rotatedHeaderStyle);

                    writer.WriteStartElementStart(TableCellElementName);
                    // The rotated style replaces the position style only when two things hold: the
                    // position style has a non-empty Style, and the mapping holds a non-null
                    // headerRotatedStyle.
                    if (!string.IsNullOrEmpty(columnStyle.Style))
                        writer.WriteAttributeString(StyleAttributeName, (rotatedHeaderNeeded && rotatedHeaderStyle != null) ? rotatedHeaderStyle.Style : columnStyle.Style);
                    if (!string.IsNullOrEmpty(columnStyle.ColumnSpan))
                        writer.WriteAttributeString(ColumnSpanAttributeName, columnStyle.ColumnSpan);
                    // Rotated cells get no TextAlignment attribute.
                    if (!string.IsNullOrEmpty(columnStyle.TextAlignment) && !rotatedHeaderNeeded)
                        writer.WriteAttributeString(TextAlignmentAttributeName, columnStyle.TextAlignment);
                    if (!string.IsNullOrEmpty(columnStyle.Padding))
                        writer.WriteAttributeString(PaddingAttributeName, columnStyle.Padding);
                    writer.WriteStartElementEnd();

                    // Both null and DBNull become empty text, which produces an empty paragraph.
                    string columnText = (columnData != null && columnData != DBNull.Value) ? columnData.ToString() : string.Empty;
                    HandleTextSpecialChars(ref columnText);

                    if (rotatedHeaderNeeded)
                    {
                        HandleRotatedTableCell(writer, columnText);
                    }
                    else
                    {
                        bool dateChanged = false;
                        if (colIndex == 0)
                        {
                            //timestamps are be added to reports only in Noise performs and Tech op mode, i.e., files from the Edge internal files won't have timestamps.
                            if (handleTimestamps)
                                dateChanged = HandleTimestamps(ref columnText, ref currentDate);
                        }

                        // When the day changes, the full timestamp goes into a paragraph with the
                        // date-change style. Otherwise the text goes into a plain Paragraph.
                        if (dateChanged)
                            HandleDateChangeMarker(writer, printStateMapping, columnStyle, columnText);
                        else
                            writer.WriteElementString(ParagraphElementName, columnText);
                    }
                    
                    writer.WriteEndElement(TableCellElementName);
                }
                writer.WriteEndElement(TableRowElementName);
            }
            writer.WriteEndElement(TableRowGroupElementName);
        }

        /// <summary>
        /// Returns true only when the cell parses to a different calendar day than currentDate
        /// (compared by short date string), and in that case moves currentDate to the new value.
        /// Example: if currentDate is 10:00 on some day, a cell at 10:05 on the same day becomes
        /// its long time string and the method returns false. A cell on the next day keeps its full
        /// text, becomes the new currentDate, and the method returns true.
        /// </summary>
        private static bool HandleTimestamps(ref string columnText, ref DateTime currentDate)
        {
            bool changeOfDate = false;
            DateTime dateTime;
            // A cell that does not parse leaves dateTime at MinValue. Both checks below then fail,
            // and the text is left unchanged.
            DateTime.TryParse(columnText, out dateTime);

            // Show only time if the current date is same as the row date
            if (dateTime != DateTime.MinValue && dateTime != currentDate &&
                dateTime.ToShortDateString() == currentDate.ToShortDateString())
            {
                // A cell exactly equal to currentDate keeps its full text, because the dateTime !=
                // currentDate test fails.
                columnText = dateTime.ToLongTimeString();
            }

            // Show both time and date whenever there is change in dates, and update
            // the current date to keep track of the row date/time
            if (dateTime != DateTime.MinValue && dateTime.ToShortDateString() != currentDate.ToShortDateString())
            {
                // The first check compared against the old currentDate, so a cell that starts a
                // new day is never shortened to a time.
                currentDate = dateTime;
                changeOfDate = true;
            }
            return changeOfDate;
        }

        /// <summary>
        /// Uses the mapping's dateChangeMarkerStyle when it holds a non-null entry, and otherwise
        /// falls back to the cell's own position style.
        /// </summary>
        private static void HandleDateChangeMarker(TextWriter writer, Dictionary<PrintState, PrintStateStyle> printStateMapping, PrintStateStyle pss, string columnText)
        {
            PrintStateStyle dcmStyle = pss;
            if (!printStateMapping.TryGetValue(PrintState.dateChangeMarkerStyle, out dcmStyle) || dcmStyle == null)
                dcmStyle = pss;
            writer.WriteStartElementStart(ParagraphElementName);
            writer.WriteAttributeString(StyleAttributeName, dcmStyle.Style);
            writer.WriteStartElementEnd();
            // TextWriter.Write emits the text as it is, which is why the cell text was escaped
            // beforehand.
            writer.Write(columnText);
            writer.WriteEndElement(ParagraphElementName);
        }

        /// <summary>
        /// Wraps a centred TextBlock in a BlockUIContainer and rotates it through LayoutTransform.
        /// Unlike a RenderTransform, a LayoutTransform makes WPF lay out the rotated size, so the
        /// header cell grows taller to fit the text.
        /// </summary>
        private static void HandleRotatedTableCell(TextWriter writer, string columnText)
        {
            writer.WriteStartElement(BlockUIContainerElementName);
            writer.WriteStartElementStart(TextBlockElementName);
            writer.WriteAttributeString(TextAttributeName, columnText);
            writer.WriteAttributeString(HorizontalAlignmentAttributeName, "Center");
            writer.WriteStartElementEnd();
            writer.WriteStartElement(TextBlockLayoutTransformElementName);
            writer.WriteStartElementStart(RotateTransformElementName);
            writer.WriteAttributeString(AngleAttributeName, RotatedHeaderFlipDegree);
            writer.WriteStartElementEnd();

            writer.WriteEndElement(RotateTransformElementName);
            writer.WriteEndElement(TextBlockLayoutTransformElementName);
            writer.WriteEndElement(TextBlockElementName);
            writer.WriteEndElement(BlockUIContainerElementName);
        }

        /// <summary>
        /// The ampersand must be replaced first. Doing it later would turn the "&amp;lt;" and
        /// "&amp;gt;" produced here into "&amp;amp;lt;" and "&amp;amp;gt;".
        /// </summary>
        private static void HandleTextSpecialChars(ref string text)
        {
            //to handle the internal datamatrix entry "- <40" Number less than operator is encoded into WPF table to display as "- <4...rest cut off".
            text = text.Replace("&", "&amp;");
            text = text.Replace("<", "&lt;");
            text = text.Replace(">", "&gt;");
        }

        /// <summary>
        /// Maps a cell's position to a PrintState key and looks that key up in the caller's
        /// mapping.
        /// </summary>
        private static PrintStateStyle FindPrintState(Dictionary<PrintState, PrintStateStyle> printStateMapping, bool isHeader, int rowIndex, int rowCount, int colIndex, int colCount)
        {
            PrintState state = PrintState.Unused;
            bool isOdd;
            if (isHeader)
            {
                //header
                switch (colIndex)
                {
                    //left
                    case 0:
                        state = PrintState.headerLeftStyle;
                        break;
                    //middle or right
                    default:
                        state = PrintState.headerRightStyle;
                        break;
                }
                // Overrides the left style when column 0 is also the last column. A single-column
                // table therefore gets the right style in its only column.
                if (colIndex == (colCount - 1))
                {
                    state = PrintState.headerRightStyle;
                }
            }
            else
            {
                //table content
                isOdd = ((rowIndex % 2) == 0);
                // isOdd is true for even indices, which are the 1st, 3rd, 5th rows counting from
                // one. The first body row therefore uses the odd styles.
                switch (colIndex)
                {
                    //left
                    case 0:
                        state = (isOdd) ? PrintState.oddRowLeftStyle : PrintState.evenRowLeftStyle;
                        break;

                    //middle or right
                    default:
                        state = (isOdd) ? PrintState.oddRowRightStyle : PrintState.evenRowRightStyle;
                        break;
                }

                if (colIndex == (colCount - 1))
                {
                    state = (isOdd) ? PrintState.oddRowRightStyle : PrintState.evenRowRightStyle;
                }
            }

            PrintStateStyle printStateStyle = null;
            printStateMapping.TryGetValue(state, out printStateStyle);
            // A key that is missing or maps to null yields an empty style, so the caller writes no
            // optional attributes for that cell.
            return printStateStyle ?? new PrintStateStyle();
        }
    }
}
