/*
 * Builds a table panel of reverberation results, one row per frequency, from an SLM_DAL.
 * CanAddPanel offers the panel only when decay curves exist. AddPanel defines the columns (three
 * for sessions, five for studies), attaches empty storage and calls RefreshPanel, which binds rows
 * from CalculateReverbSessionInfo. The Export and Copy buttons and CreateReportSection never read
 * the bound rows: they rebuild a DataMatrix through ExtractData from the same calculation.
 * Templates save and restore only the panel title.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Localizer;
using MIREVEX.ReportDefinition;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Creator of the reverb time panel.
    /// </summary>
    public class ReverbTimePanelCreator : BasePanelCreator
    {
        #region Constants

        private const string FS_MeasurementName = "Measurement";

        private const string FS_SettingsElementName = "Value";

        private const string _text = "Reverb Time";

        private const string _icon = "ReverbTime.png";

        private const string _description = "Adds a reverb time to the current layout.";

        /// <summary>
        /// Both titles are set once by the static constructor; GetText returns the session title
        /// for sessions and the study title for everything else.
        /// </summary>
        private static string _sessionPanelTitle;

        private static string _studyPanelTitle;
        #endregion

        #region Static Members

        static ReverbTimePanelCreator()
        {
            _sessionPanelTitle = MIREVEXLocalizer.TranslateString("T60 Averages Table");
            _studyPanelTitle   = MIREVEXLocalizer.TranslateString("T60 Table");
        }

        #endregion

        /// <summary>
        /// Each button listed here needs a case in panel_OnToolbarButtonPressed. Its switch has no
        /// default, so any other button rebuilds the table and then does nothing.
        /// </summary>
        public ToolbarButton[] MyButtons = new ToolbarButton[] { ToolbarButton.ExportData, ToolbarButton.CopyChartImage };

        /// <summary>
        /// Initializes a new instance of the <see cref="ReverbTimePanelCreator"/> class.
        /// </summary>
        public ReverbTimePanelCreator()
        {
        }

        protected override String IconModuleName
        {
            get { return typeof(ReverbTimePanelCreator).Namespace; }
        }

        protected override String IconName
        {
            get { return _icon; }
        }

        public override string GetText(BaseModuleDAL dal, Selection sel)
        {
            return sel.IsSession ? _sessionPanelTitle : _studyPanelTitle;
        }

        public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
        {
            return _description;
        }

        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            // This assumes the DAL is an SLM_DAL: with any other type the `as` cast yields null
            // and the next line throws a NullReferenceException.
            SLM_DAL slmDAL = dal as SLM_DAL;
            return slmDAL.ReverbDecayCurveCount() > 0;
        }

        public override void AddPanel(PanelInformation panelInfo)
        {
            BaseModuleDAL moduleDAL   = panelInfo.ModuleDAL;
            Selection     selection   = panelInfo.Selection;

            TablePanel panel = new TablePanel();
            ToolbarButtonManager.AddButtonList(panel, MyButtons);
            // The handler casts panel.Tag to PanelInformation, so the panel's Tag must hold it
            // whenever a button is pressed.
            panel.OnToolbarButtonPressed += panel_OnToolbarButtonPressed;

            // Setup the table
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, MIREVEXLocalizer.TranslateString(GetText(moduleDAL, selection)), String.Empty);
            panel.FamilyType = moduleDAL.FamilyType;
            // The binding paths must match the T60TableStorage property names. The column order
            // here is the order FillTableData writes row cells.
            panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString("Frequency"),
                150, new System.Windows.Data.Binding("FrequencyName")));

            panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString("T60"),
                150, new System.Windows.Data.Binding("T60")));

            panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString("R²"),
                150, new System.Windows.Data.Binding("RSquared")));

            // The same IsStudy test appears in ExtractData and FillTableData, which keeps column
            // count and row length equal: three cells per row for sessions, five for studies.
            if (selection.IsStudy)
            {
                panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString("Txx"),
                    150, new System.Windows.Data.Binding("Txx")));

                panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString("In Use"),
                    150, new System.Windows.Data.Binding("InUse")));
            }

            // The storage starts with an empty entry list because rows are never kept there; they
            // are recomputed on every refresh.
            PanelStorageCollection panelInformation = new PanelStorageCollection(panelInfo);
            panelInformation.SetStorage(new List<BasePanelEntry>(), panelInfo.Title);
            panelInfo.Storage = panelInformation;

            panelInfo.WorkingPanel = panel;

            // This is the first fill. RefreshPanel ignores the mode and always rebinds the whole
            // row list.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            // Clear the columns to allow redefinition
            TablePanel tablePanel = (TablePanel)panelInfo.WorkingPanel;
            tablePanel.ClearColumns();
            // Columns are cleared before the base cleanup, so the next AddPanel can define a
            // different column set, for example five study columns after three session columns.
            BaseCleanup(panelInfo);
        }

        /// <see cref="BasePanelCreator.RefreshPanel"/>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            BaseModuleDAL moduleDAL    = panelInfo.ModuleDAL;
            Selection     selection    = panelInfo.Selection;
            TablePanel    tablePanel   = (TablePanel)panelInfo.WorkingPanel;
            PanelStorageCollection panelInformation = panelInfo.Storage;

            Guid selectionId = selection.ID;

            // Rows are recalculated from the DAL on every call, whatever refreshMode is passed.
            List<T60TableStorage> outputList = CalculateReverbSessionInfo((SLM_DAL)moduleDAL, selection);
            tablePanel.BindData(outputList);
            
            // Refreshing does not change name
            return false;
        }

        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            PanelStorageCollection panelInformation = panelInfo.Storage;
            // With no storage or no writer, nothing is written and the template gets no entry for
            // this panel.
            if (panelInformation == null || writer == null)
                return;

            // Save any settings needed to display a new panel
            BaseExtractTemplate(writer, panelInformation.Title);
        }

        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // False is returned only for a null node or panelInfo. A panel without storage still
            // reports success, without reading the node.
            if (node == null || panelInfo == null)
                return false;

            PanelStorageCollection panelInformation = panelInfo.Storage;
            if (panelInformation == null)
                return true;

            BaseApplyTemplate(node, panelInformation);
            return true;
        }

        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            BaseModuleDAL moduleDAL    = panelInfo.ModuleDAL;
            Selection     selection    = panelInfo.Selection;
            TablePanel    tablePanel   = (TablePanel)panelInfo.WorkingPanel;
            PanelStorageCollection panelInformation = panelInfo.Storage;

            // Write the data out to the xaml file
            String fullname = MakeHeaderText(panelInfo.SessionName, MIREVEXLocalizer.TranslateString(GetText(moduleDAL, selection)), String.Empty);
            Guid selectionId = selection.ID;

            DataMatrix workingTable = ExtractData(panelInfo);

            // The xaml path is built from the same header text as the title, so panels with equal
            // headers get the same file name.
            ReverbTimePanelReportSection section = new ReverbTimePanelReportSection
            {
                Data = workingTable,
                Title = fullname,
                TablePath = MakeExternalFileName(fullname, "xaml")
            };

            return section;
        }

        public static List<T60TableStorage> CalculateReverbSessionInfo(SLM_DAL dal, Selection sel)
        {
            // Ensemble averaging is checked only for sessions; studies always take their values
            // from the device.
            bool isEnsembleAveraging = false;
            if (sel.IsSession)
                isEnsembleAveraging = ReverbUtilities.IsEnsembleAveraging(dal, sel.ID);

           // The source is chosen by averaging mode: calculated averages when ensemble averaging
           // is on, otherwise values stored by the device.
           List<ReverbAverageInfo> outputList = isEnsembleAveraging
                                          ? (ReverbUtilities.ReverbTimeSessionInfoFromCalculation(dal, sel))
                                          : (ReverbUtilities.ReverbTimeSessionInfoFromDevice(dal, sel));

            List<T60TableStorage> outputStringList = new List<T60TableStorage>();

            foreach (ReverbAverageInfo reverb in outputList)
            {
                // GetStringList receives the session flag, so what a row holds depends on the
                // selection kind.
                T60TableStorage item = reverb.GetStringList(sel.IsSession);

                outputStringList.Add(item);
            }

            return outputStringList;
        }

        private DataMatrix FillTableData(List<T60TableStorage> listT60, DataMatrix table, bool isStudy)
        {
            // Cells are added in column order: frequency, T60 and R², then Txx and In Use for
            // studies only. A session row therefore has 3 cells and a study row 5. Rows are
            // appended, so the passed table gets more rows on each call.
            object binder;
            foreach (T60TableStorage item in listT60)
            {
                List<object> row = new List<object>();
                
                binder = item.FrequencyName;
                row.Add(binder);

                binder = item.T60;
                row.Add(binder);

                binder = item.RSquared;
                row.Add(binder);

                if (isStudy)
                {
                    binder = item.Txx;
                    row.Add(binder);

                    binder = item.InUse;
                    row.Add(binder);
                }

                table.Rows.Add(row);
            }

            return table;
        }

        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            TablePanel   tablePanel    = (TablePanel)panelInfo.WorkingPanel;
            Selection    selection     = panelInfo.Selection;
            SLM_DAL      slmDAL        = (SLM_DAL)panelInfo.ModuleDAL;

            // Widths differ by selection kind: 3 session columns at 120 give 360 in total, and 5
            // study columns at 90 give 450.
            int columnWidth = selection.IsSession ? 120 : 90;

            DataMatrix table  = new DataMatrix();
            AddExportColumn(table, "Frequency", columnWidth, MatrixColumn.ColumnAlignment.Center);
            AddExportColumn(table, "T60", columnWidth, MatrixColumn.ColumnAlignment.Right);
            AddExportColumn(table, "R²", columnWidth, MatrixColumn.ColumnAlignment.Right);

            if (selection.IsStudy)
            {
                AddExportColumn(table, "Txx", columnWidth, MatrixColumn.ColumnAlignment.Right);
                AddExportColumn(table, "In Use", columnWidth, MatrixColumn.ColumnAlignment.Right);
            }

            // The columns are defined above without rows, so this fill leaves exactly one row per
            // reverb entry.
            table = FillTableData(CalculateReverbSessionInfo(slmDAL, selection), table, selection.IsStudy);

            return table;
        }

        private void AddExportColumn(DataMatrix table, string colName, int width, MatrixColumn.ColumnAlignment alignment)
        {
            var col = new MatrixColumn
            {
                Name = MIREVEXLocalizer.TranslateString(colName),
                DisplayWidth = width,
                Alignment = alignment
            };

            table.Columns.Add(col);
        }

        private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            // The table is rebuilt from the DAL on each press, so export and copy show current
            // data even if the panel has not been refreshed.
            var table = ExtractData(panelInfo);

            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    // The export is named with the translated panel text, not with the session
                    // header.
                    ExportData(table, MIREVEXLocalizer.TranslateString(_text));
                    break;
                case ToolbarButton.CopyChartImage:
                    // The clipboard receives whatever DataMatrix.ToString produces for the header
                    // and rows.
                    System.Windows.Clipboard.SetText(table.ToString());
                    break;
            }
        }
    }
}
