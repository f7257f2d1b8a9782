/*
 * Writes export entries as a rich text document through an RTF builder. Each entry gets a title
 * line in 20-point Arial, followed by a bordered table whose first row holds the column names and
 * whose remaining rows hold the formatted cell values. Column alignments are worked out once per
 * entry while building the header and reused for every data row. The whole document is held in the
 * builder and written to the file in one step at the end.
 */
using System.Collections.Generic;
using System.IO;
using RTF;
using System.Windows.Forms;
using System.Drawing;
using MIREVEX.CommonClasses;
using DynamicListView = MIREVEX.CommonClasses.DynamicListView;

namespace MIREVEX.ExportManager
{
    public class ExportToRTF
    {
        private static int _progress = 0;
        internal static void WriteData(List<ExportEntry> exportEntries, string filename)
        {
            RTFBuilderbase rs = new RTFBuilder();
            // Counts data rows across all entries; after each row it is passed to
            // QExportManager.UpdateProgress.
            _progress = 0;

            foreach (ExportEntry entry in exportEntries)
            {
                DynamicListView.DataMatrix dataGrid = entry.DataTable;

                rs.FontSize(20).Font(RTFFont.Arial).AppendLine(entry.Title);

                rs.Reset();
                rs.AppendPara();

                List<string> headerRow = new List<string>();
                // One alignment per column; AddRow reads it by cell index for the header and for
                // every data row.
                RTFAlignment[] alignments = new RTFAlignment[dataGrid.Columns.Count];
                for (int col = 0; col < dataGrid.Columns.Count; col++)
                {
                    DynamicListView.MatrixColumn column = dataGrid.Columns[col];
                    headerRow.Add(column.Name);
                    alignments[col] = ConvertToRTFAlign(column.Alignment);
                }
                AddRow(rs, headerRow.ToArray(), alignments);

                List<string> newRow = new List<string>();
                foreach (List<object> row in dataGrid.Rows)
                {
                    QExportManager.UpdateProgress(++_progress);

                    newRow.Clear();
                    for (int col = 0; col < dataGrid.Columns.Count; col++)
                    {
                        var column = dataGrid.Columns[col];
                        // Each value goes through its column's format string; a null value formats
                        // as an empty string.
                        var r = string.Format(column.StringFormat, row[col]);
                        newRow.Add(r);
                    }
                    AddRow(rs, newRow.ToArray(), alignments);
                }

                rs.Reset();
                rs.AppendPara();
            }

            using(StreamWriter sw = new StreamWriter(filename))
            {
                // TextWriter.Write(object) writes the builder's ToString() result, and the
                // StreamWriter overwrites any existing file.
                sw.Write(rs);
            }
        }

        private static RTFAlignment ConvertToRTFAlign(DynamicListView.MatrixColumn.ColumnAlignment columnAlignment)
        {
            // Alignments not matched below stay middle-left.
            RTFAlignment align = RTFAlignment.MiddleLeft;

            switch (columnAlignment)
            {
                case DynamicListView.MatrixColumn.ColumnAlignment.Left:
                    align = RTFAlignment.MiddleLeft;
                    break;
                case DynamicListView.MatrixColumn.ColumnAlignment.Center:
                    align = RTFAlignment.MiddleCenter;
                    break;
                case DynamicListView.MatrixColumn.ColumnAlignment.Right:
                    align = RTFAlignment.MiddleRight;
                    break;
            }

            return align;
        }

        private static void AddRow(RTFBuilderbase sb, string[] rowData, RTFAlignment[] align)
        {
            Padding cellPadding = new Padding { All = 50 };

            // Every row uses the same definition: width 88, 50-unit padding and a 15-unit border
            // on all sides, in the builder's own units.
            RTFRowDefinition rowDef = new RTFRowDefinition(88, RTFAlignment.TopLeft, RTFBorderSide.All, 15, SystemColors.WindowText, cellPadding);

            RTFCellDefinition[] cellDef = new RTFCellDefinition[rowData.Length];
            for (int cell = 0; cell < rowData.Length; cell++)
            {
                // Each cell takes an equal integer share of 88, so 5 columns get 17 each (85 in
                // total) and 3 columns get 29; align needs at least one entry per value.
                cellDef[cell] = new RTFCellDefinition(88 / rowData.Length, align[cell], RTFBorderSide.None, 1, Color.Black, Padding.Empty);
            }

            int x = 0;
            // Cells are filled in order with one value per cell definition, so x stays in step
            // with rowData.
            foreach (RTFBuilderbase ss in sb.EnumerateCells(rowDef, cellDef))
            {
                ss.Append(rowData[x++]);
            }
        }
    }
}
