/*
 * Writes one shared log table through each export writer (CSV, XML, Excel, PDF and RTF) and reads
 * the file back with a matching parser to check titles, headers, escaping and cell formatting.
 * MakeEntries builds the table from a fixed start time, so every formatted timestamp in the
 * assertions is known in advance. The constructor creates a temporary folder and Dispose deletes
 * it; xUnit builds a new instance for each test, so each test writes into its own folder. The PDF
 * test installs a DejaVu font resolver on Unix before it writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.ExportManager;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using PdfSharp.Fonts;
using PdfSharp.Pdf.IO;
using Xunit;

namespace MIREVEX.Tests
{
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Row i is stamped i minutes after this time, so row 2 formats as "2024-03-01 08:02:00".
        /// </summary>
        static readonly DateTime Start = new DateTime(2024, 3, 1, 8, 0, 0);

        /// <summary>
        /// The GUID in the name keeps repeated or parallel runs from writing into the same folder.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "ExportTests_" + Guid.NewGuid().ToString("N"));

        public ExportTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Passing true also removes the exported files, which a plain delete of a non-empty
            // folder would refuse.
            Directory.Delete(_folder, true);
        }

        /// <summary>A log table as the panels hand it to the exports: a timestamp, a level and a note per row.</summary>
        static List<ExportEntry> MakeEntries(int rowCount)
        {
            var matrix = new DataMatrix();
            matrix.Columns.Add(new MatrixColumn { Name = "Time", StringFormat = "{0:yyyy-MM-dd HH:mm:ss}", DisplayWidth = 150, Alignment = MatrixColumn.ColumnAlignment.Left });
            // The "0.0" format keeps one decimal, so 81.0 is written as "81.0" rather than "81".
            matrix.Columns.Add(new MatrixColumn { Name = "Level (dB)", StringFormat = "{0:0.0}", Alignment = MatrixColumn.ColumnAlignment.Right });
            // With no StringFormat, the note text is written as it is.
            matrix.Columns.Add(new MatrixColumn { Name = "Note", Alignment = MatrixColumn.ColumnAlignment.Center });
            // The ampersand and angle bracket check escaping in the XML and RTF exports; i % 3
            // cycles them, so rows 0, 1 and 2 get "A & B", "<40" and "plain".
            string[] notes = { "A & B", "<40", "plain" };
            for (int i = 0; i < rowCount; i++)
            {
                // Levels climb by one per row: 80.5, 81.5, 82.5.
                matrix.Rows.Add(new List<object> { Start.AddMinutes(i), 80.5 + i, notes[i % notes.Length] });
            }
            // "Noise Levels" appears again as the Excel title cell, the XML element "Noise_Levels"
            // and the RTF title.
            return new List<ExportEntry> { new ExportEntry("Noise Levels", string.Empty, matrix) };
        }

        string PathOf(string name)
        {
            return Path.Combine(_folder, name);
        }

        [Fact]
        public void CsvHoldsTheHeaderAndTheFormattedRows()
        {
            string file = PathOf("levels.csv");
            ExportToCSV.WriteData(MakeEntries(3), file);

            string[] lines = File.ReadAllLines(file);
            // The CSV has no title line, only the header and the rows; "&" and "<" are not quoted
            // because they hold no quote or line break.
            Assert.Equal(new[]
            {
                "Time,Level (dB),Note",
                "2024-03-01 08:00:00,80.5,A & B",
                "2024-03-01 08:01:00,81.5,<40",
                "2024-03-01 08:02:00,82.5,plain",
            }, lines);
        }

        [Fact]
        public void CsvQuotesCellsHoldingQuotesOrLineBreaksAndReadsThemBack()
        {
            // Zero rows leaves only the columns, so the two rows added below are the whole table.
            List<ExportEntry> entries = MakeEntries(0);
            entries[0].DataTable.Rows.Add(new List<object> { Start, 81.0, "2\" pipe" });
            entries[0].DataTable.Rows.Add(new List<object> { Start, 82.0, "line 1\nline 2" });
            string file = PathOf("quoted.csv");
            ExportToCSV.WriteData(entries, file);

            string nl = Environment.NewLine;
            // The inner quote is doubled and the whole cell quoted, and the raw newline stays
            // inside its quotes; comparing the full text also checks the trailing newline.
            Assert.Equal("Time,Level (dB),Note" + nl + "2024-03-01 08:00:00,81.0,\"2\"\" pipe\"" + nl + "2024-03-01 08:00:00,82.0,\"line 1\nline 2\"" + nl,
                         File.ReadAllText(file));
            // as the PDF export reads the rows back
            Assert.Equal(new[] { "2024-03-01 08:00:00", "81.0", "2\" pipe" }, ExportToCSV.ExtractLine(File.ReadAllLines(file)[1]));
        }

        [Fact]
        public void XmlIsWellFormedWithEscapedTextAndFormattedValues()
        {
            string file = PathOf("levels.xml");
            ExportToXML.WriteData(MakeEntries(3), file);

            XElement root = XDocument.Load(file).Root;
            Assert.Equal("QSPIIExport", root.Name.LocalName);
            // Spaces and parentheses in names become underscores, as in "Noise Levels" to
            // "Noise_Levels" and "Level (dB)" to "Level__dB_".
            XElement[] rows = root.Element("Noise_Levels").Elements("Row").ToArray();
            Assert.Equal(3, rows.Length);
            Assert.Equal("2024-03-01 08:00:00", (string)rows[0].Element("Time"));
            Assert.Equal("80.5", (string)rows[0].Element("Level__dB_"));
            // LINQ to XML unescapes on load, so getting "A & B" back shows the writer escaped it.
            Assert.Equal("A & B", (string)rows[0].Element("Note"));
            Assert.Equal("<40", (string)rows[1].Element("Note"));
        }

        [Fact]
        public void ExcelSheetHoldsTitleHeaderAndTypedCells()
        {
            string file = PathOf("levels.xls");
            List<ExportEntry> entries = MakeEntries(3);
            // An int replaces the third row's double, so the writer's handling of an int cell is
            // checked separately.
            entries[0].DataTable.Rows[2][1] = 82;
            ExportToExcel.WriteData(entries, file);

            using (var stream = File.OpenRead(file))
            {
                ISheet sheet = new HSSFWorkbook(stream).GetSheetAt(0);
                // The sheet takes the file name without its extension.
                Assert.Equal("levels", sheet.SheetName);
                Assert.Equal("Noise Levels", sheet.GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("Level (dB)", sheet.GetRow(2).GetCell(1).StringCellValue);

                // Row 0 holds the title, row 2 the header and row 3 the first data row; row 6
                // being null shows nothing follows the three rows.
                IRow first = sheet.GetRow(3);
                Assert.Equal(Start, first.GetCell(0).DateCellValue);
                Assert.Equal(80.5, first.GetCell(1).NumericCellValue);
                Assert.Equal("A & B", first.GetCell(2).StringCellValue);
                Assert.Equal("<40", sheet.GetRow(4).GetCell(2).StringCellValue);
                Assert.Equal(82, sheet.GetRow(5).GetCell(1).NumericCellValue);
                // The int cell gets the "General" format rather than the column's "0.0" format.
                Assert.Equal("General", sheet.GetRow(5).GetCell(1).CellStyle.GetDataFormatString());
                Assert.Null(sheet.GetRow(6));
            }
        }

        /// <summary>
        /// PDFsharp's GDI+ build reads font files through Windows' GDI; elsewhere the fonts come from the DejaVu files.
        /// </summary>
        class DejaVuFontResolver : IFontResolver
        {
            const string Folder = "/usr/share/fonts/truetype/dejavu";

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                // The family name is ignored; bold and italic pick the face, e.g. both give
                // "DejaVuSans-BoldOblique" and neither gives "DejaVuSans".
                return new FontResolverInfo("DejaVuSans" + (isBold || isItalic ? "-" : string.Empty) + (isBold ? "Bold" : string.Empty) + (isItalic ? "Oblique" : string.Empty));
            }

            public byte[] GetFont(string faceName)
            {
                // A face with no file in the folder makes ReadAllBytes throw.
                return File.ReadAllBytes(Path.Combine(Folder, faceName + ".ttf"));
            }
        }

        [Fact]
        public void PdfTableRunsOverOntoASecondPage()
        {
            // The resolver is process-wide, so it is installed only when none is set, leaving any
            // resolver already in place.
            if (Environment.OSVersion.Platform == PlatformID.Unix && GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
            }
            string file = PathOf("levels.pdf");
            ExportToPDF.WriteData(MakeEntries(100), file);

            // A hundred rows do not fit on one page and must run onto exactly one more.
            Assert.Equal(2, PdfReader.Open(file, PdfDocumentOpenMode.Import).PageCount);

            // a table without rows still gets its page, with its title and header
            string empty = PathOf("empty.pdf");
            ExportToPDF.WriteData(MakeEntries(0), empty);
            Assert.Equal(1, PdfReader.Open(empty, PdfDocumentOpenMode.Import).PageCount);
        }

        [Fact]
        public void RtfHoldsTheTitleAndATableRowPerDataRow()
        {
            string file = PathOf("levels.rtf");
            ExportToRTF.WriteData(MakeEntries(3), file);

            string html = RtfPipe.Rtf.ToHtml(File.ReadAllText(file));
            Assert.Contains("Noise Levels", html);
            Assert.Contains("Level (dB)", html);
            Assert.Contains("A &amp; B", html);
            Assert.Contains("&lt;40", html);
            Assert.Contains("2024-03-01 08:02:00", html);
            // Splitting on "<tr" yields one more piece than there are rows, so 4 means the header
            // row plus three data rows.
            Assert.Equal(4, html.Split(new[] { "<tr" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void ExportFilterOffersPdfOnlyWhenAsked()
        {
            string withPdf = QExportManager.GetExportFilter(true);
            string withoutPdf = QExportManager.GetExportFilter(false);

            Assert.Contains("*.pdf", withPdf);
            // Every other format is offered whichever way the flag is set.
            Assert.DoesNotContain("*.pdf", withoutPdf);
            foreach (string extension in new[] { "*.xls", "*.xml", "*.csv", "*.rtf" })
            {
                Assert.Contains(extension, withPdf);
                Assert.Contains(extension, withoutPdf);
            }
        }

        [Fact]
        public void MissingValuesBecomeEmptyCells()
        {
            List<ExportEntry> entries = MakeEntries(1);
            // Both null and DBNull.Value are checked, because the two reach the writers as
            // different values.
            entries[0].DataTable.Rows.Add(new List<object> { Start, null, DBNull.Value });
            string xls = PathOf("missing.xls");
            string xml = PathOf("missing.xml");

            ExportToExcel.WriteData(entries, xls);
            ExportToXML.WriteData(entries, xml);

            using (var stream = File.OpenRead(xls))
            {
                // Row 4 is the second data row, the one holding the missing values.
                IRow row = new HSSFWorkbook(stream).GetSheetAt(0).GetRow(4);
                Assert.Equal(string.Empty, row.GetCell(1).StringCellValue);
                Assert.Equal(string.Empty, row.GetCell(2).StringCellValue);
            }
            XElement last = XDocument.Load(xml).Root.Element("Noise_Levels").Elements("Row").Last();
            // Casting a missing element to string gives null, so comparing with an empty string
            // shows the element exists but is empty.
            Assert.Equal(string.Empty, (string)last.Element("Level__dB_"));
            Assert.Equal(string.Empty, (string)last.Element("Note"));
        }
    }
}
