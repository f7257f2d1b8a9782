/*
 * Builds a table panel of the band levels of a session or study: one row per 1/1- or 1/3-octave
 * band, one column per summary measurement that has band results (FilterSummaryEntry's
 * measurements). The same data goes to the Export and Copy buttons (as a DataMatrix) and to the
 * report (one row per measurement). Templates save and restore only the panel title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Localizer;
using MIREVEX.ReportDefinition;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Creator of the filter summary table panel.
    /// </summary>
    public class FilterSummaryTableCreator : BasePanelCreator
    {
        #region Constants

        /// <summary>
        /// Returned untranslated by GetText, but translated wherever it is shown: the panel header,
        /// the report heading and the export name.
        /// </summary>
        private const string _text = "Filter Summary Table";

        private const string _icon = "FilterSummaryChart.png";

        private const string _description = "Adds a table of the band levels to the current layout.";

        #endregion

        /// <summary>
        /// The two buttons added to each new panel; panel_OnToolbarButtonPressed handles exactly
        /// these two and ignores any other button.
        /// </summary>
        public ToolbarButton[] MyButtons = new ToolbarButton[] { ToolbarButton.ExportData, ToolbarButton.CopyChartImage };

        protected override String IconModuleName
        {
            // The icon is looked up under this type's namespace rather than the host's.
            get { return typeof(FilterSummaryTableCreator).Namespace; }
        }

        protected override String IconName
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

        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            // The panel is offered only when at least one measurement in MeasurementFilter has
            // band results for the selected session or study. A data access object of another
            // family throws InvalidCastException here.
            return ((SLM_DAL)dal).GetSummaryMeasurementNamesWithFilters(sel.IsSession, sel.ID, FilterSummaryEntry.MeasurementFilter).Count > 0;
        }

        public override void AddPanel(PanelInformation panelInfo)
        {
            SLM_DAL dal = (SLM_DAL)panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;

            TablePanel panel = new TablePanel();
            ToolbarButtonManager.AddButtonList(panel, MyButtons);
            panel.OnToolbarButtonPressed += panel_OnToolbarButtonPressed;
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, MIREVEXLocalizer.TranslateString(_text), String.Empty);
            panel.FamilyType = dal.FamilyType;

            // Each row is an object[]: the band's name, then one level for each measurement.
            List<FilterSummaryEntry> measurements = Measurements(dal, sel);
            // Bindings index into each row's object[]. Column 0 is the band name, and column i + 1
            // reads slot i + 1, which Rows fills for measurement i.
            panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString("Frequency"), 120, new System.Windows.Data.Binding("[0]")));
            for (int i = 0; i < measurements.Count; i++)
            {
                // For measurements [Leq, Lmax], the columns bind "[1]" and "[2]". Columns are
                // fixed here, while RefreshPanel rebuilds only rows, so this relies on
                // Measurements returning the same list in the same order on every call.
                panel.AddColumn(new TableColumnDefinition(measurements[i].Name, 100, new System.Windows.Data.Binding("[" + (i + 1) + "]")));
            }

            PanelStorageCollection storage = new PanelStorageCollection(panelInfo);
            // No entries are stored, only the title, which is all the template methods save and
            // restore.
            storage.SetStorage(new List<BasePanelEntry>(), panelInfo.Title);
            panelInfo.Storage = storage;
            panelInfo.WorkingPanel = panel;

            // RefreshPanel ignores the mode, so every refresh requeries and rebinds all rows.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            ((TablePanel)panelInfo.WorkingPanel).ClearColumns();
            // Runs after the columns are cleared, so the base cleanup sees an empty table.
            BaseCleanup(panelInfo);
        }

        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            ((TablePanel)panelInfo.WorkingPanel).BindData(Rows((SLM_DAL)panelInfo.ModuleDAL, panelInfo.Selection));
            // Always false, whatever the refresh mode.
            return false;
        }

        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Writes nothing when there is no storage or no writer.
            if (panelInfo.Storage == null || writer == null)
                return;

            BaseExtractTemplate(writer, panelInfo.Storage.Title);
        }

        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Fails only on a null node or panelInfo. With no storage it still returns true,
            // having applied nothing.
            if (node == null || panelInfo == null)
                return false;

            if (panelInfo.Storage != null)
                BaseApplyTemplate(node, panelInfo.Storage);
            return true;
        }

        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            SLM_DAL dal = (SLM_DAL)panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            FilterSummaryTablePanelReportSection section = new FilterSummaryTablePanelReportSection
            {
                Display = MakeHeaderText(panelInfo.SessionName, MIREVEXLocalizer.TranslateString(_text), String.Empty),
                Selection = sel
            };
            foreach (FilterSummaryEntry measurement in Measurements(dal, sel))
            {
                // Bands are fetched separately for each measurement, and the FilterIDs value is
                // stored as an int in the report's Filter.
                List<Filter> filters = dal.GetFilterSummaryDataWithFilterID(sel.IsSession, sel.ID, measurement.MeasurementID)
                    .Select(r => new Filter { FilterID = (int)r.FilterID, Name = r.Label, Value = r.Value })
                    .ToList();
                // One report record per measurement, keyed by the measurement ID as an int, unlike
                // the table, which has one row per band.
                section.AddRecord((int)measurement.MeasurementID, measurement.Name, filters);
            }
            return section;
        }

        #region Private members

        private static List<FilterSummaryEntry> Measurements(SLM_DAL dal, Selection sel)
        {
            // Cast throws InvalidCastException if the DAL returns anything other than
            // FilterSummaryEntry objects.
            return dal.GetSummaryMeasurementNamesWithFilters(sel.IsSession, sel.ID, FilterSummaryEntry.MeasurementFilter).Cast<FilterSummaryEntry>().ToList();
        }

        /// <summary>
        /// One row per band that any measurement has: its name and each measurement's level in dB
        /// (empty where a measurement has none).
        /// </summary>
        private static List<object[]> Rows(SLM_DAL dal, Selection sel)
        {
            List<FilterSummaryEntry> measurements = Measurements(dal, sel);
            // Keyed and sorted by FilterIDs, so rows follow the enum order of the bands, not the
            // order the results arrive in.
            SortedDictionary<FilterIDs, object[]> rows = new SortedDictionary<FilterIDs, object[]>();
            for (int i = 0; i < measurements.Count; i++)
            {
                foreach (FilterSummaryResult result in dal.GetFilterSummaryDataWithFilterID(sel.IsSession, sel.ID, measurements[i].MeasurementID))
                {
                    object[] row;
                    // The first measurement that reports a band creates its row and sets its
                    // label; later labels for that band are ignored.
                    if (!rows.TryGetValue(result.FilterID, out row))
                    {
                        // Slots of measurements that lack this band stay null and show as empty
                        // cells. For example, if Leq has 63 Hz and 125 Hz and Lmax has only 125
                        // Hz, the 63 Hz row is [label, Leq, null].
                        row = new object[measurements.Count + 1];
                        row[0] = result.Label;
                        rows.Add(result.FilterID, row);
                    }
                    // Stored as text with one decimal in the current culture, so 85.26 becomes
                    // "85.3". If a measurement repeats a band, the later value overwrites the
                    // earlier one.
                    row[i + 1] = result.Value.ToString("0.0");
                }
            }
            // Values come out in key order, so the list is sorted by band.
            return rows.Values.ToList();
        }

        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            SLM_DAL dal = (SLM_DAL)panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            DataMatrix table = new DataMatrix();
            // Same widths as the panel columns; the band name is centred and the levels are
            // right-aligned.
            table.Columns.Add(new MatrixColumn { Name = MIREVEXLocalizer.TranslateString("Frequency"), DisplayWidth = 120, Alignment = MatrixColumn.ColumnAlignment.Center });
            foreach (FilterSummaryEntry measurement in Measurements(dal, sel))
            {
                table.Columns.Add(new MatrixColumn { Name = measurement.Name, DisplayWidth = 100, Alignment = MatrixColumn.ColumnAlignment.Right });
            }
            foreach (object[] row in Rows(dal, sel))
            {
                // Null slots are kept, so every matrix row has one cell per column.
                table.Rows.Add(row.ToList());
            }
            return table;
        }

        private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            // Expects the panel's Tag to hold its PanelInformation.
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            // Rebuilt from the data access object on each press rather than read from the
            // displayed grid.
            DataMatrix table = ExtractData(panelInfo);

            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    ExportData(table, MIREVEXLocalizer.TranslateString(_text));
                    break;
                case ToolbarButton.CopyChartImage:
                    // The Copy button puts the matrix's text form on the clipboard.
                    System.Windows.Clipboard.SetText(table.ToString());
                    break;
            }
        }

        #endregion
    }
}
