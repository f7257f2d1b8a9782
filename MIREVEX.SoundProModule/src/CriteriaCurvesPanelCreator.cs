/*
 * Builds and drives a criteria-curves panel that compares one measurement's octave or third-octave
 * band levels with families of rating curves, shown as a curves chart, a values table and a
 * limit-lines chart. AddPanel creates the panel with a CriteraStorage as its client storage, fills
 * the curve-type and criterion lists, applies the session's stored parameters and only then
 * attaches the change handlers. RefreshPanel loads the selected measurement's band levels into
 * that storage and runs the full rebuild. Every change handler detaches the handlers, rebuilds
 * from the shared storage through PopulateCriterionEntries, PopulateChart, PopulateValues and
 * PopulateLimits, and reattaches them. ExtractTemplate and ApplyTemplate write and read the same
 * XML layout, and CreateReportSection turns the checked report options into chart images and a
 * data table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes.GenericLocational;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.Converters;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Localizer;
using MIREVEX.ReportDefinition;
using MIREVEX.SoundProModule.CurveObjects;
using MIREVEX.SoundProModule.Enumerations;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// All per-panel state lives in the panel's CriteraStorage: band levels, the curve-type list
    /// and the cached curve objects. This is why most helpers are static and take only the panel,
    /// and why AddPanel must attach that storage before any of them runs.
    /// </summary>
    public class CriteriaCurvesPanelCreator : BasePanelCreator
    {
        #region Constants
        /// <summary>
        /// These element and attribute names are written by ExtractTemplate and read back by
        /// ApplyTemplate. Changing any value makes templates saved earlier lose that setting,
        /// because lookups by the old name then find nothing.
        /// </summary>
        private const string CurvesElementName = "Curves";
        private const string LimitsElementName = "Limits";

        private const string CurveShowGridLinesAttributeName = "CurveShowGridLines";
        private const string LimitsShowGridLinesAttributeName = "LimtsShowGridLines";

        private const string ChartHorizontalAxisElementName = "CurvesHorizontalAxis";
        private const string ChartVerticalAxisElementName = "CurvesVerticalAxis";
        private const string ChartHorizontalAxisTitleElementName = "CurvesHorizontalAxisTitle";
        private const string ChartVerticalAxisTitleElementName = "CurvesVerticalAxisTitle";

        private const string LimitsHorizontalAxisElementName = "LimitsHorizontalAxis";
        private const string LimitsVerticalAxisElementName = "LimitsVerticalAxis";
        private const string LimitsHorizontalAxisTitleElementName = "LimitsHorizontalAxisTitle";
        private const string LimitsVerticalAxisTitleElementName = "LimitsVerticalAxisTitle";

        /// <summary>
        /// One element with each of these names is written per free text label, so a chart with
        /// three labels produces three sibling elements.
        /// </summary>
        private const string ChartLabelElementName = "CurvesLabel";
        private const string LimitsLabelElementName = "LimitsLabel";

        /// <summary>
        /// The template's settings element is named Value, and the chosen measurement's name is
        /// stored in its Measurement attribute.
        /// </summary>
        private const string CC_MeasurementName = "Measurement";
        private const string CC_SettingsElementName = "Value";

        /// <summary>
        /// This category is shared by the report option entries. AddPanel and CreateReportSection
        /// compare against its translated form, so the same key must be translated on both sides.
        /// </summary>
        private const string CC_PrintCategoryName = "Report Settings";

        /// <summary>
        /// Array slots for the eleven octave bands. Total equals 11 and serves as the array length,
        /// not as a band.
        /// </summary>
        private enum OctavePositions
        {
            Hz16,
            Hz31_5,
            Hz63,
            Hz125,
            Hz250,
            Hz500,
            Hz1000,
            Hz2000,
            Hz4000,
            Hz8000,
            Hz16000,
            Total
        }

        /// <summary>
        /// Slots for the 33 third-octave bands, so Total is 33. Each run of three consecutive slots
        /// belongs to one octave slot. For example, slots 0 to 2 (12.5, 16 and 20 Hz) map to octave
        /// slot 0 (16 Hz), slots 3 to 5 map to slot 1 (31.5 Hz), and slots 30 to 32 map to slot 10
        /// (16000 Hz).
        /// </summary>
        private enum ThirdOctavePositions
        {
            Hz12_5,
            Hz16,
            Hz20,
            Hz25,
            Hz31_5,
            Hz40,
            Hz50,
            Hz63,
            Hz80,
            Hz100,
            Hz125,
            Hz160,
            Hz200,
            Hz250,
            Hz315,
            Hz400,
            Hz500,
            Hz630,
            Hz800,
            Hz1000,
            Hz1250,
            Hz1600,
            Hz2000,
            Hz2500,
            Hz3150,
            Hz4000,
            Hz5000,
            Hz6300,
            Hz8000,
            Hz10000,
            Hz12500,
            Hz16000,
            Hz20000,
            Total
        }

        /// <summary>
        /// _text is the panel name in the add-panel list and, once translated, the title passed to
        /// ExportData.
        /// </summary>
        private const string _text = "Criteria Curves";
        private const string _icon = "CriteriaCurves.png";
        private const string _description = "Adds a criteria curves chart to the current layout.";
        #endregion

        #region Static data items

        /// <summary>
        /// Toolbar buttons in the order they are added to the panel. Each is tagged with whether it
        /// belongs to the values list, the graph tabs or both, and panel_OnSelectedTabPageChanged
        /// uses that tag to switch them when the tab changes.
        /// </summary>
        private static ButtonInfoStorage[] MyButtons = new ButtonInfoStorage[]
        {
            new ButtonInfoStorage( ToolbarButton.CopyChartImage, ButtonInfoStorage.ButtonShowState.Both ),
            new ButtonInfoStorage( ToolbarButton.ExportData, ButtonInfoStorage.ButtonShowState.List ),
            new ButtonInfoStorage( ToolbarButton.Separator, ButtonInfoStorage.ButtonShowState.Graph, 0 ),
            new ButtonInfoStorage( ToolbarButton.HideGridLines, ButtonInfoStorage.ButtonShowState.Graph ),
            new ButtonInfoStorage( ToolbarButton.AddLabel, ButtonInfoStorage.ButtonShowState.Graph ),
            new ButtonInfoStorage( ToolbarButton.Separator, ButtonInfoStorage.ButtonShowState.Graph, 1 ),
            new ButtonInfoStorage( ToolbarButton.XAxisTitle, ButtonInfoStorage.ButtonShowState.Graph ),
            new ButtonInfoStorage( ToolbarButton.XAxisTitleFont, ButtonInfoStorage.ButtonShowState.Graph ),
            new ButtonInfoStorage( ToolbarButton.XAxisFont, ButtonInfoStorage.ButtonShowState.Graph ),
            new ButtonInfoStorage( ToolbarButton.Separator, ButtonInfoStorage.ButtonShowState.Graph, 2 ),
            new ButtonInfoStorage( ToolbarButton.ResetView, ButtonInfoStorage.ButtonShowState.Graph ),
            new ButtonInfoStorage( ToolbarButton.YAxisTitle, ButtonInfoStorage.ButtonShowState.Graph ),
            new ButtonInfoStorage( ToolbarButton.YAxisTitleFont, ButtonInfoStorage.ButtonShowState.Graph ),
            new ButtonInfoStorage( ToolbarButton.YAxisFont, ButtonInfoStorage.ButtonShowState.Graph )
        };
        #endregion

        #region Event handler delegates
        /// <summary>
        /// Each event has one shared delegate instance. RestoreEventHandlers and
        /// RemoveEventHandlers therefore add and remove exactly the same handler object on every
        /// panel.
        /// </summary>
        private static CriteriaCurvesPanel.OnCurveModeChangedDelegate _panel_OnCurveModeChanged = new CriteriaCurvesPanel.OnCurveModeChangedDelegate( panel_OnCurveModeChanged );
        private static CriteriaCurvesPanel.OnCurveTypeChangedDelegate _panel_OnCurveTypeChanged = new CriteriaCurvesPanel.OnCurveTypeChangedDelegate( panel_OnCurveTypeChanged );
        private static CriteriaCurvesPanel.OnUseTangencyChangedDelegate _panel_OnUseTangencyChanged = new CriteriaCurvesPanel.OnUseTangencyChangedDelegate( panel_OnUseTangencyChanged );
        private static CriteriaCurvesPanel.OnCurveCriterianChangedDelegate _panel_OnCurveCriterionChanged = new CriteriaCurvesPanel.OnCurveCriterianChangedDelegate( panel_OnCurveCriterionChanged );
        private static CriteriaCurvesPanel.OnSelectedTabPageChangedDelegate _panel_OnSelectedTabPageChanged = new CriteriaCurvesPanel.OnSelectedTabPageChangedDelegate( panel_OnSelectedTabPageChanged );
        #endregion

        #region BasePanelCreator Overrides

        protected override string IconModuleName
        {
            get
            {
                return typeof( CriteriaCurvesPanelCreator ).Namespace;
            }
        }

        protected override string IconName
        {
            get
            {
                return CriteriaCurvesPanelCreator._icon;
            }
        }

        public override string GetText( BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel )
        {
            return CriteriaCurvesPanelCreator._text;
        }

        public override string GetPanelDescription( BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel )
        {
            return CriteriaCurvesPanelCreator._description;
        }

        /// <summary>
        /// The panel is offered only when the session's feature code has the required bit and there
        /// is at least one filter-summary measurement to show.
        /// </summary>
        public override bool CanAddPanel( BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel )
        {
            bool canView = false;
            SLM_DAL slmDAL = (SLM_DAL)dal;
            
            // A study selection is mapped to its session first, because GetFeatureCode takes a
            // session ID.
            Guid sessionID = sel.IsSession ? sel.ID : slmDAL.LoadSessionIDFromStudyID( sel.ID );
            long sessionType = 256;

            long code = slmDAL.GetFeatureCode( sessionID );
            // The mask test passes only when bit value 256 is set, and other bits are ignored. For
            // example, a code of 257 passes and a code of 255 fails.
            canView = ( code & sessionType ) == sessionType;

            if( canView )
            {
                // Measurements are queried only after the feature test passes, so a failing
                // feature code skips the query.
                List<BasePanelEntry> measurementNames = slmDAL.GetSummaryMeasurementNamesWithFilters( sel.IsSession, sel.ID, FilterSummaryEntry.MeasurementFilter );
                canView = measurementNames.Count > 0;
            }

            return canView;
        }

        /// <summary>
        /// Add Panel
        /// </summary>
        /// <param name="panelInfo"></param>
        public override void AddPanel( PanelInformation panelInfo )
        {
            SLM_DAL slmDAL = panelInfo.ModuleDAL as SLM_DAL;
            MIREVEX.BaseDAL.Selection sel = panelInfo.Selection;

            // The storage is attached before any Populate call, because those helpers read
            // everything through panel.ClientStorage.
            CriteraStorage criteriaStorage = new CriteraStorage();
            CriteriaCurvesPanel panel = new CriteriaCurvesPanel() { ClientStorage = criteriaStorage };
            panel.OnToolbarButtonPressed += new OnToolbarButtonPressedDelegate( panel_OnToolbarButtonPressed );

            // Buttons are registered in MyButtons order, which is the order they appear on the
            // toolbar.
            ToolbarButton[] buttonList = MyButtons.Select( p => p.Button ).ToArray();
            ToolbarButtonManager.AddButtonList( panel, buttonList );

            // Both IDs are derived from whichever kind of ID the selection holds. The study ID is
            // used here only to look up a captured curve.
            Guid sessionID = sel.IsSession ? sel.ID : slmDAL.LoadSessionIDFromStudyID( sel.ID );
            Guid studyID = sel.IsStudy ? sel.ID : slmDAL.GetFirstStudyID( sel.ID );

            // The result decides whether a Captured entry is appended to the curve-type list.
            bool useCapturedCurve = this.GetCapturedCurveForStudy( criteriaStorage, slmDAL, studyID );

            // PopulateTypes must run first, because it fills CurveAttributes and selects type 0,
            // which PopulateCriterionEntries then reads. SetPanelConfiguration runs afterwards and
            // replaces those defaults with the session's stored mode, type, method and criterion.
            PopulateTypes( panel, useCapturedCurve );
            PopulateCriterionEntries( panel );
            SetPanelConfiguration( panel, slmDAL, sessionID );

            // The header has no detail yet. RefreshPanel adds the measurement name once one is
            // selected.
            panel.HeaderText = this.MakeHeaderText( panelInfo.SessionName, panelInfo.Title, String.Empty );
            panel.FamilyType = slmDAL.FamilyType;
            panelInfo.WorkingPanel = panel;

            // The measurement entries form the top of the editor list, and the report options
            // below are appended after them.
            List<BasePanelEntry> measurementNames = slmDAL.GetSummaryMeasurementNamesWithFilters( sel.IsSession, sel.ID, FilterSummaryEntry.MeasurementFilter );

            //Add entries to be printed
            measurementNames.Add( new TextPanelEntry( MIREVEXLocalizer.TranslateString( "Display in report:" ), MIREVEXLocalizer.TranslateString( CC_PrintCategoryName ) ) );
            // The option names are the translated strings. CreateReportSection later looks for
            // these same translated names in the enabled-entry list.
            measurementNames.Add( new CheckedPanelEntry( MIREVEXLocalizer.TranslateString( CurvesElementName ), MIREVEXLocalizer.TranslateString( CC_PrintCategoryName ), true ) ); // P-1863157
            measurementNames.Add( new CheckedPanelEntry( MIREVEXLocalizer.TranslateString( "Values" ), MIREVEXLocalizer.TranslateString( CC_PrintCategoryName ), true ) ); // P-1863695
            measurementNames.Add( new CheckedPanelEntry( MIREVEXLocalizer.TranslateString( LimitsElementName ), MIREVEXLocalizer.TranslateString( CC_PrintCategoryName ), true ) ); // P-1863157
            // Every entry outside the report category is cast to CheckedPanelEntry and excluded
            // from select-all, so this loop expects every measurement entry to be of that type.
            // The text heading belongs to the report category and is never cast.
            foreach( BasePanelEntry entry in measurementNames )
            {
                if( entry.Category != MIREVEXLocalizer.TranslateString( CC_PrintCategoryName ) )
                    ((CheckedPanelEntry)entry).ParticipatesInSelectAll = false;
            } // foreach

            PanelStorageCollection storage = new PanelStorageCollection( panelInfo );
            storage.SetStorage( measurementNames, panelInfo.Title );
            panelInfo.Storage = storage;
            panelInfo.EditorState.WillSort = false;

            // Both charts get their axes with the translated titles Filter and dB before any data
            // exists. PopulateChart and PopulateLimits later replace the horizontal axis labels
            // and ticks.
            panel.MakeChartAxes( MIREVEXLocalizer.TranslateString( "Filter" ), MIREVEXLocalizer.TranslateString( "dB" ), 15d );
            panel.MakeLimitsAxes( MIREVEXLocalizer.TranslateString( "Filter" ), MIREVEXLocalizer.TranslateString( "dB" ), 15d );

            // Enforce CheckedPanelEntry rule: Do not let them ALL be unchecked.
            List<BasePanelEntry> checkedPanelEntries = BasePanelEntry.LoadAllFromType( storage.PanelEntries, typeof( CheckedPanelEntry ) );
            // When the storage holds no CheckedPanelEntry at all, nothing is enabled here.
            if( checkedPanelEntries.Count > 0 )
                ((CheckedPanelEntry)checkedPanelEntries[0]).IsEnabled = true;

            // Handlers are attached only now, so none of the selections made during setup triggers
            // a rebuild.
            RestoreEventHandlers( panel );
        }

        /// <summary>
        /// Cleanup Panel
        /// </summary>
        /// <param name="panelInfo"></param>
        public override void CleanupPanel( PanelInformation panelInfo )
        {
            CriteriaCurvesPanel panel = (CriteriaCurvesPanel)panelInfo.WorkingPanel;
            this.BaseCleanup( panelInfo );
        }

        /// <summary>
        /// Refresh Panel
        /// </summary>
        /// <param name="panelInfo"></param>
        /// <param name="refreshMode"></param>
        /// <returns></returns>
        public override bool RefreshPanel( PanelInformation panelInfo, RefreshPanelMode refreshMode )
        {
            // Reloads the selected measurement's data and rebuilds every view. It returns the
            // selection state reported by ManageList.
            SLM_DAL slmDAL = panelInfo.ModuleDAL as SLM_DAL;
            MIREVEX.BaseDAL.Selection sel = panelInfo.Selection;
            CriteriaCurvesPanel panel = (CriteriaCurvesPanel)panelInfo.WorkingPanel;
            CriteraStorage criteriaStorage = (CriteraStorage)(panel.ClientStorage);
            PanelStorageCollection storage = panelInfo.Storage;

            bool isSelected;
            // Handlers stay detached while the measurement and data change, so intermediate
            // control updates do not start partial rebuilds.
            RemoveEventHandlers( panel );

            int index = 0;
            string measurementName = string.Empty;
            // ManageList settles on an index, which is then used against the FilterSummaryEntry
            // list alone. Report option entries therefore never count toward it.
            List<BasePanelEntry> all = BasePanelEntry.LoadAllFromType( storage.PanelEntries, typeof( FilterSummaryEntry ) );
            isSelected = storage.ManageList( ref index );
            measurementName = all[index].Name;
            MeasurementIDs measurementID = ((FilterSummaryEntry)all[index]).MeasurementID;

            panel.MeasurementName = measurementName;
            // The band levels are loaded into CurveData and CurveData13 before the rebuild, which
            // reads them.
            UpdateCurveDataPoints( slmDAL, sel, criteriaStorage, measurementID );
            // Calling the type-change handler directly runs the full rebuild: the criterion list,
            // chart, values table and limits.
            _panel_OnCurveTypeChanged( panel );

            string detail = string.Empty;
            // A measurement name adds " - " plus its translation to the header. An empty name
            // leaves the detail empty.
            if( !string.IsNullOrEmpty( measurementName ) )
                detail = detail + " - " + MIREVEXLocalizer.TranslateString( measurementName );

            panel.HeaderText = this.MakeHeaderText( panelInfo.SessionName, storage.Title, detail );

            RestoreEventHandlers( panel );

            // The view is fitted after the rebuild, so it covers the newly drawn series.
            panel.FitToView();

            return isSelected;
        }

        #region Serialization
        /// <summary>
        /// Extract Template
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="panelInfo"></param>
        /// <param name="isLocalTemplate"></param>
        public override void ExtractTemplate( XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate )
        {
            // Nothing is written when either the storage or the writer is null.
            PanelStorageCollection storage = panelInfo.Storage;
            if( storage == null || writer == null )
                return;

            CriteriaCurvesPanel panel = (CriteriaCurvesPanel)panelInfo.WorkingPanel;

            // The measurement name is found the same way RefreshPanel finds it, by indexing the
            // FilterSummaryEntry list with the selected index.
            int index = storage.FindSelectedIndex();
            List<BasePanelEntry> all = BasePanelEntry.LoadAllFromType( storage.PanelEntries, typeof( FilterSummaryEntry ) );
            string measurementName = all[index].Name;

            // The base settings are written first. After them comes a Value element holding a
            // Curves child and a Limits child, which is the shape ApplyTemplate expects.
            this.BaseExtractTemplate( writer, storage.Title );

            writer.WriteStartElement( CC_SettingsElementName );
            writer.WriteAttributeString( CC_MeasurementName, measurementName );

            writer.WriteStartElement( CurvesElementName );
            // bool.ToString yields True or False, which Boolean.TryParse accepts on load.
            writer.WriteAttributeString( CurveShowGridLinesAttributeName, panel.CurveGridVisibility.ToString() );

            AxisPropertyStorage chartHorizontalAxis = new AxisPropertyStorage( panel.MainChartHorizontalAxis, ChartHorizontalAxisElementName );
            chartHorizontalAxis.Serialize( writer );

            AxisPropertyStorage chartVerticalAxis = new AxisPropertyStorage( panel.MainChartVerticalAxis, ChartVerticalAxisElementName );
            chartVerticalAxis.Serialize( writer );

            // Axis titles are stored through their Content objects, using the same
            // AxisPropertyStorage type as the axes themselves.
            AxisPropertyStorage chartHorizontalAxisTitle = new AxisPropertyStorage( (DependencyObject)panel.ChartHorizontalAxisTitle.Content, ChartHorizontalAxisTitleElementName );
            chartHorizontalAxisTitle.Serialize( writer );

            AxisPropertyStorage chartVerticalAxisTitle= new AxisPropertyStorage( (DependencyObject)panel.ChartVerticalAxisTitle.Content, ChartVerticalAxisTitleElementName );
            chartVerticalAxisTitle.Serialize( writer );

            // Each label is wrapped in its own CurvesLabel element, so the reader can find them
            // with SelectNodes.
            foreach( MessageWindow window in panel.ChartLabels )
            {
                writer.WriteStartElement( ChartLabelElementName );
                window.Serialize( writer );
                writer.WriteEndElement();
            } // foreach
            // Closes Curves before the Limits element is opened as its sibling.
            writer.WriteEndElement();

            writer.WriteStartElement( LimitsElementName );
            writer.WriteAttributeString( LimitsShowGridLinesAttributeName, panel.LimitsGridVisibility.ToString() );

            AxisPropertyStorage limitsHorizontalAxis = new AxisPropertyStorage( panel.MainLimitsHorizontalAxis, LimitsHorizontalAxisElementName );
            limitsHorizontalAxis.Serialize( writer );

            AxisPropertyStorage limitsVerticalAxis = new AxisPropertyStorage( panel.MainLimitsVerticalAxis, LimitsVerticalAxisElementName );
            limitsVerticalAxis.Serialize( writer );

            AxisPropertyStorage limitsHorizontalAxisTitle = new AxisPropertyStorage( (DependencyObject)panel.LimitsHorizontalAxisTitle.Content, LimitsHorizontalAxisTitleElementName );
            limitsHorizontalAxisTitle.Serialize( writer );

            AxisPropertyStorage limitsVerticalAxisTitle= new AxisPropertyStorage( (DependencyObject)panel.LimitsVerticalAxisTitle.Content, LimitsVerticalAxisTitleElementName );
            limitsVerticalAxisTitle.Serialize( writer );

            // Limits labels are written the same way, under LimitsLabel elements.
            foreach( MessageWindow window in panel.LimitsLabels )
            {
                writer.WriteStartElement( LimitsLabelElementName );
                window.Serialize( writer );
                writer.WriteEndElement();
            } // foreach
            writer.WriteEndElement();

            // Closes Value. The three WriteEndElement calls close the Value, Curves and Limits
            // elements opened above.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Apply Template
        /// </summary>
        /// <param name="node"></param>
        /// <param name="panelInfo"></param>
        /// <param name="isLocalTemplate"></param>
        /// <returns></returns>
        public override bool ApplyTemplate( XmlElement node, PanelInformation panelInfo, bool isLocalTemplate )
        {
            // A null node or panelInfo returns false. A panel without storage returns true without
            // applying anything.
            if( node == null || panelInfo == null )
                return false;

            CriteriaCurvesPanel panel = (CriteriaCurvesPanel)panelInfo.WorkingPanel;

            PanelStorageCollection storage = panelInfo.Storage;
            if( storage == null )
                return true;

            // The base settings are applied first, matching the order in which ExtractTemplate
            // wrote them.
            this.BaseApplyTemplate( node, storage );

            // A template without a Value element keeps the current panel settings, but the refresh
            // at the end still runs.
            XmlNode root = node.SelectSingleNode( CC_SettingsElementName );
            if( root != null )
            {
                XmlAttribute measurementNameElement = root.Attributes[ CC_MeasurementName ];
                if( measurementNameElement != null )
                {
                    string measurementName = measurementNameElement.Value;
                    // The measurement is only marked as selected here. The RefreshPanel call at
                    // the end loads its data.
                    storage.SetNameAsSelected( measurementName );
                }

                // Once Value is present, a Curves child is required here and a Limits child is
                // required below, because both are dereferenced without a null check.
                XmlElement curvesElement = (XmlElement)root.SelectSingleNode( CurvesElementName );

                // The dictionary is keyed by the element names used in ExtractTemplate, so each
                // axis record is found by the constant it was saved under.
                Dictionary<string, AxisPropertyStorage> loadedAxisDatas = AxisPropertyStorage.Deserialize( curvesElement );

                XmlAttribute curveShowGridLinesElement = curvesElement.Attributes[ CurveShowGridLinesAttributeName ];
                if( curveShowGridLinesElement != null && !String.IsNullOrEmpty( curveShowGridLinesElement.Value ) )
                {
                    bool state = true;
                    // An unparsable value sets the visibility to false, because TryParse writes
                    // false to its out argument when it fails.
                    Boolean.TryParse( curveShowGridLinesElement.Value, out state );
                    panel.CurveGridVisibility = state;
                } // if

                // TryGetValue sets loadedAxisData to null when a key is missing. Reusing the
                // variable across lookups therefore never carries an earlier axis record over.
                AxisPropertyStorage loadedAxisData = null;
                loadedAxisDatas.TryGetValue( ChartHorizontalAxisElementName, out loadedAxisData );
                if( loadedAxisData != null )
                    loadedAxisData.PopulateObject( panel.MainChartHorizontalAxis );

                loadedAxisDatas.TryGetValue( ChartVerticalAxisElementName, out loadedAxisData );
                if( loadedAxisData != null )
                    loadedAxisData.PopulateObject( panel.MainChartVerticalAxis );

                loadedAxisDatas.TryGetValue( ChartHorizontalAxisTitleElementName, out loadedAxisData );
                if( loadedAxisData != null )
                    loadedAxisData.PopulateObject( (DependencyObject)panel.ChartHorizontalAxisTitle.Content );
                
                loadedAxisDatas.TryGetValue( ChartVerticalAxisTitleElementName, out loadedAxisData );
                if( loadedAxisData != null )
                    loadedAxisData.PopulateObject( (DependencyObject)panel.ChartVerticalAxisTitle.Content );

                // Each stored label is rebuilt from its element and added to the curves chart.
                XmlNodeList labelNodes = curvesElement.SelectNodes( ChartLabelElementName );
                foreach( XmlElement labelNode in labelNodes )
                {
                    MessageWindow window = MessageWindow.Deserialize( labelNode );
                    panel.AddChartLabel( window );
                }

                // The limits section is read with the same steps and its own element names.
                XmlElement limitsElement = (XmlElement)root.SelectSingleNode( LimitsElementName );
                loadedAxisDatas = AxisPropertyStorage.Deserialize( limitsElement );

                XmlAttribute limitsShowGridLinesElement = limitsElement.Attributes[ LimitsShowGridLinesAttributeName ];
                if( limitsShowGridLinesElement != null && !String.IsNullOrEmpty( limitsShowGridLinesElement.Value ) )
                {
                    bool state = true;
                    Boolean.TryParse( limitsShowGridLinesElement.Value, out state );
                    panel.LimitsGridVisibility = state;
                } // if

                loadedAxisDatas.TryGetValue( LimitsHorizontalAxisElementName, out loadedAxisData );
                if( loadedAxisData != null )
                    loadedAxisData.PopulateObject( panel.MainLimitsHorizontalAxis );

                loadedAxisDatas.TryGetValue( LimitsVerticalAxisElementName, out loadedAxisData );
                if( loadedAxisData != null )
                    loadedAxisData.PopulateObject( panel.MainLimitsVerticalAxis );

                loadedAxisDatas.TryGetValue( LimitsHorizontalAxisTitleElementName, out loadedAxisData );
                if( loadedAxisData != null )
                    loadedAxisData.PopulateObject( (DependencyObject)panel.LimitsHorizontalAxisTitle.Content );
                
                loadedAxisDatas.TryGetValue( LimitsVerticalAxisTitleElementName, out loadedAxisData );
                if( loadedAxisData != null )
                    loadedAxisData.PopulateObject( (DependencyObject)panel.LimitsVerticalAxisTitle.Content );

                labelNodes = limitsElement.SelectNodes( LimitsLabelElementName );
                foreach( XmlElement labelNode in labelNodes )
                {
                    MessageWindow window = MessageWindow.Deserialize( labelNode );
                    panel.AddLimitsLabel( window );
                }
            }

            // The refresh loads the measurement chosen above and rebuilds every view with the
            // restored settings.
            this.RefreshPanel( panelInfo, RefreshPanelMode.ApplyChanges );

            // The method reports true whenever node and panelInfo were non-null, whether or not a
            // Value element was found.
            return true;
        }
        #endregion //Serialization

        #region Reporting
        /// <summary>
        /// Create report section
        /// </summary>
        /// <param name="panelInfo"></param>
        /// <param name="maxWidth"></param>
        /// <param name="maxHeight"></param>
        /// <returns></returns>
        public override BaseReportSection CreateReportSection( PanelInformation panelInfo, double maxWidth, double maxHeight )
        {
            ReportDefinition.CriteriaCurvesReportSection reportCriteriaCurveReportSection = null;
            CriteriaCurvesPanel panel = (CriteriaCurvesPanel)panelInfo.WorkingPanel;
            CriteraStorage criteraStorage = (CriteraStorage)(panel.ClientStorage);
            CurveTypeAttribute attribute = criteraStorage.CurveAttributes[panel.GetSelectedCurveType().Index];
            CurveBase criteriaCurve = criteraStorage.CriteriaCurve;
            PanelStorageCollection storage = panelInfo.Storage;
            List<BasePanelEntry> measurementNames = BasePanelEntry.LoadAllFromType( storage.PanelEntries, typeof( FilterSummaryEntry ) );
            int selectedIndex = storage.FindSelectedIndex();
            // These are the names of the enabled report options. They are the translated strings
            // set in AddPanel, which is why each check below translates before comparing.
            List<string> selectedCategoryEntries = FindSelectedPrintCategoryEntries( panelInfo );
            bool evaluated = panel.IsEvaluationChecked();
            // UseTangencyText is N/A when the curve cannot force tangency, and otherwise the
            // translated True or False. SelectedCriterion stays empty unless evaluation is
            // checked.
            reportCriteriaCurveReportSection = new ReportDefinition.CriteriaCurvesReportSection()
            {
                CurveName = criteraStorage.SessionType.ToString(),
                MeasurementName = measurementNames[selectedIndex].Name,
                CurveTitle = panel.CurveTitle,
                CriteriaName = panel.CurveName,
                ResultDetailText = panel.GetResultDetail(),
                UseTangencyText = criteriaCurve.CanForceTangency ? ( panel.UseTangency ? MIREVEXLocalizer.TranslateString( "True" ) : MIREVEXLocalizer.TranslateString( "False" ) ) : MIREVEXLocalizer.TranslateString( "N/A" ),
                SelectedCriterion = evaluated ? panel.GetSelectedCurveCriterion().Name : String.Empty
            };

            // The curves chart is captured as an image only when its report option is enabled.
            if( selectedCategoryEntries.Contains( MIREVEXLocalizer.TranslateString( CurvesElementName ) ) ) // P-1863157
            {
                reportCriteriaCurveReportSection.CurvesSection = new ChartPanelReportSection();
                CreateCriteriaImageForReporting( panel, true, reportCriteriaCurveReportSection.CurvesSection, maxWidth, maxHeight );
            } // if

            // The limits image also needs the curve to have limit curves. This matches
            // PopulateLimits, which adds no limits chart without them.
            if( criteriaCurve.HasLimitCurves && selectedCategoryEntries.Contains( MIREVEXLocalizer.TranslateString( LimitsElementName ) ) ) // P-1863157
            {
                reportCriteriaCurveReportSection.LimitsSection = new ChartPanelReportSection();
                CreateCriteriaImageForReporting( panel, false, reportCriteriaCurveReportSection.LimitsSection, maxWidth, maxHeight );
            } // if

            // The values table is rebuilt from storage by ExtractData rather than read from the
            // on-screen grid. It uses the panel header as its title and as the base of its xaml
            // file name.
            if( selectedCategoryEntries.Contains( MIREVEXLocalizer.TranslateString( "Values" ) ) ) // P-1863695
            {
                reportCriteriaCurveReportSection.ValuesSection = new LoggedDataTablePanelReportSection();
                reportCriteriaCurveReportSection.ValuesSection.Data = ExtractData( panel );
                reportCriteriaCurveReportSection.ValuesSection.Title = panelInfo.HeaderText;
                reportCriteriaCurveReportSection.ValuesSection.TablePath = BasePanelCreator.MakeExternalFileName( panelInfo.HeaderText, "xaml" );
            }

            return reportCriteriaCurveReportSection;
        }
        #endregion //Reporting
        #endregion

        /// <summary>
        /// Adds the five shared delegates. Each call must be balanced by RemoveEventHandlers,
        /// because adding a delegate twice makes it run twice per event.
        /// </summary>
        private static void RestoreEventHandlers( CriteriaCurvesPanel panel )
        {
            panel.OnCurveModeChanged += _panel_OnCurveModeChanged;
            panel.OnCurveTypeChanged += _panel_OnCurveTypeChanged;
            panel.OnUseTangencyChanged += _panel_OnUseTangencyChanged;
            panel.OnCurveCriterionChanged += _panel_OnCurveCriterionChanged;
            panel.OnSelectedTabPageChanged += _panel_OnSelectedTabPageChanged;
        }

        /// <summary>
        /// Removes the same delegate instances that RestoreEventHandlers added.
        /// </summary>
        private static void RemoveEventHandlers( CriteriaCurvesPanel panel )
        {
            panel.OnCurveModeChanged -= _panel_OnCurveModeChanged;
            panel.OnCurveTypeChanged -= _panel_OnCurveTypeChanged;
            panel.OnUseTangencyChanged -= _panel_OnUseTangencyChanged;
            panel.OnCurveCriterionChanged -= _panel_OnCurveCriterionChanged;
            panel.OnSelectedTabPageChanged -= _panel_OnSelectedTabPageChanged;
        }

        /// <summary>
        /// Fills both CriteraStorage arrays from one measurement. CurveData holds 11 octave levels
        /// and CurveData13 holds 33 third-octave levels, whichever kind the data source returned.
        /// </summary>
        private static void UpdateCurveDataPoints( SLM_DAL dal, MIREVEX.BaseDAL.Selection sel, CriteraStorage criteriaStorage, MeasurementIDs measurementID )
        {
            List<FilterSummaryResult> tempData = dal.GetFilterSummaryDataWithFilterID( sel.IsSession, sel.ID, measurementID );

            // Fewer than 33 results are treated as octave data. For example, 11 octave results
            // take this branch, while a full set of 33 third-octave results takes the other.
            if( tempData.Count < ( int )ThirdOctavePositions.Total )
            {
                // Bands with no result stay at 0.
                double[] octaves = FindOctaves( tempData );

                criteriaStorage.CurveData = octaves;

                // Each octave level is copied into three consecutive third-octave slots, so 11
                // octaves fill all 33 slots. For example, a 16 Hz level of 50 dB lands in slots 0,
                // 1 and 2. CurveData13 is written in place, so it must already hold 33 entries.
                for( int i = 0, j = 0; i < criteriaStorage.CurveData.Length; i++ )
                {
                    criteriaStorage.CurveData13[j++] = octaves[i];
                    criteriaStorage.CurveData13[j++] = octaves[i];
                    criteriaStorage.CurveData13[j++] = octaves[i];
                }
            }
            else
            {
                double[] thirdOctaves = FindThirdOctaves( tempData );
                criteriaStorage.CurveData13 = thirdOctaves;

                double value = 0d;

                // Each octave is the energy average of its three third-octave bands. With bands of
                // 60, 60 and 60 dB, the sum is 3×10^6, dividing by 3 gives 10^6, and 10·log10
                // gives 60 dB. Eleven steps of three cover all 33 slots.
                for( int i = 0, j = 0; i < ( int )ThirdOctavePositions.Total; )
                {
                    value = Math.Pow( 10d, thirdOctaves[i] / 10d ) + Math.Pow( 10d, thirdOctaves[i + 1] / 10d ) + Math.Pow( 10d, thirdOctaves[i + 2] / 10d );
                    // A NaN or infinite energy sum stores 0 in place of a level.
                    criteriaStorage.CurveData[j] = j < criteriaStorage.CurveData.Length && !Double.IsNaN( value ) && !Double.IsInfinity( value ) ? 10d * Math.Log10( value / 3d ) : 0d;
                    i += 3;
                    ++j;
                }
            }
        }

        private Boolean GetCapturedCurveForStudy( CriteraStorage criteriaStorage, SLM_DAL dal, Guid studyID )
        {
            bool capturedCurve = false;
            // A null result means the study has no captured curve, and the method returns false.
            byte[] capturedBytes = dal.GetStudySoundCurve( studyID );
           
            if( capturedBytes != null )
            {
                // Reads 33 values from 66 bytes, two bytes per value with the low byte first. The
                // short cast makes the high byte signed, so the bytes 0x10, 0x01 give 272 and the
                // bytes 0xFF, 0xFF give -1.
                int[] values = new int[ 33 ];
                for( int i = 0, j = 0; i < values.Length; i++, j += 2 )
                    values[ i ] = capturedBytes[ j ] + ( ( short )( ( int )capturedBytes[ j + 1 ] << 8 & 0xFF00 ) );

                // The Captured object is kept in storage so that PopulateCriterionEntries can use
                // it, instead of a new instance, when that type is chosen.
                criteriaStorage.StudyCaptured = new Captured( values );
                capturedCurve = true;
            }

            return capturedCurve;
        }

        private void PopulateTypes( CriteriaCurvesPanel panel, bool useCapturedCurve )
        {
            CriteraStorage criteraStorage = (CriteraStorage)( panel.ClientStorage );
            // The order of this list defines the type index. A lookup's Index is its position here
            // and is what GetSelectedCurveType().Index addresses. SetPanelConfiguration maps a
            // stored type value to position value − 1.
            List<CurveTypeAttribute> attributes = new List<CurveTypeAttribute>();

            attributes.Add( new CurveTypeAttribute( "NC", typeof( NC ).FullName, SoundCurveTypeIDs.NC ) );
            attributes.Add( new CurveTypeAttribute( "PNC", typeof( PNC ).FullName, SoundCurveTypeIDs.PNC ) );
            attributes.Add( new CurveTypeAttribute( "NR", typeof( NR ).FullName, SoundCurveTypeIDs.NR ) );
            attributes.Add( new CurveTypeAttribute( "NCB", typeof( NCB ).FullName, SoundCurveTypeIDs.NCB ) );
            attributes.Add( new CurveTypeAttribute( "RC", typeof( RC ).FullName, SoundCurveTypeIDs.RC ) );
            attributes.Add( new CurveTypeAttribute( "RC Mark II", typeof( RCMarkII ).FullName, (SoundCurveTypeIDs)(-1) ) );
            attributes.Add( new CurveTypeAttribute( "Audiometric ANSI 1/1", typeof( AudiometricANSI11 ).FullName, SoundCurveTypeIDs.AudiometricANSI ) );
            attributes.Add( new CurveTypeAttribute( "Audiometric ANSI 1/3", typeof( AudiometricANSI13 ).FullName, SoundCurveTypeIDs.AudiometricANSI13 ) );
            attributes.Add( new CurveTypeAttribute( "Audiometric OSHA 1/1", typeof( AudiometricOSHA11 ).FullName, SoundCurveTypeIDs.AudiometricOSHA ) );
 
            // The Captured entry is added only when the study has captured bytes, and it is always
            // last.
            if( useCapturedCurve )
                attributes.Add( new CurveTypeAttribute( "Captured", typeof( Captured ).FullName, SoundCurveTypeIDs.Capture ) );

            criteraStorage.CurveAttributes = attributes;

            // count++ inside the projection numbers the entries 0, 1, 2 and so on. ToList runs the
            // projection once, so the numbers match the list positions.
            int count = 0;
            List<CriteriaEntryLookup> entries = attributes
                .Select( p => new CriteriaEntryLookup( count++, p.DisplayName ) )
                .ToList();

            // The first type is selected initially. SetPanelConfiguration may change it
            // afterwards.
            panel.SetCurveTypes( entries, 0 );
        }

        /// <summary>
        /// Returns the names of enabled checked entries, skipping any entry whose type derives from
        /// MutExclusiveStorageData. CreateReportSection uses these names to decide which report
        /// parts to build.
        /// </summary>
        public List<string> FindSelectedPrintCategoryEntries( PanelInformation panelInfo )
        {
            List<string> selectedPrintCategoryEntries = new List<string>();
            List<BasePanelEntry> checkedEntries = BasePanelEntry.LoadAllFromType( panelInfo.Storage.PanelEntries, typeof( CheckedPanelEntry ) );
            for( int i = 0; i < checkedEntries.Count; i++ )
            {
                CheckedPanelEntry currentEntry = checkedEntries[i] as CheckedPanelEntry;
                if( !typeof( MutExclusiveStorageData ).IsAssignableFrom( currentEntry.GetType() ) && currentEntry.IsEnabled )
                    selectedPrintCategoryEntries.Add( currentEntry.Name );
            }

            return selectedPrintCategoryEntries;
        }

        /// <summary>
        /// Picks the curve object for the selected type, fills the criterion list from its curves
        /// and preselects the criterion that FindCurve matches.
        /// </summary>
        private static void PopulateCriterionEntries( CriteriaCurvesPanel panel )
        {
            CriteraStorage criteraStorage = (CriteraStorage)( panel.ClientStorage );
            CriteriaEntryLookup selectedTypeEntry = panel.GetSelectedCurveType();

            CurveTypeAttribute ctAttribute = criteraStorage.CurveAttributes[ selectedTypeEntry.Index ];
            criteraStorage.SessionType = ctAttribute.DBType;

            bool curveFound = false;
            // Curve objects are cached in CriteriaCurveList, one per runtime type. Switching back
            // to a type therefore reuses its object with its ForceTangency and other settings
            // intact.
            foreach( CurveBase tempCurve in criteraStorage.CriteriaCurveList )
            {
                if( tempCurve.GetType() == Type.GetType( ctAttribute.ObjectName ) )
                {
                    criteraStorage.CriteriaCurve = tempCurve;
                    curveFound = true;
                    break;
                }
            }

            if( !curveFound )
            {
                // ObjectName holds a FullName without an assembly name, so Type.GetType resolves
                // it only from the calling assembly or mscorlib. For the Captured type, the object
                // loaded from the study is used instead of a new instance.
                criteraStorage.CriteriaCurve = ( ctAttribute.DBType == SoundCurveTypeIDs.Capture && criteraStorage.StudyCaptured != null ) ? (CurveBase)( criteraStorage.StudyCaptured ) : (CurveBase)( Activator.CreateInstance( Type.GetType( ctAttribute.ObjectName ) ) );
                criteraStorage.CriteriaCurveList.Add( criteraStorage.CriteriaCurve );
            }

            // The criterion selector is shown only while evaluation is checked.
            bool showEval = panel.IsEvaluationChecked();
            panel.SetCriterionVisibility( showEval );

            List<CriteriaEntryLookup> attributeEntries = new List<CriteriaEntryLookup>();

            // Entry i corresponds to Curves[i]. PopulateChart and PopulateLimits rely on this when
            // they index Curves with GetSelectedCurveCriterion().Index.
            for( int i = 0; i < criteraStorage.CriteriaCurve.Curves.Length; ++i )
            {
                Curve curve = criteraStorage.CriteriaCurve.Curves[i];
                attributeEntries.Add( new CriteriaEntryLookup( i, curve.Name ) );
            }

            panel.SetCriterionEntries( attributeEntries );

            // FindCurve runs with EvalCurve at -1, the value PopulateChart uses when evaluation is
            // off. The criterion whose Tag equals the match is preselected, and with no match the
            // first criterion, 0, is selected.
            criteraStorage.CriteriaCurve.EvalCurve = -1;
            int selectedIndex = 0;
            Curve calcCurve = criteraStorage.CriteriaCurve.FindCurve();
            if( calcCurve != null )
            {
                foreach( Curve tempCurve in criteraStorage.CriteriaCurve.Curves )
                {
                    if( tempCurve.Tag == calcCurve.Tag )
                        break;

                    ++selectedIndex;
                }
            }
            panel.SelectedCriterion = selectedIndex;
        }

        /// <summary>
        /// Applies the session's stored curve settings to the panel. Each parameter is applied only
        /// when present, and a null value leaves the panel's current choice.
        /// </summary>
        private static void SetPanelConfiguration( CriteriaCurvesPanel panel, BaseModuleDAL dal, Guid sessionID )
        {
            CriteraStorage criteraStorage = (CriteraStorage)( panel.ClientStorage );

            object value;

            SoundCurveTypeIDs soundCurveType = SoundCurveTypeIDs.NC;

            value = dal.GetSessionParameter( sessionID, ParameterIDs.SoundCurveModeID, 0, String.Empty );
            if( value != null )
            {
                // Survey mode is on only when the stored mode equals Survey.
                bool surveyMode = ( (SoundCurveModeIDs)value == SoundCurveModeIDs.Survey );
                panel.SetSurveyMode( surveyMode );
            }

            value = dal.GetSessionParameter( sessionID, ParameterIDs.SoundCurveTypeID, 0, String.Empty );
            if( value != null )
            {
                soundCurveType = (SoundCurveTypeIDs)value;
                // Stored type values start at 1 while list positions start at 0, so a stored 1
                // selects position 0 (NC in PopulateTypes). This relies on the stored value order
                // matching the order of CurveAttributes.
                int index = (int)soundCurveType - 1;
                panel.SelectCurveType( index );
            }

            value = dal.GetSessionParameter( sessionID, ParameterIDs.SoundCurveMethodID, 0, String.Empty );
            if( value != null )
            {
                SoundCurveMethodIDs soundCurveMethod = (SoundCurveMethodIDs)value;
                // Tangency is on only when the stored method equals Tangency.
                panel.UseTangency = ( soundCurveMethod == SoundCurveMethodIDs.Tangency );
            }

            value = dal.GetSessionParameter( sessionID, ParameterIDs.SoundCurveCriterionIndex, 0, String.Empty );
            if( value != null )
            {
                int index = Convert.ToInt32( value );
                // soundCurveType keeps its NC default when no type parameter is stored, so the RC
                // adjustment applies only when RC was actually stored. For RC, 20 is subtracted
                // and the result is clamped to 0 through the RC criterion count − 1, so a stored
                // 12 becomes −8 and then 0.
                if( soundCurveType == SoundCurveTypeIDs.RC )
                {
                    int rcCriterionCount = new RC().Curves.Length;
                    index -= 20;
                    if( index < 0 )
                        index = 0;

                    if( index >= rcCriterionCount )
                        index = rcCriterionCount - 1;
                }

                panel.SelectedCriterion = index;
            }
        }

        /// <summary>
        /// Turns an array slice into chart points and widens the shared dB range. startPos skips
        /// into the source array, which is how UserDataStartIndex is applied. offset shifts only
        /// the x values, which is how limit curves are placed. At most maxPoints values are read.
        /// </summary>
        private static List<Point> MakePointList( double[] points, int maxPoints, int startPos, int offset, ref double maxDb, ref double minDb, double idealMin, double idealMax )
        {
            List<Point> list = new List<Point>( points.Length );

            for( int i = 0; i < Math.Min( points.Length, maxPoints ); ++i )
            {
                // The read at startPos + i needs points to hold startPos + min(points.Length,
                // maxPoints) values.
                double currentPoint = points[startPos + i];
                maxDb = Math.Max( maxDb, currentPoint );
                minDb = Math.Min( minDb, currentPoint );
                list.Add( new Point( offset + i, currentPoint ) );
            }

            // The range is widened to include the curve's ideal limits. For example, values of 40
            // to 50 dB with ideal limits of 20 and 90 give minDb 20 and maxDb 90.
            minDb = Math.Min( idealMin, minDb );
            maxDb = Math.Max( idealMax, maxDb );

            return list;
        }

        /// <summary>
        /// Rebuilds the curves chart and the result text from the cached curve object and the
        /// stored band levels.
        /// </summary>
        private static void PopulateChart( CriteriaCurvesPanel panel )
        {
            CriteraStorage criteraStorage = (CriteraStorage)( panel.ClientStorage );
            CurveTypeAttribute ctAttribute = criteraStorage.CurveAttributes[panel.GetSelectedCurveType().Index];
            CurveBase criteriaCurve = criteraStorage.CriteriaCurve;

            // The audiometric and captured types force survey mode off and lock the survey
            // selection. Every other type unlocks it.
            if( ctAttribute.DBType == SoundCurveTypeIDs.AudiometricANSI || ctAttribute.DBType == SoundCurveTypeIDs.AudiometricANSI13 || ctAttribute.DBType == SoundCurveTypeIDs.AudiometricOSHA || ctAttribute.DBType == SoundCurveTypeIDs.Capture )
            {
                panel.SetSurveyMode( false );
                panel.EnableSurveySelection( false );
            }
            else
            {
                panel.EnableSurveySelection( true );
            }

            bool showEval = panel.IsEvaluationChecked();

            // The tangency checkbox is shown only when the curve supports it. Its state comes from
            // the curve object, so a cached curve's setting returns when its type is reselected.
            panel.ShowTangencyControl( criteriaCurve.CanForceTangency );
            panel.UseTangency = criteriaCurve.ForceTangency;

            panel.ClearChartSeries();
            panel.ClearResultDetail();

            // In evaluation mode the selected criterion is forced as the evaluated curve, and
            // otherwise -1 lets FindCurve choose.
            criteriaCurve.EvalCurve = showEval ? panel.SelectedCriterion : -1;
            // ANSI 1/3 and Captured are compared with the 33 third-octave slots, and every other
            // type with the 11 octave values. The same choice is repeated wherever measured data
            // is read.
            criteriaCurve.UserData = ( ctAttribute.DBType == SoundCurveTypeIDs.AudiometricANSI13 || ctAttribute.DBType == SoundCurveTypeIDs.Capture ) ? criteraStorage.CurveData13 : criteraStorage.CurveData;

            Curve calcCurve = criteriaCurve.FindCurve();
            int evalIndex = -1;

            string criteriaName = String.Empty;
            // A null result from FindCurve means no curve matched. In evaluation mode this is
            // reported as Evaluation: Over, and otherwise the measured series is named Over.
            if( showEval )
            {
                evalIndex = panel.GetSelectedCurveCriterion().Index;
                criteriaName = criteriaCurve.Curves[ evalIndex ].Name;
                panel.CurveName = criteriaName;
                if( calcCurve == null )
                {
                    panel.AppendResultDetail( MIREVEXLocalizer.TranslateString( "Evaluation" ) + ": " + MIREVEXLocalizer.TranslateString( "Over" ) );
                    panel.AppendResultDetail("\r\n");
                }
            }
            else
            {
                criteriaName = calcCurve != null ? calcCurve.Name : MIREVEXLocalizer.TranslateString( "Over" );
                panel.CurveName = criteriaName;
            }

            // Non-compliance lines are appended only when the curve reports its compliance result
            // as valid.
            if( criteriaCurve.ComplianceValid )
            {
                string[] noncomplianceResults = criteriaCurve.GetNoncomplianceResults();
                foreach( string nonCompliance in noncomplianceResults )
                {
                    panel.AppendResultDetail( nonCompliance );
                    panel.AppendResultDetail( "\r\n" );
                }
            }

            // maxDb and minDb start at the opposite extremes and are widened by every
            // MakePointList call below. The final range therefore covers all drawn curves, the
            // measured data and the ideal limits.
            double maxDb = double.MinValue;
            double minDb = double.MaxValue;
            // maxPoints is the filter count, so no more values than there are filters are drawn
            // from any array.
            int maxPoints = criteriaCurve.Filters.Length;

            if( showEval )
            {
                Curve curve = criteriaCurve.Curves[evalIndex];
                List<Point> list = MakePointList( curve.Values, maxPoints, 0, 0, ref maxDb, ref minDb, criteraStorage.CriteriaCurve.IdealMinimum, criteraStorage.CriteriaCurve.IdealMaximum );
                panel.AddChartSeries( curve.Name, Colors.Black, 1d, list );
            }
            else
            {
                // In survey mode every visible curve is drawn in black, plus the matched curve in
                // the match colour even when it is hidden.
                foreach( Curve curve in criteriaCurve.Curves )
                {
                    if( curve.Show || calcCurve == curve )
                    {
                        Color color = ( calcCurve == curve ) ? CriteraStorage.MatchCurveColor : Colors.Black;
                        List<Point> list = MakePointList( curve.Values, maxPoints, 0, 0, ref maxDb, ref minDb, criteraStorage.CriteriaCurve.IdealMinimum, criteraStorage.CriteriaCurve.IdealMaximum );
                        panel.AddChartSeries( curve.Name, color, 1d, list );
                    }
                }
            }

            // Filters are placed at x = 0, 1, 2 and so on in filter order. A curve with n filters
            // therefore spans 0 to n − 1, and the axis range below runs to n.
            List<CriteriaFilterNames> filterNamesList = new List<CriteriaFilterNames>();
            double xPosition = 0d;

            foreach( double freq in criteriaCurve.Filters )
            {
                filterNamesList.Add( new CriteriaFilterNames( freq.ToString(), xPosition ) );
                xPosition += 1d;
            }

            // Draw Measured Data 
            double[] curveData = ( ctAttribute.DBType == SoundCurveTypeIDs.AudiometricANSI13 || ctAttribute.DBType == SoundCurveTypeIDs.Capture ) ? criteraStorage.CurveData13 : criteraStorage.CurveData;
            // Measured data is read from UserDataStartIndex onward, so the first plotted level
            // lines up with the curve's first filter.
            List<Point> measureDataPointsList = MakePointList( curveData, maxPoints, criteriaCurve.UserDataStartIndex, 0, ref maxDb, ref minDb, criteraStorage.CriteriaCurve.IdealMinimum, criteraStorage.CriteriaCurve.IdealMaximum );
            // The measured data is drawn as markers named after the criterion or the matched
            // curve, or Over when nothing matched.
            panel.AddChartMarkerSeries( criteriaName, CriteraStorage.SelectedCurveColor, 2d, measureDataPointsList );

            // Set Chart Constraints
            panel.SetChartConstraints( new FixedXYConstraint() { ConstraintsRect = DataRect.Create( 0, minDb, filterNamesList.Count, maxDb ) } );

            // Set Chart View
            panel.SetChartVisible( 0, minDb, filterNamesList.Count, maxDb - minDb );

            // Filter Names
            GenericLocationalLabelProvider<CriteriaFilterNames, double> labelProvider = new GenericLocationalLabelProvider<CriteriaFilterNames, double>( filterNamesList, entry => string.Format( "{0} ", entry.FilterName ) );
            // Filter labels are rotated a quarter turn, so long frequency names fit under closely
            // spaced ticks.
            labelProvider.SetCustomView( (li, uiElement) =>
            {
                FrameworkElement frameworkElement = (FrameworkElement)uiElement;
                frameworkElement.LayoutTransform = new RotateTransform( -90d, 0d, 0d );
            } );

            // Ticks are placed at each entry's Coordinate, the same x positions the points use.
            GenericLocationalTicksProvider<CriteriaFilterNames, double> tickProvider = new GenericLocationalTicksProvider<CriteriaFilterNames, double>( filterNamesList, entry => entry.Coordinate );

            HorizontalAxis mainHorizontalAxis = (HorizontalAxis)panel.MainChartHorizontalAxis;
            mainHorizontalAxis.LabelProvider = labelProvider;
            mainHorizontalAxis.TicksProvider = tickProvider;
        }

        /// <summary>
        /// Refreshes the values tab, using the same rows and columns that ExtractData turns into a
        /// table for export.
        /// </summary>
        private static void PopulateValues( CriteriaCurvesPanel panel )
        {
            List<TableColumnDefinition> userValuesColumns = new List<TableColumnDefinition>();
            List<TableColumnDefinition> curveValuesColumns = new List<TableColumnDefinition>();
            List<ValuesRowInfo> userRowList = new List<ValuesRowInfo>();
            List<ValuesRowInfo> valuesData = new List<ValuesRowInfo>();

            BuildValuesData( panel, userValuesColumns, curveValuesColumns, userRowList, valuesData );

            panel.SetValuesTableColumns( userValuesColumns, curveValuesColumns );
            panel.SetValuesTableData( userRowList, valuesData );
        }

        /// <summary>
        /// Fills the four lists passed in with a name column, one column per unmasked filter, a red
        /// row of measured levels and one row per criterion curve.
        /// </summary>
        private static void BuildValuesData( CriteriaCurvesPanel panel, List<TableColumnDefinition> userValuesColumns, List<TableColumnDefinition> curveValuesColumns, List<ValuesRowInfo> userRowList, List<ValuesRowInfo> valuesData )
        {
            CriteraStorage criteraStorage = (CriteraStorage)( panel.ClientStorage );
            CurveTypeAttribute ctAttribute = criteraStorage.CurveAttributes[ panel.GetSelectedCurveType().Index ];
            CurveBase criteriaCurve = criteraStorage.CriteriaCurve;
            Curve calcCurve = criteriaCurve.FindCurve();

            // Cells are bound by indexer. [0] is the name cell and [i+1] is the cell for filter i.
            Binding binding = new Binding( "[0]" );
            binding.Converter = new FormatterConverter();
            binding.ConverterParameter = "{0}";
            TableColumnDefinition item = new TableColumnDefinition( MIREVEXLocalizer.TranslateString("Curve"), 120d, TableColumnAlignment.Left, binding );

            // The same column instances go into both lists, so the measured table and the curves
            // table share headers.
            userValuesColumns.Add( item );
            curveValuesColumns.Add( item );
            for( int i = 0; i < criteriaCurve.Filters.Length; ++i )
            {
                // An empty FilterMasks shows every filter. Otherwise only filters whose mask is
                // true get a column.
                if( criteriaCurve.FilterMasks.Length == 0 || criteriaCurve.FilterMasks[ i ] == true)
                {
                    binding = new Binding( String.Format( "[{0}]", i + 1 ) );
                    binding.Converter = new FormatterConverter();
                    binding.ConverterParameter = "{0:0.0}";
                    item = new TableColumnDefinition( criteriaCurve.Filters[ i ].ToString(), 40d, TableColumnAlignment.Left, binding );
                    userValuesColumns.Add( item );
                    curveValuesColumns.Add( item );
                }
            } // for i

            ValuesRowInfo valuesRow = new ValuesRowInfo();
            valuesRow.Add( MIREVEXLocalizer.TranslateString("User") );
            double[] curveData = ( ctAttribute.DBType == SoundCurveTypeIDs.AudiometricANSI13 || ctAttribute.DBType == SoundCurveTypeIDs.Capture ) ? criteraStorage.CurveData13 : criteraStorage.CurveData;
            double[] filters = criteraStorage.CriteriaCurve.Filters;
            // The measured row reads from UserDataStartIndex onward and applies the same mask as
            // the columns.
            for( int i = 0; i < filters.Length; i++ )
                if( criteriaCurve.FilterMasks.Length == 0 || criteriaCurve.FilterMasks[ i ] == true)
                    valuesRow.Add( String.Format( "{0:0.0}", curveData[ i + criteriaCurve.UserDataStartIndex ] ) );

            valuesRow.RowColor = Brushes.Red;
            userRowList.Add( valuesRow );

            // Curve rows are black, gray when the curve is hidden, and in the match colour for the
            // matched curve. The match colour overrides gray.
            foreach( Curve curve in criteriaCurve.Curves )
            {
                ValuesRowInfo rowInfo = new ValuesRowInfo();
                rowInfo.Add( curve.Name );
                // i follows the filter index, so each value is tested against the mask of its own
                // filter.
                int i = -1;
                foreach( double value in curve.Values )
                {
                    ++i;
                    if( criteriaCurve.FilterMasks.Length == 0 || criteriaCurve.FilterMasks[ i ] == true)
                        rowInfo.Add( String.Format( "{0:0.0}", value ) );
                }
                Brush brush = Brushes.Black;
                if( !curve.Show )
                    brush = Brushes.Gray;
                if( calcCurve == curve )
                    brush = new SolidColorBrush( CriteraStorage.MatchCurveColor );

                rowInfo.RowColor = brush;
                valuesData.Add( rowInfo );
            }
        }

        /// <summary>
        /// Rebuilds the limits tab. It shows either a message, when the curve has no limit lines,
        /// or a chart of the reference curve, the limit curves and the measured data.
        /// </summary>
        private static void PopulateLimits( CriteriaCurvesPanel panel )
        {
            List<Point> pointsList = null;
            CriteraStorage criteraStorage = (CriteraStorage)( panel.ClientStorage );
            CurveTypeAttribute ctAttribute = criteraStorage.CurveAttributes[ panel.GetSelectedCurveType().Index ];
            CurveBase criteriaCurve = criteraStorage.CriteriaCurve;

            // The tab is cleared first, so a type without limit curves is left showing only the
            // message.
            panel.ClearLimitsTab();

            if( !criteriaCurve.HasLimitCurves )
            {
                string message = MIREVEXLocalizer.TranslateString( "There are no limit lines available for this curve" );
                panel.SetLimitsMessage( message );
                return;
            }

            panel.AddLimitsChart();

            Curve calcCurve = criteriaCurve.FindCurve();
            double maxDb = double.MinValue;
            double minDb = double.MaxValue;
            int maxPoints = criteriaCurve.Filters.Length;

            // In survey mode only the matched curve is drawn. If FindCurve matched nothing, no
            // reference curve appears.
            if( panel.IsSurveyChecked() )
            {
                // Add the curve that was matched
                foreach( Curve curve in criteriaCurve.Curves )
                {
                    if( calcCurve == curve )
                    {
                        pointsList = MakePointList( curve.Values, maxPoints, 0, 0, ref maxDb, ref minDb, criteraStorage.CriteriaCurve.IdealMinimum, criteraStorage.CriteriaCurve.IdealMaximum );
                        panel.AddLimitsSeries( curve.Name, CriteraStorage.MatchCurveColor, 1d, pointsList );

                        break;
                    }
                }
            }
            else
            {
                // Add only the curve that was selected No need to add any previous curves
                Curve curve = criteriaCurve.Curves[panel.GetSelectedCurveCriterion().Index];
                pointsList = MakePointList( curve.Values, maxPoints, 0, 0, ref maxDb, ref minDb, criteraStorage.CriteriaCurve.IdealMinimum, criteraStorage.CriteriaCurve.IdealMaximum );
                panel.AddLimitsSeries( curve.Name, CriteraStorage.MatchCurveColor, 1d, pointsList );
            }

            // Each limit curve is shifted along x by its Offset. The dB range still grows to
            // include its values.
            foreach( LimitCurve curve in criteriaCurve.LimitCurves )
            {
                pointsList = MakePointList( curve.Values, maxPoints, 0, curve.Offset, ref maxDb, ref minDb, criteraStorage.CriteriaCurve.IdealMinimum, criteraStorage.CriteriaCurve.IdealMaximum );
                panel.AddLimitsSeries( curve.Name, Colors.Black, 1d, pointsList );
            }

            double[] curveData = ( ctAttribute.DBType == SoundCurveTypeIDs.AudiometricANSI13 || ctAttribute.DBType == SoundCurveTypeIDs.Capture ) ? criteraStorage.CurveData13 : criteraStorage.CurveData;
            pointsList = MakePointList( curveData, maxPoints, criteriaCurve.UserDataStartIndex, 0, ref maxDb, ref minDb, criteraStorage.CriteriaCurve.IdealMinimum, criteraStorage.CriteriaCurve.IdealMaximum );
            // Measured data is drawn as red markers with no series name.
            panel.AddLimitsMarkerSeries( String.Empty, Colors.Red, 1d, pointsList );

            // The filter positions, axis range and rotated labels are built exactly as in
            // PopulateChart.
            List<CriteriaFilterNames> filterNamesList = new List<CriteriaFilterNames>();
            double xPosition = 0d;

            foreach( double freq in criteriaCurve.Filters )
            {
                filterNamesList.Add( new CriteriaFilterNames( freq.ToString(), xPosition ) );
                xPosition += 1d;
            }

            // Set Chart Constraints
            panel.SetLimitsConstraints( new FixedXYConstraint() { ConstraintsRect = DataRect.Create( 0, minDb, filterNamesList.Count, maxDb ) } );

            // Set Chart View
            panel.SetLimitsVisible( 0, minDb, filterNamesList.Count, maxDb - minDb );

            // Filter Names
            GenericLocationalLabelProvider<CriteriaFilterNames, double> labelProvider = new GenericLocationalLabelProvider<CriteriaFilterNames, double>( filterNamesList, entry => String.Format( "{0} ", entry.FilterName ) );
            labelProvider.SetCustomView( ( li, uiElement ) =>
            {
                FrameworkElement frameworkElement = (FrameworkElement)uiElement;
                frameworkElement.LayoutTransform = new RotateTransform( -90 );
            } );

            GenericLocationalTicksProvider<CriteriaFilterNames, double> tickProvider = new GenericLocationalTicksProvider<CriteriaFilterNames, double>( filterNamesList, entry => entry.Coordinate );

            HorizontalAxis mainHorizontalAxis = (HorizontalAxis)panel.MainLimitsHorizontalAxis;
            mainHorizontalAxis.LabelProvider = labelProvider;
            mainHorizontalAxis.TicksProvider = tickProvider;
        }

        /// <summary>
        /// Places each result at the slot of its filter ID. Results for other filters are ignored,
        /// bands with no result stay 0, and a repeated filter ID keeps its last value.
        /// </summary>
        private static double[] FindOctaves( List<FilterSummaryResult> results )
        {
            double[] octaves = new double[ ( int )OctavePositions.Total ];

            foreach( FilterSummaryResult result in results )
            {
                FilterIDs id = result.FilterID;
                double value = result.Value;

                switch( id )
                {
                    case FilterIDs.Hz16:
                        octaves[( int )OctavePositions.Hz16] = value;
                        break;

                    case FilterIDs.Hz31_5:
                        octaves[( int )OctavePositions.Hz31_5] = value;
                        break;

                    case FilterIDs.Hz63:
                        octaves[( int )OctavePositions.Hz63] = value;
                        break;

                    case FilterIDs.Hz125:
                        octaves[( int )OctavePositions.Hz125] = value;
                        break;

                    case FilterIDs.Hz250:
                        octaves[( int )OctavePositions.Hz250] = value;
                        break;

                    case FilterIDs.Hz500:
                        octaves[( int )OctavePositions.Hz500] = value;
                        break;

                    case FilterIDs.Hz1000:
                        octaves[( int )OctavePositions.Hz1000] = value;
                        break;

                    case FilterIDs.Hz2000:
                        octaves[( int )OctavePositions.Hz2000] = value;
                        break;

                    case FilterIDs.Hz4000:
                        octaves[( int )OctavePositions.Hz4000] = value;
                        break;

                    case FilterIDs.Hz8000:
                        octaves[( int )OctavePositions.Hz8000] = value;
                        break;

                    case FilterIDs.Hz16000:
                        octaves[( int )OctavePositions.Hz16000] = value;
                        break;
                }
            }

            return octaves;
        }

        /// <summary>
        /// Works like FindOctaves over the 33 third-octave slots: missing bands stay 0 and a
        /// repeated filter ID keeps its last value.
        /// </summary>
        private static double[] FindThirdOctaves( List<FilterSummaryResult> results )
        {
            double[] octaves = new double[ ( int )ThirdOctavePositions.Total ];

            foreach( FilterSummaryResult result in results )
            {
                FilterIDs id = result.FilterID;
                double value = result.Value;

                switch( id )
                {
                    case FilterIDs.Hz12_5:
                        octaves[( int )ThirdOctavePositions.Hz12_5] = value;
                        break;

                    case FilterIDs.Hz16:
                        octaves[( int )ThirdOctavePositions.Hz16] = value;
                        break;

                    case FilterIDs.Hz20:
                        octaves[( int )ThirdOctavePositions.Hz20] = value;
                        break;

                    case FilterIDs.Hz25:
                        octaves[( int )ThirdOctavePositions.Hz25] = value;
                        break;

                    case FilterIDs.Hz31_5:
                        octaves[( int )ThirdOctavePositions.Hz31_5] = value;
                        break;

                    case FilterIDs.Hz40:
                        octaves[( int )ThirdOctavePositions.Hz40] = value;
                        break;

                    case FilterIDs.Hz50:
                        octaves[( int )ThirdOctavePositions.Hz50] = value;
                        break;

                    case FilterIDs.Hz63:
                        octaves[( int )ThirdOctavePositions.Hz63] = value;
                        break;

                    case FilterIDs.Hz80:
                        octaves[( int )ThirdOctavePositions.Hz80] = value;
                        break;

                    case FilterIDs.Hz100:
                        octaves[( int )ThirdOctavePositions.Hz100] = value;
                        break;

                    case FilterIDs.Hz125:
                        octaves[( int )ThirdOctavePositions.Hz125] = value;
                        break;

                    case FilterIDs.Hz160:
                        octaves[( int )ThirdOctavePositions.Hz160] = value;
                        break;

                    case FilterIDs.Hz200:
                        octaves[( int )ThirdOctavePositions.Hz200] = value;
                        break;

                    case FilterIDs.Hz250:
                        octaves[( int )ThirdOctavePositions.Hz250] = value;
                        break;

                    case FilterIDs.Hz315:
                        octaves[( int )ThirdOctavePositions.Hz315] = value;
                        break;

                    case FilterIDs.Hz400:
                        octaves[( int )ThirdOctavePositions.Hz400] = value;
                        break;

                    case FilterIDs.Hz500:
                        octaves[( int )ThirdOctavePositions.Hz500] = value;
                        break;

                    case FilterIDs.Hz630:
                        octaves[( int )ThirdOctavePositions.Hz630] = value;
                        break;

                    case FilterIDs.Hz800:
                        octaves[( int )ThirdOctavePositions.Hz800] = value;
                        break;

                    case FilterIDs.Hz1000:
                        octaves[( int )ThirdOctavePositions.Hz1000] = value;
                        break;

                    case FilterIDs.Hz1250:
                        octaves[( int )ThirdOctavePositions.Hz1250] = value;
                        break;

                    case FilterIDs.Hz1600:
                        octaves[( int )ThirdOctavePositions.Hz1600] = value;
                        break;

                    case FilterIDs.Hz2000:
                        octaves[( int )ThirdOctavePositions.Hz2000] = value;
                        break;

                    case FilterIDs.Hz2500:
                        octaves[( int )ThirdOctavePositions.Hz2500] = value;
                        break;

                    case FilterIDs.Hz3150:
                        octaves[( int )ThirdOctavePositions.Hz3150] = value;
                        break;

                    case FilterIDs.Hz4000:
                        octaves[( int )ThirdOctavePositions.Hz4000] = value;
                        break;

                    case FilterIDs.Hz5000:
                        octaves[( int )ThirdOctavePositions.Hz5000] = value;
                        break;

                    case FilterIDs.Hz6300:
                        octaves[( int )ThirdOctavePositions.Hz6300] = value;
                        break;

                    case FilterIDs.Hz8000:
                        octaves[( int )ThirdOctavePositions.Hz8000] = value;
                        break;

                    case FilterIDs.Hz10000:
                        octaves[( int )ThirdOctavePositions.Hz10000] = value;
                        break;

                    case FilterIDs.Hz12500:
                        octaves[( int )ThirdOctavePositions.Hz12500] = value;
                        break;

                    case FilterIDs.Hz16000:
                        octaves[( int )ThirdOctavePositions.Hz16000] = value;
                        break;

                    case FilterIDs.Hz20000:
                        octaves[( int )ThirdOctavePositions.Hz20000] = value;
                        break;
                }
            }

            return octaves;
        }

        /// <summary>
        /// Builds a plain table from the same data shown in the values tab. It is used for the
        /// clipboard, for export and for the report.
        /// </summary>
        private static DataMatrix ExtractData( CriteriaCurvesPanel panel )
        {
            List<TableColumnDefinition> userValuesColumns = new List<TableColumnDefinition>();
            List<TableColumnDefinition> curveValuesColumns = new List<TableColumnDefinition>();
            List<ValuesRowInfo> userRowList = new List<ValuesRowInfo>();
            List<ValuesRowInfo> valuesData = new List<ValuesRowInfo>();

            BuildValuesData( panel, userValuesColumns, curveValuesColumns, userRowList, valuesData );

            DataMatrix dataMatrix = new DataMatrix();

            // Headers come from the user column list alone, which holds the same definitions as
            // the curve list. The first column is 150 wide and left aligned, and the rest are 50
            // wide, right aligned and shown with one decimal.
            for( int i = 0; i < userValuesColumns.Count; i++ )
            {
                TableColumnDefinition tcd = userValuesColumns[i];

                int width = i == 0 ? 150 : 50;
                string format = i == 0 ? "{0}" : "{0:0.0}";
                MatrixColumn.ColumnAlignment alignment = i == 0 ? MatrixColumn.ColumnAlignment.Left : MatrixColumn.ColumnAlignment.Right;
                MatrixColumn col = new MatrixColumn() { Name = tcd.HeaderName, DisplayWidth = width, StringFormat = format, Alignment = alignment };
                dataMatrix.Columns.Add( col );
            }

            // The measured row is added first, followed by one row per criterion curve.
            foreach( ValuesRowInfo item in userRowList )
            {
                List<object> row = item.ToRowData();
                dataMatrix.Rows.Add( row );
            }

            foreach( ValuesRowInfo item in valuesData )
            {
                List<object> row = item.ToRowData();
                dataMatrix.Rows.Add( row );
            }

            return dataMatrix;
        }

        /// <summary>
        /// Saves one chart as a jpg for the report and records its path, title and size. The
        /// on-screen size is always restored afterwards.
        /// </summary>
        private static void CreateCriteriaImageForReporting( CriteriaCurvesPanel panel, bool isCurve, ChartPanelReportSection cprs, double maxWidth, double maxHeight )
        {
            string caption = panel.HeaderText;
            string imageFileName = BasePanelCreator.MakeExternalFileName( caption, "jpg" );
            cprs.ImagePath = imageFileName;
            cprs.Title = caption;

            if( isCurve )
            {
                double width = panel.CurvesChartWidth;
                double height = panel.CurvesChartHeight;
                // Charts wider than 640 are scaled down, keeping the aspect ratio, within maxWidth
                // and maxHeight. For example, 1280 by 600 gives a ratio of 0.5 and becomes
                // min(640, maxWidth) by min(300, maxHeight).
                if( Double.IsNaN( width ) || width > 640d )
                {
                    double ratio = 640d / width;
                    panel.CurvesChartWidth = Math.Min( 640d, maxWidth );
                    panel.CurvesChartHeight = Math.Min( height * ratio, maxHeight );
                }

                // The screenshot is taken at the temporary size, and that size is what the report
                // records.
                panel.SaveCurvesScreenShotToFile( imageFileName );
                cprs.ImageWidth = panel.CurvesChartWidth;
                cprs.ImageHeight = panel.CurvesChartHeight;

                // The size read before scaling is put back, so the panel on screen is unchanged.
                panel.CurvesChartWidth = width;
                panel.CurvesChartHeight = height;
            }
            else
            {
                double width = panel.LimitsChartWidth;
                double height = panel.LimitsChartHeight;
                if( Double.IsNaN( width ) || width > 640d )
                {
                    double ratio = 640d / width;
                    panel.LimitsChartWidth = Math.Min( 640d, maxWidth );
                    panel.LimitsChartHeight = Math.Min( height * ratio, maxHeight );
                }

                panel.SaveLimitsScreenShotToFile( imageFileName );
                cprs.ImageWidth = panel.LimitsChartWidth;
                cprs.ImageHeight = panel.LimitsChartHeight;

                panel.LimitsChartWidth = width;
                panel.LimitsChartHeight = height;
            }
        }

        #region Event Handlers

        void panel_OnToolbarButtonPressed( IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs )
        {
            // The panel's Tag holds its PanelInformation, which leads back to the working criteria
            // panel.
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            CriteriaCurvesPanel criteriaCurvePanel = (CriteriaCurvesPanel)panelInfo.WorkingPanel;

            AxisPropertyStorage axisTitleContent = null;

            switch( eventArgs.Button )
            {
                case ToolbarButton.CopyChartImage:
                {
                    // On the Values tab the table is copied as text, and on either chart tab a
                    // screenshot is copied as an image.
                    if( criteriaCurvePanel.SelectedTabPage == CriteriaCurvesPanelTabPage.Values )
                    {
                        DataMatrix matrix = CriteriaCurvesPanelCreator.ExtractData( criteriaCurvePanel );
                        Clipboard.SetText( matrix.ToString() );
                    }
                    else
                    {
                        System.Windows.Media.Imaging.BitmapSource image = criteriaCurvePanel.CreateJpegScreenshot();
                        Clipboard.SetImage( image );
                    }

                    break;
                }

                case ToolbarButton.ExportData:
                {
                    DataMatrix matrix = CriteriaCurvesPanelCreator.ExtractData( criteriaCurvePanel );
                    this.ExportData( matrix, MIREVEXLocalizer.TranslateString( _text ) );

                    break;
                }

                case ToolbarButton.HideGridLines:
                {
                    // Grid line visibility follows the button's toggle state.
                    criteriaCurvePanel.SetGridLineVisibility( eventArgs.CurrentStateIsNormal );

                    break;
                }

                case ToolbarButton.XAxisTitle:
                {
                    // Horizontal and vertical range editing exclude each other, so each case turns
                    // the other mode off first. Both modes toggle with the button state.
                    criteriaCurvePanel.SetVerticalEditMode( false );
                    criteriaCurvePanel.SetHorizontalEditMode( !eventArgs.CurrentStateIsNormal );

                    break;
                }

                case ToolbarButton.YAxisTitle:
                {
                    criteriaCurvePanel.SetHorizontalEditMode( false );
                    criteriaCurvePanel.SetVerticalEditMode( !eventArgs.CurrentStateIsNormal );

                    break;
                }

                case ToolbarButton.AddLabel:
                {
                    criteriaCurvePanel.AddLabel( BasePanelCreator.DefaultLabelText );

                    break;
                }

                case ToolbarButton.XAxisTitleFont:
                {
                    axisTitleContent = criteriaCurvePanel.GetAxisTitleContent( true );
                    this.ShowChooseFontDialog( criteriaCurvePanel.GetHorizontalAxisTitleContent(), axisTitleContent.Title );
                    break;
                }

                // Axis Label
                case ToolbarButton.XAxisFont:
                {
                    axisTitleContent = criteriaCurvePanel.GetAxisTitleContent( true );
                    this.ShowChooseFontDialog( criteriaCurvePanel.GetHorizontalAxis(), axisTitleContent.Title );
                    break;
                }

                case ToolbarButton.ResetView:
                {
                    criteriaCurvePanel.SetVerticalAxisRange();

                    break;
                }

                case ToolbarButton.YAxisTitleFont:
                {
                    axisTitleContent = criteriaCurvePanel.GetAxisTitleContent( false );
                    this.ShowChooseFontDialog( criteriaCurvePanel.GetVerticalAxisTitleContent(), axisTitleContent.Title );

                    break;
                }

                case ToolbarButton.YAxisFont:
                {
                    // Both range edit modes are turned off before the dialog opens.
                    criteriaCurvePanel.SetHorizontalEditMode( false );
                    criteriaCurvePanel.SetVerticalEditMode( false );

                    axisTitleContent = criteriaCurvePanel.GetAxisTitleContent( false );
                    this.ShowChooseFontDialog( criteriaCurvePanel.GetVerticalAxis(), axisTitleContent.Title );

                    break;
                }
            }
        }

        /// <summary>
        /// A mode change runs the full rebuild and then retitles the curve panel to Matched Curve
        /// in survey mode or Evaluated Curve otherwise.
        /// </summary>
        private static void panel_OnCurveModeChanged( CriteriaCurvesPanel panel )
        {
            panel_OnCurveTypeChanged( panel );

            bool surveyMode = panel.IsSurveyChecked();
            panel.CurveTitle = surveyMode ? MIREVEXLocalizer.TranslateString( "Matched Curve" ) : MIREVEXLocalizer.TranslateString( "Evaluated Curve" );
        }

        /// <summary>
        /// A type change rebuilds everything, including the criterion list, because each type has
        /// its own set of curves. Detaching first keeps events raised while the controls are
        /// refilled from re-entering these handlers.
        /// </summary>
        private static void panel_OnCurveTypeChanged( CriteriaCurvesPanel panel )
        {
        	RemoveEventHandlers( panel );
            PopulateCriterionEntries( panel );
            PopulateChart( panel );
            PopulateValues( panel );
            PopulateLimits( panel );
        	RestoreEventHandlers( panel );
        }

        /// <summary>
        /// The checkbox state is written to the cached curve object, so it persists for that type.
        /// The criterion list is not rebuilt, because tangency does not change which curves exist.
        /// </summary>
        private static void panel_OnUseTangencyChanged( CriteriaCurvesPanel panel )
        {
            CriteraStorage criteraStorage = (CriteraStorage)panel.ClientStorage;

            RemoveEventHandlers( panel );
            criteraStorage.CriteriaCurve.ForceTangency = panel.GetUseTangency();

            PopulateChart( panel );
            PopulateValues( panel );
            PopulateLimits( panel );
            RestoreEventHandlers( panel );
        }
        
        /// <summary>
        /// The criterion list is left alone, so the user's new selection stays while the chart,
        /// values and limits are redrawn.
        /// </summary>
        private static void panel_OnCurveCriterionChanged( CriteriaCurvesPanel panel )
        {
        	RemoveEventHandlers( panel );
            PopulateChart( panel );
            PopulateValues( panel );
            PopulateLimits( panel );
        	RestoreEventHandlers( panel );
        }

        /// <summary>
        /// Switches toolbar buttons between the values table and the two chart tabs. On a chart tab
        /// it also aligns the GridLines button with that tab's own stored grid visibility.
        /// </summary>
        private static void panel_OnSelectedTabPageChanged( CriteriaCurvesPanel panel, CriteriaCurvesPanelTabPage tabPage )
        {
            bool showingList = true;
            if( tabPage == CriteriaCurvesPanelTabPage.Values )
            {
                // the Values tab
                showingList = false;
            }
            else
            {
                // One of the graph tabs
                bool gridLineVisibility = false;

                switch( tabPage )
                {
                    case CriteriaCurvesPanelTabPage.Curves:
                        gridLineVisibility = panel.CurveGridVisibility;
                        break;

                    case CriteriaCurvesPanelTabPage.Limits:
                        gridLineVisibility = panel.LimitsGridVisibility;
                        break;
                } // switch

                // Each chart tab keeps its own grid visibility, so the toggle is reset to the
                // state of the tab now shown.
                ToolbarButtonManager.SetButtonState( panel, ToolbarButton.HideGridLines, gridLineVisibility );
            }

            foreach( ButtonInfoStorage buttonInfo in MyButtons )
            {
                // On the Values tab the flag is false only for Graph buttons, and on a chart tab
                // it is false only for List buttons. Buttons tagged Both get true in either case.
                bool hidden = ( showingList ) ? ( buttonInfo.WhereShown != ButtonInfoStorage.ButtonShowState.List ) : ( buttonInfo.WhereShown != ButtonInfoStorage.ButtonShowState.Graph );
                ToolbarButtonManager.ChangeButtonVisibility( panel, buttonInfo.Button, hidden, buttonInfo.Position );
            }
        }
        #endregion

        #region Minor Data Structures
        /// <summary>
        /// Pairs a toolbar button with the tab kind it belongs to and its Position value.
        /// </summary>
        private struct ButtonInfoStorage
        {
            public enum ButtonShowState
            {
                Graph,
                List,
                Both
            }

            public ToolbarButton Button;
            public ButtonShowState WhereShown;
            /// <summary>
            /// Only the Separator entries get distinct Position values (0, 1 and 2). Every other
            /// entry gets 0 through the two-argument constructor.
            /// </summary>
            public int Position;

            public ButtonInfoStorage( ToolbarButton button, ButtonShowState whereShown )
                : this( button, whereShown, 0 )
            { }

            public ButtonInfoStorage( ToolbarButton button, ButtonShowState whereShown, int position )
            {
                Button = button;
                WhereShown = whereShown;
                Position = position;
            }
        }

        /// <summary>
        /// One horizontal axis entry: the label text for a filter and the x coordinate where its
        /// tick and points sit.
        /// </summary>
        private class CriteriaFilterNames
        {
            public string FilterName { get; set; }

            public double Coordinate { get; set; }

            public CriteriaFilterNames( string name, double coordinate )
            {
                this.FilterName = name;
                this.Coordinate = coordinate;
            }
        }
        #endregion
    }
}
