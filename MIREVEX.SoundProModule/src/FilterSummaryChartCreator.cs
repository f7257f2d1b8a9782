/*
 * Builds and maintains a bar chart panel with one bar per frequency filter result for a single
 * selected measurement. AddPanel creates a BarChartPanel with its toolbar and axes, fills the
 * panel storage with the measurements that have filter data, and enables one entry by default.
 * RefreshPanel then loads that measurement's results, turns them into bar segments, fixes the
 * visible range and puts one rotated label per bar on the horizontal axis. Templates write the
 * selected measurement, grid, background, axis properties and labels to XML, and read them back
 * before a refresh. Reports build a new panel the same way, refresh it and render it to an image,
 * while toolbar clicks all route through one handler.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml;

using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.Panels;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.ReportDefinition;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Localizer;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes.GenericLocational;

using BralaNex.Diagnostics;

#endregion Using directives


namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Creator for the filter summary panel: the same instance handles panel setup, refresh,
    /// templates, reports and toolbar events, with no per-panel state held in fields.
    /// </summary>
    public class FilterSummaryChartCreator : BasePanelCreator
    {
        #region Implementation of BasePanelCreator Overrides

        public FilterSummaryChartCreator() : base()
        {
            // The array order is the toolbar order; AddPanel hands this array to
            // ToolbarButtonManager for every new panel.
            MyButtons = new ToolbarButton[]
                { 
                    ToolbarButton.ExportData,
                    ToolbarButton.CopyChartImage,
                    ToolbarButton.Separator,
                    ToolbarButton.AddLabel,
                    ToolbarButton.Separator,
                    ToolbarButton.ChartProperties,
                    ToolbarButton.Separator,
                    ToolbarButton.HideGridLines,
                    ToolbarButton.XAxisTitle,
                    ToolbarButton.XAxisTitleFont,
                    ToolbarButton.XAxisFont,
                    ToolbarButton.Separator,
                    ToolbarButton.YAxisTitle,
                    ToolbarButton.YAxisTitleFont,
                    ToolbarButton.YAxisFont
                };
        }

        /// <summary>
        /// Icons are looked up under this class's namespace string.
        /// </summary>
        protected override string   IconModuleName  { get { return typeof(FilterSummaryChartCreator).Namespace; } }
        protected override string   IconName        { get { return _icon; } }

        public override string GetText(BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
        {
            return _text;
        }
        public override string GetPanelDescription(BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
        {
            return _description;
        }

        /// <summary>
        /// Returns true only when at least one filtered summary measurement exists. For a study
        /// selection, LoadSessionIDFromStudyID runs on the DAL before the query, which still passes
        /// sel.IsSession and sel.ID unchanged.
        /// </summary>
        public override bool CanAddPanel(BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
        {
            Guid selectionID = sel.ID;
            if (sel.IsStudy)
            {
                dal.LoadSessionIDFromStudyID(sel.ID);
            }

            List<BasePanelEntry> availableMeasurements = ((SLM_DAL)dal).GetSummaryMeasurementNamesWithFilters(sel.IsSession, sel.ID, FilterSummaryEntry.MeasurementFilter);
            bool result = (availableMeasurements.Count > 0);
            return result;
        }

        public override void AddPanel(PanelInformation panelInfo)
        {
            // The DAL must be an SLM_DAL; the as-cast yields null otherwise and the later DAL
            // calls throw.
            SLM_DAL dal = panelInfo.ModuleDAL as SLM_DAL;
            MIREVEX.BaseDAL.Selection sel = panelInfo.Selection;

            MIREVEX.BaseModule.Panels.BarChartPanel panel = new MIREVEX.BaseModule.Panels.BarChartPanel();
            ToolbarButtonManager.AddButtonList(panel, MyButtons);
            panel.OnToolbarButtonPressed += new OnToolbarButtonPressedDelegate(panel_OnToolbarButtonPressed);


            CreateChartAxes(panel);

            // The header starts with no measurement suffix; RefreshPanel rebuilds it with the
            // translated measurement name.
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            panel.FamilyType = dal.FamilyType;

            // The panel is stored in panelInfo before the PanelStorageCollection is built from
            // that same panelInfo.
            panelInfo.WorkingPanel = panel;

            List<BasePanelEntry> availableMeasurements = dal.GetSummaryMeasurementNamesWithFilters(sel.IsSession, sel.ID, FilterSummaryEntry.MeasurementFilter);

            PanelStorageCollection psc = new PanelStorageCollection(panelInfo);
            psc.SetStorage(availableMeasurements, panelInfo.Title);
            panelInfo.Storage = psc;

            // By default, only enable the first 'A'-scale measurement
            List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(psc.PanelEntries, typeof(CheckedPanelEntry));
            // Exactly one entry ends up enabled: the first whose MeasurementID is Leq or Lavg,
            // else entry 0. For example, entries with IDs [X, Lavg, Leq] enable index 1. Every
            // checked entry must be a FilterSummaryEntry or the cast throws.
            if (entries.Count > 0)
            {
                int selectIndex = 0;
                for (int i = 0; i < entries.Count; i++)
                {
                    FilterSummaryEntry entry = (FilterSummaryEntry)entries[i];
                    if (entry.MeasurementID == MeasurementIDs.Leq || entry.MeasurementID == MeasurementIDs.Lavg)
                    {
                        selectIndex = i;
                        break;
                    }
                }
                (entries[selectIndex] as CheckedPanelEntry).IsEnabled = true;
            }
        }

        /// <summary>
        /// All teardown is left to BaseCleanup.
        /// </summary>
        public override void CleanupPanel(PanelInformation panelInfo)
        {
            BaseCleanup(panelInfo);
        }

        /// <summary>
        /// Rebuilds the chart for the currently selected storage entry and always returns true. The
        /// selected index from ManageList indexes the FilterSummaryEntry list, so at least one
        /// entry must exist.
        /// </summary>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            SLM_DAL dal             = panelInfo.ModuleDAL as SLM_DAL;
            MIREVEX.BaseDAL.Selection sel            = panelInfo.Selection;
            BarChartPanel panel         = (BarChartPanel)panelInfo.WorkingPanel;
            PanelStorageCollection psc   = panelInfo.Storage;

            Guid sessionId           = sel.ID;

            int selectedIndex       = 0;
            string measurementSetting = string.Empty;
            psc.ManageList(ref selectedIndex);

            List<BasePanelEntry> configurationEntries = BasePanelEntry.LoadAllFromType(psc.PanelEntries, typeof(FilterSummaryEntry));
            measurementSetting        = configurationEntries[selectedIndex].Name;
            MeasurementIDs measurementID  = (configurationEntries[selectedIndex] as FilterSummaryEntry).MeasurementID;

            // The vertical title is replaced with the translated units text of the selected
            // measurement, overriding the plain dB title set in CreateChartAxes.
            panel.SetVerticalAxisTitle(MIREVEXLocalizer.TranslateString(dal.GetMeasurementUnitsText(measurementID)));

            // Starting at the opposite extremes lets the first result replace both bounds; with no
            // results they stay at these values and are never used.
            double minDb = double.MaxValue;
            double maxDb = double.MinValue;

            List<FilterSummaryResult> results              = dal.GetFilterSummaryDataWithFilterID(sel.IsSession, sel.ID, measurementID);
            // Besides building segments, this call writes each result's Coordinate, which the
            // ticks provider below reads.
            List<BarChartSegment> chartData  = CalculateFilterSummaryData(results, ref minDb, ref maxDb);

            // A flat chart, such as a single filter at 72.3, would give zero height, so max
            // becomes 73.3.
            if (minDb == maxDb)
            {
                maxDb++;
            }

            if (results.Count > 0)
            {
                // Set convenient end points
                maxDb = 5.0 * Math.Ceiling(maxDb / 5.0);
                minDb = 10.0 * Math.Floor(minDb / 10.0);

                // Only allow zooming in the Y direction
                panel.SetConstraints(new FixedXYConstraint()
                {
                    ConstraintsRect = DataRect.Create(0, minDb, results.Count, maxDb)
                });

                panel.SetData(measurementSetting, chartData);
                // Each bar takes one unit of width, so the view spans x 0 to Count; ten filters
                // with bounds 40 and 75 show x 0..10 and a height of 35.
                panel.SetVisible(0, minDb, results.Count, maxDb - minDb);

                panel.SetDataTemplate("BarChartSummary");


                // Now attach the label provider to the Horizontal axis so that we can display spectrum entries
                var labelProvider = new GenericLocationalLabelProvider<FilterSummaryResult, double>(results, entry => entry.Label);
                
                // Each tick label is rotated a quarter turn counter-clockwise so long filter
                // labels stand upright under their bars.
                labelProvider.SetCustomView((li, uiElement) =>
                {
                    FrameworkElement element = (FrameworkElement)uiElement;
                    element.LayoutTransform = new RotateTransform(-90, 0, 0);
                });

                // Ticks sit at the coordinates 0, 1, 2 and so on that CalculateFilterSummaryData
                // assigned, matching each bar's X index.
                var ticksProvider = new GenericLocationalTicksProvider<FilterSummaryResult, double>(results, entry => entry.Coordinate);
                var axis = (HorizontalAxis)panel.MainHorizontalAxis;
                axis.TicksProvider = ticksProvider;
                axis.LabelProvider = labelProvider;
            }

            string subText = string.Empty;
            // Measurement will not be set if results.Count is 0
            if (!string.IsNullOrEmpty(measurementSetting))
            {
                // The suffix is built from the untranslated entry name and translated only here.
                subText = $" - {MIREVEXLocalizer.TranslateString(measurementSetting)}";
            }
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, psc.Title, subText);
            return true;
        }

        /// <summary>
        /// Writes the base template first, then one settings element holding the measurement name,
        /// grid flag and background, four axis property children and one Label child per chart
        /// label. ApplyTemplate reads the same names, so renaming the constants breaks stored
        /// templates. Nothing is written when storage or writer is null.
        /// </summary>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            PanelStorageCollection psc   = panelInfo.Storage;
            if ((psc == null) || (writer == null))
            {
                return;
            }
            // The measurement is saved by name, not index, so ApplyTemplate can select it by name
            // against a different measurement list.
            int selectedIndex = psc.FindSelectedIndex();

            List<BasePanelEntry> configurationEntries = BasePanelEntry.LoadAllFromType(psc.PanelEntries, typeof(FilterSummaryEntry));
            string  measurementSetting        = configurationEntries[selectedIndex].Name;

            BaseExtractTemplate(writer, psc.Title);

            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
            
            writer.WriteStartElement(FS_SettingsElementName);
            writer.WriteAttributeString(FS_MeasurementName, measurementSetting);
            writer.WriteAttributeString(ShowGridLinesAttributeName, panel.GridVisibility.ToString());
            // Restoring parses this text with ColorConverter, so the background must be a brush
            // whose ToString gives a color string, as a SolidColorBrush does.
            writer.WriteAttributeString(BackgroundColorAttributeName, panel.PlotterBackground.ToString());
            
            new AxisPropertyStorage(panel.MainHorizontalAxis,        HorizontalAxisElementName).Serialize(writer);
            new AxisPropertyStorage(panel.MainVerticalAxis,          VerticalAxisElementName).Serialize(writer);
            new AxisPropertyStorage((panel.HorizontalAxisTitle.Content as DependencyObject),  HorizontalAxisTitleElementName).Serialize(writer);
            new AxisPropertyStorage((panel.VerticalAxisTitle.Content as DependencyObject),    VerticalAxisTitleElementName).Serialize(writer);

            foreach (var entry in panel.Labels)
            {
                writer.WriteStartElement(LabelElementName);
                entry.Serialize(writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns false for a null node or panelInfo and true without changes when there is no
        /// storage. Otherwise it applies the base settings, the measurement, grid, background and
        /// axis properties, adds labels for local templates only, then refreshes so the restored
        /// selection is drawn.
        /// </summary>
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if ((node == null) || (panelInfo == null))
            {
                return false;
            }

            PanelStorageCollection psc = panelInfo.Storage;
            if (psc == null)
            {
                return true;
            }

            BaseApplyTemplate(node, psc);

            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;

            string attributeVal;
            bool   boolAttrib;

            XmlNode settingsNode = node.SelectSingleNode(FS_SettingsElementName);

            if (settingsNode != null)
            {
                XmlAttribute attr = settingsNode.Attributes[FS_MeasurementName];
                if (attr != null)
                {
                    string measurementName = attr.Value;
                    // This only marks the entry; the chart picks it up in the RefreshPanel call at
                    // the end.
                    psc.SetNameAsSelected(measurementName);
                }

                attr = settingsNode.Attributes[ShowGridLinesAttributeName];
                if ((attr != null) && (!string.IsNullOrEmpty(attr.Value)))
                {
                    boolAttrib = true;
                    // TryParse sets boolAttrib to false when the text does not parse, so an
                    // unreadable value hides the grid despite the true initializer.
                    Boolean.TryParse(attr.Value, out boolAttrib);
                    panel.GridVisibility = boolAttrib;
                }

                attr = settingsNode.Attributes[BackgroundColorAttributeName];
                if (attr != null)
                {
                    attributeVal = attr.Value;
                    panel.PlotterBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(attributeVal));
                }
            }

            Dictionary<string, AxisPropertyStorage> dict = AxisPropertyStorage.Deserialize(settingsNode);
            AxisPropertyStorage data = null;
            // TryGetValue sets data to null for a missing key, so reusing one variable cannot
            // carry a previous axis's settings into the next lookup.
            dict.TryGetValue(HorizontalAxisElementName, out data);
            if (data != null)
            {
                data.PopulateObject(panel.MainHorizontalAxis);
            }

            dict.TryGetValue(VerticalAxisElementName, out data);
            if (data != null)
            {
                data.PopulateObject(panel.MainVerticalAxis);
            }

            dict.TryGetValue(HorizontalAxisTitleElementName, out data);
            if (data != null)
            {
                data.PopulateObject(panel.HorizontalAxisTitle.Content as DependencyObject);
            }

            dict.TryGetValue(VerticalAxisTitleElementName, out data);
            if (data != null)
            {
                data.PopulateObject(panel.VerticalAxisTitle.Content as DependencyObject);
            }

            // Saved labels are restored only for local templates.
            if (isLocalTemplate && (settingsNode != null))
            {
                XmlNodeList labelNodes = settingsNode.SelectNodes(LabelElementName);
                foreach (XmlElement element in labelNodes)
                {
                    var msg = MessageWindow.Deserialize(element);
                    panel.AddLabel(msg);
                }
            }

            // The grid toggle button is synced to the restored grid state before the refresh.
            ToolbarButtonManager.SetButtonState(panel, ToolbarButton.HideGridLines, panel.GridVisibility);
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
            return true;
        }

        /// <summary>
        /// Renders the panel as it is on screen into the report image, sized to the given maximum
        /// width and height.
        /// </summary>
        public override MIREVEX.ReportDefinition.BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            BarChartPanel barChart = (BarChartPanel)panelInfo.WorkingPanel;

            ChartPanelReportSection sectionInfo = new ChartPanelReportSection();

            CreateImageFileForReporting(barChart, sectionInfo, maxWidth, maxHeight);
            return sectionInfo;
        }

        /// <summary>
        /// Rebuilds the chart for a report without the on-screen panel: a new BarChartPanel sized
        /// to the section's image gets the same axes, storage and default measurement as AddPanel,
        /// but no toolbar, with the title taken from the report section.
        /// </summary>
        public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
        {
            SLM_DAL slmDal = (SLM_DAL)dal;
            ChartPanelReportSection sectionInfo = (ChartPanelReportSection)brs;

            double width = sectionInfo.ImageWidth;
            double height = sectionInfo.ImageHeight;

            BarChartPanel barChart = new BarChartPanel()
            {
                ChartWidth = width,
                ChartHeight = height,
            };
            // Fitting to view happens right after the size is set, before any data exists.
            barChart.FitToView();
            barChart.FamilyType = slmDal.FamilyType;

            PanelInformation panelInfo   = new PanelInformation(this);
            panelInfo.ModuleDAL = slmDal;
            panelInfo.Selection = sel;
            panelInfo.WorkingPanel = barChart;

            CreateChartAxes(barChart);

            panelInfo.Storage   = new PanelStorageCollection(panelInfo);
            List<BasePanelEntry> availableMeasurements = slmDal.GetSummaryMeasurementNamesWithFilters(sel.IsSession, sel.ID, FilterSummaryEntry.MeasurementFilter);
            panelInfo.Storage.SetStorage(availableMeasurements, sectionInfo.Title);

            // By default, only enable the first 'A'-scale measurement
            List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(panelInfo.Storage.PanelEntries, typeof(CheckedPanelEntry));
            if (entries.Count > 0)
            {
                int selectIndex = 0;
                for (int i = 0; i < entries.Count; i++)
                {
                    FilterSummaryEntry entry = (FilterSummaryEntry)entries[i];
                    if (entry.MeasurementID == MeasurementIDs.Leq || entry.MeasurementID == MeasurementIDs.Lavg)
                    {
                        selectIndex = i;
                        break;
                    }
                }
                (entries[selectIndex] as CheckedPanelEntry).IsEnabled = true;
            }

            // The refresh loads the data and axis labels, ForceChartLoad runs next, and only then
            // is the image file written.
            RefreshPanel(panelInfo,RefreshPanelMode.ForceRefresh);

            barChart.ForceChartLoad();

            CreateImageFileForReporting(barChart, sectionInfo, width, height);
        }
        #endregion Implementation of BasePanelCreator Overrides

        /// <summary>
        /// Turns results into one segment per filter at X = index with Origin 0, and widens minDb
        /// and maxDb to cover every raw value. It also assigns each result's Coordinate as 0, 1, 2
        /// and so on, in place on the list the caller passes in.
        /// </summary>
        private static List<BarChartSegment> CalculateFilterSummaryData(List<FilterSummaryResult> results, ref double minDb, ref double maxDb)
        {
            List<BarChartSegment> chartData = new List<BarChartSegment>();

            // The current culture sets the decimal mark in the bar name, so 72.5 appears as 72,5
            // in cultures that use a comma.
            CultureInfo culture = CultureInfo.CurrentCulture;

            double width = 1;
            double coord = 0;

            string dbTranslated = MIREVEXLocalizer.TranslateString("dB");

            for (int i = 0; i < results.Count; ++i)
            {
                FilterSummaryResult result = results[i];
                double value = result.Value;

                BarChartSegment segment = new BarChartSegment
                {
                    X = i,
                    Y = value,
                    Origin = 0.0,
                    Name = string.Format(culture, "{0} {1:0.0} {2}", result.Label, value, dbTranslated),
                    FamilyType = FamilyTypes.Sound.ToString(),
                };

                // Negative bar or bar below the axis
                if (segment.Y < segment.Origin)
                {
                    // Origin moves to the value and Y becomes its magnitude, so -3.2 gives Origin
                    // -3.2 and Y 3.2; the min and max checks below still use the signed value.
                    segment.Origin  = segment.Y;
                    segment.Y       = Math.Abs(segment.Y);
                }

                chartData.Add(segment);

                if (minDb > value)
                {
                    minDb = value;
                }
                if (maxDb < value)
                {
                    maxDb = value;
                }

                result.Coordinate = coord;
                coord += width;
            }

            return chartData;
        }

        /// <summary>
        /// Builds the export table from the segments the panel holds now. The two headers come from
        /// the axis title texts, which must be TextBlocks as CreateChartAxes makes them, and each
        /// row is the segment's MakeList output.
        /// </summary>
        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            var barChart = (BarChartPanel)panelInfo.WorkingPanel;

            List<BarChartSegment> data = barChart.GetData();
            var matrix = new DataMatrix();

            // Header row
            matrix.Columns.Add(new MatrixColumn { Name = ((TextBlock)barChart.HorizontalAxisTitle.Content).Text, DisplayWidth = 150, Alignment = MatrixColumn.ColumnAlignment.Left });
            matrix.Columns.Add(new MatrixColumn { Name = ((TextBlock)barChart.VerticalAxisTitle.Content).Text, DisplayWidth = 200, Alignment = MatrixColumn.ColumnAlignment.Right });

            foreach (var segment in data)
            {
                matrix.Rows.Add(segment.MakeList());
            }
            return matrix;
        }

        /// <summary>
        /// Gives the panel a bottom horizontal axis titled with the translated word Filter and a
        /// left vertical axis titled dB, each title in size 15 text in its axis's foreground color.
        /// Titles are added to the plotter as children, and RefreshPanel later replaces the
        /// vertical title with the measurement's units.
        /// </summary>
        private void CreateChartAxes(BarChartPanel panel)
        {
            HorizontalAxis hAxis = new HorizontalAxis { Placement = AxisPlacement.Bottom };
            panel.MainHorizontalAxis = hAxis;

            TextBlock hTblock = new TextBlock { Text = MIREVEXLocalizer.TranslateString("Filter"), Foreground = hAxis.Foreground, HorizontalAlignment = HorizontalAlignment.Stretch, FontSize=15 };

            HorizontalAxisTitle hTitle = new HorizontalAxisTitle { Content = hTblock };
            panel.HorizontalAxisTitle = hTitle;
            panel.AddChildren(new IPlotterElement[] { hTitle });

            VerticalAxis vAxis = new VerticalAxis { Placement = AxisPlacement.Left };
            panel.MainVerticalAxis = vAxis;

            TextBlock vTblock = new TextBlock { Text = MIREVEXLocalizer.TranslateString("dB"), Foreground = vAxis.Foreground, HorizontalAlignment = HorizontalAlignment.Stretch, FontSize=15 };
            VerticalAxisTitle vTitle = new VerticalAxisTitle { Content = vTblock };
            panel.VerticalAxisTitle = vTitle;
            panel.AddChildren(new IPlotterElement[] { vTitle });
        }

        /// <summary>
        /// Opens the series dialog with the current background and a null storage list. Only when
        /// the user accepts are its settings copied back in one step and the chart refreshed;
        /// cancel or close leaves the chart unchanged.
        /// </summary>
        private void SetChartProperties(PanelInformation panelInfo)
        {
            BarChartPanel barChart = (BarChartPanel)panelInfo.WorkingPanel;

            SetSeriesAttributes dialog = new SetSeriesAttributes();
            dialog.PlotterBackground = barChart.PlotterBackground;
            dialog.SetEnabledStorageList(null);

            bool? dialogResult = dialog.ShowDialog();
            // GetValueOrDefault is true only when the result has a value and that value is true,
            // so the HasValue test adds nothing further.
            if ((dialogResult.GetValueOrDefault()) &&
                (dialogResult.HasValue))
            {
                // The dialog modified many of the internal settings (such as the y-Axis
                // scaling and others which can only be copied back in all at once, not separately
                // right now
                dialog.UpdateEnabledStorageList();
                barChart.PlotterBackground = dialog.PlotterBackground;

                RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
            }
            return;
        }
        #region event handlers
        /// <summary>
        /// Toolbar dispatcher for every panel this creator makes; the panel's Tag must hold its
        /// PanelInformation or the next line throws.
        /// </summary>
        void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            PanelInformation panelInfo = panel.Tag as PanelInformation;
            BarChartPanel barChart = (BarChartPanel)panelInfo.WorkingPanel;

            AxisPropertyStorage storage = null;

            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    {
                        DataMatrix matrix = ExtractData(panelInfo);
                        // The export name is the translated panel text, the same text GetText
                        // returns untranslated.
                        ExportData(matrix, MIREVEXLocalizer.TranslateString(_text));
                        break;
                    }
                case ToolbarButton.CopyChartImage:
                    {
                        // Copies a JPEG-style screenshot of the chart to the clipboard as an
                        // image.
                        BitmapSource from = barChart.CreateJpegScreenshot();
                        Clipboard.SetImage(from);
                        break;
                    }
                case ToolbarButton.AddLabel:
                    barChart.AddLabel(BasePanelCreator.DefaultLabelText);
                    break;
                case ToolbarButton.ChartProperties:
                    SetChartProperties(panelInfo);
                    break;
                case ToolbarButton.HideGridLines:
                    // The grid shows when the button is in its normal state.
                    barChart.GridVisibility = eventArgs.CurrentStateIsNormal;
                    break;
                case ToolbarButton.XAxisTitle:
                    // Horizontal and vertical edit modes exclude each other: turning one on first
                    // turns the other off.
                    barChart.SetVerticalEditMode(false);
                    barChart.SetHorizontalEditMode(!eventArgs.CurrentStateIsNormal);
                    break;
                case ToolbarButton.XAxisTitleFont:
                    // The title's AxisPropertyStorage only supplies the dialog title; the font
                    // dialog edits the horizontal title element.
                    storage = new AxisPropertyStorage(barChart.HorizontalAxisTitle.Content as DependencyObject);
                    ShowChooseFontDialog(barChart.HorizontalAxisTitle.Content as DependencyObject, storage.Title);
                    break;
                case ToolbarButton.XAxisFont:
                    // This targets the horizontal axis itself, so its tick label font changes,
                    // though the dialog title still comes from the horizontal title's storage.
                    storage = new AxisPropertyStorage(barChart.HorizontalAxisTitle.Content as DependencyObject);
                    ShowChooseFontDialog(barChart.MainHorizontalAxis, storage.Title);
                    break;
                case ToolbarButton.YAxisTitle:
                    barChart.SetHorizontalEditMode(false);
                    barChart.SetVerticalEditMode(!eventArgs.CurrentStateIsNormal);
                    break;
                case ToolbarButton.YAxisTitleFont:
                    // Edits the vertical title element's font.
                    storage = new AxisPropertyStorage(barChart.VerticalAxisTitle.Content as DependencyObject);
                    ShowChooseFontDialog(barChart.VerticalAxisTitle.Content as DependencyObject, storage.Title);
                    break;
                case ToolbarButton.YAxisFont:
                    // Edits the vertical axis itself, so its tick label font changes, using the
                    // vertical title's storage for the dialog title.
                    storage = new AxisPropertyStorage(barChart.VerticalAxisTitle.Content as DependencyObject);
                    ShowChooseFontDialog(barChart.MainVerticalAxis, storage.Title);
                    break;
                case ToolbarButton.YSetRange:
                default:
                    break;
            }
        }
        #endregion event handlers

        #region Constants
        /// <summary>
        /// XML names shared by ExtractTemplate and ApplyTemplate; changing any of them makes saved
        /// templates stop restoring that setting.
        /// </summary>
        private const string FS_MeasurementName    = "Measurement";
        /// <summary>
        /// The settings element is named Value; it holds the measurement, grid and background
        /// attributes and the axis and label children.
        /// </summary>
        private const string FS_SettingsElementName       = "Value";

        private const string ShowGridLinesAttributeName = "ShowGridLines";

        private const string HorizontalAxisElementName         = "HorizontalAxis";
        private const string VerticalAxisElementName           = "VerticalAxis";

        private const string HorizontalAxisTitleElementName    = "HorizontalAxisTitle";
        private const string VerticalAxisTitleElementName      = "VerticalAxisTitle";

        private const string LabelElementName                  = "Label";

        private const string BackgroundColorAttributeName = "BackgroundColor";

        /// <summary>
        /// Untranslated panel name: GetText returns it as is and export translates it.
        /// </summary>
        private const string _text = "Filter Summary Chart";
        private const string _icon = "FilterSummaryChart.png";
        private const string _description = "Adds a filter summary chart to the current layout.";

        #endregion Constants

        /// <summary>
        /// Assigned once in the constructor and given to every panel that AddPanel creates.
        /// </summary>
        public ToolbarButton[] MyButtons;
    }
}
