using System;
using System.Collections.Generic;
using System.IO;
using BralaNex.Diagnostics;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using MIREVEX.CommonClasses.DynamicListView;

namespace MIREVEX.ExportManager
{
    internal class ExportToPDF
    {
        #region Setters

        const double PixelsPerInch = 96;

        static readonly XBrush TableBorderColor = XBrushes.Black;
        static readonly XBrush AltRowColor = XBrushes.AliceBlue;
        static readonly XBrush TableHeaderColor = XBrushes.PaleGoldenrod;

        static double TopMarginInInches = 0.5;
        static double BottomMarginInInches = 0.5;
        static double LeftMarginInInches = 0.5;
        static double RightMarginInInches = 0.5;
        static double DefaultColumnWidthInInches = 1;

        static int TopMargin = Convert.ToInt32(TopMarginInInches * PixelsPerInch);
        static int BottomMargin = Convert.ToInt32(BottomMarginInInches * PixelsPerInch);
        static int LeftMargin = Convert.ToInt32(LeftMarginInInches * PixelsPerInch);
        static int RightMargin = Convert.ToInt32(RightMarginInInches * PixelsPerInch);
        static int DefaultColumnWidth = Convert.ToInt32(DefaultColumnWidthInInches * PixelsPerInch);

        #endregion

        #region Privates

        //Trace switch for tracing in this file.
        static readonly ExTraceSwitch trace = new ExTraceSwitch("AllelinDbTraceSwitch", "MIREVEX.ExportManager.ExportToPDF Traces.");

        /// <summary>
        /// Definitions for the two fonts used in the table.
        /// </summary>
        static XFont _normalFont = new XFont("Verdana", 10, XFontStyle.Regular);
        static XFont _boldFont = new XFont("Verdana", 10, XFontStyle.Bold);

        static Dictionary<MatrixColumn.ColumnAlignment, XStringFormat> Formats = new Dictionary
                                                                                    <MatrixColumn.ColumnAlignment
                                                                                    , XStringFormat>();
        private static int _progress = 0;





        #endregion

        static ExportToPDF()
        {
            Formats.Add(MatrixColumn.ColumnAlignment.Center, new XStringFormat { Alignment = XStringAlignment.Center });
            Formats.Add(MatrixColumn.ColumnAlignment.Left, new XStringFormat { Alignment = XStringAlignment.Near });
            Formats.Add(MatrixColumn.ColumnAlignment.Right, new XStringFormat { Alignment = XStringAlignment.Far });
        }

        internal static void WriteData(List<ExportEntry> exportEntries, string filename)
        {
            int maxRows = 0;
            foreach (ExportEntry exportEntry in exportEntries)
            {
                int rowCount = exportEntry.DataTable.Rows.Count;
                maxRows = Math.Max(maxRows, rowCount);
            }

            // To make the PDF Export robust, we will use a comma separated value file for entries with more than 10,000 entries.
            // With fewer rows it will be easier and faster to process the table entries inside the DataMatrix.
            bool useCSVExportForPerformance = maxRows > 10000;

            ConvertStorage stor = new ConvertStorage();

            stor.RowCount = 0;
            stor.GenerationDate = DateTime.Now.ToString();

            // Space the print content down below the top margin
            stor.CurrentY = TopMargin;
            stor.CurrentX = LeftMargin;

            // Create New Document
            stor.Document = new PdfDocument();
            stor.Document.Info.Title = Path.GetFileNameWithoutExtension(filename);

            // we dont want to print the bookmarks if we only have one sheet because then we will just end up with an extra page with the same title on it.
            stor.AddBookmark = (exportEntries.Count > 1);

            _progress = 0;


            if (!useCSVExportForPerformance)
            {
                for (int i = 0; i < exportEntries.Count; i++)
                {
                    ExportEntry entry = exportEntries[i];

                    // start with a new page
                    stor.Page = null;
                    stor.Title = entry.Title;
                    stor.Columns = entry.DataTable.Columns;

                    // figure out column widths.
                    stor.ActualWidths = CalculateColumnWidths(stor.Columns, _boldFont);

                    AddTableNoCSVRequired(stor, entry);
                }
            }
            else
            {
                List<String> tempFiles = new List<string>();
                List<String> titles = new List<string>();
                List<List<MatrixColumn>> columns = new List<List<MatrixColumn>>();

                try
                {
                    for (int i = 0; i < exportEntries.Count; i++)
                    {
                        ExportEntry entry = exportEntries[i];
                        titles.Add(entry.Title);
                        columns.Add(entry.DataTable.Columns);

                        String tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                        tempFiles.Add(tempFile);
                        ExportToCSV.WriteData(new List<ExportEntry>() { entry }, tempFile);
                    }

                    exportEntries.Clear();

                    for (int i = 0; i < tempFiles.Count; i++)
                    {
                        string tempFile = tempFiles[i];

                        // start with a new page
                        stor.Page = null;
                        stor.Title = titles[i];
                        stor.Columns = columns[i];

                        // figure out column widths.
                        stor.ActualWidths = CalculateColumnWidths(stor.Columns, _boldFont);

                        AddTableUsingCSV(stor, tempFile);
                    }
                }
                finally
                {
                    foreach (String tempFile in tempFiles)
                    {
                        if (File.Exists(tempFile))
                        {
                            File.Delete(tempFile);
                        }
                    }
                }
            }

            stor.Document.Save(filename);

        }

        private static void AddTableUsingCSV(ConvertStorage stor, string tempFile)
        {
            using (StreamReader sr = new StreamReader(tempFile))
            {
                // ignore the header read
                sr.ReadLine();

                string line;
                // Read and process lines from the file until the end of the file is reached.
                while ((line = sr.ReadLine()) != null)
                {
                    QExportManager.UpdateProgress(++_progress);
                    string[] values = ExportToCSV.ExtractLine(line);
                    ProcessLine(stor, values);
                }

                // an empty table still gets its own page with title and header
                if (stor.Page == null)
                {
                    FindGraphics(stor, _boldFont);
                }
            }
        }

        private static void AddTableNoCSVRequired(ConvertStorage stor, ExportEntry entry)
        {
            foreach (List<object> values in entry.DataTable.Rows)
            {
                QExportManager.UpdateProgress(++_progress);
                ProcessLine(stor, values.ToArray());
            }

            // an empty table still gets its own page with title and header
            if (stor.Page == null)
            {
                FindGraphics(stor, _boldFont);
            }
        }

        private static void ProcessLine(ConvertStorage stor, object[] rowData)
        {
            stor.CurrentX = LeftMargin;

            // this method handles the scenario where we have to go to another page because the current page is filled
            // or we need to print a new page for this sheet
            FindGraphics(stor, _boldFont);

            // rows use the height of the regular font
            int rowHeight = _normalFont.Height;

            for (int cellIndex = 0; cellIndex < stor.Columns.Count; cellIndex++)
            {
                MatrixColumn column = stor.Columns[cellIndex];
                int width = stor.ActualWidths[cellIndex];
                string cell = String.Format(column.StringFormat, rowData[cellIndex]);

                XStringFormat format = Formats[column.Alignment];

                XRect rect = new XRect(stor.CurrentX, stor.CurrentY, width, rowHeight);

                // fill every other row with the alternate row color
                if (stor.RowCount % 2 == 1)
                {
                    stor.Gfx.DrawRectangle(AltRowColor, rect);
                }

                // important: draw string after rectangle so it will be on top of the background color
                stor.Gfx.DrawString(cell, _normalFont, XBrushes.Black, rect, format);

                // Set the Left for the next cell
                stor.CurrentX += width;
            }

            // new table body row
            stor.RowCount++;

            // Set the cursor down for the next line
            stor.CurrentY += rowHeight;
        }

        private static void FindGraphics(ConvertStorage stor, XFont font)
        {
            // to decide whether we need a new bookmark i.e. we are at the first page, but we have not drawn a title yet.
            bool bookmarkPending = stor.Page == null && stor.AddBookmark;

            if (stor.Page == null || stor.CurrentY > (Double)stor.Page.Height - TopMargin)
            {
                // CurrentY will get reset, but we need its current state after this "if"
                stor.Page = stor.Document.AddPage();
                stor.Gfx = XGraphics.FromPdfPage(stor.Page);

                stor.CurrentY = TopMargin;
                stor.CurrentX = LeftMargin;

                // Draw the page title
                DrawTitle(stor);

                // decide to create a bookmark
                if (bookmarkPending)
                {
                    stor.Document.Outlines.Add(stor.Title, stor.Page, true);
                }

                // start a new table
                int rowHeight = font.Height;
                for (int i = 0; i < stor.Columns.Count; i++)
                {
                    // width: get from width array
                    int width = stor.ActualWidths[i];
                    MatrixColumn column = stor.Columns[i];

                    XRect rect = new XRect(stor.CurrentX, stor.CurrentY, width, rowHeight);

                    // fill table header cell, and print its content afterwards
                    stor.Gfx.DrawRectangle(TableHeaderColor, rect);
                    stor.Gfx.DrawString(stor.Columns[i].Name, font, XBrushes.Black, rect, Formats[column.Alignment]);

                    // Set the Left for the next cell
                    stor.CurrentX += width;
                }

                // End of header cells, go down a bit for the content
                stor.CurrentY += rowHeight;
                stor.CurrentX = LeftMargin;
            }
        }

        /// <summary>
        /// Small subroutine to draw a summary text and number of current page at certain positions at the top of the page.
        /// </summary>
        private static void DrawTitle(ConvertStorage stor)
        {
            XRect rect = new XRect(new XPoint(), stor.Gfx.PageSize);

            // adjust rectangle to desired size for each text cell
            rect.Inflate(-10, -15);

            // some WSIWYG text formatting
            XFont font = new XFont("Verdana", 14, XFontStyle.Bold);
            stor.Gfx.DrawString(stor.Title, font, XBrushes.MidnightBlue, rect, XStringFormats.TopCenter);

            rect.Offset(0, 5);
            font = new XFont("Verdana", 8, XFontStyle.Italic);
            XStringFormat format = new XStringFormat();
            format.Alignment = XStringAlignment.Near;
            format.LineAlignment = XLineAlignment.Far;
            stor.Gfx.DrawString("Created on " + stor.GenerationDate, font, XBrushes.Black, rect, format);

            // draw the page number
            font = new XFont("Verdana", 8, XFontStyle.Regular);   // reset font
            format.Alignment = XStringAlignment.Center;
            stor.Gfx.DrawString(stor.Document.PageCount.ToString(), font, XBrushes.DarkOrchid, rect, format);
        }

        /// <summary>
        /// This method tries to determine our column widths. The pdf export handles its columns differently than the other methods
        /// because we need to figure out all of the column widths before we write the data. The size is based on the column's display width
        /// and if that is set to zero we will just use the default size.
        /// </summary>
        /// <param name="columns">Contains the columns information which we can use to grab the width information from.</param>
        /// <param name="font">The font used for the table headers.</param>
        /// <returns>The width of each column.</returns>
        private static List<int> CalculateColumnWidths(List<MatrixColumn> columns, XFont font)
        {
            List<int> ret = new List<int>();

            for (int i = 0; i < columns.Count; i++)
            {
                MatrixColumn column = columns[i];
                int columnWidth = column.DisplayWidth;
                if (columnWidth == 0)
                {
                    columnWidth = DefaultColumnWidth;
                }

                ret.Add(columnWidth);
            }

            return ret;
        }

        /// <summary>
        /// Needs to be kept internal in the inter-method pass because it internally contains classes we want to keep internal.
        /// </summary>
        private class ConvertStorage
        {
            public bool AddBookmark;
            public PdfDocument Document;
            public PdfPage Page;
            public XGraphics Gfx;
            public string Title;

            public int CurrentX;
            public int CurrentY = int.MaxValue;
            public string GenerationDate;

            public int RowCount = 0;

            public List<MatrixColumn> Columns;

            public List<int> ActualWidths;

        }

    }

}
