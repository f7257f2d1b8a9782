/*
 * Builds a binary .xls workbook with NPOI from a list of export entries, stacking every entry on
 * one worksheet named after the output file. WriteData creates the workbook, and
 * CreateStylesFontsAndAllThatGoodStuff then fills the static font and style fields.
 * PopulateWorksheet and FindAppropriateCellStyle read those fields while writing each entry's
 * title, header and data rows. PopulateWorksheet returns how many rows it used, so the next entry
 * starts below it, and rows past the format's row limit are dropped. Because the styles and the
 * progress counter are static, two exports must not run at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NPOI.HPSF;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.POIFS.FileSystem;
using MIREVEX.CommonClasses;
using DynamicListView = MIREVEX.CommonClasses.DynamicListView;
using SSUT = NPOI.SS.Util;
using BralaNex.Diagnostics;

namespace  MIREVEX.ExportManager
{
    class ExportToExcel
    {
        #region "class variables"
        /// <summary>
        /// Excel caps a worksheet name at 31 characters.
        /// </summary>
        private const int MAX_EXCEL_TITLE_LENGTH = 31;
        private const int FUDGE_FOR_UNIQUE_TITLE = 4;
        /// <summary>
        /// Highest zero-based row index written; the .xls format holds 65,536 rows, indexes 0
        /// through 65535.
        /// </summary>
        private const int MAX_EXCEL_ROWS_ALLOWED_BY_MS = 65535;
        /// <summary>
        /// Sheet titles are cut to 27 characters, which is 31 less 4.
        /// </summary>
        private const int MAX_TITLE_LENGTH = MAX_EXCEL_TITLE_LENGTH - FUDGE_FOR_UNIQUE_TITLE;
        private static readonly string UniqueCountFormat = "_{0:" + new string('0', 3) + "}";
        private static readonly char[] VerbotenChars = { ':', '\\', '/', '?', '*', '[', ']' };
        private static readonly ExTraceSwitch trace = new ExTraceSwitch("AllelinDbTraceSwitch", "MIREVEX.ExportManager.ExportToExcel Traces.");
        /// <summary>
        /// Counts data rows across all entries of one export; it is reset in WriteData and passed
        /// to QExportManager.UpdateProgress after each row.
        /// </summary>
        private static int _progress = 0;

        /// <summary>
        /// These fonts and styles belong to the workbook built by the latest WriteData call and are
        /// rebuilt on every call.
        /// </summary>
        private static NPOI.SS.UserModel.IFont _titleCellFont;
        private static NPOI.SS.UserModel.IFont _headerCellFont;
        private static NPOI.SS.UserModel.ICellStyle _titleCellStyle;
        private static NPOI.SS.UserModel.ICellStyle _headerCellStyle;

        private static NPOI.SS.UserModel.ICellStyle _generalLeftJustifiedStyle;
        private static NPOI.SS.UserModel.ICellStyle _generalCenterJustifiedStyle;
        private static NPOI.SS.UserModel.ICellStyle _generalRightJustifiedStyle;

        private static NPOI.SS.UserModel.ICellStyle _textLeftJustifiedStyle;
        private static NPOI.SS.UserModel.ICellStyle _textCenterJustifiedStyle;
        private static NPOI.SS.UserModel.ICellStyle _textRightJustifiedStyle;

        private static NPOI.SS.UserModel.ICellStyle _dateLeftJustifiedStyle;
        private static NPOI.SS.UserModel.ICellStyle _dateCenterJustifiedStyle;
        private static NPOI.SS.UserModel.ICellStyle _dateRightJustifiedStyle;

        private static NPOI.SS.UserModel.ICellStyle _numberLeftJustifiedStyle;
        private static NPOI.SS.UserModel.ICellStyle _numberCenterJustifiedStyle;
        private static NPOI.SS.UserModel.ICellStyle _numberRightJustifiedStyle;
        #endregion

        #region "Main Export Code"
        /// <summary>
        /// Constant true: the workbook is written by NPOI, and nothing here calls an installed
        /// spreadsheet program.
        /// </summary>
        public static bool IsExcelAvailable
        { get {return true; }}

        internal static void WriteData( List<ExportEntry> exportEntries, string filename)
        {
            // The sheet name comes from the file name, e.g. report.xls gives report.
            string title = FixWorksheetTitle(System.IO.Path.GetFileNameWithoutExtension(filename));
            _progress = 0;

            // HSSFWorkbook writes the older binary .xls format, which is where the 65,535
            // row-index limit comes from.
            NPOI.HSSF.UserModel.HSSFWorkbook hssfworkbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
                    
            // Styles must exist before any PopulateWorksheet call, because every cell it writes
            // takes one of them.
            CreateStylesFontsAndAllThatGoodStuff(hssfworkbook);
            
            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();

            dsi.Company = "Example Acoustics Inc.";
            hssfworkbook.DocumentSummaryInformation = dsi;

            //
            // create new worksheet
            //
            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            si.Subject = System.IO.Path.GetFileNameWithoutExtension(filename);
            hssfworkbook.SummaryInformation = si;

            // A single worksheet holds all entries, one block below the other.
            ISheet sheet = hssfworkbook.CreateSheet(title);

            int rowStart = 0;
            for (int index = 0; index < exportEntries.Count; index++)
            {
                ExportEntry entry = exportEntries[index];
                // Adds the rows used by this entry, so the next entry's title lands below it.
                rowStart += PopulateWorksheet(hssfworkbook, sheet, entry, rowStart);
            }

            //
            // write the workbook to the output stream
            // close our file
            using (FileStream file = new FileStream(filename, FileMode.Create))
            {
                // The file was opened with FileMode.Create, so an existing file of that name is
                // overwritten; the using block disposes the stream.
                hssfworkbook.Write(file);
                file.Close();
            }
        }

        /// <summary>
        /// Creates two bold Arial fonts (14 pt for titles, 12 pt for headers), a bordered title
        /// style and a centered header style. It then creates a left, center and right style for
        /// each of four data formats: General, text (@), a date-time pattern and whole numbers (0).
        /// </summary>
        private static void CreateStylesFontsAndAllThatGoodStuff(HSSFWorkbook wb)
        {
            _titleCellFont = wb.CreateFont();
            _titleCellFont.FontName = "Arial";
            _titleCellFont.FontHeightInPoints = 14;
            _titleCellFont.Boldweight = (short)FontBoldWeight.Bold;
            _titleCellFont.Color = HSSFColor.Black.Index;

            _headerCellFont = wb.CreateFont();
            _headerCellFont.FontName = "Arial";
            _headerCellFont.FontHeightInPoints = 12;
            _headerCellFont.Boldweight = (short)FontBoldWeight.Bold;
            _headerCellFont.Color = HSSFColor.Black.Index;

            _titleCellStyle = wb.CreateCellStyle();
            // "@" is the built-in text format, so the title is shown exactly as written.
            _titleCellStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("@");
            _titleCellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;
            _titleCellStyle.BorderBottom = BorderStyle.Thin;
            _titleCellStyle.BorderLeft = BorderStyle.Thin;
            _titleCellStyle.BorderRight = BorderStyle.Thin;
            _titleCellStyle.BorderTop = BorderStyle.Thin;

            _headerCellStyle = wb.CreateCellStyle();
            _headerCellStyle.DataFormat = HSSFDataFormat.GetBuiltinFormat("@");
            _headerCellStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

            // General shows values without a fixed number or date pattern.
            short generalDataFormatIndex = HSSFDataFormat.GetBuiltinFormat("General");


            // General Justified styles
            _generalLeftJustifiedStyle = wb.CreateCellStyle();
            _generalLeftJustifiedStyle.DataFormat = generalDataFormatIndex;
            _generalLeftJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;

            _generalCenterJustifiedStyle = wb.CreateCellStyle();
            _generalCenterJustifiedStyle.DataFormat = generalDataFormatIndex;
            _generalCenterJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

            _generalRightJustifiedStyle = wb.CreateCellStyle();
            _generalRightJustifiedStyle.DataFormat = generalDataFormatIndex;
            _generalRightJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;

            short textDataFormatIndex = HSSFDataFormat.GetBuiltinFormat("@");


            // Text Justifed styles
            _textLeftJustifiedStyle = wb.CreateCellStyle();
            _textLeftJustifiedStyle.DataFormat = textDataFormatIndex;
            _textLeftJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;

            _textCenterJustifiedStyle = wb.CreateCellStyle();
            _textCenterJustifiedStyle.DataFormat = textDataFormatIndex;
            _textCenterJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

            _textRightJustifiedStyle = wb.CreateCellStyle();
            _textRightJustifiedStyle.DataFormat = textDataFormatIndex;
            _textRightJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;

            // Custom patterns get their index from the workbook's data format table, while
            // built-ins are looked up with GetBuiltinFormat.
            short dateDataFormatIndex = wb.CreateDataFormat().GetFormat("m/d/yyyy h:mm:ss");


            // Date Justifed styles
            _dateLeftJustifiedStyle = wb.CreateCellStyle();
            _dateLeftJustifiedStyle.DataFormat = dateDataFormatIndex;
            _dateLeftJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;

            _dateCenterJustifiedStyle = wb.CreateCellStyle();
            _dateCenterJustifiedStyle.DataFormat = dateDataFormatIndex;
            _dateCenterJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

            _dateRightJustifiedStyle = wb.CreateCellStyle();
            _dateRightJustifiedStyle.DataFormat = dateDataFormatIndex;
            _dateRightJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;

            // Number Justifed styles
            short numberDataFormatIndex = wb.CreateDataFormat().GetFormat("0");

            // Format "0" shows numbers rounded to whole values, e.g. 2.6 displays as 3 while the
            // cell keeps 2.6.
            _numberLeftJustifiedStyle = wb.CreateCellStyle();
            _numberLeftJustifiedStyle.DataFormat = numberDataFormatIndex;
            _numberLeftJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Left;

            _numberCenterJustifiedStyle = wb.CreateCellStyle();
            _numberCenterJustifiedStyle.DataFormat = numberDataFormatIndex;
            _numberCenterJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;

            _numberRightJustifiedStyle = wb.CreateCellStyle();
            _numberRightJustifiedStyle.DataFormat = numberDataFormatIndex;
            _numberRightJustifiedStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Right;

        }


        /// <summary>
        /// Returns the number of row it populated to the worksheet
        /// </summary>
        /// <param name="wb"></param>
        /// <param name="ws"></param>
        /// <param name="entry"></param>
        /// <param name="rowStart"></param>
        /// <returns>How many rows it added to the worksheet.</returns>
        private static int PopulateWorksheet(HSSFWorkbook wb, ISheet ws, ExportEntry entry, int rowStart)
        {
            // Once an earlier entry has passed the row limit, later entries write nothing and add
            // 0 rows.
            if (rowStart > MAX_EXCEL_ROWS_ALLOWED_BY_MS)
            {
                return 0;
            }

            var title = entry.Title;
            DynamicListView.DataMatrix dataTable = entry.DataTable;

            int index = rowStart;
            // The title goes in column 0 of the block's first row.
            IRow row = ws.CreateRow(index);
            index++;

            //
            // the title row
            //
            ICell titleCell = row.CreateCell(0);
            HSSFRichTextString titleRich = new HSSFRichTextString(title);
            // The font is applied to the rich text itself; the title style only sets the text
            // format, alignment and borders.
            titleRich.ApplyFont(_titleCellFont);
            titleCell.SetCellValue(titleRich);
            titleCell.CellStyle = _titleCellStyle;


            //
            // The Header Row
            //
            index++;
            // After the second increment the header sits two rows below the title, leaving one
            // blank row: with rowStart 0, the title is row 0, row 1 is empty and the header is row
            // 2.
            IRow cellHeaderRow = ws.CreateRow(index);

            for (int colCount = 0; colCount < dataTable.Columns.Count; colCount++)
            {
                ICell headerCell = cellHeaderRow.CreateCell(colCount);
                HSSFRichTextString headerRich = new HSSFRichTextString(dataTable.Columns[colCount].Name);

                // With HasHeaderStyle, headers get the bold header font and the centered style.
                // Otherwise they take the column's own alignment with the text style, since the
                // value passed is the column name, a string.
                if (entry.HasHeaderStyle)
                {
                    headerRich.ApplyFont(_headerCellFont);
                    headerCell.CellStyle = _headerCellStyle;
                }
                else
                {
                    headerCell.CellStyle = FindAppropriateCellStyle(dataTable.Columns[colCount], dataTable.Columns[colCount].Name);
                }

                headerCell.SetCellValue(headerRich);
            }

            for (int rowCount = 0; rowCount < dataTable.Rows.Count; rowCount++)
            {
                // Progress counts every source row, including rows dropped at the limit.
                QExportManager.UpdateProgress(++_progress);

                index++;
                // A row that would pass index 65535 is not created, and the rest of this entry's
                // rows are skipped.
                if (index > MAX_EXCEL_ROWS_ALLOWED_BY_MS)
                {
                    break;
                }
                IRow cellDataRow = ws.CreateRow(index);

                List<object> tmp = dataTable.Rows[rowCount];
                for (int colCount = 0; colCount < dataTable.Columns.Count; colCount++)
                {
                    DynamicListView.MatrixColumn col = dataTable.Columns[colCount];
                    object val = tmp[colCount];
                    // Null and DBNull both become an empty string, so they get a text style and
                    // are written as empty text.
                    if ((val == null) || (val == DBNull.Value))
                    {
                        val = string.Empty;
                    }

                    ICell cell = cellDataRow.CreateCell(colCount);
                    // The style is picked from the value before the type dispatch below, so a
                    // style and a cell type are chosen from the same value.
                    cell.CellStyle = FindAppropriateCellStyle(col, val);

                    Type valType = val.GetType();

                    if (valType == typeof(bool))
                    {
                        cell.SetCellValue((bool)val);
                        cell.SetCellType(CellType.Boolean);
                    }
                    else if (valType == typeof(DateTime))
                    {
                        // The DateTime is stored as a numeric serial date; the date style makes it
                        // display as m/d/yyyy h:mm:ss.
                        cell.SetCellValue((DateTime)val);
                        cell.SetCellType(CellType.Numeric);
                    }
                    else if (valType == typeof(TimeSpan))
                    {
                        cell.SetCellValue(((TimeSpan)val).ToString());
                        cell.SetCellType(CellType.String);
                    }
                    else if (valType == typeof(string))
                    {
                        cell.SetCellValue((string)val);
                        cell.SetCellType(CellType.String);
                    }
                    else
                    {
                        cell.SetCellValue(Convert.ToDouble(val));
                        cell.SetCellType(CellType.Numeric);
                    }
                }
            }

            // Auto-sizes each column that has a header cell, measured over everything already in
            // the sheet.
            for (IEnumerator rit = cellHeaderRow.GetEnumerator(); rit.MoveNext(); )
            {
                HSSFCell hCell = (HSSFCell)rit.Current;
                ws.AutoSizeColumn(hCell.ColumnIndex);

            }

            // Trace for 3 data rows at rowStart 0: index ends at 5 (title at 0, header at 2, data
            // at 3–5), so 7 is returned and the next title goes at row 7, leaving row 6 blank.
            return index - rowStart + 2; // plus two for the title row and the nonexisted first row in XL

        }

        /// <summary>
        /// Picks one of the twelve data styles from the column alignment and the value's runtime
        /// type. Strings get text, doubles get the whole-number format and DateTime gets the date
        /// format. Anything else, such as int or bool, gets General, and unlisted alignments fall
        /// to the right-aligned set.
        /// </summary>
        private static ICellStyle FindAppropriateCellStyle(DynamicListView.MatrixColumn col, object val)
        {
            ICellStyle cellStyle = null;

            // Null is treated as a string, so it gets the text style.
            if (val == null)
            {
                val = String.Empty;
            }

            switch (col.Alignment)
            {
                case DynamicListView.MatrixColumn.ColumnAlignment.Left:
                    if (val is string)
                    {
                        cellStyle = _textLeftJustifiedStyle;
                    }
                    else if (val is double)
                    {
                        cellStyle = _numberLeftJustifiedStyle;
                    }
                    else if (val is DateTime)
                    {
                        cellStyle = _dateLeftJustifiedStyle;
                    }
                    else
                    {
                        cellStyle = _generalLeftJustifiedStyle;
                    }
                    break;
                case DynamicListView.MatrixColumn.ColumnAlignment.Center:
                    if (val is string)
                    {
                        cellStyle = _textCenterJustifiedStyle;
                    }
                    else if (val is double)
                    {
                        cellStyle = _numberCenterJustifiedStyle;
                    }
                    else if (val is DateTime)
                    {
                        cellStyle = _dateCenterJustifiedStyle;
                    }
                    else
                    {
                        cellStyle = _generalCenterJustifiedStyle;
                    }
                    break;
                case DynamicListView.MatrixColumn.ColumnAlignment.Right:
                default:
                    if (val is string)
                    {
                        cellStyle = _textRightJustifiedStyle;
                    }
                    else if (val is double)
                    {
                        cellStyle = _numberRightJustifiedStyle;
                    }
                    else if (val is DateTime)
                    {
                        cellStyle = _dateRightJustifiedStyle;
                    }
                    else
                    {
                        cellStyle = _generalRightJustifiedStyle;
                    }
                    break;
            }

            return cellStyle;
        }

        /// <summary>
        /// Cuts the name to 27 characters first and then drops the seven characters Excel forbids
        /// in sheet names, so the result may be shorter: Q1: a/b becomes Q1 ab.
        /// </summary>
        private static string FixWorksheetTitle(string title)
        {
            if (title.Length > MAX_TITLE_LENGTH)
            {
                title = title.Substring(0, MAX_TITLE_LENGTH);
            }

            StringBuilder fixedTitle = new StringBuilder(MAX_TITLE_LENGTH);
            foreach (char c in title)
            {
                if (System.Array.IndexOf(VerbotenChars, c) == -1)
                {
                    fixedTitle.Append(c);
                }
            }

            return fixedTitle.ToString();
        }
        #endregion
    }

    /// <summary>
    /// One titled table to export; the constructor always sets HasHeaderStyle to true, so a plain
    /// header needs the public field changed afterwards.
    /// </summary>
    public class ExportEntry
    {
        public DynamicListView.DataMatrix DataTable;
        public string Title = string.Empty;
        public string ImageFile = string.Empty;
        public bool HasHeaderStyle = true;

        public ExportEntry(string title, string imageFile, DynamicListView.DataMatrix dataTable)
        {
            Title = title;
            ImageFile = imageFile;
            DataTable = dataTable;
            HasHeaderStyle = true;
        }
    }
}
