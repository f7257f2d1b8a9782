/*
 * Builds a table of thermal comfort values for one sensor bar of a single study. Timed dry bulb,
 * dew point, humidity and wind readings are read from the logs, shifted by the user's adjustments,
 * and scored with the Fanger PMV and PPD equations. GetThermalComfortData rebuilds the whole
 * matrix on every call, and ApplyPredictiveCalculations changes its rows in place, so refresh,
 * report and export each start again from fresh log data. The user's inputs live in the panel's
 * ThermalComfortDataStorage. AddPanel seeds it from the sensor bars present, templates save and
 * restore it as attributes, and the reset and calculate buttons replace or keep it before
 * refreshing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using System.Windows;

using System.Xml;
using MIREVEX.CommonClasses.DynamicListView;
using System.Windows.Data;
using MIREVEX.BaseModule;
using MIREVEX.Controls;
using MIREVEX.HeatStressFamilyModule;

using MIREVEX.CommonClasses.Converters;
using MIREVEX.Localizer;
using MIREVEX.ExportManager;
using MIREVEX.ReportDefinition;

namespace MIREVEX.GalviRen
{
    /// <summary>
    /// Panel creator that the module framework calls to add, refresh, archive, report and export
    /// this panel. Its own fields are all constants or static, so every per-panel value is read
    /// from PanelInformation and the panel's storage.
    /// </summary>
    public class ThermalComfortCalculatorPanelCreator : BasePanelCreator
    {
        // Attributes SensorBar 1..3, if missing then does not apply the settings to that sensor bar
        private const string SensorBar1EnabledAttributeName = "SensorBar1Enabled";
        private const string SensorBar2EnabledAttributeName = "SensorBar2Enabled";
        private const string SensorBar3EnabledAttributeName = "SensorBar3Enabled";
        // Attribute selected sensor bar, if missing then does not apply the setting for this attribute
        private const string SelectedSensorBarAttributeName = "SelectedSensorBar";
        // Attribute clothing, if missing then does not apply the settings for this attribute
        private const string ClothingAttributeName = "Clothing";
        // Attribute metabolic rate, if missing then does not apply the settings for this attribute
        private const string MetabolicRateAttributeName = "MetabolicRate";
        // Attribute external work, if missing then does not apply the settings for this attribute
        private const string ExternalWorkAttributeName = "ExternalWork";
        // Attribute DryBulb, if missing then does not apply the settings for this attribute
        private const string DryBulbAttributeName = "DryBulb";
        // Attribute relative humidity, if missing then does not apply the settings for this attribute
        private const string RelativeHumidityAttributeName = "RelativeHumidity";
        // Attribute air flow, if missing then does not apply the settings for this attribute
        private const string AirFlowAttributeName = "AirFlow";

        /// <summary>
        /// Menu text, icon file and description returned by the overridables below.
        /// </summary>
        private const string _text = "Thermal Comfort Data";
        private const string _icon = "ThermalComfortCalculator.png";
        private const string _description = "Adds a thermal comfort calculator to the current layout.";

        /// <summary>
        /// Fixed measurement order. A measurement's position plus one is its column in the data
        /// matrix, because column 0 holds the timestamp, so DryBulb is column 1 and WindSpeed is
        /// column 4. Reordering this array moves every column that ApplyPredictiveCalculations
        /// reads.
        /// </summary>
        private static readonly MeasurementIDs[] ThermalMeasurements = new MeasurementIDs[]
        {
            MeasurementIDs.DryBulb,
            MeasurementIDs.LoggedDataDewPoint,
            MeasurementIDs.Humidity,
            MeasurementIDs.WindSpeed
        };

        /// <summary>
        /// Translated once, when the type is first used, so the header text stays as it was at that
        /// moment.
        /// </summary>
        private static readonly string TimestampColumnName = MIREVEXLocalizer.TranslateString("Timestamp");

        public ThermalComfortCalculatorPanelCreator() : base() { }

        #region Icon Overridables
        protected override string IconModuleName
        {
            get { return typeof(ThermalComfortCalculatorPanelCreator).Namespace; }
        }

        protected override string IconName
        {
            get { return _icon; }
        }
        #endregion Icon Overridables

        #region Abstract From BasePanelCreator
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
            // This Panel creator is only useful when there is only one study
            bool canAdd = true;
            
            // Selections that are not sessions always pass. A session fails when the
            // AlwaysShowStudies setting is on or its study list has more than one entry.
            if (sel.IsSession)
            {
                bool alwaysShowStudies = Config.Properties.Settings.Default.AlwaysShowStudies;

                int studiesCount = dal.LoadStudyIDList(sel.ID).Count;
                if (alwaysShowStudies || studiesCount > 1) canAdd = false;
            }

            return canAdd;
        }

        public override void AddPanel(PanelInformation panelInfo)
        {
            // The as cast yields null for any other DAL type, and the first call on it would then
            // throw, so this creator expects a TaltaTiaDAL.
            TaltaTiaDAL dal = panelInfo.ModuleDAL as TaltaTiaDAL;
            Selection sel = panelInfo.Selection;
            
            ThermalComfortCalculatorPanel panel = new ThermalComfortCalculatorPanel();

            // Sensor bar numbers are zero based. A study reporting bars 0 and 2 enables the first
            // and third flags and leaves the second off.
            List<int> sensorBars = dal.GetStudySensorBars(sel);
            ThermalComfortDataStorage tcds = panel.Storage;
            tcds.SensorBar1Enabled = sensorBars.Contains(0);
            tcds.SensorBar2Enabled = sensorBars.Contains(1);
            tcds.SensorBar3Enabled = sensorBars.Contains(2);
            // The changed storage is assigned back to the panel before the reset and calculate
            // handlers are attached.
            panel.Storage = tcds;
            panel.OnResetPressed += panel_OnResetPressed;
            panel.OnCalculatePressed += panel_OnCalculatePressed;

            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            panel.FamilyType = dal.FamilyType;
            
            panelInfo.WorkingPanel = panel;

            PanelStorageCollection psc = new PanelStorageCollection(panelInfo);
            psc.SetStorage(new List<BasePanelEntry>(), panelInfo.Title);

            // Storage must be set before the refresh below, because RefreshPanel reads the header
            // title from panelInfo.Storage.
            panelInfo.Storage = psc;

            // A full refresh loads the log data and fills the table straight away.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceReload);
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            BaseCleanup(panelInfo);
        }

        /// <summary>
        /// Recomputes the whole data matrix from the logs with the current storage values, then
        /// rebuilds the columns. The timestamp column is 120 wide with a full date and time
        /// pattern, and every other matrix column is 60 wide with one decimal, titled by its
        /// translated name. Always returns true.
        /// </summary>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            TaltaTiaDAL dal = panelInfo.ModuleDAL as TaltaTiaDAL;
            Selection sel = panelInfo.Selection;
            ThermalComfortCalculatorPanel panel = 
                (ThermalComfortCalculatorPanel)panelInfo.WorkingPanel;
            
            ThermalComfortDataStorage tcds = panel.Storage;
            
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Storage.Title, string.Empty);
            
            DataMatrix resultSet = GetThermalComfortData(dal, sel, tcds);

            // Columns are cleared first because the column set depends on which measurements had
            // log data.
            panel.ClearColumns();

            Binding binding = new Binding("[0]");
            binding.Converter = new FormatterConverter();
            binding.ConverterParameter = "{0:yyyy-MM-dd HH:mm:ss}";
            panel.AddColumn(new TableColumnDefinition(TimestampColumnName, 120, binding));

            // Starting at 1 skips the timestamp column added above. Each binding indexes the row
            // list by the same position, so headers and cells stay aligned.
            for (int idx = 1; idx < resultSet.Columns.Count; idx++)
            {
                MatrixColumn column = resultSet.Columns[idx];
                binding = new Binding(string.Format("[{0}]", idx));
                binding.Converter = new FormatterConverter();
                binding.ConverterParameter = "{0:0.0}";
                panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString(column.Name), 60, binding));
            }
            
            panel.BindData(resultSet.Rows);

            return true;
        }
        #endregion Abstract From BasePanelCreator

        #region Panel Archiving
        /// <summary>
        /// Writes every storage value as an XML attribute on the caller's current element, and a
        /// null writer writes nothing. ApplyTemplate reads these same attribute names back.
        /// </summary>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if (writer == null)
            {
                return;
            }

            ThermalComfortCalculatorPanel panel = (ThermalComfortCalculatorPanel)panelInfo.WorkingPanel;
            ThermalComfortDataStorage tcds = panel.Storage;

            writer.WriteAttributeString(SensorBar1EnabledAttributeName, tcds.SensorBar1Enabled.ToString());
            writer.WriteAttributeString(SensorBar2EnabledAttributeName, tcds.SensorBar2Enabled.ToString());
            writer.WriteAttributeString(SensorBar3EnabledAttributeName, tcds.SensorBar3Enabled.ToString());
            writer.WriteAttributeString(SelectedSensorBarAttributeName, tcds.SelectedSensorBar.ToString());
            writer.WriteAttributeString(ClothingAttributeName, tcds.Clothing.ToString());
            writer.WriteAttributeString(MetabolicRateAttributeName, tcds.MetabolicRate.ToString());
            writer.WriteAttributeString(ExternalWorkAttributeName, tcds.ExternalWork.ToString());
            writer.WriteAttributeString(DryBulbAttributeName, tcds.DryBulb.ToString());
            writer.WriteAttributeString(RelativeHumidityAttributeName, tcds.RelativeHumidity.ToString());
            writer.WriteAttributeString(AirFlowAttributeName, tcds.AirFlow.ToString());
        }

        /// <summary>
        /// Returns false only for a null node or null panel information. With no storage collection
        /// it returns true and changes nothing.
        /// </summary>
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if (node == null || panelInfo == null)
            {
                return false;
            }

            PanelStorageCollection psc = panelInfo.Storage;

            if (psc == null)
            {
                return true;
            }

            ThermalComfortCalculatorPanel panel = (ThermalComfortCalculatorPanel)panelInfo.WorkingPanel;
            // A fresh storage is filled, so any attribute that is missing or empty keeps the
            // default of a new ThermalComfortDataStorage rather than the panel's current value.
            ThermalComfortDataStorage tcds = new ThermalComfortDataStorage();

            XmlAttribute attribute = node.Attributes[SensorBar1EnabledAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                bool sensorBar1Enabled = false;
                // TryParse sets the out value to false when it fails, so an unreadable flag turns
                // that bar off.
                bool.TryParse(attribute.Value, out sensorBar1Enabled);

                tcds.SensorBar1Enabled = sensorBar1Enabled;
            }

            attribute = node.Attributes[SensorBar2EnabledAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                bool sensorBar2Enabled = false;
                bool.TryParse(attribute.Value, out sensorBar2Enabled);

                tcds.SensorBar2Enabled = sensorBar2Enabled;
            }

            attribute = node.Attributes[SensorBar3EnabledAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                bool sensorBar3Enabled = false;
                bool.TryParse(attribute.Value, out sensorBar3Enabled);

                tcds.SensorBar3Enabled = sensorBar3Enabled;
            }

            attribute = node.Attributes[SelectedSensorBarAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                int selectedSensorBar = 0;
                // A failed parse leaves 0 here, which selects the first sensor bar; the double
                // attributes below likewise become 0 when unreadable.
                int.TryParse(attribute.Value, out selectedSensorBar);

                tcds.SelectedSensorBar = selectedSensorBar;
            }

            attribute = node.Attributes[ClothingAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                double clothing = 0;
                double.TryParse(attribute.Value, out clothing);

                tcds.Clothing = clothing;
            }

            attribute = node.Attributes[MetabolicRateAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                double metabolicRate = 0;
                double.TryParse(attribute.Value, out metabolicRate);

                tcds.MetabolicRate = metabolicRate;
            }

            attribute = node.Attributes[ExternalWorkAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                double externalWork = 0;
                double.TryParse(attribute.Value, out externalWork);

                tcds.ExternalWork = externalWork;
            }

            attribute = node.Attributes[DryBulbAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                double dryBulb = 0;
                double.TryParse(attribute.Value, out dryBulb);

                tcds.DryBulb = dryBulb;
            }

            attribute = node.Attributes[RelativeHumidityAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                double relativeHumidity = 0;
                double.TryParse(attribute.Value, out relativeHumidity);

                tcds.RelativeHumidity = relativeHumidity;
            }

            attribute = node.Attributes[AirFlowAttributeName];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                double airFlow = 0;
                double.TryParse(attribute.Value, out airFlow);

                tcds.AirFlow = airFlow;
            }

            // The refresh after replacing the storage shows results for the restored settings.
            panel.Storage = tcds;

            RefreshPanel(panelInfo, RefreshPanelMode.ForceReload);

            return true;
        }

        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            TaltaTiaDAL dal = panelInfo.ModuleDAL as TaltaTiaDAL;
            Selection sel = panelInfo.Selection;
            ThermalComfortCalculatorPanel panel =
                (ThermalComfortCalculatorPanel)panelInfo.WorkingPanel;
            ThermalComfortDataStorage tcds = panel.Storage;

            // Recomputes the data rather than reading the table on screen, so the report reflects
            // the storage values at the time it is made.
            DataMatrix resultSet = GetThermalComfortData(dal, sel, tcds);

            ThermalComfortPanelReportSection section = new ThermalComfortPanelReportSection();
            section.Data = resultSet;
            section.Title = panelInfo.HeaderText;

            // Make path for external file on the system.
            section.TablePath = MakeExternalFileName(panelInfo.HeaderText, "xaml");

            // Storage holds a zero-based bar index and the report shows it one-based, so index 0
            // appears as 1.
            section.Meter = Convert.ToString(tcds.SelectedSensorBar + 1);
            section.Clothing = tcds.Clothing.ToString();
            section.MetabolicRate = tcds.MetabolicRate.ToString();
            section.ExternalWork = tcds.ExternalWork.ToString();
            section.DryBulb = tcds.DryBulb.ToString();
            section.RH = tcds.RelativeHumidity.ToString();
            section.AirFlow = tcds.AirFlow.ToString();

            return section;
        }

        /// <summary>
        /// Builds a six-column sheet. It has three rows listing the sensor bar, the clothing,
        /// metabolic rate and external work parameters, and the dry bulb, humidity and air flow
        /// adjustments, then a blank row, a row of result column names, and the calculated rows.
        /// </summary>
        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            TaltaTiaDAL dal = panelInfo.ModuleDAL as TaltaTiaDAL;
            Selection sel = panelInfo.Selection;
            ThermalComfortCalculatorPanel panel =
                (ThermalComfortCalculatorPanel)panelInfo.WorkingPanel;
            ThermalComfortDataStorage tcds = panel.Storage;

            DataMatrix resultSet = GetThermalComfortData(dal, sel, tcds);

            DataMatrix exportDataMatrix = new DataMatrix();
            exportDataMatrix.AddColumn(MIREVEXLocalizer.TranslateString("Sensor Bar"));
            exportDataMatrix.AddColumn(MIREVEXLocalizer.TranslateString("Parameters"));
            exportDataMatrix.AddColumn(string.Empty);
            exportDataMatrix.AddColumn("Adjustments");
            exportDataMatrix.AddColumn(string.Empty);
            exportDataMatrix.AddColumn(string.Empty);
            
            // Each parameter row pairs a name cell with its value, with parameters in columns 1
            // and 2 and adjustments in columns 3 and 4. The sensor bar number appears only on the
            // first row.
            exportDataMatrix.Rows.Add(new List<object>() { 
                (tcds.SelectedSensorBar + 1).ToString(),    // Sensor Bar
                MIREVEXLocalizer.TranslateString(ClothingAttributeName),     //Parameters
                tcds.Clothing.ToString(),       //Clo
                MIREVEXLocalizer.TranslateString("Dry Bulb"),
                tcds.DryBulb.ToString(),
                string.Empty });
            exportDataMatrix.Rows.Add(new List<object>() { 
                string.Empty, 
                MIREVEXLocalizer.TranslateString("Metabolic Rate"), 
                tcds.MetabolicRate.ToString(), //Metabolic
                "RH", 
                tcds.RelativeHumidity.ToString(), //RH
                string.Empty });
            exportDataMatrix.Rows.Add(new List<object>() { 
                string.Empty, 
                MIREVEXLocalizer.TranslateString("External Work"), 
                tcds.ExternalWork.ToString(), //External
                MIREVEXLocalizer.TranslateString("Air Flow"), 
                tcds.AirFlow.ToString(),  //Flow
                string.Empty });
            // EMPTY LINE
            exportDataMatrix.Rows.Add(new List<object>() { 
                string.Empty, 
                string.Empty, 
                string.Empty, 
                string.Empty, 
                string.Empty,
                string.Empty });
            // CAPTIONS
            List<object> captions = new List<object>();
            // Caption cells take the matrix column names as they are, with no further translation.
            foreach (MatrixColumn column in resultSet.Columns)
            {
                captions.Add(column.Name);
            }
            exportDataMatrix.Rows.Add(captions);
            // DATA
            foreach (List<object> row in resultSet.Rows)
            {
                // Data rows are added as the same list objects the result matrix holds.
                exportDataMatrix.Rows.Add(row);
            }
            
            string caption = ((ThermalComfortCalculatorPanel)panelInfo.WorkingPanel).HeaderText;
            return new ExportEntry(caption, string.Empty, exportDataMatrix) { HasHeaderStyle = false };
        }
        #endregion Panel Archiving

        #region Private
        /// <summary>
        /// Builds a matrix with the timestamp in column 0 and one column per measurement that has
        /// log data for the selected bar, then appends PMV and PPD. Rows are added until there are
        /// as many as the longest log, and each reading goes to the row matching its position in
        /// its log.
        /// </summary>
        private DataMatrix GetThermalComfortData(TaltaTiaDAL dal, Selection sel, ThermalComfortDataStorage tcds)
        {
            int selectedSensorBar = tcds.SelectedSensorBar;

            DataMatrix result = new DataMatrix();
            result.AddColumn(TimestampColumnName);
            bool hasWindSpeed = true;

            for (int index = 0; index < ThermalMeasurements.Length; index++)
            {
                MeasurementIDs measurement = ThermalMeasurements[index];

                List<HeatStressHelper.LogData> logData =
                    HeatStressHelper.GetLogData(dal, sel, measurement, selectedSensorBar);

                // A measurement without log data gets no column. Only a missing wind speed is
                // remembered, so the calculation then uses zero air velocity instead of reading
                // column 4.
                if (logData == null)
                {
                    if (measurement == MeasurementIDs.WindSpeed)
                    {
                        hasWindSpeed = false;
                    }

                    continue;
                }

                // The header is the one-based bar number plus the measurement text, so bar index 0
                // gives "#1 " followed by the DAL's text for that measurement.
                result.AddColumn("#" + (
                    selectedSensorBar + 1).ToString() + " " + 
                    dal.GetMeasurementText(
                    sel.IsSession, sel.ID, measurement, FilterIDs.NotSpecified));

                // Rows are added only when this log is longer than any before it, so logs of
                // different lengths share rows by position.
                if (logData.Count > result.Rows.Count)
                {
                    for (int dataIndex = result.Rows.Count; dataIndex < logData.Count; dataIndex++)
                    {
                        List<object> rowData = new List<object>(new object[2]);
                        result.Rows.Add(rowData);
                    }
                }

                for (int dataIndex = 0; dataIndex < logData.Count; dataIndex++)
                {
                    HeatStressHelper.LogData logEntry = logData[dataIndex];

                    double value = logEntry.Value;

                    // Temperatures are converted to Fahrenheit for display when Centigrade units
                    // are not selected, and ApplyPredictiveCalculations converts them back for the
                    // equations.
                    if ((measurement == MeasurementIDs.DryBulb) ||
                        (measurement == MeasurementIDs.LoggedDataDewPoint))
                    {
                        if (!Config.ConfigHelper.CentigradeUnitsSelected)
                        {
                            value = HeatStressHelper.CentigradeToFarenheit(value);
                        }
                    }

                    List<object> rowValues = result.Rows[dataIndex];
                    // Only the first measurement in the array writes the timestamp, so row times
                    // come from the dry bulb log.
                    if (index == 0) rowValues[0] = logEntry.TimeStamp;
                    // The column is chosen by array position, index + 1, not by how many columns
                    // were actually added.
                    rowValues[index + 1] = value;
                }
            }

            // Runs last because it reads the measurement columns by their fixed positions and
            // appends PMV and PPD after them.
            ApplyPredictiveCalculations(result, hasWindSpeed, tcds);
               
            return result;
        }

        /// <summary>
        /// For each row, clamps the user's humidity and air flow offsets so the adjusted readings
        /// stay in range, and feeds Celsius values to PredictiveCalculations. It then overwrites
        /// the measurement cells with the adjusted values and writes PMV and PPD as text. Rows are
        /// changed in place, so this must run once on freshly built data; a second run would add
        /// the offsets again.
        /// </summary>
        private void ApplyPredictiveCalculations(DataMatrix dataTable, bool hasWindSpeed, ThermalComfortDataStorage tcds)
        {
            // AddColumn returns the new column's index, used below to place the result text.
            int pmv = dataTable.AddColumn("PMV");
            int ppd = dataTable.AddColumn("PPD");

            // PredictiveCalculations inputs in C
            bool success = true;
            double dPMV = 0;
            double dPPD = 0;

            // Holds true when Centigrade units are not selected, that is when the table's
            // temperatures are Fahrenheit and must be converted back to Celsius below.
            bool centigradeUnitsSelected = !Config.ConfigHelper.CentigradeUnitsSelected;
            // With the current array order these four indexes resolve to 1, 2, 3 and 4.
            int indexDryBulb = Array.IndexOf<MeasurementIDs>(
                ThermalMeasurements, MeasurementIDs.DryBulb) + 1;
            int indexDewPoint = Array.IndexOf<MeasurementIDs>(
                ThermalMeasurements, MeasurementIDs.LoggedDataDewPoint) + 1;
            int indexRelativeHumidity = Array.IndexOf<MeasurementIDs>(
                ThermalMeasurements, MeasurementIDs.Humidity) + 1;
            int indexWindSpeed = Array.IndexOf<MeasurementIDs>(
                ThermalMeasurements, MeasurementIDs.WindSpeed) + 1;

            foreach (List<object> rowValues in dataTable.Rows)
            {
                double dRH = 0;
                // The offset is trimmed so that reading plus offset stays within 0 to 100. A
                // reading of 95 with an offset of 10 gives dRH = 5 and an adjusted 100, and a
                // reading of 3 with an offset of -10 gives dRH = -3 and an adjusted 0. dRH holds
                // only the offset.
                if (Convert.ToDouble(rowValues[indexRelativeHumidity]) + tcds.RelativeHumidity > 100)
                {
                    dRH = 100 - Convert.ToDouble(rowValues[indexRelativeHumidity]);
                }
                else if (Convert.ToDouble(rowValues[indexRelativeHumidity]) + tcds.RelativeHumidity < 0)
                {
                    dRH = 0 - Convert.ToDouble(rowValues[indexRelativeHumidity]);
                }
                else
                {
                    dRH = tcds.RelativeHumidity;
                }

                double dTA = Convert.ToDouble(rowValues[indexDryBulb]);
                double dTR = Convert.ToDouble(rowValues[indexDewPoint]);

                // (F - 32) / 1.8 turns 77 F into 25 C.
                if (centigradeUnitsSelected)
                {
                    dTA = (dTA - 32) / 1.8;
                    dTR = (dTR - 32) / 1.8;
                }

                // Velocity stays 0 when there is no wind speed column or the cell is DBNull.
                double dVEL = 0;

                if (hasWindSpeed && rowValues[indexWindSpeed] != DBNull.Value)
                {
                    // Same trimming as humidity, but to the range 0 to 1, and dVEL ends as the
                    // total velocity. A reading of 0.8 with an air flow of 0.5 gives an offset of
                    // 0.2 and dVEL = 1.0.
                    if (Convert.ToDouble(rowValues[indexWindSpeed]) + tcds.AirFlow > 1)
                    {
                        dVEL = 1 - Convert.ToDouble(rowValues[indexWindSpeed]);
                    }
                    else if (Convert.ToDouble(rowValues[indexWindSpeed]) + tcds.AirFlow < 0)
                    {
                        dVEL = 0 - Convert.ToDouble(rowValues[indexWindSpeed]);
                    }
                    else
                    {
                        dVEL = tcds.AirFlow;
                    }

                    dVEL = dVEL + Convert.ToDouble(rowValues[indexWindSpeed]);

                }
                // The dry bulb offset is added to both temperatures after any conversion to
                // Celsius, and humidity is passed as a percentage.
                success = PredictiveCalculations(
                    tcds, dTA + tcds.DryBulb, dTR + tcds.DryBulb, 
                    Convert.ToDouble(rowValues[indexRelativeHumidity]) + dRH, dVEL, 
                    ref dPMV, ref dPPD);

                string cellResult = "0.0";
                dPMV = Math.Round(dPMV, 2);

                // PMV is rounded to two places, and values beyond plus or minus 3 are shown as >+3
                // or <-3 instead of the number.
                if (dPMV > 3)
                    cellResult = ">+3";
                else if (dPMV < -3)
                    cellResult = "<-3";
                else
                    cellResult = dPMV.ToString("0.00");

                // Measurement cells are replaced by the adjusted values used in the calculation,
                // so the table shows those rather than the raw readings. Wind speed is replaced
                // only when its column exists.
                rowValues[indexDryBulb] = Convert.ToDouble(rowValues[indexDryBulb]) + tcds.DryBulb;
                rowValues[indexDewPoint] = Convert.ToDouble(rowValues[indexDewPoint]) + tcds.DryBulb;
                rowValues[indexRelativeHumidity] = Convert.ToDouble(rowValues[indexRelativeHumidity]) + dRH;
                if (hasWindSpeed) rowValues[indexWindSpeed] = dVEL;

                rowValues[pmv] = (success) ? cellResult : "N/A";

                // PPD is rounded to one decimal and shown with two, so 26.14 becomes "26.10".
                dPPD = Math.Round(dPPD, 1);
                rowValues[ppd] = (success) ? dPPD.ToString("0.00") : "N/A";
                
                // A failed row shows N/A in both result columns, and the flag is reset before the
                // next row.
                success = true;
            }
        }

        /// <summary>
        /// Returns false and leaves both outputs unchanged when dTA is outside 10 to 30, dTR
        /// outside 10 to 40 or dVEL outside 0 to 1. Otherwise it computes PMV from the heat balance
        /// and PPD from PMV, and returns true. Clothing, metabolic rate and external work come from
        /// the storage.
        /// </summary>
        private bool PredictiveCalculations(
            ThermalComfortDataStorage tcds,
            double dTA, double dTR, double dRH, double dVEL,
            ref double rdPMV, ref double rdPPD)
        {
            /************************************************************************//*
            NAME:           XpPredictiveCalculations

            PURPOSE:        Calculates the thermal comfort parameter based on Fanger equations.

            INPUTS:         dTA     =   Ambient Temperature
                            dTR     =   Temperature for the Total Shield
                            dRH     =   Relative Humidity of the Environment
                            dVEL    =   Air Velocity (m/sec)

            OUTPUTS:        dPMV   =   Thermal Comfort Parameter (PMV) (ASHRAE Standard)
                            dPPD   =   Thermal Comfort Parameter (PPD) (ASHRAE Standard)

            RETURN NOTES:   If the return value is true the output parameters are valid.
                            Otherwise output pointer values are not not valid.
            *//*************************************************************************/

            double dPa = 0.0;
            double dRcl = 0.0;
            double dM, dWe, dH = 0.0;
            double dL, dFcl, dHc, dTcl1 = 0.0;
            double dK, dFoo, dTcl2, dTcl, dTsk = 0.0;
            double dTa1, dTr1, dK1, dK2, dKK, dHCF = 0.0;
            double dDiffTcl, dTskw, dEdif, dEres, dEresw = 0.0;
            double dDryRadHeatLoss, dEvSweatLoss = 0.0;
            double dThermalSensCoefficient = 0.0;
            int nLoop = 0;
            const double dTcl2Epsilon = 0.00015;

            //Error Check for Thermal Comfort Ranges
            if (!(dTA >= 10 && dTA <= 30 &&
                dTR >= 10 && dTR <= 40 &&
                dVEL >= 0 && dVEL <= 1))
            {
                return false;
            }

            // The exponential gives saturation pressure in kPa, and multiplying by 10 times the
            // humidity percentage gives the partial pressure in Pa.
            dPa = Math.Exp(
                16.6536 - (4030.183 / (dTA + 235))) * 10 * dRH;    // water vapor pressur eln C6
            // One clothing unit is 0.155 and one metabolic unit 58.15 W per square metre, so a
            // metabolic rate of 1.2 gives dM = 69.78.
            dRcl = 0.155 * tcds.Clothing;      // (sq-m C)/W
            dM = tcds.MetabolicRate * 58.15;        // W/sq-m
            dWe = tcds.ExternalWork * 58.15;        // W/sq-m
            dL = dM - dWe;                  // W/sq-m

            // Clothing area factor: below 0.078 it grows by 1.29 per unit of dRcl, and above that
            // it starts at 1.05 and grows by 0.645.
            if (dRcl < 0.078)
                dFcl = 1 + (1.29 * dRcl);
            else
                dFcl = 1.05 + (0.645 * dRcl);

            // Forced convection coefficient from air speed; at 0.25 m/s it is 6.05.
            dHc = 12.1 * Math.Sqrt(dVEL);
            dTa1 = dTA + 273;
            dTr1 = dTR + 273;
            // Starting clothing temperature in kelvin, used as the first estimate for the loop
            // below. The loop works in hundreds of kelvin, so 308 K is 3.08.
            dTcl1 = dTa1 + (35.5 - dTA) / (3.5 * (6.45 * dRcl + 0.1));
            dK = dRcl * dFcl;
            dFoo = dK * 3.96;
            dK1 = dK * 100;
            dK2 = dK * dTa1;
            dKK = 308.7 - 0.028 * dL + dFoo * Math.Pow(dTr1 / 100.0, 4);

            dTcl2 = dTcl1 / 100.0;          // Initial guess at temp FF[5]
            dTcl = dTcl2;
            // Each pass averages the previous and new estimates to damp the iteration. dTsk
            // receives 2.38 times the fourth root of the clothing-to-air difference, dHCF takes
            // the larger of that and dHc, and the heat balance yields a new clothing temperature.
            // The loop stops after 150 passes or when two estimates differ by no more than
            // 0.00015, which is 0.015 K.
            do
            {
                dTcl = (dTcl + dTcl2) / 2.0;
                dTsk = 2.38 * Math.Pow(
                    Math.Abs(100 * dTcl - dTa1), 0.25);
                dHCF = (dHc > dTsk) ? dHc : dTsk;
                dTcl2 = (dKK + (dK2 * dHCF) - (dFoo * Math.Pow(dTcl, 4))) / (100 + (dK1 * dHCF));

            } while ((++nLoop < 150) && (Math.Abs(dTcl2 - dTcl) > dTcl2Epsilon));

            // Converts the final estimate back to degrees Celsius.
            dTskw = (100.0 * dTcl2) - 273;
            // These six loss terms are all subtracted from dL in the PMV sum. dEres stays zero
            // until dL exceeds 58.15 W per square metre.
            dEdif = 0.0030499999999999998 * (5733 - (6.99 * dL) - dPa);
            dEres = (dL > 58.15) ? (0.42 * (dL - 58.15)) : 0;
            dEresw = 0.0000170 * dM * (5867 - dPa);
            dEvSweatLoss = 0.0014 * dM * (34 - dTA);
            dDryRadHeatLoss = 3.96 * dFcl *
                (Math.Pow(dTcl2, 4) - (Math.Pow(dTr1 / 100, 4)));

            double dConvHeatLoss = dFcl * dHCF * (dTskw - dTA);

            // The sensitivity factor shrinks as metabolic rate rises; at dM = 58.15 it is about
            // 0.065.
            dThermalSensCoefficient = 0.303 * Math.Exp(-.036 * dM) + .028;
            rdPMV = dThermalSensCoefficient * (dL - dEdif - dEres - dEresw - dEvSweatLoss
                - dDryRadHeatLoss - dConvHeatLoss);

            // PPD has its minimum of 5 at PMV 0 and rises the same way on both sides, so PMV of 1
            // or -1 gives about 26.1.
            rdPPD = 100 - (95 * Math.Exp(-0.03353 * Math.Pow(rdPMV, 4) - 0.2179 * rdPMV * rdPMV));

            return true;
        }

        /// <summary>
        /// Reset replaces every setting, including the sensor bar flags set by AddPanel, with a new
        /// default storage and refreshes. The panel's Tag must hold its PanelInformation for the
        /// cast to succeed.
        /// </summary>
        private void panel_OnResetPressed(ThermalComfortCalculatorPanel panel)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;

            panel.Storage = new ThermalComfortDataStorage();
            RefreshPanel(panelInfo, RefreshPanelMode.ForceReload);
        }

        /// <summary>
        /// Calculate keeps the storage as edited in the panel and only refreshes.
        /// </summary>
        private void panel_OnCalculatePressed(ThermalComfortCalculatorPanel panel)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            RefreshPanel(panelInfo, RefreshPanelMode.ForceReload);
        }
        #endregion Private
    }
}
