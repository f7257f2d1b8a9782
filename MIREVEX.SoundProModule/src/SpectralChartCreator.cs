/*
 * Adds a spectral chart panel that paints logged frequency-band levels as a colour image, with
 * filters across the horizontal axis and time up the vertical axis. CanAddPanel decides whether
 * the panel is offered, AddPanel builds it and its entry list, and RefreshPanel loads the results,
 * builds the bitmap, legend and axis ticks, and sets the header. The spectral results are cached
 * on panel.Storage by LoadSpectralResults and shared by refresh, export and the hover tooltip
 * until RefreshPanel clears the cache. ExtractTemplate and ApplyTemplate save and restore the
 * selected measurement, colour scheme, level range and labels. PopulateReportSection builds a
 * separate off-screen panel to render report images.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.ReportDefinition;
using MIREVEX.Localizer;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes.GenericLocational;
using Microsoft.Research.DynamicDataDisplay.ViewportConstraints;

namespace MIREVEX.SoundProModule
{
	/// <summary>
	/// Creates, refreshes, templates and reports spectral chart panels; the toolbar and tooltip
	/// handlers it attaches read their PanelInformation back from the panel's Tag.
	/// </summary>
	public class SpectralChartCreator : BasePanelCreator
	{
		// I'm guessing 2500 points per spectral should allow users to see everything without too big a dataset
		private const int MaxReasonablePointsPerSpectral = 2500;

		/// <summary>
		/// The order of this array is the order of the toolbar, with Separator entries splitting it
		/// into groups for data, labels and options, the horizontal axis, and the vertical axis.
		/// </summary>
		public ToolbarButton[] MyButtons;

		/// <summary>
		/// XML names shared by ExtractTemplate and ApplyTemplate; renaming any of them stops saved
		/// templates from restoring that setting.
		/// </summary>
		private const string SC_MeasurementName = "Measurement";
		private const string SC_ColorSchemeName = "ColorScheme";
		private const string SC_SettingsElementName = "Value";
		private const string HighRangeAttributeName = "HighRange";
		private const string LowRangeAttributeName = "LowRange";
		private const string LabelElementName = "Label";

		private const string _text = "Spectral Chart";
		private const string _icon = "SpectralChart.png";
		private const string _description = "Adds a spectral chart to the current layout.";


		public SpectralChartCreator()
		{
			MyButtons = new ToolbarButton[]
			{
				ToolbarButton.ExportData,
				ToolbarButton.CopyChartImage,
				ToolbarButton.ClearAll,
				ToolbarButton.Separator,
				ToolbarButton.AddLabel,
				ToolbarButton.ChartProperties,
				ToolbarButton.Separator,
				ToolbarButton.ResetView,
				ToolbarButton.XAxisTitle,
				ToolbarButton.XAxisTitleFont,
				ToolbarButton.XAxisFont,
				ToolbarButton.Separator,
				ToolbarButton.YAxisTitle,
				ToolbarButton.YAxisTitleFont,
				ToolbarButton.YAxisFont,
			};
		}

		#region Overrides

		protected override string IconModuleName
		{
			get { return typeof(SpectralChartCreator).Namespace; }
		}

		protected override string IconName
		{
			get { return _icon; }
		}

		public override string GetText(BaseModuleDAL dal, Selection sel)
		{
			return _text;
		}


		public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
		{
			return _description;
		}

		/// <summary>
		/// Offers the panel only when there is logged data, when a session selection holds exactly
		/// one study and AlwaysShowStudies is off, and when at least one full spectral measurement
		/// exists for the selection.
		/// </summary>
		public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
		{
			int loggersCount = dal.GetLoggedDataCount();
			if (loggersCount == 0)
				return false;

			bool canRun = true;

			// While in logger mode, check to see if the session selected has more than 1 study.  If so,
			// disable this panel creator.
			if (sel.IsSession)
			{
				bool showAllStudies = MIREVEX.Config.Properties.Settings.Default.AlwaysShowStudies;

				List<Guid> studyIDs = dal.LoadStudyIDList(sel.ID);

				if (showAllStudies || studyIDs.Count > 1)
				{
					canRun = false;
				}
			}
			if (canRun)
			{
				SLM_DAL dalAcoustic = dal as SLM_DAL;
				// Detection-filter entries are included only for one-third-octave data; AddPanel,
				// RefreshPanel, PopulateReportSection and the tooltip repeat this same test so
				// that all of them see the same entry and filter lists.
				bool includeDetectionFilter = (dalAcoustic.GetBandwidthID(sel.IsSession, sel.ID) == (int)BandwidthIDs.Octave1_3);
				List<BasePanelEntry> entries = dalAcoustic.GetLoggedAcousticFullSpectralMeasurementIDs(
					sel.IsSession, sel.ID, includeDetectionFilter);
				canRun = (entries.Count > 0);
			}
			return canRun;
		}

		/// <summary>
		/// Adds a new panel to the main layout window. This method must set panelInfo.WorkingPanel
		/// to the panel added to a scrolling window and panelInfo.Storage to a 
		/// PanelStorageCollection object that is appropriate to the panel.
		/// </summary>
		/// <param name="panelInfo"></param>
		public override void AddPanel(PanelInformation panelInfo)
		{
			SLM_DAL dalSLM = panelInfo.ModuleDAL as SLM_DAL;
			Selection sel = panelInfo.Selection;
			ImageChartPanel panel = new ImageChartPanel();
			panel.OnFormatDataPoint += plotter_FormatDataPoint;

			SetPanelTitles(panel);

			panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);

			panel.FamilyType = dalSLM.FamilyType;
			panelInfo.WorkingPanel = panel;

			// Check for 1/3 octave data and decide whether or not to include detection filter
			//
			bool includeDetectionFilter = (dalSLM.GetBandwidthID(sel.IsSession, sel.ID)
				== (int)BandwidthIDs.Octave1_3);
			List<BasePanelEntry> entries = dalSLM.GetLoggedAcousticFullSpectralMeasurementIDs(
				sel.IsSession, sel.ID, includeDetectionFilter);

			PanelStorageCollection storage = new PanelStorageCollection(panelInfo);
			storage.SetStorage(entries, panelInfo.Title); // name is temporary
			panelInfo.Storage = storage;

			ToolbarButtonManager.AddButtonList(panel, MyButtons);
			panel.OnToolbarButtonPressed += panel_OnToolbarButtonPressed;

			// Load the checked panel entries and select the overall total spectral as the default selected item
			//
			List<BasePanelEntry> checkedEntries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(CheckedPanelEntry));
			if (checkedEntries.Count > 0)
			{
				// Falls back to the first checked entry when none is the overall total spectral or
				// total sound pressure level. For example, with entries [band A, total SPL, band
				// B], index 1 is enabled.
				int defaultToMark = 0;
				for (int i = 0; i < checkedEntries.Count; i++)
				{
					SpectralChartEntry entry = (SpectralChartEntry)checkedEntries[i];
					if (entry.MeasurementID == MeasurementIDs.Leq
							|| entry.MeasurementID == MeasurementIDs.SPL)
					{
						defaultToMark = i;
						break;
					}
				}
				
				((CheckedPanelEntry)checkedEntries[defaultToMark]).IsEnabled = true;
			}
		}

		/// <summary>
		/// Called to destroy any objects that refer back to the layout window or panel.
		/// This eliminates memory leaks if the layout window isn't immediately destroyed.
		/// </summary>
		/// <param name="panelInfo"></param>
		public override void CleanupPanel(PanelInformation panelInfo)
		{
			BaseCleanup(panelInfo);
		}

		/// <summary>
		/// Assumes that panelInfo, WorkingPanel, Storage, and DataRows are valid
		/// </summary>
		public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
		{
			//
			// Get the panel information for easy reference and backup existing data
			//
			SLM_DAL dalSLM = panelInfo.ModuleDAL as SLM_DAL;
			Selection sel = panelInfo.Selection;
			ImageChartPanel panel = (ImageChartPanel)panelInfo.WorkingPanel;
			PanelStorageCollection storage = panelInfo.Storage;

			// ManageList fills in the index of the selected chart; when it returns true the cached
			// result set is dropped, so LoadSpectralResults fetches fresh data for the current
			// selection.
			int selectedChartIndex = 0;
			if (storage.ManageList(ref selectedChartIndex))
			{
				panel.Storage = null;
			}

			List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(SpectralChartEntry));
			SpectralChartEntry selectedChart = (SpectralChartEntry)entries[selectedChartIndex];

			// Check for 1/3 octave data and decide whether or not to include detection filter
			//
			bool includeDetectionFilter = (dalSLM.GetBandwidthID(sel.IsSession, sel.ID)
				== (int)BandwidthIDs.Octave1_3);
			SpectralResultSet spectralResultSet = LoadSpectralResults(dalSLM, sel, panel, selectedChart, true);

			// Adding this section in July 2015 to use the min and max db in the selected spectral results
			// if the low and high ranges are set to default values.
			if (panel.HighRange == -100.0)
			{
				panel.HighRange = Convert.ToInt32(spectralResultSet.MaxDb);
			}
			if (panel.LowRange == -100.0)
			{
				panel.LowRange = Convert.ToInt32(spectralResultSet.MinDb);
			}
			List<SpectralResults> dataRows = spectralResultSet.Results;
			// Extract all of the prerequisites
			//
			if (dataRows.Count > 0)
			{
				const double coordIncrement = 1.0;
				const double coordOffset = 0.0;

				List<SpectralFilterNames> filterNames = dalSLM.GetFilterNames(includeDetectionFilter,
					coordIncrement, coordOffset);
				DateTime firstDate = dataRows[0].Timestamp;
				DateTime lastDate = dataRows[dataRows.Count - 1].Timestamp;

				// Timestamps are sorted ascending, so firstDate is the earliest time and lastDate
				// is the latest.
				bool isDateNeeded = (lastDate - firstDate).Days >= 1;

				// One tenth of the time span, giving 11 time labels at coordinates 0 to 10.
				// Because firstDate is the earlier time, the step is zero or negative, and the
				// labels run from the latest time at 0 back to the earliest at 10. For example,
				// 10:00 to 10:50 gives a step of -5 minutes: 10:50 at 0, 10:45 at 1, down to 10:00
				// at 10.
				TimeSpan span = new TimeSpan((firstDate.Ticks - lastDate.Ticks) / 10);
				double coord = coordOffset;
				List<TimeNameStorage> tnSections = new List<TimeNameStorage>();


				DateTime d = lastDate;
				TimeNameStorage tns = new TimeNameStorage(d, isDateNeeded);
				tns.Coordinate = coord;
				tnSections.Add(tns);
				for (long i = 0; i < 10; i++)
				{
					d = d + span;
					coord = coord + coordIncrement;
					tns = new TimeNameStorage(d, isDateNeeded);
					tns.Coordinate = coord;
					tnSections.Add(tns);
				}

				// The bitmap has 10 columns and one row per filter name, and the colours are
				// scaled between the panel's high and low range.
				int columns = 10;
				int rows = filterNames.Count;


				// Create BITMAPSOURCE----------
				//
				BitmapSource bitmap;
				bitmap = selectedChart.BuildSpectralBitmap(dataRows, columns, rows,
					panel.HighRange, panel.LowRange);

				// The image spans x from 0 to the filter count and y from 0 to 10. This matches
				// the filter ticks, which are spaced one unit apart from 0, and the time ticks at
				// 0 to 10.
				DataRect bounds = DataRect.Create(
					0.0, 0.0, filterNames.Count, 10.0);

				//-------------------------
				//
				// Set the image parameters
				//
				panel.SetImageSource(bitmap, bounds);

				bitmap = selectedChart.MakeLegendBitmapSource();
				panel.SetLegendSource(bitmap);

				ViewportConstraint constraint;
				// Fixes the viewport to the image bounds so the chart cannot be panned or zoomed
				// outside the data.
				constraint = new FixedXYConstraint { ConstraintsRect = bounds };
				panel.SetConstraints(constraint);
				panel.SetVisible(0, 0, filterNames.Count, 10);

				// Set the custom tick locations and labels for the filter axis and the time axis
				GenericLocationalLabelProvider<SpectralFilterNames, double> filterLabels =
					new GenericLocationalLabelProvider<SpectralFilterNames, double>(filterNames, entry => entry.FilterName);
				// Turns every filter label a quarter-turn so that long filter names fit side by
				// side along the horizontal axis.
				filterLabels.SetCustomView((li, uiElement) =>
				{
					FrameworkElement element = (FrameworkElement)uiElement;
					element.LayoutTransform = new RotateTransform(-90, 0, 0);
				});
				GenericLocationalTicksProvider<SpectralFilterNames, double> filterTicks =
					new GenericLocationalTicksProvider<SpectralFilterNames, double>(filterNames, entry => entry.Coordinate);
				HorizontalAxis mainX = (HorizontalAxis)panel.MainHorizontalAxis;
				mainX.TicksProvider = filterTicks;
				mainX.LabelProvider = filterLabels;

				GenericLocationalLabelProvider<TimeNameStorage, double> timeLabels =
					new GenericLocationalLabelProvider<TimeNameStorage, double>(tnSections, entry => entry.Text);
				GenericLocationalTicksProvider<TimeNameStorage, double> timeTicks =
					new GenericLocationalTicksProvider<TimeNameStorage, double>(tnSections, entry => entry.Coordinate);
				VerticalAxis mainY = (VerticalAxis)panel.MainVerticalAxis;
				mainY.TicksProvider = timeTicks;
				mainY.LabelProvider = timeLabels;
			}

			//
			// Set up the entire title string
			//
			string measurementName = selectedChart.Name;
			// Header becomes " - " followed by the translated measurement name; MakeHeaderText
			// combines it with the session name and storage title.
			string header = string.Format("");
			if (!string.IsNullOrEmpty(measurementName))
			{
				header = header + " - " + MIREVEXLocalizer.TranslateString(measurementName);
			}
			panel.HeaderText = MakeHeaderText(panelInfo.SessionName, storage.Title, header);

			// Hides any tooltip still showing, since its values were computed from the previous
			// data.
			panel.HideTooltip();

			return true;
		}

		/// <summary>
		/// Extracts all customized configuration information
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="panelInfo"></param>
		public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
		{
			PanelStorageCollection storage = panelInfo.Storage;
			// Writes nothing when there is no storage or writer, so such a template holds no
			// settings for this panel.
			if (storage is null || writer is null) return;
			ImageChartPanel panel = (ImageChartPanel)panelInfo.WorkingPanel;

			//
			// Get the selected item from the checked list
			//
			int selectedIndex = storage.FindSelectedIndex();
			List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(SpectralChartEntry));
			SpectralChartEntry chart = entries[selectedIndex] as SpectralChartEntry;

			//
			// Write out all saved information
			//
			BaseExtractTemplate(writer, storage.Title);
			// All settings go on a single Value element, with one nested Label element per label;
			// ApplyTemplate reads the same layout back.
			writer.WriteStartElement(SC_SettingsElementName);

			writer.WriteAttributeString(SC_MeasurementName, chart.Name);
			writer.WriteAttributeString(SC_ColorSchemeName, chart.ColorScheme.ToString());
			writer.WriteAttributeString(LowRangeAttributeName, panel.LowRange.ToString());
			writer.WriteAttributeString(HighRangeAttributeName, panel.HighRange.ToString());

			foreach (MessageWindow label in panel.Labels)
			{
				writer.WriteStartElement(LabelElementName);
				label.Serialize(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
		{
			// A missing node or panel info reports failure. Missing storage reports success
			// without changing anything.
			if (node == null || panelInfo == null) return false;
			ImageChartPanel panel = (ImageChartPanel)panelInfo.WorkingPanel;
			PanelStorageCollection storage = panelInfo.Storage;
			if (storage is null)
				return true;

			BaseApplyTemplate((XmlNode)node, storage);

			XmlNode valuesNode = node.SelectSingleNode(SC_SettingsElementName);
			if (valuesNode != null)
			{
				XmlAttribute attribute = valuesNode.Attributes[SC_MeasurementName];
				if (attribute != null)
				{
					string name = attribute.Value;
					// The measurement name is selected first, because the colour scheme below is
					// applied to whichever chart FindSelectedIndex then returns.
					storage.SetNameAsSelected(name);
				}
				attribute = valuesNode.Attributes[SC_ColorSchemeName];
				if (attribute != null)
				{
					string xmlValue = attribute.Value;
					//
					// Get the selected item from the checked list
					//
					int selectedIndex = storage.FindSelectedIndex();
					List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(SpectralChartEntry));
					SpectralChartEntry chart = entries[selectedIndex] as SpectralChartEntry;
					COLOR_SCHEME colorScheme = COLOR_SCHEME.RAINBOW;

					try
					{
						// A scheme name that does not parse leaves the chart on RAINBOW rather
						// than on its previous scheme.
						colorScheme = (COLOR_SCHEME)Enum.Parse(typeof(COLOR_SCHEME), xmlValue);
					}
					catch
					{
					}

					chart.ColorScheme = colorScheme;
				}

				attribute = valuesNode.Attributes[LowRangeAttributeName];
				if (attribute != null)
				{
					int lowRange = 0;
					// A range is applied only when it parses as an integer; otherwise the panel
					// keeps its current value.
					if (int.TryParse(attribute.Value, out lowRange))
					{
						panel.LowRange = lowRange;
					}
				}
				attribute = valuesNode.Attributes[HighRangeAttributeName];
				if (attribute != null)
				{
					int highRange = 0;
					if (int.TryParse(attribute.Value, out highRange))
						panel.HighRange = highRange;
				}
			}

			// Labels are restored only from local templates; other templates bring the settings
			// back but not the labels.
			if (isLocalTemplate && valuesNode != null)
			{
				System.Xml.XmlNodeList labels = valuesNode.SelectNodes(LabelElementName);
				foreach (XmlElement labelTag in labels)
				{
					MessageWindow msg = MessageWindow.Deserialize(labelTag);

					panel.AddLabel(msg);
				}
			}

			// Redraws the panel so the restored selection, colour scheme and range take effect.
			RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
			return true;
		}

		/// <summary>
		/// Creates a report section that will eventually be filled with real data and displayed
		/// on the save/print screen.
		/// </summary>
		/// <returns></returns>
		public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
		{
			ImageChartPanel panel = (ImageChartPanel)panelInfo.WorkingPanel;

			ChartPanelReportSection section = new ChartPanelReportSection();
			// Renders the on-screen panel, at the given maximum size, into the section as a
			// placeholder image.
			CreateImageFileForReporting(panel, section, maxWidth, maxHeight);
			return section;
		}

		/// <summary>
		/// Populates a report section that was created as a placeholder earlier
		/// </summary>
		/// <param name="brs"></param>
		/// <param name="dal"></param>
		/// <param name="sel"></param>
		public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
		{
			ChartPanelReportSection section = (ChartPanelReportSection)brs;

			ImageChartPanel panel = new ImageChartPanel();
			panel.ChartWidth = section.ImageWidth;
			panel.ChartHeight = section.ImageHeight;
			panel.OnFormatDataPoint += plotter_FormatDataPoint;

			SetPanelTitles(panel);
			PanelInformation panelInfo = new PanelInformation(this);
			panelInfo.ModuleDAL = dal;
			panelInfo.Selection = sel;
			panelInfo.WorkingPanel = panel;
			panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);

			panel.FamilyType = dal.FamilyType;

			// Check for 1/3 octave data and decide whether or not to include detection filter
			//
			SLM_DAL dalSLM = (SLM_DAL)dal;
			bool includeDetectionFilter = (dalSLM.GetBandwidthID(sel.IsSession, sel.ID) == (int)BandwidthIDs.Octave1_3);
			List<BasePanelEntry> entries = dalSLM.GetLoggedAcousticFullSpectralMeasurementIDs(
				sel.IsSession, sel.ID, includeDetectionFilter);
			PanelStorageCollection storage = new PanelStorageCollection(panelInfo);
			storage.SetStorage(entries, panelInfo.Title);
			panelInfo.Storage = storage;

			List<BasePanelEntry> checkedEntries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(CheckedPanelEntry));
			// Unlike AddPanel, this always enables the first checked entry and does not look for
			// the overall total.
			if (checkedEntries.Count > 0)
			{
				((CheckedPanelEntry)checkedEntries[0]).IsEnabled = true;
			}

			RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
			// Forces the chart to load before it is rendered, since this panel is never shown on
			// screen.
			panel.ForceChartLoad();

			CreateImageFileForReporting(panel, section, section.ImageWidth, section.ImageHeight);
		}

		#endregion

		#region Private Implementation


		/// <summary>
		/// Both axis titles are localized and drawn with a rotation of 15.
		/// </summary>
		private void SetPanelTitles(ImageChartPanel panel)
		{
			string verticalTitle = MIREVEXLocalizer.TranslateString("Filter");
			double verticalTitleRotation = 15;
			string horizontalTitle = MIREVEXLocalizer.TranslateString("Date/Time");
			double horizontalTitleRotation = 15;
			panel.SetAxisTitles(verticalTitle, verticalTitleRotation, horizontalTitle, horizontalTitleRotation);
		}

		/// <summary>
		/// Extracts all useful data that has been loaded into the panel.
		/// </summary>
		/// <param name="panelInfo"></param>
		/// <returns></returns>
		private DataMatrix ExtractData(PanelInformation panelInfo)
		{
			//
			// Get the panel information for easy reference and backup existing data
			//
			ImageChartPanel panel = (ImageChartPanel)panelInfo.WorkingPanel;
			SLM_DAL dalSLM = panelInfo.ModuleDAL as SLM_DAL;
			Selection sel = panelInfo.Selection;

			DataMatrix table = new DataMatrix();
			AddExportColumn(table, "Timestamp", 120, MatrixColumn.ColumnAlignment.Left);
			AddExportColumn(table, "Filter", 120, MatrixColumn.ColumnAlignment.Right);
			AddExportColumn(table, "LogValue", 120, MatrixColumn.ColumnAlignment.Right);
			AddExportColumn(table, "TickCount", 120, MatrixColumn.ColumnAlignment.Right);

			PanelStorageCollection storage = panelInfo.Storage;
			if (storage != null)
			{
				List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(SpectralChartEntry));
				int selectedChartIndex = storage.FindSelectedIndex();
				SpectralChartEntry selectedChart = (SpectralChartEntry)entries[selectedChartIndex];

				SpectralResultSet spectralResultSet = LoadSpectralResults(dalSLM, sel, panel, selectedChart, true);
				foreach (SpectralResults spectralResult in spectralResultSet.Results)
				{
					List<object> line = new List<object>
					{
						spectralResult.Timestamp.ToString("G"),
						dalSLM.GetExtendedFilterName(spectralResult.FilterID),
						spectralResult.LogValue.ToString("0.0"),
						spectralResult.TickCount.ToString()
					};

					table.Rows.Add(line);
				}
			}
			return table;
		}

		/// <summary>
		/// Column names pass through the localizer, so exported headers follow the user's language.
		/// </summary>
		private void AddExportColumn(DataMatrix table, string colName, int width, MatrixColumn.ColumnAlignment alignment)
		{
			MatrixColumn columnInfo = new MatrixColumn();

			columnInfo.Name = MIREVEXLocalizer.TranslateString(colName);
			columnInfo.DisplayWidth = width;
			columnInfo.Alignment = alignment;
			table.Columns.Add(columnInfo);
		}

		/// <summary>
		/// Lets the user change the color scheme of the selected spectral chart
		/// and refreshes the panel when a new scheme is chosen.
		/// </summary>
		/// <param name="panelInfo"></param>
		private void SetChartProperties(PanelInformation panelInfo)
		{
			PanelStorageCollection storage = panelInfo.Storage;

			int selectedChartIndex = storage.FindSelectedIndex();
			List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(SpectralChartEntry));
			SpectralChartEntry selectedChart = entries[selectedChartIndex] as SpectralChartEntry;
			SetSpectralChartColorScheme dlg = new SetSpectralChartColorScheme();
			dlg.SelectedScheme = selectedChart.ColorScheme;
			// The chart and panel change only when the dialog is accepted; cancelling keeps the
			// old scheme.
			if (dlg.ShowDialog() == true)
			{
				selectedChart.ColorScheme = dlg.SelectedScheme;
				RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
			}
		}

		/// <summary>
		/// Returns the result set cached on panel.Storage, or fetches it from the data layer and
		/// caches it when there is none. The results are sorted in place on every call, which is
		/// the order that the bitmap, the export and the tooltip indexing rely on.
		/// </summary>
		private static SpectralResultSet LoadSpectralResults(SLM_DAL dal, Selection sel, ImageChartPanel panel, SpectralChartEntry selectedChart, bool sortAscending)
		{
			SpectralResultSet spectralResultSet = panel.Storage as SpectralResultSet;
			if (spectralResultSet is null)
			{
				spectralResultSet = dal.GetLoggedAcousticFullSpectralData(
					sel.IsSession, sel.ID, selectedChart.MeasurementID, MaxReasonablePointsPerSpectral);
				panel.Storage = spectralResultSet;
			}
			spectralResultSet.Results.Sort(new SpectralResultSorter(sortAscending));

			return spectralResultSet;
		}


		private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
		{
			// The PanelInformation is read from the panel's Tag, so the panel must be tagged with
			// it before toolbar events arrive.
			PanelInformation panelInfo = (PanelInformation)panel.Tag;
			ImageChartPanel ofFilter = (ImageChartPanel)panelInfo.WorkingPanel;
			AxisPropertyStorage axis = null;

			switch (eventArgs.Button)
			{
				case ToolbarButton.ExportData:
					DataMatrix exportTable = ExtractData(panelInfo);
					ExportData(exportTable, MIREVEXLocalizer.TranslateString(_text));

					break;
				case ToolbarButton.CopyChartImage:
					BitmapSource screenshot = ofFilter.CreateJpegScreenshot();
					Clipboard.SetImage(screenshot);

					break;
				// Sets both ranges back to -100 so that RefreshPanel rescales the colours to the
				// data's min and max dB.
				case ToolbarButton.ClearAll:
					ofFilter.LowRange = -100.0;
					ofFilter.HighRange = -100.0;
					RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

					break;
				case ToolbarButton.AddLabel:
					ofFilter.AddLabel(BasePanelCreator.DefaultLabelText);
					break;
				case ToolbarButton.ResetView:
					ofFilter.SetRanges();
					RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
					break;
				case ToolbarButton.ChartProperties:
					SetChartProperties(panelInfo);
					break;
				case ToolbarButton.XAxisTitle:
					// Turns off vertical edit mode before changing horizontal mode, so at most one
					// axis is in gridline edit mode; the Y case does the reverse.
					ofFilter.SetVerticalEditMode(false);
					ofFilter.SetHorizontalEditMode(!eventArgs.CurrentStateIsNormal);
					break;
				case ToolbarButton.XAxisTitleFont:
					// EditXTitle changes the font of the title content, while XEdit applies the
					// same title settings to the axis itself; the Y buttons work the same way.
					axis = new AxisPropertyStorage((DependencyObject)((ContentControl)ofFilter.HorizontalAxisTitle).Content);
					ShowChooseFontDialog((DependencyObject)((ContentControl)ofFilter.HorizontalAxisTitle).Content, axis.Title);
					break;
				case ToolbarButton.XAxisFont:
					axis = new AxisPropertyStorage((DependencyObject)((ContentControl)ofFilter.HorizontalAxisTitle).Content);
					ShowChooseFontDialog((DependencyObject)ofFilter.MainHorizontalAxis, axis.Title);
					break;
				case ToolbarButton.YAxisTitle:
					ofFilter.SetHorizontalEditMode(false);
					ofFilter.SetVerticalEditMode(!eventArgs.CurrentStateIsNormal);
					break;
				case ToolbarButton.YAxisTitleFont:
					axis = new AxisPropertyStorage((DependencyObject)((ContentControl)ofFilter.VerticalAxisTitle).Content);
					ShowChooseFontDialog((DependencyObject)((ContentControl)ofFilter.VerticalAxisTitle).Content, axis.Title);
					break;
				case ToolbarButton.YAxisFont:
					axis = new AxisPropertyStorage((DependencyObject)((ContentControl)ofFilter.VerticalAxisTitle).Content);
					ShowChooseFontDialog((DependencyObject)ofFilter.MainVerticalAxis, axis.Title);
					break;
			}
		}

		/// <summary>
		/// Builds the tooltip lines for the cell under the mouse by turning chart coordinates into
		/// an index in the sorted result list: measurement name, filter name, timestamp and level
		/// in dB.
		/// </summary>
		private string[] plotter_FormatDataPoint(IToolbarSupported panel, Point dataPoint)
		{
			ImageChartPanel dataPlotter = (ImageChartPanel)panel;
			PanelInformation panelInfo = (PanelInformation)panel.Tag;
			SLM_DAL dalAcoustic = panelInfo.ModuleDAL as SLM_DAL;
			Selection sel = panelInfo.Selection;
			DataRect visible = dataPlotter.VisibleRectangle;

			string[] Increments;

			PanelStorageCollection storage = panelInfo.Storage;
			if (storage != null)
			{
				List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(SpectralChartEntry));
				int selectedChartIndex = storage.FindSelectedIndex();
				SpectralChartEntry selectedChart = (SpectralChartEntry)entries[selectedChartIndex];
				bool includeDetectionFilter = (dalAcoustic.GetBandwidthID(sel.IsSession, sel.ID) == (int)BandwidthIDs.Octave1_3);
				int filterCount = dalAcoustic.GetFilterCount(includeDetectionFilter);

				SpectralResultSet spectralResultSet = LoadSpectralResults(dalAcoustic, sel, dataPlotter, selectedChart, true);

				int columnsIndex = Convert.ToInt32(Math.Floor(dataPoint.X));
				double rowCoord = dataPoint.Y / visible.Height;
				// The number of time rows is the result count divided by the filter count, using
				// integer division. For example, 300 results and 30 filters give 10 rows; a point
				// at Y=5 in a visible height of 10 gives row 5.
				int rowsIndex = Convert.ToInt32(Math.Truncate(rowCoord * (spectralResultSet.Results.Count / filterCount)));

				// Results are read row by row with filterCount entries per row. Continuing the
				// example, a point at X=3.7 gives column 3 and index 3 + 5 × 30 = 153.
				int totalIndex = columnsIndex + (rowsIndex * filterCount);
				string unitName = selectedChart.Name;
				SpectralResults selectedResults = spectralResultSet.Results[totalIndex];
				string filterName = dalAcoustic.GetExtendedFilterName(selectedResults.FilterID);
				DateTime timestamp = selectedResults.Timestamp;
				double value = selectedResults.LogValue;


				Increments = new string[] { string.Format("{0}:", unitName), filterName, timestamp.ToString(), string.Format("{0:0.0} dB", value) };
			}
			else
			{
				// Without storage the tooltip gets no lines.
				Increments = new string[] { };
			}
			return Increments;
		}
		#endregion
	}
}
