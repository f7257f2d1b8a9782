/*
 * Shows one tab per graph listing each log record's timestamp, original value and edited value,
 * with rows colored by selection and edit state, and prints or previews a report for the selected
 * tab. Switching tabs calls the delegate passed to the constructor, which returns the
 * LogDataReportStorage whose summary entries fill lvSummary and whose header entries start the
 * report. Printing first flattens the report into an ordered list of objects (entry arrays,
 * entries, string rows, font-style markers, images) in GenerateReport. pd_PrintPage then walks
 * that list page by page, keeping its place in _reportLinePos and swapping _printFont whenever a
 * style marker comes up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.UserControls.PrintPreview;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Converters;
using MIREVEX.Controls;
using BralaNex.Diagnostics;
using MIREVEX.Localizer;
using Binding = System.Windows.Data.Binding;
using Brush = System.Windows.Media.Brush;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Windows.Media.Color;
using FontStyle = System.Drawing.FontStyle;
using Grid = System.Windows.Controls.Grid;
using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
using Image = System.Drawing.Image;
using IValueConverter = System.Windows.Data.IValueConverter;
using ListView = System.Windows.Controls.ListView;
using MessageBox = System.Windows.MessageBox;
using PrintDialog = System.Windows.Forms.PrintDialog;
using SystemColors = System.Drawing.SystemColors;
using Window = System.Windows.Window;

namespace MIREVEX.BaseModule
{
	/// <summary>
	///   Interaction logic for ShowLogDataEditingChangesWindow.xaml
	/// </summary>
	public partial class ShowLogDataEditingChangesWindow : Window
	{
		/// <summary>
		/// Called with the newly selected tab's graph, or null when no tab content is selected, and
		/// returns the report data used for the summary list and the printed report.
		/// </summary>
		public delegate LogDataReportStorage SelectedGraphChangedDelegate(ShowLogDataEditingChangesWindow sender, GraphStorage graph);

		private event SelectedGraphChangedDelegate OnSelectedGraphChanged;

		/// <summary>
		/// Column layout shared by every tab's list view; the bindings name EditedLogData
		/// properties, and the headers also become the printed table's header row in
		/// UpdateWithTable.
		/// </summary>
		private static TableColumnDefinition[] ListViewColumns =
		{
			new TableColumnDefinition(MIREVEXLocalizer.TranslateString("Timestamp"), 250, TableColumnAlignment.Left, new Binding("Timestamp")),
			new TableColumnDefinition(MIREVEXLocalizer.TranslateString("Original"), 100, TableColumnAlignment.Right, new Binding("OriginalValue") { Converter = new FormatterConverter(), ConverterParameter = EditedLogData.DoubleFormat} ),
			new TableColumnDefinition(MIREVEXLocalizer.TranslateString("Edited"), 100, TableColumnAlignment.Right, new Binding("EditedValue") { Converter = new FormatterConverter(), ConverterParameter = EditedLogData.DoubleFormat} ),
		};

		/// <summary>
		/// Title and notes are kept between print requests so the title dialog reopens with the
		/// previous values; an empty title is replaced by the window title.
		/// </summary>
		private string _reportTitle = String.Empty;
		private string _notes = String.Empty;

		private List<GraphStorage> _graphs;
		private Font _printFont;
		/// <summary>
		/// Report items from the last GenerateReport; pd_PrintPage reads them by index, and any
		/// Image in it is disposed before the list is rebuilt.
		/// </summary>
		private List<object> _printReport = new List<object>();
		private bool _showLogDataTables;

		/// <summary>
		/// _reportLinePos is the index of the next item to print, so a new page resumes where the
		/// previous one stopped; _pageNumber feeds the footer. Both are reset before each print or
		/// preview run.
		/// </summary>
		private int _reportLinePos;
		private int _pageNumber;
		private LogDataReportStorage _reportStorage;

		/// <summary>
		/// Row background indexed by flags: +1 if selected, +2 if edited, so 0 is white, 1 or 2
		/// yellow, and 3 (selected and edited) yellow-green.
		/// </summary>
		private static Brush[] _editedColors =
		{
			Brushes.White,
			Brushes.Yellow,
			Brushes.Yellow,
			Brushes.YellowGreen
		};

		/// <summary>
		/// One row in a tab's list view; the property names match the column bindings and the row
		/// background style.
		/// </summary>
		private class EditedLogData
		{
			public const string RowColorPropertyName = "RowColor";
			public const string TimestampPropertyName = "Timestamp";
			public const string OriginalValuePropertyName = "OriginalValue";
			public const string EditedValuePropertyName = "EditedValue";

			public Brush RowColor { get; set; }
			public DateTime Timestamp { get; set; }
			public double OriginalValue { get; set; }
			public double EditedValue { get; set; }

			private static string units = " " + MIREVEXLocalizer.TranslateString("dB");
			private static string singleDecimal = "{0:0.0}";
			/// <summary>
			/// One decimal place followed by the translated unit; since units already starts with a
			/// space, e.g. 12.34 formats as "12.3", two spaces, then the unit.
			/// </summary>
			public static string DoubleFormat = singleDecimal + " " + units;

			/// <summary>
			/// Returns the row as printed table cells in the same order as the three column
			/// headers.
			/// </summary>
			public string[] ToStringList()
			{
				return new[]
					{
						Timestamp.ToString(),
						string.Format(DoubleFormat, OriginalValue),
						string.Format(DoubleFormat, EditedValue)
					};
			}
		};

		private ICaptureScreenshot _screenShotCreator;

		/// <summary>
		/// Builds one tab per graph, in list order, each holding a list view whose Tag is its
		/// graph. The handler is attached after SelectedIndex is set, so it is then called by hand
		/// to load the report data for the first tab.
		/// </summary>
		internal ShowLogDataEditingChangesWindow(ICaptureScreenshot screenShotCreator, List<GraphStorage> graphs, SelectedGraphChangedDelegate onSelectedGraphChanged, object tag)
		{
			InitializeComponent();
			OnSelectedGraphChanged = onSelectedGraphChanged;
			Tag = tag;
			Owner = System.Windows.Application.Current.MainWindow;
			_screenShotCreator = screenShotCreator;

			_graphs = graphs;

			for (int i = 0; i < _graphs.Count; i++)
			{
				GraphStorage graph = _graphs[i];
				SelectedSeries series = graph.SelectedSeries;
				ListView lv = CreateListViewFromData(series, graph);
				TabItem newTab = new TabItem { Header = series.Name, Content = lv };
				_mainTab.Items.Add(newTab);
			}
			_mainTab.SelectedIndex = 0;
			_mainTab.SelectionChanged += mainTab_SelectionChanged;
			mainTab_SelectionChanged(_mainTab, null);
		}

		/// <summary>
		/// Returns the graph stored in the selected tab's list view Tag, or null when no tab
		/// content is selected.
		/// </summary>
		private GraphStorage FindCurrentGraphStorage()
		{
			GraphStorage curGraph = null;
			ListView lv = (ListView)_mainTab.SelectedContent;
			if (lv != null)
			{
				curGraph = (GraphStorage)lv.Tag;
			}
			return curGraph;
		}

		/// <summary>
		/// Reads every record of each stream in the series and pairs it with the graph point at a
		/// running index: original value is the record value divided by the stream's scale, edited
		/// value is the point's Y.
		/// </summary>
		private ListView CreateListViewFromData(SelectedSeries series, GraphStorage graph)
		{
			ListView listView = new ListView();
			listView.Tag = graph;
			GridView gridView = new GridView();

			for (int i = 0; i < ListViewColumns.Length; ++i)
			{
				TableColumnDefinition tableColDef = ListViewColumns[i];
				gridView.Columns.Add(tableColDef.MakeGridViewColumn(i));
			}

			listView.View = gridView;

			Style ms = new Style();
			// Binds each row's background to EditedLogData.RowColor so selection and edit state
			// show as colors.
			ms.Setters.Add(new Setter(BackgroundProperty, new Binding(EditedLogData.RowColorPropertyName)));
			ms.Setters.Add(new Setter(HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Stretch));
			listView.ItemContainerStyle = ms;

			List<EditedLogData> logDataList = new List<EditedLogData>();

			// index runs across all streams into graph.PointList; it starts at -1 because it is
			// incremented before each record and once more after each stream, so one point is
			// passed over between consecutive streams.
			int index = -1;
			var indexedPoints = graph.PointList;
			foreach (LogDataStream logStream in series.StreamList)
			{
				try
				{
					logStream.Open();
					double scale = logStream.ScaleFactor;
					// A zero scale factor is treated as 10, which also keeps the division below
					// finite; e.g. a record value of 125 with scale 0 shows as 12.5.
					if (scale == 0)
					{
						scale = 10;
					}
					for (int i = 0; i < logStream.RecordCount; ++i)
					{
						++index;
						var logRecord = logStream.ReadLogRecord(i);

						double origValue = logRecord.LogValue;
						double logValue = indexedPoints[index].Y;
						// The point's X is converted to ticks by multiplying by 1e10 and
						// truncating to long.
						EditedLogData data = new EditedLogData
						                     	{
						                     		Timestamp = new DateTime((long) (indexedPoints[index].X*1e10)),
						                     		OriginalValue = ((double) origValue)/scale,
						                     		EditedValue = logValue
						                     	};
						logDataList.Add(data);

						int editIndex = 0;
						if (indexedPoints[index].IsSelected)
						{
							++editIndex;
						}
						if (indexedPoints[index].IsEdited)
						{
							editIndex += 2;
						}

						data.RowColor = _editedColors[editIndex];
					}
					// The same list instance is assigned after each stream, so the view holds the
					// rows of every stream read so far.
					listView.ItemsSource = logDataList;
				}
				finally
				{
					// Each stream is closed even when reading throws; the exception still
					// propagates out of the constructor.
					logStream.Close();
				}
				++index;
			}

			return listView;
		}

		/// <summary>
		/// Builds the ordered print list: header entry array, optional note entry, summary table,
		/// optional screenshot and, when requested, the selected tab's rows as a table. Needs
		/// _reportStorage from the last tab switch.
		/// </summary>
		private List<object> GenerateReport()
		{
			List<object> report = new List<object>();
			// The whole array is one item, so pd_PrintPage lays these entries out three per line.
			report.Add(_reportStorage.ReportEntries);

			if(_notes != string.Empty)
			{
				LogDataReportStorage.ReportEntry tmp = new LogDataReportStorage.ReportEntry(MIREVEXLocalizer.TranslateString("ReportNote"), _notes);
				report.Add(tmp);
			}

			// Only summary entries flagged ShowOnReport are taken, with cells in Name, Edited,
			// Selected, Original order.
			List<string[]> tableData = CaptureSummaryData();
			report.AddRange(UpdateWithTable(lvSummary, tableData, MIREVEXLocalizer.TranslateString("Summary")));

			if (_screenShotCreator != null)
			{
				Image screenshot = MakeScreenShotImage();
				report.Add(screenshot);
			}

			if (_showLogDataTables)
			{
				ListView lv = (ListView)_mainTab.SelectedContent;
				// UpdateWithTable already copied each row into the report, so clearing and reusing
				// this list leaves the summary rows intact.
				tableData.Clear();
				foreach (EditedLogData item in lv.Items)
				{
					tableData.Add(item.ToStringList());
				}
				report.AddRange(UpdateWithTable(lv, tableData, MIREVEXLocalizer.TranslateString("List")));
			}

			return report;
		}

		private List<string[]> CaptureSummaryData()
		{
			List<string[]> reportItems = new List<string[]>();
			List<LogDataReportStorage.SummaryEntry> summaryEntries = _reportStorage.SummaryEntries;
			for (int i = 0; i < summaryEntries.Count; ++i)
			{
				LogDataReportStorage.SummaryEntry entry = summaryEntries[i];
				if (entry.ShowOnReport)
				{
					reportItems.Add(new[] { entry.Name, entry.Edited, entry.Selected, entry.Original });
				}
			}
			return reportItems;
		}

		/// <summary>
		/// Turns a table into print items: a one-cell title row, Underline, the list view's column
		/// header row, Underline, Regular, then one row per data item. pd_PrintPage treats a
		/// non-empty one-cell row as a bold title followed by a rule, and each FontStyle replaces
		/// the print font, so headers print underlined and data rows regular.
		/// </summary>
		private List<object> UpdateWithTable(ListView lv, List<string[]> data, string title)
		{
			List<object> table = new List<object>();
			table.Add(new[] { title });
			table.Add(System.Drawing.FontStyle.Underline);
			List<GridViewColumn> columns = new List<GridViewColumn>(((GridView)lv.View).Columns);
			int numColumns = columns.Count;
			string[] columnHeader = new string[numColumns];
			for (int i = 0; i < columnHeader.Length; ++i)
			{
				columnHeader[i] = columns[i].Header.ToString();
			}
			table.Add(columnHeader.Clone());
			table.Add(System.Drawing.FontStyle.Underline);
			table.Add(System.Drawing.FontStyle.Regular);
			foreach (string[] listItem in data)
			{
				table.Add(listItem.Clone());
			}
			return table;
		}

		/// <summary>
		/// Encodes the captured bitmap as JPEG in memory and loads it as a System.Drawing image for
		/// the print list.
		/// </summary>
		private Image MakeScreenShotImage()
		{
			Image image = null;

			BitmapSource source = _screenShotCreator.CreateJpegScreenshot();
			MemoryStream jpeg = ImageUtils.WriteTransformedBitmapToStream<JpegBitmapEncoder>(source);
			image = Image.FromStream(jpeg);
			return image;
		}

		/// <summary>
		/// Scales the image to fill the page height left below its start, shrinks it further if it
		/// would be wider than the margins, centers it and returns how many print lines it covers.
		/// Returns 0 without drawing when (image height + y0) / 2 exceeds the margin height and
		/// forceDraw is false. E.g. y0 130, margin 700x900, image 1500x1000: scale 0.57, width 855
		/// fits, 570 / 16-unit lines gives 36.
		/// </summary>
		private int DrawImage(PrintPageEventArgs ev, Image image, float topMargin, float leftMargin, int currentLine, bool forceDraw)
		{
			Graphics g = ev.Graphics;

			float lineHeight = _printFont.GetHeight(g);
			// Keeps the division by lineHeight in the returned line count finite.
			if (lineHeight == 0) { lineHeight = 1; }
			float y0 = topMargin + currentLine * lineHeight;

			float availHeight = ev.MarginBounds.Height - y0;
			float availWidth = ev.MarginBounds.Width;

			float imageHeight = image.Height;
			float imageWidth = image.Width;

			float scale;
			if ((imageHeight + y0) / 2 > ev.MarginBounds.Height)
			{
				if (!forceDraw) { return 0; }
				scale = availHeight / imageHeight;
			}
			else
			{
				scale = availHeight / imageHeight;
			}

			if (imageWidth * scale >= availWidth)
			{
				scale = availWidth / imageWidth;
			}
			imageWidth *= scale;
			imageHeight *= scale;

			// y1 is the left x coordinate that centers the scaled image between the margins.
			float y1 = (float)(leftMargin + ((float)ev.MarginBounds.Width - imageWidth) / 2);
			g.DrawImage(image, y1, y0, imageWidth, imageHeight);
			int numLinesUsed = Convert.ToInt32(Math.Round(imageHeight / lineHeight));
			return numLinesUsed;
		}

		/// <summary>
		/// Draws a horizontal rule across the margins at the top of the given line, measured from
		/// the top margin in current print font heights.
		/// </summary>
		private void DrawLine(PrintPageEventArgs ev, int currentLine)
		{
			Graphics g = ev.Graphics;

			float xOffset;
			xOffset = ev.MarginBounds.Top + (currentLine * _printFont.GetHeight(g));
			g.DrawLine(System.Drawing.Pens.Black, ev.MarginBounds.Left, xOffset, ev.MarginBounds.Right, xOffset);
		}

		/// <summary>
		/// Draws one string on the given line, aligned left, centered or right within the margins;
		/// any other alignment value draws it at the left margin.
		/// </summary>
		private void WriteLine(PrintPageEventArgs ev, String line, float topMargin, float leftMargin, int currentLine, HorizontalAlignment align)
		{
			Graphics g = ev.Graphics;
			float yOffset = topMargin + (currentLine * _printFont.GetHeight(g));
			float xOffset = leftMargin;
			int lineWidth = Convert.ToInt32(g.MeasureString(line, _printFont).Width);
			if (align == System.Windows.Forms.HorizontalAlignment.Center)
			{
				xOffset = leftMargin + (ev.MarginBounds.Width - lineWidth) / 2;
			}
			else if (align == System.Windows.Forms.HorizontalAlignment.Right)
			{
				xOffset = ev.MarginBounds.Right - lineWidth;
			}
			g.DrawString(line, _printFont, System.Drawing.Brushes.Black, xOffset, yOffset, new StringFormat());
		}

		/// <summary>
		/// Splits the margin width into equal columns, one per cell, and aligns each cell inside
		/// its column; align needs at least as many entries as line. The width comes from integer
		/// division, e.g. 950 / 3 gives 316, and a right-aligned 60-wide cell starts 256 into its
		/// column.
		/// </summary>
		private void WriteLine(PrintPageEventArgs ev, String[] line, float topMargin, float leftMargin, int currentLine, HorizontalAlignment[] align)
		{
			Graphics g = ev.Graphics;
			float yOffset = topMargin + (currentLine * _printFont.GetHeight(g));
			float xOffset = leftMargin;
			float colWidth = ev.MarginBounds.Width / line.Length;
			for (int i = 0; i < line.Length; ++i)
			{
				float tmpXOffset = xOffset;
				int lineWidth = Convert.ToInt32(g.MeasureString(line[i], _printFont).Width);
				if (align[i] == System.Windows.Forms.HorizontalAlignment.Center)
				{
					tmpXOffset = xOffset + (colWidth - lineWidth) / 2;
				}
				else if (align[i] == System.Windows.Forms.HorizontalAlignment.Right)
				{
					tmpXOffset = xOffset + (colWidth - lineWidth);
				}
				g.DrawString(line[i], _printFont, System.Drawing.Brushes.Black, tmpXOffset, yOffset, new StringFormat());
				xOffset += colWidth;
			}
		}

		/// <summary>
		/// Draws the cells side by side, each in its own font, aligning the whole run as one block;
		/// used for bold name and regular value pairs. Each cell's y is currentLine times that
		/// cell's own measured height rather than _printFont's height.
		/// </summary>
		private void WriteLine(PrintPageEventArgs ev, String[] line, Font[] fonts, float topMargin, float leftMargin, int currentLine, HorizontalAlignment align)
		{
			Graphics g = ev.Graphics;
			SizeF[] lineSizes = new SizeF[line.Length];
			float totalLineWidth = 0;
			for (int i = 0; i < line.Length; ++i)
			{
				Font font = fonts[i];
				SizeF lineSize = g.MeasureString(line[i], font);
				lineSizes[i] = lineSize;
				int lineWidth = Convert.ToInt32(lineSize.Width);
				totalLineWidth += lineWidth;
			}

			float xOffset = leftMargin;
			if (align == System.Windows.Forms.HorizontalAlignment.Center)
			{
				xOffset = leftMargin + (ev.MarginBounds.Width - totalLineWidth) / 2;
			}
			else if (align == System.Windows.Forms.HorizontalAlignment.Right)
			{
				xOffset = ev.MarginBounds.Right - totalLineWidth;
			}

			StringFormat sf = new StringFormat();
			for (int i = 0; i < line.Length; ++i)
			{
				Font font = fonts[i];
				float yOffset = topMargin + (currentLine * lineSizes[i].Height);
				g.DrawString(line[i], font, System.Drawing.Brushes.Black, xOffset, yOffset, sf);
				xOffset += lineSizes[i].Width;
			}
		}

		/// <summary>
		/// Hides this window, asks for title, notes and whether to include the list table, and on
		/// OK rebuilds the report and runs the print dialog or the preview dialog. The window is
		/// shown again and the print font disposed whether the user confirms or cancels.
		/// </summary>
		private void HandleAPrintButtonAction(bool doARealPrint)
		{
			Topmost = false;
			Visibility = Visibility.Hidden;

			if (_reportTitle.Length == 0)
			{
				_reportTitle = Title;
			}

			RetrieveReportTitle rrt = new RetrieveReportTitle();
			rrt.ReportTitle = _reportTitle;
			rrt.Notes = _notes;
			rrt.ShowLogDataTable = _showLogDataTables;

			bool? okResult = rrt.ShowDialog();
			if (okResult != null && okResult == true)
			{
				_reportTitle = rrt.ReportTitle;
				_notes = rrt.Notes;
				_showLogDataTables = rrt.ShowLogDataTable;

				try
				{
					// Screenshots from the previous report are disposed before the list is
					// replaced.
					foreach (object oldItem in _printReport)
					{
						Image oldImage = oldItem as Image;
						if (oldImage != null) { oldImage.Dispose(); }
					}
					_printReport = GenerateReport();
					_reportLinePos = 0;
					_pageNumber = 0;
					// pd_PrintPage derives its bold and title fonts from _printFont and replaces
					// it at style markers, so it must exist before the first page is drawn.
					_printFont = new Font("Arial", 10);

					PrintDocument pd = new PrintDocument();
					// Margins are in hundredths of an inch: one inch left and right, half an inch
					// top and bottom.
					pd.DefaultPageSettings.Margins = new Margins(100, 100, 50, 50);
					pd.DefaultPageSettings.Landscape = true;

					pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
					if (doARealPrint)
					{
						PrintDialog dlg = new PrintDialog();
						dlg.AllowPrintToFile = true;
						dlg.ShowNetwork = true;
						dlg.Document = pd;
						if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							dlg.Document.Print();
						}
						dlg.Dispose();
					}
					else
					{
						// OnPrintSelected resets the page position when the preview invokes it, so
						// a print started from the preview begins again at the first item and page
						// 1.
						ALLELINPrintPreviewDialog.OnPrintSelectedDelegate onPrintDLG = new ALLELINPrintPreviewDialog.OnPrintSelectedDelegate(OnPrintSelected);
						ALLELINPrintPreviewDialog printPreviewDlg = new ALLELINPrintPreviewDialog(onPrintDLG);
						printPreviewDlg.TopMost = true;
						System.Drawing.Size maxSize = SystemInformation.PrimaryMonitorMaximizedWindowSize;
						printPreviewDlg.Width = 3 * maxSize.Width/4;
						printPreviewDlg.Height = 3 * maxSize.Height/4;
						printPreviewDlg.UseAntiAlias = true;
						printPreviewDlg.Document = pd;
						printPreviewDlg.Select();
						if (printPreviewDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
						{
							printPreviewDlg.Document.Print();
						}
						printPreviewDlg.Dispose();
					}
					pd.Dispose();
				}
				catch (Exception err)
				{
					ExTrace.ShowException(err);
					QMessageBox.Show(string.Format(MIREVEXLocalizer.TranslateString("Unable to load report.  Error:\t'{0}'"), err.Message), MIREVEXLocalizer.TranslateString("Report error"), null);
				}
			}

			if (_printFont != null)
			{
				_printFont.Dispose();
				_printFont = null;
			}
			Topmost = true;
			Visibility = Visibility.Visible;
		}

		private void OnPrintSelected()
		{
			_reportLinePos = 0;
			_pageNumber = 0;
		}

		/// <summary>
		/// Draws one page: an optional double-size title with a rule, then items from _printReport
		/// starting at _reportLinePos until the page's line budget is used, then a footer with the
		/// page number. HasMorePages is set while items remain, so the next call continues from the
		/// saved position.
		/// </summary>
		private void pd_PrintPage(object sender, PrintPageEventArgs ev)
		{
			++_pageNumber;
			int numVisibleLines = 0;
			int currentLine = 0;

			float leftMargin = ev.MarginBounds.Left;
			float topMargin = ev.MarginBounds.Top;

			// Derived from the current print font for entry names and table titles; disposed at
			// the end of the page.
			Font boldFont = new Font(_printFont.Name, _printFont.Size, System.Drawing.FontStyle.Bold);

			if (_reportTitle.Length > 0)
			{
				Font oldFont = _printFont;
				// Swaps in a bold font twice the size just for the title, then restores the
				// previous font; the title takes two line steps before its rule.
				_printFont = new Font(_printFont.Name, (_printFont.Size*2), System.Drawing.FontStyle.Bold);
				WriteLine(ev, new[] { _reportTitle }, topMargin, leftMargin, currentLine, new[] { System.Windows.Forms.HorizontalAlignment.Center });
				++currentLine;
				++currentLine;
				_printFont.Dispose();
				_printFont = oldFont;
				DrawLine(ev, currentLine);
				++currentLine;
			}
			Graphics g = ev.Graphics;
			// Page capacity in lines of the current print font, minus two kept for the footer;
			// e.g. a 750-unit margin height with 16-unit lines gives 47, leaving 45 for content.
			numVisibleLines = Convert.ToInt32(Math.Round((double)(ev.MarginBounds.Height / _printFont.GetHeight(g))));

			numVisibleLines -= 2;

			while (currentLine < numVisibleLines && _reportLinePos < _printReport.Count)
			{
				object obj = _printReport[_reportLinePos];
				if (obj.GetType().BaseType == typeof(Image))
				{
					++currentLine;
					DrawLine(ev, currentLine);
					++currentLine;
					Image reportImage = (Image)obj;
					bool mustDraw = (currentLine < 10);
					int numLines = DrawImage(ev, reportImage, topMargin, leftMargin, currentLine, mustDraw);
					// An image that does not fit ends this page without advancing _reportLinePos,
					// so it is tried again near the top of the next page.
					if (numLines == 0) { break; }
					currentLine += numLines;
				}
				else if (obj is LogDataReportStorage.ReportEntry)
				{
					// xxxx:  yyyyyyyyy
					// With hdr bold
					LogDataReportStorage.ReportEntry entry = (LogDataReportStorage.ReportEntry)obj;
					++currentLine;
					string[] reportLine = new[] { entry.DisplayName + ": ", entry.DisplayValue };
					WriteLine(ev, reportLine, new[] { boldFont, _printFont }, topMargin, leftMargin, currentLine, System.Windows.Forms.HorizontalAlignment.Left);
					++currentLine;
				}
				else if (obj is LogDataReportStorage.ReportEntry[])
				{
					// Header entries go three per printed line, aligned left, center and right;
					// e.g. five entries fill one line and two slots of the next, and a null entry
					// leaves its slot empty.
					LogDataReportStorage.ReportEntry[] entries = (LogDataReportStorage.ReportEntry[])obj;
					for (int i = 0; i < entries.Length; ++i)
					{
						if ((i % 3) == 0)
						{
							++currentLine;
						}

						LogDataReportStorage.ReportEntry entry = entries[i];
						if (entry != null)
						{
							HorizontalAlignment align;
							switch (i%3)
							{
								case 1:
									align = System.Windows.Forms.HorizontalAlignment.Center;
									break;
								case 2:
									align = System.Windows.Forms.HorizontalAlignment.Right;
									break;
								default:
									align = System.Windows.Forms.HorizontalAlignment.Left;
									break;
							}

							string[] reportLine = new[] { entry.DisplayName + ": ", entry.DisplayValue };
							WriteLine(ev, reportLine, new[] {boldFont, _printFont}, topMargin, leftMargin, currentLine, align);
						}
					}
					++currentLine;
				}
				else if (obj is FontStyle)
				{
					// A style marker replaces the print font with one of the same family and size,
					// disposing the old one; it uses no line and stays in effect on later pages.
					Font newFont = new Font(_printFont.FontFamily, _printFont.Size, (FontStyle) obj);
					if (_printFont != null)
					{
						_printFont.Dispose();
						_printFont = null;
					}
					_printFont = newFont;
				}
				else
				{
					// table
					// With hdr bold
					String[] reportLine = (String[])obj;
					// A non-empty one-cell row is a table title, printed bold with a rule below;
					// other rows print as columns, the first left-aligned and the rest
					// right-aligned.
					if (reportLine.Length == 1 && reportLine[0].Length > 0)
					{
						++currentLine;
						Font tmpFont = _printFont;
						_printFont = boldFont;
						WriteLine(ev, reportLine[0], topMargin, leftMargin, currentLine, System.Windows.Forms.HorizontalAlignment.Left);
						_printFont = tmpFont;
						++currentLine;
						DrawLine(ev, currentLine);
						++currentLine;
					}
					else
					{
						HorizontalAlignment[] alignments = new HorizontalAlignment[reportLine.Length];
						alignments[0] = System.Windows.Forms.HorizontalAlignment.Left;
						for (int i = 1; i < reportLine.Length; ++i)
						{
							alignments[i] = System.Windows.Forms.HorizontalAlignment.Right;
						}
						WriteLine(ev, reportLine, topMargin, leftMargin, currentLine, alignments);
						++currentLine;
					}
				}
				++_reportLinePos;
			}

			// The footer sits at a fixed place whatever line the content reached: a blank line at
			// the budget, then a rule at the top of the next line and the page number centered on
			// that same line.
			currentLine = Convert.ToInt32(numVisibleLines);

			WriteLine(ev, "", topMargin, leftMargin, currentLine, System.Windows.Forms.HorizontalAlignment.Center);
			++currentLine;
			DrawLine(ev, currentLine);
			string footerLine = string.Format("- {0} -", _pageNumber);
			WriteLine(ev, footerLine, topMargin, leftMargin, currentLine, System.Windows.Forms.HorizontalAlignment.Center);
			++currentLine;

			if (_reportLinePos < _printReport.Count)
			{
				ev.HasMorePages = true;
			}
			else
			{
				ev.HasMorePages = false;
			}
			boldFont.Dispose();
			boldFont = null;
		}

		/// <summary>
		/// Fetches the report data for the selected graph through the constructor's delegate and
		/// shows its summary entries; on any exception both are cleared and the exception goes to
		/// ExTrace.ShowException. Also called directly by the constructor with null event
		/// arguments.
		/// </summary>
		private void mainTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (OnSelectedGraphChanged != null)
			{
				try
				{
					GraphStorage currentSelectedGraphStorage = FindCurrentGraphStorage();
					_reportStorage = OnSelectedGraphChanged(this, currentSelectedGraphStorage);
					lvSummary.ItemsSource = _reportStorage.SummaryEntries;
				}
				catch (Exception err)
				{
					_reportStorage = null;
					lvSummary.ItemsSource = null;
					ExTrace.ShowException(err);
				}
			}
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}


		/// <summary>
		/// Runs the print path; any exception escaping HandleAPrintButtonAction is discarded here.
		/// </summary>
		private void PrintButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				HandleAPrintButtonAction(true);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Runs the same path through the preview dialog, with escaping exceptions likewise
		/// discarded.
		/// </summary>
		private void PrintPreviewButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				HandleAPrintButtonAction(false);
			}
			catch
			{
			}
		}
	}
}
