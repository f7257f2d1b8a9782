/*
 * Builds and runs a stay-time panel: it reads the logged temperature values for one sensor bar,
 * adds a clothing adjustment, and turns each reading into a row of allowed stay times, work/rest
 * cycles or a flag text under the chosen calculation. GetStayTimeData is the only place the result
 * table is built; RefreshPanel binds it to the panel's columns, and CreateReportSection and
 * CreateExportEntry build it again for reports and CSV. All settings live in the panel's
 * StayTimeDataStorage, which AddPanel seeds, ExtractTemplate writes out as XML attributes and
 * ApplyTemplate reads back under the same names. Both the calculate button and template loading
 * end in RefreshPanel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data;
using System.Xml;
using System.Resources;

using MIREVEX.BaseModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.HeatStressFamilyModule;
using MIREVEX.CommonClasses.DynamicListView;

using MIREVEX.ReportDefinition;
using MIREVEX.ExportManager;

using MIREVEX.Localizer;
using MIREVEX.Config;
using MIREVEX.Config.Properties;
using MIREVEX.CommonClasses.Converters;
using System.Windows.Data;

namespace MIREVEX.GalviRen
{
    /// <summary>
    /// Panel creator for the stay-time table. It holds no per-panel state of its own; every method
    /// works from the StayTimeDataStorage of the panel found in PanelInformation.WorkingPanel.
    /// </summary>
    public class StayTimeCalculatorPanelCreator : BasePanelCreator
    {
        #region strings that cannot be localized
        //These are technical identifier values and are not user readable text
        private const string SensorBar1EnabledAttributeName = "SensorBar1Enabled";
        /// <summary>
        /// These attribute names are the keys ExtractTemplate writes and ApplyTemplate reads, so a
        /// saved template only restores a setting while both sides use the same name.
        /// </summary>
        private const string SensorBar2EnabledAttributeName = "SensorBar2Enabled";
        private const string SensorBar3EnabledAttributeName = "SensorBar3Enabled";
        private const string SelectedSensorBarAttributeName = "SelectedSensorBar";
        private const string NavyPHELVisibleAttributeName = "NavyPHELVisible";
        private const string ACGIHVisibleAttributeName = "ACGIHVisible";
        private const string MarineFlagVisibleAttributeName = "MarineFlagVisible";
        private const string EPRIVisibleAttributeName = "EPRIVisible";
        private const string ISOVisibleAttributeName = "ISOVisible";
        private const string CalculationAttributeName = "Calculation";
        private const string SelectedMeasurementAttributeName = "SelectedMeasurement";
        private const string WorkerConditionEnabledAttributeName = "WorkerConditionEnabled";
        private const string SelectedWorkerConditionAttributeName = "SelectedWorkerCondition";
        private const string ClothingFactorAttributeName = "ClothingFactor";
        private const string ClothingTypeEnabledAttributeName = "ClothingTypeEnabled";
        private const string SelectedClothingTypeAttributeName = "SelectedClothingType";
        /// <summary>
        /// _text is the fixed title GetText returns for every selection, and _description is the
        /// text GetPanelDescription returns.
        /// </summary>
        private const string _text = "Stay Time Data";
        private const string _icon = "StayTimeCalculator.png";
        private const string _description = "Adds a stay time calculator to the current layout.";
        #endregion

        #region translatable strings
        /// <summary>
        /// Display names of the clothing types, in the same index order as ClothingFactors;
        /// AddPanel gives this list to the storage, and the CSV export picks from it by
        /// SelectedClothingType.
        /// </summary>
        private static List<string> ClothingTypes = new List<string>(
            new string[] { MIREVEXLocalizer.TranslateString("Work Clothes"),
                            MIREVEXLocalizer.TranslateString("Cotton Coveralls"),
                            MIREVEXLocalizer.TranslateString("Dbl Cotton Coveralls"),
                            MIREVEXLocalizer.TranslateString("Cotton Plus Plastic")});

        /// <summary>
        /// Amount the EPRI calculation adds to the logged temperature for the clothing type at the
        /// same index, e.g. index 2 adds 5.0.
        /// </summary>
        private static double[] ClothingFactors = new double[]{1.0,
                                                                 3.5,
                                                                 5.0,
                                                                 11.0};

        private static readonly object[] DefaultNavyList = new object[]{"",
                                                                    ">8:00",
                                                                    ">8:00",
                                                                    ">8:00",
                                                                    ">8:00",
                                                                    ">8:00",
                                                                    ">8:00"};

        /// <summary>
        /// Marine flag texts used at the ends of the table's range: the first below 27.7 and the
        /// second above 32.2. The first is also shown when no table row is found.
        /// </summary>
        private static readonly string MarineFlagUnderText = MIREVEXLocalizer.TranslateString("White");
        private static readonly string MarineFlagOverText = MIREVEXLocalizer.TranslateString("Black");

        private static readonly string NoLimitText = MIREVEXLocalizer.TranslateString("No Limit");
        /// <summary>
        /// Fallback EPRI row: a blank key slot, then one text for each of the Low, Moderate and
        /// High columns.
        /// </summary>
        private static readonly object[] DefaultERPIList = new object[]{"", NoLimitText,
                                                                     NoLimitText,
                                                                     NoLimitText};

        static readonly string TimestampColumnName = MIREVEXLocalizer.TranslateString("Timestamp");
        /// <summary>
        /// Column index of the temperature column; RefreshPanel takes that column's header from the
        /// result table at this position.
        /// </summary>
        static readonly int MeasurementNamePos = 1;                                               //where index one is the sensor name
        static readonly string SensorColumnName = MIREVEXLocalizer.TranslateString("Sensor Bar");
        static readonly string CalculationColumnName = MIREVEXLocalizer.TranslateString(CalculationAttributeName);
        static readonly string ClothingColumnName = MIREVEXLocalizer.TranslateString("Clothing");
        static readonly string MeasurementColumnName = MIREVEXLocalizer.TranslateString("Measurement");
        static readonly string ConditionColumnName = MIREVEXLocalizer.TranslateString("Worker Condition");

        #endregion

        /// <summary>
        /// The icon is looked up with this module's namespace and the file name in _icon.
        /// </summary>
        protected override string IconModuleName => typeof(StayTimeCalculatorPanelCreator).Namespace;
        protected override string IconName => _icon;

        //--------------------------------------------------------------------------------
        public override string GetText(BaseModuleDAL dal, BaseDAL.Selection sel)
        {
            return _text;   //never changes because this method was only supposed to support one panel type for the module
        }

        public override string GetPanelDescription(BaseModuleDAL dal, BaseDAL.Selection sel)
        {
            return _description;
        }

        /// <summary>
        /// For a session selection, returns false when the AlwaysShowStudies setting is on or the
        /// session holds more than one study. For example, a session with two studies gives a count
        /// of 2 and blocks the panel. A selection that is not a session always allows the panel.
        /// </summary>
        public override bool CanAddPanel(BaseModuleDAL dal, BaseDAL.Selection sel)
        {
            Boolean retVal = true;

            if (sel.IsSession)
            {
                Boolean showStudies = Settings.Default.AlwaysShowStudies;
                int noOfStudies = dal.LoadStudyIDList(sel.ID).Count;

                if (showStudies || (noOfStudies > 1))
                    retVal = false;
            }
            return retVal;
        }

        //--------------------------------------------------------------------------------
        public override void AddPanel(PanelInformation panelInfo)
        {
            // Builds a new panel and fills its defaults from the study. The calls below use dal
            // directly, so this creator needs the module DAL to be a TaltaTiaDAL.
            TaltaTiaDAL dal = panelInfo.ModuleDAL as TaltaTiaDAL;
            BaseDAL.Selection sel = panelInfo.Selection;
            StayTimeCalculatorPanel workingPanel = new StayTimeCalculatorPanel ();
            //setup the default sensor bar


            //find out what sensor bars there are, then set the default to the first sensor bar
            //if there are no sensor bars, set tohte default to zero and let the DAL throw an exception if needed, but this condition should not happen
            List<int> iSensorBars = dal.GetStudySensorBars(sel);
            // Bar indexes are zero-based. A study that reports bars [1, 2] selects bar 1, which
            // later shows as "#2" in the temperature header and as meter 2 in reports. An empty
            // list leaves the value at 0.
            int iSelSensorBar = (iSensorBars.Count > 0) ? iSensorBars[0] : 0;

            

            //more working panel configuration
            StayTimeDataStorage stds = workingPanel.Storage;
            stds.SelectedSensorBar = iSelSensorBar;
            stds.ClothingTypeList = StayTimeCalculatorPanelCreator.ClothingTypes;
             // Clothing type 0 is the first entry of ClothingTypes. The flags below map bar index
             // 0, 1 and 2 to SensorBar1Enabled, SensorBar2Enabled and SensorBar3Enabled, and
             // ApplyTemplate uses the same mapping when it checks a saved selection.
             stds.SelectedClothingType = 0;

            //set up the sensor bar enabled properties for the side bar checkboxes
            stds.SensorBar1Enabled = iSensorBars.Contains(0);
            stds.SensorBar2Enabled = iSensorBars.Contains(1);
            stds.SensorBar3Enabled = iSensorBars.Contains(2);
            // The configured storage is assigned back to the panel, as ApplyTemplate also does
            // after it changes settings.
            workingPanel.Storage = stds;

            // The calculate button leads to panel_OnCalculatePressed, which rebuilds the table
            // through RefreshPanel.
            workingPanel.OnCalculatePressed += new StayTimeCalculatorPanel.OnCalculatePressedDelegate(panel_OnCalculatePressed);

            workingPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, String.Empty);//add this back in if we want stills that can span more than one study
            workingPanel.FamilyType = dal.FamilyType;
            panelInfo.WorkingPanel = workingPanel;

            //setup the storage and the placeholder record
            PanelStorageCollection psc = new PanelStorageCollection(panelInfo);
            // Storage gets an empty entry list under the panel title. ApplyTemplate returns early
            // without applying anything when Storage is null, so Storage must be set here before a
            // template can restore settings.
            psc.SetStorage(new List<BasePanelEntry>(), panelInfo.Title);
            panelInfo.Storage = psc;
        }

        //--------------------------------------------------------------------------------
        public override void CleanupPanel(PanelInformation panelInfo)
        {
            BaseCleanup(panelInfo);
        }

        //--------------------------------------------------------------------------------
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            // Rebuilds every column on each refresh, because the column set depends on the
            // calculation: Navy gives six result columns, ACGIH and ISO four, EPRI three and
            // marine flag one. It always returns true.
            TaltaTiaDAL dal = panelInfo.ModuleDAL as TaltaTiaDAL;
            BaseDAL.Selection sel = panelInfo.Selection;
            StayTimeCalculatorPanel workingPanel = (StayTimeCalculatorPanel)panelInfo.WorkingPanel;
            StayTimeDataStorage stds = workingPanel.Storage;

            // The header uses the title kept in Storage, where AddPanel used panelInfo.Title.
            workingPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Storage.Title, String.Empty);//add this back in if we want stills that can span more than one study

            DataMatrix stayTimeList = GetStayTimeData(dal, sel, stds);

            // Clearing first stops the previous calculation's columns from staying next to the new
            // ones.
            workingPanel.ClearColumns();

            // Bindings use indexers into each row list: "[0]" is the timestamp and "[1]" is the
            // clothing-adjusted temperature, in the same order the Update methods add values to a
            // row.
            var timeColumn = new Binding("[0]");
            timeColumn.Converter = new FormatterConverter();
            timeColumn.ConverterParameter = "{0:yyyy-MM-dd HH:mm:ss}";
            workingPanel.AddColumn(new TableColumnDefinition(TimestampColumnName, 120, timeColumn));

            var measurementColumn = new Binding("[1]");
            measurementColumn.Converter = new FormatterConverter();
            measurementColumn.ConverterParameter = "{0:0.0}";
            // The header of the temperature column is the name GetStayTimeData built: "#", the
            // one-based bar number, then the measurement text.
            workingPanel.AddColumn(new TableColumnDefinition(stayTimeList.Columns[MeasurementNamePos].Name, 100, measurementColumn));

            for (int i = 2; i < stayTimeList.Columns.Count; i++)
            {
                MatrixColumn c = stayTimeList.Columns[i];

                var columnBind = new Binding(string.Format("[{0}]", i));
                workingPanel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString(c.Name), 60, columnBind));
            }

            workingPanel.BindData(stayTimeList.Rows);
            return true;
        }

        //--------------------------------------------------------------------------------
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Writes every storage setting as an attribute on the writer's current element using
            // ToString, so enums are written by name and bools as True or False. ApplyTemplate
            // parses the same attributes back. A null writer writes nothing.
            if (null == writer)
                return;

            StayTimeCalculatorPanel workingPanel = (StayTimeCalculatorPanel)panelInfo.WorkingPanel;
            StayTimeDataStorage stds = workingPanel.Storage;

            //save data specific to the panel being extracted
            writer.WriteAttributeString(SensorBar1EnabledAttributeName, stds.SensorBar1Enabled.ToString());
            writer.WriteAttributeString(SensorBar2EnabledAttributeName, stds.SensorBar2Enabled.ToString());
            writer.WriteAttributeString(SensorBar3EnabledAttributeName, stds.SensorBar3Enabled.ToString());
            // SelectedSensorBar is saved zero-based, the same way it is stored.
            writer.WriteAttributeString(SelectedSensorBarAttributeName, stds.SelectedSensorBar.ToString());
            writer.WriteAttributeString(NavyPHELVisibleAttributeName, stds.NavyPHELVisible.ToString());
            writer.WriteAttributeString(ACGIHVisibleAttributeName, stds.ACGIHVisible.ToString());
            writer.WriteAttributeString(MarineFlagVisibleAttributeName, stds.MarineFlagVisible.ToString());
            writer.WriteAttributeString(EPRIVisibleAttributeName, stds.EPRIVisible.ToString());
            writer.WriteAttributeString(ISOVisibleAttributeName, stds.ISOVisible.ToString());
            writer.WriteAttributeString(CalculationAttributeName, stds.Calculation.ToString());
            writer.WriteAttributeString(SelectedMeasurementAttributeName, stds.SelectedMeasurement.ToString());
            writer.WriteAttributeString(WorkerConditionEnabledAttributeName, stds.WorkerConditionEnabled.ToString());
            writer.WriteAttributeString(SelectedWorkerConditionAttributeName, stds.SelectedWorkerCondition.ToString());
            writer.WriteAttributeString(ClothingFactorAttributeName, stds.ClothingFactor.ToString());
            writer.WriteAttributeString(ClothingTypeEnabledAttributeName, stds.ClothingTypeEnabled.ToString());
            writer.WriteAttributeString(SelectedClothingTypeAttributeName, stds.SelectedClothingType.ToString());
        }

        //--------------------------------------------------------------------------------
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Restores settings from a template element. A missing or empty attribute keeps the
            // current value. A value that fails to parse sets a bool to false, an int or double to
            // 0, or an enum to the default given below. The order matters: the three enabled flags
            // are read before SelectedSensorBar so that the saved bar can be checked against them.
            if (node == null || panelInfo == null)
                return false;

            PanelStorageCollection psc = panelInfo.Storage;
            if (null == psc)
                return true;	 // This was a brand-new panel and didn't need template information.

            StayTimeCalculatorPanel workingPanel = (StayTimeCalculatorPanel)panelInfo.WorkingPanel;
            StayTimeDataStorage stds = workingPanel.Storage;

            //load in the data specific to the panel being extracted
            XmlAttribute attr = node.Attributes[SensorBar1EnabledAttributeName];
            // Boolean.TryParse accepts "True" or "False" in any letter case, as written by
            // ExtractTemplate; any other text leaves bTempValue false.
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.SensorBar1Enabled = bTempValue;
                }
            }

            attr = node.Attributes[SensorBar2EnabledAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.SensorBar2Enabled = bTempValue;
                }
            }

            attr = node.Attributes[SensorBar3EnabledAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.SensorBar3Enabled = bTempValue;
                }
            }

            // The saved bar is kept only if its enabled flag is set; otherwise the first enabled
            // bar is used. For example, a saved "2" with bar 3 disabled and bar 2 enabled gives 1.
            // An out-of-range "5" reaches the default case and falls back the same way, and with
            // no bar enabled the result is 0.
            attr = node.Attributes[SelectedSensorBarAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    int iTempValue, iErrorPreventer;
                    iTempValue = 0;
                    int.TryParse(attr.Value, out iTempValue);

                    //make sure the bar is really enabled
                    iErrorPreventer = 0;
                    switch (iTempValue)
                    {
                        case 0:
                            if (!stds.SensorBar1Enabled)
                                iErrorPreventer = 1;
                            break;
                        case 1:
                            if (!stds.SensorBar2Enabled)
                                iErrorPreventer = 1;
                            break;
                        case 2:
                            if (!stds.SensorBar3Enabled)
                                iErrorPreventer = 1;
                            break;
                        default:
                            iErrorPreventer = 1;
                            break;
                    }
                    // When iErrorPreventer is 1 the saved bar cannot be used, and the search
                    // checks bars 1, 2 and 3 in that order.
                    if (iErrorPreventer == 1)
                    {
                        if (stds.SensorBar1Enabled)
                            iTempValue = 0;
                        else if (stds.SensorBar2Enabled)
                            iTempValue = 1;
                        else if (stds.SensorBar3Enabled)
                            iTempValue = 2;
                        else
                            iTempValue = 0;
                    }
                    stds.SelectedSensorBar = iTempValue;
                }
            }

            attr = node.Attributes[NavyPHELVisibleAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.NavyPHELVisible = bTempValue;
                }
            }

            attr = node.Attributes[ACGIHVisibleAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.ACGIHVisible = bTempValue;
                }
            }

            attr = node.Attributes[MarineFlagVisibleAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.MarineFlagVisible = bTempValue;
                }
            }

            attr = node.Attributes[EPRIVisibleAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.EPRIVisible = bTempValue;
                }
            }

            attr = node.Attributes[ISOVisibleAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.ISOVisible = bTempValue;
                }
            }

            attr = node.Attributes[CalculationAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    StayTimeDataStorage.StayCalculation eTempValue;
                    eTempValue = StayTimeDataStorage.StayCalculation.Navy;
                    try
                    {
                        // Enum.Parse throws on a name the enum does not define, and the empty
                        // catch then keeps NAVY. Enum.Parse also accepts a numeric string; a
                        // number that matches no case makes GetStayTimeData add no result columns.
                        eTempValue = (StayTimeDataStorage.StayCalculation)StayTimeDataStorage.StayCalculation.Parse(typeof(StayTimeDataStorage.StayCalculation), attr.Value);
                    }
                    catch
                    {
                        //well this is an unexpected, and we do not know the users locale
                        //so we can't display a message here :(
                    }
                    stds.Calculation = eTempValue;
                }
            }

            attr = node.Attributes[SelectedMeasurementAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    MeasurementIDs eTempValue;
                    eTempValue = MeasurementIDs.WBGTIn;
                    try
                    {
                        // Same fallback for the measurement: an unknown name keeps
                        // STAYTIME_CORE_TEMP.
                        eTempValue = (MeasurementIDs)MeasurementIDs.Parse(typeof(MeasurementIDs), attr.Value);
                    }
                    catch
                    {
                        //well this is an unexpected, and we do not know the users locale
                        //so we can't display a message here :(
                    }
                    stds.SelectedMeasurement = eTempValue;
                }
            }

            attr = node.Attributes[WorkerConditionEnabledAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.WorkerConditionEnabled = bTempValue;
                }
            }

            attr = node.Attributes[SelectedWorkerConditionAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    int iTempValue;
                    iTempValue = 0;
                    int.TryParse(attr.Value, out iTempValue);
                    stds.SelectedWorkerCondition = iTempValue;
                }
            }

            attr = node.Attributes[ClothingFactorAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    double dTempValue;
                    dTempValue = 0;
                    // ClothingFactor is the amount added to every logged temperature in the Navy,
                    // ACGIH, ISO and marine flag calculations; EPRI uses the clothing type
                    // instead.
                    double.TryParse(attr.Value, out dTempValue);
                    stds.ClothingFactor = dTempValue;
                }
            }

            attr = node.Attributes[ClothingTypeEnabledAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    bool bTempValue;
                    bTempValue = false;
                    Boolean.TryParse(attr.Value, out bTempValue);
                    stds.ClothingTypeEnabled = bTempValue;
                }
            }

            attr = node.Attributes[SelectedClothingTypeAttributeName];
            if (attr != null)
            {
                if (!String.IsNullOrEmpty(attr.Value))
                {
                    int iTempValue;
                    iTempValue = 0;
                    int.TryParse(attr.Value, out iTempValue);
                    // SelectedClothingType is used as an index into ClothingTypes and
                    // ClothingFactors, which have four entries each, so the lookups that use it
                    // need a value from 0 to 3.
                    stds.SelectedClothingType = iTempValue;
                }
            }

            // After the storage is written back, RefreshPanel rebuilds the table so the restored
            // settings show at once.
            workingPanel.Storage = stds;

            //refresh the panel
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);

            return true;
        }

        //--------------------------------------------------------------------------------
        //This function puts the information that was shown on the panel into a exporti table section for pdf or csv export
        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            // Builds the table again from the current settings through GetStayTimeData, so the
            // report section holds the same rows a refresh would show.
            TaltaTiaDAL dal = panelInfo.ModuleDAL as TaltaTiaDAL;
            BaseDAL.Selection sel = panelInfo.Selection;
            StayTimeCalculatorPanel workingPanel = (StayTimeCalculatorPanel)panelInfo.WorkingPanel;
            StayTimeDataStorage stds = workingPanel.Storage;

            DataMatrix dataTable = GetStayTimeData(dal, sel, stds);

            string sWorker = string.Empty;
            // The worker condition text appears only when that option is on. The acclimatized
            // choice reads "TLV" and any other choice reads the translated "Action Limit".
            if (stds.WorkerConditionEnabled == true)
                sWorker = (stds.SelectedWorkerCondition == (int)StayTimeCalculatorPanel.WorkerCondition.ACCLIMATIZED) ? "TLV" : MIREVEXLocalizer.TranslateString("Action Limit");
            
            // Clothing shows the clothing type name when that option is on, and otherwise the
            // factor as a number, e.g. "3.5".
            string sClothing = (stds.ClothingTypeEnabled == true) ? stds.ClothingTypeList[stds.SelectedClothingType] : stds.ClothingFactor.ToString();

            // ID is the measurement's numeric enum value and Name is its enum name. Meter turns
            // the zero-based bar into a one-based number, so bar 0 is reported as "1". Units is
            // always °C.
            StayTimePanelReportSection section = new StayTimePanelReportSection()
            {
                Data = dataTable,
                Title = panelInfo.HeaderText,
                
                TablePath = MakeExternalFileName(panelInfo.HeaderText, "xaml"),

                ID = Convert.ToInt32(stds.SelectedMeasurement).ToString(),
                Name = stds.SelectedMeasurement.ToString(),
                Meter = Convert.ToString(stds.SelectedSensorBar + 1),
                Calculation = stds.Calculation.ToString(),
                Clothing = sClothing,
                Condition = sWorker,
                Units = "°C"
                
            
            };

            return section;
        }

        //--------------------------------------------------------------------------------
        //This function puts the information that was shown on the panel into a exporti table section for csv export
        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            // Builds a CSV block in one eight-column matrix: a row of settings, a blank row, a row
            // with the result table's column names, then the result rows.
            TaltaTiaDAL dal = panelInfo.ModuleDAL as TaltaTiaDAL;
            BaseDAL.Selection sel = panelInfo.Selection;
            StayTimeCalculatorPanel workingPanel = (StayTimeCalculatorPanel)panelInfo.WorkingPanel;
            StayTimeDataStorage stds = workingPanel.Storage;

            DataMatrix dataTable = GetStayTimeData(dal, sel, stds);

            //basic algorithm for csv export: pad the column names so that every calculation exports the same number of columns
            int numberOfColumns = dataTable.Columns.Count;
            // Each padded case brings the result header to eight columns so it lines up with the
            // eight settings columns: ACGIH has 2 + 4 + 2, EPRI 2 + 3 + 3, marine flag 2 + 1 + 5,
            // and Navy already has 2 + 6.
            switch (stds.Calculation)
            {
                case StayTimeDataStorage.StayCalculation.ACGIH:
                    dataTable.AddColumn("");
                    dataTable.AddColumn("");
                    break;
                case StayTimeDataStorage.StayCalculation.EPRI:
                    dataTable.AddColumn("");
                    dataTable.AddColumn("");
                    dataTable.AddColumn("");
                    break;
                case StayTimeDataStorage.StayCalculation.MarineFlag:
                    dataTable.AddColumn("");
                    dataTable.AddColumn("");
                    dataTable.AddColumn("");
                    dataTable.AddColumn("");
                    dataTable.AddColumn("");
                    break;
                case StayTimeDataStorage.StayCalculation.Navy:
                    break;
            }

            //insert a dynamness list inside a static list
            DataMatrix staticMatrix = new DataMatrix();
            // Labels of the settings columns; the three blank columns bring the matrix to eight.
            staticMatrix.AddColumn(MIREVEXLocalizer.TranslateString("Sensor Bar"));
            staticMatrix.AddColumn(MIREVEXLocalizer.TranslateString(CalculationAttributeName));
            staticMatrix.AddColumn(MIREVEXLocalizer.TranslateString("Measurement"));
            staticMatrix.AddColumn(MIREVEXLocalizer.TranslateString("Clothing"));
            staticMatrix.AddColumn(MIREVEXLocalizer.TranslateString("Worker Condition"));
            staticMatrix.AddColumn("");
            staticMatrix.AddColumn("");
            staticMatrix.AddColumn("");
            // The clothing cell holds the factor for every calculation except EPRI, which shows
            // the clothing type name because EPRI adds the factor of the chosen type instead of
            // ClothingFactor. The bar is written one-based and the worker condition as its stored
            // number.
            staticMatrix.Rows.Add(new List<object>{(stds.SelectedSensorBar + 1).ToString(), stds.Calculation.ToString(), stds.SelectedMeasurement.ToString(), (stds.Calculation != StayTimeDataStorage.StayCalculation.EPRI) ? stds.ClothingFactor.ToString() : StayTimeCalculatorPanelCreator.ClothingTypes[stds.SelectedClothingType], stds.SelectedWorkerCondition.ToString(), "", "", ""});
            // Blank row that separates the settings from the results.
            staticMatrix.Rows.Add(new List<object>{"", "", "", "", "", "", "", ""});

            // The result column names, including the blank padding names, go in as an ordinary row
            // above the data.
            List<object> oColumnNames = new List<object>();
            foreach (MatrixColumn c in dataTable.Columns)
            {
                oColumnNames.Add(c.Name);
            }
            staticMatrix.Rows.Add(oColumnNames);

            // Each result row starts with the timestamp and the temperature, so it lines up under
            // the name row above.
            foreach (List<object> row in dataTable.Rows)
            {
                staticMatrix.Rows.Add(row);
            }

            //returns the ExportEntry with a "synthesized" DataMatrix
            var export = new ExportEntry(((StayTimeCalculatorPanel)panelInfo.WorkingPanel).HeaderText, String.Empty, staticMatrix)
            {
                HasHeaderStyle = false
            };

            return export;
        }

        //--------------------------------------------------------------------------------
        public DataMatrix GetStayTimeData(TaltaTiaDAL dal, BaseDAL.Selection sel, StayTimeDataStorage stds)
        {
            // Every result table starts with a timestamp column and a temperature column named
            // "#", the one-based bar number and the measurement text; for bar 1 the name starts
            // with "#2 ". The chosen calculation then adds its result columns and one row per log
            // entry.
            int iSensorBar = stds.SelectedSensorBar;
            DataMatrix dMatrix = new DataMatrix();
            dMatrix.AddColumn(StayTimeCalculatorPanelCreator.TimestampColumnName);
            dMatrix.AddColumn("#" + (iSensorBar + 1).ToString() + " " + dal.GetMeasurementText(sel.IsSession, sel.ID, stds.SelectedMeasurement, FilterIDs.NotSpecified));
            //ISO shares the ACGIH calculation
            switch (stds.Calculation)
            {
                // A Calculation value that matches no case leaves only the two base columns and no
                // rows.
                case StayTimeDataStorage.StayCalculation.Navy:
                    UpdateNavyCalculation(dal, sel, dMatrix, stds);
                    break;

                case StayTimeDataStorage.StayCalculation.ACGIH:
                case StayTimeDataStorage.StayCalculation.ISO:
                    UpdateACGIH_ISOCalculation(dal, sel, dMatrix, stds);
                    break;

                case StayTimeDataStorage.StayCalculation.MarineFlag:
                    UpdateMarineFlagCalculation(dal, sel, dMatrix, stds);
                    break;

                case StayTimeDataStorage.StayCalculation.EPRI:
                    UpdateERPICalculation(dal, sel, dMatrix, stds);
                    break;
            }

            return dMatrix;
        }

        //--------------------------------------------------------------------------------
        private void UpdateNavyCalculation(TaltaTiaDAL dal, BaseDAL.Selection sel, DataMatrix dataTable, StayTimeDataStorage stds)
        {
            int iSensorBar = stds.SelectedSensorBar;

            dataTable.AddColumn("I");
            dataTable.AddColumn("II");
            dataTable.AddColumn("III");
            dataTable.AddColumn("IV");
            dataTable.AddColumn("V");
            dataTable.AddColumn("VI");

            List<HeatStressHelper.LogData> logLines = HeatStressHelper.GetLogData(dal, sel, stds.SelectedMeasurement, iSensorBar);
            if (logLines == null) return;

            foreach (HeatStressHelper.LogData logLine in logLines)
            {
                // The clothing factor is added in the logged units before the lookup, e.g. 30.0 +
                // 1.0 = 31.0.
                double iTemperature = logLine.Value + stds.ClothingFactor;

                List<object> row = new List<object>();
                row.Add(logLine.TimeStamp);
                row.Add(iTemperature);          //keep the Centigrade
                // The key is the converted value rounded to a whole number with Math.Round, which
                // rounds halves to even, so 87.5 becomes 88 and 86.5 becomes 86.
                int tempF = Convert.ToInt32(Math.Round(HeatStressHelper.CentigradeToFarenheit(iTemperature)));
                // The table is searched on column 0 with that key.
                object[] stayTimes = dal.GenericTableSearch("tblNavyPHEL", 0, tempF);
                if (stayTimes == null || stayTimes.Length == 0)
                {
                    // When no row comes back, the default list gives a blank key slot and ">8:00"
                    // for all six columns.
                    stayTimes = DefaultNavyList;
                }

                // Index 0 of the row is the key column, so copying starts at 1; a returned row
                // with seven values fills exactly the six result columns.
                for (int index = 1; index < stayTimes.Length; index++)
                {
                    row.Add(stayTimes[index]);
                }

                dataTable.Rows.Add(row);
            }
        }

        //--------------------------------------------------------------------------------
        private void UpdateACGIH_ISOCalculation(TaltaTiaDAL dal, BaseDAL.Selection sel, DataMatrix dataTable, StayTimeDataStorage stds)
        {
            // Column labels depend on the calculation: ACGIH uses Light, Moderate, Heavy and Very
            // Heavy, and ISO uses Low, Moderate, High and Very High. The four columns are work
            // levels 0 to 3 in TLVIndexEntries.
            string sColumn1 = string.Empty;
            string sColumn2 = MIREVEXLocalizer.TranslateString("Moderate"); //Moderate in both ACGIH and ISO
            string sColumn3 = string.Empty;
            string sColumn4 = string.Empty;

            //ACGIH
            if (stds.Calculation == StayTimeDataStorage.StayCalculation.ACGIH)
            {
                sColumn1 = MIREVEXLocalizer.TranslateString("Light");
                sColumn3 = MIREVEXLocalizer.TranslateString("Heavy");
                sColumn4 = MIREVEXLocalizer.TranslateString("Very Heavy");

            }
            //ISO
            else if(stds.Calculation == StayTimeDataStorage.StayCalculation.ISO)
            {
                sColumn1 = MIREVEXLocalizer.TranslateString("Low");
                sColumn3 = MIREVEXLocalizer.TranslateString("High");
                sColumn4 = MIREVEXLocalizer.TranslateString("Very High");
            }

            dataTable.AddColumn(sColumn1);
            dataTable.AddColumn(sColumn2);
            dataTable.AddColumn(sColumn3);
            dataTable.AddColumn(sColumn4);

            int iSensorBar = stds.SelectedSensorBar;
            // Only the acclimatized worker condition selects the acclimatized tables. For ISO this
            // flag has no effect, because the TLVIndexEntries constructor forces the acclimatized
            // tables.
            bool isAccl = (stds.SelectedWorkerCondition == (int)StayTimeCalculatorPanel.WorkerCondition.ACCLIMATIZED);

            List<HeatStressHelper.LogData> logLines = HeatStressHelper.GetLogData(dal, sel, stds.SelectedMeasurement, stds.SelectedSensorBar);
            if (logLines != null)
            {
                foreach (HeatStressHelper.LogData log in logLines)
                {
                    double iTemperature = log.Value + stds.ClothingFactor;
                    List<object> row = new List<object>();
                    row.Add(log.TimeStamp);
                    row.Add(iTemperature); //add iTemperature if keeping Centigrade values

                    // One lookup per work level from 0 to 3, matching the four columns above; each
                    // lookup builds a TLVIndexEntries and reads its WorkCycle text.
                    for (int i = 0; i < 4; i++)
                    {
                        TLVIndexEntries entry = new TLVIndexEntries(stds.Calculation, iTemperature, i, isAccl);
                        row.Add(entry.WorkCycle);
                    }
                    dataTable.Rows.Add(row);
                }
            }
        }

        //--------------------------------------------------------------------------------
        private void UpdateMarineFlagCalculation(TaltaTiaDAL dal, BaseDAL.Selection sel, DataMatrix dataTable, StayTimeDataStorage stds)
        {
            // Adds one flag column and gives each log line a text: the translated flag name from
            // the table row, replaced at the low and high ends. When no usable row is found, the
            // under text is shown.
            int iSensorBar = stds.SelectedSensorBar;

            dataTable.AddColumn(MIREVEXLocalizer.TranslateString("Flag"));

            List<HeatStressHelper.LogData> logLines = HeatStressHelper.GetLogData(dal, sel, stds.SelectedMeasurement, iSensorBar);
            if (logLines == null) return;

            foreach (HeatStressHelper.LogData logLine in logLines)
            {
                double iTemperature = logLine.Value + stds.ClothingFactor;
                List<object> row = new List<object>();

                // The key is the adjusted temperature in tenths of a degree, rounded: 29.34
                // becomes 293, and 32.25 becomes 322 because Math.Round rounds the half to even.
                int tempF = Convert.ToInt32(Math.Round(iTemperature * 10));
                object[] stayTime = dal.GenericTableSearch("tblMarine", 0, tempF);

                string mainText = MarineFlagUnderText;

                // A row needs at least a key and a text; otherwise mainText keeps the under text.
                if (stayTime != null && stayTime.Length > 1)
                {
                    // The row's own key is divided by ten to get degrees again, and that value,
                    // not the logged one, decides the replacement. A row key of 330 gives 33.0,
                    // which is above 32.2, so the over text replaces the table's text.
                    var tableTempF = Convert.ToDouble(stayTime[0]) / 10;
                    mainText = MIREVEXLocalizer.TranslateString(Convert.ToString(stayTime[1]));
                    if (tableTempF < 27.7)
                    {
                        mainText = MarineFlagUnderText;
                    }
                    else if (tableTempF > 32.2)
                    {
                        mainText = MarineFlagOverText;
                    }
                }
                row.Add(logLine.TimeStamp);
                row.Add(iTemperature);  //keep the Centigrade value
                row.Add(mainText);
                dataTable.Rows.Add(row);
            }
        }

        //--------------------------------------------------------------------------------
        private void UpdateERPICalculation(TaltaTiaDAL dal, BaseDAL.Selection sel, DataMatrix dataTable, StayTimeDataStorage stds)
        {
            // Adds the Low, Moderate and High columns and fills them from the table row for the
            // temperature, adjusted by the factor of the chosen clothing type instead of
            // stds.ClothingFactor.
            int iSensorBar = stds.SelectedSensorBar;

            dataTable.AddColumn(MIREVEXLocalizer.TranslateString("Low"));
            dataTable.AddColumn(MIREVEXLocalizer.TranslateString("Moderate"));
            dataTable.AddColumn(MIREVEXLocalizer.TranslateString("High"));

            List<HeatStressHelper.LogData> logLines = HeatStressHelper.GetLogData(dal, sel, stds.SelectedMeasurement, iSensorBar);
            if (logLines == null) return;

            double iClothing = 0;
            // A negative clothing type adds nothing; types 0 to 3 pick from ClothingFactors, e.g.
            // type 1 adds 3.5.
            if (stds.SelectedClothingType >= 0)
            {
                iClothing = ClothingFactors[stds.SelectedClothingType];
            }

            foreach (HeatStressHelper.LogData logLine in logLines)
            {
                double iTemperature = logLine.Value + iClothing;

                List<object> row = new List<object>();
                row.Add(logLine.TimeStamp);
                row.Add(iTemperature); //Keep the Centigrade values by placing a double value in ERPI.
                // The key is the adjusted temperature rounded to whole degrees: 28.2 + 3.5 = 31.7
                // gives 32.
                int tempF = Convert.ToInt32(Math.Round(iTemperature));
                object[] stayTimes = dal.GenericTableSearch("tblEPRI", 0, tempF);
                if (stayTimes == null || stayTimes.Length == 0)
                {
                    // Without a row, the default list gives a blank key slot and "No Limit" for
                    // all three columns.
                    stayTimes = DefaultERPIList;
                }

                // Index 0 is the key, so cells start at 1, as in the Navy lookup.
                for (int index = 1; index < stayTimes.Length; index++)
                {
                    row.Add(stayTimes[index]);
                }
                dataTable.Rows.Add(row);
            }
        }

        //--------------------------------------------------------------------------------
        private void panel_OnCalculatePressed(StayTimeCalculatorPanel panel)
        {
            // The panel's Tag must hold its PanelInformation for this cast to work; RefreshPanel
            // then recalculates from the panel's current storage.
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
        }

        //--------------------------------------------------------------------------------
        /*
         * Internal class for the ACGIH and ISO work/rest cycle lookup.
         * 1) The static constructor loads the threshold tables.
         * 2) WorkCycle looks up the work/rest cycle for the given
         * temperature and work level.
        */

        private sealed class TLVIndexEntries
        {
            /// <summary>
            /// Inputs for one lookup: the temperature to compare, the work level used as a row
            /// index from 0 to 3, the calculation that picks the table set, and the worker
            /// condition.
            /// </summary>
            private double _dWBGT;
            private int _iWrkLvl;
            private StayTimeDataStorage.StayCalculation _calculation;
            private bool _isAccl;

            /// <summary>
            /// Four shared tables, filled once by the static constructor. Each holds four work
            /// levels, and each level has five threshold and cycle-text pairs with rising
            /// thresholds; the last threshold, 999.99, matches everything below it.
            /// </summary>
            static object[][] oACGIHAcclEntries;
            static object[][] oACGIHUnacclEntries;
            static object[][] oISOAcclEntries;
            static object[][] oISOUnacclEntries;

            /// <summary>
            /// Runs once before the first instance is created, so every WorkCycle read finds all
            /// four tables filled.
            /// </summary>
            static TLVIndexEntries()
            {
                object[][] oTableACGIHAcclEntries = new object[4][];

                // Each pair is a threshold followed by its text, and WorkCycle returns the text of
                // the first threshold that is not below the temperature.
                oTableACGIHAcclEntries[0] = new object[]{
                                                new object[]{31d, "100/0%"},
                                                new object[]{31.0, "75/25%"},
                                                new object[]{32.0, "50/50%"},
                                                new object[]{32.5, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableACGIHAcclEntries[1] = new object[]{
                                                new object[]{28d, "100/0%"},
                                                new object[]{29.0, "75/25%"},
                                                new object[]{30.0, "50/50%"},
                                                new object[]{31.5, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableACGIHAcclEntries[2] = new object[]{
                                                new object[]{26d, "100/0%"},
                                                new object[]{27.5, "75/25%"},
                                                new object[]{29.0, "50/50%"},
                                                new object[]{30.5, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                // Level 3 starts with two zero thresholds, so any temperature above 0 skips
                // "100/0%" and "75/25%" and is compared first with the 28.0 entry.
                oTableACGIHAcclEntries[3] = new object[]{
                                                new object[]{0d, "100/0%"},
                                                new object[]{0.0, "75/25%"},
                                                new object[]{28.0, "50/50%"},
                                                new object[]{30.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oACGIHAcclEntries = oTableACGIHAcclEntries;

                object[][] oTableACGIHUnacclEntries = new object[4][];

                oTableACGIHUnacclEntries[0] = new object[]{
                                                new object[]{28d, "100/0%"},
                                                new object[]{28.5, "75/25%"},
                                                new object[]{29.5, "50/50%"},
                                                new object[]{30.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableACGIHUnacclEntries[1] = new object[]{
                                                new object[]{25d, "100/0%"},
                                                new object[]{26.0, "75/25%"},
                                                new object[]{27.0, "50/50%"},
                                                new object[]{29.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableACGIHUnacclEntries[2] = new object[]{
                                                new object[]{22.5, "100/0%"},
                                                new object[]{24.0, "75/25%"},
                                                new object[]{25.5, "50/50%"},
                                                new object[]{28.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableACGIHUnacclEntries[3] = new object[]{
                                                new object[]{0d, "100/0%"},
                                                new object[]{0.0, "75/25%"},
                                                new object[]{24.5, "50/50%"},
                                                new object[]{27.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oACGIHUnacclEntries = oTableACGIHUnacclEntries;

                object[][] oTableISOAcclEntries = new object[4][];

                oTableISOAcclEntries[0] = new object[]{
                                                new object[]{30d, "100/0%"},
                                                new object[]{30.5, "75/25%"},
                                                new object[]{31.5, "50/50%"},
                                                new object[]{32.5, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableISOAcclEntries[1] = new object[]{
                                                new object[]{28d, "100/0%"},
                                                new object[]{28.5, "75/25%"},
                                                new object[]{30.0, "50/50%"},
                                                new object[]{32.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableISOAcclEntries[2] = new object[]{
                                                new object[]{26d, "100/0%"},
                                                new object[]{27.5, "75/25%"},
                                                new object[]{29.0, "50/50%"},
                                                new object[]{31.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableISOAcclEntries[3] = new object[]{
                                                new object[]{0d, "100/0%"},
                                                new object[]{0.0, "75/25%"},
                                                new object[]{28.0, "50/50%"},
                                                new object[]{30.5, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oISOAcclEntries = oTableISOAcclEntries;

                object[][] oTableISOUnacclEntries = new object[4][];

                oTableISOUnacclEntries[0] = new object[]{
                                                new object[]{29d, "100/0%"},
                                                new object[]{29.5, "75/25%"},
                                                new object[]{30.0, "50/50%"},
                                                new object[]{31.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableISOUnacclEntries[1] = new object[]{
                                                new object[]{26d, "100/0%"},
                                                new object[]{26.5, "75/25%"},
                                                new object[]{28.0, "50/50%"},
                                                new object[]{29.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableISOUnacclEntries[2] = new object[]{
                                                new object[]{23d, "100/0%"},
                                                new object[]{24.5, "75/25%"},
                                                new object[]{26.5, "50/50%"},
                                                new object[]{28.0, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oTableISOUnacclEntries[3] = new object[]{
                                                new object[]{0d, "100/0%"},
                                                new object[]{0.0, "75/25%"},
                                                new object[]{25.0, "50/50%"},
                                                new object[]{26.5, "25/75%"},
                                                new object[]{999.99, "0/100%"}};

                oISOUnacclEntries = oTableISOUnacclEntries;
            }

            /// <summary>
            /// Only stores the inputs; no table is searched until WorkCycle is read.
            /// </summary>
            public TLVIndexEntries(StayTimeDataStorage.StayCalculation calculation, double dWBGT, int workLevel, bool isAccl)
            {
                this._dWBGT = dWBGT;
                this._iWrkLvl = workLevel;
                this._calculation = calculation;

                //ISO always uses the acclimatized worker condition
                this._isAccl = (calculation == StayTimeDataStorage.StayCalculation.ISO) ? true : isAccl;
            }

            //--------------------------------------------------------------------------------
            /*
             * Picks the data set for the calculation and worker condition
             * and returns the work/rest cycle for the temperature and work level.
             */
            public string WorkCycle
            {
                // Scans the five entries of the chosen work level in order and returns the text of
                // the first threshold at or above the temperature. For example, ACGIH acclimatized
                // level 1 (28, 29, 30, 31.5, 999.99) with 29.4 fails at 28 and 29, matches 30 and
                // returns "50/50%".
                get
                {
                    // oWhichData is set only for ACGIH and ISO, the only two calculations whose
                    // panel path creates this class.
                    object[][] oWhichData = null;
                    switch (_calculation)
                    {
                        case StayTimeDataStorage.StayCalculation.ACGIH:
                            oWhichData = (_isAccl) ? TLVIndexEntries.oACGIHAcclEntries : TLVIndexEntries.oACGIHUnacclEntries;
                            break;
                        case StayTimeDataStorage.StayCalculation.ISO:
                            oWhichData = (_isAccl) ? TLVIndexEntries.oISOAcclEntries : TLVIndexEntries.oISOUnacclEntries;
                            break;
                    }

                    object tableEntry = null;
                    // If no threshold matches, tableEntry is left on the fifth entry, so the
                    // result is "0/100%".
                    for (int entryCount = 0; entryCount < 5; entryCount++)
                    {
                        tableEntry = oWhichData[_iWrkLvl][entryCount];
                        double temperature = Convert.ToDouble(((Array)tableEntry).GetValue(0));
                        // The comparison is inclusive: a temperature that equals a threshold, e.g.
                        // 30.0 at level 1, gets that threshold's text.
                        if (_dWBGT <= temperature)
                        {
                            tableEntry = oWhichData[_iWrkLvl][entryCount];
                            break;
                        }
                    }

                    return ((Array)tableEntry).GetValue(1).ToString();
                }
            }
        }
    }
}
