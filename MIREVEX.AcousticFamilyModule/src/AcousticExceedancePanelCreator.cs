/*
 * Builds and drives the exceedance chart panel: it decides when the panel may be added, wires a
 * toolbar, loads the session's response entries into panel storage, and on refresh fetches the
 * exceedance rows for the selected response and turns them into one bar segment per position with
 * rounded axis limits. Templates carry the selected response, grid visibility, axis and title
 * styling, and user labels through XML, and applying one ends with a refresh. Reports rebuild a
 * fresh chart sized to the report image, select the referenced response, refresh it and render it.
 * Export reads the chart's current segments back into a two-column matrix.
 * ApplyExceedanceAxesToChart must run first, since later code casts the axis title content to
 * TextBlock.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging; // BitmapSource
using System.Globalization; // CultureInfo

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Panels;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.ExportManager;
using MIREVEX.Localizer;
using MIREVEX.ReportDefinition;

namespace MIREVEX.AcousticFamilyModule
{
    /// <summary>
    /// Holds no per-panel state beyond constants and the toolbar list; each panel's storage and
    /// chart live in the PanelInformation passed to every override.
    /// </summary>
    public class AcousticExceedancePanelCreator : BasePanelCreator
    {
        /// <summary>
        /// Attribute on the settings element that records the name of the selected response entry.
        /// </summary>
        private const string EP_ResponseName = "Response";

        /// <summary>
        /// Global element names
        /// </summary>
        private const string EP_SettingsElementName = "Exceedance";
        /// <summary>
        /// Stores GridVisibility as bool.ToString text ("True" or "False"), which ApplyTemplate
        /// reads back with bool.TryParse.
        /// </summary>
        private const string ShowGridLinesAttributeName = "ShowGridLines";
        /// <summary>
        /// The four element names below are written by AxisPropertyStorage.Serialize in
        /// ExtractTemplate and then used as dictionary keys in ApplyTemplate, so both sides must
        /// use the same strings.
        /// </summary>
        private const string HorizontalAxisElementName = "HorizontalAxis";
        private const string VerticalAxisElementName = "VerticalAxis";
        private const string HorizontalAxisTitleElementName = "HorizontalAxisTitle";
        private const string VerticalAxisTitleElementName = "VerticalAxisTitle";
        private const string LabelElementName = "Label";

        /// <summary>
        /// Besides being the menu text, this string is localized and used as the title of exported
        /// data.
        /// </summary>
        private const string _text = "Exceedance Chart";
        private const string _icon = "ExceedanceChart.png";
        private const string _description = "Adds an exceedance chart to the current layout.";

        protected override string IconModuleName { get { return typeof(AcousticExceedancePanelCreator).Namespace; } }
        protected override string IconName { get { return _icon; } }


        /// <summary>
        /// Buttons displayed in the toolbar of this panel
        /// </summary>
        public ToolbarButton[] MyButtons = new ToolbarButton[]
        {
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
            ToolbarButton.YAxisFont,
        };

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
            // The && stops evaluation for non-session selections, so the exceedance count is
            // queried only for sessions; the cast requires the module DAL to be an
            // AcousticModuleDAL.
            return sel.IsSession && ((AcousticModuleDAL)dal).GetExceedanceCount() > 0;
        }

        /// <summary>
        /// Creates an exceedance panel containing all response information and adds it as a WorkingPanel in the panelInfo structure.
        /// </summary>
        /// <param name="panelInfo"></param>
        public override void AddPanel(PanelInformation panelInfo)
        {
            AcousticModuleDAL dal = panelInfo.ModuleDAL as AcousticModuleDAL;
            Selection sel = panelInfo.Selection;

            BarChartPanel panel = new BarChartPanel();

            // The MyButtons element specifies which buttons
            // get displayed in the toolbar of this panel.
            ToolbarButtonManager.AddButtonList(
                panel,
                MyButtons
            );
            // The handler gets the PanelInformation from the panel's Tag instead of capturing it,
            // so one creator instance can serve many panels.
            panel.OnToolbarButtonPressed += panel_OnToolbarButtonPressed;

            // Axes and title TextBlocks are installed before any data or template is applied,
            // because later calls cast the title content to TextBlock.
            ApplyExceedanceAxesToChart(panel);
            // The header starts without a response suffix; RefreshPanel rebuilds it with the
            // selected response name.
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            panel.FamilyType = dal.FamilyType;
            panelInfo.WorkingPanel = panel;

            // One entry per response that has exceedance data for this session; the storage tracks
            // which entry is selected.
            List<BasePanelEntry> entries = dal.BuildExceedanceResponseList(sel.ID);
            PanelStorageCollection storage = new PanelStorageCollection(panelInfo);
            panelInfo.Storage = storage;
            storage.SetStorage(entries, panelInfo.Title);
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            base.BaseCleanup(panelInfo);
        }

        /// <summary>
        /// Refreshes the exceedance chart of the BarChartPanel from the
        /// currently selected Response.
        /// </summary>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            // The selection's ID is the session whose exceedance rows are fetched below.
            AcousticModuleDAL dal = panelInfo.ModuleDAL as AcousticModuleDAL;
            Selection sel = panelInfo.Selection;
            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
            PanelStorageCollection storage = panelInfo.Storage;
            Guid id = sel.ID;

            // With no response entries, index stays 0 and responseType stays empty; otherwise
            // index becomes the selected entry's response ID before it is passed to
            // GetExceedanceStorage.
            int index = 0;
            string responseType = string.Empty;
            List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(ResponseStorageData));
            if (entries.Count > 0)
            {
                // ManageList writes the selected entry's position into index, which then picks
                // that entry's name.
                storage.ManageList(ref index);
                responseType = entries[index].Name;
                index = ((ResponseStorageData)entries[index]).ID;
            }

            // Set Exceedance Table values
            List<ExceedanceTableInfo> exceedanceInfo = dal.GetExceedanceStorage(id, index);
            CultureInfo cultureInfo = System.Globalization.CultureInfo.CurrentCulture;
            int exceedanceCount = exceedanceInfo.Count;
            // When no rows come back, the chart keeps whatever data it had and only the header
            // below is updated.
            if (exceedanceCount > 0)
            {
                List<BarChartSegment> exceedance = new List<BarChartSegment>();

                // Seeding with the opposite extremes makes the first level replace both bounds.
                double minValue = double.MaxValue;
                double maxValue = double.MinValue;
                for (int itr = 0; itr < exceedanceCount; ++itr)
                {
                    ExceedanceTableInfo info = exceedanceInfo[itr];
                    double level = info.DBValue;
                    // X is the row position and Y the raw level; the label prints the position as
                    // a percent, e.g. row 10 with level 72.34 gives "10.00% 72.3 dB" with the dB
                    // unit localized.
                    BarChartSegment bcs = new BarChartSegment() {
                        Origin = 0,
                        X = (double)itr,
                        Y = level,
                        Name = string.Format(cultureInfo, "{0:0.00}% {1:0.0} {2}", itr, level, MIREVEXLocalizer.TranslateString("dB")),
                        FamilyType = dal.FamilyType,
                    };
                    exceedance.Add(bcs);
                    if (minValue > level)
                    {
                        minValue = level;
                    }
                    if (maxValue < level)
                    {
                        maxValue = level;
                    }
                }

                // Round the axis limits to nice values
                // Step Y to 5
                maxValue = 5 * Math.Ceiling(maxValue / 5);
                // Floor the Y to 10
                minValue = 10 * Math.Floor(minValue / 10);
                // Only a negative floor shifts the bars: Y becomes the distance above minValue and
                // Origin holds minValue, e.g. level -3.5 with minValue -10 gives Y 6.5 and Origin
                // -10. With a floor of 0 or more, Y keeps the raw level and Origin stays 0.
                if (minValue < 0)
                {
                    // Adjust the Y values positively
                    foreach (BarChartSegment segment in exceedance)
                    {
                        segment.Y = segment.Y - minValue;
                        segment.Origin = minValue;
                    }
                }
                // Fixes the viewport to 0..100 on X and to the rounded minValue..maxValue range on
                // Y.
                panel.SetConstraints(new FixedXYConstraint() {
                    ConstraintsRect = DataRect.Create(0, minValue, 100, maxValue)
                });
                // The series is keyed by the response name, which is empty when storage holds no
                // response entries.
                panel.SetData(responseType, exceedance);
                // The fourth argument is the vertical span rather than the top, e.g. a 30..75
                // range passes 45.
                panel.SetVisible(0, minValue, 101, (maxValue - minValue));
                panel.SetDataTemplate("BarChartSummary");
            }

            // The header suffix is " - " plus the localized response name, or nothing when no
            // response is known.
            string title = string.Empty;
            if (!string.IsNullOrEmpty(responseType))
            {
                title += " - " + MIREVEXLocalizer.TranslateString(responseType);
            }
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, storage.Title, title);

            return true;
        }

        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            PanelStorageCollection storage = panelInfo.Storage;
            // Writes nothing at all when either storage or writer is missing, so no settings
            // element appears in the template.
            if (storage == null || writer == null)
            {
                return;
            }

            // Position of the selected entry, used below to choose which response name is saved.
            int index = storage.FindSelectedIndex();

            // The base template content is written before the Exceedance settings element.
            this.BaseExtractTemplate(writer, storage.Title);

            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;

            writer.WriteStartElement(EP_SettingsElementName);
            {
                List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(ResponseStorageData));
                if (entries != null && entries.Count > 0)
                {
                    writer.WriteAttributeString(EP_ResponseName, entries[index].Name);
                }

                // Saved as the boolean's text so ApplyTemplate can parse it back.
                writer.WriteAttributeString(ShowGridLinesAttributeName, panel.GridVisibility.ToString());

                // Axes
                new AxisPropertyStorage(
                    panel.MainHorizontalAxis,
                    HorizontalAxisElementName
                ).Serialize(writer);
                new AxisPropertyStorage(
                    panel.MainVerticalAxis,
                    VerticalAxisElementName
                ).Serialize(writer);
                // Titles are stored from their TextBlock content, which ApplyExceedanceAxesToChart
                // installs.
                new AxisPropertyStorage(
                    ((TextBlock)panel.HorizontalAxisTitle.Content),
                    HorizontalAxisTitleElementName
                ).Serialize(writer);
                new AxisPropertyStorage(
                    ((TextBlock)panel.VerticalAxisTitle.Content),
                    VerticalAxisTitleElementName
                ).Serialize(writer);
            
                // These are messages that are user entered into the graph
                foreach (MessageWindow label in panel.Labels)
                {
                    writer.WriteStartElement(LabelElementName);
                    label.Serialize(writer);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Missing input yields false; a panel without storage counts as applied (true) and is
            // left unchanged.
            if (node == null || panelInfo == null)
            {
                return false;
            }

            PanelStorageCollection storage = panelInfo.Storage;
            if (storage == null)
            {
                return true;
            }

            // Base settings are applied first, then the exceedance-specific settings.
            this.BaseApplyTemplate(node, storage);

            BarChartPanel chart = (BarChartPanel)panelInfo.WorkingPanel;

            XmlNode settingsNode = node.SelectSingleNode(EP_SettingsElementName);
            if (settingsNode != null)
            {
                XmlAttribute nameAttr;
                nameAttr = settingsNode.Attributes[EP_ResponseName];
                if (nameAttr != null)
                {
                    string responseName = nameAttr.Value;
                    // Marks the saved response as selected in storage; the refresh at the end then
                    // loads its data.
                    storage.SetNameAsSelected(responseName);
                }

                XmlAttribute gridAttr = settingsNode.Attributes[ShowGridLinesAttributeName];
                if (gridAttr != null && !string.IsNullOrEmpty(gridAttr.Value))
                {
                    // bool.TryParse sets showGridLines to false when the text fails to parse, so
                    // any non-empty text other than true/false hides the grid; only a missing or
                    // empty attribute leaves the current visibility unchanged.
                    bool showGridLines = true;
                    bool.TryParse(gridAttr.Value, out showGridLines);
                    chart.GridVisibility = showGridLines;
                }
            }

            // Retrieve all the AxisProperty entries and update the chart.
            Dictionary<string,AxisPropertyStorage> properties = AxisPropertyStorage.Deserialize(settingsNode) ?? new Dictionary<string, AxisPropertyStorage>();
            AxisPropertyStorage property = null;
            properties.TryGetValue(HorizontalAxisElementName, out property);
            if (property != null)
            {
                property.PopulateObject(chart.MainHorizontalAxis);
            }
            property = null;
            properties.TryGetValue(VerticalAxisElementName, out property);
            if (property != null)
            {
                property.PopulateObject(chart.MainVerticalAxis);
            }
            property = null;
            properties.TryGetValue(HorizontalAxisTitleElementName, out property);
            if (property != null)
            {
                // The title content is cast to DependencyObject so the stored font and text
                // properties can be applied to the title TextBlock.
                property.PopulateObject((DependencyObject)chart.HorizontalAxisTitle.Content);
            }
            property = null;
            properties.TryGetValue(VerticalAxisTitleElementName, out property);
            if (property != null)
            {
                property.PopulateObject((DependencyObject)chart.VerticalAxisTitle.Content);
            }

            // Saved labels are added to the labels already on the chart; existing labels are not
            // removed first.
            if (settingsNode != null)
            {
                XmlNodeList messageNodes = settingsNode.SelectNodes(LabelElementName);
                foreach (XmlElement messageElement in messageNodes)
                {
                    MessageWindow mw = MessageWindow.Deserialize(messageElement);
                    chart.AddLabel(mw);
                }
            }

            // Since grid visibility is always applied, update the state of its toolbar button here
            ToolbarButtonManager.SetButtonState(
                chart,
                ToolbarButton.HideGridLines,
                chart.GridVisibility
            );

            // The refresh loads data for the response selected above and rebuilds the header.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

            return true;
        }

        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            // The image is rendered from the panel as it is on screen, limited to the given size.
            BarChartPanel panel = (BarChartPanel)panelInfo.WorkingPanel;
            ChartPanelReportSection section = new ChartPanelReportSection();
            BasePanelCreator.CreateImageFileForReporting(panel, section, maxWidth, maxHeight);
            return section;
        }

        /// <summary>
        /// After calling CreateReportSection, this method can be called to transform
        /// the input data from measurements (Response) into a report section
        /// for inclusion in a report.
        /// </summary>
        /// <param name="brs">The section to populate</param>
        public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
        {
            AcousticModuleDAL acoustic = ((AcousticModuleDAL)dal);
            ChartPanelReportSection section = (ChartPanelReportSection)brs;

            // Get the width and height of the section's image.
            // (These properties are already set because the
            // section is being created from a panel's image
            double width = section.ImageWidth;
            // The report chart is sized to match the section image, so the image created at the
            // end has the same dimensions.
            double height = section.ImageHeight;

            // Create a Chart that has the width and height given
            BarChartPanel chart = new BarChartPanel();
            chart.ChartWidth = width;
            chart.ChartHeight = height;
            // FitToView is called after setting the size so that the chart takes on that size
            // before data is drawn.
            chart.FitToView(); // make sure chart is of correct size.
            chart.FamilyType = acoustic.FamilyType;

            // Create the PanelInformation
            PanelInformation panelInfo = new PanelInformation(this);
            panelInfo.ModuleDAL = acoustic;
            panelInfo.Selection = sel;
            panelInfo.WorkingPanel = chart;
            // A fresh PanelInformation and storage let this chart render without touching any open
            // panel.
            panelInfo.Storage = new PanelStorageCollection(panelInfo);

            // Setup the PanelStorageCollection so it's set to exceedance information
            List<BasePanelEntry> entries = acoustic.BuildExceedanceResponseList(sel.ID);
            panelInfo.Storage.SetStorage(entries, section.Title);
            // Select the measurement referenced in the report section
            List<BasePanelEntry> exceedanceEntries = BasePanelEntry.LoadAllFromType(panelInfo.Storage.PanelEntries, typeof(ResponseStorageData));
            // A responseID of -1 means the section names no response.
            Int32 responseID = section.ResponseID;
            // Make sure only one entry is set to IsEnabled == true
            //        Without a referenced response the first entry is used
            foreach (ResponseStorageData response in exceedanceEntries)
            {
                response.IsEnabled = false;
                if (responseID == -1 || response.Name == AcousticModuleDAL.ResponseToText(responseID))
                {
                    // Match!
                    response.IsEnabled = true;
                    break;
                }
            }

            // Axes and titles are installed before the refresh so the chart is complete when it is
            // rendered.
            ApplyExceedanceAxesToChart(chart);

            // Refresh the chart so that it is fully setup with data, etc.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

            // We want the chart to forcibly load being that this is a report
            chart.ForceChartLoad();

            // Create the report file
            BasePanelCreator.CreateImageFileForReporting(chart, section, width, height);
        }

        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            // Format strings turn a row into e.g. "10.00%" and "72.3 dB".
            string dbFormat = "{0:0.0} " + MIREVEXLocalizer.TranslateString("dB");
            string prcFormat = "{0:0.00}%";
            BarChartPanel chart = (BarChartPanel)panelInfo.WorkingPanel;
            List<BarChartSegment> values = chart.GetData();

            DataMatrix dm = new DataMatrix();
            // Adjust the column titles for "% points" and "dB levels"
            dm.Columns.Add(new MatrixColumn() {
                Name = ((TextBlock)chart.HorizontalAxisTitle.Content).Text,
                StringFormat = prcFormat,
                DisplayWidth = 75,
                Alignment = MatrixColumn.ColumnAlignment.Right,
            });
            dm.Columns.Add(new MatrixColumn() {
                Name = ((TextBlock)chart.VerticalAxisTitle.Content).Text,
                StringFormat = dbFormat,
                DisplayWidth = 75,
                Alignment = MatrixColumn.ColumnAlignment.Right,
            });
            // Each segment becomes one row through MakeList, in the order the chart returns them.
            foreach (BarChartSegment segment in values)
            {
                dm.Rows.Add(segment.MakeList());
            }

            return dm;
        }

        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            DataMatrix dm = ExtractData(panelInfo);
            // The export is titled with the panel's current header, which includes the response
            // suffix after a refresh.
            string title = ((BarChartPanel)panelInfo.WorkingPanel).HeaderText;
            ExportEntry entry = new ExportEntry(title, string.Empty, dm);
            return entry;
        }

        /// <summary>
        /// Each call replaces both axes with new instances and adds new title elements; the titles
        /// use font size 15 and take their foreground colour from the axis they label.
        /// </summary>
        private static void ApplyExceedanceAxesToChart(BarChartPanel chart)
        {
            HorizontalAxis horz = new HorizontalAxis();
            horz.Placement = AxisPlacement.Bottom;
            chart.MainHorizontalAxis = horz;
            TextBlock percentTextBlock = new TextBlock()
            {
                Text = MIREVEXLocalizer.TranslateString("%"),
                Foreground = horz.Foreground,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                FontSize = 15,
            };
            HorizontalAxisTitle horzTitle = new HorizontalAxisTitle() { Content = percentTextBlock };
            chart.HorizontalAxisTitle = horzTitle;
            chart.AddChildren(new IPlotterElement[] { horzTitle });

            VerticalAxis vert = new VerticalAxis();
            vert.Placement = AxisPlacement.Left;
            chart.MainVerticalAxis = vert;
            TextBlock dbTextBlock = new TextBlock()
            {
                Text = MIREVEXLocalizer.TranslateString("dB"),
                Foreground = vert.Foreground,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                FontSize = 15,
            };
            VerticalAxisTitle vertTitle = new VerticalAxisTitle() { Content = dbTextBlock };
            chart.VerticalAxisTitle = vertTitle;
            chart.AddChildren(new IPlotterElement[] { vertTitle });
        }

        #region Event Handlers

        private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            BarChartPanel chart = (BarChartPanel)panelInfo.WorkingPanel;
            // Set only by the font cases, where it supplies the Title passed to the font dialog.
            AxisPropertyStorage axisProperty = null;
            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    {
                        DataMatrix dm = ExtractData(panelInfo);
                        ExportData(dm, MIREVEXLocalizer.TranslateString(_text));
                        break;
                    }
                case ToolbarButton.CopyChartImage:
                    {
                        // Copies a JPEG screenshot of the chart to the system clipboard.
                        BitmapSource bxsource = chart.CreateJpegScreenshot();
                        Clipboard.SetImage(bxsource);
                        break;
                    }
                case ToolbarButton.AddLabel:
                    {
                        chart.AddLabel(BasePanelCreator.DefaultLabelText);
                        break;
                    }
                case ToolbarButton.HideGridLines:
                    {
                        // Call this to set its state so we don't have a binding lingering there
                        chart.GridVisibility = eventArgs.CurrentStateIsNormal;
                        break;
                    }
                case ToolbarButton.XAxisTitle:
                    {
                        // Turning off vertical edit mode before toggling horizontal means at most
                        // one axis is in edit mode at a time; the vertical case does the opposite.
                        chart.SetVerticalEditMode(false);
                        chart.SetHorizontalEditMode(!eventArgs.CurrentStateIsNormal);
                        break;
                    }
                case ToolbarButton.XAxisTitleFont:
                    {
                        axisProperty = new AxisPropertyStorage((TextBlock)chart.HorizontalAxisTitle.Content);
                        ShowChooseFontDialog(
                            (DependencyObject)chart.HorizontalAxisTitle.Content,
                            axisProperty.Title
                        );
                        break;
                    }
                case ToolbarButton.XAxisFont:
                    {
                        // The font dialog targets the axis itself, while the Title shown in the
                        // dialog is taken from the horizontal title's TextBlock.
                        axisProperty = new AxisPropertyStorage((TextBlock)chart.HorizontalAxisTitle.Content);
                        ShowChooseFontDialog(
                            (DependencyObject)chart.MainHorizontalAxis,
                            axisProperty.Title
                        );
                        break;
                    }
                case ToolbarButton.YAxisTitle:
                    {
                        chart.SetHorizontalEditMode(false);
                        chart.SetVerticalEditMode(!eventArgs.CurrentStateIsNormal);
                        break;
                    }
                case ToolbarButton.YAxisTitleFont:
                    {
                        axisProperty = new AxisPropertyStorage((TextBlock)chart.VerticalAxisTitle.Content);
                        ShowChooseFontDialog(
                            (DependencyObject)chart.VerticalAxisTitle.Content,
                            axisProperty.Title
                        );
                        break;
                    }
                case ToolbarButton.YAxisFont:
                    {
                        // The font dialog targets the vertical axis, while the Title shown in the
                        // dialog is taken from the vertical title's TextBlock.
                        axisProperty = new AxisPropertyStorage((TextBlock)chart.VerticalAxisTitle.Content);
                        ShowChooseFontDialog(
                            (DependencyObject)chart.MainVerticalAxis,
                            axisProperty.Title
                        );
                        break;
                    }
            }
        }

        #endregion
    }
}
