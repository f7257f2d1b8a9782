/*
 * Builds and maintains a bar chart panel showing one reverberation decay time per frequency
 * filter, either for a single measurement or averaged over a whole session. AddPanel builds the
 * axes, attaches an empty storage collection and the panel to PanelInformation, and then calls
 * RefreshPanel, which reads both, so that order must hold. RefreshPanel gets the filter list and a
 * value range from CaptureFilterData and turns each filter into one bar. It then replaces the axis
 * tick and label providers so that ticks sit at each filter's Coordinate. Chart labels are written
 * to and read from layout templates as Label elements, and toolbar presses either copy a
 * screenshot to the clipboard or add a label.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

using System.Xml;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes.GenericLocational;

using MIREVEX.ReportDefinition;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Panels;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseDAL;
using MIREVEX.SoundProModule.CurveObjects;

namespace MIREVEX.SoundProModule
{
    public class ReverbRT60SummaryChartPanelCreator : BasePanelCreator
    {
        #region Static Data Members

        private const string FS_MeasurementName = "Measurement";
        private const string FS_SettingsElementName = "Value";
        /// <summary>
        /// Element name used both by ExtractTemplate when writing labels and by ApplyTemplate when
        /// reading them back, so saved templates depend on it staying the same.
        /// </summary>
        private const string LabelElementName = "Label";

        private const string _text = "Reverb RT60 Summary Chart";
        private const string _icon = "ReverbRT60Summary.png";
        private const string _description = "Adds a reverb rt60 summary chart to the current layout.";
        #endregion

        #region Private Data Members
        /// <summary>
        /// Buttons attached to every panel this creator builds; presses are handled in
        /// panel_OnToolbarButtonPressed.
        /// </summary>
        private ToolbarButton[] MyButtons = new ToolbarButton[] { ToolbarButton.CopyChartImage, ToolbarButton.AddLabel };
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public ReverbRT60SummaryChartPanelCreator()
        {
        }
        #endregion

        #region BasePanel Overrides
        protected override string IconModuleName
        {
            // Pairs this class's namespace with IconName to locate the panel icon.
            get { return typeof(ReverbRT60SummaryChartPanelCreator).Namespace; }
        }
        protected override string IconName { get { return _icon; } }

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
            // The panel is offered only when the module holds at least one reverb decay curve; the
            // selection is not consulted.
            SLM_DAL dalSlm = dal as SLM_DAL;
            return dalSlm.ReverbDecayCurveCount() > 0;
        }

        public override void AddPanel(PanelInformation panelInfo)
        {
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;

            BarChartPanel panel = new BarChartPanel();
            ToolbarButtonManager.AddButtonList(panel, MyButtons);
            // The handler later gets PanelInformation back from the panel's Tag rather than
            // through a captured variable.
            panel.OnToolbarButtonPressed += new OnToolbarButtonPressedDelegate(panel_OnToolbarButtonPressed);

            // Provisional header; RefreshPanel rebuilds it from Storage.Title, which ApplyTemplate
            // may have changed.
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            panel.FamilyType = dal.FamilyType;

            HorizontalAxis mainHorizontalAxis = new HorizontalAxis();
            mainHorizontalAxis.Placement = AxisPlacement.Bottom;
            panel.MainHorizontalAxis = mainHorizontalAxis;
            HorizontalAxisTitle horizontalTitle = new HorizontalAxisTitle();
            horizontalTitle.Content = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Filter");
            panel.AddChildren(horizontalTitle);

            VerticalAxis mainVerticalAxis = new VerticalAxis();
            mainVerticalAxis.Placement = AxisPlacement.Left;
            panel.MainVerticalAxis = mainVerticalAxis;
            VerticalAxisTitle verticalTitle = new VerticalAxisTitle();
            verticalTitle.Content = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("sec");
            panel.AddChildren(verticalTitle);

            // The entry list stays empty because bar data comes from the DAL on every refresh; the
            // collection mainly carries the title used for the header and templates.
            PanelStorageCollection collection = new PanelStorageCollection(panelInfo);
            collection.SetStorage(new List<BasePanelEntry>(), panelInfo.Title);
            panelInfo.Storage = collection;
            panelInfo.WorkingPanel = panel;

            // RefreshPanel ignores the mode and always rebuilds the whole chart.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceReload);
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            base.BaseCleanup(panelInfo);
        }

        /// <summary>
        /// Rebuilds data, visible range, constraints and axis providers from scratch on every call,
        /// and always returns false.
        /// </summary>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            SLM_DAL dal = panelInfo.ModuleDAL as SLM_DAL;
            Selection sel = panelInfo.Selection;
            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
            // Placeholders only; CaptureFilterData overwrites both through its out parameters.
            double maxSec = double.MinValue;
            double minSec = double.MaxValue;
            List<ReverbTimeFilterSummary> filters = CaptureFilterData(dal, sel, out maxSec, out minSec);
            List<BarChartSegment> features = new List<BarChartSegment>();
            for (int i = 0; i < filters.Count; i++)
            {
                ReverbTimeFilterSummary entry = filters[i];
                double sec = entry.SummaryValue;
                BarChartSegment segment = new BarChartSegment();
                segment.Origin = 0;
                // CaptureFilterData asks for coordinates that start at 0 and step by 1, so bar
                // index i lines up with the tick placed at that filter's Coordinate.
                segment.X = i;
                segment.Y = sec;
                segment.FamilyType = dal.FamilyType;

                // NaN marks an invalid filter: it is drawn as a full-height bar at maxSec so it
                // stays visible, flagged IsInvalid, and labelled "Invalid" instead of a value.
                if (double.IsNaN(sec))
                {
                    segment.Name = entry.FilterName + " " + MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Invalid");
                    segment.Y = maxSec;
                    segment.IsInvalid = true;
                }
                else
                {
                    // For example, filter "1k" with 0.853 gives "1k: 0.85 sec", using the current
                    // culture's decimal separator.
                    segment.Name = entry.FilterName + ": " + String.Format(ci, "{0:0.00}", sec) + " " + MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("sec");
                }
                features.Add(segment);
            }
            panel.SetData("RT60", features);
            // DataRect.Create takes the corners, so 10 filters with values 0.4 to 1.2 give X 0..10
            // and Y 0.4..1.2; SetVisible on the next line is given the height maxSec - minSec
            // instead.
            panel.SetConstraints(new FixedXYConstraint() { ConstraintsRect = DataRect.Create(0, minSec, filters.Count, maxSec) });
            panel.SetVisible(0, minSec, filters.Count, maxSec - minSec);
            panel.SetDataTemplate("BarChartSummary");

            // Tick labels show each filter's name, rotated by -90 degrees so long names stand
            // vertically under narrow bars.
            GenericLocationalLabelProvider<ReverbTimeFilterSummary, double> customLabelProvider =
                new GenericLocationalLabelProvider<ReverbTimeFilterSummary, double>(
                    filters,
                    delegate(ReverbTimeFilterSummary entry)
                    {
                        return entry.FilterName;
                    });
            customLabelProvider.SetCustomView(
                    delegate(LabelTickInfo<double> li, System.Windows.UIElement uiElement)
                    {
                        System.Windows.FrameworkElement label = (System.Windows.FrameworkElement)uiElement;
                        label.LayoutTransform = new System.Windows.Media.RotateTransform(-90, 0, 0);
                    });

            // Ticks are placed at each filter's Coordinate, which must follow the same 0, 1, 2
            // sequence as the bars' X values.
            GenericLocationalTicksProvider<ReverbTimeFilterSummary, double> aftTicksProvider = new
                GenericLocationalTicksProvider<ReverbTimeFilterSummary, double>(filters,
                delegate(ReverbTimeFilterSummary entry)
                {
                    return entry.Coordinate;
                });

            HorizontalAxis mainHorizontalAxis = (HorizontalAxis)panel.MainHorizontalAxis;
            mainHorizontalAxis.TicksProvider = aftTicksProvider;
            mainHorizontalAxis.LabelProvider = customLabelProvider;

            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Storage.Title, string.Empty);
            return false;
        }

        /// <summary>
        /// Writes the base template data under the storage title, then wraps each chart label's own
        /// serialization in a Label element. ApplyTemplate reads this back in the same shape.
        /// Nothing is written when storage or the writer is null.
        /// </summary>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            PanelStorageCollection collection = panelInfo.Storage;
            if (collection == null || writer == null)
                return;

            base.BaseExtractTemplate(writer, collection.Title);

            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
            foreach (MessageWindow window in panel.Labels)
            {
                writer.WriteStartElement(LabelElementName);
                window.Serialize(writer);
                writer.WriteEndElement();
            }
        }

        public override bool ApplyTemplate(System.Xml.XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Only null inputs count as failure; a panel without storage reports success with
            // nothing applied.
            if (node == null || panelInfo == null)
                return false;

            PanelStorageCollection collection = panelInfo.Storage;
            if (collection == null)
                return true;

            base.BaseApplyTemplate(node, collection);

            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;

            // selecting all labels of the panel
            System.Xml.XmlNodeList labels = node.SelectNodes(LabelElementName);

            foreach (XmlElement cell in labels)
            {
                MessageWindow loaded = MessageWindow.Deserialize(cell);
                panel.AddLabel(loaded);
            }

            return true;
        }

        public override BaseReportSection CreateReportSection(PanelInformation panelInfo,
            double maxWidth, double maxHeight)
        {
            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
            ChartPanelReportSection section = new ChartPanelReportSection();
            // The chart is rendered to an image file sized to fit within maxWidth by maxHeight and
            // attached to the section.
            CreateImageFileForReporting(panel, section, maxWidth, maxHeight);

            return section;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns the per-filter summaries and the range of the valid values; NaN entries are
        /// skipped. With no valid values, max stays double.MinValue and min stays double.MaxValue,
        /// so the difference is negative. With one distinct value such as 1.2 it is 0. In both
        /// cases the range falls back to 0..10 seconds.
        /// </summary>
        private List<ReverbTimeFilterSummary> CaptureFilterData(SLM_DAL dal, Selection sel, out double maxSec, out double minSec)
        {
            maxSec = double.MinValue;
            minSec = double.MaxValue;

            // Sessions use the averages computed in this class; a single measurement asks the DAL
            // for its summary with coordinate step 1 starting at 0.
            List<ReverbTimeFilterSummary> filters = sel.IsSession ?
                GetRT60Averages(dal, sel, 1, 0) : dal.GetReverbTimeFilterSummary(sel.ID, 1, 0);

            foreach (ReverbTimeFilterSummary entry in filters)
            {
                double T60 = entry.SummaryValue;
                if (!double.IsNaN(T60))
                {
                    maxSec = Math.Max(maxSec, T60);
                    minSec = Math.Min(minSec, T60);
                }
            }

            if ((maxSec - minSec) <= 0) // make a reasonable range
            {
                maxSec = 10.0;
                minSec = 0.0;
            }
            return filters;
        }
        /// <summary>
        /// Builds one summary per averaged filter, in the order CalculateReverbTimeSessionInfo
        /// returns them. Coordinates run from startCoordinate in steps of deltaCoordinate, so start
        /// 0 and delta 1 give 0, 1, 2 and so on.
        /// </summary>
        public List<ReverbTimeFilterSummary> GetRT60Averages(SLM_DAL dal, Selection sel,
            double deltaCoordinate, double startCoordinate)
        {
            List<ReverbTimeFilterSummary> summaries = new List<ReverbTimeFilterSummary>();

            List<ReverbAverageInfo> averagesList = CalculateReverbTimeSessionInfo(dal, sel);

            double aftCoordinate = startCoordinate;
            foreach (ReverbAverageInfo info in averagesList)
            {
                ReverbTimeFilterSummary summary = new ReverbTimeFilterSummary();

                T60TableStorage storage = info.GetStringList(sel.IsSession);
                summary.FilterName = storage.FrequencyName;

                // Validity is checked first, so an entry that is both invalid and filled becomes
                // NaN and is drawn as an invalid bar.
                if (!storage.T60Valid)
                {
                    summary.SummaryValue = double.NaN;
                }
                else if (storage.T60Filled)
                {
                    // Filled entries get 0, so their bar has no height and they do not show as
                    // invalid.
                    summary.SummaryValue = 0;
                }
                else
                {
                    summary.SummaryValue = storage.T60Value;
                }
                summary.Coordinate = aftCoordinate;
                aftCoordinate += deltaCoordinate;

                summaries.Add(summary);
            }
            return summaries;
        }

        /// <summary>
        /// Only sessions are tested for ensemble averaging; a non-session selection always takes
        /// the device-reported values.
        /// </summary>
        public List<ReverbAverageInfo> CalculateReverbTimeSessionInfo(SLM_DAL dal, Selection sel)
        {
            bool isEnsemble = false;
            if (sel.IsSession)
            {
                isEnsemble = ReverbUtilities.IsEnsembleAveraging(dal, sel.ID);
            }
            List<ReverbAverageInfo> averagesList = isEnsemble
                ? ReverbUtilities.ReverbTimeSessionInfoFromCalculation(dal, sel)
                : ReverbUtilities.ReverbTimeSessionInfoFromDevice(dal, sel);

            return averagesList;
        }

        /// <summary>
        /// Handles toolbar.
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="eventArgs"></param>
        private void panel_OnToolbarButtonPressed(
            IToolbarSupported panel,
            ToolbarButtonPressedEventArgs eventArgs)
        {
            // Relies on the panel's Tag holding its PanelInformation; any other object there makes
            // the cast throw.
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            BarChartPanel barChartPanel = (BarChartPanel)panelInfo.WorkingPanel;

            switch (eventArgs.Button)
            {
                case ToolbarButton.CopyChartImage:
                    // The Report button copies a JPEG screenshot of the chart to the clipboard
                    // rather than building a report section.
                    System.Windows.Media.Imaging.BitmapSource screenshot = barChartPanel.CreateJpegScreenshot();
                    System.Windows.Clipboard.SetImage(screenshot);
                    break;
                case ToolbarButton.AddLabel:
                    // Adds a new on-chart label with the shared default text, which the user can
                    // then edit.
                    barChartPanel.AddLabel(BasePanelCreator.DefaultLabelText);
                    break;
            }
        }
        #endregion
    }

}
