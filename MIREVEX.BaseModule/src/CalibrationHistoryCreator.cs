/*
 * Builds a calibration-history panel for a layout. Subclasses supply the column order, a loader
 * that returns each history row as a string array, and the update run when the user assigns a
 * calibrator to a row. AddPanel creates the panel, wires its save and toolbar events, and links
 * the PanelInformation through panel.Tag. RefreshPanel loads the calibrator list and the rows, and
 * CleanupPanel clears that link. Element 0 of every row is the calibration-history ID: column
 * bindings start at index 1, export drops it, and the report and save paths parse it as an int.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.Controls;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Localizer;
using MIREVEX.ReportDefinition;

namespace MIREVEX.BaseModule
{
    public abstract class CalibrationHistoryCreator : BasePanelCreator
    {
        private const string _text = "Calibration History";
        private const string _icon = "CalibrationHistoryPanel.png";
        private const string _description = "Adds a calibration history panel to the current layout.";

        #region Subtypes
        /// <summary>
        /// Column kinds a subclass can pick for TableColumnDefinition; SetupColumns gives each its
        /// translated header and alignment, and any value not matched there gets the header
        /// "Unknown".
        /// </summary>
        protected enum CalibrationHistoryColumn
        {
            Date,
            Action,
            MeterNumber,
            Deviation,
            RangeCeiling,
            CalibratorSerialNumber,
            CalibratorFrequency,
            CalibratorLevel,
            CertificationDate,
            SensorId,
            CalibrationType,
            SensorSerialNumber,
            SensorLevel,
            SensorCorrectionalOffset,
            SensorSpan,
            SensorGain,
            DustImpactorSetting,
            DustUserGain,
            Temperature
        }
        #endregion

        #region Abstract Parts
        /// <summary>
        /// The order here is the display order: the column at position n binds to row element n +
        /// 1, because element 0 holds the ID.
        /// </summary>
        protected abstract CalibrationHistoryColumn[] TableColumnDefinition { get; }

        /// <summary>
        /// Each returned row must start with an ID that Convert.ToInt32 accepts, then one value per
        /// column. The report methods read elements 1 to 5 directly, so rows need at least six
        /// elements there. CanAddPanel, RefreshPanel and both report methods call this, and each
        /// call loads the history again.
        /// </summary>
        protected abstract List<string[]> LoadCalibrationHistory(BaseModuleDAL dal, Selection sel);

        /// <summary>
        /// panel_OnSaveChanges passes an empty string as the serial number when no calibrator is
        /// selected.
        /// </summary>
        protected abstract void UpdateCalibrationRecord(BaseModuleDAL dal, int calibrationHistoryID, string calibratorDeviceSerialNumber);
        #endregion

        #region Public Functions

        #region Protected Functions
        /// <summary>
        /// Action is read as a boolean: true becomes "Verification" and false becomes
        /// "Calibration", both translated. For CertificationDate, DateTime.MinValue becomes an
        /// empty cell, and the cast requires val to be a DateTime. Every other column uses
        /// Convert.ToString, which gives an empty string for null.
        /// </summary>
        protected virtual string FormatColumn(CalibrationHistoryColumn col, object val)
        {
            switch (col)
            {
                case CalibrationHistoryColumn.Action:
                    return Convert.ToBoolean(val) ? MIREVEXLocalizer.TranslateString("Verification") : MIREVEXLocalizer.TranslateString("Calibration");

                case CalibrationHistoryColumn.CertificationDate:
                    return ((DateTime)val == DateTime.MinValue) ? string.Empty : Convert.ToString(val);

                default:
                    return Convert.ToString(val);
            }
        }

        /// <summary>
        /// Rebuilds the panel's columns and stored rows as a DataMatrix for export. The first
        /// column is left-aligned at width 150, the second and third are centred at width 50, and
        /// the rest are centred at width 150.
        /// </summary>
        protected DataMatrix ExtractData(PanelInformation panelInfo)
        {
            CalibrationHistoryPanel panel = (CalibrationHistoryPanel)panelInfo.WorkingPanel;

            var cols = panel.GetColumns();
            var data = (List<string[]>)panel.GetStorage();

            // copy data in this format
            var dm = new DataMatrix();
            for (int i = 0; i < cols.Length; i++)
            {
                TableColumnDefinition column = cols[i];

                MatrixColumn.ColumnAlignment alignment = MatrixColumn.ColumnAlignment.Center;
                int width = 150;

                // Example: with columns Date, Action and MeterNumber, the widths come out as 150,
                // 50 and 50, and only Date is left-aligned.
                if (i == 0)
                    alignment = MatrixColumn.ColumnAlignment.Left;
                else if (i == 1 || i == 2)
                    width = 50;

                MatrixColumn mc = new MatrixColumn() { Name = column.HeaderName, DisplayWidth = width, Alignment = alignment };
                dm.Columns.Add(mc);
            }

            foreach (var row in data)
            {
                // remove first element - ID, because it should not be exported
                var rl = new List<object>(row);
                // Dropping element 0 lines each row's remaining values up with the matrix columns,
                // which were built without the ID.
                rl.RemoveAt(0);

                dm.Rows.Add(rl);
            }

            return dm;
        }
        #endregion

        #region Inherited Members
        /// <summary>
        /// Only ExportData is handled in panel_OnToolbarButtonPressed, so any other button added
        /// here would do nothing.
        /// </summary>
        public ToolbarButton[] MyButtons = new ToolbarButton[] { ToolbarButton.ExportData };

        /// <summary>
        /// Turns TableColumnDefinition into panel column definitions with translated headers and
        /// per-kind alignment, which defaults to Left. Width stays NaN, so no fixed width is passed
        /// to the panel.
        /// </summary>
        private TableColumnDefinition[] SetupColumns()
        {
            var columns = new List<TableColumnDefinition>();

            for (int col = 0; col < TableColumnDefinition.Length; col++)
            {
                var definedCol = TableColumnDefinition[col];

                string name;
                double width = double.NaN;
                var alignment = TableColumnAlignment.Left;

                switch (definedCol)
                {
                    case CalibrationHistoryColumn.Date:
                        name = MIREVEXLocalizer.TranslateString("Date");
                        alignment = TableColumnAlignment.Center;
                        break;

                    case CalibrationHistoryColumn.Action:
                        name = MIREVEXLocalizer.TranslateString("Action");
                        break;

                    case CalibrationHistoryColumn.MeterNumber:
                        name = MIREVEXLocalizer.TranslateString("Meter Number");
                        alignment = TableColumnAlignment.Center;
                        break;

                    case CalibrationHistoryColumn.Deviation:
                        name = MIREVEXLocalizer.TranslateString("Deviation");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.RangeCeiling:
                        name = MIREVEXLocalizer.TranslateString("Range Ceiling");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.CalibratorSerialNumber:
                        name = MIREVEXLocalizer.TranslateString("Serial Number");
                        break;

                    case CalibrationHistoryColumn.CalibratorFrequency:
                        name = MIREVEXLocalizer.TranslateString("Frequency");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.CalibratorLevel:
                        name = MIREVEXLocalizer.TranslateString("Level");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.CertificationDate:
                        name = MIREVEXLocalizer.TranslateString("Certification Date");
                        alignment = TableColumnAlignment.Center;
                        break;

                    case CalibrationHistoryColumn.SensorId:
                        name = MIREVEXLocalizer.TranslateString("Sensor Id");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.CalibrationType:
                        name = MIREVEXLocalizer.TranslateString("CalibrationType");
                        break;

                    case CalibrationHistoryColumn.SensorSerialNumber:
                        name = MIREVEXLocalizer.TranslateString("SensorSerialNumber");
                        alignment = TableColumnAlignment.Center;
                        break;

                    case CalibrationHistoryColumn.SensorLevel:
                        name = MIREVEXLocalizer.TranslateString("SensorLevel");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.SensorCorrectionalOffset:
                        name = MIREVEXLocalizer.TranslateString("SensorCorrectionalOffset");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.SensorSpan:
                        name = MIREVEXLocalizer.TranslateString("SensorSpan");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.SensorGain:
                        name = MIREVEXLocalizer.TranslateString("SensorGain");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.DustImpactorSetting:
                        name = MIREVEXLocalizer.TranslateString("DustImpactorSetting");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.DustUserGain:
                        name = MIREVEXLocalizer.TranslateString("DustUserGain");
                        alignment = TableColumnAlignment.Right;
                        break;

                    case CalibrationHistoryColumn.Temperature:
                        name = MIREVEXLocalizer.TranslateString("Temperature");
                        alignment = TableColumnAlignment.Right;
                        break;

                    default:
                        name = MIREVEXLocalizer.TranslateString("Unknown");
                        break;
                }

                // The binding path "[n]" indexes into each row array. Example: for {Date, Action},
                // Date binds to [1] and Action to [2], skipping the ID at [0].
                System.Windows.Data.Binding bind = new System.Windows.Data.Binding(string.Format("[{0}]", col + 1));
                columns.Add(new TableColumnDefinition(name, width, alignment, bind));
            }

            return columns.ToArray();
        }

        protected override string IconModuleName
        {
            // typeof names this abstract base, so every subclass resolves its icon from the base
            // class's namespace, not its own.
            get { return typeof(CalibrationHistoryCreator).Namespace; }
        }

        protected override string IconName
        {
            get
            {
                return _icon;
            }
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
        /// The panel is offered only when the loader returns at least one row, and deciding this
        /// costs a full history load.
        /// </summary>
        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            List<string[]> calibrations = LoadCalibrationHistory(dal, sel);
            return calibrations.Count > 0;
        }

        public override void AddPanel(PanelInformation panelInfo)
        {
            var dal = panelInfo.ModuleDAL;
            var sel = panelInfo.Selection;
            var plan = sel.ID;

            // For a study selection, the DAL loads its session ID before the panel is built.
            if (sel.IsStudy)
            {
                dal.LoadSessionID();
            }

            CalibrationHistoryPanel panel = new CalibrationHistoryPanel();
            panel.SetColumns(SetupColumns());
            // The save handler and the toolbar handler both read PanelInformation back from
            // panel.Tag, which is set at the end of this method.
            panel.OnSaveChanges += new CalibrationHistoryPanel.OnSaveChangesCallback(panel_OnSaveChanges);

            ToolbarButtonManager.AddButtonList(panel, MyButtons);
            panel.OnToolbarButtonPressed += new OnToolbarButtonPressedDelegate(panel_OnToolbarButtonPressed);

            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            panel.FamilyType = dal.FamilyType;

            // The storage holds an empty entry list; only its Title is used later, for the header
            // and templates.
            PanelStorageCollection collection = new PanelStorageCollection(panelInfo);
            collection.SetStorage(new List<BasePanelEntry>(), panelInfo.Title);

            panelInfo.Storage = collection;
            panelInfo.WorkingPanel = panel;
            // This links the panel to its PanelInformation, which the event handlers cast back
            // from Tag; CleanupPanel sets it to null.
            panel.Tag = panelInfo;
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            CalibrationHistoryPanel panel = (CalibrationHistoryPanel)panelInfo.WorkingPanel;

            panel.ClearColumns();

            panel.Tag = null;   // unlink tag from panel to prevent memory leak when the panel is not freed properly
            BaseCleanup(panelInfo);
        }

        /// <summary>
        /// refreshMode is not consulted: every call reloads the calibrators and the rows and
        /// returns true.
        /// </summary>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            var dal = panelInfo.ModuleDAL;
            var sel = panelInfo.Selection;
            CalibrationHistoryPanel panel = (CalibrationHistoryPanel)panelInfo.WorkingPanel;
            var storageCollection = panelInfo.Storage;

            // get list of all calibrators
            var calibrators = ((BaseHistoryManager)CalibratorHistoryManager.GetManager()).LoadTable();
            var calibList = new List<CalibratorInfo>();
            foreach (CalibratorRecord calibrator in calibrators)
            {
                var ci = new CalibratorInfo()
                {
                    ModelName = calibrator.CalibratorName,
                    SerialNumber = calibrator.SerialNumber
                };

                calibList.Add(ci);
            }
            panel.SetCalibrators(calibList);

            List<string[]> calibrations = LoadCalibrationHistory(dal, sel);
            panel.BindData(calibrations);
            // The title comes from the storage collection, so a title set by ApplyTemplate shows
            // up here.
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, storageCollection.Title, string.Empty);

            return true;
        }

        /// <summary>
        /// Only the storage title is written; columns and rows are not part of the template.
        /// </summary>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            var storageCollection = panelInfo.Storage;

            if (storageCollection != null && writer != null)
                BaseExtractTemplate(writer, storageCollection.Title);
        }

        /// <summary>
        /// Returns false if node or panelInfo is null, and true without refreshing if no storage
        /// exists. Otherwise it applies the template to the storage and then forces a refresh so
        /// the header picks up the new title.
        /// </summary>
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if (node == null || panelInfo == null)
                return false;

            var storageCollection = panelInfo.Storage;
            if (storageCollection == null)
                return true;

            BaseApplyTemplate(node, storageCollection);

            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
            return true;
        }

        /// <summary>
        /// Builds a new report section from a fresh history load; the calibrator serial number,
        /// model name and due-date fields are always passed as empty strings.
        /// </summary>
        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            var brs = new CalibrationHistoryPanelReportSection();
            var calibrationData = LoadCalibrationHistory(panelInfo.ModuleDAL, panelInfo.Selection);

            foreach (var data in calibrationData)
                brs.AddRecord(Convert.ToInt32(data[0]),         //    calibration id                         
                               data[1],                         //	Timestamp                      
                              data[2],                          //	Action                       
                              data[3],                          //	Meter_Number                     
                              data[4],                          //	Deviation                       
                              data[5],                          //	Range_Ceiling                        
                              string.Empty,                     //	CalibratorSN 
                              string.Empty,                     //	CalibratorModelName 
                              string.Empty);                    //	NextCalibrationDueDate                      

            return brs;
        }

        /// <summary>
        /// Removes entries whose ID is 0 and appends the freshly loaded rows. Entries with any
        /// other ID stay, and the new rows are added after them.
        /// </summary>
        public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
        {
            List<string[]> calibrationData = LoadCalibrationHistory(dal, sel);

            var reportSection = (CalibrationHistoryPanelReportSection)brs;
            reportSection.Storage.RemoveAll(delegate(CalibrationHistoryPanelReportSection.ReportEntry item)
            {
                return item.ID == 0;
            });

            foreach (var data in calibrationData)
                reportSection.AddRecord(Convert.ToInt32(data[0]),       //    calibration id
                               data[1],                                 //	Timestamp
                               data[2],                                 //	Action
                               data[3],                                 //	Meter_Number
                               data[4],                                 //	Deviation
                               data[5],                                 //	Range_Ceiling
                               string.Empty,                            //	CalibratorSN	
                               string.Empty,                            //	CalibratorModelName	
                               string.Empty);                           //	NextCalibrationDueDate
        }
        #endregion
        #endregion

        #region Private Functions
        /// <summary>
        /// selectedEntries[0] is the row's calibration-history ID. A null calibrator is stored as
        /// an empty serial number, and the forced refresh then reloads the rows from the DAL.
        /// </summary>
        private void panel_OnSaveChanges(CalibrationHistoryPanel panel, string[] selectedEntries, CalibratorInfo selectedCalibrator)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            var dal = panelInfo.ModuleDAL;

            int calibHistID = Convert.ToInt32(selectedEntries[0]);
            string newCalibratorID = selectedCalibrator == null ? string.Empty : selectedCalibrator.SerialNumber;

            UpdateCalibrationRecord(dal, calibHistID, newCalibratorID);
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
        }

        private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;

            // Only ExportData is acted on; other buttons fall through with no effect.
            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    {
                        var matrix = ExtractData(panelInfo);
                        // _text is the untranslated constant, so the export title is translated
                        // here at export time.
                        ExportData(matrix, MIREVEXLocalizer.TranslateString(_text));
                        break;
                    }
            }
        }

        #endregion
    }
}
