using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.Windows.Controls;
using System.Windows;
using MIREVEX.BaseDAL;
using System.Windows.Media;
using System.Xml;
using MIREVEX.ExportManager;
using MIREVEX.BaseDAL.DataCombiners;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.ReportDefinition;
using MIREVEX.Localizer;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.Config.Properties;
using MIREVEX.CommonClasses.Converters;
using MIREVEX.CommonClasses;
using System.IO;
using System.Windows.Media.Imaging;
using QuickHelpManager;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// The log data chart extension of panel creator
    /// </summary>
    /// <remarks>
    /// for creating log data chart and integraed with module project
    /// </remarks>    
    public abstract class LogDataChartPanelCreator : BasePanelCreator, ILogDataPresenter
    {
        #region Constants

        /// <summary>
        /// the template element name for enabled log data
        /// </summary>
        private const string EnabledElementName = "Enabled";

        /// <summary>
        /// the template attribute name for the measurement id
        /// </summary>
        private const string LogMeasAttributeName = "LogMeasID";

        /// <summary>
        /// the template attribute name for a meter
        /// </summary>
        private const string MeterAttributeName = "MeterName";

        /// <summary>
        /// the filter attribute name
        /// </summary>
        private const string FilterAttributeName = "Filter";

        /// <summary>
        /// the template attribute name for a line color
        /// </summary>
        private const string LineColorAttributeName = "LineColor";

        /// <summary>
        /// the template attribute name for a line thickness
        /// </summary>
        private const string LineThicknessAttributeName = "LineThickness";

        /// <summary>
        /// the template attribute name for gridlines
        /// </summary>
        private const string ShowGridLinesAttributeName = "ShowGridLines";

        /// <summary>
        /// the template element name for the horizontal axis properties
        /// </summary>
        private const string HorizontalAxisElementName = "HorizontalAxis";

        /// <summary>
        /// the template element name for the vertical axis properties
        /// </summary>
        private const string VerticalAxisElementName = "VerticalAxis";

        /// <summary>
        /// the template element name for the horizontal axis title properties
        /// </summary>
        private const string HorizontalAxisTitleElementName = "HorizontalAxisTitle";

        /// <summary>
        /// the template element name for the vertical axis title properties
        /// </summary>
        private const string VerticalAxisTitleElementName = "VerticalAxisTitle";

        /// <summary>
        /// the template element name for a label to be added to the chart
        /// </summary>
        private const string LabelElementName = "Label";

        /// <summary>
        /// the template element name for any selected areas
        /// </summary>
        private const string SelectionsElementName = "Selections";

        /// <summary>
        /// the template element name for a sub viewport property
        /// </summary>
        private const string ViewPortElementName = "ViewPort";

        /// <summary>
        /// the template attribute name for a viewport name
        /// </summary>
        private const string ViewPortNameName = "ViewPortName";

        /// <summary>
        /// the template attribute name for a viewport x minimum value
        /// </summary>
        private const string ViewPortXMinAttributeName = "XMin";

        /// <summary>
        /// the template attribute name for a viewport y minimum value
        /// </summary>
        private const string ViewPortYMinAttributeName = "YMin";

        /// <summary>
        /// the template attribute name for a viewport width
        /// </summary>
        private const string ViewPortWidthAttributeName = "XMax";

        /// <summary>
        /// the template attribute name for a viewport height
        /// </summary>
        private const string ViewPortHeightAttributeName = "YMax";

        /// <summary>
        /// the template attribute name for a background color
        /// </summary>
        private const string BackgroundColorAttributeName = "BackgroundColor";

        /// <summary>
        /// the text associated with the button of this panel
        /// </summary>
        private const string _text = "Logged Data Chart";

        /// <summary>
        /// the icon associated with the button of this panel
        /// </summary>
        private const string _icon = "LoggedDataChart.png";

        /// <summary>
        /// the description of the panel
        /// </summary>
        private const string _description = "Adds a log data chart panel to the current layout.";

        #endregion

        #region Member Variables

        /// <summary>
        /// the menu item click event handler delegate
        /// </summary>
        private RoutedEventHandler _menuitemClick;

        #endregion

        /// <summary>
        /// provides access to a scale factor for converting datapoint values when samples are averaged
        /// </summary>
        protected abstract double LogDataPointScaleFactor
        {
            get;
        }

        /// <summary>
        /// provides access to a function which converts a value into an appropriate value for logged data
        /// </summary>
        protected abstract LogDataHelper.ConvertLogValueDelegate LogDataConverter 
        {
            get;
        }

        /// <summary>
        /// accessor for the individual buttons
        /// </summary>
        protected abstract ToolbarButton[] PanelButtons
        {
            get;
        }

        /// <summary>
        /// converts the log measurement ID into the text to be displayed in the legend
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="isSession">determines if the ID is a session or a study id</param>
        /// <param name="id">the id of the study or session</param>
        /// <param name="measID">the measurement id to be converted</param>
        /// <param name="filterID">the filter id to be applied to the measurement id in the conversion string (this will be the calcuation id normally)</param>
        /// <returns>the string version of the measurement id for with the filter id</returns>
        public abstract string GetLogMeasurementText(BaseModuleDAL dal,
                                                     bool isSession,
                                                     Guid id,
                                                     MeasurementIDs measID,
                                                     FilterIDs filterID);

        /// <summary>
        /// loads the enabled and disabled log measurements
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sel">the current selection</param>
        /// <returns>a list of enabled and disable log measurements</returns>
        public abstract List<BasePanelEntry> LoadLogMeasurements(BaseModuleDAL dal, 
                                                                 Selection sel);

        /// <summary>
        /// loads the unique list of measurement ids that are part of this record
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sel">the current selection</param>
        /// <returns>a set of all measurement ids in this record</returns>
        public abstract HashSet<int> LoadLogMeasurementIdList(BaseModuleDAL dal,
                                                              Selection sel);

        /// <summary>
        /// loads the logged data for a particular measurement
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sel">the current selection</param>
        /// <param name="ldStor">the log data information to be loaded</param>
        /// <returns>the streams of log data</returns>
        public abstract List<LoggedDataStorage> LoadLoggedData(BaseModuleDAL dal,
                                                               Selection sel,
                                                               LDStorageEntry ldStor);

        /// <summary>
        /// converts the streamed value into an appropriate text
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sessionID">the id of the session being operated on</param>
        /// <param name="measID">the id of the measurement being retrieved</param>
        /// <param name="val">the current value to convert</param>
        /// <returns>the post processed value</returns>
        public abstract object PostProcessLogValue(BaseModuleDAL dal,
                                                   Guid sessionID,
                                                   MeasurementIDs measID,
                                                   double val);

        /// <summary>
        /// loads a device parameter based on the session associated with a particular record
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sessionID">the session id from where the parameter is to be retrieved</param>
        /// <param name="meterID">the meter id of the unit the parameter is to be retrieved from</param>
        /// <param name="parameter">the parameter id to retrieve</param>
        /// <returns>the value of the parameter</returns>
        protected abstract object GetParameterValue(BaseModuleDAL dal,
                                                    Guid sessionID,
                                                    int meterID,
                                                    ParameterIDs parameter);

        /// <summary>
        /// constructor
        /// </summary>
        public LogDataChartPanelCreator()
        {
            _menuitemClick = new RoutedEventHandler(menuitemClick);
        }

        /// <summary>
        /// allows derived classes to indicate if a measurement can be selected to contribute towards a calculation
        /// </summary>
        /// <param name="measurementID">the measurement to check</param>
        /// <returns>false</returns>
        protected virtual bool IsMeasurementSelectable(MeasurementIDs measurementID)
        {
            return false;
        }

        /// <summary>
        /// allows derived classes to indicate if a measurement can be editted
        /// </summary>
        /// <param name="measurementID">the measurement to check</param>
        /// <returns>false</returns>
        protected virtual bool IsMeasurementEditable(MeasurementIDs measurementID)
        {
            return false;
        }

        /// <summary>
        /// given a set of centers and ranges, calculate a set of points that represent what is selected
        /// </summary>
        /// <param name="panel">the panel which represents log data streams</param>
        /// <param name="centers">all the centers that have been selected by the user</param>
        /// <param name="ranges">all the ranges selected by the user</param>
        /// <param name="gs">the graph that contains all the series of interest</param>
        /// <param name="extraMenuItemIDs">stores the additional menu items a user has chosen</param>
        /// <returns>a calcuation summary representing original values and newly calculated values, any exceptions will be
        /// stored as a warning message</returns>
        protected virtual CalculationSummaryStorage FindSelectedPoints(TimeChartPanel panel,
                                                                       HashSet<IndexedPoint> centers,
                                                                       List<SelectionRange> ranges,
                                                                       GraphStorage gs,
                                                                       List<int> extraMenuItemIDs)
        {
            return new CalculationSummaryStorage();
        }

        /// <summary>
        /// allows a setup inside of derived classes for integration
        /// </summary>
        /// <param name="dal">the data access layer to use</param>
        /// <param name="sel">the session to set things up for</param>
        /// <param name="selectedSeries">storage for the data being operated on</param>
        /// <param name="meterNum">the current meter</param>
        protected virtual void SetupIntegrationData(BaseModuleDAL dal,
                                                    Selection sel,
                                                    SelectedSeries selectedSeries,
                                                    int meterNum)
        {
        }

        /// <summary>
        /// provides the calculation summary report data to the user
        /// </summary>
        /// <param name="dal">the data access layer to use</param>
        /// <param name="sel">the session calculations are being performed on</param>
        /// <param name="meterNum">the current meter</param>
        /// <param name="graph">the current data being operated on</param>
        /// <returns>the data required for the calculation summary</returns>
        protected virtual LogDataReportStorage CalculateSummaryData(BaseModuleDAL dal,
                                                                    Selection sel,
                                                                    int meterNum,
                                                                    GraphStorage graph)
        {
            return null;
        }

        /// <summary>
        /// indicates if sampling is supported
        /// </summary>
        protected virtual bool SupportsSampling
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// provides any extra menu items to the calculation window for derived classes
        /// </summary>
        protected virtual List<CalculationWindowMenuItem> ExtraCalculationWindowMenuItems
        {
            get
            {
                return new List<CalculationWindowMenuItem>();
            }
        }

        /// <summary>
        /// determines if one axis is to be used to display log measurement units on a panel
        /// </summary>
        protected virtual bool UseOneAxis
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// gets a data combiner object for a particular measurement which is read using the appropriate statistical Sampled count
        /// </summary>
        /// <param name="samplesPerPoint">the number of samples to aggregate into one plot measurement</param>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sel">the current selection</param>
        /// <returns>the data combiner object for this measurement type</returns>
        protected virtual IDataCombiner GetDataCombiner(int samplesPerPoint, 
                                                        BaseModuleDAL dal, 
                                                        Selection sel,
                                                        LDStorageEntry ldStor)
        {
            return new AveragingDataCombiner(samplesPerPoint);
        }

        /// <summary>
        /// converts the weighting id into a string
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="weightingID">the ID of the weighting to convert</param>
        /// <returns>null to indicate we do not care about weighting</returns>
        protected virtual string GetWeightingName(BaseModuleDAL dal,
                                                  int weightingID)
        {
            return null;
        }

        /// <summary>
        /// converts the response id into a string
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="responseID">the id of the response to convert</param>
        /// <returns>null to indicate we do not care about response</returns>
        protected virtual string GetResponseName(BaseModuleDAL dal,
                                                 int responseID)
        {
            return null;
        }

        /// <summary>
        /// allows a derived class to process additional toolbar buttons
        /// </summary>
        /// <param name="panel">the panel containing the button</param>
        /// <param name="eventArgs">the button event indicating what occured</param>
        protected virtual void ChildProcessToolbarButton(IToolbarSupported panel,
                                                         ToolbarButtonPressedEventArgs eventArgs)
        {
        }

        /// <summary>
        /// gives a derived class the ability to enable/disable buttons depending on the calculation data
        /// </summary>
        /// <param name="panel">the panel containing the toolbar</param>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="enabledMeasurements">all of the storage entries that are enabled</param>
        protected virtual void ChildManageToolbarState(TimeChartPanel panel,
                                                       BaseModuleDAL dal,
                                                       List<LDStorageEntry> enabledMeasurements)
        {
        }

        /// <summary>
        /// allows derived classes to setup anything they need to perform an integration
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sel">the current session</param>
        /// <param name="meterNum">the current meter for the session</param>
        /// <param name="acc">the accumulator node</param>
        /// <param name="points">the current selected points</param>
        protected virtual string SetupIntegration(BaseModuleDAL dal,
                                                  Selection sel,
                                                  int meterNum,
                                                  Accumulator acc,
                                                  double[] points)
        {
            return string.Empty;
        }

        /// <summary>
        /// gives a derived class the ability to update the measurement units
        /// </summary>
        /// <param name="measID">the measurement id we are updating hte units of</param>
        /// <param name="units">the current units of the measurement</param>
        /// <returns>the new units of the measurement id</returns>
        protected virtual string UpdateMeasurementUnits(MeasurementIDs measID,
                                                        string units)
        {
            return units;
        }

        /// <summary>
        /// specifies the icon module name name
        /// </summary>
        protected override string IconModuleName
        {
            get
            {
                return typeof(LogDataChartPanelCreator).Namespace;
            }
        }

        /// <summary>
        /// specifies the icon name
        /// </summary>
        protected override string IconName
        {
            get
            {
                return _icon;
            }
        }

        /// <summary>
        /// retrieves the "friendly" text name for the object.  The string returned is what the
        /// user of the system will see as the name for this module or panel.
        /// </summary>
        public override string GetText(BaseModuleDAL dal, Selection sel)
        {
            return _text;
        }

        /// <summary>
        /// retrieves the panel's description
        /// </summary>
        public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
        {
            return _description;
        }

        /// <summary>
        /// indicates if the panel can be added to the current canvas given the selected data
        /// </summary>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sel">the selected data</param>
        /// <returns>true if logged data exists</returns>
        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            return dal.GetLoggedDataCount() > 0;
        }

        /// <summary>
        /// adds the panel to the canvas (layout window in this case)
        /// </summary>
        /// <param name="panelInfo">the panel information storage area</param>
        public override void AddPanel(PanelInformation panelInfo)
        {
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;

            PanelStorageCollection panelStorage = new PanelStorageCollection(panelInfo);
            panelInfo.Storage = panelStorage;
            bool isReadonly = dal.IsReadonly;
            TimeChartPanel timePanel = new TimeChartPanel(isReadonly, ExtraCalculationWindowMenuItems);
            timePanel.CalculationRegionFillColor = DeviceFamilyIDToLightBrushConverter.ConvertFamilyNameToLightBrush(dal.FamilyType.ToString());
            timePanel.MainVerticalAxis = null;
            timePanel.UseOnlyMainPlotter = UseOneAxis;
            timePanel.OnFindSelectedPoints += new TimeChartPanel.FindSelectedPointsDelegate(FindSelectedPoints);
            timePanel.OnResetLogDataChanges += new TimeChartPanel.ResetLogDataChangesDelegate(panel_OnResetLogDataChanges);
            timePanel.OnCommitLogDataSeries += new TimeChartPanel.CommitLogDataSeriesDelegate(panel_OnCommitLogDataSeries);
            timePanel.ReportOnDataSeriesChanges += new TimeChartPanel.ReportOnDataSeriesChangesDelegate(panel_ReportOnDataSeriesChangesDelegate);
            timePanel.OnExtraMenuItemPressed += new TimeChartPanel.ProcessExtraContextMenuItemDelegate(panel_OnExtraMenuItemPressed);
            timePanel.OnVerticalAxisTitleChanged += new TimeChartPanel.VerticalAxisTitleChanged(panel_OnVerticalAxisTitleChanged);

            timePanel.Tag = panelInfo;
            ToolbarButtonManager.AddButtonList(timePanel, PanelButtons);
            SetEnabledCursor(timePanel, ToolbarButton.NormalCursor);
            timePanel.OnToolbarButtonPressed += new OnToolbarButtonPressedDelegate(panel_OnToolbarButtonPressed);
            AddHorizontalAxis(timePanel);
            timePanel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            timePanel.FamilyType = dal.FamilyType;
            //create the list of measurements which exist inside the panel
            List<BasePanelEntry> ldList = LoadLogMeasurements(dal, sel);

            //append a sample rate if supported
            if(SupportsSampling)
            {
                HashSet<int> allMeasIdList = LoadLogMeasurementIdList(dal, sel);
                ldList.Add(LogDataHelper.MakeSampleRatePanelEntry(dal, sel, allMeasIdList));
            }
            panelStorage.SetStorage(ldList, panelInfo.Title);
            panelInfo.WorkingPanel = timePanel;
        }

        /// <summary>
        /// allows derived classes to perform pre-removal panel cleanup operations
        /// </summary>
        /// <param name="panelInfo">the panel information storage area</param>
        public override void CleanupPanel(PanelInformation panelInfo)
        {
            TimeChartPanel panel = (TimeChartPanel)panelInfo.WorkingPanel;
            panel.ClearSeries();
            BaseCleanup(panelInfo);
        }

        /// <summary>
        /// This method gives the derived module creator opportunity to update their panel
        /// storage area and refresh the UI to the user.
        /// </summary>
        /// <param name="panelInfo">the panel information storage area</param>
        /// <param name="refreshMode">specifies the refresh mode that is to take place</param>
        /// <returns>false to indicate to host layout window no changes have been made</returns>
        public override bool RefreshPanel(PanelInformation panelInfo,
                                          RefreshPanelMode refreshMode)
        {
            double scale = LogDataPointScaleFactor;
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            TimeChartPanel timePanel = (TimeChartPanel)panelInfo.WorkingPanel;
            PanelStorageCollection panelStor = panelInfo.Storage;

            double startTime = dal.FindSessionStartTime(sel.IsSession, sel.ID).Ticks / 1e10;
            Guid sessionID = sel.ID;
            if(!sel.IsSession)
            {
                sessionID = dal.LoadSessionIDFromStudyID(sessionID);
            }

            List<BasePanelEntry> ldList = BasePanelEntry.LoadAllFromType(panelStor.PanelEntries, typeof(LDStorageEntry));
            List<LDStorageEntry> enabledLdList = LoadEnabledMeasurements(ldList);

            List<BasePanelEntry> sampleResult = BasePanelEntry.LoadAllFromType(panelStor.PanelEntries, typeof(SampleCountPanelEntry));
            int samplesPerPoint = 1;
            DateTime startFilterDateTime, stopFilterDateTime;
            if(sampleResult.Count > 0)
            {
                //remove old entry point as it will no longer be correct
                SampleCountPanelEntry entryPoint = (SampleCountPanelEntry)sampleResult[0];
                LogDataHelper.UpdateSampleCountEntry(this, dal, sel, startTime, scale, enabledLdList, entryPoint);
                samplesPerPoint = entryPoint.SamplesPerPoint;
                startFilterDateTime = entryPoint.StartTime;
                stopFilterDateTime = entryPoint.StopTime;
                if(entryPoint.Changed)
                {
                    refreshMode = RefreshPanelMode.ForceRefresh;
                }
                entryPoint.Changed = false;
            }
            else
            {
                //load the times from the database
                startFilterDateTime = dal.FindStartTime(sel.IsSession, sel.ID);
                stopFilterDateTime = dal.FindStopTime(sel.IsSession, sel.ID);
            }

            //check for a refresh which forces a change
            if(refreshMode != RefreshPanelMode.ForceTopLevelRefresh)
            {
                //make sure we setup the Xaxis again.  We may have an axis as a result of a 
                //date comparison to this one
                AddHorizontalAxis(timePanel);

                //setup all items to not be enabled
                foreach(LDStorageEntry ldStor in ldList)
                {
                    ldStor.WasEnabled = false;
                    timePanel.RemoveSeries(ldStor.Name);
                }

                //remove the vertical axis
                foreach(LDStorageEntry ldStor in ldList)
                {
                    timePanel.RemoveVerticalAxis(ldStor.Axis);
                    ldStor.Axis = null;
                    ldStor.AxisTitle = null;
                }

                //remove the series
                timePanel.ClearSeries();

                //reset the units
                foreach(LDStorageEntry ldStor in ldList)
                {
                    ldStor.Units = UpdateMeasurementUnits(ldStor.MeasID, ldStor.Units);
                }
            }

            //update the state of the toolbars
            ChildManageToolbarState(timePanel, dal, enabledLdList);

            //remove any buttons from the button state, we want to start fresh
            ToolbarButtonManager.ClearButtonEntries(timePanel);

            //setup all the enabled eLogData
            for(int index = 0; index < enabledLdList.Count; index++)
            {
                LDStorageEntry ldStor = enabledLdList[index];

                if(ldStor.LineColor == ALLELINColors.Empty)
                {
                    ldStor.LineColor = ALLELINColors.ColorAtIndex(index);
                }
            }

            timePanel.AllowCalculationProcessing = samplesPerPoint == 1;

            if(enabledLdList.Count == 0)
            {
                timePanel.ClearSeries();

                //remove the vertical axis
                foreach(LDStorageEntry ldStor in ldList)
                {
                    ldStor.WasEnabled = false;
                    timePanel.RemoveVerticalAxis(ldStor.Axis);
                    ldStor.Axis = null;
                    ldStor.AxisTitle = null;
                }

                timePanel.HideLoadingMessage(true);

                //make sure we update the header text
                timePanel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelStor.Title, string.Empty);
                return false;
            }

            Dictionary<string, AxisStorage> axisList = LoadAxesInformation(timePanel, ldList);

            //add the buttons back
            foreach(AxisStorage axisStor in axisList.Values)
            {
                AddAxisInfoToButton(timePanel, axisStor.Title, axisStor.Axis, axisStor.AxisTitle);
            }

            //check for a change in the enabled state
            foreach(LDStorageEntry ldStor in ldList)
            {
                if(!ldStor.IsEnabled && ldStor.WasEnabled)
                {
                    //enabled/disabled state has changed
                    timePanel.RemoveSeries(ldStor.Name);
                    AxisStorage axisStor = null;
                    axisList.TryGetValue(ldStor.Units, out axisStor);
                    if(axisStor != null)
                    {
                        axisStor.ReferenceCount--;
                        if(axisStor.ReferenceCount == 0)
                        {
                            timePanel.RemoveVerticalAxis(ldStor.Axis);
                            axisList.Remove(ldStor.Units);
                            foreach(ToolbarButton button in PanelButtons)
                            {
                                ToolbarButtonManager.RemoveButtonEntry(timePanel, button, ldStor.Units);
                            }
                        }
                    }
                    ldStor.WasEnabled = false;
                    ldStor.Axis = null;
                    ldStor.AxisTitle = null;
                }
            }

            int actualMeasCount = 0;
            // process all the enabled measurements...
            for(int index = 0; index < enabledLdList.Count; index++)
            {
                LDStorageEntry ldStor = enabledLdList[index];

                //get all required info from the measurement list
                string measName = ldStor.Name;
                string units = ldStor.Units;
                AxisStorage axisStor = null;

                axisList.TryGetValue(units, out axisStor);


                //have to add these measurements
                if(!ldStor.WasEnabled)
                {
                    IDataCombiner combiner = GetDataCombiner(samplesPerPoint, dal, sel, ldStor);

                    ldStor.WasEnabled = ldStor.IsEnabled;
                    double minVal = double.MaxValue, maxVal = double.MinValue;
                    List<SampledLogData> sampledVals = new List<SampledLogData>();
                    List<LoggedDataStorage> streams = LoadLoggedData(dal, sel, ldStor);

                    //convert function
                    LogDataHelper.ConvertLogValueDelegate convert = LogDataConverter;

                    //create the special series to indicate which measurements.. this only works if the measurement is supported in the single point time display
                    SelectedSeries selectedSeries = null;
                    int numberRecords = 0;
                    if(IsMeasurementSelectable(ldStor.MeasID))
                    {
                        selectedSeries = new SelectedSeries();
                        selectedSeries.Name = measName;
                        selectedSeries.Meter = ldStor.Meter;
                        selectedSeries.PanelInfo = panelInfo;
                        selectedSeries.LineColor = ldStor.LineColor;
                        selectedSeries.IsEditable = IsMeasurementEditable(ldStor.MeasID);
                        SetupIntegrationData(dal, sel, selectedSeries, ldStor.Meter);
                    }

                    bool firstTime = true;
                    double startLocalTime = startTime;
                    for(int streamIndex = 0; streamIndex < streams.Count; streamIndex++)
                    {
                        LoggedDataStorage streamData = streams[streamIndex];
                        if(streamData != null)
                        {
                            //store values in the selected series if they exist
                            if(selectedSeries != null)
                            {
                                selectedSeries.StreamList.Add(streamData.Stream);
                                selectedSeries.PointStart.Add(numberRecords);
                                numberRecords += streamData.Stream.RecordCount;
                            }

                            //plot the data
                            firstTime = false;
                            bool firstSectionTime = true;
                            bool addStartTime = streamIndex != 0;
                            LogDataHelper.AppendDataFromStream(this, dal, sessionID, ldStor.MeasID, streamData.Stream,
                                                               startTime, startLocalTime, sampledVals, ref minVal, 
                                                               ref maxVal, firstSectionTime, addStartTime, scale, 
                                                               convert, combiner, startFilterDateTime, stopFilterDateTime);
                            startLocalTime = (sampledVals.Count > 0) ? sampledVals[sampledVals.Count - 1].TimeStamp : startTime;
                        }
                    }

                    if(firstTime)
                    {
                        continue;
                    }

                    //setup min and max values
                    ldStor.MaxValue = maxVal;
                    ldStor.MinValue = minVal;

                    //setup the axis that this measurement belongs to
                    if(axisStor == null)
                    {
                        axisStor = CreateAxisStorage(timePanel, ldStor.LineColor, units);
                        axisList.Add(units, axisStor);
                    }

                    //increment count for measurement sharing this axis
                    axisStor.ReferenceCount++;
                    ldStor.Axis = axisStor.Axis;
                    ldStor.AxisTitle = axisStor.AxisTitle;

                    //add the series
                    timePanel.AddSeries(ldStor.Name, MIREVEXLocalizer.TranslateString(ldStor.Name),
                                        units,
                                        axisStor.Axis, ldStor.LineColor, ldStor.LineThickness,
                                        selectedSeries, sampledVals);
                }

                if(axisStor != null)
                {
                    //need to set max and min values to display axis properly
                    axisStor.MaxValue = Math.Max(axisStor.MaxValue, ldStor.MaxValue);
                    axisStor.MinValue = Math.Min(axisStor.MinValue, ldStor.MinValue);
                }
                actualMeasCount++;
            }

            //adjustment only occurs when we select two or more measurements which have different units
            if(axisList.Count > 1)
            {
                //get min and max for the specified axis, this is the range of numbers supported by the vertical axis
                foreach(KeyValuePair<string, AxisStorage> axisPair in axisList)
                {
                    AxisStorage axisStorage = axisPair.Value;
                    double min = axisStorage.MinValue, max = axisStorage.MaxValue;

                    double m = 1, b = 0;
                    double range = max - min;
                    if(range != 0)
                    {
                        //y = mx + b
                        //setup the mid way point
                        m = 1 / range;
                        b = -min / range;
                    }

                    Func<double, double> convertFrom = (double s) =>
                                                            {
                                                                return m * s + b;
                                                            };
                    Func<double, double> convertTo = (double t) =>
                                                            {
                                                                return (t - b) / m;
                                                            };
                    axisStorage.Axis.ConvertFromDouble = convertTo;
                    axisStorage.Axis.ConvertToDouble = convertFrom;
                }
                timePanel.UpdateGraphConversions();
            }

            string endText = string.Empty;
            if(timePanel.IsReadOnly)
            {
                endText += " - " + MIREVEXLocalizer.TranslateString("Read Only");
            }

            //make sure we update the header text
            timePanel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelStor.Title, endText);
            timePanel.FitToView();
            timePanel.ForceChartLoad();

            return false;
        }

        /// <summary>
        /// This method gives the panel a chance to save itself to the report definition template
        /// </summary>
        /// <param name="writer">the XML writer to use to save to the report definition template</param>
        /// <param name="panelInfo">the panel information storage area</param>
        /// <param name="isLocalTemplate">true for a local template, false for a global template</param>
        public override void ExtractTemplate(XmlWriter writer,
                                             PanelInformation panelInfo,
                                             bool isLocalTemplate)
        {
            PanelStorageCollection panelStor = panelInfo.Storage;
            if(panelStor == null || writer == null)
            {
                return;
            }

            //save off the node
            BaseExtractTemplate(writer, panelStor.Title);

            TimeChartPanel timePanel = (TimeChartPanel)panelInfo.WorkingPanel;
            List<BasePanelEntry> ldList = BasePanelEntry.LoadAllFromType(panelStor.PanelEntries, typeof(LDStorageEntry));

            //save off show gridline
            writer.WriteAttributeString(ShowGridLinesAttributeName, timePanel.GridLineVisibility.ToString());
            writer.WriteAttributeString(BackgroundColorAttributeName, timePanel.PlotterBackground.ToString());

            ExtractViewportTemplate(writer, timePanel.CurrentViewPort, "Main");

            //setup viewports
            foreach(DataRect viewport in timePanel.ViewportDataRectList)
            {
                ExtractViewportTemplate(writer, viewport, "Sub");
            }

            //save horizontal axis
            AxisPropertyStorage hAxisStor = new AxisPropertyStorage(timePanel.MainHorizontalAxis, HorizontalAxisElementName);
            hAxisStor.Serialize(writer);

            //save horizontal axis title
            AxisPropertyStorage hAxisTitleStor = new AxisPropertyStorage((FrameworkElement)timePanel.HorizontalAxisTitle.Content, HorizontalAxisTitleElementName);
            hAxisTitleStor.Serialize(writer);

            //save vertical axis
            Dictionary<string, AxisStorage> axisDict = LoadAxesInformation(timePanel, ldList);
            foreach(AxisStorage axisStor in axisDict.Values)
            {
                AxisPropertyStorage vAxisStor = new AxisPropertyStorage(axisStor.Axis, VerticalAxisElementName + ":" + axisStor.Title);
                vAxisStor.Serialize(writer);

                //save vertical axis title
                AxisPropertyStorage vAxisTitleStor = new AxisPropertyStorage((FrameworkElement)axisStor.AxisTitle.Content,
                                                                             VerticalAxisTitleElementName + ":" + axisStor.Title);
                vAxisTitleStor.Serialize(writer);
            }

            //save out all elements which are enabled
            foreach(LDStorageEntry ldStor in ldList)
            {
                if(ldStor.IsEnabled)
                {
                    writer.WriteStartElement(EnabledElementName);
                    writer.WriteAttributeString(LogMeasAttributeName, ldStor.MeasID.ToString());
                    writer.WriteAttributeString(MeterAttributeName, ldStor.Meter != QBaseModule.INVALID_METER_ID ? ldStor.Meter.ToString() : string.Empty);
                    writer.WriteAttributeString(FilterAttributeName, ldStor.Filter > FilterIDs.NotSpecified ? ldStor.Filter.ToString() : string.Empty);
                    writer.WriteAttributeString(LineColorAttributeName, ldStor.LineColor.ToString());
                    writer.WriteAttributeString(LineThicknessAttributeName, ldStor.LineThickness.ToString());
                    writer.WriteEndElement();
                }
            }

            if(isLocalTemplate)
            {
                //save off all labels
                foreach(MessageWindow message in timePanel.Labels)
                {
                    writer.WriteStartElement(LabelElementName);
                    message.Serialize(writer);
                    writer.WriteEndElement();
                }

                //save off the calculation window settings
                timePanel.WriteCalculationWindowSettings(writer);

                //save off any selections
                List<SelectionRange> ranges = timePanel.GetSelectionRanges();
                foreach(SelectionRange range in ranges)
                {
                    writer.WriteStartElement(SelectionsElementName);
                    range.Serialize(writer);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// allows a panel to take a template node and apply it to its UI
        /// </summary>
        /// <param name="node">the node structure to use to apply templates to the UI</param>
        /// <param name="panelInfo">the panel information storage area</param>
        /// <param name="isLocalTemplate">true for a local template, false for a global template</param>
        /// <returns>true if successful</returns>
        public override bool ApplyTemplate(XmlElement node,
                                           PanelInformation panelInfo,
                                           bool isLocalTemplate)
        {
            if(node == null || panelInfo == null)
            {
                return false;
            }

            PanelStorageCollection panelStor = panelInfo.Storage;
            BaseApplyTemplate(node, panelStor);

            TimeChartPanel timePanel = (TimeChartPanel)panelInfo.WorkingPanel;

            XmlAttribute gridlineAttrib = node.Attributes[ShowGridLinesAttributeName];
            if(gridlineAttrib != null)
            {
                if(!string.IsNullOrEmpty(gridlineAttrib.Value))
                {
                    bool value = true;
                    if(!bool.TryParse(gridlineAttrib.Value, out value))
                    {
                        value = true;
                    }
                    timePanel.GridLineVisibility = value;
                }
            }

            XmlAttribute backCol = node.Attributes[BackgroundColorAttributeName];
            if(backCol != null)
            {
                string str = backCol.Value;
                timePanel.PlotterBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString(str));
            }

            List<DataRect> viewportList = new List<DataRect>();
            DataRect currentViewPort = timePanel.CurrentViewPort;
            XmlNodeList viewportNodes = node.SelectNodes(ViewPortElementName);
            bool firstTime = true;
            foreach(XmlElement viewPortNode in viewportNodes)
            {
                DataRect viewport = LocateViewportTemplate(viewPortNode, timePanel, currentViewPort);
                if(firstTime)
                {
                    timePanel.CurrentViewPort = viewport;
                    firstTime = false;
                }
                else
                {
                    viewportList.Add(viewport);
                }
            }

            Dictionary<string, AxisStorage> axisList = new Dictionary<string, AxisStorage>();
            //apply axis properties
            Dictionary<string, AxisPropertyStorage> axisDict = AxisPropertyStorage.Deserialize(node);

            //apply horizontal axis properties
            AxisPropertyStorage axisStor = null;
            axisDict.TryGetValue(HorizontalAxisElementName, out axisStor);
            if(axisStor != null)
            {
                axisStor.PopulateObject(timePanel.MainHorizontalAxis);
            }

            //apply horizontal axis title properties
            axisDict.TryGetValue(HorizontalAxisTitleElementName, out axisStor);
            if(axisStor != null)
            {
                axisStor.PopulateObject((FrameworkElement)timePanel.HorizontalAxisTitle.Content);
            }

            //time to apply log data properties
            Dictionary<string, LDStorageEntry> ldDict = new Dictionary<string, LDStorageEntry>();
            List<BasePanelEntry> ldList = BasePanelEntry.LoadAllFromType(panelStor.PanelEntries, typeof(LDStorageEntry));
            foreach(LDStorageEntry ldStor in ldList)
            {
                ldStor.WasEnabled = false;
                FilterIDs filter = ldStor.Filter;
                string id = string.Join(":", new string[] { ldStor.MeasID.ToString(), ldStor.Meter != QBaseModule.INVALID_METER_ID ? ldStor.Meter.ToString() : string.Empty, filter > FilterIDs.NotSpecified ? filter.ToString() : string.Empty });
                ldDict.Add(id, ldStor);
            }

            int displayOrder = 0;
            XmlNodeList childNodes = node.SelectNodes(EnabledElementName);
            int count = 0;
            foreach(XmlElement childNode in childNodes)
            {
                //set defaults
                string meter = string.Empty;
                XmlAttribute attrib = childNode.Attributes[MeterAttributeName];
                if(attrib != null && !string.IsNullOrEmpty(attrib.Value))
                {
                    meter = attrib.Value;
                }
                string filter = string.Empty;
                attrib = childNode.Attributes[FilterAttributeName];
                if(attrib != null && !string.IsNullOrEmpty(attrib.Value))
                {
                    filter = attrib.Value;
                }
                string id = string.Join(":", new string[] { childNode.Attributes[LogMeasAttributeName].Value, meter, filter });
                LDStorageEntry ldStor = null;
                ldDict.TryGetValue(id, out ldStor);
                if(ldStor != null)
                {
                    ldStor.LineColor = ALLELINColors.Empty;
                    try
                    {
                        attrib = childNode.Attributes[LineColorAttributeName];
                        if(attrib != null)
                        {
                            string str = attrib.Value;
                            ldStor.LineColor = (Color)ColorConverter.ConvertFromString(str);
                        }

                        attrib = childNode.Attributes[LineThicknessAttributeName];
                        if(attrib != null)
                        {
                            double thickness = 2;
                            string str = attrib.Value;
                            if(!double.TryParse(str, out thickness))
                            {
                                thickness = 2;
                            }
                            ldStor.LineThickness = thickness;
                        }
                    }
                    catch
                    {
                    }

                    //find all axis properties that match the axis title for this measurement
                    string units = ldStor.Units;
                    string symVAxis = VerticalAxisElementName + ":" + units;
                    string symVAxisTitle = VerticalAxisTitleElementName + ":" + units;
                    AxisPropertyStorage vAxisStor = null;
                    AxisPropertyStorage vAxisTitleStor = null;
                    axisDict.TryGetValue(symVAxis, out vAxisStor);
                    axisDict.TryGetValue(symVAxisTitle, out vAxisTitleStor);

                    //setup storage to be used with ldstorage
                    AxisStorage vaxis = null;
                    axisList.TryGetValue(units, out vaxis);
                    if(vaxis == null)
                    {
                        vaxis = CreateAxisStorage(timePanel, ldStor.LineColor, units);
                        axisList.Add(units, vaxis);

                        //apply properties if they existed
                        if(vAxisStor != null)
                        {
                            vAxisStor.PopulateObject(vaxis.Axis);
                        }
                        if(vAxisTitleStor != null)
                        {
                            vAxisTitleStor.PopulateObject((FrameworkElement)vaxis.AxisTitle.Content);
                        }
                    }

                    //store in log data storage structure
                    vaxis.ReferenceCount++;
                    ldStor.Axis = vaxis.Axis;
                    ldStor.AxisTitle = vaxis.AxisTitle;
                    ldStor.IsEnabled = true;
                    ldStor.DisplayOrder = displayOrder++;
                    count++;
                }
            }

            List<SelectionRange> selRanges = new List<SelectionRange>();
            if(isLocalTemplate)
            {
                XmlNodeList labelNodes = node.SelectNodes(LabelElementName);
                foreach(XmlElement childNode in labelNodes)
                {
                    MessageWindow msg = MessageWindow.Deserialize(childNode);
                    timePanel.AddLabel(msg);
                }

                //setup the calculation window settings
                timePanel.UpdateCalculationWindowSettings(node);

                XmlNodeList selectionNodes = node.SelectNodes(SelectionsElementName);
                foreach(XmlElement childNode in selectionNodes)
                {
                    SelectionRange range = SelectionRange.Deserialize(childNode);
                    if(range != null)
                    {
                        selRanges.Add(range);
                    }
                }
            }

            //setup buttons
            ToolbarButtonManager.SetButtonState(timePanel, ToolbarButton.HideGridLines, timePanel.GridLineVisibility);

            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

            if(isLocalTemplate)
            {
                timePanel.ViewportDataRectList = viewportList;
                timePanel.SetSelectionRanges(selRanges);
            }

            if(viewportList.Count == 0)
            {
                timePanel.ForceChartLoad();
            }
            return true;
        }

        /// <summary>
        /// allows a panel to create an export entry containing tabular data for an export
        /// </summary>
        /// <param name="panelInfo">the panel information storage area</param>
        /// <returns>the export entry to use for export</returns>
        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            DataMatrix data = ExtractData(panelInfo);
            string title = ((TimeChartPanel)panelInfo.WorkingPanel).HeaderText;
            ExportEntry entry = new ExportEntry(title, string.Empty, data);
            return entry;
        }

        /// <summary>
        /// allows a panel to create a report section containing a snapshot of the panel in its current state
        /// </summary>
        /// <param name="panelInfo">the panel information storage area</param>
        /// <param name="maxWidth">the maximum width of the view port that supports this report section</param>
        /// <param name="maxHeight">the maximum height of the view port that supports this report section</param>
        /// <returns>the report section which holds the image of the chart</returns>
        /// <remarks>
        /// must create the report section here, because this method is being called on the UI thread and the
        /// report section can only exist on the UI thread.  The creation of the report section also causes
        /// the resizing of the chart depending on maximum width and height.
        /// </remarks>
        public override BaseReportSection CreateReportSection(PanelInformation panelInfo,
                                                              double maxWidth,
                                                              double maxHeight)
        {
            TimeChartPanel panel = (TimeChartPanel)panelInfo.WorkingPanel;
            ChartPanelReportSection section = new ChartPanelReportSection();
            CreateImageFileForReporting(panel, section, maxWidth, maxHeight);
            return section;
        }

        /// <summary>
        /// allows a panel type to populate their own portion of the report section
        /// </summary>
        /// <param name="brs">the base report section to populate</param>
        /// <param name="dal">the data access layer of the application</param>
        /// <param name="sel">the selection region</param>
        /// <remarks>
        /// this method is called off of the main UI thread.  After the image has been generated into a file
        /// the report section can then be populated with whatever data is required.  Since this chart does
        /// not have any data associated with it (nothing custom) we need to only populate the filename.
        /// </remarks>
        public override void PopulateReportSection(BaseReportSection brs,
                                                   BaseModuleDAL dal,
                                                   Selection sel)
        {
            LoggedDataChartPanelReportSection brsTime = (LoggedDataChartPanelReportSection)brs;
            double width = brsTime.ImageWidth;
            double height = brsTime.ImageHeight;

            //create a separate single point chart panel to represent the chart given the data passed in
            TimeChartPanel panel = new TimeChartPanel();

            panel.ChartWidth = width;
            panel.ChartHeight = height;
            panel.MainVerticalAxis = null;
            panel.RenderSize = new Size(width, height);
            panel.FitToView();
            panel.FamilyType = dal.FamilyType;
            AddHorizontalAxis(panel);

            PanelInformation panelInfo = new PanelInformation(this);
            panelInfo.ModuleDAL = dal;
            panelInfo.Selection = sel;
            panelInfo.WorkingPanel = panel;

            panelInfo.Storage = new PanelStorageCollection(panelInfo);

            //create data for all possible LD measurements
            List<BasePanelEntry> ldPanelList = LoadLogMeasurements(dal, sel);
            panelInfo.Storage.SetStorage(ldPanelList, brsTime.Title);
            List<BasePanelEntry> ldList = BasePanelEntry.LoadAllFromType(panelInfo.Storage.PanelEntries, typeof(LDStorageEntry));

            //setup all items to not be enabled
            foreach(LDStorageEntry ldStor in ldList)
            {
                ldStor.IsEnabled = false;
                foreach(LoggedDataChartPanelReportSection.ReportEntry entry in brsTime.Storage)
                {
                    if(ldStor.MeasID == entry.ID && ldStor.Meter == entry.Meter && ldStor.Filter == entry.Filter)
                    {
                        ldStor.IsEnabled = true;
                        break;
                    }
                }
            }

            //setup for one axis
            panel.UseOnlyMainPlotter = UseOneAxis;
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

            panel.ForceChartLoad();

            //save the file to disk
            CreateImageFileForReporting(panel, brsTime, width, height);
        }

        /// <summary>
        /// finds the amount of time that was selected by the user
        /// </summary>
        /// <param name="graph">the graph to operate on</param>
        /// <param name="logRate">the amount of time, in seconds, of each data point</param>
        /// <returns>the amount of time that was selected</returns>
        protected TimeSpan FindSelectedDuration(GraphStorage graph, double logRate)
        {
            double totalSec = 0;
            IndexedPoint[] points = graph.PointList;
            double startTime = 0;
            double saveTime = 0;
            bool found = false;
            foreach(IndexedPoint point in points)
            {
                if(point.IsSelected)
                {
                    saveTime = point.X;
                    if(!found)
                    {
                        startTime = point.X;
                        found = true;
                    }
                }
                else if(found)
                {
                    totalSec += Convert.ToDouble(FindDurationInSeconds(startTime, saveTime)) + logRate;
                    found = false;
                }
            }
            if(found)
            {
                totalSec += Convert.ToDouble(FindDurationInSeconds(startTime, saveTime)) + logRate;
            }

            return new TimeSpan(0, 0, Convert.ToInt32(totalSec));
        }

        /// <summary>
        /// converts a double and it needs to be equal to a time span that is rounded off to a second
        /// if not the conversion will be incorrect
        /// </summary>
        /// <param name="startTime">the start time that is to be rounded off from milliseconds to seconds</param>
        /// <param name="endTime">the end time to end the roundoff</param>
        /// <returns>the duration in whole seconds</returns>
        protected long FindDurationInSeconds(double startTime, double endTime)
        {
            long start = (long)(Math.Round(startTime, 3) * 1e+10);
            long end = (long)(Math.Round(endTime, 3) * 1e+10);

            long startSec = start / 10000000;
            long endSec = end / 10000000;

            return (endSec - startSec);
        }

        /// <summary>
        /// This method extracts out the list of normal points into simple doubles for ease of operation
        /// </summary>
        /// <param name="points">the points to copy out</param>
        /// <returns>the list of normal points as doubles</returns>
        protected double[] FetchAllCurrentPoints(IndexedPoint[] points)
        {
            double[] vals = new double[points.Length];
            for(int index = 0; index < points.Length; index++)
            {
                vals[index] = points[index].Y;
            }
            return vals;
        }

        /// <summary>
        /// This method extracts out the list of selected points into simple doubles for ease of operation
        /// </summary>
        /// <param name="points">the points that indicate what is selected</param>
        /// <returns>the list of selected points as doubles</returns>
        protected double[] FetchSelectedPoints(IndexedPoint[] points)
        {
            List<double> retVal = new List<double>(points.Length);
            for(int index = 0; index < points.Length; index++)
            {
                IndexedPoint p = points[index];
                if(p.IsSelected)
                {
                    retVal.Add(p.Y);
                }
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// This method extracts out the list of normal points into simple doubles for ease of operation
        /// </summary>
        /// <param name="points">the points to copy out</param>
        /// <returns>the list of normal points as doubles</returns>
        protected double[] FetchAllOriginalPoints(IndexedPoint[] points)
        {
            double[] vals = new double[points.Length];
            for(int index = 0; index < points.Length; index++)
            {
                vals[index] = points[index].OrigY;
            }
            return vals;
        }

        /// <summary>
        /// setup horizontal axis for the panel
        /// </summary>
        /// <param name="panel">the panel to operate on</param>
        private void AddHorizontalAxis(TimeChartPanel panel)
        {
            HorizontalDateTimeAxis haxis = new HorizontalDateTimeAxis();

            haxis.Placement = AxisPlacement.Bottom;
            bool advanceLogDataChartAxisManagement = System.Convert.ToBoolean(MIREVEX.Config.Properties.
                                                                                    Settings.Default.
                                                                                    AdvanceLogDataChartAxisManagement);
            int userPreferenceAxisManagementCount = 0;

            if(advanceLogDataChartAxisManagement)
            {
                userPreferenceAxisManagementCount = Settings.Default.LogChartMajorDifferenceInYearFormat.Length +
                                                    Settings.Default.LogChartMajorDifferenceInMonthFormat.Length +
                                                    Settings.Default.LogChartMajorDifferenceInDayFormat.Length +
                                                    Settings.Default.LogChartMajorDifferenceInHourFormat.Length +
                                                    Settings.Default.LogChartMajorDifferenceInMinuteFormat.Length +
                                                    Settings.Default.LogChartMajorDifferenceInSecondFormat.Length;
            }

            haxis.MajorLabelProvider = userPreferenceAxisManagementCount != 0 ? new MajorLogDataDateProvider() : null;

            haxis.LabelProvider = new MinorLogDataDateProvider();
            TextBlock tb = new TextBlock();
            tb.Text = MIREVEXLocalizer.TranslateString("Date/Time");
            tb.Foreground = haxis.Foreground;
            tb.HorizontalAlignment = HorizontalAlignment.Stretch;
            tb.FontSize = DefaultAxisFontSize;
            HorizontalAxisTitle htitle = new HorizontalAxisTitle();
            htitle.Content = tb;
            panel.HorizontalAxisTitle = htitle;
            panel.MainHorizontalAxis = haxis;
        }

        /// <summary>
        /// This method loads the enabled log data from the list
        /// </summary>
        /// <param name="ldList">the list of log data entries</param>
        /// <returns>a list of enabled log data</returns>
        private static List<LDStorageEntry> LoadEnabledMeasurements(List<BasePanelEntry> ldList)
        {
            List<LDStorageEntry> ldEnabledMeasurements = ldList.Cast<LDStorageEntry>().Where(ldStor => ldStor.IsEnabled).ToList();
            return ldEnabledMeasurements;
        }

        /// <summary>
        /// Extracts all of the point and x/y axis information from the panel
        /// </summary>
        /// <param name="panelInfo">the panel information storage area</param>
        /// <returns>the data set the panel</returns>
        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            TimeChartPanel timePanel = (TimeChartPanel)panelInfo.WorkingPanel;
            PanelStorageCollection panelData = panelInfo.Storage;

            //load all enabled measurements
            List<LDStorageEntry> enabled = new List<LDStorageEntry>();

            List<BasePanelEntry> ldList = BasePanelEntry.LoadAllFromType(panelData.PanelEntries, typeof(LDStorageEntry));
            foreach(LDStorageEntry ldStor in ldList)
            {
                if(ldStor.IsEnabled)
                {
                    enabled.Add(ldStor);
                }
            }

            List<BasePanelEntry> sampleResult = BasePanelEntry.LoadAllFromType(panelData.PanelEntries, typeof(SampleCountPanelEntry));
            int samplesPerPoint = sampleResult.Count > 0 ? ((SampleCountPanelEntry)sampleResult[0]).SamplesPerPoint : 1;

            DateTime startFilterDateTime = sampleResult.Count > 0 ? ((SampleCountPanelEntry)sampleResult[0]).StartTime : dal.FindStartTime(sel.IsSession, sel.ID);
            DateTime stopFilterDateTime = sampleResult.Count > 0 ? ((SampleCountPanelEntry)sampleResult[0]).StopTime : dal.FindStopTime(sel.IsSession, sel.ID);

            List<int> allMeasIdList = new List<int>();

            Dictionary<MeasurementIDs, IDataCombiner> combinerList = GetDataCombinerList(samplesPerPoint, dal, sel, enabled);
            DataMatrix data = LogDataHelper.LoadTableData(this, dal, sel, LogDataPointScaleFactor,
                                                          enabled, allMeasIdList, combinerList,
                                                          startFilterDateTime, stopFilterDateTime,
                                                          true /* Needed for tabular export*/);
            for(int index = 0; index < data.Columns.Count; index++)
            {
                MatrixColumn column = data.Columns[index];
                int width = (index == 0) ? 150 : 60;
                string format = (index == 0) ? "{0:G}" : "{0:0.0}";
                MatrixColumn.ColumnAlignment alignment = (index == 0) ? MatrixColumn.ColumnAlignment.Left :
                                                                        MatrixColumn.ColumnAlignment.Right;

                column.DisplayWidth = width;
                column.Alignment = alignment;
                column.StringFormat = format;
            }
            return data;
        }

        /// <summary>
        /// updates the state of the toolbar
        /// </summary>
        /// <param name="panel">the panel having its toolbar updated</param>
        /// <param name="tbb">the button pressed to start the update</param>
        private void SetEnabledCursor(IToolbarSupported panel,
                                      ToolbarButton tbb)
        {
            ToolbarButtonManager.SetButtonState(panel, ToolbarButton.NormalCursor, tbb == ToolbarButton.NormalCursor);
            ToolbarButtonManager.SetButtonState(panel, ToolbarButton.SelectCursor, tbb == ToolbarButton.SelectCursor);
            ToolbarButtonManager.SetButtonState(panel, ToolbarButton.PanCursor, tbb == ToolbarButton.PanCursor);
            ToolbarButtonManager.SetButtonState(panel, ToolbarButton.ZoomInCursor, tbb == ToolbarButton.ZoomInCursor || tbb == ToolbarButton.ZoomOutCursor);
            ToolbarButtonManager.SetButtonState(panel, ToolbarButton.ZoomOutCursor, tbb == ToolbarButton.ZoomInCursor || tbb == ToolbarButton.ZoomOutCursor);
        }

        /// <summary>
        /// creates an axis storage area that is to be used in the log data panel
        /// </summary>
        /// <param name="panel">the panel to be operated on</param>
        /// <param name="lineColor">the original color this axis is to be drawn with</param>
        /// <param name="unitsText">the text to be displayed with the axis on the panel</param>
        /// <returns>the axis storage structure that contains all required storage for this axis</returns>
        private AxisStorage CreateAxisStorage(TimeChartPanel panel,
                                              Color lineColor,
                                              string unitsText)
        {
            //setup the data axis at 0 instead of 1
            VerticalAxis vAxis = new VerticalAxis();
            vAxis.Placement = AxisPlacement.Left;
            Brush lineBrush = new SolidColorBrush(lineColor);
            vAxis.AxisControl.TicksPath.Stroke = lineBrush;

            TextBlock tb = new TextBlock();
            tb.Text = MIREVEXLocalizer.TranslateString(unitsText);
            tb.Foreground = new SolidColorBrush(lineColor);
            tb.HorizontalAlignment = HorizontalAlignment.Stretch;
            tb.FontSize = DefaultAxisFontSize;
            VerticalAxisTitle vAxisTitle = new VerticalAxisTitle();
            vAxisTitle.Placement = AxisPlacement.Left;
            vAxisTitle.Content = tb;
            panel.AddVerticalAxis(unitsText, vAxis, vAxisTitle);

            AxisStorage axisStor = new AxisStorage(unitsText, vAxis, vAxisTitle);

            AddAxisInfoToButton(panel, tb.Text, vAxis, vAxisTitle);

            return axisStor;
        }

        /// <summary>
        /// Pulls all of the axis information from a specific measurement
        /// </summary>
        /// <param name="panel">the panel to take information from</param>
        /// <param name="ldList">the list of log data measurements associated with the panel</param>
        /// <returns>the list of axis information related to the measurements on the panel</returns>
        private Dictionary<string, AxisStorage> LoadAxesInformation(TimeChartPanel panel,
                                                                    List<BasePanelEntry> ldList)
        {
            Dictionary<string, AxisStorage> vaxisList = new Dictionary<string, AxisStorage>();
            foreach(LDStorageEntry ldStor in ldList)
            {
                if(ldStor.Axis != null)
                {
                    AxisStorage axisStor = null;
                    vaxisList.TryGetValue(ldStor.Units, out axisStor);
                    if(axisStor == null)
                    {
                        axisStor = new AxisStorage(ldStor.Units, ldStor.Axis, ldStor.AxisTitle);
                        vaxisList.Add(ldStor.Units, axisStor);
                    }
                    axisStor.ReferenceCount++;
                }
            }

            return vaxisList;
        }

        /// <summary>
        /// adds axis information specific to this chart into the button manager.
        /// </summary>
        /// <remarks>
        /// since nothing is done for this level, the following scenario cannot take place:
        /// ---Vertical Axis:Vdc
        /// ---.All Vdc
        /// ---.LS1
        /// .... combine
        /// ---Vertical Axis:Vac
        /// ---.Min Vdc
        /// ---.LS1
        /// .... Partial Vac, loop until complete
        /// 
        /// always
        /// ---Vertical Axis:Vdc
        /// ---.Min Vdc
        /// ---.LS1
        /// </remarks>
        /// <param name="panel">the panel containing the axis information</param>
        /// <param name="title">the title of the axis</param>
        /// <param name="axis">the axis itself</param>
        /// <param name="axisTitle">the title of the axis</param>
        private void AddAxisInfoToButton(TimeChartPanel panel,
                                         string title,
                                         VerticalAxis axis,
                                         VerticalAxisTitle axisTitle)
        {
            foreach(ToolbarButton button in PanelButtons)
            {
                if(ToolbarButtonManager.IsButtonMultiple(button))
                {
                    MenuItemStorage menuItemStor = new MenuItemStorage();
                    menuItemStor.Panel = panel;
                    menuItemStor.Axis = axis;
                    menuItemStor.AxisTitle = axisTitle;
                    menuItemStor.Title = title;
                    menuItemStor.Button = button;
                    ToolbarButtonManager.AddButtonEntry(menuItemStor, _menuitemClick);
                }
            }
        }

        /// <summary>
        /// loads a dictionary of log data measure ids such that there is only one entry per measurement type
        /// </summary>
        /// <param name="samplesPerPoint">the number of samples in each point</param>
        /// <param name="dal">the data access layer to use</param>
        /// <param name="sel">the current session</param>
        /// <param name="ldList">the entire list of all log data measurements</param>
        /// <returns>the dictionary of log data measurement ids</returns>
        private Dictionary<MeasurementIDs, IDataCombiner> GetDataCombinerList(int samplesPerPoint,
                                                                              BaseModuleDAL dal, 
                                                                              Selection sel,
                                                                              List<LDStorageEntry> ldList)
        {
            Dictionary<MeasurementIDs, IDataCombiner> pairs = new Dictionary<MeasurementIDs, IDataCombiner>();
            foreach(LDStorageEntry ldStor in ldList)
            {
                if(!pairs.ContainsKey(ldStor.MeasID))
                {
                    IDataCombiner dataCombiner = GetDataCombiner(samplesPerPoint, dal, sel, ldStor);
                    pairs.Add(ldStor.MeasID, dataCombiner);
                }
            }
            return pairs;
        }

        /// <summary>
        /// gives the user a chance to change the chart properties
        /// </summary>
        /// <param name="panelInfo">the panel information storage area</param>
        private void SetChartProperties(PanelInformation panelInfo)
        {
            PanelStorageCollection panelStor = panelInfo.Storage;
            TimeChartPanel panel = (TimeChartPanel)panelInfo.WorkingPanel;

            SetSeriesAttributes setSeriesNames = new SetSeriesAttributes();
            setSeriesNames.PlotterBackground = panel.PlotterBackground;
            List<BasePanelEntry> ldList = BasePanelEntry.LoadAllFromType(panelStor.PanelEntries, typeof(LDStorageEntry));
            List<LDStorageEntry> enabledMeasurements = LoadEnabledMeasurements(ldList);
            setSeriesNames.SetEnabledStorageList(enabledMeasurements);
            bool? result = setSeriesNames.ShowDialog();
            if(result == true)
            {
                setSeriesNames.UpdateEnabledStorageList();
                panel.PlotterBackground = setSeriesNames.PlotterBackground;
                RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
            }
        }

        /// <summary>
        /// stores viewport data to the template
        /// </summary>
        /// <param name="writer">the XML writer to use to write the template</param>
        /// <param name="viewport">the viewport to extract into the template</param>
        /// <param name="viewportName">the name to associate with the viewport</param>
        private static void ExtractViewportTemplate(XmlWriter writer,
                                                    DataRect viewport,
                                                    string viewportName)
        {
            //save off viewport data
            writer.WriteStartElement(ViewPortElementName);
            writer.WriteAttributeString(ViewPortNameName, viewportName);
            writer.WriteAttributeString(ViewPortXMinAttributeName, viewport.XMin.ToString());
            writer.WriteAttributeString(ViewPortYMinAttributeName, viewport.YMin.ToString());
            writer.WriteAttributeString(ViewPortWidthAttributeName, viewport.Width.ToString());
            writer.WriteAttributeString(ViewPortHeightAttributeName, viewport.Height.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// finds a viewport template for the user
        /// </summary>
        /// <param name="viewPortNode">the template to use to find the view port</param>
        /// <param name="panel">the panel to operate on</param>
        /// <param name="viewport">the viewport to use in case a particular viewport node does not have all the information</param>
        /// <returns>the viewport identified by the template</returns>
        private DataRect LocateViewportTemplate(XmlElement viewPortNode, 
                                                TimeChartPanel panel,
                                                DataRect viewport)
        {
            double lvalue = viewport.XMin;
            double tvalue = viewport.YMin;
            double width = viewport.Width;
            double height = viewport.Height;
            XmlAttribute vpAttrib = viewPortNode.Attributes[ViewPortXMinAttributeName];
            if(vpAttrib != null)
            {
                if(!double.TryParse(vpAttrib.Value, out lvalue))
                {
                    lvalue = viewport.XMin;
                }
            }
            vpAttrib = viewPortNode.Attributes[ViewPortYMinAttributeName];
            if(vpAttrib != null)
            {
                if(!double.TryParse(vpAttrib.Value, out tvalue))
                {
                    tvalue = viewport.YMin;
                }
            }
            vpAttrib = viewPortNode.Attributes[ViewPortWidthAttributeName];
            if(vpAttrib != null)
            {
                if(!double.TryParse(vpAttrib.Value, out width))
                {
                    width = viewport.Width;
                }
            }
            vpAttrib = viewPortNode.Attributes[ViewPortHeightAttributeName];
            if(vpAttrib != null)
            {
                if(!double.TryParse(vpAttrib.Value, out height))
                {
                    height = viewport.Height;
                }
            }
            viewport = new DataRect(lvalue, tvalue, width, height);

            return viewport;
        }

        /// <summary>
        /// determines if a toolbar button has been pressed
        /// </summary>
        /// <param name="panel">the panel containing the toolbar buttons</param>
        /// <param name="eventArgs">the toolbar button event</param>
        private void panel_OnToolbarButtonPressed(IToolbarSupported panel,
                                                   ToolbarButtonPressedEventArgs eventArgs)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            TimeChartPanel timePanel = (TimeChartPanel)panelInfo.WorkingPanel;
            AxisPropertyStorage axisProp = null;

            switch(eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    //extract out the data
                    DataMatrix data = ExtractData(panelInfo);

                    //export in appropriate format
                    ExportData(data, MIREVEXLocalizer.TranslateString(_text));
                    break;

                case ToolbarButton.CopyChartImage:
                    //put it into the clipboard
                    BitmapSource image = timePanel.CreateJpegScreenshot();
                    Clipboard.SetImage(image);
                    break;

                case ToolbarButton.NormalCursor:
                    SetEnabledCursor(panel, eventArgs.Button);
                    timePanel.CursorState = ChartCursorState.Normal;
                    break;

                case ToolbarButton.SelectCursor:
                    SetEnabledCursor(panel, eventArgs.Button);
                    timePanel.CursorState = ChartCursorState.Selection;
                    break;

                case ToolbarButton.PanCursor:
                    SetEnabledCursor(panel, eventArgs.Button);
                    timePanel.CursorState = ChartCursorState.Pan;
                    break;

                case ToolbarButton.ZoomInCursor:
                    SetEnabledCursor(panel, eventArgs.Button);
                    timePanel.CursorState = ChartCursorState.Zoom;
                    break;

                case ToolbarButton.ZoomOutCursor:
                    SetEnabledCursor(panel, eventArgs.Button);
                    timePanel.UndoZoomLevel();
                    break;

                case ToolbarButton.AddLabel:
                    timePanel.AddLabel(DefaultLabelText);
                    break;

                case ToolbarButton.ChartProperties:
                    SetChartProperties(panelInfo);
                    break;

                case ToolbarButton.HideGridLines:
                    timePanel.GridLineVisibility = eventArgs.CurrentStateIsNormal ? true : false;
                    break;

                case ToolbarButton.XSetRange:
                    timePanel.SetAxisRange(timePanel.MainHorizontalAxis);
                    break;

                case ToolbarButton.XAxisTitle:
                    timePanel.SetVerticalEditMode();
                    timePanel.SetHorizontalEditMode(!eventArgs.CurrentStateIsNormal);
                    break;

                case ToolbarButton.XAxisTitleFont:
                    axisProp = new AxisPropertyStorage((FrameworkElement)timePanel.HorizontalAxisTitle.Content);
                    ShowChooseFontDialog((FrameworkElement)timePanel.HorizontalAxisTitle.Content, axisProp.Title);
                    break;

                case ToolbarButton.XAxisFont:
                    axisProp = new AxisPropertyStorage((FrameworkElement)timePanel.HorizontalAxisTitle.Content);
                    ShowChooseFontDialog(timePanel.MainHorizontalAxis, axisProp.Title);
                    break;

                case ToolbarButton.YSetRange:
                    timePanel.SetAxisRange(timePanel.MainVerticalAxis);
                    break;

                case ToolbarButton.YAxisTitle:
                    timePanel.SetHorizontalEditMode(false);
                    timePanel.SetVerticalEditMode(timePanel.VerticalAxisTitle, true);
                    break;

                case ToolbarButton.YAxisTitleFont:
                    timePanel.SetHorizontalEditMode(false);
                    timePanel.SetVerticalEditMode();
                    axisProp = new AxisPropertyStorage((FrameworkElement)timePanel.VerticalAxisTitle.Content);
                    ShowChooseFontDialog((FrameworkElement)timePanel.VerticalAxisTitle.Content, axisProp.Title);
                    break;

                case ToolbarButton.YAxisFont:
                    timePanel.SetHorizontalEditMode(false);
                    timePanel.SetVerticalEditMode();
                    axisProp = new AxisPropertyStorage((FrameworkElement)timePanel.VerticalAxisTitle.Content);
                    ShowChooseFontDialog(timePanel.MainVerticalAxis, axisProp.Title);
                    break;

                case ToolbarButton.QuickHelpButton:
                    QuickHelpUserControl.ShowQuickHelpViewer(QuickHelpSelection.LogData);
                    break;

                case ToolbarButton.ClearAll:
                case ToolbarButton.ResetView:
                case ToolbarButton.ShowCurrentValue:
                case ToolbarButton.ShowXLine:
                case ToolbarButton.ShowYLine:
                    break;

                default:
                    ChildProcessToolbarButton(panel, eventArgs);
                    break;
            }
        }

        /// <summary>
        /// handles the measurement title buttons
        /// </summary>
        /// <param name="sender">the sender of the event</param>
        /// <param name="e">the event arguments</param>
        private void menuitemClick(object sender,
                                   RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            MenuItemStorage menuItemStor = (MenuItemStorage)menuItem.Tag;
            VerticalAxis vertAxis = menuItemStor.Axis;
            TimeChartPanel timePanel = (TimeChartPanel)menuItemStor.Panel;
            DataRect viewport = timePanel.CurrentViewPort;
            VerticalAxisTitle vertAxisTitle = menuItemStor.AxisTitle;
            AxisPropertyStorage axisProp = null;
            switch(menuItemStor.Button)
            {
                case ToolbarButton.YAxisTitleMultiple:
                    timePanel.SetHorizontalEditMode(false);
                    timePanel.SetVerticalEditMode(vertAxisTitle, true);
                    break;

                case ToolbarButton.YAxisTitleFontMultiple:
                    axisProp = new AxisPropertyStorage((FrameworkElement)vertAxisTitle.Content);
                    ShowChooseFontDialog((FrameworkElement)vertAxisTitle.Content, axisProp.Title);
                    break;

                case ToolbarButton.YAxisFontMultiple:
                    axisProp = new AxisPropertyStorage((FrameworkElement)vertAxisTitle.Content);
                    ShowChooseFontDialog(vertAxis, axisProp.Title);
                    break;

                case ToolbarButton.YSetRangeMultiple:
                    timePanel.SetAxisRange(vertAxis);
                    break;
            }
        }

        /// <summary>
        /// reset log data changes requires a redraw to fix things
        /// </summary>
        /// <param name="graphsToUpdate">the graphs to update</param>
        private void panel_OnResetLogDataChanges(List<GraphStorage> graphsToUpdate)
        {
            foreach(GraphStorage graph in graphsToUpdate)
            {
                SelectedSeries ss = graph.SelectedSeries;
                IndexedPoint[] points = graph.PointList;
                for(int index = 0; index < ss.StreamList.Count; index++)
                {
                    ss.StreamList[index].ResetLogData(points, ss.PointStart[index]);
                }
            }

            if(graphsToUpdate.Count > 0)
            {
                SelectedSeries ss = graphsToUpdate[0].SelectedSeries;
                PanelInformation pi = ss.PanelInfo;
                pi.NotifyDataChanged("Log data reset");
            }
        }

        /// <summary>
        /// vertical axis text has changed
        /// </summary>
        /// <param name="panel">the panel containing the button</param>
        /// <param name="oldText">the old text</param>
        /// <param name="newText">the new text</param>
        private void panel_OnVerticalAxisTitleChanged(IToolbarSupported panel,
                                                      string oldText,
                                                      string newText)
        {
            ToolbarButtonManager.ResetButtonText(panel, oldText, newText);
        }

        /// <summary>
        /// operation to save any changed points in their appropriate streams
        /// </summary>
        /// <param name="graphsToUpdate">the graphs to update</param>
        private void panel_OnCommitLogDataSeries(List<GraphStorage> graphsToUpdate)
        {
            foreach(GraphStorage graph in graphsToUpdate)
            {
                SelectedSeries ss = graph.SelectedSeries;
                IndexedPoint[] points = graph.PointList;
                for(int index = 0; index < ss.StreamList.Count; index++)
                {
                    ss.StreamList[index].UpdateLogData(points, ss.PointStart[index]);
                }
            }

            // notify the layout window that we have just edited the panel, so that it can enable the save button
            if(graphsToUpdate.Count > 0)
            {
                SelectedSeries ss = graphsToUpdate[0].SelectedSeries;
                PanelInformation pi = ss.PanelInfo;
                pi.NotifyDataChanged("Log data changes committed");
            }
        }

        /// <summary>
        /// allows derived classes to report on data editing summaries.
        /// </summary>
        /// <param name="panel">the panel containing the changed data</param>
        /// <param name="gsList">all points that were changed on the chart</param>
        private void panel_ReportOnDataSeriesChangesDelegate(TimeChartPanel panel,
                                                             List<GraphStorage> gsList)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;

            ShowLogDataEditingChangesWindow.SelectedGraphChangedDelegate callbackSelectedChange =
                new ShowLogDataEditingChangesWindow.SelectedGraphChangedDelegate(showDataEditingChanges_OnSelectedGraphChanged);

            ShowLogDataEditingChangesWindow changeWindow = new ShowLogDataEditingChangesWindow(panel, gsList, callbackSelectedChange, panelInfo);
            changeWindow.ShowDialog();
        }

        /// <summary>
        /// extra context menu items chosen by the user should cause pressing of a toolbar button
        /// if possible.
        /// </summary>
        /// <param name="panel">the panel to operate on</param>
        /// <param name="menuItemID">the id representing the context menu</param>
        /// <param name="isChecked">true for a checked item</param>
        /// <returns>the status of the checked item</returns>
        private bool panel_OnExtraMenuItemPressed(TimeChartPanel panel,
                                                  int menuItemID,
                                                  bool isChecked)
        {
            return isChecked;
        }

        /// <summary>
        /// determines when the selected series has changed inside of a data editing change window
        /// </summary>
        /// <param name="window">the window containing the graph selection box</param>
        /// <param name="graph">the graph that is selected</param>
        /// <returns>the report storage for the selected graph</returns>
        private LogDataReportStorage showDataEditingChanges_OnSelectedGraphChanged(ShowLogDataEditingChangesWindow window,
                                                                                   GraphStorage graph)
        {
            PanelInformation panelInfo = (PanelInformation)window.Tag;
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            int meterNum = graph.SelectedSeries.Meter;

            LogDataReportStorage rs = CalculateSummaryData(dal, sel, meterNum, graph);

            return rs;
        }
    }
}
