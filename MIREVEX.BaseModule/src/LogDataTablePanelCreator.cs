/*
 * An abstract panel creator that shows logged measurement data as a table, with a date/time column
 * followed by one column per enabled measurement. AddPanel creates the TablePanel, hooks up its
 * sort and toolbar handlers, and fills panel storage with the subclass's measurement entries plus
 * an optional sample-rate entry. RefreshPanel reads the enabled LDStorageEntry items from that
 * storage, orders them, and loads a DataMatrix through LogDataHelper. It then rebuilds the bound
 * columns. Templates save the enabled entries as XML and restore them by matching measurement,
 * meter and filter, then force a refresh. Reports, exports and the toolbar actions read back the
 * rows as currently displayed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL.DataCombiners;
using MIREVEX.ExportManager;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.CommonClasses.Converters;
using MIREVEX.ReportDefinition;
using MIREVEX.Localizer;

using System.Xml;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Subclasses supply the scale factor, the measurement entries and the logged-data loading. The
    /// table building, template handling and export are shared here.
    /// </summary>
    public abstract class LogDataTablePanelCreator : BasePanelCreator, ILogDataPresenter
    {
        #region Fields

        /// <summary>
        /// These names must stay identical between ExtractTemplate and ApplyTemplate, or saved
        /// templates will no longer match any entry.
        /// </summary>
        private const string EnabledElementName = "Enabled";
        private const string LogMeasAttributeName = "LogMeasID";
        private const string MeterAttributeName = "MeterName";
        private const string FilterAttributeName = "Filter";

        private const string _text = "Logged Data Table";
        private const string _icon = "LoggedDataTable.png";
        private const string _description = "Adds a log data table panel to the current layout.";

        /// <summary>
        /// Every panel made by AddPanel gets these buttons. workingPanel_OnToolbarButtonPressed
        /// handles both of them.
        /// </summary>
        public ToolbarButton[] ToolbarButtons = { ToolbarButton.ExportData,
                                                  ToolbarButton.CopyChartImage };

        #endregion

        #region Public Properties

        /// <summary>
        /// RefreshPanel uses this one value as both the time and the value scale factor.
        /// PopulateReportSection uses it only as the value scale.
        /// </summary>
        protected abstract double LogDataPointScaleFactor { get; }

        #endregion

        #region Protected Properties

        /// <summary>
        /// When true, AddPanel appends a sample-rate entry. If storage holds no
        /// SampleCountPanelEntry, RefreshPanel uses one sample per point and the selection's full
        /// start and stop times.
        /// </summary>
        protected virtual bool SupportsSampling
        {
            get { return true; }
        }

        #endregion

        #region Public Abstract Methods

        /// <summary>
        /// AddPanel appends to the returned list, so it must be a mutable list.
        /// PopulateReportSection enumerates it as LDStorageEntry, so any other entry type there
        /// would cause an invalid cast.
        /// </summary>
        public abstract List<BasePanelEntry> LoadLogMeasurents(BaseModuleDAL dal, Selection sel);
        public abstract HashSet<int> LoadLogMeasurementIdList(BaseModuleDAL dal, Selection sel);
        public abstract List<LoggedDataStorage> LoadLoggedData(BaseModuleDAL dal, Selection sel, LDStorageEntry ldStor);
        public abstract object PostProcessLogValue(BaseModuleDAL dal, Guid sessionID, MeasurementIDs measID, double val);

        #endregion

        #region Protected Virtual Methods

        /// <summary>
        /// LocateMeasurements enumerates this result, so a subclass relying on it must return a
        /// non-null list; the default null would throw there.
        /// </summary>
        protected virtual List<MeasurementInfo> GetMeasurements(BaseModuleDAL dal, bool isSession, Guid ID)
        {
            return null;
        }

        protected virtual string GetMeterName(int meterID)
        {
            return string.Empty;
        }

        protected virtual object GetSessionMeasurementValue(BaseModuleDAL dal, Guid ID, MeasurementIDs measID, int meterID, FilterIDs filterID)
        {
            return null;
        }

        protected virtual object GetStudyMeasurementValue(BaseModuleDAL dal, Guid ID, MeasurementIDs measID, int meterID, FilterIDs filterID)
        {
            return null;
        }

        protected virtual string BuildMeasurementValue(BaseModuleDAL dal, bool isStudy, Guid ID, MeasurementIDs measID, object rawValue, ref object dataValue)
        {
            return string.Empty;
        }

        /// <summary>
        /// GetDataCombinerList calls this once per distinct MeasID. The first entry with a given
        /// MeasID decides the combiner shared by every meter and filter of that measurement.
        /// </summary>
        protected virtual IDataCombiner GetDataCombiner(int samplesPerPoint, BaseModuleDAL dal, Selection sel, LDStorageEntry ldStor)
        {
            return new AveragingDataCombiner(samplesPerPoint);
        }

        /// <summary>
        /// RefreshPanel passes the returned text through TranslateString again when it makes the
        /// column header.
        /// </summary>
        protected virtual string BuildColumnName(BaseModuleDAL dal, Selection sel, LDStorageEntry ldStor)
        {
            return MIREVEXLocalizer.TranslateString(ldStor.Name);
        }

        #endregion

        #region BasePanelCreator Members

        /// <summary>
        /// Uses the namespace of this base type, not the subclass's namespace, so every subclass
        /// resolves the icon from here.
        /// </summary>
        protected override string IconModuleName
        {
            get { return typeof(LogDataTablePanelCreator).Namespace; }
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
        /// The panel is offered only when the DAL reports at least one logged data record.
        /// </summary>
        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            return (dal.GetLoggedDataCount() > 0);
        }

        /// <summary>
        /// Creates no columns. The table stays empty until RefreshPanel builds its columns from the
        /// storage set up here.
        /// </summary>
        public override void AddPanel(PanelInformation panelInfo)
        {
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;

            TablePanel workingPanel = new TablePanel();

            workingPanel.OnCustomSort += new TablePanel.CustomSortDelegate(TablePanel_OnCustomSort);

            workingPanel.AllowColumnSorting = true;
            // The header starts out from panelInfo.Title. RefreshPanel rebuilds it later from the
            // storage title.
            workingPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            workingPanel.FamilyType = dal.FamilyType;
            panelInfo.WorkingPanel = workingPanel;

            ToolbarButtonManager.AddButtonList(workingPanel, ToolbarButtons);
            // The handler casts panel.Tag to PanelInformation, so the panel's Tag must hold it by
            // the time a button is pressed.
            workingPanel.OnToolbarButtonPressed += new OnToolbarButtonPressedDelegate(workingPanel_OnToolbarButtonPressed);


            List<BasePanelEntry> lstEntries = LoadLogMeasurents(dal, sel);
            if (SupportsSampling)
            {
                HashSet<int> logSampleRateMeasIDs = LoadLogMeasurementIdList(dal, sel);
                lstEntries.Add(LogDataHelper.MakeSampleRatePanelEntry(dal, sel, logSampleRateMeasIDs));
            }

            PanelStorageCollection pStor = new PanelStorageCollection(panelInfo);
            pStor.SetStorage(lstEntries, panelInfo.Title);

            // Storage is assigned last, after all entries are in place. RefreshPanel, templates
            // and reports read it from panelInfo.
            panelInfo.Storage = pStor;
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            // The cast relies on WorkingPanel being the TablePanel created in AddPanel.
            TablePanel workingPanel = (TablePanel)panelInfo.WorkingPanel;
            workingPanel.ClearColumns();

            BaseCleanup(panelInfo);
        }

        /// <summary>
        /// Rebuilds every column from scratch on each call, driven by which storage entries are
        /// enabled, and always returns false.
        /// </summary>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            double timeScaleFactor = LogDataPointScaleFactor;
            double valueScaleFactor = LogDataPointScaleFactor;

            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            TablePanel workingPanel = (TablePanel)panelInfo.WorkingPanel;
            PanelStorageCollection pStor = panelInfo.Storage;

            // timeOffset is the session start in ticks divided by 1e10; for example, 2e10 ticks
            // gives 2.0. It is used only by UpdateSampleCountEntry.
            double timeOffset = dal.FindSessionStartTime(sel.IsSession, sel.ID).Ticks / 1e10;
            Guid sessionID = sel.ID;
            if (sel.IsSession == false)
            {           // study selection
                sessionID = dal.LoadSessionIDFromStudyID(sessionID);
            }

            // Columns are cleared first, because the loop below adds all of them again.
            workingPanel.ClearColumns();

            // Create an array that contains the measurement ID's we need to load from the database.
            // The order in the array will be the same order that the data will be returned from the database 
            // function. This will match the order of the columns that will be created.
            //
            // Walk the panel entries and build up a list of the measurements that have been selected.
            List<LDStorageEntry> loggedData = new List<LDStorageEntry>();
            int maxDisplayOrder = -1;
            List<BasePanelEntry> tmpLdEntries = BasePanelEntry.LoadAllFromType(pStor.PanelEntries, typeof(LDStorageEntry));
            foreach (LDStorageEntry tmpLd in tmpLdEntries)
            {
                if (refreshMode != RefreshPanelMode.KeepLocalChanges)
                {
                    tmpLd.WasEnabled = false;
                }

                if (tmpLd.IsEnabled == true)
                {       // this is an enabled column, store it and find the max display order value
                    loggedData.Add(tmpLd);
                    maxDisplayOrder = Math.Max(maxDisplayOrder, tmpLd.DisplayOrder);
                }
                else
                {
                    tmpLd.WasEnabled = false;
                    tmpLd.DisplayOrder = -1;     // set the display order to "-1" for all columns that aren't visible, this will
                    //  force them to be ordered first by the sort
                }
            }
            // make sure each column has been assigned a display order
            foreach (LDStorageEntry ld in loggedData)
            {
                // Newly enabled entries still carry -1 and are numbered after the current maximum,
                // in list order. For example, enabled orders 0, 1, -1, -1 give max 1, so the two
                // new entries get 2 and 3.
                if (ld.DisplayOrder == -1)
                {
                    ld.DisplayOrder = ++maxDisplayOrder;
                }
            }
            // now sort the list of columns based on the display order
            loggedData.Sort();

            // Stays 1 when storage holds no sample-count entry, so every sample becomes its own
            // row.
            int samplesPerPoint = 1;
            List<BasePanelEntry> tmpSpEntries = BasePanelEntry.LoadAllFromType(pStor.PanelEntries, typeof(SampleCountPanelEntry));
            DateTime startTime;
            DateTime stopTime;
            if (tmpSpEntries.Count > 0)
            {
                // Only the first sample-count entry is used.
                SampleCountPanelEntry spEntry = (SampleCountPanelEntry)tmpSpEntries[0];

                // The helper updates the entry before its samples per point and time range are
                // read below.
                LogDataHelper.UpdateSampleCountEntry(this, dal, sel, timeOffset, timeScaleFactor, loggedData, spEntry);

                samplesPerPoint = spEntry.SamplesPerPoint;
                startTime = spEntry.StartTime;
                stopTime = spEntry.StopTime;

                if (spEntry.Changed == true)
                {
                    refreshMode = RefreshPanelMode.ForceRefresh;
                }
            }
            else
            {
                // With no sample-count entry, the whole time range of the session or study is
                // loaded.
                startTime = dal.FindStartTime(sel.IsSession, sel.ID);
                stopTime = dal.FindStopTime(sel.IsSession, sel.ID);
            }

            // LoadTableData fills this list in parallel with loggedData, one value per entry. A
            // negative value marks an entry that has no data.
            List<int> dataIndexes = new List<int>();
            Dictionary<MeasurementIDs, IDataCombiner> dataCombinerList = GetDataCombinerList(samplesPerPoint, dal, sel, loggedData);

            // Passes true for the last argument. PopulateReportSection makes the same call with
            // false.
            DataMatrix tableData = LogDataHelper.LoadTableData(this, dal, sel, valueScaleFactor, loggedData, dataIndexes,
                dataCombinerList, startTime, stopTime, true);

            // Add all the columns. Set the binding to the column order this data came out in from the database.
            for (int i = 0; i < loggedData.Count; ++i)
            {

                // dataIndexes[i] is also passed to AddColumnBinding as its significantDigits
                // argument. The binding path comes from the current column count, so the nth
                // column added binds to row element n.
                if (dataIndexes[i] >= 0)
                {       // only add columns that actually have data
                    LDStorageEntry tmpLd = loggedData[i];
                    // Only entries that actually produce a column get WasEnabled restored.
                    tmpLd.WasEnabled = tmpLd.IsEnabled;

                    string legendText = BuildColumnName(dal, sel, tmpLd);
                    Binding binding = null;

                    // if this is the first column we are adding, then we have to create a date/time column
                    if (workingPanel.ColumnCount == 0)
                    {
                        // Binding path "[0]" with a plain "{0}" format shows the first row element
                        // as the date/time. This column is added only before the first data
                        // column, so a table with no data columns also has no date column.
                        binding = new Binding("[0]");
                        binding.Converter = new FormatterConverter();
                        binding.ConverterParameter = "{0}";

                        workingPanel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString("Date/Time"), 150, binding));
                    }

                    // add the requested measurement
                    binding = AddColumnBinding(workingPanel.ColumnCount, legendText, dataIndexes[i]);
                    // The data column is 100 wide, and its header is the translated column name.
                    workingPanel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString(legendText), 100, binding));
                }
            }

            workingPanel.BindData(tableData.Rows);

            // The header is rebuilt from the storage title rather than panelInfo.Title.
            workingPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, pStor.Title, string.Empty);

            return false;
        }

        /// <summary>
        /// Writes nothing if either the storage or the writer is null.
        /// </summary>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            PanelStorageCollection pStor = panelInfo.Storage;
            if ((pStor != null) && (writer != null))
            {
                BaseExtractTemplate(writer, pStor.Title);

                List<BasePanelEntry> tmpLD = BasePanelEntry.LoadAllFromType(pStor.PanelEntries, typeof(LDStorageEntry));

                // Elements are written in storage list order, not display order. ApplyTemplate
                // numbers the display order by element order, so a reloaded panel shows its
                // columns in storage order.
                foreach (LDStorageEntry ldStor in tmpLD)
                {
                    if (ldStor.IsEnabled == true)
                    {
                        writer.WriteStartElement(EnabledElementName);
                        writer.WriteAttributeString(LogMeasAttributeName, ldStor.MeasID.ToString());
                        // A meter of -1 and an unspecified filter are both written as empty
                        // attributes. The matching empty parts in ApplyTemplate's key depend on
                        // that.
                        writer.WriteAttributeString(MeterAttributeName, (ldStor.Meter != -1) ? ldStor.Meter.ToString() : string.Empty);
                        writer.WriteAttributeString(FilterAttributeName, (ldStor.Filter > FilterIDs.NotSpecified) ? ldStor.Filter.ToString() : string.Empty);
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Returns false, changing nothing, when node or panelInfo is null. Otherwise it enables
        /// the entries named in the template and forces a refresh.
        /// </summary>
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if ((node != null) && (panelInfo != null))
            {
                PanelStorageCollection pStor = panelInfo.Storage;

                BaseApplyTemplate(node, pStor);

                Dictionary<string, LDStorageEntry> dict = new Dictionary<string, LDStorageEntry>();
                List<BasePanelEntry> lstLD = BasePanelEntry.LoadAllFromType(pStor.PanelEntries, typeof(LDStorageEntry));
                foreach (LDStorageEntry ldStor in lstLD)
                {
                    // Only WasEnabled is cleared here. Entries not named in the template keep
                    // their current IsEnabled value.
                    ldStor.WasEnabled = false;
                    FilterIDs filterID = ldStor.Filter;
                    int meterID = ldStor.Meter;
                    // The key has the form "MeasID:meter:filter", with an invalid meter or
                    // unspecified filter left empty. For example, meter 3 with no filter gives
                    // "<MeasID>:3:".
                    string key = string.Join(":",
                        new string[] { ldStor.MeasID.ToString(), 
                                       (meterID != QBaseModule.INVALID_METER_ID) ? meterID.ToString() : string.Empty, 
                                       (filterID > FilterIDs.NotSpecified) ? filterID.ToString() : string.Empty });
                    // Dictionary.Add throws if two entries share the same measurement, meter and
                    // filter.
                    dict.Add(key, ldStor);
                }

                int colCount = 0;
                XmlNodeList selectedNodeList = node.SelectNodes(EnabledElementName);
                foreach (XmlElement e in selectedNodeList)
                {
                    string meterName = string.Empty;
                    XmlAttribute meterAttr = e.Attributes[MeterAttributeName];
                    if ((meterAttr != null) && (string.IsNullOrEmpty(meterAttr.Value) == false))
                    {
                        meterName = meterAttr.Value;
                    }
                    string filter = string.Empty;
                    XmlAttribute filterAttr = e.Attributes[FilterAttributeName];
                    if ((filterAttr != null) && (string.IsNullOrEmpty(filterAttr.Value) == false))
                    {
                        filter = filterAttr.Value;
                    }

                    // Every Enabled element needs a LogMeasID attribute. Without one, reading its
                    // Value throws.
                    string key = string.Join(":", new string[] { e.Attributes[LogMeasAttributeName].Value,
                        meterName, filter });
                    LDStorageEntry ldStor = null;
                    // Keys with no matching entry are skipped, so template measurements absent
                    // from this selection are ignored.
                    dict.TryGetValue(key, out ldStor);

                    if (ldStor != null)
                    {
                        ldStor.IsEnabled = true;
                        // Display order follows element order and counts only the elements that
                        // matched.
                        ldStor.DisplayOrder = colCount++;
                    }
                }

                // The forced refresh rebuilds the columns from the entries just enabled.
                RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

                return true;
            }

            return false;
        }

        /// <summary>
        /// The report data is the table as currently displayed. TablePath is a .xaml file name made
        /// from the header text.
        /// </summary>
        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            LoggedDataTablePanelReportSection brs = new LoggedDataTablePanelReportSection()
            {
                Data = ExtractData(panelInfo),
                Title = panelInfo.HeaderText,
                TablePath = BasePanelCreator.MakeExternalFileName(panelInfo.HeaderText, "xaml"),
            };

            return brs;
        }

        /// <summary>
        /// Exports the displayed rows under the panel's current header.
        /// </summary>
        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            DataMatrix dm = ExtractData(panelInfo);
            string header = ((TablePanel)panelInfo.WorkingPanel).HeaderText;

            return new ExportEntry(header, string.Empty, dm);
        }

        /// <summary>
        /// Builds the report data afresh from the DAL rather than from a panel. It uses one sample
        /// per point and the selection's full time range.
        /// </summary>
        public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
        {
            int displaySampleFactor = 1;

            LoggedDataTablePanelReportSection ldtprs = (LoggedDataTablePanelReportSection)brs;

            string measText;
            List<LDStorageEntry> ldList = new List<LDStorageEntry>();
            List<BasePanelEntry> lstMeasurents = LoadLogMeasurents(dal, sel);
            Dictionary<string, LDStorageEntry> dict = new Dictionary<string, LDStorageEntry>();
            foreach (LDStorageEntry ldStor in lstMeasurents)
            {
                // Entries come straight from the subclass and start disabled. Only the report's
                // selected measurements are passed on.
                ldStor.IsEnabled = false;
                // Dictionary.Add throws if two entries return the same key name.
                dict.Add(ldStor.GetKeyName(), ldStor);
            }

            double valueScaleFactor = LogDataPointScaleFactor;

            foreach (LoggedDataTablePanelReportSection.ReportEntry rEntry in ldtprs.SelectedMeasurements)
            {
                // The lookup key is "meter:filter:ID", with a meter of -1 and the default filter
                // left empty; for example, no meter and no filter gives "::" followed by the ID.
                // It must match GetKeyName's format exactly.
                measText = string.Format("{0}:{1}:{2}",
                    rEntry.Meter == -1 ? string.Empty : rEntry.Meter.ToString(),
                    rEntry.Filter == default(FilterIDs) ? string.Empty : rEntry.Filter.ToString(),
                    rEntry.ID.ToString());
                LDStorageEntry ldStor = null;
                dict.TryGetValue(measText, out ldStor);
                if (ldStor != null)
                {
                    ldList.Add(ldStor);
                }
            }

            DateTime startTime = dal.FindStartTime(sel.IsSession, sel.ID);
            DateTime stopTime = dal.FindStopTime(sel.IsSession, sel.ID);

            List<int> indexList = new List<int>();
            Dictionary<MeasurementIDs, IDataCombiner> dataCombinerList = GetDataCombinerList(displaySampleFactor, dal, sel, ldList);
            DataMatrix tableData = LogDataHelper.LoadTableData(this, dal, sel, valueScaleFactor, ldList, indexList, dataCombinerList, 
                startTime, stopTime, false);

            ldtprs.Data = tableData;
            // The title is the fixed untranslated text. The .xaml table path is derived from it.
            ldtprs.Title = _text;
            ldtprs.TablePath = BasePanelCreator.MakeExternalFileName(ldtprs.Title, "xaml");
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Returns the enabled entries sorted by their own ordering. Unlike RefreshPanel, it does
        /// not give a display order to entries that still carry -1.
        /// </summary>
        private static List<LDStorageEntry> FetchSortedEnabledData(PanelInformation panelInfo)
        {
            PanelStorageCollection pStor = panelInfo.Storage;
            List<BasePanelEntry> panelLoggedDataList = BasePanelEntry.LoadAllFromType(pStor.PanelEntries, typeof(LDStorageEntry));
            List<LDStorageEntry> enabledDataList = new List<LDStorageEntry>();

            foreach (LDStorageEntry ldStor in panelLoggedDataList)
            {
                if (ldStor.IsEnabled == true)
                {       // this is an enabled column, store it
                    enabledDataList.Add(ldStor);
                }
            }
            // now sort the list of columns based on the display order
            enabledDataList.Sort();

            return enabledDataList;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Wraps LocateMeasurements, so its result depends on GetMeasurements being overridden.
        /// </summary>
        private List<BasePanelEntry> LoadStorage(BaseModuleDAL dal, Selection sel)
        {
            // Setup the control panels list values.
            List<BasePanelEntry> lstEntries = new List<BasePanelEntry>();
            lstEntries.AddRange(LocateMeasurements(dal, sel));

            return lstEntries;
        }

        /// <summary>
        /// Creates one disabled LDStorageEntry per measurement, each with DisplayOrder -1, so that
        /// RefreshPanel assigns its position once it is enabled.
        /// </summary>
        private List<BasePanelEntry> LocateMeasurements(BaseModuleDAL dal, Selection sel)
        {
            Guid id = sel.ID;
            List<BasePanelEntry> entryList = new List<BasePanelEntry>();
            List<MeasurementInfo> meas = GetMeasurements(dal, sel.IsSession, sel.ID);
            foreach (MeasurementInfo measInfo in meas)
            {
                string meterName = GetMeterName(measInfo.Meter);
                string filterName = dal.GetExtendedFilterName(measInfo.Filter);
                CheckedPanelEntry entry = new LDStorageEntry(measInfo.Meter, meterName, measInfo.Filter, filterName)
                                              {
                                                  IsEnabled = false,
                                                  MeasID = measInfo.ID,
                                                  Name = MIREVEXLocalizer.TranslateString(dal.GetMeasurementText(sel.IsSession, sel.ID, measInfo.ID, measInfo.Filter)),
                                                  Units = string.Empty,
                                                  DisplayOrder = -1,
                                              };
                entryList.Add(entry);
            }

            return (entryList);
        }

        /// <summary>
        /// Copies the table into a DataMatrix for reports, export and the clipboard. The first
        /// column is 150 wide, left aligned, in general format. Every other column is 50 wide,
        /// right aligned, with one decimal.
        /// </summary>
        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            DataMatrix dm = new DataMatrix();

            TablePanel panel = (TablePanel)panelInfo.WorkingPanel;
            TableColumnDefinition[] colDef = panel.GetColumns();
            for (int i = 0; i < colDef.Length; ++i)
            {
                TableColumnDefinition tcd = colDef[i];
                int cWidth = (i == 0) ? 150 : 50;
                string format = (i == 0) ? "{0:G}" : "{0:0.0}";
                MatrixColumn.ColumnAlignment align = (i == 0) ? MatrixColumn.ColumnAlignment.Left : MatrixColumn.ColumnAlignment.Right;

                MatrixColumn mc = new MatrixColumn()
                {
                    Name = tcd.HeaderName,
                    DisplayWidth = cWidth,
                    StringFormat = format,
                    Alignment = align
                };
                dm.Columns.Add(mc);
            }

            // Rows are read as displayed, so any sort the user applied is kept. Each row must be a
            // List<object>, or the foreach cast throws.
            IEnumerable rData = panel.GetItemsAsDisplayed();
            foreach (List<object> rowList in rData)
            {
                dm.Rows.Add(rowList);
            }

            return dm;
        }

        /// <summary>
        /// Builds the binding for the column at this position. For example, index 2 with 3 digits
        /// gives path "[2]" and format "{0:n3}". Zero or negative digits give a plain "{0}".
        /// </summary>
        private static Binding AddColumnBinding(int index, string legendText, int significantDigits)
        {
            Binding bind;
            if (index == 0)
            {
                bind = new Binding(String.Format("[0]"));
                bind.Converter = new FormatterConverter();
                bind.ConverterParameter = "{0}";
            }

            string format = "{0}";
            if (significantDigits > 0)
            {
                format = "{0:n" + significantDigits + "}";
            }

            bind = new Binding(String.Format("[{0}]", index));
            bind.Converter = new FormatterConverter();
            bind.ConverterParameter = format;

            return bind;
        }

        /// <summary>
        /// Maps each distinct MeasID to one combiner. The first entry in the list with that MeasID
        /// decides which combiner is created.
        /// </summary>
        private Dictionary<MeasurementIDs, IDataCombiner> GetDataCombinerList(int samplesPerPoint, BaseModuleDAL dal, Selection sel,
            List<LDStorageEntry> ldList)
        {
            Dictionary<MeasurementIDs, IDataCombiner> dataCombinerList = new Dictionary<MeasurementIDs, IDataCombiner>();
            foreach (LDStorageEntry ldStor in ldList)
            {
                if (!dataCombinerList.ContainsKey(ldStor.MeasID))
                {
                    IDataCombiner combiner = GetDataCombiner(samplesPerPoint, dal, sel, ldStor);
                    dataCombinerList.Add(ldStor.MeasID, combiner);
                }
            }

            return dataCombinerList;
        }

        private void workingPanel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            // The matrix is built before the switch, even for buttons that do not use it.
            DataMatrix dm = ExtractData(panelInfo);

            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    ExportData(dm, MIREVEXLocalizer.TranslateString(_text));
                    break;

                case ToolbarButton.CopyChartImage:
                    // Puts the matrix's text form, not an image, on the clipboard.
                    Clipboard.SetText(dm.ToString());
                    break;

                default:
                    break;
            }
        }

        private bool TablePanel_OnCustomSort(TablePanel panel, int columnIndex, bool isAscending)
        {
            // The panel sorts with this sorter from now on, using the clicked column index and
            // direction.
            DataMatrixRowColumnSorter comparer = new DataMatrixRowColumnSorter(columnIndex, isAscending);
            panel.SetCustomSorter(comparer);

            return true;
        }

        #endregion
    }
}
