/*
 * Charts, for the selected session or study, what share of the total statistics percentage falls
 * at each step of DBValue / 10, drawn as bars labelled in dB. AddPanel builds the bar chart, its
 * axes and toolbar, and stores the list of responses. RefreshPanel then reads the statistics rows,
 * which it expects to be sorted by rising DBValue, folds them into bars and fixes the chart's data
 * range. ExtractTemplate and ApplyTemplate write and read back the chosen response, grid state,
 * axis styles and labels under one settings element, and ApplyTemplate refreshes afterwards.
 * PopulateReportSection repeats the build on an off-screen chart to render a report image, and
 * ExtractData supplies the rows for both export paths.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Windows.Media.Imaging;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Panels;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.BaseDAL;
using MIREVEX.ReportDefinition;
using MIREVEX.ExportManager;
using MIREVEX.Localizer;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace MIREVEX.AcousticFamilyModule
{
	/// <summary>
	/// Creates and maintains the statistics bar chart panels; one instance serves every panel it
	/// adds, and the toolbar handler finds the right panel through the sender's Tag.
	/// </summary>
	public class AcousticStatisticsPanelCreator : BasePanelCreator
	{
		#region Localizable Constants

		private const string _text = "Statistics Chart";
		private const string _icon = "StatisticsChart.png";
		private const string _description = "Adds a statistics chart to the current layout.";

		#endregion

		#region Private Constants

		private const string SP_ResponseName = "Response";
		private const string SP_SettingsElementName = "Statistics";
		private const string ShowGridLinesAttributeName = "ShowGridLines";
		private const string HorizontalAxisElementName = "HorizontalAxis";
		private const string VerticalAxisElementName = "VerticalAxis";
		private const string HorizontalAxisTitleElementName = "HorizontalAxisTitle";
		private const string VerticalAxisTitleElementName = "VerticalAxisTitle";
		private const string LabelElementName = "Label";
		public ToolbarButton[] MyButtons;

		#endregion
		public AcousticStatisticsPanelCreator()
		{
			// The toolbar shows these buttons in this order; each one is handled by a case in
			// panel_OnToolbarButtonPressed.
			MyButtons = new ToolbarButton[] {
				ToolbarButton.ExportData,
				ToolbarButton.CopyChartImage,
				ToolbarButton.Separator,
				ToolbarButton.AddLabel,
				ToolbarButton.Separator,
				ToolbarButton.HideGridLines,
				ToolbarButton.XAxisTitle,
				ToolbarButton.XAxisTitleFont,
				ToolbarButton.XAxisFont,
				ToolbarButton.Separator,
				ToolbarButton.YAxisTitle,
				ToolbarButton.YAxisTitleFont,
				ToolbarButton.YAxisFont };
		}

		/// <summary>
		/// Gets the string that defines the location and name of the icon to be
		/// used in the right click add panel menu.
		/// </summary>
		protected override string IconModuleName
		{
			get { return typeof(AcousticStatisticsPanelCreator).Namespace; }
		}
		protected override string IconName
		{
			get { return _icon; }
		}

		#region Public Functions

		public override string GetText(BaseModuleDAL dal, Selection sel)
		{
			return _text;
		}
		public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
		{
			return _description;
		}
		public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
		{
			// The panel is offered only when the session or study has at least one statistics row.
			bool createPanel = (sel.IsSession) ?
						((AcousticModuleDAL)dal).GetSessionStatisticsCount() > 0 :
						((AcousticModuleDAL)dal).GetStudyStatisticsCount() > 0;
			return createPanel;
		}
		public override void AddPanel(PanelInformation panelInfo)
		{
			AcousticModuleDAL dal = panelInfo.ModuleDAL as AcousticModuleDAL;
			Selection sel = panelInfo.Selection;

			BarChartPanel panel = new BarChartPanel();
			ToolbarButtonManager.AddButtonList((IToolbarSupported)panel, MyButtons);
			panel.OnToolbarButtonPressed += panel_OnToolbarButtonPressed;
			// The axes and their TextBlock titles must exist before any refresh or template load,
			// because ExtractData and the template code read and write them.
			ApplyStatisticsAxesToChart(panel);

			panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
			panel.FamilyType = dal.FamilyType;
			panelInfo.WorkingPanel = panel;

			// Each response becomes a storage entry, and the selected entry picks the data set
			// RefreshPanel loads.
			List<BasePanelEntry> protocols = sel.IsSession ?
				dal.BuildStatisticsSessionResponseList(sel.ID) :
				dal.BuildStatisticsStudyResponseList(sel.ID);


			PanelStorageCollection storage = new PanelStorageCollection(panelInfo);
			storage.SetStorage(protocols, panelInfo.Title);
			panelInfo.Storage = storage;

		}
		public override void CleanupPanel(PanelInformation panelInfo)
		{
			base.BaseCleanup(panelInfo);
		}
		public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
		{
			AcousticModuleDAL dal = panelInfo.ModuleDAL as AcousticModuleDAL;
			Selection sel = panelInfo.Selection;

			BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
			PanelStorageCollection storage = panelInfo.Storage;

			int selectedIndex = 0;
			string storedResponseName = string.Empty;
			List<StatsTableInfo> statsList;
			// With no response entries, the unfiltered statistics table is used and the header
			// gets no response suffix.
			List<BasePanelEntry> responses = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(ResponseStorageData));
			if (responses.Count > 0)
			{
				// ManageList sets selectedIndex to the chosen entry's position in the list; that
				// position is used to read the name and the response ID.
				storage.ManageList(ref selectedIndex);
				storedResponseName = responses[selectedIndex].Name;
				selectedIndex = ((ResponseStorageData)responses[selectedIndex]).ID;

				// The query receives the selected entry's response ID.
				statsList = dal.MakeStatisticsTableByResponse((sel.IsSession) ? true : false, sel.ID, selectedIndex);
			}
			else
			{
				statsList = dal.MakeStatisticsTable((sel.IsSession) ? true : false, sel.ID);
			}

			// Calculate the min and max for the X-Axis

			int dbMin = 0;
			int dbMax = 0;

			// With all of this scaling by 100 and then tacking on a final 10 if
			// a percent value exists in the database, I am forcing DataRect to
			// jump to a percent +10 instead of flowing continuously
			int lastValue = 0;
			int remainder;

			int listCount = statsList.Count;
			if (listCount > 0)
			{
				// The first and last rows are taken as the lowest and highest values, so the list
				// must be in ascending DBValue order. For example, a first DBValue of 453 gives
				// 453 - 53 = 400, and 400 / 10 = 40.
				dbMin = statsList[0].DBValue;
				remainder = dbMin % 100;
				dbMin -= remainder;
				dbMin /= 10;

				// For example, a last DBValue of 872 gives 800 / 10 = 80, and the remainder of 72
				// raises it to 90. The upper limit lands on the next multiple of 10 above the
				// data, while an exact multiple of 100 adds nothing.
				lastValue = dbMax = statsList[listCount - 1].DBValue;
				remainder = dbMax % 100;
				dbMax -= remainder;
				dbMax /= 10;
				if (remainder > 0)
				{
					dbMax += 10;
				}

				// lastValue is the bar position of the highest row, 87 in the example, and the bar
				// loop runs up to it.
				lastValue /= 10;
			}

			// Calculate the info necessary to plot the chart; 'theTotal' is our
			// Y factor

			int theTotal = 0;
			for (int pos = 0; pos < listCount; pos++)
			{
				theTotal += statsList[pos].Percent;
			}

			// A sum of zero is replaced by 1 so that the division below has a nonzero divisor, and
			// every bar then comes out as 0.
			if (theTotal == 0)
			{
				theTotal = 1;
			}

			// Dividing by size turns each sum into a percentage of the grand total. For example, a
			// total of 2000 gives a size of 20, and a bar sum of 500 becomes 25%.
			double size = Convert.ToDouble(theTotal) / 100.0;

			List<BarChartSegment> recValues = new List<BarChartSegment>();

			double chartMin = double.MaxValue;
			double chartMax = double.MinValue;

			CultureInfo ci = CultureInfo.CurrentCulture;

			int rowPos = 0;
			// Bars start at 0 rather than dbMin, so positions below the first row get zero-height
			// bars. With an empty list, one zero bar at position 0 is made.
			for (int dbValue = 0; dbValue <= lastValue; dbValue++)
			{
				// rowPos carries over between calls, so each row is added to exactly one bar and
				// the whole pass reads the list once.
				int sumOfValues = SumDbData(statsList, ref rowPos, dbValue);
				double theValue = Convert.ToDouble(sumOfValues) / size;
				BarChartSegment bcs = new BarChartSegment
				{
					Origin = 0,
					X = dbValue,
					Y = theValue,
					Name = string.Format(ci, "{0:0.0} {1} {2:0.00}%",
						dbValue,
						MIREVEXLocalizer.TranslateString("dB"),
						theValue),
					FamilyType = dal.FamilyType
				};
				recValues.Add(bcs);

				if (chartMin > theValue)
				{
					chartMin = theValue;
				}
				if (chartMax < theValue)
				{
					chartMax = theValue;
				}
			}

			// The top is rounded up to a multiple of 5 and the bottom down to a multiple of 10. A
			// peak of 23.4 gives 25, and a lowest bar of 0 stays 0.
			chartMax = 5 * Math.Ceiling(chartMax / 5);
			chartMin = 10 * Math.Floor(chartMin / 10);

			panel.SetData(storedResponseName, recValues);
			// The constraint rectangle limits panning and zooming to dbMin..dbMax on X.
			DataRect data = DataRect.Create(
				Convert.ToDouble(dbMin),
				chartMin,
				Convert.ToDouble(dbMax),
				chartMax);
			panel.SetConstraints(new FixedXYConstraint() { ConstraintsRect = data });
			// The initial view is one unit wider on each side, so the end bars are not cut at the
			// edges.
			data = DataRect.Create(
				Convert.ToDouble(dbMin - 1),
				chartMin,
				Convert.ToDouble(dbMax + 1),
				chartMax);
			panel.SetVisible(data);
			panel.SetDataTemplate("BarChartSummary");

			string headerText = string.Empty;
			if (!string.IsNullOrEmpty(storedResponseName))
			{
				headerText += " - " + MIREVEXLocalizer.TranslateString(storedResponseName);
			}
			panel.HeaderText = MakeHeaderText(panelInfo.SessionName, storage.Title, headerText);

			return true;
		}
		public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
		{
			PanelStorageCollection storage = (PanelStorageCollection)panelInfo.Storage;
			if (storage == null || writer == null)
			{
				return;
			}

			// The selected index is read before the base template writes its own content, and it
			// is used below to name the response that is saved.
			int responseIndex = storage.FindSelectedIndex();

			base.BaseExtractTemplate(writer, storage.Title);

			BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
			writer.WriteStartElement(SP_SettingsElementName);

			List<BasePanelEntry> responses =
				BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(ResponseStorageData));
			if (responses != null && responses.Count > 0)
			{
				writer.WriteAttributeString(SP_ResponseName, responses[responseIndex].Name);
			}

			// The attribute names and element order written here match what ApplyTemplate reads
			// back.
			writer.WriteAttributeString(ShowGridLinesAttributeName, panel.GridVisibility.ToString());

			AxisPropertyStorage aps;

			aps = new AxisPropertyStorage(panel.MainHorizontalAxis, HorizontalAxisElementName);
			aps.Serialize(writer);

			aps = new AxisPropertyStorage(panel.MainVerticalAxis, VerticalAxisElementName);
			aps.Serialize(writer);

			aps = new AxisPropertyStorage((DependencyObject)panel.HorizontalAxisTitle.Content, HorizontalAxisTitleElementName);
			aps.Serialize(writer);

			aps = new AxisPropertyStorage((DependencyObject)panel.VerticalAxisTitle.Content, VerticalAxisTitleElementName);
			aps.Serialize(writer);

			// Each label is written inside its own Label element, which ApplyTemplate turns back
			// into a MessageWindow.
			foreach (var label in panel.Labels)
			{
				writer.WriteStartElement(LabelElementName);
				label.Serialize(writer);
				writer.WriteEndElement(); // LabelElementName
			}

			writer.WriteEndElement(); // Settings

		}
		public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
		{
			if (node == null || panelInfo == null)
			{
				return false;
			}

			PanelStorageCollection storage = (PanelStorageCollection)panelInfo.Storage;
			if (storage == null)
			{
				// A panel with no storage still counts as loaded, so the layout can create it.
				return true; // allow creation of the panel
			}

			// The base template is applied first, then the response named in the settings is
			// marked as selected, so the refresh at the end loads that response's data.
			base.BaseApplyTemplate((XmlNode)node, storage);

			BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
			XmlNode settingsNode = node.SelectSingleNode(SP_SettingsElementName);
			if (settingsNode != null)
			{
				XmlAttribute xa = settingsNode.Attributes[SP_ResponseName];
				if (xa != null)
				{
					string responseName = settingsNode.Attributes[SP_ResponseName].Value;
					storage.SetNameAsSelected(responseName);
				}

				XmlAttribute xa2 = settingsNode.Attributes[ShowGridLinesAttributeName];
				if (xa2 != null && !string.IsNullOrEmpty(xa2.Value))
				{
					// If the value cannot be parsed, TryParse sets bValue to false, so the grid is
					// turned off.
					bool bValue = true; // allow grid to be set by default
					Boolean.TryParse(xa2.Value, out bValue);

					panel.GridVisibility = bValue;
				}
			}

			// Grab the axes container from the settings element
			Dictionary<string, AxisPropertyStorage> axesPropertiesMapping = AxisPropertyStorage.Deserialize(settingsNode);

			AxisPropertyStorage ap = null;

			// Now do the main horizontal axis
			axesPropertiesMapping.TryGetValue(HorizontalAxisElementName, out ap);
			if (ap != null)
			{
				ap.PopulateObject(panel.MainHorizontalAxis);
			}

			// Now do the main vertical axis
			axesPropertiesMapping.TryGetValue(VerticalAxisElementName, out ap);
			if (ap != null)
			{
				ap.PopulateObject(panel.MainVerticalAxis);
			}

			// Now do the title for the horizontal axis
			axesPropertiesMapping.TryGetValue(HorizontalAxisTitleElementName, out ap);
			if (ap != null)
			{
				ap.PopulateObject((DependencyObject)panel.HorizontalAxisTitle.Content);
			}

			// Now do the title for the vertical axis
			axesPropertiesMapping.TryGetValue(VerticalAxisTitleElementName, out ap);
			if (ap != null)
			{
				ap.PopulateObject((DependencyObject)panel.VerticalAxisTitle.Content);
			}

			XmlNodeList labelNodes = settingsNode.SelectNodes(LabelElementName);
			foreach (XmlElement labelNode in labelNodes)
			{
				MessageWindow ms = MessageWindow.Deserialize(labelNode);
				panel.AddLabel(ms);
			}

			// The grid toggle button is set to match the restored grid state, so later presses
			// toggle from the right state.
			ToolbarButtonManager.SetButtonState(panel, ToolbarButton.HideGridLines, panel.GridVisibility);

			// This refresh uses the response and settings restored above.
			this.RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

			return true;
		}

		public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
		{
			BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;

			ChartPanelReportSection cprs = new ChartPanelReportSection();
			// The live panel is rendered as it currently looks into the section's image.
			BasePanelCreator.CreateImageFileForReporting(panel, cprs, maxWidth, maxHeight);

			return cprs;
		}
		public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
		{
			DataMatrix dm = ExtractData(panelInfo);
			string title = ((BarChartPanel)panelInfo.WorkingPanel).HeaderText;

			ExportEntry ee = new ExportEntry(title, string.Empty, dm);
			return ee;
		}
		public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
		{
			AcousticModuleDAL myDal = (AcousticModuleDAL)dal;

			ChartPanelReportSection rs = (ChartPanelReportSection)brs;
			double chartWidth = rs.ImageWidth;
			double chartHeight = rs.ImageHeight;

			BarChartPanel chart = new BarChartPanel()
			{
				ChartWidth = chartWidth,
				ChartHeight = chartHeight
			};
			// The report chart is never shown on screen, so its size is fixed here from the
			// section's image size.
			chart.FitToView();
			chart.FamilyType = myDal.FamilyType;

			PanelInformation panelInfo = new PanelInformation(this)
			{
				ModuleDAL = myDal,
				Selection = sel,
				WorkingPanel = chart
			};

			panelInfo.Storage = new PanelStorageCollection(panelInfo);
			List<BasePanelEntry> protocols = sel.IsSession ?
				myDal.BuildStatisticsSessionResponseList(sel.ID) :
				myDal.BuildStatisticsStudyResponseList(sel.ID);
			panelInfo.Storage.SetStorage(protocols, rs.Title);

			// if rs.Response is set, check it off
			List<BasePanelEntry> responses = BasePanelEntry.LoadAllFromType(panelInfo.Storage.PanelEntries, typeof(ResponseStorageData));
			// Every response is disabled until one matches the section's ResponseID. A ResponseID
			// of -1 enables the first response, and the loop stops at the first match.
			foreach (ResponseStorageData rsd in responses)
			{
				rsd.IsEnabled = false; // turn off by default
				if (rs.ResponseID == -1 ||
					rsd.Name == AcousticModuleDAL.ResponseToText(rs.ResponseID))
				{
					rsd.IsEnabled = true;
					break;
				}
			}

			// The report chart needs the same axes as a live panel before RefreshPanel sets its
			// data.
			ApplyStatisticsAxesToChart(chart);
			this.RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
			// The chart content is loaded before the image is taken, because the chart is not
			// shown on screen.
			chart.ForceChartLoad();

			BasePanelCreator.CreateImageFileForReporting(chart, rs, chartWidth, chartHeight);
		}

		#endregion

		#region Private Functions

		/// <summary>
		/// Adds up the Percent of consecutive rows, starting at rowPos, whose DBValue / 10 is not
		/// above dbValue, and leaves rowPos on the first row that belongs to a later bar. For
		/// example, with rows of 453, 458 and 461 and dbValue 45, the first two are summed and
		/// rowPos stops at 461.
		/// </summary>
		private static int SumDbData(List<StatsTableInfo> statsList,
			ref int rowPos,
			int dbValue)
		{
			int listCount = statsList.Count;
			int sumOfValues = 0;

			while (rowPos < listCount)
			{
				int testValue = statsList[rowPos].DBValue / 10;
				// The early stop depends on the ascending order of the list; a row out of order
				// would end the sum too soon.
				if (testValue > dbValue)
				{
					break;
				}

				sumOfValues += statsList[rowPos].Percent;
				rowPos++;
			}

			return sumOfValues;
		}
		/// <summary>
		/// Builds a two-column table from the bars currently on the chart, using the axis title
		/// texts as column names. The casts rely on ApplyStatisticsAxesToChart having placed
		/// TextBlock content in both titles.
		/// </summary>
		private DataMatrix ExtractData(PanelInformation panelInfo)
		{
			const string percentFormat = "{0:0.00}%";
			string dbFormat = "{0:0.0} " + MIREVEXLocalizer.TranslateString("dB");

			BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
			List<BarChartSegment> bcsList = panel.GetData();

			DataMatrix dm = new DataMatrix();
			dm.Columns.Add(new MatrixColumn()
			{
				Name = ((TextBlock)panel.HorizontalAxisTitle.Content).Text,
				StringFormat = dbFormat,
				DisplayWidth = 75,
				Alignment = MatrixColumn.ColumnAlignment.Right
			});
			dm.Columns.Add(new MatrixColumn()
			{
				Name = ((TextBlock)panel.VerticalAxisTitle.Content).Text,
				StringFormat = percentFormat,
				DisplayWidth = 75,
				Alignment = MatrixColumn.ColumnAlignment.Right
			});

			foreach (BarChartSegment bcs in bcsList)
			{
				dm.Rows.Add(bcs.MakeList());
			}

			return dm;
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Replaces the chart's main axes with a bottom horizontal axis and a left vertical axis,
		/// and gives each a translated 15-point title that takes its axis's foreground colour.
		/// </summary>
		private static void ApplyStatisticsAxesToChart(BarChartPanel chart)
		{
			// Set up the horizontal axis to our specifications
			var horizontalAxis = new HorizontalAxis() { Placement = AxisPlacement.Bottom };

			var xaxisTitle = new System.Windows.Controls.TextBlock();
			xaxisTitle.Text = MIREVEXLocalizer.TranslateString("dB");
			xaxisTitle.Foreground = horizontalAxis.Foreground;
			xaxisTitle.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			xaxisTitle.FontSize = 15.0;
			var xaxisTitleField = new HorizontalAxisTitle() { Content = xaxisTitle };
			chart.HorizontalAxisTitle = xaxisTitleField;

			chart.MainHorizontalAxis = horizontalAxis;
			// The title is registered as a chart child, as well as being assigned to its property.
			chart.AddChildren(xaxisTitleField);

			// Set up the vertical axis to our specifications
			var verticalAxis = new VerticalAxis() { Placement = AxisPlacement.Left };

			var yaxisTitle = new System.Windows.Controls.TextBlock();
			yaxisTitle.Text = MIREVEXLocalizer.TranslateString("%");
			yaxisTitle.Foreground = verticalAxis.Foreground;
			yaxisTitle.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			yaxisTitle.FontSize = 15.0;

			var yaxisTitleField = new VerticalAxisTitle() { Content = yaxisTitle };
			chart.VerticalAxisTitle = yaxisTitleField;

			chart.MainVerticalAxis = verticalAxis;
			chart.AddChildren(yaxisTitleField);
		}
		/// <summary>
		/// Handles the toolbar buttons of every panel this creator made; the sender's Tag must hold
		/// its PanelInformation.
		/// </summary>
		private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
		{
			PanelInformation panelInfo = (PanelInformation)panel.Tag;
			BarChartPanel chart = ((BarChartPanel)panelInfo.WorkingPanel);
			AxisPropertyStorage aps = null;

			switch (eventArgs.Button)
			{
				// This button exports the chart's data table under the translated chart name.
				case ToolbarButton.ExportData:
					DataMatrix dm = this.ExtractData(panelInfo);
					this.ExportData(dm, MIREVEXLocalizer.TranslateString(AcousticStatisticsPanelCreator._text));
					break;

				case ToolbarButton.CopyChartImage:
					BitmapSource screenshot = chart.CreateJpegScreenshot();
					Clipboard.SetImage(screenshot);
					break;

				case ToolbarButton.AddLabel:
					chart.AddLabel(BasePanelCreator.DefaultLabelText);
					break;

				case ToolbarButton.HideGridLines:
					// The button's new state is used directly as the grid visibility.
					chart.GridVisibility = eventArgs.CurrentStateIsNormal;
					break;

				case ToolbarButton.XAxisTitle:
					// The two axis edit modes are exclusive, so the other axis is turned off
					// first.
					chart.SetVerticalEditMode(false);
					chart.SetHorizontalEditMode(!eventArgs.CurrentStateIsNormal);
					break;

				case ToolbarButton.XAxisTitleFont:
					// The font dialog for the title text takes its caption from the title's stored
					// properties.
					aps = new AxisPropertyStorage((DependencyObject)chart.HorizontalAxisTitle.Content);
					this.ShowChooseFontDialog((DependencyObject)chart.HorizontalAxisTitle.Content, aps.Title);
					break;

				case ToolbarButton.XAxisFont:
					aps = new AxisPropertyStorage((DependencyObject)chart.HorizontalAxisTitle.Content);
					// The axis tick labels are edited in a dialog whose caption comes from the
					// horizontal title's stored properties.
					this.ShowChooseFontDialog(chart.MainHorizontalAxis, aps.Title);
					break;

				case ToolbarButton.YAxisTitle:
					chart.SetHorizontalEditMode(false);
					chart.SetVerticalEditMode(!eventArgs.CurrentStateIsNormal);
					break;

				case ToolbarButton.YAxisTitleFont:
					aps = new AxisPropertyStorage((DependencyObject)chart.VerticalAxisTitle.Content);
					this.ShowChooseFontDialog((DependencyObject)chart.VerticalAxisTitle.Content, aps.Title);
					break;

				case ToolbarButton.YAxisFont:
					aps = new AxisPropertyStorage((DependencyObject)chart.VerticalAxisTitle.Content);
					this.ShowChooseFontDialog(chart.MainVerticalAxis, aps.Title);
					break;
			}
		}

		#endregion
	}
}
